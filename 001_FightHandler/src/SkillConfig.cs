/*
 * A flat, serializable record of one skill's numbers, keyed by skillID and holding only public
 * fields: damage, heal, two buffs and a debuff as base and plus values, cooldown, heal rate and an
 * AI type code.
 */
using UnityEngine;
[System.Serializable]
public class SkillConfig
{
    public int skillID;
    public float damageBase;
    public float damagePlus;
    public float healBase;
    public float healPlus;
    public float buffDurationBase;
    public float buffEffectBase;
    public float buffEffectPlus;
    public float buff2DurationBase;
    public float buff2EffectBase;
    public float buff2EffectPlus;
    public float debuffDurationBase;
    public float debuffEffectBase;
    public float debuffEffectPlus;
    public float cdTime;
    public float damage;
    public float healRate;
    public int skillAIType;
}
