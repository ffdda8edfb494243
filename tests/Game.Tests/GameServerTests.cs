/*
 * Drives the game's client network layer through account login and entry into the game against the
 * server from the aliased server assembly, then checks the decoded messages that arrive. The
 * constructor hands the watched event ids to ServerRun. Last searches the messages collected in
 * received, newest first, and Pump spins until a condition holds. Tests clear received before the
 * step they check, so Last sees only replies to that step. Tests that change server state (roles,
 * bulletins, keys, sessions, the server itself) do it between entering and re-entering,
 * reconnecting or stopping.
 */
extern alias server;

using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using Xunit;
using Stand = server::GameServer;

namespace Game.Tests
{
    // Logging in and entering the game through the game's own network layer, against the
    // game server stand-in (stubs/GameServer) run in this process on 127.0.0.1.
    [Collection("GameScriptProxy")]
    public class GameServerTests : ServerRun
    {
        /// <summary>
        /// The event ids handed to the base constructor along with eMsgServerConfig; the kick and
        /// forced-quit ids among them also drive the disconnect in Receive.
        /// </summary>
        static readonly eMsgEventID[] Watched =
        {
            eMsgEventID.eMsgLoginResponse, eMsgEventID.eMsgCommonTriggerInfo, eMsgEventID.eMsgGetMapList,
            eMsgEventID.eMsgGetTollgateList, eMsgEventID.eMsgBulletinResponse, eMsgEventID.eMsgInsideGame,
            eMsgEventID.eMsgKickPlayer, eMsgEventID.eMsgForceQuitResponse, eMsgEventID.eMsgEventID_SystemTime,
            eMsgEventID.gsKeepAlive,
        };

        public GameServerTests() : base(Watched, eMsgRequestType.eMsgServerConfig)
        {
        }

        // Being kicked or forced out disconnects, as MainUIHandle.RecvKickPlayerMsg / RecvForceQuitMsg do.
        protected override void Receive(Dictionary<string, object> msg)
        {
            // The base handling runs first, so whatever it does with the message happens before
            // the connection is dropped.
            base.Receive(msg);
            int id = msg["event_id"].ToInt();
            // The ids are compared as ints because event_id arrives as a message value converted
            // with ToInt.
            if (id == (int)eMsgEventID.eMsgKickPlayer || id == (int)eMsgEventID.eMsgForceQuitResponse)
                Network.Disconnect();
        }

        /// <summary>
        /// Scans from the end so that a repeated event, such as the map list after a second Enter,
        /// yields the latest copy. It returns null when none has arrived, which the Pump conditions
        /// below test against.
        /// </summary>
        Dictionary<string, object> Last(eMsgEventID id)
        {
            for (int i = received.Count - 1; i >= 0; i--)
                if (received[i]["event_id"].ToInt() == (int)id)
                    return received[i];
            return null;
        }

        /// <summary>
        /// Every login targets loopback at server.Port. passwordMd5 may be null, as for the
        /// MobileLogin account in the returning-account test.
        /// </summary>
        LoginData Account(string name, string passwordMd5, LoginData.LoginType type)
        {
            LoginData data = new LoginData();
            data.UserName = name;
            data.PassWordMD5 = passwordMd5;
            data.LoginAction = type;
            data.LoginServer = new ServerInfo { IP = "127.0.0.1", Port = server.Port };
            return data;
        }

        void Enter(LoginData data)
        {
            // Clearing first keeps replies from an earlier login out of what Last finds
            // afterwards.
            received.Clear();
            Network.LoginGame(data);
            // Waits until both the status reads Indide_Game and an eMsgInsideGame message has been
            // collected, not just one of them.
            Pump(() => Network.Status == NetworkStatus.Indide_Game && Last(eMsgEventID.eMsgInsideGame) != null);
        }

