using System.IO;

/// <summary>
/// The start of a hand as the table server reports it: the hand's id, blinds and whether the table
/// belongs to a tournament.
/// </summary>
public class HandHistory : NetStructure
{
    public string ID;
    public long SmallBlind;
    public long BigBlind;
    public bool Tournament;

    public override void Deserialize(BinaryReader reader)
    {
        ID = reader.ReadUTFString();
        SmallBlind = reader.ReadInt64();
        BigBlind = reader.ReadInt64();
        Tournament = reader.ReadBoolean();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.WriteUTFString(ID);
        writer.Write(SmallBlind);
        writer.Write(BigBlind);
        writer.Write(Tournament);
    }
}
