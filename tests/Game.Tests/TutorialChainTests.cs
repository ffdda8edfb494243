extern alias server;

using System.Text.RegularExpressions;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;
using Item = server::ItemPropertyDef;

// The intro and the tutorial from a fresh account to the guide's end: a class of its own, so that its long chain of runs goes on beside
// the other tutorial tests.
public class TutorialChainTests : PlayerRun
{
    // The intro and the tutorial for a fresh account, each run from the state the last left: the intro's last line leads into the scripted
    // first fight; its timed line pauses the fight until read, and the won fight ends the intro step and goes to the main city,
    // the new role at full stamina and energy. At the next login the guide dims the city, tells its story and points at the city
    // gate; its shades lead to the first tollgate and its Fight, whose skill tip pauses it; the won fight ends the battle step
    // and brings the hero the lineup step's story promises; its new-function popup's Goto leads to the lineup, where he is put
    // in; closing the lineup leads on to the second battle's city gate, the header showing the lineup's fight capacity. The next
    // login's pointers lead to the second battle (its first wave's end tapped on to the next), whose win and level-up lead back
    // to the tollgate screen's third battle, whose camera tip a tap ends; its win leads on to the fourth battle's stage pointer,
    // and at the next login the pointers lead to the fourth battle, whose win brings the hero upgrade step's story. Segments A
    // to D play on from there to the guide's end, each run from the state the last left (SegmentA-D below).
    [Fact]
    public void ANewAccountPlaysTheIntroAndTheWholeGuide()
    {
        string output = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\ntype CREATEROLE_TextBox Fighter\nclick CREATEROLE_Enter\nwait 3s\n" +
            "click \"StoryPanel(Clone)\"\nclick \"StoryPanel(Clone)\"\nwait 4s\nclick \"StoryPanel(Clone)\"\nwait 20s\nshow\n" +
            "click \"StoryPanel(Clone)\"\nwait 8s\nshow", null, state);
        string[] shown = Shown(output);
        Assert.Contains("FightUI(Clone)/StoryPanel/StoryPanel(Clone)/ContentPanel/Content <dfLabel> \"Hold the line!\"", shown[1]);
        Assert.Contains("scene MainCity", shown[2]);
        Stand.Role role = Saved("fighter");
        Assert.Equal(2, role[Prop.mainGuideStep]);
        Assert.Equal(150, role[Prop.strength]);
        Assert.Equal(30, role[Prop.energy]);

