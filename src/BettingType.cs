/// <summary>
/// Lists the three betting structures a table can use: no-limit, pot-limit and limit.
/// </summary>
public enum BettingType
{
    NO_LIMIT = 0,
    POT_LIMIT = 1,
    LIMIT = 2
}
