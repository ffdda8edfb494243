/// <summary>
/// Object types in the ObjectType numbering (4 hero, 5 item, 10 hero fragment, 17 item fragment,
/// 11 gold, 12 silver...), under the names the screens and StrDict use.
/// </summary>
public class eObjectType
{
    public const int ObjCortegeTypeId = (int)ObjectType.cortege;
    public const int ObjItemTypeId = (int)ObjectType.item;
    public const int ObjCortegeDebrisTypeId = (int)ObjectType.cortegeDebris;
    public const int ObjItemDebrisTypeId = (int)ObjectType.itemDebris;
    public const int ObjTalentTypeId = (int)ObjectType.talismanSkill;
    public const int ObjGoldId = (int)ObjectType.goldCoin;
    public const int ObjMoneyId = (int)ObjectType.silverCoin;
    public const int ObjTalismanScoreId = (int)ObjectType.spiritCoin;
    public const int ObjCortegeTournamentId = (int)ObjectType.junliang;

    public const int CORTEGE = (int)ObjectType.cortege;
    public const int Cortege = (int)ObjectType.cortege;
    public const int OT_CORTEGE = (int)ObjectType.cortege;
    public const int OT_ITEM = (int)ObjectType.item;
    public const int OT_GOLD = (int)ObjectType.goldCoin;
    public const int OT_MONEY = (int)ObjectType.silverCoin;
    public const int Rune = (int)ObjectType.item;
    public const int Card = (int)ObjectType.cortegeDebris;
    public const int Pet = (int)ObjectType.itemDebris;
    public const int Object_Type_HelpSoul = (int)ObjectType.cortegeDebris;
    public const int Object_Type_Equip = (int)ObjectType.itemDebris;
}

public class ItemType
{
    public const int EQUIPCORTEGE = (int)ObjectType.cortege;
    public const int EQUIP = (int)ObjectType.item;
    public const int RUNE = 1;
}

public class eInfoType
{
    public const int CORTEGE = (int)ObjectType.cortege;
}

public class eEvent
{
    public const int ShowLevelGift = 32;
}

/// <summary>
/// Activity list kinds sent as "type" by ActivityListUIHandleBase.OnActivityOpen (1 daily, 2 trial); the sangumaolu
/// popup's Goto opens this one, whose list (RichangListUIHandle) carries extra 7's pointer.
/// </summary>
public class huodongType
{
    public const int HUODONG_GUOGUANZHANJIANG = 1;
}