        /// <summary>
        /// Used to walk nested tables, whose keys come back as strings such as "1" or "1011".
        /// </summary>
        static Dictionary<string, object> Table(object value)
        {
            return value.ToMsg();
        }

        [Fact]
        public void ANewAccountEntersAtGuideStepZeroWithItsRole()
        {
            Enter(Account("newcomer", "5f4dcc3b5aa765d61d8327deb882cf99", LoginData.LoginType.AccountLogin));

            Assert.Equal(0, Last(eMsgEventID.eMsgLoginResponse)["result"].ToInt());
            Dictionary<string, object> trigger = Last(eMsgEventID.eMsgCommonTriggerInfo);
            Assert.Equal(0, trigger["main_guide_step"].ToInt());
            Assert.Equal(0, trigger["extra_guide_step"].ToInt());
            // The config message is picked by its config_list key, not by event id, taking the
            // first match; its entry "7" must carry a true charge_flag.
            Dictionary<string, object> config = received.Find(m => m.ContainsKey("config_list"));
            Assert.True(Table(Table(config["config_list"])["7"])["charge_flag"].ToBool());
            Dictionary<string, object> maps = Table(Last(eMsgEventID.eMsgGetMapList)["map_list"]);
            // A fresh role sees only map 1 with no stars and only tollgate 1011, not yet passed.
            Assert.Equal(new[] { "1" }, maps.Keys);
            Assert.Equal(0, Table(maps["1"])["star_count"].ToInt());
            Dictionary<string, object> tollgates = Table(Last(eMsgEventID.eMsgGetTollgateList)["tollgate_list"]);
            Assert.Equal(new[] { "1011" }, tollgates.Keys);
            Assert.False(Table(tollgates["1011"])["is_passed"].ToBool());
            Dictionary<string, object> inside = Last(eMsgEventID.eMsgInsideGame);
            // role_id must equal the id the server stored for the account, read back through
            // server.Players.
            Assert.Equal(server.Players.Get("newcomer").Role.Id, inside["role_id"].ToLong());
            Assert.Equal(86, inside["area_code"].ToInt());
            // server_time is in Unix seconds; the five-second window absorbs the gap between the
            // server's clock read and this one.
            Assert.InRange(inside["server_time"].ToLong() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -5, 5);
            // role_property is a table of {type, value} entries; ORing over all of them lets the
            // Level entry sit at any position, and it must hold 1.
            bool level = false;
            foreach (object p in Table(inside["role_property"]).Values)
                level |= Table(p)["type"].ToInt() == (int)RolePropertyDef.Level && Table(p)["value"].ToInt() == 1;
            Assert.True(level);
        }

        [Fact]
        public void AReturningAccountGetsItsGuideStepMapsAndBulletins()
        {
            // The first Enter creates the server-side role. That role is then edited directly so
            // the second Enter has stored progress to send.
            LoginData data = Account("device-0001", null, LoginData.LoginType.MobileLogin);
            Enter(data);
            Stand.Role role = server.Players.Get("device-0001").Role;
            // Changes to the server's role object must show up in the messages of the next login.
            role[server::RolePropertyDef.mainGuideStep] = 5;
            role.Maps[1] = new Stand.MapState { StarCount = 3, LowPrize = true };
            role.Tollgates[101] = new Stand.TollgateState { MapId = 1, FightCount = 2, IsPassed = true };
            // Titles with quotes and content with braces and commas check that escaping in the
            // Lua-table bodies survives the round trip.
            for (int i = 1; i <= 200; i++)
                server.Players.Bulletins.Add(new Stand.Bulletin { Id = i, Title = "notice \"" + i + "\"", Content = "[{1,1,4,35}text, {braces}]", SortId = i });

            // Enter clears received again, so every Last below reads the re-entry's replies.
            Enter(data);

            Assert.Equal(5, Last(eMsgEventID.eMsgCommonTriggerInfo)["main_guide_step"].ToInt());
            Dictionary<string, object> map = Table(Table(Last(eMsgEventID.eMsgGetMapList)["map_list"])["1"]);
            Assert.Equal(3, map["star_count"].ToInt());
            // Only LowPrize was set on the map, so is_get_low_prize is true and is_get_high_prize
            // false.
            Assert.True(map["is_get_low_prize"].ToBool());
            Assert.False(map["is_get_high_prize"].ToBool());
            // The tollgate comes back under "101", the key used in role.Tollgates.
            Dictionary<string, object> tollgate = Table(Table(Last(eMsgEventID.eMsgGetTollgateList)["tollgate_list"])["101"]);
            Assert.Equal(1, tollgate["map_id"].ToInt());
            Assert.True(tollgate["is_passed"].ToBool());
            // 200 bulletins exceed one plain packet: they come in the compressed wrapper.
            Dictionary<string, object> bulletins = Table(Last(eMsgEventID.eMsgBulletinResponse)["bulletin_list"]);
            Assert.Equal(200, bulletins.Count);
            // Bulletin 7 must arrive with its quotes and braces intact, exactly as stored.
            Assert.Equal("notice \"7\"", Table(bulletins["7"])["title"]);
            Assert.Equal("[{1,1,4,35}text, {braces}]", Table(bulletins["7"])["content"]);
        }

