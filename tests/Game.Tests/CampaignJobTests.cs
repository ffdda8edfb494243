extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// From the program's start: a returning player logs in to the main city and goes to the campaign, the
// central plains or the world boss, against the server stand-in.
public class CampaignJobTests : PlayerRun
{
    public CampaignJobTests() : base("general")
    {
    }

    // A returning player (past every tutorial) at this level and VIP level, changed by setup before the state file is written.
    Stand.Role Player(int level, int vip, Action<Stand.Role> setup = null, Action<Stand.Players, Stand.Role> world = null)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "general", "pw1234", "General", level, 50000, 1000);
        Stand.Role role = players.Accounts["general"].Role;
        role[Prop.vipLevel] = vip;
        role[Prop.showType] = Stand.Players.MainHeroType(1);
        for (int i = 1; i <= 12; i++)
            role.Activities.Add(i);
        // Today's meals eaten: whatever the hour, what's on lists no feast before the central plains.
        role.FeedDay = Stand.Players.Now() / 86400;
        role.Feeds.AddRange(new[] { 1, 2 });
        if (setup != null) setup(role);
        if (world != null) world(players, role);
        players.Save(state);
        return role;
    }

    // A player of the central plains: three of map 1's stars (one spent on the first rank), Luoyang (10001) taken and guarded
    // for three hours by a hero (110013020); another (110013028) free to guard.
    static void Plains(Stand.Players players, Stand.Role r)
    {
        FirstWon(r);
        r.Maps[1].StarCount = 3;
        r[Prop.officialLevel] = 1;
        r[Prop.tollgateStarsUsed] = 1;
        Stand.Cortege guard = players.NewCortege(110013020), free = players.NewCortege(110013028);
        guard[server::cortegePropertyDef.taishouOrder] = 10001;
        r.Corteges.Add(guard);
        r.Corteges.Add(free);
        r.Cities[10001] = new Stand.CityState { Status = Stand.CityState.Guarded, GuardId = guard.Id, SilverFrom = Stand.Players.Now() - 3 * 3600 };
    }

    // Map 1's first tollgate already won once.
    static void FirstWon(Stand.Role r)
    {
        r.Tollgates[1011].IsPassed = true;
        r.Tollgates[1011].FightCount = 1;
        r.Maps[1].StarCount = 1;
        r.Tollgates[1021] = new Stand.TollgateState { MapId = 1 };
    }

    const string Gate = "click chengmen/chengmen\nwait 1s\n";

    // From the city gate, the first tollgate is fought (skipped to its end) and won: a star, the next tollgate open;
    // the map's one-star prize is taken; the tollgate is swept for the attempts left. A tollgate above the player's level
    // (map 2's last) says so. The win does the main quest's tollgate step: its completion pops up.
    [Fact]
    public void ATollgateIsWonItsStarPrizeTakenAndItIsSwept()
    {
        Player(20, 2, r => { r.Maps[2] = new Stand.MapState(); r.TaskLines[0] = new Stand.TaskLine { CurStep = 2 }; });

        string output = Play(Gate + "click \"MainLevel(Clone)\" 1\nwait 1\nshow\nclick \"SubLevel(Clone)\"\nwait 2\nclick Fight\nwait 6s\nclick Skip\nwait 3s\nclick continue_panel\nwait 2s\nshow\n" +
            "click StarBox\nwait 2\nclick \"TollgatePanel(Clone)/StarExchangePanel/Bkg/Exchange1/Button\"\nwait 1s\nshow\n" +
            "click SureButton\nclick \"SubLevel(Clone)\"\nwait 2\nclick MultiFight\nwait 3s\nshow\n" +
            "click \"SweepPanel/Close\"\nclick \"MainLevel(Clone)\" 2\nwait 1\nclick \"SubLevel(Clone)\" 3\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("MainLevel(Clone)/StarCount <dfLabel> \"0/7\"", shown[1]);
        Assert.Contains("SubLevel(Clone)/Labels/TollgateName <dfLabel> \"Village Gate\"", shown[1]);
        Assert.Contains("scene qiuling", shown[2]);
        Assert.Contains("MainLevel(Clone)/StarCount <dfLabel> \"1/7\"", shown[2]);
        Assert.Contains("TaskComplete(Clone)/TaskName <dfLabel> \"" + Str("CZ_TASK_NAME_0_2") + "\"", shown[2]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"Silverx1000\"", shown[3]);
        Assert.Contains("StarExchangePanel/Bkg/Exchange1/Got <dfSprite>", shown[3]);
        Assert.Contains("SweepPanel/TollgateName <dfLabel> \"Village Gate\"", shown[4]);
        Assert.Contains("SweepResult(Clone)/Money <dfLabel> \"200\"", shown[4]);
        Assert.Contains("LabelPanel/Challenge/Count <dfLabel> \"0/10\"", shown[4]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("not_enough_level") + "\"", shown[5]);

        Stand.Role role = Saved();
        Assert.True(role.Tollgates[1011].IsPassed);
        Assert.Equal(10, role.Tollgates[1011].FightCount);
        Assert.False(role.Tollgates[1021].IsPassed);
        Assert.Equal(1, role.Maps[1].StarCount);
        Assert.True(role.Maps[1].LowPrize);
        Assert.False(role.Maps[1].MidPrize);
        Assert.Equal(50000 + 200 + 1000 + 9 * 200, role[Prop.silverCoin]);
        Assert.InRange(role[Prop.strength], 0, 1); // and a refill point, if the server clock passed a 360 s boundary
        Assert.NotEqual(0, role.LastRushTime);
        Assert.True(role.TaskLines[0].IsDone);
    }
    // Sweeps cool down for an hour unless paid off (10 gold); attempts used up are bought back with gold while the VIP level
    // allows, then swept again.
    [Fact]
    public void ASweepsCooldownIsPaidOffAndUsedAttemptsAreBoughtBack()
    {
        Player(20, 2, r =>
        {
            FirstWon(r);
            r.Tollgates[1011].FightCount = 10;
            r.LastRushTime = Stand.Players.Now();
        });

        string output = Play(Gate + "click \"SubLevel(Clone)\"\nwait 2\nshow\nclick MultiFight\nwait 1\nshow\nclick ButtonOk\nwait 1s\n" +
            "click MultiFight\nwait 1\nshow\nclick ButtonOk\nwait 1s\nshow\nclick MultiFight\nwait 2s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("Difficulty1/MultiFightLabel <dfLabel> \"00:59:5", shown[1]);
        Assert.Contains("ConsumePanel/ShowTextRight <dfLabel> \"" + Str("pay_flush_sweep") + "\"", shown[2]);
        Assert.Contains("ConsumePanel/ShowGoldCount <dfLabel> \"10\"", shown[2]);
        Assert.Contains("ConsumePanel/ShowTextRight <dfLabel> \"" + Str("refresh_tollgate_chance") + "\"", shown[3]);
        Assert.Contains("ConsumePanel/ShowGoldCount <dfLabel> \"20\"", shown[3]);
        Assert.Contains("player_wealth(Clone)/gold_value <dfLabel> \"970\"", shown[4]);
        Assert.Contains("LabelPanel/Challenge/Count <dfLabel> \"10/10\"", shown[4]);
        Assert.Contains("Difficulty1/MultiFightLabel <dfLabel> \"Sweep x10\"", shown[4]);
        Assert.Contains("LabelPanel/Challenge/Count <dfLabel> \"0/10\"", shown[5]);

        Stand.Role role = Saved();
        Assert.Equal(970, role[Prop.goldCoin]);
        Assert.Equal(1, role.TodayBuyTollgateCount);
        Assert.Equal(10, role.Tollgates[1011].FightCount);
        Assert.InRange(role[Prop.strength], 0, 1); // and a refill point, if the server clock passed a 360 s boundary
    }

    // A challenge token, while the player has one, refills a tollgate's attempts instead of gold.
    [Fact]
    public void AChallengeTokenRefillsATollgatesAttempts()
    {
        Player(20, 0, null, (players, r) =>
        {
            FirstWon(r);
            r.Tollgates[1011].FightCount = 10;
            Stand.ItemHandlers.Give(players, r, 1090012, 1);
        });

        string output = Play(Gate + "click \"SubLevel(Clone)\"\nwait 2\nclick Fight\nwait 1\nshow\nclick Ensure\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("FlushCountPanel/Bkg/Count <dfRichTextLabel> \"You have 1 challenge tokens. Use one to refill the attempts?\"", shown[1]);
        Assert.Contains("LabelPanel/Challenge/Count <dfLabel> \"10/10\"", shown[2]);

        Stand.Role role = Saved();
        Assert.Equal(0, role.Tollgates[1011].FightCount);
        Assert.Equal(0, role.CountOf(1090012));
        Assert.Equal(1000, role[Prop.goldCoin]);
        Assert.Equal(0, role.TodayBuyTollgateCount);
    }

    // What the tollgate screen refuses itself: a sweep below level 18, a fight with no attempts left and none to buy at VIP 0,
    // a star prize the map has too few stars for, a map not open yet. Nothing changes.
    [Fact]
    public void TheTollgateScreenRefusesWhatThePlayerCannotDo()
    {
        Player(15, 0, r =>
        {
            FirstWon(r);
            r.Tollgates[1011].FightCount = 10;
        });

        string output = Play(Gate + "click \"SubLevel(Clone)\"\nwait 2\nclick MultiFight\nwait 1\nshow\nclick Fight\nwait 1\nshow\nclick CloseSubLevel\n" +
            "click StarBox\nwait 1\nclick \"TollgatePanel(Clone)/StarExchangePanel/Bkg/Exchange2/Button\"\nwait 1\nshow\n" +
            "click \"TollgatePanel(Clone)/StarExchangePanel/Close\"\nclick \"MainLevel(Clone)\" 2\nwait 1\nshow\nlog");

        string[] shown = Shown(output);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Reach level 18 to open this.\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"No attempts left at this tollgate today.\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Not enough stars for this prize.\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Not open yet.\"", shown[4]);
        Assert.DoesNotContain("game server: general attacks tollgate", output);
        Assert.DoesNotContain("takes the", output);

        Stand.Role role = Saved();
        Assert.False(role.Maps[1].MidPrize);
        Assert.Equal(1000, role[Prop.goldCoin]);
        Assert.Equal(10, role.Tollgates[1011].FightCount);
    }

    const string ToPlains = "click EventInformer\nwait 1\nclick Qianwang\nwait 2s\n";

    // From the main city's events to the central plains: Luoyang's silver taken, the rank raised for silver and a
    // star, then refused for want of stars; an elite fight at Luoyang won (skipped to its end) pays its prize and brings the
    // city's boss.
    [Fact]
    public void ThePlainsPaySilverTheRankRisesAndAnEliteFightPays()
    {
        Player(20, 2, null, Plains);

        string output = Play(ToPlains + "show\nclick 10001\nwait 1s\nclick \"OfficerBtn/Button\"\nwait 1s\nclick UpgradeBtn\nwait 1s\nclick UpgradeBtn\nwait 1s\nshow\n" +
            "click \"officer(Clone)/panel/close_2\"\nclick 10001\nwait 1\nclick attack\nwait 1\nshow\nclick attack_button\nwait 6s\nclick Skip\nwait 3s\n" +
            "click continue_panel\nwait 3s\nshow\nclick continue_panel\nwait 3s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ProgressBarBack/TotalSilver <dfLabel> \"150", shown[1]);
        Assert.Contains("banner/change_guard/guard_name <dfLabel> \"" + Str("CORTEGE_NAME_110013020") + "\"", output);
        Assert.Contains("banner/attack/Label <dfLabel> \"" + Str("lianbing") + "\"", output);
        Assert.Contains("officer_level/cur_level <dfLabel> \"Magistrate\"", shown[2]);
        Assert.Contains("panel/my_star/value <dfLabel> \"1\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Not enough stars.\"", shown[2]);
        Assert.Contains("attack(Clone)/panel/title/city_name <dfLabel> \"Luoyang: elite fight\"", shown[3]);
        Assert.Contains("attack(Clone)/panel/today_left_times/Label <dfLabel> \"3\"", shown[3]);
        Assert.Contains("Reward_odd(Clone)/reward_name1 <dfLabel> \"Silver\\nx500\"", shown[4]);
        Assert.Contains("ZhuluBossHint(Clone)/Hint <dfLabel> \"A boss has taken Luoyang.\"", shown[5]);
        Assert.Contains("city_list/ZhuluBossDisplay(Clone)/Name <dfLabel> \"City boss\"", shown[5]);

        Stand.Role role = Saved();
        Assert.Equal(2, role[Prop.officialLevel]);
        Assert.Equal(2, role[Prop.tollgateStarsUsed]);
        Assert.Equal(2, role[Prop.EliteCanFightCount]);
        Assert.InRange(role[Prop.silverCoin], 50000 + 1500 - 2000 + 500, 50000 + 1530 - 2000 + 500);
        Assert.Single(role.EliteBosses);
        Assert.Equal(10001, role.EliteBosses[0].City);
    }

    // A city's guard is changed from the city panel's hero list; treasure-map searches (ten, then one) of the taken
    // capital pay silver; the day's elite fights used up, one more is bought with gold.
    [Fact]
    public void AGuardIsChangedTheCapitalSearchedAndAnEliteFightBought()
    {
        Player(20, 0, null, (players, r) =>
        {
            Plains(players, r);
            r.Cities[10003] = new Stand.CityState { Status = Stand.CityState.Taken };
            r[Prop.EliteCanFightCount] = 0;
            r.ZhuluDay = Stand.Players.Now() / 86400;
            Stand.ItemHandlers.Give(players, r, 1090015, 13);
        });

        string output = Play(ToPlains + "click 10001\nwait 1s\nclick 10001\nwait 1\nclick change_guard\nwait 1\nclick ChangeGuard\nwait 1\nclick ChooseBtn\nwait 1s\nshow\n" +
            "click \"ExplorerBtn/Button\"\nwait 1\nclick \"LowExplorer/MultipleBtn\"\nwait 6s\nshow\nclick Close_Panel\nclick \"LowExplorer/ExplorerBtn\"\nwait 3s\nshow\n" +
            "click Close_Panel\nclick \"search_panel(Clone)/close\"\n" +
            "click 10001\nwait 1\nclick attack\nwait 1\nclick attack_button\nwait 1\nshow\nclick ButtonOk\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("banner/change_guard/guard_name <dfLabel> \"" + Str("CORTEGE_NAME_110013028") + "\"", shown[1]);
        Assert.Contains("TianJinagSearch(Clone)/Reward_Screen/Reward_even_Search(Clone)/reward_name10 <dfLabel>", shown[2]);
        Assert.Contains("search_panel(Clone)/info/value <dfLabel> \"x2\"", shown[3]);
        Assert.Contains("TianJinagPanel(Clone)/Title/Content <dfLabel> \"Search results\"", shown[3]);
        Assert.Contains("MessageBox(Clone)/ConsumePanel/ShowGoldCount <dfLabel> \"10\"", shown[4]);
        Assert.Contains("attack(Clone)/panel/today_left_times/Label <dfLabel> \"1\"", shown[5]);

        Stand.Role role = Saved();
        Stand.Cortege newGuard = role.Corteges.Find(c => c[server::cortegePropertyDef.typeId] == 110013028);
        Assert.Equal(newGuard.Id, role.Cities[10001].GuardId);
        Assert.Equal(10001, newGuard[server::cortegePropertyDef.taishouOrder]);
        Assert.Equal(0, role.Corteges.Find(c => c[server::cortegePropertyDef.typeId] == 110013020)[server::cortegePropertyDef.taishouOrder]);
        Assert.Equal(2, role.CountOf(1090015));
        Assert.Equal(990, role[Prop.goldCoin]);
        Assert.Equal(1, role[Prop.EliteCanFightCount]);
        Assert.Equal(1, role[Prop.BuyEliteFightCount]);
    }

    // Luoyang held by its boss (3000 health, this many fights left) and a friend, Ally, to invite.
    static void Boss(Stand.Players players, Stand.Role r, int fights)
    {
        Plains(players, r);
        r.EliteBosses.Add(new Stand.EliteBoss { Id = 1, City = 10001, Hp = 3000, MaxHp = 3000, FightChance = fights });
        r.NextEliteBossId = 2;
        r.TaishouChance = 1;
        r[Prop.eliteBossFlag] = 2;
        Stand.Role ally = players.NewRole();
        ally.Name = "Ally";
        ally[Prop.Level] = 18;
        players.Accounts["ally"] = new Stand.Account { Name = "ally", Password = CommonUtil.StringToMD5("pw1234"), Role = ally };
        r.Friends.Add(ally.Id);
    }

    // The boss on the plains' map: its panel, a friend invited to help, a fight (at triple speed) whose damage comes
    // off its health, shown when back on the plains.
    [Fact]
    public void AFriendIsInvitedToTheBossAndItsFightTakesItsHealth()
    {
        Player(20, 2, null, (players, r) => Boss(players, r, 3));

        string output = Play(ToPlains + "click \"ZhuluBossDisplay(Clone)\"\nwait 1\nshow\nclick AssistButton\nwait 1\nclick CheckBox\nclick Invite\nwait 1s\nshow\n" +
            "click \"ZhuluInvitePanel(Clone)/Close\"\nclick FightButton\nwait 5s\nclick SpeedSprite\nclick SpeedSprite\nwait 14s\nclick continue_panel\nwait 4s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("BossPanel(Clone)/Progress <dfLabel> \"3000/3000\"", shown[1]);
        Assert.Contains("BossPanel(Clone)/LeftTime <dfLabel> \"Fights left: 3\"", shown[1]);
        Assert.Contains("BossPanel(Clone)/Panel1/Count <dfLabel> \"1000\"", shown[1]);
        Assert.Contains("ZhuluInviteItem(Clone)/Name <dfLabel> \"Ally\"", shown[2]);
        Assert.Contains("ZhuluInvitePanel(Clone)/Count <dfLabel> \"" + Str("already_invited") + "1/5\"", shown[2]);
        Assert.Contains("ZhuluInviteItem(Clone)/Invited <dfLabel> \"" + Str("already_invited") + "\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"1 friends invited.\"", shown[2]);
        Assert.Matches("bossAttackResult/damage <dfRichTextLabel> \"You dealt [1-9][0-9]* damage.\"", shown[3]);

        Stand.EliteBoss boss = Saved().EliteBosses[0];
        Assert.Equal(2, boss.FightChance);
        Assert.True(boss.Hp < 3000);
        Assert.Single(boss.Invited);
    }

    // A boss with no fights left says so (the server's refusal and its tip); a call for help goes out once in its cooldown.
    [Fact]
    public void ABossWithNoFightsLeftSaysSoAndACallForHelpGoesOut()
    {
        Player(20, 0, null, (players, r) => Boss(players, r, 0));

        string output = Play(ToPlains + "click \"ZhuluBossDisplay(Clone)\"\nwait 1\nclick FightButton\nwait 1s\nshow\nclick AssistButton\nwait 1\nclick GlobalInvite\nwait 2s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"No fights left at this boss.\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Your call for help went out.\"", shown[2]);
        Assert.Matches("ZhuluInvitePanel\\(Clone\\)/GlobalInvite <dfButton> \"CD: (30:00|29:[0-5][0-9])\" \\[gray\\]", shown[2]);
        Assert.DoesNotContain("scene qiuling", output);

        Stand.Role role = Saved();
        Assert.Equal(3000, role.EliteBosses[0].Hp);
        Assert.NotEqual(0, role.EliteCastTime);
    }

    // The world bosses up since a minute ago, and two more heroes in the lineup (the fight report's checksum reads the lineup
    // slot its fight id picks, of three).
    static void Invasion(Stand.Players players, Stand.Role r)
    {
        long now = Stand.Players.Now();
        for (int tag = 1; tag <= 5; tag++)
            players.ManyiBosses.Add(new Stand.ManyiBoss { Tag = tag, Day = now / 86400, ProduceTime = now - 60, Hp = 20000, MaxHp = 20000 });
        int order = 2;
        foreach (int type in new[] { 110013028, 110022074 })
        {
            Stand.Cortege hero = players.NewCortege(type);
            hero[server::cortegePropertyDef.level] = 20;
            hero[server::cortegePropertyDef.equipOrder] = order++;
            r.Corteges.Add(hero);
        }
    }

    // From the main city's events to the invasion: a boss's detail, inspiration bought, a fight (at triple speed) whose
    // damage (raised by the inspiration) comes off the boss, counts for the ranking and the week and pays reputation and silver.
    [Fact]
    public void AWorldBossIsInspiredAgainstAndFought()
    {
        Player(30, 2, null, Invasion);

        string output = Play(ToPlains + "show\nclick FightBtn\nwait 1s\nclick Encourage\nwait 1s\nshow\nclick Fight\nwait 5s\nclick SpeedSprite\nclick SpeedSprite\nwait 18s\nclick continue_panel\nwait 4s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ManYiPanel/NorPanel/FightPanel/BossName <dfLabel> \"Chen She's host\"", shown[1]);
        Assert.Contains("ManYiPanel/NorPanel/FightPanel/HPPoint <dfLabel> \"100%\"", shown[1]);
        Assert.Contains("Detail(Clone)/RightName <dfLabel> \"Chen She's host\"", shown[2]);
        Assert.Contains("Detail(Clone)/GuWuTimes <dfLabel> \"X1\"", shown[2]);
        Assert.Contains("Detail(Clone)/DamgePlus <dfLabel> \"10%\"", shown[2]);
        Assert.Contains("Detail(Clone)/GuWuGold <dfLabel> \"20 gold\"", shown[2]);
        Assert.Contains("Detail(Clone)/FightTimes <dfLabel> \"5\"", shown[2]);
        Assert.Contains("attack_reward_info/Panel/Panel/bossname <dfLabel> \"You fought Chen She.\"", shown[3]);
        Assert.DoesNotContain("NorPanel/FightPanel/HPPoint <dfLabel> \"100%\"", shown[3]);

        Stand.Role role = Saved();
        Stand.ManyiBoss boss = Stand.Players.Load(state).ManyiBosses.Find(b => b.Tag == 1);
        Assert.Equal(990, role[Prop.goldCoin]);
        Assert.Equal(4, role.ManyiAttacks);
        Assert.True(boss.Hp < 20000);
        Assert.Equal(20000 - boss.Hp, role.WeeklyDamage);
        Assert.Equal(role.WeeklyDamage, boss.Damage[role.Id]);
        Assert.Equal(50000 + role.WeeklyDamage, role[Prop.silverCoin]);
    }

    // Inspiration without the gold for it is refused on the spot; the week's first damage tier pays its prize once.
    [Fact]
    public void InspirationWantsGoldAndTheWeeksPrizeIsTakenOnce()
    {
        Player(30, 0, r =>
        {
            r[Prop.goldCoin] = 5;
            r.ManyiWeek = Stand.Players.Now() / (7 * 86400);
            r.WeeklyDamage = 1500;
        }, Invasion);

        string output = Play(ToPlains + "click FightBtn\nwait 1s\nclick Encourage\nwait 1\nshow\nclick Reward_button\nwait 1\nclick RewardSure\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"Not enough gold.\"", shown[1]);
        Assert.Contains("Detail(Clone)/WeekDamage <dfLabel> \"1500/5000\"", shown[1]);
        Assert.Contains("Reward_info/RewardDamage <dfLabel> \"5000\"", shown[2]);
        Assert.Contains("Reward_info/RewardSure <dfButton> [disabled] [gray]", shown[2]);

        Stand.Role role = Saved();
        Assert.Equal(5, role[Prop.goldCoin]);
        Assert.Equal(1, role.WeeklyPrizeLevel);
        Assert.Equal(50, role[Prop.reputation]);
        Assert.Equal(55000, role[Prop.silverCoin]);
    }
}
