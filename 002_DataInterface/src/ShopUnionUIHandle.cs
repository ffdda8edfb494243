/*
 * Runs the shop hub panel, which has three entries: the token shop, the hero shop and the mystical
 * shop. Each entry opens only when GameData.PlayerLevel reaches its level constant; otherwise it
 * shows a level hint. Create builds the prefab and keeps weak references to the component and its
 * game object. Start then reads the tip labels, sets their visibility, wires the clicks, registers
 * the server callbacks that open the token shop and the mystery shop, and starts the tutorial
 * chain. The close button and OnDestroy both unregister those callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopUnionUIHandle : MonoBehaviour
{
    /// <summary>
    /// Minimum player levels for each shop entry.
    /// </summary>
    private const int TokenShopLevel = 13;
	private const int HeroShopLevel = 16;
	private const int MysticalShopLevel = 1;
	private const int MinLevel = 13;

    private dfLabel TokenShopTip;
    private dfLabel HeroShopTip;
    private dfLabel MysticalShopTip;
	private dfLabel TokenLevelTip;
	private dfLabel HeroLevelTip;
	private dfLabel MysticalLevelTip;

    private static bool showFlag = false;
    private static WeakReference _wrInstance;
    /// <summary>
    /// Picks where the mystical entry leads: true opens VipShopUIHandle directly, false sends a
    /// shop-data request to the server.
    /// </summary>
    public bool ShowVipShop = true;
    private static WeakReference _wrShopUnionUIGo = null;
    /// <summary>
    /// Null once the hub object is destroyed, because it is held only weakly.
    /// </summary>
    private static GameObject shopUnionUIGo { get { return _wrShopUnionUIGo.ToOrigin<GameObject>(null); } }
    public static ShopUnionUIHandle Instance
    {
        get
        {
            return _wrInstance.ToOrigin<ShopUnionUIHandle>(null);
        }
    }

    /// <summary>
    /// Does nothing if a hub panel already exists.
    /// </summary>
    public static void Create(GameObject root)
    {
        if (null != Instance)
        {
            return;
        }
        showFlag = true;
        dfControl r = root.GetComponent<dfControl>();
        dfControl control = r.AddPrefabConcentric("UIPanel/Shop/ShopUnionPanel");
        _wrInstance = new WeakReference(control.AddComponent<ShopUnionUIHandle>());
        _wrShopUnionUIGo = new WeakReference(control.gameObject);
    }
    void Start()
    {
        // The widgets are set up only when Create made the game object. The callbacks and tutorial
        // are registered either way.
        if (shopUnionUIGo != null)
        {
            dfControl control = shopUnionUIGo.GetComponent<dfControl>();
            TokenShopTip = control.Find("TokenShopTip").GetComponent<dfLabel>();
            HeroShopTip = control.Find("HeroShopTip").GetComponent<dfLabel>();
            MysticalShopTip = control.Find("MysticalShopTip").GetComponent<dfLabel>();
			TokenLevelTip = control.Find("TokenLevelTip").GetComponent<dfLabel>();
			HeroLevelTip = control.Find("HeroLevelTip").GetComponent<dfLabel>();
			MysticalLevelTip = control.Find("MysticalLevelTip").GetComponent<dfLabel>();
            UpdateUI();
            control.Find("TokenShopPanel").Click += TokenShopTipClickHandle;
            control.Find("HeroShopPanel").Click += HeroShopTipTipClickHandle;
            control.Find("MysticalShopPanel").Click += MysticalShopTipClickHandle;
            control.Find("CloseBtn").Click += CloseBtnClickHandle;
        }
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgRequestType_GetShop, RecvTokenShopData);
        MsgHandler.RegistEventFun(eMsgEventID.ID_S2C_ONE_MYSTICALSHOP_DATA, RecvMysticalShopData);
        // Tutorial callbacks referred to by index. Callback 0 clicks MysticalShopPanel itself and
        // then issues step 61. Callbacks 1 and 2 issue steps 62 and 63. Each step gets the same
        // array back, so later steps can chain.
        Tutorial.CallbackFunc[] cbList = new Tutorial.CallbackFunc[3];
        cbList[0] = delegate(int _attr)
        {
            shopUnionUIGo.GetComponent<dfControl>().Find("MysticalShopPanel").DoClick();
            Tutorial.GetInstance().ProcessExtra(777, 61, cbList, null, null);
        };
        cbList[1] = delegate(int _attr)
        { Tutorial.GetInstance().ProcessExtra(777, 62, cbList, null, null); };
        cbList[2] = delegate(int _attr)
        { Tutorial.GetInstance().ProcessExtra(777, 63, cbList, null, null); };
        Tutorial.GetInstance().ProcessExtra(777, 60, cbList, null, null);
    }
	/// <summary>
	/// With MysticalShopLevel at 1, players at level 1 or higher pass the level check in both
	/// branches.
	/// </summary>
	public void MysticalShopTipClickHandle(dfControl control, dfMouseEventArgs args)
	{
        if (ShowVipShop == true)
        {
            if (GameData.PlayerLevel < MysticalShopLevel)
            {
                ShowMinLevelHint(MysticalShopLevel);
            }
            else
            {
                VipShopUIHandle.Create(shopUnionUIGo, null);
            }
        }
        else
        {
            if (GameData.PlayerLevel < MysticalShopLevel)
            {
                ShowMinLevelHint(MysticalShopLevel);
            }
            else
            {
                Dictionary<string, object> data = new Dictionary<string, object>()
                {
                    {"flag", 1},
                };
                Network.SendCommonMsg(eMsgEventID.ID_C2S_REQUEST_YUANBO_SHOP_DATA, data);
                // Shows the wait indicator for up to 10 with the default server-wait text.
                WaitUIHandle.Start(10, "wait_server_tip_default");
            }
        }
	}
    protected void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgRequestType_GetShop, RecvTokenShopData);
        MsgHandler.UnRegistEventFun(eMsgEventID.ID_S2C_ONE_MYSTICALSHOP_DATA, RecvMysticalShopData);
        _wrShopUnionUIGo = null;
        showFlag = false;
        _wrInstance = null;
    }
    /// <summary>
    /// Reply to the token-shop request. It always stops the wait indicator and opens the token shop
    /// only on success.
    /// </summary>
    public void RecvTokenShopData(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        int types = Convert.ToInt32(msg["response_type"]);
        if (types == (int)RESPONE_TYPE.SUCCEED)//请求成功
        {
            TokenShopUIHandle.Create(shopUnionUIGo, msg);
        }

    }
    /// <summary>
    /// Any mystical-shop data event opens MysteriousShop under the hub. MysteriousShop.Create
    /// ignores the event if a shop is already open.
    /// </summary>
    public void RecvMysticalShopData(Dictionary<string, object> msg)
    {
        MysteriousShop.Create(shopUnionUIGo, msg);
    }
    /// <summary>
    /// Shows each lock tip with its required level when the player is below that shop's level. For
    /// example, at level 14 the token tip is hidden (14 ≥ 13) and the hero tip shows level 16.
    /// </summary>
    private void UpdateUI()
    {
		if (GameData.PlayerLevel >= TokenShopLevel)
		{
			TokenShopTip.IsVisible = false;
		}
		else
		{
			TokenShopTip.IsVisible = true;
			TokenLevelTip.Text = CommonUtil.Strcat(StrDict.GetStr("open_less_level"), TokenShopLevel);
		}
		if (GameData.PlayerLevel >= HeroShopLevel)
		{
			HeroShopTip.IsVisible = false;
		}
		else
		{
			HeroShopTip.IsVisible = true;
			HeroLevelTip.Text = CommonUtil.Strcat(StrDict.GetStr("open_less_level"), HeroShopLevel);
		}
        if (ShowVipShop == true)
        {
            if (GameData.PlayerLevel >= MysticalShopLevel)
            {
                MysticalShopTip.IsVisible = false;
            }
            else
            {
                MysticalShopTip.IsVisible = true;
                MysticalLevelTip.Text = CommonUtil.Strcat(StrDict.GetStr("open_less_level"), MysticalShopLevel);
            }
        }
        else
        {
            if (GameData.PlayerLevel >= MysticalShopLevel)
            {
                MysticalShopTip.IsVisible = false;
            }
            else
            {
                MysticalShopTip.IsVisible = true;
                MysticalLevelTip.Text = CommonUtil.Strcat(StrDict.GetStr("open_less_level"), MysticalShopLevel);
            }
        }

    }
    /// <summary>
    /// Detaches every click handler and network callback before destroying the hub object.
    /// </summary>
    public void CloseBtnClickHandle(dfControl control, dfMouseEventArgs args)
    {
        dfControl cachShopUnionUIGo = shopUnionUIGo.GetComponent<dfControl>();
        cachShopUnionUIGo.Find("TokenShopPanel").Click -= TokenShopTipClickHandle;
        cachShopUnionUIGo.Find("HeroShopPanel").Click -= HeroShopTipTipClickHandle;
        cachShopUnionUIGo.Find("MysticalShopPanel").Click -= MysticalShopTipClickHandle;
        cachShopUnionUIGo.Find("CloseBtn").Click -= CloseBtnClickHandle;
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgRequestType_GetShop, RecvTokenShopData);
        MsgHandler.UnRegistEventFun(eMsgEventID.ID_S2C_ONE_MYSTICALSHOP_DATA, RecvMysticalShopData);
        Destroy(shopUnionUIGo);
    }

    public void TokenShopTipClickHandle(dfControl control, dfMouseEventArgs args)
    {
        if (GameData.PlayerLevel < TokenShopLevel)
        {
            ShowMinLevelHint(TokenShopLevel);
        }
        else
        {
            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                {"flag", 1},
            };
            Network.SendCommonMsg(eMsgEventID.ID_C2S_REQUEST_SHOP_DATA, data);
            WaitUIHandle.Start(10, "wait_server_tip_default");
        }
    }

    public void HeroShopTipTipClickHandle(dfControl control, dfMouseEventArgs args)
    {
        if (GameData.PlayerLevel < HeroShopLevel)
        {
            ShowMinLevelHint(HeroShopLevel);
        }
        else
        {
            SpiritShopUIHandle.Create(shopUnionUIGo, null, false);
        }
    }

	/// <summary>
	/// Builds the hint from the string table, formats it with minLevel and shows it.
	/// </summary>
	private static void ShowMinLevelHint(int minLevel)
	{
		string hint = string.Format(StrDict.GetStr(StrDict.GetStr("activity_less_level")), minLevel);
		CommonUtil.DisplayHint(hint);
	}
}
