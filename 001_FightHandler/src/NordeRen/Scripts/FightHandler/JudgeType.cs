/*
 * Judge kinds, from Roll at 0, the default, through AllyCount at 8.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum JudgeType
	{
		Roll,
		IsEnemy,
		HasDebuff,
		LastRoll,
		SelfHP,
		TargetHP,
		GreaterThanTargetHP,
		LessThanTargetHP,
		AllyCount
	}
}
