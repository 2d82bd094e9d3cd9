using System.IO;

/// <summary>
/// Where a player sits: the table id and the seat.
/// </summary>
public class PlayerInfoTable : NetStructure
{
    public int TableID;
    public int Seat;

    public override void Deserialize(BinaryReader reader)
    {
        TableID = reader.ReadInt32();
        Seat = reader.ReadInt32();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write(TableID);
        writer.Write(Seat);
    }
}
