extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// Jobs 65 to 69 from the program's start: a returning player in the main city taps the hero statue or the trial hall, against the server stand-in.
public class PvpJobTests : PlayerRun
{
    public PvpJobTests() : base("fighter")
    {
    }

    Stand.Players Player(int level, Action<Stand.Role> setup = null)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "fighter", "pw1234", "Fighter", level, 50000, 1000);
        if (setup != null) setup(players.Accounts["fighter"].Role);
        players.Save(state);
        return players;
    }

    // The player with two more heroes of its level in the lineup (places 2 and 3).
    void ThreeHeroes(int level, Action<Stand.Role> setup = null)
    {
        Stand.Players all = Player(level, setup);
        for (int order = 2; order <= 3; order++)
        {
            Stand.Cortege hero = all.NewCortege(110013000 + order);
            hero[server::cortegePropertyDef.level] = level;
            hero[server::cortegePropertyDef.equipOrder] = order;
            all.Accounts["fighter"].Role.Corteges.Add(hero);
        }
        all.Save(state);
    }

    // From the hero statue: what each "show" printed.
    new string[] Play(string script)
    {
        return Shown(base.Play("click zhuchengdiaoxiang\nwait 1s\n" + script));
    }

    // Job 65: the statue opens the arena; a first visit enters the role after the last order held, with that order's prize;
    // the top-20 list shows the holders (a role among the robots), the news list the role's fights.
    [Fact]
    public void TheArenaRanksTheRoleAndListsTheTop20AndItsFights()
    {
        Player(20, r =>
        {
            r[Prop.teamFightCapacity] = 1234;
            r.TopNews.Add(new Stand.TopNews { SrcId = r.Id, SrcWin = true, DesName = "Rival", DesLevel = 30, DesShowType = Stand.Players.MainHeroType(0), OldOrder = 30, NewOrder = 25, Time = 1700000000 });
        });
        Stand.Players all = GameRun.ReturningPlayer(state, "rival", "pw1234", "Rival", 30);
        all.Accounts["rival"].Role.TopOrder = 5;
        all.Save(state);

        string[] shown = Play("show\nclick LineupBtn\nwait 1s\nshow\nclick \"HeroRankingList(Clone)/CloseBtn\"\nclick ShowNewsBtn\nwait 1s\nshow");

        Assert.Contains("RootPanel/MyRanking <dfLabel> \"21\"", shown[1]);
        Assert.Contains("RootPanel/MyFightPoint <dfLabel> \"1234\"", shown[1]);
        Assert.Contains("Price2 <dfLabel> \"50\"", shown[1]);
        Assert.Contains("PlayerName <dfLabel> \"Rival\"", shown[2]);
        Assert.Contains("PlayerRanking <dfLabel>", shown[2]);
        Assert.Contains("Name <dfLabel> \"Rival\"", shown[3]);
        Assert.Contains("UpLevel <dfLabel> \"5\"", shown[3]);
        Assert.Equal(21, Saved().TopOrder);
    }

    // Job 67: the trial hall (pijingzhanji) lists the trial activities; the training ground's slot (the fourth) opens the muster,
    // with today's entries. A side with entries left refuses a purchase; the other, with none, buys one for the gold asked.
    [Fact]
    public void TheMusterBuysAnEntryOnceNoneAreLeft()
    {
        Player(20, r =>
        {
            r.ShachangDay = Stand.Players.Now() / 86400;
            r[Prop.shachangdianbingWuCanCount] = 0;
            r[Prop.shachangdianbingWenCanCount] = 2;
        });

        string output = GameRun.Run(GameRun.Login("fighter", "pw1234") + "wait 4s\nclick pijingzhanji/pijingzhanji\nwait 1s\nclick ItemImage 4\nwait 1\nshow\n" +
            "click RightAddTime\nwait 1\nshow\nclick LeftAddTime\nwait 1\nclick ButtonOk\nwait 1s\nshow", data, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("LeftTimeCount <dfLabel> \"Entries left: 0/2\"", shown[1]);
        Assert.Contains("RightTimeCount <dfLabel> \"Entries left: 2/2\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"shachang_not_yet_buy\"", shown[2]);
        Assert.Contains("LeftTimeCount <dfLabel> \"Entries left: 1/2\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(1, role[Prop.shachangdianbingWuCanCount]);
        Assert.Equal(1, role[Prop.shachangdianbingWuBuyCount]);
        Assert.Equal(980, role[Prop.goldCoin]);
    }

    // Job 65, the challenge: a tap on a rival's figure opens the challenge, the fight is played and won in the client, and the
    // role takes the rival's order (the rival the role's), for the stamina a fight takes, with reputation and silver.
    [Fact]
    public void ATapOnARivalChallengesHimAndAWinTakesHisOrder()
    {
        ThreeHeroes(20);
        Stand.Players all = GameRun.ReturningPlayer(state, "rival", "pw1234", "Rival", 1);
        all.Accounts["rival"].Role.TopOrder = 13;
        all.Accounts["rival"].Role[Prop.showType] = 110013001;
        all.Save(state);

        string[] shown = Play("click \"110013001(Clone)\"\nwait 1s\nshow\nclick FightBtn\nwait 6s\nclick Skip\nwait 3s\nshow\nclick continue_panel\nwait 2s\nclick RewardControl_3\nwait 2s\nshow\nclick continue_panel\nwait 3s\nshow");
        Assert.Contains("HeroVS(Clone)/Name <dfLabel> \"Rival\"", shown[1]);
        Assert.Contains("HeroVS(Clone)/PaiMing <dfLabel> \"13\"", shown[1]);
        Assert.Contains("Player_right/player_name <dfLabel> \"Rival\"", shown[2]);
        Assert.Contains("Reward_1/Reward_value <dfLabel> \"+10\"", shown[2]);
        Assert.Contains("Reward_3/Reward_value <dfLabel> \"+1000\"", shown[2]);
        bool silverCard = shown[3].Contains("reward_name_3 <dfLabel> \"Silverx1000\"");
        Assert.True(silverCard || shown[3].Contains("reward_name_3 <dfLabel> \"Goldx5\""), shown[3]);
        Assert.Contains("RootPanel/MyRanking <dfLabel> \"13\"", shown[4]);
        Assert.Contains("energy_value <dfLabel> \"58/30\"", shown[4]);
        Stand.Players after = Stand.Players.Load(state);
        Stand.Role role = after.Accounts["fighter"].Role, rival = after.Accounts["rival"].Role;
        Assert.Equal(13, role.TopOrder);
        Assert.Equal(21, rival.TopOrder);
        Assert.Equal(10, role[Prop.reputation]);
        Assert.Equal(silverCard ? 52000 : 51000, role[Prop.silverCoin]);
        Assert.Equal(silverCard ? 1000 : 1005, role[Prop.goldCoin]);
        Assert.Equal(21, rival.TopNews[0].NewOrder);
        Assert.True(role.TopNews[0].SrcWin);
    }

    // Job 65: a fight in the news replays (the fight scene, then the arena again); the honour shop opens from the arena; a challenge
    // with less stamina than a fight takes offers the stamina purchase and sends nothing.
    [Fact]
    public void TheNewsReplaysAFightAndTooLittleStaminaOffersThePurchase()
    {
        Player(20, r =>
        {
            r[Prop.energy] = 1;
            r.TopNews.Add(new Stand.TopNews { SrcId = r.Id, SrcWin = false, DesName = "LiYun", DesLevel = 30, DesShowType = Stand.Players.MainHeroType(0), OldOrder = 21, NewOrder = 21, Time = 1700000000, VideoId = 7, DesType = 2, DesId = 15, Seed = 1234 });
        });
        Stand.Players all = GameRun.ReturningPlayer(state, "rival", "pw1234", "Rival", 1);
        all.Accounts["rival"].Role.TopOrder = 13;
        all.Accounts["rival"].Role[Prop.showType] = 110013001;
        all.Save(state);
        string[] shown = Play("click ShowNewsBtn\nwait 1s\nclick CheckBtn\nwait 6s\nshow\nclick Skip\nwait 3s\nclick HonourShopBtn\nwait 1s\nshow\n" +
            "click \"TokenShop(Clone)/CloseBtn\"\nwait 1\nclick \"110013001(Clone)\"\nwait 1s\nclick FightBtn\nwait 1s\nshow");

        Assert.Contains("scene gongdian", shown[1]);
        Assert.Contains("FightUI(Clone)/RootPanel/Skip <dfButton>", shown[1]);
        Assert.Contains("RootPanel/MyRanking <dfLabel> \"21\"", shown[2]);
        Assert.Contains("TokenShop(Clone)/ScrollPanel/TokenShopItem(Clone)/Item1/Price1 <dfLabel> \"50\"", shown[2]);
        Assert.Contains("buy_item(Clone)/cur_price <dfLabel> \"20\"", shown[3]);
        Assert.DoesNotContain("HeroVS(Clone)", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(1, role[Prop.energy]);
        Assert.Equal(21, role.TopOrder);
    }

    // Job 65's tutorial on a first visit: its pointer goes through the arena (who may be challenged, the top three) to a rival's
    // figure, whose challenge opens.
    [Fact]
    public void TheFirstVisitsTutorialPointsToARivalsChallenge()
    {
        Player(20, r => r.Activities.Remove(1));
        string[] shown = Play("wait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\nclick Tutorial_Trigger\nwait 1s\nshow");

        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"challengeable\"", shown[1]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"top_three\"", shown[2]);
        Assert.DoesNotContain("HeroVS(Clone)", shown[2]);
        Assert.Contains("HeroVS(Clone)/PaiMing <dfLabel> \"13\"", shown[3]);
    }

    // A level-30 VIP 2 player (fights at double speed) with three heroes in the lineup; Ggzj opens pass-and-slay (the trial hall's
    // seventh slot).
    void GgzjPlayer(Action<Stand.Role> setup)
    {
        ThreeHeroes(30, r =>
        {
            r[Prop.vipLevel] = 2;
            if (setup != null) setup(r);
        });
    }

    const string Ggzj = "click pijingzhanji/pijingzhanji\nwait 1s\nclick ItemImage 7\nwait 2s\n";

    // Job 69: a round ahead of the current one is refused with the code's tip; the current round's fight is played and won in the
    // client for its coins; the passed round's box gives silver; the buff shop sells a buff for coins, put on the hero chosen.
    [Fact]
    public void PassAndSlayWinsARoundOpensItsBoxAndBuysABuff()
    {
        GgzjPlayer(null);
        string[] shown = Shown(base.Play(Ggzj + "click guoguanzhanjiang(Clone)/collider/2\nwait 1\nshow\n" +
            "click guoguanzhanjiang(Clone)/collider/1\nwait 1\nshow\nclick root_panel/FightPanel/ChoosePanel/0\nwait 6s\nclick SpeedSprite\nwait 25s\n" +
            "click continue_panel\nwait 3s\nshow\nclick guoguanzhanjiang(Clone)/box/prize_1\nwait 1s\nshow\nclick root_panel/FightPanel/BuffShopBtn\nwait 1\n" +
            "click GGZJBuffShop(Clone)/goods/goods3/buy\nclick ChooseTargetPanel/MyLineupPanel/Panel/cortege2\n" +
            "click ChooseTargetPanel/MyLineupPanel/BufBtn\nwait 1s\nshow"));

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"guoguan_tip\"", shown[1]);
        Assert.Contains("FightPanel/EnemyPanel/level <dfLabel> \"2\"", shown[2]);
        Assert.Contains("scene qiuling", shown[3]);
        Assert.Contains("root_panel/CurCoin/value <dfLabel> \"10\"", shown[3]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Silverx500\"", shown[4]);
        Assert.Contains("GGZJBuffShop(Clone)/CurCoin/value <dfLabel> \"0\"", shown[5]);
        Assert.Contains("GGZJBuffShop(Clone)/goods/goods3/soldout <dfPanel>", shown[5]);
        Stand.Role role = Saved();
        Assert.Equal(2, role.GgzjRound);
        Assert.Equal(0, role.GgzjCoin);
        Assert.Empty(role.GgzjBoxes);
        Assert.Equal(50500, role[Prop.silverCoin]);
        Assert.True(role.GgzjShop[2].Sold);
    }

    // Job 69's reset: refused while a passed round's box is closed (the code's tip); once it is opened, the coins become exploit
    // (a hundredth, rounded up) and as much silver, and the run starts again; a second reset the same day is refused.
    [Fact]
    public void PassAndSlayResetsOnceADayWithEveryBoxOpened()
    {
        GgzjPlayer(r =>
        {
            r.GgzjRound = 5;
            r.GgzjCoin = 150;
            r.GgzjBoxes.Add(4);
        });
        string[] shown = Shown(base.Play(Ggzj + "click ResetBtn\nwait 1\nshow\nclick guoguanzhanjiang(Clone)/box/prize_4\nwait 1s\n" +
            "click SureButton\nclick ResetBtn\nwait 1\nshow\nclick root_panel/ResetPanel/main/btn\nwait 1s\nclick ResetBtn\nwait 1\nshow"));

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"guoguan_tip_3\"", shown[1]);
        Assert.Contains("ResetPanel/main/count/jungong/value <dfLabel> \"2\"", shown[2]);
        Assert.Contains("ResetPanel/main/count/junliang/value <dfLabel> \"150\"", shown[2]);
        Assert.Contains("root_panel/CurCoin/value <dfLabel> \"0\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"guoguan_tip_2\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(1, role.GgzjRound);
        Assert.Equal(0, role.GgzjCoin);
        Assert.Equal(2, role[Prop.exploit]);
        Assert.Equal(50000 + 2000 + 150, role[Prop.silverCoin]);
    }

    // Job 44, the exploit shop (opened from pass-and-slay): goods bought for exploit once each; one dearer than the exploit left
    // gives the code's tip and sends nothing.
    [Fact]
    public void TheExploitShopSellsForExploit()
    {
        GgzjPlayer(r => r[Prop.exploit] = 60);
        string[] shown = Shown(base.Play(Ggzj + "click ExploitShopBtn\nwait 1s\nshow\nclick Exchange 2\nwait 1\nclick SureBtn\nwait 1s\nshow\n" +
            "click SureButton\nwait 1\nclick Exchange 1\nwait 1\nshow"));

        Assert.Contains("ExploitShop(Clone)/CurrentGhostPanel/CTCount <dfLabel> \"60\"", shown[1]);
        Assert.Contains("SpiritGoodsScrollItem(Clone)/Goods2/Price <dfLabel> \"50\"", shown[1]);
        Assert.Contains("ExploitShop(Clone)/CurrentGhostPanel/CTCount <dfLabel> \"10\"", shown[2]);
        Assert.Contains("SpiritGoodsScrollItem(Clone)/Goods2/SoldOut <dfSprite>", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"ITEM_NAME_1100003x1\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"notenoughexploit\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(10, role[Prop.exploit]);
        Assert.True(role.ExploitGoods[1].SoldOut);
        Assert.False(role.ExploitGoods[0].SoldOut);
        Assert.Contains(role.Bag, i => i.TypeId == 1100003);
    }
}
