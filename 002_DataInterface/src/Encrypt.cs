/*
 * Decodes byte data one byte at a time with a fixed transform keyed on seed. DecodeForBytes reads
 * a whole stream into memory first, and DecodeForSteam wraps the result in a MemoryStream.
 */
using UnityEngine;
using System.IO;

public class Encrypt
{
    public static int seed = 229953769;

    public static byte[] Decode(byte[] source)
    {
        byte[] destination = new byte[source.Length];

        for (int i = 0, found = source.Length; i < found; i++)
        {
            // Together, the two masked parts rotate the byte left by three bits and XOR it with
            // fixed bits of seed. For example, 0xA1 rotates to 0x0D before the XOR. The output
            // depends only on the byte value, not its position.
            byte num1 = (byte)((source[i] << 3) ^ seed);
            byte num2 = (byte)(((source[i] << 13) ^ seed) >> 18);
            num1 &= 248;
            num2 &= 7;
            destination[i] = (byte)(num1 | num2);
        }

        return destination;
    }

    public static byte[] DecodeForBytes(Stream fsSource)
    {
        // Needs a stream that reports Length. If Read returns 0 early, the unread tail stays zero
        // and is still decoded.
        byte[] source = new byte[fsSource.Length];
        int nSize = (int)fsSource.Length;
        int nPos = 0;
        while (nSize > 0)
        {
            int found = fsSource.Read(source, nPos, nSize);
            if (found == 0)
                break;
            nPos += found;
            nSize -= found;
        }

        byte[] result = Decode(source);

        return result;
    }

    public static Stream DecodeForSteam(Stream fsSource)
    {
        byte[] result = DecodeForBytes(fsSource);
        MemoryStream mResult = new MemoryStream(result);

        return mResult;
    }
}
