// Logging in and entering the game, as LoginAction, Network, GameData, Tutorial and BulletinDataHandle read it;
// keep-alive, system time, kick and force-quit.
using System;
using System.Collections.Generic;
using System.Text;

namespace GameServer
{
    public static class LoginHandlers
    {
        const ushort LoginServerPacket = 3001;

        public static void Register(Server server)
        {
            server.Packets[LoginServerPacket] = LoginServer;
            server.Packets[(ushort)gsclMsgId.msgLoginReq] = GameLogin;
            server.Packets[(ushort)gsclMsgId.msgLoginReq2] = Reconnect;
            server.Events[eMsgEventID.gsKeepAlive] = KeepAlive;
            server.Events[eMsgEventID.eMsgEventID_SystemTime] = SystemTime;
        }

        // 3001: uint serial, plain Lua {account, password}: an official, device, Facebook or platform SDK login (the SDK's
        // user id and token), or a registration. An account not seen before is created with that password; a registration
        // (lsRegisterAccount) of a name in use is refused.
        static void LoginServer(Session s, byte[] body)
        {
            Dictionary<string, object> msg = Wire.Parse(Wire.Text(body, 4));
            eMsgEventID id = (eMsgEventID)int.Parse((string)msg["event_id"]);
            if (id < eMsgEventID.lsRegisterAccount || id > eMsgEventID.lsFBAccountLogin)
            {
                Console.WriteLine("login server: event " + (int)id + " not handled");
                return;
            }
            string name = (string)msg["account"];
            string password = (string)msg["password"];
            Players players = s.Server.Players;
            eMsgResponseType result = eMsgResponseType.success;
            Account a;
            lock (players.Lock)
            {
                bool taken = players.Accounts.TryGetValue(name, out a);
                if (!taken)
                {
                    a = new Account { Name = name, Password = password, Device = id == eMsgEventID.lsMobileAccountLogin };
                    players.Accounts.Add(name, a);
                }
                if (taken && id == eMsgEventID.lsRegisterAccount)
                {
                    result = eMsgResponseType.registerAccountExist;
                }
                else if (a.Password != password)
                {
                    result = eMsgResponseType.wrongIdPw;
                }
                else
                {
                    a.AuthKey = NextKey();
                    a.Seed = NextKey();
                }
            }
            Console.WriteLine("login server: " + name + " event " + (int)id + " result " + (int)result);
            bool ok = result == eMsgResponseType.success;
            s.Send(eMsgEventID.lsLoginResponse, new Dictionary<string, object>
            {
                { "result", (int)result }, { "account", name }, { "auth_key", ok ? a.AuthKey : 0 }, { "seed", ok ? a.Seed : 0 },
            });
        }

        // 1001: uint hash(account), uint auth_key, uint seed, 16 zero bytes, 33-byte account.
        static void GameLogin(Session s, byte[] body)
        {
            uint authKey = BitConverter.ToUInt32(body, 4);
            uint seed = BitConverter.ToUInt32(body, 8);
            string name = Encoding.UTF8.GetString(body, 28, body.Length - 28);
            name = name.Substring(0, (name + "\0").IndexOf('\0'));
            Players players = s.Server.Players;
            Account a = players.Get(name);
            lock (players.Lock)
            {
                if (a == null || a.AuthKey != authKey || a.Seed != seed)
                {
                    a = null;
                }
                else
                {
                    a.RandomKey = NextKey().ToString();
                    if (a.Role == null)
                        a.Role = players.NewRole();
                }
            }
            if (a == null)
            {
                Console.WriteLine("game server: login of " + name + " refused");
                s.Send(eMsgEventID.eMsgLoginResponse, new Dictionary<string, object> { { "result", (int)eMsgResponseType.invalidLoginKey }, { "random_key", 0 } });
                return;
            }
            foreach (Session other in s.Server.Sessions())
            {
                if (other != s && other.Account == a)
                    ForceQuit(other, s.RemoteIp);
            }
            s.Account = a;
            s.Send(eMsgEventID.eMsgLoginResponse, new Dictionary<string, object> { { "result", 0 }, { "random_key", a.RandomKey } });
            EnterGame(s);
        }

