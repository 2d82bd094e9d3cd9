// Stand-in for the game's portal/server: the CRM promotions' banners on the portal. GET /crm/banner.xml?id=N
// answers the <body> document that the client's CrmService reads (title, description, image src, timer color,
// button color and label); GET /crm/image.png?id=N a plain PNG for its image. The TCP side puts UrlFor(id) into a
// promotion's banner_url and may Register the texts of a promotion.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;

public static class CrmBanners
{
	public const string BannerPath = "/crm/banner.xml";

	public const string ImagePath = "/crm/image.png";

	private static readonly object _lock = new object();

	private static readonly Dictionary<int, string[]> _texts = new Dictionary<int, string[]>();

	private static uint[] _crcTable;

	public static string UrlFor(int promotionId)
	{
		return "https://" + PortalHost.Name + BannerPath + "?id=" + promotionId;
	}

	/// <summary>Sets the banner texts of a promotion; without it, texts are made from the id.</summary>
	public static void Register(int promotionId, string title, string description, string buttonLabel)
	{
		lock (_lock)
		{
			_texts[promotionId] = new[] { title, description, buttonLabel };
		}
	}

	public static string BannerXml(int promotionId)
	{
		string[] texts;
		lock (_lock)
		{
			if (!_texts.TryGetValue(promotionId, out texts))
			{
				texts = new[] { "Promotion " + promotionId, "A special offer for you (promotion " + promotionId + ").", "Get it" };
			}
		}
		string image = "https://" + PortalHost.Name + ImagePath + "?id=" + promotionId;
		StringBuilder builder = new StringBuilder();
		builder.Append("\n<body>");
		builder.Append("<title>").Append(SecurityElement.Escape(texts[0])).Append("</title>");
		builder.Append("<description>").Append(SecurityElement.Escape(texts[1])).Append("</description>");
		builder.Append("<image src=\"").Append(SecurityElement.Escape(image)).Append("\"/>");
		builder.Append("<timer color=\"white\"/>");
		builder.Append("<button color=\"").Append(Color(promotionId)).Append("\">").Append(SecurityElement.Escape(texts[2])).Append("</button>");
		builder.Append("</body>");
		return builder.ToString();
	}

	/// <summary>A 64x32 RGB PNG in the promotion's colour.</summary>
	public static byte[] ImagePng(int promotionId)
	{
		const int width = 64;
		const int height = 32;
		uint rgb = (uint)(promotionId * 2654435761u) | 0x404040;
		MemoryStream raw = new MemoryStream();
		for (int y = 0; y < height; y++)
		{
			raw.WriteByte(0);
			for (int x = 0; x < width; x++)
			{
				raw.WriteByte((byte)(rgb >> 16));
				raw.WriteByte((byte)(rgb >> 8));
				raw.WriteByte((byte)rgb);
			}
		}
		MemoryStream compressed = new MemoryStream();
		using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
		{
			raw.Position = 0;
			raw.CopyTo(zlib);
		}
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
		byte[] header = new byte[13];
		WriteBigEndian(header, 0, width);
		WriteBigEndian(header, 4, height);
		header[8] = 8;
		header[9] = 2;
		Chunk(png, "IHDR", header);
		Chunk(png, "IDAT", compressed.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	/// <summary>A colour by the name the client's CrmView knows (red, yellow, green, blue, gray, black, white).</summary>
	private static string Color(int promotionId)
	{
		string[] colors = { "green", "blue", "red", "yellow" };
		return colors[Math.Abs(promotionId) % colors.Length];
	}

	private static void Chunk(Stream stream, string type, byte[] data)
	{
		byte[] length = new byte[4];
		WriteBigEndian(length, 0, data.Length);
		stream.Write(length);
		byte[] typeAndData = new byte[4 + data.Length];
		Encoding.ASCII.GetBytes(type).CopyTo(typeAndData, 0);
		data.CopyTo(typeAndData, 4);
		stream.Write(typeAndData);
		byte[] crc = new byte[4];
		WriteBigEndian(crc, 0, (int)Crc32(typeAndData));
		stream.Write(crc);
	}

	private static uint Crc32(byte[] data)
	{
		if (_crcTable == null)
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[n] = c;
			}
			_crcTable = table;
		}
		uint crc = 0xFFFFFFFFu;
		foreach (byte b in data)
		{
			crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
		}
		return crc ^ 0xFFFFFFFFu;
	}

	private static void WriteBigEndian(byte[] buffer, int offset, int value)
	{
		buffer[offset] = (byte)(value >> 24);
		buffer[offset + 1] = (byte)(value >> 16);
		buffer[offset + 2] = (byte)(value >> 8);
		buffer[offset + 3] = (byte)value;
	}
}
