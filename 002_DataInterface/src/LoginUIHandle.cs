using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The login screen (prefab UIPanel/LoginUI/Login, "Login(Clone)"): the chosen server with its
/// notice, the server list (recent servers first, then the downloaded list by priority), account
/// and password, login and register. The user agreement is shown over it until accepted.
/// Third-party platforms log in through their SDK first; ShowLoginUI brings the screen back after.
/// </summary>
public class LoginUIHandle : MonoBehaviour
{
    private enum eCtlTags
    {
        CurArea,
        CloseArea,
        Login,
        Register,
    }

    private SelectAreaUI _ui;
    private dfControl _serverList;
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();
    private List<ServerInfo> _remoteServers = new List<ServerInfo>();
    private ServerInfo _curServer;

    public static void Create()
    {
        // The SDK answers the ThirdParty object, which a return to login destroys (MainUIHandle.ReturnToLoginUI).
        if (GameObject.Find("ThirdParty") == null)
        {
            ThirdPartyAPI.Create();
        }
        dfControl root = CommonUtil.GetDfControl("UIPanel/LoginUI/Login");
        root.AddComponent<LoginUIHandle>();
    }

    void Awake()
    {
        _ui = GetComponent<SelectAreaUI>();
        if (_ui == null)
        {
            _ui = gameObject.AddComponent<SelectAreaUI>();
            dfControl root = gameObject.GetdfControl();
            _ui.InfoLabel = root.Find("InfoLabel") as dfLabel;
            _ui.CurAreaPanel = root.Find("CurAreaPanel");
            _ui.SelectAreaPanel = root.Find("SelectAreaPanel");
            _ui.AccounTextbox = root.Find("AccounTextbox") as dfTextbox;
            _ui.PasswordTextbox = root.Find("PasswordTextbox") as dfTextbox;
        }
        _serverList = _ui.SelectAreaPanel.Find("ServerList");

        var ctls = new Dictionary<eCtlTags, dfControl>
        {
            { eCtlTags.CurArea, _ui.CurAreaPanel },
            { eCtlTags.CloseArea, _ui.SelectAreaPanel.Find("CloseButton") },
            { eCtlTags.Login, gameObject.GetdfControl().Find("LoginButton") },
            { eCtlTags.Register, gameObject.GetdfControl().Find("RegisterButton") },
        };
        foreach (var d in ctls)
        {
            d.Value.Tag = d.Key;
            d.Value.Click += CtlClickHandler;
            _clickCtls.Add(d.Key, d.Value);
        }
    }

    void Start()
    {
        LoginSetting.init();
        _ui.SelectAreaPanel.SetVisible(false);
        UserAgreementUIHandle.Create(gameObject);
        // The opening movie plays over the screen once per install.
        if (!MovieUIHandle.CheckMoviePlay())
        {
            MovieUIHandle.Create();
        }
        ClientActivate.CreateOnLogin();
        ShowLoginUI();
        StartCoroutine(DownloadServerList());
        if (LoginSetting.HasUpdate())
        {
            StartCoroutine(CheckUpdate());
        }
        if (LoginSetting.IsThirdParty() && !ThirdPartyAPI.userInfo.online)
        {
            gameObject.GetdfControl().SetVisible(false);
            ThirdPartyAPI.Login();
        }
    }

