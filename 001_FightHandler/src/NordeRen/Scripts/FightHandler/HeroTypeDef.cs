/*
 * Hero type definitions numbered 0 to 5, with Normal first as the default.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum HeroTypeDef
	{
		Normal,
		ManYi,
		Reinforcement,
		RoadBlock,
		RoadArcher,
		Prisioner
	}
}
