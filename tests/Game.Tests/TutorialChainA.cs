extern alias server;

using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Hero = server::cortegePropertyDef;

public partial class TutorialJobTests
{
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
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"slide_tutorial\"", shown[6]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"drag_tutorial\"", shown[7]);
        Assert.Contains("SkillConfigTreePanel(Clone)/Slot3/SlotLabel3 <dfLabel> \"" + skill + "\"", shown[8]);
        Assert.Contains("HERO_shengjiRootPanel(Clone)/HERO_shengjiLv <dfLabel> \"Lv.1/10\"", shown[9]);
        Assert.Contains("HERO_shengjiRootPanel(Clone)/HERO_shengjiLv <dfLabel> \"Lv.2/10\"", shown[10]);
        Assert.Contains("UI Root/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[10]);
        Assert.Contains("MainCityPanel(Clone)/Tutorial_Shade(Clone)/Tutorial_Trigger <dfButton>", shown[11]);
        Assert.Contains("scene changcheng", shown[12]);
        Assert.Contains("FightUI(Clone)/TutorialDialog(Clone)/Dialog <dfLabel> \"autofight_tutorial\"", shown[12]);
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
}
