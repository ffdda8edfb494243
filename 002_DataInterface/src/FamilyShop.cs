/*
 * Runs the family shop panel in one of two modes set by the static type: a normal shop listing
 * clan_shop_config goods by family level for contribution, and a timed shop paid in gold whose
 * goods, stock and open state come from a server message. Create, or InitResult after the server
 * reply, builds the panel and attaches the component. Start binds controls with InitControl and
 * fills them with UpdateUI. AddScrollItem adds rows of three slots on demand, each filled by
 * UpdateItem. A click runs ExchangeGoods, which fills the shared exchangeData and opens a confirm
 * panel that calls SendBuyTokenItem; RecvBuyResult shows the prize and rebuilds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class FamilyShop : MonoBehaviour
{

    /// <summary>
    /// Shared mode for every FamilyShop, set by Create before the component exists. The methods
    /// compare it to shopType values, so 1 selects the contribution shop and 2 the timed gold shop.
    /// </summary>
    private static int type = 0;
    
    /// <summary>
    /// Held weakly so the static accessor does not keep the panel component alive. InitResult and
    /// Create write it directly, and OnDestroy clears it through the setter.
    /// </summary>
    private static WeakReference _wrInstance;
    public static FamilyShop instance
    {
        get
        {
            // Resolves the weak reference through the ToOrigin extension. OnClose finds the panel
            // to destroy through this getter.
            return _wrInstance.ToOrigin<FamilyShop>();
        }
        set
        {
            _wrInstance = new WeakReference(value);
        }
    }

    /// <summary>
    /// Groups the child controls of one slot in a row prefab. AddScrollItem fills the fields by
    /// looking up names with the slot number, 1 to 3, appended, and UpdateItem writes the item's
    /// data into them.
    /// </summary>
    public class ItemControl
    {
        public dfPanel Item;
        public dfPanel SoldAll;
        public dfPanel Disable;
        public dfLabel Count;
        public dfLabel LeftCount;
        public dfLabel Name;
        public dfLabel Price;
        public dfLabel Limit;
        public dfSprite Icon;
        public dfSprite Debris;
        public dfSprite PriceSprite;
        public dfControl ExchangeBtn;
    }

    public dfControl     TipContent;
    public dfControl     TitleSprite;
    public dfControl     ScrollPanel;
    public dfControl     CTTitle;
    public dfControl     CTCount;
    public dfControl     TokenSprite;
    public dfButton     CloseBtn;

    private dfLabel         LimitedShopOpen;
    private dfButton        LimitedShopOpenBtn;
    private dfSprite        ShopRoleSprite;

    /// <summary>
    /// 1-based position of the last slot filled. In timed mode it is the key into itemListData; in
    /// normal mode it is the index within levelItemConfig, reset to 0 when a level runs out.
    /// </summary>
    private int _curItemCount = 0;
    private int _tokenType = 1;
    /// <summary>
    /// Reused for every purchase: ExchangeGoods fills it, SendBuyTokenItem may change its count,
    /// and RecvBuyResult reads it to show the prize, so it describes only the latest purchase.
    /// </summary>
    private ShopGoods exchangeData = new ShopGoods();
    /// <summary>
    /// 0-based index into itemConfig of the level being listed; slot tags and the level shown to
    /// players use curListLevel+1.
    /// </summary>
    private int curListLevel = 0;
    /// <summary>
    /// Normal mode holds the clan_shop_config array here, one inner array of goods per level;
    /// levelItemConfig is the inner array for curListLevel.
    /// </summary>
    private JArray  itemConfig;
    private JArray levelItemConfig;
    /// <summary>
    /// Latest timed-shop server message. It is read for is_open, goods_record and shop_data, and
    /// buy replies replace it.
    /// </summary>
    private Dictionary<string, object> shopMsg = new Dictionary<string,object>();
    private Dictionary<string, object> itemListData;

    /// <summary>
    /// Whether the timed shop is open. Start sets it from shopMsg and a successful RecvOpenResult
    /// sets it again. While it is false, every timed slot is disabled and purchases are refused.
    /// </summary>
    private bool isOpen = false;
    private bool canOpen = false;
    /// <summary>
    /// Orders already bought in the timed shop, from goods_record split on commas; each entry is
    /// compared as a string with a slot's Icon.Tag.
    /// </summary>
    private string[] hasBought;
    public enum shopType
    {
        normal = 1,
        timeLimited = 2,
    }

    /// <summary>
    /// Parent control kept from Create so InitResult can build the panel once the server answers.
    /// </summary>
    static dfControl root = null;

    /// <summary>
    /// Fills one slot and decides whether it can be bought. Timed mode reads price, stock and the
    /// first good (key "1") from the server entry. Normal mode reads the config entry, its per-VIP
    /// count limit and the role's buy record. Both modes end by setting name and icon from the
    /// good's object and attach types.
    /// </summary>
    public void UpdateItem(ItemControl itemControl,Dictionary<string, object> curTokenData,JObject curConfig = null)
    {
        int objType, attachType;
        if (type == (int)shopType.timeLimited)
        {
            itemControl.PriceSprite.SpriteName  =  "gold";
            // Each timed entry holds its goods under string keys; only key "1" is shown.
            Dictionary<string, object> itemData = ((Dictionary<string, object>)curTokenData["goods"].ToMsg())["1"].ToMsg();
            int price                           =  ((Dictionary<string, object>)curTokenData)["price"].ToInt();
            int curCount                        =  ((Dictionary<string, object>)curTokenData)["count"].ToInt();
            itemControl.LeftCount.Text          =  CommonUtil.Strcat(StrDict.GetStr("family_limited_shop_left"),curCount.ToString());
            itemControl.Price.Text              =  price.ToString();
            itemControl.Count.Text              =  itemData["attach_count"].ToString();
            objType                             =  itemData["object_type"].ToInt();
            attachType                          =  itemData["attach_type"].ToInt();
            bool hasBuy                         =  false;
            if (hasBought != null)
            {
                foreach (var boughtOrder in hasBought)
                {
                    // Icon.Tag holds the slot's 1-based order, so with goods_record "1,3" slots 1
                    // and 3 count as bought.
                    if (boughtOrder.Equals(((dfControl)itemControl.Icon).Tag.ToString()))
                    {
                        hasBuy = true;
                        break;
                    }
                }
            }
            // A blocked slot shows the Disable overlay and hides the exchange button. The reason
            // shown follows a fixed priority: not open first, then no stock, then already bought.
            if (!isOpen || curCount == 0 || hasBuy)
            {
                itemControl.Disable.IsVisible                  =    true;
                itemControl.Disable.IsInteractive              =    false;
                itemControl.ExchangeBtn.IsVisible              =    false;
                if (!isOpen)
                {
                    itemControl.Limit.Text                     =    StrDict.GetStr("family_limited_shop_not_open_tip_2");
                }
                else if(curCount == 0)
                {
                    itemControl.Limit.Text                     =    StrDict.GetStr("family_limited_shop_no_stock");
                }
                else if(hasBuy)
                {
                    itemControl.Limit.Text                     =    StrDict.GetStr("family_limited_shop_has_bought");
                }
                
                itemControl.Limit.Color                        =    new Color32(255,55,21,255);
                itemControl.Limit.IsVisible                    =    true;
            }
        }
        else
        {
            itemControl.PriceSprite.SpriteName   =               "contribution";
            itemControl.PriceSprite.Size         =               new Vector2(42f,43f);
            int price                            =               Convert.ToInt32(curConfig["price"]);
            JArray countList                     =               curConfig["count_limit"] as JArray;
            int vipLevel                         =               GameData.roleProperty.VipLevel;
            // count_limit holds one buy limit per VIP level, and levels past its end use the last
            // entry. With [1,2,3] and VIP 5, the index is min(2,5)=2, giving a limit of 3.
            int index                            =               Math.Min(countList.Count - 1,vipLevel);
            int curCount                         =               Convert.ToInt32(countList[index]);
            JArray goodsArray                    =               curConfig["goods"] as JArray;
            JObject itemData                     =               goodsArray[0] as JObject;
            itemControl.Price.Text               =               price.ToString();
            itemControl.Count.Text               =               Convert.ToInt32(itemData["attach_count"]).ToString();
            
            int bought                           =               0;
            // AddScrollItem sets this tag before the call. It carries the 1-based level and index,
            // which serve as string keys into shopBuyRecord.
            NormalGoodsTag tag                   =               itemControl.ExchangeBtn.Tag as NormalGoodsTag;
            if(tag != null)
            {
                string level                     =               tag.level.ToString();
                string index1                    =               tag.index.ToString();
                // The record maps level to a map of index to count bought; a missing level or
                // index counts as zero bought.
                Dictionary<string,object> record =               FamilyInfoData.Instance.RoleFamilyDataObject.shopBuyRecord;
                if(record != null && record.ContainsKey(level))
                {
                    Dictionary<string, object> bought1 =         record[level] as Dictionary<string, object>;
                    if(bought1 != null && bought1.ContainsKey(index1))
                    {
                        bought                               =       Convert.ToInt32(bought1[index1]);
                    }
                }
            }
            
            // Stored on the tag so ExchangeGoods can pass the remaining count to the purchase
            // panel as its limit. With a limit of 3 and 1 already bought, 2 remain.
            int left                             =               curCount - bought;
            tag.buyLimit                         =               left;
            itemControl.LeftCount.Text           =               CommonUtil.Strcat(StrDict.GetStr("family_limited_shop_left"),left.ToString());

            objType                              =               Convert.ToInt32(itemData["object_type"]);
            attachType                           =               Convert.ToInt32(itemData["attach_type"]);
            // curListLevel still points at this item's level here, because AddScrollItem advances
            // it only after this call. With family level 2, goods in the third config level show
            // that level 3 is needed. The level check takes priority over the stock check.
            if (curListLevel+1 > familyLevel)
            {
                itemControl.Disable.IsVisible                  =    true;
                itemControl.ExchangeBtn.IsVisible              =    false;
                itemControl.Limit.Text                         =    CommonUtil.Strcat(StrDict.GetStr("family_limited_shop_need_level"), (curListLevel+1).ToString());
                itemControl.Limit.Color                        =    new Color32(255,55,21,255);
                itemControl.Limit.IsVisible                    =    true;
            }
            else if (left <= 0)
            {
                itemControl.Disable.IsVisible                  =    true;
                itemControl.Disable.IsInteractive              =    false;
                itemControl.ExchangeBtn.IsVisible              =    false;
                itemControl.Limit.Text                         =    StrDict.GetStr("family_limited_shop_no_stock");
                itemControl.Limit.Color                        =    new Color32(255,55,21,255);
                itemControl.Limit.IsVisible                    =    true;
            }
        }

        // Only object types 5, 4, 6, 17 and 10 get a name and icon; any other type leaves the
        // prefab's name and icon as they are. Types 17 and 10 also get the hero_fragment overlay,
        // and the others clear it.
        bool showIcon = false;
        if (objType == 5)
        {
            showIcon = true;
            itemControl.Debris.SpriteName = string.Empty;
        }
        else if (objType == 4)
        {
            showIcon = true;
            itemControl.Debris.SpriteName = string.Empty;
        }
        else if (objType == 6)
        {
            showIcon = true;
            itemControl.Debris.SpriteName = string.Empty;
        }
        else if (objType == 17)
        {
            showIcon = true;
            itemControl.Debris.SpriteName = "hero_fragment";
        }
        else if (objType == 10)
        {
            showIcon = true;
            itemControl.Debris.SpriteName = "hero_fragment";
        }
        if (showIcon)
        {
            itemControl.Name.Text = CommonUtil.GetObjectName(objType, attachType);
            CommonUtil.SetIcon(itemControl.Icon, objType, attachType);
        }
    }
    
    /// <summary>
    /// Appends up to two rows of three slots per call. It keeps its position in _curItemCount and
    /// curListLevel, so repeated calls from OnScrollEnd continue where the last one stopped.
    /// Normal-mode goods flow across levels without gaps: if level 1 has two goods, a row shows
    /// both and then the first good of level 2 in its third slot.
    /// </summary>
    public void AddScrollItem()
    {
        for (int i = 1; i <= 2; i++)
        {
            // Stops once every timed entry has been placed, so a row is added only when at least
            // one entry is left.
            if(type == (int)shopType.timeLimited && _curItemCount >= itemListData.Count)
            {
                return;
            }
            if (type == (int)shopType.normal)
            {
                // Nothing is left once curListLevel has moved past the last level.
                if(itemConfig.Count <= curListLevel)
                {
                    return;
                }
                // Moves to the next level when the current one is used up; if no level is left, no
                // row is added.
                if(_curItemCount >= levelItemConfig.Count)
                {
                    curListLevel++;
                    _curItemCount = 0;
                    if(itemConfig.Count <= curListLevel)
                    {
                        return;
                    }
                    levelItemConfig = itemConfig[curListLevel] as JArray;
                }
            }
            dfControl prize = ScrollPanel.AddPrefab("UIPanel/Family/Shop/FamilyLimitedShopItem");
            for (int i2 = 1; i2 <= 3; i2++)
            {
                // Incremented for every slot, including hidden ones, so it also serves as the
                // 1-based key of the entry for this slot.
                _curItemCount++;
                ItemControl control = new ItemControl();
                control.Item = prize.Find("Item" + i2) as dfPanel;
                control.SoldAll = prize.Find("SoldAll" + i2) as dfPanel;
                control.Disable = prize.Find("Disable" + i2) as dfPanel;
                control.Count = prize.Find("Count" + i2) as dfLabel;
                control.LeftCount = prize.Find("LeftCount" + i2) as dfLabel;
                control.Name = prize.Find("Name" + i2) as dfLabel;
                control.Price = prize.Find("Price" + i2) as dfLabel;
                control.Limit = prize.Find("Limit" + i2) as dfLabel;
                control.Icon = prize.Find("Icon" + i2) as dfSprite;
                control.Debris = prize.Find("Debris" + i2) as dfSprite;
                control.PriceSprite = prize.Find("PriceSprite" + i2) as dfSprite;
                control.ExchangeBtn = prize.Find("ExchangeBtn" + i2);
                // Timed mode shows at most four goods. With five entries, the first row shows 1 to
                // 3 and the second shows 4 and hides slots 5 and 6. The next call then returns,
                // because the count (6) has reached the entry count.
                if(type == (int)shopType.timeLimited && _curItemCount <= itemListData.Count && _curItemCount <= 4)
                {
                    control.Item.IsVisible = true;
                    // The tag stores the 1-based order. ExchangeGoods and ShowGoodsDetail use it
                    // as the itemListData key, and UpdateItem compares it with goods_record.
                    control.ExchangeBtn.Tag = _curItemCount;
                    control.ExchangeBtn.Click += ExchangeGoods;
                    control.Icon.Tag = _curItemCount;
                    control.Icon.Click += ShowGoodsDetail;
                    UpdateItem(control,(Dictionary<string, object>)itemListData[_curItemCount.ToString()].ToMsg(),null);
                }
                else if (type == (int)shopType.normal && itemConfig.Count > curListLevel && _curItemCount <= levelItemConfig.Count)
                {
                    control.Item.IsVisible = true;
                    // Tags are set before UpdateItem runs, because UpdateItem reads the exchange
                    // tag and writes buyLimit into it.
                    control.ExchangeBtn.Tag = new NormalGoodsTag(curListLevel+1,_curItemCount);
                    control.ExchangeBtn.Click += ExchangeGoods;
                    control.Icon.Tag = new NormalGoodsTag(curListLevel+1, _curItemCount);
                    control.Icon.Click += ShowGoodsDetail;
                    UpdateItem(control,null,levelItemConfig[_curItemCount-1] as JObject);
                    // After the last good of a level, counting restarts at the next level so the
                    // remaining slots of this row continue there. Past the final level, the next
                    // slots fail the check above and are hidden.
                    if(_curItemCount == levelItemConfig.Count)
                    {
                        _curItemCount = 0;
                        curListLevel++;
                        if(itemConfig.Count > curListLevel)
                        {
                            levelItemConfig = itemConfig[curListLevel] as JArray;
                        }
                    }
                }
                else
                {
                    // A slot with no good left stays in the row but is hidden.
                    control.Item.IsVisible = false;
                }
            }
        }
    }

    int familyLevel;
    /// <summary>
    /// Rebuilds the whole panel from the current mode and data. It resets paging to the first level
    /// and item, reads the family level used to lock goods, clears the scroll panel and adds the
    /// first rows. Start calls it, and so do the purchase and opening replies, so the list and
    /// balances are redrawn from fresh data each time.
    /// </summary>
    public void UpdateUI()
    {
        _curItemCount                   =                 0;
        curListLevel                    =                 0;
        familyLevel                     =                 FamilyInfoData.Instance.OwnerFamilyInfo.InfoBase.Level;
        if (type == (int)shopType.timeLimited && shopMsg.ContainsKey("goods_record"))  //由以前已得物品字符串制成数组
        {
            string goodsRecord                  =                 shopMsg["goods_record"].ToString();
            if(!goodsRecord.Equals(string.Empty))
            {
                hasBought               =                  goodsRecord.Split(',');
            }
        }
        (ScrollPanel  as dfScrollPanel).RegisterScrollEndHandler(OnScrollEnd);
        // Old rows are removed before AddScrollItem starts again from the first entry.
        ScrollPanel.RemoveAllControl();
        
        if (type == (int)shopType.normal)
        {
            (TipContent     as dfRichTextLabel).Text     =      StrDict.GetStr("family_shop_tip");
            (TitleSprite    as dfLabel).Text             =      "family_shop_title";
            (TokenSprite    as dfSprite).SpriteName      =      "contribution";           
            (TokenSprite    as dfSprite).Size            =      new Vector2(42f, 43f);
            (CTCount        as dfLabel).Text             =      GameData.roleProperty.Contribution.ToString();
            LimitedShopOpen.Text                         =      string.Empty;
            // Level 0 is listed first; AddScrollItem moves on through later levels.
            itemConfig                                   =      JSONConfigManager.GetArrayConfigData("clan_shop_config");
            levelItemConfig                              =      itemConfig[curListLevel] as JArray;
        }
        else if (type == (int)shopType.timeLimited)
        {
            (TipContent      as dfRichTextLabel).Text    =       StrDict.GetStr("family_limited_shop_tip");
            (TokenSprite     as dfSprite).SpriteName     =       "gold";
            (TitleSprite     as dfLabel).Text            =       "family_limited_shop_title";
            CTTitle.IsVisible                            =       false;
            (CTCount         as dfLabel).Text            =       GameData.roleProperty.GoldCoin.ToString();
            CTCount.RelativePosition                     =       new Vector2(3.0f,1.0f);
            ShopRoleSprite.SpriteName                    =       "family_limit_portrait";
            ShopRoleSprite.Size                          =       new Vector2(312f,306f);
            if (isOpen)
            {
                LimitedShopOpen.Text                     =       "open";
            }
            else
            {
                LimitedShopOpen.Text                     =       "close";  
                int jobType                              =       FamilyInfoData.Instance.RoleFamilyDataObject.JobType;//玩家帮贡等级，无权或帮贡不符合数值时无法开启
                // The open button is shown only from job type 3 upward; RecvOpenResult hides it
                // again once the shop opens.
                if(jobType >= 3)
                {
                    LimitedShopOpenBtn.Text              =       StrDict.GetStr("family_limited_shop_open");
                    LimitedShopOpenBtn.IsVisible         =       true;
                }

            }
            // Server entries are keyed "1", "2" and so on, and AddScrollItem and the click
            // handlers look them up by order.
            itemListData                                 =       shopMsg["shop_data"] as Dictionary<string,object>;
        }

        AddScrollItem();
    }

    /// <summary>
    /// Handles replies to both purchase messages registered in Awake. A response_type of 0 means
    /// success, and the prize is built from exchangeData, so it reflects the purchase made last. A
    /// failed reply still refreshes the list when it carries shop_data.
    /// </summary>
    public void RecvBuyResult(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        FamilyHomeUI.Instance.ShowFamilyInfo();
        int responseType = Convert.ToInt32(msg["response_type"]);
        if (responseType == 0)
        {
            PrizeTable pt = new PrizeTable();
            pt.objectType = exchangeData.objectType;
            pt.attachType = exchangeData.attachType;
            pt.attachCount = exchangeData.attachCount;
            List<PrizeTable> prizeList = new List<PrizeTable>() { pt };
            CommonUtil.DisplayPrize(gameObject, prizeList, "purchase_success");
            if (type == (int)shopType.timeLimited)
            {
                // In timed mode the reply replaces shopMsg, so it supplies the shop_data and
                // goods_record used by the rebuild.
                shopMsg          =        msg;
            }
            else
            {
                (CTCount as dfLabel).Text = GameData.roleProperty.Contribution.ToString();
            }
            UpdateUI();
        }
        else if (msg.ContainsKey("shop_data"))
        {
            shopMsg = msg;
            UpdateUI();
        }
        
    }

    /// <summary>
    /// On success, marks the timed shop open both here and on the family info, hides the open
    /// button and rebuilds the list so slots become buyable. OnDestroy later checks the family info
    /// flag.
    /// </summary>
    public void RecvOpenResult(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        int responseType = Convert.ToInt32(msg["response_type"]);
        if (responseType == 0)
        {
            isOpen                          =   true;
            LimitedShopOpenBtn.IsVisible    =   false;
            LimitedShopOpen.Text            =   "open";
            UpdateUI();
            FamilyInfoData.Instance.OwnerFamilyInfo.IsLimitedShopOpen = true;
            
        }
    }

    /// <summary>
    /// Callback given to the purchase panels. A timed purchase sends only the order. A normal
    /// purchase sends the level and index saved in itemToBuy by ExchangeGoods, plus the chosen
    /// count, which is also written into exchangeData so the success prize shows it.
    /// </summary>
    void SendBuyTokenItem(int order, int buyCount)
    {
        // RecvBuyResult stops this wait overlay when the reply arrives.
        WaitUIHandle.Start(10, "wait_server_tip_default");
        Dictionary<string, object> msg;
        if (type == (int)shopType.timeLimited)
        {
            msg = new Dictionary<string, object>();
            msg.Add("goods_id", order);
            Network.SendCommonMsg(eMsgEventID.eShopTokenExchange, msg);
        }
        else
        {
            exchangeData.attachCount    =   buyCount;
            msg                         =   new Dictionary<string, object>();
            msg.Add("goods_id", itemToBuy.index);
            msg.Add("level", itemToBuy.level);
            msg.Add("count", buyCount);
            Network.SendCommonMsg(eMsgEventID.eSClanBuyGoods, msg);
        }

    }
    /// <summary>
    /// Slot picked by the last normal-mode ExchangeGoods; it is read later, when the panel
    /// confirms.
    /// </summary>
    NormalGoodsTag itemToBuy;
    /// <summary>
    /// Click handler for a slot's exchange button. It reads the good from the slot's tag, checks
    /// the balance (gold for timed, contribution for normal), fills exchangeData and opens a
    /// confirm panel. Nothing is sent until that panel calls SendBuyTokenItem.
    /// </summary>
    public void ExchangeGoods(dfControl control, dfMouseEventArgs args)
    {
        if (type == (int)shopType.timeLimited)
        {
            int order                       =               Convert.ToInt32(control.Tag);
            if(!isOpen)
            {
                CommonUtil.DisplayHint("family_limited_shop_not_open_tip");
                return;
            }
            Dictionary<string, object> itemData             =               ((Dictionary<string, object>)((Dictionary<string, object>)itemListData[order.ToString()].ToMsg())["goods"].ToMsg())["1"].ToMsg();
            int objType                                     =               (itemData)["object_type"].ToInt();
            int attachType                                  =               (itemData)["attach_type"].ToInt();
            int attachCount                                 =               itemData["attach_count"].ToInt(); 
            int price                                       =               ((Dictionary<string, object>)itemListData[order.ToString()].ToMsg())["price"].ToInt(); 
            int curCount                                    =               ((Dictionary<string,object>)itemListData[order.ToString()].ToMsg())["count"].ToInt();
            if (GameData.roleProperty.GoldCoin < price)
            {
                MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
                return;
            }
            exchangeData.order                              =               order;
            exchangeData.typeID                             =               0;
            exchangeData.soldOut                            =               false;
            exchangeData.buyCount                           =               1;
            exchangeData.shopType                           =               "family_limited_shop";
            exchangeData.objectType                         =               objType;
            exchangeData.attachType                         =               attachType;
            exchangeData.attachCount                        =               attachCount;
            exchangeData.priceType                          =               0;
            exchangeData.price                              =               price;
            ExchangeTipsPanel.Create(gameObject,exchangeData,SendBuyTokenItem);
        }
        else
        {
            NormalGoodsTag tag                              =               (NormalGoodsTag)control.Tag;
            // Tag values are 1-based, so level 2, index 3 reads itemConfig[1][2].
            JObject curConfig                               =       (itemConfig[tag.level - 1] as JArray)[tag.index-1   ] as JObject;
            int price                                       =               Convert.ToInt32(curConfig["price"]);
            JArray goodsArray                               =               curConfig["goods"] as JArray;
            JObject itemData                                =               goodsArray[0] as JObject;
            int objType                                     =               Convert.ToInt32(itemData["object_type"]);
            int attachType                                  =               Convert.ToInt32(itemData["attach_type"]);
            int attachCount                                 =               Convert.ToInt32(itemData["attach_count"]);
            if (GameData.roleProperty.Contribution < price)
            {
                CommonUtil.DisplayHint("notenoughcontribution");
                return;
            }

            exchangeData.order                              =               0;
            exchangeData.typeID                             =               0;
            exchangeData.soldOut                            =               false;
            exchangeData.buyCount                           =               1;
            exchangeData.shopType                           =               "family_shop";
            exchangeData.objectType                         =               objType;
            exchangeData.attachType                         =               attachType;
            exchangeData.attachCount                        =               attachCount;
            exchangeData.priceType                          =               (int)RechargeConfigManager.PropertyType.Contribution;
            exchangeData.price                              =               price;
            // UpdateItem set buyLimit when the slot was drawn.
            exchangeData.limit                              =               tag.buyLimit;
            exchangeData.limitDes                           =               string.Empty;

            itemToBuy = tag;
            ExchangePatchPanel.Create(gameObject,exchangeData,SendBuyTokenItem);
        }
    }
    /// <summary>
    /// Identifies a normal-mode good by its 1-based level and 1-based index within that level, the
    /// same values sent to the server; buyLimit holds the remaining count.
    /// </summary>
    class NormalGoodsTag
    {
        public int level;
        public int index;
        public int buyLimit;
        public NormalGoodsTag(int l, int i)
        {
            this.level = l;
            this.index = i;
        }
    }

    /// <summary>
    /// Asks the server to open the timed shop; the reply goes to RecvOpenResult.
    /// </summary>
    public void OpenLimitedShop(dfControl control, dfMouseEventArgs args)
    {
        WaitUIHandle.Start(10, "wait_server_tip_default");
        Dictionary<string,object> msg                              =           new Dictionary<string,object>();
        
        msg.Add("flag",1);
        Network.SendCommonMsg(eMsgEventID.eShopOpenLimitedShop,msg);
     }

    /// <summary>
    /// Shows the info view for the clicked good, finding it from the Icon tag the same way
    /// ExchangeGoods does.
    /// </summary>
    public void ShowGoodsDetail(dfControl control, dfMouseEventArgs args)
    {
        int objType;
        int attachType;
        if (type == (int)shopType.timeLimited)
        {
            int order                                   =       Convert.ToInt32(control.Tag);
            Dictionary<string, object> itemData         =       ((Dictionary<string, object>)((Dictionary<string, object>)itemListData[order.ToString()].ToMsg())["goods"].ToMsg())["1"].ToMsg();
            objType                                     =       itemData["object_type"].ToInt();
            attachType                                  =       itemData["attach_type"].ToInt();
        }
        else
        {
            NormalGoodsTag tag                          =       (NormalGoodsTag)control.Tag;
            JObject curConfig                           =       (itemConfig[tag.level -1] as JArray)[tag.index-1] as JObject;
            int price                                   =       Convert.ToInt32(curConfig["price"]);
            JArray goodsArray                           =       curConfig["goods"] as JArray;
            JObject itemData                            =       goodsArray[0] as JObject;
            objType                                     =       Convert.ToInt32(itemData["object_type"]);
            attachType                                  =       Convert.ToInt32(itemData["attach_type"]);
        }
        CommonUtil.ShowInfo(objType,attachType);
    }

    public void OnClose(dfControl         control,
                      dfMouseEventArgs  args)
    {
        // Destroying the panel runs OnDestroy, which unregisters the handlers and clears instance.
        Destroy(instance.gameObject);
        FamilyHomeUI.Instance.ShowFamilyInfo();
    }

    /// <summary>
    /// Binds the child controls by path under the panel and hooks up the close and open buttons.
    /// Start calls it before UpdateUI, which uses these controls.
    /// </summary>
    public void InitControl()
    {
        TipContent         =        transform.Find("ShopTip/TipContent").gameObject.GetComponent<dfControl>();
        TitleSprite        =        transform.Find("TitlePanel/TitleSprite").gameObject.GetComponent<dfControl>();
        ScrollPanel        =        transform.Find("ScrollPanel").gameObject.GetComponent<dfControl>();
        CTTitle            =        transform.Find("CurrentGhostPanel/FamilyContribution").gameObject.GetComponent<dfControl>();
        CTCount            =        transform.Find("CurrentGhostPanel/CTCount").gameObject.GetComponent<dfControl>();
        TokenSprite        =        transform.Find("CurrentGhostPanel/TokenSprite").gameObject.GetComponent<dfControl>();
        
        ShopRoleSprite     =        transform.Find("Role").gameObject.GetComponent<dfSprite>();
        LimitedShopOpen    =        transform.Find("LimitedShopOpen").gameObject.GetComponent<dfLabel>();
        LimitedShopOpenBtn =        transform.Find("LimitedShopOpenBtn").gameObject.GetComponent<dfButton>();
        CloseBtn           =        transform.Find("CloseBtn").GetComponent<dfButton>();
        CloseBtn.Click    +=        OnClose;
        LimitedShopOpenBtn.Click  +=      OpenLimitedShop;
    }

    /// <summary>
    /// Scroll-end handler registered in UpdateUI; it adds the next rows.
    /// </summary>
    public void OnScrollEnd(dfControl control)
    {
        AddScrollItem();
    }

    /// <summary>
    /// Registers the reply handlers as soon as the component is added; OnDestroy removes the same
    /// three.
    /// </summary>
    void Awake()
    {
        MsgHandler.RegistRequestFun(eMsgRequestType.eEMClanBuyGoods, RecvBuyResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.eMsgRequestShopExchange, RecvBuyResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.eEMShopOpenLimitedShop,RecvOpenResult);
    }

    // Use this for initialization
    void Start()
    {
        FamilyHomeUI.Instance.SetCameraAnimation(false);
        if (type == (int)shopType.timeLimited)
        {
            // InitResult sets shopMsg right after AddComponent, and Start runs after that, so the
            // timed message is already present here.
            isOpen                                          =       shopMsg["is_open"].ToBool();
        }
        
        InitControl();
        UpdateUI();
    }

    /// <summary>
    /// Undoes the registrations from Awake and InitControl, turns camera animation back on and
    /// clears the static instance.
    /// </summary>
    void OnDestroy()
    {
        FamilyHomeUI.Instance.SetCameraAnimation(true);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eEMClanBuyGoods, RecvBuyResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgRequestShopExchange, RecvBuyResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eEMShopOpenLimitedShop,RecvOpenResult);
        CloseBtn.Click    -=        OnClose;
        LimitedShopOpenBtn.Click  -=      OpenLimitedShop;
        instance = null;
        if (FamilyInfoData.Instance.OwnerFamilyInfo.IsLimitedShopOpen)
        {
            // When the timed shop is open, stores TimeUtil.GetNewDay() under a key built from the
            // role ID; the home UI's tip is refreshed afterwards.
            PlayerPrefs.SetInt(string.Format("{0}_LimitShopTime", GameData.roleProperty.ID), TimeUtil.GetNewDay());

        }
        if(FamilyHomeUI.Instance != null)
        {
            FamilyHomeUI.Instance.RefreshTip();
        }
    }
    /// <summary>
    /// Handles the timed-shop data reply requested by Create. It unregisters itself first so a
    /// later reply does not build another panel. It then builds the panel under root, attaches this
    /// component and hands it the reply as shopMsg.
    /// </summary>
    public static void InitResult(Dictionary<string, object> msg)
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eEMShopLimitedGoodsMsg, InitResult);
        dfControl rootCtl                                        =       root.GetComponent<dfControl>();
        dfControl shopPanel                                         =       rootCtl.AddPrefabConcentric("UIPanel/Family/Shop/FamilyShop");
        _wrInstance                                           =       new WeakReference(shopPanel.gameObject.AddComponent<FamilyShop>());
        instance.shopMsg                                      =       msg;
        // Both creation paths add the same offset to the panel.
        shopPanel.RelativePosition                                 +=       new Vector3(10,20,0);
    }
    

    /// <summary>
    /// Entry point that stores the parent and mode in statics. The timed mode first requests its
    /// goods and defers building to InitResult; the normal mode needs only local config and builds
    /// the panel at once.
    /// </summary>
    public static void Create(dfControl r,int sType)
    {
        root = r;
        type = sType;
        if (type == (int)shopType.timeLimited)
        {
            Dictionary<string, object> msg                =       new Dictionary<string, object>();
            msg["flag"]                                   =       1;
            Network.SendCommonMsg(eMsgEventID.eShopLimitedGoodsMsg, msg);
            MsgHandler.RegistRequestFun(eMsgRequestType.eEMShopLimitedGoodsMsg, InitResult);
        }
        else
        {
            dfControl rootCtl                                =       root.GetComponent<dfControl>();
            dfControl shopPanel                                 =       rootCtl.AddPrefabConcentric("UIPanel/Family/Shop/FamilyShop");
            _wrInstance                                   =       new WeakReference(shopPanel.gameObject.AddComponent<FamilyShop>());
            shopPanel.RelativePosition                         +=       new Vector3(10,20,0);
        }

       
    }

}

/// <summary>
/// Purchase details shared with the exchange panels and read back by RecvBuyResult to show the
/// prize. Within ExchangeGoods, limit and limitDes are set only for normal purchases.
/// </summary>
public class ShopGoods
{
    public int typeID;
    public int order;
    public bool soldOut;
    public string shopType;
    public int attachCount;
    public int objectType;
    public int attachType;
    public int price;
    public int priceType;
    public int buyCount;
    public int limit;
    public string limitDes = string.Empty;
}
