/*
 * Each public overload hands Build a callback that writes its arguments. Build writes the header
 * and payload into memory and then patches in the length, while Write picks each argument's
 * encoding from its runtime type.
 */
using System;
using System.IO;

/// <summary>
/// Builds one message: int32 total length (these 4 bytes included), int32 MessageType, then the
/// arguments in order. A NetStructure argument is a presence byte (0 for null) and its fields.
/// </summary>
public static class ConnectionMessageSerializer
{
    public static byte[] SerializeMessage(MessageType type)
    {
        return Build(type, writer => { });
    }

    public static byte[] SerializeMessage<T1>(MessageType type, T1 arg1)
    {
        return Build(type, writer => Write(writer, arg1));
    }

    public static byte[] SerializeMessage<T1, T2>(MessageType type, T1 arg1, T2 arg2)
    {
        return Build(type, writer =>
        {
            Write(writer, arg1);
            Write(writer, arg2);
        });
    }

    public static byte[] SerializeMessage<T1, T2, T3>(MessageType type, T1 arg1, T2 arg2, T3 arg3)
    {
        return Build(type, writer =>
        {
            Write(writer, arg1);
            Write(writer, arg2);
            Write(writer, arg3);
        });
    }

    /// <summary>
    /// A game-logic message: command, then JSON. JSON longer than a uint16 count can hold goes as a
    /// big message, whose JSON has an int32 byte count.
    /// </summary>
    public static byte[] SerializeGameLogicMessage(string command, string json)
    {
        // The test counts UTF-8 bytes, not characters: 30000 characters of three bytes each make
        // 90000 bytes and go as a big message. A null JSON counts as zero and is sent as an empty
        // string.
        if (System.Text.Encoding.UTF8.GetByteCount(json ?? string.Empty) <= ushort.MaxValue)
        {
            return SerializeMessage<string, string>(MessageType.IGM_GAME_LOGIC_MESSAGE, command, json);
        }

        return Build(MessageType.IGM_GAME_LOGIC_BIG_MESSAGE, writer =>
        {
            writer.WriteUTFString(command);
            writer.WriteBigUTFString(json);
        });
    }

    private static byte[] Build(MessageType type, Action<BinaryWriter> writePayload)
    {
        using (var stream = new MemoryStream())
        using (var writer = new BinaryWriter(stream))
        {
            // A zero placeholder holds the length's place until the payload size is known.
            writer.Write(0);
            writer.Write((int)type);
            writePayload(writer);
            writer.Flush();

            byte[] message = stream.ToArray();
            int length = message.Length;
            // The length is patched little-endian, the byte order BinaryWriter uses. Example: a
            // message with no arguments is 8 bytes long, so it starts 08 00 00 00.
            message[0] = (byte)length;
            message[1] = (byte)(length >> 8);
            message[2] = (byte)(length >> 16);
            message[3] = (byte)(length >> 24);
            return message;
        }
    }

    private static void Write<T>(BinaryWriter writer, T value)
    {
        object boxed = value;
        switch (boxed)
        {
            case int i: writer.Write(i); break;
            case uint u: writer.Write(u); break;
            case long l: writer.Write(l); break;
            case ulong ul: writer.Write(ul); break;
            case short s: writer.Write(s); break;
            case ushort us: writer.Write(us); break;
            case byte b: writer.Write(b); break;
            case bool flag: writer.Write(flag); break;
            case string text: writer.WriteUTFString(text); break;
            case BitArray8 bits8: writer.Write(bits8.Value); break;
            case BitArray32 bits32: writer.Write(bits32.Value); break;
            case NetStructure structure:
                writer.Write(true);
                structure.Serialize(writer);
                break;
            // A null string is written as an empty string, so null and empty look the same on the
            // wire; any other null becomes a single false presence byte.
            case null:
                if (typeof(T) == typeof(string))
                {
                    writer.WriteUTFString(string.Empty);
                }
                else
                {
                    writer.Write(false);
                }
                break;
            default:
                // A boxed enum matches none of the cases above, so every enum, whatever its
                // underlying type, is written as an int32.
                if (typeof(T).IsEnum)
                {
                    writer.Write(Convert.ToInt32(boxed));
                    break;
                }
                // Other types throw, and the exception leaves the SerializeMessage call unhandled.
                throw new ArgumentException("Cannot serialize " + typeof(T).Name);
        }
    }
}
