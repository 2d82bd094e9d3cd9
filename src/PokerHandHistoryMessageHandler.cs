using System.IO;

/// <summary>
/// IGM_POKER_HAND_HISTORY: the hand's header, sent as the hand starts. Payload: HandHistory (string
/// hand id, int64 small blind, int64 big blind, bool tournament).
/// </summary>
public class PokerHandHistoryMessageHandler : TableConnectionMessageHandler
{
    public PokerHandHistoryMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var handHistory = new HandHistory();
        handHistory.Deserialize(reader);
        GameTableLogic.StartHand(handHistory);
    }
}
