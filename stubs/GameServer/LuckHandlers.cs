// The luck games, as Roulette and FortuneWheelUIHandle read them: the new role's week of daily roulette spins (config_list 11,
// turnplateRecord/turnplateTime) and the fortune wheels that the day's charge unlocks, with prizes for days charged.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Players
    {
        // Roulette sectors 1..9; fortune wheels 1..3 (the yuan charged today each needs, its prizes); days charged -> prizes.
        public List<Prize> Roulette = new List<Prize>();
        public List<LuckWheel> Wheels = new List<LuckWheel>();
        public Dictionary<int, List<Prize>> WheelRuns = new Dictionary<int, List<Prize>>();
    }

    public partial class Role
    {
        // Fortune wheels spun on WheelDay, and the days-charged prizes taken.
        public long WheelDay;
        public List<int> WheelsTaken = new List<int>();
        public List<int> RunsTaken = new List<int>();
    }

    public class LuckWheel
    {
        public int Yuan;
        public List<Prize> Prizes = new List<Prize>();
    }

    static class LuckHandlers
    {
        // The client counts the roulette's days in area 86's time (TimeUtil.GetLocalTime).
        const long Zone = 8 * 3600, Day = 24 * 3600;
        static readonly Random Dice = new Random();

        public static void Register(Server server)
        {
            server.Events[eMsgEventID.EMSG_ROULETTE] = Roulette;
            server.Events[eMsgEventID.BROWSE_LUCK_BAG] = Wheels;
            server.Events[eMsgEventID.GET_LUCK_AWARD] = TakeWheel;
        }

        // config_list 11: sector -> {prize_info}.
        public static Dictionary<string, object> RouletteTable(Players players)
        {
            Dictionary<string, object> table = new Dictionary<string, object>();
            foreach (Prize p in players.Roulette)
                table[(table.Count + 1).ToString()] = new Dictionary<string, object> { { "prize_info", ActivityHandlers.PrizeData(p) } };
            return table;
        }

        // One spin a day on the role's first seven days: a sector not yet won, its digit (1..9) put at the day's place of
        // turnplateRecord (the first day the lowest), turnplateTime the spin's time.
        static void Roulette(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            Dictionary<string, object> reply = new Dictionary<string, object>();
            eMsgResponseType result = eMsgResponseType.success;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                long today = (Players.Now() + Zone) / Day, record = r[RolePropertyDef.turnplateRecord], last = r[RolePropertyDef.turnplateTime];
                int day = (int)(today - (r.CreateTime + Zone) / Day);
                List<int> left = Enumerable.Range(1, 9).Where(i => !record.ToString().Contains(i.ToString())).ToList();
                if (day < 0 || day > 6 || players.Roulette.Count < 9) result = eMsgResponseType.wrongTime;
                else if (last > 0 && (last + Zone) / Day == today) result = eMsgResponseType.outofLimit;
                else
                {
                    int index = left[Dice.Next(left.Count)];
                    r[RolePropertyDef.turnplateRecord] = record + index * (long)Math.Pow(10, day);
                    r[RolePropertyDef.turnplateTime] = Players.Now();
                    props.Add(RolePropertyDef.turnplateRecord);
                    props.Add(RolePropertyDef.turnplateTime);
                    ActivityHandlers.Grant(players, r, players.Roulette[index - 1], props, items);
                    reply["random_index"] = index;
                    reply["prize_list"] = new Dictionary<string, object> { { "1", ActivityHandlers.PrizeData(players.Roulette[index - 1]) } };
                }
            }
            ActivityHandlers.Push(s, props, items);
            s.SendCommon(eMsgRequestType.PL_REQUEST_ROULETTE, result, reply);
        }

        static void Wheels(Session s, Dictionary<string, object> msg)
        {
            Dictionary<string, object> data;
            lock (s.Server.Players.Lock)
                data = WheelData(s.Server.Players, s.Account.Role);
            s.SendCommon(eMsgRequestType.RequestLuckyBag, eMsgResponseType.success, new Dictionary<string, object> { { "plus_data", data } });
        }

        // is_wheel 1: spins wheel `order` once a day when today's charge reaches its yuan, drawing one of its prizes;
        // is_wheel 0: takes the prizes for `order` days charged, once.
        static void TakeWheel(Session s, Dictionary<string, object> msg)
        {
            Players players = s.Server.Players;
            HashSet<RolePropertyDef> props = new HashSet<RolePropertyDef>();
            List<BagItem> items = new List<BagItem>();
            eMsgResponseType result = eMsgResponseType.success;
            bool wheel = (string)msg["is_wheel"] == "1";
            int order = int.Parse((string)msg["order"]), index = 0;
            Dictionary<string, object> data;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                Today(r);
                List<Prize> runPrizes;
                if (wheel && (order < 1 || order > players.Wheels.Count || !players.Wheels[order - 1].Prizes.Any())) result = eMsgResponseType.illegalParams;
                else if (wheel && Yuan(r) < players.Wheels[order - 1].Yuan) result = eMsgResponseType.noPrecondition;
                else if (wheel && r.WheelsTaken.Contains(order)) result = eMsgResponseType.hasBeingUsed;
                else if (wheel)
                {
                    List<Prize> pool = players.Wheels[order - 1].Prizes;
                    index = Dice.Next(pool.Count) + 1;
                    r.WheelsTaken.Add(order);
                    ActivityHandlers.Grant(players, r, pool[index - 1], props, items);
                }
                else if (!players.WheelRuns.TryGetValue(order, out runPrizes)) result = eMsgResponseType.illegalParams;
                else if (ChargeDays(r) < order) result = eMsgResponseType.noPrecondition;
                else if (r.RunsTaken.Contains(order)) result = eMsgResponseType.hasBeingUsed;
                else
                {
                    r.RunsTaken.Add(order);
                    foreach (Prize p in runPrizes)
                        ActivityHandlers.Grant(players, r, p, props, items);
                }
                data = WheelData(players, r);
            }
            data["prize_index"] = index;
            data["order"] = order;
            ActivityHandlers.Push(s, props, items);
            s.SendCommon(eMsgRequestType.RequestGetLuckyBag, result, new Dictionary<string, object> { { "plus_data", data } });
        }

        // Charge days count by ChargeHandlers' days (YuanByDay).
        static void Today(Role r)
        {
            if (r.WheelDay == Players.Now() / Day) return;
            r.WheelDay = Players.Now() / Day;
            r.WheelsTaken.Clear();
        }

        static long Yuan(Role r)
        {
            long yuan;
            r.YuanByDay.TryGetValue(Players.Now() / Day, out yuan);
            return yuan;
        }

        static int ChargeDays(Role r)
        {
            return r.YuanByDay.Count(d => d.Value > 0);
        }

        static Dictionary<string, object> Prizes(List<Prize> prizes)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            foreach (Prize p in prizes)
                list[(list.Count + 1).ToString()] = ActivityHandlers.PrizeData(p);
            return list;
        }

        // plus_data{wheel{n: {prize_list}}, run{days: prizes}, data{wheel_data{n: {taken_flag}}, run_data{days: {taken_flag}},
        // charge_yuan, run_day}}: a wheel today's charge does not open, or days not reached, have no taken_flag.
        static Dictionary<string, object> WheelData(Players players, Role r)
        {
            Today(r);
            Dictionary<string, object> wheels = new Dictionary<string, object>(), wheelData = new Dictionary<string, object>();
            Dictionary<string, object> runs = new Dictionary<string, object>(), runData = new Dictionary<string, object>();
            for (int i = 1; i <= players.Wheels.Count; i++)
            {
                wheels[i.ToString()] = new Dictionary<string, object> { { "prize_list", Prizes(players.Wheels[i - 1].Prizes) } };
                wheelData[i.ToString()] = Yuan(r) < players.Wheels[i - 1].Yuan ? new Dictionary<string, object>()
                    : new Dictionary<string, object> { { "taken_flag", r.WheelsTaken.Contains(i) } };
            }
            foreach (KeyValuePair<int, List<Prize>> run in players.WheelRuns)
            {
                runs[run.Key.ToString()] = Prizes(run.Value);
                runData[run.Key.ToString()] = ChargeDays(r) < run.Key ? new Dictionary<string, object>()
                    : new Dictionary<string, object> { { "taken_flag", r.RunsTaken.Contains(run.Key) } };
            }
            return new Dictionary<string, object>
            {
                { "wheel", wheels }, { "run", runs },
                { "data", new Dictionary<string, object> { { "wheel_data", wheelData }, { "run_data", runData }, { "charge_yuan", Yuan(r) }, { "run_day", ChargeDays(r) } } },
            };
        }
    }
}
