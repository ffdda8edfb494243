/*
 * Multi-target selection modes, from None (0) through ChooseRandom (4).
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum MultiSelectFunc
	{
		None,
		AllTargetsExceptMainHero,
		AllTargets,
		RandomChooseXTargets,
		ChooseRandom
	}
}
