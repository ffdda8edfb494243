using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

public class HostTests : IDisposable
{
    readonly string data = Path.Combine(Path.GetTempPath(), "HostTests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    // The host built beside this test (host/bin/<config>/<tfm>/Host.dll), started as the README starts it.
    [Fact]
    public void FreshStartShowsTheLoginScreenAndQuits()
    {
        string repo = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(repo, "Game.csproj"))) repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
        string build = Path.GetRelativePath(Path.Combine(repo, "tests", "Game.Tests"), AppContext.BaseDirectory);
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (string a in new[] { Path.Combine(repo, "host", build, "Host.dll"), "--data", data, "--input", Path.Combine(repo, "host", "show-login.txt") })
            info.ArgumentList.Add(a);
        using (Process host = Process.Start(info))
        {
            StringBuilder lines = new StringBuilder();
            host.OutputDataReceived += (s, e) => { lock (lines) lines.AppendLine(e.Data); };
            host.ErrorDataReceived += (s, e) => { };
            host.BeginOutputReadLine();
            host.BeginErrorReadLine();
            bool quit = host.WaitForExit(60000);
            if (quit) host.WaitForExit();
            else host.Kill(true);
            Assert.True(quit, "the host did not quit");
            string output;
            lock (lines) output = lines.ToString();
            Assert.Equal(0, host.ExitCode);
            Assert.Contains("== shown: scene Login", output);
            Assert.Contains("Login(Clone)/AccounTextbox <dfTextbox>", output);
            Assert.Contains("Login(Clone)/PasswordTextbox <dfTextbox>", output);
            Assert.Contains("Login(Clone)/LoginButton <dfButton>", output);
            Assert.Contains("quit at frame", output);
        }
    }
}
