// The minor events, as EatFoodUIHandle, EventInformer and CiDengSongJiaUI read them: the meal of buns (gsFeed: who sits at the
// table, the meal windows, the strength a meal gives, the day's champion eater) and the lantern gift (a free hero, once).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Players
    {
        // The two guests at the role's table (hero type, name); the day's most buns eaten, and by whom.
        public List<FeedGuest> FeedGuests = new List<FeedGuest> { new FeedGuest { Cortege = 110012000, Name = "Innkeeper" }, new FeedGuest { Cortege = 110012001, Name = "Traveller" } };
        public long ChampionDay;
        public int ChampionCount;
        public string Champion = string.Empty;
        // The heroes the lantern gift lets a role choose from (config_list 12).
        public List<int> FreeCorteges = new List<int>();
    }

    public class FeedGuest
    {
        public int Cortege;
        public string Name = string.Empty;
    }

    static class EventHandlers
    {
        // Meal 1 from 12:00 to 14:00, meal 2 from 18:00 to 20:00 by the server's clock (area 86's, as TimeUtil.GetServerTime);
        // a meal gives 30 strength and 1 more for every 10 buns.
        const long Zone = 8 * 3600, Day = 24 * 3600;
        static readonly long[][] Meals = { new long[] { 12 * 3600, 14 * 3600 }, new long[] { 18 * 3600, 20 * 3600 } };
        const int Strength = 30;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.gsFeed] = Feed;
            server.Events[eMsgEventID.TEAM_WC_EXEC] = FreeCortege;
        }

        // config_list 12: hero type -> 1.
        public static Dictionary<string, object> FreeCorteges(Players players)
        {
            return players.FreeCorteges.ToDictionary(t => t.ToString(), t => (object)1);
        }

        // flag: the hero chosen, given once (getFreeCortegeRecord) from the day after the role's creation.
        static void FreeCortege(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            int type = int.Parse((string)msg["flag"]);
            eMsgResponseType result = eMsgResponseType.success;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                if (!players.FreeCorteges.Contains(type)) result = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.getFreeCortegeRecord] != 0) result = eMsgResponseType.hasBeingUsed;
                else if ((Players.Now() + Zone) / Day == (r.CreateTime + Zone) / Day) result = eMsgResponseType.wrongTime;
                else
                {
                    r[RolePropertyDef.getFreeCortegeRecord] = 1;
                    RolePush.AddCortege(s, players, r, type);
                    s.SendRoleAttributes(r, RolePropertyDef.getFreeCortegeRecord);
                }
            }
            s.SendCommon(eMsgRequestType.WC_Wand_ReturnLooks, result, new Dictionary<string, object>());
        }

        // feed_count -1 asks for the table; N eats this window's meal with N buns (once a meal).
        static void Feed(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            int count = int.Parse((string)msg["feed_count"]), gain = Strength;
            long now = Players.Now(), second = (now + Zone) % Day;
            int meal = Array.FindIndex(Meals, m => second >= m[0] && second <= m[1]) + 1;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            Dictionary<string, object> data;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                if (r.FeedDay != now / Day)
                {
                    r.Feeds.Clear();
                    r.FeedDay = now / Day;
                }
                if (count >= 0 && meal == 0) result = eMsgResponseType.wrongTime;
                else if (count >= 0 && r.Feeds.Contains(meal)) result = eMsgResponseType.outofLimit;
                else if (count >= 0)
                {
                    r.Feeds.Add(meal);
                    gain = Strength + count / 10;
                    r[RolePropertyDef.strength] += gain;
                    props.Add(RolePropertyDef.strength);
                    if (players.ChampionDay != now / Day || count > players.ChampionCount)
                    {
                        players.ChampionDay = now / Day;
                        players.ChampionCount = count;
                        players.Champion = r.Name;
                    }
                }
                Dictionary<string, object> partners = new Dictionary<string, object>
                {
                    { "1", new Dictionary<string, object> { { "cortege", r.Corteges[0][cortegePropertyDef.typeId] }, { "name", r.Name } } },
                };
                foreach (FeedGuest g in players.FeedGuests.Take(2))
                    partners[(partners.Count + 1).ToString()] = new Dictionary<string, object> { { "cortege", g.Cortege }, { "name", g.Name } };
                Dictionary<string, object> times = new Dictionary<string, object>(), feeds = new Dictionary<string, object>();
                for (int i = 0; i < Meals.Length; i++)
                    times[(i + 1).ToString()] = new Dictionary<string, object> { { "begin_seconds", Meals[i][0] }, { "end_seconds", Meals[i][1] } };
                foreach (int m in r.Feeds)
                    feeds[m.ToString()] = 1;
                data = new Dictionary<string, object>
                {
                    { "feed_partners", partners }, { "feed_time", times }, { "strength", gain },
                    { "feed_data", new Dictionary<string, object> { { "feed_list", feeds } } },
                };
                if (players.ChampionDay == now / Day)
                    data["feed_champion"] = new Dictionary<string, object> { { "count", players.ChampionCount }, { "name", players.Champion } };
            }
            if (props.Count > 0) s.SendRoleAttributes(s.Account.Role, props.ToArray());
            s.SendCommon(eMsgRequestType.eMRT_FEED_EAT, result, new Dictionary<string, object> { { "result_data", data } });
        }
    }
}
