// The stand-in's socket side: one listener on 127.0.0.1 serves the login server's and the game server's part
// (the client's Network dials the server-list entry's address for both); packets go to handlers by packet id,
// common events (2999) by event id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace GameServer
{
    public delegate void PacketHandler(Session session, byte[] body);
    public delegate void EventHandler(Session session, Dictionary<string, object> msg);

    public class Session
    {
        readonly TcpClient client;
        readonly NetworkStream stream;
        public readonly Server Server;
        public Account Account;
        public bool InGame;

        public Session(Server server, TcpClient client)
        {
            Server = server;
            this.client = client;
            stream = client.GetStream();
        }

        public string RemoteIp
        {
            get { return ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString(); }
        }

        public void Send(eMsgEventID id, Dictionary<string, object> fields)
        {
            SendRaw(Wire.CommonEvent(Wire.Body((int)id, fields)));
        }

        // gsCommonEvent: a reply or push for a request type, its result, and named fields (plus_data...).
        public void SendCommon(eMsgRequestType request, eMsgResponseType response, Dictionary<string, object> fields)
        {
            Dictionary<string, object> msg = new Dictionary<string, object>();
            msg["request_type"] = (int)request;
            msg["response_type"] = (int)response;
            foreach (KeyValuePair<string, object> f in fields)
                msg[f.Key] = f.Value;
            Send(eMsgEventID.gsCommonEvent, msg);
        }

        // eMsgPlayerAttributeUpdate (GameData.RecvModifyAttribute): the listed properties of the role, as they are now.
        public void SendRoleAttributes(Role r, params RolePropertyDef[] types)
        {
            types = ChargeRewardHandlers.WithSpend(r, types);
            Dictionary<string, object> attrs = new Dictionary<string, object>();
            foreach (RolePropertyDef t in types)
                attrs[(attrs.Count + 1).ToString()] = new Dictionary<string, object> { { "type", (int)t }, { "value", r[t] } };
            Send(eMsgEventID.eMsgPlayerAttributeUpdate, new Dictionary<string, object> { { "id", r.Id }, { "unit_type", (int)ObjectType.role }, { "attr_list", attrs } });
        }

        // The same for one of the role's heroes.
        public void SendCortegeAttributes(Cortege c, params cortegePropertyDef[] types)
        {
            Dictionary<string, object> attrs = new Dictionary<string, object>();
            foreach (cortegePropertyDef t in types)
                attrs[(attrs.Count + 1).ToString()] = new Dictionary<string, object> { { "type", (int)t }, { "value", c[t] } };
            Send(eMsgEventID.eMsgPlayerAttributeUpdate, new Dictionary<string, object> { { "id", c.Id }, { "unit_type", (int)ObjectType.cortege }, { "attr_list", attrs } });
        }

        // A write to a connection the client closed (or the server shut) is dropped.
        public void SendRaw(byte[] packet)
        {
            lock (stream)
            {
                try { stream.Write(packet, 0, packet.Length); }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
            }
        }

        public void Close()
        {
            client.Close();
        }

        internal void Run()
        {
            try
            {
                byte[] head = new byte[Wire.HeadSize];
                while (ReadExactly(head))
                {
                    ushort id = BitConverter.ToUInt16(head, 0);
                    int size = BitConverter.ToInt32(head, 2);
                    if (size < Wire.HeadSize || size > 1 << 20)
                        throw new InvalidDataException("bad packet size " + size);
                    byte[] body = new byte[size - Wire.HeadSize];
                    if (!ReadExactly(body))
                        break;
                    Server.Dispatch(this, id, body);
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException))
                    Console.WriteLine("connection dropped: " + e.Message);
            }
            finally
            {
                client.Close();
                Server.Closed(this);
            }
        }

        bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }
    }

    public class Server
    {
        public readonly Players Players;
        // --state FILE: the players are read from it at start and written after each packet handled and at stop.
        readonly string stateFile;
        public readonly Dictionary<ushort, PacketHandler> Packets = new Dictionary<ushort, PacketHandler>();
        public readonly Dictionary<eMsgEventID, EventHandler> Events = new Dictionary<eMsgEventID, EventHandler>();
        readonly List<Session> sessions = new List<Session>();
        TcpListener listener;

        public Server(string stateFile = null)
        {
            this.stateFile = stateFile;
            Players = stateFile == null ? new Players() : Players.Load(stateFile);
            FightHandlers.nextFightId = Math.Max(FightHandlers.nextFightId, Players.NextFightId);
            Packets[Wire.CommonEventPacket] = OnCommonEvent;
            // Every area's handlers: each static class with public static void Register(Server).
            foreach (Type t in typeof(Server).Assembly.GetTypes())
            {
                MethodInfo register = t.IsAbstract && t.IsSealed ? t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, new[] { typeof(Server) }) : null;
                if (register != null)
                    register.Invoke(null, new object[] { this });
            }
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Start(int port)
        {
            Wire.LoadMsgFormat();
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Thread accept = new Thread(Accept);
            accept.IsBackground = true;
            accept.Start();
        }

        // Kicks whoever is in the game (the server goes down for maintenance), then closes every connection.
        public void Stop()
        {
            listener.Stop();
            foreach (Session s in Sessions())
            {
                if (s.InGame)
                    LoginHandlers.Kick(s, eMsgResponseType.maintain);
                s.Close();
            }
            SaveState();
        }

        public void SaveState()
        {
            Players.NextFightId = FightHandlers.nextFightId;
            if (stateFile != null)
                Players.Save(stateFile);
        }

        public List<Session> Sessions()
        {
            lock (sessions)
                return new List<Session>(sessions);
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                // Stop() ends the loop, whether it comes during the accept or before the thread reached it (not listening).
                try { client = listener.AcceptTcpClient(); }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                Session s = new Session(this, client);
                lock (sessions)
                    sessions.Add(s);
                Thread t = new Thread(s.Run);
                t.IsBackground = true;
                t.Start();
            }
        }

        internal void Closed(Session s)
        {
            lock (sessions)
                sessions.Remove(s);
        }

        internal void Dispatch(Session s, ushort id, byte[] body)
        {
            PacketHandler handler;
            if (Packets.TryGetValue(id, out handler))
                handler(s, body);
            else
                Console.WriteLine("packet " + id + " not handled");
            SaveState();
        }

        // 2999: uint serial, obfuscated Lua text, '\0'.
        void OnCommonEvent(Session s, byte[] body)
        {
            Dictionary<string, object> msg = Wire.Parse(Wire.Unconfuse(Wire.Text(body, 4)));
            eMsgEventID id = (eMsgEventID)int.Parse((string)msg["event_id"]);
            EventHandler handler;
            if (s.Account == null)
                Console.WriteLine("event " + (int)id + " before game login, dropped");
            else if (Events.TryGetValue(id, out handler))
                handler(s, msg);
            else
                Console.WriteLine("event " + (int)id + " not handled");
        }
    }
}
