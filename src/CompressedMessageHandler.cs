/*
 * Unpacks a zlib-compressed batch of messages and feeds each one back into the connection's normal
 * dispatch. The three header ints are checked against each other and against the bytes left in the
 * stream, the payload is inflated into memory, and the result is cut into length-prefixed records.
 */
using System;
using System.IO;
using ComponentAce.Compression.Libs.zlib;


public class CompressedMessageHandler : MessageHandler
{
    public CompressedMessageHandler(Connection connection) : base(connection)
    {
    }

    /// <summary>
    /// The header holds three ints; a batch whose original and uncompressed lengths differ is
    /// dropped.
    /// </summary>
    protected override void HandleInternal(BinaryReader reader)
    {
        base.HandleInternal(reader);

        var originalLength = reader.ReadInt32();
        var compressedLength = reader.ReadInt32();
        var uncompressedLength = reader.ReadInt32();

        if (uncompressedLength != originalLength)
        {
            return;
        }

        if (originalLength < 0 || compressedLength < 0)
        {
            return;
        }

        var baseStream = reader.BaseStream;
        if (baseStream.CanSeek && compressedLength > baseStream.Length - baseStream.Position)
        {
            return;
        }

        var compressedBuffer = reader.ReadBytes(compressedLength);
        if (compressedBuffer.Length != compressedLength)
        {
            return;
        }

        byte[] buffer;

        var uncompressedBytesCount = 0;
        using (var ms = new MemoryStream())
        {
            // A ZOutputStream built without a compression level inflates, so writing the
            // compressed bytes into it leaves decompressed bytes in ms.
            var outputStream = new ZOutputStream(ms);

            outputStream.Write(compressedBuffer, 0, compressedLength);

            buffer = new byte[(int)Math.Min((long)originalLength, ms.Length)];

            ms.Position = 0;
            uncompressedBytesCount = ms.Read(buffer, 0, buffer.Length);
            ms.Close();
        }

        if (uncompressedBytesCount < 8)
        {
            return;
        }

        // Each record's length counts its own length field: 20 bytes holding lengths 12 then 8
        // give records at bytes 0-11 and 12-19, and the loop ends at 20. A non-positive or
        // overrunning length stops the loop.
        for (int i = 0; i < buffer.Length; )
        {
            var length = buffer.ReadInt(i);

            if (length <= 0 || length + i > buffer.Length)
            {
                break;
            }

            var messageBytes = new byte[length];
            Buffer.BlockCopy(buffer, i, messageBytes, 0, length);
            i += length;
            _connection.HandleMessage(messageBytes);
        }
    }
}
