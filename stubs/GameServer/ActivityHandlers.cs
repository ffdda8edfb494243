// The activity hall and its events, as HuoDongListUI, GroupBuying, MidAutumnUIHandle, TreasureHuntUIHandle, ExamUIHandle and
// Sangumaolu read them: which activities are open (config_list 5), the daily and trial lists, and each event's own requests.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public partial class Players
    {
        // Activity type (HuoDongType) -> when and for whom it is open.
        public Dictionary<int, ActivityLimit> Activities = new Dictionary<int, ActivityLimit>();
        // Group buying: tiers 1..3 (index 0..2) and when it closes.
        public List<GroupBuyTier> GroupBuys = new List<GroupBuyTier>();
        public long GroupBuyClose;
        public TreasureHunt Hunt = new TreasureHunt();
        public MidAutumn Qixi = new MidAutumn();
    }

    public partial class Role
    {
        // Group buying tier (1..3) -> what this role bought and took.
        public Dictionary<int, GroupBuyRecord> GroupBuys = new Dictionary<int, GroupBuyRecord>();
        // Treasure hunts today: free (up to the VIP's qmxbFreeSeekCount) and paid; the day they count for.
        public int HuntFree, HuntPaid;
        public long HuntDay;
        // Mid-autumn: gift bags bought, and goods (order) -> times bought.
        public int QixiBags;
        public Dictionary<int, int> QixiBought = new Dictionary<int, int>();
    }

    public class ActivityLimit
    {
        public bool Open = true;
        public long Begin, Close;
        public int MinLevel, MaxLevel = 999, MinVip, MaxVip = 99;
    }

    // What a prize gives: object_type (ObjectType), attach_type (item type id), attach_count.
    public class Prize
    {
        public int Type, Attach;
        public long Count;
    }

    public class GroupBuyTier
    {
        public int OriginPrice, RealPrice;
        public Prize Gift = new Prize();
        // Combined purchases needed for prizes 1..4, and the prizes.
        public List<int> Targets = new List<int>();
        public List<Prize> Prizes = new List<Prize>();
        public int Total;
    }

    // Treasure hunt: gold a paid hunt costs, paid hunts a day, when it closes, the prizes a hunt draws from.
    public class TreasureHunt
    {
        public int SeekCost, MaxPayCount;
        public long Close;
        public List<Prize> Pool = new List<Prize>();
    }

    // Mid-autumn event: when it closes, the gift bag's gold price and its item, the goods sold for qi/xi coins.
    public class MidAutumn
    {
        public long Close;
        public int BagCost;
        public Prize Bag = new Prize { Type = (int)ObjectType.item, Attach = 1110010, Count = 1 };
        public List<QixiGood> Goods = new List<QixiGood>();
    }

    public class QixiGood
    {
        public Prize Base = new Prize();
        public int QiPrice, XiPrice, Limit;
    }

    public class GroupBuyRecord
    {
        public int Bought;
        public List<int> Taken = new List<int>();
    }

    public static class ActivityHandlers
    {
        public static void Register(Server server)
        {
            server.Events[eMsgEventID.gsGroupBuying] = GroupBuying;
            server.Events[eMsgEventID.gsQmxbRequest] = Hunt;
            server.Events[eMsgEventID.gsQixiRequest] = Qixi;
            server.Events[eMsgEventID.eMsgEventID_ACTIVITY] = ListStatus;
        }

        // The activities list type 1 (daily: RichangInfoSlot) and 2 (trials: ShilianInfoSlot) show, by activity type
        // (ActivityType) -> the level each opens at.
        static readonly Dictionary<int, SortedDictionary<int, int>> Lists = new Dictionary<int, SortedDictionary<int, int>>
        {
            { 1, new SortedDictionary<int, int> { { 4, 1 }, { 2, 5 }, { 15, 10 }, { 11, 15 }, { 13, 20 } } },
            { 2, new SortedDictionary<int, int> { { 5, 8 }, { 6, 10 }, { 7, 12 }, { 8, 15 }, { 9, 18 }, { 10, 35 }, { 12, 25 } } },
        };

        // status_list{type: {is_opened, is_open_time, min_level, plus_info}}: the meal (4, manhanquanxi) is on from 12:00 to
        // 14:00 and 18:00 to 20:00 (meal 1, 2), done once the role took that meal today; Loulan (10) from the week's second
        // day 3:00 to its fourth 21:00 (EventInformer's windows).
        static void ListStatus(Session s, Dictionary<string, object> msg)
        {
            int type = Int(msg, "type");
            SortedDictionary<int, int> list;
            Dictionary<string, object> status = D();
            if (!Lists.TryGetValue(type, out list))
            {
                s.SendCommon(eMsgRequestType.queryActivitiesStatus, eMsgResponseType.illegalParams, new Dictionary<string, object> { { "a_type", type } });
                return;
            }
            long now = Players.Now(), day = now % 86400, week = now % (7 * 86400);
            int meal = day >= 12 * 3600 && day <= 14 * 3600 ? 1 : day >= 18 * 3600 && day <= 20 * 3600 ? 2 : 0;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (type == 2) PvpHandlers.ShachangNewDay(s, r);
                foreach (KeyValuePair<int, int> a in list)
                {
                    Dictionary<string, object> one = new Dictionary<string, object> { { "is_opened", 1 }, { "is_open_time", 1 }, { "min_level", a.Value } };
                    if (a.Key == 4)
                    {
                        one["is_open_time"] = meal > 0 ? 1 : 0;
                        bool done = r.FeedDay == now / 86400 && r.Feeds.Contains(meal);
                        one["plus_info"] = new Dictionary<string, object> { { "is_done", done ? 1 : 0 } };
                    }
                    else if (a.Key == 10)
                        one["is_open_time"] = week > 86400 + 3 * 3600 && week < 3 * 86400 + 21 * 3600 ? 1 : 0;
                    status[a.Key.ToString()] = one;
                }
            }
            s.SendCommon(eMsgRequestType.queryActivitiesStatus, eMsgResponseType.success, new Dictionary<string, object> { { "a_type", type }, { "status_list", status } });
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        static int Int(Dictionary<string, object> msg, string key)
        {
            return int.Parse((string)msg[key]);
        }

        // config_list 5 (GameData.RecvHuoDongConfig): the world's activities added to row's huodong_limit{type: {open, begin,
        // close, min_level, max_level, min_vip, max_vip}}; the level gifts and the check-in open to a role whose guide is at
        // them (its level prize step) or past them, which a fresh world has not set.
        public static Dictionary<string, object> Limits(Players players, Dictionary<string, object> row, Role r)
        {
            Dictionary<string, object> limits = (Dictionary<string, object>)row["huodong_limit"];
            Dictionary<int, ActivityLimit> open = new Dictionary<int, ActivityLimit>();
            if (TutorialHandlers.PastLevelPrize(r))
                foreach (HuoDongType t in new[] { HuoDongType.DengJiLiBao, HuoDongType.QianDao })
                    open[(int)t] = new ActivityLimit();
            foreach (KeyValuePair<int, ActivityLimit> a in players.Activities)
                open[a.Key] = a.Value;
            foreach (KeyValuePair<int, ActivityLimit> a in open)
            {
                limits[a.Key.ToString()] = new Dictionary<string, object>
                {
                    { "open", a.Value.Open ? 1 : 0 }, { "begin", a.Value.Begin }, { "close", a.Value.Close }, { "min_level", a.Value.MinLevel },
                    { "max_level", a.Value.MaxLevel }, { "min_vip", a.Value.MinVip }, { "max_vip", a.Value.MaxVip },
                };
            }
            return row;
        }

        public static Dictionary<string, object> PrizeData(Prize p)
        {
            return new Dictionary<string, object> { { "object_type", p.Type }, { "attach_type", p.Attach }, { "attach_level", 0 }, { "attach_count", p.Count } };
        }

        // Gives a prize through the role's own properties or bag; what changed goes into props and items, pushed by Push.
        public static void Grant(Players players, Role r, Prize p, HashSet<RolePropertyDef> props, List<BagItem> items)
        {
            switch ((ObjectType)p.Type)
            {
                case ObjectType.goldCoin: r[RolePropertyDef.goldCoin] += p.Count; props.Add(RolePropertyDef.goldCoin); break;
                case ObjectType.silverCoin: r[RolePropertyDef.silverCoin] += p.Count; props.Add(RolePropertyDef.silverCoin); break;
                case ObjectType.item: items.Add(ItemHandlers.Give(players, r, p.Attach, p.Count)); break;
            }
        }

        public static void Push(Session s, HashSet<RolePropertyDef> props, List<BagItem> items)
        {
            if (items.Count > 0)
                s.Send(eMsgEventID.eMsgEventID_ItemList, ItemHandlers.ItemList(items));
            if (props.Count > 0)
                s.SendRoleAttributes(s.Account.Role, new List<RolePropertyDef>(props).ToArray());
        }

        static readonly Random Dice = new Random();

        // request 0 opens; 1 hunts `count` times: a single hunt is free while the VIP's free hunts last, else each costs
        // seek_cost gold, up to max_pay_count paid hunts a day. Each hunt draws one prize from the pool.
        static void Hunt(Session s, Dictionary<string, object> msg)
        {
            int request = Int(msg, "request"), count = Int(msg, "count");
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            Dictionary<string, object> prizes = D(), data;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                TreasureHunt h = players.Hunt;
                if (r.HuntDay != Players.Now() / 86400)
                {
                    r.HuntFree = r.HuntPaid = 0;
                    r.HuntDay = Players.Now() / 86400;
                }
                bool free = count == 1 && r.HuntFree < VipValue(r, VipProperty.qmxbFreeSeekCount);
                if (Players.Now() > h.Close || h.Pool.Count == 0) result = eMsgResponseType.wrongTime;
                else if (request == 1 && count != 1 && count != 5) result = eMsgResponseType.illegalParams;
                else if (request == 1 && !free && r.HuntPaid + count > h.MaxPayCount) result = eMsgResponseType.outofLimit;
                else if (request == 1 && !free && r[RolePropertyDef.goldCoin] < (long)h.SeekCost * count) result = eMsgResponseType.noEnoughGold;
                else if (request == 1)
                {
                    if (free) r.HuntFree++;
                    else
                    {
                        r.HuntPaid += count;
                        r[RolePropertyDef.goldCoin] -= (long)h.SeekCost * count;
                        props.Add(RolePropertyDef.goldCoin);
                    }
                    for (int i = 0; i < count; i++)
                    {
                        Prize p = h.Pool[Dice.Next(h.Pool.Count)];
                        Grant(players, r, p, props, items);
                        prizes[(i + 1).ToString()] = PrizeData(p);
                    }
                }
                Dictionary<string, object> preview = D();
                foreach (Prize p in h.Pool)
                    preview[(preview.Count + 1).ToString()] = PrizeData(p);
                data = new Dictionary<string, object>
                {
                    { "preview_list", preview }, { "close_time", h.Close }, { "free_count", r.HuntFree }, { "pay_count", r.HuntPaid },
                    { "seek_cost", h.SeekCost }, { "max_pay_count", h.MaxPayCount },
                };
            }
            Push(s, props, items);
            s.SendCommon(eMsgRequestType.qmxbRequest, result, new Dictionary<string, object>
            {
                { "request", request }, { "count", count }, { "prize_list", prizes }, { "plus_data", data },
            });
        }

        static long VipValue(Role r, VipProperty p)
        {
            object level, value;
            if (!ItemHandlers.VipTable.TryGetValue(r[RolePropertyDef.vipLevel].ToString(), out level)) return 0;
            return ((Dictionary<string, object>)level).TryGetValue(((int)p).ToString(), out value) ? Convert.ToInt64(value) : 0;
        }

        // request 1 opens, 2 buys the grade's gift bag for gold (counted against the VIP's buyTuangouCount), 3 takes prize
        // `order` once the grade's combined purchases reach its target.
        static void GroupBuying(Session s, Dictionary<string, object> msg)
        {
            int request = Int(msg, "request"), grade = Int(msg, "grade"), order = Int(msg, "order");
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            Dictionary<string, object> data;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                if (grade < 1 || grade > players.GroupBuys.Count) result = eMsgResponseType.illegalParams;
                else if (request != 1 && Players.Now() > players.GroupBuyClose) result = eMsgResponseType.wrongTime;
                else if (request == 2 || request == 3)
                {
                    GroupBuyTier tier = players.GroupBuys[grade - 1];
                    GroupBuyRecord mine;
                    if (!r.GroupBuys.TryGetValue(grade, out mine)) r.GroupBuys[grade] = mine = new GroupBuyRecord();
                    if (request == 2)
                    {
                        if (mine.Bought >= VipValue(r, VipProperty.buyTuangouCount)) result = eMsgResponseType.outofLimit;
                        else if (r[RolePropertyDef.goldCoin] < tier.RealPrice) result = eMsgResponseType.noEnoughGold;
                        else
                        {
                            r[RolePropertyDef.goldCoin] -= tier.RealPrice;
                            props.Add(RolePropertyDef.goldCoin);
                            mine.Bought++;
                            tier.Total++;
                            Grant(players, r, tier.Gift, props, items);
                        }
                    }
                    else if (order < 1 || order > tier.Prizes.Count || tier.Total < tier.Targets[order - 1]) result = eMsgResponseType.noPrecondition;
                    else if (mine.Taken.Contains(order)) result = eMsgResponseType.hasBeingUsed;
                    else
                    {
                        mine.Taken.Add(order);
                        Grant(players, r, tier.Prizes[order - 1], props, items);
                    }
                }
                data = GroupBuyData(players, r);
            }
            Push(s, props, items);
            s.SendCommon(eMsgRequestType.groupBuying, result, new Dictionary<string, object>
            {
                { "request", request }, { "grade", grade }, { "order", order }, { "plus_data", data },
            });
        }

        static Dictionary<string, object> GroupBuyData(Players players, Role r)
        {
            Dictionary<string, object> totals = D(), buyInfo = D(), details = D();
            for (int i = 0; i < players.GroupBuys.Count; i++)
            {
                GroupBuyTier tier = players.GroupBuys[i];
                string key = (i + 1).ToString();
                totals[key] = tier.Total;
                GroupBuyRecord mine;
                r.GroupBuys.TryGetValue(i + 1, out mine);
                Dictionary<string, object> flags = D(), targets = D(), prizes = D();
                for (int j = 0; j < tier.Prizes.Count; j++)
                {
                    string n = (j + 1).ToString();
                    flags[n] = mine != null && mine.Taken.Contains(j + 1) ? 1 : 0;
                    targets[n] = tier.Targets[j];
                    prizes[n] = PrizeData(tier.Prizes[j]);
                }
                buyInfo[key] = new Dictionary<string, object> { { "buy_frequency", mine == null ? 0 : mine.Bought }, { "get_prize_flag", flags } };
                details[key] = new Dictionary<string, object>
                {
                    { "origin_price", tier.OriginPrice }, { "real_price", tier.RealPrice }, { "gift_bag", new Dictionary<string, object> { { "1", PrizeData(tier.Gift) } } },
                    { "group_limit", targets }, { "group_prize", prizes },
                };
            }
            return new Dictionary<string, object>
            {
                { "group_data", totals }, { "role_data", new Dictionary<string, object> { { "buy_info", buyInfo } } }, { "tuangou_detials", details },
                { "close_time", players.GroupBuyClose },
            };
        }

        // request 0 opens; 1 buys: order 0 the gift bag for gold (up to the VIP's buyQixiBagLimit), order n the goods row n for
        // its qi and xi coins (up to its limit).
        static void Qixi(Session s, Dictionary<string, object> msg)
        {
            int request = Int(msg, "request"), order = Int(msg, "order");
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            Dictionary<string, object> data;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                MidAutumn q = players.Qixi;
                int bought;
                r.QixiBought.TryGetValue(order, out bought);
                QixiGood good = order >= 1 && order <= q.Goods.Count ? q.Goods[order - 1] : null;
                if (Players.Now() > q.Close) result = eMsgResponseType.wrongTime;
                else if (request == 1 && order == 0)
                {
                    if (r.QixiBags >= VipValue(r, VipProperty.buyQixiBagLimit)) result = eMsgResponseType.outofLimit;
                    else if (r[RolePropertyDef.goldCoin] < q.BagCost) result = eMsgResponseType.noEnoughGold;
                    else
                    {
                        r[RolePropertyDef.goldCoin] -= q.BagCost;
                        props.Add(RolePropertyDef.goldCoin);
                        r.QixiBags++;
                        Grant(players, r, q.Bag, props, items);
                    }
                }
                else if (request == 1 && good == null) result = eMsgResponseType.illegalParams;
                else if (request == 1 && bought >= good.Limit) result = eMsgResponseType.outofLimit;
                else if (request == 1 && (r[RolePropertyDef.qiCoin] < good.QiPrice || r[RolePropertyDef.xiCoin] < good.XiPrice)) result = eMsgResponseType.noPrecondition;
                else if (request == 1)
                {
                    r[RolePropertyDef.qiCoin] -= good.QiPrice;
                    r[RolePropertyDef.xiCoin] -= good.XiPrice;
                    props.Add(RolePropertyDef.qiCoin);
                    props.Add(RolePropertyDef.xiCoin);
                    r.QixiBought[order] = bought + 1;
                    Grant(players, r, good.Base, props, items);
                }
                Dictionary<string, object> goods = D();
                for (int i = 0; i < q.Goods.Count; i++)
                {
                    QixiGood g = q.Goods[i];
                    int n;
                    r.QixiBought.TryGetValue(i + 1, out n);
                    Dictionary<string, object> b = PrizeData(g.Base);
                    b["qi_price"] = g.QiPrice;
                    b["xi_price"] = g.XiPrice;
                    goods[(i + 1).ToString()] = new Dictionary<string, object> { { "order", i + 1 }, { "buy_chance", g.Limit - n }, { "base", b } };
                }
                data = new Dictionary<string, object>
                {
                    { "close_time", q.Close }, { "buy_bag_cost", q.BagCost }, { "buy_bag_count", r.QixiBags }, { "goods_list", goods },
                };
            }
            Push(s, props, items);
            s.SendCommon(eMsgRequestType.qixiRequest, result, new Dictionary<string, object> { { "request", request }, { "order", order }, { "plus_data", data } });
        }
    }
}
