// Famous generals' loyalty, as MingjiangUIHandle reads it: each hero type's loyalty level and exp, raised by visits (five a day)
// and gifts (items 1100007 to 1100022, their item_base itemExp), levelled by cortege_loyal_exp; two heroes' loyalty swapped for 20 gold.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public partial class Role
    {
        // Hero type -> {loyalty level, exp}; visits used on LoyaltyVisitDay.
        public Dictionary<int, int[]> Loyalty = new Dictionary<int, int[]>();
        public int LoyaltyVisits;
        public long LoyaltyVisitDay;
    }

    public static class GeneralHandlers
    {
        const int VisitsADay = 5, VisitExp = 10, ExchangeGold = 20, MaxLoyalty = 100;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.MsgEventID_KnightLoyaltyGetMyKnights] = List;
            server.Events[eMsgEventID.MsgEventID_KnightLoyaltyAddToDes] = (s, msg) => Raise(s, msg, false);
            server.Events[eMsgEventID.MsgEventID_KnightLoyaltyAddByItem] = (s, msg) => Raise(s, msg, true);
            server.Events[eMsgEventID.MsgEventID_KnightLoyaltyExchange] = Exchange;
        }

        static int[] Of(Role r, int type)
        {
            int[] l;
            if (!r.Loyalty.TryGetValue(type, out l)) r.Loyalty[type] = l = new int[2];
            return l;
        }

        static bool Owns(Role r, int type)
        {
            return r.Corteges.Exists(c => c.TypeId == type);
        }

        static int VisitsLeft(Role r)
        {
            if (r.LoyaltyVisitDay != Players.Now() / 86400) { r.LoyaltyVisitDay = Players.Now() / 86400; r.LoyaltyVisits = 0; }
            return VisitsADay - r.LoyaltyVisits;
        }

        // {flag}: cortege_list{type: {cur_loyal_level, cur_loyal_exp}} of the heroes owned, and the visits left today.
        static void List(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                Dictionary<string, object> list = new Dictionary<string, object>();
                foreach (Cortege c in r.Corteges)
                {
                    int[] l = Of(r, c.TypeId);
                    list[c.TypeId.ToString()] = new Dictionary<string, object> { { "cur_loyal_level", l[0] }, { "cur_loyal_exp", l[1] } };
                }
                s.SendCommon(eMsgRequestType.KnightLoyaltyGetMyKnightsRespond, eMsgResponseType.success,
                    new Dictionary<string, object> { { "cortege_list", list }, { "today_can_visit_count", VisitsLeft(r) } });
            }
        }

        // {type_id} a visit (one of today's), or {type_id, item_id} a gift from the bag: the loyalty exp it gives, levels as the table says.
        static void Raise(Session s, Dictionary<string, object> msg, bool gift)
        {
            Role r = s.Account.Role;
            int type;
            long itemId = 0;
            BagItem item = null;
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = new Dictionary<string, object>();
            lock (s.Server.Players.Lock)
            {
                bool known = int.TryParse(msg["type_id"] as string, out type) && Owns(r, type);
                if (gift && long.TryParse(msg["item_id"] as string, out itemId))
                    item = r.Bag.Find(i => i.Id == itemId && i.TypeId >= 1100007 && i.TypeId <= 1100022);
                if (!known || gift && item == null) result = eMsgResponseType.illegalParams;
                else if (Of(r, type)[0] >= MaxLoyalty || !gift && VisitsLeft(r) <= 0) result = eMsgResponseType.outofLimit;
                else
                {
                    int[] l = Of(r, type);
                    l[1] += gift ? Config.Int(Config.Item(item.TypeId), "itemExp") : VisitExp;
                    JsonElement table = Config.Json("cortege_loyal_exp");
                    while (l[0] < MaxLoyalty && l[1] >= table[l[0]].GetInt32()) l[1] -= table[l[0]++].GetInt32();
                    if (l[0] == MaxLoyalty) l[1] = 0;
                    if (gift) RolePush.TakeItem(s, r, item.TypeId, 1);
                    else r.LoyaltyVisits++;
                    reply = new Dictionary<string, object>
                    {
                        { "type_id", type }, { "cur_loyal", l[0] }, { "cur_exp", l[1] }, { "is_crit", false }, { "today_can_visit_count", VisitsLeft(r) },
                    };
                }
            }
            s.SendCommon(gift ? eMsgRequestType.KnightLoyaltyAddByItemRespond : eMsgRequestType.KnightLoyaltyAddToDesRespond, result, reply);
        }

        // {src_type_id, des_type_id}: two owned heroes of different loyalty swap their loyalty, for 20 gold.
        static void Exchange(Session s, Dictionary<string, object> msg)
        {
            Role r = s.Account.Role;
            int src, des;
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                if (!int.TryParse(msg["src_type_id"] as string, out src) || !int.TryParse(msg["des_type_id"] as string, out des) || src == des ||
                    !Owns(r, src) || !Owns(r, des) || Of(r, src)[0] == Of(r, des)[0])
                    result = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.goldCoin] < ExchangeGold) result = eMsgResponseType.noEnoughGold;
                else
                {
                    r[RolePropertyDef.goldCoin] -= ExchangeGold;
                    int[] a = Of(r, src);
                    r.Loyalty[src] = Of(r, des);
                    r.Loyalty[des] = a;
                }
            }
            if (result == eMsgResponseType.success) s.SendRoleAttributes(r, RolePropertyDef.goldCoin);
            s.SendCommon(eMsgRequestType.KnightLoyaltyExchange, result, new Dictionary<string, object>());
        }
    }
}
