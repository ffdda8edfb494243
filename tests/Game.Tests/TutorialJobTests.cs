extern alias server;

using System;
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
        Assert.Equal(41101, role.Corteges[0][Hero.bigAttackSkillId]);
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

    // Job 15 from step 1 to step 4: in the main city the guide dims the city, tells its story and points at the city gate;
    // its shades lead to the first tollgate and its Fight (the fight skipped, at VIP 2); the won fight ends the battle step and
    // the lineup step's story and new-function popup follow; Goto leads to the lineup, where the new hero is put in; closing
    // the lineup leads on to the second battle's city gate. Steps and guide points are kept.
    [Fact]
    public void TheGuideLeadsANewRoleThroughItsFirstBattleAndLineup()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 4, 0, 0);
        Stand.Role pupil = players.Accounts["pupil"].Role;
        pupil[Prop.mainGuideStep] = 1;
        pupil[Prop.extraGuideStep] = 0;
        pupil[Prop.vipLevel] = 2;
        Stand.Cortege recruit = players.NewCortege(110013028);
        pupil.Corteges.Add(recruit);
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\nshow\nwait 7s\nshow\nclick \"StoryPanel(Clone)\"\n" +
            "click \"StoryPanel(Clone)\"\nwait 1\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\n" +
            "wait 6s\nclick Skip\nwait 3s\nclick continue_panel\nwait 6s\nshow\nclick \"StoryPanel(Clone)\"\nwait 1s\nshow\n" +
            "click Tutorial_NewGameplayGoto\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[1]);
        Assert.DoesNotContain("MainCityPanel(Clone)/RootPanel <dfPanel>", shown[1]);
        Assert.Contains("ContentPanel/Content <dfLabel> \"The raiders fled north. Rebuild and gather your men.\"", shown[2]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"set_off_and_battle\"", shown[3]);
        Assert.Contains("TollgatePanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[4]);
        Assert.Contains("ContentPanel/Content <dfLabel> \"A new hero answered your call. Put him in your lineup.\"", shown[5]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"activity_name_18\"", shown[6]);
        Assert.Contains("Tutorial_NewGameplayDesc <dfLabel> \"GAMEPLAY_TIP_18\"", shown[6]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"first_cortege_inline_tutorial\"", shown[7]);
        Assert.DoesNotContain("Tutorial_NewGameplayName", shown[7]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"add_lineup_tutorial\"", shown[8]);
        Assert.Contains("AllCortegeList(Clone)/MainPanel/TabContainer/all/CortegeSlot(Clone)/HeroNameLabel <dfLabel> \"CORTEGE_NAME_110013028\"", shown[9]);
        Assert.Contains("HeroList/HeroCell2/HeroIcon/levelbg/Label <dfLabel> \"1\"", shown[10]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"second_battle_tutorial\"", shown[11]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Equal(4, role[Prop.mainGuideStep]);
        Assert.True(role.Tollgates[1011].IsPassed);
        Assert.Equal(2, role.FindCortege(recruit.Id)[Hero.equipOrder]);
        Assert.Equal(11, role[Prop.mainGuidPoint]);
        Assert.Equal(4, role[Prop.subGuidPoint]);
    }

    // Job 15 from step 4 (a saved role at level 8): the second battle's city gate, stage and Fight; the won fight ends the step
    // and the level-up to 9 brings its new-function popup over the third battle's stage pointer; the popup closed, the pointers
    // lead to the third battle, where the guide pauses the fight for its camera tip.
    [Fact]
    public void TheSecondBattleLevelsUpToANewFunctionAndLeadsToTheThirdBattlesCameraTip()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 8, 0, 0);
        Stand.Role pupil = players.Accounts["pupil"].Role;
        pupil[Prop.mainGuideStep] = 4;
        pupil[Prop.extraGuideStep] = 0;
        pupil[Prop.vipLevel] = 2;
        pupil[Prop.mainGuidPoint] = 11;
        pupil[Prop.subGuidPoint] = 4;
        pupil.Corteges[0][Hero.curExp] = 700;
        Stand.Cortege recruit = players.NewCortege(110013028);
        recruit[Hero.equipOrder] = 2;
        pupil.Corteges.Add(recruit);
        pupil.Tollgates[1011] = new Stand.TollgateState { MapId = 1, FightCount = 1, IsPassed = true };
        pupil.Tollgates[1021] = new Stand.TollgateState { MapId = 1 };
        pupil.Maps[1] = new Stand.MapState { StarCount = 1 };
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\nshow\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\n" +
            "click Tutorial_Trigger\nwait 6s\nclick Skip\nwait 3s\nclick continue_panel\nwait 3s\nclick ContinuePanel\nwait 3s\nshow\n" +
            "click Tutorial_NewGameplayClose\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 4s\nclick SpeedSprite\nclick SpeedSprite\n" +
            "wait 12s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"second_battle_tutorial\"", shown[1]);
        Assert.Contains("TollgatePanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"activity_name_20\"", shown[2]);
        Assert.Contains("Tutorial_NewGameplayDesc <dfLabel> \"GAMEPLAY_TIP_20\"", shown[2]);
        Assert.Contains("FightUI(Clone)/Tutorial_SlideRevert(Clone) <dfPanel>", shown[3]);
        Assert.Contains("FightUI(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"camera_tutorial\"", shown[3]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Equal(5, role[Prop.mainGuideStep]);
        Assert.Equal(9, role[Prop.Level]);
        Assert.True(role.Tollgates[1021].IsPassed);
        Assert.Equal(1031, role.FightTollgate);
        Assert.Equal(13, role[Prop.mainGuidPoint]);
        Assert.Equal(2, role[Prop.subGuidPoint]);
    }

    // Job 15 from step 6 (a saved role at level 9, map 1's third stage won, VIP 2 for triple speed): the guide's pointers lead
    // from the city gate to the fourth stage's fight, played to its win; the step ends, and back in the main city the next
    // step's story and its new-function popup follow.
    [Fact]
    public void TheFourthBattleIsWonAndLeadsToTheHeroUpgradeStep()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 9, 0, 0);
        Stand.Role pupil = players.Accounts["pupil"].Role;
        pupil[Prop.mainGuideStep] = 6;
        pupil[Prop.extraGuideStep] = 0;
        pupil[Prop.vipLevel] = 2;
        pupil[Prop.mainGuidPoint] = 13;
        pupil[Prop.subGuidPoint] = 4;
        Stand.Cortege recruit = players.NewCortege(110013028);
        recruit[Hero.equipOrder] = 2;
        pupil.Corteges.Add(recruit);
        foreach (int passed in new[] { 1011, 1021, 1031 })
            pupil.Tollgates[passed] = new Stand.TollgateState { MapId = 1, FightCount = 1, IsPassed = true };
        pupil.Tollgates[1041] = new Stand.TollgateState { MapId = 1 };
        pupil.Maps[1] = new Stand.MapState { StarCount = 3 };
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\nshow\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\n" +
            "click Tutorial_Trigger\nwait 4s\nclick SpeedSprite\nclick SpeedSprite\nwait 16s\nshow\nclick continue_panel\nwait 4s\nshow\n" +
            "click \"StoryPanel(Clone)\"\nwait 1s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[1]);
        Assert.Contains("scene hebian", shown[2]);
        Assert.Contains("dengji_box/exp_add <dfLabel> \"+300\"", shown[2]);
        Assert.Contains("ContentPanel/Content <dfLabel> \"Your hero can grow stronger still. Train him.\"", shown[3]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"cortege_upgrade\"", shown[4]);
        Assert.Contains("Tutorial_NewGameplayDesc <dfLabel> \"GAMEPLAY_TIP_5\"", shown[4]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Equal(7, role[Prop.mainGuideStep]);
        Assert.True(role.Tollgates[1041].IsPassed);
        Assert.Equal(14, role[Prop.mainGuidPoint]);
        Assert.Equal(2, role[Prop.subGuidPoint]);
    }

    // Job 15, extra 10, for a returning role (past the main tutorial) at level 5, VIP 2, a second hero in the lineup and its
    // duplicate: the first lost fight (map 2's boss, at triple speed) points at the loss screen's advice; the shades lead to
    // the lineup, the second hero, its details and its advance screen, whose confirm advances the hero and records the extra.
    [Fact]
    public void AFirstLostFightGuidesToTheLineupAndAHerosAdvance()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 5, 50000, 1000);
        Stand.Role pupil = players.Accounts["pupil"].Role;
        pupil.Activities.Remove(10);
        pupil[Prop.vipLevel] = 2;
        Stand.Cortege recruit = players.NewCortege(110013028);
        recruit[Hero.equipOrder] = 2;
        recruit[Hero.level] = 5;
        pupil.Corteges.Add(recruit);
        int[] specials = { 41101, 41102, 41303 };
        for (int i = 0; i < 3; i++)
        {
            pupil.Corteges[0][Hero.bigAttackSkillId + 2 * i] = specials[i];
            pupil.Corteges[0][Hero.bigAttackSkillLevel + 2 * i] = 1;
        }
        pupil.Corteges.Add(players.NewCortege(110013028));
        pupil.Tollgates[1011].IsPassed = true;
        pupil.Tollgates[1011].FightCount = 1;
        pupil.Tollgates[1021] = new Stand.TollgateState { MapId = 1, IsPassed = true, FightCount = 1 };
        pupil.Maps[2] = new Stand.MapState();
        pupil.Tollgates[2012] = new Stand.TollgateState { MapId = 2 };
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\nclick chengmen/chengmen\nwait 1s\nclick \"SubLevel(Clone)\" 2\nwait 2\nclick Fight\nwait 4s\n" +
            "click SpeedSprite\nclick SpeedSprite\nwait 24s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("FightEndFail(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"extra_battle_lose_tip\"", shown[1]);
        Assert.Contains("FightEndFail(Clone)/Sliced Sprite 1/advice_tip_1 <dfLabel> \"Try again\"", shown[1]);
        Assert.Contains("UI Root/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("LineupView(Clone)/HeroListPanel/HeroList/HeroCell2/AddHero <dfSprite>", shown[2]);
        Assert.Contains("UI Root/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[3]);
        Assert.Contains("HeroUIPanel(Clone)/RootPanel/HERO_RootPanel/HERO_jinjieButton <dfButton>", shown[3]);
        Assert.Contains("UI Root/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[4]);
        Assert.Contains("HERO_jinjieMainPanel/HERO_jinjieCard/HERO_jinjieCardNumber <dfLabel> \"1/1\"", shown[4]);
        Assert.DoesNotContain("Tutorial_Shade", shown[5]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Contains(10, role.Activities);
        Assert.Equal(1, role.FindCortege(recruit.Id).Advance);
        Assert.False(role.Tollgates[2012].IsPassed);
    }

    // Job 15, extras 9 and 1, for a returning role (past the main tutorial, level 30, the invasion's bosses up, three heroes
    // in the lineup): the invasion's first visit points at its skill button and then the skill setup, and its second visit
    // shows no guide; the hero rank's first visit shows its three tips and taps a rival, whose panel points at Fight. Each
    // extra's end is recorded.
    [Fact]
    public void AReturningRolesFirstInvasionAndHeroRankVisitsAreGuidedOnce()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 30, 50000, 1000);
        Stand.Role pupil = players.Accounts["pupil"].Role;
        pupil.Activities.RemoveAll(a => a == 1 || a == 9);
        long now = Stand.Players.Now();
        for (int tag = 1; tag <= 5; tag++)
            players.ManyiBosses.Add(new Stand.ManyiBoss { Tag = tag, Day = now / 86400, ProduceTime = now - 60, Hp = 20000, MaxHp = 20000 });
        pupil.FeedDay = now / 86400;
        pupil.Feeds.AddRange(new[] { 1, 2 });
        for (int order = 2; order <= 3; order++)
        {
            Stand.Cortege hero = players.NewCortege(110013000 + order);
            hero[Hero.level] = 30;
            hero[Hero.equipOrder] = order;
            pupil.Corteges.Add(hero);
        }
        players.Save(state);
        const string ToInvasion = "click EventInformer\nwait 1\nclick Qianwang\nwait 2s\nshow\n";

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\n" + ToInvasion + "click Tutorial_Trigger\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\n" +
            "click GoBack\nwait 4s\n" + ToInvasion + "click GoBack\nwait 4s\nclick zhuchengdiaoxiang\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 1\nshow\n" +
            "click Tutorial_Trigger\nwait 1\nclick Tutorial_Trigger\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("Manyi(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"extra_manyi_tip_1\"", shown[1]);
        Assert.Contains("Manyi(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"extra_manyi_tip_2\"", shown[2]);
        Assert.Contains("Manyi(Clone)/ManYiPanel/SkillConfigTreePanel(Clone) <dfPanel>", shown[2]);
        Assert.Contains("Manyi(Clone)/ManYiPanel <dfPanel>", shown[3]);
        Assert.DoesNotContain("Tutorial", shown[3]);
        Assert.Contains("HeroRanking(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"challengeable\"", shown[4]);
        Assert.Contains("HeroRanking(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"top_three\"", shown[5]);
        Assert.Contains("HeroRanking(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[6]);
        Assert.Contains("HeroRanking(Clone)/RootPanel/HeroVS(Clone)/FightBtn <dfButton>", shown[6]);
        Assert.Contains("scene gongdian", shown[7]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Contains(9, role.Activities);
        Assert.Contains(1, role.Activities);
    }

    // Job 15, extras 6 and 13, for a returning role (level 20, three of map 1's stars unspent, Luoyang taken): the central
    // plains' first visit points at the official rank and twice at its upgrade; the second upgrade opens Xuchang (10002),
    // which ends extra 6 and starts 13; the new city's first tap ends 13. The next login's visit closes extra 6 without a
    // shade and records it.
    [Fact]
    public void TheCentralPlainsFirstVisitGuidesTheRankUpToANewCityOnce()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 20, 50000, 1000);
        Stand.Role r = players.Accounts["pupil"].Role;
        r.Activities.Remove(6);
        r.FeedDay = Stand.Players.Now() / 86400;
        r.Feeds.AddRange(new[] { 1, 2 });
        r.Tollgates[1011].IsPassed = true;
        r.Tollgates[1011].FightCount = 1;
        r.Tollgates[1021] = new Stand.TollgateState { MapId = 1 };
        r.Maps[1].StarCount = 4;
        r[Prop.officialLevel] = 1;
        r[Prop.tollgateStarsUsed] = 1;
        Stand.Cortege guard = players.NewCortege(110013020);
        guard[Hero.taishouOrder] = 10001;
        r.Corteges.Add(guard);
        r.Cities[10001] = new Stand.CityState { Status = Stand.CityState.Guarded, GuardId = guard.Id, SilverFrom = Stand.Players.Now() - 3 * 3600 };
        players.Save(state);
        const string ToPlains = "wait 4s\nclick EventInformer\nwait 1\nclick Qianwang\nwait 2s\nshow\n";

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + ToPlains + "click Tutorial_Trigger\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\nshow\n" +
            "click Tutorial_Trigger\nwait 1s\nshow\nclick level_hint_panel/Button\nclick 10002\nwait 1s\nlog", null, state);
        string again = GameRun.Run(GameRun.Login("pupil", "pw1234") + ToPlains + "wait 1s", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("ZhuLu_View(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[1]);
        Assert.Contains("ZhuLu_View(Clone)/root_panel/officer(Clone)/panel/UpgradeBtn <dfButton>", shown[2]);
        Assert.Contains("ZhuLu_View(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("ZhuLu_View(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[3]);
        Assert.DoesNotContain("Tutorial_Shade", shown[4]);
        Assert.Equal(2, Regex.Matches(output, "tutorial: Pupil main step 1000, extra 1000").Count);
        Assert.DoesNotContain("Tutorial_Shade", again);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Equal(3, role[Prop.officialLevel]);
        Assert.Equal(Stand.CityState.Opened, role.Cities[10002].Status);
        Assert.Contains(6, role.Activities);
    }

    // Job 15, the level-up popup (extra 777) and extra 8, for a returning role at level 21 in a family, a tollgate's exp short
    // of level 22 (VIP 2 to skip the fight): the won fight's level-up brings the family's new-function popup to the tollgate
    // screen; Goto leads to the main city, whose pointer leads to the family home; its first visit walks through its five tips
    // and records the extra.
    [Fact]
    public void ALevelUpPopupLeadsToTheFamilyWhoseFirstVisitIsGuided()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 21, 50000, 1000);
        Stand.Role pupil = players.Accounts["pupil"].Role;
        pupil.Activities.Remove(8);
        pupil[Prop.vipLevel] = 2;
        pupil.Corteges[0][Hero.curExp] = 2095;
        pupil.Tollgates[1011].IsPassed = true;
        pupil.Tollgates[1011].FightCount = 1;
        pupil.Tollgates[1021] = new Stand.TollgateState { MapId = 1 };
        pupil.ClanId = 1;
        players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = pupil.Id, Rank = 4 } } });
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\nclick chengmen/chengmen\nwait 1s\nclick \"SubLevel(Clone)\" 2\nwait 2\nclick Fight\nwait 5s\nclick Skip\nwait 3s\n" +
            "click continue_panel\nwait 3s\nclick ContinuePanel\nwait 3s\nshow\nclick Tutorial_NewGameplayGoto\nwait 4s\nshow\nclick Tutorial_Trigger\nwait 5s\nshow\n" +
            "click Tutorial_Trigger\nwait 1\nclick Tutorial_Trigger\nwait 1\nclick Tutorial_Trigger\nwait 1\nclick Tutorial_Trigger\nwait 1\nshow\nclick Tutorial_Trigger\nwait 1s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"activity_name_22\"", shown[1]);
        Assert.Contains("Tutorial_NewGameplayDesc <dfLabel> \"GAMEPLAY_TIP_22\"", shown[1]);
        Assert.Contains("MainManager/MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("scene juntuan", shown[3]);
        Assert.Contains("UI Root/TutorialDialog(Clone)/Dialog <dfLabel> \"extra_family_tip1\"", shown[3]);
        Assert.Contains("UI Root/TutorialDialog(Clone)/Dialog <dfLabel> \"extra_family_tip5\"", shown[4]);
        Assert.DoesNotContain("Tutorial", shown[5]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Equal(22, role[Prop.Level]);
        Assert.Contains(8, role.Activities);
    }

    // Job 15, extra 12, for a returning role at level 38 holding a helmet at level 50: the helmet's detail points at the
    // refine tab, and the refine screen's four tips follow; the last records the extra.
    [Fact]
    public void ALevelFiftyItemsDetailGuidesToItsRefine()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 38, 50000, 1000);
        Stand.Role pupil = players.Accounts["pupil"].Role;
        pupil.Activities.Remove(12);
        Stand.ItemHandlers.Give(players, pupil, 2021001, 1);
        Stand.BagItem helmet = pupil.Bag.Find(i => i.TypeId == 2021001);
        helmet[server::ItemPropertyDef.level] = 50;
        Stand.ItemHandlers.Restat(helmet);
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\nclick zhuangbei\nwait 5\nclick Armet\nwait 5\nclick InfoPic\nwait 5\nshow\n" +
            "click Tutorial_Trigger\nwait 5\nshow\nclick Tutorial_Trigger\nwait 5\nclick Tutorial_Trigger\nwait 5\nclick Tutorial_Trigger\nwait 5\nshow\nclick Tutorial_Trigger\nwait 1s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("UI Root/TutorialDialog(Clone)/Dialog <dfLabel> \"extra_equip_upgrade_tip_1\"", shown[1]);
        Assert.Contains("UI Root/TutorialDialog(Clone)/Dialog <dfLabel> \"extra_equip_upgrade_tip_2\"", shown[2]);
        Assert.Contains("EquipRefinePanel", shown[2]);
        Assert.Contains("UI Root/TutorialDialog(Clone)/Dialog <dfLabel> \"extra_equip_upgrade_tip_5\"", shown[3]);
        Assert.DoesNotContain("Tutorial", shown[4]);
        Assert.Contains(12, Stand.Players.Load(state).Accounts["pupil"].Role.Activities);
    }

    // Job 15, the level-up popup (extra 777) at level 37 and extra 7, for a returning role at level 36 with a famed hero (quality
    // 1) advanced four times, a tollgate's exp short of level 37 (VIP 2 to skip the fight): the level-up brings the sangumaolu
    // popup; Goto opens the daily list, whose pointer opens the sangumaolu visit and records the extra.
    [Fact]
    public void TheLevelThirtySevenPopupLeadsToTheSangumaoluVisit()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 36, 50000, 1000);
        Stand.Role pupil = players.Accounts["pupil"].Role;
        pupil.Activities.Remove(7);
        pupil[Prop.vipLevel] = 2;
        pupil.Corteges[0][Hero.curExp] = 3595;
        pupil.Tollgates[1011].IsPassed = true;
        pupil.Tollgates[1011].FightCount = 1;
        pupil.Tollgates[1021] = new Stand.TollgateState { MapId = 1 };
        pupil.FeedDay = Stand.Players.Now() / 86400;
        pupil.Feeds.AddRange(new[] { 1, 2 });
        Stand.Cortege famed = players.NewCortege(110013001);
        famed[Hero.advanceLevel] = 4;
        pupil.Corteges.Add(famed);
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\nclick chengmen/chengmen\nwait 1s\nclick \"SubLevel(Clone)\" 2\nwait 2\nclick Fight\nwait 5s\nclick Skip\nwait 3s\n" +
            "click continue_panel\nwait 3s\nclick ContinuePanel\nwait 3s\nshow\nclick Tutorial_NewGameplayGoto\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"sangumaolu\"", shown[1]);
        Assert.Contains("ActivityView(Clone)/RootPanel/BackBtn <dfButton>", shown[2]);
        Assert.Contains("ActivityView(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("SangumaoluView(Clone)/RootPanel/timePanel/timeLeft <dfLabel> \"1/1\"", shown[3]);
        Assert.DoesNotContain("Tutorial", shown[3]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Equal(37, role[Prop.Level]);
        Assert.Contains(7, role.Activities);
    }
}

