using System.IO;

/// <summary>
/// IGM_TABLE_CHAT: a cloud chat phrase at the table. Payload: int32 from player, int32 to player,
/// string phrase (NiceHand, SoLucky, ...). The client sends the same layout.
/// </summary>
public class TableConnectionTableChat : TableConnectionMessageHandler
{
    public TableConnectionTableChat(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int playerIdFrom = reader.ReadInt32();
        int playerIdTo = reader.ReadInt32();
        string message = reader.ReadUTFString();
        GameTableLogic.ReceiveChatMessage(playerIdFrom, playerIdTo, message);
    }
}
