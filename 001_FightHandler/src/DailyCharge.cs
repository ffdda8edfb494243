/*
 * Builds and runs a daily recharge reward panel. Create stores the parent control, sends the first
 * request (request 0) and registers RecvInitResult. That handler unregisters itself, builds the
 * panel prefab, attaches a DailyCharge component and passes the reply to Init. Init reads the
 * plus_data payload, builds one row per prize day and registers RecvResult for the same request
 * type. A row click goes through GetReward, which either shows a hint or sends request 1 with the
 * day, and RecvResult marks the row as claimed on success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DailyCharge : MonoBehaviour 
{
	/// <summary>
	/// Per-row state kept in a claim button's Tag. button and received are filled only for
	/// claimable rows, and those are the rows whose click reaches the server request.
	/// </summary>
	private class rowObject
	{
		public dfControl button;
		public dfControl received;
		public int index;
	}
	
   /// <summary>
   /// Static so that the static Create and RecvInitResult pair can carry the parent control across
   /// the server round trip; each Create call overwrites it.
   /// </summary>
   static dfControl root;
   dfControl dailyChargePanel;
   dfLabel countDown;
   dfControl scrollPanel;
   dfButton descBtn;

   int requiredNumber;
   int currentChargedNumber;
   int totalQualifiedDay;
   Dictionary<string,object> prizeStatus;

	/// <summary>
	/// Set from the clicked button in GetReward and read back in RecvResult; since it is a single
	/// field, it tracks one claim at a time.
	/// </summary>
	rowObject requestingRow;
   
   private void Init(Dictionary<string,object> msg){

      dailyChargePanel = this.gameObject.GetComponent<dfControl>();
      countDown = dailyChargePanel.Find("CountDown") as dfLabel;
      descBtn = dailyChargePanel.Find("DescBtn") as dfButton;
      scrollPanel = dailyChargePanel.Find("ScrollPanel");
      
      // Row keys must run from "1" up to the row count with no gaps, because the loop below looks
      // them up by number and a missing key throws.
      var rows =  (msg["plus_data"] as Dictionary<string,object>)["mrcz_prize"] as Dictionary<string,object>;
      prizeStatus = (msg["plus_data"] as Dictionary<string,object>)["take_prize"] as Dictionary<string,object>;
      requiredNumber = (msg["plus_data"] as Dictionary<string,object>)["standard_yuan"].ToInt();
      currentChargedNumber = (msg["plus_data"] as Dictionary<string,object>)["charge_yuan"].ToInt();
      totalQualifiedDay = (msg["plus_data"] as Dictionary<string,object>)["total_day"].ToInt();     
      
       for (var i = 0; i < rows.Count; i++){
       	var row = rows[(i+1).ToString()] as Dictionary<string,object>;
       	AddRow(row,i+1);
       }

		var beginTime = (msg["plus_data"] as Dictionary<string,object>)["begin_time"].ToLong();
		var endTime = (msg["plus_data"] as Dictionary<string,object>)["close_time"].ToLong();

		var curTime = TimeUtil.GetServerStandardTimeStamp();

		// Time left in the activity. countDownTick treats it as seconds, and GetReward refuses
		// claims once it is zero or less.
		countDownTime = endTime - curTime;
		MsgHandler.RegistRequestFun(eMsgRequestType.mrczRequest,RecvResult);
		
		var beginDateTime = TimeUtil.ToDateTime(beginTime,false);
		var endDateTime = TimeUtil.ToDateTime(endTime,false);

		countDown.Text = string.Format(StrDict.GetStr("activity_period"),beginDateTime.Month,beginDateTime.Day,beginDateTime.Hour,beginDateTime.Minute,endDateTime.Month,endDateTime.Day,endDateTime.Hour,endDateTime.Minute);
		descBtn.Text = StrDict.GetStr("desc_title");
		descBtn.Click += ShowDesc;
   }

	public void ShowDesc(dfControl control, dfMouseEventArgs mouseEvent)
	{
		GameScriptProxy.Instance.commonProxy.ShowActivityRule(this.dailyChargePanel.gameObject,"family_pvp_tip_title","dailycharge_desc");
	}

	long countDownTime;
	IEnumerator countDownTick(){
		while(countDownTime > 0){
			countDown.Text = StrDict.GetStr("activity_countdown") + TimeUtil.CovertSecondsToCountdownStr(countDownTime,false);
			yield return new WaitForSeconds(1);
			countDownTime --;
		}
		countDown.Text = StrDict.GetStr("activity_ended");
	}

	private void OnDestroy(){
		descBtn.Click -= this.ShowDesc;
		MsgHandler.UnRegistRequestFun(eMsgRequestType.mrczRequest,RecvResult);
	}
   private void AddRow(Dictionary<string,object> rowData,int index){
   		var item = scrollPanel.AddPrefab("UIPanel/HuoDong/DailyCharge/DailyChargeRow"); //添加一格
		var received = item.Find("Received"); //找到已领取文字
		var btn = item.Find("Button"); //找到领取按钮
		var title = item.Find("Title") as dfLabel; //找到标题
		var rewardPanel = item.Find("RewardPanel"); //找到展示奖品的格子
		// Reward entries are also keyed from "1" upward. Each icon sits 102 units right of the one
		// before, so items 0, 1 and 2 land at x 6, 108 and 210.
		for (var j = 0;j < rowData.Count;j++){ 
			var rewardRow = rowData[(j+1).ToString()] as Dictionary<string,object>;
			var rewardItem = rewardPanel.AddPrefab("UIPanel/HuoDong/DailyCharge/DailyChargeItem");
			rewardItem.RelativePosition = new Vector2(6+ 102*j,0);
			var count = rewardItem.Find("ItemCount") as dfLabel;
			GameScriptProxy.Instance.commonProxy.SetIcon(rewardItem as dfSprite,rewardRow["object_type"].ToInt(),rewardRow["attach_type"].ToInt(),false);
			count.Text = rewardRow["attach_count"].ToString();
			rewardItem.Tag = new ItemTag(rewardRow["object_type"].ToInt(),rewardRow["attach_type"].ToInt());
			rewardItem.Click += ShowDetail;
		} //展开奖品

		 title.Text = string.Format(StrDict.GetStr("daily_charge_row_title"),index.ToString(),requiredNumber.ToString());
		(btn as dfButton).Text = StrDict.GetStr("lingqu");
		
		// If the key is present and true, the day is claimed; present and false means claimable;
		// absent means the day is not reached yet, which grays the button.
		if(prizeStatus.ContainsKey(index.ToString())){
			
			if(prizeStatus[index.ToString()].ToBool()){
				//领取过
				btn.IsVisible = false;
				received.IsVisible = true;
				var row = new rowObject();
				row.index = index;
				btn.Tag = row;
			}
			else{
				//达成领取条件，没有领取过
				btn.IsVisible = true;
				received.IsVisible = false;
				var row = new rowObject();
				row.button = btn;
				row.index = index;
				row.received = received;
				btn.Tag = row;
			}
		}else{
			//未达成领取条件，没有领取过
			btn.IsVisible = true;
			received.IsVisible = false;
			(btn as dfButton).IsGray = true;
			var row = new rowObject();
			row.index = index;
			btn.Tag = row;
		}
		btn.Click += GetReward;
   }

   public void RecvResult(Dictionary<string,object> msg){
	   GameScriptProxy.Instance.commonProxy.WaitStop(false);
	   var ret = msg["response_type"].ToInt();
		if(ret == 0){
			// button and received are non-null here, because only claimable rows, whose rowObject
			// holds both, pass GetReward's gray check while their button is visible.
			requestingRow.button.IsVisible = false;
			requestingRow.received.IsVisible = true;
			GameScriptProxy.Instance.commonProxy.DisplayPrizeWithWebData(this.dailyChargePanel.gameObject,msg["prize_list"] as Dictionary<string,object>,StrDict.GetStr("getprice"));
		}
   }
	
	void ShowChargeTip(){
		// The message shows the amount still missing; for example, required 100 and charged 30
		// gives 70. OK is wired to open the charge screen.
		GameScriptProxy.Instance.commonProxy.ShowMessageBox(string.Format(StrDict.GetStr("dailycharge_not_qualified_tip_2"),(requiredNumber - currentChargedNumber).ToString()),StrDict.GetStr("dailycharge_not_qualified_tip"),"","",2,1,0,string.Empty);
		GameScriptProxy.Instance.commonProxy.SetClickOK(OpenCharge);
	}
	
	public void OpenCharge(){
		GameScriptProxy.Instance.commonProxy.ShowChargeUI();
	}
   public void GetReward(dfControl control, dfMouseEventArgs mouseEvent) {
   		// This is checked first, so no request is sent once the period has run out.
   		if(countDownTime <= 0){
			   GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("activity_ended"),255,255,255);
			   return;
		   }
		requestingRow = control.Tag as rowObject;
		if(control.IsGray){
			//达不到领取条件
			if(requestingRow.index <= totalQualifiedDay + 1 && requiredNumber - currentChargedNumber > 0){
				ShowChargeTip();
			}else{
				GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("dailycharge_next_day_tip"),255,255,255);
			}
			return;
		}
		var requestContent  = new Dictionary<string,object>();
		requestContent["request"] = 1;
		requestContent["day"] = requestingRow.index;
		GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsMrczRequest,requestContent);
   }

   private class ItemTag{
		public int objectType;
		public int attachType;

		public ItemTag(int o,int a){
			this.objectType = o;
			this.attachType = a;
		}
	}
   public void ShowDetail(dfControl control, dfMouseEventArgs args){
		var sprWrapper = control.Tag as ItemTag;
	   GameScriptProxy.Instance.commonProxy.ShowInfo(sprWrapper.objectType,sprWrapper.attachType);
   }

   void AddReward(dfControl rewardPanel){
     var rewardItem = rewardPanel.AddPrefab("UIPanel/HuoDong/DailyCharge/DailyChargeItem");
     var icon = rewardItem as dfSprite;
     var count = rewardItem.Find("ItemCount") as dfLabel;
   }

   public static void RecvInitResult(Dictionary<string,object> msg){
	   GameScriptProxy.Instance.commonProxy.WaitStop(false);
	   // Removed before the panel is built, so this one-shot handler does not also receive claim
	   // replies.
	   MsgHandler.UnRegistRequestFun(eMsgRequestType.mrczRequest,RecvInitResult);
	   var win = root.AddPrefabWithPosition("UIPanel/HuoDong/DailyCharge/DailyChargePanel",Vector3.zero);
	   var comp = win.gameObject.AddComponent<DailyCharge>();
	   comp.Init(msg);
   }

	public static void Create(dfControl r){
      root = r;
		var requestContent  = new Dictionary<string,object>();
		requestContent["request"] = 0;
		requestContent["day"] = 1;
		GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsMrczRequest,requestContent);
		// Unregistering first keeps a repeated Create from registering the handler twice.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.mrczRequest,RecvInitResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.mrczRequest,RecvInitResult);
		GameScriptProxy.Instance.commonProxy.WaitStart(20,"wait_server_tip_default");
   }
}
