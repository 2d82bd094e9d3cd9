/*
 * Reads one JSON payload twice, once as cash grind data and once as jackpot arena grind data, and
 * passes each result to the grind manager.
 */
using Newtonsoft.Json;

public static class GameLogicCashGrindCommand
{
    public static void Execute(Connection connection, string command, string payload)
    {
        Singleton<GrindManager>.Instance.UpdateCashGrind(JsonConvert.DeserializeObject<CashGrind>(payload));
        
        Singleton<GrindManager>.Instance.UpdateJackpotArenaGrind(JsonConvert.DeserializeObject<JackpotArenaGrind>(payload));
    }
}
