extern alias server;

using System;
using System.Text.RegularExpressions;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;

// From the program's start: a new account creates its role in the first scene, then the intro and the tutorial.
public class TutorialJobTests : PlayerRun
{
    // Pick the gender, roll a name, enter; an empty name or another role's name is refused and the screen stays.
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

    // After naming, the intro's story speaks with the role's name and goes on by clicks; Skip goes to the main city.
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

    // Tutorial extra 10, for a returning role (past the main tutorial) at level 5, VIP 2, a second hero in the lineup and its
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
        Assert.Contains("FightEndFail(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("extra_battle_lose_tip") + "\"", shown[1]);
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

    // Tutorial extras 9 and 1, for a returning role (past the main tutorial, level 30, the invasion's bosses up, three heroes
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
        Assert.Contains("Manyi(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("extra_manyi_tip_1") + "\"", shown[1]);
        Assert.Contains("Manyi(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("extra_manyi_tip_2") + "\"", shown[2]);
        Assert.Contains("Manyi(Clone)/ManYiPanel/SkillConfigTreePanel(Clone) <dfPanel>", shown[2]);
        Assert.Contains("Manyi(Clone)/ManYiPanel <dfPanel>", shown[3]);
        Assert.DoesNotContain("Tutorial", shown[3]);
        Assert.Contains("HeroRanking(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("challengeable") + "\"", shown[4]);
        Assert.Contains("HeroRanking(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("top_three") + "\"", shown[5]);
        Assert.Contains("HeroRanking(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[6]);
        Assert.Contains("HeroRanking(Clone)/RootPanel/HeroVS(Clone)/FightBtn <dfButton>", shown[6]);
        Assert.Contains("scene gongdian", shown[7]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Contains(9, role.Activities);
        Assert.Contains(1, role.Activities);
    }

    // Tutorial extras 6 and 13, for a returning role (level 20, three of map 1's stars unspent, Luoyang taken): the central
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

    // The tutorial's level-up popup (extra 777) and extra 8, for a returning role at level 21 in a family, a tollgate's exp short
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
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"" + Str("activity_name_22") + "\"", shown[1]);
        Assert.Contains("Tutorial_NewGameplayDesc <dfLabel> \"" + Str("GAMEPLAY_TIP_22") + "\"", shown[1]);
        Assert.Contains("MainManager/MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("scene juntuan", shown[3]);
        Assert.Contains("UI Root/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("extra_family_tip1") + "\"", shown[3]);
        Assert.Contains("UI Root/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("extra_family_tip5") + "\"", shown[4]);
        Assert.DoesNotContain("Tutorial", shown[5]);
        Stand.Role role = Stand.Players.Load(state).Accounts["pupil"].Role;
        Assert.Equal(22, role[Prop.Level]);
        Assert.Contains(8, role.Activities);
    }

