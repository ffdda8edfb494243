/*
 * Stores the player's int role properties in a dictionary keyed by RolePropertyDef number and
 * reads each one through GetIntProperty, which every typed property below calls by way of Get.
 * None of the properties caches its value, so each read reflects the dictionary at that moment.
 */
using System.Collections.Generic;

/// <summary>
/// The player's own data. roleData holds the int role properties by RolePropertyDef number, as
/// sent in role_property {type, value}; the few non-int ones (QQ group, month card, clan, phone,
/// ccb id) and the name, id, signature and create time are kept in fields. A property the server
/// has not sent reads as 0.
/// </summary>
public class RoleProperty
{
    /// <summary>
    /// RoleType and SILVER are the int numbers of vipLevel and silverCoin, for places that expect a
    /// raw property number.
    /// </summary>
    public const int RoleType = (int)RolePropertyDef.vipLevel;
    public const int SILVER = (int)RolePropertyDef.silverCoin;

    /// <summary>
    /// The key is the RolePropertyDef number as an int; GetIntProperty is the only code here that
    /// reads it.
    /// </summary>
    public Dictionary<int, int> roleData = new Dictionary<int, int>();
    public Dictionary<string, string> stringData = new Dictionary<string, string>();

    public long ID;
    public string Name = string.Empty;
    public string Signatrue = string.Empty;
    public long CreateTime;
    public long QQGroup;
    public long MonthCardTime;
    public long MonthCardRecord;
    public long ClanID;
    public string Telephone = string.Empty;
    public long CcbRoleId;

    /// <summary>
    /// TryGetValue leaves value at 0 when the key is missing, so a property that was never sent
    /// reads 0 instead of throwing: with no goldCoin entry, GoldCoin is 0.
    /// </summary>
    public int GetIntProperty(int type)
    {
        int value;
        roleData.TryGetValue(type, out value);
        return value;
    }

    /// <summary>
    /// Casts the enum to its number so all the typed properties share one lookup.
    /// </summary>
    private int Get(RolePropertyDef type)
    {
        return GetIntProperty((int)type);
    }

    /// <summary>
    /// Gender is the stored int cast to RoleGenders; when it was never sent, it is the enum's 0
    /// value.
    /// </summary>
    public RoleGenders Gender { get { return (RoleGenders)Get(RolePropertyDef.gender); } }
    /// <summary>
    /// Reads RolePropertyDef.constribution, spelled that way in the enum.
    /// </summary>
    public int Contribution { get { return Get(RolePropertyDef.constribution); } }
    public int Reputation { get { return Get(RolePropertyDef.reputation); } }
    public int Exploit { get { return Get(RolePropertyDef.exploit); } }
    public int SilverCoin { get { return Get(RolePropertyDef.silverCoin); } }
    public int GoldCoin { get { return Get(RolePropertyDef.goldCoin); } }
    public int VipLevel { get { return Get(RolePropertyDef.vipLevel); } }
    public int NextChargeGold { get { return Get(RolePropertyDef.nextChargeGold); } }
    public int CortegeCount { get { return Get(RolePropertyDef.cortegeCount); } }
    public int CheerCortegeCount { get { return Get(RolePropertyDef.cheerCortegeCount); } }
    public int TeamFightCapacity { get { return Get(RolePropertyDef.teamFightCapacity); } }
    public int FirstCharge { get { return Get(RolePropertyDef.firstCharge); } }
    public int ShowType { get { return Get(RolePropertyDef.showType); } }
    public int SpiritCoin { get { return Get(RolePropertyDef.spiritCoin); } }
    public int GetFreeCortegeRecord { get { return Get(RolePropertyDef.getFreeCortegeRecord); } }
    public int GrowupFoundationRecord { get { return Get(RolePropertyDef.growupFoundationRecord); } }
    public int SpecialVipBagFlag { get { return Get(RolePropertyDef.specialVipBagFlag); } }
    public int FirstChargeGiftFlag { get { return Get(RolePropertyDef.firstChargeGiftFlag); } }
    public int ZyzjChance { get { return Get(RolePropertyDef.zyzjChance); } }
    public int MainGuidPoint { get { return Get(RolePropertyDef.mainGuidPoint); } }
    public int SubGuidPoint { get { return Get(RolePropertyDef.subGuidPoint); } }
    /// <summary>
    /// Stored as an int like the others and widened to long, so it holds only values in the int
    /// range.
    /// </summary>
    public long ZyzjFreePickTime { get { return Get(RolePropertyDef.zyzjFreePickTime); } }
    public int ExchangeRequestCount { get { return Get(RolePropertyDef.exchangeRequestCount); } }
    public int XylpHotDot { get { return Get(RolePropertyDef.xylpHotDot); } }
    public int EliteBossFlag { get { return Get(RolePropertyDef.eliteBossFlag); } }
    public int MysticalTraderFlag { get { return Get(RolePropertyDef.mysticalTraderFlag); } }
    public int MysticalTraderCount { get { return Get(RolePropertyDef.mysticalTraderCount); } }
    public int QiXiFlag { get { return Get(RolePropertyDef.qiXiFlag); } }
    public int QiCoin { get { return Get(RolePropertyDef.qiCoin); } }
    public int XiCoin { get { return Get(RolePropertyDef.xiCoin); } }
    public int QmxbFlag { get { return Get(RolePropertyDef.qmxbFlag); } }
    public int ChongZhiRankFlag { get { return Get(RolePropertyDef.chongZhiRankFlag); } }
    public int Strength { get { return Get(RolePropertyDef.strength); } }
    public int Energy { get { return Get(RolePropertyDef.energy); } }
    public int ShachangdianbingWuCanCount { get { return Get(RolePropertyDef.shachangdianbingWuCanCount); } }
    public int ShachangdianbingWenCanCount { get { return Get(RolePropertyDef.shachangdianbingWenCanCount); } }
    public int LoulanChance { get { return Get(RolePropertyDef.loulanChance); } }
    public int EliteCanFightCount { get { return Get(RolePropertyDef.EliteCanFightCount); } }
    public int BuyEliteFightCount { get { return Get(RolePropertyDef.BuyEliteFightCount); } }
    public int TodayAlreadyChangeCount { get { return Get(RolePropertyDef.todayAlreadyChangeCount); } }
    public int BuyStrengthItemCount { get { return Get(RolePropertyDef.buyStrengthItemCount); } }
    public int BuyEnergyItemCount { get { return Get(RolePropertyDef.buyEnergyItemCount); } }
    public int ShachangdianbingWuBuyCount { get { return Get(RolePropertyDef.shachangdianbingWuBuyCount); } }
    public int ShachangdianbingWenBuyCount { get { return Get(RolePropertyDef.shachangdianbingWenBuyCount); } }
}
