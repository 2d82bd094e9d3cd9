using System.IO;

/// <summary>
/// A structure carried in a message; each reads and writes its own fields in wire order.
/// </summary>
public class NetStructure
{
    public virtual void Deserialize(BinaryReader reader)
    {
    }

    public virtual void Serialize(BinaryWriter writer)
    {
    }
}
