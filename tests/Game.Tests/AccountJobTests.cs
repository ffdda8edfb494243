extern alias server;

using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Stand = server::GameServer;

// Registering and binding an account, the SDK's sign-in and the exit dialog from the program's start, against the
// server stand-in the host starts.
public class AccountJobTests : PlayerRun
{
    static string Register(string account, string password)
    {
        return GameRun.Login(account, password).Replace("click LoginButton", "click RegisterButton");
    }

    // The account and password typed at the login screen are registered at the login server, and the new
    // account goes on into the game.
    [Fact]
    public void AnAccountRegisteredAtTheLoginScreenEntersTheGame()
    {
        string output = GameRun.Run(Register("newreg01", "secret1") + "wait 6s\nshow", data, state);

        Assert.Contains("== shown: scene FirstScene", output);
        Stand.Account a = Stand.Players.Load(state).Accounts["newreg01"];
        Assert.Equal(CommonUtil.StringToMD5("secret1"), a.Password);
        Assert.False(a.Device);
        Assert.NotNull(a.Role);
    }

    // A returning player who logs in as the device (no account typed), on the iOS build: its player center is the game's own.
    string[] PlayAsGuest(string script)
    {
        string device = UnityEngine.SystemInfo.deviceUniqueIdentifier;
        Stand.Players players = GameRun.ReturningPlayer(state, device, device + NetworkConfig.MobileMaskCode, "Guest");
        players.Accounts[device].Device = true;
        players.Accounts[device].Role[server::RolePropertyDef.showType] = Stand.Players.MainHeroType(1);
        players.Save(state);
        string output = GameRun.Run("wait 3s\ncheck CheckBox on\nclick Confirm\nwait 1\nclick LoginButton\nwait 6s\n" +
            "click \"player_property(Clone)\"\nwait 2\n" + script, data, state, "--platform", ((int)PlatformType.IOS).ToString());
        return output.Split("== shown:");
    }

    // A guest binds its role to a new account from the player center; the center then shows the account.
    [Fact]
    public void AGuestBindsItsRoleToAnAccount()
    {
        string[] shown = PlayAsGuest("click MAIN_playerInfoCommunityButton\nwait 1\nshow\ntype NameTextbox bound01\ntype PasswordTextbox pw1234\n" +
            "click BindButton\nwait 1s\nshow\nclick MAIN_playerInfoCommunityButton\nwait 1\nshow");

        Assert.Contains("BindAccountPanel(Clone)/MainPanel/InnerPanel/BindButton <dfButton>", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("bind_success") + "\"", shown[2]);
        Assert.DoesNotContain("BindAccountPanel(Clone)", shown[2]);
        Assert.Contains("PersonalCenterPanel(Clone)/MainPanel/InnerPanel/AccountLabel <dfLabel> \"bound01\"", shown[3]);
        Stand.Account a = Stand.Players.Load(state).Accounts["bound01"];
        Assert.False(a.Device);
        Assert.Equal(CommonUtil.StringToMD5("pw1234"), a.Password);
        Assert.Equal("Guest", a.Role.Name);
    }

    // In the game, quick register from the bind screen names the guest's account.
    [Fact]
    public void AGuestQuickRegistersAnAccount()
    {
        const string form = "QuickRegisterPanel(Clone)/MainPanel/InnerPanel/";
        string[] shown = PlayAsGuest("click MAIN_playerInfoCommunityButton\nwait 1\nclick QuickRegisterButton\nwait 1\n" +
            "type " + form + "InputPanel/NameTextbox quick01\ntype " + form + "InputPanel/PasswordTextbox pw1234\n" +
            "type " + form + "InputPanel/RPasswordTextbox pw1234\nclick " + form + "RegisterButton\nwait 1s\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("register_success") + "\"", shown[1]);
        Assert.DoesNotContain("QuickRegisterPanel(Clone)", shown[1]);
        Assert.False(Stand.Players.Load(state).Accounts["quick01"].Device);
    }

