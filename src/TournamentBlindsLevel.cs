using System.IO;

/// <summary>
/// One level of a tournament's blinds: its kind, the blinds, the ante and how long it lasts.
/// </summary>
public class TournamentBlindsLevel : NetStructure
{
    public BlindsLevelType Type;
    public long SmallBlind;
    public long LargeBlind;
    public long Ante;
    public int DurationMinutes;

    public override void Deserialize(BinaryReader reader)
    {
        Type = (BlindsLevelType)reader.ReadInt32();
        SmallBlind = reader.ReadInt64();
        LargeBlind = reader.ReadInt64();
        Ante = reader.ReadInt64();
        DurationMinutes = reader.ReadInt32();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write((int)Type);
        writer.Write(SmallBlind);
        writer.Write(LargeBlind);
        writer.Write(Ante);
        writer.Write(DurationMinutes);
    }
}
