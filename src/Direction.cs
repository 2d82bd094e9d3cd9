/// <summary>
/// Four directions plus NONE, which is the default zero value.
/// </summary>
public enum Direction
{
    NONE,
    UP,
    DOWN,
    LEFT,
    RIGHT
}
