using System.IO;

/// <summary>
/// IGM_HAND_STRENGTH_METER_UPDATE: the hero's chance to win. Payload: int32 percentage (0..100),
/// string best hand rank so far.
/// </summary>
public class TableHandStrengthMeterUpdateMessageHandler : TableConnectionMessageHandler
{
    public TableHandStrengthMeterUpdateMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        int percentage = reader.ReadInt32();
        string bestRank = reader.ReadUTFString();
        GameTableLogic.UpdateHandStrengthMeter(percentage, bestRank);
    }
}
