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
        // The training-ground fight handed out and not reported yet (0: none), its side and difficulty.
        public int ShachangFightId, ShachangType, ShachangLevel;
    }

    public class TopNews
    {
        public long SrcId, VideoId, Time;
        public bool SrcWin;
        public string DesName = string.Empty;
        public int DesLevel, DesShowType, OldOrder, NewOrder;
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
            server.Events[eMsgEventID.eMsg_CMShachangFight] = ShachangFight;
            server.Events[eMsgEventID.eMsg_CMShachangResult] = ShachangResult;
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
