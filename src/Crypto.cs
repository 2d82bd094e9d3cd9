/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16-byte digest, either as raw bytes or as
 * a 32-character lowercase hex string.
 */
using System.Security.Cryptography;
using System.Text;

public static class Crypto
{
    public static byte[] GetMD5(string inputString)
    {
        HashAlgorithm algorithm = MD5.Create();
        byte[] inputBytes = Encoding.UTF8.GetBytes(inputString);
        return algorithm.ComputeHash(inputBytes, 0, inputBytes.Length);
    }

    public static string GetMD5String(string inputString)
    {
        return ByteArrayToString(GetMD5(inputString));
    }

    private static string ByteArrayToString(byte[] byteArray)
    {
        StringBuilder stringBuilder = new StringBuilder(byteArray.Length * 2); // byte is 2 chars

        foreach (byte b in byteArray)
        {
            // x2 pads each byte to two lowercase hex digits, so 10 becomes "0a", not "a".
            stringBuilder.AppendFormat("{0:x2}", b); //convert to hex
        }

        return stringBuilder.ToString();
    }
}
