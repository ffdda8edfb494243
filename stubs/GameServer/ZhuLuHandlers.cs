// The central plains (ZhuLu), as ZhuLuViewHandler and its panels read it: cities opened by the official rank (bought with
// silver and the campaign's stars), taken by a first fight, guarded by a hero and then paying silver by the hour, fought
// again for their prizes (elite fights, a few a day, more bought with gold), and the search with treasure maps. An elite
// win may bring a city boss (ZhuluBoss: fights, friends invited to help, a broadcast).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
    // A city's Status as the client's CityStatus numbers it.
    public class CityState
    {
        public const int Opened = 1, Taken = 2, Guarded = 3;
        public int Status;
        public long GuardId;
        // Silver is counted from this time while the city has a guard.
        public long SilverFrom;
    }

    public class EliteBoss
    {
        public long Id;
        public int City;
        public long Hp, MaxHp, FightTime;
        public int FightChance;
        public List<long> Invited = new List<long>();
        public Dictionary<long, long> Damage = new Dictionary<long, long>();
    }

    public partial class Role
    {
        public Dictionary<int, CityState> Cities = new Dictionary<int, CityState>();
        // The day (days since 1970) the elite fight counts were last given out.
        public long ZhuluDay;
        // The city fight handed out and not reported yet (0: none), its city and seed.
        public int CityFightId, CityFightCity;
        public List<EliteBoss> EliteBosses = new List<EliteBoss>();
        public long NextEliteBossId = 1, EliteCastTime;
        public int TaishouChance, EliteBossFightId;
        public long EliteBossFighting;
    }

    public static class ZhuLuHandlers
    {
        const int EliteFightsADay = 3, CityMonsterLevel = 1, BossHp = 3000, BossFights = 3, AttachCd = 60, CastCd = 1800,
            MaxFriendPrize = 5, MaxInvite = 5, MapGold = 20, TreasureMap = 1090015;
        static readonly int[] searchSilver = { 0, 1000, 3000, 8000 };

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.ProtoCityInfo] = CityInfo;
            server.Events[eMsgEventID.ProtoUpgradeOfficialLevel] = UpgradeOfficial;
            server.Events[eMsgEventID.ProtoTakeSliver] = TakeSilver;
            server.Events[eMsgEventID.ProtoRefreshSilver] = RefreshSilver;
            server.Events[eMsgEventID.gsPutTaishou] = PutGuard;
            server.Events[eMsgEventID.City_Fight] = CityFight;
            server.Events[eMsgEventID.City_EliteFight] = CityFightResult;
            server.Events[eMsgEventID.City_BuyEliteFight] = BuyEliteFight;
            server.Events[eMsgEventID.gsSearchEvent] = Search;
            server.Events[eMsgEventID.gsBuySearchItem] = BuyMaps;
            server.Events[eMsgEventID.gsEliteBossAttackRequest] = BossAttack;
            server.Events[eMsgEventID.gsEliteBossAttackResult] = BossResult;
            server.Events[eMsgEventID.gsEliteBossIvite] = BossInvite;
            server.Events[eMsgEventID.gsEliteBossBroadcast] = BossBroadcast;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        static int Int(Dictionary<string, object> msg, string key)
        {
            return int.Parse((string)msg[key]);
        }

        static JsonElement Json(string name)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FightHandlers.Config("json_config/" + name + ".json"))))
                return doc.RootElement.Clone();
        }

        static JsonElement City(int id)
        {
            JsonElement city;
            return Json("elite_tollgate_city_config").TryGetProperty(id.ToString(), out city) ? city : default(JsonElement);
        }

        static Dictionary<string, object> Prize(int type, int id, long count)
        {
            return new Dictionary<string, object> { { "object_type", type }, { "attach_type", id }, { "attach_count", count } };
        }

        // Silver and gold to the role, items to its bag; the changed properties and items are added to the lists given.
        static void Give(Session s, Role r, int type, int id, long count, List<RolePropertyDef> props, List<BagItem> items)
        {
            if (type == (int)ObjectType.silverCoin || type == (int)ObjectType.goldCoin)
            {
                RolePropertyDef p = type == (int)ObjectType.silverCoin ? RolePropertyDef.silverCoin : RolePropertyDef.goldCoin;
                r[p] += count;
                props.Add(p);
            }
            else if (type == (int)ObjectType.item)
                items.Add(ItemHandlers.Give(s.Server.Players, r, id, count));
        }

        static void Push(Session s, Role r, List<RolePropertyDef> props, List<BagItem> items)
        {
            if (props.Count > 0)
                s.SendRoleAttributes(r, props.ToArray());
            if (items.Count > 0)
                s.Send(eMsgEventID.eMsgEventID_ItemList, ItemHandlers.ItemList(items));
        }

        // The stars the official rank may still use: every map's stars less those spent.
        static long Stars(Role r)
        {
            long stars = 0;
            foreach (MapState m in r.Maps.Values)
                stars += m.StarCount;
            return stars - r[RolePropertyDef.tollgateStarsUsed];
        }

        static long Silver(CityState c, JsonElement city, long now)
        {
            if (c.Status != CityState.Guarded)
                return 0;
            return Math.Min(city.GetProperty("storage_volume").GetInt64(), (now - c.SilverFrom) * city.GetProperty("silver_coin_pre").GetInt64() / 3600);
        }

        // all_silver, all_storage_volume, all_speed: over the guarded cities.
        static void SilverTotals(Role r, Dictionary<string, object> reply, long now)
        {
            long all = 0, volume = 0, speed = 0;
            foreach (KeyValuePair<int, CityState> c in r.Cities)
            {
                if (c.Value.Status != CityState.Guarded)
                    continue;
                JsonElement city = City(c.Key);
                all += Silver(c.Value, city, now);
                volume += city.GetProperty("storage_volume").GetInt64();
                speed += city.GetProperty("silver_coin_pre").GetInt64();
            }
            reply["all_silver"] = all;
            reply["all_storage_volume"] = volume;
            reply["all_speed"] = speed;
        }

        // Whether a guarded city has silver to take (the main city's event list).
        public static bool SilverReady(Role r)
        {
            long now = Players.Now();
            foreach (KeyValuePair<int, CityState> c in r.Cities)
                if (Silver(c.Value, City(c.Key), now) * 4 > City(c.Key).GetProperty("storage_volume").GetInt64())
                    return true;
            return false;
        }

        // The elite fights a day: given again on the first request of a day.
        static bool NewDay(Role r)
        {
            long day = Players.Now() / 86400;
            if (r.ZhuluDay == day)
                return false;
            r.ZhuluDay = day;
            r[RolePropertyDef.EliteCanFightCount] = EliteFightsADay;
            r[RolePropertyDef.BuyEliteFightCount] = 0;
            return true;
        }

        // ProtoCityInfo {flag}: eliteTollgateInfo {official_level, can_use_stars, elite_boss, city_info_list{id: {1 status,
        // 2 guard, 4 silver, 5 silver since}}, all_silver, all_storage_volume, all_speed}.
        static void CityInfo(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> reply = D(), cities = D();
            Role r = s.Account.Role;
            bool newDay;
            lock (s.Server.Players.Lock)
            {
                newDay = NewDay(r);
                long now = Players.Now();
                foreach (KeyValuePair<int, CityState> c in r.Cities)
                    cities[c.Key.ToString()] = new Dictionary<string, object>
                    {
                        { "1", c.Value.Status }, { "2", c.Value.GuardId }, { "4", Silver(c.Value, City(c.Key), now) }, { "5", c.Value.SilverFrom },
                    };
                reply["official_level"] = r[RolePropertyDef.officialLevel];
                reply["can_use_stars"] = Stars(r);
                reply["elite_boss"] = BossData(s.Server.Players, r);
                reply["city_info_list"] = cities;
                SilverTotals(r, reply, now);
            }
            if (newDay)
                s.SendRoleAttributes(r, RolePropertyDef.EliteCanFightCount, RolePropertyDef.BuyEliteFightCount);
            s.SendCommon(eMsgRequestType.eliteTollgateInfo, eMsgResponseType.success, reply);
        }

        // ProtoUpgradeOfficialLevel {flag}: the next rank for its silver and stars; it may open a city. Reply
        // upgradeOfficialLevel {new_official_level, can_use_stars, open_city_id?}.
        static void UpgradeOfficial(Session s, Dictionary<string, object> msg)
        {
            JsonElement ranks = Json("official_level_config");
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                int level = (int)r[RolePropertyDef.officialLevel];
                if (level >= ranks.GetArrayLength())
                    result = eMsgResponseType.outofLimit;
                else
                {
                    JsonElement next = ranks[level];
                    int stars = next.GetProperty("need_star").GetInt32(), silver = next.GetProperty("need_silver_coin").GetInt32(),
                        city = next.GetProperty("open_city_id").GetInt32();
                    if (Stars(r) < stars)
                        result = eMsgResponseType.noEnoughStar;
                    else if (r[RolePropertyDef.silverCoin] < silver)
                        result = eMsgResponseType.noEnoughSilver;
                    else
                    {
                        r[RolePropertyDef.silverCoin] -= silver;
                        r[RolePropertyDef.tollgateStarsUsed] += stars;
                        r[RolePropertyDef.officialLevel] = level + 1;
                        if (city != 0)
                        {
                            r.Cities[city] = new CityState { Status = CityState.Opened };
                            reply["open_city_id"] = city;
                        }
                    }
                }
                reply["new_official_level"] = r[RolePropertyDef.officialLevel];
                reply["can_use_stars"] = Stars(r);
            }
            Console.WriteLine("game server: " + s.Account.Name + " official rank " + reply["new_official_level"] + (result != eMsgResponseType.success ? ", refused " + result : ""));
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.silverCoin, RolePropertyDef.tollgateStarsUsed, RolePropertyDef.officialLevel);
            s.SendCommon(eMsgRequestType.upgradeOfficialLevel, result, reply);
        }

        // ProtoTakeSliver {city_id}: a guarded city's silver (city 0: every city's, shown as random_prize_list), unless a
        // boss holds it. Reply takeCitySilver {all_silver, all_storage_volume, all_speed, city_id?, random_prize_list?}.
        static void TakeSilver(Session s, Dictionary<string, object> msg)
        {
            int cityId = Int(msg, "city_id");
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            Role r = s.Account.Role;
            long taken = 0;
            lock (s.Server.Players.Lock)
            {
                long now = Players.Now();
                foreach (KeyValuePair<int, CityState> c in r.Cities)
                {
                    if ((cityId != 0 && c.Key != cityId) || r.EliteBosses.Exists(b => b.City == c.Key && b.Hp > 0))
                        continue;
                    long silver = Silver(c.Value, City(c.Key), now);
                    if (silver <= 0)
                        continue;
                    taken += silver;
                    c.Value.SilverFrom = now;
                }
                if (taken == 0)
                    result = eMsgResponseType.cityLessSilver;
                else
                {
                    r[RolePropertyDef.silverCoin] += taken;
                    if (cityId != 0)
                        reply["city_id"] = cityId;
                    else
                        reply["random_prize_list"] = new Dictionary<string, object> { { "1", Prize((int)ObjectType.silverCoin, 0, taken) } };
                }
                SilverTotals(r, reply, now);
            }
            Console.WriteLine("game server: " + s.Account.Name + " takes " + taken + " silver from city " + cityId);
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.silverCoin);
            s.SendCommon(eMsgRequestType.takeCitySilver, result, reply);
        }

        // ProtoRefreshSilver {flag}: refreshCurSilver {all_silver, all_storage_volume, all_speed, cur_silver_list{id: silver}}.
        static void RefreshSilver(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> reply = D(), list = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                long now = Players.Now();
                foreach (KeyValuePair<int, CityState> c in r.Cities)
                    list[c.Key.ToString()] = Silver(c.Value, City(c.Key), now);
                SilverTotals(r, reply, now);
                reply["cur_silver_list"] = list;
            }
            s.SendCommon(eMsgRequestType.refreshCurSilver, eMsgResponseType.success, reply);
        }

        // gsPutTaishou {city_id, cortege_id}: a hero of the role's, in no lineup and guarding no other city, guards a taken
        // city (taishouOrder is the city); the one it replaces is free again. Reply putTaishou {cortege_id, city_id}.
        static void PutGuard(Session s, Dictionary<string, object> msg)
        {
            int cityId = Int(msg, "city_id");
            long heroId = long.Parse((string)msg["cortege_id"]);
            eMsgResponseType result = eMsgResponseType.success;
            Role r = s.Account.Role;
            List<Cortege> changed = new List<Cortege>();
            lock (s.Server.Players.Lock)
            {
                CityState city;
                r.Cities.TryGetValue(cityId, out city);
                Cortege hero = r.Corteges.Find(c => c.Id == heroId);
                if (city == null || city.Status < CityState.Taken)
                    result = eMsgResponseType.illegalParams;
                else if (hero == null || hero[cortegePropertyDef.equipOrder] > 0 || hero[cortegePropertyDef.cheerOrder] > 0
                    || (hero[cortegePropertyDef.taishouOrder] > 0 && hero[cortegePropertyDef.taishouOrder] != cityId))
                    result = eMsgResponseType.illegalCortege;
                else
                {
                    Cortege old = r.Corteges.Find(c => c.Id == city.GuardId);
                    if (old != null && old != hero)
                    {
                        old[cortegePropertyDef.taishouOrder] = 0;
                        changed.Add(old);
                    }
                    hero[cortegePropertyDef.taishouOrder] = cityId;
                    changed.Add(hero);
                    if (city.Status != CityState.Guarded)
                        city.SilverFrom = Players.Now();
                    city.Status = CityState.Guarded;
                    city.GuardId = heroId;
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " puts hero " + heroId + " in city " + cityId + (result != eMsgResponseType.success ? ", refused " + result : ""));
            foreach (Cortege c in changed)
                s.SendCortegeAttributes(c, cortegePropertyDef.taishouOrder);
            s.SendCommon(eMsgRequestType.putTaishou, result, new Dictionary<string, object> { { "cortege_id", heroId }, { "city_id", cityId } });
        }

        // City_Fight {city_id}: an open city's first fight, or a taken city's elite fight while the day's count lasts:
        // the role's lineup against the city's four (eMsgEventID_FightData, type 8), or a refusal under cityFight.
        static void CityFight(Session s, Dictionary<string, object> msg)
        {
            int cityId = Int(msg, "city_id");
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> fight = null;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                NewDay(r);
                CityState city;
                r.Cities.TryGetValue(cityId, out city);
                if (city == null)
                    result = eMsgResponseType.illegalParams;
                else if (city.Status != CityState.Opened && r[RolePropertyDef.EliteCanFightCount] <= 0)
                    result = eMsgResponseType.noAttackCount;
                else
                {
                    string[] npcs = City(cityId).GetProperty("npc_list_str").GetString().Split('|');
                    r.CityFightId = FightHandlers.nextFightId++;
                    r.CityFightCity = cityId;
                    fight = FightHandlers.FightData(r, (int)FightType.eliteTollgateFight, r.CityFightId, Random.Shared.Next(1, int.MaxValue),
                        new[] { Array.ConvertAll(npcs, int.Parse) }, CityMonsterLevel);
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " attacks city " + cityId + (fight == null ? ", refused " + result : ""));
            if (fight == null)
                s.SendCommon(eMsgRequestType.cityFight, result, D());
            else
                s.Send(eMsgEventID.eMsgEventID_FightData, fight);
        }

        // City_EliteFight {city_id, fight_id, skill_series, is_win}: a won first fight takes the city (no guard yet); a won
        // elite fight uses one of the day's and pays the city's prizes, and brings the city's boss if it has none. Reply
        // cityFightFinished {is_win, prize_list}.
        static void CityFightResult(Session s, Dictionary<string, object> msg)
        {
            int cityId = Int(msg, "city_id"), fightId = Int(msg, "fight_id");
            bool win = (string)msg["is_win"] == "1";
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> prizes = D();
            List<RolePropertyDef> props = new List<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                CityState city;
                r.Cities.TryGetValue(cityId, out city);
                if (r.CityFightId == 0 || r.CityFightId != fightId || r.CityFightCity != cityId || city == null)
                {
                    result = eMsgResponseType.illegalParams;
                    win = false;
                }
                r.CityFightId = 0;
                if (win && city.Status == CityState.Opened)
                    city.Status = CityState.Taken;
                else if (win)
                {
                    r[RolePropertyDef.EliteCanFightCount]--;
                    props.Add(RolePropertyDef.EliteCanFightCount);
                    foreach (JsonElement p in City(cityId).GetProperty("fight_prize_list").EnumerateArray())
                    {
                        int type = p.GetProperty("object_type").GetInt32(), id = p.GetProperty("attach_type").GetInt32();
                        long count = p.GetProperty("attach_count").GetInt64();
                        Give(s, r, type, id, count, props, items);
                        prizes[(prizes.Count + 1).ToString()] = Prize(type, id, count);
                    }
                    if (!r.EliteBosses.Exists(b => b.City == cityId))
                    {
                        r.EliteBosses.Add(new EliteBoss { Id = r.NextEliteBossId++, City = cityId, Hp = BossHp, MaxHp = BossHp, FightChance = BossFights });
                        r.TaishouChance++;
                        r[RolePropertyDef.eliteBossFlag] = 2;
                        props.Add(RolePropertyDef.eliteBossFlag);
                    }
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " fight at city " + cityId + (win ? " won" : " lost") + ", result " + result);
            Push(s, r, props, items);
            s.SendCommon(eMsgRequestType.cityFightFinished, result, new Dictionary<string, object> { { "is_win", win ? 1 : 0 }, { "prize_list", prizes } });
        }

        // City_BuyEliteFight {flag}: one more elite fight for gold (gold_buy_fight_count by the number bought today), as many
        // a day as the VIP level allows. Reply buyEliteFightCount.
        static void BuyEliteFight(Session s, Dictionary<string, object> msg)
        {
            JsonElement prices = Json("gold_buy_fight_count");
            eMsgResponseType result = eMsgResponseType.success;
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                NewDay(r);
                int bought = (int)r[RolePropertyDef.BuyEliteFightCount];
                int cost = prices[Math.Min(bought, prices.GetArrayLength() - 1)].GetInt32();
                if (bought > CampaignHandlers.Vip(r, VipProperty.eliteBuyFightCount))
                    result = eMsgResponseType.outofLimit;
                else if (r[RolePropertyDef.goldCoin] < cost)
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    r[RolePropertyDef.goldCoin] -= cost;
                    r[RolePropertyDef.BuyEliteFightCount]++;
                    r[RolePropertyDef.EliteCanFightCount]++;
                }
            }
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.goldCoin, RolePropertyDef.BuyEliteFightCount, RolePropertyDef.EliteCanFightCount);
            s.SendCommon(eMsgRequestType.buyEliteFightCount, result, D());
        }

        // (1691) {type, count}: searching the taken capital (city 10003) with treasure maps, one a search: silver by the
        // search's tier. Reply citySearch {prize_table{n: prize}}.
        static void Search(Session s, Dictionary<string, object> msg)
        {
            int type = Int(msg, "type"), count = Int(msg, "count");
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> prizes = D();
            Role r = s.Account.Role;
            BagItem maps = null;
            lock (s.Server.Players.Lock)
            {
                CityState capital;
                r.Cities.TryGetValue(10003, out capital);
                maps = r.Bag.Find(i => i.TypeId == TreasureMap);
                if (type < 1 || type >= searchSilver.Length || count < 1 || capital == null || capital.Status < CityState.Taken)
                    result = eMsgResponseType.illegalParams;
                else if (maps == null || maps[ItemPropertyDef.count] < count * type)
                    result = eMsgResponseType.noEnoughCount;
                else
                {
                    maps[ItemPropertyDef.count] -= count * type;
                    if (maps[ItemPropertyDef.count] == 0)
                        r.Bag.Remove(maps);
                    for (int i = 1; i <= count; i++)
                        prizes[i.ToString()] = Prize((int)ObjectType.silverCoin, 0, searchSilver[type]);
                    r[RolePropertyDef.silverCoin] += searchSilver[type] * count;
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " searches " + count + "x tier " + type + (result != eMsgResponseType.success ? ", refused " + result : ""));
            if (result == eMsgResponseType.success)
            {
                s.SendRoleAttributes(r, RolePropertyDef.silverCoin);
                if (maps[ItemPropertyDef.count] == 0)
                    s.Send(eMsgEventID.eMsgEventID_RemoveItem, new Dictionary<string, object> { { "id", maps.Id }, { "type_id", maps.TypeId } });
                else
                    s.Send(eMsgEventID.eMsgEventID_ItemList, ItemHandlers.ItemList(new[] { maps }));
            }
            s.SendCommon(eMsgRequestType.citySearch, result, new Dictionary<string, object> { { "prize_table", prizes } });
        }

        // (1692) {count}: treasure maps bought for gold. Reply buySearchCount.
        static void BuyMaps(Session s, Dictionary<string, object> msg)
        {
            int count = Int(msg, "count");
            eMsgResponseType result = eMsgResponseType.success;
            Role r = s.Account.Role;
            BagItem maps = null;
            lock (s.Server.Players.Lock)
            {
                if (count < 1)
                    result = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.goldCoin] < count * MapGold)
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    r[RolePropertyDef.goldCoin] -= count * MapGold;
                    maps = ItemHandlers.Give(s.Server.Players, r, TreasureMap, count);
                }
            }
            if (maps != null)
            {
                s.SendRoleAttributes(r, RolePropertyDef.goldCoin);
                s.Send(eMsgEventID.eMsgEventID_ItemList, ItemHandlers.ItemList(new[] { maps }));
            }
            s.SendCommon(eMsgRequestType.buySearchCount, result, D());
        }

        // ---- the city bosses (ZhuluBoss) ----

        // elite_boss as ZhuluBoss.UpdateBossData reads it: boss_info, boss_data, prize_list, friend_list and the rules' numbers.
        static Dictionary<string, object> BossData(Players players, Role r)
        {
            Dictionary<string, object> taishou = D(), bosses = D(), prizes = D(), friends = D();
            int alive = 0;
            foreach (EliteBoss b in r.EliteBosses)
            {
                if (b.Hp <= 0)
                    continue;
                alive++;
                taishou[b.City.ToString()] = b.Id;
                Dictionary<string, object> invited = D(), damage = D();
                foreach (long f in b.Invited)
                    invited[f.ToString()] = 1;
                foreach (KeyValuePair<long, long> d in b.Damage)
                    damage[d.Key.ToString()] = d.Value;
                bosses[b.Id.ToString()] = new Dictionary<string, object>
                {
                    { "boss_id", b.Id }, { "city", b.City }, { "cur_hp", b.Hp }, { "max_hp", b.MaxHp }, { "fight_time", b.FightTime },
                    { "fight_chance", b.FightChance }, { "sub_type", 0 }, { "main_type", (int)FightType.eliteBossTaishouFight },
                    { "other", new Dictionary<string, object> { { "invite_list", new Dictionary<string, object> { { "cur", invited } } }, { "damage_list", damage } } },
                };
                prizes[b.Id.ToString()] = BossPrizes(b);
            }
            foreach (long id in r.Friends)
            {
                Role f = null;
                foreach (Account a in players.Accounts.Values)
                    if (a.Role != null && a.Role.Id == id)
                        f = a.Role;
                if (f != null)
                    friends[id.ToString()] = new Dictionary<string, object>
                    {
                        { "name", f.Name }, { "level", f[RolePropertyDef.Level] }, { "power", f[RolePropertyDef.teamFightCapacity] },
                        { "show_type", f[RolePropertyDef.showType] != 0 ? f[RolePropertyDef.showType] : Players.MainHeroType(f[RolePropertyDef.gender]) },
                        { "vip", f[RolePropertyDef.vipLevel] }, { "prize_count", 0 },
                    };
            }
            return new Dictionary<string, object>
            {
                { "boss_info", new Dictionary<string, object>
                    {
                        { "manyi_chance", 0 }, { "taishou_chance", r.TaishouChance }, { "manyi_count", 0 }, { "taishou_count", alive }, { "taishou", taishou },
                    }
                },
                { "boss_data", bosses }, { "prize_list", prizes }, { "boss_type_id", D() }, { "friend_list", friends },
                { "max_invite", new Dictionary<string, object> { { ((int)FightType.eliteBossTaishouFight).ToString(), MaxInvite } } },
                { "max_friend_prize", MaxFriendPrize }, { "attach_cd", AttachCd }, { "cast_time", r.EliteCastTime }, { "cast_cd", CastCd },
            };
        }

        // A city boss pays its city's prizes twice over.
        static Dictionary<string, object> BossPrizes(EliteBoss b)
        {
            Dictionary<string, object> prizes = D();
            foreach (JsonElement p in City(b.City).GetProperty("fight_prize_list").EnumerateArray())
                prizes[(prizes.Count + 1).ToString()] = Prize(p.GetProperty("object_type").GetInt32(), p.GetProperty("attach_type").GetInt32(),
                    2 * p.GetProperty("attach_count").GetInt64());
            return prizes;
        }

        static EliteBoss Boss(Role r, Dictionary<string, object> msg)
        {
            long id = long.Parse((string)msg["boss_id"]);
            return r.EliteBosses.Find(b => b.Id == id);
        }

        // gsEliteBossAttackRequest {boss_id, mail_id}: the role's own living boss (mail_id 0) or, from a boss-assist mail, the
        // inviter's, once its cooldown is over and while it has fights left: eliteBossAttackRequest {mail_id}, then the fight
        // (type 14: the lineup against the city's captain).
        static void BossAttack(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> fight = null;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role, owner = SocialHandlers.BossOwner(s.Server.Players, r, msg);
                EliteBoss b = owner == null ? null : Boss(owner, msg);
                if (b == null)
                    result = eMsgResponseType.illegalParams;
                else if (b.Hp <= 0)
                    result = eMsgResponseType.bossHasDead;
                else if (b.FightChance <= 0)
                    result = eMsgResponseType.noAttackCount;
                else if (Players.Now() < b.FightTime + AttachCd)
                    result = eMsgResponseType.coolingTime;
                else
                {
                    string[] npcs = City(b.City).GetProperty("npc_list_str").GetString().Split('|');
                    r.EliteBossFightId = FightHandlers.nextFightId++;
                    r.EliteBossFighting = b.Id;
                    r.AssistOwner = owner.Id;
                    fight = FightHandlers.FightData(r, (int)FightType.eliteBossTaishouFight, r.EliteBossFightId, Random.Shared.Next(1, int.MaxValue),
                        new[] { new[] { int.Parse(npcs[npcs.Length - 1]) } }, CityMonsterLevel);
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " attacks boss " + msg["boss_id"] + (fight == null ? ", refused " + result : ""));
            s.SendCommon(eMsgRequestType.eliteBossAttackRequest, result, new Dictionary<string, object> { { "mail_id", msg["mail_id"] } });
            if (fight != null)
                s.Send(eMsgEventID.eMsgEventID_FightData, fight);
        }

        // gsEliteBossAttackResult {boss_id, damage "type=damage,...", fight_id, is_win}: the damage comes off the boss (one of
        // its fights used); a boss brought down pays its prizes. Reply eliteBossAttackResult {plus_data, damage, boss_dead,
        // first_defeat, prize_list?}.
        static void BossResult(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            List<RolePropertyDef> props = new List<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                Role owner = SocialHandlers.FindRole(s.Server.Players, r.AssistOwner) ?? r;
                EliteBoss b = Boss(owner, msg);
                if (b == null || r.EliteBossFightId == 0 || r.EliteBossFightId != Int(msg, "fight_id") || r.EliteBossFighting != b.Id)
                    result = eMsgResponseType.illegalParams;
                else
                {
                    long damage = 0;
                    foreach (string part in ((string)msg["damage"]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        damage += Math.Max(0, long.Parse(part.Substring(part.IndexOf('=') + 1)));
                    damage = Math.Min(damage, b.Hp);
                    b.Hp -= damage;
                    b.FightChance--;
                    b.FightTime = Players.Now();
                    reply["damage"] = damage;
                    reply["boss_dead"] = b.Hp <= 0 ? 1 : 0;
                    if (b.Hp <= 0)
                    {
                        reply["first_defeat"] = 1;
                        Dictionary<string, object> prizes = BossPrizes(b);
                        foreach (Dictionary<string, object> p in prizes.Values)
                            Give(s, r, (int)p["object_type"], (int)p["attach_type"], (long)p["attach_count"], props, items);
                        reply["prize_list"] = prizes;
                        owner.EliteBosses.Remove(b);
                        owner[RolePropertyDef.eliteBossFlag] = owner.EliteBosses.Exists(x => x.Hp > 0) ? 2 : 0;
                        props.Add(RolePropertyDef.eliteBossFlag);
                    }
                }
                r.EliteBossFightId = 0;
                reply["plus_data"] = BossData(s.Server.Players, r);
            }
            Console.WriteLine("game server: " + s.Account.Name + " fight at boss " + msg["boss_id"] + ", damage " + (reply.ContainsKey("damage") ? reply["damage"] : 0) + ", result " + result);
            Push(s, r, props, items);
            s.SendCommon(eMsgRequestType.eliteBossAttackResult, result, reply);
        }

        // gsEliteBossIvite {boss_id, friend_list "id,id"}: friends asked to help with a living boss, each once, as many as the
        // boss's invites allow. Reply eliteBossIvite {plus_data, done_count}.
        static void BossInvite(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            int done = 0;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                EliteBoss b = Boss(r, msg);
                if (b == null || b.Hp <= 0)
                    result = eMsgResponseType.illegalParams;
                else
                    foreach (string part in ((string)msg["friend_list"]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        long id = long.Parse(part);
                        if (!r.Friends.Contains(id) || b.Invited.Contains(id) || b.Invited.Count >= MaxInvite)
                            continue;
                        b.Invited.Add(id);
                        SocialHandlers.AddMail(SocialHandlers.FindRole(s.Server.Players, id), new Mail { From = r.Id, SrcId = b.Id, ShowIcon = "4",
                            BossType = (int)FightType.eliteBossTaishouFight, Body = r.Name + " asks for your help against a city boss." });
                        done++;
                    }
                if (result == eMsgResponseType.success && done == 0)
                    result = eMsgResponseType.outofLimit;
                reply["plus_data"] = BossData(s.Server.Players, r);
                reply["done_count"] = done;
            }
            Console.WriteLine("game server: " + s.Account.Name + " invites " + done + " friends to boss " + msg["boss_id"]);
            s.SendCommon(eMsgRequestType.eliteBossIvite, result, reply);
        }

        // gsEliteBossBroadcast {boss_id}: a call for help to all, once in the broadcast's cooldown. Reply eliteBossBroadcast
        // {plus_data}.
        static void BossBroadcast(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> reply = D();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                EliteBoss b = Boss(r, msg);
                if (b == null || b.Hp <= 0)
                    result = eMsgResponseType.illegalParams;
                else if (Players.Now() < r.EliteCastTime + CastCd)
                    result = eMsgResponseType.coolingTime;
                else
                    r.EliteCastTime = Players.Now();
                reply["plus_data"] = BossData(s.Server.Players, r);
            }
            s.SendCommon(eMsgRequestType.eliteBossBroadcast, result, reply);
        }
    }
}
