extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;

// Jobs 58 to 64 from the program's start: a returning player logs in to the main city and taps the family building
// (FamilySwitch.Open), against the server stand-in; other members are other accounts in the same state file.
public class FamilyJobTests : IDisposable
{
    readonly string state = GameRun.TempPath("state.json");

    public void Dispose()
    {
        File.Delete(state);
    }

    // The player "fam" (level 30), changed by setup with the server's players before the state file is written.
    Stand.Players World(Action<Stand.Players, Stand.Role> setup = null)
    {
        Stand.Players players = GameRun.ReturningPlayer(state, "fam", "pw1234", "Famer", 30);
        if (setup != null) setup(players, players.Accounts["fam"].Role);
        players.Save(state);
        return players;
    }

    string[] Play(string script)
    {
        return GameRun.Run(GameRun.Login("fam", "pw1234") + "wait 4s\nclick zhucheng_bingying/bingying\nwait 1s\n" + script, null, state).Split("== shown:");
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
}
