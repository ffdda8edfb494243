/*
 * Behavior kinds: Normal and Hero share 0, and RoadBlock through D6 run from 1 to 7.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum HeroBehaviorType
	{
		Normal,
		Hero = Normal,
		RoadBlock,
		Reinforcement,
		PreEnterEnemy,
		ManYi,
		ManYiNPC,
		NewEnemy,
		D6
	}
}
