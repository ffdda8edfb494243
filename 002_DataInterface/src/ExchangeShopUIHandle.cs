//----------------------------------------
// 积分商店界面
//----------------------------------------

using System;
using System.Collections.Generic;
using DataInterface;
using UnityEngine;

/// <summary>
/// Shows the exploit shop panel and drives its server round trips. The public Create checks the
/// player level, keeps the root object and close callback, and calls SendMsg. SendMsg starts the
/// wait indicator, registers EventReceiver and RequestReceiver for the reply, and sends the
/// request. When the show-shop event comes back, EventReceiver builds the panel on first use and
/// passes the message to UpdateUI, which stores the refresh counters and lays the goods out in rows
/// of three. Refresh and buy requests follow the same path and read Instance, so they need the
/// panel alive; OnDestroy clears the shared statics.
/// </summary>
public class ExploitShopUIHandle : MonoBehaviour
{
    /// <summary>
    /// Tags stored on the clickable controls in Awake, so CtlClickHandler can tell them apart.
    /// </summary>
    enum eCtlTags
    {
        Close,          // 关闭
        RefreshGold,    // 刷新按钮（金钱）
    }

    private const int _StartAddRowCount = 100;    // 添加式滚动条
    /// <summary>
    /// Goods per scroll row; BuildGoodsData splits the sorted list into rows of this size.
    /// </summary>
    private const int _CountPerRow = 3;            // 每行数量

    private dfRichTextLabel _rtlTip;                // 小贴士
    private dfControl _ctlRefreshGold;

    private dfLabel _lblExploit;
    private dfLabel _lblRefreshCount;
    private dfLabel _lblRefreshDesc;
    private dfScrollPanel _scpGoods;

    /// <summary>
    /// The goods the last buy request was for. RecordBuyingGoods sets it before sending, so
    /// RequestReceiver can show what was bought.
    /// </summary>
    private ShopGoods _buyingGoods;

    /// <summary>
    /// Refreshes bought so far, taken from buy_token. Both the next refresh cost and the
    /// refresh_order sent to the server are one past this count.
    /// </summary>
    private int _boughtTokenCount;
    private int _refreshFreeCount;
    /// <summary>
    /// Set from refresh_time; the gold refresh button is shown only while this value is above zero.
    /// </summary>
    private int _nextAutoRefreshTime;
    private bool _isAutoRefreshAtNextDay;

    /// <summary>
    /// Goods grouped into rows and rebuilt by BuildGoodsData on each shop message; index i feeds
    /// row widget i.
    /// </summary>
    private List<List<ShopGoods>> _goodsData = new List<List<ShopGoods>>();
    private List<SpiritGoodsScrollItemUIHandle> _goodsRows = new List<SpiritGoodsScrollItemUIHandle>();
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    /// <summary>
    /// Weak references to the host object and the live panel, read through RootGo and Instance and
    /// cleared in OnDestroy.
    /// </summary>
    static WeakReference _wrRootGo;
    static WeakReference _wrInstance;

    /// <summary>
    /// Run by Clear when the panel closes; set by the public Create.
    /// </summary>
    static Action _callback = null;
    static bool _showFlag = false;

    /// <summary>
    /// Binds controls by their path inside the prefab. Each clickable control is tagged with its
    /// enum value, hooked to CtlClickHandler and kept in _clickCtls, so OnDestroy can unhook it.
    /// </summary>
    void Awake()
    {
        // 绑定控件
        var dicClickCtls = new Dictionary<eCtlTags, string>
        {
            { eCtlTags.Close, "CloseBtn" },
            { eCtlTags.RefreshGold, "RefreshTypePanel/RTIcon" },
        };

        var rootGo = gameObject;
        foreach (var pair in dicClickCtls)
        {
            var ctl = rootGo.FindCtl(pair.Value);
            ctl.Tag = pair.Key;
            ctl.Click += CtlClickHandler;
            _clickCtls.Add(pair.Key, ctl);
        }
        _ctlRefreshGold = _clickCtls[eCtlTags.RefreshGold];

        _rtlTip = rootGo.FindCtl("ShopTip/TipContent") as dfRichTextLabel;
        _lblExploit = rootGo.FindCtl("CurrentGhostPanel/CTCount") as dfLabel;
        _lblRefreshCount = rootGo.FindCtl("RefreshTypePanel/RTCount") as dfLabel;
        _lblRefreshDesc = rootGo.FindCtl("RefreshTypePanel/RTDesc") as dfLabel;
        _scpGoods = rootGo.FindCtl("ScrollPanel") as dfScrollPanel;

        _rtlTip.SetText(StrDict.GetStr("exploitshopsuoming"));
    }

