/*
 * UI hooks the fight code calls: power lines and bars, skill tips and cooldowns by index, death
 * notices, skill masking around a cast, and pausing and resuming the countdown.
 */
namespace NordeRen.Scripts.FightHandler
{
	public interface IFightUI
	{
		void UpdateUseSkillTip();

		void UpdateHeroPowerLine(HeroController hero, bool needAnimation = true);

		void UpdateMainHeroPowerBar(HeroController mainHero);

		void MaskSkillWhileCast();

		void UnmaskSkillAfterCast();

		void EnemyDead();

		void UpdateSkillCD(int index);

		void HeroDead(HeroController hero);

		void PauseCountDown();

		void ResumeCountDown();
	}
}
