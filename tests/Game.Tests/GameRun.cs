extern alias server;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// Runs the program from its start: the host built beside the tests (host/bin/<config>/<tfm>/Host.dll), as the
// README starts it, with a script of host commands; returns what it printed (stdout and stderr).
public static class GameRun
{
    public static readonly string Repo = FindRepo();

    // data: the run's data folder (null: a fresh one, deleted after); serverState: the server's --state file;
    // hostArgs: more of the host's options (--port N, --no-server...).
    public static string Run(string script, string data = null, string serverState = null, params string[] hostArgs)
    {
        bool fresh = data == null;
        if (fresh) data = TempPath("data");
        string input = TempPath("input.txt");
        File.WriteAllText(input, script + "\nquit\n");
        string build = Path.GetRelativePath(Path.Combine(Repo, "tests", "Game.Tests"), AppContext.BaseDirectory);
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string a in new[] { Path.Combine(Repo, "host", build, "Host.dll"), "--data", data, "--input", input })
            info.ArgumentList.Add(a);
        if (serverState != null)
        {
            info.ArgumentList.Add("--server-state");
            info.ArgumentList.Add(serverState);
        }
        foreach (string a in hostArgs)
            info.ArgumentList.Add(a);
        StringBuilder lines = new StringBuilder();
        try
        {
            using (Process host = Process.Start(info))
            {
                host.OutputDataReceived += (s, e) => { lock (lines) lines.AppendLine(e.Data); };
                host.ErrorDataReceived += (s, e) => { lock (lines) lines.AppendLine(e.Data); };
                host.BeginOutputReadLine();
                host.BeginErrorReadLine();
                bool quit = host.WaitForExit(240000);
                if (quit) host.WaitForExit();
                else host.Kill(true);
                lock (lines)
                    Assert.True(quit, "the host did not quit:\n" + lines);
            }
        }
        finally
        {
            File.Delete(input);
            if (fresh && Directory.Exists(data)) Directory.Delete(data, true);
        }
        lock (lines) return lines.ToString();
    }

    // A path under the temp folder, not yet used.
    public static string TempPath(string name)
    {
        return Path.Combine(Path.GetTempPath(), "GameRun-" + Guid.NewGuid().ToString("N") + "-" + name);
    }

    // The login screen on a fresh data folder: accept the user agreement, type account and password, log in.
    public static string Login(string account, string password)
    {
        return "wait 3s\ncheck CheckBox on\nclick Confirm\nwait 1\ntype AccounTextbox " + account + "\ntype PasswordTextbox " + password +
            "\nclick LoginButton\n";
    }

    // A server state file holding one returning player (added to the file if it exists): role named, tutorial and its
    // extras done, some currency.
    public static Stand.Players ReturningPlayer(string stateFile, string account, string password, string roleName = "Returner",
        int level = 20, long silver = 50000, long gold = 1000)
    {
        Stand.Players players = File.Exists(stateFile) ? Stand.Players.Load(stateFile) : new Stand.Players();
        Stand.Role role = players.NewRole();
        role.Name = roleName;
        role[Prop.Level] = level;
        role[Prop.gender] = 1;
        role.Corteges[0][server::cortegePropertyDef.typeId] = Stand.Players.MainHeroType(1);
        role.Corteges[0][server::cortegePropertyDef.level] = level;
        role[Prop.showType] = Stand.Players.MainHeroType(1);
        role[Prop.silverCoin] = silver;
        role[Prop.goldCoin] = gold;
        role[Prop.strength] = 60;
        role[Prop.energy] = 60;
        // Past every step of the tutorial (Tutorial.stateList has none this high).
        role[Prop.mainGuideStep] = 1000;
        role[Prop.extraGuideStep] = 1000;
        // and the extra tutorials (Tutorial's extras 1-12) done.
        for (int extra = 1; extra <= 12; extra++) role.Activities.Add(extra);
        players.Accounts[account] = new Stand.Account { Name = account, Password = CommonUtil.StringToMD5(password), Role = role };
        players.Save(stateFile);
        return players;
    }

    // A loopback port nothing listens on, for --port.
    public static int FreePort()
    {
        System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    static string FindRepo()
    {
        string repo = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(repo, "Game.csproj"))) repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
        return repo;
    }
}

