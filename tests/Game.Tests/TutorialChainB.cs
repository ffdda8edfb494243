extern alias server;

using System.Text.RegularExpressions;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;
using Item = server::ItemPropertyDef;

public partial class TutorialJobTests
{
    // Steps 11 to 17 in two runs, each from the state the last left: step 11's story and popup lead to the lineup, whose pointers
    // put on the sword of map 1's fifth stage and auto-upgrade it as far as the silver goes; the pointers lead on to map 1's sixth
    // stage, whose win (at 1x) brings level 12 and its first-clear prize, and back in the main city the tavern's story. The next
    // login's pointers seek a hero in the tavern, recruit him for gold and seek another; the lineup puts him in its third place and
    // his enhancement takes one small upgrade item; closing it shows step 18's pointer.
    static void SegmentB(string state)
    {
        Stand.Role before = Stand.Players.Load(state).Accounts["fighter"].Role;
        string output = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nshow\nclick \"StoryPanel(Clone)\"\nwait 1s\nshow\n" +
            "click Tutorial_NewGameplayGoto\nwait 1s\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 50s\nshow\nclick continue_panel\nwait 3s\nshow\n" +
            "click ContinuePanel\nwait 3s\nshow\nclick continue_panel\nwait 3s\nshow", null, state);

        string[] shown = Shown(output);
        Stand.Role role = Stand.Players.Load(state).Accounts["fighter"].Role;
        Stand.BagItem sword = role.Bag.Find(i => i.TypeId == 2011001);
        long level = sword[Item.level];
        Assert.Contains("ContentPanel/Content <dfLabel> \"Good arms win battles. Strengthen your weapon.\"", shown[1]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"equipment_qianghua\"", shown[2]);
        Assert.Contains("LineupView(Clone)/HeroInfoPanel/EquipList/Equip1/namebg/Name <dfLabel> \"" + Str("ITEM_NAME_2011001") + "\"", shown[3]);
        // Each level costs a stone and 200 silver more than the last (equip_upgrade_base_cost rarity 3) and adds 10 attack.
        Assert.Contains("EquipUpgradePanel/AttrPanel/attr0/CurValue <dfLabel> \"" + (100 + 10 * (level - 1)) + "\"", shown[4]);
        Assert.Contains("EquipUpgradePanel/consume/CurCopper <dfLabel> \"1/" + role.CountOf(1090001) + "\"", shown[4]);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[5]);
        Assert.DoesNotContain("LineupView(Clone)", shown[5]);
        Assert.Contains("scene qiuling", shown[6]);
        Assert.Contains("dengji_box/exp_add <dfLabel> \"+5100\"", shown[6]);
        Assert.Contains("PlayerLevelUp(Clone)/LevelUpBox/player_level/Right_lv_value <dfLabel> \"12\"", shown[7]);
        Assert.Contains("RewardShow(Clone)/Reward_odd(Clone)/reward_name1 <dfLabel> \"Goldx200\"", shown[8]);
        Assert.Contains("scene MainCity", shown[9]);
        Assert.Contains("ContentPanel/Content <dfLabel> \"Heroes gather at the tavern. Seek one out.\"", shown[9]);
        Assert.Contains("player_property(Clone)/level <dfLabel> \"12\"", shown[9]);
        Assert.Equal(13, role[Prop.mainGuideStep]);
        Assert.Equal(12, role[Prop.Level]);
        Assert.True(level > 1);
        Assert.Equal(1, sword[Item.equipOrder]);
        Assert.Equal(10 - (level - 1), role.CountOf(1090001));
        Assert.Equal(before[Prop.silverCoin] - 100 * level * (level - 1) + 1200, role[Prop.silverCoin]);
        Assert.True(role.Tollgates[1061].IsPassed);
        Assert.Equal(2, role.CountOf(1090004));
        Assert.Equal(before[Prop.goldCoin] + 200, role[Prop.goldCoin]);

        long gold = role[Prop.goldCoin];
        string tavern = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nshow\nclick \"StoryPanel(Clone)\"\nwait 1s\nshow\n" +
            "click Tutorial_NewGameplayGoto\nwait 1s\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nclick Screen\nshow\nclick Confirm\nwait 1\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\n" +
            "click Tutorial_Trigger\nwait 1\nclick Tutorial_Trigger\nwait 1\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\n" +
            "click Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow", null, state);

        shown = Shown(tavern);
        Assert.Contains("ContentPanel/Content <dfLabel> \"Heroes gather at the tavern. Seek one out.\"", shown[1]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"yingxiongzhaomu\"", shown[2]);
        Assert.Contains("JiuGuanView(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"first_cortege_draw_tutorial\"", shown[3]);
        string hero = Regex.Match(shown[4], "Slot1/InfoRoot/Info/Icon/Name <dfLabel> \"([^\"]+)\"").Groups[1].Value;
        int price = int.Parse(Regex.Match(shown[4], "RecruitBtn/CostBkg/Num <dfLabel> \"x(\\d+)\"").Groups[1].Value);
        Assert.Contains("JiuGuanView(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"first_cortege_recruit_tutorial\"", shown[4]);
        Assert.Contains("RecruitedPanel(Clone)/UI/HeroInfo/Info1/Name <dfLabel> \"" + hero + "\"", shown[5]);
        Assert.Contains("JiuGuanView(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[6]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"" + (gold - price) + "\"", shown[6]);
        string second = Regex.Match(shown[7], "Slot1/InfoRoot/Info/Icon/Name <dfLabel> \"([^\"]+)\"").Groups[1].Value;
        Assert.Contains("JiuGuanView(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"tutorial_tip1\"", shown[7]);
        Assert.Contains("MainCityPanel(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"second_cortege_inline_tutorial\"", shown[8]);
        Assert.Contains("AllCortegeList(Clone)/MainPanel/TabContainer/all/CortegeSlot(Clone)/HeroNameLabel <dfLabel> \"" + hero + "\"", shown[9]);
        Assert.Contains("HeroList/HeroCell3/HeroIcon/levelbg/Label <dfLabel> \"1\"", shown[10]);
        Assert.Contains("HeroInfoPanel/BaseInfo/name <dfLabel> \"" + hero + "\"", shown[10]);
        Assert.Contains("HERO_qianghuaInfoName <dfLabel> \"" + hero + "\"", shown[11]);
        Assert.Contains("HERO_qianghuaBeforeLevel <dfLabel> \"1/12\"", shown[11]);
        Assert.Contains("HERO_qianghuaLowNumber <dfLabel> \"2\"", shown[11]);
        Assert.Contains("HERO_qianghuaBeforeLevel <dfLabel> \"2/12\"", shown[12]);
        Assert.DoesNotContain("HERO_qianghuaRootPanel_fixed", shown[13]);
        Assert.Contains("UI Root/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[13]);
        role = Stand.Players.Load(state).Accounts["fighter"].Role;
        Assert.Equal(18, role[Prop.mainGuideStep]);
        Assert.Equal(gold - price, role[Prop.goldCoin]);
        Stand.Cortege recruited = role.Corteges.Find(c => c[Hero.equipOrder] == 3);
        Assert.Equal(hero, Str("CORTEGE_NAME_" + recruited[Hero.typeId]));
        Assert.Equal(2, recruited.Level);
        Assert.Equal(1, role.CountOf(1090004));
        Assert.Equal(second, Str("CORTEGE_NAME_" + role.RecruitSlots[0].CortegeTypeId));
        Assert.Equal(2, role.RecruitPickCount);
        Assert.Equal(27, role[Prop.mainGuidPoint]);
        Assert.Equal(3, role[Prop.subGuidPoint]);
    }
}
