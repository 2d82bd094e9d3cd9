using System.IO;

/// <summary>
/// A buy-in: the server's limits and what the player has on the table, or the amount the player
/// asks for.
/// </summary>
public class TicketBuyin : NetStructure
{
    public long MinRequired;
    public long MaxAllowed;
    public long MoneyOnTable;
    public long MoneyRequested;

    public override void Deserialize(BinaryReader reader)
    {
        MinRequired = reader.ReadInt64();
        MaxAllowed = reader.ReadInt64();
        MoneyOnTable = reader.ReadInt64();
        MoneyRequested = reader.ReadInt64();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write(MinRequired);
        writer.Write(MaxAllowed);
        writer.Write(MoneyOnTable);
        writer.Write(MoneyRequested);
    }
}
