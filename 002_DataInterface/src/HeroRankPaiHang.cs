/*
 * Shows the top-20 hero ranking with each rank's prizes, and sends a lineup query when a player's
 * info button is clicked. Create builds the list panel once, while the static showFlag is clear,
 * then runs Init, UpdateData and UpdateUI. Init caches one prize list per rank from 1 to 20 in
 * PrizeList, which UpdateUI reads by rank. UpdateUI expects "top_show_list" to hold entries keyed
 * "1" to "20". OnDestroy unsubscribes every button and clears showFlag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class HeroRankPaiHang : MonoBehaviour 
{	
	
	dfControl ListPanel;	
	dfControl CloseBtn;
	
	GameObject HeroRankingList;
	
	Dictionary<string,object> Top20Data;
	Dictionary<int,JArray> PrizeList = new Dictionary<int, JArray>();
	
	List<dfControl> itemBtn = new List<dfControl> ();
	
	//用来判断该界面是否已经显示
	public static bool showFlag = false;
					
	public static void Create(GameObject root, Dictionary<string,object> msg)
	{
		
		if(showFlag){
			return;
		}
		dfControl parentCtl = root.GetComponent<dfControl>();
		dfControl heroCtl = parentCtl.AddPrefabWithPosition("UIPanel/HeroRanking/HeroRankingList", new Vector3(163, 15, 0));
		heroCtl.AddComponent<HeroRankPaiHang>();
		
		heroCtl.gameObject.GetComponent<HeroRankPaiHang>().HeroRankingList = heroCtl.gameObject;
		
		showFlag = true;		
		heroCtl.gameObject.GetComponent<HeroRankPaiHang>().DealWithTopSend20List(msg);
	}
	
	void Init()
	{
		ListPanel = HeroRankingList.FindCtl("ListPanel");
		CloseBtn = HeroRankingList.FindCtl("CloseBtn");
		CloseBtn.Click += CloseBtnClickHandle;
		//缓存奖励数据
		JArray configData = JSONConfigManager.GetArrayConfigData ("hero_top_order_prize");
		
		// Each rank from 1 to 20 takes the first config row whose order range contains it. A rank
		// that no row covers gets no entry, and the PrizeList lookup for it in UpdateUI then
		// throws.
		for(int i = 1; i <= 20; i++)
		{
			for(int j = 0; j < configData.Count; j++)
			{
				if(System.Convert.ToInt32 (configData[j]["begin_order"]) <= i &&
					System.Convert.ToInt32 (configData[j]["end_order"]) >= i)
				{
					JArray prizeList = configData[j]["prize_list"] as JArray;
					// Add throws on a duplicate key, so Init must run only once for each
					// component.
					PrizeList.Add(i, prizeList);
					break;
				}
			}
		}
	}
	
	void UpdateData (Dictionary<string,object> msg)
	{
		Top20Data = msg;
	}
	
	void UpdateUI ()
	{
		ListPanel.RemoveAllControl();
		itemBtn.Clear();
		
		Dictionary<string,object> allPlayerData = Top20Data["top_show_list"] as Dictionary<string,object>;
		for(int i = 1; i <= 20 ; i++){
			// Prize indices match HeroRankFight: 0 is the YL amount, 1 is the RY amount and 2 is
			// the gold amount.
			JArray prizeData = PrizeList[i];
			Dictionary<string,object> singlePlayerData = allPlayerData[i.ToString ()] as Dictionary<string,object>;
			dfControl item = ListPanel.AddPrefab("UIPanel/HeroRanking/ListItem");
			
			
			//vip图片
			dfLabel ryNum = item.Find("RYNum").GetComponent<dfLabel>();			
			int vip_level = singlePlayerData["vip_level"].ToInt();
			// A VIP level of 0 or below leaves the VIP icon and digit sprites as they are in the
			// prefab.
			if(vip_level > 0){
				dfSprite vipIcon = item.Find("Vip").GetComponent<dfSprite>();		
				dfSprite vipNumber1 = item.Find("vipSprite1").GetComponent<dfSprite>();		
				dfSprite vipNumber2 = item.Find("vipSprite2").GetComponent<dfSprite>();
				vipIcon.IsVisible = true;
				CommonUtil.ShowVipNumber(
				vip_level, vipNumber1, vipNumber2);
			}


			//荣誉奖励数量
			ryNum.Text = prizeData[1]["attach_count"].ToString();
			
			//元力奖励数量
			dfLabel voyageNum = item.Find("YLNum").GetComponent<dfLabel>();			
			voyageNum.Text = prizeData[0]["attach_count"].ToString();
			
			
			dfLabel goldNUm = item.Find("GoldNum").GetComponent<dfLabel>();			
			goldNUm.Text = prizeData[2]["attach_count"].ToString();
			
			//昵称
			dfLabel playerName = item.Find("PlayerName").GetComponent<dfLabel>();
			playerName.Text = singlePlayerData["name"].ToString ();
			
			//排行
			dfLabel playerRanking = item.Find("PlayerRanking").GetComponent<dfLabel>();
			playerRanking.Text = CommonUtil.Strcat (StrDict.GetStr("loulan_rank"), singlePlayerData["order"].ToString());
			
			//等级
			dfLabel playerLevel = item.Find("PlayerLevel").GetComponent<dfLabel>();
			playerLevel.Text = singlePlayerData["level"].ToString ();
			
			//称号
			dfSprite titleSprite = item.Find("titleIcon").GetComponent<dfSprite>();
			if(!singlePlayerData.ContainsKey("cur_title_id") || singlePlayerData["cur_title_id"].ToInt() == 0)
			{
				titleSprite.SetVisible(false);
			}
			else
			{
				// The title sprite name is "2" followed by the title id. For example, id 5 gives
				// "25".
				titleSprite.SpriteName = string.Format("2{0}",singlePlayerData["cur_title_id"].ToInt());
				titleSprite.SetVisible(true);
			}
			// The coroutine waits one fixed update and then moves the title 10 units to the right
			// of the name label's width. Each row gets its own coroutine.
			StartCoroutine(DisPlayTitleLate(playerName,titleSprite));
			
			//头像
			dfSprite playerIcon = item.Find("PlayerIcon").GetComponent<dfSprite>();
			CommonUtil.SetIcon (playerIcon, (int)IconType.ROLE_OUTLINE, System.Convert.ToInt32(singlePlayerData["show_type"]));
					
			dfControl infoBtn = item.Find("PlayerInfoBtn");
			infoBtn.Tag = singlePlayerData["id"].ToLong();							
			itemBtn.Add(infoBtn);
			// The click handler is attached even to buttons that are hidden below. OnDestroy
			// removes it from every button in itemBtn.
			itemBtn[i - 1].Click += ClickHandle;
			
			
			//如果是自己 就隐藏按钮
			if(i == HeroRank.MyOrder || singlePlayerData["type"].ToInt() == (int)HeroRankType.ROBOT)
			{
				infoBtn.IsVisible = false;
			}
			
			//排名图片
			dfSprite ManSprite = item.Find("BK").GetComponent<dfSprite>();
			dfSprite PanelSprite = item.Find("BK1").GetComponent<dfSprite>();
			// Ranks 1 to 3 show a medal sprite and a matching panel instead of the rank text. All
			// other ranks show the text and hide the sprite.
			if(i == 1)
			{
				ManSprite.IsVisible = true;
				playerRanking.IsVisible = false;
				ManSprite.SpriteName = "z-1";
				ManSprite.SetSize(new Vector2(102,107));
				PanelSprite.SpriteName = "first_place_panel";
			}
			else if (i == 2)
			{
				ManSprite.IsVisible = true;
				playerRanking.IsVisible = false;
				ManSprite.SpriteName = "z-2";
				ManSprite.SetSize(new Vector2(102,107));
				ManSprite.RelativePosition = new Vector2(ManSprite.RelativePosition.x,ManSprite.RelativePosition.y);
				PanelSprite.SpriteName = "second_place_panel";
			}
			else if (i == 3)
			{
				ManSprite.IsVisible = true;
				playerRanking.IsVisible = false;
				ManSprite.SpriteName = "z-3";
				ManSprite.SetSize(new Vector2(102,107));
				ManSprite.RelativePosition = new Vector2(ManSprite.RelativePosition.x,ManSprite.RelativePosition.y);
				PanelSprite.SpriteName = "third_place_panel";
			}
			else
			{
				playerRanking.IsVisible = true;
				ManSprite.IsVisible = false;
			}
			
		}
	}
	
	IEnumerator DisPlayTitleLate(dfLabel playerName, dfSprite playerTitle)
	{
		yield return new WaitForFixedUpdate();
		playerTitle.SetRelativePositionX(playerName.RelativePosition.x + playerName.Size.x + 10);
	}
	
	public void ClickHandle(dfControl control, dfMouseEventArgs args)
	{
		// The Tag holds the player id set in UpdateUI.
		CommonUtil.SendQueryLineupMsg(control.Tag);
	}
	
	public void CloseBtnClickHandle(dfControl control, dfMouseEventArgs args)
	{
		Close();
	}
	
	private void Close()
	{
		Destroy(HeroRankingList);
	}
	
	void OnDestroy()
	{
		CloseBtn.Click -= CloseBtnClickHandle;
		for (int i = 0; i < itemBtn.Count; i++) {			
			itemBtn[i].Click -= ClickHandle;
		}
		HeroRankingList = null;
		showFlag = false;
	}
	
	void DealWithTopSend20List(Dictionary<string,object> msg)
	{
		
		Init ();
		UpdateData (msg);
		UpdateUI ();
	}
}
