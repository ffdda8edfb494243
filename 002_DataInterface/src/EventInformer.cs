/*
 * Drives a notice button that appears when any of ten event slots is flagged, and lists the
 * flagged events in a panel when it is clicked. The flags live in the static EventOnList and the
 * refresh deadline in the static overdueTime, so every instance shares them. DisplayEventInformUI
 * either queries the server again once server time passes the deadline, or redraws from the cached
 * flags. A query sends two network requests, and the button stays hidden until both replies have
 * been counted; RefreshUI then shows it if any slot is on. Init must run before display or clicks,
 * because it sets root, buttonObj and the click hook.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EventInformer : MonoBehaviour {
	dfControl root;
	dfControl buttonObj;
	dfTweenVector2 buttonTween;
	dfControl listPanel;
	dfControl closeBtn;
	List<dfControl> buttons = new List<dfControl>();
	
	bool duringRequest;//请求期间所有红点都不显示
	int requestCount;//请求次数计数，2次后清除标志

	/// <summary>
	/// Indexed by slot number, in parallel with EventIconSizeList and EventOnList; ShowEventList
	/// reads entry i for slot i, so all three arrays must keep the same length.
	/// </summary>
	readonly string[] EventIconList = new string[] {"manhanquanxi", "zhuluzhongyuan", "manyizhiluan", "manyizhiluan", "manyizhiluan", "manyizhiluan", "yingxiongbang", "loulan", "zhuluzhongyuan", "zhuluzhongyuan"};
	readonly Vector2[] EventIconSizeList = new Vector2[] {new Vector2(113, 114), new Vector2(114, 100), new Vector2(118, 114), new Vector2(118, 114), new Vector2(118, 114), new Vector2(118, 114),
		new Vector2(134, 133), new Vector2(130, 120), new Vector2(114, 100), new Vector2(114, 100)};
	static bool[] EventOnList = new bool[10] {false, false, false, false, false, false, false, false, false, false};
	/// <summary>
	/// Seconds until the next query when no timed window is active: 300.
	/// </summary>
	static readonly int maxLag = 5 * 60;
	/// <summary>
	/// Server-time deadline after which the next display queries again; 0 forces a query, which is
	/// what ForceRefresh sets.
	/// </summary>
	static long overdueTime = 0;
	
	public void Init(dfControl r) {
		root = r;
		buttonObj = gameObject.GetComponent<dfControl>();
		buttonTween = buttonObj.Find("Exclamation").GetComponent<dfTweenVector2>();
		
		buttonObj.Click += ShowEventList;
	}
		
	void OnDestroy() {
		buttonObj.Click -= ShowEventList;
	}
	
	/// <summary>
	/// Plays the tween on the Exclamation child for true and resets it for false; does nothing
	/// until Init has found the tween.
	/// </summary>
	public void SetButtonBounce(bool value) {
		if(buttonTween != null) {
			if(value) {
				buttonTween.Play();
			}
			else {
				buttonTween.Reset();
			}
		}
	}
	
	/// <summary>
	/// Hides the button first so it never shows stale flags while a query is in flight; if
	/// RequestStatus sent nothing, the button is redrawn from the cached flags right away.
	/// </summary>
	public void DisplayEventInformUI() {
		if (buttonObj == null) return;
		buttonObj.IsVisible = false;
		if (!RequestStatus())
		{
			RefreshUI();
		}
	}
	
	void RefreshUI() {
		buttonObj.IsVisible = false;
		// While replies are outstanding the button stays hidden, as set just above.
		if (duringRequest) return;
		for (int i = 0; i < EventOnList.Length; i++) {
			if (EventOnList[i]) {
				buttonObj.IsVisible = true;
				return;
			}
		}
	}
	
	bool RequestStatus()
	{
		// Queries again only once server time has passed the shared deadline; returns true when
		// requests were sent.
		long overTime = TimeUtil.GetServerTime();
		if (overTime > overdueTime)
		{
			long st = TimeUtil.GetServerTime();
			long secondsOfDay = st % (24 * 3600);
			// 77400 to 79200 seconds of the day is the window from 21:30 to 22:00; slot 6 also
			// needs player level 13 or more.
			if (secondsOfDay >= 77400 && secondsOfDay < 79200 && GameData.PlayerLevel >= 13)
			{
				EventOnList[6] = true;
				// Deadline moves to 22:00 so the slot clears right when the window ends, e.g. at
				// 21:50 (secondsOfDay 78600) it is 600 seconds ahead.
				overdueTime = overTime + 79200 - secondsOfDay;
			}
			else 
			{
				EventOnList[6] = false;
				// Outside the window, check again in maxLag seconds.
				overdueTime = overTime + maxLag;
			}
			// The counter is reset before sending so each of the two handlers can add one, and
			// whichever reply arrives second ends the query.
			duringRequest = true;
			requestCount = 0;
			Dictionary<string, object> Dict;
			Dict = new Dictionary<string, object> {{"feed_count", -1},};
			// Each handler is registered before its send so the reply has a receiver; each handler
			// unregisters itself when it runs.
			MsgHandler.RegistRequestFun (eMsgRequestType.eActivityEvent_FeedMsgRequest, ReceiveFeastMsg);//开宴
			Network.SendCommonMsg (eMsgEventID.eQueryFeedMsgReq, Dict);
			
			Dict = new Dictionary<string, object> {{"flag", 0},};
			MsgHandler.RegistRequestFun (eMsgRequestType.eActivityEvent_CurActivityMsgRequest, ReceiveActivityMsg);//竹录，满意
			Network.SendCommonMsg (eMsgEventID.eActivityInformReq, Dict);
			
			return true;
		}
		else
			return false;
	}
	
	/// <summary>
	/// Reads result_data.feed_data.feed_list and recomputes slots 0, 7, 8 and 9 from scratch,
	/// clearing them first so a slot that no longer applies turns off.
	/// </summary>
	public void ReceiveFeastMsg(Dictionary<string, object> Msg)
	{
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eActivityEvent_FeedMsgRequest, ReceiveFeastMsg);
		Dictionary<string, object> resultData, feedData;
		resultData = Msg ["result_data"] as Dictionary<string, object>;
		feedData = resultData ["feed_data"] as Dictionary<string, object>;
		Dictionary<string, object> feedList = feedData ["feed_list"] as Dictionary<string, object>;
		requestCount++;
		long st = TimeUtil.GetServerTime();
		long secondsOfDay = st % (24 * 3600);
		EventOnList[0] = false;
		EventOnList[7] = false;
		EventOnList[8] = false;
		EventOnList[9] = false;
		
		// Slot 0 is on from 12:00 to 14:00 (both ends inclusive) if feed_list has no key "1", and
		// from 18:00 to 20:00 if it has no key "2".
		if (secondsOfDay >= (12 * 3600) && secondsOfDay <= (14 * 3600) && !feedList.ContainsKey ("1")) {
			EventOnList[0] = true;
		} 
		if (secondsOfDay >= (11 * 3600 + 55 *60) && secondsOfDay < (12 * 3600)) {
			// Sets the deadline to 11:55 of the same day, which has already passed, so each
			// display in the five minutes before 12:00 queries again; e.g. at 11:57 it becomes st
			// minus 120. The 17:55 check below works the same way.
			overdueTime = st + 11 * 3600 + 55 *60 - secondsOfDay;
		}
		if (secondsOfDay >= (18 * 3600) && secondsOfDay <= (20 * 3600) && !feedList.ContainsKey ("2")) {
			EventOnList[0] = true;
		}
		if (secondsOfDay >= (17 * 3600 + 55 *60) && secondsOfDay < (18 * 3600)) {
			overdueTime = st + 17 * 3600 + 55 *60 - secondsOfDay;
		}
		
		// Seconds into a 7-day cycle of server time; slot 7 is on strictly between 97200 (1 day 3
		// hours) and 334800 (3 days 21 hours) into the cycle while LoulanChance is above 0.
		long stWeek = st%(7 * 24 * 3600);
		DateTime date = TimeUtil.ToDateTime(st, false);
		if (stWeek > (1 * 24 * 3600 + 3 * 3600) && stWeek < (3 * 24 * 3600 + 21 * 3600) &&
			GameData.roleProperty.LoulanChance > 0) {
			EventOnList[7] = true;
		}
		// EliteBossFlag 1 turns on slot 8, 2 turns on slot 9, and 3 turns on both; any other value
		// leaves both off.
		if(GameData.roleProperty.EliteBossFlag == 1){
			EventOnList[8] = true;
		}else if(GameData.roleProperty.EliteBossFlag == 2){
			EventOnList[9] = true;
		}else if(GameData.roleProperty.EliteBossFlag == 3){
			EventOnList[8] = true;
			EventOnList[9] = true;
		}
		// Only the second reply of a query ends it, whichever of the two handlers runs last.
		if (buttonObj != null && requestCount == 2)
		{
			requestCount = 0;
			duringRequest = false;
			RefreshUI();
		}
	}
	
	/// <summary>
	/// Recomputes slots 1 and 2 from the activity reply.
	/// </summary>
	public void ReceiveActivityMsg(Dictionary<string, object> Msg)
	{
		MsgHandler.UnRegistRequestFun (eMsgRequestType.eActivityEvent_CurActivityMsgRequest, ReceiveActivityMsg);
		requestCount++;
		bool zhulu = (Msg["zhulu_can_take_silver"]).ToBool();
		EventOnList[1] = zhulu;

		// Slot 1 needs level 18 or more whatever the server flag says.
		if(GameData.PlayerLevel < 18) EventOnList[1] = false;
		
		Dictionary<string, object> sub  = Msg ["manyi_alive_boss"] as Dictionary<string, object>;
		EventOnList[2] = false;
		// Slot 2 is on if any of the keys "1" to "4" is in manyi_alive_boss and the player is
		// level 25 or more.
		for(int i = 1; i <= 4; i++) {
			if (sub.ContainsKey ((i).ToString ()) && GameData.PlayerLevel >= 25) {
				EventOnList[2] = true;
				break;
			}
		}
		
		if (buttonObj != null && requestCount == 2) {
			requestCount = 0;
			duringRequest = false;
			RefreshUI();
		}
	}
	
	/// <summary>
	/// Builds a new panel on each click, with one entry per flagged slot in slot order. The title
	/// and description texts get the slot index appended, e.g. slot 7 gives EventInformerTitle7.
	/// Each Qianwang button carries its slot in Tag and is kept in buttons so DestroyListPanel can
	/// unhook it.
	/// </summary>
	void ShowEventList(dfControl control, dfMouseEventArgs mouseEvent) {
		listPanel = root.AddPrefab("UIPanel/EventInformer/EventInformerPanel");
		dfControl list = listPanel.Find("List");
		closeBtn = listPanel.Find("Close");
		closeBtn.Click += Close;
		
		for(int i = 0; i < EventOnList.Length; i++) {
			if(!EventOnList[i]) continue;
			
			dfControl eventObj = list.AddPrefab("UIPanel/EventInformer/Event");
			dfLabel title = eventObj.Find("Title") as dfLabel;
			dfLabel desc = eventObj.Find("Desc") as dfLabel;
			dfSprite icon = eventObj.Find("Icon") as dfSprite;
			dfControl qianwang = eventObj.Find("Qianwang");
			
			title.Text = "EventInformerTitle" + i;
			desc.Text = "EventInformerDesc" + i;
			icon.SpriteName = EventIconList[i];
			icon.Size = EventIconSizeList[i];
			qianwang.Tag = i;
			qianwang.Click += Qianwang;
			buttons.Add(qianwang);
		}
		
		MainUIHandle.FuliEffectClose();
	}
	
	void Close(dfControl control, dfMouseEventArgs mouseEvent) {
		DestroyListPanel();
	}
	
	/// <summary>
	/// Unhooks every entry button and the close button before destroying the panel, and clears
	/// buttons so the next panel starts empty.
	/// </summary>
	void DestroyListPanel() {
		foreach(var button in buttons) {
			button.Click -= Qianwang;
		}
		buttons.Clear();
		closeBtn.Click -= Close;
		GameObject.Destroy(listPanel.gameObject);
	}
	
	/// <summary>
	/// The panel is destroyed first, then the view for the clicked slot opens: slots 8 and 9 share
	/// slot 1's view, and slots 2 to 5 share one view; any other tag opens nothing.
	/// </summary>
	void Qianwang(dfControl control, dfMouseEventArgs mouseEvent) {
		DestroyListPanel();
		switch((int)control.Tag) {
		case 0:
			EatFoodUIHandle.Create ();
			break;
		case 1:
		case 8:
		case 9:
			ZhuLuViewHandler.Create(false);
			break;
		case 2:
		case 3:
		case 4:
		case 5:
			ManyiUI.Create();
			break;
		case 6:
			HeroRank.Create();
			break;
		case 7:
			LouLanUIHandle.Create();
			break;
		}
	}
	
	/// <summary>
	/// Clears the shared deadline so the next DisplayEventInformUI on any instance queries the
	/// server.
	/// </summary>
	public static void ForceRefresh() {
		overdueTime = 0;
	}
}
