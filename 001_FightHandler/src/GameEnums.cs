/// <summary>
/// Numeric codes used as ids and property keys, one enum per kind of id. Several enums end with
/// alias members that reuse an earlier member's value, so many names can stand for one number. When
/// a value has several names, which one ToString or Enum.GetName returns is not defined, so compare
/// values rather than printed names. Some enums number the same idea differently, so an int cast
/// from one to another does not keep its meaning. Most enums have no member for 0, which is what
/// default(T) and an unset field hold.
/// </summary>
public enum FightType
{
    /// <summary>
    /// Values 1 to 16 run without gaps. A switch cannot list both a member and its alias as case
    /// labels, because C# rejects two cases with one constant value: manyiFight and
    /// manyizhiluanFight are both 2.
    /// </summary>
    tollgateFight = 1,
    manyizhiluanFight = 2,
    compareFight = 3,
    heroTopFight = 4,
    duobaoqibingFightHorse = 5,
    shachangdianbingFightWu = 6,
    loulanFight = 7,
    eliteTollgateFight = 8,
    duobaoqibingFightBook = 9,
    shachangdianbingFightWen = 10,
    guoguanzhanjiangFight = 11,
    familybossFight = 12,
    eliteBossManyiFight = 13,
    eliteBossTaishouFight = 14,
    clanSafeGuardFight = 15,
    clanSevenGroupFight = 16,
    // Names the fight scene uses. 17 to 20 are fight kinds no server type above stands for.
    manyiFight = manyizhiluanFight,
    singleBattle = tollgateFight,
    eFightType_InvitePK = guoguanzhanjiangFight,
    /// <summary>
    /// These four take new numbers after 16, so (FightType)17 prints as MultiAthletics, the only
    /// name for that value.
    /// </summary>
    MultiAthletics = 17,
    RealtimeMultiplayer = 18,
    escortFight = 19,
    loopFight = 20,
}

/// <summary>
/// Gender puts MALE at 1, but RoleGenders puts Male at 0. An int cast between the two enums
/// therefore changes the sex: 1 is MALE here and Famale there.
/// </summary>
public enum Gender
{
    UNKNOW = 0,
    MALE = 1,
    FEMALE = 2,
}

public enum GuideStepList
{
    /// <summary>
    /// Every value is set explicitly, from 0 to 33 with no gaps or aliases, so a new step needs its
    /// own number; 34 is the next free one.
    /// </summary>
    createRole = 0,
    fightShow = 1,
    fightOne = 2,
    putOnFirstCortege = 3,
    fightTwo = 4,
    fightThree = 5,
    fightFour = 6,
    advanceCortege = 7,
    putOnSkill = 8,
    upgradeSkill = 9,
    fightFive = 10,
    firstUpgradeEquip = 11,
    fightSix = 12,
    get1stSeatCortege = 13,
    take1stSeatCortege = 14,
    get1stSeatCortegeAgain = 15,
    putOnSecondCortege = 16,
    upgradeCortege = 17,
    fightSeven = 18,
    getMapPrize = 19,
    getTaskPrize = 20,
    upgradeToLv6 = 21,
    getUpgradeGift = 22,
    upgradeToLv7 = 23,
    checkIn = 24,
    upgradeToLv8 = 25,
    duobaoqibing = 26,
    debrisCompose = 27,
    upgradeToLv12 = 28,
    get2ndSeatCortege = 29,
    take2ndSeatCortege = 30,
    get2ndSeatCortegeAgain = 31,
    upgradeToLv13 = 32,
    heroTop = 33,
}

