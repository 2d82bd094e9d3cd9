using System.IO;

/// <summary>
/// A seat held for the player at a table.
/// </summary>
public class SeatReservation : NetStructure
{
    public TableConfig TableConfig = new TableConfig();

    public override void Deserialize(BinaryReader reader)
    {
        TableConfig = new TableConfig();
        TableConfig.Deserialize(reader);
    }

    public override void Serialize(BinaryWriter writer)
    {
        TableConfig.Serialize(writer);
    }
}
