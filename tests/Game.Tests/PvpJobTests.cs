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
}