/// <summary>
/// Declaration order is not value order here, since DailyCharge (22) is declared before
/// TreasureHunt (21). Enum.GetValues returns the members sorted by value, not as declared.
/// </summary>
public enum HuoDongType
{
    None = 0,
    DengJiLiBao = 1,
    QianDao = 2,
    ChengZhangJiJin = 3,
    MaLaChuanCai = 4,
    CiDengSongJia = 5,
    VipTeHui = 6,
    ZhenYingZhaoJiang = 7,
    ShouChongYouLi = 8,
    ChaoZhiYueKa = 9,
    ChongZhiLeiJi = 10,
    XiaoFeiLeiJi = 11,
    XianShiDuiHuan = 12,
    Roulette = 13,
    FortuneWheel = 14,
    TopShengWangFanBei = 15,
    ScdbTiaoZhanFanBei = 16,
    ZlzyLianBingFanBei = 17,
    DengLuJiangLi = 18,
    MidAutumn = 19,
    GroupBuying = 20,
    DailyCharge = 22,
    TreasureHunt = 21,
    ChongZRank = 23,
    ChongDouble = 24,
    /// <summary>
    /// MysteriousBusinessman at 1001 is the only value above 24.
    /// </summary>
    MysteriousBusinessman = 1001,
    // Names the activity screens use for the members above; one activity, one number.
    Empty = None,
    HUODONG_TYPE_NONE = None,
    SHENJI_LIBAO = DengJiLiBao,
    QIANDAO = QianDao,
    TOUZI_JIJIN = ChengZhangJiJin,
    PK_REWARD = MaLaChuanCai,
    CHUANCAI = MaLaChuanCai,
    VIP_GIFT = VipTeHui,
    VIPTeHui = VipTeHui,
    HUOGUO_ZHAOJIANG = ZhenYingZhaoJiang,
    ZYZJ = ZhenYingZhaoJiang,
    CHONGZHI_HAOLI = ShouChongYouLi,
    JIYIN_YUEKA = ChaoZhiYueKa,
    CHONGZHI_LEIJI = ChongZhiLeiJi,
    XIAOFEI_LEIJI = XiaoFeiLeiJi,
    DUIHUAN_LIBAO = XianShiDuiHuan,
    ROULETTE = Roulette,
    FORTUNE_WHEEL = FortuneWheel,
    /// <summary>
    /// HUODONG_TYPE_BROWSE, XingYunLunPan and FORTUNE_WHEEL are all 14, so each one compares equal
    /// to FortuneWheel.
    /// </summary>
    HUODONG_TYPE_BROWSE = FortuneWheel,
    XingYunLunPan = FortuneWheel,
    /// <summary>
    /// TURNTABLE through TeamBuySale all equal 15, LANSHAN through SingleBuySale all equal 16, and
    /// ZILONGZIYUN through LimitedTimeBuySale all equal 17.
    /// </summary>
    TURNTABLE = TopShengWangFanBei,
    ZHANLIPHB = TopShengWangFanBei,
    ZHULUKINGDOM = TopShengWangFanBei,
    TeamBuySale = TopShengWangFanBei,
    LANSHAN = ScdbTiaoZhanFanBei,
    SHACHANG = ScdbTiaoZhanFanBei,
    ZHANSHACHANG = ScdbTiaoZhanFanBei,
    SingleBuySale = ScdbTiaoZhanFanBei,
    ZILONGZIYUN = ZlzyLianBingFanBei,
    ZHULU = ZlzyLianBingFanBei,
    FIGHTKING = ZlzyLianBingFanBei,
    LimitedTimeBuySale = ZlzyLianBingFanBei,
    LOGIN_GIFT = DengLuJiangLi,
    LOGIN_PRIZE = DengLuJiangLi,
    LoginPrize = DengLuJiangLi,
    MID_AUTUMN = MidAutumn,
    GROUP_BUYING = GroupBuying,
    /// <summary>
    /// LOGIN_REWARD takes TreasureHunt's value 21, while LOGIN_GIFT, LOGIN_PRIZE and LoginPrize
    /// take DengLuJiangLi's value 18.
    /// </summary>
    LOGIN_REWARD = TreasureHunt,
    QuanMinXunBao = TreasureHunt,
    WELLCOME_FAN = DailyCharge,
    CHONGZHI_RANK = ChongZRank,
    RechargeRank = ChongZRank,
    CHONGZHI_DOUBLE = ChongDouble,
    BUSSINESSMAN_GIFT = MysteriousBusinessman,
    QIREN = MysteriousBusinessman,
}

public enum ItemCanUseType
{
    none = 0,
    normal = 1,
    drawingItem = 2,
    loyalItem = 3,
    /// <summary>
    /// selectBag is 4 here but 14 in ItemSubType; the two enums share the name, not the value.
    /// </summary>
    selectBag = 4,
}

/// <summary>
/// No member is 0, so default(ItemMainType) matches none of these.
/// </summary>
public enum ItemMainType
{
    Item = 1,
    equip = 2,
    tailisman = 3,
}

