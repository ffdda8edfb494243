// The game server's player state, in memory only (lost when the stand-in stops): accounts, their roles, bulletins.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public partial class Account
    {
        public string Name;
        public string Password;
        // Issued by the login server, checked by the game server's login (packet 1001).
        public uint AuthKey;
        public uint Seed;
        // Issued at game-server login, checked on reconnect (packet 1003).
        public string RandomKey;
        public Role Role;
    }

    public partial class Role
    {
        public long Id;
        public string Name = string.Empty;
        public string Signature = string.Empty;
        public long CreateTime;
        public Dictionary<RolePropertyDef, long> Properties = new Dictionary<RolePropertyDef, long>();
        public Dictionary<int, MapState> Maps = new Dictionary<int, MapState>();
        public Dictionary<int, TollgateState> Tollgates = new Dictionary<int, TollgateState>();
        public long LastRushTime;
        public int FreeResetCount;
        public int TodayBuyTollgateCount;

        public long this[RolePropertyDef type]
        {
            get { long v; Properties.TryGetValue(type, out v); return v; }
            set { Properties[type] = value; }
        }
    }

    public class MapState
    {
        public int StarCount;
        public bool LowPrize, MidPrize, HighPrize;
    }

    public class TollgateState
    {
        public int MapId;
        public int FightCount;
        public bool IsPassed;
    }

    public class Bulletin
    {
        public long Id;
        public string PfId = string.Empty, Title = string.Empty, Content = string.Empty;
        public int OpType, SortId, BeginTime, EndTime, Time;
    }

    public class Players
    {
        public readonly object Lock = new object();
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public readonly List<Bulletin> Bulletins = new List<Bulletin>();
        // Area code of the server's time zone: one of those GameData.TimeZoneDelta knows.
        public int AreaCode = 86;
        long nextRoleId = 10001;

        public Account Get(string name)
        {
            lock (Lock)
            {
                Account a;
                Accounts.TryGetValue(name, out a);
                return a;
            }
        }

        // A role as a new account gets it: level 1, nothing owned, the tutorial at its first step (0: create the role).
        public Role NewRole()
        {
            Role r = new Role();
            r.Id = nextRoleId++;
            r.CreateTime = Now();
            r[RolePropertyDef.Level] = 1;
            r[RolePropertyDef.gender] = 0;
            r[RolePropertyDef.silverCoin] = 0;
            r[RolePropertyDef.goldCoin] = 0;
            r[RolePropertyDef.vipLevel] = 0;
            r[RolePropertyDef.strength] = 0;
            r[RolePropertyDef.energy] = 0;
            r[RolePropertyDef.mainGuideStep] = 0;
            r[RolePropertyDef.extraGuideStep] = 0;
            return r;
        }

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
