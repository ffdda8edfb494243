/*
 * Shows a shop panel for a timed trader whose stock and refresh costs come from the server. Create
 * registers ReceiveMsg and sends request 0. ReceiveMsg either shows an end hint or builds the
 * panel prefab, attaches this component and stores the reply in msgData; it unregisters itself in
 * both cases. Start wires the controls, runs a once-per-second countdown unless MysticalTraderFlag
 * is 1, and registers RefreshMsg, which takes every later reply (refresh is request 1, purchase is
 * request 2), replaces msgData and redraws through RefreshPanel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MysteriousBusinessmanUIHandle : MonoBehaviour
{
	/// <summary>
	/// Icons whose Click RefreshPanel bound to HeroIcon_Click, kept so UnBlindEvent can detach them
	/// before the next redraw; without that, handlers would stack on every refresh.
	/// </summary>
	public List<dfControl> BlindInfo = new List<dfControl>();

	/// <summary>
	/// Purchase buttons bound to ChargeBtn_Click, detached and cleared by UnBlindEvent for the same
	/// reason.
	/// </summary>
	public List<dfControl> BlindCharge = new List<dfControl>();

	private dfButton RefreshBtn;

	private dfLabel TotalReputaiton;

	private dfLabel countDown;

	/// <summary>
	/// Seconds left before the trader closes, seeded in Start and lowered by one on each CountTime
	/// tick.
	/// </summary>
	public static long CountDownTime;

	/// <summary>
	/// Parent for the panel prefab; the static ReceiveMsg has no instance, so Create stores the
	/// root here first.
	/// </summary>
	public static dfControl rootPanel;

	public static MysteriousBusinessmanUIHandle instance;

	public Dictionary<string, object> msgData;

	/// <summary>
	/// Base entry of the item last chosen for purchase, set in ChargeBtn_Click and read by
	/// RefreshMsg to show the prize when the purchase reply comes back.
	/// </summary>
	public Dictionary<string, object> ChargeItem;

	public static void Create(dfControl root)
	{
		WaitUIHandle.Start(20);
		rootPanel = root;
		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add("request", 0);
		request.Add("order", 0);
		Dictionary<string, object> msg = request;
		// The handler is registered before the send so it is already in place when the reply
		// arrives.
		MsgHandler.RegistRequestFun(eMsgRequestType.TAG_REQUEST_MYSTERIOUS_BUSINESSMAN, ReceiveMsg);
		Network.SendCommonMsg(eMsgEventID.EMSG_GET_MYSTERIOUS_BUSINESSMAN, msg);
	}

	public static void ReceiveMsg(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		Print.P(msg);
		Dictionary<string, object> plusData = msg["plus_data"] as Dictionary<string, object>;
		long end = plusData["left_time"].ToLong();
		// With the flag not equal to 1 and no time left, the trader is closed: only a hint is
		// shown and no panel is built. Flag 1 opens the panel whatever left_time holds.
		if (GameData.roleProperty.MysticalTraderFlag != 1 && end <= 0)
		{
			CommonUtil.DisplayHint("businessman_end");
			MsgHandler.UnRegistRequestFun(eMsgRequestType.TAG_REQUEST_MYSTERIOUS_BUSINESSMAN, ReceiveMsg);
			return;
		}
		dfControl panel = rootPanel.AddPrefabWithPosition("UIPanel/HuoDong/MysteriousBusinessMan/BusinessmanUIPanel", new Vector3(0f, 0f, 0f));
		instance = panel.AddComponent<MysteriousBusinessmanUIHandle>();
		instance.msgData = msg;
		// Dropping ReceiveMsg here leaves the tag to RefreshMsg, which Start registers through
		// InintPanel.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.TAG_REQUEST_MYSTERIOUS_BUSINESSMAN, ReceiveMsg);
	}

	private void Start()
	{
		RefreshBtn = base.gameObject.FindCtl("Back/RefreshBtn") as dfButton;
		TotalReputaiton = base.gameObject.FindCtl("Back/TotalReputaiton") as dfLabel;
		countDown = base.gameObject.FindCtl("Back/contdown") as dfLabel;
		RefreshBtn.Click += RefreshBtn_Click;
		// ReceiveMsg assigns msgData right after AddComponent, and Start runs later, so the reply
		// is already present.
		Dictionary<string, object> plusData = msgData["plus_data"] as Dictionary<string, object>;
		long leftTime = plusData["left_time"].ToLong();
		if (GameData.roleProperty.MysticalTraderFlag != 1)
		{
			countDown.Text = string.Format(StrDict.GetStr("businessman_countdown"), TimeUtil.CovertSecondsToCountdownStr(leftTime));
			CountDownTime = leftTime;
			// CountTime first runs after one second and then every second until it cancels itself.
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
		// RefreshMsg stays registered for the panel's lifetime; OnDestroy removes it.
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

	public void RefreshPanel()
	{
		Dictionary<string, object> plusData = msgData["plus_data"] as Dictionary<string, object>;
		Dictionary<string, object> refreshCosts = plusData["refresh_cost"] as Dictionary<string, object>;
		UnBlindEvent();
		int refreshCount = plusData["refresh_count"].ToInt();
		// refresh_cost is keyed "1", "2", … and refresh_count is the number already used. With
		// three costs and one refresh used, the button shows the cost under key "2"; once the
		// count reaches 3, the button is hidden.
		if (refreshCount >= refreshCosts.Count)
		{
			RefreshBtn.SetVisible(false);
		}
		else
		{
			RefreshBtn.SetVisible(true);
			RefreshBtn.Text = string.Format(StrDict.GetStr("businessman_refresh"), refreshCosts[(refreshCount + 1).ToString()]);
		}
		TotalReputaiton.Text = GameData.roleProperty.SpiritCoin.ToString();
		Dictionary<string, object> goodsList = plusData["goods_list"] as Dictionary<string, object>;
		// goods_list must hold keys "1" to "6", matching ChartePanel_1 to ChartePanel_6; a missing
		// key makes the dictionary indexer throw.
		for (int i = 1; i <= 6; i++)
		{
			Dictionary<string, object> goods = goodsList[i.ToString()] as Dictionary<string, object>;
			Dictionary<string, object> goodsBase = goods["base"] as Dictionary<string, object>;
			dfControl slot = base.gameObject.FindCtl("ContainPanel/ChartePanel_" + i);
			dfLabel nameLabel = slot.Find("Name") as dfLabel;
			nameLabel.Text = string.Format(StrDict.GetStr("businessman_name"), CommonUtil.GetObjectName(goodsBase["object_type"].ToInt(), goodsBase["attach_type"].ToInt()), goods["buy_chance"].ToInt());
			dfSprite heroIcon = slot.Find("HeroIcon") as dfSprite;
			CommonUtil.SetIcon(heroIcon, goodsBase["object_type"].ToInt(), goodsBase["attach_type"].ToInt());
			heroIcon.Click += HeroIcon_Click;
			// The icon carries only the base entry, which is all HeroIcon_Click reads.
			heroIcon.Tag = goodsBase;
			BlindInfo.Add(heroIcon);
			dfSprite fragmentSprite = heroIcon.Find("fragment") as dfSprite;
			// Object types 10 and 17 show the fragment overlay; every other type hides it.
			if (goodsBase["object_type"].ToInt() == 10 || goodsBase["object_type"].ToInt() == 17)
			{
				fragmentSprite.SetVisible(true);
			}
			else
			{
				fragmentSprite.SetVisible(false);
			}
			dfLabel countLabel = heroIcon.Find("num") as dfLabel;
			countLabel.Text = goodsBase["attach_count"].ToString();
			dfButton chargeBtn = slot.Find("ChargeBtn") as dfButton;
			chargeBtn.Click += ChargeBtn_Click;
			// The button carries the whole goods entry because ChargeBtn_Click needs order from it
			// as well as base.
			chargeBtn.Tag = goods;
			// With no buy chances left the button is grayed, and ChargeBtn_Click checks IsGray to
			// refuse the purchase.
			if (goods["buy_chance"].ToInt() <= 0)
			{
				chargeBtn.SetGray(true);
			}
			else
			{
				chargeBtn.SetGray(false);
			}
			dfLabel priceLabel = slot.Find("free") as dfLabel;
			priceLabel.Text = goodsBase["price"].ToString();
			BlindCharge.Add(chargeBtn);
			dfSprite coinSprite = slot.Find("reputation") as dfSprite;
			int coinType = goodsBase["coin_type"].ToInt();
			// coin_type 3 uses the "soul" sprite and 2 the "gold" sprite; any other value leaves
			// the sprite as the prefab set it. ChargeBtn_Click checks the same codes against
			// SpiritCoin and GoldCoin.
			if (coinType == 3)
			{
				coinSprite.SpriteName = "soul";
			}
			else if (coinType == 2)
			{
				coinSprite.SpriteName = "gold";
			}
		}
	}

	private void CountTime()
	{
		// Starting from 2, one tick shows the countdown for 1 second, and the next reaches 0,
		// shows the end text and cancels.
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

	private void RefreshMsg(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		Print.P(msg);
		// A non-zero response_type is ignored and the panel keeps its old data.
		int responseType = Convert.ToInt32(msg["response_type"]);
		if (responseType == 0)
		{
			msgData = msg;
			RefreshPanel();
			// Only purchase replies (request 2) show a prize; refresh replies only redraw the
			// panel.
			if (Convert.ToInt32(msg["request"]) == 2)
			{
				List<PrizeTable> prizes = new List<PrizeTable>();
				if (ChargeItem != null)
				{
					PrizeTable prizeTable = new PrizeTable();
					prizeTable.objectType = ChargeItem["object_type"].ToInt();
					prizeTable.attachType = ChargeItem["attach_type"].ToInt();
					prizeTable.attachCount = ChargeItem["attach_count"].ToInt();
					prizes.Add(prizeTable);
					CommonUtil.DisplayPrize(base.gameObject, prizes, "exchange_success");
				}
			}
		}
	}

	private void HeroIcon_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Dictionary<string, object> itemBase = control.Tag as Dictionary<string, object>;
		CommonUtil.ShowInfo(itemBase["object_type"].ToInt(), itemBase["attach_type"].ToInt());
	}

	private void ChargeBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if (control.IsGray)
		{
			CommonUtil.DisplayHint("businessman_tip2");
			return;
		}
		Dictionary<string, object> goods = control.Tag as Dictionary<string, object>;
		Dictionary<string, object> goodsBase = goods["base"] as Dictionary<string, object>;
		int coinType = goodsBase["coin_type"].ToInt();
		// Price is checked locally only for coin types 3 and 2; other types go straight to the
		// confirmation dialog.
		if (coinType == 3 && goodsBase["price"].ToInt() > GameData.roleProperty.SpiritCoin)
		{
			CommonUtil.DisplayHint("notenoughjianghun");
			return;
		}
		if (coinType == 2 && goodsBase["price"].ToInt() > GameData.roleProperty.GoldCoin)
		{
			CommonUtil.DisplayHint("notenoughgoldcoin");
			return;
		}
		// The confirmation dialog gets these details, with ExchangeGoods passed as its callback.
		ShopGoods shopGoods = new ShopGoods();
		shopGoods.attachCount = goodsBase["attach_count"].ToInt();
		shopGoods.shopType = "mysterious_businessman";
		shopGoods.buyCount = goodsBase["attach_count"].ToInt();
		shopGoods.priceType = goodsBase["coin_type"].ToInt();
		shopGoods.objectType = goodsBase["object_type"].ToInt();
		shopGoods.attachCount = goodsBase["attach_count"].ToInt();
		shopGoods.order = goods["order"].ToInt();
		shopGoods.attachType = goodsBase["attach_type"].ToInt();
		shopGoods.price = goodsBase["price"].ToInt();
		ExchangeTipsPanel.Create(base.gameObject, shopGoods, ExchangeGoods);
		// Each click overwrites ChargeItem, so the prize shown later is the last item clicked.
		ChargeItem = goodsBase;
	}

	private void ExchangeGoods(int order, int buyCount)
	{
		WaitUIHandle.Start(20);
		Dictionary<string, object> request = new Dictionary<string, object>();
		// Request 2 is a purchase, and order picks the goods entry it refers to.
		request.Add("request", 2);
		request.Add("order", order);
		Dictionary<string, object> msg = request;
		Network.SendCommonMsg(eMsgEventID.EMSG_GET_MYSTERIOUS_BUSINESSMAN, msg);
	}

	private void RefreshBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		Dictionary<string, object> request = new Dictionary<string, object>();
		// Request 1 asks the server for a new stock; RefreshMsg redraws when the reply comes back.
		request.Add("request", 1);
		request.Add("order", 0);
		Dictionary<string, object> msg = request;
		WaitUIHandle.Start(20);
		Network.SendCommonMsg(eMsgEventID.EMSG_GET_MYSTERIOUS_BUSINESSMAN, msg);
	}

	private void OnDestroy()
	{
		RefreshBtn.Click -= RefreshBtn_Click;
		// Unregistering stops replies from reaching a destroyed panel.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.TAG_REQUEST_MYSTERIOUS_BUSINESSMAN, RefreshMsg);
	}
}
