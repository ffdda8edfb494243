extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// From the program's start: a returning player logs in to the main city and opens the charge screens.
public class ChargeJobTests : PlayerRun
{
    public ChargeJobTests() : base("payer")
    {
    }

    Stand.Role Player(long gold, Action<Stand.Role> setup = null)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "payer", "pw1234", "Payer", 20, 50000, gold);
        Stand.Role role = players.Accounts["payer"].Role;
        role[Prop.showType] = Stand.Players.MainHeroType(1);
        if (setup != null) setup(role);
        players.Save(state);
        return role;
    }

    // The store lists the pay items; an order the billing side reported paid credits its gold, bonus and VIP.
    [Fact]
    public void ThePaidOrderCreditsItsGoldAndVip()
    {
        Player(100, r => r.PaidOrders.Add(3));

        string output = Play("click gold_add\nwait 1\nshow\nclick ItemPanel3/Button\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ItemPanel3/Num <dfLabel> \"300\"", shown[1]);
        Assert.Contains("ItemPanel3/Bonus <dfLabel> \"Bonus +30\"", shown[1]);
        Assert.Contains("ItemPanel3/Stamp <dfSprite>", shown[1]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"430\"", shown[2]);
        Assert.Contains("BarPanel/NextVIP <dfLabel> \"VIP3\"", shown[2]);
        Assert.Contains("BarPanel/NeedMoney <dfLabel> \"350\"", shown[2]);
        Assert.DoesNotContain("ItemPanel3/Stamp", shown[2]);
        Stand.Role r = Saved();
        Assert.Equal(430, r[Prop.goldCoin]);
        Assert.Equal(2, r[Prop.vipLevel]);
        Assert.Empty(r.PaidOrders);
    }

    // Billing answers unpaid: an order nobody paid gives the server's tip and no gold, and stays unpaid.
    [Fact]
    public void AnUnpaidOrderCreditsNothing()
    {
        Player(100);

        string output = Play("click gold_add\nwait 1\nclick ItemPanel4/Button\nwait 1s\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"The payment has not arrived; nothing was credited.\"", output);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"100\"", output);
        Stand.Role r = Saved();
        Assert.Equal(100, r[Prop.goldCoin]);
        Assert.Equal(0, r[Prop.vipLevel]);
        Assert.Equal(0, r[Prop.firstCharge]);
    }

    // The store refuses a month card while 30 days or more are left on the one the role has.
    [Fact]
    public void AMonthCardWith30DaysLeftIsRefused()
    {
        Player(100, r => { r[Prop.monthCardTime] = Stand.Players.Now() + 40 * 24 * 3600; r.PaidOrders.Add(1); });

        string output = Play("click gold_add\nwait 1\nclick ItemPanel1/Button\nwait 1s\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("monthcard_no_more_charge") + "\"", output);
        Assert.DoesNotContain("MessageBox", output);
        Assert.Equal(new[] { 1 }, Saved().PaidOrders);
    }

    // With a month card running, the small card takes today's 100 gold; a second tap the same day is refused by the screen.
    [Fact]
    public void TheMonthCardGivesItsGoldOnceADay()
    {
        Player(100, r => r[Prop.monthCardTime] = Stand.Players.Now() + 10 * 24 * 3600);

        string output = Play("click yueka\nwait 1\nshow\nclick Receive\nwait 1s\nshow\nclick Close\nwait 3s\nclick yueka\nwait 1\nclick Receive\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("MonthCardPanel(Clone)/Receive <dfButton>", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Month card gold +100\"", shown[2]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"200\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("monthcard_unavailable") + "\"", shown[3]);
        Stand.Role r = Saved();
        Assert.Equal(200, r[Prop.goldCoin]);
        Assert.NotEqual(0, r[Prop.monthCardRecord]);
    }

    // A VIP2 player opens the VIP screen on the level-2 bag, pages to the level-1 bag and back, and buys the
    // level-2 bag for its gold: the bag's silver comes in.
    [Fact]
    public void TheVipBagIsBoughtForItsGold()
    {
        Player(250, r => { r[Prop.vipLevel] = 2; r[Prop.vipChargeGold] = 300; r[Prop.nextChargeGold] = 700; });

        string output = Play("click vip\nwait 1\nshow\nclick LeftBtn\nwait 2s\nshow\nclick RightBtn\nwait 2s\nclick VIPPackagePurchase\nwait 1\n" +
            "click HintButton\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.DoesNotContain("HintPanel", shown[1]);
        Assert.DoesNotContain("VIPPanel(Clone)/Shade", shown[1]);
        Assert.Contains("RightPanel/VIPPackageTitle <dfLabel> \"VIP2 bag\"", shown[1]);
        Assert.Contains("RightPanel/VIPPackageBestPrice <dfLabel> \"200\"", shown[1]);
        Assert.Contains("RightPanel/IconNum1 <dfLabel> \"20k\"", shown[1]);
        Assert.Contains("VIPContent(Clone) <dfRichTextLabel> \"All perks below VIP2, and:<br>Elite fights to buy a day: 3<br>Fight speeds: 3<br>Skip fights: 1<br>\"", shown[1]);
        Assert.Contains("RightPanel/VIPPackageTitle <dfLabel> \"VIP1 bag\"", shown[2]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"50\"", shown[3]);
        Assert.Contains("player_wealth(Clone)/sliver_value <dfLabel> \"70000\"", shown[3]);
        Assert.DoesNotContain("VIPPackagePurchase", shown[3]);
        Stand.Role r = Saved();
        Assert.Equal(50, r[Prop.goldCoin]);
        Assert.Equal(70000, r[Prop.silverCoin]);
        Assert.Equal(1 << 2, r[Prop.vipBagFlag]);
    }

    // The screen checks the gold before it sends: too little gets its charge tip and nothing is bought.
    [Fact]
    public void AVipBagTooDearGetsTheChargeTip()
    {
        Player(100, r => r[Prop.vipLevel] = 2);

        string output = Play("click vip\nwait 1\nclick VIPPackagePurchase\nwait 1\nclick HintButton\nwait 1s\nshow");

        Assert.Contains("MessageBox(Clone)/CommonPanel/ShowTextCommon <dfLabel> \"" + Str("goto_charge_tip") + "\"", output);
        Stand.Role r = Saved();
        Assert.Equal(100, r[Prop.goldCoin]);
        Assert.Equal(0, r[Prop.vipBagFlag]);
    }

    // The VIP specials' page in the hall (after the recruit's) opens on the VIP2 player's own level; its bag is bought once for its sale price.
    [Fact]
    public void TheVipSpecialBagIsBoughtOnce()
    {
        Player(250, r => r[Prop.vipLevel] = 2);
        Stand.Players world = Stand.Players.Load(state);
        world.Activities[6] = new Stand.ActivityLimit { Close = Stand.Players.Now() + 3600 };
        world.Save(state);

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 2\nwait 1s\nshow\nclick Content/Buy\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("Bkg/SalePrice/Price <dfLabel> \"100", shown[1]);
        Assert.Contains("Content/Item/Count <dfLabel> \"6\"", shown[1]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"150\"", shown[2]);
        Assert.Contains("Content/GotTip <dfSprite>", shown[2]);
        Assert.DoesNotContain("Content/Buy", shown[2]);
        Stand.Role r = Saved();
        Assert.Equal(150, r[Prop.goldCoin]);
        Assert.Equal(1 << 2, r[Prop.specialVipBagFlag]);
        Assert.Equal(6, r.CountOf(1090001));
    }

    // After the first paid order the gift is open: a tap without a mount gets the screen's hint; with the
    // second mount picked (and marked) the mount and the prizes come in and the gift is taken.
    [Fact]
    public void TheFirstChargeGiftGivesThePickedMount()
    {
        Player(100, r => r[Prop.firstChargeGiftFlag] = 1);

        string output = Play("click firstcharge\nwait 1\nshow\nclick Content/Button\nwait 1\nshow\nclick Item2\nshow\nclick Content/Button\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("Content/Button <dfButton> \"" + Str("huodong_button4") + "\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Pick a mount first.\"", shown[2]);
        Assert.Contains("ItemPanel/Item2/UIEffect_Jia(Clone) <dfSprite>", shown[3]);
        Assert.Contains("player_wealth(Clone)/sliver_value <dfLabel> \"70000\"", shown[4]);
        Assert.DoesNotContain("FirstCharge(Clone)", shown[4]);
        Assert.DoesNotContain("Exception", output);
        Stand.Role r = Saved();
        Assert.Equal(2, r[Prop.firstChargeGiftFlag]);
        Assert.Equal(70000, r[Prop.silverCoin]);
        Assert.Contains(r.Bag, i => i.TypeId == 3061002);
        Assert.Contains(r.Bag, i => i.TypeId == 1090001 && i[server::ItemPropertyDef.count] == 5);
    }

    void GrowFundOpen(long gold, int vip)
    {
        Player(gold, r => r[Prop.vipLevel] = vip);
        Stand.Players world = Stand.Players.Load(state);
        world.Activities[3] = new Stand.ActivityLimit();
        world.Save(state);
    }

    // The growth fund's page in the activity hall; a VIP4 player buys it for 1200 gold after the cost dialog, then takes
    // the level-20 tier's 600 gold from its detail panel.
    [Fact]
    public void TheGrowthFundIsBoughtForItsGold()
    {
        GrowFundOpen(1500, 4);

        string output = Play("click huodong\nwait 1s\nshow\nclick Btns/Buy\nwait 1\nshow\nclick ButtonOk\nwait 1s\nshow\nclick Btns/Buy\nwait 1\nclick GetItem(Clone)/Button\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ChengZhangJiJin(Clone)/Content/Price <dfLabel> \"1200\"", shown[1]);
        Assert.Contains("ChengZhangJiJin(Clone)/Content/Gain <dfLabel> \"1400\"", shown[1]);
        Assert.Contains("ConsumePanel/ShowGoldCount <dfLabel> \"1200\"", shown[2]);
        Assert.Contains("ConsumePanel/ShowTextRight <dfLabel> \"" + Str("chengzhangjijin_tip7") + "\"", shown[2]);
        Assert.Contains("MessageBox(Clone)/ShowTipTitle <dfLabel> \"" + Str("tip_title") + "\"", shown[2]);
        Assert.Contains("MessageBox(Clone)/ButtonCancel <dfButton> \"" + Str("cancel") + "\"", shown[2]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"300\"", shown[3]);
        Assert.Contains("Btns/Buy <dfButton> \"Take\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Growth fund bought: gold comes back as you level up.\"", shown[3]);
        Assert.Contains("GetItem(Clone)/Taken <dfSprite>", shown[4]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"900\"", shown[4]);
        Stand.Role r = Saved();
        Assert.Equal(900, r[Prop.goldCoin]);
        Assert.Equal(1 | 1 << 1, r[Prop.growupFoundationRecord]);
    }

    // Below VIP4 the page refuses with its own hint and sends nothing.
    [Fact]
    public void TheGrowthFundNeedsVip4()
    {
        GrowFundOpen(1500, 3);

        string output = Play("click huodong\nwait 1s\nclick Btns/Buy\nwait 1\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"The growth fund needs VIP4.\"", output);
        Assert.DoesNotContain("MessageBox(Clone)", output);
        Stand.Role r = Saved();
        Assert.Equal(1500, r[Prop.goldCoin]);
        Assert.Equal(0, r[Prop.growupFoundationRecord]);
    }

    // The daily charge page in the hall (after the recruit's and the exchange's): day 1 still needs today's 30 yuan, whose tip's OK opens the store; the paid
    // 300-gold order (30 yuan) reaches it, and day 1's prize is taken when the hall opens again. Day 2 waits for another day.
    [Fact]
    public void TheDailyChargeRewardFollowsTodaysPaidOrder()
    {
        Player(100, r => r.PaidOrders.Add(3));
        Stand.Players world = Stand.Players.Load(state);
        world.Activities[22] = new Stand.ActivityLimit();
        world.DailyCharge = new Stand.DailyChargeEvent { StandardYuan = 30, Begin = Stand.Players.Now() - 3600, Close = Stand.Players.Now() + 3 * 24 * 3600 };
        world.DailyCharge.Days.Add(new System.Collections.Generic.List<Stand.Prize> { new Stand.Prize { Type = 11, Count = 50 } });
        world.DailyCharge.Days.Add(new System.Collections.Generic.List<Stand.Prize> { new Stand.Prize { Type = 12, Count = 5000 } });
        world.Save(state);

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick Button 1\nwait 1\nshow\nclick ButtonOk\nwait 1\nclick ItemPanel3/Button\nwait 1s\n" +
            "click CloseButton\nclick Bkg/Close\nwait 1\nclick huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nclick Button 1\nwait 1s\nshow\nclick Button 1\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("DailyChargeRow(Clone)/Title <dfLabel> \"Day 1: charge 30 yuan\"", shown[1]);
        Assert.Contains("MessageBox(Clone)/CommonPanel/ShowTextCommon <dfLabel> \"" + string.Format(Str("dailycharge_not_qualified_tip_2"), 30) + "\"", shown[2]);
        Assert.Contains("DailyChargeRow(Clone)/Received <dfSprite>", shown[3]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"480\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Charge again on another day for this prize.\"", shown[4]);
        Stand.Role r = Saved();
        Assert.Equal(480, r[Prop.goldCoin]);
        Assert.Equal(new[] { 1 }, r.DailyChargeTaken);
    }

    static Stand.TierEvent Tiers(long close, int need1, int need2)
    {
        Stand.TierEvent e = new Stand.TierEvent { Begin = Stand.Players.Now() - 3600, Close = Stand.Players.Now() + close };
        e.Tiers.Add(new Stand.Tier { Need = need1, Prizes = { new Stand.Prize { Type = 12, Count = 5000 } } });
        e.Tiers.Add(new Stand.Tier { Need = need2, Prizes = { new Stand.Prize { Type = 11, Count = 50 } } });
        return e;
    }

    // The cumulative charge page in the hall: the paid 300-gold order (30 yuan) reaches the first tier, whose prize is taken once.
    [Fact]
    public void TheCumulativeChargeTierFollowsThePaidOrder()
    {
        Player(100, r => r.PaidOrders.Add(3));
        Stand.Players world = Stand.Players.Load(state);
        world.Activities[10] = new Stand.ActivityLimit();
        world.ChargeSum = Tiers(3 * 24 * 3600, 30, 100);
        world.Save(state);

        string output = Play("click gold_add\nwait 1\nclick ItemPanel3/Button\nwait 1s\nclick CloseButton\nclick huodong\nwait 1s\nclick \"ItemButton(Clone)\" 2\nwait 1s\nshow\n" +
            "click GetPresent/button 2\nclick GetPresent/button 1\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ChongZLJView(Clone)/ZongErLabel <dfLabel> \"Charged so far: 30 yuan\"", shown[1]);
        Assert.Contains("ItemHorizontal(Clone)/Des <dfLabel> \"Charge 100 yuan\"", shown[1]);
        Assert.Contains("sliver_value <dfLabel> \"55000\"", shown[2]);
        Assert.Contains("? GetPresent/button can't be clicked", output);
        Stand.Role r = Saved();
        Assert.Equal(55000, r[Prop.silverCoin]);
        Assert.Equal(new[] { 1 }, r.ChargeSumTaken);
    }

    void SpendEvent(long close)
    {
        Player(250, r => { r[Prop.vipLevel] = 2; r[Prop.vipChargeGold] = 300; });
        Stand.Players world = Stand.Players.Load(state);
        world.Activities[11] = new Stand.ActivityLimit();
        world.SpendSum = Tiers(close, 100, 500);
        world.Save(state);
    }

    // Gold spent on the VIP bag counts toward the cumulative spend page, whose first tier's prize is then taken.
    [Fact]
    public void GoldSpentReachesTheCumulativeSpendTier()
    {
        SpendEvent(3 * 24 * 3600);

        string output = Play("click vip\nwait 1\nclick VIPPackagePurchase\nwait 1\nclick HintButton\nwait 1s\nclick CloseBtn\nclick huodong\nwait 1s\n" +
            "click \"ItemButton(Clone)\" 2\nwait 1s\nshow\nclick GetPresent/button 1\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("XiaoFeiLJView(Clone)/ZongErLabel <dfLabel> \"Spent so far: 200 gold\"", shown[1]);
        Assert.Contains("sliver_value <dfLabel> \"75000\"", shown[2]);
        Stand.Role r = Saved();
        Assert.Equal(200, r[Prop.xiaofei_count]);
        Assert.Equal(1 << 1, r[Prop.xiaofei_prize]);
        Assert.Equal(75000, r[Prop.silverCoin]);
    }

    // Once the spend event has closed the page gives its own hint and no tier opens.
    [Fact]
    public void AClosedSpendEventGivesItsHint()
    {
        SpendEvent(-60);

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 2\nwait 1s\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"The cumulative spend event is not running.\"", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Equal(0, Saved()[Prop.xiaofei_time]);
    }

    // The charge ranking page: the paid 300-gold order ranks the player second behind a rival's 500; the last period's standings pop up.
    [Fact]
    public void ThePaidOrderEntersTheChargeRanking()
    {
        Player(100, r => r.PaidOrders.Add(3));
        Stand.Players world = Stand.Players.Load(state);
        Stand.Role rival = new Stand.Role { Id = 99, Name = "Rival" };
        rival.ChargeLog.Add(new long[] { Stand.Players.Now() - 60, 500 });
        world.Accounts["rival"] = new Stand.Account { Name = "rival", Password = "x", Role = rival };
        world.Activities[23] = new Stand.ActivityLimit();
        world.Rank = new Stand.ChargeRank { Begin = Stand.Players.Now() - 3600, Close = Stand.Players.Now() + 24 * 3600, Limit = 100 };
        for (int i = 0; i < 3; i++) world.Rank.Prizes.Add(new System.Collections.Generic.List<Stand.Prize> { new Stand.Prize { Type = 11, Count = 300 - 100 * i } });
        world.Rank.Last.Add(new Stand.RankEntry { Name = "Champion", ShowType = Stand.Players.MainHeroType(0), Gold = 123456 });
        world.Save(state);

        string output = Play("click gold_add\nwait 1\nclick ItemPanel3/Button\nwait 1s\nclick CloseButton\nclick huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\n" +
            "click LastRankBtn\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ChongZRankPanel(Clone)/CurRank <dfLabel> \"You charged 300 gold: rank 2\"", shown[1]);
        Assert.Contains("RankNum/Name <dfLabel> \"Rival\"", shown[1]);
        Assert.Contains("YuanBao/Count <dfLabel> \"500\"", shown[1]);
        Assert.Contains("Prizes/Prize1/Count <dfLabel> \"200\"", shown[1]);
        Assert.Contains("RankSlot(Clone)/Name <dfLabel> \"Champion\"", shown[2]);
        Assert.Contains("RankSlot(Clone)/YuanBao/Count <dfLabel> \"12\u4e07\"", shown[2]);
    }

    // The last period's standings close on their popup's close button.
    [Fact]
    public void TheLastChargeRankingPopupCloses()
    {
        Player(100);
        Stand.Players world = Stand.Players.Load(state);
        world.Activities[23] = new Stand.ActivityLimit();
        world.Rank = new Stand.ChargeRank { Begin = Stand.Players.Now() - 3600, Close = Stand.Players.Now() + 24 * 3600, Limit = 100 };
        for (int i = 0; i < 3; i++) world.Rank.Prizes.Add(new System.Collections.Generic.List<Stand.Prize> { new Stand.Prize { Type = 11, Count = 300 - 100 * i } });
        world.Rank.Last.Add(new Stand.RankEntry { Name = "Champion", ShowType = Stand.Players.MainHeroType(0), Gold = 123456 });
        world.Save(state);

        string[] shown = Shown(Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nclick LastRankBtn\nwait 1\nshow\nclick RankPop(Clone)/Close\nwait 1\nshow"));

        Assert.Contains("RankSlot(Clone)/Name <dfLabel> \"Champion\"", shown[1]);
        Assert.DoesNotContain("RankPop(Clone)", shown[2]);
    }

    // The double charge page: an order paid during today's running slot puts the player on that slot's list.
    [Fact]
    public void APaidOrderJoinsTheRunningDoubleChargeSlot()
    {
        Player(100, r => r.PaidOrders.Add(2));
        Stand.Players world = Stand.Players.Load(state);
        world.Activities[24] = new Stand.ActivityLimit();
        world.Double = new Stand.DoubleCharge { Begin = Stand.Players.Now() - 3600, Close = Stand.Players.Now() + 24 * 3600 };
        world.Double.Slots.Add(new[] { 0, 0, 23, 59 });
        for (int i = 0; i < 3; i++) world.Double.Slots.Add(new[] { 1, 5, 1, 5 });
        world.Save(state);

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick ChargeBtn\nwait 1\nclick ItemPanel2/Button\nwait 1s\nclick CloseButton\n" +
            "click \"ItemButton(Clone)\" 3\nwait 1s\nclick RankBtn1\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("Times/TimeLabel1 <dfLabel> \"0:00\u2014\u201423:59\"", shown[1]);
        Assert.Contains("Times/TimeLabel2 <dfLabel> \"1:05\u2014\u20141:05\"", shown[1]);
        Assert.DoesNotContain("RankBtn1", shown[1]);
        Assert.Contains("RankPop(Clone)/Title <dfLabel> \"Charged in this slot\"", shown[2]);
        Assert.Contains("RankSlot(Clone)/Name <dfLabel> \"Payer\"", shown[2]);
        Assert.Contains("RankSlot(Clone)/YuanBao/Count <dfLabel> \"60\"", shown[2]);
        Assert.Equal(160, Saved()[Prop.goldCoin]);
    }
}
