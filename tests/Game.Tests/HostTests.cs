/*
 * Runs the game host on the repository's show-login script and checks that the output shows the
 * Login scene, its account, password and login widgets, and then a quit.
 */
using System.IO;
using Xunit;

public class HostTests
{
    [Fact]
    public void FreshStartShowsTheLoginScreenAndQuits()
    {
        string output = GameRun.Run(File.ReadAllText(Path.Combine(GameRun.Repo, "host", "show-login.txt")));

        Assert.Contains("== shown: scene Login", output);
        Assert.Contains("Login(Clone)/AccounTextbox <dfTextbox>", output);
        Assert.Contains("Login(Clone)/PasswordTextbox <dfTextbox>", output);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", output);
        Assert.Contains("quit at frame", output);
    }
}