    // The tutorial's level-up popup (extra 777) at level 11, for a returning role a tollgate's exp short of it (VIP 2 to skip
    // the fight): the won fight's level-up shows the three new skills on the tollgate screen; a tap closes them.
    [Fact]
    public void TheLevelElevenPopupShowsTheThreeNewSkills()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "pupil", "pw1234", "Pupil", 10, 50000, 1000);
        Stand.Role pupil = players.Accounts["pupil"].Role;
        pupil[Prop.vipLevel] = 2;
        pupil.Corteges[0][Hero.curExp] = 995;
        pupil.Tollgates[1011].IsPassed = true;
        pupil.Tollgates[1011].FightCount = 1;
        pupil.Tollgates[1021] = new Stand.TollgateState { MapId = 1 };
        players.Save(state);

        string output = GameRun.Run(GameRun.Login("pupil", "pw1234") + "wait 4s\nclick chengmen/chengmen\nwait 1s\nclick \"SubLevel(Clone)\" 2\nwait 2\nclick Fight\nwait 5s\nclick Skip\nwait 3s\n" +
            "click continue_panel\nwait 3s\nclick ContinuePanel\nwait 3s\nshow\nclick \"Tutorial_NewSkillGroup(Clone)\"\nwait 1\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("Tutorial_NewSkillGroup(Clone)/Tutorial_NewSkillName3 <dfLabel> \"" + Str("SKILL_NAME_41302") + "\"", shown[1]);
        Assert.DoesNotContain("Tutorial_NewSkillGroup", shown[2]);
    }

    // Tutorial extra 12, for a returning role at level 38 holding a helmet at level 50: the helmet's detail points at the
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
        Assert.Contains("UI Root/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("extra_equip_upgrade_tip_1") + "\"", shown[1]);
        Assert.Contains("UI Root/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("extra_equip_upgrade_tip_2") + "\"", shown[2]);
        Assert.Contains("EquipRefinePanel", shown[2]);
        Assert.Contains("UI Root/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("extra_equip_upgrade_tip_5") + "\"", shown[3]);
        Assert.DoesNotContain("Tutorial", shown[4]);
        Assert.Contains(12, Stand.Players.Load(state).Accounts["pupil"].Role.Activities);
    }

    // The tutorial's level-up popup (extra 777) at level 37 and extra 7, for a returning role at level 36 with a famed hero (quality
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
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"" + Str("sangumaolu") + "\"", shown[1]);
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
// a stale step changes nothing, and a step that the server carries out for the guide (the lineup's hero, a battle, the advance,
// the level prize, the check-in, the snatch, the compose, the tavern, the enhancement, the equipment's upgrade) ends only when
// that is done.
[Collection("GameScriptProxy")]
public class TutorialRulesTests : ServerRun
{
    public TutorialRulesTests() : base(new[] { eMsgEventID.eMsgCommonTriggerInfo, eMsgEventID.eMsgEventID_FightData },
        eMsgRequestType.MsgPutOnCortegeReq, eMsgRequestType.FIGHT_MSG_REQUEST, eMsgRequestType.eReqGetCortegeAdvanced,
        eMsgRequestType.receiveUpgradeGift, eMsgRequestType.updateCheckinInfo,
        eMsgRequestType.DuobaoDebrisListRequest, eMsgRequestType.DuobaoRobDebrisRequest, eMsgRequestType.DuobaoRobFinishedRequest,
        eMsgRequestType.DuobaoDebrisComposeRequest, eMsgRequestType.MSG_REQUEST_CHUANCAI_ZHAOMU,
        eMsgRequestType.MSG_REQUEST_CHUANCAI_FREE, eMsgRequestType.REQUEST_CORTEGE_UPGRADE,
        eMsgRequestType.upgradeEquip)
    {
    }

