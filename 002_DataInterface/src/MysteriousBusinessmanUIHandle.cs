using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Travelling merchant screen. Opened through Create, which asks the server first and builds the
/// panel only once the reply arrives.
/// </summary>
public class MysteriousBusinessmanUIHandle : MonoBehaviour
{
	public List<dfControl> BlindInfo = new List<dfControl>();

	public List<dfControl> BlindCharge = new List<dfControl>();

	private dfButton RefreshBtn;

	private dfLabel TotalReputaiton;

	private dfLabel countDown;

	public static long CountDownTime;

	public static dfControl rootPanel;

	public static MysteriousBusinessmanUIHandle instance;

	public Dictionary<string, object> msgData;

	public Dictionary<string, object> ChargeItem;

	/// <summary>
	/// Sends request 0 (fetch the state) and registers ReceiveMsg only for this first reply. The
	/// wait overlay stays up until a reply comes back.
	/// </summary>
	public static void Create(dfControl root)
	{
		WaitUIHandle.Start(20);
		rootPanel = root;
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("request", 0);
		dictionary.Add("order", 0);
		Dictionary<string, object> msg = dictionary;
		MsgHandler.RegistRequestFun(eMsgRequestType.TAG_REQUEST_MYSTERIOUS_BUSINESSMAN, ReceiveMsg);
		Network.SendCommonMsg(eMsgEventID.EMSG_GET_MYSTERIOUS_BUSINESSMAN, msg);
	}

	public static void ReceiveMsg(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		Print.P(msg);
		Dictionary<string, object> dictionary = msg["plus_data"] as Dictionary<string, object>;
		long end = dictionary["left_time"].ToLong();
		// A positive MysticalTraderFlag value of 1 keeps the shop open even when left_time is zero
		// or negative. Without it, no panel is built and only a hint is shown.
		if (GameData.roleProperty.MysticalTraderFlag != 1 && end <= 0)
		{
			CommonUtil.DisplayHint("businessman_end");
			MsgHandler.UnRegistRequestFun(eMsgRequestType.TAG_REQUEST_MYSTERIOUS_BUSINESSMAN, ReceiveMsg);
			return;
		}
		dfControl dfControl2 = rootPanel.AddPrefabWithPosition("UIPanel/HuoDong/MysteriousBusinessMan/BusinessmanUIPanel", new Vector3(0f, 0f, 0f));
		instance = dfControl2.AddComponent<MysteriousBusinessmanUIHandle>();
		instance.msgData = msg;
		// This unregisters before Start runs, so InintPanel can register RefreshMsg for the same
		// tag without two handlers firing on one reply.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.TAG_REQUEST_MYSTERIOUS_BUSINESSMAN, ReceiveMsg);
	}

	/// <summary>
	/// msgData is set by ReceiveMsg right after AddComponent. Start runs later, so the data is
	/// already there when it is read here.
	/// </summary>
	private void Start()
	{
		RefreshBtn = base.gameObject.FindCtl("Back/RefreshBtn") as dfButton;
		TotalReputaiton = base.gameObject.FindCtl("Back/TotalReputaiton") as dfLabel;
		countDown = base.gameObject.FindCtl("Back/contdown") as dfLabel;
		RefreshBtn.Click += RefreshBtn_Click;
		Dictionary<string, object> dictionary = msgData["plus_data"] as Dictionary<string, object>;
		long num = dictionary["left_time"].ToLong();
		if (GameData.roleProperty.MysticalTraderFlag != 1)
		{
			countDown.Text = string.Format(StrDict.GetStr("businessman_countdown"), TimeUtil.CovertSecondsToCountdownStr(num));
			CountDownTime = num;
			// The countdown ticks once a second from the server's left_time. It is counted down on
			// the client and never resynced.
			InvokeRepeating("CountTime", 1f, 1f);
		}
		else
		{
			countDown.Text = "businessman_open";
		}
		InintPanel();
	}

	public void InintPanel()
	{
		MsgHandler.RegistRequestFun(eMsgRequestType.TAG_REQUEST_MYSTERIOUS_BUSINESSMAN, RefreshMsg);
		RefreshPanel();
	}

	public void UnBlindEvent()
	{
		foreach (dfControl blindInfo in BlindInfo)
		{
			blindInfo.Click -= HeroIcon_Click;
		}
		BlindInfo.Clear();
		foreach (dfControl blindCharge in BlindCharge)
		{
			blindCharge.Click -= ChargeBtn_Click;
		}
		BlindCharge.Clear();
	}

