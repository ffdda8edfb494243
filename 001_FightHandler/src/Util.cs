using System.Text;
using UnityEngine;

public class Util
{
    public Util()
    {
    }

    public static string Strcat(string strFormat, params object[] args)
    {
        var strBuilder = new StringBuilder();
        // AppendFormat throws FormatException when a placeholder index has no matching argument.
        strBuilder.AppendFormat(strFormat, args);
        return strBuilder.ToString();
    }
}

/// <summary>
/// A member without an explicit value counts on from the previous one. Here TYPE2 to TYPE10 are 12
/// to 20, and inserting a member shifts every later value.
/// </summary>
public enum AccountType
{
    ANONYMOUS,
    REGISTERED,
    SINA_WEIBO,
    QQ,
    QQ_WEIBO,
    ND91,
    TYPE1 = 11,
    TYPE2,
    TYPE3,
    TYPE4,
    TYPE5,
    TYPE6,
    TYPE7,
    TYPE8,
    TYPE9,
    TYPE10
}

public enum ActivityType
{
    checkin = 1,  //签到
    recovery = 2,  //每日体力恢复
    levelCoupon = 3,  //升级礼包
    manhanquanxi = 4,  //满汉全席
    duobaoqibing = 5,  //夺宝奇兵
    heroTop = 6,  //名将百杀
    manyizhiluan = 7,  //蛮夷之乱
    shachangdianbing = 8,  //沙场点兵
    zhuluzhongyuan = 9,  //逐鹿中原
    zhengzhanloulan = 10,  //征战楼兰
    mingjiangbaifang = 11,  //名将拜访
    guoguanzhanjiang = 12,  //过关斩将
    sangumaolu = 13,  //三顾茅庐
    /// <summary>
    /// 14 is not assigned.
    /// </summary>
    exam = 15,  //科举考试
    // TYPEn is the activity numbered n above.
    TYPE2 = 2,
    TYPE4 = 4,
    TYPE5 = 5,
    TYPE6 = 6,
    TYPE7 = 7,
    TYPE8 = 8,
    TYPE9 = 9,
    TYPE10 = 10,
    TYPE11 = 11,
    TYPE12 = 12,
    TYPE13 = 13,
    TYPE15 = 15,
}

public enum AgateColor
{
    green = 1,
    blue = 2,
    red = 3,
    yellow = 4,
    purple = 5,
    orange = 6,
}

public enum AgatePropertyDef
{
    typeId = 1,         //模板id
    color = 2,          //颜色
    quality = 3,        //品质
    level = 4,          //等级
    convertCost = 5,    //离开背包期间的转换费用
    countByOrigin = 6,  //获得的数量
    composeCount = 7,   //用于合成所需的数量，只在模板中有所以没有生成实例填充
    composeFrom = 8,    //课合成来源类型id
    composeTo = 9,      //课合成去向类型id
    equipIndex = 10,    //装备编号，在装备上存有该编号，在英雄装备天眼上没有该字段
    plusList = 11,      //固定加成属性
    plusKey = 18,       //随机属性ID
    plusValue = 19,     //随机属性值
}

public enum CheckiResult
{
    Success = 1,
    HasToken = 2,
    NoPrize = 3,
    DataWrong = 4
}

public enum CheckinType
{
    CheckinUpdate = 1,
    CheckinBonus = 2,
    CheckinPrize = 3,
    CheckinDoublePrize = 4,
}

[dfEventCategory("Child Controls")]
public delegate void ChildControlEventHandler(dfControl container, dfControl child);

public enum ClientConfigType
{
    VipConfig = 1,           //vip配置
    OrderConfig = 2,         //充值列表
    ServiceInfo = 3,         //客服信息
    CheckinInfo = 4,         //公告
    ActivityStatus = 5,      //活动状态
    HuoDongConfig = 6,       //活动配置
    SystemConfig = 7,        //系统启用等级
    ChongZLJ = 8,            //充值礼金活动可领取状态
    XiaoFLJ = 9,             //消费礼金活动可领取状态
    ZyzjConfig = 10,         //竞技挑战配置
    TurnplateConfig = 11,    //限时转盘配置
    FreeCortegeList = 12,    //免费体验武将列表
    LoginPrizeConfig = 13,   //登录超值豪礼配置 
}

public enum ClientMainType
{
    cortege = 1,                //武将
    prop = 2,                   //道具
    equip = 3,                  //装备
}

public delegate void CommonShopSureCallback(object commonGoods);

public static class ConstDef
{
    public const int MaxBaseStrength = 150;
    public const int MaxBaseEnergy = 30;
    public const int StrengthRenewTime = 360;
    public const int EnergyRenewTime = 1800;
    public const int SpiritTokenPrice = 20;
    public const int LouLanMaxChance = 10;
    public const int LouLanMaxBuyChance = 5;
    public const int IntensifyLevelLimit = 50;
    public const int MaxVipLevel = 16;
}

[dfEventCategory("General")]
public delegate void ControlCallbackHandler(dfControl control);

