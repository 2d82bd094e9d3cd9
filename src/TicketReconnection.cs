using System.Collections.Generic;
using System.IO;

/// <summary>
/// A ticket to (re)join a table: the table's global id, where the player sits, and the table
/// server's host and ports.
/// </summary>
public class TicketReconnection : NetStructure
{
    public string GID;
    public PlayerInfoTable PlayerInfo = new PlayerInfoTable();
    public bool KeepTableLimit;
    public string Host;
    public List<ushort> Ports = new List<ushort>();

    public override void Deserialize(BinaryReader reader)
    {
        GID = reader.ReadUTFString();
        PlayerInfo = new PlayerInfoTable();
        PlayerInfo.Deserialize(reader);
        KeepTableLimit = reader.ReadBoolean();
        Host = reader.ReadUTFString();
        int count = reader.ReadInt32();
        Ports = new List<ushort>(count);
        for (int i = 0; i < count; i++)
        {
            Ports.Add(reader.ReadUInt16());
        }
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.WriteUTFString(GID);
        PlayerInfo.Serialize(writer);
        writer.Write(KeepTableLimit);
        writer.WriteUTFString(Host);
        writer.Write(Ports.Count);
        foreach (ushort port in Ports)
        {
            writer.Write(port);
        }
    }
}