	/// <summary>
	/// Called on open and after every successful reply. It unbinds the old click handlers first, so
	/// rebuilding never stacks a second handler on the same six slots.
	/// </summary>
	public void RefreshPanel()
	{
		Dictionary<string, object> dictionary = msgData["plus_data"] as Dictionary<string, object>;
		Dictionary<string, object> dictionary2 = dictionary["refresh_cost"] as Dictionary<string, object>;
		UnBlindEvent();
		int num = dictionary["refresh_count"].ToInt();
		// refresh_cost is keyed "1".."N" by refresh number. With refresh_count 2 and three
		// entries, the button shows cost "3". Once all entries are used, the button is hidden.
		if (num >= dictionary2.Count)
		{
			RefreshBtn.SetVisible(false);
		}
		else
		{
			RefreshBtn.SetVisible(true);
			RefreshBtn.Text = string.Format(StrDict.GetStr("businessman_refresh"), dictionary2[(num + 1).ToString()]);
		}
		TotalReputaiton.Text = GameData.roleProperty.SpiritCoin.ToString();
		Dictionary<string, object> dictionary3 = dictionary["goods_list"] as Dictionary<string, object>;
		// The panel always has exactly six slots, so goods_list must contain keys "1" to "6".
		for (int i = 1; i <= 6; i++)
		{
			Dictionary<string, object> dictionary4 = dictionary3[i.ToString()] as Dictionary<string, object>;
			Dictionary<string, object> dictionary5 = dictionary4["base"] as Dictionary<string, object>;
			dfControl dfControl2 = base.gameObject.FindCtl("ContainPanel/ChartePanel_" + i);
			dfLabel dfLabel2 = dfControl2.Find("Name") as dfLabel;
			dfLabel2.Text = string.Format(StrDict.GetStr("businessman_name"), CommonUtil.GetObjectName(dictionary5["object_type"].ToInt(), dictionary5["attach_type"].ToInt()), dictionary4["buy_chance"].ToInt());
			dfSprite dfSprite2 = dfControl2.Find("HeroIcon") as dfSprite;
			CommonUtil.SetIcon(dfSprite2, dictionary5["object_type"].ToInt(), dictionary5["attach_type"].ToInt());
			dfSprite2.Click += HeroIcon_Click;
			// The icon carries the item's base data and the buy button carries the whole goods
			// entry. This is because purchase needs the goods entry's "order".
			dfSprite2.Tag = dictionary5;
			BlindInfo.Add(dfSprite2);
			dfSprite dfSprite3 = dfSprite2.Find("fragment") as dfSprite;
			// Object types 10 and 17 get the fragment overlay.
			if (dictionary5["object_type"].ToInt() == 10 || dictionary5["object_type"].ToInt() == 17)
			{
				dfSprite3.SetVisible(true);
			}
			else
			{
				dfSprite3.SetVisible(false);
			}
			dfLabel dfLabel3 = dfSprite2.Find("num") as dfLabel;
			dfLabel3.Text = dictionary5["attach_count"].ToString();
			dfButton dfButton2 = dfControl2.Find("ChargeBtn") as dfButton;
			dfButton2.Click += ChargeBtn_Click;
			dfButton2.Tag = dictionary4;
			// A gray button still receives clicks. ChargeBtn_Click checks IsGray and shows a hint
			// instead of buying.
			if (dictionary4["buy_chance"].ToInt() <= 0)
			{
				dfButton2.SetGray(true);
			}
			else
			{
				dfButton2.SetGray(false);
			}
			dfLabel dfLabel4 = dfControl2.Find("free") as dfLabel;
			dfLabel4.Text = dictionary5["price"].ToString();
			BlindCharge.Add(dfButton2);
			dfSprite dfSprite4 = dfControl2.Find("reputation") as dfSprite;
			int num2 = dictionary5["coin_type"].ToInt();
			// Coin type 3 is paid in SpiritCoin and coin type 2 in GoldCoin, matching the checks
			// in ChargeBtn_Click. Any other type leaves the sprite unchanged.
			if (num2 == 3)
			{
				dfSprite4.SpriteName = "soul";
			}
			else if (num2 == 2)
			{
				dfSprite4.SpriteName = "gold";
			}
		}
	}

