/*
 * Drives the VIP shop panel: it requests shop data from the server, builds the panel on the first
 * reply, fills a scroll list with goods items and refreshes it after each purchase. The public
 * Create checks the player level, stores the root object and close callback in statics, and calls
 * SendMsg, which registers RequestReceiver and sends the request. RequestReceiver builds the panel
 * if none exists, shows the prize after a purchase and passes the reply to UpdateUI. UpdateUI
 * parses goods through BuildGoodsData and either starts the scroll list or updates the existing
 * items. OnDestroy clears the statics and unregisters the receiver.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class VipShopUIHandle : MonoBehaviour
{
    /// <summary>
    /// One goods entry parsed from a server reply; scroll items read it for display and for
    /// purchase checks.
    /// </summary>
    public class VipShopGoods
    {
        public string shopType;
        public int typeId;
        public int buyChance;
        public int buyCount;
        public int objectType;
        public int attachType;
        public int attachCount;
        public int attachLevel;
        public MysticalCoinType coinType;
        public int price;
        public int openLevel;
        public bool vipLimit;
        /// <summary>
        /// Chance count per VIP level, keyed by level.
        /// </summary>
        public Dictionary<int, int> limitChance;
    }

    public enum eRequestType
    {
        requestData = 1,
        buyGoods,
    }

    /// <summary>
    /// Items added when the list first fills, and added again each time the list is scrolled to its
    /// end.
    /// </summary>
    const int _StartAddItemCount = 6;
    const int _DynamicAddItemCount = 6;

    enum eCtlTags
    {
        Close
    }

    /// <summary>
    /// Set by SendMsg when the goods id is nonzero; RequestReceiver uses it to decide when to stop
    /// the wait indicator.
    /// </summary>
    static bool _buyFlag = false;
    /// <summary>
    /// The root object and the instance are held weakly, the close callback is also held strongly,
    /// and all are reset in OnDestroy, so a closed shop is seen as a null Instance.
    /// </summary>
    static WeakReference _wrRootGo;
    /// <summary>
    /// Goods of the latest reply in sorted order; scroll items are created from it by index.
    /// </summary>
    private List<VipShopGoods> _goodsData = new List<VipShopGoods>();
    /// <summary>
    /// Item handles in the order they were added, so the handle at index i shows _goodsData[i].
    /// </summary>
    private List<VipShopScrollItemUIHandle> _goodsCtls = new List<VipShopScrollItemUIHandle>();
    static WeakReference _wrInstance;

    bool _inited = false;
    private dfScrollPanel _scpItems;
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();
    /// <summary>
    /// Count and goods of the pending purchase, recorded by SendMsg and read when the buy reply
    /// arrives to build the prize.
    /// </summary>
    private int _buyCount = 0;
    private VipShopGoods _buyingGoods;
    static WeakReference _wrCallback;
    private static Action _callbackHolder;

    public static GameObject RootGo
    {
        get
        {
            return _wrRootGo.ToOrigin<GameObject>();
        }
    }

    public static VipShopUIHandle Instance
    {
        get
        {
            return _wrInstance.ToOrigin<VipShopUIHandle>();
        }
    }

    public static System.Action Callback
    {
        get
        {
            return _wrCallback.ToOrigin<System.Action>();
        }
    }

    //=============================================
    //==================BEGIN UI===================
    private void InitCtls()
    {
        // UpdateUI calls this before every refresh, so the guard keeps the close button from
        // getting a second handler.
        if (_inited)
            return;

        _inited = true;
        var ctlsDict = new Dictionary<eCtlTags, string>
        {
            {eCtlTags.Close, "CloseBtn"},
        };

        var rootGo = gameObject;
        foreach (var item in ctlsDict)
        {
            var ctl = rootGo.FindCtl(item.Value);
            ctl.Tag = item.Key;
            ctl.Click += CtlClickHandler;
            _clickCtls.Add(item.Key, ctl);
        }

        _scpItems = rootGo.FindCtl("ScrollPanel") as dfScrollPanel;
    }

    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        var tag = (eCtlTags)ctl.Tag;
        Print.P(tag);
        switch (tag)
        {
            case eCtlTags.Close:
                {
                    Clear();
                }
                break;
        }
    }

    private void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.vipShopRequest, RequestReceiver);

        _wrRootGo = null;
        _wrInstance = null;
        _wrCallback = null;
        _callbackHolder = null;

        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    /// <summary>
    /// Runs the close callback, if it is still reachable, before destroying the panel.
    /// </summary>
    public void Clear()
    {
        if (null != Callback)
        {
            Callback();
        }
        gameObject.Destroy();
    }
    //===================END UI====================
    //=============================================

    void RecordBuyingGoods(int goodsTypeId, int buyCount)
    {
        // Looks up the goods by typeId with a linear search; if none matches, _buyingGoods keeps
        // its previous value.
        this._buyCount = buyCount;
        foreach (var goods in _goodsData)
        {
            if (goods.typeId == goodsTypeId)
            {
                _buyingGoods = goods;
                break;
            }
        }
    }

    /// <summary>
    /// Sort comparison; negative when lhs has the smaller typeId.
    /// </summary>
    int CompareGoods(VipShopGoods lhs, VipShopGoods rhs)
    {
        return lhs.typeId - rhs.typeId;
    }

    /// <summary>
    /// Rebuilds _goodsData from plus_data, whose entries are read by the keys "1" to "N", with N
    /// the entry count. A null message, or one without plus_data, returns the list unchanged.
    /// </summary>
    List<VipShopGoods> BuildGoodsData(Dictionary<string, object> msg)
    {
        if (null == msg || !msg.ContainsKey("plus_data"))
        {
            return _goodsData;
        }

        var dataMsg = msg["plus_data"].ToMsg();
        _goodsData.Clear();
        for (int i = 0, itemCount = dataMsg.Count; i < itemCount; ++i)
        {
            var goodsMsg = dataMsg[(i + 1).ToString()].ToMsg();
            var goods = new VipShopGoods();
            _goodsData.Add(goods);
            // shopType is fixed here and is passed to the exchange boxes by the scroll items.
            goods.shopType = "vip_shop";
            goods.typeId = goodsMsg["type_id"].ToInt();
            goods.buyChance = goodsMsg["buy_chance"].ToInt();
            goods.buyCount = goodsMsg["buy_count"].ToInt();
            goods.objectType = goodsMsg["object_type"].ToInt();
            goods.attachType = goodsMsg["attach_type"].ToInt();
            goods.attachCount = goodsMsg["attach_count"].ToInt();
            goods.attachLevel = goodsMsg["attach_level"].ToInt();
            goods.coinType = (MysticalCoinType)goodsMsg["coin_type"].ToInt();
            goods.price = goodsMsg["price"].ToInt();
            goods.openLevel = goodsMsg["open_level"].ToInt();
            goods.vipLimit = goodsMsg["vip_limit"].ToBool();
            goods.limitChance = new Dictionary<int, int>();
            var limitMsg = goodsMsg["limit_chance"].ToMsg();
            foreach (var lmItem in limitMsg)
            {
                goods.limitChance.Add(lmItem.Key.ToInt(), lmItem.Value.ToInt());
            }
        }
        // Orders goods by typeId through CompareGoods, so the item order follows typeId rather
        // than message key order.
        _goodsData.InsertSort((lhs, rhs) => CompareGoods(lhs, rhs));
        return _goodsData;
    }

    void RefreshGoods(Dictionary<string, object> msg)
    {
        // On the first reply no items exist yet, so the list is started instead of refreshed.
        // Later replies drop surplus items from the end and refresh the rest in place: with 10
        // items and 8 goods, items 9 and 8 are removed and items 0 to 7 get the new records. When
        // the goods count grows, no items are added here; AddOneItem adds them once the list is
        // scrolled to its end.
        BuildGoodsData(msg);
        if (0 == _goodsCtls.Count)
        {
            InitScrollPanel();
            return;
        }
        //remove goodsctl
        for (var i = _goodsCtls.Count - 1; i >= _goodsData.Count; --i)
        {
            var itemGo = _goodsCtls[i].gameObject;
            _goodsCtls.RemoveAt(i);
            itemGo.Destroy(false);
        }

        //update goodctl
        for (var i = 0; i < _goodsCtls.Count; ++i)
        {
            _goodsCtls[i].UpdateUI(_goodsData[i]);
        }
    }

    public void UpdateUI(Dictionary<string, object> msg = null)
    {
        // Replies without plus_data only bind the controls and leave the goods list as it was.
        InitCtls();
        if (null != msg)
        {
            if (msg.ContainsKey("plus_data"))
            {
                RefreshGoods(msg);
            }
        }
    }

    void InitOneItem(object info)
    {
        var itemHandle = VipShopScrollItemUIHandle.Create(_scpItems, info);
        _goodsCtls.Add(itemHandle);
    }

    void AddOneItem()
    {
        // The panel's current item count serves as the next goods index, so with 6 items shown it
        // picks _goodsData[6]; it stops once every goods has an item.
        var gcIdx = _scpItems.GetItemCount();
        if (gcIdx >= _goodsData.Count)
            return;
        var goods = _goodsData[gcIdx];
        if (null == goods)
        {
            Print.E("VipShopScrollItem item data is null");
            return;
        }
        InitOneItem(goods);
    }

    void DynamicAddScrollItem(dfControl ctl)
    {
        // Scroll-end handler that adds up to _DynamicAddItemCount more items; each AddOneItem
        // returns early once the goods run out.
        for (var i = 0; i < _DynamicAddItemCount; ++i)
        {
            AddOneItem();
        }
    }

    void InitScrollPanel()
    {
        // Fills the first batch, then registers the scroll-end handler so more items load on
        // demand, and scrolls to the top.
        for (var i = 0; i < _StartAddItemCount; ++i)
        {
            AddOneItem();
        }
        _scpItems.RegisterScrollEndHandler(DynamicAddScrollItem);
        _scpItems.SetScrollPosition(0, 0);
    }

    static void Create(GameObject rootGo, Dictionary<string, object> msg)
    {
        const string PrefabPath = "UIPanel/Shop/VipShop";

        // Creates the panel under rootGo's control, offset by (10, 20, 0), and records its handle
        // as Instance. msg is not read; RequestReceiver applies the reply afterwards through
        // UpdateUI.
        var parentCtl = rootGo.GetdfControl();
        var uiGo = parentCtl.AddPrefabConcentric(PrefabPath);
        uiGo.RelativePosition += new Vector3(10, 20, 0);
        var uiHandle = uiGo.AddComponent<VipShopUIHandle>();
        _wrInstance = new WeakReference(uiHandle);
    }

    static bool _showFlag = false;
    static eRequestType _requestType;

    static void RequestReceiver(Dictionary<string, object> msg)
    {
        // Unregisters first, so each SendMsg registration handles one reply; SendMsg registers it
        // again for the next request.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.vipShopRequest, RequestReceiver);
        var reqType = (eMsgRequestType)msg["request_type"].ToInt();
        var respType = (eMsgResponseType)msg["response_type"].ToInt();
        if (eMsgResponseType.Response_Ok == respType)
        {
            string tips = null;
            if (_requestType == eRequestType.requestData)
            {
                // The first data reply creates the panel; later data replies reuse it.
                if (null == Instance)
                {
                    Create(RootGo, msg);
                }
                if (!_buyFlag)
                {
                    GameScriptProxy.Instance.commonProxy.WaitStop();
                }
            }
            else if (_requestType == eRequestType.buyGoods)
            {
                // Builds the prize shown for a purchase from the goods and count that SendMsg
                // recorded; attachCount 5 bought 3 times shows 15.
                var buyGoods = Instance._buyingGoods;
                var prize = new PrizeTable(buyGoods.objectType, buyGoods.attachType, buyGoods.attachCount * Instance._buyCount);
                var prizeList = new List<PrizeTable>();
                prizeList.Add(prize);
                GameScriptProxy.Instance.commonProxy.DisplayPrize(Instance.gameObject, prizeList, "purchase_success");
            }
            // Every Ok reply ends in UpdateUI, so both a data request and a purchase rebuild the
            // list from plus_data.
            Instance.UpdateUI(msg);
            if (null != tips)
            {
                GameScriptProxy.Instance.commonProxy.DisplayHint(tips, 255, 255, 255);
            }
        }

        // Stops the wait indicator started in SendMsg for data requests without a goods id and for
        // purchases, also when the reply is not Ok.
        if (!_buyFlag || _requestType == eRequestType.buyGoods)
        {
            GameScriptProxy.Instance.commonProxy.WaitStop();
        }
    }

    public static void SendMsg(eRequestType requestType, int goodsId = 0, int buyCount = 1)
    {
        // Starts the wait indicator and remembers the request type. For a nonzero goods id it also
        // records the pending purchase. It registers the reply handler before the message is sent.
        GameScriptProxy.Instance.commonProxy.WaitStart();
        _requestType = requestType;
        _buyFlag = !(0 == goodsId);
        if (_buyFlag && null != Instance)
        {
            Instance.RecordBuyingGoods(goodsId, buyCount);
        }

        MsgHandler.RegistRequestFun(eMsgRequestType.vipShopRequest, RequestReceiver);
        var msg = new Dictionary<string, object>
        {
            {"request", (int)requestType},
            {"goods_id", goodsId },
            {"buy_count", buyCount }
        };
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsVipShopRequest, msg);
    }

    public static void Create(GameObject rootGo, Action callback = null)
    {
        // Players below level 1 get a hint and nothing is requested. Otherwise the root and
        // callback are stored, and the panel is built only when the data reply arrives.
        if (GameScriptProxy.Instance.gameDataProxy.PlayerLevel < 1)
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint("not_enough_role_level", 255, 255, 255);
            return;
        }
        _wrRootGo = new WeakReference(rootGo);
        // The callback is kept alive by a strong reference until the shop is destroyed.
        _callbackHolder = callback;
        _wrCallback = new WeakReference(callback);
        SendMsg(eRequestType.requestData);
    }
}
