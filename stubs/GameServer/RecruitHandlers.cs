// The tavern (RecruitHeroUIHandle, ChuanCai, MainView's recruit tip) and the faction recruit event
// (ZhenYingZhaoJiangUIHandle): seeking heroes into slots, recruiting them for gold or free once their wait is
// over, cutting the wait with "cai" tokens; the event's single and batch draws and its score prizes.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public static class RecruitHandlers
    {
        // Sent to the client as msg["config"] (DataInterface.JCortegeRecruitConfig): wait hours and prices by
        // hero quality 1..4, the levels that open slots 2 and 3, and every main_loop-th seek brings a quality 1 hero.
        const string TavernConfig = "{\"second_order_open_level\":10,\"third_order_open_vip_level\":9,\"main_loop\":10,\"cortege_config\":[" +
            "{\"wait_hours\":24,\"price\":200,\"min_price\":50},{\"wait_hours\":12,\"price\":100,\"min_price\":25}," +
            "{\"wait_hours\":6,\"price\":40,\"min_price\":10},{\"wait_hours\":2,\"price\":10,\"min_price\":2}]}";
        // The heroes the tavern and the event draw from (rows of cortege_base).
        static readonly int[] Pool = { 110013001, 110013002, 110013003, 110013004, 110013005, 110013006 };
        // ChuanCai: the token for a hero of quality 2, 3, 4 and the hours one token takes off the wait.
        static readonly Dictionary<int, int[]> CaiTokens = new Dictionary<int, int[]>
        {
            { 2, new[] { 1090019, 8 } }, { 3, new[] { 1090018, 12 } }, { 4, new[] { 1090017, 18 } },
        };

        // Faction recruit: the event's config (ZhenYingZhaoJiangUIHandle.UpdateUI), score per draw and its prize tiers.
        const int ZyzjCost = 30, ZyzjDiscount = 90, ZyzjChancePerDay = 20, ZyzjFreeWait = 4 * 3600, ZyzjScorePerDraw = 10, ZyzjBatch = 10;
        static readonly int[][] ZyzjPrizes = { new[] { 1, 50, 5, 1090018, 2 }, new[] { 2, 150, 11, 0, 100 }, new[] { 3, 300, 5, 1090019, 2 } };

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.MSG_EVENT_ZBTN_OPEN] = SlotData;
            server.Events[eMsgEventID.MSG_EVENT_BTN_FREE] = Seek;
            server.Events[eMsgEventID.MSG_EVENT_ZBTN_FREE] = Seek;
            server.Events[eMsgEventID.MSG_EVENT_BTN_RECRUIT] = Recruit;
            server.Events[eMsgEventID.MSG_EVENT_ZBTN_RECRUIT_COST] = Recruit;
            server.Events[eMsgEventID.TEAM_BUILD_DECREASE_TIME] = DecreaseTime;
            server.Events[eMsgEventID.EME_ZhenYingZhaoJiang_Show] = ZyzjShow;
            server.Events[eMsgEventID.EME_ZhenYingZhaoJiang] = ZyzjDraw;
            server.Events[eMsgEventID.EME_ZhenYingZhaoJiang_TakePrize] = ZyzjTakePrize;
        }

        static int Quality(int typeId)
        {
            return (int)HeroConfig.Cortege(typeId, cortegePropertyDef.quality);
        }

        // config_list row 5 (GameData.RecvHuoDongConfig): the faction recruit and the item exchange, open a week from now;
        // the growth fund (ChargeHandlers), which the main UI reads once any activity is open.
        public static Dictionary<string, object> ActivityLimits()
        {
            Dictionary<string, object> limits = new Dictionary<string, object>();
            foreach (HuoDongType t in new[] { HuoDongType.ZhenYingZhaoJiang, HuoDongType.XianShiDuiHuan })
            {
                limits[((int)t).ToString()] = new Dictionary<string, object>
                {
                    { "open", true }, { "begin", Players.Now() - 86400 }, { "close", Players.Now() + 7 * 86400 },
                    { "min_level", 1 }, { "max_level", 999 }, { "min_vip", 0 }, { "max_vip", 99 },
                };
            }
            return new Dictionary<string, object> { { "huodong_limit", limits }, { "chengzhangjijin", ChargeHandlers.GrowFund } };
        }

        // config_list row 10 (ZhenYingZhaoJiangUIHandle.GetFreeLeftTime).
        public static Dictionary<string, object> ZyzjServiceConfig()
        {
            return new Dictionary<string, object> { { "free_wait_time", ZyzjFreeWait } };
        }

        static JsonElement Config(string key)
        {
            return JsonDocument.Parse(TavernConfig).RootElement.GetProperty(key);
        }

        static bool IsOpen(Role r, int index)
        {
            if (index == 1) return r[RolePropertyDef.Level] >= Config("second_order_open_level").GetInt32();
            if (index == 2) return r[RolePropertyDef.vipLevel] >= Config("third_order_open_vip_level").GetInt32();
            return true;
        }

        // RecruitSlotInfo.CurPrice: the price falls by whole hours waited, from price down to min_price, then 0.
        public static int Price(RecruitSlot slot, long now)
        {
            JsonElement c = Config("cortege_config")[Quality(slot.CortegeTypeId) - 1];
            double wait = c.GetProperty("wait_hours").GetInt32(), max = c.GetProperty("price").GetInt32();
            double left = wait - Math.Floor((now - slot.PickTime) / 3600.0);
            if (left <= 0) return 0;
            int price = (int)Math.Ceiling(left / wait * max);
            return (int)Math.Max(Math.Min(price, max), c.GetProperty("min_price").GetInt32());
        }

        // The guide's seek (guided) draws a common hero (the pool's lowest quality), whom a beginner's gold pays for.
        static int Draw(Role r, bool counted, bool guided = false)
        {
            int loop = Config("main_loop").GetInt32();
            if (counted && ++r.RecruitPickCount % loop == 0 && !guided)
                return Array.Find(Pool, t => Quality(t) == 1);
            int[] pool = Pool;
            if (guided)
            {
                int common = 0;
                foreach (int t in Pool) common = Math.Max(common, Quality(t));
                pool = Array.FindAll(Pool, t => Quality(t) == common);
            }
            return pool[Random.Shared.Next(pool.Length)];
        }

        // HERO_RECRUIT / MSG_EVENT_ZBTN_OPEN {flag} -> DrawLots: the slots as RecruitHeroUIHandle.BuildSlotInfo reads them.
        static void SlotData(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> data = new Dictionary<string, object>(), preview = new Dictionary<string, object>();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                data["total_pick_count"] = r.RecruitPickCount;
                for (int i = 0; i < r.RecruitSlots.Length; i++)
                {
                    RecruitSlot slot = r.RecruitSlots[i];
                    data[(i + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "is_open", IsOpen(r, i) }, { "is_first", slot.IsFirst }, { "pick_time", slot.PickTime },
                        { "cortege_type_id", slot.CortegeTypeId }, { "main_pick_count", slot.PickCount },
                    };
                }
            }
            foreach (int t in Pool) preview[(preview.Count + 1).ToString()] = t;
            s.SendCommon(eMsgRequestType.DrawLots, eMsgResponseType.success, new Dictionary<string, object>
            {
                { "config", TavernConfig }, { "cortege", preview }, { "data", data },
            });
        }

        // MSG_EVENT_BTN_FREE {order}: one open empty slot; MSG_EVENT_ZBTN_FREE {flag}: every open empty slot.
        public static void Seek(Session s, Dictionary<string, object> msg)
        {
            bool one = msg.ContainsKey("order");
            eMsgRequestType reply = one ? eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE : eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE_COST;
            Dictionary<string, object> fields = new Dictionary<string, object>(), list = new Dictionary<string, object>();
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                long now = Players.Now();
                for (int i = 0; i < r.RecruitSlots.Length; i++)
                {
                    RecruitSlot slot = r.RecruitSlots[i];
                    bool asked = one ? int.Parse((string)msg["order"]) == i + 1 : IsOpen(r, i) && slot.CortegeTypeId == 0;
                    if (!asked) continue;
                    if (!IsOpen(r, i) || slot.CortegeTypeId != 0)
                    {
                        result = eMsgResponseType.errorOrder;
                        break;
                    }
                    slot.CortegeTypeId = Draw(r, true, msg.ContainsKey("guided"));
                    slot.PickTime = now;
                    slot.IsFirst = false;
                    slot.PickCount++;
                    Dictionary<string, object> picked = new Dictionary<string, object>
                    {
                        { "order", i + 1 }, { "cortege_type_id", slot.CortegeTypeId }, { "pick_time", now },
                    };
                    list[(i + 1).ToString()] = picked;
                    foreach (KeyValuePair<string, object> p in picked) fields[p.Key] = p.Value;
                }
                if (list.Count == 0 && result == eMsgResponseType.success) result = eMsgResponseType.errorOrder;
                fields["pick_count"] = r.RecruitPickCount;
            }
            if (!one) fields["type_id_list"] = list;
            s.SendCommon(reply, result, result == eMsgResponseType.success ? fields : new Dictionary<string, object>());
        }

        // MSG_EVENT_BTN_RECRUIT {order}: the hero of one slot, at its price now; MSG_EVENT_ZBTN_RECRUIT_COST {flag}:
        // the free ones if any is free, else every waiting hero (as RecruitHeroUIHandle's AutoRecruit picks them).
        public static void Recruit(Session s, Dictionary<string, object> msg)
        {
            bool one = msg.ContainsKey("order");
            eMsgRequestType reply = one ? eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU : eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU_COST;
            eMsgResponseType result = eMsgResponseType.success;
            Players players = s.Server.Players;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                long now = Players.Now();
                List<RecruitSlot> taken = new List<RecruitSlot>();
                if (one)
                {
                    int order = int.Parse((string)msg["order"]);
                    if (order >= 1 && order <= r.RecruitSlots.Length && r.RecruitSlots[order - 1].CortegeTypeId != 0)
                        taken.Add(r.RecruitSlots[order - 1]);
                }
                else
                {
                    List<RecruitSlot> waiting = new List<RecruitSlot>(Array.FindAll(r.RecruitSlots, x => x.CortegeTypeId != 0));
                    taken = waiting.FindAll(x => Price(x, now) == 0);
                    if (taken.Count == 0) taken = waiting;
                }
                int cost = 0;
                foreach (RecruitSlot slot in taken) cost += Price(slot, now);
                if (taken.Count == 0)
                    result = eMsgResponseType.errorOrder;
                else if (cost > r[RolePropertyDef.goldCoin])
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    if (cost > 0) RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -cost);
                    foreach (RecruitSlot slot in taken)
                    {
                        RolePush.AddCortege(s, players, r, slot.CortegeTypeId);
                        slot.CortegeTypeId = 0;
                        slot.PickTime = 0;
                    }
                }
            }
            s.SendCommon(reply, result, new Dictionary<string, object>());
        }

        // TEAM_BUILD_DECREASE_TIME {type_id, order, count}: each token of the hero's quality takes its hours off the
        // wait; a wait cut to nothing recruits the hero. Answered with MC_REP_DECREASE_TIME {order, pick_time}.
        static void DecreaseTime(Session s, Dictionary<string, object> msg)
        {
            int typeId = int.Parse((string)msg["type_id"]), order = int.Parse((string)msg["order"]), count = int.Parse((string)msg["count"]);
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> fields = new Dictionary<string, object>();
            Players players = s.Server.Players;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                RecruitSlot slot = order >= 1 && order <= r.RecruitSlots.Length ? r.RecruitSlots[order - 1] : null;
                int[] token;
                if (slot == null || slot.CortegeTypeId == 0 || count < 1 || !CaiTokens.TryGetValue(Quality(slot.CortegeTypeId), out token) || token[0] != typeId)
                    result = eMsgResponseType.illegalParams;
                else if (r.CountOf(typeId) < count)
                    result = eMsgResponseType.noEnoughItem;
                else
                {
                    RolePush.TakeItem(s, r, typeId, count);
                    slot.PickTime -= (long)count * token[1] * 3600;
                    fields["order"] = order;
                    fields["pick_time"] = slot.PickTime;
                    if (Price(slot, Players.Now()) == 0)
                    {
                        RolePush.AddCortege(s, players, r, slot.CortegeTypeId);
                        slot.CortegeTypeId = 0;
                        slot.PickTime = 0;
                    }
                }
            }
            s.SendCommon(eMsgRequestType.MC_REP_DECREASE_TIME, result, fields);
        }

        // The event's chances come back to chance_per_day on each new (UTC) day.
        static void ZyzjNewDay(Session s, Role r)
        {
            long day = Players.Now() / 86400;
            if (r.ZyzjChanceDay == day) return;
            r.ZyzjChanceDay = day;
            RolePush.SetProperty(s, r, RolePropertyDef.zyzjChance, ZyzjChancePerDay);
        }

        static Dictionary<string, object> ZyzjData(Role r)
        {
            Dictionary<string, object> taken = new Dictionary<string, object>();
            foreach (int[] tier in ZyzjPrizes)
            {
                bool got;
                if (r.ZyzjTakenPrizes.TryGetValue(tier[0], out got) || r.ZyzjScore >= tier[1])
                    taken[tier[0].ToString()] = got;
            }
            return new Dictionary<string, object>
            {
                { "score", r.ZyzjScore }, { "cortege", r.ZyzjCortege }, { "pay_count", r.ZyzjPayCount },
                { "pick_time", r[RolePropertyDef.zyzjFreePickTime] }, { "take_prize", taken },
            };
        }

        // EME_ZhenYingZhaoJiang_Show {flag} -> EMRT_ZhenYingZhaoJiang: config, prize tiers, the heroes drawn from, data.
        static void ZyzjShow(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> prizes = new Dictionary<string, object>(), pool = new Dictionary<string, object>();
            foreach (int[] tier in ZyzjPrizes)
            {
                prizes[tier[0].ToString()] = new Dictionary<string, object>
                {
                    { "order", tier[0] }, { "score", tier[1] }, { "prize_list", new Dictionary<string, object> { { "1", new Dictionary<string, object>
                        { { "object_type", tier[2] }, { "attach_type", tier[3] }, { "attach_count", tier[4] }, { "attach_level", 0 } } } } },
                };
            }
            foreach (int t in Pool) pool[(pool.Count + 1).ToString()] = t;
            Dictionary<string, object> data;
            lock (s.Server.Players.Lock)
            {
                ZyzjNewDay(s, s.Account.Role);
                data = ZyzjData(s.Account.Role);
            }
            s.SendCommon(eMsgRequestType.EMRT_ZhenYingZhaoJiang, eMsgResponseType.success, new Dictionary<string, object>
            {
                { "plus_data", new Dictionary<string, object>
                    {
                        { "config", new Dictionary<string, object>
                            {
                                { "dynasty", 3 /* epochStatus.sanguo */ }, { "batch_discount", ZyzjDiscount }, { "chance_per_day", ZyzjChancePerDay },
                                { "cost_per_pick", ZyzjCost }, { "free_wait_time", ZyzjFreeWait }, { "chance_limit_flag", true },
                            }
                        },
                        { "prize", prizes }, { "cortege", pool }, { "data", data },
                    }
                },
            });
        }

        // EME_ZhenYingZhaoJiang {flag: 1 one draw, 2 a batch of ten}: a draw is free once the free wait is over, else
        // it costs cost_per_pick (a batch at batch_discount per cent, rounded up); each takes a chance and adds score.
        static void ZyzjDraw(Session s, Dictionary<string, object> msg)
        {
            bool batch = (string)msg["flag"] == "2";
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> plus = new Dictionary<string, object> { { "flag", batch ? 2 : 1 } };
            Players players = s.Server.Players;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                long now = Players.Now();
                ZyzjNewDay(s, r);
                bool free = now - r[RolePropertyDef.zyzjFreePickTime] >= ZyzjFreeWait;
                int draws = batch ? ZyzjBatch : 1, paid = free ? draws - 1 : draws;
                int cost = paid * (batch ? (int)Math.Ceiling(ZyzjDiscount / 100.0 * ZyzjCost) : ZyzjCost);
                if (r[RolePropertyDef.zyzjChance] < paid || (!batch && r[RolePropertyDef.zyzjChance] <= 0))
                    result = eMsgResponseType.outofLimit;
                else if (cost > r[RolePropertyDef.goldCoin])
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    if (cost > 0) RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -cost);
                    if (free) RolePush.SetProperty(s, r, RolePropertyDef.zyzjFreePickTime, now);
                    RolePush.AddProperty(s, r, RolePropertyDef.zyzjChance, -Math.Max(paid, batch ? 0 : 1));
                    if (paid > 0) r.ZyzjPayCount++;
                    Dictionary<string, object> list = new Dictionary<string, object>();
                    for (int i = 0; i < draws; i++)
                    {
                        r.ZyzjCortege = Pool[Random.Shared.Next(Pool.Length)];
                        RolePush.AddCortege(s, players, r, r.ZyzjCortege);
                        list[(i + 1).ToString()] = r.ZyzjCortege;
                    }
                    r.ZyzjScore += draws * ZyzjScorePerDraw;
                    plus["cortege_list"] = list;
                    plus["data"] = ZyzjData(r);
                }
            }
            s.SendCommon(eMsgRequestType.EMRT_ZhenYingZhaoJiang_Recruit, result, result == eMsgResponseType.success
                ? new Dictionary<string, object> { { "plus_data", plus } } : new Dictionary<string, object>());
        }

        // EME_ZhenYingZhaoJiang_TakePrize {order}: a tier the score has reached, once.
        static void ZyzjTakePrize(Session s, Dictionary<string, object> msg)
        {
            int order = int.Parse((string)msg["order"]);
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> fields = new Dictionary<string, object> { { "order", order } };
            Players players = s.Server.Players;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                int[] tier = Array.Find(ZyzjPrizes, t => t[0] == order);
                bool got;
                if (tier == null || r.ZyzjScore < tier[1])
                    result = eMsgResponseType.noComplete;
                else if (r.ZyzjTakenPrizes.TryGetValue(order, out got) && got)
                    result = eMsgResponseType.prizeHasGot;
                else
                {
                    r.ZyzjTakenPrizes[order] = true;
                    RolePush.Grant(s, players, r, tier[2], tier[3], tier[4]);
                    fields["plus_data"] = new Dictionary<string, object> { { "data", ZyzjData(r) } };
                }
            }
            s.SendCommon(eMsgRequestType.EMRT_ZhenYingZhaoJiang_TakePrize, result, fields);
        }
    }
}
