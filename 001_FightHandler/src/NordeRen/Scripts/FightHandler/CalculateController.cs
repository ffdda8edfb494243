/*
 * Static front for combat formulas. Every method forwards to FightCalculate, either directly or by
 * using an enum value to pick which formula to run. The Get methods choose between a fixed value
 * and a computed one, so callers pass both and the enum decides which applies. Any enum value
 * without a case yields 0 and, only when FightConfig.DEBUG is set, logs the skill's Def.ID.
 * Durations become ints: formula results are truncated, and fixed values go through
 * FightController.GetGameTime.
 */
namespace NordeRen.Scripts.FightHandler
{
    public static class CalculateController
    {
        /// <summary>
        /// Each case passes source, target and skill unchanged to the same-named FightCalculate
        /// method. There is no NoCalculate case here, so a fixed value must be requested through
        /// GetCaculateValue instead.
        /// </summary>
        public static float CalculateValue(ValueCalculate calValue, HeroController src, HeroController target,
            SkillData processSkill)
        {
            float value = 0;
            switch (calValue)
            {
                case ValueCalculate.CalDamage:
                    value = FightCalculate.CalDamage(src, target, processSkill);
                    break;
                case ValueCalculate.CaoCaoSkill:
                    value = FightCalculate.CaoCaoSkill(src, target, processSkill);
                    break;
                case ValueCalculate.PhysicalAttackDamage:
                    value = FightCalculate.PhysicalAttackDamage(src, target, processSkill);
                    break;
                case ValueCalculate.SpecialAttackDamage:
                    value = FightCalculate.SpecialAttackDamage(src, target, processSkill);
                    break;
                case ValueCalculate.GuanYuAttackDamage:
                    value = FightCalculate.GuanYuAttackDamage(src, target, processSkill);
                    break;
                case ValueCalculate.BeheadDamage:
                    value = FightCalculate.BeheadDamage(src, target, processSkill);
                    break;
                case ValueCalculate.SlayAttackDamage:
                    value = FightCalculate.SlayAttackDamage(src, target, processSkill);
                    break;
                case ValueCalculate.BossDamage2:
                    value = FightCalculate.BossDamage2(src, target, processSkill);
                    break;
                case ValueCalculate.DoctorHeal:
                    value = FightCalculate.DoctorHeal(src, target, processSkill);
                    break;
                case ValueCalculate.SrcHpHeal:
                    value = FightCalculate.SrcHpHeal(src, target, processSkill);
                    break;
                case ValueCalculate.LevelHeal:
                    value = FightCalculate.LevelHeal(src, target, processSkill);
                    break;
                case ValueCalculate.PowerBonus:
                    value = FightCalculate.PowerBonus(src, target, processSkill);
                    break;
                case ValueCalculate.PhysicalHeal:
                    value = FightCalculate.PhysicalHeal(src, target, processSkill);
                    break;
                case ValueCalculate.HealByCalDamage:
                    value = FightCalculate.HealByCalDamage(src, target, processSkill);
                    break;
                case ValueCalculate.MaxHpDamage:
                    value = FightCalculate.MaxHpDamage(src, target, processSkill);
                    break;
                // Unlisted values fall through with value still 0, so the caller receives zero
                // damage or heal instead of an exception.
                default:
                    if (FightConfig.DEBUG)
                        FightController.LogError("can't get calculate for skill" + processSkill.Def.ID);
                    break;
            }

            return value;
        }

        /// <summary>
        /// Direct pass-through. The odds scale is whatever FightCalculate.DebuffOdds returns, which
        /// presumably pairs with Roll's default 1..1000 range.
        /// </summary>
        public static int DebuffOdds(HeroController src, HeroController des, SkillData skillData)
        {
            return FightCalculate.DebuffOdds(src, des, skillData);
        }

        /// <summary>
        /// Same dispatch pattern as CalculateValue, but for the three buff and debuff duration
        /// formulas. Any other value, including NoCalculate, returns 0.
        /// </summary>
        public static float CalculateDuration(DurationCaculate durationValue, HeroController src, HeroController target,
            SkillData processSkill)
        {
            float value = 0;
            switch (durationValue)
            {
                case DurationCaculate.BuffDuration:
                    value = FightCalculate.BuffDuration(src, target, processSkill);
                    break;
                case DurationCaculate.Buff2Duration:
                    value = FightCalculate.Buff2Duration(src, target, processSkill);
                    break;
                case DurationCaculate.DebuffDuration:
                    value = FightCalculate.DebuffDuration(src, target, processSkill);
                    break;
                default:
                    if (FightConfig.DEBUG)
                        FightController.LogError("can't get calculate for skill" + processSkill.Def.ID);
                    break;
            }

            return value;
        }

