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
    }
}