    void OnDestroy()
    {
        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    /// <summary>Shows the screen with the saved account and the last server used.</summary>
    public void ShowLoginUI()
    {
        gameObject.GetdfControl().SetVisible(true);
        LoginData data = LoginSetting.Login_Data;
        bool account = data.LoginAction == LoginData.LoginType.AccountLogin;
        _ui.AccounTextbox.Text = account ? data.UserName : string.Empty;
        _ui.PasswordTextbox.Text = string.Empty;
        if (_curServer == null && LoginSetting.serverInfo.Count > 0)
        {
            SelectServer(LoginSetting.serverInfo[LoginSetting.serverInfo.Count - 1]);
        }
        else
        {
            SelectServer(_curServer);
        }
    }

    /// <summary>Tries the server list addresses in turn; the first list that parses is kept.</summary>
    IEnumerator DownloadServerList()
    {
        string[] urls = { LoginConfig.server_list_url1, LoginConfig.server_list_url2, LoginConfig.server_list_url3, LoginConfig.server_list_url4 };
        foreach (string template in urls)
        {
            string url = string.Format(template, LoginSetting.PlatformNo);
            WWW www = new WWW(url);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Print.E("server list", url, www.error);
                continue;
            }
            List<ServerInfo> list;
            try
            {
                list = LoginSetting.JsonToServerInfo(JArray.Parse(www.text));
            }
            catch (Exception e)
            {
                Print.E("server list", url, e.Message);
                continue;
            }
            list.Sort();
            _remoteServers = list;
            // A recent server's entry is refreshed from the list (its address may have moved).
            ServerInfo current = _curServer == null ? null : _remoteServers.Find(s => s.ID == _curServer.ID);
            if (current == null && _curServer == null && _remoteServers.Count > 0)
            {
                current = _remoteServers[0];
            }
            if (current != null)
            {
                SelectServer(current);
            }
            yield break;
        }
    }

    /// <summary>
    /// Brings the resources to the newest version the update list names, one package at a time
    /// from the current version; a version the list no longer reaches is rolled back when its
    /// index was kept. The first list that parses is used.
    /// </summary>
    IEnumerator CheckUpdate()
    {
        string[] lists = { LoginConfig.update_list_url1, LoginConfig.update_list_url2, LoginConfig.update_list_url3, LoginConfig.update_list_url4 };
        string[] files = { LoginConfig.update_url1, LoginConfig.update_url2, LoginConfig.update_url3, LoginConfig.update_url4 };
        for (int i = 0; i < lists.Length; i++)
        {
            string text = null;
            yield return StartCoroutine(WebTool.ReadToEnd(lists[i], (ok, t) => text = t));
            JArray packages;
            try
            {
                packages = JArray.Parse(text);
            }
            catch (Exception e)
            {
                Print.E("update list", lists[i], e.Message);
                continue;
            }
            VersionController vc = VersionController.Instance;
            int target = vc.ServerNo;
            foreach (JObject p in packages)
            {
                target = Math.Max(target, Convert.ToInt32(p["To"]));
            }
            if (target < vc.CurVersion && vc.HasVersionControlOld(target) && vc.RollbackVersion(target))
            {
                ClearConfigCaches();
            }
            while (vc.CurVersion < target)
            {
                JObject package = null;
                foreach (JObject p in packages)
                {
                    if (Convert.ToInt32(p["From"]) == vc.CurVersion)
                    {
                        package = p;
                    }
                }
                if (package == null)
                {
                    yield break;
                }
                int result = 0;
                vc.DownloadAndUpdate(Convert.ToInt32(package["To"]), string.Format(files[i], package["File"]), Convert.ToString(package["MD5"]),
                    null, null, ok => result = ok ? 1 : -1);
                while (result == 0)
                {
                    yield return null;
                }
                CommonUtil.DisplayHint(StrDict.GetStr(result > 0 ? "update_success" : "update_fail"));
                if (result < 0)
                {
                    yield break;
                }
                ClearConfigCaches();
            }
            yield break;
        }
    }

    // What an installed update or a rollback changed is read again, at once: the JSON configs, the strings, the CSV tables.
    static void ClearConfigCaches()
    {
        JSONConfigManager.ClearConfigCache();
        StrDict.IsInit = false;
        CsvConfigManager.ClearAllConfig();
        FightConfigHelper.ClearAllConfig();
    }

    void SelectServer(ServerInfo server)
    {
        _curServer = server;
        dfControl cur = _ui.CurAreaPanel;
        cur.Find("Name").SetText(server == null ? string.Empty : server.Name);
        cur.Find("Status").SetText(server == null ? string.Empty : server.Status_Name);
        _ui.InfoLabel.SetText(server == null || server.Notice == null ? string.Empty : server.Notice.Content);
    }

