/*
 * Lists recent ranking fights in a scroll panel and requests a replay when one entry is clicked.
 * Create builds the panel once, while the static showFlag is clear, then runs Init, UpdateData and
 * UpdateUI in that order. UpdateUI creates one item per entry and tags each check button with the
 * entry's key number. ClickHandle uses that tag to find the fight video id. OnDestroy unsubscribes
 * the buttons and clears showFlag.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeroRankNews : MonoBehaviour 
{
	dfControl ScrollPanel;	
	dfControl CloseBtn;
	
	GameObject FightNewsCheck;
	
	Dictionary<string,object> NewsData;
	
	List<dfControl> itemBtn = new List<dfControl> ();
	
	//用来判断该界面是否已经显示
	public static bool showFlag = false;
		
	public static void Create(GameObject root, Dictionary<string,object> msg)
	{
		
		if(showFlag){
			return;
		}
		dfControl parentCtl = root.GetComponent<dfControl>();
		dfControl newsCtl = parentCtl.AddPrefabWithPosition("UIPanel/HeroRanking/FightNewsCheck", new Vector3(265, 70, 0));
		newsCtl.AddComponent<HeroRankNews>();
		
		newsCtl.gameObject.GetComponent<HeroRankNews>().FightNewsCheck = newsCtl.gameObject;
		
		showFlag = true;		
		newsCtl.gameObject.GetComponent<HeroRankNews>().DealWithTopRelation(msg);
	}
	
	void Init()
	{
		ScrollPanel = FightNewsCheck.FindCtl("ScrollPanel");
		CloseBtn = FightNewsCheck.FindCtl("CloseBtn");
		CloseBtn.Click += CloseBtnClickHandle;
	}
	
	void UpdateData (Dictionary<string,object> msg)
	{
		Print.P (msg);
		NewsData = msg;
	}
	
	void UpdateUI ()
	{
		// Removing the old items and clearing itemBtn keeps itemBtn[i - 1] aligned with the button
		// added in this pass.
		ScrollPanel.RemoveAllControl();
		itemBtn.Clear();
		
		// Entries must be keyed "1" to "Count" with no gaps. A missing key gives a null data
		// dictionary.
		for(int i = 1; i <= NewsData.Count; i ++){
			
			Dictionary<string,object> data = NewsData[i.ToString()] as Dictionary<string,object>;
			dfControl item = ScrollPanel.AddPrefab("UIPanel/HeroRanking/NewsItem");
			
			dfLabel name = item.Find("Name").GetComponent<dfLabel>();
			name.Text = data["des_name"].ToString();
			
			dfLabel playerLevel = item.Find("PlayerLevel").GetComponent<dfLabel>();
			playerLevel.Text = data["des_level"].ToString();
			
			dfLabel time = item.Find("Time").GetComponent<dfLabel>();	
			long temp_time = data["fight_time"].ToLong();
			// The elapsed seconds pick a unit. 90000 seconds gives 1 with the day text, 7200 gives
			// 2 with the hour text, and 150 gives 2 with the minute text. Under 60 seconds, a
			// fixed text is shown.
			int d_value = (int)(TimeUtil.GetServerStandardTimeStamp() - temp_time);
			string time_str;
			if(d_value >= 24*60*60)
			{
				time_str = CommonUtil.Strcat(StrDict.GetStr("heroranltext5"), (d_value/(24*60*60)));
			}
			else if(d_value < 24*60*60 && d_value >= 60*60)
			{
				time_str = CommonUtil.Strcat(StrDict.GetStr("heroranltext6"), (d_value/(60*60)));
			}
			else if(d_value < 60*60 && d_value >= 60)
			{
				time_str = CommonUtil.Strcat(StrDict.GetStr("heroranltext7"), (d_value/60));
			}
			else
			{
				time_str = StrDict.GetStr("heroranltext8");
			}
			time.Text = time_str;
			
		
			dfSprite icon = item.Find("Icon").GetComponent<dfSprite>();		
			CommonUtil.SetIcon (icon, (int)IconType.ROLE_OUTLINE,System.Convert.ToInt32(data["des_show_type"]));
			
			dfSprite win = item.Find("Win").GetComponent<dfSprite>();
			dfSprite up = item.Find("Up").GetComponent<dfSprite>();
			dfLabel upLevel = item.Find("UpLevel").GetComponent<dfLabel>();
			
			int oldLevel = System.Convert.ToInt32(data["old_order"]);
			// A previous order of 0 is treated as 20000. A fight that moved the player from 0 to
			// 500 therefore shows a change of 19500.
			if(oldLevel == 0)
			{
				oldLevel = 20000;
			}
			int newLevel = System.Convert.ToInt32(data["new_order"]);
			if(newLevel - oldLevel == 0)
			{
				upLevel.Text = string.Empty;
				up.IsVisible = false;
			}
			else
			{
				upLevel.Text = System.Math.Abs(newLevel - oldLevel).ToString();
				up.IsVisible = true;
			}
			

			bool isWin = true;						
			// The result is shown from the local role's view. If it was the attacker, the outcome
			// follows src_is_win. Otherwise the outcome is inverted.
			if(GameData.roleProperty.ID == data["src_id"].ToLong()){
				//自己
				if(data["src_is_win"].ToBool()){
					isWin = true;
				}
				else{
					isWin = false;
				}
			}else{
				//对方
				if(data["src_is_win"].ToBool()){
					isWin = false;
				}
				else{
					isWin = true;
				}
			}			
			
			if(isWin){
				win.SpriteName = "win";
				up.SpriteName = "arrow2";
				upLevel.Color = new Color(0x8b / 255f, 0xdb / 255f, 0x33 / 255f, 1);
			}
			else{
				win.SpriteName = "lose";	
				up.SpriteName = "arrow1";
				upLevel.Color = new Color(0xc2 / 255f, 0x81 / 255f, 0x58 / 255f, 1);
			}
			
			dfControl checkBtn = item.Find("CheckBtn");
			itemBtn.Add(checkBtn);
			// The tag holds the entry's key number, which ClickHandle turns back into the string
			// key.
			checkBtn.Tag = i;
			itemBtn[i - 1].Click += ClickHandle;
			
		}
	}
	
	public void ClickHandle(dfControl control, dfMouseEventArgs args)
	{
		Dictionary<string,object> data = NewsData[control.Tag.ToString()] as Dictionary<string,object>;
		WaitUIHandle.Start((int)eWaitTime.FIVE_SECOND, "wait_server_tip_default");
		Dictionary<string, object> msg=new Dictionary<string, object>(){
			{"replay_id", (data["fight_video_id"]).ToLong()}
		};
		Network.SendCommonMsg (eMsgEventID.eMsgEventIDTopGetPlayback, msg);
	}
	
	public void CloseBtnClickHandle(dfControl control, dfMouseEventArgs args)
	{
		Close();
	}
	
	private void Close()
	{
		Destroy(FightNewsCheck);
	}
	
	void OnDestroy()
	{
		CloseBtn.Click -= CloseBtnClickHandle;
		// The check buttons subscribed in UpdateUI are unsubscribed here, through the itemBtn
		// list.
		for (int i = 0; i < itemBtn.Count; i++) {
			
			itemBtn[i].Click -= ClickHandle;
		}
		FightNewsCheck = null;
		showFlag = false;
	}
	
	void DealWithTopRelation(Dictionary<string,object> msg)
	{
		Init ();
		UpdateData (msg);
		UpdateUI ();
	}
}
