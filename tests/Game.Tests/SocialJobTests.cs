extern alias server;

using System;
using System.Collections.Generic;
using System.IO;
using Tasks = System.Threading.Tasks;
using Xunit;
using Stand = server::GameServer;
using Prop = server::RolePropertyDef;
using ObjType = server::ObjectType;

// From the program's start: a returning player logs in to the main city and opens mail, chat and social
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

    // The other player logs in and runs otherInput while the player logs in and runs myInput, both on one server;
    // what the other's game printed.
    string WithTheOtherInGame(string otherInput, string myInput)
    {
        Stand.Server server = new Stand.Server(state);
        server.Start(0);
        string port = server.Port.ToString();
        Tasks.Task<string> other = Tasks.Task.Run(() => GameRun.Run(GameRun.Login("other", "pw1234") + otherInput, null, null, "--no-server", "--port", port));
        for (int i = 0; i < 300 && !server.Sessions().Exists(x => x.InGame); i++) System.Threading.Thread.Sleep(100);
        GameRun.Run(GameRun.Login("social", "pw1234") + myInput, data, null, "--no-server", "--port", port);
        string output = other.Result;
        server.Stop();
        return output;
    }

    static Stand.Mail Mail(long id, string body, string icon = "0", long srcId = 0)
    {
        return new Stand.Mail { Id = id, Body = body, ShowIcon = icon, SrcId = srcId, RecvTime = Stand.Players.Now() - 60 * id };
    }

    // The mail list comes in on entering; the first unread mail opens with its four attachments; taking them adds
    // the silver and the items to the role and the mail is done.
    [Fact]
    public void AMailsAttachmentsAreTakenOnce()
    {
        World((me, other) =>
        {
            Stand.Mail gift = Mail(1, "A gift for you");
            gift.Attach.Add(new Stand.MailAttach { ObjectType = (int)ObjType.silverCoin, AttachType = 0, Count = 500 });
            gift.Attach.Add(new Stand.MailAttach { ObjectType = (int)ObjType.goldCoin, AttachType = 0, Count = 20 });
            gift.Attach.Add(new Stand.MailAttach { ObjectType = (int)ObjType.item, AttachType = 1090001, Count = 2 });
            gift.Attach.Add(new Stand.MailAttach { ObjectType = (int)ObjType.item, AttachType = 1090002, Count = 1 });
            me.Mails.Add(gift);
            me.Mails.Add(Mail(2, "Welcome"));
        });

        string output = Play("click Message(Clone)/Email\nwait 1\nshow\nclick CheckAttachButton\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("EmailInfoContentLabel <dfLabel> \"A gift for you\"", shown[1]);
        Assert.Contains("EmailLeftSlotLabelOne <dfLabel> \"" + Str("system_with_attach") + "\"", shown[1]);
        Assert.Contains("EmailLeftSlotLabelOne <dfLabel> \"" + Str("system") + "\"", shown[1]);
        Assert.Contains("AttachDesNumber <dfLabel> \"x500\"", shown[1]);
        Assert.Contains("PriceMoreThanFourPanel(Clone)/Title <dfLabel> \"" + Str("getprice") + "\"", shown[2]);
        Assert.Contains("PriceMoreThanFourPanel(Clone)/ListPanel/PriceItemPanel(Clone)/Name <dfLabel> \"" + Str("ITEM_NAME_1090002") + "\"", shown[2]);
        Assert.Contains("sliver_value <dfLabel> \"50500\"", shown[2]);
        Stand.Role role = Saved();
        Assert.Equal(50500, role[Prop.silverCoin]);
        Assert.True(role.Mails[0].Taken);
        Assert.Equal(2, role.CountOf(1090001));
    }

    // A service agent's reply to the player's question comes with it among the mails; its rating is kept and the
    // stars go. The box opens its first row, the question, and reading it is no missing mail (no hint); so too with a
    // question asked from the service screen, in the box from its next opening.
    [Fact]
    public void AServiceReplyIsRated()
    {
        World((me, other) =>
        {
            me.Mails.Add(Mail(1, "Welcome"));
            Stand.Question q = new Stand.Question { Id = 2, CreateAt = Stand.Players.Now() - 60, Asks = { "Where is my mail?" } };
            q.Replies.Add(new Stand.QuestionReply { Id = 7, Content = "It is on its way." });
            me.Questions.Add(q);
        });

        string output = Play("click Message(Clone)/Email\nwait 1\ncheck EmailCheckBoxFour on\nwait 1\nclick EmailLeftPanelSlot(Clone)\nwait 1\nshow\n" +
            "click StarIcon4\nwait 1s\nshow\nclick EmailCloseBtn\nclick \"player_property(Clone)\"\nwait 2\nclick MAIN_playerInfoServiceButton\nwait 1\n" +
            "click MAIN_serviceQuestionButton\nwait 1\ntype \"MAIN_serviceQuestionPanel(Clone)/QuestionInputText\" Still-waiting\nclick QuestionSubmitBtn\n" +
            "wait 1s\nclick MAIN_serviceCloseButton\nclick MAIN_playerInfoCloseButton\nclick Message(Clone)/Email\nwait 1s\nclick EmailCloseBtn\n" +
            "click Message(Clone)/Email\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("QuestionSlot(Clone)/ContentLabel <dfLabel> \"It is on its way.\"", shown[1]);
        Assert.DoesNotContain("TipText(Clone)", shown[1]);
        Assert.Contains("QuestionSlot(Clone)/TitleLabel <dfLabel> \"" + Str("your_question") + "\"", shown[1]);
        Assert.Contains("QuestionSlot(Clone)/TitleLabel <dfLabel> \"" + Str("gm_answer") + "\"", shown[1]);
        Assert.Contains("QuestionFeedbackPanel(Clone)/StarIcon4 <dfSprite>", shown[1]);
        Assert.DoesNotContain("QuestionFeedbackPanel(Clone)", shown[2]);
        Assert.Equal(4, Saved().Questions[0].Replies[0].UserPoint);
        Assert.Contains("QuestionSlot(Clone)/ContentLabel <dfLabel> \"Still-waiting\"", shown[3]);
        Assert.DoesNotContain(Tip(eMsgRequestType.receiptMailList, eMsgResponseType.noMail), shown[3]);
    }

    // A question asked with a backslash is kept in the mail box as typed; on the next start the box reads it and
    // the mail beside it back.
    [Fact]
    public void AQuestionWithABackslashIsReadBackOnTheNextStart()
    {
        World((me, other) => me.Mails.Add(Mail(1, "Welcome")));

        Play("click \"player_property(Clone)\"\nwait 2\nclick MAIN_playerInfoServiceButton\nwait 1\nclick MAIN_serviceQuestionButton\nwait 1\n" +
            "type \"MAIN_serviceQuestionPanel(Clone)/QuestionInputText\" Items gone :\\ help\nclick QuestionSubmitBtn\nwait 1s\n" +
            "click MAIN_serviceCloseButton\nclick MAIN_playerInfoCloseButton\nclick Message(Clone)/Email\nwait 1s");
        string output = Play("click Message(Clone)/Email\nwait 1\nshow\ncheck EmailCheckBoxTwo on\nwait 1\nshow");

        string[] shown = Shown(output);
        Assert.Contains("QuestionSlot(Clone)/ContentLabel <dfLabel> \"Items gone :\\ help\"", shown[1]);
        Assert.Contains("EmailInfoContentLabel <dfLabel> \"Welcome\"", shown[2]);
    }

    // A world message goes to the server, comes back as the player's own line with the listed words hidden,
    // and the server keeps what was said. On the family page a role in no family gets the chat refusal of its own; in a
    // family, its line reaches the member in the game.
    [Fact]
    public void AWorldMessageComesBackFiltered()
    {
        World((me, other) => { });
        const string family = "click Message(Clone)/Chat\nwait 1\ncheck Tab3 on\nwait 1\n";

        string output = Play("click Message(Clone)/Chat\nwait 1\ntype Input Hello idiot\nclick SendBtn\nwait 1s\nshow\n" +
            "check Tab3 on\nwait 1\ntype Input Anyone here\nclick SendBtn\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ChatInfoSlot(Clone)/ChatSlotPlayerName <dfLabel> \"Socialite\"", shown[1]);
        Assert.Contains("ChatInfoSlot(Clone)/ChatSlotPlayerContent <dfLabel> \"Hello **\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Tip(eMsgRequestType.chatUpdate, eMsgResponseType.noExist) + "\"", shown[2]);
        Stand.ChatLine line = Assert.Single(Saved().ChatLog);
        Assert.Equal(1, line.Channel);
        Assert.Equal("Hello idiot", line.Text);

        Stand.Players players = Stand.Players.Load(state);
        Stand.Clan clan = new Stand.Clan { Id = 1, Name = "Kin" };
        foreach (Stand.Role r in new[] { players.Accounts["social"].Role, players.Accounts["other"].Role })
        {
            clan.Members.Add(new Stand.ClanMember { RoleId = r.Id });
            r.ClanId = clan.Id;
        }
        players.Clans.Add(clan);
        players.Save(state);
        output = WithTheOtherInGame("wait 6s\n" + family + "wait 25s\nshow", "wait 6s\n" + family + "type Input Anyone here\nclick SendBtn\nwait 1s");

        Assert.Contains("ChatInfoSlot(Clone)/ChatSlotPlayerName <dfLabel> \"Socialite\"", output);
        Assert.Contains("ChatInfoSlot(Clone)/ChatSlotPlayerContent <dfLabel> \"Anyone here\"", output);
    }

    // The social screen opens on the search tab, its signature box shut and no "nobody found" before a search answers;
    // with no friends and nobody blacklisted, both tabs say they are empty, and so does a search that finds nobody; the
    // tabs are one group, so a tap on the search tab goes back to it; the search finds the other player, the card adds
    // it as a friend; a signature over 60 characters is refused by the screen, a shorter one is kept by the server.
    [Fact]
    public void SearchAddAFriendAndSignTheProfile()
    {
        long friendId = 0;
        World((me, other) => friendId = other.Id);
        string tooLong = new string('a', 61);

        string output = Play("click Message(Clone)/SheJiao\nwait 1\nshow\nwait 1s\nclick SHEJIAO_FriendCheckbox\nwait 1\nshow\nclick SHEJIAO_BlackCheckbox\nwait 1\nshow\n" +
            "click SHEJIAO_SearchCheckbox\ntype SHEJIAO_searchTextbox Nobody\nclick SHEJIAO_searchButton\nwait 1s\nshow\n" +
            "type SHEJIAO_searchTextbox Friend\nclick SHEJIAO_searchButton\nwait 1s\n" +
            "click SHEJIAO_itemPanelLeft\nclick SHEJIAO_cardAddfriend\nwait 1s\nshow\n" +
            "click SHEJIAO_MeCheckbox\nclick SHEJIAO_infoSignButton\ntype SHEJIAO_inputTextbox " + tooLong + "\nclick SHEJIAO_inputButton\nshow\n" +
            "type SHEJIAO_inputTextbox Hi there\nclick SHEJIAO_inputButton\nwait 1s\nshow");

        string[] shown = Shown(output);
        Assert.DoesNotContain("SHEJIAO_searchContentLabel", shown[1]);
        Assert.DoesNotContain("SHEJIAO_inputPanel", shown[1]);
        Assert.Contains("SHEJIAO_friendContentLabel <dfLabel> \"" + Str("shejiao_friend_empty") + "\"", shown[2]);
        Assert.Contains("SHEJIAO_blacklistContentLabel <dfLabel> \"" + Str("shejiao_blacklist_empty") + "\"", shown[3]);
        Assert.Contains("SHEJIAO_searchContentLabel <dfLabel> \"" + Str("shejiao_search_empty") + "\"", shown[4]);
        Assert.DoesNotContain("SHEJIAO_searchContentLabel", shown[5]);
        Assert.Contains("SHEJIAO_itemPanelLeft/SHEJIAO_itemName <dfLabel> \"Friendly\"", shown[5]);
        Assert.Contains("SHEJIAO_cardName <dfLabel> \"Friendly\"", shown[5]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("add_friend_success") + "\"", shown[5]);
        Assert.Contains("SHEJIAO_cardAddfriend <dfButton> \"" + Str("already_added") + "\" [disabled]", shown[5]);
        Assert.Contains("SHEJIAO_infoSign <dfLabel> \"" + Str("nosignature") + "\"", shown[6]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("sign_too_long") + "\"", shown[6]);
        Assert.Contains("SHEJIAO_infoSign <dfLabel> \"Hi there\"", shown[7]);
        Stand.Role role = Saved();
        Assert.Equal(new[] { friendId }, role.Friends);
        Assert.Equal("Hi there", role.Signature);
    }

    // Back on the search tab from another tab, the first page's results are listed again.
    [Fact]
    public void SearchResultsStayListedAfterAnotherTab()
    {
        World((me, other) => { });

        string output = Play("click Message(Clone)/SheJiao\nwait 1\ntype SHEJIAO_searchTextbox Friend\nclick SHEJIAO_searchButton\nwait 1s\n" +
            "click SHEJIAO_FriendCheckbox\nwait 1\nclick SHEJIAO_SearchCheckbox\nwait 1\nshow");

        Assert.Contains("SHEJIAO_searchContent/SHEJIAO_rowPanel(Clone)/SHEJIAO_itemPanelLeft/SHEJIAO_itemName <dfLabel> \"Friendly\"", Shown(output)[1]);
    }

    // Reporting a chat line: a private line Friendly sent (kept in the player's data) opens the player menu from its portrait;
    // the report puts Friendly on the blacklist, after which the menu refuses a private chat.
    [Fact]
    public void ThePlayerMenuReportsALine()
    {
        long me = 0, friendId = 0, said = Stand.Players.Now() - 100;
        World((m, other) =>
        {
            me = m.Id;
            friendId = other.Id;
            m.Friends.Add(other.Id);
            other.ChatLog.Add(new Stand.ChatLine { Channel = 4, DesId = m.Id, Time = said, Text = "Buy gold here" });
        });
        Directory.CreateDirectory(Path.Combine(data, "Persistent"));
        File.WriteAllText(Path.Combine(data, "Persistent", "chat_private_" + me + ".txt"), "[{\"channel\":4,\"time\":" + said +
            ",\"chatMsg\":\"Buy gold here\",\"showType\":" + Stand.Players.MainHeroType(1) + ",\"srcVip\":0,\"srcLevel\":22,\"desId\":" + me + ",\"desName\":\"\",\"srcId\":" +
            friendId + ",\"srcName\":\"Friendly\",\"friendType\":0,\"isRead\":false,\"union_name\":\"\",\"title\":0}]");

        string output = Play("click Message(Clone)/SheJiao\nwait 1\nclick SHEJIAO_FriendCheckbox\nwait 1\nclick SHEJIAO_itemPanelLeft\nclick SHEJIAO_cardChat\nwait 1\n" +
            "click ChatInfoSlotPic\nwait 1\nshow\nclick SHEJIAO_menuReport\nwait 1\nshow\nclick ButtonOk\nwait 1s\nshow\nclick SHEJIAO_menuChat\nshow");

        string[] shown = Shown(output);
        Assert.Contains("ChatInfoSlot(Clone)/ChatSlotPlayerContent <dfLabel> \"Buy gold here\"", shown[1]);
        Assert.Contains("SHEJIAO_menuPanel(Clone)/SHEJIAO_menuName <dfLabel> \"Friendly\"", shown[1]);
        Assert.Contains("SHEJIAO_menuAddfriend <dfButton> \"" + Str("removefriend") + "\"", shown[1]);
        Assert.Contains("ShowTextCommon <dfLabel> \"" + string.Format(Str("report_tip"), "Friendly") + "\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + string.Format(Str("report_sucess"), "Friendly") + "\"", shown[3]);
        Assert.Contains("SHEJIAO_menuAddblacklist <dfButton> \"" + Str("already_black") + "\" [disabled]", shown[3]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("already_black") + "\"", shown[4]);
        Stand.Role role = Saved();
        Assert.Equal(new[] { friendId }, role.Blacklist);
        Assert.Empty(role.Friends);
        Assert.Equal("Buy gold here", Assert.Single(role.Reports).Text);
    }

    // A private line with a backslash is kept in the player's data as said; the next login reads it back.
    [Fact]
    public void APrivateLineWithABackslashIsReadBack()
    {
        World((me, other) => me.Friends.Add(other.Id));
        const string chat = "click Message(Clone)/SheJiao\nwait 1\nclick SHEJIAO_FriendCheckbox\nwait 1\nclick SHEJIAO_itemPanelLeft\nclick SHEJIAO_cardChat\nwait 1\n";
        WithTheOtherInGame("wait 25s", "wait 6s\n" + chat + "type Input See you \\o/\nclick SendBtn\nwait 1s");

        string output = Play(chat + "show");

        Assert.Contains("ChatInfoSlot(Clone)/ChatSlotPlayerContent <dfLabel> \"See you \\o/\"", output);
    }

    // A duel with a friend: the friend's card starts a duel against the friend's lineup, played in the client; its end is reported
    // and the friend gets a fight mail.
    [Fact]
    public void DuelAFriend()
    {
        World((me, other) =>
        {
            me.Friends.Add(other.Id);
            other.Corteges[0][server::cortegePropertyDef.level] = 1;
        });

        string output = Play("click Message(Clone)/SheJiao\nwait 1\nclick SHEJIAO_FriendCheckbox\nwait 1s\nclick SHEJIAO_itemPanelLeft\nclick SHEJIAO_cardDuel\n" +
            "wait 6s\nshow\nclick Skip\nwait 3s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("scene qiuling", shown[1]);
        Assert.Contains("FightUI(Clone)/RootPanel/Skip <dfButton>", shown[1]);
        Assert.Contains("FightEndUI(Clone)/FirstScreen/FightPanel_5(Clone)", shown[2]);
        Assert.Equal(0, Saved().DuelTarget);
        Stand.Mail mail = Assert.Single(Saved("other").Mails);
        Assert.Equal("1", mail.ShowIcon);
        Assert.Equal("Socialite won a duel with you.", mail.Body);
    }

    // The friend's card removes the friend, then blacklists the role, which the blacklist tab then lists.
    [Fact]
    public void RemoveAFriendAndBlacklistIt()
    {
        long friendId = 0;
        World((me, other) =>
        {
            friendId = other.Id;
            me.Friends.Add(other.Id);
        });

        string output = Play("click Message(Clone)/SheJiao\nwait 1\nclick SHEJIAO_FriendCheckbox\nwait 1\nclick SHEJIAO_itemPanelLeft\nshow\n" +
            "click SHEJIAO_cardAddfriend\nwait 1s\nshow\nclick SHEJIAO_cardAddblacklist\nwait 1s\nclick SHEJIAO_cardCloseButton\nclick SHEJIAO_BlackCheckbox\nwait 1\nshow");
        string[] shown = Shown(output);
        Assert.Contains("SHEJIAO_cardAddfriend <dfButton> \"" + Str("removefriend") + "\"", shown[1]);
        Assert.Contains("SHEJIAO_cardAddfriend <dfButton> \"" + Str("already_removed") + "\" [disabled]", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("remove_success") + "\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("add_black_list_success") + "\"", shown[3]);
        Assert.Contains("SHEJIAO_blacklistContent/SHEJIAO_rowPanel(Clone)/SHEJIAO_itemPanelLeft/SHEJIAO_itemName <dfLabel> \"Friendly\"", shown[3]);
        Stand.Role role = Saved();
        Assert.Empty(role.Friends);
        Assert.Equal(new[] { friendId }, role.Blacklist);
    }

    // A boss-assist invite: Friendly's mail asks for help against its city boss; going fights that boss (its damage
    // comes off Friendly's boss) and answers the invite.
    [Fact]
    public void ABossAssistMailLeadsToTheFight()
    {
        World((me, other) =>
        {
            Stand.Mail invite = Mail(1, "Friendly asks for your help against a city boss.", "4", 1);
            invite.From = other.Id;
            invite.BossType = 14;
            me.Mails.Add(invite);
            me[Prop.vipLevel] = 2;
            Stand.EliteBoss boss = new Stand.EliteBoss { Id = 1, City = 10001, Hp = 3000, MaxHp = 3000, FightChance = 3 };
            boss.Invited.Add(me.Id);
            other.EliteBosses.Add(boss);
        });

        string output = Play("click Message(Clone)/Email\nwait 1\nshow\nclick ConfirmButton\nwait 5s\nclick SpeedSprite\nclick SpeedSprite\nwait 14s\nshow\n" +
            "click continue_panel\nwait 4s\nshow");

        string[] shown = Shown(output);
        Assert.Contains("EmailInfoContentLabel <dfLabel> \"Friendly asks for your help against a city boss.\"", shown[1]);
        Assert.Contains("EmailFriedPanel/ConfirmButton <dfButton>", shown[1]);
        Assert.Contains("scene qiuling", shown[2]);
        Assert.Contains("FightEndUI(Clone)/FirstScreen", shown[2]);
        Assert.Matches("ZhuluAssistRewardNoPrize\\(Clone\\)/Desc <dfLabel> \"You dealt [1-9][0-9]* damage.", shown[3]);
        Assert.True(Saved().Mails[0].Taken);
        Stand.EliteBoss boss = Saved("other").EliteBosses[0];
        Assert.True(boss.Hp < 3000);
        Assert.Equal(2, boss.FightChance);
    }
}

