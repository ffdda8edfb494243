extern alias server;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using Cortege = server::cortegePropertyDef;

// A returning player with some items, logged in from the program's start; the state file read back after the run.
public abstract class ShopRun : PlayerRun
{
    protected ShopRun() : base("buyer", 6)
    {
    }

    protected void Player(Action<Stand.Role> setup = null, params int[] items)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "buyer", "pw1234", "Buyer");
        Stand.Role r = players.Accounts["buyer"].Role;
        for (int i = 0; i + 1 < items.Length; i += 2)
            Stand.ItemHandlers.Give(players, r, items[i], items[i + 1]);
        if (setup != null) setup(r);
        players.Save(state);
    }

    // The script after logging in; returns what was shown, split at each "show".
    protected new string[] Play(string script)
    {
        return Shown(base.Play(script));
    }

    protected static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    // A tavern slot holding a hero who came at pickTime.
    protected static void Slot(Stand.Role r, int index, int typeId, long pickTime)
    {
        r.RecruitSlots[index].CortegeTypeId = typeId;
        r.RecruitSlots[index].PickTime = pickTime;
        r.RecruitSlots[index].IsFirst = false;
    }
}

// From the program's start: main city -> tavern, shop, activity hall -> the screen, against the server stand-in.
public class ShopJobTests : ShopRun
{
    // A free seek puts a hero in the first slot; recruiting him costs his price in gold and adds him to the heroes;
    // the rules and the preview open.
    [Fact]
    public void TheTavernSeeksAHeroAndRecruitsHimForGold()
    {
        Player();

        string[] shown = Play("click jiuguan/jiuguan\nwait 1s\nclick RecruitBtn\nwait 2s\nshow\nclick RecruitBtn\nwait 1s\nclick Screen\nshow\n" +
            "click Confirm\nwait 1\nshow\nclick Tip\nwait 1\nshow\nclick DesPanelBack/CloseButton\nclick Preview\nwait 1s\nshow");

        int price = int.Parse(Regex.Match(shown[1], "RecruitBtn/CostBkg/Num <dfLabel> \"x(\\d+)\"").Groups[1].Value);
        string hero = Regex.Match(shown[1], "Slot1/InfoRoot/Info/Icon/Name <dfLabel> \"([^\"]+)\"").Groups[1].Value;
        Assert.Contains("Bottom/RecruitBtn <dfButton> \"" + Str("jiuguan_zhaomu") + "\"", shown[1]);
        Assert.Contains("RecruitedPanel(Clone)/UI/HeroInfo/Info1/Name <dfLabel> \"" + hero + "\"", shown[2]);
        Assert.Contains("Bottom/RecruitBtn <dfButton> \"" + Str("jiuguan_qiuxian") + "\"", shown[3]);
        Assert.Contains("Bottom/AutoRecruitBtn <dfButton> \"" + Str("jiuguan_yijianqiuxian") + "\"", shown[3]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"" + (1000 - price) + "\"", shown[3]);
        Assert.Contains("DesPanel(Clone)/DesPanelBack/TitleLabel <dfLabel> \"" + Str("zhaojiang_desc_title") + "\"", shown[4]);
        Assert.Contains("RecruitPreview(Clone)/TuJianBase/TuJianCortege(Clone)/BottomPanel/PageIndexLabel <dfLabel> \". 1/6 .\"", shown[5]);
        Stand.Role r = Saved();
        Assert.Equal(1000 - price, r[Prop.goldCoin]);
        Assert.Equal(hero, Str("CORTEGE_NAME_" + r.Corteges[1][Cortege.typeId]));
        Assert.Equal(0, r.RecruitSlots[0].CortegeTypeId);
        Assert.Equal(1, r.RecruitPickCount);
    }

