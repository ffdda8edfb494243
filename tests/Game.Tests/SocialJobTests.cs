extern alias server;

using System;
using System.IO;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using ObjType = server::ObjectType;

// Jobs 55 to 57 from the program's start: a returning player logs in to the main city and opens mail, chat and social
// from the main UI, against the server stand-in; other players are other accounts in the same state file.
public class SocialJobTests : PlayerRun
{
    public SocialJobTests() : base("social", 6)
    {
    }

    // The player "social" and another account's role "Friendly", changed by setup before the state file is written.
    Stand.Players World(Action<Stand.Role, Stand.Role> setup)
    {
        GameRun.ReturningPlayer(state, "other", "pw1234", "Friendly", 22);
        Stand.Players players = GameRun.ReturningPlayer(state, "social", "pw1234", "Socialite", 20);
        Stand.Role me = players.Accounts["social"].Role;
        // The header shows the avatar in use: the role's own hero.
        Stand.Role other = players.Accounts["other"].Role;
        // Each wears its own hero's avatar.
        me[Prop.showType] = other[Prop.showType] = Stand.Players.MainHeroType(1);
        setup(me, other);
        players.Save(state);
        return players;
    }

    static Stand.Mail Mail(long id, string body, string icon = "0", long srcId = 0)
    {
        return new Stand.Mail { Id = id, Body = body, ShowIcon = icon, SrcId = srcId, RecvTime = Stand.Players.Now() - 60 * id };
    }

    // Job 55: the mail list comes in on entering; the first unread mail opens with its attachments; taking them adds the
    // silver to the role and the mail is done.
    [Fact]
    public void AMailsAttachmentsAreTakenOnce()
    {
        World((me, other) =>
        {
            Stand.Mail gift = Mail(1, "A gift for you");
            gift.Attach.Add(new Stand.MailAttach { ObjectType = (int)ObjType.silverCoin, AttachType = 0, Count = 500 });
            me.Mails.Add(gift);
            me.Mails.Add(Mail(2, "Welcome"));
        });

        string output = Play("click Message(Clone)/Email\nwait 1\nshow\nclick CheckAttachButton\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("EmailInfoContentLabel <dfLabel> \"A gift for you\"", shown[1]);
        Assert.Contains("AttachDesNumber <dfLabel> \"x500\"", shown[1]);
        Assert.Contains("PriceLessThanFourPanel(Clone)/Title <dfLabel> \"getprice\"", shown[2]);
        Assert.Contains("sliver_value <dfLabel> \"50500\"", shown[2]);
        Stand.Role role = Saved();
        Assert.Equal(50500, role[Prop.silverCoin]);
        Assert.True(role.Mails[0].Taken);
    }

    // Job 56: a world message goes to the server, comes back as the player's own line with the listed words hidden,
    // and the server keeps what was said.
    [Fact]
    public void AWorldMessageComesBackFiltered()
    {
        World((me, other) => { });

        string output = Play("click Message(Clone)/Chat\nwait 1\ntype Input Hello idiot\nclick SendBtn\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ChatInfoSlot(Clone)/ChatSlotPlayerName <dfLabel> \"Socialite\"", shown[1]);
        Assert.Contains("ChatInfoSlot(Clone)/ChatSlotPlayerContent <dfLabel> \"Hello **\"", shown[1]);
        Stand.ChatLine line = Assert.Single(Saved().ChatLog);
        Assert.Equal(1, line.Channel);
        Assert.Equal("Hello idiot", line.Text);
    }

    // Job 57: the search finds the other player, the card adds it as a friend; a signature over 60 characters is
    // refused by the screen, a shorter one is kept by the server.
    [Fact]
    public void SearchAddAFriendAndSignTheProfile()
    {
        long friendId = 0;
        World((me, other) => friendId = other.Id);
        string tooLong = new string('a', 61);

        string output = Play("click Message(Clone)/SheJiao\nwait 1\ntype SHEJIAO_searchTextbox Friend\nclick SHEJIAO_searchButton\nwait 1s\n" +
            "click SHEJIAO_itemPanelLeft\nclick SHEJIAO_cardAddfriend\nwait 1s\nshow\n" +
            "check SHEJIAO_MeCheckbox on\nclick SHEJIAO_infoSignButton\ntype SHEJIAO_inputTextbox " + tooLong + "\nclick SHEJIAO_inputButton\nshow\n" +
            "type SHEJIAO_inputTextbox Hi there\nclick SHEJIAO_inputButton\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("SHEJIAO_itemPanelLeft/SHEJIAO_itemName <dfLabel> \"Friendly\"", shown[1]);
        Assert.Contains("SHEJIAO_cardName <dfLabel> \"Friendly\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"add_friend_success\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"sign_too_long\"", shown[2]);
        Assert.Contains("SHEJIAO_infoSign <dfLabel> \"Hi there\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Equal(new[] { friendId }, role.Friends);
        Assert.Equal("Hi there", role.Signature);
    }
}