    // A phone number is bound from the player info screen, once its code is fetched and typed.
    [Fact]
    public void APlayerBindsAPhone()
    {
        string[] shown = PlayAsGuest("click MAIN_playerInfoBindPhoneButton\nwait 1\ntype TextboxPhone 912345678\nclick GetVertify\n" +
            "click ConfirmBtn\nwait 1s\nshow");

        Assert.Contains("BlindPhoneTip(Clone)/RootPanel/PhoneTip <dfLabel> \"Phone bound: 912345678\"", shown[1]);
        Assert.DoesNotContain("BlindPhonePanel(Clone)", shown[1]);
        Stand.Role role = Stand.Players.Load(state).Accounts[UnityEngine.SystemInfo.deviceUniqueIdentifier].Role;
        Assert.Equal(912345678, role[server::RolePropertyDef.telephone]);
    }

    // The back key opens the exit dialog; Cancel closes it, OK quits the game.
    [Fact]
    public void TheBackKeyAsksBeforeTheGameQuits()
    {
        string output = GameRun.Run("wait 3s\nkey Escape\nwait 1\nshow\nclick ButtonCancel\nwait 1\nshow\nlog\nkey Escape\nwait 1\nclick ButtonOk\nwait 2\nshow", data);

        string[] shown = output.Split("== shown:");
        Assert.Contains("ExitGame(Clone)/MessageBox/Panel_back/ButtonOk <dfButton>", shown[1]);
        Assert.DoesNotContain("ExitGame(Clone)", shown[2]);
        Assert.Equal(3, shown.Length);
        Assert.Contains("quit at frame", output);
        Assert.Contains("init callback", output);
    }

    // A name already registered is refused with the login result's tip; OK goes back to the login screen.
    [Fact]
    public void RegisteringATakenNameShowsItsTip()
    {
        GameRun.ReturningPlayer(state, "taken01", "first1");

        string output = GameRun.Run(Register("taken01", "other1") + "wait 2s\nshow\nclick ButtonOk\nwait 3s\nshow", data, state);

        string[] shown = output.Split("== shown:");
        Assert.Contains("ShowTextCommon <dfLabel> \"This account name is already taken.\"", shown[1]);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", shown[2]);
        Assert.Equal(CommonUtil.StringToMD5("first1"), Stand.Players.Load(state).Accounts["taken01"].Password);
    }

    // The platform SDK signs nobody in on its own. On an SDK build the login screen hands over to the SDK,
    // which reports the sign-in cancelled; nothing reaches the login server.
    [Fact]
    public void ThePlatformSdkSignsNobodyInOnItsOwn()
    {
        string output = GameRun.Run("wait 3s\nlog", data, state, "--platform", ((int)PlatformType.quickSDK_a).ToString());

        Assert.Contains("SDKLogin-finish", output);
        Assert.Contains("logout cancel", output);
        Assert.DoesNotContain("login server:", output);
        Assert.False(File.Exists(state) && Stand.Players.Load(state).Accounts.Count > 0);
    }

    // On an SDK build the user the SDK signs in (--sdk-user) logs in with its id and token through the platform's
    // own login event, into its main city; returning to login from the settings signs it out of the SDK, and the login
    // screen is shown again, whose login button signs the same user in again.
    [Fact]
    public void AnSdkUserEntersTheGameAndItsLogoutReturnsToLogin()
    {
        // The SDK stand-in's token for a user is the MD5 of its name, kept as the account's password.
        GameRun.ReturningPlayer(state, "sdkfan", "sdkfan");
        string output = GameRun.Run("wait 3s\ncheck CheckBox on\nclick Confirm\nwait 1\nclick LoginButton\nwait 6s\nshow\n" +
            "click \"player_property(Clone)\"\nwait 2\nclick MAIN_playerInfoConfigButton\nwait 1\nclick ReturnLoginButton\nwait 3s\nshow\nlog\n" +
            "click LoginButton\nwait 6s\nshow\nlog",
            data, state, "--platform", ((int)PlatformType.oppo_a).ToString(), "--sdk-user", "sdkfan");

        string[] shown = output.Split("== shown:");
        Assert.Contains("scene MainCity", shown[1]);
        Assert.Contains("login server: sdkfan event " + (int)eMsgEventID.lsOppoAccountLogin + " result 0", output);
        Assert.Contains("SDKLogout-finish", shown[2]);
        Assert.Contains("scene Login", shown[2]);
        Assert.Contains("Login(Clone)/LoginButton <dfButton>", shown[2]);
        Assert.Contains("scene MainCity", shown[3]);
        Assert.DoesNotContain("logout cancel", shown[3]);
    }

