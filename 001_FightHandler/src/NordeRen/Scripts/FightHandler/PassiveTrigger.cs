/*
 * Passive trigger events numbered by their place, from None at 0 through CriticalAttack at 21.
 */
namespace NordeRen.Scripts.FightHandler
{
	public enum PassiveTrigger
	{
		None,
		Start,
		Dead,
		TakeDamage,
		BeforeTakeNomalAttack,
		FirstTakeDamage,
		BeforeNormalAttack,
		FirstNormalAttack,
		DyingPhase,
		Dodge,
		AllyDead,
		EnemyDead,
		FightStart,
		UseSkill,
		KillTarget,
		ApplyHeal,
		BeforeAttack,
		BeforeHeal,
		LostHP,
		UseSP,
		UseSpKillSomeone,
		CriticalAttack
	}
}
