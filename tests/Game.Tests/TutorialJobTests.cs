extern alias server;

using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;

// Jobs 13-15 from the program's start: a new account creates its role in the first scene, then the intro and the tutorial.
public class TutorialJobTests : PlayerRun
{
    // Job 13: pick the gender, roll a name, enter; an empty name or another role's name is refused and the screen stays.
    [Fact]
    public void ANewPlayerNamesAFemaleRole()
    {
        GameRun.ReturningPlayer(state, "elder", "pw1234", "Taken");

        string output = GameRun.Run(GameRun.Login("newcomer", "pw1234") + "wait 4s\nclick CREATEROLE_Female\nwait 1s\nclick CREATEROLE_Random\nshow\n" +
            "type CREATEROLE_TextBox\nclick CREATEROLE_Enter\nwait 1s\nshow\ntype CREATEROLE_TextBox Taken\nclick CREATEROLE_Enter\nwait 1s\nshow\n" +
            "type CREATEROLE_TextBox Heroine\nclick CREATEROLE_Enter\nwait 3s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Matches(new Regex("CREATEROLE_TextBox <dfTextbox> \"(Zhao|Qian|Sun|Li)(Ling|Xue|Yan)\""), shown[1]);
        Assert.Contains("CREATEROLE_Enter <dfButton>", shown[2]);
        Assert.Contains("CREATEROLE_TextBox <dfTextbox> \"Taken\"", shown[3]);
        Assert.DoesNotContain("CreateRoleView(Clone)", shown[4]);
        Stand.Role role = Stand.Players.Load(state).Accounts["newcomer"].Role;
        Assert.Equal("Heroine", role.Name);
        Assert.Equal(1, role[Prop.gender]);
        Assert.Equal(1, role[Prop.mainGuideStep]);
        Assert.Equal(Stand.Players.MainHeroType(1), role.Corteges[0][Hero.typeId]);
    }

    // Job 14: after naming, the intro's story speaks with the role's name and goes on by clicks; Skip goes to the main city.
    [Fact]
    public void TheIntroStoryPlaysAndSkipGoesToTheMainCity()
    {
        string output = GameRun.Run(GameRun.Login("teller", "pw1234") + "wait 4s\nclick CREATEROLE_Male\nwait 1s\ntype CREATEROLE_TextBox Teller\n" +
            "click CREATEROLE_Enter\nwait 3s\nshow\nclick \"StoryPanel(Clone)\"\nshow\nclick \"StoryPanel(Clone)\"\nclick Skip\nwait 3s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("StoryPanel(Clone)/ContentPanel/LName/Label <dfLabel> \"Teller\"", shown[1]);
        Assert.Contains("StoryPanel(Clone)/ContentPanel/Content <dfLabel> \"Smoke rises over the border.\"", shown[1]);
        Assert.Contains("StoryPanel(Clone)/ContentPanel/RName/Label <dfLabel> \"Scout\"", shown[2]);
        Assert.Contains("FirstSceneUI(Clone)/RootPanel/Skip <dfButton>", shown[2]);
        Assert.Contains("scene MainCity", shown[3]);
    }

    // Job 14: the intro's last line leads into the scripted first fight; its timed line pauses the fight until read, and
    // the won fight ends the intro step and goes to the main city.
    [Fact]
    public void TheFirstFightIsWonAndLeadsToTheMainCity()
    {
        string output = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\ntype CREATEROLE_TextBox Fighter\nclick CREATEROLE_Enter\nwait 3s\n" +
            "click \"StoryPanel(Clone)\"\nclick \"StoryPanel(Clone)\"\nwait 4s\nclick \"StoryPanel(Clone)\"\nwait 20s\nshow\n" +
            "click \"StoryPanel(Clone)\"\nwait 8s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("FightUI(Clone)/StoryPanel/StoryPanel(Clone)/ContentPanel/Content <dfLabel> \"Hold the line!\"", shown[1]);
        Assert.Contains("scene MainCity", shown[2]);
        Assert.Equal(2, Stand.Players.Load(state).Accounts["fighter"].Role[Prop.mainGuideStep]);
    }

    // Job 15: in the main city at step 1 the guide dims the city, tells its story, then points at the city gate; the
    // step and the guide point reached are kept.
    [Fact]
    public void TheGuideLeadsANewRoleToTheCityGate()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 1, 0, 0);
        players.Accounts["pupil"].Role[Prop.mainGuideStep] = 1;
        players.Accounts["pupil"].Role[Prop.extraGuideStep] = 0;
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\nshow\nwait 7s\nshow\nclick \"StoryPanel(Clone)\"\n" +
            "click \"StoryPanel(Clone)\"\nwait 1\nshow\nclick Tutorial_Trigger\nwait 1s", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[1]);
        Assert.DoesNotContain("MainCityPanel(Clone)/RootPanel <dfPanel>", shown[1]);
        Assert.Contains("ContentPanel/Content <dfLabel> \"The raiders fled north. Rebuild and gather your men.\"", shown[2]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"set_off_and_battle\"", shown[3]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Equal(2, role[Prop.mainGuideStep]);
        Assert.Equal(6, role[Prop.mainGuidPoint]);
        Assert.Equal(1, role[Prop.subGuidPoint]);
    }

    // Job 15: a step that opens a feature shows its new-function popup after the story; Goto leads on to the feature's button.
    [Fact]
    public void TheLineupStepShowsItsNewFunctionPopup()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "learner", "pw1234", "Learner", 2, 0, 0);
        players.Accounts["learner"].Role[Prop.mainGuideStep] = 3;
        players.Accounts["learner"].Role[Prop.extraGuideStep] = 0;
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("learner", "pw1234") + "wait 4s\nclick \"StoryPanel(Clone)\"\nwait 1\nshow\n" +
            "click Tutorial_NewGameplayGoto\nwait 1\nshow\nclick Tutorial_Trigger\nwait 1s", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"activity_name_18\"", shown[1]);
        Assert.Contains("Tutorial_NewGameplayDesc <dfLabel> \"GAMEPLAY_TIP_18\"", shown[1]);
        Assert.DoesNotContain("Tutorial_NewGameplayName", shown[2]);
        Assert.Contains("Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Stand.Role role = Stand.Players.Load(state).Accounts["learner"].Role;
        Assert.Equal(11, role[Prop.mainGuidPoint]);
        Assert.Equal(1, role[Prop.subGuidPoint]);
    }
}