// The rules the guided tutorial rests on, through the game's own network layer against the server stand-in in this process:
// the lineup step's hero must be the role's own and out of the lineup, a stale step changes nothing, and a battle step ends
// with a won tollgate fight only.
[Collection("GameScriptProxy")]
public class TutorialRulesTests : ServerRun
{
    public TutorialRulesTests() : base(new[] { eMsgEventID.eMsgCommonTriggerInfo, eMsgEventID.eMsgEventID_FightData },
        eMsgRequestType.MsgPutOnCortegeReq, eMsgRequestType.FIGHT_MSG_REQUEST)
    {
    }

    void Send(eMsgEventID id, int replies, params object[] fields)
    {
        System.Collections.Generic.Dictionary<string, object> msg = new System.Collections.Generic.Dictionary<string, object>();
        for (int i = 0; i < fields.Length; i += 2)
            msg[(string)fields[i]] = fields[i + 1];
        int wanted = received.Count + replies;
        Network.SendCommonMsg(id, msg);
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (received.Count < wanted || (replies == 0 && DateTime.UtcNow < end.AddSeconds(-9.7)))
        {
            Assert.True(DateTime.UtcNow < end, "no reply to " + id);
            NetworkManager.Instance.Update();
            System.Threading.Thread.Sleep(5);
        }
    }

