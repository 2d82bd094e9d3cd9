/// <summary>
/// Where a scroll view anchors: top, bottom, or bottom right.
/// </summary>
public enum ScrollAnchorType
{
    TOP = 0,
    BOTTOM = 1,
    BOTTOM_RIGHT = 2
}
