/// <summary>
/// Betting rounds in order from preflop through showdown, starting at zero.
/// </summary>
public enum RoundType
{
    PREFLOP = 0,
    FLOP = 1,
    TURN = 2,
    RIVER = 3,
    SHOWDOWN = 4
}
