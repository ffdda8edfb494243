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
	VipShop,
	// Names the shop screens use. Gun reads the mystical columns of the VIP table, DragonSoul the
	// exploit ones and Meridians the spirit ones.
	MysticalShop = MysteriousShop,
	Gun = MysteriousShop,
	eExploitShop = ExploitShop,
	DragonSoul = ExploitShop,
	Meridians = SpiritShop,
}
