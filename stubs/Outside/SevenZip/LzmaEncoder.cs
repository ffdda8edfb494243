// Stands in for the LZMA SDK's LZMA encoder; the compression itself is SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Encoder : ISetCoderProperties, IWriteCoderProperties
	{
		int dictionarySize = 1 << 22;
		int numFastBytes = 32;
		bool endMarker = false;

		// SharpCompress takes only these three; the other ids keep its own values (lc 3, lp 0, pb 2, bt4).
		public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
		{
			for (int i = 0; i < propIDs.Length; i++)
			{
				switch (propIDs[i])
				{
					case CoderPropID.DictionarySize: dictionarySize = (int)properties[i]; break;
					case CoderPropID.NumFastBytes: numFastBytes = (int)properties[i]; break;
					case CoderPropID.EndMarker: endMarker = (bool)properties[i]; break;
				}
			}
		}

		LzmaEncoderProperties EncoderProperties()
		{
			return new LzmaEncoderProperties(endMarker, dictionarySize, numFastBytes);
		}

		public void WriteCoderProperties(Stream outStream)
		{
			using (LzmaStream lzma = new LzmaStream(EncoderProperties(), false, Stream.Null))
			{
				byte[] props = lzma.Properties;
				outStream.Write(props, 0, props.Length);
			}
		}

		// Each call writes one whole LZMA stream; inSize < 0 reads inStream to its end.
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			long done = 0;
			byte[] buffer = new byte[1 << 16];
			using (LzmaStream lzma = new LzmaStream(EncoderProperties(), false, outStream))
			{
				while (inSize < 0 || done < inSize)
				{
					int want = inSize < 0 ? buffer.Length : (int)Math.Min(buffer.Length, inSize - done);
					int n = inStream.Read(buffer, 0, want);
					if (n <= 0)
						break;
					lzma.Write(buffer, 0, n);
					done += n;
				}
			}
		}
	}
}
