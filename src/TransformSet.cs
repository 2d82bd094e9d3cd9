/*
 * Stores the object's direct children as RectTransforms on Awake and moves the first child to the
 * end of the sibling order, so it draws on top.
 */
using UnityEngine;

public class TransformSet : MonoBehaviour
{
    [HideInInspector]
    public RectTransform[] Transforms;

    private void Awake()
    {
        Transform trans = transform;

        var count = gameObject.transform.childCount;

        Transforms = new RectTransform[count];

        for (var i = 0; i < count; i++)
        {
            // A child that is not a RectTransform is stored as null.
            Transforms[i] = trans.GetChild(i) as RectTransform;
        }

        Transforms[0].SetAsLastSibling();
    }
}
