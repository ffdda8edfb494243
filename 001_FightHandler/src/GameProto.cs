/*
 * Holds enums only, with no logic, so every rule lives in the integer values. cortegePropertyDef
 * numbers a companion's attribute keys, dailyTaskStatus and eHeroAnimationType are small state and
 * animation choices, and eMsgEventID numbers the login and game-server messages. A value can be
 * kept or compared as a plain int and cast back, and the cast succeeds even for numbers that name
 * no member. Several enums give one number more than one name. Comparing values treats an alias
 * and its original as equal, but name-based code (ToString, Enum.Parse results, switch labels)
 * sees only one constant per number.
 */
using System;

//*************Enum define*************** 
public enum cortegePropertyDef
{
   /// <summary>
   /// Keys start at 1 and have gaps: no member has 14 to 20, 32, 45 to 60, 64, 77 to 80, 83 or 90
   /// to 99. Code that walks a numeric range instead of Enum.GetValues will meet numbers that name
   /// no property.
   /// </summary>
   typeId = 1,  //int 
   baseTypeId = 2,  //int 
   resource = 3,  //string 资料片 
   name = 4,  //string 名称 
   quality = 5,  //int 品质 
   category = 6,  //int 类型 
   camp = 7,  //int 阵营 
   epoch = 8,  //int 时代 
   rarity = 9,  //int 稀有度 
   normalSkillId = 10,  //int 普通技能 
   talentSkillId = 11,  //int 天赋技能 
   awakeSkillId = 12,  //int 觉醒技能 
   composeCount = 13,  //int 
   /// <summary>
   /// The five delta keys (36 to 40) follow the order of the first five base keys here, each 15
   /// higher: basePhysicalAttack 22 + 15 = deltaPhysicalAttack 37.
   /// </summary>
   baseMaxHp = 21,  //int  血
   basePhysicalAttack = 22,  //int 物理攻击 
   basePhysicalDefence = 23,  //int 物理防御 
   baseMagicAttack = 24,  //int 魔法攻击 
   baseMagicDefence = 25,  //int 魔法防御 
   baseDuck = 26,  //int 闪避 
   baseVeracity = 27,  //int 准确 
   baseEruptRate = 28,  //int 暴击率 
   baseAgainstEruptRate = 29,  //int 目标防止暴击率 
   baseAttackSpeed = 30,  //int  
   baseMoveSpeed = 31,  //int  
   baseDamageScope = 33,  //int 
   baseInitEnergy = 34,  //int  
   baseAttackReply = 35,  //int 主动攻击回怒 
   deltaMaxHp = 36,  //int  
   deltaPhysicalAttack = 37,  //int  
   deltaPhysicalDefence = 38,  //int  
   deltaMagicAttack = 39,  //int  
   deltaMagicDefence = 40,  //int  
   preSkillOrder = 41,  //int 首个出手位置 
   cycleSkillOrder = 42,  //int 循环出手位置 
   monsterLevel = 43,  //int 怪物等级 
   autoReply = 44,  //int 自动回怒 
   talentSkillLevel = 61,  //int  
   awakeSkillLevel = 62,  //int  
   OpenTalent = 63,  //int 
    
   bigAttackSkillId = 65,  //int 通神沙暴技能-攻击 
   bigAttackSkillLevel = 66,  //int 通神沙暴技能等级-攻击 
   bigDefenceSkillId = 67,  //int 通神沙暴技能-防御 
   bigDefenceSkillLevel = 68,  //int 通神沙暴技能等级-防御 
   bigAllSkillId = 69,  //int 通神沙暴技能-综合 
   bigAllSkillLevel = 70,  //int 通神沙暴技能等级-综合 
    
   bigAttackPlusSkillLevel = 71,  //int 通神沙暴技能等级提升-攻击 
   bigDefencePlusSkillLevel = 72,  //int 通神沙暴技能等级提升-防御 
   bigAllPlusSkillLevel = 73,  //int 通神沙暴技能等级提升-综合 

   pvpAutoSkillId = 74,  //int pvp自动释放技能id 
   pvpAutoSkillLevel = 75,  //int pvp自动释放技能等级 
   pvpAutoSkillType = 76,  //int pvp自动释放技能类型
   /// <summary>
   /// These unprefixed keys keep no single offset from their base keys. baseAttackSpeed 30 becomes
   /// attackSpeed 81 (+51), but baseAttackReply 35 becomes attackReply 87 (+52), because
   /// attackedReply takes 86 and has no base key.
   /// </summary>
   attackSpeed = 81,  //int  
   moveSpeed = 82,  //int  
   damageScope = 84,  //int  
   initEnergy = 85,  //int  
   attackedReply = 86,  //int  
   attackReply = 87,  //int  
   maxEnergy = 88,  //int  
   passReply = 89,  //int 每回合自动加怒气
   taishouOrder = 100,  //int 副将伙伴只读 
   /// <summary>
   /// The longint notes on id and ownerId describe the value kept under the key. The key itself is
   /// an int like every member of this enum, since no underlying type is declared.
   /// </summary>
   id = 101,  //longint  
   level = 102,  //int  
   curExp = 103,  //int  
   nextExp = 104,  //int  
   ownerId = 105,  //longint  
   equipOrder = 106,  //int 
   cheerOrder = 107,  //int 
   advanceLevel = 108,  //int  
   isInitState = 109,  //int  
   fightCapacity = 110,  //int  
   /// <summary>
   /// maxHp, physicalAttack, physicalDefence, magicAttack and magicDefence keep this order at 111
   /// to 115, at the advance keys 201 to 205 and at the plus keys 211 to 215. Each advance key is
   /// therefore 90 above its current key and each plus key 100 above it: physicalDefence 113 + 90 =
   /// advancePhysicalDefencePlus 203, and 113 + 100 = physicalDefencePlus 213.
   /// </summary>
   maxHp = 111,  //int  
   physicalAttack = 112,  //int  
   physicalDefence = 113,  //int  
   magicAttack = 114,  //int  
   magicDefence = 115,  //int  
   /// <summary>
   /// The plus keys for these stats (216 to 227) are in a different order, so no single offset
   /// links the two groups. duck 133 maps to duckPlus 216, but absoluteDamage 131 maps to
   /// absoluteDamagePlus 224.
   /// </summary>
   absoluteDamage = 131,  //int  
   absoluteDefence = 132,  //int  
   duck = 133,  //int  
   veracity = 134,  //int  
   eruptValue = 135,  //int  
   againstEruptValue = 136,  //int  
   eruptRate = 137,  //int  
   againstEruptRate = 138,  //int  
   eruptDamage = 139,  //int  
   eruptTenacity = 140,  //int  
   cureEffect = 141,  //int  
   cureEffectRate = 142,  //int  
   curHp = 143,  //int  
   curEnergy = 144,  //int  
   duckRate = 145,  //int  
   veracityRate = 146,  //int  
   
