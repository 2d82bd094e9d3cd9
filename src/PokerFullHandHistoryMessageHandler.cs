using System.IO;

/// <summary>
/// IGM_POKER_FULL_HAND_HISTORY: the hand is over. Payload: string hand id, then the hand's history
/// as text with an int32 byte count (big string).
/// </summary>
public class PokerFullHandHistoryMessageHandler : TableConnectionMessageHandler
{
    public PokerFullHandHistoryMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        reader.ReadUTFString();
        string history = reader.ReadBigUTFString();
        GameTableLogic.EndHand(history);
    }
}
