extern alias server;

using System;
using System.IO;
using System.Xml;
using Xunit;
using Stand = server::GameServer;

// From the program's start: unpacking at boot, hot update and rollback, the loading screen, the opening
// movie, install activation and the network check; the web hosts are the server stand-in's HTTP side.
public class StartupJobTests : PlayerRun
{
    const string NewTip = "Updated tips arrive with the patch.";

    string Persistent(string path)
    {
        return Path.Combine(data, "Persistent", path);
    }

    // The live resource index: Version and BaseVersion.
    int[] Index()
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Persistent("MainAsset/VersionControll.xml"));
        XmlElement files = doc.DocumentElement;
        return new[] { int.Parse(files.GetAttribute("Version")), int.Parse(files.GetAttribute("BaseVersion")) };
    }

    // The update server holds version 101: load-tips with one new tip; md5: what the update list publishes.
    void Release(string md5 = "")
    {
        Stand.Players players = new Stand.Players();
        Stand.Release r = new Stand.Release { From = 100, To = 101, MD5 = md5 };
        r.Files["Config/json_config/load-tips"] = "{\"load_bkg\":[{\"name\":\"liyuanba\",\"r\":255,\"g\":255,\"b\":255}],\"load_tips\":[{\"tip\":\"" + NewTip + "\"}]}";
        players.Releases.Add(r);
        players.Save(state);
    }

    static string Shows(int times)
    {
        string s = "";
        for (int i = 0; i < times; i++) s += "wait 3\nshow\n";
        return s;
    }

    // A fresh install unpacks ScriptRoot.7z and indexes it at the build's version, then shows the login screen.
    [Fact]
    public void BootUnpacksTheBundledResourcesThenShowsLogin()
    {
        string output = GameRun.Run("wait 3s\nshow", data);

        Assert.Contains("== shown: scene Login", output);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", output);
        Assert.True(File.Exists(Persistent("ScriptRoot/LuaMD5_xml.xml")));
        Assert.Equal(new[] { 100, 100 }, Index());
    }

    // The sandbox is kept while its base version is the build's, and unpacked again when it is not.
    [Fact]
    public void ASandboxOfAnotherBaseVersionIsUnpackedAgain()
    {
        GameRun.Run("wait 2s", data);
        File.WriteAllText(Persistent("ScriptRoot/kept.txt"), "");
        GameRun.Run("wait 2s", data);
        Assert.True(File.Exists(Persistent("ScriptRoot/kept.txt")));

        string index = Persistent("MainAsset/VersionControll.xml");
        File.WriteAllText(index, File.ReadAllText(index).Replace("BaseVersion=\"100\"", "BaseVersion=\"99\""));
        string output = GameRun.Run("wait 3s\nshow", data);

        Assert.False(File.Exists(Persistent("ScriptRoot/kept.txt")));
        Assert.Equal(new[] { 100, 100 }, Index());
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", output);
    }

    // The listed package is downloaded, checked and installed at the login screen; the loading screen after
    // login reads the updated tips.
    [Fact]
    public void AHotUpdateIsInstalledAndItsResourcesAreUsed()
    {
        Release();
        string output = GameRun.Run("wait 3s\nshow\n" + GameRun.Login("patched", "pw1234").Replace("wait 3s\n", "") + Shows(30), data, state);

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"The game has been updated.\"", output);
        Assert.Contains("LoadUI(Clone)/Panel/tip_lable <dfLabel> \"" + NewTip + "\"", output);
        Assert.Equal(new[] { 101, 100 }, Index());
        Assert.True(File.Exists(Persistent("MainAsset/VersionControll.xml.100")));
    }

    // A package whose checksum is not the listed one is refused: nothing is installed.
    [Fact]
    public void APackageWithTheWrongChecksumIsRefused()
    {
        Release("00000000000000000000000000000000");
        string output = GameRun.Run("wait 3s\nshow\nlog", data, state);

        Assert.Contains("Check MD5 Error!", output);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"The update failed; it will be tried again at the next start.\"", output);
        Assert.Equal(new[] { 100, 100 }, Index());
        Assert.False(File.Exists(Persistent("MainAsset/VersionControll.xml.100")));
    }

    // A version the update server withdraws is rolled back to the kept index, which is kept in turn; the loading screen
    // after login reads the old tips at once (this start's first loading screen had read the withdrawn ones).
    [Fact]
    public void AWithdrawnVersionIsRolledBack()
    {
        Release();
        GameRun.Run("wait 3s", data, state);
        Assert.Equal(101, Index()[0]);

        Stand.Players players = Stand.Players.Load(state);
        players.Releases.Clear();
        players.Save(state);
        string output = GameRun.Run("wait 3s\nshow\n" + GameRun.Login("rolled", "pw1234").Replace("wait 3s\n", "") + Shows(30), data, state);

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("roll_back_success") + "\"", output);
        Assert.Contains("LoadUI(Clone)/Panel/tip_lable", output);
        Assert.DoesNotContain(NewTip, output);
        Assert.Equal(new[] { 100, 100 }, Index());
        Assert.True(File.Exists(Persistent("MainAsset/VersionControll.xml.101")));
    }

    // Between login and the first scene the loading screen shows its bar and a tip from load-tips.
    [Fact]
    public void TheLoadingScreenShowsATip()
    {
        string output = GameRun.Run(GameRun.Login("loader", "pw1234") + Shows(30), data, state);

        Assert.Contains("LoadUI(Clone)/Panel/LoadProcess/LoadBar <dfSprite>", output);
        string[] tips = { "Heroes of one camp fight better side by side.", "Stamina comes back with time; spend it before it is full.",
            "Log in every day for the sign-in prize." };
        Assert.Contains(tips, t => output.Contains("LoadUI(Clone)/Panel/tip_lable <dfLabel> \"" + t + "\""));
    }

    // The opening movie plays over the first login screen: a tap gives the next line, the end of the opening
    // shows the logo, a tap on it the story; Skip closes it, and it is not played again.
    [Fact]
    public void TheOpeningMoviePlaysOncePerInstall()
    {
        string output = GameRun.Run("wait 1s\nshow\nclick DialogScrollPanel\nwait 1\nshow\nclick DialogScrollPanel\nwait 1\nshow\n" +
            "click GameLogoLabel\nwait 1\nshow\nclick SkipButton\nwait 1\nshow", data);

        string[] shown = output.Split("== shown:");
        Assert.Contains("DialogueText <dfLabel> \"The empire is falling apart.\"", shown[1]);
        Assert.Contains("DialogueText <dfLabel> \"Heroes rise in every province.\"", shown[2]);
        Assert.Contains("MovieUIPanel(Clone)/GameLogoLabel <dfLabel>", shown[3]);
        Assert.DoesNotContain("DialogueText", shown[3]);
        Assert.Contains("DialogueText <dfLabel> \"A young captain leaves his village.\"", shown[4]);
        Assert.DoesNotContain("MovieUIPanel", shown[5]);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", shown[5]);

        output = GameRun.Run("wait 2s\nshow", data);
        Assert.DoesNotContain("MovieUIPanel", output);
    }

    // The first start activates the install at the activation host with the device's ids; a later start
    // finds it activated and asks nothing.
    [Fact]
    public void AnInstallIsActivatedOnce()
    {
        string output = GameRun.Run("wait 2s\nlog", data, state);

        Assert.Contains("ACTIVATE 4: active_suc", output);
        Stand.Activation a = Assert.Single(Stand.Players.Load(state).Activations);
        Assert.Equal("113", a.PfType);
        Assert.Equal("StandIn", a.DeviceType);

        output = GameRun.Run("wait 2s\nlog", data, state);
        Assert.Contains("ACTIVATE 1: activated", output);
        Assert.DoesNotContain("ACTIVATE 3: do activate", output);
        Assert.Single(Stand.Players.Load(state).Activations);
    }

    // The activation host counts a device once: a second install on it activates, but adds no device.
    [Fact]
    public void ASecondInstallOnTheSameDeviceAddsNoActivation()
    {
        GameRun.Run("wait 2s", null, state);
        string output = GameRun.Run("wait 2s\nlog", null, state);

        Assert.Contains("ACTIVATE 4: active_suc", output);
        Assert.Single(Stand.Players.Load(state).Activations);
    }

    // Errors go to the crash report host, one report a run: here a patched load-tips without tips breaks the loading screen.
    [Fact]
    public void AnErrorIsReportedOnceARun()
    {
        Stand.Players players = new Stand.Players();
        Stand.Release r = new Stand.Release { From = 100, To = 101 };
        r.Files["Config/json_config/load-tips"] = "{\"load_bkg\":[{\"name\":\"liyuanba\",\"r\":255,\"g\":255,\"b\":255}]}";
        players.Releases.Add(r);
        players.Save(state);
        string output = GameRun.Run(GameRun.Login("crasher", "pw1234") + "wait 2s", data, state);

        Assert.Contains("at LoadScene.LoadTips()", output);
        Stand.Report report = Assert.Single(Stand.Players.Load(state).Reports, x => x.Kind == "crash_report");
        Assert.Contains("&pf_type=113&", report.Body);
    }

    // A login that cannot reach its server probes the update hosts and posts the results as a network check.
    [Fact]
    public void ALoginThatCannotConnectSendsTheNetworkCheck()
    {
        Stand.Server server = new Stand.Server();
        Stand.HttpSide http = new Stand.HttpSide(server);
        int httpPort = GameRun.FreePort();
        http.Start(httpPort);
        try
        {
            GameRun.Run(GameRun.Login("offline", "pw1234") + "wait 6s", data, null,
                "--no-server", "--port", GameRun.FreePort().ToString(), "--http-port", httpPort.ToString());
        }
        finally
        {
            http.Stop();
        }

        Stand.Report check = Assert.Single(server.Players.Reports, r => r.Kind == "net_check");
        Assert.Contains("pf_id=113", check.Body);
        Assert.Contains("ip_1=Suceess&ip_2=Suceess&ip_3=Suceess&ip_4=Suceess", check.Body);
    }

    // With the check's host down as well, the check that cannot be posted leaves the game at the login screen.
    [Fact]
    public void ANetworkCheckThatCannotBePostedLeavesTheGameRunning()
    {
        string output = GameRun.Run(GameRun.Login("offline", "pw1234") + "wait 6s\nshow", data, null,
            "--no-server", "--port", GameRun.FreePort().ToString(), "--http-port", GameRun.FreePort().ToString());

        Assert.Contains("Login(Clone)/LoginButton <dfButton>", output);
    }
}
