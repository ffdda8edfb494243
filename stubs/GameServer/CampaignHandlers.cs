// The campaign, as TollgateUIHandle and GameData read it: maps and tollgates opened in map_config's order as the role
// passes them, a map's stars (its passed tollgates) and star prizes, sweeps and their cooldown, bought attempts.
using System;
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
    public partial class Role
    {
        // A new role has the first map and its first tollgate open.
        public Role()
        {
            CampaignHandlers.Open(this, CampaignHandlers.Maps()[0].Stages[0][0], null, null);
        }
    }

    public static class CampaignHandlers
    {
        public class MapRow
        {
            public int Id;
            public List<int[]> Stages = new List<int[]>();
            public int[] NeedStar;
            public List<int[]>[] Prizes = new List<int[]>[3];
        }

        const int SweepLevel = 18, SweepRounds = 10, SweepCd = 3600, SweepResetGold = 10, ChallengeToken = 1090012;
        // Gold for the Nth attempt bought today (TollgateUIHandle.buyTollgateChanceCost).
        static readonly int[] buyCost = { 20, 30, 40, 50, 60, 70, 80, 90, 100, 100 };
        static List<MapRow> maps;

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.MAP_OP] = MapOp;
            server.Events[eMsgEventID.MSGEVENT_SWEEP] = Sweep;
            server.Events[eMsgEventID.MSGEVENT_RUSH_TOLLGATE] = ResetSweepCd;
            server.Events[eMsgEventID.MSGEVENT_RESETFIGHTCOUNT] = BuyAttempts;
            server.Events[eMsgEventID.MSGEVENT_GET_MAP_PRIZE] = MapPrize;
        }

        // A prize cell "type|id|count/...", as map_config and tollgate_monster_prize_config write them.
        public static List<int[]> PrizeList(string cell)
        {
            return new List<int[]>(Array.ConvertAll(cell.Split('/'), prize => Array.ConvertAll(prize.Split('|'), int.Parse)));
        }

        // map_config: id, tollgate_count, stages "a|b/c" (a stage's difficulties), need_star "1|2|3", three prize tiers "type|id|count/...".
        public static List<MapRow> Maps()
        {
            if (maps != null)
                return maps;
            List<MapRow> rows = new List<MapRow>();
            string[] lines = File.ReadAllLines(FightHandlers.Config("csv_config/map_config.csv"));
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split(',');
                MapRow m = new MapRow { Id = int.Parse(cells[0]), NeedStar = Array.ConvertAll(cells[3].Split('|'), int.Parse) };
                foreach (string stage in cells[2].Split('/'))
                    m.Stages.Add(Array.ConvertAll(stage.Split('|'), int.Parse));
                for (int t = 0; t < 3; t++)
                    m.Prizes[t] = PrizeList(cells[4 + t]);
                rows.Add(m);
            }
            return maps = rows;
        }

        static Dictionary<string, object> D()
        {
            return new Dictionary<string, object>();
        }

        static int Int(Dictionary<string, object> msg, string key)
        {
            return int.Parse((string)msg[key]);
        }

        static int MapOf(int tollgate)
        {
            MapRow m = Maps().Find(x => x.Stages.Exists(s => Array.IndexOf(s, tollgate) >= 0));
            return m == null ? 0 : m.Id;
        }

        // Opens a tollgate (and its map), if not yet open; what the client is to be told is added to the lists given.
        public static void Open(Role r, int tollgate, List<Dictionary<string, object>> mapPushes, List<Dictionary<string, object>> tollgatePushes)
        {
            int map = MapOf(tollgate);
            if (map == 0 || r.Tollgates.ContainsKey(tollgate))
                return;
            if (!r.Maps.ContainsKey(map))
            {
                r.Maps[map] = new MapState();
                if (mapPushes != null)
                    mapPushes.Add(MapData(map, r.Maps[map]));
            }
            r.Tollgates[tollgate] = new TollgateState { MapId = map };
            if (tollgatePushes != null)
                tollgatePushes.Add(TollgateData(tollgate, r.Tollgates[tollgate]));
        }

        public static Dictionary<string, object> MapData(int id, MapState m)
        {
            return new Dictionary<string, object>
            {
                { "map_id", id }, { "star_count", m.StarCount }, { "is_get_low_prize", m.LowPrize }, { "is_get_mid_prize", m.MidPrize },
                { "is_get_high_prize", m.HighPrize },
            };
        }

        public static Dictionary<string, object> TollgateData(int id, TollgateState t)
        {
            return new Dictionary<string, object> { { "map_id", t.MapId }, { "tollgate_id", id }, { "fight_count", t.FightCount }, { "is_passed", t.IsPassed } };
        }

        // A won tollgate fight: its map's stars counted again; the stage's next difficulty opens, and a stage's first
        // difficulty opens the next stage (the next map's first after a map's last stage).
        public static void Won(Session s, int tollgate)
        {
            List<Dictionary<string, object>> mapPushes = new List<Dictionary<string, object>>(), tollgatePushes = new List<Dictionary<string, object>>();
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                int mapIndex = Maps().FindIndex(x => x.Id == MapOf(tollgate));
                if (mapIndex < 0)
                    return;
                MapRow row = Maps()[mapIndex];
                int stage = row.Stages.FindIndex(x => Array.IndexOf(x, tollgate) >= 0), difficulty = Array.IndexOf(row.Stages[stage], tollgate);
                if (difficulty + 1 < row.Stages[stage].Length)
                    Open(r, row.Stages[stage][difficulty + 1], mapPushes, tollgatePushes);
                if (difficulty == 0 && stage + 1 < row.Stages.Count)
                    Open(r, row.Stages[stage + 1][0], mapPushes, tollgatePushes);
                else if (difficulty == 0 && mapIndex + 1 < Maps().Count)
                    Open(r, Maps()[mapIndex + 1].Stages[0][0], mapPushes, tollgatePushes);
                MapState map = r.Maps[row.Id];
                int stars = 0;
                foreach (KeyValuePair<int, TollgateState> t in r.Tollgates)
                    if (t.Value.MapId == row.Id && t.Value.IsPassed)
                        stars++;
                if (stars != map.StarCount)
                {
                    map.StarCount = stars;
                    mapPushes.Insert(0, MapData(row.Id, map));
                }
            }
            foreach (Dictionary<string, object> m in mapPushes)
                s.Send(eMsgEventID.eMsgGetMapData, m);
            foreach (Dictionary<string, object> t in tollgatePushes)
                s.Send(eMsgEventID.eMsgGetTollgateData, t);
        }

        // A column of the VIP table at the role's VIP level.
        public static int Vip(Role r, VipProperty column)
        {
            Dictionary<string, object> row = (Dictionary<string, object>)ItemHandlers.VipTable[r[RolePropertyDef.vipLevel].ToString()];
            return Convert.ToInt32(row[((int)column).ToString()]);
        }

        // MAP_OP {flag}: the map list and the tollgate list, as on entering the game.
        static void MapOp(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> mapList = D(), tollgateList = D(), maps;
            lock (s.Server.Players.Lock)
            {
                Role r = s.Account.Role;
                foreach (KeyValuePair<int, MapState> m in r.Maps)
                    mapList[m.Key.ToString()] = MapData(m.Key, m.Value);
                foreach (KeyValuePair<int, TollgateState> t in r.Tollgates)
                    tollgateList[t.Key.ToString()] = TollgateData(t.Key, t.Value);
                maps = new Dictionary<string, object>
                {
                    { "map_list", mapList }, { "last_rush_time", r.LastRushTime }, { "free_reset_count", r.FreeResetCount },
                    { "today_buy_tollgate_count", r.TodayBuyTollgateCount },
                };
            }
            s.Send(eMsgEventID.eMsgGetMapList, maps);
            s.Send(eMsgEventID.eMsgGetTollgateList, new Dictionary<string, object> { { "tollgate_list", tollgateList } });
        }

        // MSGEVENT_SWEEP {tollgate_id}: a passed tollgate fought up to ten times at once, as far as its attempts and the
        // strength go; each round takes the strength and gives the silver and exp. Reply rushTollgate
        // {fight_prize_list{n:{}}, monster_prize_list{n:{1: exp}}}; then the sweep cools down for an hour (VIP: none).
        static void Sweep(Session s, Dictionary<string, object> msg)
        {
            int tollgate = Int(msg, "tollgate_id");
            Dictionary<string, string> config = FightHandlers.Tollgate(tollgate);
            eMsgResponseType result = eMsgResponseType.success;
            Dictionary<string, object> fights = D(), monsters = D(), tollgateData = null;
            Role r = s.Account.Role;
            Cortege hero = null;
            bool levelUp = false;
            lock (s.Server.Players.Lock)
            {
                TollgateState state;
                r.Tollgates.TryGetValue(tollgate, out state);
                int consume = config == null ? 0 : int.Parse(config["strength_consume"]);
                int left = state == null ? 0 : int.Parse(config["fight_limit"]) - state.FightCount;
                if (config == null || state == null || !state.IsPassed)
                    result = eMsgResponseType.illegalParams;
                else if (r[RolePropertyDef.Level] < SweepLevel)
                    result = eMsgResponseType.roleLessLevel;
                else if (Vip(r, VipProperty.tollgate10NoCd) != 1 && r.LastRushTime + SweepCd > Players.Now())
                    result = eMsgResponseType.coolingTime;
                else if (left <= 0)
                    result = eMsgResponseType.noAttackCount;
                else if (r[RolePropertyDef.strength] < consume)
                    result = eMsgResponseType.noEnoughStrength;
                else
                {
                    int rounds = (int)Math.Min(Math.Min(SweepRounds, left), r[RolePropertyDef.strength] / consume);
                    int exp = int.Parse(config["exp"]);
                    hero = r.Corteges.Find(c => c[cortegePropertyDef.equipOrder] == 1);
                    for (int i = 1; i <= rounds; i++)
                    {
                        r[RolePropertyDef.strength] -= consume;
                        r[RolePropertyDef.silverCoin] += int.Parse(config["silver"]);
                        levelUp |= FightHandlers.GainExp(hero, exp);
                        fights[i.ToString()] = D();
                        monsters[i.ToString()] = new Dictionary<string, object>
                        {
                            { "1", new Dictionary<string, object> { { "object_type", (int)ObjectType.roleExp }, { "attach_type", 0 }, { "attach_count", exp } } },
                        };
                    }
                    r[RolePropertyDef.Level] = hero[cortegePropertyDef.level];
                    state.FightCount += rounds;
                    r.LastRushTime = Players.Now();
                    tollgateData = TollgateData(tollgate, state);
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " sweeps tollgate " + tollgate + ", " + (result == eMsgResponseType.success ? monsters.Count + " rounds" : "refused " + result));
            if (tollgateData != null)
            {
                s.SendRoleAttributes(r, RolePropertyDef.strength, RolePropertyDef.silverCoin, RolePropertyDef.Level);
                // A hero level pushed counts as a level-up on the client (GameData.IsLevelUp): only when it changed.
                if (levelUp)
                    s.SendCortegeAttributes(hero, cortegePropertyDef.level);
                s.SendCortegeAttributes(hero, cortegePropertyDef.curExp, cortegePropertyDef.nextExp);
                RolePush.TeamFightCapacity(s, r);
                s.Send(eMsgEventID.eMsgGetTollgateData, tollgateData);
            }
            s.SendCommon(eMsgRequestType.rushTollgate, result, new Dictionary<string, object> { { "fight_prize_list", fights }, { "monster_prize_list", monsters } });
        }

        // MSGEVENT_RUSH_TOLLGATE {flag}: the sweep's cooldown ended now for 10 gold; reply resetTollgateRushTime.
        static void ResetSweepCd(Session s, Dictionary<string, object> msg)
        {
            eMsgResponseType result = eMsgResponseType.success;
            Role r = s.Account.Role;
            lock (s.Server.Players.Lock)
            {
                if (r[RolePropertyDef.goldCoin] < SweepResetGold)
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    r[RolePropertyDef.goldCoin] -= SweepResetGold;
                    r.LastRushTime = 0;
                }
            }
            if (result == eMsgResponseType.success)
                s.SendRoleAttributes(r, RolePropertyDef.goldCoin);
            s.SendCommon(eMsgRequestType.resetTollgateRushTime, result, D());
        }

        // MSGEVENT_RESETFIGHTCOUNT {tollgate_id}: the tollgate's attempts back to full, for a challenge token (1090012) while the
        // role has one, else for the gold of the Nth purchase today, as many a day as the VIP level allows; reply
        // resetTollgateFightCount {today_buy_tollgate_count}.
        static void BuyAttempts(Session s, Dictionary<string, object> msg)
        {
            int tollgate = Int(msg, "tollgate_id");
            eMsgResponseType result = eMsgResponseType.success;
            Role r = s.Account.Role;
            Dictionary<string, object> tollgateData = null;
            BagItem token;
            lock (s.Server.Players.Lock)
            {
                TollgateState state;
                r.Tollgates.TryGetValue(tollgate, out state);
                token = r.Bag.Find(i => i.TypeId == ChallengeToken && i[ItemPropertyDef.count] > 0);
                int bought = r.TodayBuyTollgateCount;
                if (state == null)
                    result = eMsgResponseType.illegalParams;
                else if (token == null && (bought >= Vip(r, VipProperty.tiaozhanling) || bought >= buyCost.Length))
                    result = eMsgResponseType.outofLimit;
                else if (token == null && r[RolePropertyDef.goldCoin] < buyCost[bought])
                    result = eMsgResponseType.noEnoughGold;
                else
                {
                    if (token != null && --token[ItemPropertyDef.count] == 0)
                        r.Bag.Remove(token);
                    else if (token == null)
                    {
                        r[RolePropertyDef.goldCoin] -= buyCost[bought];
                        r.TodayBuyTollgateCount++;
                    }
                    state.FightCount = 0;
                    tollgateData = TollgateData(tollgate, state);
                }
            }
            if (tollgateData != null)
            {
                if (token == null)
                    s.SendRoleAttributes(r, RolePropertyDef.goldCoin);
                else if (token[ItemPropertyDef.count] == 0)
                    s.Send(eMsgEventID.eMsgEventID_RemoveItem, new Dictionary<string, object> { { "id", token.Id }, { "type_id", token.TypeId } });
                else
                    s.Send(eMsgEventID.eMsgEventID_ItemList, ItemHandlers.ItemList(new[] { token }));
                s.Send(eMsgEventID.eMsgGetTollgateData, tollgateData);
            }
            s.SendCommon(eMsgRequestType.resetTollgateFightCount, result, new Dictionary<string, object> { { "today_buy_tollgate_count", r.TodayBuyTollgateCount } });
        }

        // MSGEVENT_GET_MAP_PRIZE {map_id, star_count}: the prize tier whose need_star that is, once, when the map has the
        // stars; silver and gold prizes are paid. Reply getMapPrize {star_count}.
        static void MapPrize(Session s, Dictionary<string, object> msg)
        {
            int mapId = Int(msg, "map_id"), star = Int(msg, "star_count");
            MapRow row = Maps().Find(x => x.Id == mapId);
            eMsgResponseType result = eMsgResponseType.success;
            Role r = s.Account.Role;
            Dictionary<string, object> mapData = null;
            lock (s.Server.Players.Lock)
            {
                MapState map;
                r.Maps.TryGetValue(mapId, out map);
                int tier = row == null ? -1 : Array.IndexOf(row.NeedStar, star);
                bool[] got = map == null ? null : new[] { map.LowPrize, map.MidPrize, map.HighPrize };
                if (map == null || tier < 0)
                    result = eMsgResponseType.illegalParams;
                else if (map.StarCount < star)
                    result = eMsgResponseType.noEnoughStar;
                else if (got[tier])
                    result = eMsgResponseType.prizeHasGot;
                else
                {
                    foreach (int[] prize in row.Prizes[tier])
                    {
                        if (prize[0] == (int)ObjectType.silverCoin)
                            r[RolePropertyDef.silverCoin] += prize[2];
                        else if (prize[0] == (int)ObjectType.goldCoin)
                            r[RolePropertyDef.goldCoin] += prize[2];
                    }
                    if (tier == 0) map.LowPrize = true;
                    else if (tier == 1) map.MidPrize = true;
                    else map.HighPrize = true;
                    mapData = MapData(mapId, map);
                }
            }
            Console.WriteLine("game server: " + s.Account.Name + " takes the " + star + "-star prize of map " + mapId + (mapData == null ? ", refused " + result : ""));
            if (mapData != null)
            {
                s.SendRoleAttributes(r, RolePropertyDef.silverCoin, RolePropertyDef.goldCoin);
                s.Send(eMsgEventID.eMsgGetMapData, mapData);
            }
            s.SendCommon(eMsgRequestType.getMapPrize, result, new Dictionary<string, object> { { "star_count", star } });
        }
    }
}
