/*
 * Builds and runs a charge (top-up) shop panel. Create loads the shop config from
 * GameData.ServiceData and attaches this component to a new panel; Unity's Start then parses the
 * config into OrderItemProperty entries, spawns one item panel per entry, binds their buttons and
 * draws the VIP progress bar. A click goes through itemClick to sendItemRequest, which either buys
 * directly through ThirdPartyAPI or sends an order message to the server. The server's replies
 * return through handlers that Start registers with MsgHandler and OnDestroy removes. On YYB
 * platforms a balance query runs first, and the static yyb_canPay and account_yu_er fields carry
 * the balance across the query replies, the confirm boxes and a polling loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ItemType values are cast to this enum in itemClick and compared against it in Refresh; a type
/// other than 1 or 2 falls to the default branch on click and does nothing.
/// </summary>
enum ChargeShopItemType
{
	MOON_CUND = 2,
	SMAPLE = 1
}

public class ChargeUIHandle : MonoBehaviour
{
	/// <summary>
	/// Set by Create to the component it attaches; queryYYBYuerCircleStart runs its polling on this
	/// instance.
	/// </summary>
	public static ChargeUIHandle self;
	
	public dfControl RootPanel;// if RootPanel is null,create a new dfGUI root
	
	/// <summary>
	/// Read by Create before building anything; UpdateChargeFlag overwrites it from the server's
	/// charge_flag entry.
	/// </summary>
	public static bool IsOpen = true;
	
	public dfControl MainPanel;
	public dfControl ItemPanel;
	public dfControl ConfirmPanel;
	
	public dfLabel ConfirmHint;
	public dfSprite ConfirmStamp;

	public dfButton CloseBtn;
	dfControl scrollPanel;
	dfSprite progressBar;
	dfLabel progressLabel;
	dfControl progressLabel2;
	dfControl progressLabel3;
	dfControl vipBtn;
	dfSprite level1,level2;
	dfLabel NeedMoney;
	dfLabel NextVip;
	
	/// <summary>
	/// Static so Create can fill it before the component exists; Start parses it, and Close and
	/// gotoVip clear it so the next Create reads it again.
	/// </summary>
	static Dictionary<string,object> OrderConfig;
	/// <summary>
	/// Maps item id to its parsed entry; its iteration order decides the panel layout in
	/// InitItemPanel and Refresh.
	/// </summary>
	Dictionary<int,OrderItemProperty> _OrderConfigList;
	
	/// <summary>
	/// Maps item id to its buy button, kept so Refresh and OnDestroy can remove the click handlers.
	/// </summary>
	Dictionary<int, dfControl> itemControlList;
	
	
	Dictionary<string,object> vipConfig;
	/// <summary>
	/// Item id of the last clicked button; every send and pay path looks up the entry with it.
	/// </summary>
	int selectedItem;
	
	
	
	public static void UpdateChargeFlag()
	{
		Dictionary<string,object> charge_flag = GameData.ServiceData[7] as Dictionary<string,object>;
		IsOpen =  charge_flag["charge_flag"].ToBool();
			
	}
	
	/// <summary>
	/// While true, the next balance reply starts a purchase; while false, the reply is compared
	/// with account_yu_er to detect a completed top-up.
	/// </summary>
	public static bool yyb_canPay = true;
	public static double account_yu_er;
	public static int yyb_query_interval = 5;
	/// <summary>
	/// Counts polling queries; queryYYBYuerCircle gives up once it exceeds 2.
	/// </summary>
	public int queryTimer = 0;
	
	/// <summary>
	/// With a null RootPanel the panel goes under the last active dfGUIManager, otherwise under
	/// RootPanel; zOffset shifts only the local z. When the shop is closed or the config entry is
	/// not a dictionary, only a hint is shown and self stays unchanged.
	/// </summary>
	public static void Create(dfControl RootPanel = null,float zOffset = 0)
	{
		OrderConfig = GameData.ServiceData[2] as Dictionary<string,object>;
		
		if(IsOpen && OrderConfig != null){
			
			dfControl uiBase;
			if(RootPanel == null)
			{
				dfGUIManager lastManager = dfGUIManager.ActiveManagers.LastOrDefault();
				GameObject prefab = ResourceManager.Instance.LoadResource("UIPanel/ChargeUI/ChargePanel") as GameObject;
				uiBase = lastManager.AddPrefab(prefab);
				uiBase.SetRelativePosition(new Vector3(0, 0, 0));
			}else{
				uiBase = RootPanel.AddPrefabWithPosition("UIPanel/ChargeUI/ChargePanel",new Vector3(0, 0, 0));
			}
			
		
			self = uiBase.gameObject.AddComponent<ChargeUIHandle>();
			self.MainPanel = uiBase;
			self.RootPanel = RootPanel;
		
			uiBase.transform.localPosition += new Vector3(0,0,zOffset); // for vip ui
		
		
		}else{
			CommonUtil.DisplayHint( StrDict.GetStr("charge_no_tip") );
		}
	}
	
	
	/// <summary>
	/// Each key is parsed as the item id; two keys parsing to the same number make Add throw, and a
	/// missing field name throws at the indexer.
	/// </summary>
	void ParseOrderConfig(Dictionary<string,object> _OrderConfig)
	{
		_OrderConfigList = new Dictionary<int, OrderItemProperty>();
		foreach( var order in _OrderConfig)
		{
			var o = new OrderItemProperty();
			o.ItemId = order.Key.ToInt(); 
			Dictionary<string,object> item = order.Value.ToMsg();
			o.ItemName = item["item_name"].ToString();
			o.GoldCount = item["gold_count"].ToInt();
			o.PlusCount = item["plus_count"].ToInt();
			
			o.OrderMode = item["order_mode"].ToInt();
			o.FirstCharge  = item["first_charge"].ToInt();
			
			o.ItemPrice = item["item_price"].ToDouble();
			o.ProductId = item["product_id"].ToString();
			
			o.ItemType = item["item_type"].ToInt();
			
			_OrderConfigList.Add(o.ItemId,o);
		}
			
	}
	
	void InitItemPanel()
	{
		foreach(var order in _OrderConfigList)
		{
		if(order.Key==1)
			{
				dfControl ItemP = scrollPanel.AddPrefab("UIPanel/ChargeUI/ItemPanelMonthCard");
				ItemP.name = "ItemPanel1";
			}
			else
			{
			dfControl ItemP = scrollPanel.AddPrefab("UIPanel/ChargeUI/ItemPanel");
			ItemP.name = "ItemPanel"+order.Key.ToString();
			
			
			dfSprite spr_icon = ItemP.Find("Icon") as dfSprite;
			// Key 4 gets sprite gold3, and keys 10 and above all share gold9; key 1 always gets
			// the month card prefab, whatever its ItemType.
			if(order.Key>=10)
			{
				spr_icon.SpriteName = "gold9";
			}
			else
			{
				spr_icon.SpriteName = "gold"+(order.Key-1);
			}
			}
		}
	}
	
	/// <summary>
	/// Order matters: the config must be parsed before InitItemPanel spawns panels, and those
	/// panels must exist before Refresh finds them by name and binds their buttons. The balance
	/// handler is registered only on the two YYB platforms, matching OnDestroy.
	/// </summary>
	public void Start()
	{
		// get order config

		ParseOrderConfig(OrderConfig);
		vipBtn = MainPanel.Find("GotoVip");

		scrollPanel = MainPanel.Find("ScrollPanel");
		
		dfControl BarPanel = MainPanel.Find("BarPanel");
		NextVip = BarPanel.Find("NextVIP") as dfLabel;
		level1 = BarPanel.Find("VIPLevel1") as dfSprite;
		level2 = BarPanel.Find("VIPLevel2") as dfSprite;
		progressBar = BarPanel.Find("ProgressBar") as dfSprite;
		progressLabel = BarPanel.Find("ProgressLabel") as dfLabel;
		progressLabel2= BarPanel.Find("ProgressLabel2") as dfControl;
		progressLabel3= BarPanel.Find("ProgressLabel3") as dfControl;
		NeedMoney= BarPanel.Find("NeedMoney") as dfLabel;
		
		CloseBtn = MainPanel.Find("CloseButton") as dfButton;
		CloseBtn.Click += Close;
		vipBtn.Click += gotoVip;
		InitItemPanel();
		
		Refresh();
		
		switch(ThirdPartyAPI.platformFlag)
		{
		case Platform.YYB_ANDROID://应用宝
		case Platform.YYB_IOS://应用宝IOS
			MsgHandler.RegistRequestFun(eMsgRequestType.eRequestType_Sub_YYB_Balance,ReceiveYuErBack);
			break;
		default:
			break;
		}
		
		
		MsgHandler.RegistRequestFun(eMsgRequestType.eRequestType_Sub_Pre_Sebsapi_Order,ReceiveGSPreOrderBack);
		MsgHandler.RegistRequestFun(eMsgRequestType.eRequestType_Sub_Mix_Third_and_Order,ReceiveGSOrderBack);
	}
	
	/// <summary>
	/// itemControlList is set only inside Refresh, so this relies on Refresh having run during
	/// Start.
	/// </summary>
	public void OnDestroy()
	{
		CloseBtn.Click -= Close;
		
		foreach(var control in itemControlList)
		{
			control.Value.Click -= itemClick;
		}
		
		if(vipBtn != null){
			vipBtn.Click -= gotoVip;
		}
		
		switch(ThirdPartyAPI.platformFlag)
		{
		case Platform.YYB_ANDROID://应用宝
		case Platform.YYB_IOS://应用宝IOS
			MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestType_Sub_YYB_Balance,ReceiveYuErBack);
			break;
		default:
			break;
		}
		
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestType_Sub_Pre_Sebsapi_Order,ReceiveGSPreOrderBack);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestType_Sub_Mix_Third_and_Order,ReceiveGSOrderBack);
	}
	
	public  void Close(dfControl control = null, dfMouseEventArgs mouseEvent = null )
	{
		Destroy(this.gameObject);
		OrderConfig = null;
	}
	
	void sendItemRequest()
	{
		// EFUN and Google builds buy straight through the store by ProductId; Google first
		// re-checks the previous payment.
		if(ThirdPartyAPI.platformFlag == Platform.EFUN_ANDROID || ThirdPartyAPI.platformFlag == Platform.EFUN_IOS)
		{
			ThirdPartyAPI.Purchase(_OrderConfigList[selectedItem].ProductId);
		}
		else if(ThirdPartyAPI.platformFlag == Platform.GOOGLE_ANDROID)
		{
			GooglePlayPaymentHelper.Instance.VerifyLastPayment ();
			ThirdPartyAPI.Purchase(_OrderConfigList[selectedItem].ProductId);
		}
		else
		{
			WaitUIHandle.Start(WaitUIHandle.waitDataTimeCharge,"wait_server_tip_default");
			// Item 3 gives {item_id=3}; MY_GAME builds also append the role ID as CustomerId.
			string orderStr = "{item_id=" + _OrderConfigList[selectedItem].ItemId + "}";
			if(ThirdPartyAPI.platformFlag == Platform.MY_GAME_ANDROID)
			{
				orderStr = "{item_id=" + _OrderConfigList[selectedItem].ItemId +",CustomerId=" + GameData.roleProperty.ID + "}";
			}
			Dictionary<string,object>	msg = new Dictionary<string,object>()
			{
				{"order_event",eMsgOrderEventID.eMsgOrderEventID_CreateOrder},
				{"order_data",orderStr}
			}; 
			// On YYB the order message is not sent here; a balance query goes out instead, and the
			// purchase continues in ReceiveYuErBack.
			switch(ThirdPartyAPI.platformFlag)
			{
			case Platform.YYB_ANDROID://应用宝
			case Platform.YYB_IOS://应用宝IOS
				queryYYBYuer();
				break;
			default:
				Network.SendCommonMsg(eMsgEventID.eMsgEventID_Order,msg);
				break;
			}
			

		}
	}
	
	public void sendItemRequest_yyb()
	{
		if(yyb_canPay)
		{
			// If the balance covers the price, the item is paid from the balance through a server
			// order; otherwise the third-party top-up covers the difference.
			if(_OrderConfigList[selectedItem].ItemPrice<=account_yu_er)
			{
				MessageBoxUIHandle.ClickOK = sendYYBOrderForPay;
				MessageBoxUIHandle.ShowMessageBox(string.Format(StrDict.GetStr("yyb_pay_confirm"),account_yu_er),"tip_title");
			}
			else
			{
				MessageBoxUIHandle.ClickOK = sendYYBThirdAPIPay;
				MessageBoxUIHandle.ShowMessageBox(string.Format(StrDict.GetStr("yyb_thirdAPI_confirm"),account_yu_er),"tip_title");
			}
		}
		else
		{
			CommonUtil.DisplayHint( StrDict.GetStr("yyb_pay_error") );
		}
	}
	
	public void sendYYBOrderForPay()
	{
		WaitUIHandle.Start(WaitUIHandle.waitDataTimeCharge,"wait_server_tip_default");
		string orderStr = "{item_id=" + _OrderConfigList[selectedItem].ItemId + ",openid=\"" + ThirdPartyAPI.userInfo.userId + "\",access_token=\"" + ThirdPartyAPI.userInfo.token 
						+ "\",pay_token=\"" + ThirdPartyAPI.userInfo.yyb_pay_token + "\",pf=\"" + ThirdPartyAPI.userInfo.yyb_pf + "\",pf_key=\"" + ThirdPartyAPI.userInfo.yyb_pf_key +"\"}";
		Dictionary<string,object>	msg = new Dictionary<string,object>()
			{
			{"order_event",eMsgOrderEventID.eMsgOrderEventID_CreateOrder},
			{"order_data",orderStr}
		}; 

		Network.SendCommonMsg(eMsgEventID.eMsgEventID_Order,msg);
	}
	
	public void sendYYBThirdAPIPay()
	{
		Debug.Log("sendYYBThirdAPIPay");
		WaitUIHandle.Start(WaitUIHandle.waitDataTimeCharge,"wait_server_tip_default");
		// Cleared here so that balance replies arriving during the top-up count as polling
		// results, not as new purchases.
		yyb_canPay = false;
		// Example: price 30, balance 12 and yyb_rate 10 request a top-up of (30-12)*10 = 180.
		ThirdPartyAPI.Purchase(null,null,null,0,(_OrderConfigList[selectedItem].ItemPrice - account_yu_er)*ThirdPartyAPI.userInfo.yyb_rate,null,0,null,null);
	}
	
	public static void queryYYBYuer()
	{
		// item_id -1 together with the Special_Balance event makes this a balance query rather
		// than an order.
		string orderStr = "{item_id=-1,openid=\"" + ThirdPartyAPI.userInfo.userId + "\",access_token=\"" + ThirdPartyAPI.userInfo.token 
						+ "\",pay_token=\"" + ThirdPartyAPI.userInfo.yyb_pay_token + "\",pf=\"" + ThirdPartyAPI.userInfo.yyb_pf + "\",pf_key=\"" + ThirdPartyAPI.userInfo.yyb_pf_key +"\"}";
		Dictionary<string,object>	msg = new Dictionary<string,object>()
			{
			{"order_event",eMsgOrderEventID.eMsgOrderEventID_Special_Balance},
			{"order_data",orderStr}
		}; 
		Network.SendCommonMsg(eMsgEventID.eMsgEventID_Order,msg);
	}
	
	public static void queryYYBYuerCircleStart()
	{
		yyb_canPay = false;
		// With the default interval the wait UI lasts 20 seconds; the first query goes out after 3
		// seconds, then one every yyb_query_interval seconds.
		WaitUIHandle.Start(yyb_query_interval*4,"yyb_pay_error");
		self.InvokeRepeating("queryYYBYuerCircle",3,yyb_query_interval);//轮询
	}
	public void queryYYBYuerCircleStop()
	{
		yyb_canPay = true;
		CancelInvoke("queryYYBYuerCircle");
	}
	
	public void queryYYBYuerCircle()
	{
		// Queries go out while queryTimer is 0, 1 and 2; the fourth tick stops polling, resets the
		// counter and shows the hint.
		if(queryTimer > 2)
		{
			queryTimer = 0;
			queryYYBYuerCircleStop();
			WaitUIHandle.Stop();
			CommonUtil.DisplayHint("yyb_pay_unget");
			return;
		}
		
		string orderStr = "{item_id=-1,openid=\"" + ThirdPartyAPI.userInfo.userId + "\",access_token=\"" + ThirdPartyAPI.userInfo.token 
						+ "\",pay_token=\"" + ThirdPartyAPI.userInfo.yyb_pay_token + "\",pf=\"" + ThirdPartyAPI.userInfo.yyb_pf + "\",pf_key=\"" + ThirdPartyAPI.userInfo.yyb_pf_key +"\"}";
		Dictionary<string,object>	msg = new Dictionary<string,object>()
			{
			{"order_event",eMsgOrderEventID.eMsgOrderEventID_Special_Balance},
			{"order_data",orderStr}
		}; 
		Network.SendCommonMsg(eMsgEventID.eMsgEventID_Order,msg);
		queryTimer++;
	}
	
	void itemClick(dfControl control = null,dfMouseEventArgs mouseEvent = null)
	{
		
		// Tag holds the order key that Refresh assigned to this button.
		selectedItem = (int)control.Tag;
		
		switch((ChargeShopItemType)_OrderConfigList[selectedItem].ItemType)
		{
		case ChargeShopItemType.MOON_CUND://月卡类型
			// check moon card time and exec.
			
			long _curTime = TimeUtil.GetServerStandardTimeStamp();
			
			long monthCardLeftTime = GameData.roleProperty.MonthCardTime-TimeUtil.GetServerStandardTimeStamp();
			// Example: 45 days left is 3,888,000 seconds, giving 45 and refusing the purchase; an
			// expired card gives a negative count and goes on.
			int day = (int)((long)monthCardLeftTime/(long)(3600*24));
			
			if(day>=30)
			{
				CommonUtil.DisplayHint("monthcard_no_more_charge");
				return;
			}
				// A month card purchase needs confirmation; the box's OK button calls
				// sendItemRequest.
				MessageBoxUIHandle.ClickOK = sendItemRequest;
				MessageBoxUIHandle.ShowMessageBox("monthcard_confirm_tip","tip_title");
			
			break;
		case ChargeShopItemType.SMAPLE: //普通类型
			sendItemRequest();
			break;
		default: 
			break;
			
		}
	}
	

	void gotoVip(dfControl control = null,dfMouseEventArgs mouseEvent = null)
	{
		// Replaces this panel with the VIP UI under the same RootPanel.
		Destroy(this.gameObject);
		OrderConfig = null;
		VIPUI.Create(RootPanel);
	}
	Vector3 barNumPadPos;
	Vector3 barLabel2Pos;
	Vector3 barLabel3Pos;
	void refreshBarPanel()
	{

		vipConfig = GameData.ServiceData[1] as Dictionary<string,object>;
		// VIP levels are keyed by their number as a string, so with N entries the top level is
		// N-1.
		int maxVipLv = vipConfig.Count-1;
		int nextMargin;
		
		int VIPLv = GameData.roleProperty.VipLevel;
		
		// Level 14 shows sprite 1 in level1 and sprite 4 in level2.
		if(VIPLv<10)
		{
			level1.IsVisible = true;
			level2.IsVisible = false;
			level1.SpriteName = VIPLv.ToString();
		}else{
			level1.IsVisible = true; level2.IsVisible = true;
			level1.SpriteName = (VIPLv/10).ToString();
			level2.SpriteName = (VIPLv%10).ToString();
		}
		
		
		
		
		if(VIPLv<maxVipLv)
		{
			Dictionary<string,object> nextvipInfo = vipConfig[(VIPLv+1).ToString()] as Dictionary<string,object>;
			
			int next = Convert.ToInt32(nextvipInfo[3.ToString()]);
			int aharge = GameData.roleProperty.NextChargeGold;
			
			// Example: a threshold of 1000 with NextChargeGold 250 fills the bar to 0.75.
			progressBar.FillAmount = (float)(next-aharge)/(float)next;
			
			progressLabel.Text = StrDict.GetStr("vip_progress");
			progressLabel2.IsVisible = true;
			progressLabel3.IsVisible = true;
			
			NextVip.Text = CommonUtil.Strcat("VIP{0}",VIPLv+1);
			
			// The digit count of nextMargin positions the trailing label: 125 has 3 digits and
			// stays at x 565, while 12500 has 5 digits and moves to 591.
			nextMargin = aharge/2; int figure=0;
			NeedMoney.Text = nextMargin.ToString();
			while(nextMargin>0)
			{
				nextMargin/=10;
				figure++;
			}
			progressLabel3.SetRelativePositionX(565+13*(figure-3));
		}else{
			progressBar.FillAmount = 1;
			progressLabel.Text = "vip_max";
			
			progressLabel2.IsVisible = false;
			progressLabel3.IsVisible = false;
			NeedMoney.IsVisible = false;
			NextVip.IsVisible = false;
		}
		
		
	}
	
	public void Refresh()
	{
		refreshBarPanel();

		if(_OrderConfigList!=null )
		{
			
			// Panels are numbered from 1 with the month card first, then the other items in
			// dictionary order.
			int pannelId = 1;
			// Old handlers are removed before rebinding so that a refresh never makes one click
			// fire twice.
			if(itemControlList!=null){
				foreach(var control in itemControlList)
				{
					control.Value.Click -= itemClick;
				}
			}
			itemControlList = new Dictionary<int, dfControl>();
			
			// Only the first month card entry is bound; the break skips any later one.
			foreach(var order in _OrderConfigList)
			{
				if(order.Value.ItemType==(int)ChargeShopItemType.MOON_CUND)
				{
					OrderItemProperty o = order.Value as OrderItemProperty;
					
					// Panels are found by this running counter, while InitItemPanel names them by
					// key, so the two line up when keys run 1, 2, 3 in iteration order with the
					// month card at key 1.
					dfControl ItemP = MainPanel.Find(CommonUtil.Strcat("ItemPanel{0}",pannelId));
					dfButton ItemB = ItemP.Find("Button") as dfButton;
					dfSprite ItemS = ItemP.Find("Stamp") as dfSprite;
						
					ItemB.Tag = order.Key;
					
					ItemB.Click+= itemClick;
					
					ItemB.Text = CommonUtil.Strcat("{0}",o.ItemPrice);
					
					itemControlList.Add(o.ItemId,ItemB);
					
					pannelId ++;
					
					break;
				}
			}
			
			foreach(var order in _OrderConfigList)
			{
				if(order.Value.ItemType!=(int)ChargeShopItemType.MOON_CUND)
				{
					
					OrderItemProperty o = order.Value as OrderItemProperty;
					
					dfControl ItemP = MainPanel.Find(CommonUtil.Strcat("ItemPanel{0}",pannelId));
					dfButton ItemB = ItemP.Find("Button") as dfButton;
					dfSprite ItemS = ItemP.Find("Stamp") as dfSprite;
					dfControl ItemN = ItemP.Find("NumBack");
					dfLabel ItemNum = ItemP.Find("Num") as dfLabel;
					ItemNum.Text = o.GoldCount.ToString();
					dfLabel ItemN1 = ItemP.Find("Bonus") as dfLabel;
					if(o.PlusCount == 0)
					{
							ItemN1.IsVisible = false;
					}
					else
					{
						ItemN1.IsVisible = true;
						ItemN1.Text = string.Concat(StrDict.GetStr("charge_bonus_tip"),o.PlusCount.ToString());
					}
					
					ItemB.Tag = order.Key;
					
					ItemB.Click+= itemClick;
					
					ItemB.Text = CommonUtil.Strcat("{0}",o.ItemPrice);
					
					itemControlList.Add(o.ItemId,ItemB);
					
					// Bit key-1 of FirstCharge marks an item already bought once; for key 3 the
					// mask is 4, and a clear bit shows the first-charge stamp.
					if((GameData.roleProperty.FirstCharge & ((int)Math.Pow(2,order.Key-1)))==0)
					{
						ItemS.SpriteName = string.Concat("stamp",o.FirstCharge.ToString());
						ItemS.IsVisible = true;
					}else{
						ItemS.IsVisible = false;
					}
					
					pannelId ++;
					
				}
			}
			
		}
	}
	
	public void ReceiveGSPreOrderBack(Dictionary<string,object> msg)
	{
		WaitUIHandle.Stop();
		Print.P(msg);
		// Only a reply carrying order_id is handed to the store purchase.
		if(msg.ContainsKey("order_id"))
		{
			string realOrder = msg["order_id"].ToString();
			Debug.Log(realOrder);
			Debug.Log("ReceiveGSPreOrderBack");

			ThirdPartyAPI.Purchase(msg);
		}
		else
		{
			Debug.Log("No order id received");	
		}
		
	}
	
	public void ReceiveGSOrderBack(Dictionary<string,object> msg)
	{	
		WaitUIHandle.Stop();
		Debug.Log("ReceiveGSOrderBack");
		int responseType = msg["response_type"].ToInt();
		
		// Only these three response types count as success and refresh the bar, buttons and
		// stamps.
		if(responseType==eMsgReponseType.eMsgReponseType_OrderBack ||
			responseType==eMsgReponseType.eMsgReponseType_OrderMPMix ||
			responseType==eMsgReponseType.eMsgReponseType_OrderThirdGame)
		{
			Debug.Log("orderSuccess");
			
			Refresh();
		}
		
	}
	
	public void ReceiveYuErBack(Dictionary<string,object> msg)
	{
		Debug.Log("ReceiveYuErBack");
		Print.P(msg);
		int responseType = msg["response_type"].ToInt();
		if(responseType==eMsgReponseType.eMsgReponseType_YYB_Balance)
		{
			// Example: a raw balance of 120 with yyb_rate 10 gives 12.
			float balance = (msg["balance"].ToInt())/ThirdPartyAPI.userInfo.yyb_rate;
			if(yyb_canPay)
			{
				account_yu_er = balance;
				sendItemRequest_yyb();
			}
			else
			{
				// An unchanged balance means the top-up has not landed yet, so polling continues.
				if(balance == account_yu_er)
				{
					yyb_canPay = false;
				}
				else
				{
					// A changed balance ends polling; the item is then paid from the new balance,
					// or the top-up prompt is shown again.
					queryYYBYuerCircleStop();
					account_yu_er = balance;
					if(_OrderConfigList[selectedItem].ItemPrice<=account_yu_er)
					{
						sendYYBOrderForPay();
					}
					else
					{
						MessageBoxUIHandle.ClickOK = sendYYBThirdAPIPay;
						MessageBoxUIHandle.ShowMessageBox(string.Format(StrDict.GetStr("yyb_thirdAPI_confirm"),account_yu_er),"tip_title");
					}
				}
				
			}
			

		}
	}
}
