using UnityEngine;

public class SwipeableView : MonoBehaviour
{
    [HideInInspector] public SwipeableView ViewOnLeft;
    [HideInInspector] public SwipeableView ViewOnRight;
    [HideInInspector] public SwipeableView ViewBelow;
    [HideInInspector] public string ViewName;
    public bool CanShow = true;
    public bool HorizontalSwipeEnabled = true;

    /// View is shown
    public System.Action OnShow;

    /// View is hidden
    public System.Action OnHide;

    /// During movement with swipe or drag (prop is true only when view is free scrolling)
    public System.Action<bool /*is freescrolling*/> OnMove;
}