/// <summary>
/// Values come in bands with gaps between them: 1–17, 29–45, 51–59, 61–65, 71–83, 91–99, 101–105,
/// 151–166, 181–189, 191–205, 211–219, 221–225 and 230. A number inside a gap, such as 18 or 150,
/// has no name.
/// </summary>
public enum ItemPropertyDef
{
    typeId = 1,
    name = 2,
    quality = 3,
    mainType = 4,
    subType = 5,
    topLevel = 6,
    rarity = 7,
    canStack = 8,
    equipIndex = 9,
    unitType = 10,
    itemExp = 11,
    talentList = 12,
    resource = 13,
    composeCount = 14,
    canUse = 15,
    scriptFun = 16,
    order = 17,
    strengthPlus = 29,
    energyPlus = 30,
    basePhysicalAttackPlus = 31,
    baseMagicAttackPlus = 32,
    basePhysicalDefencePlus = 33,
    baseMagicDefencePlus = 34,
    baseMaxHpPlus = 35,
    baseDuckPlus = 36,
    baseVeracityPlus = 37,
    baseDuckRatePlus = 38,
    baseVeracityRatePlus = 39,
    baseCritRatePlus = 40,
    baseDecritRatePlus = 41,
    baseCritDamagePlus = 42,
    baseDecritDamagePlus = 43,
    baseHealPlus = 44,
    baseHealRatePlus = 45,
    baseAllPhysicalAttackPlus = 51,
    baseAllMagicAttackPlus = 52,
    baseAllPhysicalDefencePlus = 53,
    baseAllMagicDefencePlus = 54,
    baseAllMaxHpPlus = 55,
    baseAllDuckPlus = 56,
    baseAllVeracityPlus = 57,
    baseAllCritRatePlus = 58,
    baseAllDecritRatePlus = 59,
    basePhysicalAttackRate = 61,
    baseMaxHpRate = 62,
    baseFinalDamagePlusRate = 63,
    baseFinalDamageSubtracRate = 64,
    baseMagicAttackRate = 65,
    physicalAttackDelta = 71,
    magicAttackDelta = 72,
    physicalDefenceDelta = 73,
    magicDefenceDelta = 74,
    maxHpDelta = 75,
    duckDelta = 76,
    veracityDelta = 77,
    critRatePlusDelta = 78,
    decritRatePlusDelta = 79,
    critDamagePlusDelta = 80,
    decritDamagePlusDelta = 81,
    healPlusDelta = 82,
    healRatePlusDelta = 83,
    allPhysicalAttackDelta = 91,
    allMagicAttackDelta = 92,
    allPhysicalDefenceDelta = 93,
    allMagicDefenceDelta = 94,
    allMaxHpDelta = 95,
    allDuckDelta = 96,
    allVeracityDelta = 97,
    allCritRateDelta = 98,
    allDecritRateDelta = 99,
    physicalAttackRateDelta = 101,
    maxHpRateDelta = 102,
    finalDamagePlusRateDelta = 103,
    finalDamageSubtracRateDelta = 104,
    magicAttackRateDelta = 105,
    id = 151,
    count = 152,
    level = 153,
    createTime = 154,
    equipOrder = 155,
    data = 156,
    normalCount = 157,
    specialCount = 158,
    effectValue = 159,
    ownerId = 160,
    upgradeUndoubledCount = 161,
    curExp = 162,
    intensifyCount = 163,
    isInitState = 164,
    intensifyLevel = 165,
    inlayAgate = 166,
    refinePhysicalAttackPlus = 181,
    refineMaxHpPlus = 182,
    refinePhysicalDefencePlus = 183,
    refineMagicDefencePlus = 184,
    refineVeracityPlus = 185,
    refineDuckPlus = 186,
    refineFinalDamagePlus = 187,
    refineFinalDamageSubtract = 188,
    refineMagicAttackPlus = 189,
    physicalAttackPlus = 191,
    magicAttackPlus = 192,
    physicalDefencePlus = 193,
    magicDefencePlus = 194,
    maxHpPlus = 195,
    duckPlus = 196,
    veracityPlus = 197,
    critRatePlus = 198,
    decritRatePlus = 199,
    critDamagePlus = 200,
    decritDamagePlus = 201,
    healPlus = 202,
    healRatePlus = 203,
    /// <summary>
    /// The base and plain bands are not a fixed distance apart. basePhysicalAttackPlus 31 and
    /// physicalAttackPlus 191 differ by 160, but baseDuckRatePlus 38 and duckRatePlus 204 differ by
    /// 166.
    /// </summary>
    duckRatePlus = 204,
    veracityRatePlus = 205,
    allPhysicalAttackPlus = 211,
    allMagicAttackPlus = 212,
    allPhysicalDefencePlus = 213,
    allMagicDefencePlus = 214,
    allMaxHpPlus = 215,
    allDuckPlus = 216,
    allVeracityPlus = 217,
    allCritRatePlus = 218,
    allDecritRatePlus = 219,
    physicalAttackRate = 221,
    maxHpRate = 222,
    finalDamagePlusRate = 223,
    finalDamageSubtracRate = 224,
    magicAttackRate = 225,
    talismanTalentProperty = 230,
}

public enum ItemSubType
{
    /// <summary>
    /// Values 1 to 15 are the only numbers in this enum; every alias below reuses one of them.
    /// </summary>
    weapon = 1,
    armet = 2,
    clothing = 3,
    necklace = 4,
    shoes = 5,
    horse = 6,
    book = 7,
    jewellery = 8,
    material = 9,
    prop = 10,
    randomBag = 11,
    giftBag = 12,
    vipBag = 13,
    selectBag = 14,
    pseudoRandomBag = 15,
    // Names the equipment screens use: the five equip slots (4 is the belt) and horse 6, book 7,
    // jewellery 8. The talisman attack one is the book, defence the horse (their exp and refine items).
    WEAPON = weapon,
    Weapon = weapon,
    ARMOR_HEAD = weapon,
    HELMET = armet,
    Helmet = armet,
    ARMOR_ARM = armet,
    ARMOUR = clothing,
    Clothes = clothing,
    ARMOR_CLOTH = clothing,
    SHIELD = necklace,
    Belt = necklace,
    ARMOR_BELT = necklace,
    BOOT = shoes,
    Boots = shoes,
    ARMOR_SHOE = shoes,
    TALISMAN_DEFENSE = horse,
    ITEM_SUBTYPE_TALISMAN_DEFENCE = horse,
    TALISMAN_ATTACK = book,
    ITEM_SUBTYPE_TALISMAN_ATTACK = book,
    rune_duobao = book,
    Jewellery = jewellery,
    TALISMAN_JEWELRY = jewellery,
}

