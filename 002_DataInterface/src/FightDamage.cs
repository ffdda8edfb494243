/*
 * Holds one damage amount together with flags marking whether it was a critical hit and whether it
 * needs enhancing.
 */
using UnityEngine;

public class FightDamage
{
    public FightDamage(int damage, bool isCritical, bool needEnhance)
    {
        Damage = damage;
        IsCritical = isCritical;
        NeedEnhance = needEnhance;
    }
    
    public int Damage { get; set; }
    public bool IsCritical { get; set; }
    public bool NeedEnhance { get; set; }
}