// The rules the duel, the report and the boss-assist mail rest on, through the game's own network layer against the server
// stand-in run in this process.
[Collection("GameScriptProxy")]
public class SocialRuleTests : ServerRun
{
    static readonly eMsgRequestType[] Replies =
    {
        eMsgRequestType.compareFightResult, eMsgRequestType.compareMailResult, eMsgRequestType.roleReportMsg, eMsgRequestType.eliteBossAttackRequest,
        eMsgRequestType.eMR_ProblemSubmit,
    };

    public SocialRuleTests() : base(new eMsgEventID[0], Replies)
    {
    }

    Stand.Role Enter(string name)
    {
        Network.Disconnect();
        LoginData data = new LoginData();
        data.UserName = name;
        data.PassWordMD5 = CommonUtil.StringToMD5("pw1234");
        data.LoginAction = LoginData.LoginType.AccountLogin;
        data.LoginServer = new ServerInfo { IP = "127.0.0.1", Port = server.Port };
        Network.LoginGame(data);
        Pump(() => Network.Status == NetworkStatus.Indide_Game);
        return server.Players.Get(name).Role;
    }

    // The response type of the reply to a request sent in the game.
    int Ask(eMsgEventID id, params object[] fields)
    {
        received.Clear();
        Dictionary<string, object> msg = new Dictionary<string, object>();
        for (int i = 0; i < fields.Length; i += 2)
            msg[(string)fields[i]] = fields[i + 1];
        Network.SendCommonMsg(id, msg);
        Pump(() => received.Count > 0);
        return received[0]["response_type"].ToInt();
    }