   advanceMaxHpPlus =201,  //int  
   advancePhysicalAttackPlus = 202,  //int  
   advancePhysicalDefencePlus = 203,  //int  
   advanceMagicAttackPlus = 204,  //int  
   advanceMagicDefencePlus = 205,  //int  
   advanceVeracityPlus = 206,  //int  
   advanceDuckPlus = 207,  //int  
   maxHpPlus = 211,  //int  
   physicalAttackPlus = 212,  //int  
   physicalDefencePlus = 213,  //int  
   magicAttackPlus = 214,  //int  
   magicDefencePlus = 215,  //int  
   duckPlus = 216,  //int  
   veracityPlus = 217,  //int  
   eruptRatePlus = 218,  //int  
   againstEruptRatePlus = 219,  //int  
   eruptDamagePlus = 220,  //int  
   eruptTenacityPlus = 221,  //int  
   cureEffectPlus = 222,  //int  
   cureEffectRatePlus = 223,  //int  
   absoluteDamagePlus = 224,  //int  
   absoluteDefencePlus = 225,  //int  
   duckRatePlus = 226,  //int  
   veracityRatePlus = 227,  //int  
   /// <summary>
   /// From here the five-stat groups put magic attack before physical defence, unlike 111 to 115.
   /// An offset taken from the core keys lands on the wrong stat: physicalDefence 113 + 120 = 233,
   /// which is loyalMagicAttackPlus.
   /// </summary>
   loyalMaxHpPlus = 231,  //int 
   loyalPhysicalAttackPlus = 232,  //int 
   loyalMagicAttackPlus = 233,  //int 
   loyalPhysicalDefencePlus = 234,  //int 
   loyalMagicDefencePlus = 235,  //int 
   /// <summary>
   /// Same order as the loyal group and exactly 5 above it: loyalMagicAttackPlus 233 + 5 =
   /// collectMagicAttackPlus 238.
   /// </summary>
   collectMaxHpPlus = 236, 
   collectPhysicalAttackPlus = 237,
   collectMagicAttackPlus = 238,
   collectPhysicalDefencePlus = 239,
   collectMagicDefencePlus = 240,
   /// <summary>
   /// Only three talisman rate keys exist, for max hp and the two attacks; no member has 244 to
   /// 250.
   /// </summary>
   talismanMaxHpRate = 241,  //int  
   talismanPhysicalAttackRate = 242,  //int  
   talismanMagicAttackRate = 243,  //int  
   /// <summary>
   /// The talisman-fate (251 to 255), companion-fate (261 to 265) and cheer (266 to 270) groups
   /// share the loyal order. Each is a plain offset of the one before: talismanFateMagicAttackRate
   /// 253 + 10 = cortegeFateMagicAttackRate 263, and 263 + 5 = cheerMagicAttackPlus 268.
   /// </summary>
   talismanFateMaxHpRate = 251,  //int 
   talismanFatePhysicalAttackRate = 252,  //int 
   talismanFateMagicAttackRate = 253,  //int 
   talismanFatePhysicalDefenceRate = 254,  //int 
   talismanFateMagicDefenceRate = 255,  //int 
   cortegeFateMaxHpRate = 261,  //int 
   cortegeFatePhysicalAttackRate = 262,  //int 
   cortegeFateMagicAttackRate = 263,  //int 
   cortegeFatePhysicalDefenceRate = 264,  //int 
   cortegeFateMagicDefenceRate = 265,  //int 
   cheerMaxHpPlus = 266,
   cheerPhysicalAttackPlus = 267,  //int  
   cheerMagicAttackPlus = 268,  //int  
   cheerPhysicalDefencePlus = 269,  //int  
   cheerMagicDefencePlus = 270,  //int  
   talismanAbsoluteDamageRate = 281,  //int  
   talismanAbsoluteDefenceRate = 282,  //int  
   /// <summary>
   /// The suit keys 283 to 287 use the same order as the cheer keys, 17 above them: cheerMaxHpPlus
   /// 266 + 17 = suitMaxHpPlus 283.
   /// </summary>
   suitMaxHpPlus = 283,  //int  
   suitPhysicalAttackPlus = 284,  //int  
   suitMagicAttackPlus = 285,  //int  
   suitPhysicalDefencePlus = 286,  //int  
   suitMagicDefencePlus = 287,  //int  
   /// <summary>
   /// The all group starts with physical attack and puts max hp fifth, at 325, so it matches the
   /// order of none of the other five-stat groups. Its duck and veracity keys follow at 326 and
   /// 327.
   /// </summary>
   allPhysicalAttackPlus = 321,
   allMagicAttackPlus = 322,
   allPhysicalDefencePlus = 323,
   allMagicDefencePlus = 324,
   allMaxHpPlus = 325,
   allDuckPlus = 326,
   allVeracityPlus = 327,
   allCritRatePlus = 328,
   allDecritRatePlus = 329,
   /// <summary>
   /// From talentDuckPlus 336 through talentAbsoluteDefencePlus 345, each key is 120 above the
   /// matching plus key: eruptRatePlus 218 + 120 = talentEruptRatePlus 338. The first five use the
   /// loyal order instead, so 333 is talent magic attack while 213 is physical defence. No talent
   /// keys exist for duck rate or veracity rate.
   /// </summary>
   talentMaxHpPlus = 331,
   talentPhysicalAttackPlus = 332,
   talentMagicAttackPlus = 333,
   talentPhysicalDefencePlus = 334,
   talentMagicDefencePlus = 335,
   talentDuckPlus = 336,
   talentVeracityPlus = 337,
   talentEruptRatePlus = 338,
   talentAgainstEruptRatePlus = 339,
   talentEruptDamagePlus = 340,
   talentEruptTenacityPlus = 341,
   talentCureEffectPlus = 342,
   talentCureEffectRatePlus = 343,
   talentAbsoluteDamagePlus = 344,
   talentAbsoluteDefencePlus = 345,
   /// <summary>
   /// The talent rate keys 351 to 355 repeat the order of 331 to 335, exactly 20 above them:
   /// talentPhysicalDefencePlus 334 + 20 = talentPhysicalDefenceRate 354.
   /// </summary>
   talentMaxHpRate = 351,
   talentPhysicalAttackRate = 352,
   talentMagicAttackRate = 353,
   talentPhysicalDefenceRate = 354,
   talentMagicDefenceRate = 355,
   officialMaxHpPlus = 361, //int 官印属性加成 
   officialPhysicalAttackPlus = 362, //int 官印属性加成 
   officialMagicAttackPlus = 363, //int 官印属性加成 
   officialPhysicalDefencePlus = 364, //int 官印属性加成 
   officialMagicDefencePlus = 365, //int 官印属性加成 
   /// <summary>
   /// Names GameData uses when it fills a companion from a message (AwakeLevel is advance_level).
   /// </summary>
   TypeID = typeId,
   /// <summary>
   /// Each alias is the same constant as the member it names. A value read as TalentSkillID equals
   /// talentSkillId (11), a switch cannot carry case labels for both, and ToString on 11 may return
   /// either name.
   /// </summary>
   TalentSkillID = talentSkillId,
   AwakeSkillID = awakeSkillId,
   TalentSkillLevel = talentSkillLevel,
   AwakeSkillLevel = awakeSkillLevel,
   BigAttackSkillID = bigAttackSkillId,
   BigAttackSkillLevel = bigAttackSkillLevel,
   BigDefenceSkillID = bigDefenceSkillId,
   BigDefenceSkillLevel = bigDefenceSkillLevel,
   BigAllSkillID = bigAllSkillId,
   BigAllSkillLevel = bigAllSkillLevel,
   Level = level,
   EquipOrder = equipOrder,
   CheerOrder = cheerOrder,
   /// <summary>
   /// AwakeLevel is 108, so code that reads it gets the advanceLevel key, not anything near
   /// awakeSkillLevel (62).
   /// </summary>
   AwakeLevel = advanceLevel,
   HpMax = maxHp,
   PhysicalAttack = physicalAttack,
   PhysicalDefence = physicalDefence,
   MagicAttack = magicAttack,
   MagicDefence = magicDefence,
   AbsoluteDamage = absoluteDamage,
   AbsoluteDefence = absoluteDefence,
   Duck = duck,
   Veracity = veracity,
   EruptValue = eruptValue,
   AgainstEruptValue = againstEruptValue,
   EruptRate = eruptRate,
   AgainstEruptRate = againstEruptRate,
   EruptDamage = eruptDamage,
   EruptTenacity = eruptTenacity,
   CureEffect = cureEffect,
   CureEffectRate = cureEffectRate,
   DuckRate = duckRate,
   /// <summary>
   /// Enum.GetNames and Enum.GetValues both include these aliases, so numbers such as 111 appear
   /// twice. Remove duplicates before treating either list as distinct property keys.
   /// </summary>
   VeracityRate = veracityRate,
}
/// <summary>
/// No member is 0, so default(dailyTaskStatus) names no status and Enum.IsDefined reports false for
/// it. The three states take 1 to 3.
/// </summary>
public enum dailyTaskStatus
{
   noComplete = 1,
   complete = 2,
   hasTakenPrize = 3,
};
/// <summary>
/// Six distinct values, 0 to 5; the last two members reuse existing ones.
/// </summary>
public enum eHeroAnimationType
{
  Attack = 0, //普通攻击 
   Cast = 1, //释放技能 
  Atack2 = 2,//另一种攻击
Cast2 = 3, //另一种技能
Cast3 = 4,//扩展技能
Cast4 = 5, //扩展技能2
  /// <summary>
  /// AT_attack1 and HERO_ANI_ATTACK_BIG are 0 and 1, the same constants as Attack and Cast. They
  /// add no animations, and comparing either pair returns true.
  /// </summary>
  AT_attack1 = Attack,
  HERO_ANI_ATTACK_BIG = Cast,
};
/// <summary>
/// Numbers fall into blocks: the ls members from 1001 to 1101 and the gs members from 1401 to 2216,
/// with gaps inside each. Casting an unlisted number such as 1417 still yields an eMsgEventID, and
/// Enum.IsDefined reports false for it.
/// </summary>
public enum eMsgEventID
{
  /// <summary>
  /// The ls numbers run 1001 to 1016, then 1021 to 1046, then jump to 1101. No member has 1017 to
  /// 1020 or 1047 to 1100.
  /// </summary>
  lsLoginResponse = 1001, //登录返回 
  lsRegisterAccount = 1002, //注册账号 
  lsOfficialAccountLogin = 1003, //官员账号登陆 
  lsMobileAccountLogin = 1004, //手机账号登陆 
  lsOppoAccountLogin = 1005, //oppo账号登陆 
  lsVivoAccountLogin = 1006, 
  lsP360AccountLogin = 1007, 
  lsXyAccountLogin = 1008, 
  lsIToolsAccountLogin = 1009, 
  lsTongbuAccountLogin = 1010, 
  lsPpAccountLogin = 1011, 
  lsKyAccountLogin = 1012, 
  lsP91AcccountLogin = 1013, 
  lsHaimaAccountLogin = 1014, 
  lsAsAccountLogin = 1015, 
  lsIiappleAccountLogin = 1016, 
  lsBaiDuaAccountLogin = 1021, 
  lsDjaAccountLogin = 1022, 
  lsUcaAccountLogin = 1023, 
  lsXmaAccountLogin = 1024, 
  lsLxaAccountLogin = 1025, 
  lsjlaAccountLogin = 1026, 
  lsWdjaAccountLogin = 1027, 
  lshwaAccountLogin = 1028, 
  lsMzaAccountLogin = 1029, 
  lsAzaAccountLogin = 1030, 
  lsM4399aAccountLogin = 1031, 
  lsCoolPadaAccountLogin = 1032, 
  lsMzwaAccountLogin = 1033, 
  lsQQaAccountLogin = 1034, 
  lsWXaAccountLogin = 1035, 
  lsSgaAccountLogin = 1036, //sina账号登陆 
  lsYtaAccountLogin = 1037, //yi tongxin 账号登陆 
  lsPPSaAccountLogin = 1038, 
  lsYyhaAccountLogin = 1039, 
  lsKgaAccountLogin = 1040, 
  lsAfaAccountLogin = 1041, 
  lsLtaAccountLogin = 1042, 
  lsMh3gaAccountLogin = 1043, 
  lsDxaAccountLogin = 1044, 
  lsGFanaAccountLogin = 1045, 
  lsYlaAccountLogin = 1046, 
  lsFBAccountLogin = 1101, //Facebook login
  /// <summary>
  /// The alias section below is written in terms of these gs members. Renumbering a gs member moves
  /// every alias that names it along with it, and renaming one means updating those aliases too.
  /// </summary>
  gsChangePassword = 1401, //打开验证密码页面 
  gsRegisterAccount = 1402, //游戏中心服注册账号 
  gsActivateAccount = 1403, //激活账号 
  gsLoginReq = 1404, //登录请求 
  gsLoginRsp = 1405, //登录回复 
  gsInsideGame = 1406, //客户端已在游戏中  
  gsForceQuit = 1407, //挤号
  gsReconnectReq = 1408, //断线重连请求  
  gsReconnectRsp = 1409, 
  gsQuitGameReq = 1410, //退出游戏请求  
  gsQuitGameRsp = 1411, //退出设置回复  
  gsRegisterReal = 1412, //实名制 
  gsReportParams = 1431, 
  gsKeepAlive = 1451, //心跳请求  
  gsReconnectNotify = 1452, //重连通知  
  gsRetransReq = 1453, //重传请求  
  gsProcessDone = 1454, //savedone
  gsKickPlayer = 1455, 
  /// <summary>
  /// Three aliases below (ECHARACTER_ATTRIBUTE, eMsgEventID_UpdateUnitAttribute,
  /// eMsgPlayerAttributeUpdate) are also 1501, so a handler bound to any of the four names is bound
  /// to all of them.
  /// </summary>
  gsModifyAttr = 1501, //修改需要显示的属性 
  gsUseItem = 1502, 
  gsChatInfoToServer = 1503, //聊天信息[玩家->服务器]
  gsChatInfoToClient = 1504, //聊天信息[服务器->玩家]
  gsPickupMailContent = 1505, 
  gsPickupMailAttach = 1506, 
  gsClearChatCd = 1507, //clear chat cd
  gsPickupCouponAttach = 1508, //use coupon
  gsBulletinToClient = 1509, //系统公告
  gsUpdateLabelList = 1510, //布告板更新列表 
  gsUpdateLabelEnd = 1511, 
  gsUpdateLabelStatus = 1512, 
  gsRemoveObject = 1513, //删除游戏内对象 
  gsUpdateSpiritList = 1514, //更新精灵 
  gsUpdateCortegeList = 1515, //更新伙伴 
  gsUpdateSkillList = 1516,  //updateSkill 
  gsUpdateItemList = 1517, //更新物品
  gsEnhanceSkill = 1518, //技能升级 
  gsEquipSkill = 1519, //技能装备 
  gsExchangeSkill = 1520, //技能兑换 
  gsUpgradeEquip = 1521, //升级装备 
	gsIntensifyEquip = 1522, //强化装备 
  gsSaveIntensifyEquipResult = 1523, //强化保存 
  gsUpgradeTalisman = 1524, //升级宝物 
  gsFeekbackChatInfo = 1525, //反馈聊天内容 
  gsDebrisCompose = 1526, //碎片合成物品 
	gsEquipCompose = 1527, 
  gsRemoveItem = 1528, //物品删除 
  gsChangeItemOrder = 1529, //调整物品顺序 
  gsAdvanceCortege = 1530, //伙伴升阶 
	gsUpgradeCortege = 1532, //伙伴升级 
  gsAutoPutOnItem = 1533, //自动穿装备
  gsFeed = 1534, 
  gsFeedResult = 1535, 
	gsEnhanceSkillResult = 1536, 
  gsChangeCortegeOrder = 1537, 
  gsChangeCortegeCheerOrder = 1538, 
  gsUpdateCheckinInfo = 1539, //签到
  gsEquipSkillResult = 1540, //技能使用
  gsUpdateChatMsg = 1541, 
  gsReceiveUpgradeGift = 1542, //领取升级大礼 
  gsUpgradeGiftReceiveInfoList = 1543, //领取升级大礼信息列表 
  gsRequestShowTypeList = 1544, //请求获取showType列表 
  gsUpdateShowTypeList = 1545, //更新showType列表 
  gsChangeShowType = 1546, //改变showType(1：key有则删除之，key无则增加 2：强制改变为根据value改变) 
  gsReceiptMail = 1547, //领取邮件 
  gsSubmitPlayerId = 1548, //关于Playerid的提交
  gsManyizhiluanAttackBossRequest = 1550, //manyizhiluan_attack_boss_request
  gsManyizhiluanGetTopList = 1551, //manyizhiluan_get_top_list
  gsManyizhiluanInspireOnce = 1552, //manyizhiluan_inspire_once
  gsManyizhiluanGetBossStatus = 1553, //manyizhiluan_get_boss_status
  gsManyizhiluanAttackBossResult = 1554, //manyizhiluan_attack_boss_result
  gsManyizhiluanGetWeeklyPrize = 1555, //manyizhiluan_get_weekly_prize
  gsRoleReportMsg = 1559, //举报玩家 
  gsSkillLearnStateListReq = 1560, //技能学习状态表请求 
  gsSkillLearnStateListResult = 1561, 
  gsBuyTokenItem = 1562, //兑换令牌商店物品 
  gsOrderRequest = 1563, //订单请求 
  gsRequestTokenShopData = 1564, //请求令牌商店数据 
  gsSearchRoleRequest = 1565, //搜索用户 
  gsAttentionRoleRequest = 1566, //关注用户 
  gsQueryAttentionList = 1567, //查询关注列表 
  gsModifyRoleInfo = 1568, //修改别人对自已的备注 
  gsTopFightFinished = 1569, //战斗结束 
  gsTopQueryShowList = 1570, //查询明星选手 
  gsTopQueryTop20List = 1571, //查询top20 
  gsTopQueryTopRelation = 1572, //查询战斗上下级关系 
  gsTopTakeTopPrize = 1573, //领取奖励 
  gsTopRequestFight = 1574, //请求战斗 
  gsTopQueryReplay = 1575, //查询战报 
  gsRequestSpiritShopData = 1576, //请求精灵商店数据 
  gsUpdateSpiritShopData = 1577, //更新精灵商店数据 
  gsRefreshSpiritGoods = 1578, //刷新精灵商店物品 
  gsBuySpiritGoods = 1579, //购买精灵商店物品 
  gsRequestMysticalShopData = 1580, //请求秘术商店数据 
  gsUpdateMysticalShopData = 1581, //更新秘术商店数据 
  gsRefreshMysticalGoods = 1582, //刷新秘术商店物品 
  gsBuyMysticalGoods = 1583, //购买秘术商店物品 
  gsUpdateDebrisList = 1584, //碎片列表 
  gsUpdateAgateList = 1585, //玛瑙列表 
  gsResetTollgateFightCount = 1589, //重置关卡挑战次数 
  gsQueryTollgateList = 1590, //请求关卡列表(mapId) 
  gsAttackTollgateRequest = 1591, //请求挑战关卡 
  gsRushTollgate = 1592, //关卡扫荡 
  gsResetTollgateRushTime = 1593, //关卡重置扫荡次数 
  gsUpdateMapList = 1594, 
  gsUpdateTollgateList = 1595, //关卡列表(mapId, tollgateList) 
  gsUpdateMapData = 1596, //地图信息(mapId, status, lastAttackedTollgateId) 
  gsUpdateTollgateData = 1597, //关卡信息(tollgateId, status, rushTime, rushPrize, fightCount) 
  gsPostAttackTollgateResult = 1598, //战斗结果 
  gsGetMapPrize = 1599, //领取地图首领奖励 
  gsLabelCollectData = 1600, //收集数据 
  gsTakeCollectPrize = 1601, //领取收集奖励 
  gsDailyTaskList = 1602, 
  gsTakeDailyPrize = 1603, //领取日常任务奖励 
  gsTakeWeeklyPrize = 1604, //领取周常任务奖励(chapterId, prizeId, dailyCount) 
  gsQueryLineup = 1605, //请求伙伴数据 
  gsLineupData = 1606, //伙伴数据 
	gsFightData = 1607, //战斗信息 
	gsCompareFightReq = 1621, //挑战比武 
  gsCompareMailReq = 1622, //比武发送邮件列表 
  gsRecoveryReq = 1624, //一键补满 
  gsTakeLoginPrize = 1630, //领取登录奖励
  gsQueryExamSubject = 1631, //请求答题题目 
  gsSubmitExamResult = 1632, //提交答题结果 
  gsUpdateMallGoodsStateList = 1640, 
  gsBuyMallGoods = 1641, 
  gsBuyVipBag = 1642, 
  gsBuySpecialVipBag = 1643, 
  gsMysticalTraderRequest = 1644, 
  gsQixiRequest = 1645, 
  gsGroupBuying = 1646, 
  gsQmxbRequest = 1647, 
  gsMrczRequest = 1648, 
  gsDuobaoqibingGetActivityData = 1650, //获取夺宝奇兵活动数据 
  gsDuobaoqibingAddProtectTime = 1651, //增加夺宝奇兵保护时间 
  gsDuobaoqibingGetEnemyList = 1652, //请求夺宝奇兵镜像 
  gsDuobaoqibingRobDebrisRequest = 1653, //请求抢夺碎片 
  gsDuobaoqibingGetEventPrize = 1654, //端午节内的夺宝奇兵活动领取奖励 
  gsDuobaoqibingReadReport = 1655, //getDuobaoqibingReport
  gsDuobaoqibingGetFightReplay = 1656, //查看夺宝奇兵战报 
  gsDuobaoqibingRushDebris = 1657, //manualDuobaoqibingRushDebris
  gsDuobaoqibingRobFinished = 1658, 
  gsLoyalInfoList = 1661, //请求忠诚信息表 
  gsLoyalUpgradeByVisit = 1662, //拜访提高忠诚度 
  gsLoyalUpgradeByPrize = 1663, //送礼提高忠诚度 
  gsShachangdianbingBuyFightCount = 1664, 
  gsShachangdianbingFightRequest = 1665, //沙场点兵挑战请求 
	gsShachangdianbingFightFinished = 1666, 
	gsLoulanRequestData = 1667, 
  gsLoulanBuyChance = 1668, 
  gsLoulanChallenge = 1669, 
  gsLoulanRefreshEnemy = 1670, 
  /// <summary>
  /// No gs member has 1672 between this and the next message.
  /// </summary>
  gsLoulanChangePrizeIndex = 1671, 
  gsZyzjRequestData = 1673, //请求纵横战场数据 
  gsZyzjTakeCortege = 1674, //纵横战场直接拿伙伴 
  gsZyzjTakePrize = 1675, //纵横战场直接领取奖励 
  gsGetCortegeLotteryData = 1680, //缘分抽将信息 
  gsGetNewCortege = 1681, //抽取新伙伴缘分 
  gsAutoGetNewCortege = 1682, //自动抽取伙伴缘分 
  gsTakeWaitingCortege = 1683, //抽取达到时间的伙伴 
  gsAutoTakeWaitingCortege = 1684, //未点提示时，自动抽取伙伴 
  gsDecreaseWaitTime = 1685, 
  gsEliteTollgateInfo = 1687, //请求副本信息 
  gsUpgradeOfficialLevel = 1688, //请求官员晋升
  gsTakeCitySilver = 1690, //领取城镇银币 
  gsSearchEvent = 1691, //搜查城镇 
  gsBuySearchItem = 1692, //购买城镇事件物品 
  gsPutTaishou = 1693, //派遣大将伙伴 
  gsCityFight = 1694, //长安副本战斗 
	gsCityFightFinished = 1695, 
  gsRefreshCurSilver = 1696, 
  gsBuyEliteFightCount = 1697, 
  gsQueryActivitiesStatus = 1700, //活动状态请求 
  gsChangeGoldSilver = 1702, //银币和金币交换 
  gsGuidPoint = 1709, 
  gsNewRoleGuide = 1710, 
  gsChangeGuideStep = 1711, 
	gsRecordActivityStatus = 1712, //log event
  gsChangeActivityStatus = 1713, 
  gsChangeName = 1714, //修改名称 
  gsChangeTelephone = 1715, //修改手机 
  gsIntensifyTalisman = 1719, //宝物洗练 
  gsUpgradeJewellery = 1720, //饰品强化 
  gsRequestExploitShopData = 1721, //请求功勋商店数据 
  gsUpdateExploitShopData = 1722, //更新功勋商店数据 
  gsRefreshExploitGoods = 1723, //刷新功勋商店物品 
  gsBuyExploitGoods = 1724, //购买功勋商店物品 
  gsVipShopRequest = 1725, 
  gsExchangeRequestData = 1728, 
    gsExchangeRefreshSlot = 1729, 
    gsExchangeOperate = 1730,
  gsXylpRequestData = 1732, //启动相玉棋盘 
  gsXylpTakePrize = 1733, 
  gsEliteBossBroadcast = 1737,
  gsEliteBossIvite = 1738, //精英BOSS邀请组队
  gsEliteBossAttackRequest = 1739, 
  gsEliteBossAttackResult = 1740, 
  gsAgateInlay = 1744, //玛瑙镶嵌 
  gsAgateConvert = 1745, //玛瑙转化 
  gsAgateCompose = 1746, //玛瑙合成
  gsPrizeData = 1890, 
  gsQueryQuestionList = 1891, //请求问题列表 
  gsSubmitQuestion = 1892, 
  gsSubmitReply = 1893, 
  gsFeedbackQuestion = 1894, 
  gsChongZRank = 1896, 
  gsChongDouble = 1897, 
  gsBuyStrengthOrEnergyItem = 1900, 
  gsAutoUpgradeEquip = 1901, 
  gsEquipPvpSkill = 1902, 
  gsTakeMainCoursePrize = 1904, 
  gsGetGGZJData = 1910, 
  gsResetGGZJData = 1911, 
  gsRefreshBuffShop = 1912, 
  gsBuyGGZJBuff = 1913, 
  gsGGZJAttackRequest = 1914, 
  gsGGZJAttackResult = 1915, 
  gsGGZJGetPrize = 1916, 
  gsTakeMonthcardGold = 1931, 
  gsGetFreeCortege = 1932, 
  gsBuyGrowupFoundation = 1933, 
  gsGetGrowupFoundation = 1934, 
  gsGetFirstChargeGift = 1935,
  gsGetAllActivityStatus = 1936, //getAllActivityStatus
  gsLoyalExchange = 1940, 
  gsChongzhileiji = 1941, 
  gsChongzhileiji_prize = 1942, 
  gsXiaofeileiji = 1943, 
  gsXiaofeileiji_prize = 1944, 
  gsStartTurnplate = 1945, 
  gsOnGetTitleInfo = 1946, //获取称号信息 
  gsOnActivateTitle = 1947, 
  gsCreateClan = 1950, 
  gsClanApplication = 1951, 
  gsCancleApplication = 1952, 
  gsClanPraiseOther = 1953, 
  gsClanPraiseBack = 1954, 
  gsClanAutoPraiseBack = 1955, 
  gsClanConstruct = 1956, 
  gsGetClanConstructPrize = 1957, 
  gsClanDealWithApplication = 1958, 
  gsClanModifyBulletin = 1959, 
  gsClanKickMember = 1960, 
  gsClanChangeRank = 1961, 
  gsGetMyClanData = 1962, 
  gsGetWholeClanData = 1963, 
  gsClanAbdicateLeader = 1964, 
  gsClanResignManager = 1965, 
  gsClanBeKicked = 1966, 
  gsSendClanList = 1970, 
  gsClanMemberList = 1971, 
  gsClanApplicationList = 1972, 
  gsClanEventList = 1973, 
  gsClanDetailData = 1974, 
  gsClanPlayerdata = 1975, 
  gsClanSetBossDifficulty = 1980, 
  gsClanAttackBoss = 1981, 
  gsClanAttackBossResult = 1982, 
  gsClanGetBossPrize = 1983, 
  gsClanGetBossData = 1984, 
  gsClanGetBossConstruction = 1985, 
  gsClanGetBossPrizeData = 1986, 
  gsClanBuyAttackCount = 1987, 
  gsClanOpenLimitedShop = 1990, 
  gsClanGetLimitedShopData = 1991, 
  gsClanBuyLimitedShop = 1992, 
  gsClanBuyShop = 1993,
  /// <summary>
  /// From here to gsClanSevenFightReplay (2001 to 2216), no number has a second name in the alias
  /// section.
  /// </summary>
  gsEventResult = 2001, 
  gsCommonEvent = 2002, 
  gsSangumaoluData = 2101, 
  gsSangumaoluVisit = 2102, 
  gsSangumaoluBuy = 2103, 
  gsFamilyGuardInfo = 2201, 
  gsFamilyGuardBuyCount = 2202, 
  gsFamilyGuardAttack = 2203, 
  gsFamilyGuardAttackResult = 2204, 
  gsFamilyGuardPrize = 2205, 
  gsClanPvPInfo = 2211, 
  gsClanChangePosition = 2212, 
  gsClanShowListDetail = 2213, 
  gsClanSevenFightReport = 2214, 
  gsClanSevenFightGroup = 2215, 
  gsClanSevenFightReplay = 2216, 
  /// <summary>
  /// Names the screens use. Each is the server message above that it sends or receives, so it takes
  /// that number. The few with no server message above take unused numbers, at the end.
  /// </summary>
  eChangePassword = gsChangePassword,
  eRegAccount = gsRegisterAccount,
  eActivateAccount = gsActivateAccount,
  eMsgLoginResponse = gsLoginRsp,
  eMsgInsideGame = gsInsideGame,
  eMsgForceQuitResponse = gsForceQuit,
  Login_ReqSimpleKey = gsReconnectReq,
  eMsgCommon_RegisterReal = gsRegisterReal,
  eMsgKickPlayer = gsKickPlayer,
  ECHARACTER_ATTRIBUTE = gsModifyAttr,
  /// <summary>
  /// These two are ECHARACTER_ATTRIBUTE again, all 1501. (eMsgEventID)1501 ==
  /// eMsgPlayerAttributeUpdate is true, and a Dictionary keyed by eMsgEventID given two of these
  /// names throws on the second Add, because they are the same key.
  /// </summary>
  eMsgEventID_UpdateUnitAttribute = gsModifyAttr,
  eMsgPlayerAttributeUpdate = gsModifyAttr,
  EREQUEST_USE_ITEM = gsUseItem,
  reqItemUse = gsUseItem,
  ER_CHAT = gsChatInfoToServer,
  /// <summary>
  /// Takes 1504, gsChatInfoToClient; go by the value, not the name.
  /// </summary>
  eMsgEventID_AddFriend = gsChatInfoToClient,
  eMsgEventID_ReadMail = gsPickupMailContent,
  RECEIVE_MAIL_ATTACH = gsPickupMailAttach,
  eMsgEventID_ExChange_Code = gsPickupCouponAttach,
  eMsgBulletinResponse = gsBulletinToClient,
  eMsgEventID_RemoveObject = gsRemoveObject,
  eMsgEventID_CortegeList = gsUpdateCortegeList,
  eMsg_SC_UpdateSkillList = gsUpdateSkillList,
  eMsgEventID_SkillList = gsUpdateSkillList,
  eMsgEventID_ItemList = gsUpdateItemList,
  SkillEnhance = gsEnhanceSkill,
  eMsg_CS_EquipSkill = gsEquipSkill,
  SEND_EQUIP_UPGRADE = gsUpgradeEquip,
  eMsgEventID_ItemRefine = gsIntensifyEquip,
  eMsgEventID_ItemRefineSave = gsSaveIntensifyEquipResult,
  eMEIUpgradeTalisman = gsUpgradeTalisman,
  eMsgEventID_ChatMessage = gsFeekbackChatInfo,
  eMsg_DuobaoDebrisCompose = gsDebrisCompose,
  /// <summary>
  /// eMsg_DuobaoDebrisCompose and eMsgEventID_HeroDebrisCompose are both 1526, so the two cannot be
  /// told apart by value.
  /// </summary>
  eMsgEventID_HeroDebrisCompose = gsDebrisCompose,
  SEND_EQUIP_COMPOSE = gsEquipCompose,
  eMsgEventID_RemoveItem = gsRemoveItem,
  ERRESPONSE_REMOVE_ITEM = gsRemoveItem,
  eMsgReqGetCortegeAdvanced = gsAdvanceCortege,
  MSG_CORTEGE_UPGRADE_REQ = gsUpgradeCortege,
  MsgAutoPutonReq = gsAutoPutOnItem,
  eMsgBandGold = gsFeed,
  /// <summary>
  /// eMsgBandGold and eQueryFeedMsgReq are both gsFeed, 1534.
  /// </summary>
  eQueryFeedMsgReq = gsFeed,
  eMsgEventID_DailyCheckin = gsUpdateCheckinInfo,
  ePick_Levelup_Gift = gsReceiveUpgradeGift,
  eMsgUpLevelGiftList = gsUpgradeGiftReceiveInfoList,
  ShowTypeReq = gsRequestShowTypeList,
  ShowTypeEvent = gsUpdateShowTypeList,
  ChangeShowTypeSetReq = gsChangeShowType,
  eMsgEventID_ReceiptMail = gsReceiptMail,
  eMsgEventID_SubmitPlayerId = gsSubmitPlayerId,
  AttackBossDialog = gsManyizhiluanAttackBossRequest,
  GetManyiLuanDialog = gsManyizhiluanGetTopList,
  InspireTwo = gsManyizhiluanInspireOnce,
  OC_MANYI_INFO = gsManyizhiluanGetBossStatus,
  AttackBoss = gsManyizhiluanAttackBossResult,
  TopListPrizesTwo = gsManyizhiluanGetWeeklyPrize,
  eAskChatReport = gsRoleReportMsg,
  buyTokenItem = gsBuyTokenItem,
  eMsgEventID_Order = gsOrderRequest,
  ID_C2S_REQUEST_SHOP_DATA = gsRequestTokenShopData,
  msgEventID_GetTokenShop = gsRequestTokenShopData,
  REQUEST_SEARCH_FRIEND = gsSearchRoleRequest,
  eAskEditRelation = gsAttentionRoleRequest,
  eMsgFriendRequest = gsAttentionRoleRequest,
  MsgEventID_Request = gsAttentionRoleRequest,
  /// <summary>
  /// eAskEditRelation, eMsgFriendRequest, MsgEventID_Request and REQUEST_SOCIAL all take 1566. This
  /// is the largest set of names for one number in this enum.
  /// </summary>
  REQUEST_SOCIAL = gsAttentionRoleRequest,
  REQUEST_SOCIAL_LIST = gsQueryAttentionList,
  REQUEST_MODIFY_QQGROUP = gsModifyRoleInfo,
  msgEventID_SendHeroTopFightResult = gsTopFightFinished,
  msgEventID_GetHeroTopMainView = gsTopQueryShowList,
  msgEventID_GetHeroTopTop20List = gsTopQueryTop20List,
  msgEventID_GetHeroTopRelation = gsTopQueryTopRelation,
  msgEventID_GetHeroTopPrice = gsTopTakeTopPrize,
  eMsgEventIDTopFight = gsTopRequestFight,
  eMsgEventIDTopGetPlayback = gsTopQueryReplay,
  ID_C2S_REQUEST_YUANBO_SHOP_DATA = gsRequestMysticalShopData,
  ID_S2C_ONE_MYSTICALSHOP_DATA = gsUpdateMysticalShopData,
  ID_C2S_REFRESH_MYSTICALSHOP_GOODS = gsRefreshMysticalGoods,
  ID_C2S_BUY_MYSTICALSHOP_GOODS = gsBuyMysticalGoods,
  eMsgEventID_DebrisList = gsUpdateDebrisList,
  MSGEVENT_RESETFIGHTCOUNT = gsResetTollgateFightCount,
  MAP_OP = gsQueryTollgateList,
  MSGEVENT_TOLLGATE = gsAttackTollgateRequest,
  /// <summary>
  /// MSGEVENT_SWEEP is 1592, gsRushTollgate. MSGEVENT_RUSH_TOLLGATE on the next line is 1593, the
  /// reset-rush-time number, so these names do not line up with the gs names.
  /// </summary>
  MSGEVENT_SWEEP = gsRushTollgate,
  MSGEVENT_RUSH_TOLLGATE = gsResetTollgateRushTime,
  eMsgGetMapList = gsUpdateMapList,
  eMsgGetTollgateList = gsUpdateTollgateList,
  eMsgGetMapData = gsUpdateMapData,
  eMsgGetTollgateData = gsUpdateTollgateData,
  MSGEVENT_BATTLE = gsPostAttackTollgateResult,
  MSGEVENT_GET_MAP_PRIZE = gsGetMapPrize,
  eEModuleID_Tujian = gsLabelCollectData,
  MSG_COLLECTOR = gsLabelCollectData,
  eEModuleID_Tujian_Reward = gsTakeCollectPrize,
  MSG_COMBINE_PRIZE = gsTakeCollectPrize,
  enMsgType_MeiriRQ_Frash = gsDailyTaskList,
  MeriHotDotRequest = gsDailyTaskList,
  QuestData = gsDailyTaskList,
  enMsgType_MeiriEQ_Get_Prize = gsTakeDailyPrize,
  enMsgType_MeiriRQ_Get_Weekiy = gsTakeWeeklyPrize,
  eReqQueryLineupMessage = gsQueryLineup,
  eMsgEventID_LineupInfo = gsLineupData,
  eMsgEventID_FightData = gsFightData,
  /// <summary>
  /// eAskCompare, eMsgDuelVsState and REQUEST_GET_ROLE_LAST_LINEUP share 1621. The next three names
  /// likewise share 1622.
  /// </summary>
  eAskCompare = gsCompareFightReq,
  eMsgDuelVsState = gsCompareFightReq,
  REQUEST_GET_ROLE_LAST_LINEUP = gsCompareFightReq,
  eAskCompareResult = gsCompareMailReq,
  eMsgDuelVsOver = gsCompareMailReq,
  PB_COLIMAP_FIGHT_RESULT = gsCompareMailReq,
  player_login_reward_req = gsTakeLoginPrize,
  ePick_VIP_Bag = gsBuyVipBag,
  MsgEventId_BuySpecialVip = gsBuySpecialVipBag,
  EMSG_GET_MYSTERIOUS_BUSINESSMAN = gsMysticalTraderRequest,
  eMysterialMerchantGainMsg = gsMysticalTraderRequest,
  eMsg_DuobaoGetActivityData = gsDuobaoqibingGetActivityData,
  eMsg_DuobaoAddProtectTime = gsDuobaoqibingAddProtectTime,
  eMsg_DuobaoDebrisList = gsDuobaoqibingGetEnemyList,
  eMsgPlayerLatestReplayReq = gsDuobaoqibingReadReport,
  eMsgPlayerReplayReq = gsDuobaoqibingGetFightReplay,
  eMsg_DuobaoRobFinished = gsDuobaoqibingRobFinished,
  MsgEventID_KnightLoyaltyGetMyKnights = gsLoyalInfoList,
  MsgEventID_KnightLoyaltyAddToDes = gsLoyalUpgradeByVisit,
  MsgEventID_KnightLoyaltyAddByItem = gsLoyalUpgradeByPrize,
  eMsg_CMShachangBuyFight = gsShachangdianbingBuyFightCount,
  eMsg_CMShachangFight = gsShachangdianbingFightRequest,
  eMsg_CMShachangResult = gsShachangdianbingFightFinished,
  eMIPhpLouLanInfo = gsLoulanRequestData,
  eMIPhpLouLanBuyChance = gsLoulanBuyChance,
  eMIPhpLouLanEnemy = gsLoulanChallenge,
  /// <summary>
  /// Also 1669, the same as eMIPhpLouLanEnemy.
  /// </summary>
  eMsg_UI_LouLanModelLoadComplete = gsLoulanChallenge,
  eMIPhpLouLanRefresh = gsLoulanRefreshEnemy,
  eMIPhpLouLanSetPrise = gsLoulanChangePrizeIndex,
  eMsg_UI_LouLanModifyPrizePrizeCortege = gsLoulanChangePrizeIndex,
  EME_ZhenYingZhaoJiang_Show = gsZyzjRequestData,
  EME_ZhenYingZhaoJiang = gsZyzjTakeCortege,
  EME_ZhenYingZhaoJiang_TakePrize = gsZyzjTakePrize,
  /// <summary>
  /// eMsg_Act66_TakeOrder is 1675, the same as EME_ZhenYingZhaoJiang_TakePrize.
  /// </summary>
  eMsg_Act66_TakeOrder = gsZyzjTakePrize,
  HERO_RECRUIT = gsGetCortegeLotteryData,
  MSG_EVENT_ZBTN_OPEN = gsGetCortegeLotteryData,
  MSG_EVENT_BTN_FREE = gsGetNewCortege,
  MSG_EVENT_ZBTN_FREE = gsAutoGetNewCortege,
  MSG_EVENT_BTN_RECRUIT = gsTakeWaitingCortege,
  MSG_EVENT_ZBTN_RECRUIT_COST = gsAutoTakeWaitingCortege,
  TEAM_BUILD_DECREASE_TIME = gsDecreaseWaitTime,
  ProtoCityInfo = gsEliteTollgateInfo,
  ProtoUpgradeOfficialLevel = gsUpgradeOfficialLevel,
  ProtoTakeSliver = gsTakeCitySilver,
  ProtoBuySearchCount = gsBuySearchItem,
  City_Fight = gsCityFight,
  /// <summary>
  /// City_EliteFight is 1695, the fight-finished number, while City_Fight above is 1694.
  /// </summary>
  City_EliteFight = gsCityFightFinished,
  ProtoRefreshSilver = gsRefreshCurSilver,
  City_BuyEliteFight = gsBuyEliteFightCount,
  /// <summary>
  /// City_BuyEliteFight and ProtoBuyFightCount are both 1697.
  /// </summary>
  ProtoBuyFightCount = gsBuyEliteFightCount,
  eMsgEventID_ACTIVITY = gsQueryActivitiesStatus,
  reqBuySilver = gsChangeGoldSilver,
  eMsgCommonGuidePointRequest = gsGuidPoint,
  eMsgCommonTriggerInfo = gsNewRoleGuide,
  eMsgCommonTriggerInfoRequest = gsChangeGuideStep,
  eMsgCommonRoleActivityRequest = gsRecordActivityStatus,
  eMsgCommonRoleActivity = gsChangeActivityStatus,
  eBind_phone = gsChangeTelephone,
  TALISMAN_INTENSIFY = gsIntensifyTalisman,
  kJewellery_Upgrade = gsUpgradeJewellery,
  /// <summary>
  /// USE_ITEM_LEVELUP is 1720, the same as kJewellery_Upgrade.
  /// </summary>
  USE_ITEM_LEVELUP = gsUpgradeJewellery,
  eAskExploitShop = gsRequestExploitShopData,
  eAskShowShop = gsUpdateExploitShopData,
  eAskExploitShopRefresh = gsRefreshExploitGoods,
  eAskBuyGoods = gsBuyExploitGoods,
  eMsgEventID_RequestExchangeData = gsExchangeRequestData,
  eMsgEventID_RequestExchangeRefresh = gsExchangeRefreshSlot,
  eMsgEventID_RequestExchange = gsExchangeOperate,
  BROWSE_LUCK_BAG = gsXylpRequestData,
  GET_LUCK_AWARD = gsXylpTakePrize,
  MsgEventID_ReqeustAssistDataFortheBoss = gsEliteBossAttackRequest,
  eMsgEventID_FightPrizeData = gsPrizeData,
  eMR_ProblemQuery = gsQueryQuestionList,
  eMR_ProblemSubmit = gsSubmitQuestion,
  eMR_ProblemReply = gsSubmitReply,
  MsgEventID_UpdateFeedBackPoint = gsFeedbackQuestion,
  MsgEventID_GetRankList = gsChongZRank,
  Event_Packet_DoubleReward = gsChongDouble,
  reqRoleBuyGoldCoin = gsBuyStrengthOrEnergyItem,
  MsgAutoUpgradeEquipReq = gsAutoUpgradeEquip,
  eMsg_CS_EQUIP_SKILL_PVP = gsEquipPvpSkill,
  TaskAward = gsTakeMainCoursePrize,
  /// <summary>
  /// The digits in these eMET_ACTIVITY names are not their values and do not follow value order.
  /// eMET_ACTIVITY_0089 is 1910, and eMET_ACTIVITY_0087 is 1911.
  /// </summary>
  eMET_ACTIVITY_0089 = gsGetGGZJData,
  eMET_ACTIVITY_0087 = gsResetGGZJData,
  GGZJRefreshBuffShop = gsRefreshBuffShop,
  GGZJBuyBuff = gsBuyGGZJBuff,
  eMET_ACTIVITY_0090 = gsGGZJAttackRequest,
  eMET_ACTIVITY_0091 = gsGGZJAttackResult,
  eMET_ACTIVITY_0094 = gsGGZJGetPrize,
  Event_Packet_GrowFundBuy = gsBuyGrowupFoundation,
  Event_Packet_GrowFundGet = gsGetGrowupFoundation,
  eRecvFirstChargeGift = gsGetFirstChargeGift,
  eActivityInformReq = gsGetAllActivityStatus,
  MsgEventID_KnightLoyaltyExchange = gsLoyalExchange,
  MsgEventID_DailyCZInfo = gsChongzhileiji,
  MsgEventID_GetCZLJPres = gsChongzhileiji_prize,
  MsgEventId_GetXiaoFeiActivityInfo = gsXiaofeileiji,
  MsgEventId_GetXiaoFeiActivityPrize = gsXiaofeileiji_prize,
  EMSG_ROULETTE = gsStartTurnplate,
  eMsgUsername_Info = gsOnGetTitleInfo,
  eMsgUseTitle = gsOnActivateTitle,
  eCMRequestCreateClan = gsCreateClan,
  E_MSG_REQUEST_CLAN_APPLY = gsClanApplication,
  E_MSG_REQUEST_CANCEL_CLAN_APPLY = gsCancleApplication,
  MSG_EVENT_FAMILY_REPLY_HUI_ZAN = gsClanPraiseBack,
  E_MSG_REQUEST_FAMILY_REPLAY = gsClanAutoPraiseBack,
  eConstructHandel = gsClanConstruct,
  eConstructPirzeHandel = gsGetClanConstructPrize,
  E_MSG_REQUEST_CLAN_APPLY_ANSWER = gsClanDealWithApplication,
  E_MSG_REQUEST_CLAN_KICK_OUT = gsClanKickMember,
  E_MSG_REQUEST_CLAN_MEMBER_RANKING_RDIT = gsClanChangeRank,
  E_MSG_REQUEST_GET_MY_FAMILY = gsGetMyClanData,
  eCMGetWholeClanData = gsGetWholeClanData,
  E_MSG_REQUEST_PASS_CLANLEADER_POS = gsClanAbdicateLeader,
  eMsgEventID_NoticeClanLosePower = gsClanBeKicked,
  eMsgEventID_NoticeClanInfoList = gsSendClanList,
  eMsgEventID_NoticeClanMemberList = gsClanMemberList,
  eMsgEventID_NoticeClanApplyList = gsClanApplicationList,
  eMsgEventID_NoticeClanEventList = gsClanEventList,
  eMsgEventID_NoticeClanInfo = gsClanDetailData,
  eMsgEventID_NoticeClanRoleInfo = gsClanPlayerdata,
  /// <summary>
  /// Here the digits do match the values: COMMON_CMD_1980 is 1980 and COMMON_CMD_1986 is 1986.
  /// </summary>
  COMMON_CMD_1980 = gsClanSetBossDifficulty,
  COMMON_CMD_1981 = gsClanAttackBoss,
  COMMON_CMD_1982 = gsClanAttackBossResult,
  E_MSG_REQUEST_CLAN_GIVE_GIFT = gsClanGetBossPrize,
  FamilyGetBossData = gsClanGetBossData,
  COMMON_CMD_1986 = gsClanGetBossPrizeData,
  /// <summary>
  /// Also 1986, so COMMON_CMD_1986 and this name are one constant.
  /// </summary>
  MSG_EVENT_GET_CLAN_BOSS_DATA_INFO = gsClanGetBossPrizeData,
  BuyBossAttackCount = gsClanBuyAttackCount,
  eShopOpenLimitedShop = gsClanOpenLimitedShop,
  eShopLimitedGoodsMsg = gsClanGetLimitedShopData,
  eShopTokenExchange = gsClanBuyLimitedShop,
  eSClanBuyGoods = gsClanBuyShop,
  /// <summary>
  /// No server message above: the system-time request, the lantern event (CiDengSongJia) and the
  /// building-list tip check take 2217 to 2219, the altar's resolve and revert 2220 and 2221. MonthCardHandle passes the month-card one to
  /// WaitUIHandle.Start as its wait in seconds, so it is 20, a number no message uses.
  /// </summary>
  eMbMsg_Client_NotAnswer_TakeMonthCardGold = 20,
  eMsgEventID_SystemTime = 2217,
  TEAM_WC_EXEC = 2218,
  eReqListBuildingCommonMessage = 2219,
  eMsgResolve = 2220,
  eMsgRevert = 2221,
};
