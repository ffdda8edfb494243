// Kinds and codes the screens compare with server and config values. Object types follow the
// ObjectType numbering, role properties RolePropertyDef, VIP table keys VipProperty, item fields
// ItemPropertyDef and hero fields cortegePropertyDef.

public enum datafield
{
    /// <summary>
    /// Plain numbers, not tied to another enum as most members here are.
    /// </summary>
    VIP = 1,
    HuoDongLimit = 5,
}

public enum roleDef
{
    /// <summary>
    /// These members carry RolePropertyDef numbers, so they compare directly with role property
    /// keys.
    /// </summary>
    CortegeCount = (int)RolePropertyDef.cortegeCount,
    CheerCortegeCount = (int)RolePropertyDef.cheerCortegeCount,
    TeamFightCapacity = (int)RolePropertyDef.teamFightCapacity,
    VipBag = (int)RolePropertyDef.vipBagFlag,
}

public enum vipBagDef
{
    VIP31 = 31,
}

public enum targetMask
{
    /// <summary>
    /// Each value is the ObjectType number of the kind named.
    /// </summary>
    OBJECT_ROLE = (int)ObjectType.role,
    OBJECT_CORTEGE = (int)ObjectType.cortege,
    OBJECT_ITEM = (int)ObjectType.item,
    OBJECT_CORTEGE_DEBRIS = (int)ObjectType.cortegeDebris,
    OBJECT_ITEM_DEBRIS = (int)ObjectType.itemDebris,
}

public enum relationTypeDef
{
    /// <summary>
    /// Relation kinds use the same numbers as the add-friend and add-blacklist request types.
    /// </summary>
    RELATION_FRIEND = (int)eMsgRequestType.ADD_FRIEND,
    RELATION_BLACK = (int)eMsgRequestType.ADD_BLACKLIST,
}

public enum itemPropertyDef
{
    TypeID = (int)ItemPropertyDef.typeId,
    Level = (int)ItemPropertyDef.level,
    EquipOrder = (int)ItemPropertyDef.equipOrder,
    IntensifyLevel = (int)ItemPropertyDef.intensifyLevel,
    /// <summary>
    /// The name differs from its source field: the value is ItemPropertyDef.inlayAgate.
    /// </summary>
    InlayStone = (int)ItemPropertyDef.inlayAgate,
    RefinePhysicalAttackPlus = (int)ItemPropertyDef.refinePhysicalAttackPlus,
    RefineMaxHpPlus = (int)ItemPropertyDef.refineMaxHpPlus,
    RefinePhysicalDefencePlus = (int)ItemPropertyDef.refinePhysicalDefencePlus,
    RefineMagicDefencePlus = (int)ItemPropertyDef.refineMagicDefencePlus,
    RefineVeracityPlus = (int)ItemPropertyDef.refineVeracityPlus,
    RefineDuckPlus = (int)ItemPropertyDef.refineDuckPlus,
    RefineFinalDamagePlus = (int)ItemPropertyDef.refineFinalDamagePlus,
    RefineFinalDamageSubtract = (int)ItemPropertyDef.refineFinalDamageSubtract,
    RefineMagicAttackPlus = (int)ItemPropertyDef.refineMagicAttackPlus,
    PhysicalAttackPlus = (int)ItemPropertyDef.physicalAttackPlus,
    MagicAttackPlus = (int)ItemPropertyDef.magicAttackPlus,
    PhysicalDefencePlus = (int)ItemPropertyDef.physicalDefencePlus,
    MagicDefencePlus = (int)ItemPropertyDef.magicDefencePlus,
    MaxHpPlus = (int)ItemPropertyDef.maxHpPlus,
    DuckPlus = (int)ItemPropertyDef.duckPlus,
    VeracityPlus = (int)ItemPropertyDef.veracityPlus,
    CritRatePlus = (int)ItemPropertyDef.critRatePlus,
    DecritRatePlus = (int)ItemPropertyDef.decritRatePlus,
    CritDamagePlus = (int)ItemPropertyDef.critDamagePlus,
    DecritDamagePlus = (int)ItemPropertyDef.decritDamagePlus,
    HealPlus = (int)ItemPropertyDef.healPlus,
    HealRatePlus = (int)ItemPropertyDef.healRatePlus,
    DuckRatePlus = (int)ItemPropertyDef.duckRatePlus,
    VeracityRatePlus = (int)ItemPropertyDef.veracityRatePlus,
    AllPhysicalAttackPlus = (int)ItemPropertyDef.allPhysicalAttackPlus,
    AllMagicAttackPlus = (int)ItemPropertyDef.allMagicAttackPlus,
    AllPhysicalDefencePlus = (int)ItemPropertyDef.allPhysicalDefencePlus,
    AllMagicDefencePlus = (int)ItemPropertyDef.allMagicDefencePlus,
    AllMaxHpPlus = (int)ItemPropertyDef.allMaxHpPlus,
    AllDuckPlus = (int)ItemPropertyDef.allDuckPlus,
    AllVeracityPlus = (int)ItemPropertyDef.allVeracityPlus,
    AllCritRatePlus = (int)ItemPropertyDef.allCritRatePlus,
    AllDecritRatePlus = (int)ItemPropertyDef.allDecritRatePlus,
    PhysicalAttackRate = (int)ItemPropertyDef.physicalAttackRate,
    MaxHpRate = (int)ItemPropertyDef.maxHpRate,
    FinalDamagePlusRate = (int)ItemPropertyDef.finalDamagePlusRate,
    FinalDamageSubtracRate = (int)ItemPropertyDef.finalDamageSubtracRate,
    MagicAttackRate = (int)ItemPropertyDef.magicAttackRate,
}

