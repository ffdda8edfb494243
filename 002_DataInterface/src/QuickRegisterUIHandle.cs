/*
 * Runs the account registration panel. Awake looks up each button, textbox and hint label by path,
 * tags it with its eCtlTags value and sends every click to one handler that switches on the tag.
 * Register reads the three boxes, checks them with BindAccountUIHandle.CheckAccountPassword, shows
 * the wait overlay, registers RequestReceiver for both eQuickRegister and eRegisterAccount replies
 * and sends the account with an MD5 of the password. On an eRegisterAccount reply of success or
 * eRegisterAccountFail, the account named in the reply becomes pf_username and game_account, login
 * settings are bound with the kept password, and the panel closes. Clicking a textbox or its hint
 * hides that hint.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuickRegisterUIHandle : MonoBehaviour
{
	private enum eCtlTags
	{
		Close,
		Back,
		Register,
		NameTbx,
		PswTbx,
		RePswTbx,
		NameHint,
		PswHint,
		RePswHint
	}
	public dfControl btnClose;
	public dfControl btnBack;
	public dfControl btnRegister;

	public dfLabel lblNameHint;
	public dfLabel lblPasswordHint;
	public dfLabel lblRePasswordHint;

	public dfTextbox tbxName;
	public dfTextbox tbxPassword;
	public dfTextbox tbxRePassword;

	/// <summary>
	/// _password keeps the plain password typed at send time, because the reply handler passes it
	/// to LoginSetting.BindAccount while the message itself carries only its MD5.
	/// </summary>
	string _account;
	string _password;

	Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

	void Awake()
	{
		var ctlPathDict = new Dictionary<eCtlTags, string>
		{
			{eCtlTags.Close, "MainPanel/CloseButton"},
			{eCtlTags.Back, "MainPanel/InnerPanel/BackButton"},
            {eCtlTags.Register, "MainPanel/InnerPanel/RegisterButton"},

			{eCtlTags.NameTbx, "MainPanel/InnerPanel/InputPanel/NameTextbox"},
			{eCtlTags.PswTbx, "MainPanel/InnerPanel/InputPanel/PasswordTextbox"},
			{eCtlTags.RePswTbx, "MainPanel/InnerPanel/InputPanel/RPasswordTextbox"},

			{eCtlTags.NameHint, "MainPanel/InnerPanel/InputPanel/NameTextbox/NameHintLabel"},
			{eCtlTags.PswHint, "MainPanel/InnerPanel/InputPanel/PasswordTextbox/PasswordHintLabel"},
			{eCtlTags.RePswHint, "MainPanel/InnerPanel/InputPanel/RPasswordTextbox/RPasswordHintLabel"}
		};

		var go = gameObject;
		foreach (var d in ctlPathDict)
		{
			var tag = d.Key;
			var ctl = go.FindCtl(d.Value);
			// All controls share one click handler, so this tag is how CtlClickHandler tells them
			// apart.
			ctl.Tag = tag;
			ctl.Click += CtlClickHandler;
			_clickCtls.Add(tag, ctl);
		}

		tbxName = _clickCtls[eCtlTags.NameTbx] as dfTextbox;
		tbxPassword = _clickCtls[eCtlTags.PswTbx] as dfTextbox;
		tbxRePassword = _clickCtls[eCtlTags.RePswTbx] as dfTextbox;

		lblNameHint = _clickCtls[eCtlTags.NameHint] as dfLabel;
		lblPasswordHint = _clickCtls[eCtlTags.PswHint] as dfLabel;
		lblRePasswordHint = _clickCtls[eCtlTags.RePswHint] as dfLabel;
	}

	void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		var tag = (eCtlTags)ctl.Tag;
		Print.P("CtlClickHandler", tag);
		switch (tag)
		{
		case eCtlTags.Close:
			Clear();
			break;
		case eCtlTags.Back:
			Clear();
			break;
		case eCtlTags.Register:
		{
			var account = tbxName.GetText();
			var psword = tbxPassword.GetText();
			var rpsword = tbxRePassword.GetText();
			// The account name is logged, but both passwords are masked.
			Print.Pf("Account=[{0}] Pswrod=[{1} RPswrod=[{2}]", account, "***", "***");
			SendMsg(account, psword, rpsword);
		}
			break;
		case eCtlTags.NameTbx:
		case eCtlTags.NameHint:
			lblNameHint.SetVisible(false);
			break;
		case eCtlTags.PswTbx:
		case eCtlTags.PswHint:
			lblPasswordHint.SetVisible(false);
			break;
		case eCtlTags.RePswTbx:
		case eCtlTags.RePswHint:
			lblRePasswordHint.SetVisible(false);
			break;
		}
	}

	void OnDestroy()
	{
		// Both reply types are unregistered so no pending reply reaches a destroyed panel.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eQuickRegister, RequestReceiver);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eRegisterAccount, RequestReceiver);
		foreach (var ctl in _clickCtls.Values)
			ctl.Click -= CtlClickHandler;
	}

	void Clear()
	{
		gameObject.Destroy(false);
	}

	void RequestReceiver(Dictionary<string, object> msg)
	{
		// The wait overlay is stopped for every routed reply, before its type is checked.
		WaitUIHandle.Stop();
		Print.P("RegisterAccount RequestReceiver", msg);
		var request_type = (eMsgRequestType)msg["request_type"].ToInt();
		var response_type = (eMsgResponseType)msg["response_type"].ToInt();
		if (request_type == eMsgRequestType.eQuickRegister)
		{
			// An eQuickRegister reply only drops its own registration; the panel stays open and
			// the eRegisterAccount listener remains.
			MsgHandler.UnRegistRequestFun(eMsgRequestType.eQuickRegister, RequestReceiver);
		}
		else if (request_type == eMsgRequestType.eRegisterAccount)
		{
			MsgHandler.UnRegistRequestFun(eMsgRequestType.eRegisterAccount, RequestReceiver);
			// Any other response type leaves the panel open and the eRegisterAccount registration
			// already removed.
			if (response_type == eMsgResponseType.eSuccess || response_type == eMsgResponseType.eRegisterAccountFail)
			{
				if (response_type == eMsgResponseType.eSuccess)
				{
					CommonUtil.DisplayHint("register_success");
				}

				// The stored name comes from the reply, not from the textbox, so both properties
				// hold the account as returned.
				string newAccount = msg["account"].ToString();

				GameData.SetStringProperty("pf_username", newAccount);
				GameData.SetStringProperty("game_account", newAccount);
				LoginSetting.BindAccount(newAccount, _password, LoginData.LoginType.AccountLogin);
				TalkingData.BindRegisterAccount();
				Clear();
			}
		}
	}

	void SendMsg(string account, string psword, string rpsword)
	{
		
		// A failed check returns before the overlay or any listener is set up, so nothing is left
		// waiting for a reply.
		if(!BindAccountUIHandle.CheckAccountPassword(account, psword, rpsword, false))
			return;
		WaitUIHandle.Start(20, "wait_server_tip_default");
		_account = account;
		_password = psword;
		// Each unregister-then-register pair keeps repeated Register clicks from stacking
		// duplicate listeners.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eQuickRegister, RequestReceiver);
		MsgHandler.RegistRequestFun(eMsgRequestType.eQuickRegister, RequestReceiver);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eRegisterAccount, RequestReceiver);
		MsgHandler.RegistRequestFun(eMsgRequestType.eRegisterAccount, RequestReceiver);
		var args = new Dictionary<string, object>
		{
			{"account", account},
			{ "password", CommonUtil.StringToMD5(psword)},
		};

		Network.SendCommonMsg(eMsgEventID.eRegAccount, args);
	}

	static public void Create(GameObject rootGo)
	{
		var rootCtl = rootGo.GetdfControl();
		var ctl = rootCtl.AddPrefabWithPosition("UIPanel/MainUI/QuickRegisterPanel", new Vector3(0, 0, 0));
		ctl.AddComponent<QuickRegisterUIHandle>();
	}
}
