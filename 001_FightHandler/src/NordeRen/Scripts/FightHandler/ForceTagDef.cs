/*
 * Force tags are set explicitly to 1, 2, 4, 5 and 6, which leaves 3 unnamed.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum ForceTagDef
	{
		Reinforcement = 1,
		Roadblock,
		RoadArcher = 4,
		FightForce = 5,
		RefreshForce = 6
	}
}
