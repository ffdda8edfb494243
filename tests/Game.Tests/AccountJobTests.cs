extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;

// Jobs 9, 10 and 12 from the program's start, against the server stand-in the host starts.
public class AccountJobTests : IDisposable
{
    readonly string data = GameRun.TempPath("data");
    readonly string state = GameRun.TempPath("state.json");

    public void Dispose()
    {
        if (Directory.Exists(data)) Directory.Delete(data, true);
        File.Delete(state);
    }

    static string Register(string account, string password)
    {
        return GameRun.Login(account, password).Replace("click LoginButton", "click RegisterButton");
    }

    // Job 9: the account and password typed at the login screen are registered at the login server, and the new
    // account goes on into the game.
    [Fact]
    public void AnAccountRegisteredAtTheLoginScreenEntersTheGame()
    {
        string output = GameRun.Run(Register("newreg01", "secret1") + "wait 4s\nshow", data, state);

        Assert.Contains("== shown: scene FirstScene", output);
        Stand.Account a = Stand.Players.Load(state).Accounts["newreg01"];
        Assert.Equal(CommonUtil.StringToMD5("secret1"), a.Password);
        Assert.False(a.Device);
        Assert.NotNull(a.Role);
    }

    // Job 12: the back key opens the exit dialog; Cancel closes it, OK quits the game.
    [Fact]
    public void TheBackKeyAsksBeforeTheGameQuits()
    {
        string output = GameRun.Run("wait 3s\nkey Escape\nwait 1\nshow\nclick ButtonCancel\nwait 1\nshow\nlog\nkey Escape\nwait 1\nclick ButtonOk\nwait 2\nshow", data);

        string[] shown = output.Split("== shown:");
        Assert.Contains("ExitGame(Clone)/MessageBox/Panel_back/ButtonOk <dfButton>", shown[1]);
        Assert.DoesNotContain("ExitGame(Clone)", shown[2]);
        Assert.Equal(3, shown.Length);
        Assert.Contains("quit at frame", output);
        Assert.Contains("init callback", output);
    }

    // Job 9's refusal: a name already registered is refused with the login result's tip; OK goes back to the login screen.
    [Fact]
    public void RegisteringATakenNameShowsItsTip()
    {
        GameRun.ReturningPlayer(state, "taken01", "first1");

        string output = GameRun.Run(Register("taken01", "other1") + "wait 2s\nshow\nclick ButtonOk\nwait 3s\nshow", data, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("ShowTextCommon <dfLabel> \"This account name is already taken.\"", shown[1]);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", shown[2]);
        Assert.Equal(CommonUtil.StringToMD5("first1"), Stand.Players.Load(state).Accounts["taken01"].Password);
    }

    // The login screen checks the account before asking the server: too short a name gets the code's hint, nothing is sent.
    [Fact]
    public void RegisteringTooShortANameIsCheckedFirst()
    {
        string output = GameRun.Run(Register("bob", "secret1") + "wait 1\nshow", data, state);

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"password_desc6\"", output);
        Assert.False(File.Exists(state) && Stand.Players.Load(state).Accounts.ContainsKey("bob"));
    }
}
