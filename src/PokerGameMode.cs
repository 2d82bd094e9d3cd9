/// <summary>
/// The game types a poker table plays.
/// </summary>
public static class PokerGameMode
{
    public const GameType HOLDEM = GameType.POKER_TEXAS;
}
