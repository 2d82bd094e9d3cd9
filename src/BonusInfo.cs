using System.IO;

/// <summary>
/// A bonus the server credited: its type name (e.g. "gc") and amount.
/// </summary>
public class BonusInfo : NetStructure
{
    public string Type;
    public long Value;

    public override void Deserialize(BinaryReader reader)
    {
        Type = reader.ReadUTFString();
        Value = reader.ReadInt64();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.WriteUTFString(Type);
        writer.Write(Value);
    }
}