        // What the client needs before gsInsideGame: the guide step decides FirstScene (0) or MainCity.
        static void EnterGame(Session s)
        {
            HeroHandlers.Entering(s);
            DuobaoHandlers.Entering(s);
            Players players = s.Server.Players;
            Dictionary<string, object> trigger, activities, config, maps, tollgates, bulletins, corteges, inside;
            lock (players.Lock)
            {
                Role r = s.Account.Role;
                Players.Refill(r);
                trigger = new Dictionary<string, object>
                {
                    { "main_guide_step", r[RolePropertyDef.mainGuideStep] }, { "extra_guide_step", r[RolePropertyDef.extraGuideStep] },
                };
                activities = TutorialHandlers.ActivityStatus(r);
                // config_list rows GameData.RecvServerConfig hands on: 1 the VIP table, 2 the pay items, 3 customer-service lines (none), 4 the check-in record, 7 the charge flag, 5 the activities' time windows (the recruit's and the world's), 10 the faction recruit event, 11 the roulette's sectors, 12 the lantern gift's heroes, 13 the login-day prizes, 8 and 9 the charge and spend tiers.
                config = new Dictionary<string, object>
                {
                    { "config_list", new Dictionary<string, object>
                        {
                            { "1", ItemHandlers.VipTable },
                            { "2", ChargeHandlers.OrderTable },
                            { "3", new Dictionary<string, object>() }, { "4", CheckinHandlers.CheckinData(r) },
                            { "7", new Dictionary<string, object> { { "charge_flag", 1 }, { "inherit_flag", 1 } } },
                            { "5", ActivityHandlers.Limits(players, RecruitHandlers.ActivityLimits(), r) }, { "10", RecruitHandlers.ZyzjServiceConfig() },
                            { "11", LuckHandlers.RouletteTable(players) }, { "12", EventHandlers.FreeCorteges(players) },
                            { "13", TaskHandlers.LoginPrizeData(players) },
                            { "8", ChargeRewardHandlers.Tiers(players.ChargeSum) }, { "9", ChargeRewardHandlers.Tiers(players.SpendSum) },
                        }
                    },
                };
                Dictionary<string, object> mapList = new Dictionary<string, object>();
                foreach (KeyValuePair<int, MapState> m in r.Maps)
                {
                    mapList[m.Key.ToString()] = new Dictionary<string, object>
                    {
                        { "map_id", m.Key }, { "star_count", m.Value.StarCount }, { "is_get_low_prize", m.Value.LowPrize },
                        { "is_get_mid_prize", m.Value.MidPrize }, { "is_get_high_prize", m.Value.HighPrize },
                    };
                }
                maps = new Dictionary<string, object>
                {
                    { "map_list", mapList }, { "last_rush_time", r.LastRushTime }, { "free_reset_count", r.FreeResetCount },
                    { "today_buy_tollgate_count", r.TodayBuyTollgateCount },
                };
                Dictionary<string, object> tollgateList = new Dictionary<string, object>();
                foreach (KeyValuePair<int, TollgateState> t in r.Tollgates)
                {
                    tollgateList[t.Key.ToString()] = new Dictionary<string, object>
                    {
                        { "map_id", t.Value.MapId }, { "tollgate_id", t.Key }, { "fight_count", t.Value.FightCount }, { "is_passed", t.Value.IsPassed },
                    };
                }
                tollgates = new Dictionary<string, object> { { "tollgate_list", tollgateList } };
                Dictionary<string, object> bulletinList = new Dictionary<string, object>();
                foreach (Bulletin b in players.Bulletins)
                {
                    bulletinList[b.Id.ToString()] = new Dictionary<string, object>
                    {
                        { "id", b.Id }, { "pf_id", b.PfId }, { "title", b.Title }, { "content", b.Content }, { "op_type", b.OpType },
                        { "sort_id", b.SortId }, { "begin_time", b.BeginTime }, { "end_time", b.EndTime }, { "time", b.Time },
                    };
                }
                bulletins = new Dictionary<string, object> { { "bulletin_list", bulletinList } };
                corteges = CortegeList(r.Corteges);
                Dictionary<string, object> properties = new Dictionary<string, object>();
                foreach (KeyValuePair<RolePropertyDef, long> p in r.Properties)
                {
                    properties[(properties.Count + 1).ToString()] = new Dictionary<string, object> { { "type", (int)p.Key }, { "value", p.Value } };
                }
                inside = new Dictionary<string, object>
                {
                    { "role_id", r.Id }, { "role_name", r.Name }, { "create_time", r.CreateTime }, { "server_time", Players.Now() },
                    { "area_code", players.AreaCode }, { "signature", r.Signature }, { "role_property", properties },
                };
                AccountHandlers.AddInsideFields(s.Account, inside);
            }
            s.Send(eMsgEventID.eMsgCommonTriggerInfo, trigger);
            s.Send(eMsgEventID.eMsgCommonRoleActivity, activities);
            s.SendCommon(eMsgRequestType.eMsgServerConfig, eMsgResponseType.success, config);
            s.Send(eMsgEventID.eMsgGetMapList, maps);
            s.Send(eMsgEventID.eMsgGetTollgateList, tollgates);
            s.Send(eMsgEventID.eMsgBulletinResponse, bulletins);
            s.Send(eMsgEventID.eMsgEventID_CortegeList, corteges);
            ItemHandlers.SendBag(s);
            CheckinHandlers.SendGiftList(s);
            s.Send(eMsgEventID.eMsgInsideGame, inside);
            SocialHandlers.Entering(s);
            s.InGame = true;
            Console.WriteLine("game server: " + s.Account.Name + " in game, guide step " + trigger["main_guide_step"]);
        }

