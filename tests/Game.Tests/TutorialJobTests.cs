extern alias server;

using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;

// Jobs 13-15 from the program's start: a new account creates its role in the first scene, then the intro and the tutorial.
public class TutorialJobTests : IDisposable
{
    readonly string state = GameRun.TempPath("state.json");

    public void Dispose()
    {
        File.Delete(state);
    }

    // Job 13: pick the gender, roll a name, enter; an empty name is refused and the screen stays.
    [Fact]
    public void ANewPlayerNamesAFemaleRole()
    {
        string output = GameRun.Run(GameRun.Login("newcomer", "pw1234") + "wait 4s\nclick CREATEROLE_Female\nwait 1s\nclick CREATEROLE_Random\nshow\n" +
            "type CREATEROLE_TextBox\nclick CREATEROLE_Enter\nwait 1s\nshow\ntype CREATEROLE_TextBox Heroine\nclick CREATEROLE_Enter\nwait 3s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Matches(new Regex("CREATEROLE_TextBox <dfTextbox> \"(Zhao|Qian|Sun|Li)(Ling|Xue|Yan)\""), shown[1]);
        Assert.Contains("CREATEROLE_Enter <dfButton>", shown[2]);
        Assert.DoesNotContain("CreateRoleView(Clone)", shown[3]);
        Stand.Role role = Stand.Players.Load(state).Accounts["newcomer"].Role;
        Assert.Equal("Heroine", role.Name);
        Assert.Equal(1, role[Prop.gender]);
        Assert.Equal(1, role[Prop.mainGuideStep]);
        Assert.Equal(Stand.Players.MainHeroType(1), role.Corteges[0][Hero.typeId]);
    }
}
