/*
 * Forwards Unity's children-changed message to the TransformChildrenChanged callback, so other
 * code can react without its own component.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnTransformChildrenChangedListener : MonoBehaviour
{
    public UnityAction TransformChildrenChanged = null;

    private void OnTransformChildrenChanged()
    {
        TransformChildrenChanged?.Invoke();
    }
}