        // eMsgEventID_CortegeList as GameData.RecvCortegeList reads it: cortege_list{n:{id, type_cortege_data{n:{type,value}}}}.
        public static Dictionary<string, object> CortegeList(IEnumerable<Cortege> list)
        {
            Dictionary<string, object> items = new Dictionary<string, object>();
            foreach (Cortege c in list)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                foreach (KeyValuePair<cortegePropertyDef, long> p in c.Properties)
                    data[(data.Count + 1).ToString()] = new Dictionary<string, object> { { "type", (int)p.Key }, { "value", p.Value } };
                items[(items.Count + 1).ToString()] = new Dictionary<string, object> { { "id", c.Id }, { "type_cortege_data", data } };
            }
            return new Dictionary<string, object> { { "cortege_list", items } };
        }

        // 1003: obfuscated Lua {hash_account, account, random_key}; a key the server did not give out gets a kick.
        static void Reconnect(Session s, byte[] body)
        {
            Dictionary<string, object> msg = Wire.Parse(Wire.Unconfuse(Wire.Text(body, 0)));
            Account a = s.Server.Players.Get((string)msg["account"]);
            if (a == null || a.RandomKey == null || a.RandomKey != (string)msg["random_key"])
            {
                Console.WriteLine("game server: reconnect of " + msg["account"] + " refused");
                Kick(s, eMsgResponseType.invalidRandomKey);
                return;
            }
            foreach (Session other in s.Server.Sessions())
            {
                if (other != s && other.Account == a)
                {
                    other.Account = null;
                    other.Close();
                }
            }
            s.Account = a;
            s.InGame = true;
            Console.WriteLine("game server: " + a.Name + " reconnected");
        }

        static void KeepAlive(Session s, Dictionary<string, object> msg)
        {
            s.Send(eMsgEventID.gsKeepAlive, new Dictionary<string, object>());
            bool refilled;
            lock (s.Server.Players.Lock)
                refilled = s.InGame && Players.Refill(s.Account.Role);
            if (refilled)
                s.SendRoleAttributes(s.Account.Role, RolePropertyDef.strength, RolePropertyDef.energy);
        }

        static void SystemTime(Session s, Dictionary<string, object> msg)
        {
            s.Send(eMsgEventID.eMsgEventID_SystemTime, new Dictionary<string, object> { { "flag", msg["flag"] } });
        }

        // MainUIHandle.RecvKickPlayerMsg: the reason is a result code, shown with the tip of request type 0.
        public static void Kick(Session s, eMsgResponseType reason)
        {
            s.Send(eMsgEventID.eMsgKickPlayer, new Dictionary<string, object> { { "reason", (int)reason } });
            s.InGame = false;
        }

        // MainUIHandle.RecvForceQuitMsg: the same account logged in elsewhere (quit_reason 1, text force_quit_1).
        static void ForceQuit(Session s, string newIp)
        {
            Console.WriteLine("game server: " + s.Account.Name + " logged in elsewhere");
            s.Send(eMsgEventID.eMsgForceQuitResponse, new Dictionary<string, object> { { "quit_reason", 1 }, { "client_ip", newIp } });
            s.InGame = false;
            s.Account = null;
            s.Close();
        }

        static uint NextKey()
        {
            return (uint)Random.Shared.NextInt64(1, uint.MaxValue);
        }
    }
}
