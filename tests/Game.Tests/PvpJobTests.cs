extern alias server;

using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// From the program's start: a returning player in the main city taps the hero statue or the trial hall, against the server stand-in.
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

    // The statue opens the arena; a first visit enters the role after the last order held, with that order's prize;
    // the top-20 list shows the holders (a role among the robots), the news list the role's fights.
    [Fact]
    public void TheArenaRanksTheRoleAndListsTheTop20AndItsFights()
    {
        Player(20, r =>
        {
            r.TopNews.Add(new Stand.TopNews { SrcId = r.Id, SrcWin = true, DesName = "Rival", DesLevel = 30, DesShowType = Stand.Players.MainHeroType(0), OldOrder = 30, NewOrder = 25, Time = 1700000000 });
        });
        Stand.Players all = GameRun.ReturningPlayer(state, "rival", "pw1234", "Rival", 30);
        all.Accounts["rival"].Role.TopOrder = 5;
        all.Save(state);

        string[] shown = Play("show\nclick LineupBtn\nwait 1s\nshow\nclick \"HeroRankingList(Clone)/CloseBtn\"\nclick ShowNewsBtn\nwait 1s\nshow");

        Assert.Contains("RootPanel/MyRanking <dfLabel> \"21\"", shown[1]);
        Assert.Contains("RootPanel/MyFightPoint <dfLabel> \"" + Saved()[Prop.teamFightCapacity] + "\"", shown[1]);
        Assert.Contains("Price2 <dfLabel> \"50\"", shown[1]);
        Assert.Contains("PlayerName <dfLabel> \"Rival\"", shown[2]);
        Assert.Contains("PlayerRanking <dfLabel>", shown[2]);
        Assert.Contains("Name <dfLabel> \"Rival\"", shown[3]);
        Assert.Contains("UpLevel <dfLabel> \"5\"", shown[3]);
        Assert.Equal(21, Saved().TopOrder);
    }

    // The trial hall (pijingzhanji) lists the trial activities; the training ground's slot (the fourth) opens the muster,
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
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("shachang_not_yet_buy") + "\"", shown[2]);
        Assert.Contains("LeftTimeCount <dfLabel> \"Entries left: 1/2\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(1, role[Prop.shachangdianbingWuCanCount]);
        Assert.Equal(1, role[Prop.shachangdianbingWuBuyCount]);
        Assert.Equal(980, role[Prop.goldCoin]);
    }

    // The arena's challenge: a tap on a rival's figure opens the challenge, the fight (of the role's one hero, its id going on
    // from the server's state) is played and won in the client, and the role takes the rival's order (the rival the role's), for
    // the stamina a fight takes, with reputation and silver.
    [Fact]
    public void ATapOnARivalChallengesHimAndAWinTakesHisOrder()
    {
        Player(20);
        Stand.Players all = GameRun.ReturningPlayer(state, "rival", "pw1234", "Rival", 1);
        all.NextFightId = 40;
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
        Assert.Equal(40, role.TopNews[0].VideoId);
    }

    // A fight in the news replays (the fight scene, then the arena again); the honour shop opens from the arena; a challenge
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

    // The arena's tutorial on a first visit: its pointer goes through the arena (who may be challenged, the top three) to a rival's
    // figure, whose challenge opens.
    [Fact]
    public void TheFirstVisitsTutorialPointsToARivalsChallenge()
    {
        Player(20, r => r.Activities.Remove(1));
        string[] shown = Play("wait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\nshow\nclick Tutorial_Trigger\nwait 1s\nclick Tutorial_Trigger\nwait 1s\nshow");

        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("challengeable") + "\"", shown[1]);
        Assert.Contains("TutorialDialog(Clone)/Dialog <dfLabel> \"" + Str("top_three") + "\"", shown[2]);
        Assert.DoesNotContain("HeroVS(Clone)", shown[2]);
        Assert.Contains("HeroVS(Clone)/PaiMing <dfLabel> \"13\"", shown[3]);
    }

    // A level-30 VIP 2 player (fights at double speed) with three heroes in the lineup; Ggzj opens pass-and-slay (the trial hall's
    // sixth slot, before Loulan's).
    void GgzjPlayer(Action<Stand.Role> setup)
    {
        ThreeHeroes(30, r =>
        {
            r[Prop.vipLevel] = 2;
            if (setup != null) setup(r);
        });
    }

    const string Ggzj = "click pijingzhanji/pijingzhanji\nwait 1s\nclick ItemImage 6\nwait 2s\n";

    // A round ahead of the current one is refused with the code's tip; the current round's fight is played and won in the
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

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("guoguan_tip") + "\"", shown[1]);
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

    // Pass-and-slay's reset: refused while a passed round's box is closed (the code's tip); once it is opened, the coins become exploit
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

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("guoguan_tip_3") + "\"", shown[1]);
        Assert.Contains("ResetPanel/main/count/jungong/value <dfLabel> \"2\"", shown[2]);
        Assert.Contains("ResetPanel/main/count/junliang/value <dfLabel> \"150\"", shown[2]);
        Assert.Contains("root_panel/CurCoin/value <dfLabel> \"0\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("guoguan_tip_2") + "\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(1, role.GgzjRound);
        Assert.Equal(0, role.GgzjCoin);
        Assert.Equal(2, role[Prop.exploit]);
        Assert.Equal(50000 + 2000 + 150, role[Prop.silverCoin]);
    }

    // The exploit shop (opened from pass-and-slay): goods bought for exploit once each; one dearer than the exploit left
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
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("ITEM_NAME_1100003") + "x1\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("notenoughexploit") + "\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(10, role[Prop.exploit]);
        Assert.True(role.ExploitGoods[1].SoldOut);
        Assert.False(role.ExploitGoods[0].SoldOut);
        Assert.Contains(role.Bag, i => i.TypeId == 1100003);
    }

    // The muster's fight: a side with no entries left is refused by the screen; the other is fought at the difficulty
    // the role's level allows (at triple speed) and won, taking an entry and paying that difficulty's prize.
    [Fact]
    public void TheMusterFightTakesAnEntryAndPaysItsPrize()
    {
        Player(20, r =>
        {
            r.ShachangDay = Stand.Players.Now() / 86400;
            r[Prop.shachangdianbingWuCanCount] = 2;
            r[Prop.vipLevel] = 2;
        });

        string output = base.Play("click pijingzhanji/pijingzhanji\nwait 1s\nclick ItemImage 4\nwait 1\n" +
            "click Goin 2\nwait 1\nclick SureBtn\nwait 1\nshow\nclick \"DianBingDetail/CloseBtn\"\nclick Goin\nwait 1\nclick SureBtn\n" +
            "wait 5s\nclick SpeedSprite\nclick SpeedSprite\nwait 18s\nclick continue_panel\nwait 2s\nshow\nclick continue_panel\nwait 3s\nshow");
        string[] shown = output.Split("== shown:");
        Assert.Contains("DianBingDetail/Title/TitleText <dfLabel> \"" + Str("wendebingchang") + "\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("no_fight_count") + "\"", shown[1]);
        Assert.Contains("Reward_odd(Clone)/reward_name1 <dfLabel> \"Silver\\nx2000\"", shown[2]);
        Assert.Contains("LeftTimeCount <dfLabel> \"Entries left: 1/2\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(1, role[Prop.shachangdianbingWuCanCount]);
        Assert.Equal(52000, role[Prop.silverCoin]);
        Assert.Equal(0, role.ShachangFightId);
    }

    // The trial hall's Loulan slot opens the expedition; the march shows three rivals (a refresh, with none left today,
    // is refused by the screen); the weakest is challenged, the fight reckoned by the client is played (skipped to its end)
    // and won: a chance used, its score and silver, a streak begun and the role first in the top list.
    [Fact]
    public void TheExpeditionFightsARivalAndScores()
    {
        Stand.Players players = Player(40);
        Stand.Role role = players.Accounts["fighter"].Role;
        role.LoulanDay = Stand.Players.Now() / 86400;
        role.LoulanChances = 5;
        role.LoulanSeed = 1000;
        int order = 2;
        foreach (int type in new[] { 110013028, 110022074 })
        {
            Stand.Cortege hero = players.NewCortege(type);
            hero[server::cortegePropertyDef.level] = 40;
            hero[server::cortegePropertyDef.equipOrder] = order++;
            role.Corteges.Add(hero);
        }
        players.Save(state);

        string[] shown = base.Play("click pijingzhanji/pijingzhanji\nwait 1s\nclick ItemImage 7\nwait 1s\n" +
            "click Arrow\nwait 2s\nclick RefreshBtn\nshow\nclick Touch2\nwait 1\nshow\nclick Fight\nwait 6s\nclick Skip\nwait 3s\nshow\n" +
            "click continue_panel\nwait 3s\nclick ListBtn\nwait 1\nshow").Split("== shown:");

        Assert.Contains("Info/RefreshBtn <dfButton> \"Refresh (0/3)\" [gray]", shown[1]);
        Assert.Contains("Info/Times <dfLabel> \"5/5\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("loulan_refresh_tip") + "\"", shown[1]);
        Assert.Contains("EnemyDetail(Clone)/DesPanel/Name <dfLabel> \"QianBao\"", shown[2]);
        Assert.Contains("EnemyDetail(Clone)/DesPanel/Level <dfLabel> \"Lv.37\"", shown[2]);
        Assert.Contains("Player_right/player_name <dfLabel> \"QianBao\"", shown[3]);
        Assert.Contains("Reward_1/Reward_value <dfLabel> \"+10\"", shown[3]);
        Assert.Contains("Reward_3/Reward_value <dfLabel> \"+100\"", shown[3]);
        Assert.Contains("Info/Times <dfLabel> \"4/5\"", shown[4]);
        Assert.Contains("Info/PaiMing <dfLabel> \"1\"", shown[4]);
        Assert.Contains("Buttom/ExternPoint <dfLabel> \"Streak bonus: +2\"", shown[4]);
        Assert.Contains("TopItem(Clone)/Name <dfLabel> \"Fighter\"", shown[4]);
        Assert.Contains("TopItem(Clone)/Point <dfLabel> \"10\"", shown[4]);
        Stand.Role saved = Saved();
        Assert.Equal(10, saved.LoulanScore);
        Assert.Equal(1, saved.LoulanStreak);
        Assert.Equal(4, saved.LoulanChances);
        Assert.Equal(50100, saved[Prop.silverCoin]);
        Assert.Equal(0, saved.LoulanFightId);
    }

    // The trial hall's treasure slot opens the snatch; horses: a weaker role's rob of a shard, repelled, in a report, its
    // fight replayed (skipped to its end) and the report read; five shards composed into their treasure, too few of the next refused by the screen, a rob of the weakest rival (rate 100) played (skipped to
    // its end) and won: its shard (its icon drawn), silver and a card (no shard mark on the silver cards); then two hours of protection bought for gold.
    [Fact]
    public void TheSnatchRobsAShardAndComposesATreasure()
    {
        GameRun.ReturningPlayer(state, "rival", "pw1234", "Rival", 10);
        Stand.Players players = Player(20, r =>
        {
            r.ItemDebris[3063004] = 2;
            r.ItemDebris[3063005] = 5;
        });
        Stand.Role role = players.Accounts["fighter"].Role;
        int order = 2;
        foreach (int type in new[] { 110013028, 110022074 })
        {
            Stand.Cortege hero = players.NewCortege(type);
            hero[server::cortegePropertyDef.level] = 20;
            hero[server::cortegePropertyDef.equipOrder] = order++;
            role.Corteges.Add(hero);
        }
        players.Save(state);
        // The rival (a lone level-10 hero) robs the player's horse shard and is repelled by the three level-20 heroes.
        string robbed = GameRun.Run(GameRun.Login("rival", "pw1234") + "wait 4s\nclick pijingzhanji/pijingzhanji\nwait 1s\nclick ItemImage 1\nwait 1s\n" +
            "click HorseSprite\nwait 2s\nclick zhangpeng_big_1\nclick zhangpeng_big_2\nclick zhangpeng_big_3\nwait 1\nclick qiangx1\nwait 6s\nclick Skip\nwait 3s\nshow", null, state);

        Assert.Contains("FightEndFail(Clone)", robbed);

        string[] shown = base.Play("click pijingzhanji/pijingzhanji\nwait 1s\nclick ItemImage 1\nwait 1s\n" +
            "click HorseSprite\nwait 2s\nshow\nclick ReportBtn\nwait 1\nshow\nclick play\nwait 6s\nclick Skip\nwait 3s\nshow\nclick ReportBtn\nclick close_btn\n" +
            "click \"SelectPanel/ComposeButton\"\nwait 1s\nshow\n" +
            "click \"hecheng_result(Clone)/bkg\"\nwait 1s\nclick \"SelectPanel/ComposeButton\"\nclick zhangpeng_small_4/Object01\nclick zhangpeng_small_5/Object01\n" +
            "wait 1\nshow\nclick qiangx1\nwait 6s\nclick Skip\nwait 3s\nshow\nclick continue_panel\nwait 2s\nclick RewardControl_3\nwait 2s\nshow\n" +
            "click continue_panel\nwait 3s\nclick ProtectBtn\nclick use_gold\nwait 1s\nshow\nlog").Split("== shown:");
        Assert.Contains("SelectPanel/HaveCountLabel <dfLabel> \"5/5\"", shown[1]);
        Assert.Contains("TalismanInfoSlot(Clone)/CountLabel <dfLabel> \"2/3\"", shown[1]);
        Assert.Contains("report(Clone)/Name <dfLabel> \"Rival\"", shown[2]);
        Assert.Contains("report(Clone)/HotDotNew(Clone)", shown[2]);
        Assert.Contains("report(Clone)/content <dfRichTextLabel> \"" + string.Format(Str("duobaoqibing_report_lose"), 10, "Rival") + "\"", shown[2]);
        Assert.Contains("scene qiuling", shown[3]);
        Assert.Contains("DuoBao_View(Clone)/root_panel/MainPanel/SelectPanel/HaveCountLabel <dfLabel> \"5/5\"", shown[3]);
        Assert.Contains("hecheng_result(Clone)/debris_name <dfLabel> \"" + Str("ITEM_NAME_3063005") + "\"", shown[4]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("no_enough_debris") + "\"", shown[5]);
        Assert.Contains("enemy_info/possibility <dfLabel> \"" + Str("high_rate") + "\"", shown[5]);
        Assert.Contains("/rateLabel <dfLabel> \"" + Str("low_rate") + "\"", shown[5]);
        Assert.Contains("enemy_info/lvnum <dfLabel> \"4\"", shown[5]);
        Assert.Contains("Player_right/lv_value <dfLabel> \"4\"", shown[6]);
        Assert.Contains("Reward/Reward_2/Reward_value <dfLabel> \"+400\"", shown[6]);
        Assert.Contains("reward_name_3 <dfLabel> \"Silverx200\"", shown[7]);
        Assert.DoesNotContain("/fragment <dfSprite>", shown[7]);
        Assert.Contains("SelectPanel/HaveCountLabel <dfLabel> \"1/3\"", shown[8]);
        Assert.Contains("MainPanel/ProtectTime <dfLabel> \"01:59:", shown[8]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("protect_time_tip_5") + "\"", shown[8]);
        Assert.DoesNotContain("no objectType 17", shown[8]);
        Stand.Role saved = Saved();
        Assert.Equal(1, saved.ItemDebris[3063006]);
        Assert.False(saved.ItemDebris.ContainsKey(3063005));
        Assert.Contains(saved.Bag, i => i.TypeId == 3063005);
        Assert.Equal(role[Prop.energy] - 2, saved[Prop.energy]);
        Assert.Equal(50600, saved[Prop.silverCoin]);
        Assert.Equal(980, saved[Prop.goldCoin]);
        Assert.True(saved.DuobaoProtectUntil > Stand.Players.Now() + 7000);
        Assert.Equal(0, saved.DuobaoUnread);
    }

    // The expedition's purchases and prize: a chance bought for the first order's gold (the count past the day's five); the prize
    // hero changed from level 40, the rank prizes then showing its shards.
    [Fact]
    public void TheExpeditionSellsAChanceAndChangesItsPrize()
    {
        Player(40, r =>
        {
            r.LoulanDay = Stand.Players.Now() / 86400;
            r.LoulanChances = 5;
            r.LoulanRefreshes = 3;
        });

        string[] shown = base.Play("click pijingzhanji/pijingzhanji\nwait 1s\nclick ItemImage 7\nwait 1s\n" +
            "click AddBtn\nwait 1\nclick ButtonOk\nwait 1s\nshow\nclick \"ChangePrize/RewardIcon\"\nwait 1\nshow\nclick Icon2\nwait 1s\nshow\nclick ShowPrize\nwait 1\nshow").Split("== shown:");
        Assert.Contains("Info/Times <dfLabel> \"6/5\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("loulan_buy_time_succ") + "\"", shown[1]);
        Assert.Contains("PrizeChange(Clone)/Icon1/UI_btn_splash(Clone)", shown[2]);
        Assert.Contains("PrizeChange(Clone)/Des2 <dfLabel> \"" + Str("CORTEGE_NAME_110013028") + "\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("change_prize_success") + "\"", shown[3]);
        Assert.Contains("PrizeItem(Clone)/Des1 <dfLabel> \"" + Str("CORTEGE_DEBRIS_NAME_110013028") + "\"", shown[4]);
        Stand.Role saved = Saved();
        Assert.Equal(1, saved.LoulanBought);
        Assert.Equal(6, saved.LoulanChances);
        Assert.Equal(990, saved[Prop.goldCoin]);
        Assert.Equal(2, saved.LoulanPrizeIndex);
    }

    // The snatch's ten robs: a role holding the shard (unprotected) is listed first; robbed until the shard is got, two energy a
    // round; each round is in its reports; the shards only change hands.
    [Fact]
    public void TheSnatchRushesARoleRivalAndReportsEachRound()
    {
        Player(20);
        Stand.Players players = GameRun.ReturningPlayer(state, "rival", "pw1234", "Rival", 20);
        players.Accounts["rival"].Role.ItemDebris[3063006] = 5;
        players.Save(state);
        long energy = players.Accounts["fighter"].Role[Prop.energy];

        string output = base.Play("click pijingzhanji/pijingzhanji\nwait 1s\nclick ItemImage 1\nwait 1s\n" +
            "click HorseSprite\nwait 2s\nclick zhangpeng_big_1\nclick zhangpeng_big_2\nclick zhangpeng_big_3\nwait 1\nshow\nclick qiangx10\nwait 1s\nshow");
        string[] shown = output.Split("== shown:");
        Assert.Contains("enemy_info/name <dfLabel> \"Rival\"", shown[1]);
        Assert.Contains("enemy_info/qiangx10 <dfButton>", shown[1]);
        int rounds = shown[2].Split("sequal_Slot(Clone)/times").Length - 1;
        Assert.InRange(rounds, 1, 10);
        Stand.Role fighter = Saved(), rival = Saved("rival");
        Assert.Equal(energy - 2 * rounds, fighter[Prop.energy]);
        Assert.Equal(rounds, rival.DuobaoReports.Count);
        Assert.Equal(rounds, rival.DuobaoUnread);
        int mine, theirs;
        fighter.ItemDebris.TryGetValue(3063006, out mine);
        rival.ItemDebris.TryGetValue(3063006, out theirs);
        Assert.Equal(5, mine + theirs);
    }
}

