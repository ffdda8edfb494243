/*
 * Checks the game's network layer against a scripted TCP server inside the test process. Each test
 * runs its server side as a Task that reads and asserts on the client's packets and writes
 * replies. Pump meanwhile calls NetworkManager.Instance.Update on the test thread until a
 * condition holds, rethrowing a faulted script so its own assertion shows instead of a timeout.
 * Setup points resource loading at the repository and initialises the game proxy. Login then walks
 * the login-server and game-server handshake and returns the game-server stream. Each test
 * exchanges events over that stream and disconnects in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    // Inside the namespace, so it wins over the game's own global Task.
    using System.Threading.Tasks;

    // The game's own network layer against a scripted server on 127.0.0.1 that speaks the wire format:
    // packets of a 10-byte header (ushort id, int size, uint 0), Lua-table bodies.
    [Collection("GameScriptProxy")]
    public class NetworkTests
    {
        /// <summary>
        /// Listens on a loopback port picked by the system, because it binds port 0, and reads that
        /// port back after Start. Login-server and game-server connections are both accepted here
        /// in the order they arrive, so a script calls Accept once for each connection it expects.
        /// Accepted clients are kept so that Dispose closes them together with the listener.
        /// </summary>
        sealed class StandInServer : IDisposable
        {
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            readonly List<TcpClient> _clients = new List<TcpClient>();
            public readonly int Port;

            public StandInServer()
            {
                _listener.Start();
                Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            }

            public NetworkStream Accept()
            {
                // The accept may take at most five seconds, or the test fails. The five-second
                // receive timeout makes a stalled read throw instead of hanging the script.
                Task<TcpClient> accept = _listener.AcceptTcpClientAsync();
                Assert.True(accept.Wait(5000), "client did not connect");
                TcpClient client = accept.Result;
                client.ReceiveTimeout = 5000;
                // The lock guards the list, since Accept runs on script tasks while Dispose runs
                // on the test thread.
                lock (_clients) _clients.Add(client);
                return client.GetStream();
            }

            public void Dispose()
            {
                lock (_clients) foreach (TcpClient c in _clients) c.Close();
                _listener.Stop();
            }
        }

        static byte[] ReadExactly(NetworkStream s, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            // A single Read may return fewer bytes than asked, so it loops until the count is
            // reached. A return of 0 means the peer closed, which fails the assertion instead of
            // looping forever.
            while (read < count)
            {
                int n = s.Read(buffer, read, count - read);
                Assert.True(n > 0, "connection closed");
                read += n;
            }
            return buffer;
        }

        static ushort Read(NetworkStream s, out byte[] body)
        {
            byte[] head = ReadExactly(s, 10);
            // The size at offset 2 counts the header too. A size of 71 leaves a 61-byte body,
            // which is the game-server login Login expects.
            body = ReadExactly(s, BitConverter.ToInt32(head, 2) - 10);
            return BitConverter.ToUInt16(head, 0);
        }

        static byte[] Packet(ushort id, byte[] body)
        {
            byte[] packet = new byte[10 + body.Length];
            BitConverter.GetBytes(id).CopyTo(packet, 0);
            // The size written is the full packet length including the header, and bytes 6 to 9
            // stay zero.
            BitConverter.GetBytes(packet.Length).CopyTo(packet, 2);
            body.CopyTo(packet, 10);
            return packet;
        }

        // A common event as the server sends it: uint serial, {["event_id"]=id,[1]=v1,...}, '\0'.
        static byte[] CommonEvent(int eventId, params string[] luaValues)
        {
            // For example, CommonEvent(1001, Q("0")) yields {["event_id"]=1001,[1]="0"}. Values go
            // in as Lua literals exactly as given, so callers quote strings with Q and pass tables
            // or bare booleans unquoted.
            StringBuilder lua = new StringBuilder("{[\"event_id\"]=" + eventId);
            for (int i = 0; i < luaValues.Length; i++)
                lua.Append(",[" + (i + 1) + "]=" + luaValues[i]);
            lua.Append("}");
            byte[] text = Encoding.UTF8.GetBytes(lua.ToString());
            // The 4-byte serial and the final terminator byte are left zero.
            byte[] body = new byte[4 + text.Length + 1];
            text.CopyTo(body, 4);
            return Packet(2999, body);
        }

        // The same packet compressed: id 3000, uint length, zlib data.
        static byte[] Compressed(byte[] packet)
        {
            MemoryStream data = new MemoryStream();
            // leaveOpen keeps data readable after the zlib stream is disposed, and that disposal
            // flushes the compressed bytes. The length prefix is the compressed size.
            using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
                zlib.Write(packet, 0, packet.Length);
            byte[] body = new byte[4 + data.Length];
            BitConverter.GetBytes((uint)data.Length).CopyTo(body, 0);
            data.ToArray().CopyTo(body, 4);
            return Packet(3000, body);
        }

        static void Send(NetworkStream s, byte[] packet)
        {
            s.Write(packet, 0, packet.Length);
        }

        static string Q(string value)
        {
            // Backslashes are escaped before quotes; the other order would double the backslash
            // added in front of each quote.
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        static string Text(byte[] body, int offset)
        {
            // Trailing zero bytes are stripped so the terminator does not reach the parser.
            return Encoding.UTF8.GetString(body, offset, body.Length - offset).TrimEnd('\0');
        }

        // Undoes MsgFormat.ConfuseMsgBody: every char plus (length % 10) + 3, then Base64.
        static string Unconfuse(string body)
        {
            // A 23-character body gives a shift of 23 % 10 + 3 = 6, so each character is moved up
            // by 6 before Base64 decoding.
            int shift = body.Length % 10 + 3;
            StringBuilder base64 = new StringBuilder();
            foreach (char c in body)
                base64.Append((char)(c + shift));
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64.ToString()));
        }

        // The client's body: {["event_id"]=id,key="escaped value",flag=1,...}.
        static Dictionary<string, string> ParseClientBody(string lua)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // event_id comes from the leading bracketed key. The other fields match ,name=value,
            // where a quoted value may hold escaped characters and an unquoted one runs up to the
            // next comma or brace. Quoted values are unescaped by dropping each backslash that
            // precedes a character.
            fields["event_id"] = Regex.Match(lua, "^\\{\\[\"event_id\"\\]=(\\d+)").Groups[1].Value;
            foreach (Match m in Regex.Matches(lua, ",(\\w+)=(?:\"((?:[^\"\\\\]|\\\\.)*)\"|([^,}]*))"))
                fields[m.Groups[1].Value] = m.Groups[2].Success ? Regex.Replace(m.Groups[2].Value, "\\\\(.)", "$1") : m.Groups[3].Value;
            return fields;
        }

        static void Pump(Func<bool> done, Task script)
        {
            // Ten seconds is the limit. A faulted script is waited on so that its exception is
            // rethrown here.
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                if (script.IsFaulted)
                    script.Wait();
                Assert.True(DateTime.UtcNow < end, "timed out");
                NetworkManager.Instance.Update();
                Thread.Sleep(5);
            }
        }

        // msg_format is read as the game reads it: Resources.Load under the repository's Resources/.
        static void Setup()
        {
            string dir = AppContext.BaseDirectory;
            // Walks up from the build output until it reaches the directory holding Game.csproj,
            // and uses that directory's Resources folder.
            while (!File.Exists(Path.Combine(dir, "Game.csproj")))
                dir = Path.GetDirectoryName(dir);
            UnityEngine.Player.ResourcesRoot = Path.Combine(dir, "Resources");
            // An empty index is created only when none is set yet, so an index already in place is
            // kept.
            if (ResourceManager._sVersionControllIndex == null)
                ResourceManager._sVersionControllIndex = new VersionControllIndex { FileMD5Map = new Dictionary<string, string>() };
            // Runs after the resource root and version index are in place.
            InitGameProxy.InitGameProxyImpl();
        }

        // Login server, then game server, up to gsInsideGame; returns the game server's end.
        static NetworkStream Login(StandInServer server)
        {
            LoginData data = new LoginData();
            data.UserName = "tester";
            data.PassWordMD5 = "5f933566e6a228758725650790720349";
            data.LoginAction = LoginData.LoginType.AccountLogin;
            data.LoginServer = new ServerInfo { IP = "127.0.0.1", Port = server.Port };
            NetworkStream gs = null;
            // One script plays both servers on one port. The first connection must send packet
            // 3001 with the account login and gets event 1001 back with result, account and two
            // key values. The second connection is the game server.
            Task script = Task.Run(() =>
            {
                NetworkStream ls = server.Accept();
                byte[] body;
                Assert.Equal(3001, Read(ls, out body));
                Dictionary<string, string> login = ParseClientBody(Text(body, 4));
                Assert.Equal(((int)eMsgEventID.lsOfficialAccountLogin).ToString(), login["event_id"]);
                Assert.Equal("tester", login["account"]);
                Assert.Equal(data.PassWordMD5, login["password"]);
                Send(ls, CommonEvent(1001, Q("0"), Q("tester"), Q("305419896"), Q("4660")));

                gs = server.Accept();
                // The game login is packet 1001 with a 61-byte binary body. It holds the account
                // hash at 0, the two numbers from the login reply at 4 and 8, and the account name
                // as text from offset 28.
                Assert.Equal(1001, Read(gs, out body));
                Assert.Equal(61, body.Length);
                Assert.Equal(CommonUtil.GetStringHash("tester"), BitConverter.ToUInt32(body, 0));
                Assert.Equal(305419896u, BitConverter.ToUInt32(body, 4));
                Assert.Equal(4660u, BitConverter.ToUInt32(body, 8));
                Assert.Equal("tester", Text(body, 28));
                // "777" in the login response is the value the reconnect test later expects as
                // random_key.
                Send(gs, CommonEvent((int)eMsgEventID.eMsgLoginResponse, Q("0"), Q("777")));
                Send(gs, CommonEvent((int)eMsgEventID.eMsgInsideGame, Q("1"), Q("hero"), Q("0"), Q("0"), Q("86"), Q(""), "{[1]={[1]=\"1\",[2]=\"10\"}}", Q("tester"), Q("tester"), Q(""), Q("")));
            });
            Network.LoginGame(data);
            // Requires both that the script has finished its assertions and that the client is in
            // the game; Wait then rethrows any script failure.
            Pump(() => script.IsCompleted && Network.Status == NetworkStatus.Indide_Game, script);
            script.Wait();
            // The client must keep the very ServerInfo instance it was given.
            Assert.Same(data.LoginServer, Network.GetServerInfo());
            return gs;
        }

        [Fact]
        public void FieldsSentComeBackToTheHandlerOfTheirEvent()
        {
            Setup();
            using (StandInServer server = new StandInServer())
            {
                NetworkStream gs = Login(server);
                List<Dictionary<string, object>> received = new List<Dictionary<string, object>>();
                // The handler collects every message for this event. It is unregistered in finally
                // so later tests do not feed it.
                MsgHandler.MsgEventHandler handler = msg => received.Add(msg);
                MsgHandler.RegistEventFun(eMsgEventID.gsFamilyGuardAttackResult, handler);
                try
                {
                    Task echo = Task.Run(() =>
                    {
                        byte[] body;
                        Assert.Equal(2999, Read(gs, out body));
                        // Client bodies after the 4-byte prefix are scrambled text. Each parsed
                        // field is echoed back in its numbered slot, with is_win and is_skip
                        // passed unquoted as the client sent them.
                        Dictionary<string, string> f = ParseClientBody(Unconfuse(Text(body, 4)));
                        Assert.Equal("2204", f["event_id"]);
                        byte[] reply = CommonEvent(2204, Q(f["round"]), Q(f["time"]), Q(f["skill_series"]), Q(f["damage"]), Q(f["fight_id"]), f["is_win"], f["is_skip"]);
                        Send(gs, reply);
                        // The same reply goes out plain and compressed; both must reach the
                        // handler, hence the wait for two messages.
                        Send(gs, Compressed(reply));
                    });
                    Dictionary<string, object> fields = new Dictionary<string, object>
                    {
                        { "round", 3 }, { "time", 45 }, { "skill_series", "1,2 \"x\"" }, { "damage", 1200L },
                        { "fight_id", 7 }, { "is_win", false }, { "is_skip", true },
                    };
                    Network.SendCommonMsg(eMsgEventID.gsFamilyGuardAttackResult, fields);
                    Pump(() => received.Count == 2, echo);
                    foreach (Dictionary<string, object> msg in received)
                    {
                        Assert.Equal(2204, msg["event_id"]);
                        foreach (KeyValuePair<string, object> field in fields)
                        {
                            // Booleans are compared through ToBool and everything else by its
                            // string form. So 1200L must come back as "1200", and the quoted
                            // skill_series must survive escaping in both directions.
                            if (field.Value is bool)
                                Assert.Equal(field.Value, msg[field.Key].ToBool());
                            else
                                Assert.Equal(field.Value.ToString(), msg[field.Key]);
                        }
                    }
                }
                finally
                {
                    MsgHandler.UnRegistEventFun(eMsgEventID.gsFamilyGuardAttackResult, handler);
                    Network.Disconnect();
                }
            }
        }

        [Fact]
        public void AnEventWithoutMsgFormatEntryThrowsAndAMissingFieldIsLeftOut()
        {
            Setup();
            using (StandInServer server = new StandInServer())
            {
                NetworkStream gs = Login(server);
                try
                {
                    // Event 999 has no msg_format entry, so the send throws before anything is
                    // written. The next packet the script reads is therefore the gsMrczRequest
                    // one.
                    Assert.Throws<KeyNotFoundException>(() => Network.SendCommonMsg((eMsgEventID)999, new Dictionary<string, object>()));
                    Dictionary<string, string> sent = null;
                    Task read = Task.Run(() =>
                    {
                        byte[] body;
                        Assert.Equal(2999, Read(gs, out body));
                        sent = ParseClientBody(Unconfuse(Text(body, 4)));
                    });
                    Network.SendCommonMsg(eMsgEventID.gsMrczRequest, new Dictionary<string, object> { { "request", 0 } });
                    Pump(() => read.IsCompleted, read);
                    read.Wait();
                    Assert.Equal("1648", sent["event_id"]);
                    Assert.Equal("0", sent["request"]);
                    // day was not supplied, and it is left out of the body instead of being sent
                    // empty.
                    Assert.False(sent.ContainsKey("day"));
                }
                finally
                {
                    Network.Disconnect();
                }
            }
        }

        [Fact]
        public void ALostConnectionIsReconnectedWithTheLoginKey()
        {
            Setup();
            using (StandInServer server = new StandInServer())
            {
                NetworkStream gs = Login(server);
                try
                {
                    // Closing the server end of the game connection makes the client see a lost
                    // connection.
                    gs.Close();
                    Task script = Task.Run(() =>
                    {
                        NetworkStream again = server.Accept();
                        byte[] body;
                        // The reconnect is packet 1003, whose scrambled text starts at offset 0
                        // with no 4-byte prefix. It carries the account, the "777" key from the
                        // login response and the account hash in decimal.
                        Assert.Equal(1003, Read(again, out body));
                        Dictionary<string, string> f = ParseClientBody(Unconfuse(Text(body, 0)));
                        Assert.Equal(((int)eMsgEventID.Login_ReqSimpleKey).ToString(), f["event_id"]);
                        Assert.Equal("tester", f["account"]);
                        Assert.Equal("777", f["random_key"]);
                        Assert.Equal(CommonUtil.GetStringHash("tester").ToString(), f["hash_account"]);
                    });
                    Pump(() => Network.Status == NetworkStatus.GS_Disconnect, script);
                    // The client must first report GS_Disconnect and then be back in the game with
                    // the script's assertions done.
                    Pump(() => script.IsCompleted && Network.Status == NetworkStatus.Indide_Game, script);
                    script.Wait();
                }
                finally
                {
                    Network.Disconnect();
                }
            }
        }
    }
}
