using System.IO;
using System.IO.Compression;

/// <summary>
/// Inflates the zlib data of a compressed packet (id 3000); the result is a whole packet, header
/// included.
/// </summary>
public static class ZIPLib
{
	public static void DecompressData(byte[] inData, out byte[] outData)
	{
		using (MemoryStream output = new MemoryStream())
		using (ZLibStream zlib = new ZLibStream(new MemoryStream(inData), CompressionMode.Decompress))
		{
			zlib.CopyTo(output);
			outData = output.ToArray();
		}
	}
}
