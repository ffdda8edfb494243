// Families (clans), as FamilySwitch, FamilyJoin*, OneFamilyInfoUIHandle and GameData.RecvClan* read them: the server's
// families (members are other accounts' roles), each role's applications, the pushes on opening the family.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Clan
    {
        public long Id;
        public string Name = string.Empty, Bulletin = string.Empty;
        public int Icon, Level = 1, Exp;
        public List<ClanMember> Members = new List<ClanMember>();
        public List<long> Applicants = new List<long>();
        public List<ClanEvent> Events = new List<ClanEvent>();
    }

    public class ClanMember
    {
        // rank: 4 leader, 3 deputy, 2 elder, 1 member (ManageUIHandle, OneMemberInfoUIHandle).
        public long RoleId;
        public int Rank = 1;
        public long TotalContribution, TodayContribution;
    }

    public class ClanEvent
    {
        public int Type;
        public long Time;
        public string Params = string.Empty;
    }

    public partial class Players
    {
        public List<Clan> Clans = new List<Clan>();
        public long NextClanId = 1;
    }

    public partial class Role
    {
        public long ClanId;
        public List<long> ClanApplies = new List<long>();
    }

    public static class FamilyHandlers
    {
        // FamilyJoinCreate.NeedGold; member and application limits.
        public const int CreateGold = 500, MaxMembers = 30, MaxApplies = 3;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.E_MSG_REQUEST_GET_MY_FAMILY] = GetMyClan;
            server.Events[eMsgEventID.eCMRequestCreateClan] = Create;
            server.Events[eMsgEventID.E_MSG_REQUEST_CLAN_APPLY] = Apply;
            server.Events[eMsgEventID.E_MSG_REQUEST_CANCEL_CLAN_APPLY] = CancelApply;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        public static Clan ClanOf(Players players, long id)
        {
            return players.Clans.Find(c => c.Id == id);
        }

        static string LeaderName(Players players, Clan c)
        {
            ClanMember m = c.Members.Find(x => x.Rank == 4);
            Role r = m == null ? null : SocialHandlers.FindRole(players, m.RoleId);
            return r == null ? string.Empty : r.Name;
        }

        // gsGetMyClanData {flag}: in a family, its data is pushed and the answer names it; else the family list and the
        // role's applications.
        static void GetMyClan(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> reply = D();
            lock (s.Server.Players.Lock)
            {
                Players players = s.Server.Players;
                Role r = s.Account.Role;
                Clan c = ClanOf(players, r.ClanId);
                if (c != null)
                {
                    PushClan(s, players, c, r);
                    reply["clan_id"] = c.Id;
                }
                else
                {
                    Dictionary<string, object> list = D(), applies = D();
                    foreach (Clan x in players.Clans)
                        list[(list.Count + 1).ToString()] = new Dictionary<string, object>
                        {
                            { "clan_id", x.Id }, { "name", x.Name }, { "icon", x.Icon }, { "level", x.Level }, { "member_count", x.Members.Count },
                            { "member_max_count", MaxMembers }, { "left_application_count", MaxApplies - r.ClanApplies.Count }, { "leader_name", LeaderName(players, x) },
                        };
                    foreach (long id in r.ClanApplies)
                        applies[(applies.Count + 1).ToString()] = id;
                    s.Send(eMsgEventID.eMsgEventID_NoticeClanInfoList, new Dictionary<string, object> { { "clan_list", list } });
                    reply["m_clan_apply_list"] = applies;
                }
            }
            s.SendCommon(eMsgRequestType.E_MSG_REQUEST_GET_MY_FAMILY, eMsgResponseType.success, reply);
        }

        // The family's data as GameData.RecvClan* reads it: details, members, applications, events, the role's own part.
        public static void PushClan(Session s, Players players, Clan c, Role r)
        {
            ClanMember me = c.Members.Find(m => m.RoleId == r.Id);
            s.Send(eMsgEventID.eMsgEventID_NoticeClanInfo, new Dictionary<string, object>
            {
                { "clan_id", c.Id }, { "name", c.Name }, { "icon", c.Icon }, { "level", c.Level }, { "member_count", c.Members.Count },
                { "member_max_count", MaxMembers }, { "leader_name", LeaderName(players, c) }, { "bulletin", c.Bulletin }, { "need_exp", NeedExp(c.Level) },
                { "cur_exp", c.Exp }, { "construct_progress", 0 }, { "construct_count", 0 }, { "is_boss_dead", false }, { "limited_shop_opened", false },
            });
            Dictionary<string, object> members = D(), applications = D(), events = D();
            foreach (ClanMember m in c.Members)
            {
                Role mr = SocialHandlers.FindRole(players, m.RoleId);
                Dictionary<string, object> row = Person(mr);
                row["rank"] = m.Rank;
                row["total_contribution"] = m.TotalContribution;
                row["today_contribution"] = m.TodayContribution;
                row["offline_time"] = 0;
                members[(members.Count + 1).ToString()] = row;
            }
            foreach (long id in c.Applicants)
                applications[(applications.Count + 1).ToString()] = Person(SocialHandlers.FindRole(players, id));
            foreach (ClanEvent e in c.Events)
                events[(events.Count + 1).ToString()] = new Dictionary<string, object> { { "event_type", e.Type }, { "add_time", e.Time }, { "param_list", e.Params } };
            s.Send(eMsgEventID.eMsgEventID_NoticeClanMemberList, new Dictionary<string, object> { { "member_list", members } });
            s.Send(eMsgEventID.eMsgEventID_NoticeClanApplyList, new Dictionary<string, object> { { "application_list", applications } });
            s.Send(eMsgEventID.eMsgEventID_NoticeClanEventList, new Dictionary<string, object> { { "event_list", events } });
            s.Send(eMsgEventID.eMsgEventID_NoticeClanRoleInfo, new Dictionary<string, object>
            {
                { "rank", me.Rank }, { "praise_back_count", 0 }, { "total_contribution", me.TotalContribution }, { "today_contribution", me.TodayContribution },
                { "praise_other_count", 0 }, { "construct_count", 0 }, { "get_boss_prize_flag", false }, { "get_boss_construction_flag", false },
                { "construct_prize_record", string.Empty }, { "praise_other_list", string.Empty }, { "praised_list", D() },
            });
        }

        static Dictionary<string, object> Person(Role r)
        {
            return new Dictionary<string, object>
            {
                { "role_id", r.Id }, { "name", r.Name }, { "power", r[RolePropertyDef.teamFightCapacity] }, { "level", r[RolePropertyDef.Level] },
                { "vip_level", r[RolePropertyDef.vipLevel] }, { "show_type", r[RolePropertyDef.showType] },
            };
        }

        // Experience to the next family level.
        public static int NeedExp(int level)
        {
            return level * 1000;
        }

        // eCMRequestCreateClan {name, bulletin, icon}: costs the gold; the name is the server's only one; the role leads it
        // and gets its data.
        static void Create(Session s, Dictionary<string, object> msg)
        {
            string name = (string)msg["name"];
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Players players = s.Server.Players;
                Role r = s.Account.Role;
                if (r.ClanId != 0 || name.Length == 0)
                    result = eMsgResponseType.illegalParams;
                else if (players.Clans.Exists(c => c.Name == name))
                    result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.goldCoin] < CreateGold)
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -CreateGold);
                    Clan c = new Clan { Id = players.NextClanId++, Name = name, Bulletin = (string)msg["bulletin"], Icon = int.Parse((string)msg["icon"]) };
                    c.Members.Add(new ClanMember { RoleId = r.Id, Rank = 4 });
                    players.Clans.Add(c);
                    Join(players, r, c);
                    PushClan(s, players, c, r);
                }
            }
            s.SendCommon(eMsgRequestType.eRequest_Create_Clan, result, D());
        }

        // A role joins: its applications everywhere are dropped.
        public static void Join(Players players, Role r, Clan c)
        {
            r.ClanId = c.Id;
            foreach (long id in r.ClanApplies)
            {
                Clan other = ClanOf(players, id);
                if (other != null) other.Applicants.Remove(r.Id);
            }
            r.ClanApplies.Clear();
        }

        // E_MSG_REQUEST_CLAN_APPLY {clan_id}: the application waits on the family's list.
        static void Apply(Session s, Dictionary<string, object> msg)
        {
            long id = long.Parse((string)msg["clan_id"]);
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = ClanOf(s.Server.Players, id);
                if (c == null || r.ClanId != 0 || r.ClanApplies.Contains(id))
                    result = eMsgResponseType.illegalParams;
                else if (r.ClanApplies.Count >= MaxApplies || c.Members.Count >= MaxMembers)
                    result = eMsgResponseType.outofLimit;
                else
                {
                    r.ClanApplies.Add(id);
                    c.Applicants.Add(r.Id);
                }
            }
            s.SendCommon(eMsgRequestType.eRequest_Clan_Application, result, new Dictionary<string, object> { { "clan_id", id } });
        }

        static void CancelApply(Session s, Dictionary<string, object> msg)
        {
            long id = long.Parse((string)msg["clan_id"]);
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = ClanOf(s.Server.Players, id);
                if (c == null || !r.ClanApplies.Remove(id))
                    result = eMsgResponseType.illegalParams;
                else
                    c.Applicants.Remove(r.Id);
            }
            s.SendCommon(eMsgRequestType.eRequest_Clan_Application_Cancle, result, new Dictionary<string, object> { { "clan_id", id } });
        }
    }
}