public enum ePropertyName
{
    /// <summary>
    /// ePropertyName and ePropertyList give the same four hero fields the same numbers, so casting
    /// a value from one to the other keeps its meaning.
    /// </summary>
    MAX_HP = (int)cortegePropertyDef.maxHp,
    PHYSICAL_ATTACK = (int)cortegePropertyDef.physicalAttack,
    PHYSICAL_DEFENCE = (int)cortegePropertyDef.physicalDefence,
    MAGIC_DEFENCE = (int)cortegePropertyDef.magicDefence,
}

public enum ePropertyList
{
    ATTR_MAXHP = (int)cortegePropertyDef.maxHp,
    ATTR_PHYSICALATTACK = (int)cortegePropertyDef.physicalAttack,
    ATTR_PHYSDEF = (int)cortegePropertyDef.physicalDefence,
    ATTR_MAGICDEF = (int)cortegePropertyDef.magicDefence,
}

public enum eCortegeDataIndex
{
    /// <summary>
    /// Takes its value from a field index of DataInterface.eCortegeAdvanceValuesField, not from
    /// cortegePropertyDef.
    /// </summary>
    ADVANCE_ABILITY_LV1 = (int)DataInterface.eCortegeAdvanceValuesField.OpenTalentID,
}

public enum MapParamType
{
    /// <summary>
    /// Every member carries a refine field number from ItemPropertyDef under a different name.
    /// </summary>
    MPT_PhyAttack = (int)ItemPropertyDef.refinePhysicalAttackPlus,
    MPT_HPRestore = (int)ItemPropertyDef.refineMaxHpPlus,
    MPT_NormalAttackDec = (int)ItemPropertyDef.refinePhysicalDefencePlus,
    MPT_AuraEffect = (int)ItemPropertyDef.refineVeracityPlus,
    MPT_BlockEffect = (int)ItemPropertyDef.refineDuckPlus,
    MPT_SkillDamageInc = (int)ItemPropertyDef.refineFinalDamagePlus,
    MPT_SkillDamageDec = (int)ItemPropertyDef.refineFinalDamageSubtract,
    MPT_MagicAttack = (int)ItemPropertyDef.refineMagicAttackPlus,
}

public enum enumPropLink
{
    /// <summary>
    /// These are VipProperty keys for the VIP-up charge, bag type, bag price and bag prize.
    /// </summary>
    viplv_up_link_charge = (int)VipProperty.ChargeGold,
    viplv_up_link_price_type = (int)VipProperty.vipBagTypeId,
    viplv_up_link_price = (int)VipProperty.vipBagPrice,
    viplv_up_link_prize = (int)VipProperty.vipBagPrize,
}

public enum enumRoleProperty
{
    /// <summary>
    /// All members take VipProperty key numbers, not RolePropertyDef numbers.
    /// </summary>
    FishRecruitMask = (int)VipProperty.MysticalRefreshLimit,
    FishReceiverMask = (int)VipProperty.SpiritRefreshLimit,
    FishEnergyMask = (int)VipProperty.strengthBuyLimit,
    FishTradeMask = (int)VipProperty.energyBuyLimit,
    FishSpeedIncRevo = (int)VipProperty.eliteBuyFightCount,
    FishSpeedIncBomb = (int)VipProperty.changeSilverCount,
    FishSpeedIncDisco = (int)VipProperty.shachangdianbingBuyCount,
    FishSpeedIncGold = (int)VipProperty.cangbaotuBuyCount,
    FishSpeedIncCrystal = (int)VipProperty.loyalFreeVisitCount,
    ExploreAssist = (int)VipProperty.ExploitRefreshLimit,
    Exploit = (int)VipProperty.randomCardCount,
    Promotion = (int)VipProperty.fightSpeedRate,
    Skill = (int)VipProperty.tollgate10NoCd,
    Technology = (int)VipProperty.fightSkip,
    FishBlowMask = (int)VipProperty.buyClanBossAttackCount,
}