    void Send(eMsgEventID id, int replies, params object[] fields)
    {
        System.Collections.Generic.Dictionary<string, object> msg = new System.Collections.Generic.Dictionary<string, object>();
        for (int i = 0; i < fields.Length; i += 2)
            msg[(string)fields[i]] = fields[i + 1];
        int wanted = received.Count + replies;
        Network.SendCommonMsg(id, msg);
        DateTime quiet = DateTime.UtcNow.AddSeconds(0.3);
        Pump(() => received.Count >= wanted && (replies > 0 || DateTime.UtcNow >= quiet));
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

    Stand.Role LogIn()
    {
        LoginData data = new LoginData { UserName = "pupil", PassWordMD5 = CommonUtil.StringToMD5("pw1234"), LoginAction = LoginData.LoginType.AccountLogin,
            LoginServer = new ServerInfo { IP = "127.0.0.1", Port = server.Port } };
        Network.LoginGame(data);
        Pump(() => Network.Status == NetworkStatus.Indide_Game);
        return server.Players.Get("pupil").Role;
    }

    [Fact]
    public void TheLineupStepTakesOnlyTheRolesFreeHeroAndABattleStepEndsWithAWonFight()
    {
        Stand.Role role = LogIn();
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

    // Step 7's trigger advances the hero it names: another hero, or an advance the role can't pay, is refused with the advance's
    // own code and the step stays; paid, the step moves on before the advance's reply.
    [Fact]
    public void TheAdvanceStepEndsOnlyWithTheRolesOwnHeroAdvancedAndPaid()
    {
        Stand.Role role = LogIn();
        Stand.Cortege hero = role.Corteges[0];
        Stand.Cortege recruit = server.Players.NewCortege(110013028);
        role.Corteges.Add(recruit);
        role[Prop.mainGuideStep] = 7;
        hero[Hero.level] = 10;
        Stand.ItemHandlers.Give(server.Players, role, 1090003, 10);

        Trigger(7, recruit.Id, 1);
        Assert.Equal((int)eMsgResponseType.illegalParams, received[received.Count - 1]["response_type"].ToInt());
        Trigger(7, hero.Id, 1);
        Assert.Equal((int)eMsgResponseType.noEnoughSilver, received[received.Count - 1]["response_type"].ToInt());
        Assert.Equal(7, role[Prop.mainGuideStep]);
        Assert.Equal(0, hero.Advance);

        role[Prop.silverCoin] = 3000;
        Trigger(7, hero.Id, 2);
        Assert.Equal(8, received[received.Count - 2]["main_guide_step"].ToInt());
        Assert.Equal((int)eMsgResponseType.success, received[received.Count - 1]["response_type"].ToInt());
        Assert.Equal(1, hero.Advance);
        Assert.Equal(0, role[Prop.silverCoin]);
        Assert.Equal(0, role.CountOf(1090003));
    }

    // The level prize's step takes its gift only at the gift's level, the check-in's step only today's first check-in; refused, the
    // step stays.
    [Fact]
    public void TheLevelPrizeAndCheckInStepsEndOnlyWithTheGiftAndTheCheckInTaken()
    {
        Stand.Role role = LogIn();
        role[Prop.mainGuideStep] = 22;
        role[Prop.Level] = 5;

        Trigger(22, 6, 1);
        Assert.Equal((int)eMsgResponseType.roleLessLevel, received[received.Count - 1]["response_type"].ToInt());
        Assert.Equal(22, role[Prop.mainGuideStep]);
        role[Prop.Level] = 6;
        Trigger(22, 6, 2);
        Assert.Equal(24, role[Prop.mainGuideStep]);
        Assert.True(role.LevelGifts.ContainsKey(6));

        role.CheckinTime = Stand.Players.Now();
        Trigger(24, 1, 1);
        Assert.Equal((int)eMsgResponseType.outofLimit, received[received.Count - 1]["response_type"].ToInt());
        Assert.Equal(24, role[Prop.mainGuideStep]);
        role.CheckinTime = 0;
        Trigger(24, 1, 2);
        Assert.Equal(26, role[Prop.mainGuideStep]);
        Assert.Equal(1, role.CheckinCount);
    }

    // The snatch's step robs the first rival for the shard the rivals were listed for only; that rob, won, gets the shard.
    [Fact]
    public void TheSnatchStepRobsForTheListedShardAndTheWonRobGetsIt()
    {
        Stand.Role role = LogIn();
        role[Prop.mainGuideStep] = 26;
        role[Prop.energy] = 10;
        Send(eMsgEventID.eMsg_DuobaoDebrisList, 1, "debris_type_id", 3073004);

        Trigger(26, 3073007, 1);
        Assert.Equal((int)eMsgResponseType.illegalParams, received[received.Count - 1]["response_type"].ToInt());
        Assert.Equal(26, role[Prop.mainGuideStep]);
        Trigger(26, 3073004, 2);
        Assert.Equal(27, role[Prop.mainGuideStep]);
        Assert.Equal(8, role[Prop.energy]);
        Send(eMsgEventID.eMsg_DuobaoRobFinished, 1, "enemy_index", 1, "fight_id", role.DuobaoFightId, "is_win", true);
        Assert.Equal(1, received[received.Count - 1]["is_get"].ToInt());
        Assert.Equal(1, role.ItemDebris[3073004]);
        Assert.Equal(0, role.DuobaoGuided);
    }

    // The compose step composes only a treasure whose shards the role holds; a refusal keeps the step.
    [Fact]
    public void TheComposeStepNeedsTheShards()
    {
        Stand.Role role = LogIn();
        role[Prop.mainGuideStep] = 27;
        role.ItemDebris[3073004] = 2;
        Trigger(27, 3073004, 1);
        Assert.Equal((int)eMsgResponseType.noEnoughItem, received[received.Count - 1]["response_type"].ToInt());
        Assert.Equal(27, role[Prop.mainGuideStep]);
        Assert.Equal(2, role.ItemDebris[3073004]);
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
    // The equipment step auto-upgrades only the role's worn equipment it names: a piece in the bag is refused and the step stays.
    [Fact]
    public void TheEquipmentStepUpgradesOnlyTheRolesWornEquipment()
    {
        Stand.Role role = LogIn();
        Stand.BagItem sword = Stand.ItemHandlers.Give(server.Players, role, 2011001, 1);
        Stand.ItemHandlers.Give(server.Players, role, 1090001, 10);
        role[Prop.mainGuideStep] = 11;
        role[Prop.silverCoin] = 50000;

        Trigger(11, sword.Id, 1);
        Assert.Equal((int)eMsgResponseType.noItem, received[received.Count - 1]["response_type"].ToInt());
        Assert.Equal(11, role[Prop.mainGuideStep]);
        Assert.Equal(1, sword[server::ItemPropertyDef.level]);
        sword[server::ItemPropertyDef.equipOrder] = 1;
        Trigger(11, sword.Id, 2);
        Assert.Equal(12, received[received.Count - 2]["main_guide_step"].ToInt());
        Assert.Equal(11, received[received.Count - 1]["new_level"].ToInt());
        Assert.Equal(12, role[Prop.mainGuideStep]);
        Assert.Equal(0, role.CountOf(1090001));
    }
}
