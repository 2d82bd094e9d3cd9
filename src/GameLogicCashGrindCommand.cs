using Newtonsoft.Json;

public static class GameLogicCashGrindCommand
{
    /// <summary>
    /// The same payload is deserialized twice into two types, and each part goes to its own manager
    /// update.
    /// </summary>
    public static void Execute(Connection connection, string command, string payload)
    {
        CashGrind info = JsonConvert.DeserializeObject<CashGrind>(payload);

        Singleton<GrindManager>.Instance.UpdateCashGrind(info);
        
        JackpotArenaGrind jackpotArenaGrind = JsonConvert.DeserializeObject<JackpotArenaGrind>(payload);
        
        Singleton<GrindManager>.Instance.UpdateJackpotArenaGrind(jackpotArenaGrind);
    }
}
