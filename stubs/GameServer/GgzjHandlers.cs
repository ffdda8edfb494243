// Pass-and-slay (guoguanzhanjiang) as GGZJMainHandle, GGZJBuffShop and FightEndMsg read it: 18 rounds fought in turn at
// one of three difficulties for the activity coins ggzj_enemy_prize_config names, the lineup's HP and energy carried from
// fight to fight, a box a passed round, a buff shop paid in coins, and a reset (once a day) that turns the coins into
// exploit and silver.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public partial class Role
    {
        public int GgzjRound = 1, GgzjCoin, GgzjFightId, GgzjFightSeed, GgzjDifficulty;
        public long GgzjResetDay;
        // Rounds whose box is still closed; the lineup's state by equip order (HP in percent, energy); buffs by order and value.
        public List<int> GgzjBoxes = new List<int>();
        public Dictionary<int, int[]> GgzjLineup = new Dictionary<int, int[]>();
        public Dictionary<int, Dictionary<string, int>> GgzjBuffs = new Dictionary<int, Dictionary<string, int>>();
        public List<GgzjGoods> GgzjShop = new List<GgzjGoods>();
        // What the boxes gave since the last reset, by object type.
        public Dictionary<int, int> GgzjTotal = new Dictionary<int, int>();
    }

    public class GgzjGoods
    {
        public string Type = string.Empty;
        public int Count, Value, Price;
        public bool Sold;
    }

    public static class GgzjHandlers
    {
        const int RefreshCost = 200, MainHeroMaxEnergy = 1500, OtherHeroMaxEnergy = 1000, BoxSilverPerRound = 500;
        static readonly string[] BuffTypes = { "cur_hp", "cur_energy", "max_hp", "physical_defence", "physical_attack", "magic_defence" };
        // The heroes each round's enemy fields, in turn.
        static readonly int[] EnemyTypes = { 110013001, 110013002, 110013003, 110013004 };

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.eMET_ACTIVITY_0089] = Data;
            server.Events[eMsgEventID.eMET_ACTIVITY_0087] = Reset;
            server.Events[eMsgEventID.GGZJRefreshBuffShop] = RefreshShop;
            server.Events[eMsgEventID.GGZJBuyBuff] = BuyBuff;
            server.Events[eMsgEventID.eMET_ACTIVITY_0090] = Attack;
            server.Events[eMsgEventID.eMET_ACTIVITY_0091] = Result;
            server.Events[eMsgEventID.eMET_ACTIVITY_0094] = OpenBox;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        static List<Cortege> Lineup(Role r)
        {
            return r.Corteges.FindAll(c => c[cortegePropertyDef.equipOrder] > 0);
        }

        static int[] State(Role r, int order)
        {
            int[] st;
            if (!r.GgzjLineup.TryGetValue(order, out st)) r.GgzjLineup[order] = st = new[] { 100, 0 };
            return st;
        }

        static Dictionary<string, object> LineupStatus(Role r)
        {
            Dictionary<string, object> list = D();
            foreach (Cortege c in Lineup(r))
            {
                int[] st = State(r, (int)c[cortegePropertyDef.equipOrder]);
                list[c[cortegePropertyDef.equipOrder].ToString()] = new Dictionary<string, object> { { "cur_hp", st[0] }, { "cur_energy", st[1] } };
            }
            return list;
        }

        static Dictionary<string, object> Buffs(Role r)
        {
            Dictionary<string, object> list = D();
            foreach (KeyValuePair<int, Dictionary<string, int>> b in r.GgzjBuffs)
            {
                Dictionary<string, object> one = D();
                foreach (KeyValuePair<string, int> v in b.Value) one[v.Key] = v.Value;
                list[b.Key.ToString()] = one;
            }
            return list;
        }

        // Six goods: a buff type, how many of the lineup it reaches, its value (energy points, else percent) and its price in coins.
        static void NewShop(Role r)
        {
            Random draw = new Random(r.GgzjRound * 7919 + r.GgzjCoin);
            r.GgzjShop.Clear();
            for (int i = 0; i < 6; i++)
            {
                string type = BuffTypes[draw.Next(BuffTypes.Length)];
                int count = 1 + draw.Next(3);
                r.GgzjShop.Add(new GgzjGoods { Type = type, Count = count, Value = type == "cur_energy" ? 300 : 10 * (1 + draw.Next(2)), Price = 10 * count });
            }
        }

        static Dictionary<string, object> Shop(Role r)
        {
            if (r.GgzjShop.Count == 0) NewShop(r);
            Dictionary<string, object> list = D();
            foreach (GgzjGoods g in r.GgzjShop)
                list[(list.Count + 1).ToString()] = new Dictionary<string, object>
                {
                    { "type", g.Type }, { "count", g.Count }, { "value", g.Value }, { "price", g.Price }, { "is_sell", !g.Sold },
                };
            return list;
        }

        // The round's enemy: its name, level (the difficulty adds five a step) and heroes.
        static string EnemyName(int round)
        {
            JsonElement first = Config.Json("first_name_list"), second = Config.Json("male_second_name_list");
            return first[round % first.GetArrayLength()].GetString() + second[(round * 3) % second.GetArrayLength()].GetString();
        }

        static int EnemyLevel(int round, int difficulty)
        {
            return 2 * round + 5 * difficulty;
        }

        static int[] Enemies(int round)
        {
            int[] wave = new int[Math.Min(3, 1 + round / 6)];
            for (int i = 0; i < wave.Length; i++) wave[i] = EnemyTypes[(round + i) % EnemyTypes.Length];
            return wave;
        }

        static Dictionary<string, object> Prizes(Dictionary<int, int> prizes)
        {
            Dictionary<string, object> list = D();
            foreach (KeyValuePair<int, int> p in prizes)
                list[(list.Count + 1).ToString()] = new Dictionary<string, object> { { "object_type", p.Key }, { "attach_type", 0 }, { "attach_count", p.Value } };
            return list;
        }

        // gsGetGGZJData {flag} -> getGGZJData: the run as it stands.
        static void Data(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> data;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                Dictionary<string, object> boxes = D(), enemies = D();
                foreach (int b in r.GgzjBoxes) boxes[b.ToString()] = 1;
                foreach (int t in Enemies(r.GgzjRound)) enemies[(enemies.Count + 1).ToString()] = t;
                data = new Dictionary<string, object>
                {
                    { "can_reset", r.GgzjResetDay != Players.Now() / 86400 }, { "activity_coin", r.GgzjCoin }, { "cur_round", r.GgzjRound },
                    { "prize_data", boxes }, { "my_buff_plus", Buffs(r) }, { "my_lineup_status", LineupStatus(r) }, { "buff_shop_data", Shop(r) },
                    { "enemy_name", EnemyName(r.GgzjRound) }, { "enemy_level", EnemyLevel(r.GgzjRound, 0) }, { "enemy_cortege_list", enemies },
                    { "total_prize", Prizes(r.GgzjTotal) },
                };
            }
            s.SendCommon(eMsgRequestType.eMRT_ACTIVITY_0022, eMsgResponseType.success, data);
        }

        // gsResetGGZJData {flag} -> ResetGGZJData: once a day and with every box opened, the coins become exploit (a hundredth,
        // rounded up) and as much silver, and the run starts again.
        static void Reset(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType answer = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                long day = Players.Now() / 86400;
                if (r.GgzjResetDay == day || r.GgzjBoxes.Count > 0)
                    answer = eMsgResponseType.noEnoughCount;
                else
                {
                    RolePush.AddProperty(s, r, RolePropertyDef.exploit, (r.GgzjCoin + 99) / 100);
                    RolePush.AddProperty(s, r, RolePropertyDef.silverCoin, r.GgzjCoin);
                    r.GgzjResetDay = day;
                    r.GgzjRound = 1;
                    r.GgzjCoin = 0;
                    r.GgzjLineup.Clear();
                    r.GgzjBuffs.Clear();
                    r.GgzjTotal.Clear();
                    r.GgzjShop.Clear();
                }
            }
            s.SendCommon(eMsgRequestType.eMRT_ACTIVITY_0023, answer, D());
        }

        // gsRefreshBuffShop {flag} -> RefreshBuffShop {activity_coin, buff_shop_data}: new goods for RefreshCost coins.
        static void RefreshShop(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (r.GgzjCoin < RefreshCost)
                    answer = eMsgResponseType.noEnoughCount;
                else
                {
                    r.GgzjCoin -= RefreshCost;
                    NewShop(r);
                }
                reply["activity_coin"] = r.GgzjCoin;
                reply["buff_shop_data"] = Shop(r);
            }
            s.SendCommon(eMsgRequestType.eMRT_ACTIVITY_0024, answer, reply);
        }

        // gsBuyGGZJBuff {goods_no, target "1|3|"} -> BuyGGZJBuff {activity_coin, my_buff_plus, my_lineup_status, goods_no}: the
        // goods' buff on as many of the lineup as it reaches (or all of a smaller lineup), for its price.
        static void BuyBuff(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                int no = int.Parse((string)msg["goods_no"]);
                GgzjGoods g = no >= 1 && no <= r.GgzjShop.Count ? r.GgzjShop[no - 1] : null;
                List<int> orders = Lineup(r).ConvertAll(c => (int)c[cortegePropertyDef.equipOrder]);
                List<int> targets = new List<int>();
                foreach (string t in ((string)msg["target"]).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                    if (orders.Contains(int.Parse(t)) && !targets.Contains(int.Parse(t))) targets.Add(int.Parse(t));
                if (g == null || g.Sold || (targets.Count != g.Count && targets.Count != orders.Count))
                    answer = eMsgResponseType.illegalParams;
                else if (r.GgzjCoin < g.Price)
                    answer = eMsgResponseType.noEnoughCount;
                else
                {
                    r.GgzjCoin -= g.Price;
                    g.Sold = true;
                    foreach (int o in targets)
                    {
                        int[] st = State(r, o);
                        if (g.Type == "cur_hp") st[0] = Math.Min(100, st[0] + g.Value);
                        else if (g.Type == "cur_energy") st[1] = Math.Min(o == 1 ? MainHeroMaxEnergy : OtherHeroMaxEnergy, st[1] + g.Value);
                        else
                        {
                            if (!r.GgzjBuffs.ContainsKey(o)) r.GgzjBuffs[o] = new Dictionary<string, int>();
                            int had;
                            r.GgzjBuffs[o].TryGetValue(g.Type, out had);
                            r.GgzjBuffs[o][g.Type] = had + g.Value;
                        }
                    }
                    reply["my_buff_plus"] = Buffs(r);
                    reply["my_lineup_status"] = LineupStatus(r);
                    reply["goods_no"] = no;
                }
                reply["activity_coin"] = r.GgzjCoin;
            }
            s.SendCommon(eMsgRequestType.eMRT_ACTIVITY_0025, answer, reply);
        }

        // gsGGZJAttackRequest {difficulty 0-2}: the round's fight (eMsgEventID_FightData), the lineup at its carried HP and energy
        // and with its buffs; a role below the round's level (GGZJConfig.LevelLimit) is refused.
        static void Attack(Session s, Dictionary<string, object> msg)
        {
            int difficulty = int.Parse((string)msg["difficulty"]);
            Dictionary<string, object> fight = null;
            eMsgResponseType answer = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                int need = r.GgzjRound == 13 ? 35 : r.GgzjRound == 16 ? 40 : 0;
                if (difficulty < 0 || difficulty > 2 || r.GgzjRound > 18)
                    answer = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.Level] < need)
                    answer = eMsgResponseType.roleLessLevel;
                else
                {
                    r.GgzjFightId = FightHandlers.nextFightId++;
                    r.GgzjFightSeed = Random.Shared.Next(1, int.MaxValue);
                    r.GgzjDifficulty = difficulty;
                    fight = FightHandlers.FightData(r, (int)FightType.guoguanzhanjiangFight, r.GgzjFightId, r.GgzjFightSeed,
                        new[] { Enemies(r.GgzjRound) }, EnemyLevel(r.GgzjRound, difficulty));
                    foreach (object h in ((Dictionary<string, object>)fight["attack_lineup"]).Values)
                    {
                        Dictionary<string, object> hero = (Dictionary<string, object>)h;
                        int order = Convert.ToInt32(hero["equip_order"]);
                        Dictionary<string, int> plus;
                        if (r.GgzjBuffs.TryGetValue(order, out plus))
                            foreach (KeyValuePair<string, int> p in plus)
                                hero[p.Key] = Convert.ToInt64(hero[p.Key]) * (100 + p.Value) / 100;
                        int[] st = State(r, order);
                        hero["cur_hp"] = Convert.ToInt64(hero["max_hp"]) * st[0] / 100;
                        hero["cur_energy"] = st[1];
                    }
                }
            }
            if (fight == null)
                s.SendCommon(eMsgRequestType.GGZJAttackRequest, answer, D());
            else
                s.Send(eMsgEventID.eMsgEventID_FightData, fight);
        }

        // gsGGZJAttackResult {fight_id, is_win, lineup_status{n: {cur_hp, cur_energy, order}}} -> GGZJAttackResult {activity_coin (won),
        // guest_name, guest_level, guest_total_fight, Exp}: a win keeps the lineup's state, gives the round's coins for the difficulty
        // fought, closes the round's box and opens the next round.
        static void Result(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (r.GgzjFightId == 0 || r.GgzjFightId.ToString() != (string)msg["fight_id"] || (string)msg["is_win"] != "1")
                    answer = eMsgResponseType.illegalParams;
                else
                {
                    foreach (object o in ((Dictionary<string, object>)msg["lineup_status"]).Values)
                    {
                        Dictionary<string, object> st = (Dictionary<string, object>)o;
                        int[] state = State(r, int.Parse((string)st["order"]));
                        state[0] = int.Parse((string)st["cur_hp"]);
                        state[1] = int.Parse((string)st["cur_energy"]);
                    }
                    int coins = int.Parse(Config.Json("ggzj_enemy_prize_config")[r.GgzjRound - 1].GetProperty("activity_coin").GetProperty(r.GgzjDifficulty.ToString()).GetString());
                    r.GgzjCoin += coins;
                    r.GgzjBoxes.Add(r.GgzjRound);
                    reply["activity_coin"] = coins;
                    reply["guest_name"] = EnemyName(r.GgzjRound);
                    reply["guest_level"] = EnemyLevel(r.GgzjRound, r.GgzjDifficulty);
                    reply["guest_total_fight"] = 0;
                    reply["Exp"] = 0;
                    r.GgzjRound++;
                }
                r.GgzjFightId = 0;
            }
            s.SendCommon(eMsgRequestType.ACTIVITY_GGZJ_FIGHT_RETURN, answer, reply);
        }

        // gsGGZJGetPrize {round_no} -> GGZJGetPrize {round_no, prize, silver_count, total_prize}: a passed round's closed box gives
        // silver by the round, and gold on every third round.
        static void OpenBox(Session s, Dictionary<string, object> msg)
        {
            int round = int.Parse((string)msg["round_no"]);
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> reply = new Dictionary<string, object> { { "round_no", round } };
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (!r.GgzjBoxes.Remove(round))
                    answer = eMsgResponseType.illegalParams;
                else
                {
                    Dictionary<int, int> prize = new Dictionary<int, int>();
                    if (round % 3 == 0) prize[(int)ObjectType.goldCoin] = 10 * round / 3;
                    int silver = BoxSilverPerRound * round, had;
                    foreach (KeyValuePair<int, int> p in prize)
                        RolePush.Grant(s, s.Server.Players, r, p.Key, 0, p.Value);
                    RolePush.AddProperty(s, r, RolePropertyDef.silverCoin, silver);
                    prize[(int)ObjectType.silverCoin] = silver;
                    foreach (KeyValuePair<int, int> p in prize)
                    {
                        r.GgzjTotal.TryGetValue(p.Key, out had);
                        r.GgzjTotal[p.Key] = had + p.Value;
                    }
                    prize.Remove((int)ObjectType.silverCoin);
                    reply["prize"] = Prizes(prize);
                    reply["silver_count"] = silver;
                    reply["total_prize"] = Prizes(r.GgzjTotal);
                }
            }
            s.SendCommon(eMsgRequestType.eMRT_ACTIVITY_0028, answer, reply);
        }
    }
}
