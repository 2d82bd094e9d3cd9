/// <summary>
/// Table sizes by seat count (two, six or ten), with NONE at zero.
/// </summary>
public enum TableSlotCount
{
    NONE = 0,
    SLOTS2 = 2,
    SLOTS6 = 6,
    SLOTS10 = 10
}
