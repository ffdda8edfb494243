// Fights, as FightHandle.GetFightData, TollgateUIHandle.FightEndCallBack, FightEndMsg and FightEndUIHandle read them:
// a tollgate attack gets its fight (the role's heroes against the tollgate's monster waves, stats from the client's
// cortege_base); its result gets the tollgate's exp, silver and strength cost, the role's own hero levelling up by
// role_level_config, and the tollgate's fight count (its map opened on the first).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
    public partial class Role
    {
        // The tollgate fight handed out and not reported yet (0: none), its tollgate and seed.
        public int FightId, FightTollgate, FightSeed;
    }

    public static class FightHandlers
    {
        // The monster waves of a tollgate; one not listed fights its captain alone.
        static readonly Dictionary<int, int[][]> waves = new Dictionary<int, int[][]>
        {
            { 1011, new[] { new[] { 300010001, 300010001 }, new[] { 300010002 } } },
            { 1021, new[] { new[] { 300010001, 300010001 }, new[] { 300010002 } } },
        };

        // Kept in the state file (Players.NextFightId), so fight and replay ids go on across server starts; they only go up.
        public static int nextFightId = 1;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.MSGEVENT_TOLLGATE] = AttackTollgate;
            server.Events[eMsgEventID.MSGEVENT_BATTLE] = TollgateResult;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        // MSGEVENT_TOLLGATE {tollgate_id}: the fight (eMsgEventID_FightData), or a refusal under request type attackTollgate.
        static void AttackTollgate(Session s, Dictionary<string, object> msg)
        {
            int tollgate = int.Parse((string)msg["tollgate_id"]);
            Dictionary<string, string> config = Tollgate(tollgate);
            Dictionary<string, object> fight = null;
            eMsgResponseType refusal = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                TollgateState state;
                r.Tollgates.TryGetValue(tollgate, out state);
                if (config == null)
                    refusal = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.Level] < int.Parse(config["level_limit"]))
                    refusal = eMsgResponseType.roleLessLevel;
                else if (state != null && state.FightCount >= int.Parse(config["fight_limit"]))
                    refusal = eMsgResponseType.noAttackCount;
                else if (r[RolePropertyDef.strength] < int.Parse(config["strength_consume"]))
                    refusal = eMsgResponseType.noEnoughStrength;
                else
                {
                    r.FightId = nextFightId++;
                    r.FightTollgate = tollgate;
                    r.FightSeed = Random.Shared.Next(1, int.MaxValue);
                    fight = FightData(r, tollgate, int.Parse(config["monster_captain"]), int.Parse(config["level_limit"]));
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " attacks tollgate " + tollgate + (fight == null ? ", refused " + refusal : ""));
            if (fight == null)
                s.SendCommon(eMsgRequestType.attackTollgate, refusal, D());
            else
                s.Send(eMsgEventID.eMsgEventID_FightData, fight);
        }

        static Dictionary<string, object> FightData(Role r, int tollgate, int captain, int monsterLevel)
        {
            int[][] monsters;
            if (!waves.TryGetValue(tollgate, out monsters))
                monsters = new[] { new[] { captain } };
            return FightData(r, (int)FightType.tollgateFight, r.FightId, r.FightSeed, monsters, monsterLevel);
        }

        // fight_id, fight_type, fight_seed, attack_lineup{n: hero}, defense_series{n: {defense_lineup_data{n: hero}}}: the role's
        // lineup against the monster waves.
        public static Dictionary<string, object> FightData(Role r, int fightType, int fightId, int seed, int[][] monsters, int monsterLevel)
        {
            List<Cortege> lineup = r.Corteges.FindAll(c => c[cortegePropertyDef.equipOrder] > 0);
            lineup.Sort((a, b) => a[cortegePropertyDef.equipOrder].CompareTo(b[cortegePropertyDef.equipOrder]));
            Dictionary<string, object> attack = D();
            foreach (Cortege c in lineup)
            {
                Dictionary<string, object> hero = Hero(c.Id, (int)c[cortegePropertyDef.typeId], (int)c[cortegePropertyDef.level],
                    (int)c[cortegePropertyDef.equipOrder]);
                // The hero's own values as the hero area keeps them (level, advance), where it has them.
                string[] keys = { "max_hp", "cur_hp", "physical_attack", "physical_defence", "magic_attack", "magic_defence", "veracity", "duck" };
                cortegePropertyDef[] own = { cortegePropertyDef.maxHp, cortegePropertyDef.maxHp, cortegePropertyDef.physicalAttack, cortegePropertyDef.physicalDefence,
                    cortegePropertyDef.magicAttack, cortegePropertyDef.magicDefence, cortegePropertyDef.veracity, cortegePropertyDef.duck };
                for (int i = 0; i < keys.Length; i++)
                    if (c[own[i]] != 0)
                        hero[keys[i]] = c[own[i]];
                // The role's hero fights with the specials put in its three slots.
                if (c[cortegePropertyDef.equipOrder] == 1)
                {
                    string[] slots = { "big_attack_skill", "big_defence_skill", "big_all_skill" };
                    for (int i = 0; i < 3; i++)
                    {
                        hero[slots[i] + "_id"] = c[cortegePropertyDef.bigAttackSkillId + 2 * i];
                        hero[slots[i] + "_level"] = c[cortegePropertyDef.bigAttackSkillLevel + 2 * i];
                    }
                }
                attack[(attack.Count + 1).ToString()] = hero;
            }
            // The arena, Loulan and Manyi sign their results with the lineup's slot fight_id % 3 + 1
            // (CommonUtil.GetFightResultMsgKey): a lineup of fewer than three fills its slots with its first hero at no hp,
            // whom the fight leaves out.
            if (fightType == (int)FightType.heroTopFight || fightType == (int)FightType.loulanFight || fightType == (int)FightType.manyizhiluanFight)
                for (int i = attack.Count + 1; i <= 3; i++)
                    attack[i.ToString()] = new Dictionary<string, object>((Dictionary<string, object>)attack["1"]) { ["cur_hp"] = 0 };
            Dictionary<string, object> series = D();
            long monsterId = 0;
            foreach (int[] wave in monsters)
            {
                Dictionary<string, object> heroes = D();
                foreach (int type in wave)
                    heroes[(heroes.Count + 1).ToString()] = Hero(--monsterId, type, Math.Max(1, monsterLevel), 0);
                series[(series.Count + 1).ToString()] = new Dictionary<string, object> { { "defense_lineup_data", heroes } };
            }
            return new Dictionary<string, object>
            {
                { "fight_id", fightId }, { "fight_type", fightType }, { "fight_seed", seed },
                { "attack_lineup", attack }, { "defense_series", series },
            };
        }

        // A fight kept for a replay, as the wire sends it: one read back from the state file holds JsonElements.
        public static Dictionary<string, object> Kept(Dictionary<string, object> fight)
        {
            Dictionary<string, object> plain = D();
            foreach (KeyValuePair<string, object> f in fight)
            {
                object v = f.Value is JsonElement e && e.ValueKind == JsonValueKind.Object ? e.Deserialize<Dictionary<string, object>>() : f.Value;
                plain[f.Key] = v is Dictionary<string, object> ? Kept((Dictionary<string, object>)v) : v is JsonElement ? v.ToString() : v;
            }
            return plain;
        }

        // A hero as FightHandle.ConvertToHeraData reads it: cortege_base's base stats, plus its deltas per level above 1.
        static Dictionary<string, object> Hero(long id, int type, int level, int order)
        {
            Dictionary<int, long> b;
            if (!Corteges().TryGetValue(type, out b))
                throw new InvalidDataException("cortege_base has no type " + type);
            Func<cortegePropertyDef, long> v = p => { long x; b.TryGetValue((int)p, out x); return x; };
            Func<cortegePropertyDef, cortegePropertyDef, long> grown = (p, delta) => v(p) + v(delta) * (level - 1);
            Dictionary<string, object> hero = new Dictionary<string, object>
            {
                { "id", id }, { "type_id", type }, { "level", level }, { "equip_order", order },
                { "max_hp", grown(cortegePropertyDef.baseMaxHp, cortegePropertyDef.deltaMaxHp) },
                { "cur_hp", grown(cortegePropertyDef.baseMaxHp, cortegePropertyDef.deltaMaxHp) },
                { "physical_attack", grown(cortegePropertyDef.basePhysicalAttack, cortegePropertyDef.deltaPhysicalAttack) },
                { "magic_attack", grown(cortegePropertyDef.baseMagicAttack, cortegePropertyDef.deltaMagicAttack) },
                { "physical_defence", grown(cortegePropertyDef.basePhysicalDefence, cortegePropertyDef.deltaPhysicalDefence) },
                { "magic_defence", grown(cortegePropertyDef.baseMagicDefence, cortegePropertyDef.deltaMagicDefence) },
                { "duck", v(cortegePropertyDef.baseDuck) }, { "veracity", v(cortegePropertyDef.baseVeracity) },
                { "erupt_rate", v(cortegePropertyDef.baseEruptRate) }, { "against_erupt_rate", v(cortegePropertyDef.baseAgainstEruptRate) },
                { "attack_speed", v(cortegePropertyDef.baseAttackSpeed) }, { "move_speed", v(cortegePropertyDef.baseMoveSpeed) },
                { "damage_scope", v(cortegePropertyDef.baseDamageScope) }, { "cur_energy", v(cortegePropertyDef.baseInitEnergy) },
                { "attack_reply", v(cortegePropertyDef.baseAttackReply) }, { "auto_reply", v(cortegePropertyDef.autoReply) },
                { "normal_skill_id", v(cortegePropertyDef.normalSkillId) }, { "talent_skill_id", v(cortegePropertyDef.talentSkillId) },
                { "awake_skill_id", v(cortegePropertyDef.awakeSkillId) }, { "talent_skill_level", 1 }, { "awake_skill_level", 1 },
                { "cycle_skill_order", "1" }, { "open_talent", "" },
            };
            foreach (string zero in new[] { "absolute_damage", "absolute_defence", "veracity_rate", "duck_rate", "erupt_value", "against_erupt_value",
                "erupt_damage", "erupt_tenacity", "cure_effect", "cure_effect_rate", "talisman_absolute_damage_rate", "talisman_absolute_defence_rate",
                "big_attack_skill_id", "big_defence_skill_id", "big_all_skill_id", "big_attack_skill_level", "big_defence_skill_level",
                "big_all_skill_level", "big_attack_plus_skill_level", "big_defence_plus_skill_level", "big_all_plus_skill_level",
                "pvp_auto_skill_id", "pvp_auto_skill_level", "pvp_auto_skill_type" })
                hero[zero] = 0;
            return hero;
        }

        // MSGEVENT_BATTLE {tollgate_id, fight_id, skill_series, is_win}: FIGHT_MSG_REQUEST {is_win, monster_prize, fight_prize}.
        // A win takes the strength and gives the tollgate's silver and exp; the changed values are pushed first.
        static void TollgateResult(Session s, Dictionary<string, object> msg)
        {
            int tollgate = int.Parse((string)msg["tollgate_id"]);
            int fightId = int.Parse((string)msg["fight_id"]);
            bool win = (string)msg["is_win"] == "1";
            Dictionary<string, string> config = Tollgate(tollgate);
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> prize = D(), roleAttrs = D(), heroAttrs = D(), mapData = null, tollgateData = null;
            long heroId = 0;
            List<int[]> firstPrizes = new List<int[]>();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (r.FightId == 0 || r.FightId != fightId || r.FightTollgate != tollgate || config == null)
                {
                    result = eMsgResponseType.illegalParams;
                    win = false;
                }
                r.FightId = 0;
                if (win)
                {
                    int exp = int.Parse(config["exp"]);
                    r[RolePropertyDef.strength] -= int.Parse(config["strength_consume"]);
                    r[RolePropertyDef.silverCoin] += int.Parse(config["silver"]);
                    Attr(roleAttrs, (int)RolePropertyDef.strength, r[RolePropertyDef.strength]);
                    Attr(roleAttrs, (int)RolePropertyDef.silverCoin, r[RolePropertyDef.silverCoin]);
                    Cortege hero = r.Corteges.Find(c => c[cortegePropertyDef.equipOrder] == 1);
                    heroId = hero.Id;
                    if (GainExp(hero, exp))
                    {
                        r[RolePropertyDef.Level] = hero[cortegePropertyDef.level];
                        Attr(roleAttrs, (int)RolePropertyDef.Level, r[RolePropertyDef.Level]);
                        Attr(heroAttrs, (int)cortegePropertyDef.level, hero[cortegePropertyDef.level]);
                    }
                    Attr(heroAttrs, (int)cortegePropertyDef.curExp, hero[cortegePropertyDef.curExp]);
                    Attr(heroAttrs, (int)cortegePropertyDef.nextExp, hero[cortegePropertyDef.nextExp]);
                    prize["1"] = new Dictionary<string, object> { { "object_type", (int)ObjectType.roleExp }, { "attach_type", 0 }, { "attach_count", exp } };
                    TollgateState state;
                    if (!r.Tollgates.TryGetValue(tollgate, out state))
                        r.Tollgates[tollgate] = state = new TollgateState { MapId = int.Parse(config["map_id"]) };
                    if (!r.Maps.ContainsKey(state.MapId))
                    {
                        r.Maps[state.MapId] = new MapState();
                        mapData = new Dictionary<string, object>
                        {
                            { "map_id", state.MapId }, { "star_count", 0 }, { "is_get_low_prize", false }, { "is_get_mid_prize", false }, { "is_get_high_prize", false },
                        };
                    }
                    if (!state.IsPassed)
                        firstPrizes = FirstPrizes(tollgate);
                    foreach (int[] p in firstPrizes)
                        prize[(prize.Count + 1).ToString()] = new Dictionary<string, object> { { "object_type", p[0] }, { "attach_type", p[1] }, { "attach_count", p[2] } };
                    state.FightCount++;
                    state.IsPassed = true;
                    tollgateData = new Dictionary<string, object>
                    {
                        { "map_id", state.MapId }, { "tollgate_id", tollgate }, { "fight_count", state.FightCount }, { "is_passed", state.IsPassed },
                    };
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " fight at tollgate " + tollgate + (win ? " won" : " lost") + ", result " + result);
            if (roleAttrs.Count > 0)
                s.Send(eMsgEventID.eMsgPlayerAttributeUpdate, Attrs(s.Account.Role.Id, ObjectType.role, roleAttrs));
            if (heroAttrs.Count > 0)
                s.Send(eMsgEventID.eMsgPlayerAttributeUpdate, Attrs(heroId, ObjectType.cortege, heroAttrs));
            foreach (int[] p in firstPrizes)
                RolePush.Grant(s, s.Server.Players, s.Account.Role, p[0], p[1], p[2]);
            RolePush.TeamFightCapacity(s, s.Account.Role);
            if (mapData != null)
                s.Send(eMsgEventID.eMsgGetMapData, mapData);
            if (tollgateData != null)
            {
                s.Send(eMsgEventID.eMsgGetTollgateData, tollgateData);
                CampaignHandlers.Won(s, tollgate);
                TutorialHandlers.TollgateWon(s);
                TaskHandlers.TollgateWon(s);
            }
            s.SendCommon(eMsgRequestType.FIGHT_MSG_REQUEST, result, new Dictionary<string, object>
            {
                { "is_win", win ? 1 : 0 }, { "monster_prize", prize }, { "fight_prize", D() },
            });
        }

        // Exp within the level; each need_exp reached is a level up, the rest carried over. True when the level changed.
        public static bool GainExp(Cortege hero, int exp)
        {
            long level = Math.Max(1, hero[cortegePropertyDef.level]), cur = hero[cortegePropertyDef.curExp] + exp;
            List<long> need = NeedExp();
            bool up = false;
            while (level < need.Count && cur >= need[(int)level - 1])
            {
                cur -= need[(int)level - 1];
                level++;
                up = true;
            }
            hero[cortegePropertyDef.level] = level;
            hero[cortegePropertyDef.curExp] = cur;
            // The stats follow the new level (Refresh's next exp is a hero's, the role's own is role_level_config's).
            if (up)
                hero.Refresh();
            hero[cortegePropertyDef.nextExp] = need[(int)level - 1];
            return up;
        }

        static void Attr(Dictionary<string, object> attrs, int type, long value)
        {
            attrs[(attrs.Count + 1).ToString()] = new Dictionary<string, object> { { "type", type }, { "value", value } };
        }

        // gsModifyAttr as GameData.RecvModifyAttribute reads it: {id, unit_type, attr_list{n: {type, value}}}.
        static Dictionary<string, object> Attrs(long id, ObjectType unit, Dictionary<string, object> attrs)
        {
            return new Dictionary<string, object> { { "id", id }, { "unit_type", (int)unit }, { "attr_list", attrs } };
        }

        // The client's config files: Resources/Config under GAMESERVER_RESOURCES, else the nearest Resources/ above the program.
        public static string Config(string rel)
        {
            string dir = Environment.GetEnvironmentVariable("GAMESERVER_RESOURCES");
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); dir == null && d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Resources", "Config")))
                    dir = Path.Combine(d.FullName, "Resources");
            }
            return Path.Combine(dir ?? "Resources", "Config", rel);
        }

        // tollgate_base_config's row for the tollgate, by column name; null when it has none.
        public static Dictionary<string, string> Tollgate(int id)
        {
            string[] lines = File.ReadAllLines(Config("csv_config/tollgate_base_config.csv"));
            string[] head = lines[0].Split(',');
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split(',');
                if (cells[0] != id.ToString())
                    continue;
                Dictionary<string, string> row = new Dictionary<string, string>();
                for (int c = 0; c < head.Length && c < cells.Length; c++)
                    row[head[c]] = cells[c];
                return row;
            }
            return null;
        }

        // The first tier of tollgate_monster_prize_config's row ("type|attach|count/..."), given at the tollgate's first win
        // beside its exp, but for its silver: the base config's silver column, paid at every win.
        static List<int[]> FirstPrizes(int id)
        {
            foreach (string line in File.ReadAllLines(Config("csv_config/tollgate_monster_prize_config.csv")))
            {
                string[] cells = line.Split(',');
                if (cells[0] == id.ToString() && cells.Length > 1 && cells[1] != "")
                    return CampaignHandlers.PrizeList(cells[1]).FindAll(p => p[0] != (int)ObjectType.silverCoin);
            }
            return new List<int[]>();
        }

        // cortege_base by type id: its header names the cortegePropertyDef of each column.
        static Dictionary<int, Dictionary<int, long>> Corteges()
        {
            string[] lines = File.ReadAllLines(Config("csv_config/cortege_base.csv"));
            string[] head = lines[0].Split(',');
            Dictionary<int, Dictionary<int, long>> all = new Dictionary<int, Dictionary<int, long>>();
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split(',');
                Dictionary<int, long> row = new Dictionary<int, long>();
                long n;
                for (int c = 0; c < head.Length && c < cells.Length; c++)
                    if (long.TryParse(cells[c], out n))
                        row[int.Parse(head[c])] = n;
                long type;
                if (row.TryGetValue((int)cortegePropertyDef.typeId, out type) && !all.ContainsKey((int)type))
                    all[(int)type] = row;
            }
            return all;
        }

        // role_level_config's need_exp by level (index level - 1).
        static List<long> NeedExp()
        {
            List<long> need = new List<long>();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Config("json_config/role_level_config.json"))))
                foreach (JsonElement e in doc.RootElement.EnumerateArray())
                    need.Add(e.GetProperty("need_exp").GetInt64());
            return need;
        }
    }
}
