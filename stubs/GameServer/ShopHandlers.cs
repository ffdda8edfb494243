// The shop hub (ShopUnionUIHandle): the token shop (TokenShopUIHandle, json token_shop), the VIP shop behind the
// mystical shop's panel (VipShopUIHandle), the hero shop (SpiritShopUIHandle, json shop_spirit); buying silver for
// gold (BuySilverUIHandle, json change_gold_to_silver); the item exchange (ExchangeUIHandle) and the mysterious
// merchant (MysteriousBusinessmanUIHandle).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public partial class Role
    {
        // The exploit shop's goods (ExploitShopUIHandle), filled from json shop_exploit on the first visit.
        public List<ShopGoodsState> ExploitGoods = new List<ShopGoodsState>();
    }

    public static class ShopHandlers
    {
        // VIP shop goods: type id, object type, attach type, count, coin type (MysticalCoinType), price, open level,
        // and the purchases allowed at VIP 0, 1, 2, 3 (none: no VIP limit).
        static readonly int[][] VipGoods =
        {
            new[] { 1, 5, 1100003, 1, 2, 20, 1, 2, 4, 6, 8 },
            new[] { 2, 5, 1090017, 1, 1, 5000, 1 },
            new[] { 3, 5, 1090019, 1, 2, 80, 30, 0, 1, 2, 3 },
        };
        // Item exchange: what a row may ask for and give (items), the gold each exchange costs and a paid reroll.
        static readonly int[] ExchangeSources = { 1090017, 1090018 }, ExchangeCosts = { 1100001, 1100004 }, ExchangeDests = { 1090019, 1100003 };
        const int ExchangeRows = 2, ExchangeChances = 3, ExchangeGold = 10, ExchangeRefreshGold = 10;
        // The merchant's six goods: object type, attach type, count, coin type (2 gold, 3 spirit), price, buy chances;
        // a refresh costs gold by how many were done.
        static readonly int[][] MerchantStock =
        {
            new[] { 5, 1090019, 1, 3, 100, 1 }, new[] { 5, 1090018, 2, 3, 60, 2 }, new[] { 5, 1100003, 1, 2, 15, 3 },
            new[] { 5, 1100006, 1, 2, 15, 3 }, new[] { 5, 1090017, 3, 3, 30, 2 }, new[] { 4, 110013003, 1, 2, 200, 1 },
        };
        static readonly int[] MerchantRefreshCost = { 20, 50, 100 };

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.ID_C2S_REQUEST_SHOP_DATA] = TokenShopData;
            server.Events[eMsgEventID.buyTokenItem] = BuyTokenItem;
            server.Events[eMsgEventID.gsVipShopRequest] = VipShop;
            server.Events[eMsgEventID.gsRequestSpiritShopData] = SpiritShop;
            server.Events[eMsgEventID.gsBuySpiritGoods] = SpiritShop;
            server.Events[eMsgEventID.eAskExploitShop] = ExploitShop;
            server.Events[eMsgEventID.eAskBuyGoods] = ExploitShop;
            server.Events[eMsgEventID.reqBuySilver] = BuySilver;
            server.Events[eMsgEventID.eMsgEventID_RequestExchangeData] = Exchange;
            server.Events[eMsgEventID.eMsgEventID_RequestExchangeRefresh] = Exchange;
            server.Events[eMsgEventID.eMsgEventID_RequestExchange] = Exchange;
            server.Events[eMsgEventID.EMSG_GET_MYSTERIOUS_BUSINESSMAN] = Merchant;
        }

        static int Int(Dictionary<string, object> msg, string key)
        {
            return int.Parse((string)msg[key]);
        }

        // Counters kept per day start again on a new (UTC) day.
        static void Daily(Session s, Role r, RolePropertyDef counter, RolePropertyDef lastTime, long now)
        {
            if (r[lastTime] / 86400 != now / 86400 && r[counter] != 0)
                RolePush.SetProperty(s, r, counter, 0);
        }

        static RolePropertyDef Coin(int mysticalCoinType)
        {
            switch ((MysticalCoinType)mysticalCoinType)
            {
                case MysticalCoinType.Silver: return RolePropertyDef.silverCoin;
                case MysticalCoinType.Gold: return RolePropertyDef.goldCoin;
                case MysticalCoinType.Spirit: return RolePropertyDef.spiritCoin;
                default: return RolePropertyDef.exploit;
            }
        }

        static eMsgResponseType Lacking(RolePropertyDef coin)
        {
            switch (coin)
            {
                case RolePropertyDef.silverCoin: return eMsgResponseType.noEnoughSilver;
                case RolePropertyDef.goldCoin: return eMsgResponseType.noEnoughGold;
                case RolePropertyDef.spiritCoin: return eMsgResponseType.noEnoughSpiritCoin;
                case RolePropertyDef.reputation: return eMsgResponseType.noEnoughReputation;
                default: return eMsgResponseType.noEnoughExploit;
            }
        }

        // The role's purchases by token type and limit type, as TokenShopUIHandle reads msg["token_shop"].
        static Dictionary<string, object> TokenShopState(Role r)
        {
            JsonElement shops = RolePush.ConfigJson("token_shop");
            Dictionary<string, object> all = new Dictionary<string, object>();
            for (int type = 1; type <= shops.GetArrayLength(); type++)
            {
                Dictionary<string, object> limits = new Dictionary<string, object>();
                foreach (JsonElement goods in shops[type - 1].EnumerateArray())
                {
                    int limit = goods.GetProperty("condition")[0].GetInt32();
                    if (limit == 0 || limits.ContainsKey(limit.ToString())) continue;
                    Dictionary<string, object> list = new Dictionary<string, object>();
                    Dictionary<int, Dictionary<int, int>> byLimit;
                    Dictionary<int, int> bought;
                    if (r.TokenBought.TryGetValue(type, out byLimit) && byLimit.TryGetValue(limit, out bought))
                        foreach (KeyValuePair<int, int> b in bought) list[b.Key.ToString()] = b.Value;
                    limits[limit.ToString()] = new Dictionary<string, object> { { "item_list", list } };
                }
                all[type.ToString()] = limits;
            }
            return new Dictionary<string, object> { { "token_shop", all } };
        }

        // ID_C2S_REQUEST_SHOP_DATA {flag} -> MsgRequestType_GetShop.
        static void TokenShopData(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> state;
            lock (s.Server.Players.Lock)
                state = TokenShopState(s.Account.Role);
            s.SendCommon(eMsgRequestType.MsgRequestType_GetShop, eMsgResponseType.success, state);
        }

        // buyTokenItem {token_type, item_index, buy_count}: token_cost each in reputation (type 1) or exploit (type 2),
        // within the goods' cap (condition [limit type, cap], cap 0 none).
        static void BuyTokenItem(Session s, Dictionary<string, object> msg)
        {
            int type = Int(msg, "token_type"), index = Int(msg, "item_index"), count = Int(msg, "buy_count");
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> state;
            Players players = s.Server.Players;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                JsonElement shops = RolePush.ConfigJson("token_shop");
                if (type < 1 || type > shops.GetArrayLength() || index < 1 || index > shops[type - 1].GetArrayLength() || count < 1)
                {
                    result = eMsgResponseType.illegalParams;
                }
                else
                {
                    JsonElement goods = shops[type - 1][index - 1], info = goods.GetProperty("item_info");
                    int limit = goods.GetProperty("condition")[0].GetInt32(), cap = goods.GetProperty("condition")[1].GetInt32();
                    if (!r.TokenBought.ContainsKey(type)) r.TokenBought[type] = new Dictionary<int, Dictionary<int, int>>();
                    if (!r.TokenBought[type].ContainsKey(limit)) r.TokenBought[type][limit] = new Dictionary<int, int>();
                    Dictionary<int, int> bought = r.TokenBought[type][limit];
                    int had;
                    bought.TryGetValue(index, out had);
                    RolePropertyDef coin = type == 1 ? RolePropertyDef.reputation : RolePropertyDef.exploit;
                    long cost = (long)goods.GetProperty("token_cost").GetInt32() * count;
                    if (cap != 0 && had + count > cap)
                        result = eMsgResponseType.outofLimit;
                    else if (r[coin] < cost)
                        result = Lacking(coin);
                    else
                    {
                        RolePush.AddProperty(s, r, coin, -cost);
                        bought[index] = had + count;
                        RolePush.Grant(s, players, r, info.GetProperty("object_type").GetInt32(), info.GetProperty("attach_type").GetInt32(),
                            info.GetProperty("attach_count").GetInt32() * count);
                    }
                }
                state = TokenShopState(r);
            }
            s.SendCommon(eMsgRequestType.buyTokenItem, result, state);
        }

        // gsVipShopRequest {request: 1 data, 2 buy, goods_id, buy_count} -> vipShopRequest {plus_data: the goods}.
        static void VipShop(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> goodsList = new Dictionary<string, object>();
            Players players = s.Server.Players;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                if (Int(msg, "request") == 2)
                {
                    int id = Int(msg, "goods_id"), count = Int(msg, "buy_count");
                    int[] g = Array.Find(VipGoods, x => x[0] == id);
                    int bought;
                    r.VipShopBought.TryGetValue(id, out bought);
                    RolePropertyDef coin = g == null ? RolePropertyDef.goldCoin : Coin(g[4]);
                    if (g == null || count < 1)
                        result = eMsgResponseType.illegalParams;
                    else if (r[RolePropertyDef.Level] < g[6])
                        result = eMsgResponseType.roleLessLevel;
                    else if (g.Length > 7 && bought + count > VipChance(g, r))
                        result = eMsgResponseType.outofLimit;
                    else if (r[coin] < (long)g[5] * count)
                        result = Lacking(coin);
                    else
                    {
                        RolePush.AddProperty(s, r, coin, -(long)g[5] * count);
                        r.VipShopBought[id] = bought + count;
                        RolePush.Grant(s, players, r, g[1], g[2], g[3] * count);
                    }
                }
                foreach (int[] g in VipGoods)
                {
                    int bought;
                    r.VipShopBought.TryGetValue(g[0], out bought);
                    Dictionary<string, object> chances = new Dictionary<string, object>();
                    for (int v = 7; v < g.Length; v++) chances[(v - 7).ToString()] = g[v];
                    goodsList[(goodsList.Count + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "type_id", g[0] }, { "buy_chance", VipChance(g, r) }, { "buy_count", bought }, { "object_type", g[1] },
                        { "attach_type", g[2] }, { "attach_count", g[3] }, { "attach_level", 0 }, { "coin_type", g[4] }, { "price", g[5] },
                        { "open_level", g[6] }, { "vip_limit", g.Length > 7 }, { "limit_chance", chances },
                    };
                }
            }
            s.SendCommon(eMsgRequestType.vipShopRequest, result, new Dictionary<string, object> { { "plus_data", goodsList } });
        }

        static int VipChance(int[] goods, Role r)
        {
            if (goods.Length <= 7) return 0;
            return goods[Math.Min(7 + (int)r[RolePropertyDef.vipLevel], goods.Length - 1)];
        }

        // gsRequestSpiritShopData {flag} / gsBuySpiritGoods {order, goods_id}: answered by gsUpdateSpiritShopData and
        // the request's reply. The goods are the first rows of json shop_spirit, bought once each.
        static void SpiritShop(Session s, Dictionary<string, object> msg)
        {
            bool buy = msg.ContainsKey("goods_id");
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> shop = new Dictionary<string, object>();
            Players players = s.Server.Players;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                JsonElement config = RolePush.ConfigJson("shop_spirit");
                if (r.SpiritGoods.Count == 0)
                    foreach (JsonProperty p in config.EnumerateObject())
                        r.SpiritGoods.Add(new ShopGoodsState { Order = r.SpiritGoods.Count + 1, TypeId = int.Parse(p.Name) });
                if (buy)
                {
                    ShopGoodsState goods = r.SpiritGoods.Find(g => g.Order == Int(msg, "order") && g.TypeId == Int(msg, "goods_id"));
                    JsonElement row = goods == null ? default(JsonElement) : config.GetProperty(goods.TypeId.ToString());
                    if (goods == null)
                        result = eMsgResponseType.wrongGoodsId;
                    else if (goods.SoldOut)
                        result = eMsgResponseType.soldOut;
                    else if (r[RolePropertyDef.Level] < row[(int)eShopGoodsColumn.OpenLevel].GetInt32())
                        result = eMsgResponseType.roleLessLevel;
                    else if (r[RolePropertyDef.spiritCoin] < row[(int)eShopGoodsColumn.Price].GetInt32())
                        result = eMsgResponseType.noEnoughSpiritCoin;
                    else
                    {
                        RolePush.AddProperty(s, r, RolePropertyDef.spiritCoin, -row[(int)eShopGoodsColumn.Price].GetInt32());
                        goods.SoldOut = true;
                        RolePush.Grant(s, players, r, row[(int)eShopGoodsColumn.ObjectType].GetInt32(), row[(int)eShopGoodsColumn.AttachType].GetInt32(),
                            row[(int)eShopGoodsColumn.AttachCount].GetInt32());
                    }
                }
                Dictionary<string, object> list = new Dictionary<string, object>();
                foreach (ShopGoodsState g in r.SpiritGoods)
                    list[g.Order.ToString()] = new Dictionary<string, object> { { "order", g.Order }, { "type_id", g.TypeId }, { "sold_out", g.SoldOut } };
                shop["buy_token"] = r[RolePropertyDef.spiritTokenRefreshCount];
                shop["free_refresh"] = r[RolePropertyDef.spiritFreeRefreshCount];
                shop["goods_list"] = list;
            }
            s.Send(eMsgEventID.gsUpdateSpiritShopData, shop);
            s.SendCommon(buy ? eMsgRequestType.buySpiritGoods : eMsgRequestType.requestSpiritShopData, result, new Dictionary<string, object>());
        }

        // gsRequestExploitShopData {flag} / gsBuyExploitGoods {order, goods_id}: answered by gsUpdateExploitShopData and the
        // request's reply. The goods are json shop_exploit's rows, bought once each for exploit.
        static void ExploitShop(Session s, Dictionary<string, object> msg)
        {
            bool buy = msg.ContainsKey("goods_id");
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> shop = new Dictionary<string, object>(), list = new Dictionary<string, object>();
            Players players = s.Server.Players;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                JsonElement config = RolePush.ConfigJson("shop_exploit");
                if (r.ExploitGoods.Count == 0)
                    foreach (JsonProperty p in config.EnumerateObject())
                        r.ExploitGoods.Add(new ShopGoodsState { Order = r.ExploitGoods.Count + 1, TypeId = int.Parse(p.Name) });
                ShopGoodsState goods = buy ? r.ExploitGoods.Find(g => g.Order == Int(msg, "order") && g.TypeId == Int(msg, "goods_id")) : null;
                JsonElement row = goods == null ? default(JsonElement) : config.GetProperty(goods.TypeId.ToString());
                if (buy && goods == null)
                    result = eMsgResponseType.wrongGoodsId;
                else if (buy && goods.SoldOut)
                    result = eMsgResponseType.soldOut;
                else if (buy && r[RolePropertyDef.exploit] < row[(int)eShopGoodsColumn.Price].GetInt32())
                    result = eMsgResponseType.noEnoughExploit;
                else if (buy)
                {
                    RolePush.AddProperty(s, r, RolePropertyDef.exploit, -row[(int)eShopGoodsColumn.Price].GetInt32());
                    goods.SoldOut = true;
                    RolePush.Grant(s, players, r, row[(int)eShopGoodsColumn.ObjectType].GetInt32(), row[(int)eShopGoodsColumn.AttachType].GetInt32(),
                        row[(int)eShopGoodsColumn.AttachCount].GetInt32());
                }
                foreach (ShopGoodsState g in r.ExploitGoods)
                    list[g.Order.ToString()] = new Dictionary<string, object> { { "order", g.Order }, { "type_id", g.TypeId }, { "sold_out", g.SoldOut } };
                shop["buy_token"] = r[RolePropertyDef.exploitTokenRefreshCount];
                shop["free_refresh"] = r[RolePropertyDef.exploitFreeRefreshCount];
                shop["refresh_time"] = 0;
                shop["next_day"] = false;
                shop["goods_list"] = list;
            }
            s.Send(eMsgEventID.eAskShowShop, shop);
            s.SendCommon(buy ? eMsgRequestType.eRequestBuyGoods : eMsgRequestType.eRequestShowShop, result, new Dictionary<string, object>());
        }

        // The columns of a shop_spirit row (DataInterface.eShopGoodsProperties).
        enum eShopGoodsColumn { TypeID, ObjectType, AttachType, AttachCount, AttachLevel, CoinType, Price, PickWeight, JiaYiKu, OpenLevel }

        // reqBuySilver {count}: the day's next count exchanges of json change_gold_to_silver, each need_gold for
        // silver_base + level * silver_delta, within the VIP level's exchanges a day.
        static void BuySilver(Session s, Dictionary<string, object> msg)
        {
            int count = Int(msg, "count");
            eMsgResponseType result = eMsgResponseType.success;
            long silver = 0;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                long now = Players.Now();
                Daily(s, r, RolePropertyDef.todayAlreadyChangeCount, RolePropertyDef.lastChangeTime, now);
                JsonElement table = RolePush.ConfigJson("change_gold_to_silver");
                int done = (int)r[RolePropertyDef.todayAlreadyChangeCount];
                long gold = 0;
                if (count < 1 || done + count > ItemHandlers.VipLimit(r, VipProperty.changeGoldCountPerDay) || done + count > table.GetArrayLength())
                {
                    result = eMsgResponseType.outofLimit;
                }
                else
                {
                    for (int i = done; i < done + count; i++)
                    {
                        gold += table[i].GetProperty("need_gold").GetInt32();
                        silver += table[i].GetProperty("silver_base").GetInt32() + r[RolePropertyDef.Level] * table[i].GetProperty("silver_delta").GetInt32();
                    }
                    if (gold > r[RolePropertyDef.goldCoin]) result = eMsgResponseType.noEnoughGold;
                }
                if (result == eMsgResponseType.success)
                {
                    RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -gold);
                    RolePush.AddProperty(s, r, RolePropertyDef.silverCoin, silver);
                    RolePush.SetProperty(s, r, RolePropertyDef.lastChangeTime, now);
                    RolePush.SetProperty(s, r, RolePropertyDef.todayAlreadyChangeCount, done + count);
                }
            }
            s.SendCommon(eMsgRequestType.roleBuySilverResponse, result, new Dictionary<string, object> { { "silver", silver } });
        }

        static int Pick(int[] pool)
        {
            return pool[Random.Shared.Next(pool.Length)];
        }

        // eMsgEventID_RequestExchangeData {flag}, ...Refresh {slot, is_source}, eMsgEventID_RequestExchange {slot}: each
        // row gives its source and two costs (items) and ExchangeGold gold for its dest, ExchangeChances times;
        // each side rerolls once free, then for ExchangeRefreshGold gold. Every reply carries the rows.
        static void Exchange(Session s, Dictionary<string, object> msg)
        {
            eMsgEventID id = (eMsgEventID)int.Parse((string)msg["event_id"]);
            eMsgRequestType reply = id == eMsgEventID.eMsgEventID_RequestExchange ? eMsgRequestType.eMsgRequestType_Exchange
                : id == eMsgEventID.eMsgEventID_RequestExchangeRefresh ? eMsgRequestType.eMsgRequestType_ExchangeRefresh : eMsgRequestType.eMsgRequestType_ExchangeData;
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> data = new Dictionary<string, object> { { "refresh_cost", ExchangeRefreshGold } };
            Players players = s.Server.Players;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                while (r.ExchangeSlots.Count < ExchangeRows)
                    r.ExchangeSlots.Add(new ExchangeSlot { Source = Pick(ExchangeSources), Cost1 = ExchangeCosts[0], Cost2 = ExchangeCosts[1], Dest = Pick(ExchangeDests), Chance = ExchangeChances });
                ExchangeSlot row = null;
                if (msg.ContainsKey("slot"))
                {
                    int slot = Int(msg, "slot");
                    row = slot >= 1 && slot <= r.ExchangeSlots.Count ? r.ExchangeSlots[slot - 1] : null;
                    if (row == null) result = eMsgResponseType.illegalParams;
                }
                if (row != null && reply == eMsgRequestType.eMsgRequestType_Exchange)
                {
                    if (row.Chance <= 0)
                        result = eMsgResponseType.outofLimit;
                    else if (r.CountOf(row.Source) < 2 || r.CountOf(row.Cost1) < 1 || r.CountOf(row.Cost2) < 1)
                        result = eMsgResponseType.noEnoughItem;
                    else if (r[RolePropertyDef.goldCoin] < ExchangeGold)
                        result = eMsgResponseType.noEnoughGold;
                    else
                    {
                        RolePush.TakeItem(s, r, row.Source, 2);
                        RolePush.TakeItem(s, r, row.Cost1, 1);
                        RolePush.TakeItem(s, r, row.Cost2, 1);
                        RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -ExchangeGold);
                        RolePush.AddItem(s, players, r, row.Dest, 1);
                        row.Chance--;
                    }
                }
                else if (row != null)
                {
                    bool source = (string)msg["is_source"] == "1";
                    bool free = source ? row.FreeSourceRefresh : row.FreeDestRefresh;
                    if (!free && r[RolePropertyDef.goldCoin] < ExchangeRefreshGold)
                        result = eMsgResponseType.noEnoughGold;
                    else
                    {
                        if (!free) RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -ExchangeRefreshGold);
                        if (source) { row.Source = Pick(ExchangeSources); row.FreeSourceRefresh = false; }
                        else { row.Dest = Pick(ExchangeDests); row.FreeDestRefresh = false; }
                    }
                }
                for (int i = 0; i < r.ExchangeSlots.Count; i++)
                {
                    ExchangeSlot e = r.ExchangeSlots[i];
                    data[(i + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "exchange_chance", e.Chance }, { "source_chance", e.FreeSourceRefresh ? 1 : 0 }, { "target_chance", e.FreeDestRefresh ? 1 : 0 },
                        { "cur_target", new Dictionary<string, object> { { "1", Attach(e.Dest, 1) } } },
                        { "cur_source", new Dictionary<string, object> { { "1", Attach(e.Source, 2) }, { "2", Attach(e.Cost1, 1) }, { "3", Attach(e.Cost2, 1) }, { "4", Attach(0, ExchangeGold) } } },
                    };
                }
            }
            s.SendCommon(reply, result, new Dictionary<string, object> { { "plus_data", new Dictionary<string, object> { { "data", data } } } });
        }

        static Dictionary<string, object> Attach(int typeId, int count)
        {
            return new Dictionary<string, object> { { "object_type", (int)ObjectType.item }, { "attach_type", typeId }, { "attach_count", count } };
        }

        // EMSG_GET_MYSTERIOUS_BUSINESSMAN / eMysterialMerchantGainMsg {request: 0 data, 1 refresh, 2 buy, order}: the
        // merchant who came (role property mysticalTraderFlag) until MerchantCloseTime; six goods, each bought its
        // chances; a refresh restocks for gold.
        static void Merchant(Session s, Dictionary<string, object> msg)
        {
            int request = Int(msg, "request");
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> plus = new Dictionary<string, object>();
            Players players = s.Server.Players;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                long now = Players.Now();
                bool here = r[RolePropertyDef.mysticalTraderFlag] == 1 || (r[RolePropertyDef.mysticalTraderFlag] != 0 && r.MerchantCloseTime > now);
                if (r.MerchantGoods.Count == 0) Restock(r);
                if (request != 0 && !here)
                {
                    result = eMsgResponseType.wrongTime;
                }
                else if (request == 1)
                {
                    if (r.MerchantRefreshCount >= MerchantRefreshCost.Length)
                        result = eMsgResponseType.outofLimit;
                    else if (r[RolePropertyDef.goldCoin] < MerchantRefreshCost[r.MerchantRefreshCount])
                        result = eMsgResponseType.noEnoughGold;
                    else
                    {
                        RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -MerchantRefreshCost[r.MerchantRefreshCount]);
                        r.MerchantRefreshCount++;
                        Restock(r);
                    }
                }
                else if (request == 2)
                {
                    int order = Int(msg, "order");
                    MerchantGoods g = order >= 1 && order <= r.MerchantGoods.Count ? r.MerchantGoods[order - 1] : null;
                    RolePropertyDef coin = g == null ? RolePropertyDef.goldCoin : Coin(g.CoinType);
                    if (g == null)
                        result = eMsgResponseType.illegalParams;
                    else if (g.BuyChance <= 0)
                        result = eMsgResponseType.outofLimit;
                    else if (r[coin] < g.Price)
                        result = Lacking(coin);
                    else
                    {
                        RolePush.AddProperty(s, r, coin, -g.Price);
                        g.BuyChance--;
                        RolePush.Grant(s, players, r, g.ObjectType, g.AttachType, g.AttachCount);
                    }
                }
                Dictionary<string, object> costs = new Dictionary<string, object>(), goods = new Dictionary<string, object>();
                foreach (int c in MerchantRefreshCost) costs[(costs.Count + 1).ToString()] = c;
                for (int i = 0; i < r.MerchantGoods.Count; i++)
                {
                    MerchantGoods g = r.MerchantGoods[i];
                    goods[(i + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "order", i + 1 }, { "buy_chance", g.BuyChance }, { "base", new Dictionary<string, object>
                            { { "object_type", g.ObjectType }, { "attach_type", g.AttachType }, { "attach_count", g.AttachCount }, { "coin_type", g.CoinType }, { "price", g.Price } } },
                    };
                }
                plus["left_time"] = Math.Max(0, r.MerchantCloseTime - now);
                plus["refresh_count"] = r.MerchantRefreshCount;
                plus["refresh_cost"] = costs;
                plus["goods_list"] = goods;
            }
            s.SendCommon(eMsgRequestType.TAG_REQUEST_MYSTERIOUS_BUSINESSMAN, result, new Dictionary<string, object> { { "request", request }, { "plus_data", plus } });
        }

        static void Restock(Role r)
        {
            r.MerchantGoods.Clear();
            foreach (int[] g in MerchantStock)
                r.MerchantGoods.Add(new MerchantGoods { ObjectType = g[0], AttachType = g[1], AttachCount = g[2], CoinType = g[3], Price = g[4], BuyChance = g[5] });
        }
    }
}
