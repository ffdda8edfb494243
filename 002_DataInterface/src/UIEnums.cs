// Icon types are the object types CommonUtil.SetIcon switches on: portraits by show type and hero
// heads use the cortege atlas, items the item atlases.

public class IconType
{
    public const int ROLE_OUTLINE = (int)ObjectType.cortege;
    public const int IconHeroBasic = (int)ObjectType.cortege;
}

public class UIAtlasTypes
{
    public const int BASE = (int)ObjectType.cortege;
}

public enum eIconSlot
{
    HALL = (int)ObjectType.cortege,
}

public class eIconType
{
    public const int Cortege = (int)ObjectType.cortege;
}

public class GlobalDefine
{
    public static class eIconType
    {
        public const int ICON_CORTEGE = (int)ObjectType.cortege;
        public const int ICON_ITEM = (int)ObjectType.item;
    }
}

/// <summary>Passed as HotDotTip's number, which a plain dot does not show.</summary>
public class HotDotTipDirection
{
    public const int RightDown = 1;
}

/// <summary>MainFrameUIHandle types: 1 is the main city header, any other the compact one.</summary>
public enum MainFrameType
{
    ZhuluListWithoutClose = 3,
}

/// <summary>Role property ids of the wine-cellar currencies.</summary>
public enum AttachTipsType
{
    TYPE_JIUGUI = 1,
    TYPE_JIUBI = 2,
}

/// <summary>Price types of the exchange box, equal to TokenType.Silver/Gold.</summary>
public enum CommonCoinType
{
    Silver = 4,
    Gold = 5,
}

public class WheelState
{
    public const int Available = 0;
    public const int GetPrize = 1;
    public const int NoCharge = 2;
}

/// <summary>Chat channels, equal to ChatUIHandle's tab tags (which have no family tab).</summary>
public enum eChatChooseType
{
    TIANXIA = 1,
    FAMILY = 2,
    XITONG = 3,
    SILIAO = 4,
}

/// <summary>response_type of the collection prize reply; 0 is success.</summary>
public enum eLogicFlow
{
    UI_LOGIC_PHASE_COMMON = 0,
}

/// <summary>Collection set status: 2 may be claimed, 3 after the claim.</summary>
public enum ePrizeStatus
{
    NULL_STATUS = 0,
    DISCOVER = 1,
    COMPLETE = 2,
    HAS_TAKEN_PRIZE = 3,
}
