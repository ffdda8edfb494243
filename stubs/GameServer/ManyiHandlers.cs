// The barbarian invasion (Manyi), as ManyiUI and ManyiDetail read it: five world bosses every player fights, produced each
// day at noon with full health, brought down by everyone's damage; a role's attacks a day, inspiration bought with gold per
// boss (more damage), a ranking by damage, and prizes for the week's damage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
    public class ManyiBoss
    {
        public int Tag;
        // The day (days since 1970) it was produced for, and when it comes.
        public long Day, ProduceTime;
        public long Hp, MaxHp;
        // Damage by role id.
        public Dictionary<long, long> Damage = new Dictionary<long, long>();
    }

    public partial class Players
    {
        public List<ManyiBoss> ManyiBosses = new List<ManyiBoss>();
    }

    public partial class Role
    {
        // The day the attacks and inspirations count for, and the week the week's damage counts for.
        public long ManyiDay, ManyiWeek;
        public int ManyiAttacks, WeeklyPrizeLevel, ManyiFightId, ManyiFightBoss;
        public long WeeklyDamage;
        public Dictionary<int, int> ManyiInspires = new Dictionary<int, int>();
    }

    public static class ManyiHandlers
    {
        const int Bosses = 5, AttacksADay = 5, MaxInspire = 5, InspireRate = 10, InspireGold = 10, MinLevel = 25;
        const long BossHp = 20000, CenterHp = 50000, ProduceHour = 12;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.OC_MANYI_INFO] = Status;
            server.Events[eMsgEventID.GetManyiLuanDialog] = TopList;
            server.Events[eMsgEventID.InspireTwo] = Inspire;
            server.Events[eMsgEventID.AttackBossDialog] = Attack;
            server.Events[eMsgEventID.AttackBoss] = AttackResult;
            server.Events[eMsgEventID.TopListPrizesTwo] = WeeklyPrize;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        static int Int(Dictionary<string, object> msg, string key)
        {
            return int.Parse((string)msg[key]);
        }

        // The boss of this tag as it is today: a new day's boss comes at noon with full health.
        static ManyiBoss Boss(Players players, int tag, long now)
        {
            ManyiBoss b = players.ManyiBosses.Find(x => x.Tag == tag);
            if (b == null)
                players.ManyiBosses.Add(b = new ManyiBoss { Tag = tag });
            if (b.Day != now / 86400)
            {
                b.Day = now / 86400;
                b.ProduceTime = b.Day * 86400 + ProduceHour * 3600;
                b.MaxHp = b.Hp = tag == Bosses ? CenterHp : BossHp;
                b.Damage.Clear();
            }
            return b;
        }

        static bool Alive(ManyiBoss b, long now)
        {
            return now >= b.ProduceTime && b.Hp > 0;
        }

        // The tags of the bosses up now (the main city's event list).
        public static List<int> AliveBosses(Players players)
        {
            List<int> alive = new List<int>();
            long now = Players.Now();
            for (int tag = 1; tag <= Bosses; tag++)
                if (Alive(Boss(players, tag, now), now))
                    alive.Add(tag);
            return alive;
        }

        // The role's attacks and inspirations start again each day, its week's damage each week.
        static void NewDay(Role r, long now)
        {
            if (r.ManyiDay != now / 86400)
            {
                r.ManyiDay = now / 86400;
                r.ManyiAttacks = AttacksADay;
                r.ManyiInspires.Clear();
            }
            if (r.ManyiWeek != now / (7 * 86400))
            {
                r.ManyiWeek = now / (7 * 86400);
                r.WeeklyDamage = 0;
                r.WeeklyPrizeLevel = 0;
            }
        }

        static List<KeyValuePair<long, long>> Ranking(ManyiBoss b)
        {
            List<KeyValuePair<long, long>> ranking = new List<KeyValuePair<long, long>>(b.Damage);
            ranking.Sort((x, y) => y.Value.CompareTo(x.Value));
            return ranking;
        }

        static string Name(Players players, long roleId)
        {
            foreach (Account a in players.Accounts.Values)
                if (a.Role != null && a.Role.Id == roleId)
                    return a.Role.Name;
            return string.Empty;
        }

        // OC_MANYI_INFO {boss_name}: Request_ManYiInfo {boss_status{1-5: {is_produced, is_alive, left_hp, max_hp,
        // next_generate_time, my_order?, top_data?, inspire_count, inspire_add_rate, inspire_cost}}, left_attack_count}.
        static void Status(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> status = D();
            int left;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                long now = Players.Now();
                NewDay(r, now);
                left = r.ManyiAttacks;
                for (int tag = 1; tag <= Bosses; tag++)
                {
                    ManyiBoss b = Boss(s.Server.Players, tag, now);
                    bool produced = now >= b.ProduceTime;
                    int inspires;
                    r.ManyiInspires.TryGetValue(tag, out inspires);
                    Dictionary<string, object> boss = new Dictionary<string, object>
                    {
                        { "is_produced", produced ? 1 : 0 }, { "is_alive", Alive(b, now) ? 1 : 0 }, { "left_hp", b.Hp }, { "max_hp", b.MaxHp },
                        { "next_generate_time", produced ? b.ProduceTime + 86400 - now : b.ProduceTime - now },
                        { "inspire_count", inspires }, { "inspire_add_rate", inspires * InspireRate }, { "inspire_cost", (inspires + 1) * InspireGold },
                    };
                    List<KeyValuePair<long, long>> ranking = Ranking(b);
                    int mine = ranking.FindIndex(x => x.Key == r.Id);
                    if (mine >= 0)
                        boss["my_order"] = mine + 1;
                    if (produced && b.Hp <= 0 && ranking.Count > 0)
                        boss["top_data"] = new Dictionary<string, object> { { "name", Name(s.Server.Players, ranking[0].Key) }, { "damage", ranking[0].Value } };
                    status[tag.ToString()] = boss;
                }
            }
            s.SendCommon(eMsgRequestType.Request_ManYiInfo, eMsgResponseType.success, new Dictionary<string, object>
            {
                { "boss_status", status }, { "left_attack_count", left },
            });
        }

        // GetManyiLuanDialog {boss_name}: RequestTopListTwo {top_ten_data{rank: {name, damage}}, my_order, my_damage,
        // weekly_damage_stat, weekly_prize_record{level: 1}}.
        static void TopList(Session s, Dictionary<string, object> msg)
        {
            int tag = Int(msg, "boss_name");
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = D(), top = D(), record = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                long now = Players.Now();
                NewDay(r, now);
                if (tag < 1 || tag > Bosses)
                    result = eMsgResponseType.illegalParams;
                else
                {
                    List<KeyValuePair<long, long>> ranking = Ranking(Boss(s.Server.Players, tag, now));
                    for (int i = 0; i < ranking.Count && i < 10; i++)
                        top[(i + 1).ToString()] = new Dictionary<string, object> { { "name", Name(s.Server.Players, ranking[i].Key) }, { "damage", ranking[i].Value } };
                    int mine = ranking.FindIndex(x => x.Key == r.Id);
                    reply["my_order"] = mine + 1;
                    reply["my_damage"] = mine >= 0 ? ranking[mine].Value : 0;
                    for (int level = 1; level <= r.WeeklyPrizeLevel; level++)
                        record[level.ToString()] = 1;
                    reply["top_ten_data"] = top;
                    reply["weekly_damage_stat"] = r.WeeklyDamage;
                    reply["weekly_prize_record"] = record;
                }
            }
            s.SendCommon(eMsgRequestType.RequestTopListTwo, result, reply);
        }

        // InspireTwo {boss_name}: one more inspiration at this boss today for its gold (10 more each time), at most five.
        // Reply {inspire_count, inspire_add_rate, inspire_cost}.
        static void Inspire(Session s, Dictionary<string, object> msg)
        {
            int tag = Int(msg, "boss_name");
            eMsgResponseType result = eMsgResponseType.success;
            Role r = s.Account.Role;
            int inspires = 0;
            lock (s.Server.Players.Lock)
            {
                NewDay(r, Players.Now());
                r.ManyiInspires.TryGetValue(tag, out inspires);
                if (tag < 1 || tag > Bosses)
                    result = eMsgResponseType.illegalParams;
                else if (inspires >= MaxInspire)
                    result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.goldCoin] < (inspires + 1) * InspireGold)
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    r[RolePropertyDef.goldCoin] -= (inspires + 1) * InspireGold;
                    r.ManyiInspires[tag] = ++inspires;
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " inspired " + inspires + "x at boss " + tag + (result != eMsgResponseType.success ? ", refused " + result : ""));
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.goldCoin);
            s.SendCommon(eMsgRequestType.InspireTwo, result, new Dictionary<string, object>
            {
                { "inspire_count", inspires }, { "inspire_add_rate", inspires * InspireRate }, { "inspire_cost", (inspires + 1) * InspireGold },
            });
        }

        // AttackBossDialog {boss_name}: a living boss, while the role has attacks today and is level 25 or more: AttackBoss,
        // then the fight (type 2: the lineup against the boss, 401111001-401111004 or 401111009, whom FightProcess gives an NPC).
        static void Attack(Session s, Dictionary<string, object> msg)
        {
            int tag = Int(msg, "boss_name");
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> fight = null;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                long now = Players.Now();
                NewDay(r, now);
                if (tag < 1 || tag > Bosses)
                    result = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.Level] < MinLevel)
                    result = eMsgResponseType.roleLessLevel;
                else if (!Alive(Boss(s.Server.Players, tag, now), now))
                    result = eMsgResponseType.bossHasDead;
                else if (r.ManyiAttacks <= 0)
                    result = eMsgResponseType.noAttackCount;
                else
                {
                    r.ManyiFightId = FightHandlers.nextFightId++;
                    r.ManyiFightBoss = tag;
                    fight = FightHandlers.FightData(r, (int)FightType.manyizhiluanFight, r.ManyiFightId, Random.Shared.Next(1, int.MaxValue),
                        new[] { new[] { tag == Bosses ? 401111009 : 401111000 + tag } }, 1);
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " attacks world boss " + tag + (fight == null ? ", refused " + result : ""));
            s.SendCommon(eMsgRequestType.AttackBoss, result, D());
            if (fight != null)
                s.Send(eMsgEventID.eMsgEventID_FightData, fight);
        }

        // AttackBoss {fight_id, skill_series, boss_name, damage, is_win, flag}: the fight's damage, raised by the day's
        // inspirations, comes off the boss (an attack used) and counts for the ranking and the week; it pays a hundredth as
        // reputation and as much silver. Reply FIGHT_CITY_ATTACK_BOSS {attack_damage_prize{reputation, silver}, damage}.
        static void AttackResult(Session s, Dictionary<string, object> msg)
        {
            int tag = Int(msg, "boss_name");
            eMsgResponseType result = eMsgResponseType.success;
            long damage = 0, reputation = 0;
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                long now = Players.Now();
                ManyiBoss b = tag < 1 || tag > Bosses ? null : Boss(s.Server.Players, tag, now);
                if (b == null || r.ManyiFightId == 0 || r.ManyiFightId != Int(msg, "fight_id") || r.ManyiFightBoss != tag)
                    result = eMsgResponseType.illegalParams;
                else
                {
                    int inspires;
                    r.ManyiInspires.TryGetValue(tag, out inspires);
                    damage = Math.Min(b.Hp, Math.Max(0, long.Parse((string)msg["damage"])) * (100 + inspires * InspireRate) / 100);
                    b.Hp -= damage;
                    long before;
                    b.Damage.TryGetValue(r.Id, out before);
                    b.Damage[r.Id] = before + damage;
                    r.ManyiAttacks--;
                    r.WeeklyDamage += damage;
                    reputation = damage / 100;
                    r[RolePropertyDef.reputation] += reputation;
                    r[RolePropertyDef.silverCoin] += damage;
                }
                r.ManyiFightId = 0;
            }
            Console.WriteLine("game server: " + s.Account.Name + " fight at world boss " + tag + ", damage " + damage + ", result " + result);
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.reputation, RolePropertyDef.silverCoin);
            s.SendCommon(eMsgRequestType.FIGHT_CITY_ATTACK_BOSS, result, new Dictionary<string, object>
            {
                { "attack_damage_prize", new Dictionary<string, object> { { "reputation", reputation }, { "silver", damage } } }, { "damage", damage },
            });
        }

        // TopListPrizesTwo {prize_level}: the week's next prize tier (manyizhiluan_weekly_prize) once the week's damage reaches
        // it: its reputation and silver. Reply GetWeeklyPrizeTwo {prize_level}.
        static void WeeklyPrize(Session s, Dictionary<string, object> msg)
        {
            int level = Int(msg, "prize_level");
            eMsgResponseType result = eMsgResponseType.success;
            Role r = s.Account.Role;
            int got;
            lock (s.Server.Players.Lock)
            {
                NewDay(r, Players.Now());
                JsonElement tiers;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FightHandlers.Config("json_config/manyizhiluan_weekly_prize.json"))))
                    tiers = doc.RootElement.Clone();
                if (level != r.WeeklyPrizeLevel + 1 || level > tiers.GetArrayLength())
                    result = eMsgResponseType.illegalParams;
                else if (r.WeeklyDamage < tiers[level - 1].GetProperty("damage").GetInt64())
                    result = eMsgResponseType.noPrize;
                else
                {
                    r[RolePropertyDef.reputation] += tiers[level - 1].GetProperty("reputation").GetInt64();
                    r[RolePropertyDef.silverCoin] += tiers[level - 1].GetProperty("silver").GetInt64();
                    r.WeeklyPrizeLevel = level;
                }
                got = r.WeeklyPrizeLevel;
            }
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.reputation, RolePropertyDef.silverCoin);
            s.SendCommon(eMsgRequestType.GetWeeklyPrizeTwo, result, new Dictionary<string, object> { { "prize_level", got } });
        }
    }
}