/// <summary>
/// Ids are seven digits and are not listed in value order; resetTollgateItem (1090012) follows
/// 1090016. Ids such as 1090009 and 1090014 have no name.
/// </summary>
public enum ItemTypeId
{
    qingtongding = 1090001,
    xuantieshi = 1090002,
    advanceToken = 1090003,
    lowCortegeUpgradeItem = 1090004,
    middleCortegeUpgradeItem = 1090005,
    highCortegeUpgradeItem = 1090006,
    spiritRefreshToken = 1090007,
    savvyItem = 1090010,
    protectTimeToken = 1090011,
    decreaseWaitTimeToken = 1090013,
    BoxLotteryToken = 1090015,
    upgradeJewelleryItem = 1090016,
    resetTollgateItem = 1090012,
    horseIntensifyItem = 1090020,
    bookIntensifyItem = 1090021,
    /// <summary>
    /// Only the two ends of this span are members. An id between them, such as 1091500, still
    /// compares within the range, but Enum.IsDefined returns false for it.
    /// </summary>
    drawingItemBegin = 1091101,
    drawingItemEnd = 1092504,
    qiannianhantie = 1090008,
    strengthItem = 1100003,
    energyItem = 1100006,
    strengthItemSmall = 1100001,
    energyItemSmall = 1100004,
    book_jia = 3071013,
    book_yi = 3072009,
    book_bing = 3073009,
    horse_jia = 3061016,
    horse_yi = 3062011,
    horse_bing = 3063006,
    normalCouponType = 1120001,
    dynamicExpHorse = 3061017,
    dynamicExpBook = 3071014,
    dynamicExpJewellery = 3081029,
    /// <summary>
    /// loyalItem1 to loyalItem16 run from 1100007 to 1100022, so loyalItemN is 1100006 + N; for
    /// example, loyalItem5 is 1100011.
    /// </summary>
    loyalItem1 = 1100007,
    loyalItem2 = 1100008,
    loyalItem3 = 1100009,
    loyalItem4 = 1100010,
    loyalItem5 = 1100011,
    loyalItem6 = 1100012,
    loyalItem7 = 1100013,
    loyalItem8 = 1100014,
    loyalItem9 = 1100015,
    loyalItem10 = 1100016,
    loyalItem11 = 1100017,
    loyalItem12 = 1100018,
    loyalItem13 = 1100019,
    loyalItem14 = 1100020,
    loyalItem15 = 1100021,
    loyalItem16 = 1100022,
    midautumngift = 1110010,
}

public enum ManyizhiluanBoss
{
    north = 1,
    east = 2,
    south = 3,
    west = 4,
    center = 5,
}

/// <summary>
/// These numbers differ from TokenType's for the same names. MysticalCoinType.Silver (1) cast to
/// TokenType becomes Reputation, and Gold (2) becomes Exploit.
/// </summary>
public enum MysticalCoinType
{
    Silver = 1,
    Gold = 2,
    Spirit = 3,
    Exploit = 4,
    Reputation = 5,
    Contribution = 6,
    Qi = 7,
    Xi = 8,
}

/// <summary>
/// TimeLimitOrder and SpiritStartOrder are both 1, so a value of 1 cannot tell them apart; only
/// CommonStartOrder is 2.
/// </summary>
public enum MysticalGoodsOrder
{
    TimeLimitOrder = 1,
    CommonStartOrder = 2,
    SpiritStartOrder = 1,
}

public enum MysticalGoodsProperty
{
    TypeID = 1,
    ObjectType = 2,
    AttachType = 3,
    AttachCount = 4,
    AttachLevel = 5,
    CoinType = 6,
    Price = 7,
    PickWeight = 8,
    JiaYiKu = 9,
}

public enum MysticalShopRefreshType
{
    free = 1,
    token = 2,
    buyToken = 3,
}

public enum MysticalTraderFlag
{
    notOpen = 0,
    openByVip = 1,
    openByTollgate = 2,
    openByTollgateOrigin = 3,
}

/// <summary>
/// kuafu (4) is the only member without an eNameSys_ alias.
/// </summary>
public enum NameSysType
{
    exam = 1,
    liangcan = 2,
    qixiong = 3,
    kuafu = 4,
    eNameSys_exam = exam,
    eNameSys_liang_cang_jun = liangcan,
    eNameSys_qi_nu = qixiong,
}

