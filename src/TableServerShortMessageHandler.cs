using System.IO;

/// <summary>
/// IGM_TABLE_SERVER_SHORT: one seat changed. Payload: one seat record (PlayerSlotLogic).
/// </summary>
public class TableServerShortMessageHandler : TableConnectionMessageHandler
{
    public TableServerShortMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var slot = new PlayerSlotLogic();
        slot.Deserialize(reader);
        GameTableLogic.UpdateSlot(slot);
    }
}
