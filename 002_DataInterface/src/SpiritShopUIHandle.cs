/*
 * Drives the spirit shop through one server push and three request replies. Create only records
 * the parent, close callback and guide flag as statics and sends the data request; EventReceiver
 * builds the panel under that parent on the first gsUpdateSpiritShopData and afterwards just
 * refreshes it. SendMsg registers both receivers again before every send, and each receiver
 * unregisters itself when it is called. UpdateUI turns goods_list into sorted rows of three and
 * reuses the row components. _buyFlag keeps the wait spinner up during a purchase until the
 * purchase's own reply arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The spirit shop (goods bought with hero spirit). Create asks the server for the shop
/// (gsRequestSpiritShopData); the panel is built from the first gsUpdateSpiritShopData, which also
/// answers every refresh and purchase. Goods come as goods_list {"1".."n": {order, type_id,
/// sold_out}} and their price and contents from json shop_spirit, as the exploit shop does.
/// </summary>
public class SpiritShopUIHandle : MonoBehaviour
{
    enum eCtlTags
    {
        Close,
        RefreshGold,
    }

    /// <summary>
    /// Goods per row; must equal the row component's three cells.
    /// </summary>
    private const int _CountPerRow = 3;

    private dfLabel _lblSpirit;
    private dfLabel _lblRefreshCount;
    private dfScrollPanel _scpGoods;

    /// <summary>
    /// Paid refreshes already bought, taken from buy_token; compared with the VIP allowance, and
    /// plus one gives the next refresh order.
    /// </summary>
    private int _boughtTokenCount;
    /// <summary>
    /// The goods being bought, recorded before the purchase is sent so its reply can show what was
    /// received.
    /// </summary>
    private ShopGoods _buyingGoods;
    /// <summary>
    /// The last goods list cut into rows of up to three, in order.
    /// </summary>
    private List<List<ShopGoods>> _goodsData = new List<List<ShopGoods>>();
    /// <summary>
    /// Row components only grow; any extra rows are kept and emptied.
    /// </summary>
    private List<SpiritGoodsScrollItemUIHandle> _goodsRows = new List<SpiritGoodsScrollItemUIHandle>();
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    /// <summary>
    /// Static so the static receivers can reach the parent and the panel; the weak references let
    /// them go once destroyed.
    /// </summary>
    static WeakReference _wrRootGo;
    static WeakReference _wrInstance;
    static Action _callback;
    static bool _guide;
    /// <summary>
    /// True while the last message sent was a purchase.
    /// </summary>
    static bool _buyFlag;

    static public GameObject RootGo
    {
        get { return _wrRootGo.ToOrigin(null as GameObject); }
    }

    static public SpiritShopUIHandle Instance
    {
        get { return _wrInstance.ToOrigin(null as SpiritShopUIHandle); }
    }

    /// <summary>guide: run the level-up guide's spirit shop tips once the shop shows.</summary>
    static public void Create(GameObject rootGo, Action callback = null, bool guide = true)
    {
        // Nothing is built yet; the panel appears only when the update push arrives and RootGo
        // still lives.
        _wrRootGo = new WeakReference(rootGo);
        _callback = callback;
        _guide = guide;
        SendMsg(eMsgEventID.gsRequestSpiritShopData);
    }

    void Awake()
    {
        var dicClickCtls = new Dictionary<eCtlTags, string>
        {
            { eCtlTags.Close, "CloseBtn" },
            { eCtlTags.RefreshGold, "RefreshTypePanel/RTIcon" },
        };
        foreach (var pair in dicClickCtls)
        {
            var ctl = gameObject.FindCtl(pair.Value);
            ctl.Tag = pair.Key;
            ctl.Click += CtlClickHandler;
            _clickCtls.Add(pair.Key, ctl);
        }
        _lblSpirit = gameObject.FindCtl("CurrentGhostPanel/CTCount") as dfLabel;
        _lblRefreshCount = gameObject.FindCtl("RefreshTypePanel/RTCount") as dfLabel;
        _scpGoods = gameObject.FindCtl("ScrollPanel") as dfScrollPanel;
    }

    void OnDestroy()
    {
        // Clears the statics so a later push finds no instance, and drops every receiver this
        // panel may have registered.
        _callback = null;
        _wrRootGo = null;
        _wrInstance = null;
        MsgHandler.UnRegistEventFun(eMsgEventID.gsUpdateSpiritShopData, EventReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.requestSpiritShopData, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.refreshSpiritGoods, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.buySpiritGoods, RequestReceiver);
        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        var tag = (eCtlTags)ctl.Tag;
        switch (tag)
        {
            case eCtlTags.Close:
                // The close callback runs before the panel is destroyed.
                if (_callback != null)
                {
                    _callback();
                }
                gameObject.Destroy(false);
                break;
            case eCtlTags.RefreshGold:
                {
                    var tipItem = new BuyTipsItem();
                    tipItem.todayHasBuy = _boughtTokenCount;
                    tipItem.chanceName = StrDict.GetStr("shop_buy_tip_31");
                    // A refresh is offered while the VIP allowance exceeds the refreshes bought:
                    // an allowance of 5 with 2 bought prices the third, and with 5 bought the VIP
                    // upgrade tip shows instead.
                    if (GameData.GetVipPropertyInt(VipProperty.MeridiansCamp) > _boughtTokenCount)
                    {
                        tipItem.price = GetRefreshCost(_boughtTokenCount + 1);
                        BuyTipsPanel.Create(gameObject, tipItem, (order, count) => SendMsg(eMsgEventID.gsRefreshSpiritGoods, 3));
                    }
                    else
                    {
                        VipUpTipsPanel.Create(eShopType.SpiritShop, gameObject, tipItem);
                    }
                }
                break;
        }
    }

    /// <summary>The n-th paid refresh's gold cost (1-based); past the table the last price repeats.</summary>
    static int GetRefreshCost(int order)
    {
        var cost = JSONConfigManager.GetArrayConfigData("shop_spirit_refresh_cost");
        // order is 1-based and must be at least 1; past the table the last entry is used: with
        // three prices, order 2 reads index 1 and order 5 reads index min(5,3)-1 = 2.
        return (int)cost[Math.Min(order, cost.Count) - 1];
    }

    static int GetGoodsData(int typeId, DataInterface.eShopGoodsProperties field)
    {
        // The config maps a type id string to an array that is read by the field's position.
        return (int)JSONConfigManager.GetConfigData("shop_spirit")[typeId.ToString()][(int)field];
    }

    void UpdateUI(Dictionary<string, object> msg)
    {
        _lblSpirit.SetText(GameData.GetRoleProperty((int)RolePropertyDef.spiritCoin));
        // buy_token is read again on every update, so the refresh price follows the server's
        // count.
        _boughtTokenCount = msg["buy_token"].ToInt();
        _lblRefreshCount.SetText(msg["free_refresh"].ToInt());

        var goodsListMsg = msg["goods_list"].ToMsg();
        var goodsData = new List<ShopGoods>();
        // Entries are read as keys "1" up to the list's size, so the server must number them
        // without gaps.
        for (int i = 1; i <= goodsListMsg.Count; ++i)
        {
            var goodsMsg = goodsListMsg[i.ToString()].ToMsg();
            var goods = new ShopGoods();
            goods.shopType = "spirit_shop";
            goods.order = goodsMsg["order"].ToInt();
            goods.typeID = goodsMsg["type_id"].ToInt();
            goods.soldOut = goodsMsg["sold_out"].ToBool();
            goods.attachCount = GetGoodsData(goods.typeID, DataInterface.eShopGoodsProperties.AttachCount);
            goods.price = GetGoodsData(goods.typeID, DataInterface.eShopGoodsProperties.Price);
            goods.priceType = GetGoodsData(goods.typeID, DataInterface.eShopGoodsProperties.CoinType);
            goods.objectType = GetGoodsData(goods.typeID, DataInterface.eShopGoodsProperties.ObjectType);
            goods.attachType = GetGoodsData(goods.typeID, DataInterface.eShopGoodsProperties.AttachType);
            goods.limit = GetGoodsData(goods.typeID, DataInterface.eShopGoodsProperties.OpenLevel);
            goodsData.Add(goods);
        }
        // Sorted ascending by order, whatever order the keys came in.
        goodsData.InsertSort((lhs, rhs) => lhs.order - rhs.order);

        _goodsData.Clear();
        // Seven goods give rows of 3, 3 and 1: the last GetRange starts at 6 and takes min(3, 1) =
        // 1.
        for (int i = 0; i < goodsData.Count; i += _CountPerRow)
        {
            _goodsData.Add(goodsData.GetRange(i, Math.Min(_CountPerRow, goodsData.Count - i)));
        }
        while (_goodsRows.Count < _goodsData.Count)
        {
            _goodsRows.Add(SpiritGoodsScrollItemUIHandle.Create(eShopType.SpiritShop, _scpGoods));
        }
        for (int i = 0; i < _goodsRows.Count; ++i)
        {
            // A row past the new data gets an empty list, which hides all its cells.
            _goodsRows[i].UpdateUI(i < _goodsData.Count ? _goodsData[i] : new List<ShopGoods>());
        }
    }

    static void EventReceiver(Dictionary<string, object> msg)
    {
        // Unregisters at once; SendMsg registers it again before the next request.
        MsgHandler.UnRegistEventFun(eMsgEventID.gsUpdateSpiritShopData, EventReceiver);
        if (Instance == null)
        {
            if (RootGo == null)
            {
                return;
            }
            // The first push adds the panel to RootGo through AddPrefabConcentric, then shifts it
            // by (10, 20).
            dfControl panel = RootGo.GetdfControl().AddPrefabConcentric("UIPanel/Shop/SpiritShop");
            panel.RelativePosition += new Vector3(10, 20, 0);
            // The weak reference is set before UpdateUI so Instance is valid for that call.
            _wrInstance = new WeakReference(panel.AddComponent<SpiritShopUIHandle>());
            Instance.UpdateUI(msg);
            if (_guide)
            {
                Tutorial.GetInstance().ProcessExtra(777, 53,
                    new Tutorial.CallbackFunc[] { delegate(int _attr) { Tutorial.GetInstance().ProcessExtra(777, 56, null, null, null); } },
                    null, null);
            }
        }
        else
        {
            Instance.UpdateUI(msg);
        }
        // During a purchase the spinner stays up; RequestReceiver stops it on the purchase reply.
        if (!_buyFlag)
        {
            WaitUIHandle.Stop();
        }
    }

    static void RequestReceiver(Dictionary<string, object> msg)
    {
        var reqType = (eMsgRequestType)msg["request_type"].ToInt();
        MsgHandler.UnRegistRequestFun(reqType, RequestReceiver);
        var respType = (eMsgResponseType)msg["response_type"].ToInt();
        // The prize shown comes from the goods recorded before sending, not from the reply.
        if (respType == eMsgResponseType.eResponseSucceed && reqType == eMsgRequestType.buySpiritGoods && Instance != null)
        {
            var goods = Instance._buyingGoods;
            var prizes = new List<PrizeTable> { new PrizeTable(goods.objectType, goods.attachType, goods.attachCount) };
            CommonUtil.DisplayPrize(Instance.gameObject, prizes);
        }
        // For data and refresh replies the spinner stops here unless a purchase is pending; a
        // purchase reply always stops it.
        if (!_buyFlag || reqType == eMsgRequestType.buySpiritGoods)
        {
            WaitUIHandle.Stop();
        }
    }

    /// <summary>
    /// Sends a shop request: the shop data, a refresh (refreshType, next paid order) or a purchase
    /// (goodsOrder, goodsTypeId). Each is answered by gsUpdateSpiritShopData and a request reply.
    /// </summary>
    static public void SendMsg(eMsgEventID eventId, int refreshType = 0, int goodsOrder = 0, int goodsTypeId = 0)
    {
        eMsgRequestType respReqType;
        Dictionary<string, object> msg;
        // Refresh and purchase read Instance, so they need the open panel; only the data request
        // works before the panel exists.
        switch (eventId)
        {
            case eMsgEventID.gsRequestSpiritShopData:
                respReqType = eMsgRequestType.requestSpiritShopData;
                msg = new Dictionary<string, object> { { "flag", 1 } };
                break;
            case eMsgEventID.gsRefreshSpiritGoods:
                respReqType = eMsgRequestType.refreshSpiritGoods;
                // refresh_order is the paid refresh being bought, one past those already bought.
                msg = new Dictionary<string, object>
                {
                    { "refresh_type", refreshType },
                    { "refresh_order", Instance._boughtTokenCount + 1 },
                };
                break;
            case eMsgEventID.gsBuySpiritGoods:
                respReqType = eMsgRequestType.buySpiritGoods;
                // Recorded before sending so the purchase reply can show it.
                Instance.RecordBuyingGoods(goodsTypeId);
                msg = new Dictionary<string, object>
                {
                    { "order", goodsOrder },
                    { "goods_id", goodsTypeId },
                };
                break;
            // Any other event id sends nothing and starts no wait.
            default:
                return;
        }
        WaitUIHandle.Start();
        // Set on every send, so a later data or refresh request clears it.
        _buyFlag = respReqType == eMsgRequestType.buySpiritGoods;
        // Unregistering before registering keeps each receiver registered once, however often
        // SendMsg runs.
        MsgHandler.UnRegistEventFun(eMsgEventID.gsUpdateSpiritShopData, EventReceiver);
        MsgHandler.RegistEventFun(eMsgEventID.gsUpdateSpiritShopData, EventReceiver);
        MsgHandler.UnRegistRequestFun(respReqType, RequestReceiver);
        MsgHandler.RegistRequestFun(respReqType, RequestReceiver);
        Network.SendCommonMsg(eventId, msg);
    }

    /// <summary>
    /// The first goods with that type id wins; if none matches, the previously recorded goods is
    /// kept.
    /// </summary>
    void RecordBuyingGoods(int goodsTypeId)
    {
        foreach (var row in _goodsData)
        {
            foreach (var goods in row)
            {
                if (goods.typeID == goodsTypeId)
                {
                    _buyingGoods = goods;
                    return;
                }
            }
        }
    }
}