public enum ObjectType
{
    role = 1,
    npc = 2,
    monster = 3,
    cortege = 4,
    item = 5,
    agate = 6,
    calc = 7,
    cortegeDebris = 10,
    goldCoin = 11,
    silverCoin = 12,
    fieldPoint = 13,
    roleExp = 14,
    spiritCoin = 15,
    itemDebris = 17,
    prizeBag = 18,
    junliang = 19,
    /// <summary>
    /// 8, 9 and 16 have no name, and the last three members jump to 100–102.
    /// </summary>
    talismanSkill = 100,
    itemBag = 101,
    equipBag = 102,
    // Names the reward and shop screens use. 20 to 24 have no member above: a lineup entry and a
    // worn equip (shown as hero and item), equipment beside item, and the two wine currencies.
    英雄 = cortege,
    /// <summary>
    /// 英雄, ENTITY_CORTEGE, OBJ_TUPO, CARD and Mount all equal 4, the value of cortege.
    /// </summary>
    ENTITY_CORTEGE = cortege,
    OBJ_TUPO = cortege,
    CARD = cortege,
    Mount = cortege,
    ITEM = item,
    ENTITY_ITEM = item,
    OBJ_ITEM = item,
    ENTITY_AGATE = agate,
    ENTITY_ROLE_PROPERTY_CONST = role,
    OBJ_PROPERTY_ROLE = role,
    OBJ_HUN = cortegeDebris,
    FRAGMENT = cortegeDebris,
    OBJ_BAOWU = itemDebris,
    ENTITY_COIN1 = goldCoin,
    GEM = goldCoin,
    ENTITY_COIN2 = silverCoin,
    COIN = silverCoin,
    CRISTAL = silverCoin,
    ENTITY_GRAIN = junliang,
    ENTITY_CHANNELING_TEAM = 20,
    ENTITY_EQUIPED = 21,
    EQUIPMENT = 22,
    OBJ_JIU_GUI = 23,
    OBJ_JIU_BI = 24,
}

public enum PACKAGETYPE
{
    Part = 0,
    Complete = 1,
}

/// <summary>
/// all is -1, the only negative value. Enum.GetValues sorts values as unsigned, so it lists all
/// last.
/// </summary>
public enum PlatformType
{
    all = -1,
    garsatec = 0,
    ios = 1,
    sy_i = 2,
    sy_a = 3,
    sy_a_test_1 = 4,
    oppo_a = 21,
    vivo_a = 22,
    p360_a = 23,
    xm_a = 24,
    lenovo_a = 25,
    wdj_a = 26,
    az_a = 28,
    gfan_a = 29,
    hw_a = 30,
    mzw_a = 32,
    yyh_a = 33,
    jl_a = 35,
    baidu_a = 38,
    uc_a = 39,
    dj_a = 40,
    mz_a = 41,
    m4399_a = 42,
    kp_a = 44,
    yyb_WX_a = 45,
    yyb_QQ_a = 46,
    sg_a = 47,
    yt_a = 48,
    aqypps_a = 49,
    kg_a = 50,
    af_a = 101,
    lt_a = 102,
    mh3g_a = 103,
    dx_a = 104,
    yl_a = 105,
    tw_mc_a = 111,
    tw_gp_a = 112,
    nmarket_s1_a = 200,
    nmarket_s2_a = 201,
    nmarket_s3_a = 202,
    nmarket_s4_a = 203,
    nmarket_p1_a = 204,
    nmarket_p2_a = 205,
    nmarket_p3_a = 206,
    nmarket_p4_a = 207,
    pp_i = 51,
    tb_i = 52,
    ky_i = 53,
    itools_i = 54,
    xy_i = 55,
    as_i = 56,
    bd91_i = 57,
    haima_i = 58,
    iiapple_i = 59,
    taiwan_i = 110,
    /// <summary>
    /// CPS iOS ids run from 501 to 523, and CPS Android ids from 701 to 724. A half-open test From
    /// ≤ id &lt; To on the aliases below covers 23 iOS ids and 24 Android ids.
    /// </summary>
    cps_pgy_i = 501,
    cps_yp_i = 502,
    cps_yy_i = 503,
    cps_504_i = 504,
    cps_505_i = 505,
    cps_506_i = 506,
    cps_507_i = 507,
    cps_508_i = 508,
    cps_509_i = 509,
    cps_510_i = 510,
    cps_511_i = 511,
    cps_512_i = 512,
    cps_513_i = 513,
    cps_514_i = 514,
    cps_515_i = 515,
    cps_516_i = 516,
    cps_517_i = 517,
    cps_518_i = 518,
    cps_519_i = 519,
    cps_520_i = 520,
    cps_521_i = 521,
    cps_522_i = 522,
    cps_523_i = 523,
    cps_yy_a = 701,
    cps_yyft_a = 702,
    cps_lhz_a = 703,
    cps_kdbs_a = 704,
    cps_705_a = 705,
    cps_706_a = 706,
    cps_707_a = 707,
    cps_708_a = 708,
    cps_709_a = 709,
    cps_710_a = 710,
    cps_711_a = 711,
    cps_712_a = 712,
    cps_713_a = 713,
    cps_714_a = 714,
    cps_715_a = 715,
    cps_716_a = 716,
    cps_717_a = 717,
    cps_718_a = 718,
    cps_719_a = 719,
    cps_720_a = 720,
    cps_721_a = 721,
    cps_722_a = 722,
    cps_723_a = 723,
    cps_724_a = 724,
    test_360_a = 901,
    /// <summary>
    /// sy_ ids run from 1000 to 1025 with no gaps.
    /// </summary>
    sy_testa = 1000,
    sy_admoba = 1001,
    sy_adsagea = 1002,
    sy_budejiea = 1003,
    sy_zhuishua = 1004,
    sy_neihana = 1005,
    sy_liebaoa = 1006,
    sy_fuyia = 1007,
    sy_fengxinga = 1008,
    sy_youtua = 1009,
    sy_guangdiantonga = 1010,
    sy_baidua_pc_p = 1011,
    sy_baidua_pc_j = 1012,
    sy_baidua_pc_t = 1013,
    sy_baidua_yd_p = 1014,
    sy_baidua_yd_j = 1015,
    sy_baidua_yd_t = 1016,
    sy_koudaibashia = 1017,
    sy_18183a = 1018,
    sy_youxigoua = 1019,
    sy_chaohaowana = 1020,
    sy_17173a_pc = 1021,
    sy_17173a_yd = 1022,
    sy_renwantanga = 1023,
    sy_toutiaoa_dt = 1024,
    sy_toutiaoa_xt = 1025,
    // Names the login, payment and SDK code uses. The ranges end one past their last member; the
    // SDK names with no member above take 113 to 131 (below 1000: from 1000 on counts as an sy_ advert).
    GarsatecAdvert = sy_testa,
    CpsIosFrom = cps_pgy_i,
    CpsIosTo = cps_523_i + 1,
    CpsAndroidFrom = cps_yy_a,
    CpsAndroidTo = cps_724_a + 1,
    IOS = ios,
    vivo = vivo_a,
    junlewan = p360_a,
    xiao_mi = xm_a,
    lenovo = lenovo_a,
    anzhi = az_a,
    gfan = gfan_a,
    yyh = yyh_a,
    load_baidu = baidu_a,
    uc = uc_a,
    UC91 = uc_a,
    ucloud = uc_a,
    meizu = mz_a,
    m4399 = m4399_a,
    yyb_android = yyb_WX_a,
    yyb = yyb_QQ_a,
    YYB = yyb_QQ_a,
    PlatformTypeQQ = yyb_QQ_a,
    Yt = yt_a,
    kugou_a = kg_a,
    PP25 = pp_i,
    ITOOLS = itools_i,
    Xy = xy_i,
    nd_91 = bd91_i,
    tw = taiwan_i,
    my_card = tw_mc_a,
    google_play = tw_gp_a,
    Test = 113,
    GoogleEn = 114,
    Android = 115,
    /// <summary>
    /// android differs from Android only in case, and both are 115.
    /// </summary>
    android = Android,
    HTV = 116,
    Tp = 117,
    ANDROID_OTHER = 118,
    PlatformTypeMowanqq = 119,
    android3 = 120,
    android_hjw = 121,
    ios_hjw = 122,
    ios_ovr = 123,
    android_changxiang = 124,
    handjoy = 125,
    quickSDK_a = 126,
    r2game = 127,
    samsung_a = 128,
    samsung_i = 129,
    samsung_new = 130,
    zsqd = 131,
}

