// The hero ranking arena as HeroRank, HeroRankPaiHang and HeroRankNews read it: orders held by roles (TopOrder) or,
// where no role holds one, by a robot (type 2); a role's first visit puts it after the last order held.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public partial class Role
    {
        // The role's order in the hero ranking (0: not entered yet) and its fights there, newest first.
        public int TopOrder;
        public List<TopNews> TopNews = new List<TopNews>();
        // The day (days since 1970) the training-ground counts were last given out.
        public long ShachangDay;
        // The arena fight handed out and not reported yet (0: none): its rival (type, id) and seed.
        public int TopFightId, TopFightSeed, TopFightDesType;
        public long TopFightDesId;
        public Dictionary<string, object> TopFight;
        // The training-ground fight handed out and not reported yet (0: none), its side and difficulty.
        public int ShachangFightId, ShachangType, ShachangLevel;
    }

    public class TopNews
    {
        public long SrcId, VideoId, Time, DesId;
        public int DesType, Seed;
        public bool SrcWin;
        public string DesName = string.Empty;
        public int DesLevel, DesShowType, OldOrder, NewOrder;
        // The fight as the challenger was handed it, replayed as it was (null: rebuilt from the sides as they are).
        public Dictionary<string, object> Fight;
    }

    public static class PvpHandlers
    {
        // Orders 1..Robots are held by robots until roles take them.
        const int Robots = 20;
        // The client's HeroRankType.ROBOT.
        const int Robot = 2;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.msgEventID_GetHeroTopMainView] = ShowList;
            server.Events[eMsgEventID.msgEventID_GetHeroTopTop20List] = Top20;
            server.Events[eMsgEventID.msgEventID_GetHeroTopRelation] = Relation;
            server.Events[eMsgEventID.eMsg_CMShachangBuyFight] = ShachangBuy;
            server.Events[eMsgEventID.eMsgEventIDTopFight] = TopFight;
            server.Events[eMsgEventID.msgEventID_SendHeroTopFightResult] = TopFightResult;
            server.Events[eMsgEventID.eMsgEventIDTopGetPlayback] = Replay;
            server.Events[eMsgEventID.eMsg_CMShachangFight] = ShachangFight;
            server.Events[eMsgEventID.eMsg_CMShachangResult] = ShachangResult;
        }

        // A challenge costs this much stamina; a win gives reputation, and silver by the role's level.
        const int TopFightEnergy = 2, TopWinReputation = 10, TopWinSilverPerLevel = 50;

        // The order a rival (type 1 role, 2 robot) holds now; 0 when it holds none.
        static int OrderOf(Dictionary<int, Role> held, int type, long id)
        {
            foreach (KeyValuePair<int, Role> h in held)
                if (type == 1 && h.Value.Id == id) return h.Key;
            return type == Robot && id >= 1 && id <= Robots && !held.ContainsKey((int)id) ? (int)id : 0;
        }

        // The role's lineup against the rival's: a role's lineup heroes, or a robot's figure at its level.
        static Dictionary<string, object> TopFightData(Players players, Role r, int type, long id, int fightId, int seed)
        {
            Dictionary<string, object> robot = Entry(new Dictionary<int, Role>(), (int)id);
            Role rival = null;
            foreach (Account a in players.Accounts.Values)
                if (type == 1 && a.Role != null && a.Role.Id == id) rival = a.Role;
            List<int> wave = new List<int>();
            if (rival != null)
                foreach (Cortege c in rival.Corteges)
                    if (c[cortegePropertyDef.equipOrder] > 0) wave.Add(c.TypeId);
            if (wave.Count == 0) wave.Add(Convert.ToInt32(robot["show_type"]));
            int level = rival != null ? (int)rival[RolePropertyDef.Level] : Convert.ToInt32(robot["level"]);
            return FightHandlers.FightData(r, (int)FightType.heroTopFight, fightId, seed, new[] { wave.ToArray() }, level);
        }

        // gsTopRequestFight {des_type, des_id} -> topFight {fight_data}: only a rival above the role, with the stamina a fight takes.
        static void TopFight(Session s, Dictionary<string, object> msg)
        {
            int type = int.Parse((string)msg["des_type"]);
            long id = long.Parse((string)msg["des_id"]);
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> fight = null;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                int order = OrderOf(Ranked(s.Server.Players), type, id);
                if (order == 0 || order >= r.TopOrder)
                    answer = eMsgResponseType.errorOrder;
                else if (r[RolePropertyDef.energy] < TopFightEnergy)
                    answer = eMsgResponseType.noEnoughEnergy;
                else
                {
                    r.TopFightId = FightHandlers.nextFightId++;
                    r.TopFightSeed = Random.Shared.Next(1, int.MaxValue);
                    r.TopFightDesType = type;
                    r.TopFightDesId = id;
                    fight = r.TopFight = TopFightData(s.Server.Players, r, type, id, r.TopFightId, r.TopFightSeed);
                }
            }
            Dictionary<string, object> reply = D();
            if (fight != null) reply["fight_data"] = fight;
            s.SendCommon(eMsgRequestType.eMsgRequestType_GetHeroTopFight, answer, reply);
        }

        // gsTopFightFinished {des_type, des_id, fight_id, is_win, flag} -> topFightFinished {is_win, add_reputation, add_silver_coin,
        // add_exp, up_prize, old_order, new_order}: the stamina taken; a win over a rival still above takes its order, the rival
        // (a role) the role's; both get the fight in their news.
        static void TopFightResult(Session s, Dictionary<string, object> msg)
        {
            int type = int.Parse((string)msg["des_type"]);
            long id = long.Parse((string)msg["des_id"]);
            bool win = (string)msg["is_win"] == "1";
            eMsgResponseType answer = eMsgResponseType.success;
            int reputation = 0, silver = 0, oldOrder, newOrder;
            Dictionary<string, object> cards = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (r.TopFightId == 0 || r.TopFightId.ToString() != (string)msg["fight_id"] || r.TopFightDesType != type || r.TopFightDesId != id)
                {
                    answer = eMsgResponseType.illegalParams;
                    win = false;
                }
                Dictionary<int, Role> held = Ranked(s.Server.Players);
                int order = OrderOf(held, type, id);
                oldOrder = newOrder = r.TopOrder;
                if (answer == eMsgResponseType.success)
                {
                    RolePush.AddProperty(s, r, RolePropertyDef.energy, -TopFightEnergy);
                    Dictionary<string, object> rival = Entry(held, order > 0 ? order : (int)id);
                    if (win)
                    {
                        reputation = TopWinReputation;
                        silver = TopWinSilverPerLevel * (int)r[RolePropertyDef.Level];
                        RolePush.AddProperty(s, r, RolePropertyDef.reputation, reputation);
                        RolePush.AddProperty(s, r, RolePropertyDef.silverCoin, silver);
                        cards = Cards(order > 0 ? order : (int)id, r.TopFightSeed);
                        Dictionary<string, object> card = (Dictionary<string, object>)cards["1"];
                        RolePush.Grant(s, s.Server.Players, r, (int)card["object_type"], 0, (int)card["attach_count"]);
                        if (order > 0 && order < r.TopOrder)
                        {
                            if (type == 1) held[order].TopOrder = r.TopOrder;
                            r.TopOrder = newOrder = order;
                        }
                    }
                    TopNews news = new TopNews
                    {
                        SrcId = r.Id, SrcWin = win, DesName = (string)rival["name"], DesLevel = Convert.ToInt32(rival["level"]),
                        DesShowType = Convert.ToInt32(rival["show_type"]), OldOrder = oldOrder, NewOrder = newOrder, Time = Players.Now(),
                        VideoId = r.TopFightId, DesType = type, DesId = id, Seed = r.TopFightSeed, Fight = r.TopFight,
                    };
                    r.TopNews.Insert(0, news);
                    if (type == 1 && order > 0)
                        held[order].TopNews.Insert(0, new TopNews
                        {
                            SrcId = r.Id, SrcWin = win, DesName = r.Name, DesLevel = (int)r[RolePropertyDef.Level], DesShowType = (int)r[RolePropertyDef.showType],
                            OldOrder = order, NewOrder = win ? oldOrder : order, Time = news.Time, VideoId = news.VideoId, DesType = type, DesId = id, Seed = news.Seed,
                            Fight = news.Fight,
                        });
                }
                r.TopFightId = 0;
            }
            s.SendCommon(eMsgRequestType.eMsgRequestType_GetHeroTopFightResult, answer, new Dictionary<string, object>
            {
                { "is_win", win ? 1 : 0 }, { "add_reputation", reputation }, { "add_silver_coin", silver }, { "add_exp", 0 }, { "up_prize", 0 },
                { "old_order", oldOrder }, { "new_order", newOrder }, { "random_card_count", cards.Count > 0 ? 1 : 0 }, { "random_card_prize", cards },
            });
        }

        // A win's five cards (the first is the one picked): the silver and gold of the rival order's prize row, a tenth each, in
        // an order drawn from the fight's seed.
        static Dictionary<string, object> Cards(int order, int seed)
        {
            List<Dictionary<string, object>> prizes = new List<Dictionary<string, object>>();
            foreach (JsonElement row in Config.Json("hero_top_order_prize").EnumerateArray())
                if (row.GetProperty("begin_order").GetInt32() <= order && row.GetProperty("end_order").GetInt32() >= order)
                    foreach (JsonElement p in row.GetProperty("prize_list").EnumerateArray())
                    {
                        int type = p.GetProperty("object_type").GetInt32();
                        if (type == (int)ObjectType.silverCoin || type == (int)ObjectType.goldCoin)
                            prizes.Add(new Dictionary<string, object> { { "object_type", type }, { "attach_type", 0 }, { "attach_count", p.GetProperty("attach_count").GetInt32() / 10 } });
                    }
            Dictionary<string, object> cards = D();
            Random draw = new Random(seed);
            for (int i = 1; i <= 5 && prizes.Count > 0; i++)
                cards[i.ToString()] = prizes[draw.Next(prizes.Count)];
            return cards;
        }

        // gsTopQueryReplay {replay_id} -> topFightVideo, then the fight again (eMsgEventID_FightData) as its news record kept it.
        static void Replay(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> fight = null;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                TopNews n = r.TopNews.Find(x => x.VideoId.ToString() == (string)msg["replay_id"]);
                Account src = null;
                foreach (Account a in s.Server.Players.Accounts.Values)
                    if (n != null && a.Role != null && a.Role.Id == n.SrcId) src = a;
                if (n != null && n.Fight != null)
                    fight = FightHandlers.Kept(n.Fight);
                else if (src != null)
                    fight = TopFightData(s.Server.Players, src.Role, n.DesType, n.DesId, (int)n.VideoId, n.Seed);
            }
            s.SendCommon(eMsgRequestType.eMsgRequestType_GetHeroTopFightVideo, fight == null ? eMsgResponseType.illegalParams : eMsgResponseType.success, D());
            if (fight != null)
                s.Send(eMsgEventID.eMsgEventID_FightData, fight);
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        static Dictionary<int, Role> Ranked(Players players)
        {
            Dictionary<int, Role> held = new Dictionary<int, Role>();
            foreach (Account a in players.Accounts.Values)
                if (a.Role != null && a.Role.TopOrder > 0)
                    held[a.Role.TopOrder] = a.Role;
            return held;
        }

        // The holder of an order as the screens show it: id, type (1 role, 2 robot), name, level, show_type, order...
        static Dictionary<string, object> Entry(Dictionary<int, Role> held, int order)
        {
            Role r;
            if (held.TryGetValue(order, out r))
                return new Dictionary<string, object>
                {
                    { "id", r.Id }, { "type", 1 }, { "name", r.Name }, { "level", r[RolePropertyDef.Level] },
                    { "show_type", r[RolePropertyDef.showType] }, { "order", order }, { "fight_capacity", r[RolePropertyDef.teamFightCapacity] },
                    { "vip_level", r[RolePropertyDef.vipLevel] }, { "cur_title_id", r[RolePropertyDef.curTitleID] },
                };
            JsonElement first = Config.Json("first_name_list"), second = Config.Json("male_second_name_list");
            int level = Math.Max(1, 60 - order * 2);
            return new Dictionary<string, object>
            {
                { "id", order }, { "type", Robot }, { "name", first[order % first.GetArrayLength()].GetString() + second[order % second.GetArrayLength()].GetString() },
                { "level", level }, { "show_type", Players.MainHeroType(order % 2) }, { "order", order }, { "fight_capacity", level * 100 },
                { "vip_level", 0 }, { "cur_title_id", 0 },
            };
        }

        // gsTopQueryShowList {flag} -> topViewList {top_list{show_list{1..}, self_order, self_fight_capacity}}: the top three,
        // then the eight orders just above the role's own (those it may challenge).
        static void ShowList(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> top = D(), show = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Dictionary<int, Role> held = Ranked(s.Server.Players);
                if (r.TopOrder == 0)
                {
                    int last = Robots;
                    foreach (int o in held.Keys) last = Math.Max(last, o);
                    r.TopOrder = last + 1;
                    held[r.TopOrder] = r;
                }
                for (int o = 1; o <= 3 && o < r.TopOrder; o++)
                    show[(show.Count + 1).ToString()] = Entry(held, o);
                for (int o = Math.Max(4, r.TopOrder - 8); o < r.TopOrder; o++)
                    show[(show.Count + 1).ToString()] = Entry(held, o);
                top["show_list"] = show;
                top["self_order"] = r.TopOrder;
                top["self_fight_capacity"] = r[RolePropertyDef.teamFightCapacity];
            }
            s.SendCommon(eMsgRequestType.eMsgRequestType_GetHeroTopList, eMsgResponseType.success, new Dictionary<string, object> { { "top_list", top } });
        }

        // gsTopQueryTop20List {flag} -> topSend20List {top_list{top_show_list{1..20}}}.
        static void Top20(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> list = D();
            lock (s.Server.Players.Lock)
            {
                Dictionary<int, Role> held = Ranked(s.Server.Players);
                for (int o = 1; o <= 20; o++)
                    list[o.ToString()] = Entry(held, o);
            }
            s.SendCommon(eMsgRequestType.eMsgRequestType_GetHeroTopTop20List, eMsgResponseType.success,
                new Dictionary<string, object> { { "top_list", new Dictionary<string, object> { { "top_show_list", list } } } });
        }

        // gsTopQueryTopRelation {flag} -> topRelation {top_relation{1..: the role's fights}}.
        static void Relation(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> news = D();
            lock (s.Server.Players.Lock)
                foreach (TopNews n in s.Account.Role.TopNews)
                    news[(news.Count + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "src_id", n.SrcId }, { "src_is_win", n.SrcWin }, { "des_name", n.DesName }, { "des_level", n.DesLevel },
                        { "des_show_type", n.DesShowType }, { "fight_time", n.Time }, { "old_order", n.OldOrder }, { "new_order", n.NewOrder },
                        { "fight_video_id", n.VideoId },
                    };
            s.SendCommon(eMsgRequestType.eMsgRequestType_GetHeroTopRelation, eMsgResponseType.success, new Dictionary<string, object> { { "top_relation", news } });
        }
    
        // The training ground's two entries a side, given again (and what was bought cleared) when the trial hall is first
        // listed on a day (ActivityHandlers), before its screen shows them.
        public static void ShachangNewDay(Session s, Role r)
        {
            long day = Players.Now() / 86400;
            if (r.ShachangDay == day)
                return;
            r.ShachangDay = day;
            RolePush.SetProperty(s, r, RolePropertyDef.shachangdianbingWuCanCount, 2);
            RolePush.SetProperty(s, r, RolePropertyDef.shachangdianbingWenCanCount, 2);
            RolePush.SetProperty(s, r, RolePropertyDef.shachangdianbingWuBuyCount, 0);
            RolePush.SetProperty(s, r, RolePropertyDef.shachangdianbingWenBuyCount, 0);
        }

        // gsShachangdianbingBuyFightCount {type: 1 wu, 2 wen} -> one more entry on that side, for the gold
        // shachangdianbing_gold_buy_fight_count asks of the next purchase; only once none are left, up to the VIP's purchases a day.
        static void ShachangBuy(Session s, Dictionary<string, object> msg)
        {
            bool wu = Convert.ToInt32(msg["type"]) == 1;
            RolePropertyDef can = wu ? RolePropertyDef.shachangdianbingWuCanCount : RolePropertyDef.shachangdianbingWenCanCount;
            RolePropertyDef bought = wu ? RolePropertyDef.shachangdianbingWuBuyCount : RolePropertyDef.shachangdianbingWenBuyCount;
            eMsgResponseType answer = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                JsonElement costs = Config.Json("shachangdianbing_gold_buy_fight_count");
                int n = (int)r[bought];
                if (r[can] > 0 || n >= ItemHandlers.VipLimit(r, VipProperty.SHACHANGDIANBING_COUNT) || n >= costs.GetArrayLength())
                    answer = eMsgResponseType.noEnoughCount;
                else if (r[RolePropertyDef.goldCoin] < costs[n].GetInt32())
                    answer = eMsgResponseType.noEnoughGold;
                else
                {
                    RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -costs[n].GetInt32());
                    RolePush.AddProperty(s, r, bought, 1);
                    RolePush.AddProperty(s, r, can, 1);
                }
            }
            s.SendCommon(eMsgRequestType.eRequest_SHACHANGBUYFIGHT, answer, D());
        }

        // gsShachangdianbingFightRequest {type, level}: eRequest_SHACHANGFIGHT, refused below the difficulty's min_level or
        // with no entries left on that side; else the fight against the side's troops (a soldier type each), at the difficulty as their level.
        static void ShachangFight(Session s, Dictionary<string, object> msg)
        {
            int type = Convert.ToInt32(msg["type"]), level = Convert.ToInt32(msg["level"]);
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> fight = null;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (type < 1 || type > 2 || level < 1 || level > 3)
                    answer = eMsgResponseType.illegalParams;
                else
                {
                    int minLevel = Config.Json("shachangdianbing_config").GetProperty(type.ToString()).GetProperty("min_level")[level - 1].GetInt32();
                    if (r[RolePropertyDef.Level] < minLevel)
                        answer = eMsgResponseType.roleLessLevel;
                    else if (r[type == 1 ? RolePropertyDef.shachangdianbingWuCanCount : RolePropertyDef.shachangdianbingWenCanCount] <= 0)
                        answer = eMsgResponseType.noAttackCount;
                    else
                    {
                        r.ShachangFightId = FightHandlers.nextFightId++;
                        r.ShachangType = type;
                        r.ShachangLevel = level;
                        fight = FightHandlers.FightData(r, (int)(type == 1 ? FightType.shachangdianbingFightWu : FightType.shachangdianbingFightWen),
                            r.ShachangFightId, Random.Shared.Next(1, int.MaxValue), new[] { new[] { 300010001 + type, 300010001 + type } }, level);
                    }
                }
            }
            s.SendCommon(eMsgRequestType.eRequest_SHACHANGFIGHT, answer, D());
            if (fight != null)
                s.Send(eMsgEventID.eMsgEventID_FightData, fight);
        }

        // gsShachangdianbingFightFinished {type, fight_id, level, is_win, skill_series}: a win of the fight handed out takes an
        // entry and pays the difficulty's shachangdianbing_prize. Reply eRequest_SHACHANGFINISH {is_win, prize_list}.
        static void ShachangResult(Session s, Dictionary<string, object> msg)
        {
            bool win = Convert.ToString(msg["is_win"]) == "1";
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> prizes = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (r.ShachangFightId == 0 || r.ShachangFightId != Convert.ToInt32(msg["fight_id"]) || r.ShachangType != Convert.ToInt32(msg["type"])
                    || r.ShachangLevel != Convert.ToInt32(msg["level"]))
                {
                    answer = eMsgResponseType.illegalParams;
                    win = false;
                }
                if (win)
                {
                    RolePush.AddProperty(s, r, r.ShachangType == 1 ? RolePropertyDef.shachangdianbingWuCanCount : RolePropertyDef.shachangdianbingWenCanCount, -1);
                    foreach (JsonElement p in Config.Json("shachangdianbing_prize")[r.ShachangType - 1][r.ShachangLevel - 1].GetProperty("prize_list").EnumerateArray())
                    {
                        int o = p.GetProperty("object_type").GetInt32(), a = p.GetProperty("attach_type").GetInt32(), n = p.GetProperty("attach_count").GetInt32();
                        RolePush.Grant(s, s.Server.Players, r, o, a, n);
                        prizes[(prizes.Count + 1).ToString()] = new Dictionary<string, object> { { "object_type", o }, { "attach_type", a }, { "attach_count", n } };
                    }
                }
                r.ShachangFightId = 0;
            }
            s.SendCommon(eMsgRequestType.eRequest_SHACHANGFINISH, answer, new Dictionary<string, object> { { "is_win", win ? 1 : 0 }, { "prize_list", prizes } });
        }
    }
}
