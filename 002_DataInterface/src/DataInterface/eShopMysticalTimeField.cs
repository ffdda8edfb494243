/*
 * Numbers fields 0 to 7; ColumnCount equals 8, the members preceding it.
 */
namespace DataInterface
{
	internal enum eShopMysticalTimeField
	{
		TypeID,
		ObjectType,
		AttachType,
		AttachCount,
		AttachLevel,
		CoinType,
		Price,
		PickWeight,
		ColumnCount
	}
}
