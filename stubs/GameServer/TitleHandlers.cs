// Titles, as NameSysUIHandle reads them: each kind's highest title the role holds (the exam's passed round, the family
// guard's from the family's honour and clan_honour_prize_data), and the one the role activated (curTitleID).
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    static class TitleHandlers
    {
        public static void Register(Server server)
        {
            server.Events[eMsgEventID.eMsgUsername_Info] = Info;
            server.Events[eMsgEventID.eMsgUseTitle] = Use;
        }

        // NameSysType 1 the exam, 2 the family guard, 3 the seven heroes' war (none); 0: no title of that kind.
        static long[] Held(Players players, Role r)
        {
            long guard = 0;
            Clan c = FamilyHandlers.ClanOf(players, r.ClanId);
            foreach (JsonElement row in RolePush.ConfigJson("clan_honour_prize_data").EnumerateArray())
                if (c != null && c.GuardHonour >= row.GetProperty("honour").GetInt64()) guard = row.GetProperty("title_id").GetInt64();
            return new long[] { r.ExamTitle, guard, 0 };
        }

        // eMsgUsername_Info {flag}: title_list{type: {max_title_id, left_time}}, cur_title.
        static void Info(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            long cur;
            lock (s.Server.Players.Lock)
            {
                long[] held = Held(s.Server.Players, s.Account.Role);
                for (int i = 0; i < held.Length; i++)
                    list[(i + 1).ToString()] = new Dictionary<string, object> { { "max_title_id", held[i] }, { "left_time", 0 } };
                cur = s.Account.Role[RolePropertyDef.curTitleID];
            }
            s.SendCommon(eMsgRequestType.eMsgType_Username_Info, eMsgResponseType.success, new Dictionary<string, object> { { "title_list", list }, { "cur_title", cur } });
        }

        // eMsgUseTitle {title_id}: a title the role holds becomes its activated one.
        static void Use(Session s, Dictionary<string, object> msg)
        {
            long id = long.Parse((string)msg["title_id"]);
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (id == 0 || System.Array.IndexOf(Held(s.Server.Players, r), id) < 0)
                    result = eMsgResponseType.illegalParams;
                else
                    RolePush.SetProperty(s, r, RolePropertyDef.curTitleID, id);
            }
            s.SendCommon(eMsgRequestType.eMsgUseTitleResultReturn, result, new Dictionary<string, object>());
        }
    }
}
