/*
 * Numbers fields 0 to 8; ColumnCount equals 9, the members preceding it.
 */
namespace DataInterface
{
	internal enum eShopMysticalCommonField
	{
		TypeID,
		ObjectType,
		AttachType,
		AttachCount,
		AttachLevel,
		CoinType,
		Price,
		PickWeight,
		JiaYiKu,
		ColumnCount
	}
}