        /// <summary>
        /// BDValueCalculate.None selects the caller's fixedValue unchanged. Any listed value runs
        /// its formula and ignores fixedValue. An unlisted value returns 0.
        /// </summary>
        public static float GetBDCaculateValue(SkillData processSkill, BDValueCalculate calValue, float fixedValue,
            HeroController src, HeroController target)
        {
            float value = 0;
            if (calValue == BDValueCalculate.None)
            {
                value = fixedValue;
            }
            else
            {
                switch (calValue)
                {
                    case BDValueCalculate.BuffValue:
                        value = FightCalculate.BuffValue(src, target, processSkill);
                        break;
                    case BDValueCalculate.AobaiBuffValue:
                        value = FightCalculate.AobaiBuffValue(src, target, processSkill);
                        break;
                    case BDValueCalculate.Buff2Value:
                        value = FightCalculate.Buff2Value(src, target, processSkill);
                        break;
                    case BDValueCalculate.DebuffValue:
                        value = FightCalculate.DebuffValue(src, target, processSkill);
                        break;
                    default:
                        if (FightConfig.DEBUG)
                            FightController.LogError("can't get calculate for skill" + processSkill.Def.ID);
                        break;
                }
            }

            return value;
        }

        /// <summary>
        /// NoCalculate selects fixedValue; any other value is dispatched through CalculateValue,
        /// where an unhandled value yields 0.
        /// </summary>
        public static float GetCaculateValue(SkillData processSkill, ValueCalculate calValue, float fixedValue,
            HeroController src, HeroController target)
        {
            float value = 0;
            if (calValue != ValueCalculate.NoCalculate)
            {
                value = CalculateValue(calValue, src, target, processSkill);
            }
            else
            {
                value = fixedValue;
            }

            return value;
        }

        /// <summary>
        /// With a formula, the float result is truncated by the int cast, so 12.9 becomes 12. With
        /// NoCalculate, fixedDuration is converted by FightController.GetGameTime, the same
        /// conversion LockTargetState uses to turn a delay into ticks.
        /// </summary>
        public static int GetCaculateDuration(SkillData processSkill, DurationCaculate durationFightCalculate,
            float fixedDuration, HeroController src, HeroController target)
        {
            int duration = 0;
            if (durationFightCalculate != DurationCaculate.NoCalculate)
            {
                duration = (int)CalculateDuration(durationFightCalculate, src, target, processSkill);
            }
            else
            {
                duration = FightController.GetGameTime(fixedDuration);
            }

            return duration;
        }

        /// <summary>
        /// Default bounds are 1 and 1000; the inclusive or exclusive handling is left to
        /// FightCalculate.Roll.
        /// </summary>
        public static int Roll(int min = 1, int max = 1000)
        {
            return FightCalculate.Roll(min, max);
        }

        /// <summary>
        /// 因素：攻方命中+攻方等级-守方等级-守方闪避
        /// </summary>
        /// <returns>The hit chance.</returns>
        /// <param name="src">Source.</param>
        /// <param name="target">Target.</param>
        public static float CalculateHitChance(HeroController src, HeroController target)
        {
            return FightCalculate.CalculateHitChance(src, target);
        }

        /// <summary>
        /// 因素：攻方暴击+攻方=守方等级
        /// </summary>
        /// <returns>The critical chance.</returns>
        /// <param name="src">Source.</param>
        /// <param name="target">Target.</param>
        public static float CalculateCriticalChance(HeroController src, HeroController target)
        {
            return FightCalculate.CalculateCriticalChance(src, target);
        }

        /// <summary>
        /// Pass-through with no summary; the integer result comes straight from
        /// FightCalculate.CalculateCriticalDamage.
        /// </summary>
        public static int CalculateCriticalDamage(HeroController src, HeroController target)
        {
            return FightCalculate.CalculateCriticalDamage(src, target);
        }
        /// <summary>
        /// 弓箭手 蓄力 Passive Power 公式
        /// </summary>
        /// <param name="src"></param>
        /// <param name="damage"></param>
        /// <returns></returns>
        public static int HeroBeHitPlusPower(HeroController src, int damage) {
            return FightCalculate.HeroBeHitPlusPower(src, damage);
        }
        /// <summary>
        /// 城池 怒火 Passive Power 公式
        /// </summary>
        /// <param name="src"></param>
        /// <param name="damage"></param>
        /// <returns></returns>
        public static int MainHeroBeHitPlusPower(HeroController src, int damage) {
            return FightCalculate.MainHeroBeHitPlusPower(src, damage);
        }
    }
}
