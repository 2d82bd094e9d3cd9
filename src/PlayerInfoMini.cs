/*
 * Reads and writes a player's id and nick as an int32 followed by a UTF string; Serialize must
 * keep the same field order as Deserialize.
 */
using System.IO;

/// <summary>
/// A player's id and nick.
/// </summary>
public class PlayerInfoMini : NetStructure
{
    public int ID;
    public string Nick;

    public override void Deserialize(BinaryReader reader)
    {
        ID = reader.ReadInt32();
        Nick = reader.ReadUTFString();
    }

    public override void Serialize(BinaryWriter writer)
    {
        writer.Write(ID);
        writer.WriteUTFString(Nick);
    }
}
