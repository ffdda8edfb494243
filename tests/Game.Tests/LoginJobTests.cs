extern alias server;

using System;
using System.IO;
using System.Threading;
using Tasks = System.Threading.Tasks;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// The agreement, the server list, logging in and being forced out, from the program's start, against the server
// stand-in the host starts.
public class LoginJobTests : PlayerRun
{
    // The agreement stays until its box is ticked, and is not asked again on the next start.
    [Fact]
    public void TheUserAgreementIsAcceptedOnce()
    {
        string output = GameRun.Run("wait 3s\nclick Confirm\nwait 1\nshow\ncheck CheckBox on\nclick Confirm\nwait 1\nshow", data);

        string[] shown = output.Split("== shown:");
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("taiwan_user_agreement_tip") + "\"", shown[1]);
        Assert.Contains("UserAgreement(Clone)/Panel/Check/Confirm <dfButton>", shown[1]);
        Assert.DoesNotContain("UserAgreement(Clone)", shown[2]);

        output = GameRun.Run("wait 3s\nshow", data);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", output);
        Assert.DoesNotContain("UserAgreement(Clone)", output);
    }

    // The server picked from the list is logged in to, and is the chosen one and first in the list next time.
    [Fact]
    public void APickedServerIsKeptForTheNextStart()
    {
        Directory.CreateDirectory(Path.Combine(data, "Persistent"));
        File.WriteAllText(Path.Combine(data, "Persistent", "server_list.txt"), "[" + Server(11, "North") + "," + Server(12, "South") + "]");
        GameRun.ReturningPlayer(state, "walker", "pw1234", "Walker");

        string output = GameRun.Run("wait 3s\nclick CurAreaPanel\nclick \"ServerItem(Clone)\" 2\nshow\n" +
            GameRun.Login("walker", "pw1234").Replace("wait 3s\n", "") + "wait 4s\nshow", data, state);

        Assert.Contains("CurAreaPanel/Name <dfLabel> \"North\"", output);
        Assert.Contains("InfoLabel <dfLabel> \"North notice\"", output);
        Assert.Contains("== shown: scene MainCity", output);
        output = GameRun.Run("wait 3s\nclick CurAreaPanel\nshow", data);
        Assert.Contains("CurAreaPanel/Name <dfLabel> \"North\"", output);
        Assert.True(output.IndexOf("ServerItem(Clone)/Name <dfLabel> \"North\"") < output.IndexOf("ServerItem(Clone)/Name <dfLabel> \"South\""));
    }

    // A server name with a quote and a backslash is written to the list at login and read back on the next start.
    [Fact]
    public void AServerNameWithAQuoteIsReadBackOnTheNextStart()
    {
        Directory.CreateDirectory(Path.Combine(data, "Persistent"));
        File.WriteAllText(Path.Combine(data, "Persistent", "server_list.txt"), "[" + Server(11, "The \\\"North\\\" \\\\ 1") + "]");
        GameRun.ReturningPlayer(state, "quoter", "pw1234");

        string output = GameRun.Run(GameRun.Login("quoter", "pw1234") + "wait 4s\nshow", data, state);

        Assert.Contains("== shown: scene MainCity", output);
        output = GameRun.Run("wait 3s\nshow", data);
        Assert.Contains("CurAreaPanel/Name <dfLabel> \"The \"North\" \\ 1\"", output);
    }

    // The list the stand-in's HTTP side serves refreshes the local entry of its server (whose port here has no
    // server) and is logged in to; nothing is missing on the way. The next run's server, on another port, keeps its name:
    // the recent server's row shows it as the list does.
    [Fact]
    public void TheServedServerListIsShownAndLoggedInTo()
    {
        string output = Served("wait 3s\ncheck CheckBox on\nclick Confirm\nwait 1\nshow\nclick LoginButton\nwait 4s\nshow");

        Assert.Contains("CurAreaPanel/Name <dfLabel> \"127.0.0.1\"", output);
        Assert.Contains("== shown: scene FirstScene", output);
        Assert.DoesNotContain("404", output);
        string[] shown = Served("wait 3s\nclick CurAreaPanel\nshow").Split("== shown:");
        Assert.Contains("ServerItem(Clone)/Name <dfLabel> \"127.0.0.1\"", shown[1]);
        Assert.DoesNotContain("127.0.0.1:", shown[1]);
    }

    // A run against a server stand-in on a new port, whose HTTP side serves the server list.
    string Served(string script)
    {
        Stand.Server server = new Stand.Server(state);
        server.Start(0);
        int httpPort = GameRun.FreePort();
        Stand.HttpSide http = new Stand.HttpSide(server);
        http.Start(httpPort);
        try
        {
            return GameRun.Run(script, data, null, "--no-server", "--port", GameRun.FreePort().ToString(), "--http-port", httpPort.ToString());
        }
        finally
        {
            http.Stop();
            server.Stop();
        }
    }

    static string Server(int id, string name)
    {
        return "{\"ID\":" + id + ",\"Name\":\"" + name + "\",\"Status\":1,\"Status_Name\":\"open\",\"Pri\":1,\"Version\":0,\"IP\":\"\",\"Port\":0," +
            "\"Notice\":{\"Title\":\"\",\"Content\":\"" + name + " notice\",\"Team\":\"\",\"Date\":\"\"}}";
    }

    // A new account gets a role at guide step 0 and the first scene; a returning one its main city (on the iOS
    // build, whose entry reads the server's order table by product id).
    [Fact]
    public void ANewAccountStartsInTheFirstSceneAndAReturningOneInTheMainCity()
    {
        string output = GameRun.Run(GameRun.Login("newbie", "pw1234") + "wait 4s\nshow", data, state);

        Assert.Contains("== shown: scene FirstScene", output);
        Stand.Role role = Stand.Players.Load(state).Accounts["newbie"].Role;
        Assert.Equal(0, role[Prop.mainGuideStep]);
        Assert.Equal(1, role[Prop.Level]);

        GameRun.ReturningPlayer(state, "oldhand", "pw1234");
        output = GameRun.Run(GameRun.Login("oldhand", "pw1234") + "wait 4s\nshow", null, state, "--platform", ((int)PlatformType.ios).ToString());
        Assert.Contains("== shown: scene MainCity", output);
        Assert.DoesNotContain("ArgumentException", output);
    }

    // A wrong password gets the login result's tip in a message box; OK goes back to the login screen.
    [Fact]
    public void AWrongPasswordShowsItsTipAndReturnsToTheLoginScreen()
    {
        GameRun.ReturningPlayer(state, "guarded", "right1");

        string output = GameRun.Run(GameRun.Login("guarded", "wrong1") + "wait 2s\nshow\nclick ButtonOk\nwait 3s\nshow", data, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("MessageBox(Clone)/CommonPanel/ShowTextCommon <dfLabel> \"Wrong account or password.\"", shown[1]);
        Assert.Contains("scene Login", shown[2]);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", shown[2]);
        Assert.DoesNotContain("MessageBox(Clone)", shown[2]);
        Assert.DoesNotContain("in game", output);
    }

    // The same account logging in from another device forces this one out, with a message box; OK returns to login.
    [Fact]
    public void ALoginElsewhereForcesThePlayerBackToTheLoginScreen()
    {
        GameRun.ReturningPlayer(state, "twin", "pw1234");
        string port = GameRun.FreePort().ToString();
        Tasks.Task<string> first = Tasks.Task.Run(() => GameRun.Run(GameRun.Login("twin", "pw1234") + "wait 14s\nshow\nclick ButtonOk\nwait 3s\nshow", data, state, "--port", port));
        // The second device starts once the first is in the game (the server writes its state after each packet).
        for (int i = 0; i < 300 && !InGame("twin"); i++) Thread.Sleep(100);
        string second = GameRun.Run(GameRun.Login("twin", "pw1234") + "wait 3s\nshow", null, null, "--no-server", "--port", port);
        string output = first.Result;

        Assert.Contains("== shown: scene MainCity", second);
        string[] shown = output.Split("== shown:");
        Assert.Contains("ShowTextCommon <dfLabel> \"" + string.Format(Str("force_quit_1"), "127.0.0.1") + "\"", shown[1]);
        Assert.Contains("scene Login", shown[2]);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", shown[2]);
    }

    bool InGame(string account)
    {
        try { return Stand.Players.Load(state).Accounts[account].RandomKey != null; }
        catch (IOException) { return false; }
    }

    // The server going down for maintenance kicks the player with its tip; OK returns to the login screen.
    [Fact]
    public void AKickShowsItsTipAndReturnsToTheLoginScreen()
    {
        GameRun.ReturningPlayer(state, "stayer", "pw1234");
        Stand.Server server = new Stand.Server(state);
        server.Start(0);
        Tasks.Task<string> run = Tasks.Task.Run(() => GameRun.Run(GameRun.Login("stayer", "pw1234") + "wait 12s\nshow\nclick ButtonOk\nwait 3s\nshow",
            data, null, "--no-server", "--port", server.Port.ToString()));
        // Down once the player is in the main city (the kick's message box needs a screen to show on).
        for (int i = 0; i < 300 && !server.Sessions().Exists(s => s.InGame); i++) Thread.Sleep(100);
        Thread.Sleep(4000);
        server.Stop();
        string output = run.Result;

        string[] shown = output.Split("== shown:");
        Assert.Contains("ShowTextCommon <dfLabel> \"The server is down for maintenance.\"", shown[1]);
        Assert.Contains("scene Login", shown[2]);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", shown[2]);
    }
}
