// Cumulative charge and cumulative spend events, as ChongZhiLeiJiUI and XiaoFeiLJUI read them: tiers (config_list 8 and 9),
// the yuan charged or gold spent while the event runs, and the tiers taken; the charge ranking (ChongZRankUIHandle) and the
// double charge's time slots with who charged in each (ChongDoubleUIHandle), from the paid orders' log.
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace GameServer
{
    public partial class Role
    {
        // Cumulative charge tiers taken. Cumulative spend lives in xiaofei_time (the event's begin), xiaofei_count, xiaofei_prize (bit N: tier N taken).
        public List<int> ChargeSumTaken = new List<int>();
        public long SpendClose;
        [JsonIgnore] public bool SpendDirty;
        // Paid orders: {time, gold}.
        public List<long[]> ChargeLog = new List<long[]>();

        // Gold taken from the role counts toward the spend event it joined, while that runs.
        void GoldSpent(long gold)
        {
            long now = Players.Now();
            if (this[RolePropertyDef.xiaofei_time] == 0 || now < this[RolePropertyDef.xiaofei_time] || now > SpendClose) return;
            Properties[RolePropertyDef.xiaofei_count] = this[RolePropertyDef.xiaofei_count] + gold;
            SpendDirty = true;
        }
    }

    public partial class Players
    {
        public TierEvent ChargeSum = new TierEvent(), SpendSum = new TierEvent();
        public ChargeRank Rank = new ChargeRank();
        public DoubleCharge Double = new DoubleCharge();
    }

    // The charge ranking: gold charged from Begin to Close, from Limit gold up; rank N's prizes (up to 3); the last period's standings.
    public class ChargeRank
    {
        public long Begin, Close, Limit;
        public List<List<Prize>> Prizes = new List<List<Prize>>();
        public List<RankEntry> Last = new List<RankEntry>();
    }

    public class RankEntry
    {
        public string Name = string.Empty;
        public long ShowType, Gold;
    }

    // The double charge: from Begin to Close, four daily slots {start hour, start minute, end hour, end minute}.
    public class DoubleCharge
    {
        public long Begin, Close;
        public List<int[]> Slots = new List<int[]>();
    }

    // Tier N's prizes once the total reaches its Need (yuan charged, or gold spent).
    public class TierEvent
    {
        public long Begin, Close;
        public List<Tier> Tiers = new List<Tier>();
    }

    public class Tier
    {
        public int Need;
        public List<Prize> Prizes = new List<Prize>();
    }

    public static class ChargeRewardHandlers
    {
        const long Day = 24 * 3600;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.MsgEventID_DailyCZInfo] = ChargeSumInfo;
            server.Events[eMsgEventID.MsgEventID_GetCZLJPres] = (s, msg) => TakeTier(s, msg, false);
            server.Events[eMsgEventID.MsgEventId_GetXiaoFeiActivityInfo] = SpendSumInfo;
            server.Events[eMsgEventID.MsgEventId_GetXiaoFeiActivityPrize] = (s, msg) => TakeTier(s, msg, true);
            server.Events[eMsgEventID.MsgEventID_GetRankList] = RankList;
            server.Events[eMsgEventID.Event_Packet_DoubleReward] = DoubleInfo;
        }

        // config_list 8 / 9: {tier: {need_money, prize_list{n: prize}}}.
        public static Dictionary<string, object> Tiers(TierEvent e)
        {
            Dictionary<string, object> rows = new Dictionary<string, object>();
            foreach (Tier t in e.Tiers)
                rows[(rows.Count + 1).ToString()] = new Dictionary<string, object> { { "need_money", t.Need }, { "prize_list", Prizes(t.Prizes, null) } };
            return rows;
        }

        static Dictionary<string, object> Prizes(List<Prize> prizes, Action<Prize> each)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            foreach (Prize p in prizes)
            {
                list[(list.Count + 1).ToString()] = ActivityHandlers.PrizeData(p);
                if (each != null) each(p);
            }
            return list;
        }

        static bool Running(TierEvent e)
        {
            long now = Players.Now();
            return e.Tiers.Count > 0 && now >= e.Begin && now <= e.Close;
        }

        static long Charged(Role r, TierEvent e)
        {
            long yuan = 0;
            foreach (KeyValuePair<long, long> d in r.YuanByDay)
                if (d.Key >= e.Begin / Day && d.Key <= e.Close / Day) yuan += d.Value;
            return yuan;
        }

        static void ChargeSumInfo(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                TierEvent e = s.Server.Players.ChargeSum;
                Dictionary<string, object> status = new Dictionary<string, object>();
                foreach (int t in r.ChargeSumTaken) status[t.ToString()] = "true";
                s.SendCommon(eMsgRequestType.eRequestCZLJInfo, eMsgResponseType.success, new Dictionary<string, object>
                {
                    { "is_opened", Running(e) }, { "charge_money", Charged(r, e) }, { "status_list", status }, { "start_time", e.Begin }, { "end_time", e.Close },
                });
            }
        }

        // The role joins the running spend event: a new one starts its count and taken tiers afresh.
        static void SpendSumInfo(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                TierEvent e = s.Server.Players.SpendSum;
                bool open = Running(e);
                if (open && r[RolePropertyDef.xiaofei_time] != e.Begin)
                {
                    r[RolePropertyDef.xiaofei_time] = e.Begin;
                    r[RolePropertyDef.xiaofei_count] = r[RolePropertyDef.xiaofei_prize] = 0;
                    r.SpendClose = e.Close;
                    s.SendRoleAttributes(r, RolePropertyDef.xiaofei_time, RolePropertyDef.xiaofei_count, RolePropertyDef.xiaofei_prize);
                }
                s.SendCommon(eMsgRequestType.GetXiaoFeiActivityInfo, eMsgResponseType.success, new Dictionary<string, object>
                {
                    { "is_opened", open }, { "start_time", e.Begin }, { "end_time", e.Close },
                });
            }
        }

        // {type}: tier `type`'s prizes, once, when the charged yuan (or spent gold) reaches it.
        static void TakeTier(Session s, Dictionary<string, object> msg, bool spend)
        {
            Role r = s.Account.Role;
            Players players = s.Server.Players;
            int tier;
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> prizes = new Dictionary<string, object>();
            lock (players.Lock)
            {
                TierEvent e = spend ? players.SpendSum : players.ChargeSum;
                long total = spend ? r[RolePropertyDef.xiaofei_count] : Charged(r, e);
                bool taken = int.TryParse(msg["type"] as string, out tier) && tier >= 1 && tier <= e.Tiers.Count &&
                    (spend ? (r[RolePropertyDef.xiaofei_prize] & (1L << tier)) != 0 : r.ChargeSumTaken.Contains(tier));
                if (!Running(e) || spend && r[RolePropertyDef.xiaofei_time] != e.Begin) result = eMsgResponseType.wrongTime;
                else if (tier < 1 || tier > e.Tiers.Count) result = eMsgResponseType.illegalParams;
                else if (total < e.Tiers[tier - 1].Need) result = eMsgResponseType.noPrecondition;
                else if (taken) result = eMsgResponseType.hasBeingUsed;
                else
                {
                    if (spend) r[RolePropertyDef.xiaofei_prize] |= 1L << tier;
                    else r.ChargeSumTaken.Add(tier);
                    prizes = Prizes(e.Tiers[tier - 1].Prizes, p => RolePush.Grant(s, players, r, p.Type, p.Attach, (int)p.Count));
                }
            }
            if (result == eMsgResponseType.success && spend) s.SendRoleAttributes(r, RolePropertyDef.xiaofei_prize);
            s.SendCommon(spend ? eMsgRequestType.GetXiaoFeiActivityPrize : eMsgRequestType.eRequestGetCZLJPres, result,
                new Dictionary<string, object> { { "prize_list", prizes } });
        }

        // Roles with gold charged at times `within` lets through, most first: {role, gold, last order's time}.
        static List<Tuple<Role, long, long>> Chargers(Players players, Func<long, bool> within, long limit)
        {
            List<Tuple<Role, long, long>> list = new List<Tuple<Role, long, long>>();
            foreach (Account a in players.Accounts.Values)
            {
                long gold = 0, last = 0;
                foreach (long[] o in a.Role.ChargeLog)
                    if (within(o[0])) { gold += o[1]; last = Math.Max(last, o[0]); }
                if (gold > 0 && gold >= limit) list.Add(Tuple.Create(a.Role, gold, last));
            }
            list.Sort((x, y) => y.Item2 != x.Item2 ? y.Item2.CompareTo(x.Item2) : x.Item3.CompareTo(y.Item3));
            return list;
        }

        static void RankList(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                ChargeRank e = s.Server.Players.Rank;
                Func<long, bool> within = t => t >= e.Begin && t <= e.Close;
                List<Tuple<Role, long, long>> ranked = Chargers(s.Server.Players, within, e.Limit);
                Dictionary<string, object> top = new Dictionary<string, object>(), last = new Dictionary<string, object>();
                for (int i = 0; i < Math.Min(ranked.Count, e.Prizes.Count); i++)
                    top[(i + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "id", ranked[i].Item1.Id }, { "name", ranked[i].Item1.Name }, { "gold_count", ranked[i].Item2 },
                        { "prize_list", new Dictionary<string, object> { { "prize_list", Prizes(e.Prizes[i], null) } } },
                    };
                foreach (RankEntry l in e.Last)
                    last[(last.Count + 1).ToString()] = new Dictionary<string, object> { { "name", l.Name }, { "show_type", l.ShowType }, { "gold_count", l.Gold } };
                long own = 0;
                foreach (long[] o in r.ChargeLog) if (within(o[0])) own += o[1];
                DateTime end = DateTimeOffset.FromUnixTimeSeconds(e.Close).LocalDateTime;
                s.SendCommon(eMsgRequestType.eRequestTopList, eMsgResponseType.success, new Dictionary<string, object>
                {
                    { "top_list", top }, { "owner_gold", own }, { "last_top_list", last }, { "list_limit", e.Limit },
                    { "end_date", new Dictionary<string, object> { { "month", end.Month }, { "day", end.Day }, { "hour", end.Hour }, { "min", end.Minute } } },
                });
            }
        }

        // Each slot's chargers today, while the double charge runs.
        static void DoubleInfo(Session s, Dictionary<string, object> msg)
        {
            lock (s.Server.Players.Lock)
            {
                DoubleCharge e = s.Server.Players.Double;
                long now = Players.Now();
                Dictionary<string, object> times = new Dictionary<string, object>(), tops = new Dictionary<string, object>();
                for (int i = 0; i < e.Slots.Count; i++)
                {
                    int[] t = e.Slots[i];
                    times[(i + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "start_time", new Dictionary<string, object> { { "hour", t[0] }, { "min", t[1] } } },
                        { "end_time", new Dictionary<string, object> { { "hour", t[2] }, { "min", t[3] } } },
                    };
                    Dictionary<string, object> top = new Dictionary<string, object>();
                    foreach (Tuple<Role, long, long> c in Chargers(s.Server.Players, o => InSlot(o, t, now, e), 0))
                        top[(top.Count + 1).ToString()] = new Dictionary<string, object>
                        {
                            { "name", c.Item1.Name }, { "show_type", c.Item1[RolePropertyDef.showType] }, { "gold_count", c.Item2 }, { "settime", c.Item3 },
                        };
                    tops[(i + 1).ToString()] = top;
                }
                s.SendCommon(eMsgRequestType.eReqReward_DoubleReward, now < e.Begin || now > e.Close ? eMsgResponseType.wrongTime : eMsgResponseType.success,
                    new Dictionary<string, object> { { "begin_time", e.Begin }, { "close_time", e.Close }, { "server_time", now }, { "time_len", times }, { "top_list", tops } });
            }
        }

        static bool InSlot(long time, int[] slot, long now, DoubleCharge e)
        {
            DateTime t = DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime;
            int minute = t.Hour * 60 + t.Minute;
            return time >= e.Begin && time <= e.Close && t.Date == DateTimeOffset.FromUnixTimeSeconds(now).LocalDateTime.Date &&
                minute >= slot[0] * 60 + slot[1] && minute <= slot[2] * 60 + slot[3];
        }

        // A push of the role's gold also tells the client its spend count, when that changed.
        public static RolePropertyDef[] WithSpend(Role r, RolePropertyDef[] types)
        {
            if (!r.SpendDirty) return types;
            r.SpendDirty = false;
            RolePropertyDef[] all = new RolePropertyDef[types.Length + 1];
            types.CopyTo(all, 0);
            all[types.Length] = RolePropertyDef.xiaofei_count;
            return all;
        }
    }
}
