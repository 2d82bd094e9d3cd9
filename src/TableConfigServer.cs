using System.IO;

/// <summary>
/// The server part of a table's config: how the table is asked for, its id and its global id.
/// </summary>
public class TableConfigServer : NetStructure
{
    public byte Mode;
    public int TableID;
    public string GID;

    public override void Deserialize(BinaryReader reader)
    {
        Mode = reader.ReadByte();
        TableID = reader.ReadInt32();
        GID = reader.ReadUTFString();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write(Mode);
        writer.Write(TableID);
        writer.WriteUTFString(GID);
    }
}
