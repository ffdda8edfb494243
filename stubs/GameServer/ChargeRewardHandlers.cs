// Cumulative charge and cumulative spend events, as ChongZhiLeiJiUI and XiaoFeiLJUI read them: tiers (config_list 8 and 9),
// the yuan charged or gold spent while the event runs, and the tiers taken.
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
