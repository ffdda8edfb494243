// Families (clans), as FamilySwitch, FamilyJoin*, OneFamilyInfoUIHandle and GameData.RecvClan* read them: the server's
// families (members are other accounts' roles), each role's applications, the pushes on opening the family.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public partial class Clan
    {
        public long Id;
        public string Name = string.Empty, Bulletin = string.Empty;
        public int Icon, Level = 1, Exp;
        public List<ClanMember> Members = new List<ClanMember>();
        public List<long> Applicants = new List<long>();
        public List<ClanEvent> Events = new List<ClanEvent>();
        // The boss round: its difficulty, the next round's, the highest passed; each boss's HP left (-1: full).
        public int BossDifficulty = 1, BossNextDifficulty = 1, BossMaxDifficulty = 1;
        public long[] BossHp = { -1, -1, -1, -1 };
        // Worship (construction): the progress the members' worships made, and how many were made.
        public int ConstructProgress, ConstructCount;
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
        public int ClanBossAttacks, ClanBossBuys;
        // Members praised today; who praised this role (GameData.RecvClanPlayerData's praised_list); praises returned today.
        public List<long> ClanPraiseOthers = new List<long>();
        public List<ClanPraise> ClanPraisedBy = new List<ClanPraise>();
        public int ClanPraiseBacks;
        // Worships made; construction chests (levels from 1) taken.
        public int ClanConstructs;
        public List<int> ClanConstructPrizes = new List<int>();
    }

    public class ClanPraise
    {
        public long RoleId, Time;
        public bool Back;
    }

    public static class FamilyHandlers
    {
        // FamilyJoinCreate.NeedGold; member and application limits.
        public const int CreateGold = 500, MaxMembers = 30, MaxApplies = 3, PraisesADay = 5, PraiseBacksADay = 5, ConstructsADay = 1;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.E_MSG_REQUEST_GET_MY_FAMILY] = GetMyClan;
            server.Events[eMsgEventID.eCMRequestCreateClan] = Create;
            server.Events[eMsgEventID.E_MSG_REQUEST_CLAN_APPLY] = Apply;
            server.Events[eMsgEventID.E_MSG_REQUEST_CANCEL_CLAN_APPLY] = CancelApply;
            server.Events[eMsgEventID.FamilyGetBossData] = GetBossData;
            server.Events[eMsgEventID.COMMON_CMD_1980] = SetBossDifficulty;
            server.Events[eMsgEventID.BuyBossAttackCount] = BuyBossAttackCount;
            server.Events[eMsgEventID.eCMGetWholeClanData] = GetWholeClan;
            server.Events[eMsgEventID.gsClanPraiseOther] = PraiseOther;
            server.Events[eMsgEventID.eConstructHandel] = Construct;
            server.Events[eMsgEventID.eConstructPirzeHandel] = ConstructPrize;
            server.Events[eMsgEventID.MSG_EVENT_FAMILY_REPLY_HUI_ZAN] = PraiseBack;
            server.Events[eMsgEventID.E_MSG_REQUEST_FAMILY_REPLAY] = PraiseBack;
            server.Events[eMsgEventID.E_MSG_REQUEST_CLAN_APPLY_ANSWER] = (s, msg) => Manage(s, msg, eMsgRequestType.clanDealWithApplication);
            server.Events[eMsgEventID.E_MSG_REQUEST_CLAN_KICK_OUT] = (s, msg) => Manage(s, msg, eMsgRequestType.clanKickMember);
            server.Events[eMsgEventID.E_MSG_REQUEST_CLAN_MEMBER_RANKING_RDIT] = (s, msg) => Manage(s, msg, eMsgRequestType.clanChangeRank);
            server.Events[eMsgEventID.E_MSG_REQUEST_PASS_CLANLEADER_POS] = (s, msg) => Manage(s, msg, eMsgRequestType.clanAbdicateLeader);
            server.Events[eMsgEventID.gsClanResignManager] = (s, msg) => Manage(s, msg, eMsgRequestType.clanResignManager);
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
                PushClanList(s, players, r);
                if (c != null)
                {
                    PushClan(s, players, c, r);
                    reply["clan_id"] = c.Id;
                }
                else
                {
                    Dictionary<string, object> applies = D();
                    foreach (long id in r.ClanApplies)
                        applies[(applies.Count + 1).ToString()] = id;
                    reply["m_clan_apply_list"] = applies;
                }
            }
            s.SendCommon(eMsgRequestType.E_MSG_REQUEST_GET_MY_FAMILY, eMsgResponseType.success, reply);
        }

        // eMsgEventID_NoticeClanInfoList: the server's families, highest level (then exp) first, as the join screen and
        // the family home's ranking (FamilyRankUIHandle) read GameData.RecvClanList's FamilyList.
        static void PushClanList(Session s, Players players, Role r)
        {
            Dictionary<string, object> list = D();
            List<Clan> ranked = new List<Clan>(players.Clans);
            ranked.Sort((a, b) => a.Level != b.Level ? b.Level.CompareTo(a.Level) : b.Exp.CompareTo(a.Exp));
            foreach (Clan x in ranked)
                list[(list.Count + 1).ToString()] = new Dictionary<string, object>
                {
                    { "clan_id", x.Id }, { "name", x.Name }, { "icon", x.Icon }, { "level", x.Level }, { "member_count", x.Members.Count },
                    { "member_max_count", MaxMembers }, { "left_application_count", MaxApplies - r.ClanApplies.Count }, { "leader_name", LeaderName(players, x) },
                };
            s.Send(eMsgEventID.eMsgEventID_NoticeClanInfoList, new Dictionary<string, object> { { "clan_list", list } });
        }

        // The family's data as GameData.RecvClan* reads it: details, members, applications, events, the role's own part.
        public static void PushClan(Session s, Players players, Clan c, Role r)
        {
            ClanMember me = c.Members.Find(m => m.RoleId == r.Id);
            PushClanInfo(s, players, c);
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
            Dictionary<string, object> praised = D();
            foreach (ClanPraise p in r.ClanPraisedBy)
                praised[(praised.Count + 1).ToString()] = new Dictionary<string, object> { { "role_id", p.RoleId }, { "is_praise_back", p.Back }, { "time", p.Time } };
            s.Send(eMsgEventID.eMsgEventID_NoticeClanRoleInfo, new Dictionary<string, object>
            {
                { "rank", me.Rank }, { "praise_back_count", PraiseBacksADay - r.ClanPraiseBacks }, { "total_contribution", me.TotalContribution }, { "today_contribution", me.TodayContribution },
                { "praise_other_count", PraisesADay - r.ClanPraiseOthers.Count }, { "construct_count", ConstructsADay - r.ClanConstructs }, { "get_boss_prize_flag", c.BossCards.Exists(x => x.Owner == r.Id) },
                { "get_boss_construction_flag", false }, { "construct_prize_record", string.Join(",", r.ClanConstructPrizes) }, { "praise_other_list", string.Join(",", r.ClanPraiseOthers) },
                { "praised_list", praised },
            });
            FamilyShopHandlers.PushRecord(s, r);
        }

        // eMsgEventID_NoticeClanInfo: the family's details (GameData.RecvClanDetailData).
        static void PushClanInfo(Session s, Players players, Clan c)
        {
            s.Send(eMsgEventID.eMsgEventID_NoticeClanInfo, new Dictionary<string, object>
            {
                { "clan_id", c.Id }, { "name", c.Name }, { "icon", c.Icon }, { "level", c.Level }, { "member_count", c.Members.Count },
                { "member_max_count", MaxMembers }, { "leader_name", LeaderName(players, c) }, { "bulletin", c.Bulletin }, { "need_exp", NeedExp(c.Level) },
                { "cur_exp", c.Exp }, { "construct_progress", c.ConstructProgress }, { "construct_count", c.ConstructCount }, { "is_boss_dead", Array.TrueForAll(c.BossHp, h => h == 0) }, { "limited_shop_opened", FamilyShopHandlers.LimitedOpen(c) },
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
                    PushClanList(s, players, r);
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

        // A boss's full HP at a difficulty; attacks a day, and FamilyBossUI.NeedGoldDic's price of each day's purchase.
        public static long BossInitHp(int difficulty)
        {
            return 100000L * difficulty;
        }

        public const int BossAttacks = 3;
        static readonly int[] buyGold = { 25, 50, 100 };

        // FamilyGetBossData {flag}: the round as FamilyBossUI.RecvGetBossData reads it (response_type as a string).
        static void GetBossData(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> reply = D();
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = ClanOf(s.Server.Players, r.ClanId);
                if (c == null)
                    result = eMsgResponseType.illegalParams;
                else
                {
                    Dictionary<string, object> hp = D(), tops = D(), serverTops = D();
                    long init = BossInitHp(c.BossDifficulty), left = 0;
                    foreach (long h in c.BossHp)
                    {
                        long cur = h < 0 ? init : h;
                        left += cur;
                        hp[(hp.Count + 1).ToString()] = new Dictionary<string, object> { { "cur_hp", cur }, { "init_hp", init } };
                        tops[hp.Count.ToString()] = FamilyBossHandlers.Tops(s.Server.Players, c, hp.Count, false);
                        serverTops[hp.Count.ToString()] = FamilyBossHandlers.Tops(s.Server.Players, c, hp.Count, true);
                    }
                    reply["boss_data"] = new Dictionary<string, object>
                    {
                        { "left_time", (long)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds }, { "cur_difficulty", c.BossDifficulty },
                        { "next_difficulty", c.BossNextDifficulty }, { "max_difficulty", c.BossMaxDifficulty }, { "total_hp", (float)left / (init * c.BossHp.Length) },
                        { "left_attack_count", BossAttacks + r.ClanBossBuys - r.ClanBossAttacks }, { "is_get_boss_prize", c.BossCards.Exists(x => x.Owner == r.Id) },
                        { "is_get_construction", false }, { "buy_attack_count", r.ClanBossBuys },
                    };
                    reply["boss_hp"] = hp;
                    reply["top_list"] = tops;
                    reply["server_top_list"] = serverTops;
                }
            }
            reply["response_type"] = ((int)result).ToString();
            s.SendCommon(eMsgRequestType.FamilyGetBossData, result, reply);
        }

        // COMMON_CMD_1980 {difficulty}: a leader or deputy sets the next round's, up to the highest passed.
        static void SetBossDifficulty(Session s, Dictionary<string, object> msg)
        {
            int difficulty = int.Parse((string)msg["difficulty"]);
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = ClanOf(s.Server.Players, r.ClanId);
                ClanMember me = c == null ? null : c.Members.Find(m => m.RoleId == r.Id);
                if (me == null || me.Rank < 3 || difficulty < 1 || difficulty > c.BossMaxDifficulty)
                    result = eMsgResponseType.illegalParams;
                else
                    c.BossNextDifficulty = difficulty;
            }
            s.SendCommon(eMsgRequestType.FamilySetBossDifficulty, result, D());
        }

        // BuyBossAttackCount {flag}: one more attack today for gold, as many times as the VIP level allows.
        static void BuyBossAttackCount(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (r.ClanId == 0 || r.ClanBossBuys >= Math.Min(buyGold.Length, ItemHandlers.VipLimit(r, VipProperty.buyClanBossAttackCount)))
                    result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.goldCoin] < buyGold[r.ClanBossBuys])
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -buyGold[r.ClanBossBuys]);
                    r.ClanBossBuys++;
                }
            }
            s.SendCommon(eMsgRequestType.FamilyBuyBossAttackCount, result, D());
        }
    
        // eCMGetWholeClanData {flag}: the family's data again, then FamilyHomeUI.RecvGetWholeClanData opens the hall.
        static void GetWholeClan(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = ClanOf(s.Server.Players, r.ClanId);
                if (c == null)
                    result = eMsgResponseType.illegalParams;
                else
                    PushClan(s, s.Server.Players, c, r);
            }
            s.SendCommon(eMsgRequestType.eCMRequestAppGetWholeClanData, result, new Dictionary<string, object> { { "response_type", ((int)result).ToString() } });
        }

        // gsClanPraiseOther {target_id}: a member praises another once a day, up to PraisesADay; the praised one can praise back.
        static void PraiseOther(Session s, Dictionary<string, object> msg)
        {
            long target = long.Parse((string)msg["target_id"]);
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Players players = s.Server.Players;
                Role r = s.Account.Role;
                Clan c = ClanOf(players, r.ClanId);
                Role t = SocialHandlers.FindRole(players, target);
                if (c == null || t == null || t.Id == r.Id || t.ClanId != c.Id || r.ClanPraiseOthers.Contains(target))
                    result = eMsgResponseType.illegalParams;
                else if (r.ClanPraiseOthers.Count >= PraisesADay)
                    result = eMsgResponseType.outofLimit;
                else
                {
                    r.ClanPraiseOthers.Add(target);
                    t.ClanPraisedBy.Add(new ClanPraise { RoleId = r.Id, Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
                    PushClan(s, players, c, r);
                }
            }
            s.SendCommon(eMsgRequestType.clanPraiseOther, result, new Dictionary<string, object> { { "target_id", target } });
        }

        // eConstructHandel {type}: a worship of clan_construct_config's row type-1 for its silver (or else gold): the family
        // gets its progress and exp, the member its contribution (its totals and the role's constribution, which the shops
        // spend); the family's details are pushed before the answer.
        static void Construct(Session s, Dictionary<string, object> msg)
        {
            int type = int.Parse((string)msg["type"]);
            JsonElement rows = RolePush.ConfigJson("clan_construct_config");
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = ClanOf(s.Server.Players, r.ClanId);
                bool known = c != null && type >= 1 && type <= rows.GetArrayLength();
                JsonElement row = known ? rows[type - 1] : default(JsonElement);
                int silver = known ? row.GetProperty("silver_coin").GetInt32() : 0;
                int gold = known && silver == 0 ? row.GetProperty("gold_coin").GetInt32() : 0;
                if (!known)
                    result = eMsgResponseType.illegalParams;
                else if (r.ClanConstructs >= ConstructsADay)
                    result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.silverCoin] < silver)
                    result = eMsgResponseType.noEnoughSilver;
                else if (r[RolePropertyDef.goldCoin] < gold)
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    if (silver != 0) RolePush.AddProperty(s, r, RolePropertyDef.silverCoin, -silver);
                    else RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -gold);
                    r.ClanConstructs++;
                    c.ConstructCount++;
                    c.ConstructProgress += row.GetProperty("construct_progress").GetInt32();
                    for (c.Exp += row.GetProperty("clan_exp").GetInt32(); c.Exp >= NeedExp(c.Level); c.Level++)
                        c.Exp -= NeedExp(c.Level);
                    ClanMember me = c.Members.Find(m => m.RoleId == r.Id);
                    int contribution = row.GetProperty("personal_contribution").GetInt32();
                    me.TotalContribution += contribution;
                    me.TodayContribution += contribution;
                    RolePush.AddProperty(s, r, RolePropertyDef.constribution, contribution);
                    PushClanInfo(s, s.Server.Players, c);
                }
            }
            s.SendCommon(eMsgRequestType.eRequestFamilyConstruct, result, D());
        }

        // eConstructPirzeHandel {level}: once the family's progress reaches clan_construct_prize_config's row level-1, its
        // prizes, once for each member.
        static void ConstructPrize(Session s, Dictionary<string, object> msg)
        {
            int level = int.Parse((string)msg["level"]);
            JsonElement rows = RolePush.ConfigJson("clan_construct_prize_config");
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Players players = s.Server.Players;
                Role r = s.Account.Role;
                Clan c = ClanOf(players, r.ClanId);
                if (c == null || level < 1 || level > rows.GetArrayLength() || r.ClanConstructPrizes.Contains(level))
                    result = eMsgResponseType.illegalParams;
                else if (c.ConstructProgress < rows[level - 1].GetProperty("construct_progress").GetInt32())
                    result = eMsgResponseType.outofLimit;
                else
                {
                    r.ClanConstructPrizes.Add(level);
                    foreach (JsonElement p in rows[level - 1].GetProperty("prize").EnumerateArray())
                        RolePush.Grant(s, players, r, p.GetProperty("object_type").GetInt32(), p.GetProperty("attach_type").GetInt32(), p.GetProperty("attach_count").GetInt32());
                }
            }
            s.SendCommon(eMsgRequestType.eRequestFamilyconstruct_prize, result, D());
        }

        // MSG_EVENT_FAMILY_REPLY_HUI_ZAN {target_id}: one praise returned; E_MSG_REQUEST_FAMILY_REPLAY {flag}: all of them,
        // oldest first, up to the PraiseBacksADay left (FamilyReplyZanUIHandle.GetAllMsg reads real_count).
        static void PraiseBack(Session s, Dictionary<string, object> msg)
        {
            int count = 0;
            lock (s.Server.Players.Lock)
            {
                foreach (ClanPraise p in s.Account.Role.ClanPraisedBy)
                    if (!p.Back && count < PraiseBacksADay - s.Account.Role.ClanPraiseBacks && (!msg.ContainsKey("target_id") || p.RoleId.ToString() == (string)msg["target_id"]))
                    {
                        p.Back = true;
                        count++;
                    }
                s.Account.Role.ClanPraiseBacks += count;
            }
            s.SendCommon(msg.ContainsKey("target_id") ? eMsgRequestType.clanPraiseBack : eMsgRequestType.clanAutoPraiseBack,
                count > 0 ? eMsgResponseType.success : eMsgResponseType.illegalParams, new Dictionary<string, object> { { "real_count", count } });
        }

        // The leader's and elders' requests, with the ranks OneMemberInfoUIHandle and ManageUIHandle offer them to
        // (4 leader, 3 elder, 2 elite, 1 member): an application answered {target_id, is_passed}, a member kicked or the
        // role leaving {target_id} (a leader only as the last member: the family goes), a rank set {target_id, new_rank},
        // the leadership passed to an elder {target_id}, an elder resigning {flag}. The family's data is pushed again.
        static void Manage(Session s, Dictionary<string, object> msg, eMsgRequestType type)
        {
            long target = msg.ContainsKey("target_id") ? long.Parse((string)msg["target_id"]) : s.Account.Role.Id;
            bool ok;
            lock (s.Server.Players.Lock)
            {
                Players players = s.Server.Players;
                Role r = s.Account.Role, t = SocialHandlers.FindRole(players, target);
                Clan c = ClanOf(players, r.ClanId);
                ClanMember me = c == null ? null : c.Members.Find(m => m.RoleId == r.Id), other = c == null ? null : c.Members.Find(m => m.RoleId == target);
                int rank = me == null ? 0 : me.Rank;
                switch (type)
                {
                    case eMsgRequestType.clanDealWithApplication:
                        ok = rank >= 3 && t != null && c.Applicants.Remove(target);
                        if (ok) t.ClanApplies.Remove(c.Id);
                        if (ok && (string)msg["is_passed"] == "1" && t.ClanId == 0 && c.Members.Count < MaxMembers)
                        {
                            c.Members.Add(new ClanMember { RoleId = target });
                            Join(players, t, c);
                        }
                        break;
                    case eMsgRequestType.clanKickMember:
                        ok = other != null && (target == r.Id ? rank < 4 || c.Members.Count == 1 : rank >= 3 && rank > other.Rank);
                        if (ok)
                        {
                            c.Members.Remove(other);
                            t.ClanId = 0;
                            if (c.Members.Count == 0) players.Clans.Remove(c);
                        }
                        break;
                    case eMsgRequestType.clanChangeRank:
                        int rankTo = int.Parse((string)msg["new_rank"]);
                        ok = other != null && rank >= 3 && rank > other.Rank && rankTo >= 1 && rankTo < rank;
                        if (ok) other.Rank = rankTo;
                        break;
                    case eMsgRequestType.clanAbdicateLeader:
                        ok = other != null && rank == 4 && other.Rank == 3;
                        if (ok)
                        {
                            me.Rank = 3;
                            other.Rank = 4;
                        }
                        break;
                    default:
                        ok = rank == 3;
                        if (ok) me.Rank = 1;
                        break;
                }
                if (ok && r.ClanId != 0) PushClan(s, players, c, r);
            }
            s.SendCommon(type, ok ? eMsgResponseType.success : eMsgResponseType.illegalParams, new Dictionary<string, object> { { "target_id", target } });
        }
    }
}
