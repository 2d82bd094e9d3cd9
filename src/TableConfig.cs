using System.IO;

/// <summary>
/// A table's config as sent in the access message; only the server part is carried.
/// </summary>
public class TableConfig : NetStructure
{
    public TableConfigServer Server = new TableConfigServer();

    public override void Deserialize(BinaryReader reader)
    {
        Server = new TableConfigServer();
        Server.Deserialize(reader);
    }

    public override void Serialize(BinaryWriter writer)
    {
        (Server ?? new TableConfigServer()).Serialize(writer);
    }
}
