extern alias server;

using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;

public partial class TutorialJobTests
{
    // Job 15 from step 18 (map 1's first six stages won): the pointers lead from the city gate to map 1's last stage, won at
    // 1x (level 13); back at the tollgates the star chest's popup flies to the star box, whose shades open the chest and claim
    // its first two prizes, the player the third (step 19); the quest popup's Goto leads to the main city's quest shade (step
    // 20), which opens the main quest (its line started); closing it, the pointers lead to map 2's first stage (703), whose
    // win gives two shards of book 3073004; at the gap step 21 no guide shows, and the next won tollgate fight (map 2's first
    // stage again: its second, the Ford, is lost on time at 1x by the guide's lineup) ends it: the level prize's popup waits
    // in the main city (step 22).
    static void SegmentC(string state)
    {
        string seventh = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nshow\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\n" +
            "wait 2s\nclick Tutorial_Trigger\nwait 55s\nshow\nclick continue_panel\nwait 3s\nclick ContinuePanel\nwait 4s\nshow\n" +
            "click \"Tutorial_NewSkillRoot(Clone)\"\nwait 2s\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 1s\nclick SureButton\nwait 1\n" +
            "click Tutorial_Trigger\nwait 1s\nclick SureButton\nwait 1\nclick Tutorial_Trigger\nwait 1s\nshow\n" +
            "click \"TollgatePanel(Clone)/StarExchangePanel/Bkg/Exchange3/Button\"\nwait 1s\nshow\nclick SureButton\nwait 1\nclick Tutorial_Trigger\nwait 1s\nshow\n" +
            "click Tutorial_NewGameplayGoto\nwait 4s\nshow", null, state);
        string[] shown = Shown(seventh);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[1]);
        Assert.Contains("dengji_box/exp_add <dfLabel> \"+1200\"", shown[2]);
        Assert.Contains("scene changcheng", shown[3]);
        Assert.Contains("MainLevel(Clone)/StarCount <dfLabel> \"7/7\"", shown[3]);
        Assert.Contains("TollgatePanel(Clone)/Tutorial_NewSkillRoot(Clone)/Tutorial_NewSkillIcon <dfSprite>", shown[3]);
        Assert.Contains("StarExchangePanel/Bkg/Exchange2/Got <dfSprite>", shown[4]);
        Assert.DoesNotContain("StarExchangePanel/Bkg/Exchange3/Got", shown[4]);
        Assert.DoesNotContain("Tutorial_Shade", shown[4]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Goldx50\"", shown[5]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"activity_name_17\"", shown[6]);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[7]);
        Stand.Role role = Stand.Players.Load(state).Accounts["fighter"].Role;
        Assert.Equal(20, role[Prop.mainGuideStep]);
        Assert.Equal(13, role[Prop.Level]);
        Assert.True(role.Tollgates[1071].IsPassed);
        Assert.True(role.Maps[1].LowPrize && role.Maps[1].MidPrize && role.Maps[1].HighPrize);
        long silver = role[Prop.silverCoin], gold = role[Prop.goldCoin];

        string quest = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nclick Tutorial_Trigger\nwait 2s\nshow\nclick MEIRI_closeButton\nwait 1s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 45s\nshow\n" +
            "click continue_panel\nwait 3s\nshow\nclick continue_panel\nwait 3s\nshow", null, state);
        shown = Shown(quest);
        Assert.Contains("QuestPanel(Clone)/MainCourse/MEIRI_RowTitle <dfLabel> \"" + Str("CZ_TASK_NAME_0_1") + "\"", shown[1]);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("TollgatePanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[3]);
        Assert.Contains("scene junying", shown[4]);
        Assert.Contains("dengji_box/exp_add <dfLabel> \"+80\"", shown[4]);
        Assert.Contains("RewardShow(Clone)/Reward_odd(Clone)/reward_name1 <dfLabel> \"" + Str("ITEM_DEBRIS_NAME_3073004") + "\\nx2\"", shown[5]);
        Assert.DoesNotContain("Tutorial_Shade", shown[6]);
        role = Stand.Players.Load(state).Accounts["fighter"].Role;
        Assert.Equal(21, role[Prop.mainGuideStep]);
        Assert.True(role.TaskLines[0].IsDone);
        Assert.True(role.Tollgates[2011].IsPassed);
        Assert.Equal(2, role.ItemDebris[3073004]);

        string gap = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nshow\nclick chengmen/chengmen\nwait 1s\nshow\nclick \"SubLevel(Clone)\" 1\n" +
            "wait 2\nclick Fight\nwait 40s\nshow\nclick continue_panel\nwait 4s\nshow", null, state);
        shown = Shown(gap);
        Assert.Contains("MainCityPanel(Clone)/RootPanel <dfPanel>", shown[1]);
        Assert.DoesNotContain("Tutorial_Shade", shown[1]);
        Assert.Contains("SubLevel(Clone)/Labels/TollgateName <dfLabel> \"Army Camp\"", shown[2]);
        Assert.DoesNotContain("Tutorial_Shade", shown[2]);
        Assert.Contains("dengji_box/exp_add <dfLabel> \"+80\"", shown[3]);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_NewFunctionRoot(Clone)/Tutorial_NewGameplay/Tutorial_NewGameplayName <dfLabel> \"dengjilibao\"", shown[4]);
        role = Stand.Players.Load(state).Accounts["fighter"].Role;
        Assert.Equal(22, role[Prop.mainGuideStep]);
        Assert.Equal(13, role[Prop.Level]);
        Assert.Equal(2, role.ItemDebris[3073004]);
        Assert.Equal(gold, role[Prop.goldCoin]);
        Assert.True(role[Prop.silverCoin] > silver);
        foreach (string missing in new[] { "消息缺少字段", "角色字段值不存在" })
            Assert.DoesNotContain(missing, seventh + quest + gap);
    }
}
