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

    // Job 15 from step 13 (a saved role at level 12, gold, two small upgrade items): the tavern's story and new-function popup;
    // the pointers lead into the tavern, where the guide's seek draws a hero, its recruit takes him for his price, and a second
    // seek draws another; the tavern's tips and its close lead back to the lineup, where the recruit is put in; the lineup goes
    // on to his enhancement, one small item taking him to level 2, and the enhancement screen closes on the next step's pointer.
    [Fact]
    public void TheGuideDrawsAndRecruitsAHeroThenPutsHimInTheLineupAndEnhancesHim()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 12);
        Stand.Role pupil = players.Accounts["pupil"].Role;
        pupil[Prop.mainGuideStep] = 13;
        pupil[Prop.extraGuideStep] = 0;
        pupil[Prop.mainGuidPoint] = 19;
        pupil[Prop.subGuidPoint] = 1;
        Stand.Cortege first = players.NewCortege(110013028);
        first[Hero.equipOrder] = 2;
        pupil.Corteges.Add(first);
        Stand.ItemHandlers.Give(players, pupil, 1090004, 2);
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\nshow\nclick \"StoryPanel(Clone)\"\nwait 1s\nshow\n" +
            "click Tutorial_NewGameplayGoto\nwait 1s\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nclick Screen\nshow\nclick Confirm\nwait 1\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\n" +
            "click Tutorial_Trigger\nwait 1\nclick Tutorial_Trigger\nwait 1\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\n" +
            "click Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("ContentPanel/Content <dfLabel> \"Heroes gather at the tavern. Seek one out.\"", shown[1]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"yingxiongzhaomu\"", shown[2]);
        Assert.Contains("Tutorial_NewGameplayDesc <dfLabel> \"GAMEPLAY_TIP_14\"", shown[2]);
        Assert.Contains("JiuGuanView(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"first_cortege_draw_tutorial\"", shown[3]);
        Assert.Contains("Bottom/RecruitBtn <dfButton> \"jiuguan_qiuxian\"", shown[3]);
        string hero = Regex.Match(shown[4], "Slot1/InfoRoot/Info/Icon/Name <dfLabel> \"CORTEGE_NAME_(\\d+)\"").Groups[1].Value;
        int price = int.Parse(Regex.Match(shown[4], "RecruitBtn/CostBkg/Num <dfLabel> \"x(\\d+)\"").Groups[1].Value);
        Assert.Contains("JiuGuanView(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"first_cortege_recruit_tutorial\"", shown[4]);
        Assert.Contains("RecruitedPanel(Clone)/UI/HeroInfo/Info1/Name <dfLabel> \"CORTEGE_NAME_" + hero + "\"", shown[5]);
        Assert.Contains("JiuGuanView(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[6]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"" + (1000 - price) + "\"", shown[6]);
        string second = Regex.Match(shown[7], "Slot1/InfoRoot/Info/Icon/Name <dfLabel> \"CORTEGE_NAME_(\\d+)\"").Groups[1].Value;
        Assert.Contains("JiuGuanView(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"tutorial_tip1\"", shown[7]);
        Assert.Contains("MainCityPanel(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"second_cortege_inline_tutorial\"", shown[8]);
        Assert.Contains("AllCortegeList(Clone)/MainPanel/TabContainer/all/CortegeSlot(Clone)/HeroNameLabel <dfLabel> \"CORTEGE_NAME_" + hero + "\"", shown[9]);
        Assert.Contains("HeroList/HeroCell3/HeroIcon/levelbg/Label <dfLabel> \"1\"", shown[10]);
        Assert.Contains("HeroInfoPanel/BaseInfo/name <dfLabel> \"CORTEGE_NAME_" + hero + "\"", shown[10]);
        Assert.Contains("HERO_qianghuaInfoName <dfLabel> \"CORTEGE_NAME_" + hero + "\"", shown[11]);
        Assert.Contains("HERO_qianghuaBeforeLevel <dfLabel> \"1/12\"", shown[11]);
        Assert.Contains("HERO_qianghuaLowNumber <dfLabel> \"2\"", shown[11]);
        Assert.Contains("HERO_qianghuaBeforeLevel <dfLabel> \"2/12\"", shown[12]);
        Assert.DoesNotContain("HERO_qianghuaRootPanel_fixed", shown[13]);
        Assert.Contains("UI Root/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[13]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Equal(18, role[Prop.mainGuideStep]);
        Assert.Equal(1000 - price, role[Prop.goldCoin]);
        Stand.Cortege recruited = role.Corteges.Find(c => c[Hero.typeId] == long.Parse(hero) && c.Id != first.Id);
        Assert.Equal(3, recruited[Hero.equipOrder]);
        Assert.Equal(2, recruited.Level);
        Assert.Equal(1, role.CountOf(1090004));
        Assert.Equal(int.Parse(second), role.RecruitSlots[0].CortegeTypeId);
        Assert.Equal(2, role.RecruitPickCount);
        Assert.Equal(27, role[Prop.mainGuidPoint]);
        Assert.Equal(3, role[Prop.subGuidPoint]);
    }
}

