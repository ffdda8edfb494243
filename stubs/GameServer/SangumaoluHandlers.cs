// The three visits (Sangumaolu) as the screen reads them: one visit a day (more bought for gold up to the VIP's
// buySangumaoluCount), a hero of quality 1 at advance level 4 or more visited for 300 seconds, then its prize.
using System.Collections.Generic;

namespace GameServer
{
    public partial class Players
    {
        public SangumaoluPrize Sangumaolu = new SangumaoluPrize();
    }

    public partial class Role
    {
        // Visits left and bought on SgmlDay; the hero being visited (0: none) and since when.
        public int SgmlCount, SgmlBought, SgmlHero;
        public long SgmlDay, SgmlStart;
    }

    // What a finished visit gives: the hero's shards, an item, silver.
    public class SangumaoluPrize
    {
        public int Debris = 10, ItemTypeId, ItemCount, Silver = 1000;
    }

    public static class SangumaoluHandlers
    {
        static readonly int[] GoldCost = { 50, 100, 150 };

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.gsSangumaoluData] = Data;
            server.Events[eMsgEventID.gsSangumaoluVisit] = Visit;
            server.Events[eMsgEventID.gsSangumaoluBuy] = Buy;
        }

        static Dictionary<string, object> State(Role r)
        {
            if (r.SgmlDay != Players.Now() / 86400)
            {
                r.SgmlDay = Players.Now() / 86400;
                r.SgmlCount = 1;
                r.SgmlBought = 0;
            }
            return new Dictionary<string, object>
            {
                { "can_count", r.SgmlCount }, { "last_visit_time", r.SgmlStart }, { "cur_time", Players.Now() }, { "last_visit_type_id", r.SgmlHero },
                { "today_already_buy_count", r.SgmlBought },
            };
        }

        static void Data(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> data;
            lock (s.Server.Players.Lock)
                data = State(s.Account.Role);
            s.SendCommon(eMsgRequestType.sangumaoluData, eMsgResponseType.success, data);
        }

        // type 1 starts a visit to type_id (rarity 120 or 135 costs 100 spirit), 2 takes a finished visit's prize.
        static void Visit(Session s, Dictionary<string, object> msg)
        {
            int type = int.Parse((string)msg["type"]), typeId = int.Parse((string)msg["type_id"]);
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            Dictionary<string, object> data;
            int debris = -1;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                data = State(r);
                Cortege hero = r.Corteges.Find(c => c.TypeId == typeId && c != r.MainCortege());
                long rarity = HeroConfig.Cortege(typeId, cortegePropertyDef.rarity), soul = rarity == 120 || rarity == 135 ? 100 : 0;
                SangumaoluPrize p = players.Sangumaolu;
                if (type == 1)
                {
                    if (r.SgmlHero != 0) result = eMsgResponseType.hasBeingUsed;
                    else if (r.SgmlCount <= 0) result = eMsgResponseType.outofLimit;
                    else if (hero == null || hero.Advance < 4 || HeroConfig.Cortege(typeId, cortegePropertyDef.quality) != 1) result = eMsgResponseType.noPrecondition;
                    else if (r[RolePropertyDef.spiritCoin] < soul) result = eMsgResponseType.noEnoughSpiritCoin;
                    else
                    {
                        r[RolePropertyDef.spiritCoin] -= soul;
                        props.Add(RolePropertyDef.spiritCoin);
                        r.SgmlCount--;
                        r.SgmlHero = typeId;
                        r.SgmlStart = Players.Now();
                        data = State(r);
                    }
                }
                else if (r.SgmlHero == 0 || r.SgmlHero != typeId) result = eMsgResponseType.noPrecondition;
                else if (Players.Now() < r.SgmlStart + 300) result = eMsgResponseType.wrongTime;
                else
                {
                    r.SgmlHero = 0;
                    r.CortegeDebris.TryGetValue(typeId, out debris);
                    r.CortegeDebris[typeId] = debris += p.Debris;
                    if (p.ItemCount > 0) items.Add(ItemHandlers.Give(players, r, p.ItemTypeId, p.ItemCount));
                    r[RolePropertyDef.silverCoin] += p.Silver;
                    props.Add(RolePropertyDef.silverCoin);
                    data = new Dictionary<string, object> { { "debris_count", p.Debris }, { "item_type_id", p.ItemTypeId }, { "item_count", p.ItemCount }, { "silver_count", p.Silver } };
                }
                data["type"] = type;
            }
            if (debris >= 0) HeroHandlers.PushDebris(s, typeId, debris);
            ActivityHandlers.Push(s, props, items);
            s.SendCommon(eMsgRequestType.sangumaoluVisit, result, data);
        }

        // One more visit for gold, only once none is left, up to the VIP's buys a day.
        static void Buy(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> data;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                State(r);
                int cost = r.SgmlBought < GoldCost.Length ? GoldCost[r.SgmlBought] : 0;
                if (r.SgmlCount > 0) result = eMsgResponseType.noPrecondition;
                else if (cost == 0 || r.SgmlBought >= ItemHandlers.VipLimit(r, VipProperty.buySangumaoluCount)) result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.goldCoin] < cost) result = eMsgResponseType.noEnoughGold;
                else
                {
                    r[RolePropertyDef.goldCoin] -= cost;
                    r.SgmlBought++;
                    r.SgmlCount++;
                }
                data = State(r);
            }
            if (result == eMsgResponseType.success) s.SendRoleAttributes(s.Account.Role, RolePropertyDef.goldCoin);
            s.SendCommon(eMsgRequestType.sangumaoluBuy, result, data);
        }
    }
}
