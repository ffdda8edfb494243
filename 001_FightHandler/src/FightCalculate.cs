/*
 * Static combat formulas for a deterministic fight simulation. Each skill formula takes the
 * attacker (src), the target (des) and the skill, reads the skill's config from
 * FightController.ConfigHelper by skill.Def.ID, and returns an int: damage is negative, while
 * heals, durations, effect values and odds are positive. Skill level is raised to at least 1
 * before it is used. The chance helpers return values on a thousand scale, which matches Roll's
 * default range of 1 to 1000. Roll draws from a linear congruential sequence kept in static fields
 * and restarted by SetSeed, so the same seed and the same call order give the same rolls.
 */
using System;
using UnityEngine;

/// <summary>
/// Fight calculate.
/// </summary>
using NordeRen.Scripts.FightHandler;

public static class FightCalculate
{
    /// <summary>
    /// Current state of the Roll sequence. It is public and is reloaded from seed on the first Roll
    /// after each SetSeed.
    /// </summary>
    public static long nextRandom;

    /// <summary>
    /// Basic hit: the attacker's attack squared, divided by attack plus 30 times the target's
    /// physical defence, then scaled by the talisman damage-rate difference. Example: attack 100,
    /// defence 10 and zero rates give 10000 / 400 = 25, returned as -25. If attack plus 30 times
    /// defence is zero, the division fails.
    /// </summary>
    public static int CalDamage(HeroController src, HeroController des, SkillData skill)
    {
        long _damage = (long)src.PhysicalDamage * (long)src.PhysicalDamage;
        long damage = (long)(_damage / (src.PhysicalDamage + 30 * des.PhysicalDefence) *
                       (100.0f + (src.Data.TalismanAbsoluteDamageRate - des.Data.TalismanAbsoluteDefenceRate)) / 100.0f);
        // The floor of 1 means any hit deals at least 1, so the result is always -1 or lower.
        int ret = Math.Max(1, (int)damage);
        return (-ret);
    }

    public static int CaoCaoSkill(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        return (int)(level * 0.9f / 100.0f);
    }
    /// <summary>
    /// 受物理伤害
    /// </summary>
    public static int PhysicalAttackDamage(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        long _damage = (long)src.PhysicalDamage * (long)src.PhysicalDamage;
        // Adds the config's flat damage, the attack term scaled by damageBase, and a level term
        // that nears level squared times damagePlus as level grows. Example: at level 1 with zero
        // MagicDefence the level term is 3000/4000 = 0.75 of damagePlus. The whole sum is then
        // scaled by the talisman rate difference.
        long damage = (long)((skillconfig.damage + _damage / (src.PhysicalDamage + 30 * des.MagicDefence) * skillconfig.damageBase +
                              level * skillconfig.damagePlus * level * 3000f / (
                                  level * 3000 + 1000 + des.MagicDefence)) *
                       (100.0f + src.Data.TalismanAbsoluteDamageRate - des.Data.TalismanAbsoluteDefenceRate) / 100.0f);
        int ret = Math.Max(1, (int)damage);
        return (-ret);
    }

    /// <summary>
    /// 物理伤害受防御衰减，暂无衰减
    /// </summary>
    public static int SpecialAttackDamage(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        long _damage = (long)src.PhysicalDamage * (long)src.PhysicalDamage;
        // Same shape as PhysicalAttackDamage, but with 1500 and 2000 in the level term, so low
        // levels get a smaller share. Example: at level 1 with zero MagicDefence the factor is
        // 1500/3500, about 0.43 of damagePlus.
        long damage = (long)((skillconfig.damage + _damage / (src.PhysicalDamage + 30 * des.MagicDefence) * skillconfig.damageBase +
                              level * skillconfig.damagePlus * level * 1500f / (
                                  level * 1500 + 2000 + des.MagicDefence)) *
                       (100.0f + src.Data.TalismanAbsoluteDamageRate - des.Data.TalismanAbsoluteDefenceRate) / 100.0f);
        int ret = Math.Max(1, (int)damage);
        return (-ret);
    }

    /// <summary>
    /// 关羽技能，血量越低伤害越高
    /// </summary>
    public static int GuanYuAttackDamage(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        long _damage = (long)src.PhysicalDamage * (long)src.PhysicalDamage;
        // The level term is multiplied by 2 minus the attacker's HP fraction, which runs from 1 at
        // full HP to 2 at zero HP; half HP gives 1.5. Here skillconfig.damage is added outside the
        // talisman scaling, and damageBase is not applied to the attack term.
        long damage = (long)(skillconfig.damage +
                             (_damage / (src.PhysicalDamage + 30 * des.MagicDefence) +
                              (2 - (float)src.CurrentHP / src.MaxHP) * skillconfig.damagePlus * level * level *
                              3000f / (level * 3000 + 1000 +
                                                          des.MagicDefence)) *
                             (100.0f + src.Data.TalismanAbsoluteDamageRate - des.Data.TalismanAbsoluteDefenceRate) /
                             100.0f);
        int ret = Math.Max(1, (int)damage);
        return (-ret);
    }

