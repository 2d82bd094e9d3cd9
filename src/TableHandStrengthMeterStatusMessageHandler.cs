using System.IO;

/// <summary>
/// IGM_HAND_STRENGTH_METER_STATUS: the meter at this table. Payload: int32 HandStrengthMeterStateType
/// (0 disabled, 1 active, 2 not active).
/// </summary>
public class TableHandStrengthMeterStatusMessageHandler : TableConnectionMessageHandler
{
    public TableHandStrengthMeterStatusMessageHandler(TableConnection tableConnection)
        : base(tableConnection)
    {
    }

    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var state = (HandStrengthMeterStateType)reader.ReadInt32();
        GameTableLogic.UpdateHandStrengthMeterStatus(state);
    }
}
