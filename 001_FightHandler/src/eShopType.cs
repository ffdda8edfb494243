/// <summary>
/// Starts at 1, so the default value 0 is not a named shop.
/// </summary>
public enum eShopType
{
	ZhaoJiang = 1,
	MysteriousShop,
	SpiritShop,
	TokenShop,
	ExploitShop,
	VipShop
}
