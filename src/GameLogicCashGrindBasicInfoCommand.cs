/*
 * Parses basic cash grind progress from JSON and passes it to the grind manager; a payload that
 * deserializes to null, such as the JSON literal null, is ignored.
 */
using Newtonsoft.Json;

public static class GameLogicCashGrindBasicInfoCommand
{
    public static void Execute(Connection connection, string command, string payload)
    {
        CashGrindBasicInfo info = JsonConvert.DeserializeObject<CashGrindBasicInfo>(payload);

        if (info != null)
        {
            Singleton<GrindManager>.Instance.UpdateCashGrindBasicInfo(info);
        }
    }
}

public class CashGrindBasicInfo
{
    public int playerId;
    public int milestone;
    public int arena_milestone;
}
