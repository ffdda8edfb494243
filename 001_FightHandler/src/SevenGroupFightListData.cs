/*
 * Builds and drives the clan seven-group fight screen, where players split into three numbered
 * groups, join a group, browse group members, reorder them and ask for fight reports; it also
 * holds the small data object passed to the group list view. Create attaches SevenGroupFight to a
 * freshly created view. Start parses the server message, wires every control and registers four
 * network response handlers. Each click sends a request through netProxy after WaitStart(20), and
 * the matching Recv method calls WaitStop before updating shared state such as personCount,
 * fightGroupMembers and currentOpMember. Pending selections like clickFightGroupID and
 * currentOpMember must be set before their request goes out, since responses carry no group or
 * member context.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using System;

/// <summary>
/// Carries a raw group-list response to SevenGroupFightList.Create; RecvSevenFightGroup fills msg
/// with the whole response and sets isFromFamily to true.
/// </summary>
public class SevenGroupFightListData {
    public Dictionary<string, object> msg = null;
    public bool isFromFamily;
}

    /// <summary>
    /// One instance per opened fight view; instance state is rebuilt in Start from data.mainMsg,
    /// while the two static fields survive between views.
    /// </summary>
    public class SevenGroupFight : MonoBehaviour {
	public SevenGroupData data;
	/// <summary>
	/// Static, so the most recent Create call decides what Close does: reload the family scene when
	/// true, or just destroy the view when false.
	/// </summary>
	private static bool isInFightScene = false;
	/// <summary>
	/// Lets Create be called with null to reopen the screen with the data from the previous call.
	/// </summary>
	private static SevenGroupData lastData = null;
	/// <summary>
	/// Stored in dfControl.Tag and cast back in OnClickButton and OnClickMoveMember; join, group
	/// sprite and detail tab controls use plain int tags 1 to 3 instead.
	/// </summary>
	private enum ButtonTag {
		Close,
		CloseDetailPanel,
		MoveUp,
		MoveDown,
		MoveTop,
		MoveBottom,
		CloseChangeMember,
		GroupFightList,
		CheckFight,
		Intro,
		TitleInfo,
		CloseTitleInfo,
	}
	
	/// <summary>
	/// Start casts the server's "status" integer straight to this enum, so the numeric values must
	/// stay equal to the server codes.
	/// </summary>
	private enum FightStatus {
		Prepare = 1,    //准备
		FightReady = 2, //pk预备
		Fighting = 3,  //pk中
		FightEnd = 4,  // pk结束
	}

	/// <summary>
	/// Keyed by group number 1 to 3; in each list, index + 1 matches the member's fightPosition,
	/// which UpdateScrollOrder restores after a reorder.
	/// </summary>
	private Dictionary<int, List<MemberInfo>> fightGroupMembers = new Dictionary<int, List<MemberInfo>>();
	/// <summary>
	/// Replaced for every group on each detail response, together with fightGroupMembers, so both
	/// dictionaries always hold the same keys.
	/// </summary>
	private Dictionary<int, GroupInfo> fightGroupInfos = new Dictionary<int, GroupInfo>();

	private FightStatus fightStatus = FightStatus.Prepare;
	/// <summary>
	/// Offsets in seconds from fightStartTime; SetCountDown reads only the Fighting entry, so
	/// fighting starts 1800 seconds after fightStartTime.
	/// </summary>
	private Dictionary<FightStatus, int> timeSpan = new Dictionary<FightStatus, int>{
		{FightStatus.FightReady, 0},
		{FightStatus.Fighting, 30 * 60},
		{FightStatus.FightEnd, 120 * 60},
	};

	private int fightStartTime;
	private int serverTime;
	private int startCountDown;
	/// <summary>
	/// Index 0 to 2 maps to groups 1 to 3; filled once in Start and then adjusted locally on join
	/// responses rather than re-requested.
	/// </summary>
	private List<int> personCount = new List<int>();

	private string leftFamilyName;
	private string rightFamilyName;

	/// <summary>
	/// 0 means the player is in no group; mylastFightGroup remembers the previous group so a join
	/// response can move one head from the old count to the new one.
	/// </summary>
	private int myFightGroup; 
	private int mylastFightGroup;
	/// <summary>
	/// Remembered because the detail request carries no group; the response shows this group when
	/// it arrives.
	/// </summary>
	private int clickFightGroupID;
	/// <summary>
	/// Set when the move panel opens; read both when a move button is pressed and when the reorder
	/// response arrives.
	/// </summary>
	private MemberInfo currentOpMember;
	private int opTargetFightPosition;
	/// <summary>
	/// Server value that is sent back unchanged when the report button asks for a fight report.
	/// </summary>
	private int fight_order;

	private dfButton checkFight;
	private dfButton familyList;

	// 帮助
	private dfButton introButton;

	// 称号说明
	private dfButton titleInfoButton;
	private dfPanel titleInfoPanel;


	private dfButton closeButton;


	// 加入战队按钮
	private List<dfButton> joinGroupButton = new List<dfButton>();


	private dfLabel vsLabel;
	private dfLabel countdownLabel;
	// 点击战队查看详情
	private List<dfSprite> checkGroupSprite = new List<dfSprite>();
	private List<dfLabel> groupCountLabel = new List<dfLabel>();


	// 战队详细信息
	private dfPanel groupDetailPanel;
	private List<dfButton> groupDetailButtonList = new List<dfButton>();
	private dfButton closeGroupDetail;
	private dfButton lastGroupDetailButton;

	private dfScrollPanel groupDetailScroll;
	private List<dfControl> memberInfoList = new List<dfControl>();

	// 调整成员位置
	private dfPanel changeMemberPosPanel;
	private dfButton closeChangeMember;

	private dfButton moveUpButton;
	private dfButton moveDownButton;
	private dfButton moveTopButton;
	private dfButton moveBottomButton;

	private dfLabel averageFightPowerLabel;
	private dfLabel groupPlayerCountLabel;
	private dfLabel changePosNameLabel;

	private dfControl rootPanel;

	/// <summary>
	/// fightPosition is 1-based within its group; displayControl is the row created for this member
	/// in the detail scroll.
	/// </summary>
	private class MemberInfo{
		public int vip;
		public int fightPower;
		public int showType;
		public long roleID;
		public int level;
		public int fightGroup;    // 战队
		public int fightPosition;
		
		public string name;
		public dfControl displayControl;
	}

	private class GroupInfo{
		public int fightPlayerNum;   // 战队人数
		public int averageFightPower;   // 平均战斗力
	}

	/// <summary>
	/// Returns without creating anything when neither data nor lastData exists. AddComponent does
	/// not run Start right away, so data is assigned before Start reads it.
	/// </summary>
	public static void Create(SevenGroupData data = null, bool fightScene = false){
		if (data == null && lastData == null){
			return;
		}

		if (data == null){
			data = lastData;
		}

		GameObject fightView = GameScriptProxy.Instance.commonProxy.CreateView("UIPanel/Family/QiXiong/QiXiongZhengBa");

		SevenGroupFight fightHandle = fightView.AddComponent<SevenGroupFight>();

		fightHandle.data = data;
		lastData = data;
		isInFightScene = fightScene;
	}

	void Start() {
		// Convert.ToInt32 on a null string gives 0, so a time field that is missing from the
		// message or not a string becomes time 0.
		Dictionary<string, object> msg = data.mainMsg;
		fightStartTime = System.Convert.ToInt32(msg["fight_start_time"] as string);
		serverTime = System.Convert.ToInt32(msg["server_time"] as string);

		var matchInfo = msg["match_info"] as Dictionary<string, object>;
		if (matchInfo != null){
			leftFamilyName = matchInfo["vs_left_clan_name"] as string;
			rightFamilyName = matchInfo["vs_right_clan_name"] as string;
		}
	

		int status = System.Convert.ToInt32(msg["status"]);
		fightStatus = (FightStatus)status;
		myFightGroup = System.Convert.ToInt32(msg["my_line"]);
		mylastFightGroup = myFightGroup;
		fight_order = System.Convert.ToInt32(msg["fight_order"]);
		var fightGroupPersonCount = msg["person_count_list"] as Dictionary<string, object>;
		// person_count_list is keyed "1" to "3"; count i ends up at personCount[i - 1].
		for (int i = 1; i <= 3; i++){
			int personNum = System.Convert.ToInt32(fightGroupPersonCount[i.ToString()]);
			personCount.Add(personNum);
		}

		
		closeButton = transform.Find("RootPanel/Close").GetComponent<dfButton>();
		closeButton.Tag = ButtonTag.Close;
		closeButton.Click += OnClickButton;

		
		checkFight = transform.Find("RootPanel/CheckFight").GetComponent<dfButton>();
		checkFight.Tag = ButtonTag.CheckFight;
		checkFight.Click += OnClickButton;
		
		familyList = transform.Find("RootPanel/FamilyList").GetComponent<dfButton>();
		familyList.Tag = ButtonTag.GroupFightList;
		familyList.Click += OnClickButton;
		
		introButton = transform.Find("RootPanel/Intro").GetComponent<dfButton>();
		introButton.Tag = ButtonTag.Intro;
		introButton.Click += OnClickButton;
		
		titleInfoButton = transform.Find("RootPanel/TitleIntro").GetComponent<dfButton>();
		titleInfoButton.Tag = ButtonTag.TitleInfo;
		titleInfoButton.Click += OnClickButton;
		
		dfButton titleInfoClose = transform.Find("TitleDescription/Bkg/Close").GetComponent<dfButton>();
		titleInfoClose.Tag = ButtonTag.CloseTitleInfo;
		titleInfoClose.Click += OnClickButton;
		

		titleInfoPanel = transform.Find("TitleDescription").GetComponent<dfPanel>();
		titleInfoPanel.IsVisible = false;


		// Controls are looked up by path with the group number filled in; each control's Tag holds
		// that number (1 to 3) so the shared click handlers know which group was hit.
		for (int i = 1; i <= 3; ++i){
			dfButton joinFightGroupBtn = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Join", i)).GetComponent<dfButton>();
			joinFightGroupBtn.Tag = i;
			joinFightGroupBtn.Click += OnClickJoinGroupButton;
			joinGroupButton.Add(joinFightGroupBtn);

			dfSprite sp = transform.Find(Util.Strcat("RootPanel/FightGroup{0}", i)).GetComponent<dfSprite>();
			sp.Tag = i;
			sp.Click += OnClickCheckGroupButton;
			checkGroupSprite.Add(sp);

			dfLabel count = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Count", i)).GetComponent<dfLabel>();
			groupCountLabel.Add(count);
		
			dfButton detailBtn = transform.Find(Util.Strcat("FightGroupDetail/Frame/GroupBtn{0}", i)).GetComponent<dfButton>();
			detailBtn.Tag = i;
			detailBtn.Click += OnClickGroupDetailButton;
			groupDetailButtonList.Add(detailBtn);
		}
		
		
		vsLabel = transform.Find("RootPanel/VSLabel").GetComponent<dfLabel>();


		vsLabel.Text = Util.Strcat("( {0} VS {1} )", leftFamilyName, rightFamilyName);


		countdownLabel = transform.Find("RootPanel/CountDown").GetComponent<dfLabel>();
		// Must run after countdownLabel is found, because SetCountDown writes to it at once and
		// may start the per-second tick.
		SetCountDown();


		groupDetailPanel = transform.Find("FightGroupDetail").GetComponent<dfPanel>();
		closeGroupDetail = transform.Find("FightGroupDetail/Frame/Close").GetComponent<dfButton>();
		closeGroupDetail.Tag = ButtonTag.CloseDetailPanel;
		closeGroupDetail.Click += OnClickButton;


		groupDetailScroll = transform.Find("FightGroupDetail/Frame/ListInfo/Scroll").GetComponent<dfScrollPanel>();

		changeMemberPosPanel = transform.Find("FightGroupDetail/ChangePosition").GetComponent<dfPanel>();
		closeChangeMember = transform.Find("FightGroupDetail/ChangePosition/Frame/Close").GetComponent<dfButton>();
		closeChangeMember.Tag = ButtonTag.CloseChangeMember;
		closeChangeMember.Click += OnClickButton;


		moveUpButton = transform.Find("FightGroupDetail/ChangePosition/Frame/MoveUp").GetComponent<dfButton>();
		moveUpButton.Tag = ButtonTag.MoveUp;
		moveUpButton.Click += OnClickMoveMember;
		
		moveDownButton = transform.Find("FightGroupDetail/ChangePosition/Frame/MoveDown").GetComponent<dfButton>();
		moveDownButton.Tag = ButtonTag.MoveDown;
		moveDownButton.Click += OnClickMoveMember;
		
		moveTopButton = transform.Find("FightGroupDetail/ChangePosition/Frame/MoveTop").GetComponent<dfButton>();
		moveTopButton.Tag = ButtonTag.MoveTop;
		moveTopButton.Click += OnClickMoveMember;
		
		moveBottomButton = transform.Find("FightGroupDetail/ChangePosition/Frame/MoveBottom").GetComponent<dfButton>();
		moveBottomButton.Tag = ButtonTag.MoveBottom;
		moveBottomButton.Click += OnClickMoveMember;


		averageFightPowerLabel = transform.Find("FightGroupDetail/Frame/ListInfo/Average/Count").GetComponent<dfLabel>();
		groupPlayerCountLabel = transform.Find("FightGroupDetail/Frame/ListInfo/TotalNumber/Number").GetComponent<dfLabel>();

		rootPanel = transform.Find("RootPanel").GetComponent<dfControl>();

		// Runs after personCount and the join buttons are both ready, since it reads both.
		UpdatePanel();


        // Handlers are registered last, after every control they touch exists; OnDestroy removes
        // the same four.
        MsgHandler.RegistRequestFun(eMsgRequestType.clanChangePosition, RecvFamliyFightChangePosition);
        MsgHandler.RegistRequestFun(eMsgRequestType.clanShowListDetail, RecvFamliyListInfoPosition);
        MsgHandler.RegistRequestFun(eMsgRequestType.clanSevenFightGroup, RecvSevenFightGroup);
        MsgHandler.RegistRequestFun(eMsgRequestType.clanSevenFightReport, RecvSevenFightReport);
	}


	/// <summary>
	/// Removes the click handlers added to the close, check-fight, family-list and join buttons and
	/// unregisters the four response handlers, so network callbacks stop reaching this view once it
	/// is destroyed.
	/// </summary>
	void OnDestroy(){
        closeButton.Click -= OnClickButton;
		
		checkFight.Click -= OnClickButton;
		
		familyList.Click -= OnClickButton;

		for (int i = 0; i < joinGroupButton.Count; ++i){
			joinGroupButton[i].Click -= OnClickJoinGroupButton;
		}

        MsgHandler.UnRegistRequestFun(eMsgRequestType.clanChangePosition, RecvFamliyFightChangePosition);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.clanShowListDetail, RecvFamliyListInfoPosition);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.clanSevenFightGroup, RecvSevenFightGroup);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.clanSevenFightReport, RecvSevenFightReport);
	}

	// 接受qx排名
	private void RecvSevenFightReport(Dictionary<string, object> msg){
		// Ends the wait started by RequestFightGroup; it runs for every response_type, so the wait
		// ends even when the request failed.
		GameScriptProxy.Instance.commonProxy.WaitStop(false);
		int opType = System.Convert.ToInt32(msg["response_type"]);
		// response_type 0 is treated as success; any other value only stops the wait.
		if (opType == 0){
			var data = new SevenGroupFightReportData();
			data.msg = msg;
			SevenGroupFightReport.Create(rootPanel, data);
		}
	}

    private void RecvSevenFightGroup(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.WaitStop(false);

        int response_type = System.Convert.ToInt32(msg ["response_type"]);
        if (response_type == 0)
        {
            var data = new SevenGroupFightListData();
			data.isFromFamily = true;
            data.msg = msg;

            SevenGroupFightList.Create(data);
        }
    }


	// 接受详细信息的回调
	private void RecvFamliyListInfoPosition(Dictionary<string, object> msg){
		GameScriptProxy.Instance.commonProxy.WaitStop(false);
		
		int opType = System.Convert.ToInt32(msg["response_type"]);
		if (opType == 0)
		{
			// Rebuilds all three groups from keys "1" to "3". Existing lists are cleared and
			// reused rather than replaced, and members are read by keys "1" up to the group's
			// count, so list order follows server numbering.
			for (int i = 1; i <= 3; ++i){
				List<MemberInfo> memberInfos;
				if (fightGroupMembers.ContainsKey(i)){
					memberInfos = fightGroupMembers[i];
				}else{
					memberInfos = new List<MemberInfo>{};
					fightGroupMembers.Add(i, memberInfos);
				}
				memberInfos.Clear();

				var memberData = msg[i.ToString()] as Dictionary<string, object>;
				var groupInfo = new GroupInfo();

				int count = 0;
				int totalFightPower = 0;
				for (int j = 0; j < memberData.Count; ++j){
					MemberInfo memberInfo = new MemberInfo();
					var info = memberData[(j + 1).ToString()] as Dictionary<string, object>;
					memberInfo.vip = System.Convert.ToInt32(info["vip_level"]);
					memberInfo.fightPower = System.Convert.ToInt32(info["fight_power"]);
					memberInfo.showType = System.Convert.ToInt32(info["show_type"]);
					memberInfo.roleID = System.Convert.ToInt64(info["role_id"]);
					memberInfo.level = System.Convert.ToInt32(info["level"] );
					memberInfo.name =  info["name"] as string;
					memberInfo.fightPosition = j + 1;
					memberInfo.fightGroup = i;

					memberInfos.Add(memberInfo);
					count++;
					totalFightPower += memberInfo.fightPower;
				}

				// Integer average guarded against an empty group; e.g. fight powers 100, 200 and
				// 400 give 700 / 3 = 233.
				groupInfo.averageFightPower = count == 0 ? 0 : totalFightPower / count;
				groupInfo.fightPlayerNum = count;

				fightGroupInfos[i] = groupInfo;
			}

			groupDetailPanel.IsVisible = true;

			// Shows the group stored in clickFightGroupID by OnClickCheckGroupButton, because the
			// response itself names no group.
			ShowGroupDetail(clickFightGroupID);
		}
		
	}


	// 接受从一个战队跳转到另外一个战队的回调
	private void RecvFamliyFightChangePosition(Dictionary<string, object> msg){
		GameScriptProxy.Instance.commonProxy.WaitStop(false);

		int opType = System.Convert.ToInt32(msg["response_type"]);
		if (opType == 0)
		{
			// Join requests send position 0, so a non-positive new_order is handled as a group
			// change and a positive one as a reorder inside a group.
			int newOrder = System.Convert.ToInt32(msg["new_order"]);
			if (newOrder <= 0){
				myFightGroup = System.Convert.ToInt32(msg["new_line"]);
				// Moving from group 1 to group 2 decrements personCount[0] and increments
				// personCount[1]; when the previous group is 0 there is nothing to decrement.
				if (mylastFightGroup != 0){
					int lastNumber = personCount[mylastFightGroup - 1];
					personCount[mylastFightGroup - 1] = lastNumber - 1;
				}

				if (myFightGroup != 0 && mylastFightGroup != myFightGroup){
					int lastNumber = personCount[myFightGroup - 1];
					personCount[myFightGroup - 1] = lastNumber + 1;
					mylastFightGroup = myFightGroup;
				}

				UpdatePanel();
			}else{
				changeMemberPosPanel.IsVisible = false;
				
				// Moves the member inside the cached list; e.g. [A, B, C] with A moved to 3: after
				// RemoveAt(0) the list is [B, C], and Insert(2) gives [B, C, A]. UpdateScrollOrder
				// then renumbers positions and row order.
				var members = fightGroupMembers[currentOpMember.fightGroup];
				int srcIndex = currentOpMember.fightPosition;
				int destIndex = newOrder;
				
				var temp = members[srcIndex - 1];
				members.RemoveAt(srcIndex - 1);
				members.Insert(destIndex - 1, temp);
				
				UpdateScrollOrder(currentOpMember.fightGroup);
			}
		}
	}


	private void RequestFightGroup(int order){
		// Reports can only be asked for while Fighting or after FightEnd; in earlier states a hint
		// is shown and nothing is sent.
		if (fightStatus != FightStatus.Fighting && fightStatus != FightStatus.FightEnd){
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("cannot_check_fight_report"));
			return;
		}

		GameScriptProxy.Instance.commonProxy.WaitStart(20);

        var msg = new Dictionary<string, object>()
        {
            {"fight_order", order},
        };
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsClanSevenFightReport, msg);
	}


	// 加入战队
	private void JoinFightGroup(int des_line, int des_position, Int64 ID){
		GameScriptProxy.Instance.commonProxy.WaitStart(20);
		
        var msg = new Dictionary<string, object>()
        {
            {"new_line", des_line},
            {"new_order", des_position},
            {"des_id", ID},
        };
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsClanChangePosition, msg);
	}


	// send
	private void SendGroupDetailInfo(){
		GameScriptProxy.Instance.commonProxy.WaitStart(20);
		
        var msg = new Dictionary<string, object>()
        {
			{"flag", 1},
        };
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsClanShowListDetail, msg);
	}

	/// <summary>
	/// Keeps the member in its own group and only changes the position, through the same
	/// change-position request used for joining.
	/// </summary>
	private void OperateMoveMember(int des_position, MemberInfo memberInfo){
		JoinFightGroup(memberInfo.fightGroup, des_position, memberInfo.roleID);
	}


	/// <summary>
	/// The reply goes to RecvSevenFightGroup, which opens the group list view.
	/// </summary>
	private void ShowSevenFightGroup(){
		GameScriptProxy.Instance.commonProxy.WaitStart(20);

        var msg = new Dictionary<string, object>()
        {
			{"flag", 1},
        };
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsClanSevenFightGroup, msg);
	}

	// 更新倒计时
	private void SetCountDown(){
		// Fighting and FightEnd show fixed text; the other states count down to fightStartTime +
		// 1800.
		if (fightStatus == FightStatus.Fighting){
			countdownLabel.Text = StrDict.GetStr("fight_status");
			return ;
		}else if (fightStatus == FightStatus.FightEnd){
			countdownLabel.Text = StrDict.GetStr("fight_status_end");
			return ;
		}

		int startCountdown = fightStartTime + timeSpan[FightStatus.Fighting];
		// E.g. fightStartTime 1000 and serverTime 2000 give 2800 - 2000 = 800 seconds left.
		startCountDown = startCountdown - serverTime;
		if (startCountDown > 0){
			countdownLabel.Text = TimeUtil.CovertSecondsToCountdownStr(startCountDown, true) + StrDict.GetStr("will_start_fight");

			// The IsInvoking check keeps repeated calls from scheduling a second per-second tick.
			if (!IsInvoking("UpdateCountDownLabel")){
				InvokeRepeating("UpdateCountDownLabel", 1f, 1f);
			}
			
		}else{
			if (IsInvoking("UpdateCountDownLabel")){
				CancelInvoke("UpdateCountDownLabel");
			}
			countdownLabel.Text = StrDict.GetStr("fight_status");
		}

	}
	
	// 更新界面
	private void UpdatePanel(){

		// 更新战队人数label
		for (int i = 0; i < personCount.Count; ++i){
			// Labels follow the list index, so groupCountLabel[i] shows the count for group i + 1.
			int personNum = personCount[i];
			groupCountLabel[i].Text = StrDict.GetStr("current_player_count") + personNum;
		}

		// 更新加入按钮
		for (int i = 0; i < joinGroupButton.Count; ++i){
			// Hides only the join button of the player's current group; with myFightGroup 0 no
			// index matches, so all three stay visible.
			if (myFightGroup - 1 == i){
				joinGroupButton[i].IsVisible = false;
			}else{
				joinGroupButton[i].IsVisible = true;
			}
		}
	}

	private void UpdateCountDownLabel(){
		// Counts down locally once per second from the value SetCountDown computed; serverTime is
		// not refreshed here.
		--startCountDown;
		if (startCountDown <= 0){
			CancelInvoke("UpdateCountDownLabel");
		}else{
			countdownLabel.Text = TimeUtil.CovertSecondsToCountdownStr(startCountDown, true) + StrDict.GetStr("will_start_fight");
		}
	}

	// button event
	private void OnClickButton(dfControl control, dfMouseEventArgs args) {
		// Every control routed here carries a ButtonTag in Tag, so the cast matches the values set
		// in Start.
		ButtonTag tag = (ButtonTag)control.Tag;
		
		switch (tag){
		case ButtonTag.Close:
			if (isInFightScene){
				SceneManager.Instance.LoadScene(GameSceneDef.family);
			}else{
				GameScriptProxy.Instance.commonProxy.DestroyView();
			}
			break;
		case ButtonTag.CloseDetailPanel:
			// Clearing the remembered tab means the next ShowGroupDetail starts with no disabled
			// tab left over from this one.
			lastGroupDetailButton = null;
			groupDetailPanel.IsVisible = false;
			break;
		case ButtonTag.CloseChangeMember:
			changeMemberPosPanel.IsVisible = false;
			break;
		case ButtonTag.GroupFightList:
			ShowSevenFightGroup();  // 请求战队列表
			break;
		case ButtonTag.CheckFight:
			RequestFightGroup(fight_order);   // 查看战报
			break;
		case ButtonTag.TitleInfo:
			titleInfoPanel.IsVisible = true;
			break;
		case ButtonTag.CloseTitleInfo:
			titleInfoPanel.IsVisible = false;
			break;
		case ButtonTag.Intro:
			GameScriptProxy.Instance.commonProxy.ShowActivityRule(rootPanel.gameObject, "qxzb_desc_title", "qxzb_desc_content_1");
			break;
		}
	}

	private void OnClickJoinGroupButton(dfControl control, dfMouseEventArgs args){
		// The tag is the group number 1 to 3; position 0 marks the request as a join, matching the
		// newOrder <= 0 branch of the response.
		int groupID = (int)control.Tag;

		JoinFightGroup(groupID, 0, GameScriptProxy.Instance.gameDataProxy.RoleId);  // 加入战队, 位置不知
	}

	// 查看战队详情
	private void OnClickCheckGroupButton(dfControl control, dfMouseEventArgs args){
		int fightGroupID = (int)control.Tag;
		// Stored before sending because the detail response does not say which group was clicked.
		clickFightGroupID = fightGroupID;
		SendGroupDetailInfo();
	}

	private void OnClickGroupDetailButton(dfControl control, dfMouseEventArgs args){
		int detailGroupID = (int)control.Tag;
		// Switching tabs uses the cached lists from the last detail response and sends no request.
		ShowGroupDetail(detailGroupID);
	}


	private void OnClickMemberDetailButton(dfControl control, dfMouseEventArgs args){
		// Tag holds the MemberInfo set in UpdateMemberInfo; the role id is used to query that
		// player's lineup.
		MemberInfo memberInfo = control.Tag as MemberInfo;
		GameScriptProxy.Instance.commonProxy.SendQueryLineupMsg(memberInfo.roleID);  //　查看人物装备详情
	}

	
	private void OnClickMoveMemberButton(dfControl control, dfMouseEventArgs args){
		MemberInfo memberInfo = control.Tag as MemberInfo;
		ShowMoveMemberPanel(memberInfo);
	}


	private void OnClickMoveMember(dfControl control, dfMouseEventArgs args){
		ButtonTag tag = (ButtonTag)control.Tag;
		
		// Target positions are clamped to 1..members.Count; e.g. with 5 members, MoveDown at
		// position 5 stays 5. The request is still sent when the target equals the current
		// position.
		var members = fightGroupMembers[currentOpMember.fightGroup];

		switch (tag){
		case ButtonTag.MoveUp:
			if (currentOpMember.fightPosition <= 1){
				opTargetFightPosition = 1;
			}else{
				opTargetFightPosition = currentOpMember.fightPosition - 1;
			}
			break;
		case ButtonTag.MoveDown:
			if (currentOpMember.fightPosition >= members.Count){
				opTargetFightPosition = members.Count;
			}else{
				opTargetFightPosition = currentOpMember.fightPosition + 1;
			}
			break;
		case ButtonTag.MoveTop:
			opTargetFightPosition = 1;
			break;
		case ButtonTag.MoveBottom:
			opTargetFightPosition = members.Count;
			break;
		}

		OperateMoveMember(opTargetFightPosition, currentOpMember);  // 移动
	}


	// 显示战队详情
	private void ShowGroupDetail(int groupID){
		// Nothing is shown until a detail response has filled fightGroupMembers.
		if (!fightGroupMembers.ContainsKey(groupID)){
			return;
		}

		var memberInfos = fightGroupMembers[groupID];
		var groupInfo = fightGroupInfos[groupID];


		averageFightPowerLabel.Text = groupInfo.averageFightPower.ToString();
		groupPlayerCountLabel.Text = groupInfo.fightPlayerNum.ToString();


		// All tabs are enabled first, then the shown group's tab is disabled to mark it as
		// selected; groupID must be 1 to 3 to index the list.
		for (int i = 0; i < groupDetailButtonList.Count; ++i){
			var button = groupDetailButtonList[i];
			button.Enable();
		}

		var currentClickButton = groupDetailButtonList[groupID - 1];
		if (currentClickButton != null){
			currentClickButton.Disable();
			lastGroupDetailButton = currentClickButton;
		}
		

		// Rows are rebuilt from scratch each time, so each MemberInfo gets a new displayControl.
		groupDetailScroll.RemoveAllControl();
		for (int i = 0; i < memberInfos.Count; ++i){
			AddMemberInfo(memberInfos[i]);
		}
	}


	/// <summary>
	/// ZOrder sets each row's order in the scroll, and fightPosition is renumbered from 1 so later
	/// clamps and moves use the new order.
	/// </summary>
	private void UpdateScrollOrder(int groupID){
		var memberInfos = fightGroupMembers[groupID];
		for (int i = 0; i < memberInfos.Count; ++i){
			var display = memberInfos[i].displayControl;
			display.ZOrder = i;
			memberInfos[i].fightPosition = i + 1;
		}
	}

	private void AddMemberInfo(MemberInfo memberInfo){
		// The new row is kept on the MemberInfo so UpdateScrollOrder can reorder it later without
		// rebuilding.
		dfControl display = (dfControl)groupDetailScroll.AddPrefab("UIPanel/Family/QiXiong/MemberDetail");
		memberInfo.displayControl = display;

		UpdateMemberInfo(display, memberInfo);
	}


	private void UpdateMemberInfo(dfControl control, MemberInfo memberInfo){
		dfControl moveControl = control.Find("Move");
		// Both buttons carry the MemberInfo itself as Tag, so the click handlers get the member
		// without any lookup.
		moveControl.Tag = memberInfo;
		moveControl.Click += OnClickMoveMemberButton;

		dfControl detailControl = control.Find("Detail");
		detailControl.Tag = memberInfo;
		detailControl.Click += OnClickMemberDetailButton;
		// Only JobType 3 or 4 keeps the Move button; for any other value it is hidden and Detail
		// is moved into its place.
		if (data.JobType != 3 && data.JobType != 4 ) {
			moveControl.IsVisible=false;
			detailControl.RelativePosition= moveControl.RelativePosition;
		}
		dfLabel playerName = control.Find("PlayerName") as dfLabel;
		playerName.Text = memberInfo.name != null ? memberInfo.name : string.Empty;

		dfLabel levelLabel = control.transform.Find("Level/Num").GetComponent<dfLabel>();
		levelLabel.Text = memberInfo.level.ToString();

		dfLabel fightPowerLabel = control.transform.Find("FightPower/Num").GetComponent<dfLabel>();
		fightPowerLabel.Text = memberInfo.fightPower.ToString();

		dfSprite headSprite = control.transform.Find("HeadPic").GetComponent<dfSprite>();
		GameScriptProxy.Instance.commonProxy.SetIcon(headSprite, 4, memberInfo.showType, false);

		var vipLevelStr = memberInfo.vip.ToString();
		dfSprite vipSprite1 = control.transform.Find("VIP/Num1").GetComponent<dfSprite>();
		// vip.ToString() always has at least one character, so index 0 is valid; e.g. 7 sets Num1
		// to "7", while 12 sets Num2 to "2".
		if (vipLevelStr.Length < 2){
			vipSprite1.SpriteName = vipLevelStr[0].ToString();
		}else{
			dfSprite vipSprite2 = control.transform.Find("VIP/Num2").GetComponent<dfSprite>();
			vipSprite2.SpriteName = vipLevelStr[1].ToString();
		}	
	}

	private void ShowMoveMemberPanel(MemberInfo memberInfo){
		// The chosen member is stored here so the move buttons and the later reorder response both
		// act on it.
		changeMemberPosPanel.IsVisible = true;
		currentOpMember = memberInfo;
	}


}