    void ShowServerList()
    {
        _serverList.RemoveAllControl();
        var shown = new List<ServerInfo>();
        for (int i = LoginSetting.serverInfo.Count - 1; i >= 0; i--)
        {
            shown.Add(LoginSetting.serverInfo[i]);
        }
        foreach (ServerInfo server in _remoteServers)
        {
            if (!shown.Exists(s => s.ID == server.ID))
            {
                shown.Add(server);
            }
        }
        foreach (ServerInfo server in shown)
        {
            dfControl item = _serverList.AddPrefab("UIPanel/LoginUI/ServerItem");
            item.Find("Name").SetText(server.Name);
            item.Find("Status").SetText(server.Status_Name);
            string playerName;
            LoginSetting.PlayerNameDic.TryGetValue(server.ID, out playerName);
            item.Find("PlayerName").SetText(playerName ?? string.Empty);
            item.Tag = server;
            item.Click += ServerClickHandler;
        }
        _ui.SelectAreaPanel.SetVisible(true);
    }

    void ServerClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        ServerInfo server = ctl.Tag as ServerInfo;
        // A recent server is taken from the downloaded list when it is there.
        ServerInfo remote = _remoteServers.Find(s => s.ID == server.ID);
        SelectServer(remote ?? server);
        _ui.SelectAreaPanel.SetVisible(false);
    }

    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        var tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.CurArea:
                ShowServerList();
                break;
            case eCtlTags.CloseArea:
                _ui.SelectAreaPanel.SetVisible(false);
                break;
            case eCtlTags.Register:
                Register();
                break;
            case eCtlTags.Login:
                Login();
                break;
        }
    }

    /// <summary>
    /// On an SDK build the SDK's user logs in with its id and token (through the platform's own
    /// login event, Network.LoginEvent). An account typed in logs in with it (a new password
    /// replaces the saved one); with no account the device logs in as itself.
    /// </summary>
    void Login()
    {
        if (LoginSetting.IsThirdParty() && !ThirdPartyAPI.userInfo.online)
        {
            ThirdPartyAPI.Login();
            return;
        }
        if (_curServer == null)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("select_server_tip"));
            return;
        }
        LoginData data = LoginSetting.Login_Data;
        string account = _ui.AccounTextbox.GetText().Trim();
        string password = _ui.PasswordTextbox.GetText();
        if (LoginSetting.IsThirdParty())
        {
            data.UserName = ThirdPartyAPI.userInfo.userId;
            data.PassWordMD5 = ThirdPartyAPI.userInfo.token;
            data.LoginAction = LoginData.LoginType.AccountLogin;
        }
        else if (account.Length > 0)
        {
            if (account != data.UserName || password.Length > 0)
            {
                data.PassWord = password;
                data.PassWordMD5 = CommonUtil.StringToMD5(password);
            }
            data.UserName = account;
            data.LoginAction = LoginData.LoginType.AccountLogin;
        }
        else
        {
            data.UserName = SystemInfo.deviceUniqueIdentifier;
            data.LoginAction = LoginData.LoginType.MobileLogin;
        }
        data.LoginServer = _curServer;
        LoginAction.LoginGame(data);
    }

    /// <summary>
    /// Registers the account and password typed in at the login server, then logs in with them. (The quick
    /// register screen asks the game server, so it opens in the game, from the bind account screen.)
    /// </summary>
    void Register()
    {
        if (_curServer == null)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("select_server_tip"));
            return;
        }
        string account = _ui.AccounTextbox.GetText().Trim();
        string password = _ui.PasswordTextbox.GetText();
        if (!BindAccountUIHandle.CheckAccountPassword(account, password))
        {
            return;
        }
        LoginData data = LoginSetting.Login_Data;
        data.UserName = account;
        data.PassWord = password;
        data.PassWordMD5 = CommonUtil.StringToMD5(password);
        data.LoginAction = LoginData.LoginType.AccountLogin;
        data.LoginServer = _curServer;
        LoginAction.RegistGame(data, () => CommonUtil.DisplayHint("register_success"));
    }
}
