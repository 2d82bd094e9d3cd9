/// <summary>
/// Selects between full-size and mini card sizes.
/// </summary>
public enum CardSizeType
{
    FULL = 0,
    MINI = 1
}
