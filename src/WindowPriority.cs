/// <summary>
/// Order in which WindowsManager stacks windows: a window of higher priority covers the lower
/// ones, windows of equal priority stay in the order they were shown.
/// </summary>
public enum WindowPriority
{
    LOW = 0,
    NORMAL = 1,
    HIGH = 2,
    HIGHEST = 3
}