    //吕布技能，必杀
    public static int BeheadDamage(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        int ret = 0;
        // Execute branch. If the target is at or below 6% of max HP, the hit deals exactly its
        // current HP. Example: max 1000 and current 50 returns -50. This branch has no floor of 1,
        // so a target at 0 HP returns 0.
        if (des.CurrentHP <= des.MaxHP * 0.06f)
        {
            ret = (int)des.CurrentHP;
        }
        else
        {
            long _damage = (long)src.PhysicalDamage * (long)src.PhysicalDamage;
            // Otherwise the level term is linear (level times damagePlus), not the squared form
            // used by the other skills.
            long damage = (int)((skillconfig.damage + _damage / (src.PhysicalDamage + 30 * des.MagicDefence) *
                                 skillconfig.damageBase + level * skillconfig.damagePlus) *
                                (100.0f + src.Data.TalismanAbsoluteDamageRate - des.Data.TalismanAbsoluteDefenceRate) /
                                100.0f);
            ret = Math.Max(1, (int)damage);
        }

        return (-ret);
    }

    //刘备技能，必杀
    public static int SlayAttackDamage(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        long _damage = (long)src.PhysicalDamage * (long)src.PhysicalDamage;
        // The whole damage is scaled by 1.5 minus half the target's HP fraction. This gives 1.0
        // against a full-HP target and 1.5 against one near zero; a target at half HP takes 1.25
        // times the damage.
        long damage = (long)((((1.5f - 0.5f * des.CurrentHP / des.MaxHP) *
                              ((skillconfig.damage +
                                _damage / (src.PhysicalDamage + 30 * des.MagicDefence) *
                                skillconfig.damageBase + level * skillconfig.damagePlus * level *
                                3000f / (level * 3000 +
                                    1000 + des.MagicDefence)) *
                               (100.0f + src.Data.TalismanAbsoluteDamageRate -
                                des.Data.TalismanAbsoluteDefenceRate) / 100.0f))));
        int ret = Math.Max(1, (int)damage);
        return (-ret);
    }

    //后羿技能
    public static int BossDamage(HeroController src, HeroController des, SkillData skill)
    {
        // Fixed multiple of the target's max HP, with no defence, talisman or floor applied.
        // BossDamage1 and BossDamage2 below follow the same pattern with 0.4 and 2.
        int damage = (int)(des.MaxHP * 4);
        return (-damage);
    }

    public static int BossDamage1(HeroController src, HeroController des, SkillData skill)
    {
        int damage = (int)(des.MaxHP * 0.4f);
        return (-damage);
    }

    public static int BossDamage2(HeroController src, HeroController des, SkillData skill)
    {
        int damage = (int)(des.MaxHP * 2);
        return (-damage);
    }

    public static int MaxHpDamage(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        // Damage equals the target's max HP times damageBase. For example, a damageBase of 0.1
        // removes a tenth of max HP, with no floor.
        int damage = (int)(des.MaxHP * skillconfig.damageBase);
        return (-damage);
    }

    public static int HealByCalDamage(HeroController src, HeroController des, SkillData skill)
    {
        // Negates CalDamage, so the result is a heal of at least 1 that uses the same attack and
        // defence formula.
        int ret = FightCalculate.CalDamage(src, des, skill);
        return (-ret);
    }

    public static int SrcHpHeal(HeroController src, HeroController des, SkillData skill)
    {
        // Positive result: a heal equal to the attacker's own max HP.
        int ret = (int)(src.MaxHP);
        return ret;
    }

    public static int PhysicalHeal(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        // Only the level term is divided by 100. Example: attack 200, healRate 0.5, level 10,
        // healPlus 50 and healBase 20 give 100 + 5 + 20 = 125.
        int ret = (int)(src.PhysicalDamage * skillconfig.healRate + level * skillconfig.healPlus / 100.0f +
                        skillconfig.healBase);
        return ret;
    }

    public static int DoctorHeal(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        // The base heal is scaled by 1 plus CureEffectRate percent, then flat CureEffect is added.
        // Example: base 100, rate 20 and CureEffect 5 give 125.
        int ret = (int)((src.PhysicalDamage * skillconfig.healRate + level * skillconfig.healPlus) *
                        (1.0f + src.Data.CureEffectRate / 100.0f) + src.Data.CureEffect);
        return ret;
    }