    // The event's free draw gives a hero, score and takes a chance; the next draw is paid; the rules and the
    // preview open.
    [Fact]
    public void TheFactionRecruitEventsFreeDrawGivesAHero()
    {
        Player();

        string[] shown = Play("click huodong\nwait 1s\nshow\nclick Free\nwait 1s\nclick Screen\nshow\nclick Confirm\nwait 1\nshow\n" +
            "click Tip\nwait 1\nshow\nclick DesPanelBack/CloseButton\nclick Preview\nwait 1s\nshow");

        Assert.Contains("ZhenYingZhaoJiang(Clone)/Bottom/Left/LeftChanceDesc/Value <dfLabel> \"20\"", shown[1]);
        Assert.Contains("ZhenYingZhaoJiang(Clone)/Bottom/Left/Recruit/Free <dfButton>", shown[1]);
        Assert.DoesNotContain("Name <dfLabel> \"CORTEGE_NAME_", shown[2]);
        Assert.Matches("TopLeft/LeftTimeDesc/Value <dfLabel> \"Left: \\d+d \\d\\d:\\d\\d:\\d\\d\"", shown[1]);
        Assert.Matches("Bottom/Left/FreeTime <dfLabel> \"Free after \\d\\d:\\d\\d:\\d\\d\"", shown[3]);
        Assert.Contains("ZhenYingZhaoJiang(Clone)/Bottom/Right/Score <dfLabel> \"10\"", shown[3]);
        Assert.Contains("ZhenYingZhaoJiang(Clone)/Bottom/Right/Prize/Desc <dfLabel> \"" + Str("zyzj_prize_desc_2") + "\"", shown[3]);
        Assert.Contains("ZhenYingZhaoJiang(Clone)/Bottom/Left/Recruit/Pay/Cost <dfLabel> \"30\"", shown[3]);
        Assert.Contains("DesPanel(Clone)/DesPanelBack/TitleLabel <dfLabel> \"" + Str("zyzj_desc_title") + "\"", shown[4]);
        Assert.Contains("TuJianHeroDesSlotLabel2 <dfLabel> \"" + Str("CORTEGE_NAME_110013001") + "\"", shown[5]);
        Stand.Role r = Saved();
        Assert.Equal(2, r.Corteges.Count);
        Assert.Contains("RecruitedPanel(Clone)/UI/HeroInfo/Info1/Name <dfLabel> \"" + Str("CORTEGE_NAME_" + r.Corteges[1][Cortege.typeId]) + "\"", shown[2]);
        Assert.Equal(19, r[Prop.zyzjChance]);
        Assert.Equal(10, r.ZyzjScore);
        Assert.Equal(1000, r[Prop.goldCoin]);
    }

    // The shop hub's token shop sells for reputation, its mystical panel's VIP shop for gold.
    [Fact]
    public void TheShopHubsTokenAndVipShopsSellForTheirCoins()
    {
        Player(r => r[Prop.reputation] = 200);

        string[] shown = Play("click shangcheng/shangcheng\nwait 1\nclick TokenShopPanel\nwait 1s\nclick ExchangeBtn1\nwait 1\nclick SureBtn\nwait 1s\nshow\n" +
            "click SureButton\nclick TokenShop(Clone)/CloseBtn\nclick MysticalShopPanel\nwait 1s\nclick Exchange\nwait 1\nclick SureBtn\nwait 1s\nshow");

        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("ITEM_NAME_1090018") + "x1\"", shown[1]);
        Assert.Contains("TokenShop(Clone)/CurrentGhostPanel/CTCount <dfLabel> \"150\"", shown[1]);
        Assert.Contains("TokenShop(Clone)/TitlePanel/TitleSprite <dfLabel> \"" + Str("shengwang_shop") + "\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/Title <dfLabel> \"" + Str("purchase_success") + "\"", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("ITEM_NAME_1100003") + "x1\"", shown[2]);
        Stand.Role r = Saved();
        Assert.Equal(150, r[Prop.reputation]);
        Assert.Equal(1, r.CountOf(1090018));
        Assert.Equal(980, r[Prop.goldCoin]);
        Assert.Equal(1, r.CountOf(1100003));
    }

    // From the header, one exchange of gold for silver (at level 20: 1000 + 20 x 50) and a strength bun for gold.
    [Fact]
    public void TheHeaderBuysSilverAndAStrengthItemForGold()
    {
        Player();

        string[] shown = Play("click jiuguan/jiuguan\nwait 1s\nclick sliver_add\nwait 1\nclick OneButton\nwait 1s\nshow\nclick CloseButton\n" +
            "click strength_add\nwait 1\nclick buy_button\nwait 1s\nshow");

        Assert.Contains("ChangeRootPanel(Clone)/OneSilverPanel/OneSilverLabel <dfLabel> \"2000\"", shown[1]);
        Assert.Contains("player_wealth(Clone)/sliver_value <dfLabel> \"52000\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("buy_success") + "\"", shown[2]);
        Assert.Contains("buy_item(Clone)/left_count <dfLabel> \"1\"", shown[2]);
        Stand.Role r = Saved();
        Assert.Equal(52000, r[Prop.silverCoin]);
        Assert.Equal(1, r[Prop.todayAlreadyChangeCount]);
        Assert.Equal(1000 - 10 - 20, r[Prop.goldCoin]);
        Assert.Equal(1, r.CountOf(1100003));
    }

    // An exchange row takes two of its source, one of each cost and 10 gold, and gives its dest item.
    [Fact]
    public void TheItemExchangeGivesTheRowsItemForItsCosts()
    {
        Player(null, 1090017, 3, 1090018, 3, 1100001, 3, 1100004, 3);

        string[] shown = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 2\nwait 1s\nclick Exchange\nwait 1s\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("exchange_success") + "\"", shown[1]);
        Assert.Contains("ExchangeRowPanel(Clone)/SourceNum <dfLabel> \"1/2\"", shown[1]);
        Stand.Role r = Saved();
        Stand.ExchangeSlot row = r.ExchangeSlots[0];
        Assert.Equal(2, row.Chance);
        Assert.Equal(1, r.CountOf(row.Source));
        Assert.Equal(2, r.CountOf(1100001));
        Assert.Equal(990, r[Prop.goldCoin]);
        Assert.Equal(1, r.CountOf(row.Dest));
    }

    // The merchant who came sells his first goods (a purple token) for 100 spirit, once.
    [Fact]
    public void TheMysteriousMerchantSellsForSpirit()
    {
        Player(r => { r[Prop.spiritCoin] = 300; r[Prop.mysticalTraderFlag] = 2; r.MerchantCloseTime = Now() + 3600; });

        string[] shown = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick ChargeBtn\nwait 1\nclick SureBtn\nwait 1s\nshow");

        Assert.Contains("BusinessmanUIPanel(Clone)/Back/TotalReputaiton <dfLabel> \"300\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("ITEM_NAME_1090019") + "x1\"", shown[2]);
        Assert.Contains("BusinessmanUIPanel(Clone)/Back/TotalReputaiton <dfLabel> \"200\"", shown[2]);
        Assert.Contains("ChartePanel_1/ChargeBtn <dfButton> [gray]", shown[2]);
        Stand.Role r = Saved();
        Assert.Equal(200, r[Prop.spiritCoin]);
        Assert.Equal(1, r.CountOf(1090019));
        Assert.Equal(0, r.MerchantGoods[0].BuyChance);
    }
}

