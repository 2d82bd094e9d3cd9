/// <summary>
/// Stake tiers ordered from micro to high, starting at zero.
/// </summary>
public enum StakeGroup
{
    MICRO = 0,
    LOW = 1,
    MEDIUM = 2,
    HIGH = 3
}