// The rules the guided tutorial rests on, through the game's own network layer against the server stand-in in this process:
// the lineup step's hero must be the role's own and out of the lineup, a stale step changes nothing, and a battle step ends
// with a won tollgate fight only.
[Collection("GameScriptProxy")]
public class TutorialRulesTests : ServerRun
{
    public TutorialRulesTests() : base(new[] { eMsgEventID.eMsgCommonTriggerInfo, eMsgEventID.eMsgEventID_FightData },
        eMsgRequestType.MsgPutOnCortegeReq, eMsgRequestType.FIGHT_MSG_REQUEST, eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE,
        eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU, eMsgRequestType.REQUEST_CORTEGE_UPGRADE)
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

    Stand.Role LogIn()
    {
        Network.LoginGame(new LoginData { UserName = "pupil", PassWordMD5 = CommonUtil.StringToMD5("pw1234"), LoginAction = LoginData.LoginType.AccountLogin,
            LoginServer = new ServerInfo { IP = "127.0.0.1", Port = server.Port } });
        Pump(() => Network.Status == NetworkStatus.Indide_Game);
        return server.Players.Get("pupil").Role;
    }

    // The guide's tavern trigger (type 28) seeks into slot 1, then recruits its hero for his price: without the gold it is
    // refused and the step kept. The enhancement step's trigger needs a hero other than the role's own and a small upgrade item.
    [Fact]
    public void TheGuidesRecruitIsPaidForAndItsEnhancementNeedsAnotherHeroAndTheItem()
    {
        Stand.Role role = LogIn();
        role[Prop.mainGuideStep] = 13;
        role[Prop.goldCoin] = 0;

        Send(eMsgEventID.eMsgCommonTriggerInfoRequest, 2, "step", 13, "type", 28, "int_args1", 0, "str_args1", "");
        int hero = received[received.Count - 1]["cortege_type_id"].ToInt();
        Assert.Equal(hero, role.RecruitSlots[0].CortegeTypeId);
        Send(eMsgEventID.eMsgCommonTriggerInfoRequest, 1, "step", 14, "type", 28, "int_args1", 0, "str_args1", "");
        Assert.Equal((int)eMsgResponseType.noEnoughGold, received[received.Count - 1]["response_type"].ToInt());
        Assert.Equal(14, role[Prop.mainGuideStep]);
        role[Prop.goldCoin] = 1000;
        long price = Stand.RecruitHandlers.Price(role.RecruitSlots[0], Stand.Players.Now());
        Send(eMsgEventID.eMsgCommonTriggerInfoRequest, 2, "step", 14, "type", 28, "int_args1", 0, "str_args1", "");
        Assert.Equal(15, role[Prop.mainGuideStep]);
        Assert.Equal(1000 - price, role[Prop.goldCoin]);
        Stand.Cortege recruit = role.Corteges.Find(c => c[Hero.typeId] == hero);

        role[Prop.mainGuideStep] = 17;
        role.Corteges[0][Hero.level] = 12;
        role[Prop.silverCoin] = 5000;
        Trigger(17, recruit.Id, 1);
        Assert.Equal((int)eMsgResponseType.illegalParams, received[received.Count - 1]["response_type"].ToInt());
        Stand.ItemHandlers.Give(server.Players, role, 1090004, 1);
        Trigger(17, role.Corteges[0].Id, 1);
        Assert.Equal((int)eMsgResponseType.illegalParams, received[received.Count - 1]["response_type"].ToInt());
        Assert.Equal(17, role[Prop.mainGuideStep]);
        Trigger(17, recruit.Id, 2);
        Assert.Equal(18, role[Prop.mainGuideStep]);
        Assert.Equal(2, recruit.Level);
        Assert.Equal(0, role.CountOf(1090004));
    }
}