// The rules the jobs rest on and the mistakes the screens check, each with the code's own message.
public class ShopRuleTests : ShopRun
{
    // A waiting hero's price falls with the hours waited (quality 1: 200 gold over 24 hours); short of gold, the tavern
    // asks to charge and nothing is sent.
    [Fact]
    public void RecruitingWithoutEnoughGoldAsksToCharge()
    {
        Player(r => { r[Prop.goldCoin] = 150; Slot(r, 0, 110013001, Now() - 3600); });

        string[] shown = Play("click jiuguan/jiuguan\nwait 1s\nshow\nclick RecruitBtn\nwait 1s\nshow");

        Assert.Contains("RecruitBtn/CostBkg/Num <dfLabel> \"x192\"", shown[1]);
        Assert.Contains("MessageBox(Clone)/CommonPanel/ShowTextCommon <dfLabel> \"" + Str("goto_charge_tip") + "\"", shown[2]);
        Stand.Role r = Saved();
        Assert.Equal(150, r[Prop.goldCoin]);
        Assert.Equal(110013001, r.RecruitSlots[0].CortegeTypeId);
    }

    // A cai token of the hero's quality takes its hours off the wait (blue: 12 of quality 3's 6); a wait cut to nothing
    // recruits the hero for no gold.
    [Fact]
    public void ACaiTokenCutsTheWaitAndRecruitsTheHero()
    {
        Player(r => Slot(r, 0, 110013004, Now()), 1090018, 1);

        string[] shown = Play("click jiuguan/jiuguan\nwait 1s\nclick Cai\nwait 1\nshow\nclick Ensure\nwait 1s\nshow");

        Assert.Contains("JiuGuanChuanCai(Clone)/Bkg/Ensure <dfButton> \"" + Str("jiuguan_zhaomu") + "\"", shown[1]);
        Assert.Contains("RecruitedPanel(Clone)", shown[2]);
        Stand.Role r = Saved();
        Assert.Equal(0, r.CountOf(1090018));
        Assert.Equal(110013004, r.Corteges[1][Cortege.typeId]);
        Assert.Equal(0, r.RecruitSlots[0].CortegeTypeId);
        Assert.Equal(1000, r[Prop.goldCoin]);
    }

