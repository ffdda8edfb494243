/*
 * Shared declarations with no logic of their own: callback delegates, enums for UI, music, altar,
 * equipment and fight states, plain data structs for family members, logs, praise and boss fights,
 * and socket status codes. The structs are value types with only public fields, so other code
 * fills and reads them directly. Structs holding List or Dictionary fields start with those fields
 * null when default-constructed, and copies of such a struct share the same collection objects.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Callback and CallBackVoid have the same signature but are distinct delegate types, so an
/// instance of one cannot be assigned to the other without wrapping it.
/// </summary>
public delegate void CallBackVoid();
public delegate void Callback();

/// <summary>
/// With no access modifier this enum is internal to its assembly; values run from eLine = 1 to
/// eLineEnd = 8.
/// </summary>
enum eCharState
{
    eLine = 1,
    eFormat,
    eColor,
    eMargin1,
    eMargin2,
    eFont,
    eContent,
    eLineEnd,
};

/// <summary>
/// Members start at 1, so default(eMusicType), which is 0, matches no named member.
/// </summary>
public enum eMusicType
{
    DefaultMusic = 1,//默认
    FightingMusic,//战斗音乐
    UIEffectMusic,//界面音效
    VictoryEffectMusic,//战斗胜利音效
    LoseEffectMusic,//战斗失败音效
    FirstSceneMusic,//缘起之城音效
};

public enum innerStyle
{
    common = 1,        // 一般
    consume,        // 道具消耗
};

public enum mbStyle
{
    okOnly = 1,		// 只有确定
    okCancel,		// 确定，取消
};
/// <summary>
/// This enum names 0 as none, so a default value reads as no altar type.
/// </summary>
public enum eAltarType
{
    none = 0,
    hero = 1,
    revert = 2, // 复原
    equip = 3,
};

public enum eClickType
{
    Cortege = 1,
    Talisman,
    Equip,
};

/// <summary>
/// This enum has the same member names as eClickType but different numbers: eClickType.Cortege is
/// 1, and casting it through int to eRevertType gives Equip.
/// </summary>
public enum eRevertType
{
    Cortege = 0,
    Equip = 1,
    Talisman = 2,
};

public enum eEquipInfoEnterType
{
    TuJian = 1,
    BaoGuo,
    ZhenRong, // 祭坛
    ZhenRong2, // 阵容
};

/// <summary>
/// Count and Shop are both 3, the number of sources numbered 1 to 3, and the eSourceType_ names
/// alias the same values, so ToString on a repeated value may return any of its names.
/// </summary>
public enum eSourceType
{
    Tollgate = 1,
    Activity = 2,
    Shop = 3,
    Count = 3,
    eSourceType_Tollgate = Tollgate,
    eSourceType_Activity = Activity,
    eSourceType_Shop = Shop,
}

/// <summary>
/// Members are numbered from 0, so the default value is TollgateMainLevel.
/// </summary>
public enum RecycleControlType
{
    TollgateMainLevel,
    TollgateSubLevel,
}


/// <summary>
/// The default value 0 is Checking.
/// </summary>
public enum FightLineStatus
{
    Checking,
    NextOne,
    WaitForNextOne,
    Waiting
}
public enum ScaleStage
{
    none,
    scaleUp,
    unscale,
    scaleDown
}

//分享-面板处理完分享后回调处理
public delegate void FuliHandler();                                                       

/// <summary>
/// As a value type, assignment copies every field, so editing a copy leaves the source unchanged.
/// </summary>
public struct FamilyApplicationInfo
{
    public long ApplicantId;            //申请者ID
    public int ApplicantLevel;          //申请者等级
    public String ApplicantName;        //申请者名称
    public int ApplicantVipLevel;       //申请者VIP等级
    public int ApplicantFightPower;     //申请者Power战力
    public int ApplicantShowType;       //申请者Showtype
}

public struct MyFamilyInfo
{
    public FamilyInfoBase InfoBase;
    public String Bulletin;
    public int Exp;
    public int CurMaxExp;
    public String LeaderName;
    public int ConstructProgress;   //建设度
    public int ConstructCount;      //建设度
    public bool IsBossDead;         //战神 有否被击杀
    public bool IsLimitedShopOpen;  //激活商店
}
public struct PraisedInfo
{
    public long PersonId;           //点赞人ID
    public long PraiseTime;         //点赞时间
    public bool IsPraised;          //是否回赞
}
public struct FamilyLogInfo
{
    public int LogId;
    public long LogTime;
    /// <summary>
    /// Copies of a FamilyLogInfo share this list object, and it is null in a default-constructed
    /// struct.
    /// </summary>
    public List<String> ParamList;
}

/// <summary>
/// The dictionaries and list are null until assigned, and struct copies share them, so a change
/// made through one copy shows in all.
/// </summary>
public struct RoleFamilyData
{
    public int JobType;                                 //人物工会职位
    public int TotalContribution;                       //人物工会总贡献
    public int TodayContribution;                       //人物工会今日贡献
    public int CanPraiseOthercount;                     //已点赞次数
    public int CanReplayPraisecount;                    //已回赞次数
    public int CanConstructCount;                       //可建设次数
    public bool IsGetBossPrize;                         //是否拿了击杀奖励
    public bool IsGetBossConstruction;                  //是否拿了补偿建设度
    public Dictionary<int, bool> ConstructPirzeDic;     //贡献度 key->贡献值 value->已领取或未领取
    public Dictionary<long, bool> PraiseDic;            //点赞字典 key->人物ID value->已点赞或是回赞
    public List<PraisedInfo> PraisedList;               //对我点赞的人List
    public Dictionary<String, object> shopBuyRecord;    //商店购买
}

public struct FamilyMemberInfo
{
    public int Level;
    public long Id;
    public String Name;
    public int VipLevel;
    public int ShowType;
    public int FightPower;
    public int AllContribution;
    public int TodayContribution;
    public int JobType;
    public long OfflineTime;            //离线时间 <=0 则在线
}

//公会信息-包括头像ID，人物ID，等级，排名
public struct FamilyMemberTopInfo
{
    public FamilyMemberInfo Member;
    public long Damage;                 //成员 单次伤害
    public long TotalDamage;            //成员 总伤害
}

public struct FamilyInfoBase
{
    public long Id;
    public int Level;
    public String Name;
    public int CurPersons;
    public int MaxPersons;
    public int FlagID;
    public int CountCanApply;
    public String LeadName;
}

public struct FamilyBossData
{
    public int CurDifficultType;
    public int NextDificultType;
    public int MaxPassDifficultType;    //通关最高难度
    public float TotalHpRate;
    public List<FamilyBossHPInfo> BossHpRateList;
    public long LeftTime;
    public int TodayCanFightCount;
    public int AverageLevel;
    public bool IsGetBossPrize;
    public bool IsGetConstrcution;
    public List<List<FamilyMemberTopInfo>> BossFamilyTopList;   //公会本服
    public List<List<BossServerTopInfo>> BossServerTopList;     //跨服排名
    public int TodayAlreadyBuyCount;                            //今日购买的挑战次数
}

public struct FamilyBossHPInfo
{
    public long InitHP;
    public long CurHP;
}

public struct FamilyBossPrize
{
    public int ObjectType;
    public int AttachType;
    public int AttachCount;
    public int AttachLevel;
    public bool IsGet;
    public String OwnerName;
}

//跨服排名
public struct BossServerTopInfo
{
    public long Id;
    public String Name;
    public long Damage;
    public String ClanName;
    public int Level;
    public int Power;  
    public int VipLevel;
    public int ShowType;
    public long TotalDamage;
}
/// <summary>
/// Stored as a 16-bit unsigned value rather than int.
/// </summary>
public enum eSocketStatus : ushort
{
    Disconnected = 0,
    Connecting = 1,
    Connected = 2
}
public static class MessageIdentifiers
{
    public enum ID
    {
        //
        // RESERVED TYPES - DO NOT CHANGE THESE
        // All types from RakNet
        //
        NULL = 0,
        CONNECTION_ATTEMPT_FAILED = 1,
        CONNECTION_LOST = 2,
        CONNECTION_REQUEST_ACCEPTED = 3,
        NEW_INCOMING_CONNECTION = 4,
    };
}
