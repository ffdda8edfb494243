/*
 * Runs the account-binding panel. Awake finds seven child controls by path, tags each with an
 * eCtlTags value and sends all their clicks to one handler. Pressing Bind reads the name and
 * password boxes and calls SendMsg, which checks them with CheckAccountPassword, registers
 * RequestReceiver for the activate-account request and sends the account with an MD5 of the
 * password. On a success or already-exists reply, RequestReceiver stores the returned account in
 * game data and login settings and destroys the panel. OnDestroy unregisters the receiver and
 * detaches the click handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class BindAccountUIHandle : MonoBehaviour
{
    /// <summary>
    /// Each control's Tag holds one of these values so CtlClickHandler can tell which control was
    /// clicked. They are also the keys of _clickCtls.
    /// </summary>
    enum eCtlTags
    { 
        Close,
        QuickReg,
        Bind,
        NameTbx,
        PswTbx,
        NameHint,
        PswHint,
    }

    public dfControl btnClose;
    public dfControl btnQuickReg;
    public dfControl btnBind;
    public dfLabel lblNameHint;
    public dfLabel lblPasswordHint;
    public dfTextbox tbxName;
    public dfTextbox tbxPassword;

    /// <summary>
    /// _password keeps the typed password between SendMsg and the reply, because RequestReceiver
    /// passes it to LoginSetting.BindAccount. Only its MD5 is put in the outgoing message.
    /// </summary>
    string _account, _password;

    /// <summary>
    /// Every control wired in Awake, kept so OnDestroy can detach the same handler from each one.
    /// </summary>
    Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    void Awake()
    {
        Dictionary<eCtlTags, string> clickCtlPaths = new Dictionary<eCtlTags, string>
        {
            { eCtlTags.Close, "MainPanel/CloseButton"},
            { eCtlTags.QuickReg, "MainPanel/InnerPanel/QuickRegisterButton"},
            { eCtlTags.Bind, "MainPanel/InnerPanel/BindButton"},
            { eCtlTags.NameTbx, "MainPanel/InnerPanel/InputPanel/NameTextbox"},
            { eCtlTags.PswTbx, "MainPanel/InnerPanel/InputPanel/PasswordTextbox"},
            { eCtlTags.NameHint, "MainPanel/InnerPanel/InputPanel/NameTextbox/NameHintLabel"},
            { eCtlTags.PswHint, "MainPanel/InnerPanel/InputPanel/PasswordTextbox/PasswordHintLabel"},
        };

        var go = this.gameObject;
        foreach (var kv in clickCtlPaths)
        {
            var tag = kv.Key;
            // Every path is expected to resolve. The textboxes and hint labels get the click
            // handler too, so clicking a field or its hint hides that hint.
            var ctl = go.FindCtl(kv.Value);
            ctl.Tag = tag;
            ctl.Click += CtlClickHandler;
            _clickCtls.Add(tag, ctl);
        }

        // These four public fields are filled from the lookups, so anything assigned to them
        // earlier is replaced.
        tbxName = _clickCtls[eCtlTags.NameTbx] as dfTextbox;
        tbxPassword = _clickCtls[eCtlTags.PswTbx] as dfTextbox;
        lblNameHint = _clickCtls[eCtlTags.NameHint] as dfLabel;
        lblPasswordHint = _clickCtls[eCtlTags.PswHint] as dfLabel;
    }

    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        // Tag was set to an eCtlTags value in Awake, so the cast holds for every control wired
        // there.
        var tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);

        switch (tag)
        { 
            case eCtlTags.Close:
                this.Clear();
                break;
            case eCtlTags.QuickReg:
                // Opens the quick-register panel under PlayerInfoUIHandle.RootGo; this panel is
                // not closed by it.
                QuickRegisterUIHandle.Create(PlayerInfoUIHandle.RootGo);
                break;
            case eCtlTags.Bind:
                var account = tbxName.GetText();
                var psword = tbxPassword.GetText();
                Print.Pf("Account=[{0}]", account);
                // The values are passed as typed; SendMsg checks them and returns early, after
                // showing a hint, if they fail.
                SendMsg(account, psword); 
                break;
            case eCtlTags.NameTbx:
            case eCtlTags.NameHint:
                lblNameHint.SetVisible(false);
                break;
            case eCtlTags.PswTbx:
            case eCtlTags.PswHint:
                lblPasswordHint.SetVisible(false);
                break;
        }
    }

    void OnDestroy()
    {
        // Unregistering here keeps a reply that arrives after the panel is gone from reaching
        // RequestReceiver.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestActivateAccount, RequestReceiver);

        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    void Clear()
    {
        this.gameObject.Destroy(false);
    }

    void RequestReceiver(Dictionary<string, object> msg)
    {
        // The wait indicator started in SendMsg is stopped for every message delivered here,
        // before the request type is checked.
        WaitUIHandle.Stop(false);

        Print.P("ActivateAccount RequestReceiver", msg);
        var reqType = (eMsgRequestType)msg["request_type"].ToInt();
        var resType = (eMsgResponseType)msg["response_type"].ToInt();

        if (reqType == eMsgRequestType.eRequestActivateAccount)
        {
            // The receiver is removed as soon as the matching reply arrives, so one send handles
            // at most one reply.
            MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestActivateAccount, RequestReceiver);

            // eResponseExist is handled like success for storing the account and closing the
            // panel. Only eResponseSuccess shows the bind_success hint.
            if (resType == eMsgResponseType.eResponseSuccess || resType == eMsgResponseType.eResponseExist)
            {
                if (resType == eMsgResponseType.eResponseSuccess)
                {
                    CommonUtil.DisplayHint("bind_success");
                }
                // The stored account is the one in the reply, not the text read from the name box.
                var account = msg["account"].ToString();
                GameData.SetStringProperty("pf_username", account);
                GameData.SetStringProperty("game_account", account);

                LoginSetting.BindAccount(account, _password, LoginData.LoginType.AccountLogin);
                TalkingData.BindRegisterAccount();

                Clear();
            }
        }
    }

    void SendMsg(string  account, string psword)
    {   
        if (!CheckAccountPassword(account, psword))
        {
            return;
        }

        // Validation comes first, so the wait indicator and receiver are set up only when a
        // message is actually sent.
        WaitUIHandle.Start(20, "wait_server_tip_default");

        _account = account;
        _password = psword;
        // Removing before adding keeps a single RequestReceiver registration when Bind is pressed
        // again before a reply arrives.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestActivateAccount, RequestReceiver);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequestActivateAccount, RequestReceiver);

        var msg = new Dictionary<string, object>()
        {
            {"account", account},
            {"password", psword.StringToMD5()},
        };
        
        Network.SendCommonMsg(eMsgEventID.eActivateAccount, msg);
    }

    /// <summary>
    /// Shows one hint and returns false at the first rule that fails. rpsword is a repeated
    /// password: null means there is none to compare, while an empty string counts as missing
    /// input. isChangePsw adds a 6 to 16 length rule for account and forbids account equal to
    /// psword. Example: account "abc", psword "123456", no rpsword: it passes the empty, match and
    /// password-length checks, then fails account.Length &lt; 6 and shows password_desc6.
    /// </summary>
    public static bool CheckAccountPassword(string account, string psword, string rpsword = null, bool isChangePsw = false)
    {
        if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(psword)
            || rpsword == string.Empty)
        {
            if (isChangePsw)
            {
                CommonUtil.DisplayHint("password_desc3");
            }
            else
            { 
                CommonUtil.DisplayHint("password_desc2");
            }
            return false;
        }
        else if (rpsword != null && rpsword != psword)
        {
            CommonUtil.DisplayHint("password_desc1");
            return false;
        }
        else if ((psword.Length < 6) || (psword.Length > 16))
        {
            // Reached when the password length is outside 6 to 16 inclusive, so 5 or 17 characters
            // fails.
            CommonUtil.DisplayHint("password_desc4");
            return false;
        }

        if (isChangePsw)
        {
            var sameAccount = account;
            if ((sameAccount.Length < 6) || (sameAccount.Length > 16))
            {
                CommonUtil.DisplayHint("password_desc4");
                return false;
            }
            else if (sameAccount == psword)
            {
                CommonUtil.DisplayHint("password_desc5");
                return false;
            }
        }

        if (account.Length < 6)
        {
            CommonUtil.DisplayHint("password_desc6");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Instantiates the panel prefab at the origin under rootGo's control and attaches the handler,
    /// whose Awake then wires the child controls.
    /// </summary>
    public static void Create(GameObject rootGo)
    {
        var rootCtl = rootGo.GetdfControl();
        var ctl = rootCtl.AddPrefabWithPosition("UIPanel/MainUI/BindAccountPanel", new Vector3(0, 0, 0));
        var handler = ctl.AddComponent<BindAccountUIHandle>();
    }
}
