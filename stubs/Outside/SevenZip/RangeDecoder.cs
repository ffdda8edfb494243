// Stands in for the LZMA SDK's range decoder pieces that RangeCoder.BitTreeDecoder uses.
using System.IO;

namespace SevenZip.Compression.RangeCoder
{
	public class Decoder
	{
		internal uint Range;
		internal uint Code;
		Stream stream;

		public void Init(Stream stream)
		{
			this.stream = stream;
			Range = uint.MaxValue;
			Code = 0;
			for (int i = 0; i < 5; i++)
				Code = (Code << 8) | NextByte();
		}

		internal uint NextByte()
		{
			int b = stream.ReadByte();
			if (b < 0)
				throw new DataErrorException();
			return (uint)b;
		}
	}

	// One adaptive bit: an 11-bit probability that the next bit is 0.
	public struct BitDecoder
	{
		const int ProbBits = 11;
		const int AdaptShift = 5;
		uint prob;

		public void Init()
		{
			prob = 1u << (ProbBits - 1);
		}

		public uint Decode(Decoder d)
		{
			uint split = (d.Range >> ProbBits) * prob;
			uint bit;
			if (d.Code < split)
			{
				d.Range = split;
				prob += ((1u << ProbBits) - prob) >> AdaptShift;
				bit = 0;
			}
			else
			{
				d.Range -= split;
				d.Code -= split;
				prob -= prob >> AdaptShift;
				bit = 1;
			}
			while (d.Range < (1u << 24))
			{
				d.Range <<= 8;
				d.Code = (d.Code << 8) | d.NextByte();
			}
			return bit;
		}
	}
}
