/*
 * Numbers fields 0 to 2; ColumnCount equals 3, the count before it.
 */
using System;

namespace DataInterface
{
	internal enum eShachangPrizeField
	{
		Type,
		Level,
		PrizeList,
		ColumnCount
	}
}