public enum enumUpgradeLevelPackage
{
    /// <summary>
    /// Equals the gold coin object type.
    /// </summary>
    FGOLD = (int)ObjectType.goldCoin,
}

public enum ActivityFunction
{
    /// <summary>
    /// Each member carries an ActivityType number, and the names do not follow the ActivityType
    /// names.
    /// </summary>
    Boss = (int)ActivityType.recovery,
    Manghan = (int)ActivityType.manhanquanxi,
    Duobao = (int)ActivityType.duobaoqibing,
    PK = (int)ActivityType.heroTop,
    Manyishichang = (int)ActivityType.manyizhiluan,
    Dian = (int)ActivityType.shachangdianbing,
    Zhulu = (int)ActivityType.zhuluzhongyuan,
    Loulan = (int)ActivityType.zhengzhanloulan,
    Mingjiang = (int)ActivityType.mingjiangbaifang,
    Ggzj = (int)ActivityType.guoguanzhanjiang,
    Shanggumaolu = (int)ActivityType.sangumaolu,
    Prepare = (int)ActivityType.exam,
}

public enum PropertyType
{
    CORTEGE = (int)ObjectType.cortege,
}

public enum PropertyClassify
{
    /// <summary>
    /// Equip and SuitAttr share one value. Enum.ToString on that value may return either name, and
    /// a switch cannot use both as case labels.
    /// </summary>
    Equip = (int)ObjectType.item,
    SuitAttr = (int)ObjectType.item,
}

public enum TableName
{
    /// <summary>
    /// The two table names carry the cortege and item object types.
    /// </summary>
    Item4 = (int)ObjectType.cortege,
    Item5 = (int)ObjectType.item,
}

public enum PrizeType
{
    /// <summary>
    /// Prize kinds map onto five ObjectType numbers, debris types included.
    /// </summary>
    Hero = (int)ObjectType.cortege,
    Item = (int)ObjectType.item,
    Gem = (int)ObjectType.agate,
    Job = (int)ObjectType.cortegeDebris,
    Equipment = (int)ObjectType.itemDebris,
}

public enum ePrizeType
{
    /// <summary>
    /// Both members take debris object types.
    /// </summary>
    card = (int)ObjectType.cortegeDebris,
    System = (int)ObjectType.itemDebris,
}

public enum eATTACH_OBJECT
{
    /// <summary>
    /// The first member carries the NPC object type; the other two carry cortege and item.
    /// </summary>
    EATTACH_OBJECT_FAREST_TOP_NPC = (int)ObjectType.npc,
    EATTACH_OBJECT_HERO = (int)ObjectType.cortege,
    EATTACH_OBJECT_ITEM = (int)ObjectType.item,
}

public enum eAttachType
{
    // Its callers show cortege type ids under it (the Loulan rivals' and prize heroes), as LouLanUIHandle shows the prize under 4.
    item = (int)ObjectType.cortege,
}

public enum eActionAttachType
{
    /// <summary>
    /// Equals the cortege object type.
    /// </summary>
    AAT_COSTUME = (int)ObjectType.cortege,
}

public enum eItemTypeEntity
{
    /// <summary>
    /// Equals the cortege object type, like eIT_HERO's neighbours in other enums; eIT_XUNYUBAO
    /// equals the item object type.
    /// </summary>
    eIT_HERO = (int)ObjectType.cortege,
    eIT_XUNYUBAO = (int)ObjectType.item,
}

public enum eItemType
{
    /// <summary>
    /// eItemType and eResType give Cortege and Item the same numbers.
    /// </summary>
    Cortege = (int)ObjectType.cortege,
    Item = (int)ObjectType.item,
}

public enum eResType
{
    Cortege = (int)ObjectType.cortege,
    Item = (int)ObjectType.item,
}

public enum ePackageType
{
    CORTEGE = (int)ObjectType.cortege,
}

public enum eOBJECT_TYPE
{
    EOBJECT_TYPE_ITEM = (int)ObjectType.item,
}

public enum eDaoJuType
{
    zuoqi = (int)ObjectType.item,
}

