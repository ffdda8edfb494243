/*
 * Runs a search panel. Create instantiates the panel prefab under a root control and attaches this
 * component. Unity's Start then finds the controls, gives every search button its tier and count,
 * and registers two server reply handlers. A search click first checks the item stock and opens
 * the buy sub-panel when the stock is short; otherwise it shows a wait indicator and sends a
 * request. The reply handlers stop that indicator, and on response_type 0 they refresh the count
 * labels; a search reply also opens the prize display. Closing invokes the stored callback and
 * destroys the panel, and OnDestroy removes the subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft;

public class ZhuLuExplorerHandle : MonoBehaviour
{
    /// <summary>
    /// The callback is assigned right after AddComponent, before Unity runs Start. It must be
    /// non-null, because the close button invokes it.
    /// </summary>
    public static void Create(dfControl root, Callback cb)
    {
        GameObject obj = GameObject.Instantiate(ResourceManager.Instance.LoadResource("UIPanel/ZhuLuUI/search_panel")) as GameObject;
        obj.transform.parent = root.transform;
        ZhuLuExplorerHandle handle = obj.AddComponent<ZhuLuExplorerHandle>();
        handle.cb = cb;
    }
    public Callback cb;

    private void RefreshItemCount()
    {
        // Both labels show the same stock of item type 1090015, prefixed with x, so the main panel
        // and the buy sub-panel agree; each reply handler calls this after a success.
        int count = GameData.GetItemCountByType(1090015);
        transform.Find("info/value").GetComponent<dfLabel>().Text = "x" + count;

        transform.Find("BuyExplorerItem/panel/container/info/value").GetComponent<dfLabel>().Text = "x" + count;
    }

    private void OnExplorerResult(Dictionary<string, object> msg)
    {
        // The wait indicator is stopped before response_type is checked, so a failed reply also
        // clears it. Only code 0 refreshes the count and passes prize_table on to the prize
        // display.
        WaitUIHandle.Stop();
        if (MsgValueExtensions.ToInt(msg["response_type"]) == 0)
        {
            RefreshItemCount();
            TianJiang.CreateSearch(gameObject, msg["prize_table"] as Dictionary<string, object>, null, 2);
        }
    }

    private void OnBuyExplorerCountResult(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        if (MsgValueExtensions.ToInt(msg["response_type"]) == 0)
        {
            RefreshItemCount();
        }
    }

    /// <summary>
    /// Returns true when the stock covers NeedCount. Otherwise it opens the buy sub-panel and
    /// returns false, so the caller sends nothing. For example, with 4 items a 10-count button
    /// fails while a 1-count button passes.
    /// </summary>
    private bool CheckItemCount(int NeedCount)
    {
        int count = GameData.GetItemCountByType(1090015);
        if (count >= NeedCount)
        {
            return true;
        }

        int viplevel = GameData.roleProperty.VipLevel;
        Dictionary<string, object> serviceData = GameData.ServiceData[1] as Dictionary<string, object>;
        Dictionary<string, object> vipdata = serviceData[viplevel.ToString()] as Dictionary<string, object>;
        int money = System.Convert.ToInt32(vipdata[15.ToString()]);

        BuyExplorerItem.IsVisible = true;
        return false;
    }

    public dfControl BuyExplorerItem;
    /// <summary>
    /// The buy amount is the button's TabIndex, set to 1 or 10 in Start. The wait indicator started
    /// here is cleared when a result handler calls WaitUIHandle.Stop.
    /// </summary>
    private void OnClickBuyItemBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        WaitUIHandle.Start(20, "wait_server_tip_default");
        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg.Add("count", control.TabIndex);
        Network.SendCommonMsg((eMsgEventID)1692, msg);
    }

    /// <summary>
    /// Tag carries the tier string and TabIndex the count, both set in Start;
    /// MiddleExplorer/MultipleBtn sends type 2 with count 10. The stock check runs before the wait
    /// indicator starts, so a short stock never leaves the indicator spinning.
    /// </summary>
    private void OnClickExplorerBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (!CheckItemCount(control.TabIndex))
            return;

        WaitUIHandle.Start(20, "wait_server_tip_default");
        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg.Add("type", control.Tag);
        msg.Add("count", control.TabIndex);
        Network.SendCommonMsg((eMsgEventID)1691, msg);
    }

    /// <summary>
    /// The owner is notified through the callback while this component still exists, and only then
    /// is the panel destroyed.
    /// </summary>
    private void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        cb.Invoke();
        Destroy(gameObject);
    }

    /// <summary>
    /// Unsubscribes the click handlers and removes both reply handlers, so later server replies do
    /// not reach this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        transform.Find("close").GetComponent<dfControl>().Click -= OnClickCloseBtn;
        gameObject.FindCtl("LowExplorer/ExplorerBtn").Click -= OnClickExplorerBtn;
        gameObject.FindCtl("LowExplorer/MultipleBtn").Click -= OnClickExplorerBtn;
        gameObject.FindCtl("HighExplorer/ExplorerBtn").Click -= OnClickExplorerBtn;
        gameObject.FindCtl("HighExplorer/MultipleBtn").Click -= OnClickExplorerBtn;
        MsgHandler.UnRegistRequestFun((eMsgRequestType)109, OnExplorerResult);
		MsgHandler.UnRegistRequestFun((eMsgRequestType)111, OnBuyExplorerCountResult);
    }

    void Start()
    {
        // BuyExplorerItem is looked up first because CheckItemCount shows it after a search click
        // when the stock is short.
        BuyExplorerItem = gameObject.FindCtl("BuyExplorerItem");
        GetComponent<dfPanel>().RelativePosition = Vector3.zero;
        GetComponent<dfPanel>().ZOrder = 20;
        RefreshItemCount();

        transform.Find("close").GetComponent<dfControl>().Click += OnClickCloseBtn;
        // Each search button stores its tier in Tag (1, 2 or 3) and its count in TabIndex (1 for
        // the single button, 10 for the multiple button); OnClickExplorerBtn reads both back.
        gameObject.FindCtl("LowExplorer/ExplorerBtn").Tag = "1";
        gameObject.FindCtl("LowExplorer/ExplorerBtn").TabIndex = 1;
        gameObject.FindCtl("LowExplorer/ExplorerBtn").Click += OnClickExplorerBtn;

        gameObject.FindCtl("LowExplorer/MultipleBtn").Tag = "1";
        gameObject.FindCtl("LowExplorer/MultipleBtn").TabIndex = 10;
        gameObject.FindCtl("LowExplorer/MultipleBtn").Click += OnClickExplorerBtn;

        gameObject.FindCtl("MiddleExplorer/ExplorerBtn").Tag = "2";
        gameObject.FindCtl("MiddleExplorer/ExplorerBtn").TabIndex = 1;
        gameObject.FindCtl("MiddleExplorer/ExplorerBtn").Click += OnClickExplorerBtn;

        gameObject.FindCtl("MiddleExplorer/MultipleBtn").Tag = "2";
        gameObject.FindCtl("MiddleExplorer/MultipleBtn").TabIndex = 10;
        gameObject.FindCtl("MiddleExplorer/MultipleBtn").Click += OnClickExplorerBtn;

        gameObject.FindCtl("HighExplorer/ExplorerBtn").Tag = "3";
        gameObject.FindCtl("HighExplorer/ExplorerBtn").TabIndex = 1;
        gameObject.FindCtl("HighExplorer/ExplorerBtn").Click += OnClickExplorerBtn;

        gameObject.FindCtl("HighExplorer/MultipleBtn").Tag = "3";
        gameObject.FindCtl("HighExplorer/MultipleBtn").TabIndex = 10;
        gameObject.FindCtl("HighExplorer/MultipleBtn").Click += OnClickExplorerBtn;

        // Both close controls of the buy sub-panel only hide it; the main panel stays open.
        gameObject.FindCtl("BuyExplorerItem/close_2").Click += (control, args)=>
        {
            BuyExplorerItem.IsVisible = false;
        };
        gameObject.FindCtl("BuyExplorerItem/close").Click += (control, args) =>
        {
            BuyExplorerItem.IsVisible = false;
        };

        // The buy sub-panel and the price rows show the name and icon of the same item type that
        // RefreshItemCount and CheckItemCount count.
        string name = CommonUtil.GetObjectName(5, 1090015);
        gameObject.FindGo("BuyExplorerItem/panel/container/name").GetComponent<dfLabel>().Text = name;

        dfSprite sprite = gameObject.FindCtl("BuyExplorerItem/panel/container/icon") as dfSprite;
        CommonUtil.SetIcon(sprite, 5, 1090015);

        dfSprite sprite1 = gameObject.FindCtl("yewai_price/cangbaotu_icon") as dfSprite;
        CommonUtil.SetIcon(sprite1, 5, 1090015);
        dfSprite sprite2 = gameObject.FindCtl("gujii_price/cangbaotu_icon") as dfSprite;
        CommonUtil.SetIcon(sprite2, 5, 1090015);
        dfSprite sprite3 = gameObject.FindCtl("baowu_price/cangbaotu_icon") as dfSprite;
        CommonUtil.SetIcon(sprite3, 5, 1090015);

        dfSprite sprite4 = gameObject.FindCtl("info/cangbaotu_icon") as dfSprite;
        CommonUtil.SetIcon(sprite4, 5, 1090015);

        // The two buy buttons reuse TabIndex as the quantity that OnClickBuyItemBtn sends.
        gameObject.FindCtl("BuyExplorerItem/panel/container/buyten").TabIndex = 10;
        gameObject.FindCtl("BuyExplorerItem/panel/container/buyten").Click += OnClickBuyItemBtn;

        gameObject.FindCtl("BuyExplorerItem/panel/container/buyone").TabIndex = 1;
        gameObject.FindCtl("BuyExplorerItem/panel/container/buyone").Click += OnClickBuyItemBtn;

        // The reply handlers are registered last, after the controls they update have been set up.
        MsgHandler.RegistRequestFun((eMsgRequestType)109, OnExplorerResult);
        MsgHandler.RegistRequestFun((eMsgRequestType)111, OnBuyExplorerCountResult);
    }
}
