/*
 * Implements ICommonProxy for the 001 screens by forwarding each call unchanged to one static
 * helper and keeping no state of its own. Only a few members add logic. RefreshNameSys and
 * RefreshFamilyHome check for null before refreshing panels that may not be open. The click
 * setters replace a single static handler. The two exchange boxes first build a one-unit ShopGoods
 * through Goods.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// ICommonProxy for the 001 screens, backed by CommonUtil, MessageBoxUIHandle, WaitUIHandle,
/// ViewController, GameData and the 002 panels.
/// </summary>
public class CommonProxy : ICommonProxy
{
	public void SetIcon(dfSprite sprite, int objectType, int typeID, bool noSuitEffect = false)
	{
		CommonUtil.SetIcon(sprite, objectType, typeID, noSuitEffect);
	}

	public string GetObjectName(int objectType, int typeID)
	{
		return CommonUtil.GetObjectName(objectType, typeID);
	}

	public string GetObjectDesc(int objectType, int typeID)
	{
		return CommonUtil.GetObjectDesc(objectType, typeID);
	}

	public ScopeType ExchangeScopetype(int damageScope)
	{
		return CommonUtil.ExchangeScopetype(damageScope);
	}

	public void DisplayTipString(int requestType, int responseType)
	{
		CommonUtil.DisplayTipString(requestType, responseType);
	}

	public void DisplayHint(string content, int r = 255, int g = 255, int b = 255)
	{
		CommonUtil.DisplayHint(content, r, g, b);
	}

	public dfButton HotDotTip(dfControl root, Vector2 v2, int number = 1, bool isNumber = false)
	{
		return CommonUtil.HotDotTip(root, v2, number, isNumber);
	}

	public string GetTipString(int requestType, int responseType)
	{
		return CommonUtil.GetTipString(requestType, responseType);
	}

	public void ShowInfo(int objectType, int typeID)
	{
		CommonUtil.ShowInfo(objectType, typeID);
	}

	public string StringToMD5(string inputString)
	{
		return CommonUtil.StringToMD5(inputString);
	}

	public dfControl GetDfControl(string resourcePath)
	{
		return CommonUtil.GetDfControl(resourcePath);
	}

	public void DisplayPrize(GameObject parent, List<PrizeTable> list, string title)
	{
		CommonUtil.DisplayPrize(parent, list, title);
	}

	public void DisplayPrizeWithWebData(GameObject parent, Dictionary<string, object> attachList, string title)
	{
		CommonUtil.DisplayPrizeWithWebData(parent, attachList, title);
	}

	public void ShowSpriteNumber(string preFixStr, int showNumber, params dfSprite[] spriteArrary)
	{
		CommonUtil.ShowSpriteNumber(preFixStr, showNumber, spriteArrary);
	}

	public void ShowVipNumber(int showNumber, dfSprite spriteTens, dfSprite spriteSingle)
	{
		CommonUtil.ShowVipNumber(showNumber, spriteTens, spriteSingle);
	}

	public string Strcat(string strFormat, object arg0)
	{
		return CommonUtil.Strcat(strFormat, arg0);
	}

	public string Strcat(string strFormat, params object[] args)
	{
		return CommonUtil.Strcat(strFormat, args);
	}

	public void SendQueryLineupMsg(object roleID)
	{
		CommonUtil.SendQueryLineupMsg(roleID);
	}

	public DateTime timeStampToDateTime(string timeStamp)
	{
		return CommonUtil.timeStampToDateTime(timeStamp);
	}

	public GameObject CreateView(string name)
	{
		// The second argument to ViewController.CreateView is always null here.
		return ViewController.CreateView(name, null);
	}

	public void DestroyView()
	{
		ViewController.DestroyView();
	}

	/// <summary>
	/// Default values on an implementing method apply only when it is called through a CommonProxy
	/// reference. Calls made through ICommonProxy use the interface's own defaults.
	/// </summary>
	public dfControl ShowMessageBox(string showText, string showTitle = "tip_title", string okName = "", string cancelName = "", int UIStyle = 1, int contentStyle = 1, int costGold = 0, string plusTip = "", int typeID = 0)
	{
		return MessageBoxUIHandle.ShowMessageBox(showText, showTitle, okName, cancelName, UIStyle, contentStyle, costGold, plusTip, typeID);
	}

	public void SetClickOK(MessageClickHandler h)
	{
		// Assigns rather than adds, so only the last handler set for the OK button is kept.
		// SetClickCancel works the same way.
		MessageBoxUIHandle.ClickOK = h;
	}

	public void SetClickCancel(MessageClickHandler h)
	{
		MessageBoxUIHandle.ClickCancel = h;
	}

	public void ShowChargeTip()
	{
		MessageBoxUIHandle.ShowChargeTip();
	}

	public void WaitStart(int waitSecond = 20, string tipKey = "wait_server_tip_default")
	{
		// Forwards the wait seconds and tip key as given. If the caller omits them, the defaults
		// come from whichever type the call was made through.
		WaitUIHandle.Start(waitSecond, tipKey);
	}

	public void WaitStop(bool IsOverTime = false)
	{
		WaitUIHandle.Stop(IsOverTime);
	}

	public void CreateMainFrameUI(GameObject root, int type)
	{
		MainFrameUIHandle.Create(root, type);
	}

	public void RefreshNameSys()
	{
		// If the name panel is not open, the refresh is skipped without error.
		if (NameSysUIHandle.instance != null)
			NameSysUIHandle.instance.RefreshNameSys();
	}

	public void EventInformerForceRefresh()
	{
		EventInformer.ForceRefresh();
	}

	public void PrintMsg(Dictionary<string, object> msg)
	{
		// Forwards the message to Print.P unchanged.
		Print.P(msg);
	}

	public Dictionary<int, object> GetServiceData()
	{
		return GameData.ServiceData;
	}

	public RoleProperty GetRoleProperty()
	{
		return GameData.roleProperty;
	}

	public int GetVipCount(int vipLevel, VipProperty vipProperty)
	{
		return GameData.GetVipCount(vipLevel, vipProperty);
	}

	public List<ItemProperty> GetItemListOrder()
	{
		return GameData.itemListOrder;
	}

	public void ShowActivityRule(GameObject parent, string showTitle, string showContent)
	{
		ActivityRuleUIHandle.Create(parent, showTitle, showContent);
	}

	public void RefreshFamilyHome()
	{
		// The family home tip refreshes only when that screen is open; otherwise nothing happens.
		if (FamilyHomeUI.Instance != null)
			FamilyHomeUI.Instance.RefreshTip();
	}

	public void OneBoxPreviewUIHandleCreate(dfControl rootPanel, dfControl scp, JObject prize)
	{
		OneBoxPreviewUIHandle.Create(rootPanel, scp, prize);
	}

	public void TianJiangCreate(Dictionary<string, object> Msg, int type)
	{
		// Forwards to TianJiang.CreateHunt with the message and type unchanged.
		TianJiang.CreateHunt(Msg, type);
	}

	public void ActivityRuleUIHandleCreate(string showTitle, string showContent)
	{
		// Unlike ShowActivityRule, this opens the rule panel without a parent object.
		ActivityRuleUIHandle.CreateNotParent(showTitle, showContent);
	}

	public void HuoDongHot()
	{
		HuoDongListUI._HotDot();
	}

	public void ShowChargeUI()
	{
		MessageBoxUIHandle.OpenCharge();
	}

	public void CreateExchangePatchBox(GameObject parent, string shopType, int priceType, int price, int limitCount, int objectType, int attachType, int attachCount, ShopSureCallback callback)
	{
		// The caller's limitCount becomes the goods limit, and the callback is passed straight to
		// the patch panel.
		ExchangePatchPanel.Create(parent, Goods(shopType, priceType, price, limitCount, objectType, attachType, attachCount), callback);
	}

	public void CreateExchangeTipsBox(GameObject parent, string shopType, int priceType, int price, int objectType, int attachType, int attachCount, CommonShopSureCallback callback, object commonGoods = null)
	{
		// The tips box always gets a limit of 0 and a null third argument, and commonGoods is
		// passed through unchanged.
		ExchangeTipsPanel.Create(parent, Goods(shopType, priceType, price, 0, objectType, attachType, attachCount), null, callback, commonGoods);
	}

	public void CreateVipUpTipsBox(eShopType shopType, GameObject parent, string chanceName, int todayHasBuy = 0, int nextBuyLimit = 0, ShopSureCallback callback = null)
	{
		// Only the chance name and the two buy counts are set on the item; its other fields keep
		// their defaults.
		BuyTipsItem item = new BuyTipsItem();
		item.chanceName = chanceName;
		item.todayHasBuy = todayHasBuy;
		item.nextBuyLimit = nextBuyLimit;
		VipUpTipsPanel.Create(shopType, parent, item, callback);
	}

	// One unit of the goods, as the shop panels build it before opening the exchange boxes.
	private static ShopGoods Goods(string shopType, int priceType, int price, int limit, int objectType, int attachType, int attachCount)
	{
		// buyCount is always 1, so both exchange boxes open with a single unit.
		ShopGoods goods = new ShopGoods();
		goods.shopType = shopType;
		goods.priceType = priceType;
		goods.price = price;
		goods.limit = limit;
		goods.objectType = objectType;
		goods.attachType = attachType;
		goods.attachCount = attachCount;
		goods.buyCount = 1;
		return goods;
	}
}
