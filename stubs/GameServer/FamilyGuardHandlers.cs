// The family guard battle, as FamilyPVP reads it: the family's guard boss, level by level (each level's health, who
// struck it down and when); the members' honour from their fights, the family's honour and ranking; attacks that come
// back one every two hours, bought with gold (safeguard_buy_attack_count_cost); honour prizes (safeguard_personal_honour_prize).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public class ClanGuardReport
    {
        public int Level;
        public string Lucky = string.Empty;
        public long Died;
    }

    public partial class Clan
    {
        // The guard boss's level and health left (-1: full), the family's honour, the bosses struck down.
        public int GuardLevel = 1;
        public long GuardHp = -1, GuardHonour;
        public List<ClanGuardReport> GuardReports = new List<ClanGuardReport>();
    }

    public partial class Role
    {
        public int GuardAttacks = FamilyGuardHandlers.Attacks, GuardBuys, GuardFightId;
        public long GuardHonour, GuardTopHonour, GuardRecovery;
        public List<int> GuardPrizes = new List<int>();
    }

    public static class FamilyGuardHandlers
    {
        // Attacks held at most; seconds for one to come back (FamilyPVP's countdown); a fight's damage per honour point.
        public const int Attacks = 3, Recovery = 7200, DamagePerHonour = 100, BossType = 500016007;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.gsFamilyGuardInfo] = Info;
            server.Events[eMsgEventID.gsFamilyGuardBuyCount] = Buy;
            server.Events[eMsgEventID.gsFamilyGuardAttack] = Attack;
            server.Events[eMsgEventID.gsFamilyGuardAttackResult] = Result;
            server.Events[eMsgEventID.gsFamilyGuardPrize] = Prize;
        }

        public static long BossHp(int level)
        {
            return 20000L * level;
        }

        static void Recover(Role r)
        {
            long now = Players.Now();
            if (r.GuardAttacks >= Attacks) r.GuardRecovery = now;
            for (; r.GuardAttacks < Attacks && now - r.GuardRecovery >= Recovery; r.GuardRecovery += Recovery) r.GuardAttacks++;
        }

        // gsFamilyGuardInfo {flag}: familyGuardInfo, the screen's data.
        static void Info(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = new Dictionary<string, object>();
            lock (s.Server.Players.Lock)
            {
                Players players = s.Server.Players;
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(players, r.ClanId);
                if (c == null)
                    result = eMsgResponseType.illegalParams;
                else
                {
                    Recover(r);
                    Dictionary<string, object> top = new Dictionary<string, object>(), prizes = new Dictionary<string, object>(), reports = new Dictionary<string, object>();
                    List<Clan> clans = players.Clans.FindAll(x => x.GuardHonour > 0);
                    clans.Sort((a, b) => b.GuardHonour.CompareTo(a.GuardHonour));
                    foreach (Clan x in clans)
                        top[(top.Count + 1).ToString()] = new Dictionary<string, object> { { "id", x.Id }, { "name", x.Name }, { "honour", x.GuardHonour }, { "icon", x.Icon } };
                    foreach (int i in r.GuardPrizes)
                        prizes[i.ToString()] = true;
                    foreach (ClanGuardReport g in c.GuardReports)
                        reports[g.Level.ToString()] = new Dictionary<string, object> { { "lucky_boy_name", g.Lucky }, { "died_time", g.Died } };
                    long total = BossHp(c.GuardLevel);
                    reply = new Dictionary<string, object>
                    {
                        { "cur_my_honour", r.GuardHonour }, { "clan_honour_top", top }, { "prize_token_list", prizes }, { "fight_report_list", reports },
                        { "cur_clan_honour", c.GuardHonour }, { "left_attack_count", r.GuardAttacks }, { "buy_attack_count", r.GuardBuys },
                        { "today_top_honour", r.GuardTopHonour }, { "boss_type", 1 }, { "boss_level", c.GuardLevel }, { "boss_total_hp", total },
                        { "boss_cur_hp", c.GuardHp < 0 ? total : c.GuardHp }, { "cur_server_time", Players.Now() }, { "last_recovery_time", r.GuardRecovery },
                    };
                }
            }
            s.SendCommon(eMsgRequestType.familyGuardInfo, result, reply);
        }

        // gsFamilyGuardBuyCount {flag}: one more attack for the day's next price, as many times as the VIP level allows.
        static void Buy(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            JsonElement costs = RolePush.ConfigJson("safeguard_buy_attack_count_cost");
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (r.ClanId == 0 || r.GuardBuys >= Math.Min(costs.GetArrayLength(), ItemHandlers.VipLimit(r, VipProperty.buyClanPVPAttackCount)))
                    result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.goldCoin] < costs[r.GuardBuys].GetInt32())
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -costs[r.GuardBuys].GetInt32());
                    r.GuardBuys++;
                    r.GuardAttacks++;
                }
            }
            s.SendCommon(eMsgRequestType.familyGuardBuyCount, result, new Dictionary<string, object>());
        }

        // gsFamilyGuardAttack {flag}: an attack on the living boss: familyGuardAttack, then the fight (type 15).
        static void Attack(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> fight = null;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(s.Server.Players, r.ClanId);
                if (c != null) Recover(r);
                if (c == null)
                    result = eMsgResponseType.illegalParams;
                else if (r.GuardAttacks <= 0)
                    result = eMsgResponseType.noAttackCount;
                else
                {
                    if (r.GuardAttacks-- == Attacks) r.GuardRecovery = Players.Now();
                    r.GuardFightId = FightHandlers.nextFightId++;
                    fight = FightHandlers.FightData(r, (int)FightType.clanSafeGuardFight, r.GuardFightId, Random.Shared.Next(1, int.MaxValue),
                        new[] { new[] { BossType } }, c.GuardLevel * 10);
                }
            }
            s.SendCommon(eMsgRequestType.familyGuardAttack, result, new Dictionary<string, object>());
            if (fight != null)
                s.Send(eMsgEventID.eMsgEventID_FightData, fight);
        }

        // gsFamilyGuardAttackResult {round, time, skill_series, damage, fight_id, is_win, is_skip}: the damage comes off the
        // boss and earns honour for the member and the family; the blow that strikes the boss down is the lucky one, and the
        // next level's boss comes. Reply {honour, is_lucky}.
        static void Result(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            long honour = 0;
            bool lucky = false;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Clan c = FamilyHandlers.ClanOf(s.Server.Players, r.ClanId);
                if (c == null || r.GuardFightId == 0 || r.GuardFightId != int.Parse((string)msg["fight_id"]))
                    result = eMsgResponseType.illegalParams;
                else
                {
                    long left = c.GuardHp < 0 ? BossHp(c.GuardLevel) : c.GuardHp;
                    long damage = Math.Min(left, Math.Max(0, long.Parse((string)msg["damage"])));
                    honour = damage / DamagePerHonour + 1;
                    c.GuardHp = left - damage;
                    if (c.GuardHp == 0)
                    {
                        lucky = true;
                        c.GuardReports.Add(new ClanGuardReport { Level = c.GuardLevel++, Lucky = r.Name, Died = Players.Now() });
                        c.GuardHp = -1;
                    }
                    r.GuardHonour += honour;
                    r.GuardTopHonour = Math.Max(r.GuardTopHonour, honour);
                    c.GuardHonour += honour;
                }
                r.GuardFightId = 0;
            }
            Console.WriteLine("game server: " + s.Account.Name + " guard fight, honour " + honour + ", result " + result);
            s.SendCommon(eMsgRequestType.familyGuardAttackResult, result, new Dictionary<string, object> { { "honour", honour }, { "is_lucky", lucky } });
        }

        // gsFamilyGuardPrize {index}: safeguard_personal_honour_prize's row index-1 once the member's honour reaches it, once.
        static void Prize(Session s, Dictionary<string, object> msg)
        {
            int index = int.Parse((string)msg["index"]);
            JsonElement rows = RolePush.ConfigJson("safeguard_personal_honour_prize");
            eMsgResponseType result = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (r.ClanId == 0 || index < 1 || index > rows.GetArrayLength() || r.GuardPrizes.Contains(index))
                    result = eMsgResponseType.illegalParams;
                else if (r.GuardHonour < rows[index - 1].GetProperty("honour").GetInt64())
                    result = eMsgResponseType.outofLimit;
                else
                {
                    r.GuardPrizes.Add(index);
                    foreach (JsonElement p in rows[index - 1].GetProperty("prize_list").EnumerateArray())
                        RolePush.Grant(s, s.Server.Players, r, p.GetProperty("object_type").GetInt32(), p.GetProperty("attach_type").GetInt32(), p.GetProperty("attach_count").GetInt32());
                }
            }
            s.SendCommon(eMsgRequestType.familyGuardPrize, result, new Dictionary<string, object> { { "index", index } });
        }
    }
}
