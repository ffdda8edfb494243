/*
 * Runs the real-name registration panel. Create adds its prefab under a root object and attaches
 * this component. Its Awake finds the buttons, textboxes and hint labels by path, tags them for
 * one shared click handler, and shows the account name from the pf_username property. The Left
 * button sends the entered name and ID to the server, and on a successful reply the handler stores
 * the returned account fields in GameData and closes the panel. Close and Right only destroy the
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class RegisterIdUIHandle : MonoBehaviour
{
	public dfControl btnClose;
	public dfControl btnLeft;
	public dfControl btnRight;
	public dfLabel lblAccount;
	public dfLabel lblNameHint;
	public dfLabel lblIdHint;
	public dfTextbox tbxName;
	public dfTextbox tbxId;
	
	enum eCtlTags
	{
		Close,
		Left,
		Right,
		NameTbx,
		IdTbx,
		NameHint,
		IdHint,
	}
	
	private Dictionary<eCtlTags,dfControl> _clickCtls = new Dictionary<eCtlTags,dfControl>();
	
	private void Awake ()
	{
		Dictionary<eCtlTags,string> tagsDict = new Dictionary<eCtlTags, string> {
			{eCtlTags.Close, "MainPanel/CloseButton"},
			{eCtlTags.Left, "MainPanel/InnerPanel/LeftButton"},
			{eCtlTags.Right, "MainPanel/InnerPanel/RightButton"},
			{eCtlTags.NameTbx, "MainPanel/InnerPanel/InputPanel/NameTextbox"},
			{eCtlTags.IdTbx, "MainPanel/InnerPanel/InputPanel/IDTextbox"},
			{eCtlTags.NameHint, "MainPanel/InnerPanel/InputPanel/NameTextbox/NameHintLabel"},
			{eCtlTags.IdHint, "MainPanel/InnerPanel/InputPanel/IDTextbox/IDHintLabel"},
		};
		GameObject gameObject = this.gameObject;
		
		foreach (var tagPair in tagsDict) {
			var tag = tagPair.Key;
			var ctl = gameObject.FindCtl(tagPair.Value);
			ctl.Tag = tag;
			ctl.Click += CtlClickHandler;
			
			_clickCtls.Add(tag, ctl);
		}
		
		// The textboxes and hint labels come from the same map, so clicking them also reaches
		// CtlClickHandler, which hides the matching hint.
		tbxName = _clickCtls[eCtlTags.NameTbx] as dfTextbox;
		tbxId = _clickCtls[eCtlTags.IdTbx] as dfTextbox;
		
		lblNameHint = _clickCtls[eCtlTags.NameHint] as dfLabel;
		lblIdHint = _clickCtls[eCtlTags.IdHint] as dfLabel;
		
		lblAccount = gameObject.FindCtl("MainPanel/InnerPanel/AccountLabel") as dfLabel;
		Init ();
	}
	
	private void CtlClickHandler (dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		eCtlTags tag = (eCtlTags)ctl.Tag;
		
		Print.P("CtlClickHandler", tag);
		
		switch (tag)
		{
		case eCtlTags.Close:
			Clear();
			break;
		case eCtlTags.Left:
				string name = tbxName.GetText();
				string id = tbxId.GetText();
				Print.Pf("Name=[{0}] Identify=[{1}]", name, id);
				SendMsg(name, id);
			break;
		case eCtlTags.Right:
			Clear();
			break;
		case eCtlTags.NameTbx:
		case eCtlTags.NameHint:
				lblNameHint.SetVisible(false);
			break;
		case eCtlTags.IdTbx:
		case eCtlTags.IdHint:
				lblIdHint.SetVisible(false);
			break;
		default:
			break;
		}
	}
	
	void OnDestroy()
	{
		// Removes the reply handler in case the panel closes while a registration request is still
		// pending, then detaches every click handler added in Awake.
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eCS_RegisterReal,new MsgHandler.MsgEventHandler(this.RequestReceiver));
		foreach (var ctl in _clickCtls.Values)
		{
			ctl.Click -= CtlClickHandler;
		}
	}
	
	private void Clear ()
	{
		this.gameObject.Destroy();
	}
	
	private void Init(){

		string strUsername = GameData.GetStringProperty ("pf_username");
		lblAccount.SetText (strUsername);
	}
	
	private void RequestReceiver(Dictionary<string, object> msg)
	{
		// Stop Loading UI.
		WaitUIHandle.Stop ();
		Print.P("RegisterReal RequestReceiver", msg);
		
		eMsgRequestType reqType = (eMsgRequestType)(msg["request_type"].ToInt());
		eMsgResponseType resType = (eMsgResponseType)(msg["response_type"].ToInt());
		if (reqType == eMsgRequestType.eCS_RegisterReal) {
			// The handler removes itself on the reply. On failure the panel stays open and
			// pressing Left again registers it anew.
			MsgHandler.UnRegistRequestFun (eMsgRequestType.eCS_RegisterReal,new MsgHandler.MsgEventHandler(this.RequestReceiver));
			if(resType == eMsgResponseType.eResponseSuccess)
			{
					CommonUtil.DisplayHint("register_real_success");
				
			
				
				// The server's real_register_time value is stored under the property name
				// register_real_time; the other three keep their names.
				Dictionary<string, object> tmpDict = (Dictionary<string, object>)msg ["account"];
				GameData.SetStringProperty ("id_card_num", tmpDict["id_card_num"].ToString());
				GameData.SetStringProperty ("real_name", tmpDict["real_name"].ToString());
				GameData.SetStringProperty ("register_real_time", tmpDict["real_register_time"].ToString());
				GameData.SetStringProperty ("telephone", tmpDict["telephone"].ToString());
				Clear();
			}
		}
		
		
	}
	
	private  void SendMsg(string name,string id){
		
		// An empty name or ID shows a hint and returns before the wait UI starts or any handler is
		// registered.
		if (string.IsNullOrEmpty(name)||string.IsNullOrEmpty(id)) {
			
			CommonUtil.DisplayHint("personal_desc4");
			return;
		}
	
		// Start Loading UI.
		WaitUIHandle.Start (20, "wait_server_tip_default");
		
		// The handler is attached before the message goes out, and RequestReceiver stops the wait
		// UI once the reply arrives.
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eCS_RegisterReal,new MsgHandler.MsgEventHandler(this.RequestReceiver));
		MsgHandler.RegistRequestFun (eMsgRequestType.eCS_RegisterReal,new MsgHandler.MsgEventHandler(this.RequestReceiver));
		
		Dictionary<string, object> paramDict = new Dictionary<string, object>
		{
			{ "name", name },
			{ "identity_card", id }
			
		};
		Network.SendCommonMsg(eMsgEventID.eMsgCommon_RegisterReal, paramDict);
	}

	public static void Create (GameObject rootGo)
	{
		// Get Control in Prefab.
		dfControl ctl = rootGo.GetdfControl()
				.AddPrefabWithPosition(@"UIPanel/MainUI/RegisterIdPanel",
			                     new Vector3(0f, 0f, 0f));
		
		// Add RegisterIdUIHandle to script.
		ctl.AddComponent<RegisterIdUIHandle>();
	}
}