    // The account screens check what is typed before asking the server, each with the code's own hint.
    [Fact]
    public void TheAccountScreensCheckWhatIsTyped()
    {
        const string form = "QuickRegisterPanel(Clone)/MainPanel/InnerPanel/";
        string[] shown = PlayAsGuest("click MAIN_playerInfoCommunityButton\nwait 1\nclick BindButton\nwait 1\nshow\n" +
            "click QuickRegisterButton\nwait 1\ntype " + form + "InputPanel/NameTextbox quick01\ntype " + form + "InputPanel/PasswordTextbox pw1234\n" +
            "type " + form + "InputPanel/RPasswordTextbox pw4321\nclick " + form + "RegisterButton\nwait 1\nshow\n" +
            "click " + form + "BackButton\nclick CloseButton\nclick MAIN_playerInfoBindPhoneButton\nwait 1\ntype TextboxPhone 91234x678\nclick GetVertify\nwait 1\nshow");

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("password_desc2") + "\"", shown[1]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("password_desc1") + "\"", shown[2]);
        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("Phoneilegal1") + "\"", shown[3]);
        Assert.True(Stand.Players.Load(state).Accounts[UnityEngine.SystemInfo.deviceUniqueIdentifier].Device);
    }

    // The login screen checks the account before asking the server: too short a name gets the code's hint, nothing is sent.
    [Fact]
    public void RegisteringTooShortANameIsCheckedFirst()
    {
        string output = GameRun.Run(Register("bob", "secret1") + "wait 1\nshow", data, state);

        Assert.Contains("TipText(Clone)/Text <dfLabel> \"" + Str("password_desc6") + "\"", output);
        Assert.False(File.Exists(state) && Stand.Players.Load(state).Accounts.ContainsKey("bob"));
    }
}

// The rules the account jobs rest on, through the game's own network layer against the server stand-in run in this process.
[Collection("GameScriptProxy")]
public class AccountRuleTests : ServerRun
{
    static readonly eMsgRequestType[] Replies =
    {
        eMsgRequestType.eRegisterAccount, eMsgRequestType.eRequestActivateAccount, eMsgRequestType.eChangePassword,
        eMsgRequestType.eCS_RegisterReal, eMsgRequestType.eTelephone,
    };

    public AccountRuleTests() : base(new[] { eMsgEventID.eMsgInsideGame }, Replies)
    {
    }

    Dictionary<string, object> Enter(string name, string password, LoginData.LoginType type)
    {
        Network.Disconnect();
        received.Clear();
        LoginData data = new LoginData();
        data.UserName = name;
        data.PassWordMD5 = CommonUtil.StringToMD5(password);
        data.LoginAction = type;
        data.LoginServer = new ServerInfo { IP = "127.0.0.1", Port = server.Port };
        Network.LoginGame(data);
        Pump(() => Network.Status == NetworkStatus.Indide_Game && received.Count > 0);
        return received[0];
    }

    // The reply (request type, response type and fields) to a request sent in the game.
    Dictionary<string, object> Ask(eMsgEventID id, params string[] fields)
    {
        received.Clear();
        Dictionary<string, object> msg = new Dictionary<string, object>();
        for (int i = 0; i < fields.Length; i += 2)
            msg[fields[i]] = fields[i + 1];
        Network.SendCommonMsg(id, msg);
        Pump(() => received.Count > 0);
        return received[0];
    }

    static int Response(Dictionary<string, object> reply)
    {
        return reply["response_type"].ToInt();
    }

    [Fact]
    public void ADeviceLoginIsAGuestUntilItRegistersAName()
    {
        server.Players.Accounts["taken02"] = new Stand.Account { Name = "taken02", Password = "x" };
        Dictionary<string, object> inside = Enter("device-77", "device", LoginData.LoginType.MobileLogin);
        Assert.Equal("device-77", inside["pf_username"]);
        Assert.Equal(string.Empty, inside["game_account"]);
        long roleId = inside["role_id"].ToLong();

        Dictionary<string, object> reply = Ask(eMsgEventID.eRegAccount, "account", "taken02", "password", CommonUtil.StringToMD5("pw1234"));
        Assert.Equal((int)eMsgResponseType.registerAccountExist, Response(reply));
        Assert.True(server.Players.Get("device-77").Device);

        reply = Ask(eMsgEventID.eRegAccount, "account", "named77", "password", CommonUtil.StringToMD5("pw1234"));
        Assert.Equal((int)eMsgRequestType.eRegisterAccount, reply["request_type"].ToInt());
        Assert.Equal(0, Response(reply));
        Assert.Equal("named77", reply["account"]);
        Assert.Null(server.Players.Get("device-77"));

        inside = Enter("named77", "pw1234", LoginData.LoginType.AccountLogin);
        Assert.Equal("named77", inside["game_account"]);
        Assert.Equal(roleId, inside["role_id"].ToLong());
    }

