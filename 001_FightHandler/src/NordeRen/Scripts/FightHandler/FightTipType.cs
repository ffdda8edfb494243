/*
 * Tip kinds are numbered from 1, with CriticalIncrease through Misleading as 1 to 14; dodge reuses
 * Dodge's 5.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum FightTipType
	{
		CriticalIncrease = 1,
		SpeedIncrease,
		DamageIncrease,
		DefenceIncrease,
		Dodge,
		HitChanceDecrease,
		DamageDecrease,
		DefenceDecrease,
		HitMiss,
		GetRage,
		CriticalTip,
		Silence,
		ControlMind,
		Misleading,
		dodge = Dodge,
		invincible
	}
}