        string battle = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 11s\nclick \"StoryPanel(Clone)\"\nclick \"StoryPanel(Clone)\"\nwait 1\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 30s\n" + Repeat("click Tutorial_Trigger\nwait 2s\n", 8) +
            "wait 40s\n" + Repeat("click continue_panel\nwait 3s\n", 15) + "show\nclick \"StoryPanel(Clone)\"\nwait 1s\nshow\nclick Tutorial_NewGameplayGoto\nwait 1s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow", null, state);

        shown = Shown(battle);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("set_off_and_battle") + "\"", shown[1]);
        Assert.Contains("TollgatePanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("ContentPanel/Content <dfLabel> \"A new hero answered your call. Put him in your lineup.\"", shown[3]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"" + Str("activity_name_18") + "\"", shown[4]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("first_cortege_inline_tutorial") + "\"", shown[5]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("add_lineup_tutorial") + "\"", shown[6]);
        Assert.Contains("AllCortegeList(Clone)/MainPanel/TabContainer/all/CortegeSlot(Clone)/HeroNameLabel <dfLabel> \"" + Str("CORTEGE_NAME_110013028") + "\"", shown[7]);
        Assert.Contains("HeroList/HeroCell2/HeroIcon/levelbg/Label <dfLabel> \"1\"", shown[8]);
        Assert.Contains("UI Root/FightPower(Clone) <dfPanel>", shown[8]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("second_battle_tutorial") + "\"", shown[9]);
        role = Saved("fighter");
        Assert.Equal(4, role[Prop.mainGuideStep]);
        Assert.True(role.Tollgates[1011].IsPassed);
        Assert.Equal(2, role.Corteges.Find(c => c[Hero.typeId] == 110013028)[Hero.equipOrder]);
        Assert.Equal(role.Corteges[0][Hero.fightCapacity] + role.Corteges[1][Hero.fightCapacity], role[Prop.teamFightCapacity]);
        Assert.Contains("player_property(Clone)/fight_cap_value <dfLabel> \"" + role[Prop.teamFightCapacity] + "\"", shown[9]);
        Assert.Equal(11, role[Prop.mainGuidPoint]);
        Assert.Equal(4, role[Prop.subGuidPoint]);
        foreach (string missing in new[] { "消息缺少字段", "角色字段值不存在" })
            Assert.DoesNotContain(missing, output + battle);

        string battles = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\n" +
            "click Tutorial_Trigger\nwait 40s\nclick \"FightUI(Clone)/RootPanel\"\nwait 40s\nshow\nclick continue_panel\nwait 3s\nclick ContinuePanel\nwait 3s\nshow\n" +
            "click Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 10s\n" + Repeat("click \"FightUI(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger\"\nwait 2s\n", 10) +
            "wait 30s\nshow\nclick continue_panel\nwait 3s\nclick ContinuePanel\nwait 3s\nshow", null, state);
        shown = Shown(battles);
        Assert.Contains("dengji_box/exp_add <dfLabel> \"+120\"", shown[1]);
        Assert.Contains("TollgatePanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("dengji_box/exp_add <dfLabel> \"+200\"", shown[3]);
        Assert.Contains("TollgatePanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[4]);
        role = Saved("fighter");
        Assert.Equal(6, role[Prop.mainGuideStep]);
        Assert.Equal(3, role[Prop.Level]);
        Assert.True(role.Tollgates[1031].IsPassed);

        string fourth = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\n" +
            "click Tutorial_Trigger\nwait 45s\nshow\nclick continue_panel\nwait 3s\nclick ContinuePanel\nwait 4s\nshow", null, state);
        shown = Shown(fourth);
        Assert.Contains("dengji_box/exp_add <dfLabel> \"+300\"", shown[1]);
        Assert.Contains("ContentPanel/Content <dfLabel> \"Your hero can grow stronger still. Train him.\"", fourth);
        role = Saved("fighter");
        Assert.Equal(7, role[Prop.mainGuideStep]);
        Assert.Equal(4, role[Prop.Level]);
        Assert.True(role.Tollgates[1041].IsPassed);

        SegmentA(state);
        SegmentB(state);
        SegmentC(state);
        SegmentD(state);
    }

    static string Repeat(string command, int times)
    {
        return string.Concat(System.Linq.Enumerable.Repeat(command, times));
    }

    // Steps 7 to 11 from the state the chain leaves at step 7's story (level 4, map 1's first four stages won, the fourth's
    // silver and advance tokens): the story's popup leads by the pointers through the lineup and the hero screen to the
    // advance; step 8's new skill goes to the skill face (by its arrow) and into its slot, step 9 levels it up (the level 4
    // its second level asks); step 10's pointers lead out of the hero screen and the lineup, through the city gate to map 1's
    // fifth stage, whose auto-fight tip a tap ends; the won fight (1x) brings level 6, the sword and stones of the stage's
    // first win, and back in the main city the equipment step's story.
    static void SegmentA(string state)
    {
        string output = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nclick \"StoryPanel(Clone)\"\nwait 1s\nclick Tutorial_NewGameplayGoto\n" +
            "wait 1s\nshow\nclick Tutorial_Trigger\nwait 2s\nshow\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 1s\nshow\n" +
            "click Tutorial_Trigger\nwait 3s\nshow\nclick close\nwait 1s\nshow\nclick \"Tutorial_NewSkillRoot(Clone)\"\nwait 1s\nshow\n" +
            "click HERO_rightRotate\nwait 1s\nclick Tutorial_Trigger\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\nshow\n" +
            "click Tutorial_Trigger\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\nshow\n" +
            Repeat("click Tutorial_Trigger\nwait 2s\n", 4) + "show\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\nwait 2s\nclick Tutorial_Trigger\n" +
            "wait 30s\nshow\nclick Tutorial_Trigger\nwait 40s\nshow\nclick continue_panel\nwait 3s\nclick ContinuePanel\nwait 3s\nshow\nclick continue_panel\nwait 4s\nshow", null, state);

        string[] shown = Shown(output);
        string skill = Str("SKILL_NAME_41303");
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[1]);
        Assert.DoesNotContain("Tutorial_NewGameplayName", shown[1]);
        Assert.Contains("LineupView(Clone)/HeroListPanel/HeroList/HeroCell1/HeroIcon/levelbg/Label <dfLabel> \"4\"", shown[2]);
        Assert.Contains("UI Root/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("HERO_jinjieToken/HERO_jinjieTokenNumber <dfLabel> \"10/10\"", shown[3]);
        Assert.Contains("HERO_jinjieMainPanel/HERO_jinjieYinliangLabel <dfLabel> \"3000\"", shown[3]);
        Assert.Contains("hero_jinjie_fixed(Clone)/HeroDetailPanel/success/after <dfLabel> \"+1\"", shown[4]);
        Assert.DoesNotContain("Tutorial_Shade", shown[4]);
        Assert.Contains("Tutorial_NewSkillRoot(Clone)/Tutorial_NewSkill/Tutorial_NewSkillName <dfLabel> \"" + skill + "\"", shown[5]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("slide_tutorial") + "\"", shown[6]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("drag_tutorial") + "\"", shown[7]);
        Assert.Contains("SkillConfigTreePanel(Clone)/Slot3/SlotLabel3 <dfLabel> \"" + skill + "\"", shown[8]);
        Assert.Contains("HERO_shengjiRootPanel(Clone)/HERO_shengjiLv <dfLabel> \"Lv.1/10\"", shown[9]);
        Assert.Contains("HERO_shengjiRootPanel(Clone)/HERO_shengjiLv <dfLabel> \"Lv.2/10\"", shown[10]);
        Assert.Contains("UI Root/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[10]);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[11]);
        Assert.Contains("scene changcheng", shown[12]);
        Assert.Contains("FightUI(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("autofight_tutorial") + "\"", shown[12]);
        Assert.Contains("dengji_box/exp_add <dfLabel> \"+900\"", shown[13]);
        Assert.Contains("Reward_odd(Clone)/reward_name1 <dfLabel> \"" + Str("ITEM_NAME_2011001") + "\\nx1\"", shown[14]);
        Assert.Contains("ContentPanel/Content <dfLabel> \"Good arms win battles. Strengthen your weapon.\"", shown[15]);
        Stand.Role role = Stand.Players.Load(state).Accounts["fighter"].Role;
        Assert.Equal(11, role[Prop.mainGuideStep]);
        Assert.Equal(6, role[Prop.Level]);
        Assert.True(role.Tollgates[1051].IsPassed);
        Assert.Equal(1, role.Corteges[0].Advance);
        Assert.Equal(0, role.CountOf(1090003));
        Assert.Equal(41303, role.Corteges[0][Hero.bigAllSkillId]);
        Assert.Equal(2, role.Corteges[0][Hero.bigAllSkillLevel]);
        Assert.Equal(2, role.RoleSkills[41303]);
        Assert.Equal(1000, role[Prop.silverCoin]);
        Assert.Equal(1, role.CountOf(2011001));
        Assert.Equal(10, role.CountOf(1090001));
        Assert.Equal(17, role[Prop.mainGuidPoint]);
        Assert.Equal(3, role[Prop.subGuidPoint]);
    }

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
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"" + Str("equipment_qianghua") + "\"", shown[2]);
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
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"" + Str("yingxiongzhaomu") + "\"", shown[2]);
        Assert.Contains("JiuGuanView(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("first_cortege_draw_tutorial") + "\"", shown[3]);
        string hero = Regex.Match(shown[4], "Slot1/InfoRoot/Info/Icon/Name <dfLabel> \"([^\"]+)\"").Groups[1].Value;
        int price = int.Parse(Regex.Match(shown[4], "RecruitBtn/CostBkg/Num <dfLabel> \"x(\\d+)\"").Groups[1].Value);
        Assert.Contains("JiuGuanView(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("first_cortege_recruit_tutorial") + "\"", shown[4]);
        Assert.Contains("RecruitedPanel(Clone)/UI/HeroInfo/Info1/Name <dfLabel> \"" + hero + "\"", shown[5]);
        Assert.Contains("JiuGuanView(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[6]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"" + (gold - price) + "\"", shown[6]);
        string second = Regex.Match(shown[7], "Slot1/InfoRoot/Info/Icon/Name <dfLabel> \"([^\"]+)\"").Groups[1].Value;
        Assert.Contains("JiuGuanView(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("tutorial_tip1") + "\"", shown[7]);
        Assert.Contains("MainCityPanel(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("second_cortege_inline_tutorial") + "\"", shown[8]);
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

    // The tutorial from step 18 (map 1's first six stages won): the pointers lead from the city gate to map 1's last stage, won at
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
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"" + Str("activity_name_17") + "\"", shown[6]);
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
        Assert.Contains("MainCityPanel(Clone)/Tutorial_NewFunctionRoot(Clone)/Tutorial_NewGameplay/Tutorial_NewGameplayName <dfLabel> \"" + Str("dengjilibao") + "\"", shown[4]);
        Assert.Contains("Tutorial_NewFunctionRoot(Clone)/Tutorial_NewGameplay/Title <dfLabel> \"" + Str("new_function_open") + "\"", shown[4]);
        role = Stand.Players.Load(state).Accounts["fighter"].Role;
        Assert.Equal(22, role[Prop.mainGuideStep]);
        Assert.Equal(13, role[Prop.Level]);
        Assert.Equal(2, role.ItemDebris[3073004]);
        Assert.Equal(gold, role[Prop.goldCoin]);
        Assert.True(role[Prop.silverCoin] > silver);
        foreach (string missing in new[] { "消息缺少字段", "角色字段值不存在" })
            Assert.DoesNotContain(missing, seventh + quest + gap);
    }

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
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"" + Str("dengjilibao") + "\"", shown[1]);
        Assert.Contains("LIBAO_RowTitle <dfLabel> \"6" + Str("libao_row_title") + "\"", shown[2]);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Silverx1000\"", shown[3]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"" + Str("daily_check_in") + "\"", shown[4]);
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
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"" + Str("duobaoqibing") + "\"", shown[1]);
        Assert.Contains("ActivityView(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[2]);
        Assert.Contains("SelectPanel/SelectNameLabel <dfLabel> \"" + Str("ITEM_NAME_3073004") + "\"", shown[3]);
        Assert.Contains("SelectPanel/HaveCountLabel <dfLabel> \"2/3\"", shown[3]);
        Assert.Contains("DuoBao_View(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("duobao_tutorial_select_item") + "\"", shown[3]);
        Assert.Contains("DuoBao_View(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("duobao_tutorial_select_opponent") + "\"", shown[4]);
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
        Assert.Contains("DuoBao_View(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("compose_tutorial") + "\"", shown[2]);
        Assert.Contains("hecheng_result(Clone)/debris_name <dfLabel> \"" + Str("ITEM_NAME_3073004") + "\"", shown[3]);
        Assert.Contains("Tutorial_NewGameplay/Title <dfLabel> \"" + Str("get_new_equipment") + "\"", shown[4]);
        Assert.Contains("AllEquipList(Clone)/MainPanel/EquipList/EquipSlot(Clone)/Name <dfLabel> \"" + Str("ITEM_NAME_3073004") + "\"", shown[5]);
        Assert.Contains("UI Root/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[5]);
        Assert.Contains("EquipList/Equip7/namebg/Name <dfLabel> \"" + Str("ITEM_NAME_3073004") + "\"", shown[6]);
        Assert.Contains("Tutorial_NewGameplayName <dfLabel> \"" + Str("xinzhaoxianwei") + "\"", shown[7]);
        Assert.Contains("Bottom/RecruitBtn <dfButton> \"" + Str("jiuguan_zhaomu") + "\"", shown[8]);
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
