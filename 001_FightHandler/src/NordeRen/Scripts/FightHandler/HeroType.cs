/*
 * Hero kinds; Common is a second name for Normal, and both are 0.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum HeroType
	{
		Normal,
		ManYi,
		ManYiNPC,
		LuZhang,
		ShaChangNPC,
		FamilyBoss,
		Common = Normal,
		Boss,
		Boss_1,
		Cortege_5,
		D6,
		MagicGirls,
		SpHero
	}
}
