// The family shop, as FamilyShop and GameData.RecvClanGoodsRecord read it: clan_shop_config's goods by family level, bought
// with the role's contribution, each as many times as its count_limit allows at the role's VIP level.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public partial class Role
    {
        // Goods bought: "level,index" to the count.
        public Dictionary<string, int> ClanShopBought = new Dictionary<string, int>();
    }

    public static class FamilyShopHandlers
    {
        public static void Register(Server server)
        {
            server.Events[eMsgEventID.eSClanBuyGoods] = Buy;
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
