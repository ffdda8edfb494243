extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// From the program's start: a returning player logs in to the main city and taps the family building
// (FamilySwitch.Open), against the server stand-in; other members are other accounts in the same state file.
public class FamilyJobTests : PlayerRun
{
    public FamilyJobTests() : base("fam")
    {
    }

    // The player "fam" (level 30), changed by setup with the server's players before the state file is written.
    Stand.Players World(Action<Stand.Players, Stand.Role> setup = null)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "fam", "pw1234", "Famer", 30);
        if (setup != null) setup(players, players.Accounts["fam"].Role);
        players.Save(state);
        return players;
    }

    // From the family building: what each "show" printed.
    new string[] Play(string script)
    {
        return Shown(base.Play("click zhucheng_bingying/bingying\nwait 1s\n" + script));
    }

    Stand.Players Saved()
    {
        return Stand.Players.Load(state);
    }

    // With no family the join screen lists the server's families, whose row applies and cancels; the create
    // tab refuses an empty name, then
    // creates one for the gold: the role leads it and the family's hall shows it.
    [Fact]
    public void APlayerFindsFamiliesAndCreatesOne()
    {
        World();

        World((players, r) =>
        {
            Stand.Players other = GameRun.ReturningPlayer(state, "lead", "pw1234", "Leader", 40);
            players.Accounts["lead"] = other.Accounts["lead"];
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = other.Accounts["lead"].Role.Id, Rank = 4 } } });
            players.NextClanId = 2;
        });

        string[] shown = Play("show\nclick OneFamilyInfoPanel(Clone)/Button\nwait 1s\nshow\nclick OneFamilyInfoPanel(Clone)/Button\nwait 1s\nshow\n" +
            "click Button_3\nclick CreateButton\nwait 1\nshow\ntype ContextPanel_3/NameTextbox Tigers\ntype BulletinTextbox Roar\n" +
            "click Icon_3\nclick CreateButton\nwait 5s\nshow");

        Assert.Contains("ContextPanel_1/ScrollPanel/OneFamilyInfoPanel(Clone)/NameLabel <dfLabel> \"Wolves(ID1)\"", shown[1]);
        Assert.Contains("OneFamilyInfoPanel(Clone)/CountLabel <dfLabel> \"" + Str("family_member_count") + ":1/30\"", shown[1]);
        Assert.Contains("OneFamilyInfoPanel(Clone)/Button <dfButton> \"" + Str("apply") + "\"", shown[1]);
        Assert.Contains("OneFamilyInfoPanel(Clone)/Button <dfButton> \"" + Str("cancel") + "\"", shown[2]);
        Assert.Contains("OneFamilyInfoPanel(Clone)/Button <dfButton> \"" + Str("apply") + "\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("family_create_desc1") + "\"", shown[4]);
        Assert.Contains("== shown: scene juntuan".Substring(11), shown[5]);
        Assert.Contains("FamilyHomeView(Clone)/RootPanel/FamilyInfo/Name <dfLabel> \"Tigers\"", shown[5]);
        Assert.Contains("FamilyHomeView(Clone)/RootPanel/FamilyBoard/Content <dfLabel> \"Roar\"", shown[5]);
        Stand.Players saved = Saved();
        Stand.Role me = saved.Accounts["fam"].Role;
        Stand.Clan tigers = saved.Clans.Find(c => c.Name == "Tigers");
        Assert.Equal(500, me[Prop.goldCoin]);
        Assert.Equal(tigers.Id, me.ClanId);
        Assert.Equal(2, tigers.Icon);
        Assert.Equal(4, Assert.Single(tigers.Members).Rank);
    }

    // A member opening the family building goes straight to the family's hall, from the server's pushes.
    [Fact]
    public void AMemberGoesStraightToTheFamilysHall()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Bulletin = "Hunt", Exp = 250, Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } } });
        });

        string[] shown = Play("wait 4s\nshow");

        Assert.Contains("== shown: scene juntuan".Substring(11), shown[1]);
        Assert.Contains("FamilyHomeView(Clone)/RootPanel/FamilyInfo/Name <dfLabel> \"Wolves\"", shown[1]);
        Assert.Contains("FamilyHomeView(Clone)/RootPanel/FamilyInfo/ExpLabel <dfLabel> \"25%\"", shown[1]);
        Assert.DoesNotContain("FamilyJoinPanel", shown[1]);
    }

    // A second account applies from the join screen; the leader's hall lists the application and accepts it:
    // the applicant is a member.
    [Fact]
    public void TheLeaderAcceptsAnApplicationInTheHall()
    {
        World((players, r) =>
        {
            Stand.Players other = GameRun.ReturningPlayer(state, "lead", "pw1234", "Leader", 40);
            players.Accounts["lead"] = other.Accounts["lead"];
            players.Accounts["lead"].Role.ClanId = 1;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = other.Accounts["lead"].Role.Id, Rank = 4 } } });
        });

        Play("click OneFamilyInfoPanel(Clone)/Button\nwait 1s");
        string[] shown = Shown(GameRun.Run(GameRun.Login("lead", "pw1234") + "wait 4s\nclick zhucheng_bingying/bingying\nwait 5s\nclick dating\nwait 1s\n" +
            "click Button_3\nshow\nclick oneApplymemberPanel(Clone)/Button1\nwait 1s\nclick Button_1\nshow", null, state));

        Assert.Contains("ContextPanel_3/ScrollPanel/oneApplymemberPanel(Clone)/name <dfLabel> \"Famer\"", shown[1]);
        Assert.Contains("oneApplymemberPanel(Clone)/Button1 <dfButton> \"" + Str("family_apply_agree") + "\"", shown[1]);
        Assert.Contains("oneApplymemberPanel(Clone)/Button2 <dfButton> \"" + Str("family_apply_refuse") + "\"", shown[1]);
        Assert.Contains("MainPanel/Button_1 <dfButton> \"" + Str("family_member_count") + "\"", shown[1]);
        Assert.Contains("MainPanel/Button_2 <dfButton> \"" + Str("family_hall_log") + "\"", shown[1]);
        Assert.Contains("MainPanel/Button_3 <dfButton> \"" + Str("family_hall_apply") + "\"", shown[1]);
        Assert.Contains("ContextPanel_1/ScrollPanel/oneFamilymemberPanel(Clone)/name <dfLabel> \"Famer\"", shown[2]);
        Assert.DoesNotContain("oneApplymemberPanel(Clone)", shown[2]);
        Stand.Players saved = Saved();
        Assert.Equal(1, saved.Accounts["fam"].Role.ClanId);
        Assert.Equal(2, saved.Clans[0].Members.Count);
    }

    // The leader makes a member an elder and passes the leadership to it; as an elder kicks another member, resigns,
    // and leaves the family, back to the city.
    [Fact]
    public void TheLeaderPassesTheLeadershipKicksAndLeaves()
    {
        long a = 0;
        World((players, r) =>
        {
            r.ClanId = 1;
            Stand.Clan wolves = new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } } };
            foreach (string name in new[] { "ann", "bob" })
            {
                players.Accounts[name] = GameRun.ReturningPlayer(state, name, "pw1234", name, 20).Accounts[name];
                players.Accounts[name].Role.ClanId = 1;
                wolves.Members.Add(new Stand.ClanMember { RoleId = players.Accounts[name].Role.Id });
            }
            players.Clans.Add(wolves);
            a = players.Accounts["ann"].Role.Id;
        });
        const string confirm = "click MessageBox(Clone)/ButtonOk\nwait 1s\n";

        string[] shown = Play("wait 4s\nclick dating\nwait 1s\nclick oneFamilymemberPanel(Clone)/ManageButton 1\nclick ManagePanel(Clone)/Button1\nwait 1s\n" +
            "click oneFamilymemberPanel(Clone)/ManageButton 1\nclick ManagePanel(Clone)/Button1\nwait 1s\nshow\n" +
            "click oneFamilymemberPanel(Clone)/ManageButton 2\nclick ManagePanel(Clone)/Button3\n" + confirm + "show\n" +
            "click oneFamilymemberPanel(Clone)/ManageButton 1\n" + confirm + "click oneFamilymemberPanel(Clone)/ManageButton 1\n" + confirm + "wait 2s\nshow");

        Assert.Contains("oneFamilymemberPanel(Clone)/ManageButton <dfButton> \"" + Str("resign") + "\"", shown[1]);
        Assert.DoesNotContain("oneFamilymemberPanel(Clone)/name <dfLabel> \"bob\"", shown[2]);
        Assert.Contains("scene MainCity", shown[3]);
        Stand.Players saved = Saved();
        Assert.Equal(new[] { a }, saved.Clans[0].Members.ConvertAll(m => m.RoleId));
        Assert.Equal(4, saved.Clans[0].Members[0].Rank);
        Assert.Equal(0, saved.Accounts["fam"].Role.ClanId);
        Assert.Equal(0, saved.Accounts["bob"].Role.ClanId);
    }

    // The family home's dungeon opens the boss screen from the server's round; buying an attack past the VIP's
    // limit (none at VIP 0) gives the code's own message; the prize preview lists clan_boss_prize_config's round.
    [Fact]
    public void AMemberOpensTheFamilyBoss()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            r.ClanBossAttacks = 1;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } }, BossHp = new long[] { 50000, -1, -1, 0 } });
        });

        string[] shown = Play("wait 4s\nclick fuben\nwait 2s\nshow\nclick PlusButton\nwait 1\nshow\nclick PrizePreviewButton\nwait 1\nshow");

        Assert.Contains("FamilyBossUIView(Clone)/RootPanel/nandunumber <dfLabel> \"1\"", shown[1]);
        Assert.Contains("FamilyBossUIView(Clone)/RootPanel/exp_value <dfLabel> \"37%\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("family_buy_count_desc1") + "\"", shown[2]);
        Assert.Contains("familypreview(Clone)/ScrollPanel/oneFamilystagePanel(Clone)/IconName <dfLabel> \"Gold\"", shown[3]);
    }

    // The hall building opens the hall from the server's data: the members, each a row; praising the other member
    // is answered at once (no wait left), kept by the server and shown again when the hall reopens; praising back with no
    // one's praise gives the code's hint; the home's ranking lists the server's families, the higher level first.
    [Fact]
    public void AMemberPraisesAnotherInTheHall()
    {
        long otherId = 0;
        World((players, r) =>
        {
            Stand.Players other = GameRun.ReturningPlayer(state, "mate", "pw1234", "Mate", 20);
            players.Accounts["mate"] = other.Accounts["mate"];
            otherId = other.Accounts["mate"].Role.Id;
            players.Accounts["mate"].Role.ClanId = r.ClanId = 1;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 }, new Stand.ClanMember { RoleId = otherId, Rank = 1 } } });
            players.Clans.Add(new Stand.Clan { Id = 2, Name = "Bears", Level = 3 });
        });

        string[] shown = Play("wait 4s\nclick dating\nwait 1s\nshow\nclick oneFamilymemberPanel(Clone)/HuizanButton\nwait 1\nshow\n" +
            "click DianzanButton\nwait 1s\nshow\nclick FamilyHallPanel(Clone)/CloseButton\nclick dating\nwait 1s\nshow\n" +
            "click FamilyHallPanel(Clone)/CloseButton\nclick Rank\nwait 1\nshow");

        Assert.Contains("ContextPanel_1/ScrollPanel/oneFamilymemberPanel(Clone)/name <dfLabel> \"Famer\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("hui_zan_null") + "\"", shown[2]);
        foreach (string hall in new[] { shown[3], shown[4] })
        {
            Assert.Contains("oneFamilymemberPanel(Clone)/AlreadySprite <dfSprite>", hall);
            Assert.DoesNotContain("DianzanButton", hall);
        }
        Assert.DoesNotContain(Str("wait_server_tip_default"), shown[3]);
        int bears = shown[5].IndexOf("FamilyRank(Clone)/ScrollPanel/OneFamilyInfoPanel(Clone)/NameLabel <dfLabel> \"Bears(ID2)\"");
        Assert.InRange(bears, 0, shown[5].IndexOf("FamilyRank(Clone)/ScrollPanel/OneFamilyInfoPanel(Clone)/NameLabel <dfLabel> \"Wolves(ID1)\""));
        Stand.Players saved = Saved();
        Assert.Equal(new[] { otherId }, saved.Accounts["fam"].Role.ClanPraiseOthers);
        Assert.Equal(saved.Accounts["fam"].Role.Id, Assert.Single(saved.Accounts["mate"].Role.ClanPraisedBy).RoleId);
    }

    // Praised by two members with one return left today, praising all back returns the first only: the hint gives
    // the server's count and the second row can still be praised back.
    [Fact]
    public void PraisingAllBackStopsAtTheReturnsLeft()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            r.ClanPraiseBacks = Stand.FamilyHandlers.PraiseBacksADay - 1;
            Stand.Clan wolves = new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } } };
            foreach (string name in new[] { "ann", "bob" })
            {
                players.Accounts[name] = GameRun.ReturningPlayer(state, name, "pw1234", name, 20).Accounts[name];
                players.Accounts[name].Role.ClanId = 1;
                players.Accounts[name].Role.ClanPraiseOthers.Add(r.Id);
                wolves.Members.Add(new Stand.ClanMember { RoleId = players.Accounts[name].Role.Id });
                r.ClanPraisedBy.Add(new Stand.ClanPraise { RoleId = players.Accounts[name].Role.Id, Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            }
            players.Clans.Add(wolves);
        });

        string[] shown = Play("wait 4s\nclick dating\nwait 1s\nclick oneFamilymemberPanel(Clone)/HuizanButton\nwait 1\nclick HuiZanAll\nwait 1s\nshow");

        int bob = shown[1].IndexOf("replayZanItem(Clone)/PlayerName <dfRichTextLabel> \"bob");
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + string.Format(Str("hui_zan_sucess"), 1) + "\"", shown[1]);
        Assert.InRange(shown[1].IndexOf("replayZanItem(Clone)/YiZan <dfSprite>"), 0, bob);
        Assert.InRange(shown[1].IndexOf("replayZanItem(Clone)/Zan <dfButton>"), bob, int.MaxValue);
        Assert.Equal(new[] { true, false }, Saved().Accounts["fam"].Role.ClanPraisedBy.ConvertAll(p => p.Back));
    }

    // The worship hall opens the worship screen from the family's progress; a silver worship with too little silver
    // gives the code's own hint; a gold worship takes the gold, adds to the family's progress and the member's
    // contribution, and the chest it reaches gives its silver once.
    [Fact]
    public void AMemberWorshipsAndTakesAChest()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            r[Prop.silverCoin] = 100;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", ConstructProgress = 90, Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } } });
        });

        string[] shown = Play("wait 4s\nclick mobai\nwait 1\nshow\nclick mobai0/button\nwait 1\nshow\nclick MessageBox(Clone)/ButtonCancel\nclick mobai1/button\nwait 1s\nshow\n" +
            "click baoxiang0\nwait 1s\nshow");

        Assert.Contains("FamilyMobai(Clone)/up_lingqu/mobaijindu/num <dfLabel> \"90\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("notenoughsilver") + "\"", shown[2]);
        Assert.Contains("FamilyMobai(Clone)/up_lingqu/mobaijindu/num <dfLabel> \"120\"", shown[3]);
        Assert.Contains("FamilyMobai(Clone)/up_lingqu/mobairenshu/num <dfLabel> \"1/1\"", shown[3]);
        Assert.DoesNotContain("mobai1/button", shown[3]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/Title <dfLabel> \"" + Str("getprice") + "\"", shown[4]);
        Assert.Contains("jindu/baoxiang0/num <dfLabel> \"" + Str("gift_received") + "\"", shown[4]);
        Stand.Players saved = Saved();
        Stand.Role me = saved.Accounts["fam"].Role;
        Assert.Equal(980, me[Prop.goldCoin]);
        Assert.Equal(5100, me[Prop.silverCoin]);
        Assert.Equal(new[] { 1 }, me.ClanConstructPrizes);
        Assert.Equal(30, saved.Clans[0].Members[0].TotalContribution);
        Assert.Equal(120, saved.Clans[0].ConstructProgress);
    }

    // A boss tapped shows its panel; its fight (the lineup against the boss's health left) is reported, the damage
    // comes off the boss and is shown back on the boss screen, and the member heads the boss's rankings.
    [Fact]
    public void AMemberFightsTheFamilyBossAndLeadsItsRanking()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } }, BossHp = new long[] { 50000, 0, 0, 0 } });
        });

        string[] shown = Play("wait 4s\nclick fuben\nwait 2s\nclick juntuanfuben(Clone)/1\nclick startButton\nwait 8s\nclick SpeedSprite\nclick SpeedSprite\nwait 10s\nshow\nwait 1s\nclick continue_panel\nwait 4s\n" +
            "click juntuanfuben(Clone)/1\nclick paihangButton\nwait 1\nshow");

        Assert.Contains("FightEndUI(Clone)/FirstScreen/FightPanel_5(Clone)", shown[1]);
        Stand.Clan wolves = Saved().Clans[0];
        long damage = Assert.Single(wolves.BossHits).Damage;
        Assert.True(damage > 0);
        Assert.Equal(50000 - damage, wolves.BossHp[0]);
        Assert.Equal(1, Saved().Accounts["fam"].Role.ClanBossAttacks);
        Assert.Contains("RootPanel/familydamage(Clone)/damage <dfLabel> \"" + damage + "\"", shown[2]);
        Assert.Contains("ContextPanel_1/ScrollPanel/onefubenrPanel(Clone)/Fightingnumber <dfLabel> \"" + damage + "\"", shown[2]);
        Assert.Contains("ContextPanel_2/ScrollPanel/onefubenrPanel(Clone)/name/familyName <dfLabel> \"Wolves\"", shown[2]);
    }

    // With the round's bosses all down, the chest shows its cards; the member turns one and gets its prize, shown
    // with the member's name; the server keeps who took it.
    [Fact]
    public void AMemberTakesACardFromTheBossChest()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4, TotalContribution = 40 } }, BossHp = new long[] { 0, 0, 0, 0 },
                BossCards = { new Stand.ClanBossCard { ObjectType = 12, AttachCount = 2000 }, new Stand.ClanBossCard { ObjectType = 11, AttachCount = 20 } } });
        });

        string[] shown = Play("wait 4s\nclick fuben\nwait 2s\nclick juntuanfuben(Clone)/Trophy\nwait 1s\nshow\nclick OneCardPanel(Clone) 2\nwait 1s\nshow");

        Assert.Contains("familyprecious(Clone)/Contributiontext <dfLabel> \"40\"", shown[1]);
        Assert.Contains("familyprecious(Clone)/membernumber <dfLabel> \"2/2\"", shown[1]);
        Assert.Contains("familyprecious(Clone)/membernumber <dfLabel> \"1/2\"", shown[2]);
        Assert.Contains("OneCardPanel(Clone)/NameLabel <dfLabel> \"Famer\"", shown[2]);
        Stand.Players saved = Saved();
        Assert.Equal(saved.Accounts["fam"].Role.Id, saved.Clans[0].BossCards[1].Owner);
        Assert.Equal(1020, saved.Accounts["fam"].Role[Prop.goldCoin]);
    }

    // A gold worship earns the contribution; the shop lists clan_shop_config's goods, a higher family level's
    // locked; one bought takes its contribution, comes into the bag and counts against its limit; goods dearer than the
    // contribution left give the code's hint.
    [Fact]
    public void AMemberBuysInTheFamilyShop()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } } });
        });

        string[] shown = Play("wait 4s\nclick mobai\nwait 1\nclick mobai2/button\nwait 1s\nclick FamilyMobai(Clone)/close\nclick shangcheng\nwait 1\nshow\nclick ExchangeBtn1\nwait 1\nclick SureBtn\nwait 1s\nshow\nclick ExchangeBtn2\nwait 1\nshow");

        Assert.Contains("FamilyShop(Clone)/TitlePanel/TitleSprite <dfLabel> \"" + Str("family_shop_title") + "\"", shown[1]);
        Assert.Contains("FamilyLimitedShopItem(Clone)/Price2 <dfLabel> \"200\"", shown[1]);
        Assert.Contains("FamilyLimitedShopItem(Clone)/LeftCount1 <dfLabel> \"Left: 2\"", shown[1]);
        Assert.Contains("FamilyLimitedShopItem(Clone)/Limit3 <dfLabel> \"" + string.Format(Str("family_limited_shop_need_level"), 2) + "\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/Title <dfLabel> \"" + Str("purchase_success") + "\"", shown[2]);
        Assert.Contains("FamilyLimitedShopItem(Clone)/LeftCount1 <dfLabel> \"Left: 1\"", shown[2]);
        Assert.Contains("FamilyShop(Clone)/CurrentGhostPanel/CTCount <dfLabel> \"50\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("notenoughcontribution") + "\"", shown[3]);
        Stand.Role me = Saved().Accounts["fam"].Role;
        Assert.Equal(50, me[Prop.constribution]);
        Assert.Equal(1, me.ClanShopBought["1,1"]);
        Assert.Contains(me.Bag, i => i.TypeId == 1090001);
    }

    // The guard battle's screen shows the family's guard boss; an attack confirmed is a fight whose damage comes
    // off the boss and earns honour, shown when the screen comes back; the family then heads the honour ranking.
    [Fact]
    public void AMemberFightsTheGuardBossForHonour()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } } });
        });

        string[] shown = Play("wait 4s\nclick pvp-piao/pvp\nwait 1s\nshow\nclick TouchPad\nclick ButtonOk\nwait 8s\nclick SpeedSprite\nclick SpeedSprite\nwait 10s\n" +
            "wait 1s\nclick continue_panel\nwait 3s\nshow\nclick Rank\nwait 1\nshow");

        Assert.Contains("FamilyPVPView(Clone)/RootPanel/enemyLife <dfLabel> \"20000/20000\"", shown[1]);
        Assert.Contains("FamilyPVPView(Clone)/RootPanel/RemainCount <dfLabel> \"3\"", shown[1]);
        Assert.Contains("FamilyPVPView(Clone)/RootPanel/enemyName <dfLabel> \"" + Str("family_pvp_enemy_name1") + "\"", shown[1]);
        Stand.Players saved = Saved();
        Stand.Clan wolves = saved.Clans[0];
        long honour = 1 + (20000 - wolves.GuardHp) / 100;
        Assert.True(wolves.GuardHp > 0 && wolves.GuardHp < 20000);
        Assert.Equal(honour, wolves.GuardHonour);
        Assert.Equal(honour, saved.Accounts["fam"].Role.GuardHonour);
        Assert.Contains("FamilyPVPView(Clone)/RootPanel/enemyLife <dfLabel> \"" + wolves.GuardHp + "/20000\"", shown[2]);
        Assert.Contains("FamilyPVPView(Clone)/RootPanel/RemainCount <dfLabel> \"2\"", shown[2]);
        Assert.Matches("bossAttackResult/damage <dfRichTextLabel> \"In [0-9]+s you won " + honour + " honour.\"", shown[2]);
        Assert.Contains("FamilyPVPRank(Clone)/TabContextPanel/onePVPRank(Clone)/FamilyName <dfLabel> \"Wolves\"", shown[3]);
        Assert.Contains("FamilyPVPRank(Clone)/FamilyTitle <dfLabel> \"" + Str(honour < 100 ? "notavailable" : "title_name_101") + "\"", shown[3]);
    }

    // An honour prize reached is taken once (silver) and leaves the list; buying an attack past the VIP's limit
    // (none at VIP 0) gives the code's own hint; the report names who struck the first level's boss down;
    // the titles list title_base_index_data's.
    [Fact]
    public void AMemberTakesAGuardHonourPrize()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            r.GuardHonour = 10;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", GuardHonour = 10, GuardLevel = 2, Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } },
                GuardReports = { new Stand.ClanGuardReport { Level = 1, Lucky = "Famer", Died = 1 } } });
        });

        string[] shown = Play("wait 4s\nclick pvp-piao/pvp\nwait 1s\nclick Reward\nwait 1\nshow\nclick onePVPreward(Clone)/GetReward\nwait 1s\nshow\n" +
            "click FamilyPVPreward(Clone)/CloseButton\nclick BuyCount\nwait 1\nshow\nclick ShowNewsBtn\nwait 1\nshow\n" +
            "click FamilyPVPreport(Clone)/CloseButton\nclick DeatilsBtn\nwait 1\nshow");

        Assert.Contains("onePVPreward(Clone)/Progress <dfLabel> \"10/1\"", shown[1]);
        Assert.Contains("onePVPreward(Clone)/Progress <dfLabel> \"10/5000\"", shown[1]);
        Assert.Contains("onePVPreward(Clone)/GetReward <dfButton> \"" + Str("lingqu") + "\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("family_pvp_reward_receive") + "\"", shown[2]);
        Assert.DoesNotContain("onePVPreward(Clone)/Progress <dfLabel> \"10/1\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("sangumaolu_buy_limit_exceeded") + "\"", shown[3]);
        Assert.Contains("FamilyPVPreport(Clone)/TabContextPanel/LogRichTextLabel(Clone) <dfRichTextLabel>", shown[4]);
        Assert.Contains("Famer" + Str("family_pvp_lukcy_strike"), shown[4]);
        Assert.Contains("onePVPshengwang(Clone)/desc <dfLabel> \"" + Str("title_desc_102") + "\"", shown[5]);
        Stand.Role me = Saved().Accounts["fam"].Role;
        Assert.Equal(new[] { 1 }, me.GuardPrizes);
        Assert.Equal(51000, me[Prop.silverCoin]);
    }

    // The limited shop shows its goods closed; the leader opens it for the day, buys goods for gold (once, from the
    // family's stock); goods dearer than the gold left give the code's charge tip.
    [Fact]
    public void TheLeaderOpensTheLimitedShopAndBuys()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            r[Prop.goldCoin] = 200;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } } });
        });

        string[] shown = Play("wait 4s\nclick 4006/Model/body\nwait 1s\nshow\nclick LimitedShopOpenBtn\nwait 1s\nclick ExchangeBtn1\nwait 1\nclick SureBtn\nwait 1s\nshow\n" +
            "click ExchangeBtn2\nwait 1\nshow");

        Assert.Contains("FamilyLimitedShopItem(Clone)/Limit1 <dfLabel> \"" + Str("family_limited_shop_not_open_tip_2") + "\"", shown[1]);
        Assert.Contains("FamilyLimitedShopItem(Clone)/Price2 <dfLabel> \"300\"", shown[1]);
        Assert.Contains("FamilyShop(Clone)/TitlePanel/TitleSprite <dfLabel> \"" + Str("family_limited_shop_title") + "\"", shown[1]);
        Assert.Contains("FamilyShop(Clone)/LimitedShopOpen <dfLabel> \"" + Str("close") + "\"", shown[1]);
        Assert.Contains("FamilyShop(Clone)/LimitedShopOpen <dfLabel> \"" + Str("open") + "\"", shown[2]);
        Assert.Contains("FamilyLimitedShopItem(Clone)/Limit1 <dfLabel> \"" + Str("family_limited_shop_has_bought") + "\"", shown[2]);
        Assert.Contains("FamilyLimitedShopItem(Clone)/LeftCount1 <dfLabel> \"Left: 4\"", shown[2]);
        Assert.Contains("MessageBox(Clone)/CommonPanel/ShowTextCommon <dfLabel> \"" + Str("goto_charge_tip") + "\"", shown[3]);
        Stand.Players saved = Saved();
        Stand.Role me = saved.Accounts["fam"].Role;
        Assert.Equal(100, me[Prop.goldCoin]);
        Assert.Equal(new[] { 1 }, me.LimitedBought);
        Assert.Equal(4, saved.Clans[0].LimitedGoods[0].Count);
        Assert.Contains(me.Bag, i => i.TypeId == 1090005);
    }
}