    public static int LevelHeal(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        // Linear in level. PowerBonus below uses the same healPlus and healBase fields with the
        // same formula.
        int ret = (int)(level * skillconfig.healPlus + skillconfig.healBase);
        return ret;
    }

    public static int PowerBonus(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        int ret = (int)(level * skillconfig.healPlus + skillconfig.healBase);
        return ret;
    }

    public static int BuffDuration(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        // Turns a duration into fight loops by dividing by gameTimeUnit (0.03). A base of 3 gives
        // about 100 loops, which fits FightConfig.loopPerSec of 33. Buff2Duration and
        // DebuffDuration do the same with their own base fields.
        int ret = (int)(skillconfig.buffDurationBase / ((float)FightConfig.gameTimeUnit));
        return ret;
    }

    public static int Buff2Duration(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        int ret = (int)(skillconfig.buff2DurationBase / ((float)FightConfig.gameTimeUnit));
        return ret;
    }

    public static int DebuffDuration(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        int ret = (int)(skillconfig.debuffDurationBase / ((float)FightConfig.gameTimeUnit));
        return ret;
    }

    public static int BuffValue(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        // Effect size is base plus level times per-level plus. Buff2Value and DebuffValue use the
        // same formula with their own fields.
        int ret = (int)(skillconfig.buffEffectBase + level * skillconfig.buffEffectPlus);
        return ret;
    }

    public static int AobaiBuffValue(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        // Ignores the config and returns 10 per level.
        int ret = level * 10;
        return ret;
    }

    public static int Buff2Value(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        int ret = (int)(skillconfig.buff2EffectBase + level * skillconfig.buff2EffectPlus);
        return ret;
    }

    public static int DebuffValue(HeroController src, HeroController des, SkillData skill)
    {
        int level = Math.Max(1, skill.Level);
        SkillConfig skillconfig = FightController.ConfigHelper.GetSkillConfig(skill.Def.ID);
        int ret = (int)(skillconfig.debuffEffectBase + level * skillconfig.debuffEffectPlus);
        return ret;
    }

    public static int DebuffOdds(HeroController src, HeroController des, SkillData skill)
    {
        int srclevel = src.Data.Level;
        int deslevel = des.Data.Level;

        float rate = 1.0f;
        // The level gap is raised to the power 1.5 and grows faster than linearly. A gap of 4
        // gives 8 and a gap of 9 gives 27.
        float _level = (float)Math.Pow(Math.Abs(srclevel - deslevel), 1.5);
        if (srclevel >= deslevel)
        {
            // An attacker at the same or higher level gets a bonus of gap^1.5/50. Example: 4
            // levels above gives 0.7 + 0.16 = 0.86, returned as 860.
            rate = 0.7f + _level / 50f;
        }
        else
        {
            // A lower-level attacker loses gap^1.5/100. Example: 4 levels below gives 0.62,
            // returned as 620. Neither branch is clamped, so large gaps go above 1000 or below 0.
            rate = 0.7f - _level / 100f;
        }

        return (int)(rate * 1000);
    }

    public static int CalculateHitChance(HeroController src, HeroController des)
    {
        float _n = (src.HitValue + des.DodgeValue / 6);
        // When hit and scaled dodge sum to zero, the method returns a full 1000.
        if (_n == 0)
        {
            return 1000;
        }

        // The hit-to-dodge ratio adds between 0 and 30 on top of a base of 70, and then the chance
        // stats shift it. Example: hit 5, dodge 5 and equal chances give 6/7·30 + 70 ≈ 95.7,
        // returned as about 957.
        float n = ((src.HitValue + 1f) / (src.HitValue + 1 + ((des.DodgeValue + 1) / 6)) * 100 *
                   0.3f + 70f + (src.HitChance - des.DodgeChance));

        return (int)(n * 10);
    }

    public static int CalculateCriticalChance(HeroController src, HeroController des)
    {
        // Percent difference turned into per-mille. Example: 15 minus 5 gives 100.
        float ret = (src.CriticalChance - des.ResistCriticalChance);

        return (int)(ret * 10);
    }

    public static int CalculateCriticalDamage(HeroController src, HeroController des)
    {
        // Equal critical damage and resistance give 150.
        float ret = (src.CriticalDamage - des.ResistCriticalDamage + 150);
        return (int)ret;
    }

    public static int MainHeroBeHitPlusPower(HeroController src, int damage)
    {
        // Power gained from a hit, proportional to the share of max HP lost. Losing 10% of max HP
        // gives 30 here and 40 in HeroBeHitPlusPower.
        return (int)(((float)damage) / src.MaxHP * 0.3f * 1000);
    }
    
