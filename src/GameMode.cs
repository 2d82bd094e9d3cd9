/// <summary>
/// Game modes as an enum, paired with a lowercase string name for each mode.
/// </summary>
public enum GameMode
{
    CASH = 0,
    TOURNAMENT = 1,
    JACKPOT_ARENA = 2
}

public static class GameModeName
{
    public const string CASH = "cash";
    public const string TOURNAMENT = "tournament";
    public const string JACKPOT_ARENA = "jackpot_arena";
}
