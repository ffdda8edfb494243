extern alias server;

using System;
using System.Collections.Generic;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// From the program's start: a returning player logs in to the main city and opens the activity hall
// (or the event's own entry), against the server stand-in.
public class ActivityJobTests : PlayerRun
{
    public ActivityJobTests() : base("player")
    {
    }

    Stand.Role Player(int level, Action<Stand.Role> setup = null, Action<Stand.Players> world = null)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "player", "pw1234", "Player", level, 50000, 1000);
        Stand.Role role = players.Accounts["player"].Role;
        if (setup != null) setup(role);
        if (world != null) world(players);
        players.Save(state);
        return role;
    }

    Stand.Players World()
    {
        return Stand.Players.Load(state);
    }

    static Stand.Prize Gold(long n) { return new Stand.Prize { Type = 11, Count = n }; }

    static void GroupBuys(Stand.Players w)
    {
        w.Activities[20] = new Stand.ActivityLimit();
        w.GroupBuyClose = Stand.Players.Now() + 3600;
        for (int i = 0; i < 3; i++)
        {
            w.GroupBuys.Add(new Stand.GroupBuyTier
            {
                OriginPrice = 200 * (i + 1), RealPrice = 100 * (i + 1), Gift = new Stand.Prize { Type = 5, Attach = 1090001, Count = 5 },
                Targets = new List<int> { 1, 5, 10, 20 }, Prizes = new List<Stand.Prize> { Gold(50), Gold(60), Gold(70), Gold(80) },
            });
        }
    }

    // Group buying's page in the hall (after the recruit's and the exchange's); buying the low tier takes its price and gives the bag, which reaches the
    // first target, whose prize is then taken; a second purchase past the VIP's count is refused by the screen.
    [Fact]
    public void GroupBuyingBuysTheGiftAndTakesTheFirstPrize()
    {
        Player(20, null, GroupBuys);

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick BuyBtn\nwait 1s\nshow\nclick Reward1/Get\nwait 1s\nshow\nclick BuyBtn\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("MainPanel/Favor/PriceAfter <dfLabel> \"" + Str("sale_price") + "100\"", shown[1]);
        Assert.Contains("MainPanel/Favor/TimeLeft <dfLabel> \"1 purchases left\"", shown[1]);
        Assert.Contains("GroupBuyingPanel(Clone)/Tip <dfLabel> \"0 bought in all, 1 more for the next prize at 1\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("ITEM_NAME_1090001") + "x5\"", shown[2]);
        Assert.Contains("MainPanel/Reward1/Get <dfButton>", shown[2]);
        Assert.Contains("MainPanel/Reward1/Received <dfSprite>", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"No purchases left at this tier.\"", shown[4]);
        Stand.Players w = World();
        Stand.Role r = w.Accounts["player"].Role;
        Assert.Equal(1, w.GroupBuys[0].Total);
        Assert.Equal(1000 - 100 + 50, r[Prop.goldCoin]);
        Assert.Equal(5, r.CountOf(1090001));
        Assert.Contains(1, r.GroupBuys[1].Taken);
    }

    // The treasure hunt's page in the hall; the first hunt is the VIP's free one, the next single one costs gold;
    // five more would pass the paid hunts left: the grayed button gives the screen's own hint; the help button opens the rules.
    [Fact]
    public void TreasureHuntFreeThenPaidAndFiveRefusedPastTheLimit()
    {
        Player(20, null, w =>
        {
            w.Activities[21] = new Stand.ActivityLimit();
            w.Hunt = new Stand.TreasureHunt { SeekCost = 20, MaxPayCount = 3, Close = Stand.Players.Now() + 3600 };
            w.Hunt.Pool.Add(new Stand.Prize { Type = 5, Attach = 1090002, Count = 2 });
        });

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick HuntBtn\nwait 1s\nshow\nclick HuntBtn\nwait 1s\nshow\nclick HuntFiveBtn\nwait 1\nshow\nclick ShouMingBtn\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("treasureHuntMainPanel(Clone)/price <dfLabel> \"Free (1/1)\"", shown[1]);
        Assert.Contains("treasureHuntMainPanel(Clone)/tip <dfLabel> \"Paid hunts today: 0/3\"", shown[1]);
        Assert.Contains("TianJinagPanel(Clone)/Title/Content <dfLabel> \"" + Str("tanbaojieguo") + "\"", shown[2]);
        Assert.Contains("treasureHuntMainPanel(Clone)/price <dfLabel> \"(    20)\"", shown[2]);
        Assert.Contains("treasureHuntMainPanel(Clone)/tip <dfLabel> \"Paid hunts today: 1/3\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("treasure_hunt_tip2") + "\"", shown[4]);
        Assert.Contains("DesPanel(Clone)/DesPanelBack/TitleLabel <dfLabel> \"" + Str("loulan_desc_title") + "\"", shown[5]);
        Stand.Role r = World().Accounts["player"].Role;
        Assert.Equal(980, r[Prop.goldCoin]);
        Assert.Equal(4, r.CountOf(1090002));
        Assert.Equal(1, r.HuntFree);
        Assert.Equal(1, r.HuntPaid);
    }

    // The check-in page in the hall; day 1's slot checks in (its silver, the count 1, the slot done); day 2's slot is not
    // yet open: the screen's own hint.
    [Fact]
    public void CheckinTakesTodaysPrizeAndRefusesTomorrow()
    {
        Player(20, null, w => w.Activities[2] = new Stand.ActivityLimit());

        string output = Play("click huodong\nwait 1s\nshow\nclick QianDaoSlotBtn\nwait 1s\nshow\nclick QianDaoSlotBtn 2\nwait 1\nshow");
        string[] shown = Shown(output);
        Assert.Contains("QianDaoSlotBtn <dfButton> \"" + Str("checkin") + "\"", shown[1]);
        Assert.Contains("QianDaoYiQianDaoTotalNumberLabel <dfLabel> \"0\"", shown[1]);
        Assert.Contains("QianDaoYiQianDaoTotalNumberLabel <dfLabel> \"1\"", shown[2]);
        Assert.Contains("QianDaoChiZhiYiHengNumber <dfLabel> \"6\"", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Silverx1000\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("infocantcheckin") + "\"", shown[3]);
        Stand.Role r = World().Accounts["player"].Role;
        Assert.Equal(1, r.CheckinCount);
        Assert.Equal(50000 + 1000, r[Prop.silverCoin]);
    }

    // A VIP2 role checks in on day 16, a VIP day of the third week: its silver, and the slot offers the VIP's second take.
    // Its check-ins go on to day 28 (the VIP days' second takes left); on day 29 the fifth week opens and checks in.
    [Fact]
    public void CheckinOnAVipDayOffersTheVipTake()
    {
        Player(20, r => { r[Prop.vipLevel] = 2; r.CheckinCount = 15; r.CheckinTime = Stand.Players.Now() - 86400; }, w => w.Activities[2] = new Stand.ActivityLimit());

        string output = Play("click huodong\nwait 1s\nclick QianDaoSlotBtn\nwait 1s\nshow");

        Assert.Contains("QianDaoSlotBtn <dfButton> \"" + Str("recheckin") + "\"", output);
        Stand.Role r = World().Accounts["player"].Role;
        Assert.Equal(16, r.CheckinCount);
        Assert.Equal(50000 + 16000, r[Prop.silverCoin]);

        Stand.Players w = World();
        r = w.Accounts["player"].Role;
        r.CheckinCount = 28;
        r.CheckinTime = Stand.Players.Now() - 86400;
        for (int day = 18; day <= 28; day += 2) r.CheckinPrize[day] = 1;
        w.Save(state);
        output = Play("click huodong\nwait 1s\nshow\nclick QianDaoSlotBtn\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("QianDaoSlotNumLabel <dfLabel> \"" + string.Format(Str("checkin_time_text"), 29) + "\"", shown[1]);
        Assert.Contains("QianDaoSlotNumLabel <dfLabel> \"" + string.Format(Str("checkin_time_text"), 35) + "\"", shown[1]);
        Assert.Contains("QianDaoYiQianDaoTotalNumberLabel <dfLabel> \"29\"", shown[2]);
        Assert.Contains("QianDaoChiZhiYiHengNumber <dfLabel> \"1\"", shown[2]);
        r = World().Accounts["player"].Role;
        Assert.Equal(29, r.CheckinCount);
        Assert.Equal(50000 + 16000 + 29000, r[Prop.silverCoin]);
    }

    // The level gifts' page opens the hall at level 20 (the level 6 gift taken); the level 10 gift is taken (its gold, the row
    // gone, the taken list pushed); the level 30 row is refused by the screen.
    [Fact]
    public void LevelGiftTakenAndTooHighRefused()
    {
        Player(20, r => r.LevelGifts[6] = 1, w => w.Activities[1] = new Stand.ActivityLimit());

        string output = Play("click huodong\nwait 1s\nshow\nclick LIBAO_RowLingqu\nwait 1s\nshow\nclick LIBAO_RowLingqu 2\nwait 1\nshow");
        string[] shown = Shown(output);
        Assert.Contains("LIBAO_RowTitle <dfLabel> \"10", shown[1]);
        Assert.DoesNotContain("LIBAO_RowTitle <dfLabel> \"10", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Goldx30\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("not_enough_level") + "\"", shown[3]);
        Stand.Role r = World().Accounts["player"].Role;
        Assert.Equal(1030, r[Prop.goldCoin]);
        Assert.Equal(new[] { 6, 10 }, r.LevelGifts.Keys);
    }

    // The mid-autumn page in the hall; the first goods row is bought for qi coins (the row's chances drop), the gift bag for
    // gold from its own panel; the second row's xi coins are short: the screen's own hint.
    [Fact]
    public void MidAutumnBuysGoodsAndTheGiftBag()
    {
        Player(20, r => { r[Prop.qiCoin] = 100; r[Prop.xiCoin] = 50; }, w =>
        {
            w.Activities[19] = new Stand.ActivityLimit();
            w.Qixi = new Stand.MidAutumn { Close = Stand.Players.Now() + 3600, BagCost = 100 };
            w.Qixi.Goods.Add(new Stand.QixiGood { Base = new Stand.Prize { Type = 5, Attach = 1090001, Count = 2 }, QiPrice = 30, Limit = 2 });
            w.Qixi.Goods.Add(new Stand.QixiGood { Base = new Stand.Prize { Type = 5, Attach = 1090002, Count = 1 }, XiPrice = 80, Limit = 1 });
        });

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick ChargeBtn\nwait 1s\nshow\nclick SureButton\nclick ChargeBtn 2\nwait 1\nshow\n" +
            "click BuyBtn\nwait 1s\nclick buy_button\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("MidAutumnPanel(Clone)/Back/coin_zhong <dfLabel> \"100\"", shown[1]);
        Assert.Contains("MidAutumnItemPanel(Clone)/coinxi/free <dfLabel> \"80\"", shown[1]);
        Assert.Contains("MidAutumnPanel(Clone)/Back/coin_zhong <dfLabel> \"70\"", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("ITEM_NAME_1090001") + "x2\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("mid_autumn_tip3") + "\"", shown[3]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/Title <dfLabel> \"" + Str("purchase_success") + "\"", shown[4]);
        Stand.Role r = World().Accounts["player"].Role;
        Assert.Equal(70, r[Prop.qiCoin]);
        Assert.Equal(900, r[Prop.goldCoin]);
        Assert.Equal(2, r.CountOf(1090001));
        Assert.Equal(1, r.CountOf(1110010));
        Assert.Equal(1, r.QixiBags);
    }

    // The daily activities' building lists its five activities, those above the role's level locked with their level;
    // the trials' building lists seven with their descriptions, and the locked Loulan gives the slot's own hint.
    [Fact]
    public void DailyAndTrialListsShowTheRolesActivities()
    {
        Player(12);

        string output = Play("click richanghuodong\nwait 1s\nshow\nclick BackBtn\nwait 1\nclick pijingzhanji/pijingzhanji\nwait 1s\nshow\nclick ItemImage 7\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Equal(5, shown[1].Split("ItemPanel(Clone)/ItemImage").Length - 1);
        Assert.Contains("ItemPanel(Clone)/ItemDescLabel <dfLabel> \"Opens at level 15\"", shown[1]);
        Assert.Contains("ItemPanel(Clone)/ItemDescLabel <dfLabel> \"Opens at level 20\"", shown[1]);
        Assert.DoesNotContain("Opens at level 10", shown[1]);
        Assert.Equal(7, shown[2].Split("ItemPanel(Clone)/ItemImage").Length - 1);
        Assert.Contains("ItemPanel(Clone)/Description <dfLabel> \"March on Loulan\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Opens at level 35\"", shown[3]);
    }

    // The login-day page in the hall (after the recruit's and the exchange's); day 1 is taken (its gold, the stamp, the
    // record's bit 1); day 2 is not open until tomorrow: the screen's own hint.
    [Fact]
    public void LoginPrizeTakesDayOneAndRefusesDayTwo()
    {
        Player(20, null, w =>
        {
            w.Activities[18] = new Stand.ActivityLimit();
            w.LoginPrizes.Add(new List<Stand.Prize> { Gold(40) });
            w.LoginPrizes.Add(new List<Stand.Prize> { Gold(60) });
        });

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick TakeButton\nwait 1s\nshow\nclick SureButton\nclick TakeButton\nwait 1\nshow");
        string[] shown = Shown(output);
        Assert.Contains("LoginItemList(Clone)/TakeButton/UIEffectLingqu(Clone)", shown[1]);
        Assert.Contains("LoginItemList(Clone)/TakeButton <dfButton> [gray]", shown[1]);
        Assert.Contains("LoginItemList(Clone)/TakedStamp <dfSprite>", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Goldx40\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + string.Format(Str("login_prize_wrongtime"), 2) + "\"", shown[3]);
        Stand.Role r = Saved();
        Assert.Equal(1040, r[Prop.goldCoin]);
        Assert.Equal(2, r[Prop.loginPrizeRecord]);
    }

    // The three visits from the daily list (its fifth slot): the finished visit's prize is taken (shards, item, silver); with
    // no visit left the chosen hero's start gives the screen's own hint; one more bought for 50 gold starts a visit.
    [Fact]
    public void SangumaoluTakesTheVisitBuysOneMoreAndStartsIt()
    {
        Player(20, r =>
        {
            r.SgmlDay = Stand.Players.Now() / 86400;
            r.SgmlHero = 110013001;
            r.SgmlStart = Stand.Players.Now() - 400;
        }, w =>
        {
            Stand.Cortege hero = w.NewCortege(110013001);
            hero[server::cortegePropertyDef.advanceLevel] = 4;
            w.Accounts["player"].Role.Corteges.Add(hero);
            w.Sangumaolu = new Stand.SangumaoluPrize { ItemTypeId = 1090001, ItemCount = 2 };
        });

        string output = Play("click richanghuodong\nwait 1s\nclick ItemImage 5\nwait 1s\nshow\nclick Button\nwait 1s\nshow\nclick SureButton\nclick Shadow\nwait 1\n" +
            "click \"MAIN_ShowTypeScrollItem(Clone)\"\nwait 1\nclick Button\nwait 1\nshow\nclick buyTime\nwait 1\nclick ButtonOk\nwait 1s\nshow\nclick Button\nwait 1\nclick ButtonOk\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("SangumaoluView(Clone)/RootPanel/btnPanel/Button <dfButton> \"" + Str("sangumaolu_get_reward") + "\"", shown[1]);
        Assert.Contains("SangumaoluView(Clone)/RootPanel/timePanel/timeLeft <dfLabel> \"0/1\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("CORTEGE_DEBRIS_NAME_110013001") + "x10\"", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel3/Name3 <dfLabel> \"Silverx1000\"", shown[2]);
        Assert.Contains("SangumaoluView(Clone)/RootPanel/btnPanel/Button <dfButton> \"" + Str("sangumaolu_start") + "\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("sangumaolu_no_available_time") + "\"", shown[3]);
        Assert.Contains("SangumaoluView(Clone)/RootPanel/timePanel/timeLeft <dfLabel> \"1/1\"", shown[4]);
        Assert.Contains("SangumaoluView(Clone)/RootPanel/banner/countdownTitle", shown[5]);
        Assert.Contains("SangumaoluView(Clone)/RootPanel/timePanel/timeLeft <dfLabel> \"0/1\"", shown[5]);
        Stand.Role r = Saved();
        Assert.Equal(950, r[Prop.goldCoin]);
        Assert.Equal(51000, r[Prop.silverCoin]);
        Assert.Equal(10, r.CortegeDebris[110013001]);
        Assert.Equal(2, r.CountOf(1090001));
        Assert.Equal(110013001, r.SgmlHero);
        Assert.Equal(1, r.SgmlBought);
    }

    // The tasks button at level 21 lists the open daily tasks; the done one's prize is taken (its silver, its activeness
    // reaching the first weekly tier), then that tier's gold; taking the tier again gives the screen's own hint.
    [Fact]
    public void DailyTaskAndWeeklyPrizeTakenThenTakenAgainRefused()
    {
        Player(21, r =>
        {
            r.DailyTasks[1] = new Stand.TaskLine { Status = 2, CurStep = 2 };
            r.DailyTasks[2] = new Stand.TaskLine { Status = 1, CurStep = 1 };
            r.Activeness = 90;
        });

        string output = Play("click renwu\nwait 1s\nshow\nclick MEIRI_RowQianwang\nwait 1s\nshow\nclick SureButton\nclick MEIRI_rewardImage1\nwait 1s\nshow\n" +
            "click SureButton\nclick MEIRI_rewardImage1\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("MEIRI_RowPanel(Clone)/MEIRI_RowQianwang <dfButton> \"" + Str("receive_quest_reward") + "\"", shown[1]);
        Assert.Contains("MEIRI_RowPanel(Clone)/MEIRI_RowProgress <dfLabel> \"1/3\"", shown[1]);
        Assert.Contains("MEIRI_RowPanel(Clone)/MEIRI_RowQianwang <dfButton> \"" + Str("go_to") + "\"", shown[1]);
        Assert.DoesNotContain(Str("DAILY_TASK_NAME_3"), shown[1]);
        Assert.Contains("MEIRI_rewardPanel/MEIRI_rewardLabel1 <dfLabel> \"100\"", shown[1]);
        Assert.DoesNotContain(Str("DAILY_TASK_NAME_1"), shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Silverx2000\"", shown[2]);
        Assert.Contains("MEIRI_rewardPanel/MEIRI_rewardLabel1 <dfLabel> \"" + Str("gift_available") + "\"", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Goldx50\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("gift_received") + "\"", shown[4]);
        Stand.Role r = Saved();
        Assert.Equal(52000, r[Prop.silverCoin]);
        Assert.Equal(1050, r[Prop.goldCoin]);
        Assert.Equal(100, r.Activeness);
        Assert.Equal(3, r.DailyTasks[1].Status);
        Assert.Equal(3, r.WeeklyPrizes[1]);
    }

    // The main quest line: the featured line's done step gives its gold and shows the next step to go to; another
    // line's step leads to the central plains, not open below level 18: the screen's own hint.
    [Fact]
    public void MainQuestStepTakenAndLockedGoToRefused()
    {
        Player(15, r =>
        {
            r.TaskLines[0] = new Stand.TaskLine { CurStep = 1, IsDone = true };
            r.TaskLines[1] = new Stand.TaskLine { CurStep = 1, IsDone = false };
        });

        string output = Play("click ZhuXian\nwait 1s\nshow\nclick MainCourse/MEIRI_RowQianwang\nwait 1s\nshow\nclick SureButton\nclick \"Maincourse_RowPanel(Clone)/MEIRI_RowQianwang\"\nwait 1\nshow");
        string[] shown = Shown(output);
        Assert.Contains("QuestPanel(Clone)/MainCourse/MEIRI_RowQianwang <dfButton> \"" + Str("receive_quest_reward") + "\"", shown[1]);
        Assert.Contains("Maincourse_RowPanel(Clone)/MEIRI_RowTitle <dfLabel> \"" + Str("CZ_TASK_NAME_1_1") + "\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Goldx20\"", shown[2]);
        Assert.Contains("QuestPanel(Clone)/MainCourse/MEIRI_RowTitle <dfLabel> \"" + Str("CZ_TASK_NAME_0_2") + "\"", shown[2]);
        Assert.Contains("QuestPanel(Clone)/MainCourse/MEIRI_RowQianwang <dfButton> \"" + Str("go_to") + "\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + string.Format(Str("quest_gameplay_unavailable"), 18) + "\"", shown[3]);
        Stand.Role r = Saved();
        Assert.Equal(1020, r[Prop.goldCoin]);
        Assert.Equal(2, r.TaskLines[0].CurStep);
        Assert.False(r.TaskLines[0].IsDone);
    }

    // The login-day prize's rule, as the hall's and the main bar's dot read it: day n is bit n of the record; the first day not taken is on
    // offer once a server day; none once every listed day is taken.
    [Fact]
    public void LoginPrizeOffersTheFirstDayNotTakenOnceADay()
    {
        GameData.ServiceData[13] = new Dictionary<string, object> { { "1", null }, { "2", null }, { "3", null } };
        Dictionary<int, int> role = GameData.roleProperty.roleData;
        int now = (int)TimeUtil.GetServerStandardTimeStamp();
        role[58] = 6;
        role[59] = now - 86400;
        Assert.True(LoginPrizeUI.GetHotDotState());
        role[59] = now;
        Assert.False(LoginPrizeUI.GetHotDotState());
        role[58] = 14;
        role[59] = now - 86400;
        Assert.False(LoginPrizeUI.GetHotDotState());
    }

    // With the server's clock on a Wednesday 13:00, the daily list's exam opens with no top three yet (the screen's own
    // hint), asks the bank's two subjects, both answered right: the round passed, its title, the silver.
    [Fact]
    public void ExamAnsweredInItsHoursPassesTheRound()
    {
        DateTime now = DateTime.Now, wednesday = now.Date.AddDays(((int)DayOfWeek.Wednesday - (int)now.DayOfWeek + 7) % 7).AddHours(13);
        Player(30, null, w =>
        {
            w.ClockOffset = (long)(wednesday - now).TotalSeconds;
            for (int i = 1; i <= 2; i++)
                w.ExamSubjects.Add(new Stand.ExamSubject { Id = i, Text = "Subject " + i, Right = 1, Answers = new List<string> { "Right", "Wrong" } });
        });

        string output = Play("click richanghuodong\nwait 1s\nclick ItemImage 3\nwait 1s\nshow\nclick viewHistoryBtn\nclick startCoundDownBtn\nwait 4s\nshow\nclick answerBtn1\nwait 2s\nclick answerBtn1\nwait 2s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ExamUIPanel(Clone)/mainCurTitle <dfLabel> \"" + Str("exam_no_title") + "\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("exam_top_no_data") + "\"", shown[2]);
        Assert.Contains("ExamUIPanel(Clone)/examPanel/answer1/answerDes1 <dfLabel> \"Right\"", shown[2]);
        Assert.Contains("ExamUIPanel(Clone)/resultPanel/examCurScore <dfLabel> \"2 right: 20 points\"", shown[3]);
        Assert.Contains("ExamUIPanel(Clone)/resultPanel/examCurTitle <dfLabel> \"Metropolitan graduate\"", shown[3]);
        Assert.Contains("ExamUIPanel(Clone)/mainCurTitle <dfLabel> \"Metropolitan graduate\"", shown[3]);
        Assert.Contains("ExamUIPanel(Clone)/resultPanel/takePrizeBtn <dfButton> \"" + Str("lingqu") + "\"", shown[3]);
        Stand.Role r = Saved();
        Assert.Equal(3, r.ExamTitle);
        Assert.Equal(20, r.ExamRounds[3][0]);
        Assert.Equal(50000 + 20000, r[Prop.silverCoin]);
    }

    // The exam's hours by the server's clock: on a Saturday at 13:00 the server sends no subjects and the start button gives the
    // screen's own hint.
    [Fact]
    public void ExamRefusedOnTheWeekend()
    {
        DateTime now = DateTime.Now, saturday = now.Date.AddDays(((int)DayOfWeek.Saturday - (int)now.DayOfWeek + 7) % 7).AddHours(13);
        Player(30, null, w =>
        {
            w.ClockOffset = (long)(saturday - now).TotalSeconds;
            w.ExamSubjects.Add(new Stand.ExamSubject { Id = 1, Text = "Subject 1", Right = 1, Answers = new List<string> { "Right", "Wrong" } });
        });

        string output = Play("click richanghuodong\nwait 1s\nclick ItemImage 3\nwait 1s\nclick startCoundDownBtn\nwait 1\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("exam_time_tip") + "\"", Shown(output)[1]);
        Assert.Empty(Saved().ExamAsked);
    }

    // A spin takes up to 301 frames. On the new role's first day the roulette's page in the hall spins once: a sector's prize, its digit in the record;
    // a second spin the same day gives the screen's own hint.
    [Fact]
    public void RouletteSpinsOnceADay()
    {
        Player(20, null, w =>
        {
            w.Activities[13] = new Stand.ActivityLimit();
            for (int i = 1; i <= 9; i++) w.Roulette.Add(new Stand.Prize { Type = 12, Count = 1000 });
        });

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick spinnerBtn\nwait 14s\nshow\nclick spinnerBtn\nwait 1\nshow");

        string[] shown = Shown(output);
        Stand.Role r = Saved();
        long sector = r[Prop.turnplateRecord];
        Assert.InRange(sector, 1, 9);
        Assert.Contains("RouletteRootPanel(Clone)/spinner/spinnerBtn <dfButton>\n", shown[1]);
        Assert.Contains("RouletteRootPanel(Clone)/reward" + sector + " <dfSprite> [gray]", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Silverx1000\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("roulette_not_available_hint") + "\"", shown[3]);
        Assert.True(r[Prop.turnplateTime] > 0);
        Assert.Equal(51000, r[Prop.silverCoin]);
    }

    // With 10 yuan charged today the first fortune wheel spins once for one of its prizes and the one-day prize is taken;
    // a second spin gives the screen's own hint.
    [Fact]
    public void FortuneWheelSpinsWhatTodaysChargeOpens()
    {
        Player(20, r => r.YuanByDay[Stand.Players.Now() / 86400] = 10, w =>
        {
            w.Activities[14] = new Stand.ActivityLimit { Close = Stand.Players.Now() + 3600 };
            foreach (int yuan in new[] { 6, 10, 50 })
            {
                Stand.LuckWheel wheel = new Stand.LuckWheel { Yuan = yuan };
                for (int i = 1; i <= 9; i++) wheel.Prizes.Add(new Stand.Prize { Type = 11, Count = yuan });
                w.Wheels.Add(wheel);
            }
            w.WheelRuns[1] = new List<Stand.Prize> { new Stand.Prize { Type = 5, Attach = 1090001, Count = 3 } };
            w.WheelRuns[3] = new List<Stand.Prize> { new Stand.Prize { Type = 11, Count = 300 } };
        });

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick PlayeButton\nwait 14s\nshow\nclick PlayeButton\nwait 1\nshow\nclick SureButton\nclick prize_btn_1\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("FortuneWheelUIHandle(Clone)/PrizePanel/ChargeDay <dfLabel> \"1/3\"", shown[1]);
        Assert.Contains("FortuneWheelUIHandle(Clone)/PrizePanel/Instruction/PlayeButton <dfButton>\n", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Goldx6\"", shown[2]);
        Assert.Contains("FortuneWheelUIHandle(Clone)/PrizePanel/Instruction/PlayeButton <dfButton> [gray]", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("fortune_chongzhi_not_available") + "\"", shown[3]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"" + Str("ITEM_NAME_1090001") + "x3\"", shown[4]);
        Assert.Contains("FortuneWheelUIHandle(Clone)/PrizePanel/prize_btn_1 <dfButton> [gray]", shown[4]);
        Stand.Role r = Saved();
        Assert.Equal(new[] { 1 }, r.WheelsTaken);
        Assert.Equal(new[] { 1 }, r.RunsTaken);
        Assert.Equal(1006, r[Prop.goldCoin]);
        Assert.Equal(3, r.CountOf(1090001));
    }

    // At 13:00 by the server's clock the daily list's meal opens at the table of three; five buns in the round give
    // 30 strength, the meal is marked taken and the role the day's champion; a second meal in the window gives the screen's hint.
    [Fact]
    public void EatingBunsGivesStrengthOnceAMeal()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Player(20, null, w =>
        {
            w.ClockOffset = (13 * 3600 - (now + 8 * 3600) % 86400 + 86400) % 86400;
            w.Accounts["player"].Role.RefillTime += w.ClockOffset; // its stamina counted up to the moved clock's now
        });

        string output = Play("click richanghuodong\nwait 1s\nclick ItemImage 1\nwait 1s\nshow\nclick EBZKaiChiBtn\nclick EatBaoZiButton\nclick EatBaoZiButton\nclick EatBaoZiButton\n" +
            "click EatBaoZiButton\nclick EatBaoZiButton\nwait 13s\nshow\nclick ZourenBtn\nclick EBZKaiChiBtn\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("EatBaoZiInfoPanel/name_two <dfLabel> \"Player\"", shown[1]);
        Assert.Contains("EatBaoZiInfoPanel/WuFanShiJianTimeInfo <dfLabel> \"12:00-14:00\"", shown[1]);
        Assert.Contains("EatBaoZiInfoPanel/YouAreFirst <dfLabel>", shown[1]);
        Assert.Contains("EatBaoZiBasicPanel(Clone)/EatBaoZiNumber <dfLabel> \"5\"", shown[2]);
        Assert.Contains("EndEattingPanel(Clone)/TiliValue <dfLabel> \"30\"", shown[2]);
        Assert.Contains("EatBaoZiInfoPanel/ZuiGaoHitsLabel <dfLabel> \"5\"", shown[3]);
        Assert.Contains("EatBaoZiInfoPanel/YiWanChengPic <dfSprite>", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"First Time Used\"", shown[3]);
        Stand.Players w = World();
        Stand.Role r = w.Accounts["player"].Role;
        Assert.InRange(r[Prop.strength], 60 + 30, 60 + 31); // and a refill point, if the server clock passed a 360 s boundary
        Assert.Equal(new[] { 1 }, r.Feeds);
        Assert.Equal("Player", w.Champion);
    }

    // The spicy skewers' page in the hall tells of the event and its hours; its button goes on to the tavern's recruiting.
    [Fact]
    public void SpicySkewersPageGoesToTheTavern()
    {
        Player(20, null, w => w.Activities[4] = new Stand.ActivityLimit { Begin = Stand.Players.Now() - 3600, Close = Stand.Players.Now() + 86400 });

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 1\nwait 1s\nshow\nclick Goto\nwait 2s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ItemButton(Clone)/Name <dfLabel> \"" + Str("huodong_page_malachuancai") + "\"", shown[1]);
        Assert.Contains("MaLaChuanCai(Clone)/Content/DescContent <dfRichTextLabel> \"" + Str("fanbei_desc_content_mlcc") + "\"", shown[1]);
        Assert.Contains("jiuguan_view(Clone)/JiuGuanView(Clone)/RootPanel/UI/Bottom/RecruitBtn <dfButton>", shown[2]);
    }

    // The lantern gift's button on the main screen opens the free heroes to choose from, the day after the role's creation;
    // a tap on a hero's model picks it, and Confirm gives that hero once: the button leaves the main screen.
    [Fact]
    public void LanternGiftShowsTheFreeHeroes()
    {
        Player(20, r => r.CreateTime -= 2 * 86400, w =>
        {
            w.Activities[5] = new Stand.ActivityLimit { Close = Stand.Players.Now() + 86400 };
            w.FreeCorteges.AddRange(new[] { 110011003, 110014031 });
        });

        string output = Play("click cidengsongjia\nwait 1s\nshow\nclick \"1002(Clone)\"\nwait 1\nshow\nclick Confirm\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("CiDengSongJia(Clone)/RootPanel/UI/HeroInfo/Info0/Name <dfLabel> \"" + Str("CORTEGE_NAME_110011003") + "\"", shown[1]);
        Assert.Contains("CiDengSongJia(Clone)/RootPanel/UI/HeroInfo/Info1/Name <dfLabel> \"" + Str("CORTEGE_NAME_110014031") + "\"", shown[1]);
        Assert.Contains("CiDengSongJia(Clone)/RootPanel/UI/Confirm <dfButton> [disabled] [gray]", shown[1]);
        Assert.Contains("CiDengSongJia(Clone)/RootPanel/UI/Confirm <dfButton>\n", shown[2]);
        Assert.DoesNotContain("CiDengSongJia(Clone)", shown[3]);
        Assert.DoesNotContain("accout_fuli(Clone)/cidengsongjia <dfButton>", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("prize_success") + "\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(1, role[Prop.getFreeCortegeRecord]);
        Assert.Contains(role.Corteges, c => c.TypeId == 110014031);
    }

    // The lantern gift opened 30 seconds before the midnight after the role's creation day counts down; at zero its Confirm
    // gives the hero picked.
    [Fact]
    public void LanternGiftClaimsWhenItsCountdownEnds()
    {
        long midnight = new DateTimeOffset(DateTime.Today.AddDays(1)).ToUnixTimeSeconds();
        Player(20, r => r.CreateTime = midnight - 86400, w =>
        {
            w.ClockOffset = midnight - 30 - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            w.Accounts["player"].Role.RefillTime += w.ClockOffset;
            w.Activities[5] = new Stand.ActivityLimit { Close = midnight + 86400 };
            w.FreeCorteges.AddRange(new[] { 110011003, 110014031 });
        });

        string output = Play("click cidengsongjia\nwait 1s\nshow\nwait 35s\nclick \"1002(Clone)\"\nwait 1\nclick Confirm\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.DoesNotContain("CiDengSongJia(Clone)/RootPanel/UI/Confirm", shown[1]);
        Assert.DoesNotContain("CiDengSongJia(Clone)", shown[2]);
        Assert.Contains(Saved().Corteges, c => c.TypeId == 110014031);
    }
}

// The lantern gift's rule, through the game's own network layer against the server stand-in run in this process: the hero is
// given once, and not on the role's creation day; a refusal shows the code's own tip.
[Collection("GameScriptProxy")]
public class ActivityRuleTests : ServerRun
{

    public ActivityRuleTests() : base(new eMsgEventID[0], eMsgRequestType.WC_Wand_ReturnLooks)
    {
    }

    // The claim's response type, and the tip the game shows for it.
    int Claim(out string tip)
    {
        received.Clear();
        Network.SendCommonMsg(eMsgEventID.TEAM_WC_EXEC, new Dictionary<string, object> { { "flag", "110014031" } });
        Pump(() => received.Count > 0);
        int response = received[0]["response_type"].ToInt();
        tip = CommonUtil.GetTipString((int)eMsgRequestType.WC_Wand_ReturnLooks, response);
        return response;
    }

    [Fact]
    public void TheLanternHeroIsGivenOnceFromTheDayAfterCreation()
    {
        server.Players.FreeCorteges.Add(110014031);
        LoginData data = new LoginData();
        data.UserName = "lantern01";
        data.PassWordMD5 = CommonUtil.StringToMD5("pw1234");
        data.LoginAction = LoginData.LoginType.AccountLogin;
        data.LoginServer = new ServerInfo { IP = "127.0.0.1", Port = server.Port };
        Network.LoginGame(data);
        Pump(() => Network.Status == NetworkStatus.Indide_Game);
        Stand.Role role = server.Players.Get("lantern01").Role;
        string tip;

        Assert.Equal((int)eMsgResponseType.wrongTime, Claim(out tip));
        Assert.Equal("The free hero can be chosen from tomorrow.", tip);
        role.CreateTime -= 86400;
        Assert.Equal(0, Claim(out tip));
        Assert.Equal((int)eMsgResponseType.hasBeingUsed, Claim(out tip));
        Assert.Equal("The free hero was already taken.", tip);
        Assert.Single(role.Corteges, c => c.TypeId == 110014031);
    }
}
