/*
 * Parses the JSON payload into ArenaModifiers and stores it in the grind manager's arena modifiers
 * value, replacing the previous one.
 */
using Newtonsoft.Json;

public static class GameLogicArenaGrindStakesModifiersCommand
{
    public static void Execute(Connection connection, string command, string payload)
    {
        Singleton<GrindManager>.Instance.ArenaGrindModifiers.Value = JsonConvert.DeserializeObject<ArenaModifiers>(payload);
    }
}

public class ArenaModifiers
{
    public long[] points_per_arena_preliminary;
    public long[] points_per_jackpot_arena;
}
