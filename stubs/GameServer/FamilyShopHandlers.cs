// The family shop, as FamilyShop and GameData.RecvClanGoodsRecord read it: clan_shop_config's goods by family level, bought
// with the role's contribution, each as many times as its count_limit allows at the role's VIP level; the limited shop, opened
// for the day by a leader or deputy: its goods for gold, each in the family's stock and once a member.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public class ClanLimitedGoods
    {
        public int ObjectType, AttachType, AttachCount, Price, Count;
    }

    public partial class Clan
    {
        // The day (DateTime.Today's ticks) the limited shop was opened for, and its goods left.
        public long LimitedShopDay;
        public List<ClanLimitedGoods> LimitedGoods = new List<ClanLimitedGoods>();
    }

    public partial class Role
    {
        // Goods bought: "level,index" to the count; limited goods bought on LimitedShopDay.
        public Dictionary<string, int> ClanShopBought = new Dictionary<string, int>();
        public long LimitedShopDay;
        public List<int> LimitedBought = new List<int>();
    }

    public static class FamilyShopHandlers
    {
        public static void Register(Server server)
        {
            server.Events[eMsgEventID.eSClanBuyGoods] = Buy;
            server.Events[eMsgEventID.eShopLimitedGoodsMsg] = LimitedGoods;
            server.Events[eMsgEventID.eShopOpenLimitedShop] = OpenLimited;
            server.Events[eMsgEventID.eShopTokenExchange] = BuyLimited;
        }

        // The limited shop's goods each day it opens: object type, attach type, count, gold, stock.
        static readonly int[][] limitedStock = { new[] { 5, 1090005, 1, 100, 5 }, new[] { 5, 1090006, 1, 300, 2 } };

        static List<ClanLimitedGoods> Stock()
        {
            List<ClanLimitedGoods> list = new List<ClanLimitedGoods>();
            foreach (int[] g in limitedStock)
                list.Add(new ClanLimitedGoods { ObjectType = g[0], AttachType = g[1], AttachCount = g[2], Price = g[3], Count = g[4] });
            return list;
        }

        public static bool LimitedOpen(Clan c)
        {
            return c.LimitedShopDay == DateTime.Today.Ticks;
        }

        // {is_open, goods_record "id,id", shop_data {n: {goods {1: prize}, price, count}}}, as FamilyShop reads it; a shop
        // not open today shows the goods it would open with.
        static Dictionary<string, object> Limited(Clan c, Role r)
        {
            Dictionary<string, object> goods = new Dictionary<string, object>();
            bool open = LimitedOpen(c);
            foreach (ClanLimitedGoods g in open ? c.LimitedGoods : Stock())
                goods[(goods.Count + 1).ToString()] = new Dictionary<string, object>
                {
                    { "goods", new Dictionary<string, object> { { "1", new Dictionary<string, object> { { "object_type", g.ObjectType }, { "attach_type", g.AttachType }, { "attach_count", g.AttachCount } } } } },
                    { "price", g.Price }, { "count", g.Count },
                };
            return new Dictionary<string, object>
            {
                { "is_open", open }, { "goods_record", open && r.LimitedShopDay == c.LimitedShopDay ? string.Join(",", r.LimitedBought) : string.Empty }, { "shop_data", goods },
            };
        }

        // eShopLimitedGoodsMsg {flag}: eEMShopLimitedGoodsMsg, the limited shop as it is now.
        static void LimitedGoods(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = new Dictionary<string, object>();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(s.Server.Players, r.ClanId);
                if (c == null) result = eMsgResponseType.illegalParams;
                else reply = Limited(c, r);
            }
            s.SendCommon(eMsgRequestType.eEMShopLimitedGoodsMsg, result, reply);
        }

        // eShopOpenLimitedShop {flag}: a leader or deputy opens the limited shop for the day, stocked afresh.
        static void OpenLimited(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(s.Server.Players, r.ClanId);
                ClanMember me = c == null ? null : c.Members.Find(m => m.RoleId == r.Id);
                if (me == null || me.Rank < 3 || LimitedOpen(c))
                    result = eMsgResponseType.illegalParams;
                else
                {
                    c.LimitedShopDay = DateTime.Today.Ticks;
                    c.LimitedGoods = Stock();
                }
            }
            s.SendCommon(eMsgRequestType.eEMShopOpenLimitedShop, result, new Dictionary<string, object>());
        }

        // eShopTokenExchange {goods_id}: limited goods in stock, once a member a day, for their gold; the answer
        // (eMsgRequestShopExchange) carries the shop as it is now.
        static void BuyLimited(Session s, Dictionary<string, object> msg)
        {
            int id = int.Parse((string)msg["goods_id"]);
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = new Dictionary<string, object>();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(s.Server.Players, r.ClanId);
                if (c != null && r.LimitedShopDay != c.LimitedShopDay)
                {
                    r.LimitedShopDay = c.LimitedShopDay;
                    r.LimitedBought.Clear();
                }
                ClanLimitedGoods g = c == null || !LimitedOpen(c) || id < 1 || id > c.LimitedGoods.Count ? null : c.LimitedGoods[id - 1];
                if (g == null || r.LimitedBought.Contains(id))
                    result = eMsgResponseType.illegalParams;
                else if (g.Count <= 0)
                    result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.goldCoin] < g.Price)
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -g.Price);
                    RolePush.Grant(s, s.Server.Players, r, g.ObjectType, g.AttachType, g.AttachCount);
                    g.Count--;
                    r.LimitedBought.Add(id);
                }
                if (c != null) reply = Limited(c, r);
            }
            s.SendCommon(eMsgRequestType.eMsgRequestShopExchange, result, reply);
        }

        // eMsgRequestType_ClanGoodsRecord {clan_shop_goods_record {level: {index: count}}}.
        public static void PushRecord(Session s, Role r)
        {
            Dictionary<string, object> record = new Dictionary<string, object>();
            foreach (KeyValuePair<string, int> b in r.ClanShopBought)
            {
                string[] key = b.Key.Split(',');
                if (!record.ContainsKey(key[0])) record[key[0]] = new Dictionary<string, object>();
                ((Dictionary<string, object>)record[key[0]])[key[1]] = b.Value;
            }
            s.SendCommon(eMsgRequestType.eMsgRequestType_ClanGoodsRecord, eMsgResponseType.success, new Dictionary<string, object> { { "clan_shop_goods_record", record } });
        }

        // eSClanBuyGoods {goods_id, level, count}: goods of a level the family has reached, within their limit, for their
        // price in contribution; the record is pushed before the answer (eEMClanBuyGoods).
        static void Buy(Session s, Dictionary<string, object> msg)
        {
            int index = int.Parse((string)msg["goods_id"]), level = int.Parse((string)msg["level"]), count = int.Parse((string)msg["count"]);
            JsonElement levels = RolePush.ConfigJson("clan_shop_config");
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(s.Server.Players, r.ClanId);
                bool known = c != null && count > 0 && level >= 1 && level <= levels.GetArrayLength() && index >= 1 && index <= levels[level - 1].GetArrayLength();
                JsonElement row = known ? levels[level - 1][index - 1] : default(JsonElement);
                string key = level + "," + index;
                int bought;
                r.ClanShopBought.TryGetValue(key, out bought);
                if (!known)
                    result = eMsgResponseType.illegalParams;
                else if (level > c.Level)
                    result = eMsgResponseType.roleLessLevel;
                else
                {
                    JsonElement limits = row.GetProperty("count_limit");
                    int limit = limits[(int)Math.Min(limits.GetArrayLength() - 1, r[RolePropertyDef.vipLevel])].GetInt32();
                    long price = (long)row.GetProperty("price").GetInt32() * count;
                    if (bought + count > limit)
                        result = eMsgResponseType.outofLimit;
                    else if (r[RolePropertyDef.constribution] < price)
                        result = eMsgResponseType.illegalParams;
                    else
                    {
                        RolePush.AddProperty(s, r, RolePropertyDef.constribution, -price);
                        JsonElement goods = row.GetProperty("goods")[0];
                        RolePush.Grant(s, s.Server.Players, r, goods.GetProperty("object_type").GetInt32(), goods.GetProperty("attach_type").GetInt32(), goods.GetProperty("attach_count").GetInt32() * count);
                        r.ClanShopBought[key] = bought + count;
                        PushRecord(s, r);
                    }
                }
            }
            s.SendCommon(eMsgRequestType.eEMClanBuyGoods, result, new Dictionary<string, object>());
        }
    }
}
