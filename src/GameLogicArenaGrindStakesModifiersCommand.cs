using Newtonsoft.Json;

public static class GameLogicArenaGrindStakesModifiersCommand
{
    /// <summary>
    /// The deserialized value, null included, replaces the current modifiers.
    /// </summary>
    public static void Execute(Connection connection, string command, string payload)
    {
        ArenaModifiers value = JsonConvert.DeserializeObject<ArenaModifiers>(payload);

        Singleton<GrindManager>.Instance.ArenaGrindModifiers.Value = value;
    }
}

public class ArenaModifiers
{
    public long[] points_per_arena_preliminary;
    public long[] points_per_jackpot_arena;
}
