// The treasure snatch (Duobao) as DuobaoViewBase, DuobaoEnemyInfoPanelBase, DuobaoReportPanel and GameData.RecvDebrisList
// read it: the role's treasure shards (object type 17), three rivals holding the shard asked for (unprotected roles first,
// then robots), a rob the client reckons and reports (energy spent, the shard got at the rival's rate), protection time,
// shards composed into their treasure, and the reports of the role's own shards robbed.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public partial class Role
    {
        // Treasure shards by item type; protection until (unix seconds); reports of robs on this role, newest first, and
        // how many are unread; the rivals last listed for DuobaoDebrisType; the rob handed out (0: none) and against whom.
        public Dictionary<int, int> ItemDebris = new Dictionary<int, int>();
        public long DuobaoProtectUntil;
        public List<DuobaoReport> DuobaoReports = new List<DuobaoReport>();
        public int DuobaoUnread, DuobaoDebrisType, DuobaoFightId, DuobaoFightIndex, DuobaoFightSeed;
        public Dictionary<string, object> DuobaoFight;
        // The tutorial's rob (TutorialHandlers.Trigger): its shard, got if the fight is won (0: none).
        public int DuobaoGuided;
        public List<DuobaoRival> DuobaoRivals = new List<DuobaoRival>();
    }

    public class DuobaoReport
    {
        public int DebrisTypeId, Level, ShowType;
        public bool IsWin, IsRob;
        public string Name = string.Empty;
        public long ReplayId, Time;
        // The rob's fight, to replay (ReplayId 0: none): the robber, its seed and type, the heroes robbed and their level.
        public long AttackerId;
        public int Seed, FightType, RivalLevel;
        public int[] Heroes = new int[0];
        // The fight as the robber was handed it, replayed as it was (null: rebuilt from the above).
        public Dictionary<string, object> Fight;
    }

    public class DuobaoRival
    {
        public long Id;
        public int Type, Level, Rate;
        public string Name = string.Empty;
        public int[] Heroes = new int[0];
    }

    public static class DuobaoHandlers
    {
        const int Debris = (int)ObjectType.itemDebris, RoleRival = 4, Robot = 2, RobEnergy = 2, ProtectGold = 20, ProtectSeconds = 7200;
        // The protection token (DuobaoViewBase.ProtectItemTypeId); robots' heroes; a robot's level offset and rate by its index.
        const int ProtectToken = 1090011;
        static readonly int[] Heroes = { 110013001, 110013002, 110013003, 110013004, 110013005, 110013006 };
        static readonly int[] RobotLevel = { 0, -8, -16 }, RobotRate = { 10, 33, 100 };

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.eMsg_DuobaoGetActivityData] = ActivityData;
            server.Events[eMsgEventID.eMsg_DuobaoAddProtectTime] = Protect;
            server.Events[eMsgEventID.eMsg_DuobaoDebrisList] = Rivals;
            server.Events[eMsgEventID.gsDuobaoqibingRobDebrisRequest] = Rob;
            server.Events[eMsgEventID.eMsg_DuobaoRobFinished] = RobFinished;
            server.Events[eMsgEventID.gsDuobaoqibingRushDebris] = Rush;
            server.Events[eMsgEventID.eMsgPlayerLatestReplayReq] = ReadReports;
            server.Events[eMsgEventID.eMsgPlayerReplayReq] = Replay;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        static void PushDebris(Session s, int typeId, int count)
        {
            Dictionary<string, object> one = new Dictionary<string, object> { { "object_type", Debris }, { "type_id", typeId }, { "count", count } };
            s.Send(eMsgEventID.eMsgEventID_DebrisList, new Dictionary<string, object> { { "debris_list", new Dictionary<string, object> { { "1", one } } } });
        }

        // Entering the game (LoginHandlers.EnterGame): the role's treasure shards.
        public static void Entering(Session s)
        {
            Dictionary<string, object> list = D();
            lock (s.Server.Players.Lock)
                foreach (KeyValuePair<int, int> d in s.Account.Role.ItemDebris)
                    list[(list.Count + 1).ToString()] = new Dictionary<string, object> { { "object_type", Debris }, { "type_id", d.Key }, { "count", d.Value } };
            s.Send(eMsgEventID.eMsgEventID_DebrisList, new Dictionary<string, object> { { "debris_list", list } });
        }

        static long ProtectLeft(Role r)
        {
            return Math.Max(0, r.DuobaoProtectUntil - Players.Now());
        }

        // gsDuobaoqibingGetActivityData {flag}: {unread_count, left_protect_time, fight_report{n: report}}.
        static void ActivityData(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> reports = D(), reply = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                foreach (DuobaoReport p in r.DuobaoReports)
                    reports[(reports.Count + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "debris_type_id", p.DebrisTypeId }, { "is_win", p.IsWin }, { "is_rob", p.IsRob }, { "level", p.Level }, { "name", p.Name },
                        { "replay_id", p.ReplayId }, { "time", p.Time }, { "show_type", p.ShowType },
                    };
                reply["unread_count"] = r.DuobaoUnread;
                reply["left_protect_time"] = ProtectLeft(r);
                reply["fight_report"] = reports;
            }
            s.SendCommon(eMsgRequestType.DuobaoGetActivityDataRequest, eMsgResponseType.success, reply);
        }

        // gsDuobaoqibingAddProtectTime {flag: 1 gold, 2 token}: two hours more protection; {left_protect_time}.
        static void Protect(Session s, Dictionary<string, object> msg)
        {
            bool gold = Convert.ToInt32(msg["flag"]) == 1;
            eMsgResponseType answer = eMsgResponseType.success;
            long left;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (gold && r[RolePropertyDef.goldCoin] < ProtectGold)
                    answer = eMsgResponseType.noEnoughGold;
                else if (!gold && !r.Bag.Exists(i => i.TypeId == ProtectToken))
                    answer = eMsgResponseType.noEnoughItem;
                else
                {
                    if (gold) RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -ProtectGold);
                    else RolePush.TakeItem(s, r, ProtectToken, 1);
                    r.DuobaoProtectUntil = Players.Now() + ProtectLeft(r) + ProtectSeconds;
                }
                left = ProtectLeft(r);
            }
            s.SendCommon(eMsgRequestType.DuobaoAddProtectTimeRequest, answer, new Dictionary<string, object> { { "left_protect_time", left } });
        }

        // gsDuobaoqibingGetEnemyList {debris_type_id}: three rivals for the shard: roles holding it and not protected, then
        // robots; at the guide's snatch step only robots, the first (the one it robs) a lone hero at level 1, a rival a beginner beats.
        // {enemy_list{n: {id, enemy_type, name, level, fight_capacity, rate, cortege_1..3}}}.
        static void Rivals(Session s, Dictionary<string, object> msg)
        {
            int typeId = Convert.ToInt32(msg["debris_type_id"]);
            Dictionary<string, object> list = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                List<DuobaoRival> rivals = new List<DuobaoRival>();
                bool guided = r[RolePropertyDef.mainGuideStep] == TutorialHandlers.Snatch;
                foreach (Account a in s.Server.Players.Accounts.Values)
                {
                    Role o = a.Role;
                    int held;
                    if (rivals.Count < 3 && !guided && o != null && o != r && o.ItemDebris.TryGetValue(typeId, out held) && held > 0 && ProtectLeft(o) == 0)
                    {
                        List<Cortege> lineup = o.Corteges.FindAll(c => c[cortegePropertyDef.equipOrder] > 0);
                        rivals.Add(new DuobaoRival
                        {
                            Id = o.Id, Type = RoleRival, Level = (int)o[RolePropertyDef.Level], Rate = 33, Name = o.Name,
                            Heroes = lineup.ConvertAll(c => (int)c[cortegePropertyDef.typeId]).ToArray(),
                        });
                    }
                }
                for (int i = rivals.Count; i < 3; i++)
                {
                    int seed = Random.Shared.Next(1000);
                    rivals.Add(new DuobaoRival
                    {
                        Id = -(i + 1), Type = Robot, Level = guided && i == 0 ? 1 : (int)Math.Max(1, r[RolePropertyDef.Level] + RobotLevel[i]), Rate = RobotRate[i],
                        Name = Config.Json("first_name_list")[seed % Config.Json("first_name_list").GetArrayLength()].GetString()
                            + Config.Json("male_second_name_list")[seed % Config.Json("male_second_name_list").GetArrayLength()].GetString(),
                        Heroes = guided && i == 0 ? new[] { Heroes[seed % Heroes.Length] } : new[] { Heroes[seed % Heroes.Length], Heroes[(seed + 1) % Heroes.Length], Heroes[(seed + 2) % Heroes.Length] },
                    });
                }
                r.DuobaoRivals = rivals;
                r.DuobaoDebrisType = typeId;
                foreach (DuobaoRival v in rivals)
                {
                    Dictionary<string, object> e = new Dictionary<string, object>
                    {
                        { "id", v.Id }, { "enemy_type", v.Type }, { "name", v.Name }, { "level", v.Level }, { "fight_capacity", v.Level * 100 * v.Heroes.Length },
                        { "rate", v.Rate },
                    };
                    for (int h = 0; h < 3; h++) e["cortege_" + (h + 1)] = v.Heroes[Math.Min(h, v.Heroes.Length - 1)];
                    list[(list.Count + 1).ToString()] = e;
                }
            }
            s.SendCommon(eMsgRequestType.DuobaoDebrisListRequest, eMsgResponseType.success, new Dictionary<string, object> { { "enemy_list", list } });
        }

        // gsDuobaoqibingRobDebrisRequest {enemy_index}: the energy taken and the role's protection ended, the fight against that
        // rival (horse or book by the shard's treasure) for the client to reckon; {fight_data}.
        static void Rob(Session s, Dictionary<string, object> msg)
        {
            Rob(s, Convert.ToInt32(msg["enemy_index"]), 0);
        }

        // Also the snatch step of the tutorial: the rob of rival `index` for shard `guided`, the one the rivals were listed for.
        public static eMsgResponseType Rob(Session s, int index, int guided)
        {
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (index < 1 || index > r.DuobaoRivals.Count || guided != 0 && guided != r.DuobaoDebrisType)
                    answer = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.energy] < RobEnergy)
                    answer = eMsgResponseType.noEnoughEnergy;
                else
                {
                    DuobaoRival v = r.DuobaoRivals[index - 1];
                    r.DuobaoGuided = guided;
                    RolePush.AddProperty(s, r, RolePropertyDef.energy, -RobEnergy);
                    r.DuobaoProtectUntil = 0;
                    r.DuobaoFightId = FightHandlers.nextFightId++;
                    r.DuobaoFightIndex = index;
                    r.DuobaoFightSeed = Random.Shared.Next(1, int.MaxValue);
                    reply["fight_data"] = r.DuobaoFight = FightHandlers.FightData(r, FightKind(r.DuobaoDebrisType), r.DuobaoFightId, r.DuobaoFightSeed, new[] { v.Heroes }, v.Level);
                }
            }
            s.SendCommon(eMsgRequestType.DuobaoRobDebrisRequest, answer, reply);
            return answer;
        }

        // gsDuobaoqibingRobFinished {enemy_index, fight_id, is_win}: a won rob pays silver and gets the shard at the rival's rate, the
        // tutorial's for sure (a role rival loses it); a role rival is told of the rob, won or repelled, in a report; its five
        // cards are silver, the first picked paid.
        // {is_win, is_get, type_id, silver, exp, guest_name, guest_level, guest_fight_capacity, random_card_count, random_card_prize}.
        static void RobFinished(Session s, Dictionary<string, object> msg)
        {
            bool win = Convert.ToString(msg["is_win"]) == "1";
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> cards = D(), reply = D();
            bool got = false;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                DuobaoRival v = null;
                if (r.DuobaoFightId == 0 || r.DuobaoFightId != Convert.ToInt32(msg["fight_id"]) || r.DuobaoFightIndex != Convert.ToInt32(msg["enemy_index"]))
                {
                    answer = eMsgResponseType.illegalParams;
                    win = false;
                }
                else
                    v = r.DuobaoRivals[r.DuobaoFightIndex - 1];
                Role victim = null;
                foreach (Account a in s.Server.Players.Accounts.Values)
                    if (v != null && v.Type == RoleRival && a.Role != null && a.Role.Id == v.Id) victim = a.Role;
                if (win)
                {
                    int held = 0;
                    got = (r.DuobaoGuided != 0 || Random.Shared.Next(100) < v.Rate) && (victim == null || victim.ItemDebris.TryGetValue(r.DuobaoDebrisType, out held) && held > 0);
                    if (victim != null)
                    {
                        if (got && held > 1) victim.ItemDebris[r.DuobaoDebrisType] = held - 1;
                        else if (got) victim.ItemDebris.Remove(r.DuobaoDebrisType);
                    }
                    if (got)
                    {
                        int mine;
                        r.ItemDebris.TryGetValue(r.DuobaoDebrisType, out mine);
                        r.ItemDebris[r.DuobaoDebrisType] = mine + 1;
                        PushDebris(s, r.DuobaoDebrisType, mine + 1);
                    }
                    RolePush.AddProperty(s, r, RolePropertyDef.silverCoin, 100 * v.Level + 50 * v.Level);
                    for (int i = 1; i <= 5; i++)
                        cards[i.ToString()] = new Dictionary<string, object> { { "object_type", (int)ObjectType.silverCoin }, { "attach_type", 0 }, { "attach_count", 50 * v.Level * i } };
                }
                // The rival hears of the rob, won or repelled, and can replay it.
                if (victim != null)
                {
                    victim.DuobaoReports.Insert(0, new DuobaoReport
                    {
                        DebrisTypeId = r.DuobaoDebrisType, IsWin = win, IsRob = got, Level = (int)r[RolePropertyDef.Level], Name = r.Name,
                        ShowType = (int)r[RolePropertyDef.showType], Time = Players.Now(), ReplayId = r.DuobaoFightId, AttackerId = r.Id,
                        Seed = r.DuobaoFightSeed, FightType = FightKind(r.DuobaoDebrisType), Heroes = v.Heroes, RivalLevel = v.Level, Fight = r.DuobaoFight,
                    });
                    victim.DuobaoUnread++;
                }
                reply["is_win"] = win ? 1 : 0;
                reply["is_get"] = got ? 1 : 0;
                reply["type_id"] = r.DuobaoDebrisType;
                reply["silver"] = win ? 100 * v.Level : 0;
                reply["exp"] = 0;
                reply["guest_name"] = v == null ? string.Empty : v.Name;
                reply["guest_level"] = v == null ? 0 : v.Level;
                reply["guest_fight_capacity"] = v == null ? 0 : v.Level * 100 * v.Heroes.Length;
                reply["random_card_count"] = win ? 1 : 0;
                reply["random_card_prize"] = cards;
                r.DuobaoFightId = r.DuobaoGuided = 0;
            }
            s.SendCommon(eMsgRequestType.DuobaoRobFinishedRequest, answer, reply);
        }

        // gsDuobaoqibingRushDebris {enemy_index}: up to ten robs of a role rival, reckoned here (won while the role's team fight
        // capacity is at least the rival's), two energy each, until the shard is got; the rival hears of each.
        // {result_list{n: {is_get, silver, exp}}, prize_list{n: prize}}.
        static void Rush(Session s, Dictionary<string, object> msg)
        {
            int index = Convert.ToInt32(msg["enemy_index"]);
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> results = D(), prizes = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                DuobaoRival v = index < 1 || index > r.DuobaoRivals.Count ? null : r.DuobaoRivals[index - 1];
                Role victim = null;
                foreach (Account a in s.Server.Players.Accounts.Values)
                    if (v != null && v.Type == RoleRival && a.Role != null && a.Role.Id == v.Id) victim = a.Role;
                if (victim == null || r[RolePropertyDef.Level] < 12)
                    answer = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.energy] < RobEnergy)
                    answer = eMsgResponseType.noEnoughEnergy;
                else
                {
                    bool win = r[RolePropertyDef.teamFightCapacity] >= victim[RolePropertyDef.teamFightCapacity], got = false;
                    long silver = 0, energy = 0;
                    r.DuobaoProtectUntil = 0;
                    for (int n = 1; n <= 10 && !got && r[RolePropertyDef.energy] - energy >= RobEnergy; n++)
                    {
                        int held;
                        victim.ItemDebris.TryGetValue(r.DuobaoDebrisType, out held);
                        got = win && held > 0 && Random.Shared.Next(100) < v.Rate;
                        if (got && held > 1) victim.ItemDebris[r.DuobaoDebrisType] = held - 1;
                        else if (got) victim.ItemDebris.Remove(r.DuobaoDebrisType);
                        victim.DuobaoReports.Insert(0, new DuobaoReport
                        {
                            DebrisTypeId = r.DuobaoDebrisType, IsWin = win, IsRob = got, Level = (int)r[RolePropertyDef.Level], Name = r.Name,
                            ShowType = (int)r[RolePropertyDef.showType], Time = Players.Now(),
                        });
                        victim.DuobaoUnread++;
                        energy += RobEnergy;
                        silver += win ? 100 * v.Level : 0;
                        results[n.ToString()] = new Dictionary<string, object> { { "is_get", got }, { "silver", win ? 100 * v.Level : 0 }, { "exp", 0 } };
                    }
                    RolePush.AddProperty(s, r, RolePropertyDef.energy, -energy);
                    RolePush.AddProperty(s, r, RolePropertyDef.silverCoin, silver);
                    prizes["1"] = new Dictionary<string, object> { { "object_type", (int)ObjectType.silverCoin }, { "attach_type", 0 }, { "attach_count", silver } };
                    if (got)
                    {
                        int mine;
                        r.ItemDebris.TryGetValue(r.DuobaoDebrisType, out mine);
                        r.ItemDebris[r.DuobaoDebrisType] = mine + 1;
                        PushDebris(s, r.DuobaoDebrisType, mine + 1);
                        prizes["2"] = new Dictionary<string, object> { { "object_type", Debris }, { "attach_type", r.DuobaoDebrisType }, { "attach_count", 1 } };
                    }
                }
            }
            s.SendCommon(eMsgRequestType.DuobaoRobDebrisTenRequest, answer, new Dictionary<string, object> { { "result_list", results }, { "prize_list", prizes } });
        }

        // A rob's fight type by the shard's treasure: a book (subType 7) or a horse.
        static int FightKind(int debrisType)
        {
            return (int)(Config.Int(Config.Item(debrisType), "subType") == 7 ? FightType.duobaoqibingFightBook : FightType.duobaoqibingFightHorse);
        }

        // gsDuobaoqibingGetFightReplay {replay_id}: a report's rob fought again as it was handed out (eNtfReq_DuobaoBattle, then the fight).
        static void Replay(Session s, Dictionary<string, object> msg)
        {
            long id = Convert.ToInt64(msg["replay_id"]);
            Dictionary<string, object> fight = null;
            lock (s.Server.Players.Lock)
            {
                DuobaoReport p = id == 0 ? null : s.Account.Role.DuobaoReports.Find(x => x.ReplayId == id);
                foreach (Account a in s.Server.Players.Accounts.Values)
                    if (p != null && a.Role != null && a.Role.Id == p.AttackerId)
                        fight = p.Fight != null ? FightHandlers.Kept(p.Fight) : FightHandlers.FightData(a.Role, p.FightType, (int)p.ReplayId, p.Seed, new[] { p.Heroes }, p.RivalLevel);
            }
            s.SendCommon(eMsgRequestType.eNtfReq_DuobaoBattle, fight == null ? eMsgResponseType.illegalParams : eMsgResponseType.success, D());
            if (fight != null)
                s.Send(eMsgEventID.eMsgEventID_FightData, fight);
        }

        // gsDuobaoqibingReadReport {flag}: the reports read.
        static void ReadReports(Session s, Dictionary<string, object> msg)
        {
            lock (s.Server.Players.Lock)
                s.Account.Role.DuobaoUnread = 0;
            s.SendCommon(eMsgRequestType.duobaoqibingReadReport, eMsgResponseType.success, D());
        }

        // gsDebrisCompose {object_type 17, type_id} (HeroHandlers.Compose hands treasure shards here): composeCount shards make
        // the treasure; DEBRIS_COMPOSE_REQUEST {object_type, type_id}. True when composed.
        public static bool Compose(Session s, int typeId)
        {
            eMsgResponseType answer = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                int held, need = Config.Int(Config.Item(typeId), "composeCount");
                r.ItemDebris.TryGetValue(typeId, out held);
                if (need <= 0)
                    answer = eMsgResponseType.illegalParams;
                else if (held < need)
                    answer = eMsgResponseType.noEnoughItem;
                else
                {
                    if (held > need) r.ItemDebris[typeId] = held - need;
                    else r.ItemDebris.Remove(typeId);
                    PushDebris(s, typeId, held - need);
                    RolePush.AddItem(s, s.Server.Players, r, typeId, 1);
                }
            }
            s.SendCommon(eMsgRequestType.DuobaoDebrisComposeRequest, answer, new Dictionary<string, object> { { "object_type", Debris }, { "type_id", typeId } });
            return answer == eMsgResponseType.success;
        }
    }
}
