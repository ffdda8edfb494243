/*
 * Runs the mystery-shop panel: it shows one time-limited item and six regular item slots, and
 * handles buying items and refreshing the stock through server messages. Create builds the prefab,
 * attaches this component and feeds the first shop message straight into
 * DealWithUpdateMysticalShop. That call parses the data in UpdateData, then draws it in UpdateUI,
 * which looks up the widgets first. Start later wires the close, refresh and time-limited handlers
 * and registers the network callbacks. The static _buyFlag tells the shop-data handler whether a
 * purchase is still waiting for its own reply before it stops the wait indicator.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MysteriousShop : MonoBehaviour
{
    /// <summary>
    /// Filled by UpdateData with the entry whose order is 1. The time-limited buy and detail
    /// handlers read it.
    /// </summary>
    private ShopGoods timeLimitGoods = new ShopGoods();
    /// <summary>
    /// Regular goods in the order UpdateData met them. The index matches the slot index in
    /// goodsControlList and the Tag set on each slot's buttons.
    /// </summary>
    private List<ShopGoods> goodsList = new List<ShopGoods>();
    private ShopGoods exchangeData = new ShopGoods();
    /// <summary>
    /// One dictionary per slot, mapping fixed keys ("Item", "ExchangeBtn", "Icon", "Debris", …) to
    /// that slot's widgets. GetUIComponent fills it only once, so click handlers are not added
    /// twice.
    /// </summary>
    private List<Dictionary<string, dfControl>> goodsControlList = new List<Dictionary<string, dfControl>>();
    private GameObject shopUI;
    private dfControl root;
    private dfControl ScrollPanel;
    private dfLabel TLRHour;
    private dfControl RTIcon;
    private dfLabel RTDesc;
    private dfLabel RTCount;
    private dfLabel CGCount;
    private dfPanel TLChildPanel;
    private dfSprite TLIcon;
    private dfSprite TLDebris;
    private dfSprite TLPriceIcon;
    private dfLabel TLCount;
    private dfLabel TLName;
    private dfLabel TLGhostCount;
    private dfControl TLSoldAll;
    private dfControl TLGoodsExchange;
    private dfControl Disable;
    /// <summary>
    /// The last raw shop message. RTIconClickHandle and SendRefreshGoodsRequest read its
    /// "buy_token" field, and UpdateUI reads its refresh-time fields.
    /// </summary>
    private Dictionary<string, object> shopData = null;
    /// <summary>
    /// Order and type id of the item being bought. ExchangeGoods sends them, and
    /// DealWithBuyMysticalGoods uses them to build the reward display.
    /// </summary>
    private int exchangeGoodsOrder;
    private int exchangeGoodsTypeID;
    public static bool showFlag = false;
    private static WeakReference _wrInstance;
    public static MysteriousShop Instance
    {
        get
        {
            // Resolves the weak reference, so the value is null once the panel is gone or before
            // Create has run.
            return _wrInstance.ToOrigin<MysteriousShop>(null);
        }
    }
    /// <summary>
    /// Opens the panel under root's dfControl unless an instance already exists. The shop message
    /// is drawn at once, before Start runs.
    /// </summary>
    public static void Create(GameObject root, Dictionary<string, object> msg)
    {
        if (null != Instance)
        {
            return;
        }
        // Starts with no purchase pending, so the first data message stops the wait indicator.
        _buyFlag = false;
        dfControl r = root.GetComponent<dfControl>();
        dfControl control = r.AddPrefabConcentric("UIPanel/Shop/MysteriousShop");
        _wrInstance = new WeakReference(control.AddComponent<MysteriousShop>());
        // root and shopUI must be set before DealWithUpdateMysticalShop, because UpdateUI resolves
        // every widget through them.
        control.gameObject.GetComponent<MysteriousShop>().root = control;
        control.gameObject.GetComponent<MysteriousShop>().shopUI = control.gameObject;
        showFlag = true;
        control.gameObject.GetComponent<MysteriousShop>().DealWithUpdateMysticalShop(msg);
        control.RelativePosition += new Vector3(10, 20, 0);
    }
    /// <summary>
    /// Resolves the fixed widgets on every call, then builds the six slot maps only on the first
    /// call.
    /// </summary>
    void GetUIComponent()
    {
        ScrollPanel = root.Find("ScrollPanel");
        TLRHour = root.Find("TLRHour").GetComponent<dfLabel>();
        RTIcon = root.Find("RTIcon");
        RTDesc = root.Find("RTDesc").GetComponent<dfLabel>();
        RTCount = root.Find("RTCount").GetComponent<dfLabel>();
        CGCount = root.Find("CGCount").GetComponent<dfLabel>();
        TLChildPanel = root.Find("TLChildPanel").GetComponent<dfPanel>();
        TLIcon = root.Find("TLIcon").GetComponent<dfSprite>();
        TLDebris = root.Find("TLDebris").GetComponent<dfSprite>();
        TLPriceIcon = root.Find("TLPriceIcon").GetComponent<dfSprite>();
        TLCount = root.Find("TLCount").GetComponent<dfLabel>();
        TLName = root.Find("TLName").GetComponent<dfLabel>();
        TLGhostCount = root.Find("TLGhostCount").GetComponent<dfLabel>();
        TLSoldAll = root.Find("TLSoldAll");
        TLGoodsExchange = root.Find("TLGoodsExchange");
        Disable = root.Find("Disable");
        if (goodsControlList.Count > 0) return;
        // Slot i runs from 1 to 6. k = (i + 2) / 3 puts items 1–3 under MystrriousShopItem1 and
        // items 4–6 under MystrriousShopItem2. For example, i = 4 gives (4 + 2) / 3 = 2, and the
        // path becomes ScrollPanel/MystrriousShopItem2/Item4.
        for (int i = 1; i < 7; i++)
        {
            Dictionary<string, dfControl> goodControl = new Dictionary<string,dfControl > ();
            int k = (i + 2)/3;
            String childStr = CommonUtil.Strcat("ScrollPanel/MystrriousShopItem{0}/Item{1}", k, i);
            string exchangeStr = CommonUtil.Strcat("{0}{1}", "ExchangeBtn", i);
            string iconStr = CommonUtil.Strcat("{0}{1}", "Icon", i);
            string debrisStr = CommonUtil.Strcat("{0}{1}", "Debris", i);
            string priceIconStr = CommonUtil.Strcat("{0}{1}", "PriceIcon", i);
            string countStr = CommonUtil.Strcat("{0}{1}", "Count", i);
            string nameStr = CommonUtil.Strcat("{0}{1}", "Name", i);
            string ghoStr = CommonUtil.Strcat("{0}{1}", "Ghost", i);
            string soldAllStr = CommonUtil.Strcat("{0}{1}", "SoldAll", i);
            string disableStr = CommonUtil.Strcat("{0}{1}", "Disable", i);
            GameObject child = shopUI.transform.Find(childStr).gameObject;
            dfControl childControl = child.GetComponent<dfControl>();
            goodControl.Add("Item", childControl.GetComponent<dfPanel>());
            dfControl exchangeBtn = childControl.Find(exchangeStr);
            // The zero-based Tag is how GoodsExchange and ShowGoodsDetail find the matching
            // goodsList entry.
            exchangeBtn.Tag = (i - 1);
            exchangeBtn.Click += GoodsExchange;
            goodControl.Add("ExchangeBtn", exchangeBtn);
            dfControl icon = childControl.Find(iconStr);
            icon.Tag = (i - 1);
            icon.Click += ShowGoodsDetail;
            goodControl.Add("Icon", icon);
            goodControl.Add("Debris", childControl.Find(debrisStr).GetComponent<dfSprite>());
            goodControl.Add("PriceIcon", childControl.Find(priceIconStr).GetComponent<dfSprite>());
            goodControl.Add("Count", childControl.Find(countStr).GetComponent<dfLabel>());
            goodControl.Add("Name", childControl.Find(nameStr).GetComponent<dfLabel>());
            goodControl.Add("Ghost", childControl.Find(ghoStr).GetComponent<dfLabel>());
            goodControl.Add("SoldAll", childControl.Find(soldAllStr));
            goodControl.Add("DisableStr", childControl.Find(disableStr));
            goodsControlList.Add(goodControl);
        }

    }
    /// <summary>
    /// Skips setup when Create did not attach this component, because shopUI is then unset.
    /// </summary>
    void Start()
    {
        if (shopUI == null)
            return;
        TLIcon.Click += ShowTimelimitGoodsDetail;
        root.Find("CloseBtn").Click += CloseBtnClickHandle;
        TLGoodsExchange.Click += TLGoodsExchangeClickHandle;
        RTIcon.Click += RTIconClickHandle;
        // Later shop-data pushes redraw the panel, and replies to the shared request type are
        // handled as purchase results.
        MsgHandler.RegistEventFun(eMsgEventID.ID_S2C_ONE_MYSTICALSHOP_DATA, DealWithUpdateMysticalShop);
        MsgHandler.RegistRequestFun(eMsgRequestType.MsgRequestType_TogetherOperation, DealWithBuyMysticalGoods);

    }
    //商品兑换
    void GoodsExchange(dfControl control, dfMouseEventArgs args)
    {
        // Reads the slot index from the clicked button's Tag.
        ShopGoods goods = goodsList[Convert.ToInt32(control.Tag)];
        // Checks the balance on the client before opening the confirm dialog. Price type 1 is
        // compared with silver and offers a silver purchase; type 2 is compared with gold and
        // offers a charge tip. Other types go straight to the dialog.
        if (goods.priceType == 1 && goods.price > GameData.roleProperty.SilverCoin)
        {
            MessageBoxUIHandle.ClickOK = BuySilverUIHandle.CreateOK;
            MessageBoxUIHandle.ShowMessageBox("go_to_buy_sliver", "tip_title", string.Empty, string.Empty, 2, (int)MessageBoxUIHandle.DialogType.DialogType_SilverLack, 0, string.Empty, 0);
            return;
        }

        if (goods.priceType == 2 && goods.price > GameData.roleProperty.GoldCoin)
        {
            MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
            return;
        }
        // The chosen item is stored in fields, because the confirm callback ExchangeGoods ignores
        // its own arguments.
        exchangeGoodsTypeID = goods.typeID;
        exchangeGoodsOrder = goods.order;
        goods.shopType = "mysterious_shop";
        ExchangeTipsPanel.Create(shopUI, goods, ExchangeGoods, null, null);
    }

    /// <summary>
    /// Does the same balance checks and dialog as GoodsExchange, but for the single time-limited
    /// item.
    /// </summary>
    public void TLGoodsExchangeClickHandle(dfControl control, dfMouseEventArgs args)
    {
        if (timeLimitGoods.priceType == 1 && timeLimitGoods.price > GameData.roleProperty.SilverCoin)
        {
            MessageBoxUIHandle.ClickOK = BuySilverUIHandle.CreateOK;
            MessageBoxUIHandle.ShowMessageBox("go_to_buy_sliver", "tip_title", string.Empty, string.Empty, 2, (int)MessageBoxUIHandle.DialogType.DialogType_SilverLack, 0, string.Empty, 0);
            return;
        }
        if (timeLimitGoods.priceType == 2 && timeLimitGoods.price > GameData.roleProperty.GoldCoin)
        {
            MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
            return;
        }
        exchangeGoodsTypeID = timeLimitGoods.typeID;
        exchangeGoodsOrder = timeLimitGoods.order;
        timeLimitGoods.shopType = "mysterious_shop";
        ExchangeTipsPanel.Create(shopUI, timeLimitGoods, ExchangeGoods, null, null);
   }
    //确定兑换
    private void ExchangeGoods(int order, int buyCount)
    {
        WaitUIHandle.Start(20, "wait_server_tip_default");
        // Marks a purchase as pending, so a shop-data message arriving in between does not close
        // the wait indicator before DealWithBuyMysticalGoods does.
        _buyFlag = true;
        Dictionary<string, object> param = new Dictionary<string, object>()
        {
            {"order", exchangeGoodsOrder},
            {"goods_id",exchangeGoodsTypeID}
        };
        Network.SendCommonMsg(eMsgEventID.ID_C2S_BUY_MYSTICALSHOP_GOODS, param);

    }
    /// <summary>
    /// Opens the refresh-purchase tip when the player has refreshes left. Otherwise it opens the
    /// VIP upgrade tip.
    /// </summary>
    public void RTIconClickHandle(dfControl control, dfMouseEventArgs args)
    {
        Dictionary<string, object> vipData = GameData.ServiceData[1] as Dictionary<string, object>;
        Dictionary<string, object> vipInfo = vipData[GameData.roleProperty.VipLevel.ToString()] as Dictionary<string, object>;
        // The allowed count is read from key "6" of the entry for the player's VIP level in
        // GameData.ServiceData[1].
        int totalRefreshTime = Convert.ToInt32(vipInfo[6.ToString()]);
        // buy_token is the number of refreshes already used. For example, an allowance of 5 with
        // buy_token 2 leaves 3.
        int remainTime = totalRefreshTime - Convert.ToInt32(shopData["buy_token"]);
        BuyTipsItem item = new BuyTipsItem();
        item.todayHasBuy = Convert.ToInt32(shopData["buy_token"]);
        item.chanceName = StrDict.GetStr("shop_buy_tip_31");
        if (remainTime > 0)
        {
            // The cost is for the next refresh, numbered buy_token + 1.
            item.price = DataInterface.JShopMystical.GetRefreshCost(Convert.ToInt32(shopData["buy_token"]) + 1);
            BuyTipsPanel.Create(shopUI, item, SendRefreshGoodsRequest);
        }
        else
        {
            VipUpTipsPanel.Create(eShopType.MysticalShop, shopUI, item, LevelUpVIP);
        }
    }

    /// <summary>
    /// Confirm callback for a refresh. It checks the gold cost again before sending the request.
    /// </summary>
    public void SendRefreshGoodsRequest(int order, int buyCount)
    {
        int gold_cost = DataInterface.JShopMystical.GetRefreshCost(Convert.ToInt32(shopData["buy_token"]) + 1);
        if (gold_cost > GameData.roleProperty.GoldCoin)
        {
            MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
            return;
        }
        WaitUIHandle.Start(20, "wait_server_tip_default");
        // No purchase is pending, so the shop data that comes back stops the wait indicator.
        _buyFlag = false;
        Dictionary<string, object> param = new Dictionary<string, object>()
        {
            { "refresh_type", 3},
            { "refresh_order", Convert.ToInt32(shopData["buy_token"]) + 1}     // 刷新序号
        };
        Network.SendCommonMsg(eMsgEventID.ID_C2S_REFRESH_MYSTICALSHOP_GOODS, param);
    }

    public void CloseBtnClickHandle(dfControl control, dfMouseEventArgs args)
    {
        Close();
    }
    /// <summary>
    /// Detaches the fixed-widget click handlers and destroys the panel object, which triggers
    /// OnDestroy for the rest of the cleanup.
    /// </summary>
    private void Close()
    {
        root.Find("CloseBtn").Click -= CloseBtnClickHandle;
        TLGoodsExchange.Click -= TLGoodsExchangeClickHandle;
        RTIcon.Click -= RTIconClickHandle;
        TLIcon.Click -= ShowTimelimitGoodsDetail;
        Destroy(shopUI);
    }
    /// <summary>
    /// Rebuilds goodsList from the message's "goods_list". Entries are read by the string keys "1"
    /// to Count, in order.
    /// </summary>
    private void UpdateData(Dictionary<string, object> data)
    {
        shopData = data;
        Dictionary<string, object> goodsDic = shopData["goods_list"] as Dictionary<string, object>;
        goodsList.Clear();
        for (int i = 1; i <= goodsDic.Count; i++)
        {
            ShopGoods shopGoods = new ShopGoods();
            Dictionary<string, object> goodsInfo = goodsDic[i.ToString()] as Dictionary<string, object>;
            shopGoods.typeID = Convert.ToInt32(goodsInfo["type_id"]);
            shopGoods.order = Convert.ToInt32(goodsInfo["order"]);
            shopGoods.soldOut = Convert.ToBoolean(goodsInfo["sold_out"]);
            shopGoods.shopType = string.Empty;
            shopGoods.limit = 0;
            shopGoods.limitDes = string.Empty;
            // The entry with order 1 becomes timeLimitGoods, filled from the time-limited table.
            // All other entries are filled from the common table and appended.
            if (shopGoods.order == 1)
            {
                shopGoods = DataInterface.JShopMystical.FillLimitData(shopGoods);
                timeLimitGoods = shopGoods;
            }
            else
            {
                shopGoods = DataInterface.JShopMystical.FillCommonData(shopGoods);
                goodsList.Add(shopGoods);
            }
         }
    }
    /// <summary>
    /// Draws the refresh time, the time-limited item and each regular slot from the data UpdateData
    /// stored. It assumes goodsList has at least as many entries as there are slots.
    /// </summary>
    private void UpdateUI()
    {
        GetUIComponent();
        // Integer division turns seconds into whole hours. For example, 72000 gives 20.
        int time = Convert.ToInt32(shopData["refresh_time"]) / 3600;
        //判断正点刷新时间
        if (shopData["next_day"].ToBool())
        {
            TLRHour.Text = string.Format(StrDict.GetStr("tomorrow_dian"), time);
        }
        else
        {
            TLRHour.Text = string.Format(StrDict.GetStr("today_dian"), time);
        }
        // A sold-out item shows its sold-out mark, has buying disabled and is tinted grey
        // (200,200,200). Available items are shown in full white.
        if (timeLimitGoods.soldOut)
        {
            TLSoldAll.IsVisible = true;
            TLGoodsExchange.IsEnabled = false;
            TLChildPanel.BackgroundColor = new Color32(200, 200, 200, 255);
            TLChildPanel.Color = new Color32(200, 200, 200, 255);

        }
        else
        {
            TLSoldAll.IsVisible = false;
            TLGoodsExchange.IsEnabled = true;
            TLChildPanel.BackgroundColor = new Color32(255, 255, 255, 255);
            TLChildPanel.Color = new Color32(255, 255, 255, 255);
        }
        TLCount.Text = CommonUtil.Strcat("{0}{1}", "x", timeLimitGoods.attachCount);
        TLGhostCount.Text = timeLimitGoods.price.ToString();
        int priceType = timeLimitGoods.priceType;
        // Price type 1 uses the silver sprite, 2 the gold sprite and 3 the soul sprite. Any other
        // type keeps the previous sprite.
        if (priceType == 1)
        {
            TLPriceIcon.SpriteName = "silver";
        }
        else if (priceType == 2)
        {
            TLPriceIcon.SpriteName = "gold";
        }
        else if (priceType == 3)
        {
            TLPriceIcon.SpriteName = "soul";
        }

        int type = timeLimitGoods.objectType;
        int id = timeLimitGoods.attachType;
        timeLimitGoods.objectType = type;
        timeLimitGoods.attachType = id;
        string name = CommonUtil.GetObjectName(type, id);
        TLName.Text = name;
        CommonUtil.SetIcon(TLIcon, type, id, false);
        // Object types 17 and 10 get the hero_fragment overlay. Any other type clears it.
        if (type == 17 || type == 10)
        {
            TLDebris.SpriteName = "hero_fragment";
        }
        else
        {
            TLDebris.SpriteName = string.Empty;
        }
        // Slot i shows goodsList[i].
        for (int i = 0; i < goodsControlList.Count; i++)
        {
            Dictionary<string, dfControl> control = goodsControlList[i];
            ShopGoods goods = goodsList[i];

            dfSprite childIcon = control["Icon"] as dfSprite;
            dfPanel style = control["Item"] as dfPanel;
            if (goods.soldOut)
            {
                control["SoldAll"].IsVisible = true;
                control["ExchangeBtn"].IsEnabled = false;
                childIcon.Color = new Color32(200, 200, 200, 255);
                style.BackgroundColor = new Color32(200, 200, 200, 255);
            }
            else
            {
                control["SoldAll"].IsVisible = false;
                control["ExchangeBtn"].IsEnabled = true;
                childIcon.Color = new Color32(255, 255, 255, 255);
                style.BackgroundColor = new Color32(255, 255, 255, 255);
            }
            dfLabel count = control["Count"] as dfLabel;
            count.Text = CommonUtil.Strcat("{0}{1}", "x", goods.attachCount);
            dfLabel ghost = control["Ghost"] as dfLabel;
            ghost.Text = goods.price.ToString();
            int price = goods.priceType;
            dfSprite spr = goodsControlList[i]["PriceIcon"] as dfSprite;
            if (price == 1)
            {
                spr.SpriteName = "silver";
            }
            else if (price == 2)
            {
                spr.SpriteName = "gold";
            }
            else if (price == 3)
            {
                spr.SpriteName = "soul";
            }
            type = goods.objectType;
            id = goods.attachType;
            goodsList[i].objectType = type;
            goodsList[i].attachType = id;
            dfSprite debris = goodsControlList[i]["Debris"] as dfSprite;
            dfLabel childName = goodsControlList[i]["Name"] as dfLabel;
            dfSprite childIcon2 = goodsControlList[i]["Icon"] as dfSprite;
            name = CommonUtil.GetObjectName(type, id);
            childName.Text = name;
            CommonUtil.SetIcon(childIcon2, type, id, false);
            if (type == 17 || type == 10)
            {
                debris.SpriteName = "hero_fragment";
            }
            else
            {
                debris.SpriteName = string.Empty;
            }
        }
        // Advances the tutorial. ProcessExtra is called with 777 and 61, and its callback issues
        // step 62.
        Tutorial.GetInstance().ProcessExtra(777, 61,
            new Tutorial.CallbackFunc[]{ 
                delegate(int _attr)
                {Tutorial.GetInstance().ProcessExtra(777, 62, null, null, null);},
            }, null, null);
    }
    /// <summary>
    /// Handles both the first message from Create and later server pushes of shop data.
    /// </summary>
    public void DealWithUpdateMysticalShop(Dictionary<string, object> msg)
    {
        UpdateData(msg);
        UpdateUI();
        // Leaves the wait indicator running while a purchase is pending, so the purchase reply can
        // close it.
        if (!_buyFlag)
            WaitUIHandle.Stop(false);
    }

    public void ShowGoodsDetail(dfControl control, dfMouseEventArgs args)
    {
        ShopGoods goods = goodsList[Convert.ToInt32(control.Tag)];
        CommonUtil.ShowInfo(goods.objectType, goods.attachType);
    }

    public void ShowTimelimitGoodsDetail(dfControl control, dfMouseEventArgs args)
    {
        CommonUtil.ShowInfo(timeLimitGoods.objectType, timeLimitGoods.attachType);
    }

    /// <summary>
    /// On success, looks up the bought item again by its stored type id in the time-limited or
    /// common table, chosen by order 1, and shows it as a reward. Either way it stops the wait
    /// indicator and clears the pending flag.
    /// </summary>
    public void DealWithBuyMysticalGoods(Dictionary<string, object> msg)
    {
        if (Convert.ToInt32(msg["response_type"]) == (int)RESPONE_TYPE.SUCCEED)
        {
            List<PrizeTable> prize = new List<PrizeTable>();
            PrizeTable boughtPrize = new PrizeTable();
            if (exchangeGoodsOrder == 1)
            {
                boughtPrize.attachCount = DataInterface.JShopMystical.GetLimitData(exchangeGoodsTypeID, DataInterface.eShopGoodsProperties.AttachCount);
                boughtPrize.objectType = DataInterface.JShopMystical.GetLimitData(exchangeGoodsTypeID, DataInterface.eShopGoodsProperties.ObjectType);
                boughtPrize.attachType = DataInterface.JShopMystical.GetLimitData(exchangeGoodsTypeID, DataInterface.eShopGoodsProperties.AttachType);
            }
            else
            {
                boughtPrize.attachCount = DataInterface.JShopMystical.GetCommonData(exchangeGoodsTypeID, DataInterface.eShopGoodsProperties.AttachCount);
                boughtPrize.objectType = DataInterface.JShopMystical.GetCommonData(exchangeGoodsTypeID, DataInterface.eShopGoodsProperties.ObjectType);
                boughtPrize.attachType = DataInterface.JShopMystical.GetCommonData(exchangeGoodsTypeID, DataInterface.eShopGoodsProperties.AttachType);
            }
            prize.Add(boughtPrize);
            CommonUtil.DisplayPrize(shopUI, prize, string.Empty);
        }
        WaitUIHandle.Stop(false);
        _buyFlag = false;
    }
    /// <summary>
    /// Callback for the VIP upgrade tip. It opens the charge screen.
    /// </summary>
    public void LevelUpVIP(int order, int buyCount)
    {
        ChargeUIHandle.Create(null, 0f);
    }

    /// <summary>
    /// Unregisters both network callbacks and the per-slot handlers, then resets the statics so
    /// Create can open a new panel.
    /// </summary>
    void OnDestroy()
    {
        MsgHandler.UnRegistEventFun(eMsgEventID.ID_S2C_ONE_MYSTICALSHOP_DATA, DealWithUpdateMysticalShop);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgRequestType_TogetherOperation, DealWithBuyMysticalGoods);
        for (int i = 0; i < goodsControlList.Count; i++)
        {
            Dictionary<string, dfControl> goodContorl = goodsControlList[i];
            dfControl exchangeButton = goodContorl["ExchangeBtn"];
            exchangeButton.Click -= GoodsExchange;
            dfControl icon = goodContorl["Icon"];
            icon.Click -= ShowGoodsDetail;
        }
        shopUI = null;
        showFlag = false;
        _wrInstance = null;
        _buyFlag = false;
    }
    static bool _buyFlag = false;
    static Tutorial.CallbackFunc pf;
}
