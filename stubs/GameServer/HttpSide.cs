// Stands in for the game's web hosts: the server list, the update list and its packages, install activation, crash
// reports and network checks, served over HTTP on 127.0.0.1 beside the socket side (--http-port N, else env
// GAMESERVER_HTTP_PORT, else 4502). What it holds and records lives in the players' state.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public partial class Players
    {
        // Resource versions released, each a package from one version to the next; withdrawing one rolls clients back.
        public List<Release> Releases = new List<Release>();
        public List<Activation> Activations = new List<Activation>();
        // Crash reports (crash_report) and network checks (net_check), as posted.
        public List<Report> Reports = new List<Report>();
    }

    public class Release
    {
        public int From, To;
        // The checksum the update list publishes; empty: the package's own.
        public string MD5 = string.Empty;
        // Resource name (Config/json_config/load-tips ...) and its new text.
        public Dictionary<string, string> Files = new Dictionary<string, string>();

        public string FileName { get { return "update_" + From + "_" + To + ".zip"; } }
    }

    public class Activation
    {
        public string Idfa, Mac, Imei, PfType, AdChannel, DeviceType;
        public long Time;
    }

    public class Report
    {
        public string Kind, Body;
        public long Time;
    }

    public class HttpSide
    {
        readonly Server server;
        HttpListener listener;

        public HttpSide(Server server)
        {
            this.server = server;
        }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread t = new Thread(Run);
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Run()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                try { Handle(c); }
                catch (Exception e) { Console.WriteLine("http: " + c.Request.Url.AbsolutePath + " " + e.Message); c.Response.StatusCode = 500; }
                c.Response.Close();
            }
        }

        void Handle(HttpListenerContext c)
        {
            string path = c.Request.Url.AbsolutePath;
            string body;
            using (StreamReader r = new StreamReader(c.Request.InputStream, Encoding.UTF8))
                body = r.ReadToEnd();
            Players players = server.Players;
            byte[] reply = null;
            lock (players.Lock)
            {
                if (path.StartsWith("/mlyx_tw/serverlist/") && path.EndsWith("/server_list.txt"))
                    reply = Text(ServerList());
                else if (path == "/mlyx_tw/update/update_list/update_list.txt")
                    reply = Text(UpdateList(players));
                else if (path.StartsWith("/mlyx_tw/update/update_file/"))
                {
                    Release release = players.Releases.Find(x => x.FileName == Path.GetFileName(path));
                    if (release != null)
                        reply = Package(release);
                }
                else if (path == "/activate")
                    reply = Text(Activate(players, Form(c.Request.Url.Query.TrimStart('?'))));
                else if (path == "/crash_report" || path == "/net_check")
                {
                    players.Reports.Add(new Report { Kind = path.Substring(1), Body = body, Time = Players.Now() });
                    Console.WriteLine("http: " + path.Substring(1) + " recorded");
                    reply = Text("ok");
                }
            }
            if (reply == null)
            {
                c.Response.StatusCode = 404;
                return;
            }
            server.SaveState();
            c.Response.OutputStream.Write(reply, 0, reply.Length);
        }

        // The remote server list (any platform's), as LoginSetting.JsonToServerInfo reads it: the one server the stand-in
        // knows, itself (id 1 and the name the host's local list gives it: the same every run, whatever the port).
        string ServerList()
        {
            Dictionary<string, object> notice = new Dictionary<string, object> { { "Title", "" }, { "Content", "" }, { "Team", "" }, { "Date", "" } };
            return JsonSerializer.Serialize(new[] { new Dictionary<string, object>
            {
                { "ID", 1 }, { "Name", "127.0.0.1" }, { "IP", "127.0.0.1" }, { "Port", server.Port }, { "Status", 1 },
                { "Status_Name", "" }, { "Pri", 1 }, { "Version", 0 }, { "Notice", notice },
            } });
        }

        static string UpdateList(Players players)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            foreach (Release r in players.Releases)
            {
                string md5 = r.MD5.Length > 0 ? r.MD5 : Md5(Package(r));
                list.Add(new Dictionary<string, object> { { "From", r.From }, { "To", r.To }, { "File", r.FileName }, { "MD5", md5 } });
            }
            return JsonSerializer.Serialize(list);
        }

        // The zip the client unpacks into ScriptRoot: each file under its checksum, and UpdatePackege_<To>.xml naming them.
        static byte[] Package(Release r)
        {
            StringBuilder index = new StringBuilder("<Files From=\"" + r.From + "\" To=\"" + r.To + "\"><FileMD5Map>");
            using (MemoryStream m = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
                {
                    foreach (KeyValuePair<string, string> f in r.Files)
                    {
                        byte[] data = Encoding.UTF8.GetBytes(f.Value);
                        string md5 = Md5(data);
                        Entry(zip, md5, data);
                        index.Append("<File FileName=\"" + WebUtility.HtmlEncode(f.Key) + "\" MD5=\"" + md5 + "\"/>");
                    }
                    Entry(zip, "UpdatePackege_" + r.To + ".xml", Encoding.UTF8.GetBytes(index.Append("</FileMD5Map></Files>").ToString()));
                }
                return m.ToArray();
            }
        }

        static void Entry(ZipArchive zip, string name, byte[] data)
        {
            ZipArchiveEntry e = zip.CreateEntry(name);
            // A fixed time keeps the package, and so its checksum, the same each time it is built.
            e.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
            using (Stream s = e.Open())
                s.Write(data, 0, data.Length);
        }

        // A device is activated once; a repeated request from it is answered as done. One with no device ids is refused.
        static string Activate(Players players, Dictionary<string, string> f)
        {
            Activation a = new Activation();
            f.TryGetValue("idfa", out a.Idfa);
            f.TryGetValue("mac", out a.Mac);
            f.TryGetValue("imei", out a.Imei);
            f.TryGetValue("pf_type", out a.PfType);
            f.TryGetValue("ad_channel", out a.AdChannel);
            f.TryGetValue("device_type", out a.DeviceType);
            if (string.IsNullOrEmpty(a.Idfa) || string.IsNullOrEmpty(a.Mac) || string.IsNullOrEmpty(a.Imei) || string.IsNullOrEmpty(a.PfType))
                return "{\"ok\":\"false\"}";
            if (!players.Activations.Exists(x => x.Idfa == a.Idfa && x.Mac == a.Mac && x.Imei == a.Imei))
            {
                a.Time = Players.Now();
                players.Activations.Add(a);
                Console.WriteLine("http: device " + a.Imei + " activated");
            }
            return "{\"ok\":\"true\"}";
        }

        static Dictionary<string, string> Form(string text)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    f[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return f;
        }

        static byte[] Text(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        static string Md5(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data));
        }
    }
}
