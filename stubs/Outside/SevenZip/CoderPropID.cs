// Stands in for the LZMA SDK's CoderPropID: the property ids SevenZipHelper passes to Encoder.SetCoderProperties.
namespace SevenZip
{
	public enum CoderPropID
	{
		DictionarySize,
		PosStateBits,
		LitContextBits,
		LitPosBits,
		Algorithm,
		NumFastBytes,
		MatchFinder,
		EndMarker
	}
}