	private void CountTime()
	{
		// Decrements the static counter before testing it. Starting from 1, the end state
		// therefore shows on the first tick.
		CountDownTime--;
		if (CountDownTime > 0)
		{
			if (GameData.roleProperty.MysticalTraderFlag != 1)
			{
				countDown.Text = string.Format(StrDict.GetStr("businessman_countdown"), TimeUtil.CovertSecondsToCountdownStr(CountDownTime));
			}
			else
			{
				countDown.Text = "businessman_open";
			}
		}
		else
		{
			if (GameData.roleProperty.MysticalTraderFlag != 1)
			{
				countDown.Text = "businessman_end";
			}
			else
			{
				countDown.Text = "businessman_open";
			}
			CancelInvoke("CountTime");
		}
	}

	/// <summary>
	/// Handles replies for both refresh (request 1) and purchase (request 2). Any non-zero
	/// response_type is ignored, and the old data stays on screen.
	/// </summary>
	private void RefreshMsg(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		Print.P(msg);
		int num = Convert.ToInt32(msg["response_type"]);
		if (num == 0)
		{
			msgData = msg;
			RefreshPanel();
			// The prize popup uses ChargeItem, which was set when the buy button was clicked, not
			// data from the reply.
			if (Convert.ToInt32(msg["request"]) == 2)
			{
				List<PrizeTable> list = new List<PrizeTable>();
				if (ChargeItem != null)
				{
					PrizeTable prizeTable = new PrizeTable();
					prizeTable.objectType = ChargeItem["object_type"].ToInt();
					prizeTable.attachType = ChargeItem["attach_type"].ToInt();
					prizeTable.attachCount = ChargeItem["attach_count"].ToInt();
					list.Add(prizeTable);
					CommonUtil.DisplayPrize(base.gameObject, list, "exchange_success");
				}
			}
		}
	}

	private void HeroIcon_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Dictionary<string, object> dictionary = control.Tag as Dictionary<string, object>;
		CommonUtil.ShowInfo(dictionary["object_type"].ToInt(), dictionary["attach_type"].ToInt());
	}

	private void ChargeBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if (control.IsGray)
		{
			CommonUtil.DisplayHint("businessman_tip2");
			return;
		}
		Dictionary<string, object> dictionary = control.Tag as Dictionary<string, object>;
		Dictionary<string, object> dictionary2 = dictionary["base"] as Dictionary<string, object>;
		int num = dictionary2["coin_type"].ToInt();
		// These are client-side balance checks for the two known coin types only. Other coin types
		// go straight to the confirm dialog.
		if (num == 3 && dictionary2["price"].ToInt() > GameData.roleProperty.SpiritCoin)
		{
			CommonUtil.DisplayHint("notenoughjianghun");
			return;
		}
		if (num == 2 && dictionary2["price"].ToInt() > GameData.roleProperty.GoldCoin)
		{
			CommonUtil.DisplayHint("notenoughgoldcoin");
			return;
		}
		ShopGoods shopGoods = new ShopGoods();
		shopGoods.attachCount = dictionary2["attach_count"].ToInt();
		shopGoods.shopType = "mysterious_businessman";
		shopGoods.buyCount = dictionary2["attach_count"].ToInt();
		shopGoods.priceType = dictionary2["coin_type"].ToInt();
		shopGoods.objectType = dictionary2["object_type"].ToInt();
		shopGoods.attachCount = dictionary2["attach_count"].ToInt();
		shopGoods.order = dictionary["order"].ToInt();
		shopGoods.attachType = dictionary2["attach_type"].ToInt();
		shopGoods.price = dictionary2["price"].ToInt();
		ExchangeTipsPanel.Create(base.gameObject, shopGoods, ExchangeGoods);
		ChargeItem = dictionary2;
	}

	/// <summary>
	/// buyCount is ignored. The request sends only the slot order.
	/// </summary>
	private void ExchangeGoods(int order, int buyCount)
	{
		WaitUIHandle.Start(20);
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("request", 2);
		dictionary.Add("order", order);
		Dictionary<string, object> msg = dictionary;
		Network.SendCommonMsg(eMsgEventID.EMSG_GET_MYSTERIOUS_BUSINESSMAN, msg);
	}

	private void RefreshBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("request", 1);
		dictionary.Add("order", 0);
		Dictionary<string, object> msg = dictionary;
		WaitUIHandle.Start(20);
		Network.SendCommonMsg(eMsgEventID.EMSG_GET_MYSTERIOUS_BUSINESSMAN, msg);
	}

	private void OnDestroy()
	{
		RefreshBtn.Click -= RefreshBtn_Click;
		MsgHandler.UnRegistRequestFun(eMsgRequestType.TAG_REQUEST_MYSTERIOUS_BUSINESSMAN, RefreshMsg);
	}
}