// Arena fight replays, through the game's own network layer against the server stand-in run in this process.
[Collection("GameScriptProxy")]
public class PvpRuleTests : ServerRun
{
    public PvpRuleTests() : base(new[] { eMsgEventID.eMsgEventID_FightData }, eMsgRequestType.eMsgRequestType_GetHeroTopFight, eMsgRequestType.eMsgRequestType_GetHeroTopFightResult)
    {
    }

    Dictionary<string, object> Send(eMsgEventID id, Dictionary<string, object> msg)
    {
        received.Clear();
        Network.SendCommonMsg(id, msg);
        Pump(() => received.Count > 0);
        return received[0];
    }

    // An arena fight's news replays the fight the role was handed, after the role levelled up and the news went through the
    // state file (a server restart).
    [Fact]
    public void TheNewsReplaysTheFightAsItWasAfterALevelUp()
    {
        LoginData data = new LoginData();
        data.UserName = "replayer";
        data.PassWordMD5 = CommonUtil.StringToMD5("pw1234");
        data.LoginAction = LoginData.LoginType.AccountLogin;
        data.LoginServer = new ServerInfo { IP = "127.0.0.1", Port = server.Port };
        Network.LoginGame(data);
        Pump(() => Network.Status == NetworkStatus.Indide_Game);
        Stand.Role role = server.Players.Get("replayer").Role;
        role.TopOrder = 30;
        role[Prop.energy] = 10;

        Dictionary<string, object> fight = Send(eMsgEventID.eMsgEventIDTopFight, new Dictionary<string, object> { { "des_type", 2 }, { "des_id", 15 } })["fight_data"].ToMsg();
        Send(eMsgEventID.msgEventID_SendHeroTopFightResult, new Dictionary<string, object> { { "des_type", 2 }, { "des_id", 15 }, { "fight_id", fight["fight_id"] }, { "is_win", true }, { "flag", "" } });
        string file = GameRun.TempPath("state");
        server.Players.Save(file);
        role.TopNews = Stand.Players.Load(file).Accounts["replayer"].Role.TopNews;
        File.Delete(file);
        role.Corteges[0][server::cortegePropertyDef.level] = 30;
        Dictionary<string, object> replay = Send(eMsgEventID.eMsgEventIDTopGetPlayback, new Dictionary<string, object> { { "replay_id", fight["fight_id"] } });

        Assert.Equal(fight["fight_id"], replay["fight_id"]);
        Assert.Equal(fight["attack_lineup"].ToMsg()["1"].ToMsg()["level"], replay["attack_lineup"].ToMsg()["1"].ToMsg()["level"]);
        Assert.Equal(fight["attack_lineup"].ToMsg().Count, replay["attack_lineup"].ToMsg().Count);
    }
}
