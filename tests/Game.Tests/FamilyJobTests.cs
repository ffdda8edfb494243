extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// Jobs 58 to 64 from the program's start: a returning player logs in to the main city and taps the family building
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

    // Job 58: with no family the join screen lists the server's families; the create tab refuses an empty name, then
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

        string[] shown = Play("show\nclick Button_3\nclick CreateButton\nwait 1\nshow\ntype ContextPanel_3/NameTextbox Tigers\ntype BulletinTextbox Roar\n" +
            "click Icon_3\nclick CreateButton\nwait 5s\nshow");

        Assert.Contains("ContextPanel_1/ScrollPanel/OneFamilyInfoPanel(Clone)/NameLabel <dfLabel> \"Wolves(ID1)\"", shown[1]);
        Assert.Contains("OneFamilyInfoPanel(Clone)/CountLabel <dfLabel> \"family_member_count:1/30\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"family_create_desc1\"", shown[2]);
        Assert.Contains("== shown: scene juntuan".Substring(11), shown[3]);
        Assert.Contains("FamilyHomeView(Clone)/RootPanel/FamilyInfo/Name <dfLabel> \"Tigers\"", shown[3]);
        Assert.Contains("FamilyHomeView(Clone)/RootPanel/FamilyBoard/Content <dfLabel> \"Roar\"", shown[3]);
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

    // Job 61: the family home's dungeon opens the boss screen from the server's round; buying an attack past the VIP's
    // limit (none at VIP 0) gives the code's own message.
    [Fact]
    public void AMemberOpensTheFamilyBoss()
    {
        World((players, r) =>
        {
            r.ClanId = 1;
            r.ClanBossAttacks = 1;
            players.Clans.Add(new Stand.Clan { Id = 1, Name = "Wolves", Members = { new Stand.ClanMember { RoleId = r.Id, Rank = 4 } }, BossHp = new long[] { 50000, -1, -1, 0 } });
        });

        string[] shown = Play("wait 4s\nclick fuben\nwait 2s\nshow\nclick PlusButton\nwait 1\nshow");

        Assert.Contains("FamilyBossUIView(Clone)/RootPanel/nandunumber <dfLabel> \"1\"", shown[1]);
        Assert.Contains("FamilyBossUIView(Clone)/RootPanel/exp_value <dfLabel> \"37%\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"family_buy_count_desc1\"", shown[2]);
    }

    // Job 59: the hall building opens the hall from the server's data: the members, each a row; praising the other member
    // is kept by the server and shown when the hall opens again; praising back with no one's praise gives the code's hint.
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
        });

        string[] shown = Play("wait 4s\nclick dating\nwait 1s\nshow\nclick oneFamilymemberPanel(Clone)/HuizanButton\nwait 1\nshow\n" +
            "click DianzanButton\nwait 1s\nclick FamilyHallPanel(Clone)/CloseButton\nclick dating\nwait 1s\nshow");

        Assert.Contains("ContextPanel_1/ScrollPanel/oneFamilymemberPanel(Clone)/name <dfLabel> \"Famer\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"hui_zan_null\"", shown[2]);
        Assert.Contains("oneFamilymemberPanel(Clone)/AlreadySprite <dfSprite>", shown[3]);
        Assert.DoesNotContain("DianzanButton", shown[3]);
        Stand.Players saved = Saved();
        Assert.Equal(new[] { otherId }, saved.Accounts["fam"].Role.ClanPraiseOthers);
        Assert.Equal(saved.Accounts["fam"].Role.Id, Assert.Single(saved.Accounts["mate"].Role.ClanPraisedBy).RoleId);
    }

    // Job 60: the worship hall opens the worship screen from the family's progress; a silver worship with too little silver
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
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"notenoughsilver\"", shown[2]);
        Assert.Contains("FamilyMobai(Clone)/up_lingqu/mobaijindu/num <dfLabel> \"120\"", shown[3]);
        Assert.Contains("FamilyMobai(Clone)/up_lingqu/mobairenshu/num <dfLabel> \"1/1\"", shown[3]);
        Assert.DoesNotContain("mobai1/button", shown[3]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/Title <dfLabel> \"getprice\"", shown[4]);
        Assert.Contains("jindu/baoxiang0/num <dfLabel> \"gift_received\"", shown[4]);
        Stand.Players saved = Saved();
        Stand.Role me = saved.Accounts["fam"].Role;
        Assert.Equal(980, me[Prop.goldCoin]);
        Assert.Equal(5100, me[Prop.silverCoin]);
        Assert.Equal(new[] { 1 }, me.ClanConstructPrizes);
        Assert.Equal(30, saved.Clans[0].Members[0].TotalContribution);
        Assert.Equal(120, saved.Clans[0].ConstructProgress);
    }
}