public enum RecoveryObjectType
{
    cortege = 1,
    equip = 2,
    talisman = 3,
}

public enum RecoveryType
{
    recover = 1,
    restore = 2,
}

public enum RoleGenders
{
    Male = 0,
    Famale = 1,
    RoleGender_Male = Male,
    RoleGender_Female = Famale,
    Female = Famale,
}

public enum RoleLearnedSkillEffectType
{
    damage = 1,
    assist = 2,
    compositive = 3,
}

/// <summary>
/// Values are not in declaration order: curTitleID (54) comes after loginPrizeTime (59). Numbers
/// such as 18, 35, 52, 53 and 66 have no name.
/// </summary>
public enum RolePropertyDef
{
    id = 1,
    name = 2,
    gender = 3,
    constribution = 4,
    reputation = 5,
    exploit = 6,
    silverCoin = 7,
    goldCoin = 8,
    guideProgress = 9,
    vipLevel = 10,
    vipChargeGold = 11,
    totalChargeGold = 12,
    curChargeGold = 13,
    curSystemGold = 14,
    vipGift = 15,
    takeVipGoldTime = 16,
    nextChargeGold = 17,
    crotegeUpgradePoint = 19,
    cortegeCount = 20,
    cheerCortegeCount = 21,
    teamFightCapacity = 22,
    qqGroup = 23,
    signature = 24,
    firstCharge = 25,
    showType = 26,
    spiritCoin = 27,
    mainGuideStep = 28,
    extraGuideStep = 29,
    activityStatus = 30,
    reachNLevel = 31,
    nameTime = 32,
    onlineDuration = 33,
    vipBagFlag = 34,
    monthCardTime = 36,
    monthCardRecord = 37,
    getFreeCortegeRecord = 38,
    growupFoundationRecord = 39,
    specialVipBagFlag = 40,
    firstChargeGiftFlag = 41,
    zyzjChance = 42,
    mainGuidPoint = 43,
    subGuidPoint = 44,
    zyzjFreePickTime = 45,
    exchangeRequestCount = 46,
    turnplateRecord = 47,
    turnplateTime = 48,
    xylpHotDot = 49,
    clanID = 50,
    eliteBossFlag = 51,
    telephone = 55,
    loginPrizeRecord = 58,
    loginPrizeTime = 59,
    curTitleID = 54,
    mysticalTraderFlag = 56,
    mysticalTraderCount = 57,
    qiXiFlag = 60,
    qiCoin = 61,
    xiCoin = 62,
    tuangouHotDot = 63,
    qmxbFlag = 64,
    mrczFlag = 65,
    ccbRoleId = 67,
    chongZhiRankLastTime = 68,
    chongZhiRankFlag = 69,
    /// <summary>
    /// From 91 on, the members come in groups: 91–97, 101–108, 111–163 with gaps, 170–173 and
    /// 179–181.
    /// </summary>
    adminPower = 91,
    adminPowerBase = 92,
    adminPowerPlus = 93,
    lastAdminPowerRenewTime = 94,
    maxAdminPower = 95,
    maxAdminPowerPlus = 96,
    buyAdminPowerCount = 97,
    strength = 101,
    energy = 102,
    strengthBase = 103,
    energyBase = 104,
    strengthPlus = 105,
    energyPlus = 106,
    lastStrengthRenewTime = 107,
    lastEnergyRenewTime = 108,
    heroTopTodayCanFightCount = 111,
    heroTopLastFightTime = 112,
    heroTopLastPrizeTime = 113,
    mysticalFreeRefreshCount = 114,
    mysticalTokenRefreshCount = 115,
    mysticalLastAutoRefreshTime = 116,
    mysticalLastTokenRefreshTime = 117,
    spiritFreeRefreshCount = 119,
    spiritTokenRefreshCount = 120,
    spiritLastAutoRefreshTime = 121,
    spiritLastTokenRefreshTime = 122,
    dailyLastFightTime = 123,
    weeklyActiveness = 124,
    weeklyLastActivenessAddTime = 125,
    loyalTodayCanVisitCount = 126,
    loyalLastUseVisitTime = 127,
    shachangdianbingWuCanCount = 128,
    shachangdianbingWuLastTime = 129,
    shachangdianbingWenCanCount = 130,
    shachangdianbingWenLastTime = 131,
    loulanChance = 132,
    loulanLastChanceRenewTime = 133,
    loulanBoughtChance = 134,
    loulanLastBuyChanceTime = 135,
    BuyLotterypPropCount = 136,
    officialLevel = 137,
    tollgateStarsUsed = 138,
    lastTakeDailySilverTime = 139,
    totalLoyal = 140,
    EliteCanFightCount = 142,
    BuyEliteFightCount = 144,
    lastChangeTime = 146,
    todayAlreadyChangeCount = 147,
    mysticalCommonPickTimes = 148,
    mysticalCommonPickJia = 149,
    totalRandomCardCount = 151,
    totalMaxCountMailCount = 152,
    exploitFreeRefreshCount = 153,
    exploitTokenRefreshCount = 154,
    exploitLastAutoRefreshTime = 155,
    exploitLastTokenRefreshTime = 156,
    buyStrengthItemCount = 160,
    buyEnergyItemCount = 161,
    lastBuyStrengthItemTime = 162,
    lastBuyEnergyItemTime = 163,
    shachangdianbingWuBuyCount = 170,
    shachangdianbingWuLastBuyTime = 171,
    shachangdianbingWenBuyCount = 172,
    shachangdianbingWenLastBuyTime = 173,
    xiaofei_time = 179,
    xiaofei_count = 180,
    xiaofei_prize = 181,
    // Names the main screens use for the members above; 头像 (the head icon) is showType.
    // Level has no member above (the role's level is its hero's): 182 is unused.
    Level = 182,
    /// <summary>
    /// vipLevel has four more names here (vipLev, ROLE_VIP_LEVEL, eRolePropertyType_VipLevel,
    /// 当前VIP等级), and all of them are 10.
    /// </summary>
    vipLev = vipLevel,
    ROLE_VIP_LEVEL = vipLevel,
    eRolePropertyType_VipLevel = vipLevel,
    当前VIP等级 = vipLevel,
    ROLE_DIAMOND = goldCoin,
    金币 = goldCoin,
    银币 = silverCoin,
    当前体力 = strength,
    当前精力 = energy,
    战斗力 = teamFightCapacity,
    头像 = showType,
}

