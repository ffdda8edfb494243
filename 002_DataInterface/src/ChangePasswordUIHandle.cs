/*
 * Runs the change-password panel. Awake finds each button, textbox and hint label by path, tags it
 * with its eCtlTags value and sends every click to one handler that switches on that tag. Modify
 * reads the three boxes, checks them with BindAccountUIHandle.CheckAccountPassword, registers the
 * static RequestReceiver and sends the old and new passwords as MD5 hashes. The static receiver
 * reaches the panel through the weak reference set in Create, so it closes the panel only while it
 * still exists. Clicking a textbox or its hint label hides that hint.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChangePasswordUIHandle : MonoBehaviour
{
	private enum eCtlTags
	{
		Close,
		Back,
		Modify,
		OldPswTbx,
		PswTbx,
		RePswTbx,
		OldPswHint,
		PswHint,
		RePswHint
	}
	public dfControl btnClose;
	public dfControl btnBack;
	public dfControl btnModify;

	public dfLabel lblOldPasswordHint;
	public dfLabel lblPasswordHint;
	public dfLabel lblRePasswordHint;

	public dfTextbox tbxOldPassword;
	public dfTextbox tbxPassword;
	public dfTextbox tbxRePassword;


	/// <summary>
	/// Weak, so a pending reply does not keep the panel alive; OnDestroy clears it and Create
	/// replaces it.
	/// </summary>
	static private WeakReference _wrInstance;
	Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

	void Awake()
	{
		var ctlPathDict = new Dictionary<eCtlTags, string>
		{
			{eCtlTags.Close, "MainPanel/CloseButton"},
			{eCtlTags.Back, "MainPanel/InnerPanel/BackButton"},
            {eCtlTags.Modify, "MainPanel/InnerPanel/ModifyButton"},

			{eCtlTags.OldPswTbx, "MainPanel/InnerPanel/InputPanel/OldPasswordTextbox"},
			{eCtlTags.PswTbx, "MainPanel/InnerPanel/InputPanel/PasswordTextbox"},
			{eCtlTags.RePswTbx, "MainPanel/InnerPanel/InputPanel/RPasswordTextbox"},

			{eCtlTags.OldPswHint, "MainPanel/InnerPanel/InputPanel/OldPasswordTextbox/OldPasswordHintLabel"},
			{eCtlTags.PswHint, "MainPanel/InnerPanel/InputPanel/PasswordTextbox/PasswordHintLabel"},
			{eCtlTags.RePswHint, "MainPanel/InnerPanel/InputPanel/RPasswordTextbox/RPasswordHintLabel"}
		};

		var go = gameObject;
		foreach (var d in ctlPathDict)
		{
			var tag = d.Key;
			var ctl = go.FindCtl(d.Value);
			// All controls share one click handler, so this tag is the only way CtlClickHandler
			// tells them apart.
			ctl.Tag = tag;
			ctl.Click += CtlClickHandler;
			_clickCtls.Add(tag, ctl);
		}

		tbxOldPassword = _clickCtls[eCtlTags.OldPswTbx] as dfTextbox;
		tbxPassword = _clickCtls[eCtlTags.PswTbx] as dfTextbox;
		tbxRePassword = _clickCtls[eCtlTags.RePswTbx] as dfTextbox;

		lblOldPasswordHint = _clickCtls[eCtlTags.OldPswHint] as dfLabel;
		lblPasswordHint = _clickCtls[eCtlTags.PswHint] as dfLabel;
		lblRePasswordHint = _clickCtls[eCtlTags.RePswHint] as dfLabel;
	}

	void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		// Every control in _clickCtls got an eCtlTags tag in Awake, so the cast holds for all of
		// them.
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
		case eCtlTags.Modify:
		{
			var opsword = tbxOldPassword.GetText();
			var psword = tbxPassword.GetText();
			var rpsword = tbxRePassword.GetText();
			// All three values are masked so no password is written to the log.
			Print.Pf("OldPsw=[{0}] Pswrod=[{1} RPswrod=[{2}]", "***", "***", "***");
			SendMsg(opsword, psword, rpsword);
		}
			break;
		case eCtlTags.OldPswTbx:
		case eCtlTags.OldPswHint:
			lblOldPasswordHint.SetVisible(false);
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
		_wrInstance = null;
		foreach (var ctl in _clickCtls.Values)
			ctl.Click -= CtlClickHandler;
	}

	void Clear()
	{
		gameObject.Destroy(false);
	}

	static void RequestReceiver(Dictionary<string, object> msg)
	{
		Print.P("ChangePassword RequestReceiver", msg);
		var request_type = (eMsgRequestType)msg["request_type"].ToInt();
		var response_type = (eMsgResponseType)msg["response_type"].ToInt();
		// Replies of other request types are ignored and leave the registration in place.
		if (request_type == eMsgRequestType.eChangePassword)
		{
			MsgHandler.UnRegistRequestFun(eMsgRequestType.eChangePassword, RequestReceiver);
			// Both eSuccess and eChangePswdFail close the panel, but only eSuccess shows the
			// success hint; other response types leave the panel open.
			if (response_type == eMsgResponseType.eSuccess || response_type == eMsgResponseType.eChangePswdFail)
			{
				if (response_type == eMsgResponseType.eSuccess)
				{
					CommonUtil.DisplayHint("changePW_success");
				}

				if (null != Instance)
				{
					Instance.Clear();
				}
			}
		}
	}

	void SendMsg(string opsword, string psword, string rpsword)
	{
		if(!BindAccountUIHandle.CheckAccountPassword(opsword, psword, rpsword, true))
			return;
		// Unregistering first keeps repeated Modify clicks from adding the receiver more than
		// once.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eChangePassword, RequestReceiver);
		MsgHandler.RegistRequestFun(eMsgRequestType.eChangePassword, RequestReceiver);
		var args = new Dictionary<string, object>
		{
			{"old_pw", CommonUtil.StringToMD5(opsword)},
			{ "new_pw", CommonUtil.StringToMD5(psword)},
		};
		Network.SendCommonMsg(eMsgEventID.eChangePassword, args);
		CommonUtil.DisplayHint("changePW_send_msg");
	}

	static public ChangePasswordUIHandle Instance
	{
		// Read through _wrInstance; RequestReceiver null-checks the result before using it.
		get { return _wrInstance.ToOrigin<ChangePasswordUIHandle>(null); }

	}

	static public void Create(GameObject rootGo)
	{
		var rootCtl = rootGo.GetdfControl();
		var ctl = rootCtl.AddPrefabWithPosition("UIPanel/MainUI/ChangePasswordPanel", new Vector3(0, 0, 0));
		// Each call replaces the reference, so Instance only reaches the most recently created
		// panel.
		_wrInstance = new WeakReference(ctl.AddComponent<ChangePasswordUIHandle>());
	}
}
