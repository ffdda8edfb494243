extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// From the program's start: a returning player logs in to the main city, against the server stand-in.
public class MainCityJobTests : PlayerRun
{
    public MainCityJobTests() : base("citizen", 6)
    {
    }

    // A returning player at this level, changed by setup before the state file is written.
    Stand.Role Player(int level, Action<Stand.Role> setup = null, Action<Stand.Players> world = null)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "citizen", "pw1234", "Citizen", level, 50000, 1000);
        Stand.Role role = players.Accounts["citizen"].Role;
        if (setup != null) setup(role);
        if (world != null) world(players);
        players.Save(state);
        return role;
    }

    // A tap on a building runs its entry, and only its: the hero statue wants level 13 and says so (the barracks'
    // family request, which says level 22, does not follow).
    [Fact]
    public void TheHeroStatueBelowLevel13SaysTheLevelItWants()
    {
        Player(10);

        string output = Play("show\nclick zhuchengdiaoxiang\nwait 2\nshow");

        string[] shown = Shown(output);
        Assert.Contains("scene MainCity", shown[1]);
        Assert.Contains("RootPanel/main_interface(Clone)/hero <dfButton>", shown[1]);
        Assert.DoesNotContain("TipText(Clone)", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Reach level 13 to open this.\"", shown[2]);
        Assert.DoesNotContain("Reach level 22", shown[2]);
    }

    // The header shows the role's state; a finished task line and a finished daily task put dots on their buttons;
    // the header opens the player's profile.
    [Fact]
    public void TheMainBarShowsTheRoleAndDotsTheFinishedTasks()
    {
        Player(25, r =>
        {
            r.TaskLines[0] = new Stand.TaskLine { CurStep = 1, IsDone = true };
            r.DailyTasks[1] = new Stand.TaskLine { Status = 2 };
        });

        string output = Play("show\nclick \"player_property(Clone)\"\nwait 2\nshow");

        string[] shown = Shown(output);
        Assert.Contains("player_property(Clone)/Player_Name <dfLabel> \"Citizen\"", shown[1]);
        Assert.Contains("player_property(Clone)/level <dfLabel> \"25\"", shown[1]);
        Assert.Contains("player_wealth(Clone)/sliver_value <dfLabel> \"50000\"", shown[1]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"1000\"", shown[1]);
        Assert.Contains("player_wealth(Clone)/strength_value <dfLabel> \"60/150\"", shown[1]);
        Assert.Contains("EventPanel(Clone)/ZhuXian/HotDotTip(Clone) <dfButton>", shown[1]);
        Assert.Contains("main_interface(Clone)/renwu/HotDotTip(Clone) <dfButton>", shown[1]);
        Assert.Contains("MAIN_playerInfoPanel(Clone)/MAIN_playerInfoPlayerName <dfLabel> \"Citizen\"", shown[2]);
    }

    // Below level 21 daily tasks put no dot, and an unfinished line none either.
    [Fact]
    public void DailyTasksDotOnlyFromLevel21AndOpenLinesNever()
    {
        Player(20, r =>
        {
            r.TaskLines[0] = new Stand.TaskLine { CurStep = 1, IsDone = false };
            r.DailyTasks[1] = new Stand.TaskLine { Status = 2 };
        });

        string output = Play("show");

        Assert.Contains("main_interface(Clone)/renwu <dfButton>", output);
        Assert.DoesNotContain("renwu/HotDotTip(Clone)", output);
        Assert.DoesNotContain("ZhuXian/HotDotTip(Clone)", output);
    }

    // The server's bulletins open on entering, highest sort first; a title shows its notice; close.
    [Fact]
    public void TheBulletinsOpenOnEnteringAndShowTheNoticePicked()
    {
        Player(10, null, w =>
        {
            w.Bulletins.Add(new Stand.Bulletin { Id = 1, Title = "Maintenance", Content = "[{1,1,2,30}Back at noon]", SortId = 1 });
            w.Bulletins.Add(new Stand.Bulletin { Id = 2, Title = "New heroes", Content = "[{1,1,5,30}Two new heroes]\n[{2,2,3,24}In the tavern]", SortId = 2 });
        });

        string output = Play("show\nclick PublicNoticeSlot(Clone) 2\nshow\nclick PublicNoticeCloseBtn\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.True(shown[1].IndexOf("PublicNoticeSlotInfo <dfLabel> \"New heroes\"") < shown[1].IndexOf("PublicNoticeSlotInfo <dfLabel> \"Maintenance\""));
        Assert.Contains("PublicNoticeInfoTitleLabel <dfLabel> \"New heroes\"", shown[1]);
        Assert.Contains("<p style=\"margin: 1px 1px;font_size:30;color:#02FF2A\">Two new heroes<p><p style=\"margin: 2px 2px;font_size:24;color:#AAAAAA\">In the tavern<p>", shown[1]);
        Assert.Contains("PublicNoticeInfoTitleLabel <dfLabel> \"Maintenance\"", shown[2]);
        Assert.Contains("color:#FFCC5E\">Back at noon<p>", shown[2]);
        Assert.DoesNotContain("PublicNoticeMainPanel", shown[3]);
    }

    // A notice's lines may follow each other with nothing between them; each keeps its margins.
    [Fact]
    public void ANoticesLinesSideBySideKeepTheirMargins()
    {
        Player(10, null, w => w.Bulletins.Add(new Stand.Bulletin { Id = 1, Title = "New heroes", Content = "[{1,1,5,30}Two new heroes][{12,12,3,24}In the tavern]", SortId = 1 }));

        string output = Play("show");

        Assert.Contains("Two new heroes<p><p style=\"margin: 12px 12px;font_size:24;color:#AAAAAA\">In the tavern<p>", output);
    }

    // A system notice from the server scrolls through the marquee.
    [Fact]
    public void ASystemNoticeScrollsThroughTheMarquee()
    {
        Player(5, null, w => w.Notices.Add("Double silver tonight"));

        string output = Play("show");

        Assert.Contains("Zoumadeng(Clone)/Text <dfLabel> \"Double silver tonight\"", output);
    }

    // Below level 6 the bulletins stay closed.
    [Fact]
    public void BelowLevel6TheBulletinsStayClosed()
    {
        Player(5, null, w => w.Bulletins.Add(new Stand.Bulletin { Id = 1, Title = "Maintenance", Content = "[{1,1,2,30}Back at noon]" }));

        string output = Play("show");

        Assert.Contains("scene MainCity", output);
        Assert.DoesNotContain("PublicNoticeMainPanel", output);
    }

    // The profile changes the avatar to one the role owns, and a code handed to the role gives its silver and gold once.
    [Fact]
    public void TheProfileChangesTheAvatarAndTakesACoupon()
    {
        Player(10, r =>
        {
            r[Prop.showType] = 110012001;
            r.ShowTypes.AddRange(new[] { 110012001, 110012000 });
            r.Coupons["SPRING202601"] = new Stand.CouponPrize { Silver = 500, Gold = 20 };
        });

        string output = Play("click \"player_property(Clone)\"\nwait 2\nclick MAIN_playerInfoModifyPortraitButton\nwait 1s\nshow\n" +
            "click IconSprite 2\nwait 1s\nshow\n" +
            "click MAIN_playerInfoPresentButton\ntype MAIN_commonInputTextbox SPRING202601\nclick MAIN_commonInputButton\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Equal(2, Count(shown[1], "MAIN_ShowTypeScrollItem(Clone)/IconSprite"));
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("change_show_type_success") + "\"", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/Title <dfLabel> \"" + Str("use_coupon_success") + "\"", shown[3]);
        Assert.Contains("player_wealth(Clone)/sliver_value <dfLabel> \"50500\"", shown[3]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"1020\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(110012000, role[Prop.showType]);
        Assert.Equal(50500, role[Prop.silverCoin]);
        Assert.Equal(1020, role[Prop.goldCoin]);
        Assert.Contains("SPRING202601", role.UsedCoupons);
    }

    // The profile opens the titles; the exam's title (round 2 passed) is activated and kept as the role's; then the
    // Granary tab's page shows the family guard's title (the family's honour 150: title 101), which is activated in its place.
    [Fact]
    public void TheProfileActivatesTheExamsTitle()
    {
        Player(25, r => { r.ExamTitle = 2; r.ClanId = 1; }, w => w.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", GuardHonour = 150,
            Members = { new Stand.ClanMember { RoleId = w.Accounts["citizen"].Role.Id, Rank = 4 } } }));

        string output = Play("click \"player_property(Clone)\"\nwait 2\nclick MAIN_playerInfoTitleButton\nwait 1s\nshow\n" +
            "click NameSysInfo(Clone)/Button 1\nwait 1s\nshow\nclick NameLeftItem(Clone) 2\nwait 1\nshow\nclick NameSysInfo(Clone)/Button 1\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("NameSysInfo(Clone)/DesLabel <dfLabel> \"" + Str("title_desc_2") + "\"", shown[1]);
        Assert.Contains("NameSysInfo(Clone)/Button <dfButton> \"" + Str("activate") + "\"", shown[1]);
        Assert.Contains("NameSysInfo(Clone)/Button <dfButton> \"" + Str("activated") + "\"", shown[2]);
        Assert.Contains("NameSysInfo(Clone)/DesLabel <dfLabel> \"" + Str("title_desc_101") + "\"", shown[3]);
        Assert.DoesNotContain(Str("title_desc_2"), shown[3]);
        Assert.Contains("NameSysInfo(Clone)/Button <dfButton> \"" + Str("activated") + "\"", shown[4]);
        Assert.Equal(101, Saved()[Prop.curTitleID]);
    }

    // A code must have 12 characters, must be the role's and is taken once.
    [Fact]
    public void ACouponOfTheWrongLengthUnknownOrUsedGivesNothing()
    {
        Player(10, r =>
        {
            r.Coupons["SPRING202601"] = new Stand.CouponPrize { Silver = 500 };
            r.UsedCoupons.Add("SPRING202601");
        });
        const string coupon = "click MAIN_playerInfoPresentButton\ntype MAIN_commonInputTextbox {0}\nclick MAIN_commonInputButton\nwait 1s\nshow\n";

        string output = Play("click \"player_property(Clone)\"\nwait 2\n" + string.Format(coupon, "SPRING") + string.Format(coupon, "AUTUMN202601") +
            string.Format(coupon, "SPRING202601"));

        string[] shown = Shown(output);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("invalid_coupon_input") + "\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"This code does not exist.\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"This code has already been used.\"", shown[3]);
        Assert.Contains("sliver_value <dfLabel> \"50000\"", shown[3]);
        Assert.Equal(50000, Saved()[Prop.silverCoin]);
    }

    // The settings turn the music off for good, show the device panel (hidden at first) after the four hidden taps in order,
    // and return to the login screen.
    [Fact]
    public void SettingsTurnTheMusicOffAndReturnToLogin()
    {
        Player(10);
        const string open = "click \"player_property(Clone)\"\nwait 2\nclick MAIN_playerInfoConfigButton\nwait 1\n";

        string output = Play(open + "show\ncheck ConfigPanel/MusicPanel/CheckBox off\nclick Secret2\nshow\n" +
            "click Secret1\nclick Secret2\nclick Secret3\nclick Secret4\nshow\nclick ReturnLoginButton\nwait 3s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ConfigPanel/MusicPanel/CheckBox <dfCheckbox> [x]", shown[1]);
        Assert.DoesNotContain("SecretPanel/InfoPanel", shown[1]);
        Assert.DoesNotContain("SecretPanel/InfoPanel", shown[2]);
        Assert.Contains("SecretPanel/InfoPanel/RightPanel/Model <dfLabel>", shown[3]);
        Assert.Contains("scene Login", shown[4]);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", shown[4]);
        Assert.Contains("<MusicOn>false</MusicOn>", File.ReadAllText(Path.Combine(data, "Persistent", "audio_config.xml")));

        output = GameRun.Run("wait 3s\ntype AccounTextbox citizen\ntype PasswordTextbox pw1234\nclick LoginButton\nwait 6s\n" + open + "show", data, state);
        Assert.Contains("ConfigPanel/MusicPanel/CheckBox <dfCheckbox> [ ]", output);
        Assert.Contains("ConfigPanel/SoundPanel/CheckBox <dfCheckbox> [x]", output);
    }

    // Customer service shows the player's id, sends a question (not an empty one) and binds an old player id once.
    [Fact]
    public void CustomerServiceSendsAQuestionAndBindsAPlayerId()
    {
        Player(10);
        const string open = "click \"player_property(Clone)\"\nwait 2\nclick MAIN_playerInfoServiceButton\nwait 1\n";
        const string ask = "click MAIN_serviceQuestionButton\nwait 1\ntype \"MAIN_serviceQuestionPanel(Clone)/QuestionInputText\" {0}\nclick QuestionSubmitBtn\nwait 1s\nshow\n";

        string output = Play(open + "show\nclick MAIN_serviceQuestionButton\nwait 1\nclick QuestionSubmitBtn\nshow\nclick QuestionCloseBtn\nwait 1\n" +
            string.Format(ask, "Where is my mail?") + string.Format(ask, "Where is my mail?") +
            "click SubmitPlayerId\nwait 1\ntype MAIN_commonInputTextbox old-one\nclick MAIN_commonInputButton\nwait 1\nshow\n" +
            "click SubmitPlayerId\nwait 1\ntype MAIN_commonInputTextbox 778899\nclick MAIN_commonInputButton\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("MAIN_servicePlayerID <dfLabel> \"" + Saved().Id + "\"", shown[1]);
        Assert.Contains("MainPanel/SubmitPlayerId <dfButton>", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("please_input") + "\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Your question has been sent.\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"You have already sent this question.\"", shown[4]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("submit_player_id_invalid") + "\"", shown[5]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("submit_player_id_done") + "\"", shown[6]);
        Assert.DoesNotContain("MainPanel/SubmitPlayerId", shown[6]);
        Stand.Role role = Saved();
        Assert.Single(role.Questions);
        Assert.Equal("Where is my mail?", role.Questions[0].Asks[0]);
        Assert.Equal(778899, role[Prop.ccbRoleId]);
    }

    // What's on now lights when the server has central-plains silver waiting; its list names it; close. The tap
    // brings no family request: a level-25 role in no family sees no family join screen.
    [Fact]
    public void TheEventInformerListsWhatIsOn()
    {
        Player(25, SilverWaiting);

        string output = Play("show\nclick EventInformer\nwait 1\nshow\nclick \"EventInformerPanel(Clone)/Close\"\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("EventPanel(Clone)/EventInformer <dfButton>", shown[1]);
        Assert.Contains("EventInformerPanel(Clone)/List/Event(Clone)/Title <dfLabel> \"" + Str("EventInformerTitle1") + "\"", shown[2]);
        Assert.Contains("EventInformerPanel(Clone)/List/Event(Clone)/Desc <dfLabel> \"" + Str("EventInformerDesc1") + "\"", shown[2]);
        Assert.DoesNotContain("EventInformerPanel(Clone)", shown[3]);
        Assert.DoesNotContain("FamilyJoinPanel", shown[3]);
    }

    // Below level 18 central-plains silver lights nothing. The server's clock is set to 10:00 (UTC+8), outside
    // the informer's timed windows (the meals, 21:30 to 22:00 from level 13).
    [Fact]
    public void BelowLevel18SilverWaitingLightsNothing()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        Player(17, SilverWaiting, w => w.ClockOffset = (10 * 3600 - (now + 8 * 3600) % 86400 + 86400) % 86400);

        string output = Play("show");

        Assert.Contains("EventPanel(Clone)/ZhuXian <dfButton>", output);
        Assert.DoesNotContain("EventPanel(Clone)/EventInformer", output);
    }

    // Central-plains silver waiting: a guarded city holding over a quarter of its storage (ZhuLuHandlers.SilverReady).
    // Silver waiting in the central plains; today's meals eaten, so that no feast is on whatever the hour.
    static void SilverWaiting(Stand.Role r)
    {
        r.Cities[10001] = new Stand.CityState { Status = Stand.CityState.Guarded, SilverFrom = Stand.Players.Now() - 3 * 3600 };
        r.FeedDay = Stand.Players.Now() / 86400;
        r.Feeds.AddRange(new[] { 1, 2 });
    }

    static int Count(string text, string part)
    {
        int n = 0;
        for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + 1)) n++;
        return n;
    }
}
