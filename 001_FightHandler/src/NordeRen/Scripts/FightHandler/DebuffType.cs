/*
 * Names debuff effects by position from None at 0, so Stun is 5 and invincible is 13.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum DebuffType
	{
		None,
		Dot,
		AttackSpeedSlow,
		PhysicalAttackReduce,
		PhysicalDefenceReduce,
		Stun,
		ControlMind,
		Silence,
		ReduceHeal,
		ReduceAdditionDamage,
		ReducePercentDamage,
		HitRateDecrease,
		TalentMagicDefenceDecrease,
		invincible
	}
}
