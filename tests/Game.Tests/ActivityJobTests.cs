extern alias server;

using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// Jobs 77 to 88 from the program's start: a returning player logs in to the main city and opens the activity hall
// (or the event's own entry), against the server stand-in.
public class ActivityJobTests : IDisposable
{
    readonly string data = GameRun.TempPath("data");
    readonly string state = GameRun.TempPath("state.json");

    public void Dispose()
    {
        if (Directory.Exists(data)) Directory.Delete(data, true);
        File.Delete(state);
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

    string Play(string script)
    {
        return GameRun.Run(GameRun.Login("player", "pw1234") + "wait 4s\n" + script, data, state);
    }

    Stand.Players World()
    {
        return Stand.Players.Load(state);
    }

    static string[] Shown(string output)
    {
        return output.Split("== shown:");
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

    // Job 83: group buying's page in the hall (after the recruit's and the exchange's); buying the low tier takes its price and gives the bag, which reaches the
    // first target, whose prize is then taken; a second purchase past the VIP's count is refused by the screen.
    [Fact]
    public void GroupBuyingBuysTheGiftAndTakesTheFirstPrize()
    {
        Player(20, null, GroupBuys);

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick BuyBtn\nwait 1s\nshow\nclick Reward1/Get\nwait 1s\nshow\nclick BuyBtn\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("MainPanel/Favor/PriceAfter <dfLabel> \"sale_price100\"", shown[1]);
        Assert.Contains("MainPanel/Favor/TimeLeft <dfLabel> \"1 purchases left\"", shown[1]);
        Assert.Contains("GroupBuyingPanel(Clone)/Tip <dfLabel> \"0 bought in all, 1 more for the next prize at 1\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/ListPanel/ItemPanel1/Name1 <dfLabel> \"ITEM_NAME_1090001x5\"", shown[2]);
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

    // Job 84: the treasure hunt's page in the hall; the first hunt is the VIP's free one, the next single one costs gold;
    // five more would pass the paid hunts left: the grayed button gives the screen's own hint.
    [Fact]
    public void TreasureHuntFreeThenPaidAndFiveRefusedPastTheLimit()
    {
        Player(20, null, w =>
        {
            w.Activities[21] = new Stand.ActivityLimit();
            w.Hunt = new Stand.TreasureHunt { SeekCost = 20, MaxPayCount = 3, Close = Stand.Players.Now() + 3600 };
            w.Hunt.Pool.Add(new Stand.Prize { Type = 5, Attach = 1090002, Count = 2 });
        });

        string output = Play("click huodong\nwait 1s\nclick \"ItemButton(Clone)\" 3\nwait 1s\nshow\nclick HuntBtn\nwait 1s\nshow\nclick Close_Panel\nclick HuntBtn\nwait 1s\nshow\nclick HuntFiveBtn\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("treasureHuntMainPanel(Clone)/price <dfLabel> \"Free (1/1)\"", shown[1]);
        Assert.Contains("treasureHuntMainPanel(Clone)/tip <dfLabel> \"Paid hunts today: 0/3\"", shown[1]);
        Assert.Contains("TianJinagPanel(Clone)/Title/Content <dfLabel> \"tanbaojieguo\"", shown[2]);
        Assert.Contains("treasureHuntMainPanel(Clone)/price <dfLabel> \"(    20)\"", shown[2]);
        Assert.Contains("treasureHuntMainPanel(Clone)/tip <dfLabel> \"Paid hunts today: 1/3\"", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"treasure_hunt_tip2\"", shown[4]);
        Stand.Role r = World().Accounts["player"].Role;
        Assert.Equal(980, r[Prop.goldCoin]);
        Assert.Equal(4, r.CountOf(1090002));
        Assert.Equal(1, r.HuntFree);
        Assert.Equal(1, r.HuntPaid);
    }
}