    // A duel's end is taken once, for the role dueled; a line the other role never said cannot be reported; a mail that is
    // no boss-assist invite starts no boss fight.
    [Fact]
    public void ADuelEndsOnceAndOnlyWhatWasSaidOrInvitedCounts()
    {
        Stand.Role other = Enter("other01"), me = Enter("social01");
        int refused = (int)eMsgResponseType.illegalParams;

        Assert.Equal(refused, Ask(eMsgEventID.eAskCompareResult, "role_id", other.Id, "host_win", true));
        Assert.Equal(0, Ask(eMsgEventID.eAskCompare, "role_id", other.Id));
        Assert.Equal(0, Ask(eMsgEventID.eAskCompareResult, "role_id", other.Id, "host_win", true));
        Assert.Equal(refused, Ask(eMsgEventID.eAskCompareResult, "role_id", other.Id, "host_win", true));
        Assert.Single(other.Mails);

        Assert.Equal((int)eMsgResponseType.noExist, Ask(eMsgEventID.eAskChatReport, "channel", 4, "des_id", other.Id, "chat_time", 123, "chat_msg", "Hi"));
        Assert.Empty(me.Blacklist);

        me.Mails.Add(new Stand.Mail { Id = 1, ShowIcon = "0", SrcId = 1, From = other.Id });
        other.EliteBosses.Add(new Stand.EliteBoss { Id = 1, City = 10001, Hp = 3000, MaxHp = 3000, FightChance = 3 });
        Assert.Equal(refused, Ask(eMsgEventID.MsgEventID_ReqeustAssistDataFortheBoss, "boss_id", 1, "mail_id", 1));
        Assert.Equal(0, me.EliteBossFightId);
    }

    // A question takes the next id after the role's mails (QuestionDataQuery drops a cached mail of a question's id).
    [Fact]
    public void QuestionsAndMailsShareOneIdSequence()
    {
        Stand.Role me = Enter("social01");
        me.Mails.Add(new Stand.Mail { Id = 1 });

        Ask(eMsgEventID.eMR_ProblemSubmit, "content", "Where is my mail?");

        Assert.Equal(2, Assert.Single(me.Questions).Id);
    }
}
