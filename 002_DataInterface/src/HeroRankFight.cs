/*
 * Shows a confirmation panel for challenging one entry of a hero ranking, and can send the fight
 * request to the server. Create builds the panel once under the given root, while the static
 * showFlag is clear. It then runs DealWithTopRelation, which finds the controls, stores the
 * message and fills in the UI. The static HeroRankVS holds the panel so that the static Close can
 * destroy it. OnDestroy clears both statics, which lets the panel be opened again.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class HeroRankFight : MonoBehaviour
{
	private static GameObject HeroRankVS = null;
	// UI部分	
	dfControl CloseBtn;
	dfSprite Icon;
	dfLabel Name;
	dfLabel Level;
	dfSprite VIP0;
	dfSprite VIP1;
	dfSprite VIP2;
	dfLabel PaiMing;
	dfLabel YLNum;
	dfLabel RYNum;
	dfLabel YBNum;
	dfLabel GoldNum;
	dfControl FightBtn;
	dfSprite YB;
	//传来的消息
	Dictionary<string,object> VSData;
	//显示之前的父节点
	public GameObject Root;
	//用来判断该界面是否已经显示
	public static bool showFlag = false;
	
	public static void Create(GameObject root, Dictionary<string,object> msg)
	{
		// A second call while a panel is already shown is ignored, so at most one panel exists at
		// a time.
		if(showFlag){
			return;
		}
		dfControl parentCtl = root.GetComponent<dfControl>();
		dfControl vsCtl = parentCtl.AddPrefabWithPosition("UIPanel/HeroRanking/HeroVS", new Vector3(337, 189, 0));
		HeroRankFight vsControl = vsCtl.AddComponent<HeroRankFight>();
		vsControl.Root = root;
		HeroRankVS = vsCtl.gameObject;
		showFlag = true;
		vsCtl.gameObject.GetComponent<HeroRankFight>().DealWithTopRelation(msg);
	}
	
	void Init()
	{
		//获得UI控件
		CloseBtn = HeroRankVS.FindCtl("CloseBtn");
		FightBtn = HeroRankVS.FindCtl("FightBtn");
		Icon = HeroRankVS.FindCtl("Icon").GetComponent<dfSprite>();
		Name = HeroRankVS.FindCtl("Name").GetComponent<dfLabel>();
		Level = HeroRankVS.FindCtl("Level").GetComponent<dfLabel>();
		VIP0 = HeroRankVS.FindCtl("VIP0").GetComponent<dfSprite>();
		VIP1 = HeroRankVS.FindCtl("VIP1").GetComponent<dfSprite>();
		VIP2 = HeroRankVS.FindCtl("VIP2").GetComponent<dfSprite>();
		PaiMing = HeroRankVS.FindCtl("PaiMing").GetComponent<dfLabel>();
		YLNum = HeroRankVS.FindCtl("YLNum").GetComponent<dfLabel>();
		RYNum = HeroRankVS.FindCtl("RYNum").GetComponent<dfLabel>();
		YBNum = HeroRankVS.FindCtl("YBNum").GetComponent<dfLabel>();
		GoldNum = HeroRankVS.FindCtl("goldNUm").GetComponent<dfLabel>();
		YB = HeroRankVS.FindCtl("YB").GetComponent<dfSprite>();
	
		//绑定控件处理函数
		CloseBtn.Click += BtnClickHandle;
		FightBtn.Click += BtnClickHandle;
		Icon.Click += BtnClickHandle;
		// The tutorial callback runs Fight, so a tutorial step can start the same challenge that
		// the Fight button starts.
		Tutorial.CallbackFunc[] finishAct = new Tutorial.CallbackFunc[]{
			delegate(int _attr)
			{
				Fight();				
			}
		};
		Tutorial.GetInstance().ProcessExtra((int)TutorialPosi.EquipEvent, (int)PosiExtra.BattleFight, finishAct, null);
	}
	
	void UpdateData (Dictionary<string,object> msg)
	{
		VSData = msg;
	}
	
	void UpdateUI ()
	{	
		CommonUtil.SetIcon (Icon, (int)IconType.ROLE_OUTLINE,System.Convert.ToInt32(VSData["show_type"]));
		Name.Text = VSData["name"].ToString();
		Level.Text = VSData["level"].ToString();
		PaiMing.Text = VSData["order"].ToString();
		FightBtn.IsEnabled = true;
		Icon.Tag = VSData["id"].ToLong();
		// Robot entries get a Tag of 0 and a disabled icon, so clicking the icon sends no lineup
		// query for them.
		if(VSData["type"].ToInt() == (int)HeroRankType.ROBOT)
		{
			Icon.Tag = 0;
			Icon.IsEnabled = false;
		}
		
		int vip_level = System.Convert.ToInt32 (VSData["vip_level"]);
		// VIP digits: for level 7, VIP2 shows "7" and VIP1 is hidden. For level 12, VIP2 shows the
		// tens digit "1" and VIP1 shows the units digit "2". VIP0 shows whenever the level is
		// above 0.
		if(vip_level == 0)
		{
			VIP0.IsVisible = false;
			VIP2.IsVisible = false;
			VIP1.IsVisible = false;
		}
		else if(vip_level < 10)
		{
			VIP0.IsVisible = true;
			VIP1.IsVisible = false;
			VIP2.IsVisible = true;
			VIP2.SpriteName = vip_level.ToString();
		}
		else 
		{
			VIP0.IsVisible = true;
			VIP1.IsVisible = true;
			VIP2.IsVisible = true;
			VIP1.SpriteName = (vip_level%10).ToString();
			VIP2.SpriteName = (vip_level/10).ToString();
		}
		
		// The prize list for the opponent's order is read by index: 0 fills YLNum, 1 fills RYNum
		// and 2 fills GoldNum. If no row covers the order, the labels keep their prefab text.
		JArray prizeData = GetPrizeData(System.Convert.ToInt32 (VSData["order"]));
		if(prizeData != null)
		{
			YLNum.Text = prizeData[0]["attach_count"].ToString();
			RYNum.Text = prizeData[1]["attach_count"].ToString();
			GoldNum.Text = prizeData[2]["attach_count"].ToString();
		}
		
		// When "up_prize" is missing, YB and YBNum keep their prefab visibility.
		if(VSData.ContainsKey("up_prize")){
			if(System.Convert.ToInt32(VSData["up_prize"]) == 0)
			{
				YB.IsVisible = false;
				YBNum.IsVisible = false;
			}
			else
			{
				YB.IsVisible = true;
				YBNum.IsVisible = true;
				YBNum.Text = VSData["up_prize"].ToString();
			}
		}
		
		
	}
	
	public void BtnClickHandle(dfControl control, dfMouseEventArgs args)
	{
		if(control.name.Equals("CloseBtn")){
			Close();
		}else if(control.name.Equals("FightBtn")){
			Fight();
			Close();
		}
		else if(control.name.Equals("Icon"))
		{
			// The check matches the boxed int 0 set for robots. A player id is stored as a long,
			// so it never compares equal here and the query is always sent for players.
			if(!object.Equals(control.Tag, 0)){
			CommonUtil.SendQueryLineupMsg(control.Tag);
			}
		}
	}
	
	private void Fight()
	{
		//体力判断
		int sta = GameData.GetRoleProperty((int)ePropID.stamina);
		// A challenge needs at least 2 stamina. With less, the purchase dialog opens and no
		// request is sent.
		if(sta < 2)
		{
			BuyItemUIHandle.Create(Root, (int)eBuyItemType.Stamina);
			return;
		}
				
		// The wait indicator starts before the request goes out. The message carries the
		// opponent's type and id from the original data.
		WaitUIHandle.Start((int)eWaitTime.FIVE_SECOND, "wait_server_tip_default");
		Dictionary<string, object> msg=new Dictionary<string, object>(){
			{"des_type", System.Convert.ToInt32(VSData["type"])},
			{"des_id", VSData["id"]}
		};
		Network.SendCommonMsg (eMsgEventID.eMsgEventIDTopFight, msg);
		FightPower.SetInPVP(true);
	}
	
	JArray GetPrizeData(int order)
	{
		JArray configData = JSONConfigManager.GetArrayConfigData ("hero_top_order_prize");
		// Rows are scanned in config order, and the first row whose begin_order..end_order range
		// contains the order wins. For example, order 15 matches a row with begin 11 and end 20.
		// If no row matches, the method returns null.
		for(int i = 0; i < configData.Count; i++)
		{
			if(System.Convert.ToInt32 (configData[i]["begin_order"]) <= order &&
				System.Convert.ToInt32 (configData[i]["end_order"]) >= order)
			{
				JArray prizeList = configData[i]["prize_list"] as JArray;
				return prizeList;
				
			}
		}
		return null;
	}
	
	public static void Close()
	{
		Destroy(HeroRankVS);
	}
	
	void OnDestroy()
	{
		CloseBtn.Click -= BtnClickHandle;
		FightBtn.Click -= BtnClickHandle;
		HeroRankVS = null;
		showFlag = false;
	}
	
	void DealWithTopRelation(Dictionary<string,object> msg)
	{
		Init ();
		UpdateData (msg);
		UpdateUI ();		
	}
}
