using System.IO;
using System.Text;

/// <summary>
/// Wire reads and writes: strings are a uint16 byte count and then UTF-8 bytes; big strings use an
/// int32 count; bit arrays are one or four bytes.
/// </summary>
public static class BinaryReaderExtensions
{
    public static string ReadUTFString(this BinaryReader reader)
    {
        int count = reader.ReadUInt16();
        return Encoding.UTF8.GetString(reader.ReadBytes(count));
    }

    /// <summary>
    /// A string with an int32 byte count, for texts longer than 65535 bytes.
    /// </summary>
    public static string ReadBigUTFString(this BinaryReader reader)
    {
        int count = reader.ReadInt32();
        return Encoding.UTF8.GetString(reader.ReadBytes(count));
    }

    public static BitArray8 ReadBitArray8(this BinaryReader reader)
    {
        return new BitArray8(reader.ReadByte());
    }

    public static BitArray32 ReadBitArray32(this BinaryReader reader)
    {
        return new BitArray32(reader.ReadUInt32());
    }

    public static void WriteUTFString(this BinaryWriter writer, string value)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
        writer.Write((ushort)bytes.Length);
        writer.Write(bytes);
    }

    public static void WriteBigUTFString(this BinaryWriter writer, string value)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
        writer.Write(bytes.Length);
        writer.Write(bytes);
    }
}
