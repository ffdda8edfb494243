/// <summary>Hero attribute keys of CortegeProperty.cortegeData shown by the lineup screen.</summary>
public class eHeroAttr
{
    public const int eHeroAttr_CriRate = (int)cortegePropertyDef.eruptRate;
    public const int eHeroAttr_CriDamage = (int)cortegePropertyDef.eruptDamage;
    public const int eHeroAttr_DoubleRate = (int)cortegePropertyDef.againstEruptRate;
    public const int eHeroAttr_HarmfulSkillRate = (int)cortegePropertyDef.eruptTenacity;
}

/// <summary>Duobao enemy_type; players are 1.</summary>
public enum eRivalType
{
    MONSTER = 2,
}

/// <summary>CortegeProperty.ScopeType: the companion's attack range.</summary>
public enum eAttackRange
{
    RANGE_COMMON = 0,
    RANGE_NEAR = 1,
    RANGE_MID = 2,
    RANGE_FAR = 3,
}

/// <summary>TianJiang's type 2: the search (explore) result.</summary>
public enum TianJiangSource
{
    FOR_SEARCH_ENEMY = 2,
}

/// <summary>Battlefield muster fights, equal to FightType.shachangdianbingFightWu/Wen.</summary>
public enum FightControllerType
{
    fctWuBingChang = 6,
    fctWenDeChang = 10,
}

/// <summary>FightLoot camp; the fight prizes pass 1 for the player's side.</summary>
public enum FightCampTypes
{
    MY = 1,
}

/// <summary>Duobao business types, equal to DuobaoViewBase.SubType (6 horse, 7 book).</summary>
public class DuobaoShowAndFightUI
{
    public static class eBusinessType
    {
        public const int Horse = 6;
    }
}
