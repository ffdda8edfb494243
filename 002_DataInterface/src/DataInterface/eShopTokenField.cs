/*
 * Numbers fields 0 to 4; ColumnCount equals 5, the members preceding it.
 */
namespace DataInterface
{
	internal enum eShopTokenField
	{
		TokenType,
		ItemIndex,
		TokenCost,
		ProductList,
		Condition,
		ColumnCount
	}
}