    // Binding names an account: a new name takes the guest's role; an existing one needs its own password.
    [Fact]
    public void BindingAnExistingAccountNeedsItsPassword()
    {
        server.Players.Accounts["owner01"] = new Stand.Account { Name = "owner01", Password = CommonUtil.StringToMD5("right1") };
        Enter("device-78", "device", LoginData.LoginType.MobileLogin);

        Assert.Equal((int)eMsgResponseType.activateInvalidPassword,
            Response(Ask(eMsgEventID.eActivateAccount, "account", "owner01", "password", CommonUtil.StringToMD5("wrong1"))));
        Assert.Equal((int)eMsgResponseType.eResponseExist,
            Response(Ask(eMsgEventID.eActivateAccount, "account", "owner01", "password", CommonUtil.StringToMD5("right1"))));
        Assert.Equal(0, Response(Ask(eMsgEventID.eActivateAccount, "account", "fresh01", "password", CommonUtil.StringToMD5("pw1234"))));
        Assert.False(server.Players.Get("fresh01").Device);
    }

    [Fact]
    public void AChangedPasswordReplacesTheOldOne()
    {
        Enter("device-79", "device", LoginData.LoginType.MobileLogin);
        Assert.Equal((int)eMsgResponseType.cpwInvalidAccount,
            Response(Ask(eMsgEventID.eChangePassword, "old_pw", CommonUtil.StringToMD5("device"), "new_pw", CommonUtil.StringToMD5("new123"))));

        Enter("keeper01", "old123", LoginData.LoginType.AccountLogin);
        Assert.Equal((int)eMsgResponseType.cpwWrongOldPassword,
            Response(Ask(eMsgEventID.eChangePassword, "old_pw", CommonUtil.StringToMD5("bad123"), "new_pw", CommonUtil.StringToMD5("new123"))));
        Assert.Equal(0, Response(Ask(eMsgEventID.eChangePassword, "old_pw", CommonUtil.StringToMD5("old123"), "new_pw", CommonUtil.StringToMD5("new123"))));

        Assert.Equal(CommonUtil.StringToMD5("new123"), server.Players.Get("keeper01").Password);
        Enter("keeper01", "new123", LoginData.LoginType.AccountLogin);
    }

    // A real name needs an ID number of 15 or 18 characters; it and a bound phone come back on the next entry.
    [Fact]
    public void TheRealNameAndPhoneAreKeptWithTheRole()
    {
        Enter("citizen1", "pw1234", LoginData.LoginType.AccountLogin);

        Assert.Equal((int)eMsgResponseType.invalidCardnumber, Response(Ask(eMsgEventID.eMsgCommon_RegisterReal, "name", "Lin", "identity_card", "12345")));
        Assert.Equal(0, Response(Ask(eMsgEventID.eBind_phone, "telephone", "912345678")));
        Dictionary<string, object> reply = Ask(eMsgEventID.eMsgCommon_RegisterReal, "name", "Lin", "identity_card", "A123456789012345X7");
        Assert.Equal(0, Response(reply));
        Dictionary<string, object> account = reply["account"].ToMsg();
        Assert.Equal("A123456789012345X7", account["id_card_num"]);
        Assert.Equal("912345678", account["telephone"]);

        Dictionary<string, object> inside = Enter("citizen1", "pw1234", LoginData.LoginType.AccountLogin);
        Assert.Equal("Lin", inside["real_name"]);
        Assert.Equal("A123456789012345X7", inside["id_card_num"]);
        bool phone = false;
        foreach (object p in inside["role_property"].ToMsg().Values)
            phone |= p.ToMsg()["type"].ToInt() == (int)RolePropertyDef.telephone && p.ToMsg()["value"].ToString() == "912345678";
        Assert.True(phone);
    }
}
