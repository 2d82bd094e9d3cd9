/// <summary>
/// Reads values straight out of byte arrays, in the wire's little-endian order.
/// </summary>
public static class ByteArrayExtensions
{
    /// <summary>
    /// The int32 at offset; 0 when the array is null or too short to hold it.
    /// </summary>
    public static int ReadInt(this byte[] buffer, int offset)
    {
        if (buffer == null || offset < 0 || offset + 4 > buffer.Length)
        {
            return 0;
        }

        return buffer[offset] | (buffer[offset + 1] << 8) | (buffer[offset + 2] << 16) | (buffer[offset + 3] << 24);
    }
}
