// The game server's player state: accounts, their roles, bulletins; kept in a JSON file when started with --state FILE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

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

    // Each area adds its own fields in its own file (partial class Role).
    public partial class Role
    {
        public long Id;
        public string Name = string.Empty;
        public string Signature = string.Empty;
        public long CreateTime;
        public Dictionary<RolePropertyDef, long> Properties = new Dictionary<RolePropertyDef, long>();
        public List<Cortege> Corteges = new List<Cortege>();
        public Dictionary<int, MapState> Maps = new Dictionary<int, MapState>();
        public Dictionary<int, TollgateState> Tollgates = new Dictionary<int, TollgateState>();
        public long LastRushTime;
        public int FreeResetCount;
        public int TodayBuyTollgateCount;
        // When the stamina and energy refills were last counted (Players.Refill).
        public long RefillTime;

        public long this[RolePropertyDef type]
        {
            get { long v; Properties.TryGetValue(type, out v); return v; }
            set { if (type == RolePropertyDef.goldCoin && value < this[type]) GoldSpent(this[type] - value); Properties[type] = value; }
        }
    }

    // A hero (cortege) the role owns; equip order 1 is the role's own hero, whose level is the player's level.
    public partial class Cortege
    {
        public long Id;
        public Dictionary<cortegePropertyDef, long> Properties = new Dictionary<cortegePropertyDef, long>();

        public long this[cortegePropertyDef type]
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

    public partial class Players
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        [JsonIgnore]
        public readonly object Lock = new object();
        public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public List<Bulletin> Bulletins = new List<Bulletin>();
        // Area code of the server's time zone: one of those GameData.TimeZoneDelta knows.
        public int AreaCode = 86;
        public long NextRoleId = 10001;
        public long NextObjectId = 1;
        // FightHandlers.nextFightId when the state was saved: fight and replay ids go on from it.
        public int NextFightId = 1;

        public Account Get(string name)
        {
            lock (Lock)
            {
                Account a;
                Accounts.TryGetValue(name, out a);
                return a;
            }
        }

        // A role as a new account gets it: level 1, nothing owned but full stamina and energy, the tutorial at its first step (0: create the role).
        public Role NewRole()
        {
            Role r = new Role();
            r.Id = NextRoleId++;
            r.CreateTime = r.RefillTime = Now();
            r[RolePropertyDef.Level] = 1;
            r[RolePropertyDef.gender] = 0;
            r[RolePropertyDef.silverCoin] = 0;
            r[RolePropertyDef.goldCoin] = 0;
            r[RolePropertyDef.vipLevel] = 0;
            r[RolePropertyDef.vipBagFlag] = 0;
            r[RolePropertyDef.specialVipBagFlag] = 0;
            r[RolePropertyDef.strength] = StrengthCap;
            r[RolePropertyDef.energy] = EnergyCap;
            r[RolePropertyDef.spiritCoin] = 0;
            ChargeHandlers.Charged(r, 0);
            r[RolePropertyDef.mainGuideStep] = 0;
            r[RolePropertyDef.extraGuideStep] = 0;
            r[RolePropertyDef.loginPrizeRecord] = r[RolePropertyDef.loginPrizeTime] = 0;
            r[RolePropertyDef.turnplateRecord] = r[RolePropertyDef.turnplateTime] = r[RolePropertyDef.getFreeCortegeRecord] = 0;
            r[RolePropertyDef.xiaofei_time] = r[RolePropertyDef.xiaofei_count] = r[RolePropertyDef.xiaofei_prize] = 0;
            r[RolePropertyDef.showType] = MainHeroType(0);
            Cortege hero = NewCortege(MainHeroType(0));
            hero[cortegePropertyDef.equipOrder] = 1;
            hero.Refresh();
            r.Corteges.Add(hero);
            r[RolePropertyDef.teamFightCapacity] = r.TeamFightCapacity();
            return r;
        }

        // The caps PlayerInfoUIHandle counts its refill countdowns to, and the seconds a point takes.
        const long StrengthCap = 150, EnergyCap = 30, StrengthRenew = 360, EnergyRenew = 1800;

        // Stamina and energy come back a point at each boundary of their interval on the server clock passed since the last
        // count, up to their caps; true when either grew.
        public static bool Refill(Role r)
        {
            long now = Now(), from = r.RefillTime;
            r.RefillTime = now;
            return Refill(r, RolePropertyDef.strength, StrengthCap, StrengthRenew, from, now) | Refill(r, RolePropertyDef.energy, EnergyCap, EnergyRenew, from, now);
        }

        static bool Refill(Role r, RolePropertyDef type, long cap, long interval, long from, long now)
        {
            long points = Math.Min(now / interval - from / interval, cap - r[type]);
            if (points <= 0)
                return false;
            r[type] += points;
            return true;
        }

        // The role's own hero by gender (0 male, 1 female), as FirstScene and CreateRole build it.
        public static int MainHeroType(long gender)
        {
            return gender == 1 ? 110012001 : 110012000;
        }

        public Cortege NewCortege(int typeId)
        {
            Cortege c = new Cortege();
            c.Id = NextObjectId++;
            c[cortegePropertyDef.typeId] = typeId;
            c[cortegePropertyDef.level] = 1;
            return c;
        }

        public static Players Load(string file)
        {
            return File.Exists(file) ? JsonSerializer.Deserialize<Players>(File.ReadAllText(file), Json) : new Players();
        }

        // Written whole to a side file, then moved over the old one: a run stopped mid-write keeps the last state.
        public void Save(string file)
        {
            lock (Lock)
            {
                File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(this, Json));
                File.Move(file + ".tmp", file, true);
            }
        }

        public static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Offset;
        }
    }
}