// A job test class's run of one returning player: the run's data folder and the server's state file, deleted after
// each test, and the account the player logs in with (password pw1234), if the class logs one player in.
public abstract class PlayerRun : IDisposable
{
    protected readonly string data = GameRun.TempPath("data");
    protected readonly string state = GameRun.TempPath("state.json");
    readonly string account;
    readonly int load;

    // load: the seconds the main city is given to load after logging in.
    protected PlayerRun(string account = null, int load = 4)
    {
        this.account = account;
        this.load = load;
    }

    public void Dispose()
    {
        if (Directory.Exists(data)) Directory.Delete(data, true);
        File.Delete(state);
    }

    // Logs the player in from the program's start, lets the main city load, then runs the script.
    protected string Play(string script)
    {
        return GameRun.Run(GameRun.Login(account, "pw1234") + "wait " + load + "s\n" + script, data, state);
    }

    // The role as the server kept it: the player's, or another account's.
    protected Stand.Role Saved(string other = null)
    {
        return Stand.Players.Load(state).Accounts[other ?? account].Role;
    }

    // What each "show" printed; [0] is what came before the first.
    protected static string[] Shown(string output)
    {
        return output.Split("== shown:");
    }

    // What StrDict shows for a key: string.xml, then name_string.xml, else the key itself.
    protected static string Str(string key)
    {
        foreach (string file in new[] { "string", "name_string" })
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(GameRun.Repo, "Resources", "Config", "string_config", file + ".xml"));
            XmlNode node = doc.SelectSingleNode("//string[@name='" + key + "']");
            if (node != null)
                return node.InnerText;
        }
        return key;
    }

    // The hint the client shows for a refusal: tip_string's text for the request and response types.
    protected static string Tip(eMsgRequestType request, eMsgResponseType response)
    {
        string file = Path.Combine(GameRun.Repo, "Resources", "Config", "json_config", "tip_string.json");
        return (string)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file))[((int)request).ToString()][((int)response).ToString()];
    }
}

// A rule test class's game server stand-in, run in this process on 127.0.0.1, and the game's own network layer that joins
// it; what arrives for the events and request types watched is collected in `received`.
public abstract class ServerRun : IDisposable
{
    protected readonly Stand.Server server = new Stand.Server();
    protected readonly List<Dictionary<string, object>> received = new List<Dictionary<string, object>>();
    readonly eMsgEventID[] events;
    readonly eMsgRequestType[] requests;

    protected ServerRun(eMsgEventID[] events, params eMsgRequestType[] requests)
    {
        this.events = events;
        this.requests = requests;
        UnityEngine.Player.ResourcesRoot = Path.Combine(GameRun.Repo, "Resources");
        if (ResourceManager._sVersionControllIndex == null)
            ResourceManager._sVersionControllIndex = new VersionControllIndex { FileMD5Map = new Dictionary<string, string>() };
        InitGameProxy.InitGameProxyImpl();
        foreach (eMsgEventID id in events)
            MsgHandler.RegistEventFun(id, Receive);
        foreach (eMsgRequestType r in requests)
            MsgHandler.RegistRequestFun(r, Receive);
        server.Start(0);
    }

    public void Dispose()
    {
        foreach (eMsgEventID id in events)
            MsgHandler.UnRegistEventFun(id, Receive);
        foreach (eMsgRequestType r in requests)
            MsgHandler.UnRegistRequestFun(r, Receive);
        Network.Disconnect();
        Network.ResetLoginStatus();
        server.Stop();
    }

    protected virtual void Receive(Dictionary<string, object> msg)
    {
        received.Add(msg);
    }

    // Runs the network layer until done holds (at most ten seconds).
    protected static void Pump(Func<bool> done)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            NetworkManager.Instance.Update();
            Thread.Sleep(5);
        }
    }
}
