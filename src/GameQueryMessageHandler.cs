using System.IO;

/// <summary>
/// IGM_GAME_QUERY: the hero has to act. Payload: int32 step, int32 PokerAnswerCategory,
/// BitArray32 answers allowed (bit = PokerQueryType), int64 amount to call, int64 minimum raise
/// (raise to), int64 maximum raise (raise to), int32 seconds to answer. The hero answers with
/// IGM_POKER_QUERY (PokerQuery with the same step and category).
/// </summary>
public class GameQueryMessageHandler : TableConnectionMessageHandler
{
    public GameQueryMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int step = reader.ReadInt32();
        var category = (PokerAnswerCategory)reader.ReadInt32();
        BitArray32 allowed = reader.ReadBitArray32();
        long callAmount = reader.ReadInt64();
        long raiseMin = reader.ReadInt64();
        long raiseMax = reader.ReadInt64();
        int time = reader.ReadInt32();

        GameTableLogic.SetQuery(step, category, allowed, callAmount, raiseMin, raiseMax, time);
    }
}
