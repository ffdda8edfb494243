// Charge, VIP and billing, as ChargeUIHandle, VIPUI, MonthCardHandle and the charge activities read them. Real-money
// orders are only credited when the billing side has reported them paid (Role.PaidOrders); nothing here pays one.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameServer
{
    public partial class Role
    {
        // Pay item ids whose payment the billing side confirmed and not yet credited; only a test's state puts one here.
        public List<int> PaidOrders = new List<int>();
        // Daily charge: yuan paid each day (days since the epoch), and the reward rows taken.
        public Dictionary<long, long> YuanByDay = new Dictionary<long, long>();
        public List<int> DailyChargeTaken = new List<int>();
    }

    public partial class Players
    {
        public DailyChargeEvent DailyCharge = new DailyChargeEvent();
    }

    // Daily charge (DailyCharge): row N's prizes once the role has paid StandardYuan on N days of the event.
    public class DailyChargeEvent
    {
        public int StandardYuan;
        public long Begin, Close;
        public List<List<Prize>> Days = new List<List<Prize>>();
    }

    public static class ChargeHandlers
    {
        const long Day = 24 * 3600;

        // config_list row 2 (ChargeUIHandle's order table): item 1 the month card, the others gold packs.
        public static readonly Dictionary<string, object> OrderTable = new Dictionary<string, object>
        {
            { "1", Order("Month card", 300, 0, 25, 2) }, { "2", Order("60 gold", 60, 0, 6, 1) },
            { "3", Order("300 gold", 300, 30, 30, 1) }, { "4", Order("980 gold", 980, 120, 98, 1) },
        };

        static Dictionary<string, object> Order(string name, int gold, int plus, double price, int type)
        {
            return new Dictionary<string, object>
            {
                { "item_name", name }, { "gold_count", gold }, { "plus_count", plus }, { "order_mode", 1 }, { "first_charge", 2 },
                { "item_price", price }, { "product_id", "pay." + type + "." + gold }, { "item_type", type },
            };
        }

        // The growth fund (config_list 5's chengzhangjijin, JGrowFund): bought once at VIP4 for 1200 gold (ChengZhangJiJinUI's
        // own check), then gold back at each level tier.
        public const string GrowFund = "{\"fund_config\":[{\"level\":20,\"gold\":600},{\"level\":30,\"gold\":800}]," +
            "\"cond_config\":{\"total_gold\":1400,\"cost_gold\":1200,\"vip_level\":4}}";

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.gsOrderRequest] = CreateOrder;
            server.Events[eMsgEventID.gsTakeMonthcardGold] = TakeMonthCardGold;
            server.Events[eMsgEventID.ePick_VIP_Bag] = BuyVipBag;
            server.Events[eMsgEventID.MsgEventId_BuySpecialVip] = BuySpecialVipBag;
            server.Events[eMsgEventID.eRecvFirstChargeGift] = TakeFirstChargeGift;
            server.Events[eMsgEventID.Event_Packet_GrowFundBuy] = BuyGrowFund;
            server.Events[eMsgEventID.Event_Packet_GrowFundGet] = TakeGrowFund;
            server.Events[eMsgEventID.gsMrczRequest] = DailyChargeRequest;
        }

        static int Field(Dictionary<string, object> d, string key)
        {
            return Convert.ToInt32(d[key]);
        }

        // eMsgEventID_Order {order_event 1, order_data "{item_id=N}"}: a paid order credits its gold (or 30 days of month
        // card) and answers OrderBack (1); an unpaid one credits nothing and answers noOrder.
        static void CreateOrder(Session s, Dictionary<string, object> msg)
        {
            Match m = Regex.Match(msg["order_data"] as string ?? string.Empty, @"item_id=(-?\d+)");
            object row;
            if (msg["order_event"] as string != "1" || !m.Success || !OrderTable.TryGetValue(m.Groups[1].Value, out row))
            {
                s.SendCommon(eMsgRequestType.sendOrderResult, eMsgResponseType.illegalParams, new Dictionary<string, object>());
                return;
            }
            int id = int.Parse(m.Groups[1].Value);
            Dictionary<string, object> item = (Dictionary<string, object>)row;
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                if (!r.PaidOrders.Remove(id))
                {
                    s.SendCommon(eMsgRequestType.sendOrderResult, eMsgResponseType.noOrder, new Dictionary<string, object>());
                    return;
                }
                if (Field(item, "item_type") == 2)
                    r[RolePropertyDef.monthCardTime] = Math.Max(r[RolePropertyDef.monthCardTime], Players.Now()) + 30 * Day;
                else
                    r[RolePropertyDef.goldCoin] += Field(item, "gold_count") + Field(item, "plus_count");
                r[RolePropertyDef.firstCharge] |= 1L << (id - 1);
                if (r[RolePropertyDef.firstChargeGiftFlag] == 0)
                    r[RolePropertyDef.firstChargeGiftFlag] = 1;
                Charged(r, Field(item, "gold_count"));
                r.ChargeLog.Add(new long[] { Players.Now(), Field(item, "gold_count") });
                long yuan;
                r.YuanByDay.TryGetValue(Players.Now() / Day, out yuan);
                r.YuanByDay[Players.Now() / Day] = yuan + Convert.ToInt64(item["item_price"]);
            }
            s.SendRoleAttributes(r, RolePropertyDef.goldCoin, RolePropertyDef.monthCardTime, RolePropertyDef.firstCharge, RolePropertyDef.firstChargeGiftFlag,
                RolePropertyDef.vipLevel, RolePropertyDef.vipChargeGold, RolePropertyDef.totalChargeGold, RolePropertyDef.nextChargeGold);
            s.SendCommon(eMsgRequestType.sendOrderResult, (eMsgResponseType)1, new Dictionary<string, object>());
        }

        // gsTakeMonthcardGold {flag}: while the month card runs, 100 gold once a day (days turn at 3 a.m., as the screen counts them).
        static void TakeMonthCardGold(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            long now = Players.Now();
            lock (s.Server.Players.Lock)
            {
                if (r[RolePropertyDef.monthCardTime] <= now)
                {
                    s.SendCommon(eMsgRequestType.takeMonthcardGold, eMsgResponseType.noOrder, new Dictionary<string, object>());
                    return;
                }
                if (r[RolePropertyDef.monthCardRecord] != 0 && GameDay(r[RolePropertyDef.monthCardRecord]) == GameDay(now))
                {
                    s.SendCommon(eMsgRequestType.takeMonthcardGold, eMsgResponseType.outofLimit, new Dictionary<string, object>());
                    return;
                }
                r[RolePropertyDef.goldCoin] += 100;
                r[RolePropertyDef.monthCardRecord] = now;
            }
            s.SendRoleAttributes(r, RolePropertyDef.goldCoin, RolePropertyDef.monthCardRecord);
            s.SendCommon(eMsgRequestType.takeMonthcardGold, eMsgResponseType.success, new Dictionary<string, object>());
        }

        // ePick_VIP_Bag {buy_level}: a VIP level's bag (VIP 1 up), once (vipBagFlag bit), at that level or above, for its price
        // in gold; MsgEventId_BuySpecialVip {buy_level}: a VIP level's special bag (VIPTeHuiUI) the same way, from VIP 0, with
        // specialVipBagFlag and its sale price.
        static void BuyVipBag(Session s, Dictionary<string, object> msg)
        {
            BuyBag(s, msg, 1, RolePropertyDef.vipBagFlag, VipProperty.vipBagPrice, VipProperty.vipBagPrize, eMsgRequestType.eReceiveVipBagReward);
        }

        static void BuySpecialVipBag(Session s, Dictionary<string, object> msg)
        {
            BuyBag(s, msg, 0, RolePropertyDef.specialVipBagFlag, VipProperty.SpecialVipBagPrice, VipProperty.SpecialVipBagPrize, eMsgRequestType.Type_Vip_Prize_Num);
        }

        static void BuyBag(Session s, Dictionary<string, object> msg, int lowest, RolePropertyDef flag, VipProperty price, VipProperty prize, eMsgRequestType reply)
        {
            Role r = s.Account.Role;
            int level;
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                if (!int.TryParse(msg["buy_level"] as string, out level) || level < lowest || level > 31 || !ItemHandlers.VipTable.ContainsKey(level.ToString()))
                    result = eMsgResponseType.illegalParams;
                else if (level > r[RolePropertyDef.vipLevel])
                    result = eMsgResponseType.noPrecondition;
                else if ((r[flag] & (1L << level)) != 0)
                    result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.goldCoin] < VipValue(level, price))
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    r[RolePropertyDef.goldCoin] -= VipValue(level, price);
                    r[flag] |= 1L << level;
                    foreach (object p in ((Dictionary<string, object>)((Dictionary<string, object>)ItemHandlers.VipTable[level.ToString()])[((int)prize).ToString()]).Values)
                    {
                        Dictionary<string, object> d = (Dictionary<string, object>)p;
                        RolePush.Grant(s, s.Server.Players, r, Field(d, "object_type"), Field(d, "attach_type"), Field(d, "attach_count"));
                    }
                }
            }
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.goldCoin, flag);
            s.SendCommon(reply, result, new Dictionary<string, object>());
        }

        // eRecvFirstChargeGift {flag}: once the first order is paid (firstChargeGiftFlag 1), the mount chosen from
        // first_charge_gift's cortege_list (flag 1 to 3) and its prizes; the flag then turns 2.
        static void TakeFirstChargeGift(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            JsonElement gift = Config.Json("first_charge_gift");
            int pick;
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                if (!int.TryParse(msg["flag"] as string, out pick) || pick < 1 || pick > gift.GetProperty("cortege_list").GetArrayLength())
                    result = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.firstChargeGiftFlag] != 1)
                    result = r[RolePropertyDef.firstChargeGiftFlag] == 0 ? eMsgResponseType.noPrecondition : eMsgResponseType.outofLimit;
                else
                {
                    r[RolePropertyDef.firstChargeGiftFlag] = 2;
                    RolePush.Grant(s, s.Server.Players, r, (int)ObjectType.item, gift.GetProperty("cortege_list")[pick - 1].GetInt32(), 1);
                    foreach (JsonElement p in gift.GetProperty("prize").EnumerateArray())
                        RolePush.Grant(s, s.Server.Players, r, p.GetProperty("object_type").GetInt32(), p.GetProperty("attach_type").GetInt32(), p.GetProperty("attach_count").GetInt32());
                }
            }
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.firstChargeGiftFlag);
            s.SendCommon(eMsgRequestType.eRecvFirstChargeGift, result, new Dictionary<string, object>());
        }

        // Event_Packet_GrowFundBuy {flag 1}: the fund, once (growupFoundationRecord bit 0), for its cost at its VIP level.
        static void BuyGrowFund(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            JsonElement cond = JsonDocument.Parse(GrowFund).RootElement.GetProperty("cond_config");
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                if ((r[RolePropertyDef.growupFoundationRecord] & 1) != 0)
                    result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.vipLevel] < cond.GetProperty("vip_level").GetInt32())
                    result = eMsgResponseType.noPrecondition;
                else if (r[RolePropertyDef.goldCoin] < cond.GetProperty("cost_gold").GetInt32())
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    r[RolePropertyDef.goldCoin] -= cond.GetProperty("cost_gold").GetInt32();
                    r[RolePropertyDef.growupFoundationRecord] |= 1;
                }
            }
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.goldCoin, RolePropertyDef.growupFoundationRecord);
            s.SendCommon(eMsgRequestType.eReqReward_GrowFundBuy, result, new Dictionary<string, object>());
        }

        // Event_Packet_GrowFundGet {level}: once the fund is bought and the role has reached the tier's level, the tier's gold,
        // once (growupFoundationRecord bit tier + 1).
        static void TakeGrowFund(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            int level, tier = -1;
            int.TryParse(msg["level"] as string, out level);
            JsonElement tiers = JsonDocument.Parse(GrowFund).RootElement.GetProperty("fund_config");
            for (int i = 0; i < tiers.GetArrayLength(); i++)
                if (tiers[i].GetProperty("level").GetInt32() == level) tier = i;
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                if (tier < 0)
                    result = eMsgResponseType.illegalParams;
                else if ((r[RolePropertyDef.growupFoundationRecord] & 1) == 0 || r[RolePropertyDef.Level] < level)
                    result = eMsgResponseType.noPrecondition;
                else if ((r[RolePropertyDef.growupFoundationRecord] & (1L << (tier + 1))) != 0)
                    result = eMsgResponseType.outofLimit;
                else
                {
                    r[RolePropertyDef.growupFoundationRecord] |= 1L << (tier + 1);
                    r[RolePropertyDef.goldCoin] += tiers[tier].GetProperty("gold").GetInt32();
                }
            }
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.goldCoin, RolePropertyDef.growupFoundationRecord);
            s.SendCommon(eMsgRequestType.eReqReward_GrowFundGet, result, new Dictionary<string, object>());
        }

        // gsMrczRequest {request, day}: 0 shows the event, 1 takes row `day` once the role paid the standard on that many days.
        static void DailyChargeRequest(Session s, Dictionary<string, object> msg)
        {
            int request, day;
            int.TryParse(msg["request"] as string, out request);
            int.TryParse(msg["day"] as string, out day);
            Players players = s.Server.Players;
            DailyChargeEvent e = players.DailyCharge;
            Role r = s.Account.Role;
            long now = Players.Now(), today;
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> prizes = new Dictionary<string, object>(), rows = new Dictionary<string, object>(), taken = new Dictionary<string, object>();
            lock (players.Lock)
            {
                int total = 0;
                foreach (KeyValuePair<long, long> d in r.YuanByDay)
                    if (d.Key >= e.Begin / Day && d.Key <= e.Close / Day && d.Value >= e.StandardYuan) total++;
                r.YuanByDay.TryGetValue(now / Day, out today);
                if (request == 1)
                {
                    if (now < e.Begin || now > e.Close) result = eMsgResponseType.wrongTime;
                    else if (day < 1 || day > e.Days.Count) result = eMsgResponseType.illegalParams;
                    else if (day > total) result = eMsgResponseType.noPrecondition;
                    else if (r.DailyChargeTaken.Contains(day)) result = eMsgResponseType.hasBeingUsed;
                    else
                    {
                        r.DailyChargeTaken.Add(day);
                        foreach (Prize p in e.Days[day - 1])
                        {
                            RolePush.Grant(s, players, r, p.Type, p.Attach, (int)p.Count);
                            prizes[(prizes.Count + 1).ToString()] = ActivityHandlers.PrizeData(p);
                        }
                    }
                }
                for (int i = 1; i <= e.Days.Count; i++)
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    foreach (Prize p in e.Days[i - 1])
                        row[(row.Count + 1).ToString()] = ActivityHandlers.PrizeData(p);
                    rows[i.ToString()] = row;
                    if (i <= total) taken[i.ToString()] = r.DailyChargeTaken.Contains(i);
                }
                s.SendCommon(eMsgRequestType.mrczRequest, result, new Dictionary<string, object>
                {
                    { "request", request }, { "day", day }, { "prize_list", prizes }, { "plus_data", new Dictionary<string, object>
                    {
                        { "mrcz_prize", rows }, { "take_prize", taken }, { "standard_yuan", e.StandardYuan }, { "charge_yuan", today },
                        { "total_day", total }, { "begin_time", e.Begin }, { "close_time", e.Close },
                    } },
                });
            }
        }

        static DateTime GameDay(long time)
        {
            return DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime.AddHours(-3).Date;
        }

        // Charged gold counts toward the VIP levels (the VIP table's column 3, ChargeGold, is a level's threshold);
        // nextChargeGold is what is still missing to the next level.
        public static void Charged(Role r, long gold)
        {
            r[RolePropertyDef.vipChargeGold] += gold;
            r[RolePropertyDef.totalChargeGold] += gold;
            int level = 0;
            while (ItemHandlers.VipTable.ContainsKey((level + 1).ToString()) && r[RolePropertyDef.vipChargeGold] >= VipValue(level + 1, VipProperty.ChargeGold))
                level++;
            r[RolePropertyDef.vipLevel] = level;
            r[RolePropertyDef.nextChargeGold] = ItemHandlers.VipTable.ContainsKey((level + 1).ToString())
                ? VipValue(level + 1, VipProperty.ChargeGold) - r[RolePropertyDef.vipChargeGold] : 0;
        }

        static long VipValue(int level, VipProperty p)
        {
            return Convert.ToInt64(((Dictionary<string, object>)ItemHandlers.VipTable[level.ToString()])[((int)p).ToString()]);
        }
    }
}