    void Trigger(int step, long hero, int replies)
    {
        Send(eMsgEventID.eMsgCommonTriggerInfoRequest, replies, "step", step, "type", 0, "int_args1", hero, "str_args1", "");
    }

    // A tollgate fight at 1011, reported won or lost.
    void Fight(bool win)
    {
        Send(eMsgEventID.MSGEVENT_TOLLGATE, 1, "tollgate_id", 1011);
        Send(eMsgEventID.MSGEVENT_BATTLE, win ? 2 : 1, "tollgate_id", 1011, "fight_id", received[received.Count - 1]["fight_id"].ToInt(),
            "skill_series", "|", "is_win", win);
    }

    [Fact]
    public void TheLineupStepTakesOnlyTheRolesFreeHeroAndABattleStepEndsWithAWonFight()
    {
        LoginData data = new LoginData { UserName = "pupil", PassWordMD5 = CommonUtil.StringToMD5("pw1234"), LoginAction = LoginData.LoginType.AccountLogin,
            LoginServer = new ServerInfo { IP = "127.0.0.1", Port = server.Port } };
        Network.LoginGame(data);
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (Network.Status != NetworkStatus.Indide_Game)
        {
            Assert.True(DateTime.UtcNow < end, "not in the game");
            NetworkManager.Instance.Update();
            System.Threading.Thread.Sleep(5);
        }
        Stand.Role role = server.Players.Get("pupil").Role;
        Stand.Cortege recruit = server.Players.NewCortege(110013028);
        role.Corteges.Add(recruit);
        role[Prop.mainGuideStep] = 3;
        role[Prop.strength] = 60;

        Trigger(3, role.Corteges[0].Id, 1);
        Assert.Equal((int)eMsgResponseType.illegalParams, received[received.Count - 1]["response_type"].ToInt());
        Trigger(2, recruit.Id, 0);
        Assert.Equal(3, role[Prop.mainGuideStep]);
        Assert.Equal(0, recruit[Hero.equipOrder]);
        Trigger(3, recruit.Id, 2);
        Assert.Equal(4, received[received.Count - 2]["main_guide_step"].ToInt());
        Assert.Equal(2, recruit[Hero.equipOrder]);

        Fight(false);
        Assert.Equal(4, role[Prop.mainGuideStep]);
        Fight(true);
        Assert.Equal(5, role[Prop.mainGuideStep]);
        Assert.Equal(5, received[received.Count - 2]["main_guide_step"].ToInt());
    }
}
