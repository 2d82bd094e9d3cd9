/// <summary>
/// String keys naming the bronze, silver and golden jackpot arenas.
/// </summary>
public static class JackpotArenaType
{
    public const string BRONZE_ARENA = "bronze";
    public const string SILVER_ARENA = "silver";
    public const string GOLDEN_ARENA = "golden";
}
