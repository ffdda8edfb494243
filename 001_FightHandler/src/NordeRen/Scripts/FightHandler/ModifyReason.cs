/*
 * Change reasons, from None at 0 through GivePower at 17; ADD_POWER_BY_EVENT shares FoodEvent's
 * value of 16.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum ModifyReason
	{
		None,
		PassScene,
		SelfAttack,
		HeroAttack,
		KillHero,
		SelfBeHit,
		HeroBeHit,
		Skill,
		LifeSteal,
		DamageFeadback,
		PerSecondAdd,
		PerFrameAdd,
		ReflectDamage,
		UseSp,
		Hot,
		Dot,
		FoodEvent,
		GivePower,
		ADD_POWER_BY_EVENT = FoodEvent,
		Story,
		Regeneration,
		Other
	}
}