public enum eSourceShowObjType
{
    eObjectType_Equip = (int)ObjectType.item,
}

public enum eFateObjectType
{
    FATE_OBJECT_EQUIP = (int)ObjectType.item,
}

public enum eFateType
{
    /// <summary>
    /// FRIENDS takes the cortege object type and UNION takes the item object type.
    /// </summary>
    FRIENDS = (int)ObjectType.cortege,
    UNION = (int)ObjectType.item,
}

public enum UnitType
{
    /// <summary>
    /// Chains through targetMask, so it ends at ObjectType.item as well.
    /// </summary>
    UNIT_ITEM = (int)targetMask.OBJECT_ITEM,
}

public enum eRewardType
{
    /// <summary>
    /// Equip takes the item object type; the two hero members take the gold and silver coin types.
    /// </summary>
    Equip = (int)ObjectType.item,
    HeroGold = (int)ObjectType.goldCoin,
    HeroSilver = (int)ObjectType.silverCoin,
}

public enum eCharacterProperty
{
    Silver = (int)ObjectType.silverCoin,
}

public enum eRoleAttr
{
    /// <summary>
    /// These are role property numbers, currencies included.
    /// </summary>
    REPUTATION = (int)RolePropertyDef.reputation,
    EXPLOIT = (int)RolePropertyDef.exploit,
    SOUL = (int)RolePropertyDef.spiritCoin,
    ADMIRAL_POWER = (int)RolePropertyDef.adminPower,
}

public enum eArrachType
{
    /// <summary>
    /// Each prize kind is the RolePropertyDef number of the currency or stat it adds to.
    /// </summary>
    ARTIFACT_PRIZE_TYPE_COPPER = (int)RolePropertyDef.spiritCoin,
    ARTIFACT_PRIZE_TYPE_QI_POINT = (int)RolePropertyDef.qiCoin,
    ARTIFACT_PRIZE_TYPE_XI_POINT = (int)RolePropertyDef.xiCoin,
    ARTIFACT_PRIZE_TYPE_BILITI = (int)RolePropertyDef.strength,
    ARTIFACT_PRIZE_TYPE_TILI = (int)RolePropertyDef.energy,
}

public enum ePropID
{
    /// <summary>
    /// Takes the energy role property. This is a different source from eBuyItemType.Stamina, which
    /// is the literal 2.
    /// </summary>
    stamina = (int)RolePropertyDef.energy,
}

public enum eBuyItemType
{
    Stamina = 2,
}

public enum CardType
{
    DEBRIS = 110000000,
}

public enum GoodsType
{
    /// <summary>
    /// Item main-type numbers, unlike the ObjectType-based enums above.
    /// </summary>
    XiaoHao = (int)ItemMainType.Item,
    ZhuangBei = (int)ItemMainType.equip,
}

public enum eItemCatalogue
{
    HighLevelRune = (int)ItemMainType.tailisman,
}

public enum SubDebrisType
{
    huishenshi = (int)ItemSubType.material,
}

public enum ITEM_ID
{
    /// <summary>
    /// Each member is an ItemTypeId number for the three hero upgrade items.
    /// </summary>
    UPGRADE_SMALL = (int)ItemTypeId.lowCortegeUpgradeItem,
    UPGRADE_MIDDLE = (int)ItemTypeId.middleCortegeUpgradeItem,
    UPGRADE_BIG = (int)ItemTypeId.highCortegeUpgradeItem,
}

public enum eEquipQuality
{
    /// <summary>
    /// Consecutive values from 1 to 4.
    /// </summary>
    JIA = 1,
    YI = 2,
    BING = 3,
    DING = 4,
}

public enum eItemQualityEntity
{
    /// <summary>
    /// Ascending values run from purple at 2 to green at 4.
    /// </summary>
    eIQ_Purple = 2,
    eIQ_Blue = 3,
    eIQ_Green = 4,
}

public enum HeroRankType
{
    ROBOT = 2,
}

public enum eWaitTime
{
    /// <summary>
    /// The value is the number of seconds the name states.
    /// </summary>
    FIVE_SECOND = 5,
}

public enum eMessageType
{
    /// <summary>
    /// Zero is the success code.
    /// </summary>
    SUCCESS = 0,
}

public enum TollgateType
{
    /// <summary>
    /// The scenario tollgate type is 0, the enum's default value.
    /// </summary>
    TT_scenario = 0,
}

public enum PropertyRefreshFlag
{
    eRefreshFlag_Kind = 1,
}

/// <summary>
/// Has no members, so only the default value 0 can be held without a cast.
/// </summary>
public enum RecycleObjType
{
}