        [Fact]
        public void SystemTimeAndKeepAliveAreAnswered()
        {
            Enter(Account("timer", "0cc175b9c0f1b6a831c399e269772661", LoginData.LoginType.AccountLogin));
            received.Clear();
            // The flag sent with the time request must come back in the reply. The keep-alive has
            // an empty body and only needs an answer under its own id.
            Network.SendCommonMsg(eMsgEventID.eMsgEventID_SystemTime, new Dictionary<string, object> { { "flag", 1 } });
            Network.SendCommonMsg(eMsgEventID.gsKeepAlive, new Dictionary<string, object>());
            // Both replies are awaited together, so their order does not matter.
            Pump(() => Last(eMsgEventID.eMsgEventID_SystemTime) != null && Last(eMsgEventID.gsKeepAlive) != null);
            Assert.Equal(1, Last(eMsgEventID.eMsgEventID_SystemTime)["flag"].ToInt());
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithItsResultCode()
        {
            // A successful first login creates the account with one password hash. Disconnecting
            // then lets a second attempt use a different hash.
            Enter(Account("guarded", "0cc175b9c0f1b6a831c399e269772661", LoginData.LoginType.AccountLogin));
            Network.Disconnect();
            received.Clear();

            Network.LoginGame(Account("guarded", "92eb5ffee6ae2fec3ad71c777531578f", LoginData.LoginType.AccountLogin));
            // A refused login ends in LS_Connect_Fail instead of reaching the game server.
            Pump(() => Network.Status == NetworkStatus.LS_Connect_Fail);

            // Network hands the login server's refusal to the eMsgLoginResponse handlers (LoginAction.OnLoginResponse).
            Assert.Equal((int)eMsgResponseType.wrongIdPw, Last(eMsgEventID.lsLoginResponse)["result"].ToInt());
            // The refused attempt must not enter the game.
            Assert.Null(Last(eMsgEventID.eMsgInsideGame));
        }

        [Fact]
        public void ALostConnectionReconnectsAndAStaleKeyIsKicked()
        {
            Enter(Account("roamer", "0cc175b9c0f1b6a831c399e269772661", LoginData.LoginType.AccountLogin));
            // Closing the server's session for the account cuts the connection. The client must
            // report GS_Disconnect, then reconnect on its own back to Indide_Game.
            foreach (Stand.Session s in server.Sessions())
                if (s.Account != null && s.Account.Name == "roamer")
                    s.Close();
            Pump(() => Network.Status == NetworkStatus.GS_Disconnect);
            Pump(() => Network.Status == NetworkStatus.Indide_Game);
            received.Clear();
            // A keep-alive answered after the reconnect shows the new session is live.
            Network.SendCommonMsg(eMsgEventID.gsKeepAlive, new Dictionary<string, object>());
            Pump(() => Last(eMsgEventID.gsKeepAlive) != null);

            // The server forgot the key (as after a restart): the reconnect is kicked.
            server.Players.Get("roamer").RandomKey = null;
            // Dropping the session again makes the client reconnect with a key the server no
            // longer holds, and the kick must carry invalidRandomKey as its reason.
            foreach (Stand.Session s in server.Sessions())
                if (s.Account != null && s.Account.Name == "roamer")
                    s.Close();
            Pump(() => Last(eMsgEventID.eMsgKickPlayer) != null);
            Assert.Equal((int)eMsgResponseType.invalidRandomKey, Last(eMsgEventID.eMsgKickPlayer)["reason"].ToInt());
        }

        [Fact]
        public void ASecondLoginOfTheAccountForcesTheFirstOut()
        {
            LoginData data = Account("twin", "0cc175b9c0f1b6a831c399e269772661", LoginData.LoginType.AccountLogin);
            Enter(data);
            received.Clear();
            // The event definitions are initialised before MsgFormat is used directly to build and
            // parse packets below.
            MsgFormat.InitEventDef();
            // Two raw sockets act as a second client with the same account. ls does the login
            // exchange and gs the game login, both on the same server.Port.
            using (TcpClient ls = new TcpClient("127.0.0.1", server.Port))
            using (TcpClient gs = new TcpClient("127.0.0.1", server.Port))
            {
                byte[] login = MsgFormat.FormatLoginLSMsg(eMsgEventID.lsOfficialAccountLogin, new Dictionary<string, object> { { "account", "twin" }, { "password", data.PassWordMD5 } });
                ls.GetStream().Write(login, 0, login.Length);
                // The header is 10 bytes, and bytes 2 to 5 hold the whole packet size; a size of
                // 60 leaves a 50-byte body.
                byte[] head = new byte[10];
                ls.GetStream().ReadExactly(head, 0, 10);
                byte[] body = new byte[BitConverter.ToInt32(head, 2) - 10];
                ls.GetStream().ReadExactly(body, 0, body.Length);
                // The reply text starts after a 4-byte prefix and ends before a trailing byte,
                // hence offset 4 and length minus 5. Keys are mapped under event 1001 before
                // FormatLoginGSMsg builds the game login from them.
                Dictionary<string, object> rsp = MsgFormat.ReplaceMsgKeys(1001, MsgFormat.ParseMsgBodyPro(Encoding.UTF8.GetString(body, 4, body.Length - 5)));
                byte[] gsLogin = MsgFormat.FormatLoginGSMsg(rsp);
                gs.GetStream().Write(gsLogin, 0, gsLogin.Length);
                // Pump waits inside the using block, so both sockets stay open until the first
                // client has been forced out.
                Pump(() => Last(eMsgEventID.eMsgForceQuitResponse) != null);
            }
            // The notice to the first client must give quit_reason 1 and the address the second
            // login came from.
            Assert.Equal(1, Last(eMsgEventID.eMsgForceQuitResponse)["quit_reason"].ToInt());
            Assert.Equal("127.0.0.1", Last(eMsgEventID.eMsgForceQuitResponse)["client_ip"]);
        }

        [Fact]
        public void StoppingTheServerKicksThePlayer()
        {
            Enter(Account("stayer", "0cc175b9c0f1b6a831c399e269772661", LoginData.LoginType.AccountLogin));
            received.Clear();
            // Stopping the server must send connected players a kick with reason maintain.
            server.Stop();
            Pump(() => Last(eMsgEventID.eMsgKickPlayer) != null);
            Assert.Equal((int)eMsgResponseType.maintain, Last(eMsgEventID.eMsgKickPlayer)["reason"].ToInt());
        }
    }
}
