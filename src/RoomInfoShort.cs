using System.IO;

/// <summary>
/// A room of a tournament: its number and its tables count.
/// </summary>
public class RoomInfoShort : NetStructure
{
    public int RoomID;
    public int TablesCount;

    public override void Deserialize(BinaryReader reader)
    {
        RoomID = reader.ReadInt32();
        TablesCount = reader.ReadInt32();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write(RoomID);
        writer.Write(TablesCount);
    }
}
