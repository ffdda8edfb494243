/*
 * Names each buff effect by its position. None is 0 and each later member is one more, so Hot is
 * 1, Invincible is 6, MaxHpIncrease is 25 and PhysicalDamagePrecentIncrease is 49.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum BuffType
	{
		None,
		Hot,
		AttackSpeedHaste,
		ReduceDamageTake,
		AbsorbDamage,
		ReflectDamage,
		Invincible,
		ImmunePhysical,
		ImmuneMagic,
		DamageIncreate,
		PhysicalDamageIncrease,
		PhysicalDefenceIncrease,
		MagicDamageIncrease,
		MagicDefenceIncrease,
		LifeSteal,
		IncreateAdditionalDamage,
		PreventDeath,
		UndeadBless,
		HitChanceIncrease,
		CriticalChanceIncrease,
		DodgeChanceIncrease,
		CriticalDamageIncrease,
		HealEffectIncrease,
		HitValueIncrease,
		DodgeValueIncrease,
		MaxHpIncrease,
		ReducePercentTaken,
		HealPlusPercent,
		ExecuteDamage,
		DyingDamage,
		OverpowerDamage,
		DauntlessDamage,
		HealDyingIncrease,
		TakeHealIncrease,
		KillDying,
		ReduceSkillDamageTaken,
		ResistDebuffChance,
		ReflectPercentDamage,
		TalentDodgeValueIncrease,
		TalentStackPhysicalDamage,
		TalentMagicDefenceIncrease,
		TalentSpDamageIncrease,
		TalentAdditionalDamageIncrease,
		TalentCriticalChanceIncrease,
		TalentHealPlus,
		TalentTakeHealPercentIncrease,
		ImmuneStun,
		ImmuneSlience,
		ImmuneInterrupt,
		/// <summary>
		/// Every member takes its number from its place, so inserting one higher up shifts every
		/// later value; if these integers are stored anywhere, add new members here at the end.
		/// </summary>
		PhysicalDamagePrecentIncrease
	}
}
