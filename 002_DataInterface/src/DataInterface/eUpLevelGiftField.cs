/*
 * Numbers fields 0 and 1; ColumnCount equals 2, the members preceding it.
 */
namespace DataInterface
{
	internal enum eUpLevelGiftField
	{
		Level,
		PrizeList,
		ColumnCount
	}
}
