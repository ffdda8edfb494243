// Login-day prizes and the tasks screens as LoginPrizeUI, MeiriUIHandle and QuestUIHandle read them; the tasks' prizes come
// from the client's json configs (daily_task_prize, weekly_prize, task_system_config_data).
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public partial class Players
    {
        // Login-day prizes: day 1..n (index 0..n-1) -> its prizes (config_list 13).
        public List<List<Prize>> LoginPrizes = new List<List<Prize>>();
    }

    public static class TaskHandlers
    {
        public static void Register(Server server)
        {
            server.Events[eMsgEventID.player_login_reward_req] = TakeLoginPrize;
            server.Events[eMsgEventID.enMsgType_MeiriEQ_Get_Prize] = TakeDaily;
            server.Events[eMsgEventID.enMsgType_MeiriRQ_Get_Weekiy] = TakeWeekly;
            server.Events[eMsgEventID.TaskAward] = TakeMainCourse;
        }

        // Gives a config row's prize_list; returns it as prize_list{n: prize}.
        static Dictionary<string, object> Give(Players players, Role r, JsonElement row, HashSet<RolePropertyDef> props, List<BagItem> items)
        {
            Dictionary<string, object> given = new Dictionary<string, object>();
            foreach (JsonElement e in row.GetProperty("prize_list").EnumerateArray())
            {
                Prize p = new Prize { Type = (int)HeroConfig.Number(e, "object_type"), Attach = (int)HeroConfig.Number(e, "attach_type"), Count = HeroConfig.Number(e, "attach_count") };
                ActivityHandlers.Grant(players, r, p, props, items);
                given[(given.Count + 1).ToString()] = ActivityHandlers.PrizeData(p);
            }
            return given;
        }

        // Weekly tier (1..4): 3 taken, 2 the week's activeness reaches weekly_prize's, else 1.
        public static int WeeklyStatus(Role r, int tier)
        {
            int taken;
            if (r.WeeklyPrizes.TryGetValue(tier, out taken) && taken == 3) return 3;
            return r.Activeness >= HeroConfig.Number(HeroConfig.Json("weekly_prize")[tier - 1], "activeness") ? 2 : 1;
        }

        // type n takes daily task n's prize (daily_task_prize row n) once it is done (status 2), adding its activeness.
        static void TakeDaily(Session s, Dictionary<string, object> msg)
        {
            int type = int.Parse((string)msg["type"]);
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                TaskLine t;
                if (!r.DailyTasks.TryGetValue(type, out t) || t.Status != 2) result = eMsgResponseType.noPrecondition;
                else
                {
                    JsonElement row = HeroConfig.Json("daily_task_prize")[type - 1];
                    t.Status = 3;
                    r.Activeness += (int)HeroConfig.Number(row, "activeness");
                    Give(players, r, row, props, items);
                }
            }
            ActivityHandlers.Push(s, props, items);
            s.SendCommon(eMsgRequestType.enMsgType_MeiriRQ, result, new Dictionary<string, object> { { "t_type", type } });
        }

        static void TakeWeekly(Session s, Dictionary<string, object> msg)
        {
            int type = int.Parse((string)msg["type"]);
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                if (type < 1 || type > 4 || WeeklyStatus(r, type) != 2) result = eMsgResponseType.noPrecondition;
                else
                {
                    r.WeeklyPrizes[type] = 3;
                    Give(players, r, HeroConfig.Json("weekly_prize")[type - 1], props, items);
                }
            }
            ActivityHandlers.Push(s, props, items);
            s.SendCommon(eMsgRequestType.enMsgType_MeiriRQ_Weekiy, result, new Dictionary<string, object> { { "t_type", type } });
        }

        // A done step of a task line (task_system_config_data) gives its prizes; the line goes on to its next step, or ends ("0").
        static void TakeMainCourse(Session s, Dictionary<string, object> msg)
        {
            int line = int.Parse((string)msg["line_type"]), step = int.Parse((string)msg["step"]);
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            Dictionary<string, object> prizes = new Dictionary<string, object>();
            object data = 0;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                TaskLine t;
                JsonElement steps;
                if (!r.TaskLines.TryGetValue(line, out t) || t.CurStep != step || !t.IsDone
                    || !HeroConfig.Json("task_system_config_data").TryGetProperty(line.ToString(), out steps)) result = eMsgResponseType.noPrecondition;
                else
                {
                    prizes = Give(players, r, steps[step - 1], props, items);
                    if (step < steps.GetArrayLength()) r.TaskLines[line] = t = new TaskLine { CurStep = step + 1 };
                    else r.TaskLines.Remove(line);
                }
                if (r.TaskLines.TryGetValue(line, out t)) data = new Dictionary<string, object> { { "cur_step", t.CurStep }, { "is_done", t.IsDone ? 1 : 0 } };
            }
            ActivityHandlers.Push(s, props, items);
            s.SendCommon(eMsgRequestType.ReqQuestReward, result, new Dictionary<string, object> { { "line_type", line }, { "line_data", data }, { "prize_list", prizes } });
        }

        // A tollgate won does each line's current step of event_type 1 (its go-to is the tollgate screen) the role has the
        // min_level for; the client is told each (mainCourseComplete {line_type, step}: QuestUIHandle.MainCourseComplete).
        public static void TollgateWon(Session s)
        {
            List<int[]> done = new List<int[]>();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                foreach (KeyValuePair<int, TaskLine> t in r.TaskLines)
                {
                    JsonElement steps;
                    if (t.Value.IsDone || !HeroConfig.Json("task_system_config_data").TryGetProperty(t.Key.ToString(), out steps)) continue;
                    JsonElement step = steps[t.Value.CurStep - 1];
                    if (HeroConfig.Number(step, "event_type") != 1 || r[RolePropertyDef.Level] < HeroConfig.Number(step, "min_level")) continue;
                    t.Value.IsDone = true;
                    done.Add(new[] { t.Key, t.Value.CurStep });
                }
            }
            foreach (int[] d in done)
                s.SendCommon(eMsgRequestType.eMsgRequestType_MainCourseComplete, eMsgResponseType.success, new Dictionary<string, object> { { "line_type", d[0] }, { "step", d[1] } });
        }

        // config_list 13 (GameData.ServiceData[13]): {day: {n: prize}}.
        public static Dictionary<string, object> LoginPrizeData(Players players)
        {
            Dictionary<string, object> days = new Dictionary<string, object>();
            for (int i = 0; i < players.LoginPrizes.Count; i++)
            {
                Dictionary<string, object> day = new Dictionary<string, object>();
                foreach (Prize p in players.LoginPrizes[i])
                    day[(day.Count + 1).ToString()] = ActivityHandlers.PrizeData(p);
                days[(i + 1).ToString()] = day;
            }
            return days;
        }

        // The first day not taken (bit `day` of loginPrizeRecord), once a server day (loginPrizeTime).
        static void TakeLoginPrize(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            Dictionary<string, object> prizes = new Dictionary<string, object>();
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                int day = 1;
                while (day <= players.LoginPrizes.Count && (r[RolePropertyDef.loginPrizeRecord] >> day & 1) == 1)
                    day++;
                if (day > players.LoginPrizes.Count) result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.loginPrizeTime] / 86400 == Players.Now() / 86400) result = eMsgResponseType.wrongTime;
                else
                {
                    r[RolePropertyDef.loginPrizeRecord] |= 1L << day;
                    r[RolePropertyDef.loginPrizeTime] = Players.Now();
                    props.Add(RolePropertyDef.loginPrizeRecord);
                    props.Add(RolePropertyDef.loginPrizeTime);
                    foreach (Prize p in players.LoginPrizes[day - 1])
                    {
                        ActivityHandlers.Grant(players, r, p, props, items);
                        prizes[(prizes.Count + 1).ToString()] = ActivityHandlers.PrizeData(p);
                    }
                }
            }
            ActivityHandlers.Push(s, props, items);
            s.SendCommon(eMsgRequestType.RequestType_TakeLoginReward, result, new Dictionary<string, object> { { "prize_list", prizes } });
        }
    }
}
