extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Def = server::cortegePropertyDef;

// The hero screens from the program's start: a returning player logs in, opens the screen from the main city and
// uses it; the server stand-in answers from the player's state, which the test reads back after the run.
public class HeroJobTests : PlayerRun
{
    const int Guan = 110013028, Zhang = 110013020, Archer = 110022074, Mage = 110021071;
    const int LowExpItem = 1090004, Sword = 2011001, Helmet = 2021001;

    public HeroJobTests() : base("hero")
    {
    }

    // A returning player (level 20, 50000 silver) and what the test gives it: heroes, shards, bag items.
    Stand.Role Player(Action<Stand.Players, Stand.Role> give)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "hero", "pw1234");
        Stand.Role role = players.Accounts["hero"].Role;
        give(players, role);
        players.Save(state);
        return role;
    }

    static Stand.Cortege Hero(Stand.Players players, Stand.Role role, int type, int level = 10)
    {
        return Stand.HeroHandlers.NewCortege(players, role, type, level);
    }

    static void Bag(Stand.Players players, Stand.Role role, int type, long count)
    {
        Stand.ItemHandlers.Give(players, role, type, count);
    }

    // Logs in and clicks a main city button; then the test's own commands.
    static string Run(string state, string button, string then)
    {
        return GameRun.Run(GameRun.Login("hero", "pw1234") + "wait 4s\nclick " + button + "\nwait 1s\n" + then + "\nshow", null, state);
    }

    static string Last(string output)
    {
        return output.Substring(output.LastIndexOf("== shown:"));
    }

    // The shards tab (the hero tab unticked) lists the shards held; composing takes a hero's worth of shards and gives the hero.
    [Fact]
    public void ComposingAHeroFromShardsTakesItsShards()
    {
        Player((p, r) => { r.CortegeDebris[Archer] = 12; r.CortegeDebris[Zhang] = 5; });

        string output = Run(state, "hero", "click PiecePageCheckBox\nwait 2\nshow\nclick HeroLeftBtn\nwait 1s");

        Assert.Contains("PieceListScrollPanel/HeroInfoPanel(Clone)/HeroNameLabel <dfLabel> \"" + Str("CORTEGE_NAME_110022074") + Str("fragment") + "\"", output);
        Assert.Contains("PieceListScrollPanel/HeroInfoPanel(Clone)/HeroPowerLine/HeroPowerLabel <dfLabel> \"12/10\"", output);
        Assert.Contains("root_panel/HeroPageCheckBox <dfCheckbox> [ ]", output);
        Stand.Role role = Saved();
        Assert.Equal(2, role.CortegeDebris[Archer]);
        Assert.Equal(5, role.CortegeDebris[Zhang]);
        Assert.Single(role.Corteges, c => c.TypeId == Archer);
    }

    // A hero's detail shows its level against the player's, its stats, fates and skills.
    [Fact]
    public void TheHeroDetailShowsTheHerosValues()
    {
        Player((p, r) => Hero(p, r, Guan));

        string output = Run(state, "hero", "click HeroIconSprit\nwait 2");

        Assert.Contains("HERO_yingxiongInfoLevel <dfLabel> \"10/20\"", output);
        Assert.Contains("HERO_yingxiongName <dfLabel> \"" + Str("CORTEGE_NAME_110013028") + "\"", output);
        Assert.Contains(Str("cortege_property_111") + ": <span style=\"color: #55c828;\">1885</span>", output);
        Assert.Contains("HERO_yuanfenTitle <dfLabel> \"" + Str("FATE_NAME_3") + "\"", output);
        Assert.Contains("HERO_jinengName1 <dfLabel> \"" + Str("SKILL_NAME_2012") + "\"", output);
    }

    // Exp items fed to a hero level it up; closing sends them, the server takes the items and the silver.
    [Fact]
    public void LevellingAHeroUpTakesTheExpItemsAndSilver()
    {
        Player((p, r) => { Hero(p, r, Guan); Bag(p, r, LowExpItem, 5); });

        string output = Run(state, "hero", "click HeroLeftBtn\nwait 2\nclick lowButton\nwait 2\nclick lowButton\nwait 2\nshow\nclick HERO_qianghuaCloseButton\nwait 1s");

        Assert.Contains("HERO_qianghuaBeforeLevel <dfLabel> \"11/20\"", output);
        Assert.Contains("HERO_qianghuaLowNumber <dfLabel> \"3\"", output);
        Assert.DoesNotContain("HERO_qianghuaRootPanel_fixed", Last(output));
        Stand.Role role = Saved();
        Stand.Cortege hero = role.Corteges.Find(c => c.TypeId == Guan);
        Assert.Equal(11, hero.Level);
        Assert.Equal(2 * 1500 - 2800, hero[Def.curExp]);
        Assert.Equal(50000 - 2800, role[Prop.silverCoin]);
        Assert.Equal(3, role.CountOf(LowExpItem));
    }

    // Advancing a hero takes a duplicate hero and the silver; the success panel shows before and after.
    [Fact]
    public void AdvancingAHeroTakesADuplicateAndSilver()
    {
        Player((p, r) => { Hero(p, r, Guan); Hero(p, r, Guan, 1); });

        string output = Run(state, "hero", "click HeroRightBtn\nwait 2\nclick HERO_jinjieConfirm\nwait 1s");

        Assert.Contains("HERO_jinjieCardNumber <dfLabel> \"1/1\"", output);
        Assert.Contains("hero_jinjie_fixed(Clone)/HeroDetailPanel/success/after <dfLabel> \"+1\"", output);
        Assert.Contains("hero_jinjie_fixed(Clone)/HeroDetailPanel/talent_name <dfLabel> \"" + Str("notavailable") + "\"", output);
        Assert.Contains("hero_jinjie_fixed(Clone)/HeroDetailPanel/num/num1/after <dfLabel> \"1985\"", output);
        Stand.Role role = Saved();
        Stand.Cortege hero = Assert.Single(role.Corteges, c => c.TypeId == Guan);
        Assert.Equal(1, hero.Advance);
        Assert.Equal(50000 - 2000, role[Prop.silverCoin]);
    }

    // Enhancing a hero's talent skill raises its level for the silver of the cost table.
    [Fact]
    public void EnhancingAHerosSkillRaisesItsLevel()
    {
        Player((p, r) => Hero(p, r, Guan));

        string output = Run(state, "hero", "click HeroIconSprit\nwait 2\nclick HERO_jinengShengji1\nwait 2\nclick HERO_shengjiButton\nwait 1s");

        Assert.Contains("HERO_shengjiLv <dfLabel> \"Lv.2/10\"", output);
        Stand.Role role = Saved();
        Assert.Equal(2, role.Corteges.Find(c => c.TypeId == Guan)[Def.talentSkillLevel]);
        Assert.Equal(50000 - 500, role[Prop.silverCoin]);
    }

    // A hero picked for an open lineup place joins the lineup; one picked for a cheer slot cheers, and the picker closes.
    [Fact]
    public void HeroesJoinTheLineupAndACheerSlot()
    {
        Player((p, r) => { Hero(p, r, Guan); Hero(p, r, Archer, 8); });

        string output = Run(state, "zhengrong", "click AddHeroPanel\nwait 2\nclick ChooseBtn\nwait 1s\nshow\n" +
            "click bagua\nwait 2\nclick slot1\nwait 2\nclick ChooseBtn\nwait 1s");

        Assert.Contains("HeroInfoPanel/BaseInfo/name <dfLabel> \"" + Str("CORTEGE_NAME_110013028") + "\"", output);
        Assert.Contains("FateInfoPanel/SlotList/slot1/HeroName <dfLabel> \"" + Str("CORTEGE_NAME_110022074") + "\"", Last(output));
        Assert.Contains("FateInfoPanel/SlotList/slot2/property <dfLabel> \"" + Str("armor") + "\"", Last(output));
        Assert.DoesNotContain("AllCortegeList(Clone)", Last(output));
        Assert.DoesNotContain("WaitForServerBasicPanel", Last(output));
        Stand.Role role = Saved();
        Assert.Equal(2, role.Corteges.Find(c => c.TypeId == Guan)[Def.equipOrder]);
        Assert.Equal(1, role.Corteges.Find(c => c.TypeId == Archer)[Def.cheerOrder]);
    }

    // Auto-equip puts the bag's best free piece for each place on the hero shown (the role's own, order 1: crit rate 5,
    // crit damage 0); auto-enhance then levels them up, the lowest first, while the silver (1000) lasts.
    [Fact]
    public void AutoEquipDressesTheHeroShownAndAutoEnhanceLevelsItUp()
    {
        Player((p, r) => { Bag(p, r, Sword, 1); Bag(p, r, Helmet, 1); Bag(p, r, 1090001, 10); r[Prop.silverCoin] = 1000; });

        string output = Run(state, "zhengrong", "click HeroCell1\nwait 1\nclick AutoEquipButton\nwait 1s\nshow\nclick AutoEnhanceButton\nwait 3s");

        Assert.Contains("HeroInfoPanel/EquipList/Equip1/namebg/Name <dfLabel> \"" + Str("ITEM_NAME_2011001") + "\"", Shown(output)[1]);
        Assert.Contains("HeroInfoPanel/EquipList/Equip2/namebg/Name <dfLabel> \"" + Str("ITEM_NAME_2021001") + "\"", Shown(output)[1]);
        Assert.Contains("PropertyInfo/property1/value <dfLabel> \"5\"", Shown(output)[1]);
        Assert.Contains("PropertyInfo/property2/value <dfLabel> \"0\"", Shown(output)[1]);
        Assert.Contains("UpgradeListPanel/UpgradeConsume/sivler_num <dfLabel> \"800\"", Last(output));
        Stand.Role role = Saved();
        Assert.All(role.Bag.FindAll(i => i.TypeId == Sword || i.TypeId == Helmet), i => Assert.Equal(1, i[server::ItemPropertyDef.equipOrder]));
        Assert.Equal(3, role.Bag.Find(i => i.TypeId == Sword)[server::ItemPropertyDef.level]);
        Assert.Equal(2, role.Bag.Find(i => i.TypeId == Helmet)[server::ItemPropertyDef.level]);
        Assert.Equal(200, role[Prop.silverCoin]);
    }

    // The role's skill tree: a skill levelled up, one put in the attack slot and one in the PvP slot (by drag).
    [Fact]
    public void TheRolesSkillsAreLevelledAndPutInTheirSlots()
    {
        Player((p, r) => { });

        string output = Run(state, "skill", "click TreeSprite1\nwait 2\nclick HERO_shengjiButton\nwait 1s\nclick HERO_shengjiExit\nwait 2\n" +
            "drag TreeSprite1 Slot1\nwait 1s\ncheck Checkbox2\nwait 2\ndrag TreeSprite5 Slot4\nwait 1s");

        Assert.Contains("SkillConfigTreePanel(Clone)/TreeLevelColor1 <dfLabel> \"2\"", Last(output));
        Assert.Contains("SkillConfigTreePanel(Clone)/Slot4/SlotLabel4 <dfLabel> \"" + Str("SKILL_NAME_41102") + "\"", Last(output));
        Stand.Role role = Saved();
        Assert.Equal(2, role.RoleSkills[41101]);
        Assert.Equal(41101, role.Corteges[0][Def.bigAttackSkillId]);
        Assert.Equal(2, role.Corteges[0][Def.bigAttackSkillLevel]);
        Assert.Equal(41102, role.Corteges[0][Def.pvpAutoSkillId]);
        Assert.Equal(50000 - 1000, role[Prop.silverCoin]);
    }

    // The collection book lists the heroes by era (the sanguo tab its own); a completed set's prize is taken once;
    // the equipment tab pages the equipment, the talisman tab the talismans, the ones held in colour.
    [Fact]
    public void ACompletedSetsPrizeIsTakenFromTheCollectionBook()
    {
        Player((p, r) => { Hero(p, r, Guan); Hero(p, r, Zhang, 8); Bag(p, r, Sword, 1); Bag(p, r, 3061001, 1); });

        string output = Run(state, "hero", "click CollectorBtn\nwait 1s\nclick sanguo\nwait 1\nshow\nclick CombineTab\nwait 1s\nclick TuJianShouJiBtn\nwait 1s\nshow\nclick EquipmentTab\nwait 1s\nshow\nclick fabao\nwait 1");

        Assert.Contains("TuJianHeroDesSlotLabel2 <dfLabel> \"" + Str("CORTEGE_NAME_110013020") + "\"", output);
        Assert.Contains("TuJianHeroDesSlotLabel2 <dfLabel> \"" + Str("CORTEGE_NAME_110013001") + "\"", output);
        Assert.Contains("TuJianCombinePicNameLabel <dfLabel> \"" + Str("CORTEGE_NAME_110013028") + "\"", output);
        Assert.DoesNotContain("TuJianShouJiBtn", output.Split("== shown:")[2]);
        string[] shown = output.Split("== shown:");
        Assert.Contains("TuJianEquipment/BottomPanel/PageIndexLabel <dfLabel> \". 1/2 .\"", shown[3]);
        Assert.Contains("TuJianHeroDesSlotLabel2 <dfLabel> \"" + Str("ITEM_NAME_2011001") + "\"", shown[3]);
        Assert.DoesNotContain("TuJianHeroDesSlotPic2 <dfSprite> [gray]", shown[3]);
        Assert.Contains("TuJianHeroDesSlotPic3 <dfSprite> [gray]", shown[3]);
        Assert.Contains("TuJianHeroDesSlotLabel2 <dfLabel> \"" + Str("ITEM_NAME_3061001") + "\"", Last(output));
        Stand.Role role = Saved();
        Assert.Equal(new[] { 1 }, role.TakenCombinePrizes);
        Assert.Equal(50000 + 5000, role[Prop.silverCoin]);
    }

    // The recommended teams show which heroes the player has; a team's bagua lists its fates, the ones its
    // owned heroes make active.
    [Fact]
    public void RecommendedTeamsShowTheirFates()
    {
        Player((p, r) => { Hero(p, r, Guan); Hero(p, r, Zhang, 8); });

        string output = Run(state, "TuiJian", "click bagua\nwait 1s");

        Assert.Contains("PartyCombine(Clone)/HeroIcon3/HeroName <dfLabel> \"" + Str("CORTEGE_NAME_110022074") + "\" [gray]", output);
        Assert.Contains("TuiJianBaGua(Clone)/SlotList/slot1/name <dfLabel> \"" + Str("CORTEGE_NAME_110021071") + "\" [gray]", output);
        Assert.Contains("<span style=\"color:#caa892;\">" + Str("FATE_NAME_3") + ": with " + Str("CORTEGE_NAME_110013020") + ", " + Str("cortege_property_111") + " +<span style=\"color:#69d911;\">150</span></span>", output);
        Assert.Contains("<span style=\"color:#815846;\">" + Str("FATE_NAME_4") + ":", output);
    }

    // The rules and mistakes the hero screens check before anything is sent.

    // A hero's compose button stays off until its shards are all there; nothing is composed.
    [Fact]
    public void TooFewShardsLeaveComposeOff()
    {
        Player((p, r) => r.CortegeDebris[Zhang] = 5);

        string output = Run(state, "hero", "check PiecePageCheckBox on\nwait 2\nclick HeroLeftBtn\nwait 1s");

        Assert.Contains("HeroLeftBtn <dfButton> \"" + Str("compose_name_btn") + "\" [disabled] [gray]", output);
        Assert.Contains("? HeroLeftBtn can't be clicked", output);
        Stand.Role role = Saved();
        Assert.Equal(5, role.CortegeDebris[Zhang]);
        Assert.DoesNotContain(role.Corteges, c => c.TypeId == Zhang);
    }

    // A hero at its quality's last advance level gets the detail screen's hint instead of the advance screen.
    [Fact]
    public void AHeroAtItsLastAdvanceLevelCannotAdvance()
    {
        Player((p, r) => { Stand.Cortege c = Hero(p, r, Guan); c[Def.advanceLevel] = 7; c.Refresh(); });

        string output = Run(state, "hero", "click HeroIconSprit\nwait 2\nclick HERO_jinjieButton\nwait 2");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("reached_max_rank") + "\"", Last(output));
        Assert.DoesNotContain("HERO_jinjieRootPanel_fixed", Last(output));
    }

    // The list's hero slot, redrawn when the detail screen closes, shows one star per advance level.
    [Fact]
    public void AHeroSlotKeepsOneStarPerAdvanceLevel()
    {
        Player((p, r) => { Stand.Cortege c = Hero(p, r, Guan); c[Def.advanceLevel] = 2; c.Refresh(); });

        string output = Run(state, "hero", "click HeroIconSprit\nwait 2\nclick HERO_closeButton\nwait 2");

        Assert.Equal(2, Last(output).Split("HeroStarPanel/HeroStar").Length - 1);
    }

    // A hero below the level an advance needs gets the advance screen's hint, and nothing is sent, though the silver
    // and the duplicate are there.
    [Fact]
    public void AdvancingBelowTheNeededLevelIsRefused()
    {
        Player((p, r) => { Hero(p, r, Guan, 3); Hero(p, r, Guan, 1); });

        string output = Run(state, "hero", "click HeroRightBtn\nwait 1s\nclick HERO_jinjieConfirm\nwait 1s");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + string.Format(Str("not_enough_level_need"), 5) + "\"", Last(output));
        Stand.Role role = Saved();
        Assert.Equal(2, role.Corteges.FindAll(c => c.TypeId == Guan).Count);
        Assert.Equal(50000, role[Prop.silverCoin]);
    }

    // Without exp items the level-up screen says so, and closing it sends nothing.
    [Fact]
    public void LevellingUpWithoutExpItemsIsRefused()
    {
        Player((p, r) => Hero(p, r, Guan));

        string output = Run(state, "hero", "click HeroLeftBtn\nwait 2\nclick lowButton\nwait 2\nshow\nclick HERO_qianghuaCloseButton\nwait 1s");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("not_enough_cortege_upgrade_item") + "\"", output);
        Assert.Contains("HERO_qianghuaBeforeLevel <dfLabel> \"10/20\"", output);
        Stand.Role role = Saved();
        Assert.Equal(10, role.Corteges.Find(c => c.TypeId == Guan).Level);
        Assert.Equal(50000, role[Prop.silverCoin]);
    }

    // Without the silver the advance screen offers to buy silver and sends nothing.
    [Fact]
    public void AdvancingWithoutTheSilverOffersToBuySilver()
    {
        Player((p, r) => { Hero(p, r, Guan); Hero(p, r, Guan, 1); r[Prop.silverCoin] = 100; });

        string output = Run(state, "hero", "click HeroRightBtn\nwait 2\nclick HERO_jinjieConfirm\nwait 1s");

        Assert.Contains("MessageBox(Clone)/CommonPanel/ShowTextCommon <dfLabel> \"" + Str("go_to_buy_sliver") + "\"", Last(output));
        Stand.Role role = Saved();
        Assert.Equal(2, role.Corteges.FindAll(c => c.TypeId == Guan).Count);
        Assert.Equal(100, role[Prop.silverCoin]);
    }

    // A skill's next level needs the hero's advance level (HeroShengJiUIHandle.limitList); short of it, the hint.
    [Fact]
    public void ASkillLevelBeyondTheAdvanceLevelIsRefused()
    {
        Player((p, r) => { Stand.Cortege c = Hero(p, r, Guan); c[Def.talentSkillLevel] = 2; });

        string output = Run(state, "hero", "click HeroIconSprit\nwait 2\nclick HERO_jinengShengji1\nwait 2\nclick HERO_shengjiButton\nwait 1s");

        Assert.Contains("HERO_shengjiRequirement <dfLabel> \"" + string.Format(Str("jinengshengji_tip3"), 1) + "\"", output);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("jinengshengji_tip4") + "\"", Last(output));
        Stand.Role role = Saved();
        Assert.Equal(2, role.Corteges.Find(c => c.TypeId == Guan)[Def.talentSkillLevel]);
        Assert.Equal(50000, role[Prop.silverCoin]);
    }

    // A lineup place or cheer slot the role's level (30) has not opened tells the level it opens at (role_level_config).
    [Fact]
    public void ALockedLineupPlaceTellsItsLevel()
    {
        Player((p, r) => { r[Prop.Level] = 30; r.Corteges[0][Def.level] = 30; });

        string output = Run(state, "zhengrong", "click LineupView(Clone)/HeroListPanel/HeroList/lock\nwait 2\nshow\nclick bagua\nwait 2\nclick slot7\nwait 2");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + string.Format(Str("open_less_level"), 45) + "\"", Shown(output)[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + string.Format(Str("open_less_level"), 50) + "\"", Last(output));
    }

    // A role skill's next level waits for the player level its limits name; short of it, the hint.
    [Fact]
    public void ARoleSkillBeyondThePlayerLevelIsRefused()
    {
        Player((p, r) => r.RoleSkills[41101] = 5);

        string output = Run(state, "skill", "click TreeSprite1\nwait 2\nclick HERO_shengjiButton\nwait 1s");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("jinengshengji_tip2") + "\"", Last(output));
        Stand.Role role = Saved();
        Assert.Equal(5, role.RoleSkills[41101]);
        Assert.Equal(50000, role[Prop.silverCoin]);
    }

    // A set not yet complete offers no prize: its button stays grey and nothing is taken.
    [Fact]
    public void AnIncompleteSetGivesNoPrize()
    {
        Player((p, r) => Hero(p, r, Archer, 8));

        string output = Run(state, "hero", "click CollectorBtn\nwait 1s\nclick CombineTab\nwait 1s\nclick \"CombineSlot(Clone)\" 2\nwait 1\nclick TuJianShouJiBtn\nwait 1s");

        Assert.Contains("TuJianShouJiBtn <dfButton> [gray]", Last(output));
        Stand.Role role = Saved();
        Assert.Empty(role.TakenCombinePrizes);
        Assert.Equal(50000, role[Prop.silverCoin]);
    }

    // The advanced and top teams open at levels 40 and 60; below them their tabs are not offered.
    [Fact]
    public void HigherTeamsWaitForTheirLevels()
    {
        Player((p, r) => { });

        string output = Run(state, "TuiJian", "click advance\nwait 1");

        Assert.DoesNotContain("Tabstrip/advance", output);
        Assert.DoesNotContain("Tabstrip/super", output);
        Assert.Contains("? advance can't be clicked", output);
    }

    // Auto-enhance for a hero wearing nothing, and auto-equip with nothing in the bag that fits, get the server's
    // refusals, shown as their tips.
    [Fact]
    public void AutoEquipWithNothingToWearIsRefused()
    {
        Player((p, r) => { });

        string output = Run(state, "zhengrong", "click HeroCell1\nwait 1\nclick AutoEnhanceButton\nwait 1s\nshow\nclick AutoEquipButton\nwait 1s");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Tip(eMsgRequestType.MsgAutoUpgradeEquipReq, eMsgResponseType.noPrecondition) + "\"", Shown(output)[1]);

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"No equipment in the bag fits this hero.\"", Last(output));
    }

    // The famous generals from the daily list: a visit and a gift raise a hero's loyalty (the gift to level 2), and
    // for 20 gold that loyalty is moved onto another hero.
    [Fact]
    public void VisitsAndGiftsRaiseLoyaltyThatMovesToAnotherHero()
    {
        Player((p, r) => { Hero(p, r, 110013001); Hero(p, r, 110013002); Bag(p, r, 1100007, 2); r.Loyalty[110013001] = new[] { 1, 5 }; });

        string output = GameRun.Run(GameRun.Login("hero", "pw1234") + "wait 4s\nclick richanghuodong\nwait 1s\nclick ItemImage 4\nwait 1s\nshow\nclick MINGJIANG_Visit\nwait 1s\nshow\n" +
            "click MINGJIANG_PresentItem(Clone)\nwait 1s\nshow\nclick MINGJIANG_Transit\nclick MINGJIANG_Transit\nclick LeftCortege\nclick ChooseBtn\nclick RightCortege\nclick ChooseBtn\n" +
            "click Transit\nwait 1s\nshow", null, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("MINGJIANG_ExpNumber <dfLabel> \"5/30\"", shown[1]);
        Assert.Contains("MINGJIANG_ExpNumber <dfLabel> \"15/30\"", shown[2]);
        Assert.Contains("MINGJIANG_VisitCount <dfLabel> \"4\"", shown[2]);
        Assert.Contains("MINGJIANG_CortegePageButton(Clone)/PageName <dfLabel> \"" + Str("sanguo") + "\"", shown[1]);
        Assert.Contains("MINGJIANG_Loyalty <dfLabel> \"Loyalty 2\"", shown[3]);
        Assert.Contains("minjiang_hintfly2(Clone) <dfLabel> \"" + Str("loyalty_level_up") + "\"", shown[3]);
        Assert.Contains("MINGJIANG_ExpNumber <dfLabel> \"15/40\"", shown[3]);
        Assert.Contains("minjiang_hintfly(Clone) <dfLabel> \"" + Str("loyalty_exchange_success") + "\"", shown[4]);
        Stand.Role role = Saved();
        Assert.Equal(new[] { 2, 15 }, role.Loyalty[110013002]);
        Assert.Equal(new[] { 0, 0 }, role.Loyalty[110013001]);
        Assert.Equal(980, role[Prop.goldCoin]);
        Assert.Equal(1, role.CountOf(1100007));
        Assert.Equal(1, role.LoyaltyVisits);
    }

    // Below level 19 the famous generals stay shut with the screen's own hint, though the daily list offers them from 15.
    [Fact]
    public void TheFamousGeneralsWaitForLevel19()
    {
        Player((p, r) => { r[Prop.Level] = 16; r.Corteges[0][server::cortegePropertyDef.level] = 16; Hero(p, r, 110013001); });

        string output = Run(state, "richanghuodong", "click ItemImage 4\nwait 1");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Reach level 19 to open this.\"", Last(output));
        Assert.DoesNotContain("MingjiangView", output);
    }

    // With only the role's own hero, which the screen leaves out, it gives its hint and takes the wait overlay down.
    [Fact]
    public void TheFamousGeneralsWithOnlyTheRolesOwnHeroGiveTheirHint()
    {
        Player((p, r) => { });

        string output = Run(state, "richanghuodong", "click ItemImage 4\nwait 1s");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("no_available_loyalty_cortege") + "\"", Last(output));
        Assert.DoesNotContain(Str("wait_server_tip_default"), Last(output));
        Assert.DoesNotContain("MingjiangView", output);
    }

    // The altar from the daily list: idle heroes put on it are resolved, after the good hero's warning, into spirit coins
    // by their rarity (5: 160, Guan's 11: 40).
    [Fact]
    public void TheAltarResolvesAnIdleHeroIntoSpiritCoins()
    {
        Player((p, r) => { Hero(p, r, 110013001); Hero(p, r, Guan); });

        string output = Run(state, "richanghuodong", "click ItemImage 2\nwait 1s\nclick AddButton\nwait 1\ncheck CheckBox on\nclick CheckBox 2\nshow\nclick LIANHUN_SelectConfirmButton\n" +
            "click ResolveButton\nwait 1\nshow\nclick confirm_Button\nwait 1s");

        string[] shown = output.Split("== shown:");
        Assert.Contains("LIANHUN_SelectPanel(Clone)/LIANHUN_SelectCount <dfLabel> \"2/4\"", shown[1]);
        Assert.Contains("Rich Text Label <dfRichTextLabel> \"Resolve [" + Str("CORTEGE_NAME_110013001") + "] ? Good heroes go for good.\"", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("ghost") + "x200\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(200, role[Prop.spiritCoin]);
        Assert.DoesNotContain(role.Corteges, c => c.TypeId == 110013001 || c.TypeId == Guan);
    }

    // Resolving with nothing on the altar gets the altar's own hint.
    [Fact]
    public void AnEmptyAltarAsksForSomethingFirst()
    {
        Player((p, r) => { });

        string output = Run(state, "richanghuodong", "click ItemImage 2\nwait 1s\nclick ResolveButton\nwait 1");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Put something on the altar first.\"", Last(output));
    }

    // Reverting a level-5 hero on the altar: the preview's refund (an exp item, silver, the hero's card) comes in for the hero.
    [Fact]
    public void RevertingAHeroReturnsItsRefundAndAFreshCard()
    {
        Player((p, r) => Hero(p, r, 110013001, 5));

        string output = Run(state, "richanghuodong", "click ItemImage 2\nwait 1s\nclick RevertTab\nclick AddButton\nwait 1\nclick SelectButton\nclick ResolveButton\nwait 1\nshow\n" +
            "click SureButton\nwait 1s");

        string[] shown = output.Split("== shown:");
        Assert.Contains("RevertPreviewItem(Clone)/Name1 <dfLabel> \"" + Str("ITEM_NAME_1090005") + "x1\"", shown[1]);
        Assert.Contains("RevertPreviewItem(Clone)/Name1 <dfLabel> \"Silverx2600\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel3/Name3 <dfLabel> \"" + Str("CORTEGE_NAME_110013001") + "x1\"", output);
        Stand.Role role = Saved();
        Assert.Equal(52600, role[Prop.silverCoin]);
        Assert.Equal(1, role.CountOf(1090005));
        Assert.Single(role.Corteges, c => c.TypeId == 110013001 && c[server::cortegePropertyDef.level] == 1);
    }

    // Equipment not worn resolves on the altar's second tab, without the warning for a common piece, into spirit coins and silver.
    [Fact]
    public void TheAltarResolvesIdleEquipmentIntoSpiritAndSilver()
    {
        Player((p, r) => Bag(p, r, 2011002, 1));

        string output = Run(state, "richanghuodong", "click ItemImage 2\nwait 1s\nclick EquipTab\nclick AddButton\nwait 1\ncheck CheckBox on\n" +
            "click LIANHUN_SelectConfirmButton\nclick ResolveButton\nwait 1s");

        Assert.Contains("ItemPanel1/Name1 <dfLabel> \"" + Str("ghost") + "x40\"", Last(output));
        Stand.Role role = Saved();
        Assert.Equal(40, role[Prop.spiritCoin]);
        Assert.Equal(58000, role[Prop.silverCoin]);
        Assert.Equal(0, role.CountOf(2011002));
    }

    // Reverting a level-3 piece of equipment, then a level-3 horse: the equipment's upgrade items and half its silver, the horse's exp
    // as half its silver and a horse exp item come back, with a fresh piece and a fresh horse.
    [Fact]
    public void RevertingEquipmentAndAHorseReturnsTheirCosts()
    {
        Player((p, r) =>
        {
            Stand.ItemHandlers.Give(p, r, 2011002, 1)[server::ItemPropertyDef.level] = 3;
            Stand.BagItem h = Stand.ItemHandlers.Give(p, r, 3061002, 1);
            h[server::ItemPropertyDef.level] = 3;
            h[server::ItemPropertyDef.curExp] = 50;
        });
        string revert = "click AddButton\nwait 1\nclick LIANHUN_SingleSelectPanel(Clone)/Tabstrip/{0}\nwait 1\nclick SelectButton\nclick ResolveButton\nwait 1\nshow\nclick RevertPreview(Clone)/SureButton\nwait 1s\n";

        string output = Run(state, "richanghuodong", "click ItemImage 2\nwait 1s\nclick RevertTab\n" + string.Format(revert, "EquipTab") + string.Format(revert, "TalismanTab"));

        string[] shown = output.Split("== shown:");
        Assert.Contains("RevertPreviewItem(Clone)/Name1 <dfLabel> \"" + Str("ITEM_NAME_1090001") + "x2\"", shown[1]);
        Assert.Contains("RevertPreviewItem(Clone)/Name1 <dfLabel> \"Silverx600\"", shown[1]);
        Assert.Contains("RevertPreviewItem(Clone)/Name1 <dfLabel> \"" + Str("ITEM_NAME_3061017") + "x1\"", shown[2]);
        Assert.Contains("RevertPreviewItem(Clone)/Name1 <dfLabel> \"Silverx350\"", shown[2]);
        Stand.Role role = Saved();
        Assert.Equal(50950, role[Prop.silverCoin]);
        Assert.Equal(2, role.CountOf(1090001));
        Assert.Equal(1, role.CountOf(3061017));
        Assert.Single(role.Bag, i => i.TypeId == 2011002 && i[server::ItemPropertyDef.level] <= 1);
        Assert.Single(role.Bag, i => i.TypeId == 3061002 && i[server::ItemPropertyDef.level] <= 1);
    }
}