public enum ScopeType
{
    _short = 1,
    _middle = 2,
    _long = 3,
    Scope_Short = _short,
    Scope_MidRange = _middle,
    Scope_Long = _long,
}

/// <summary>
/// This enum has two members, and their values are unrelated to ScopeType's 1 to 3.
/// (ScopeType)ScopeTypeRange.short_range is 1090, which names no ScopeType member.
/// </summary>
public enum ScopeTypeRange
{
    short_range = 1090,
    middle_range = 1663,
}

public enum ShachangdianbingLevel
{
    easy = 1,
    difficult = 2,
    terrible = 3,
}

public enum ShachangdianbingType
{
    wu = 1,
    wen = 2,
}

public enum SkillCategory
{
    Plain = 1,
    Protogenic = 2,
    Learned = 3,
    RoleArm = 4,
    RolePlus = 5,
}

public enum SkillEnchanceConditionMode
{
    role = 1,
    skill = 2,
}

public enum SkillLearnState
{
    learned = 1,
    can = 2,
    can_not = 3,
}

public enum TalkingDataActionType
{
    chargeRequest = 1,
    chargeDone = 2,
    systemGold = 3,
    consumeGold = 4,
    useItem = 5,
    missionBegin = 6,
    missionDone = 7,
    missionFaile = 8,
    otherEvent = 9,
}

