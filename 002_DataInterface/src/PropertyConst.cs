/// <summary>
/// Item type ids: the advance token and the sixteen hero-visit gifts.
/// </summary>
public class PropertyConst
{
    /// <summary>
    /// Each constant is the int value of an ItemTypeId member, so it can be used in switch cases
    /// and compared with plain int type ids.
    /// </summary>
    public const int TOKEN = (int)ItemTypeId.advanceToken;
    /// <summary>
    /// The sixteen visit gifts map in order onto loyalItem1 through loyalItem16: the five suffixes
    /// repeat in three rounds (no suffix, 2, 3), and DONG takes loyalItem16.
    /// </summary>
    public const int VISIT_TOKEN_WEI = (int)ItemTypeId.loyalItem1;
    public const int VISIT_TOKEN_SHU = (int)ItemTypeId.loyalItem2;
    public const int VISIT_TOKEN_WU = (int)ItemTypeId.loyalItem3;
    public const int VISIT_TOKEN_QUN = (int)ItemTypeId.loyalItem4;
    public const int VISIT_TOKEN_JIN = (int)ItemTypeId.loyalItem5;
    public const int VISIT_TOKEN_WEI2 = (int)ItemTypeId.loyalItem6;
    public const int VISIT_TOKEN_SHU2 = (int)ItemTypeId.loyalItem7;
    public const int VISIT_TOKEN_WU2 = (int)ItemTypeId.loyalItem8;
    public const int VISIT_TOKEN_QUN2 = (int)ItemTypeId.loyalItem9;
    public const int VISIT_TOKEN_JIN2 = (int)ItemTypeId.loyalItem10;
    public const int VISIT_TOKEN_WEI3 = (int)ItemTypeId.loyalItem11;
    public const int VISIT_TOKEN_SHU3 = (int)ItemTypeId.loyalItem12;
    public const int VISIT_TOKEN_WU3 = (int)ItemTypeId.loyalItem13;
    public const int VISIT_TOKEN_QUN3 = (int)ItemTypeId.loyalItem14;
    public const int VISIT_TOKEN_JIN3 = (int)ItemTypeId.loyalItem15;
    public const int VISIT_TOKEN_DONG = (int)ItemTypeId.loyalItem16;
}
