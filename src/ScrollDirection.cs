/// <summary>
/// Allowed scroll axes: horizontal, vertical, or both.
/// </summary>
public enum ScrollDirection
{
    HORIZONTAL = 0,
    VERTICAL = 1,
    BOTH = 2
}