[dfEventCategory("Mouse Input")]
public delegate void ControlMultiTouchEventHandler(dfControl control, dfTouchEventArgs touchData);

public enum CortegeCamp
{
    group = 1,  //群
    chunqiu = 2,  //春秋
    chu = 3,  //楚
    han = 4,  //汉
    shu = 5,  //蜀
    wei = 6,  //魏
    wu = 7,  //吴
    nanman = 8,  //南蛮
    zhangguo = 9,  //战国
    qin = 10,  //秦
}

public enum CortegeQuality
{
    jia = 1,  //甲品质
    yi = 2,  //乙品质
    bing = 3,  //丙品质
    ding = 4,  //丁品质
}

public enum CortegeTypeId
{
    RoleMale = 110012000,
    RoleFemale = 110012001,
    Cortege1 = 110021069,  //张飞
    Cortege2 = 120023116,  //赵云
    ResolveNarrator = 110024090,//司马
}

public enum CountryCode
{
    China = 86,  //中国
    HongKong = 852,  //香港
    Macao = 853,  //澳门
    Taiwan = 886,  //台湾
    Singapore = 65,  //新加坡
    Malaysia = 60,  //马来西亚
    Filipine = 63,  //菲律宾
    Thailand = 66,  //泰国
}

public enum DailyTaskType
{
    /// <summary>
    /// Only the assigned values are used in code. The trailing numbers play no part in it.
    /// </summary>
    chibaozi = 1,         //2
    heroTop = 2,          //3
    tollgate = 3,         //4
    duobaoqibing = 4,     //5
    eliteTollgateZs = 5,  //6
    loyal = 6,            //7
    shachangdianbing = 7, //9
    manyizhiluan = 8,     //10
    equipIntensify = 9,   //11
    changeSilver = 10,    //12
    guoguanzhanjiang = 11,//13
    lingdizhengtao = 12,  //15
    yuanbaochoujiang = 13,//16
    buyitem = 14,         //17
    buybaozi = 15,        //18
    lingquyueka = 16,     //19
    mingjiangfive = 17,   //20
    buyjitui = 18,        //21
    zhululianbing = 19,   //22  
    jianghunshoprefresh = 20,    //23
    clanbosssix = 21,     //24
    lianhun = 22,     //25
}

[dfEventCategory("Drag and Drop")]
public delegate void DragEventHandler(dfControl control, dfDragEventArgs dragEvent);

public enum DuobaoConfig
{
    lianzhanMinLevel = 12,     //开启连战玩法最低等级
    energyOnce = 2,            //每次征战消耗体力值
}

public enum DuobaoqibingEnemyTyep
{
    lowNpc = 1,  //低级
    midNpc = 2,  //中级
    hightNpc = 3,  //高级
    role = 4,  //玩家
}

public enum ENVTYPE
{
    /// <summary>
    /// Implicit values: Release is 0 and Debug is 1.
    /// </summary>
    Release,  //正服
    Debug,  //测试服
}

public enum EliteBossMainType
{
    manyi = 1,	//蛮夷
    da = 2,	//大战
    zhong = 3,	//中战
    xiao = 4,	//小战
}

public enum EliteBossSubType
{
    manyiNorth = 1,	//蛮夷北
    manyiEast = 2,	//蛮夷东
    manyiSouth = 3,	//蛮夷南
    manyiWest = 4,	//蛮夷西
    chengNorth = 5,	//城池北
    chengEast = 6,	//城池东
    chengSouth = 7,	//城池南
    chengWest = 8,	//城池西
}

public enum EquipQuality
{
    jia = 1,  //甲品质
    yi = 2,  //乙品质
    bing = 3,  //丙品质
    ding = 4,  //丁品质
}

public enum EquipSlot
{
    /// <summary>
    /// 0 is the value an uninitialised EquipSlot holds.
    /// </summary>
    nil = 0,// 无类型
    hands = 1,		//武器
    head = 2,		//头冠
    body = 3,		//护体
    neck = 4,		//项链
    feet = 5,		//战靴
    crotch = 6,	//腰带
    brain = 7,		//兵书
    ears = 8,		//玉饰
}

/// <summary>
/// Implicit values run from 0 to 6 in this order. HeroModel uses these as cache keys and to choose
/// a texture name, so renaming a member does not change the file it loads.
/// </summary>
public enum FaceConfig
{
    Normal,
    Angry,
    Ouch,
    Win,
    Lose,
    Stunned,
    Cute,
    // Names the fight uses: the same textures as Ouch, Win and Lose; LV is the end-of-fight face.
    Pained = Ouch,
    Happy = Win,
    Failed = Lose,
    LV = Win,
}

public enum FamilyJobType
{
    none = 0,
    normal = 1,
    elite = 2,
    manager = 3,
    leader = 4,
}

public delegate void FightEndCallBack(int result, int fightID, int totalDamage, string skillSeries, NordeRen.Scripts.FightHandler.FightController controller);
public delegate void FightEndCallBackEx(FightEndData endData);