    //-------------------------------------
    // 控件单击函数
    //-------------------------------------
    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        // Tag was set to the enum value in Awake, so this unboxing cast recovers it.
        var tag = (eCtlTags)ctl.Tag;
        switch (tag)
        {
            case eCtlTags.Close:    // 关闭
                {
                    Clear();
                }
                break;
            case eCtlTags.RefreshGold:  // 金刷新
                {
                    // Looks up the entry for the player's VIP level in service data 1 and
                    // subtracts the refreshes already bought from the value under key "23".
                    // Example: with 5 and 2 bought, 3 remain, so the tip shows GetRefreshCost(3)
                    // and confirming calls RefreshCallback. At 0 or below, the VIP upgrade panel
                    // opens instead.
                    var vipMsg = GameData.ServiceData[1].ToMsg();
                    var vipInfo = vipMsg[GameData.roleProperty.VipLevel.ToString()].ToMsg();
                    int iVipTime = vipInfo["23"].ToInt();
                    var hasFreeTime = iVipTime - _boughtTokenCount;
                    var tipItem = new BuyTipsItem();
                    tipItem.todayHasBuy = _boughtTokenCount;
                    tipItem.chanceName = StrDict.GetStr("shop_buy_tip_31");
                    if (hasFreeTime > 0)
                    {
                        tipItem.price = JShopExploit.GetRefreshCost(_boughtTokenCount + 1);
                        BuyTipsPanel.Create(this.gameObject, tipItem, RefreshCallback);
                    }
                    else
                    {
                        VipUpTipsPanel.Create(eShopType.eExploitShop, this.gameObject, tipItem);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Drops the statics so Instance and RootGo read as gone, and unhooks the message and click
    /// handlers this panel registered.
    /// </summary>
    void OnDestroy()
    {
        _callback = null;
        _wrRootGo = null;
        _wrInstance = null;

        MsgHandler.UnRegistEventFun(eMsgEventID.eAskShowShop, EventReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestShowShop, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestRefresh, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestBuyGoods, RequestReceiver);

        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    /// <summary>
    /// Runs the caller's close callback before destroying the panel, which in turn leads to
    /// OnDestroy.
    /// </summary>
    public void Clear()
    {
        if (_callback != null)
        {
            _callback();
        }

        this.gameObject.Destroy(false);
    }

    /// <summary>
    /// Finds the first goods with the given type id across all rows; if none matches, _buyingGoods
    /// keeps its previous value.
    /// </summary>
    void RecordBuyingGoods(int goodsTypeId)
    {
        foreach (var rowData in _goodsData)
        {
            foreach (var goods in rowData)
            {
                if (goods.typeID == goodsTypeId)
                {
                    _buyingGoods = goods;

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Orders goods by ascending type id for InsertSort.
    /// </summary>
    int CompareGoods(ShopGoods lhs, ShopGoods rhs)
    {
        return lhs.typeID - rhs.typeID;
    }

    /// <summary>
    /// Reads goods_list, whose entries are keyed "1" to "n", where n is the entry count. It fills
    /// each ShopGoods from the message and the JShopExploit table, sorts by type id, then splits
    /// the list into rows.
    /// </summary>
    List<List<ShopGoods>> BuildGoodsData(Dictionary<string, object> msg)
    {
        var goodsListMsg = msg["goods_list"].ToMsg();
        int goodsCount = goodsListMsg.Count;
        var goodsData = new List<ShopGoods>();

        int index = 1;
        for (int i = 0; i < goodsCount; ++i)
        {
            var goodsMsg = goodsListMsg[(index++).ToString()].ToMsg();
            var goods = new ShopGoods();
            goodsData.Add(goods);

            goods.shopType = "exploit_shop";
            int order = goodsMsg["order"].ToInt();
            int typeId = goodsMsg["type_id"].ToInt();
            bool soldOut = goodsMsg["sold_out"].ToBool();
            goods.order = order;
            goods.typeID = typeId;
            goods.soldOut = soldOut;
            goods.attachCount = JShopExploit.GetData(typeId, DataInterface.eShopGoodsProperties.AttachCount);
            goods.price = JShopExploit.GetData(typeId, DataInterface.eShopGoodsProperties.Price);
            goods.priceType = JShopExploit.GetData(typeId, DataInterface.eShopGoodsProperties.CoinType);
            goods.objectType = JShopExploit.GetData(typeId, DataInterface.eShopGoodsProperties.ObjectType);
            goods.attachType = JShopExploit.GetData(typeId, DataInterface.eShopGoodsProperties.AttachType);
            goods.limit = JShopExploit.GetData(typeId, DataInterface.eShopGoodsProperties.OpenLevel);
        }

        goodsData.InsertSort(CompareGoods);

        // 划分
        _goodsData.Clear();
        // The ceiling keeps a partly filled last row. Example: 7 goods gives ceil(7/3) = 3 rows
        // holding 3, 3 and 1; 0 goods gives no rows.
        int rowCount = (int)Math.Ceiling((double)goodsCount / _CountPerRow);      // 需要几行
        int goodsIndex = 0;
        for (int row = 0; row < rowCount; ++row)
        {
            var rowGoods = new List<ShopGoods>();
            _goodsData.Add(rowGoods);

            for (int i = 0; i < _CountPerRow && goodsIndex < goodsCount; ++i, ++goodsIndex)
            {
                rowGoods.Add(goodsData[goodsIndex]);
            }
        }

        // Relies on UpdateUI having stored refresh_time before this call.
        _ctlRefreshGold.SetVisible(_nextAutoRefreshTime > 0);

        return _goodsData;
    }

    void RefreshGoods(Dictionary<string, object> msg)
    {
        BuildGoodsData(msg);
        // Row widgets are created once, one per row of the first message; later messages reuse
        // them and refill row i from _goodsData[i].
        if (_goodsRows.Count == 0)                  // 创建界面
        {
            for (int i = 0; i < _goodsData.Count; ++i)
            {
                _goodsRows.Add(SpiritGoodsScrollItemUIHandle.Create(eShopType.eExploitShop, _scpGoods));
            }
        }

        for (int i = 0; i < _goodsRows.Count; ++i)
        {
            _goodsRows[i].UpdateUI(_goodsData[i]);
        }
    }

    /// <summary>
    /// Always refreshes the exploit label from role property 6; counters and goods change only when
    /// a message is given.
    /// </summary>
    public void UpdateUI(Dictionary<string, object> msg = null)
    {
        int exploit = GameData.GetRoleProperty(6);
        _lblExploit.SetText(exploit);

        if (msg != null)
        {
            // Counters are stored before RefreshGoods because BuildGoodsData reads
            // _nextAutoRefreshTime.
            _boughtTokenCount = msg["buy_token"].ToInt();
            _refreshFreeCount = msg["free_refresh"].ToInt();
            _nextAutoRefreshTime = msg["refresh_time"].ToInt();
            _isAutoRefreshAtNextDay = msg["next_day"].ToBool();
        }

        if (msg != null)
        {
            RefreshGoods(msg);
        }
    }

    /// <summary>
    /// Adds the shop prefab to the root's control, offset by (10, 20). AddComponent runs Awake on
    /// an active object, so the controls are bound before EventReceiver calls UpdateUI.
    /// </summary>
    static void Create(GameObject rootGo, Dictionary<string, object> msg)
    {
        var dfRoot = rootGo.GetdfControl();
        var dfSelf = dfRoot.AddPrefabConcentric("UIPanel/Shop/ExploitShop");
        dfSelf.RelativePosition += new Vector3(10, 20, 0);
        _wrInstance = new WeakReference(dfSelf.AddComponent<ExploitShopUIHandle>());
    }

    /// <summary>
    /// Handlers are one-shot: each reply unregisters this receiver, and SendMsg registers it again
    /// for every request.
    /// </summary>
    static void EventReceiver(Dictionary<string, object> msg)
    {
        var eventId = (eMsgEventID)(int)msg["event_id"];
        MsgHandler.UnRegistEventFun(eventId, EventReceiver);

        switch (eventId)
        {
            case eMsgEventID.eAskShowShop:
                {
                    // The first show reply creates the panel. Later refresh and buy replies, which
                    // also return as the show-shop event, update the existing panel.
                    if (Instance == null)
                    {
                        Create(RootGo, msg);
                    }

                    Instance.UpdateUI(msg);
                }
                break;

            case eMsgEventID.eAskBuyGoods:
            case eMsgEventID.eAskExploitShopRefresh:
                break;
        }

        // During a buy, stopping the wait indicator is left to RequestReceiver.
        if (!_buyFlag)
        {
            WaitUIHandle.Stop();
        }
    }

    /// <summary>
    /// True while the pending request is a buy; set in SendMsg.
    /// </summary>
    static bool _buyFlag = false;

    /// <summary>
    /// Unregisters itself the same way as EventReceiver; on a successful buy it shows the recorded
    /// goods as a prize.
    /// </summary>
    static void RequestReceiver(Dictionary<string, object> msg)
    {
        var reqType = (eMsgRequestType)msg["request_type"].ToInt();
        MsgHandler.UnRegistRequestFun(reqType, RequestReceiver);

        var respType = (eMsgResponseType)msg["response_type"].ToInt();
        if (respType == eMsgResponseType.eResponseSucceed)
        {
            switch (reqType)
            {
                case eMsgRequestType.eRequestShowShop:
                    break;

                case eMsgRequestType.eRequestRefresh:
                    break;

                case eMsgRequestType.eRequestBuyGoods:
                    {
                        var goods = Instance._buyingGoods;
                        var prize = new PrizeTable(goods.objectType, goods.attachType, goods.attachCount);
                        var prizes = new List<PrizeTable>();
                        prizes.Add(prize);
                        CommonUtil.DisplayPrize(Instance.gameObject, prizes);
                    }
                    break;
            }
        }

        // Stops the wait indicator for any reply outside a buy, and for the buy reply itself.
        if (!_buyFlag || reqType == eMsgRequestType.eRequestBuyGoods)
        {
            WaitUIHandle.Stop();
        }
    }

    /// <summary>
    /// Ignores the order and count from the tip panel and requests a refresh of type 3.
    /// </summary>
    static void RefreshCallback(int buyOrder, int buyCount)
    {
        SendMsg(eMsgEventID.eAskExploitShopRefresh, 3);
    }

    /// <summary>
    /// Every request kind expects an eAskShowShop event back plus a reply for its request type.
    /// Unregistering before registering keeps one handler per id when a request is sent again
    /// before its reply arrives.
    /// </summary>
    static public void SendMsg(eMsgEventID eventId, int refreshType = 0, int goodsOrder = 0, int goodsTypeId = 0)
    {
        WaitUIHandle.Start();

        eMsgEventID respEventId = 0;
        eMsgRequestType respReqType = 0;
        Dictionary<string, object> contestMsg = null;

        switch (eventId)
        {
            case eMsgEventID.eAskExploitShop:
                respEventId = eMsgEventID.eAskShowShop;
                respReqType = eMsgRequestType.eRequestShowShop;
                contestMsg = new Dictionary<string, object>
                {
                    { "flag", 1 },
                };
                break;

            // refresh_order is one past the bought count, the same index CtlClickHandler used for
            // the cost shown in the tip.
            case eMsgEventID.eAskExploitShopRefresh:
                respEventId = eMsgEventID.eAskShowShop;
                respReqType = eMsgRequestType.eRequestRefresh;
                contestMsg = new Dictionary<string, object>
                {
                    { "refresh_type", refreshType },
                    { "refresh_order", Instance._boughtTokenCount + 1 },
                };
                break;

            case eMsgEventID.eAskBuyGoods:
                // Recorded before sending so the success reply can show what was bought.
                Instance.RecordBuyingGoods(goodsTypeId);
                respEventId = eMsgEventID.eAskShowShop;
                respReqType = eMsgRequestType.eRequestBuyGoods;
                contestMsg = new Dictionary<string, object>
                {
                    { "order", goodsOrder },
                    { "goods_id", goodsTypeId },
                };
                break;
        }

        if (contestMsg != null)
        {
            _buyFlag = respReqType == eMsgRequestType.eRequestBuyGoods;
            MsgHandler.UnRegistEventFun(respEventId, EventReceiver);
            MsgHandler.RegistEventFun(respEventId, EventReceiver);
            MsgHandler.UnRegistRequestFun(respReqType, RequestReceiver);
            MsgHandler.RegistRequestFun(respReqType, RequestReceiver);
            Network.SendCommonMsg(eventId, contestMsg);
        }
    }

    static public GameObject RootGo
    {
        get { return _wrRootGo.ToOrigin(null as GameObject); }
    }

    static public ExploitShopUIHandle Instance
    {
        get { return _wrInstance.ToOrigin(null as ExploitShopUIHandle); }
    }

    /// <summary>
    /// Entry point: below player level 1 it shows a hint and stops. Otherwise it stores the root
    /// and callback; the panel itself is built only when the show-shop reply arrives.
    /// </summary>
    static public void Create(GameObject rootGo, Action callback = null)
    {
        if (GameData.PlayerLevel < 1)
        {
            CommonUtil.DisplayHint("not_enough_role_level");
            return;
        }

        _wrRootGo = new WeakReference(rootGo);
        _callback = callback;

        SendMsg(eMsgEventID.eAskExploitShop);
    }

    void OnGUI()
    {
    }
}
