using System.IO;

/// <summary>
/// The cards on the board, one byte each.
/// </summary>
public class PokerBoardData : NetStructure
{
    public byte[] Cards = new byte[0];

    public override void Deserialize(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        Cards = reader.ReadBytes(count);
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write(Cards.Length);
        writer.Write(Cards);
    }
}
