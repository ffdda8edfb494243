/*
 * Shows the personal center: the account name, a description text, and two buttons, Left opening
 * account registration and Right opening the change-password panel. Create opens it only when
 * pf_username equals game_account, and opens BindAccountUIHandle otherwise. While _hideChangePswd
 * is true, Awake hides both buttons after Init has run, so the layout AdjustBtnPos sets stays
 * hidden. The Left path listens for an eAddAccount reply and calls AdjustBtnPos on success.
 */
using UnityEngine;
using System.Collections.Generic;


public class PersonalCenterUIHandle : MonoBehaviour
{
	private enum eCtlTags
	{
		Close,
		Left,
		Right
	}
	public dfControl btnClose;
	public dfControl btnLeft;
	public dfControl btnRight;

	public dfLabel lblAccount;
	public dfRichTextLabel rtxDesc2;

	bool _hideChangePswd = true;
	Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

	static int _turn = 0;
	void Awake()
	{
		var ctlPathDict = new Dictionary<eCtlTags, string>
		{
			{eCtlTags.Close, "MainPanel/CloseButton"},
			{eCtlTags.Left, "MainPanel/InnerPanel/LeftButton"},
			{eCtlTags.Right, "MainPanel/InnerPanel/RightButton"}
		};

		var go = gameObject;
		foreach (var d in ctlPathDict)
		{
			var tag = d.Key;
			var ctl = go.FindCtl(d.Value);
			ctl.Tag = tag;
			ctl.Click += CtlClickHandler;
			_clickCtls.Add(tag, ctl);
		}
		btnLeft = _clickCtls[eCtlTags.Left];
		btnRight = _clickCtls[eCtlTags.Right];

		lblAccount = go.FindCtl("MainPanel/InnerPanel/AccountLabel") as dfLabel;
		rtxDesc2 = go.FindCtl("MainPanel/InnerPanel/Desc2Label") as dfRichTextLabel;
		Init();
		// Runs after Init, so it overrides whatever button visibility Init set through
		// AdjustBtnPos.
		if (_hideChangePswd)
		{
			go.FindCtl("MainPanel/InnerPanel/LeftButton").SetVisible(false);
			go.FindCtl("MainPanel/InnerPanel/RightButton").SetVisible(false);
		}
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
		case eCtlTags.Left:
		{
			// Unregistering first keeps repeated Left clicks from stacking the receiver.
			MsgHandler.UnRegistRequestFun(eMsgRequestType.eAddAccount, RequestReceiver);
			MsgHandler.RegistRequestFun(eMsgRequestType.eAddAccount, RequestReceiver);
			RegisterIdUIHandle.Create(PlayerInfoUIHandle.RootGo);
		}
			break;
		case eCtlTags.Right:
		{
			ChangePasswordUIHandle.Create(PlayerInfoUIHandle.RootGo);
		}
		break;
		}
	}

	void OnDestroy()
	{
		// Removed here as well, so an eAddAccount reply arriving after the panel is destroyed is
		// not routed to it.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eAddAccount, RequestReceiver);
		foreach (var ctl in _clickCtls.Values)
			ctl.Click -= CtlClickHandler;
	}

	void Clear()
	{
		gameObject.Destroy(false);
	}

	void AdjustBtnPos()
	{
		btnLeft.SetVisible(false);
		btnRight.SetRelativePosition(198, 274);
	}

	void Init()
	{
		rtxDesc2.SetText(StrDict.GetStr("personal_desc3"));

		string username = GameData.GetStringProperty("pf_username");
		lblAccount.SetText(username);
		
		var idCardNum = GameData.GetStringProperty("id_card_num");
		// Any stored id card number hides Left and moves Right into its place.
		if (idCardNum != string.Empty)
		{
			AdjustBtnPos();
		}
		
	}

	void RequestReceiver(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		var request_type = (eMsgRequestType)msg["request_type"].ToInt();
		var response_type = (eMsgResponseType)msg["response_type"].ToInt();
		if (request_type == eMsgRequestType.eAddAccount)
		{
			MsgHandler.UnRegistRequestFun(eMsgRequestType.eAddAccount, RequestReceiver);
			// Only success changes the buttons, but the registration is removed on any eAddAccount
			// reply.
			if (response_type == eMsgResponseType.eSuccess)
			{
				AdjustBtnPos();
			}			
		}
	}

	public static void Create(GameObject rootGo)
	{
		string username = GameData.GetStringProperty("pf_username");
		string game_account = GameData.GetStringProperty("game_account");
		if (username == game_account)
		{
			var rootCtl = rootGo.GetdfControl();
			var ctl = rootCtl.AddPrefabWithPosition("UIPanel/MainUI/PersonalCenterPanel", new Vector3(0, 0, 0));
			ctl.AddComponent<PersonalCenterUIHandle>();
		}
		else
		{
			BindAccountUIHandle.Create(rootGo);
		}
	}
}
