// Stand-in for the game server: the TCP wire format shared with the client. A message is an int32 total
// length (these 4 bytes included), an int32 MessageType, then the payload; little-endian; strings are a
// uint16 byte count then UTF-8 (big strings an int32 count); a structure argument is a presence byte then
// its fields.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

public static class TcpWire
{
	public const int MaxMessageLength = 16 * 1024 * 1024;

	/// <summary>One whole message (header included), or null when the peer closed before its first byte.</summary>
	public static byte[] ReadMessage(Stream stream)
	{
		byte[] head = ReadExactly(stream, 4, true);
		if (head == null)
		{
			return null;
		}
		int length = BinaryPrimitives.ReadInt32LittleEndian(head);
		if (length < 8 || length > MaxMessageLength)
		{
			throw new InvalidDataException("bad message length " + length);
		}
		byte[] message = new byte[length];
		Buffer.BlockCopy(head, 0, message, 0, 4);
		byte[] rest = ReadExactly(stream, length - 4, false);
		Buffer.BlockCopy(rest, 0, message, 4, rest.Length);
		return message;
	}

	public static byte[] Build(MessageType type, Action<BinaryWriter> payload)
	{
		using (MemoryStream stream = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			writer.Write(0);
			writer.Write((int)type);
			if (payload != null)
			{
				payload(writer);
			}
			writer.Flush();
			byte[] message = stream.ToArray();
			BinaryPrimitives.WriteInt32LittleEndian(message, message.Length);
			return message;
		}
	}

	public static string ReadUtf(this BinaryReader reader)
	{
		int count = reader.ReadUInt16();
		return Encoding.UTF8.GetString(reader.ReadBytes(count));
	}

	public static string ReadBigUtf(this BinaryReader reader)
	{
		int count = reader.ReadInt32();
		return Encoding.UTF8.GetString(reader.ReadBytes(count));
	}

	public static void WriteUtf(this BinaryWriter writer, string value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
		if (bytes.Length > ushort.MaxValue)
		{
			throw new ArgumentException("string longer than 65535 bytes");
		}
		writer.Write((ushort)bytes.Length);
		writer.Write(bytes);
	}

	public static void WriteBigUtf(this BinaryWriter writer, string value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
		writer.Write(bytes.Length);
		writer.Write(bytes);
	}

	/// <summary>A game-logic message: command, then JSON; JSON over 65535 bytes goes as the big message.</summary>
	public static byte[] GameLogic(string command, string json)
	{
		bool big = Encoding.UTF8.GetByteCount(json ?? string.Empty) > ushort.MaxValue;
		return Build(big ? MessageType.IGM_GAME_LOGIC_BIG_MESSAGE : MessageType.IGM_GAME_LOGIC_MESSAGE, w =>
		{
			w.WriteUtf(command);
			if (big)
			{
				w.WriteBigUtf(json);
			}
			else
			{
				w.WriteUtf(json);
			}
		});
	}

	private static byte[] ReadExactly(Stream stream, int count, bool allowEof)
	{
		byte[] buffer = new byte[count];
		int read = 0;
		while (read < count)
		{
			int n = stream.Read(buffer, read, count - read);
			if (n <= 0)
			{
				if (allowEof && read == 0)
				{
					return null;
				}
				throw new EndOfStreamException();
			}
			read += n;
		}
		return buffer;
	}
}
