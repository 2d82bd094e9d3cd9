/*
 * Lets a UI object declare the scroll axis it handles itself.
 */
using UnityEngine;

public class ScrollObject : MonoBehaviour
{
    [SerializeField]
    private ScrollDirection _scrollDirection;

    public ScrollDirection ScrollDirection
    {
        get
        {
            return _scrollDirection;
        }
    }
}