    // The event's prize tiers are each taken once their score is reached, the prize line saying when all are taken; with no
    // chances left a draw is refused on the screen.
    [Fact]
    public void AnEventPrizeIsTakenOnceAndADrawNeedsAChance()
    {
        Player(r => { r.ZyzjScore = 300; r.ZyzjChanceDay = Now() / 86400; r[Prop.zyzjChance] = 0; });

        string take = "click Take\nwait 1s\nclick SureButton\n";
        string[] shown = Play("click huodong\nwait 1s\nshow\nclick Take\nwait 1s\nshow\nclick SureButton\n" + take + take + "show\nclick Free\nwait 1\nshow");

        Assert.Contains("ZhenYingZhaoJiang(Clone)/Bottom/Right/Prize/Desc <dfLabel> \"" + Str("zyzj_prize_desc") + "\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("ITEM_NAME_1090018") + "x2\"", shown[2]);
        Assert.Contains("ZhenYingZhaoJiang(Clone)/Bottom/Right/Prize/Take <dfButton> [gray]", shown[3]);
        Assert.Contains("ZhenYingZhaoJiang(Clone)/Bottom/Right/Prize/Desc <dfLabel> \"" + Str("zyzj_prize_desc_3") + "\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("zyzj_lack_chance") + "\"", shown[4]);
        Stand.Role r = Saved();
        Assert.True(r.ZyzjTakenPrizes[1] && r.ZyzjTakenPrizes[2] && r.ZyzjTakenPrizes[3]);
        Assert.Equal(2, r.CountOf(1090018));
        Assert.Equal(2, r.CountOf(1090019));
        Assert.Single(r.Corteges);
    }

    // Short of reputation, the token shop says so and sends nothing.
    [Fact]
    public void TheTokenShopRefusesWithoutEnoughReputation()
    {
        Player(r => r[Prop.reputation] = 10);

        string[] shown = Play("click shangcheng/shangcheng\nwait 1\nclick TokenShopPanel\nwait 1s\nclick ExchangeBtn1\nwait 1\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("notenoughreputation") + "\"", shown[1]);
        Assert.DoesNotContain("ExchangePatchPanel(Clone)", shown[1]);
        Assert.Equal(10, Saved()[Prop.reputation]);
    }

    // The day's exchanges of gold for silver are the VIP level's (5 at VIP 0); when they are used up the dialog says so.
    [Fact]
    public void SilverCanBeBoughtOnlyTheVipLevelsTimesADay()
    {
        Player(r => { r[Prop.todayAlreadyChangeCount] = 5; r[Prop.lastChangeTime] = Now(); });

        string[] shown = Play("click jiuguan/jiuguan\nwait 1s\nclick sliver_add\nwait 1\nshow");

        Assert.Contains("ChangeRootPanel(Clone)/OverRichLabel <dfRichTextLabel> \"" + string.Format(Str("zhaocaidesc_3"), "<span style=\"color: #EDA801;\">" + Str("vip_level") + "</span>"), shown[1]);
        Assert.DoesNotContain("ChangeRootPanel(Clone)/OneButton", shown[1]);
    }

    // With two exchanges left, the multi dialog's plus reaches the cap and goes gray; opened again at one, plus takes clicks again.
    [Fact]
    public void SilverMultiExchangeOpensAgainWithPlusEnabled()
    {
        Player(r => { r[Prop.todayAlreadyChangeCount] = 3; r[Prop.lastChangeTime] = Now(); });

        string[] shown = Play("click jiuguan/jiuguan\nwait 1s\nclick sliver_add\nwait 1\nclick TenButton\nclick PlusButton\nwait 1\nshow\n" +
            "click CancelButton\nclick TenButton\nwait 1\nshow");

        Assert.Contains("TenRootPanel/PlusButton <dfButton> [disabled] [gray]", shown[1]);
        Assert.Contains("TenRootPanel/TenCountLabel <dfLabel> \"1\"", shown[2]);
        Assert.Contains("TenRootPanel/PlusButton <dfButton>\n", shown[2]);
    }

    // An exchange row whose costs are not in the bag is refused on the screen.
    [Fact]
    public void AnExchangeNeedsItsCostsInTheBag()
    {
        Player();

        string[] shown = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 2\nwait 1s\nclick Exchange\nwait 1\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("exchange_condition_not_reached") + "\"", shown[1]);
        Assert.Equal(3, Saved().ExchangeSlots[0].Chance);
    }

    // Once the merchant has gone, his page only says so.
    [Fact]
    public void AGoneMerchantOpensNoShop()
    {
        Player(r => { r[Prop.mysticalTraderFlag] = 2; r.MerchantCloseTime = Now() - 60; });

        string[] shown = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("businessman_end") + "\"", shown[1]);
        Assert.DoesNotContain("BusinessmanUIPanel(Clone)", shown[1]);
    }
}
