/*
 * Holds a hero's setup and stats as settable properties with no logic. It covers identity and
 * level, power gain and cap, and skill IDs and levels for normal, talent, awake, PvP and the
 * MainHeroSp arrays. It also holds base combat stats, current HP and power, and loot.
 */
using System.Collections.Generic;

namespace NordeRen.Scripts.FightHandler
{
	public class HeroData
	{
		public bool IsDummy { get; set; }

		public long ID { get; set; }

		public int Level { get; set; }

		public int ResourceID { get; set; }

		public int TypeID { get; set; }

		public int PowerPerSecond { get; set; }

		public int MaxPower { get; set; }

		public int AttackPlusPower { get; set; }

		/// <summary>
		/// Array and list properties have no initial value, so they stay null until assigned.
		/// </summary>
		public int[] SkillSeq { get; set; }

		public int NormalSkillID { get; set; }

		public int TalentSkillID { get; set; }

		public int TalentSkillLevel { get; set; }

		public int AwakeSkillID { get; set; }

		public int AwakeSkillLevel { get; set; }

		public int[] MainHeroSpID { get; set; }

		public int[] MainHeroSpLevel { get; set; }

		public int[] MainHeroSpPlusLevel { get; set; }

		public int PvPSkillID { get; set; }

		public int PvPSkillLevel { get; set; }

		public int PVPSkillIndex { get; set; }

		public string HeroTalentList { get; set; }

		public string HeroSkillList { get; set; }

		public int EquipOrder { get; set; }

		public float TalismanAbsoluteDamageRate { get; set; }

		public float TalismanAbsoluteDefenceRate { get; set; }

		public int AbsoluteDamage { get; set; }

		public int AbsoluteDefence { get; set; }

		public int CureEffect { get; set; }

		public float CureEffectRate { get; set; }

		/// <summary>
		/// Hit point values use long while most other stats are int.
		/// </summary>
		public long CurrentHP { get; set; }

		public int CurrentPower { get; set; }

		public float BaseAttackSpeed { get; set; }

		public float BaseMoveSpeed { get; set; }

		public long BaseMaxHP { get; set; }

		/// <summary>
		/// Several stats come as both an int value and a float chance, such as BaseDodgeValue and
		/// BaseDodgeChance; how they combine is left to callers.
		/// </summary>
		public int BaseDodgeValue { get; set; }

		public float BaseDodgeChance { get; set; }

		public float BaseHitChance { get; set; }

		public float BaseResistCriticalChance { get; set; }

		public float BaseCriticalChance { get; set; }

		public int BaseHitValue { get; set; }

		public int BaseResistCriticalValue { get; set; }

		public int BaseCriticalValue { get; set; }

		public int BaseCriticalDamage { get; set; }

		public int BaseResistCriticalDamage { get; set; }

		public int BasePhysicalDamage { get; set; }

		public int BasePhysicalDefence { get; set; }

		public int BaseMagicDamage { get; set; }

		public int BaseMagicDefence { get; set; }

		public int BaseConfigAttackRange { get; set; }

		public List<FightLoot> Loot { get; set; }
	}
}
