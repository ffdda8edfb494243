/// <summary>Fight types for FightEndUIHandle's "FightType"; the elite boss is FightType.eliteBossTaishouFight.</summary>
public enum eFightType
{
    eft_elite_boss = 14,
}
