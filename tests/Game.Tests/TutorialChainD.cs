extern alias server;

using System.Text.RegularExpressions;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;

public partial class TutorialJobTests
{
    // Steps 22 to the end, each run from the state the last left: the level prize's popup, Goto and the guide's shades take the
    // hall's level 6 gift (step 24); back from the item list, the check-in's popup and shades check in today (step 26). The next
    // login's snatch popup leads to the trial hall's books, where the guide picks the missing shard and the first rival, a lone
    // level 1 hero the beginner's lineup beats (the fight skipped), and the won rob gets the third shard (step 27). At the next
    // login the guide leads to the compose, the book is made and its popup leads to the lineup's book slot, where it is put on;
    // the tavern's popup leads to the second place, sought, recruited for gold and sought again, and back in the main city the
    // statue's shade opens the heroes' ranking and ends the guide.
    static void SegmentD(string state)
    {
        Stand.Role before = Stand.Players.Load(state).Accounts["fighter"].Role;
        string output = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nshow\nclick Tutorial_NewGameplayGoto\nwait 1s\nclick Tutorial_Trigger\n" +
            "wait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\nshow\nclick SureButton\nclick Close\nclick daoju\nwait 5\nclick Close_itemlist_btn\nwait 5\n" +
            "show\nclick Tutorial_NewGameplayGoto\nwait 1s\nclick Tutorial_Trigger\nwait 1s\nclick Tutorial_Trigger\nwait 1s\nshow\n" +
            "click Tutorial_Trigger\nwait 1s\nshow", null, state);
        string[] shown = Shown(output);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"dengjilibao\"", shown[1]);
        Assert.Contains("LIBAO_RowTitle <dfLabel> \"6" + Str("libao_row_title") + "\"", shown[2]);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Silverx1000\"", shown[3]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"daily_check_in\"", shown[4]);
        Assert.Contains("QianDaoYiQianDaoTotalNumberLabel <dfLabel> \"0\"", shown[5]);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[5]);
        Assert.Contains("QianDaoYiQianDaoTotalNumberLabel <dfLabel> \"1\"", shown[6]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Silverx1000\"", shown[6]);
        Stand.Role role = Stand.Players.Load(state).Accounts["fighter"].Role;
        Assert.Equal(26, role[Prop.mainGuideStep]);
        Assert.True(role.LevelGifts.ContainsKey(6));
        Assert.Equal(1, role.CheckinCount);
        Assert.Equal(before[Prop.silverCoin] + 2000, role[Prop.silverCoin]);
        Assert.Equal(2, role.ItemDebris[3073004]);

        string snatch = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nshow\nclick Tutorial_NewGameplayGoto\nwait 1s\nclick Tutorial_Trigger\n" +
            "wait 2s\nshow\nclick Tutorial_Trigger\nwait 1s\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 1s\nshow\n" +
            "click Tutorial_Trigger\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 6s\nclick Skip\nwait 3s\nshow", null, state);
        shown = Shown(snatch);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"duobaoqibing\"", shown[1]);
        Assert.Contains("ActivityView(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("SelectPanel/SelectNameLabel <dfLabel> \"" + Str("ITEM_NAME_3073004") + "\"", shown[3]);
        Assert.Contains("SelectPanel/HaveCountLabel <dfLabel> \"2/3\"", shown[3]);
        Assert.Contains("DuoBao_View(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"duobao_tutorial_select_item\"", shown[3]);
        Assert.Contains("DuoBao_View(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"duobao_tutorial_select_opponent\"", shown[4]);
        Assert.Contains("enemy_info/lvnum <dfLabel> \"1\"", shown[5]);
        Assert.Contains("DuoBao_View(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[5]);
        Assert.Contains("Reward/Reward_1/Reward_name <dfLabel> \"" + string.Format(Str("getItemName"), Str("ITEM_DEBRIS_NAME_3073004")) + "\"", shown[6]);
        Assert.Contains("Player_right/lv_value <dfLabel> \"1\"", shown[6]);
        Stand.Role robbed = Stand.Players.Load(state).Accounts["fighter"].Role;
        Assert.Equal(27, robbed[Prop.mainGuideStep]);
        Assert.Equal(3, robbed.ItemDebris[3073004]);
        Assert.Equal(role[Prop.energy] - 2, robbed[Prop.energy]);
        Assert.Equal(0, robbed.DuobaoGuided);

        string last = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nshow\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\n" +
            "click Tutorial_Trigger\nwait 3s\nshow\nclick Tutorial_Trigger\nwait 1s\nshow\nclick \"hecheng_result(Clone)/bkg\"\nwait 1s\nshow\n" +
            "click Tutorial_NewGameplayGoto\nwait 5s\nclick Tutorial_Trigger\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\nshow\n" +
            "click CloseBtn\nwait 2s\nshow\nclick Tutorial_NewGameplayGoto\nwait 1s\nclick Tutorial_Trigger\n" +
            "wait 3s\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 3s\nshow\nclick Tutorial_Trigger\nwait 8s\nshow\nclick Confirm\n" +
            "wait 1s\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Close\nwait 3s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow", null, state);
        shown = Shown(last);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[1]);
        Assert.Contains("BeSelectedPanel2(Clone)/HaveCountLabel <dfLabel> \"3/3\"", shown[2]);
        Assert.Contains("DuoBao_View(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"compose_tutorial\"", shown[2]);
        Assert.Contains("hecheng_result(Clone)/debris_name <dfLabel> \"" + Str("ITEM_NAME_3073004") + "\"", shown[3]);
        Assert.Contains("Tutorial_NewGameplay/Title <dfLabel> \"get_new_equipment\"", shown[4]);
        Assert.Contains("AllEquipList(Clone)/MainPanel/EquipList/EquipSlot(Clone)/Name <dfLabel> \"" + Str("ITEM_NAME_3073004") + "\"", shown[5]);
        Assert.Contains("UI Root/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[5]);
        Assert.Contains("EquipList/Equip7/namebg/Name <dfLabel> \"" + Str("ITEM_NAME_3073004") + "\"", shown[6]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"xinzhaoxianwei\"", shown[7]);
        Assert.Contains("Bottom/RecruitBtn <dfButton> \"jiuguan_zhaomu\"", shown[8]);
        Assert.Contains("JiuGuanView(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[8]);
        int price = int.Parse(Regex.Match(shown[8], "Bottom/RecruitBtn/CostBkg/Num <dfLabel> \"x(\\d+)\"").Groups[1].Value);
        string recruited = Regex.Match(shown[9], "RecruitedPanel\\(Clone\\)/UI/HeroInfo/Info1/Name <dfLabel> \"([^\"]+)\"").Groups[1].Value;
        string sought = Regex.Match(shown[10], "Slot2/InfoRoot/Info/Icon/Name <dfLabel> \"([^\"]+)\"").Groups[1].Value;
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[11]);
        Assert.Contains("HeroRanking(Clone)/RootPanel/MyRanking <dfLabel>", shown[12]);
        Stand.Role done = Stand.Players.Load(state).Accounts["fighter"].Role;
        Assert.Equal(Stand.TutorialHandlers.Done, done[Prop.mainGuideStep]);
        Assert.False(done.ItemDebris.ContainsKey(3073004));
        Assert.Equal(1, done.Bag.Find(i => i.TypeId == 3073004)[server::ItemPropertyDef.equipOrder]);
        Assert.Equal(robbed.Corteges.Count + 1, done.Corteges.Count);
        Assert.Equal(recruited, Str("CORTEGE_NAME_" + done.Corteges[done.Corteges.Count - 1][Hero.typeId]));
        Assert.Equal(robbed[Prop.goldCoin] - price, done[Prop.goldCoin]);
        Assert.Equal(sought, Str("CORTEGE_NAME_" + done.RecruitSlots[1].CortegeTypeId));
    }
}
