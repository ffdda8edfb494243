extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using ItemProp = server::ItemPropertyDef;

// From the program's start: log in as a returning player whose bag the server state holds, open the
// screens from the main UI, click as a player does; then what the server keeps.
public class ItemJobTests : PlayerRun
{
    const string Account = "keeper", Password = "pw1234";

    public ItemJobTests() : base(Account)
    {
    }

    // A returning player at this level holding these items (type id, count pairs).
    Stand.Role Player(int level, params int[] items)
    {
        return Player(level, 50000, items);
    }

    Stand.Role Player(int level, long silver, params int[] items)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, Account, Password, level: level, silver: silver);
        Stand.Role r = players.Accounts[Account].Role;
        r[Prop.showType] = Stand.Players.MainHeroType(1);
        for (int i = 0; i < items.Length; i += 2)
            Stand.ItemHandlers.Give(players, r, items[i], items[i + 1]);
        players.Save(state);
        return r;
    }

    // Sets an item's level (and what follows from it) in the state file.
    void SetLevel(int typeId, int level)
    {
        Stand.Players players = Stand.Players.Load(state);
        Stand.BagItem item = players.Accounts[Account].Role.Bag.Find(i => i.TypeId == typeId);
        item[ItemProp.level] = level;
        Stand.ItemHandlers.Restat(item);
        players.Save(state);
    }

    static Stand.BagItem Item(Stand.Role r, int typeId)
    {
        return r.Bag.Find(i => i.TypeId == typeId);
    }

    // The equipment list shows the bag's equipment by slot and opens an item's detail (whose refine tab is
    // locked below level 50: the code's own hint); in the lineup the worn weapon is swapped for the one in the bag.
    [Fact]
    public void EquipmentListDetailAndSwap()
    {
        Player(20, 2011001, 1, 2011002, 1, 2021001, 1);
        Stand.Players players = Stand.Players.Load(state);
        Item(players.Accounts[Account].Role, 2011001)[ItemProp.equipOrder] = 1;
        players.Save(state);

        string[] shown = Shown(Play("click zhuangbei\nwait 5\nshow\nclick Armet\nwait 5\nclick InfoPic\nwait 5\nclick TabList/RefineBtn\n" +
            "wait 2\nshow\nclick CloseBtn\nclick Close_itemlist_btn\nwait 2\nclick zhengrong\nwait 1s\nclick HeroCell1\nwait 5\nclick Equip1\n" +
            "wait 5\nclick ReplaceBtn\nwait 5\nshow\nclick ChooseBtn\nwait 1s\nshow"));

        Assert.Contains("WeaponPage/EquipSlot(Clone)/Name <dfLabel> \"" + Str("ITEM_NAME_2011001") + "\"", shown[1]);
        Assert.Contains("WeaponPage/EquipSlot(Clone)/Equiped <dfSprite>", shown[1]);
        Assert.Contains("WeaponPage/EquipSlot(Clone)/Name <dfLabel> \"" + Str("ITEM_NAME_2011002") + "\"", shown[1]);
        Assert.Contains("root_panel/BGNumber <dfLabel> \"2/150\"", shown[1]);
        Assert.Contains("BasicInfo/name <dfLabel> \"" + Str("ITEM_NAME_2021001") + "\"", shown[2]);
        Assert.Contains("AttrPanel/attr1/base <dfLabel> \"300\"", shown[2]);
        Assert.Contains("AttrPanel/attr2/base <dfLabel> \"50\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("IntensifyTip") + "\"", shown[2]);
        Assert.Contains("BasicInfo/OwnerDesc <dfLabel> \"(" + Str("zhuangbeiyu") + "Returner)\"", shown[3]);
        Assert.Contains("AllEquipList(Clone)/MainPanel/EquipList/EquipSlot(Clone)/Name <dfLabel> \"" + Str("ITEM_NAME_2011002") + "\"", shown[3]);
        Assert.Contains("EquipList/Equip1/namebg/Name <dfLabel> \"" + Str("ITEM_NAME_2011002") + "\"", shown[4]);
        Assert.DoesNotContain("AllEquipList(Clone)", shown[4]);
        Stand.Role r = Saved();
        Assert.Equal(1, Item(r, 2011002)[ItemProp.equipOrder]);
        Assert.Equal(0, Item(r, 2011001)[ItemProp.equipOrder]);
    }

    // An upgrade takes silver and upgrade stones for a level; auto-upgrade goes on while they last, its
    // fly lines naming each stat (string.xml's names, not their keys) with its gain (item_delta_data: 10 attack, 20 HP
    // a level); an item at its top level gets the code's own hint and no request.
    [Fact]
    public void UpgradeAndAutoUpgradeTakeSilverAndStones()
    {
        Player(20, 2011001, 1, 2021001, 1, 1090001, 6);
        SetLevel(2021001, 60);

        string[] shown = Shown(Play("click zhuangbei\nwait 5\nclick InfoPic\nwait 5\nclick EquipUpgradePanel/UpgradeBtn\nwait 1s\nshow\n" +
            "click EquipUpgradePanel/AutoUpgradeBtn\nwait 4s\nshow\nclick CloseBtn\nclick Armet\nwait 5\nclick InfoPic\nwait 5\n" +
            "click EquipUpgradePanel/UpgradeBtn\nwait 5\nshow"));

        Assert.Contains("BasicInfo/level <dfLabel> \"2\"", shown[1]);
        Assert.Contains("consume/CurSilver <dfLabel> \"400/49800\"", shown[1]);
        Assert.Contains("AttrPanel/attr0/CurValue <dfLabel> \"110\"", shown[1]);
        Assert.Contains("BasicInfo/level <dfLabel> \"7\"", shown[2]);
        Assert.Contains("attr_hintfly(Clone) <dfLabel> \"" + Str("item_property_" + (int)ItemProp.physicalAttackDelta) + " +50\"", shown[2]);
        Assert.Contains("attr_hintfly(Clone) <dfLabel> \"" + Str("item_property_" + (int)ItemProp.maxHpDelta) + " +100\"", shown[2]);
        Assert.DoesNotContain("attr_hintfly(Clone) <dfLabel> \"item_property_", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("max_level_reached") + "\"", shown[3]);
        Stand.Role r = Saved();
        Assert.Equal(7, Item(r, 2011001)[ItemProp.level]);
        Assert.Equal(100 + 6 * 10, Item(r, 2011001)[ItemProp.physicalAttackPlus]);
        Assert.Null(Item(r, 1090001));
        Assert.Equal(50000 - 200 * (1 + 2 + 3 + 4 + 5 + 6), r[Prop.silverCoin]);
    }

    // At item level 50 a refine takes a stone and rolls the three refine values, and saving makes the roll the
    // item's; with no stone left the server refuses with its tip; the refine types tick one at a time.
    [Fact]
    public void ARefineRollIsKeptWhenSaved()
    {
        Player(20, 2021001, 1, 1090002, 1);
        SetLevel(2021001, 50);

        string[] shown = Shown(Play("click zhuangbei\nwait 5\nclick Armet\nwait 5\nclick InfoPic\nwait 5\nclick TabList/RefineBtn\nwait 2\n" +
            "click SingleRefineBtn\nwait 1s\nshow\nclick SaveRefineResultBtn\nwait 1s\nshow\nclick SingleRefineBtn\nwait 1s\nshow\nclick AdvanceRefineCheckbox\nshow"));

        Assert.Contains("ResultPanel/SaveRefineResultBtn <dfButton>", shown[1]);
        Assert.Contains("ResultPanel/ItemCount <dfLabel> \"0\"", shown[1]);
        Assert.Contains("ChoosePanel/ItemCount <dfLabel> \"0\"", shown[2]);
        Assert.DoesNotContain("ResultPanel", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Not enough refine stones.\"", shown[3]);
        Assert.DoesNotContain("ResultPanel", shown[3]);
        Assert.Contains("ChoosePanel/NormalRefineCheckbox <dfCheckbox> [ ]", shown[4]);
        Assert.Contains("ChoosePanel/AdvanceRefineCheckbox <dfCheckbox> [x]", shown[4]);
        Stand.Role r = Saved();
        Stand.BagItem helmet = Item(r, 2021001);
        Assert.Null(Item(r, 1090002));
        Assert.Empty(r.RefineRolls);
        int row = 0;
        Assert.Contains("ChoosePanel/AttrPanel/attr0/name <dfLabel> \"" + Str("item_property_" + (int)ItemProp.refineMagicAttackPlus) + "\"", shown[2]);
        foreach (ItemProp p in new[] { ItemProp.refineMagicAttackPlus, ItemProp.refineFinalDamageSubtract, ItemProp.refineVeracityPlus })
            Assert.Contains("ChoosePanel/AttrPanel/attr" + row++ + "/CurValue <dfLabel> \"" + helmet[p] + "\"", shown[2]);
        Assert.Equal(300 + 49 * 30, helmet[ItemProp.maxHpPlus]);
        Assert.Equal(helmet[ItemProp.refineVeracityPlus], helmet[ItemProp.veracityPlus]);
    }

    // A drawing, its materials and silver make the equipment; with the drawing gone the panel says materials
    // are short and the button is off.
    [Fact]
    public void ComposeTurnsADrawingIntoEquipment()
    {
        Player(20, 4011002, 1, 1090001, 5);

        string[] shown = Shown(Play("click daoju\nwait 5\nclick InfoPic\nwait 5\nshow\nclick ComposeButtonOK\nwait 3s\nshow"));

        Assert.Contains("ComposeCountText <dfLabel> \"5/5\"", shown[1]);
        Assert.Contains("ComposeTipText <dfLabel> \"" + Str("compose_enough_material") + "\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("ITEM_NAME_2011002") + "x1\"", shown[2]);
        Assert.Contains("ComposeCountText1 <dfLabel> \"0/1\"", shown[2]);
        Assert.Contains("ComposeTipText <dfLabel> \"" + Str("compose_less_material") + "\"", shown[2]);
        Assert.Contains("ComposeButtonOK <dfButton> [disabled]", shown[2]);
        Stand.Role r = Saved();
        Assert.Null(Item(r, 4011002));
        Assert.Null(Item(r, 1090001));
        Assert.Equal(1, Item(r, 2011002)[ItemProp.level]);
        Assert.Equal(45000, r[Prop.silverCoin]);
    }

    // The horse fed with its lesser copies gains their exp (sent when the panel closes), and a refine level
    // takes a horse refine item and silver; feeding nothing gets the code's own hint; reopened, the horse shows the
    // level-2 base stats the server pushed.
    [Fact]
    public void ATalismanIsFedAndRefined()
    {
        Player(40, 3061001, 1, 3061002, 2, 1090020, 5);

        string[] shown = Shown(Play("click zhuangbei\nwait 5\nclick Talisman\nwait 5\nclick InfoPic 1\nwait 5\nclick TabList/UpgradeBtn\n" +
            "click EquipUpgradePanel/UpgradeBtn\nclick AutoUpgradeBtn\nwait 2\nshow\nclick EquipUpgradePanel/UpgradeBtn\nwait 4s\n" +
            "click TabList/RefineBtn\nclick EquipRefinePanel/RefineBtn\nwait 1s\nshow\nclick TabList/DetailBtn\nwait 1\nshow\nclick CloseBtn\nwait 1s\nclick InfoPic 1\nwait 5\nshow"));

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("haimeifangrucailiao") + "\"", shown[1]);
        Assert.Contains("EquipUpgradePanel/ExpAdd <dfLabel> \"100\"", shown[1]);
        Assert.Contains("BasicInfo/name <dfLabel> \"" + Str("ITEM_NAME_3061001") + "\"", shown[1]);
        Assert.Contains("BasicInfo/level <dfLabel> \"2/20\"", shown[2]);
        Assert.Contains("EquipRefinePanel/AttrPanel/value <dfLabel> \"" + Str("talisman_refine_level") + "1", shown[2]);
        Assert.Contains("suit_attr/skill_1/name <dfLabel> \"" + Str("TALISMAN_TALENT_NAME_1") + "\"", shown[3]);
        Assert.Contains("suit_attr/skill_1/attr <dfLabel> \"" + Str("talisman_talent_des_1") + "\"", shown[3]);
        Assert.Contains("BasicPanel/AttrPanel/attr1/base <dfLabel> \"550\"", shown[4]);
        Assert.Contains("BasicPanel/AttrPanel/attr2/base <dfLabel> \"110\"", shown[4]);
        Stand.Role r = Saved();
        Stand.BagItem horse = Item(r, 3061001);
        Assert.Equal(2, horse[ItemProp.level]);
        Assert.Equal(1, horse[ItemProp.intensifyLevel]);
        Assert.Equal(500 + 50, horse[ItemProp.maxHpPlus]);
        Assert.Null(Item(r, 3061002));
        Assert.Equal(4, Item(r, 1090020)[ItemProp.count]);
        Assert.Equal(50000 - 100 * 2 - 1000, r[Prop.silverCoin]);
    }

    // A book fed with a lesser book gains a level by the books' cost rows (sent when the panel closes), and a
    // refine level takes a book refine item.
    [Fact]
    public void ABookIsFedAndRefined()
    {
        Player(40, 3071001, 1, 3073007, 2, 1090021, 5);

        string[] shown = Shown(Play("click zhuangbei\nwait 5\nclick Talisman\nwait 5\nclick InfoPic 1\nwait 5\nclick TabList/UpgradeBtn\n" +
            "click AutoUpgradeBtn\nclick EquipUpgradePanel/UpgradeBtn\nwait 4s\nclick TabList/RefineBtn\nclick EquipRefinePanel/RefineBtn\nwait 1s\nshow\nclick CloseBtn\nwait 1s"));

        Assert.Contains("BasicInfo/level <dfLabel> \"2/20\"", shown[1]);
        Stand.Role r = Saved();
        Assert.Equal(2, Item(r, 3071001)[ItemProp.level]);
        Assert.Equal(1, Item(r, 3071001)[ItemProp.intensifyLevel]);
        Assert.Null(Item(r, 3073007));
        Assert.Equal(4, Item(r, 1090021)[ItemProp.count]);
    }

    // A jewellery level takes a hammer and silver; with no hammer left the code's own hint shows.
    [Fact]
    public void JewelleryUpgradesWithHammers()
    {
        Player(20, 3081001, 1, 1090016, 1);

        string[] shown = Shown(Play("click zhuangbei\nwait 5\nclick Talisman\nwait 5\nclick InfoPic\nwait 5\nclick EquipUpgradePanel/UpgradeBtn\n" +
            "wait 1s\nshow\nclick EquipUpgradePanel/UpgradeBtn\nwait 2\nshow"));

        Assert.Contains("BasicInfo/level <dfLabel> \"2\"", shown[1]);
        Assert.Contains("EquipUpgradePanel/AttrPanel/attr1/CurValue <dfLabel> \"55\"", shown[1]);
        Assert.Contains("consume/CurCopper <dfLabel> \"1/0\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("notenoughhammer") + "\"", shown[2]);
        Stand.Role r = Saved();
        Assert.Equal(2, Item(r, 3081001)[ItemProp.level]);
        Assert.Null(Item(r, 1090016));
        Assert.Equal(50000 - 300, r[Prop.silverCoin]);
    }

    // Using food adds its stamina; the choose-one box asks for a pick first, then gives the picked entry.
    [Fact]
    public void TheBagUsesFoodAndOpensAChooseOneBox()
    {
        Player(20, 1100001, 3, 1140001, 1);

        string[] shown = Shown(Play("click daoju\nwait 5\nshow\nclick InfoPic 1\nwait 2\nclick Ensure\nwait 2s\nclick InfoPic 1\nwait 2\n" +
            "click ButtonOK\nclick back 2\nclick ButtonOK\nwait 1s\nclick Other\nwait 2\nshow"));

        Assert.Contains("PropSlot(Clone)/Name <dfLabel> \"" + Str("ITEM_NAME_1100001") + "\"", shown[1]);
        Assert.Contains("PropSlot(Clone)/Count <dfLabel> \"3\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + string.Format(Str("you_get_strength_number"), 15) + "\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("select_hero_fisrt") + "\"", shown[2]);
        Assert.Contains("OtherPage/PropSlot(Clone)/Name <dfLabel> \"" + Str("ITEM_NAME_1090002") + "\"", shown[2]);
        Assert.Contains("OtherPage/PropSlot(Clone)/Count <dfLabel> \"10\"", shown[2]);
        Assert.DoesNotContain(Str("ITEM_NAME_1140001"), shown[2]);
        Stand.Role r = Saved();
        Assert.InRange(r[Prop.strength], 60 + 15, 60 + 16); // and a refill point, if the server clock passed a 360 s boundary
        Assert.Null(Item(r, 1100001));
        Assert.Null(Item(r, 1140001));
        Assert.Equal(10, Item(r, 1090002)[ItemProp.count]);
    }

    // The forged item's sources: a stage open at the player's level is jumped to (the campaign screen opens on
    // its map with the stage's list); an activity from level 30 gets the code's own hint.
    [Fact]
    public void WhereToGetItJumpsToItsSource()
    {
        Player(20, 4011002, 1);

        string[] shown = Shown(Play("click daoju\nwait 5\nclick InfoPic\nwait 5\nclick ComposeOutputIcon\nwait 2\nshow\n" +
            "click EquipSourcePanel/activity/0\nclick EquipSourcePanel/tollgate/0\nwait 2\nshow\nlog"));

        Assert.Contains("EquipSourcePanel/tollgate/0/Label <dfLabel> \"" + Str("TOLLGATE_NAME_1011") + "\"", shown[1]);
        Assert.Contains("EquipSourcePanel/activity/0/Label <dfLabel> \"" + Str("source_name_activity_1") + "\"", shown[1]);
        Assert.Contains("EquipSourcePanel/shop/empty <dfLabel>", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + string.Format(Str("activity_less_level"), 30) + "\"", shown[2]);
        Assert.Contains("SetTargetTollgate requestMapID: 1 requestTollgateID: 1011", shown[2]);
        Assert.Contains("TollgateView/TollgatePanel(Clone)/RootPanel/Scroll/SubLevelContainer(Clone)", shown[2]);
    }

    // A source row naming a shop (110022074's, from the recommended team's hero) opens the shop hub on the popup; from
    // the hero list's shards tab (the main city hidden under it) the hub opens where the player sees it too.
    [Fact]
    public void AShopSourceRowOpensTheShopHub()
    {
        Player(20);

        string[] shown = Shown(Play("click TuiJian\nwait 1s\nclick HeroIcon3\nwait 2\nclick HeroSourcePanel/shop/0\nwait 2\nshow"));

        Assert.Contains("HeroSourcePanel/shop/0/Label <dfLabel> \"" + Str("source_name_shop_1") + "\"", shown[1]);
        Assert.Contains("HeroSourceUIPanel(Clone)/ShopUnionPanel(Clone) <dfPanel>", shown[1]);

        Stand.Players players = Stand.Players.Load(state);
        players.Accounts[Account].Role.CortegeDebris[110022074] = 5;
        players.Save(state);
        shown = Shown(Play("click hero\nwait 1s\ncheck PiecePageCheckBox on\nwait 2\nclick HeroRightBtn\nwait 2\nclick HeroSourcePanel/shop/0\nwait 2\nshow"));
        Assert.Contains("HeroSourceUIPanel(Clone)/ShopUnionPanel(Clone) <dfPanel>", shown[1]);
    }

    // The server refuses what the player can't pay for with the refusal's tip, and changes nothing.
    [Fact]
    public void AnUpgradeThePlayerCannotPayForIsRefused()
    {
        Player(20, 100L, 2011001, 1, 1090001, 5);

        string[] shown = Shown(Play("click zhuangbei\nwait 5\nclick InfoPic\nwait 5\nclick EquipUpgradePanel/UpgradeBtn\nwait 1s\nshow"));

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Not enough silver.\"", shown[1]);
        Assert.Contains("BasicInfo/level <dfLabel> \"1\"", shown[1]);
        Stand.Role r = Saved();
        Assert.Equal(1, Item(r, 2011001)[ItemProp.level]);
        Assert.Equal(5, Item(r, 1090001)[ItemProp.count]);
        Assert.Equal(100, r[Prop.silverCoin]);
    }

    // Refine rolls, however many, keep each value between 0 and its top for the item's level (base 20 + 2 a level
    // past 1 for this helmet), and the stones they took are gone.
    [Fact]
    public void RefineValuesStayWithinTheirTop()
    {
        Player(20, 2021001, 1, 1090002, 30);
        SetLevel(2021001, 50);

        Play("click zhuangbei\nwait 5\nclick Armet\nwait 5\nclick InfoPic\nwait 5\nclick TabList/RefineBtn\nwait 2\n" +
            "click MultipleRefineBtn\nwait 1s\nclick ReOperateBtn\nwait 1s\nclick ReOperateBtn\nwait 1s\nclick SaveRefineResultBtn\nwait 1s");

        Stand.Role r = Saved();
        Stand.BagItem helmet = Item(r, 2021001);
        Assert.Equal(15, Item(r, 1090002)[ItemProp.count]);
        foreach (ItemProp p in new[] { ItemProp.refineMagicAttackPlus, ItemProp.refineFinalDamageSubtract, ItemProp.refineVeracityPlus })
            Assert.InRange(helmet[p], 0, 20 + 2 * 49);
    }

    // Buying food from the header's stamina button: each buy costs more gold, up to the VIP level's daily limit (two at
    // VIP 0), after which the code's own hint shows; a bought item is used for its stamina.
    [Fact]
    public void FoodCostsMoreGoldEachBuyUpToTheDailyLimit()
    {
        Player(20);

        string[] shown = Shown(Play("click strength_add\nwait 5\nshow\nclick buy_button\nwait 1s\nclick use_button\nwait 1s\nclick buy_button\n" +
            "wait 1s\nshow\nclick buy_button\nwait 2\nshow"));

        Assert.Contains("buy_item(Clone)/cur_price <dfLabel> \"20\"", shown[1]);
        Assert.Contains("buy_item(Clone)/left_buy_count <dfLabel> \"2\"", shown[1]);
        Assert.Contains("buy_item(Clone)/buy_button <dfButton> \"" + Str("huodong_button1") + "\"", shown[1]);
        Assert.Contains("player_wealth(Clone)/strength_value <dfLabel> \"80/", shown[2]);
        Assert.Contains("buy_item(Clone)/left_count <dfLabel> \"1\"", shown[2]);
        Assert.Contains("buy_item(Clone)/left_buy_count <dfLabel> \"0\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("buy_strength_item_tip") + "\"", shown[3]);
        Stand.Role r = Saved();
        Assert.Equal(1000 - 20 - 40, r[Prop.goldCoin]);
        Assert.Equal(2, r[Prop.buyStrengthItemCount]);
        Assert.InRange(r[Prop.strength], 60 + 20, 60 + 21); // and a refill point, if the server clock passed a 360 s boundary
        Assert.Equal(1, Item(r, 1100003)[ItemProp.count]);
    }

    // With 150 equipment not worn the bag is full: the compose is refused, nothing is taken, and the hint names the full
    // list and opens it. The refusal leaves the button usable: closed, the hint comes back with a second click.
    [Fact]
    public void AFullEquipmentBagRefusesTheCompose()
    {
        Player(20, 2011001, 150, 4011002, 1, 1090001, 5);

        string[] shown = Shown(Play("click daoju\nwait 5\nclick InfoPic\nwait 5\nclick ComposeButtonOK\nwait 1s\nshow\n" +
            "click package_full_hint(Clone)/shadow\nwait 2\nshow\nclick ComposeButtonOK\nwait 1s\nshow\nclick RightButton\nwait 5\nshow"));

        Assert.Contains("package_full_hint(Clone)/Desc <dfLabel> \"" + Str("equip_is_max_count") + "\"", shown[1]);
        Assert.Contains("package_full_hint(Clone)/RightButton <dfButton> \"" + Str("jmp_equip") + "\"", shown[1]);
        Assert.Contains("package_full_hint(Clone)/LeftButton <dfButton> \"" + Str("jmp_lianhun") + "\"", shown[1]);
        Assert.DoesNotContain("package_full_hint(Clone)", shown[2]);
        Assert.Contains("package_full_hint(Clone)/Desc <dfLabel> \"" + Str("equip_is_max_count") + "\"", shown[3]);
        Assert.Contains("root_panel/BGNumber <dfLabel> \"150/150\"", shown[4]);
        Stand.Role r = Saved();
        Assert.Equal(1, Item(r, 4011002)[ItemProp.count]);
        Assert.Equal(5, Item(r, 1090001)[ItemProp.count]);
        Assert.Null(Item(r, 2011002));
        Assert.Equal(50000, r[Prop.silverCoin]);
    }

    // A hero's shards show where they come from (the hero source popup: the stage and the shop), and it closes; so does a
    // second hero's (110021071, once of a quality the popup had no colour for).
    [Fact]
    public void AHerosShardsShowTheirSources()
    {
        Stand.Players players = GameRun.ReturningPlayer(state, Account, Password);
        players.Accounts[Account].Role.CortegeDebris[110022074] = 5;
        players.Accounts[Account].Role.CortegeDebris[110021071] = 5;
        players.Save(state);

        string[] shown = Shown(Play("click hero\nwait 1s\ncheck PiecePageCheckBox on\nwait 2\nclick HeroRightBtn\nwait 2\nshow\n" +
            "click HeroSourceUIPanel(Clone)/CloseBtn\nwait 2\nshow\nclick HeroRightBtn 2\nwait 2\nclick HeroSourceUIPanel(Clone)/CloseBtn\nwait 2\nshow"));

        Assert.Contains("HERO_yingxiongInfoName <dfLabel> \"" + Str("CORTEGE_NAME_110022074") + "\"", shown[1]);
        Assert.Contains("HERO_yingxiongInfoCategory <dfLabel> \"" + Str("cortege_category_3") + "\"", shown[1]);
        Assert.Contains("HeroSourcePanel/tollgate/0/Label <dfLabel> \"" + Str("TOLLGATE_NAME_1021") + "\"", shown[1]);
        Assert.Contains("HeroSourcePanel/shop/0/Label <dfLabel> \"" + Str("source_name_shop_1") + "\"", shown[1]);
        Assert.Contains("HeroSourcePanel/activity/empty <dfLabel>", shown[1]);
        Assert.DoesNotContain("HeroSourceUIPanel(Clone)", shown[2]);
        Assert.DoesNotContain("HeroSourceUIPanel(Clone)", shown[3]);
    }
}
