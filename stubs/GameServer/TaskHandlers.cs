// Login-day prizes and the tasks screens as LoginPrizeUI, MeiriUIHandle and QuestUIHandle read them.
using System.Collections.Generic;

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
