// The Loulan expedition as LouLanUIHandle, LouLanData and LouLanEnemyUIHandle read it: a day's fight and refresh chances,
// three rivals (robots, type 2) at rising strength, a fight the client plays out itself and reports, the score and streak
// it earns, and the roles ranked by score.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
    public partial class Role
    {
        // The expedition's day (days since 1970) its chances were last given, what is left of them, the score and streak,
        // the seed its three rivals are drawn from, the rivals beaten, the fight handed out (0: none) and against whom.
        public long LoulanDay;
        public int LoulanChances, LoulanBought, LoulanRefreshes, LoulanScore, LoulanStreak, LoulanSeed, LoulanFightId, LoulanFightOrder;
        // The prize hero chosen (cortege_prize_list's index).
        public int LoulanPrizeIndex = 1;
        public List<int> LoulanBeaten = new List<int>();
    }

    public static class LoulanHandlers
    {
        const int Chances = 5, Refreshes = 3, Robot = 2, ChangeLevel = 40;
        // The client's _LouLanChanceCost by buy order.
        static readonly int[] BuyCost = { 0, 10, 20, 40, 80, 160 };
        // The heroes each rival's lineup draws from, and the prize heroes (cortege_prize_list).
        static readonly int[] Heroes = { 110013001, 110013002, 110013003, 110013004, 110013005, 110013006 };
        static readonly int[] PrizeHeroes = { 110013020, 110013028, 110022074 };

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.eMIPhpLouLanInfo] = Info;
            server.Events[eMsgEventID.eMIPhpLouLanEnemy] = Challenge;
            server.Events[eMsgEventID.eMIPhpLouLanBuyChance] = Buy;
            server.Events[eMsgEventID.eMIPhpLouLanRefresh] = Refresh;
            server.Events[eMsgEventID.eMIPhpLouLanSetPrise] = SetPrize;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        static void NewDay(Role r)
        {
            long day = Players.Now() / 86400;
            if (r.LoulanDay == day) return;
            r.LoulanDay = day;
            r.LoulanChances = Chances;
            r.LoulanBought = 0;
            r.LoulanRefreshes = Refreshes;
            r.LoulanBeaten.Clear();
            r.LoulanSeed = Random.Shared.Next(1, 1 << 30);
        }

        // Rival 1..3: its level rises with its order; its lineup is order heroes.
        static int RivalLevel(Role r, int order)
        {
            return (int)Math.Max(1, r[RolePropertyDef.Level] - 6 + 3 * order);
        }

        static int[] RivalHeroes(Role r, int order)
        {
            int[] heroes = new int[order];
            for (int i = 0; i < order; i++) heroes[i] = Heroes[(r.LoulanSeed + order + i) % Heroes.Length];
            return heroes;
        }

        static Dictionary<string, object> Rival(Role r, int order)
        {
            JsonElement first = Config.Json("first_name_list"), second = Config.Json("male_second_name_list");
            int level = RivalLevel(r, order), seed = r.LoulanSeed + order;
            Dictionary<string, object> list = D();
            foreach (int h in RivalHeroes(r, order)) list[(list.Count + 1).ToString()] = h;
            return new Dictionary<string, object>
            {
                { "order", order }, { "id", seed }, { "type", Robot }, { "rank", 0 }, { "challenged", r.LoulanBeaten.Contains(order) },
                { "name", first[seed % first.GetArrayLength()].GetString() + second[seed / 7 % second.GetArrayLength()].GetString() },
                { "level", level }, { "show_type", Players.MainHeroType(seed % 2) }, { "power", level * 100 * order },
                { "challenge_score", 2 * order }, { "win_score", 10 * order }, { "cortege_list", list },
            };
        }

        // Roles with a score, best first: the top list entries and each role's rank.
        static List<Role> Ranked(Players players)
        {
            List<Role> ranked = new List<Role>();
            foreach (Account a in players.Accounts.Values)
                if (a.Role != null && a.Role.LoulanScore > 0) ranked.Add(a.Role);
            ranked.Sort((x, y) => y.LoulanScore.CompareTo(x.LoulanScore));
            return ranked;
        }

        // requestLoulanData {plus_data{...}}.
        static void SendInfo(Session s)
        {
            Dictionary<string, object> plus = D(), top = D(), enemies = D(), prizes = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                NewDay(r);
                List<Role> ranked = Ranked(s.Server.Players);
                foreach (Role t in ranked)
                    top[(top.Count + 1).ToString()] = new Dictionary<string, object>
                    {
                        { "id", t.Id }, { "name", t.Name }, { "show_type", t[RolePropertyDef.showType] }, { "level", t[RolePropertyDef.Level] },
                        { "rank", top.Count + 1 }, { "score", t.LoulanScore },
                    };
                for (int order = 1; order <= 3; order++) enemies[order.ToString()] = Rival(r, order);
                for (int i = 0; i < PrizeHeroes.Length; i++) prizes[(i + 1).ToString()] = PrizeHeroes[i];
                plus = new Dictionary<string, object>
                {
                    { "show_top", false }, { "is_open", true }, { "streak", r.LoulanStreak }, { "streak_score", 2 * r.LoulanStreak },
                    { "background", Math.Min(3, 1 + r.LoulanStreak / 2) }, { "rank", ranked.IndexOf(r) + 1 }, { "score", r.LoulanScore },
                    { "bought_count", r.LoulanBought }, { "fight_chance", r.LoulanChances }, { "max_fight_chance", Chances },
                    { "refresh_chance", r.LoulanRefreshes }, { "max_refresh_chance", Refreshes }, { "prize_index", r.LoulanPrizeIndex },
                    { "change_min_level", ChangeLevel }, { "change_min_times", 0 }, { "change_cur_times", 0 },
                    { "cortege_prize_list", prizes }, { "top_list", top }, { "enemy_list", enemies },
                };
            }
            s.SendCommon(eMsgRequestType.eMRtLouLanInfo, eMsgResponseType.success, new Dictionary<string, object> { { "plus_data", plus } });
        }

        // gsLoulanRequestData {flag, fight_id, check_str}: flag 0 asks for the expedition; 1 (won) or 2 (lost) reports the fight
        // handed out, which takes a chance. A win scores the rival's win_score and the streak's, a loss its challenge_score and
        // ends the streak; silver is ten times the score. Reply loulanChallengeResult {host_win, award_score, award_silver}.
        static void Info(Session s, Dictionary<string, object> msg)
        {
            int flag = Convert.ToInt32(msg["flag"]);
            if (flag == 0)
            {
                SendInfo(s);
                return;
            }
            eMsgResponseType answer = eMsgResponseType.success;
            bool win = flag == 1;
            int score = 0;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (r.LoulanFightId == 0 || r.LoulanFightId != Convert.ToInt32(msg["fight_id"]))
                {
                    answer = eMsgResponseType.illegalParams;
                    win = false;
                }
                else
                {
                    r.LoulanChances--;
                    Dictionary<string, object> rival = Rival(r, r.LoulanFightOrder);
                    score = win ? (int)rival["win_score"] + 2 * r.LoulanStreak : (int)rival["challenge_score"];
                    r.LoulanStreak = win ? r.LoulanStreak + 1 : 0;
                    if (win) r.LoulanBeaten.Add(r.LoulanFightOrder);
                    r.LoulanScore += score;
                    RolePush.AddProperty(s, r, RolePropertyDef.silverCoin, 10 * score);
                }
                r.LoulanFightId = 0;
            }
            s.SendCommon(eMsgRequestType.eMRtLouLanEnemy, answer, new Dictionary<string, object>
            {
                { "host_win", win ? 1 : 0 }, { "award_score", score }, { "award_silver", 10 * score },
            });
        }

        // gsLoulanChallenge {enemy_order, enemy_id, enemy_type}: with a chance left, the fight against that rival
        // (loulanChallengeResult {fight_data}), for the client to play out and report.
        static void Challenge(Session s, Dictionary<string, object> msg)
        {
            int order = Convert.ToInt32(msg["enemy_order"]);
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                NewDay(r);
                if (order < 1 || order > 3 || Convert.ToInt64(msg["enemy_id"]) != r.LoulanSeed + order)
                    answer = eMsgResponseType.illegalParams;
                else if (r.LoulanChances <= 0)
                    answer = eMsgResponseType.noAttackCount;
                else
                {
                    r.LoulanFightId = FightHandlers.nextFightId++;
                    r.LoulanFightOrder = order;
                    int[] heroes = RivalHeroes(r, order);
                    reply["fight_data"] = FightHandlers.FightData(r, (int)FightType.loulanFight, r.LoulanFightId, Random.Shared.Next(1, int.MaxValue),
                        new[] { heroes }, RivalLevel(r, order));
                }
            }
            s.SendCommon(eMsgRequestType.eMRtLouLanEnemy, answer, reply);
        }

        // gsLoulanBuyChance {buy_order}: the next purchase of the day (up to five) for its gold; loulanBuyChanceResult
        // {new_bought_count, new_fight_chance}.
        static void Buy(Session s, Dictionary<string, object> msg)
        {
            int order = Convert.ToInt32(msg["buy_order"]);
            eMsgResponseType answer = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                NewDay(r);
                if (order != r.LoulanBought + 1 || order >= BuyCost.Length)
                    answer = eMsgResponseType.noEnoughCount;
                else if (r[RolePropertyDef.goldCoin] < BuyCost[order])
                    answer = eMsgResponseType.noEnoughGold;
                else
                {
                    RolePush.AddProperty(s, r, RolePropertyDef.goldCoin, -BuyCost[order]);
                    r.LoulanBought++;
                    r.LoulanChances++;
                }
                reply["new_bought_count"] = r.LoulanBought;
                reply["new_fight_chance"] = r.LoulanChances;
            }
            s.SendCommon(eMsgRequestType.eMRtLouLanBuyChance, answer, reply);
        }

        // gsLoulanRefreshEnemy {flag}: a refresh chance for three new rivals; loulanRefreshEnemy, then the expedition anew.
        static void Refresh(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType answer = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                NewDay(r);
                if (r.LoulanRefreshes <= 0)
                    answer = eMsgResponseType.noEnoughCount;
                else
                {
                    r.LoulanRefreshes--;
                    r.LoulanSeed = Random.Shared.Next(1, 1 << 30);
                    r.LoulanBeaten.Clear();
                }
            }
            s.SendCommon(eMsgRequestType.eMRtLouLanRefresh, answer, D());
            if (answer == eMsgResponseType.success)
                SendInfo(s);
        }

        // gsLoulanChangePrizeIndex {prize_index}: from change_min_level, the prize hero chosen; loulanChangePrizeIndex {prize_index}.
        static void SetPrize(Session s, Dictionary<string, object> msg)
        {
            int index = Convert.ToInt32(msg["prize_index"]);
            eMsgResponseType answer = eMsgResponseType.success;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                if (index < 1 || index > PrizeHeroes.Length)
                    answer = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.Level] < ChangeLevel)
                    answer = eMsgResponseType.roleLessLevel;
                else
                    r.LoulanPrizeIndex = index;
                index = r.LoulanPrizeIndex;
            }
            s.SendCommon(eMsgRequestType.eMRtLouLanSetPrize, answer, new Dictionary<string, object> { { "prize_index", index } });
        }
    }
}
