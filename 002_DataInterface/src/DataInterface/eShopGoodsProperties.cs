/*
 * Numbers fields 0 to 9; ColumnCount equals 10, the members preceding it.
 */
namespace DataInterface
{
	public enum eShopGoodsProperties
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
		OpenLevel,
		ColumnCount
	}
}
