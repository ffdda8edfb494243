// Stands in for the LZMA SDK's LZMA decoder; the decompression itself is SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Decoder : ISetDecoderProperties
	{
		byte[] properties;

		public void SetDecoderProperties(byte[] properties)
		{
			this.properties = (byte[])properties.Clone();
		}

		// Stops after outSize bytes (or at the end marker when outSize < 0); inSize is only an upper
		// bound, as callers pass the whole stream's length. The LzmaStream is not disposed: that would
		// close inStream, which callers go on reading.
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			LzmaStream lzma = new LzmaStream(properties, inStream, -1, outSize);
			long done = 0;
			byte[] buffer = new byte[1 << 16];
			int n;
			while ((n = lzma.Read(buffer, 0, buffer.Length)) > 0)
			{
				outStream.Write(buffer, 0, n);
				done += n;
			}
			if (outSize >= 0 && done != outSize)
				throw new DataErrorException();
		}
	}
}