public enum TokenConditionType
{
    UnConditional = 1,
    AllLimit = 2,
    WeekLimit = 3,
    DayLimit = 4,
}

public enum TokenType
{
    Reputation = 1,
    Exploit = 2,
    Contribution = 3,
    Silver = 4,
    Gold = 5,
    TYPE_REPUTATION = Reputation,
    /// <summary>
    /// TYPE_TOKEN is 2, Exploit's value, and TYPE_EXPLOIT is 3, Contribution's value; go by these
    /// values.
    /// </summary>
    TYPE_TOKEN = Exploit,
    TYPE_EXPLOIT = Contribution,
    TYPE_SILVER = Silver,
    TYPE_GOLD = Gold,
}

public enum TopOrderPrizeStatus
{
    hasTaken = 1,
    noTaken = 2,
    noOrder = 3,
}

public enum UpgradeItemList
{
    /// <summary>
    /// These values are not ids from ItemTypeId, and the upper-case names below are the same three
    /// numbers.
    /// </summary>
    low = 1500,
    mid = 4500,
    high = 20000,
    LOW = low,
    MID = mid,
    HIGH = high,
}

public enum VipProperty
{
    /// <summary>
    /// Values 1 to 40 run without gaps, and the aliases below add no new number.
    /// </summary>
    AreaType = 1,
    VipLevel = 2,
    ChargeGold = 3,
    MysticalGoodsCount = 4,
    MysticalRefreshLimit = 5,
    MysticalTokenLimit = 6,
    SpiritGoodsCount = 7,
    SpiritRefreshLimit = 8,
    SpiritTokenLimit = 9,
    strengthBuyLimit = 10,
    energyBuyLimit = 11,
    eliteBuyFightCount = 12,
    changeSilverCount = 13,
    shachangdianbingBuyCount = 14,
    cangbaotuBuyCount = 15,
    loyalFreeVisitCount = 16,
    vipBagTypeId = 17,
    vipBagPrice = 18,
    vipBagPrice2 = 19,
    vipBagPrize = 20,
    ExploitGoodsCount = 21,
    ExploitRefreshLimit = 22,
    ExploitTokenLimit = 23,
    SpecialVipBagPrice = 24,
    SpecialVipBagPrice2 = 25,
    SpecialVipBagPrize = 26,
    randomCardCount = 27,
    fightSpeedRate = 28,
    tollgate10NoCd = 29,
    fightSkip = 30,
    buyClanBossAttackCount = 31,
    buySangumaoluCount = 32,
    guoguanzhanjiangExploitToken = 33,
    guoguanzhanjiangSilver = 34,
    traderRefreshLimit = 35,
    buyClanPVPAttackCount = 36,
    buyQixiBagLimit = 37,
    qmxbFreeSeekCount = 38,
    buyTuangouCount = 39,
    tiaozhanling = 40,
    // Names the buy and shop screens use for the columns above.
    strengthItemBuyCountLimit = strengthBuyLimit,
    energyItemBuyCountLimit = energyBuyLimit,
    changeGoldCountPerDay = changeSilverCount,
    SHACHANGDIANBING_COUNT = shachangdianbingBuyCount,
    QuickFightLevel = fightSpeedRate,
    powerCoinBuyCountLimit = MysticalTokenLimit,
    MeridiansCamp = SpiritTokenLimit,
}

public enum channelType
{
    channelWorld = 1,
    channelPrivate = 2,
    channelUnion = 3,
    channelFight = 4,
    channelSystem = 5,
    channelGm = 6,
    channelFamily = 7,
}

public enum chargeItemType
{
    chargeGold = 1,
    monthCard = 2,
    fund = 3,
}

public enum clientOrderEvent
{
    orderRequest = 1,
    orderQuery = 2,
    orderPrebuy = 3,
}

public enum combineCollectStatus
{
    /// <summary>
    /// Null is 0, so default(combineCollectStatus) is Null.
    /// </summary>
    Null = 0,
    discover = 1,
    complete = 2,
    hasTakenPrize = 3,
}

public enum combineStructureType
{
    combineObject = 0,
    attrPlus = 1,
    prize = 2,
}