    public static int HeroBeHitPlusPower(HeroController src, int damage)
    {
        return (int)(((float)damage) / src.MaxHP * 0.4f * 1000);
    }
    
    public static float RoundTo2Decimal(float value)
    {
        // Adds 0.005, then truncates through the int cast. For example, 1.234 becomes 1.23 and
        // 1.235 becomes 1.24. Negative inputs truncate toward zero, so this rounds half-up only
        // for non-negative values.
        int hundredths = (int)((value + 0.005f) * 100);
        return hundredths / 100.0f;
    }

    private static bool first = true;
    private static int seed;


    /// <summary>
    /// Resetting first makes the next Roll reload nextRandom from this seed and restart the
    /// sequence.
    /// </summary>
    public static void SetSeed(int _seed)
    {
        first = true;
        seed = _seed;
    }

    public static int Roll(int min = 1, int max = 1000)
    {
        if (first)
        {
            nextRandom = seed;
            first = false;
        }
        int modulus = 32767;
        // Linear congruential step. The modulus keeps the state in 0..32766 when the seed is
        // non-negative, and 32766 times 16807 fits easily in a long. Example: seed 0 gives 127773
        // % 32767 = 29472.
        nextRandom = (nextRandom * 16807L + 127773L) % modulus;
        // Maps the state into min..max by remainder. With the defaults, seed 0 first returns 1 +
        // 472 = 473. Values above min + 32766 cannot be produced.
        int tmp = (int)(min + (nextRandom % (max - min + 1)));
        return tmp;
    }
    
    /// <summary>
    /// Chooses a stat curve by type: 1 for HP, 2 for defence, 3 for attack. Any other type returns
    /// 1.
    /// </summary>
    public static float EnhanceEnemyNum(int wave, int fightPosition, int type)
    {
        float result = 1f;
        switch(type)
        {
            case 1:  // HP
                result = EnhanceEnemyHPNum(wave, fightPosition);
                break;
            case 2:  // 防
                result = EnhanceEnemyDefenceNum(wave, fightPosition);
                break;
            case 3:  // 攻
                result = EnhanceEnemyDamageNum(wave, fightPosition);
                break;
        }
        return result;
    } 
    
    public static float EnhanceEnemyHPNum(int wave, int fightPosition)
    {
        float result = 1f;
        switch(fightPosition)
        {
            case 1:  // tank
                // Quadratic in wave times 10. At wave 1 a tank slot gets 400 + 5300 = 5700, and
                // wave 0 gives 0. Slots outside 1 to 5 keep 1.
                result = wave * 10f * (wave *10f) * 4 + 530 * (wave * 10f);
                break;
            case 2:
            case 3: // 聚爆
                result = wave * 10f * (wave *10f) * 4.7f + 250 * (wave * 10f);
                break;
            case 4:
            case 5:  // dps
                // Slots 4 and 5 use wave times 5 in the square term, so wave 1 gives 215 + 2120 =
                // 2335.
                result = wave * 10f * (wave *5f) * 4.3f + 212 * (wave * 10f);
                break;
        }
        return result;
    }
    
    public static float EnhanceEnemyDefenceNum(int wave, int fightPosition)
    {
        float result = 1f;
        switch(fightPosition)
        {
            case 1:  // tank
                // At wave 1 a tank slot gets 18 + 1070 = 1088 defence.
                result = wave * 10f * (wave * 10f) * 0.18f + 107 * (wave * 10f);
                break;
            case 2:
            case 3:  // 聚爆
                result = wave * 10f * (wave * 10f) * 0.36f + 67 * (wave * 10f);
                break;
            case 4:
            case 5:  // dps
                result = wave * 10f * (wave * 10f) * 0.28f + 53 * (wave * 10f);
                break;
        }
        return result;
    }
    
    public static float EnhanceEnemyDamageNum(int wave, int fightPosition)
    {
        float result = 1f;
        switch(fightPosition)
        {
            case 1:  // tank
                // At wave 1 a tank slot gets 50 + 1750 = 1800 attack. Slots 4 and 5 have the
                // steepest square term at 1.18.
                result = wave * 10f * (wave * 10f) * 0.5f + 175 * (wave * 10f);
                break;
            case 2:
            case 3:  // 聚爆
                result = wave * 10f * (wave * 10f) * 0.93f + 146 * (wave * 10f);
                break;
            case 4:
            case 5:  // dps
                result = wave * 10f * (wave * 10f) * 1.18f + 170 * (wave * 10f);
                break;
        }
        return result;
    }
}
