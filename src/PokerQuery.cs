using System.IO;

/// <summary>
/// A question to a player or the player's answer: its type, the betting step, the answer category
/// and the amount.
/// </summary>
public class PokerQuery : NetStructure
{
    public PokerQueryType QueryType;
    public int Step;
    public PokerAnswerCategory AnswerCategory;
    public long MoneyCount;

    public override void Deserialize(BinaryReader reader)
    {
        QueryType = (PokerQueryType)reader.ReadInt32();
        Step = reader.ReadInt32();
        AnswerCategory = (PokerAnswerCategory)reader.ReadInt32();
        MoneyCount = reader.ReadInt64();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write((int)QueryType);
        writer.Write(Step);
        writer.Write((int)AnswerCategory);
        writer.Write(MoneyCount);
    }
}
