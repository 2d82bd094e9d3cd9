/// <summary>
/// The player's record in one kind of jackpot arena.
/// </summary>
public class JackpotArenaStatistics
{
    public int ArenaPlayed;
}
