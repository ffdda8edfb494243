/*
 * Runs a shop panel where goods are bought with a token currency. Create adds the panel prefab and
 * stores the role's purchase data, Awake registers for buy replies, and Start looks up the child
 * controls and builds the list. UpdateUI uses CanBuy to filter the configured goods for the
 * current token type, and AddScrollItem adds them in rows of three, loading more each time the
 * scroll reaches its end. Clicking an exchange button checks the currency and opens a purchase
 * panel that calls SendBuyTokenItem. The server reply, RecvBuyTokenResult, shows the prize,
 * replaces the role data and rebuilds the list, so list positions stored in button tags are only
 * valid until the next rebuild.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using ItemControl = FamilyShop.ItemControl;

public class TokenShopUIHandle : MonoBehaviour
{
    public dfControl TipContent;
    public dfControl TitleSprite;
    public dfControl ScrollPanel;
    public dfControl CTCount;
    public dfControl TokenSprite;
    public dfButton CloseBtn;

    /// <summary>
    /// Goods shown for the current token type, after filtering; control tags hold positions in this
    /// list, and each entry is stamped with "item_index", its 1-based position in the config.
    /// </summary>
    JArray _shopItemList = new JArray();
    /// <summary>
    /// Token type, starting at 1; it picks the config sub-array (index _tokenType - 1), the
    /// "token_shop" key, the price icon and which currency ExchangeGoods checks.
    /// </summary>
    int _tokenType = 1;
    /// <summary>
    /// Number of _shopItemList entries already placed in the scroll panel; UpdateUI resets it to 0
    /// when it clears the rows.
    /// </summary>
    int _curItemCount = 0;
    /// <summary>
    /// Server data: "token_shop" maps a token type string to a dictionary keyed by limit type,
    /// whose "item_list" maps a 1-based item index to the count already bought.
    /// </summary>
    Dictionary<string, object> _roleItemData = null;
    /// <summary>
    /// Reused for each purchase: ExchangeGoods fills it and RecvBuyTokenResult reads it to show
    /// what was bought.
    /// </summary>
    ShopGoods exchangeData = new ShopGoods();

    /// <summary>
    /// A weak reference, so the static field does not keep a destroyed panel alive; assigning null
    /// stores a new weak reference to null.
    /// </summary>
    static WeakReference _wrInstance = null;
    public static TokenShopUIHandle instance
    {
        get { return _wrInstance.ToOrigin<TokenShopUIHandle>( null ); }
        set { _wrInstance = new WeakReference(value); }
    }

    /// <summary>
    /// Checks the item's condition array, which holds [limit key, cap], against the recorded
    /// purchases, and returns false only when the bought count has reached the cap. Example: cap 5
    /// with item_list["3"] = 5 gives false, so UpdateUI leaves item 3 out of the list.
    /// </summary>
    public bool CanBuy( int orderIndex, JObject jItemObject, Dictionary<string, object> curTokenData )
    {
        JArray condition = jItemObject["condition"] as JArray;
        string key = Convert.ToString( condition[0] );
        int buyCap = Convert.ToInt32( condition[1] );

        // A cap of 0 means the item has no purchase limit.
        if ( buyCap == 0 )
            return true;

        // A nonzero cap with no entry for this limit key means nothing has been bought yet.
        if ( !curTokenData.ContainsKey( key ) )
            return true;
        Dictionary<string, object> dict = curTokenData[key] as Dictionary<string, object>;
        // A limit entry with no "item_list" means nothing has been bought under that limit.
        if ( !dict.ContainsKey( "item_list" ) )
            return true;
        
        Dictionary<string, object> item_list = dict["item_list"] as Dictionary<string, object>;
        if ( !item_list.ContainsKey( orderIndex.ToString() ) )
            return true;
        
        // A missing count was handled above, so this compares a recorded count with the cap.
        if ( Convert.ToInt32( item_list[orderIndex.ToString()] ) < buyCap )
            return true;

        return false;
    }

    /// <summary>
    /// Fills one slot from a shop entry and writes "limit" and "limit_des" back into that entry,
    /// and ExchangeGoods later passes them to the purchase panel.
    /// </summary>
    public void UpdateItem( ItemControl itemControl, int curIndex, Dictionary<string, object> curTokenData, JObject shopData )
    {
        if ( _tokenType == 1 )
            itemControl.PriceSprite.SpriteName = "reputation_icon";
        else if ( _tokenType == 2 )
            itemControl.PriceSprite.SpriteName = "dianliang";

        JObject itemInfo = shopData["item_info"] as JObject;
        JArray condition = shopData["condition"] as JArray;
        string tokenCost = shopData["token_cost"].ToString();

        itemControl.Count.Text = CommonUtil.Strcat( "x{0}", itemInfo["attach_count"] );
        itemControl.Price.Text = tokenCost;

        string limitText = string.Empty;
        // Limit types 2, 3 and 4 select total, weekly and daily label text; any other type leaves
        // the label prefix empty.
        int limitType = Convert.ToInt32( condition[0] );
        if ( 2 == limitType )
            limitText = "exchange_limit_total";
        else if ( 3 == limitType )
            limitText = "exchange_limit_week";
        else if ( 4 == limitType )
            limitText = "exchange_limit_day";
        
        Dictionary<string, object> item_dict = null;
        Dictionary<string, object> itemList = null;

        string key = Convert.ToString( limitType );
        if ( curTokenData.ContainsKey( key ) )
        {
            item_dict = curTokenData[key] as Dictionary<string, object>;
            if ( item_dict.ContainsKey( "item_list" ) )
                itemList = item_dict["item_list"] as Dictionary<string, object>;
        }

        // The limit label is shown only if the server data has an "item_list" for this limit type;
        // otherwise "limit" and "limit_des" are not written for this entry.
        if ( itemList != null )
        {
            itemControl.Limit.IsVisible = true;
            string strIndex = Convert.ToString( shopData["item_index"] );

            if ( itemList.ContainsKey( strIndex ) )
            {
                // Remaining purchases are the cap minus the count bought; for example, cap 5 with
                // 2 bought leaves 3.
                int surplus = Convert.ToInt32( condition[1] ) - Convert.ToInt32( itemList[strIndex] );
                string text = CommonUtil.Strcat( StrDict.GetStr( limitText ), surplus );
                itemControl.Limit.Text = text;

                shopData["limit"] = surplus;
                shopData["limit_des"] = text;

                // With nothing left, the slot shows the sold-out marker, hides the exchange button
                // and tints the slot and icon.
                if ( surplus == 0 )
                {
                    itemControl.SoldAll.IsVisible = true;
                    itemControl.ExchangeBtn.IsVisible = false;

                    itemControl.Item.BackgroundColor = new Color( 200, 200, 200, 255 );
                    itemControl.Icon.Color = new Color( 200, 200, 200, 255 );
                }
            }
            else
            {
                // The item has no recorded purchases yet, so the whole cap remains.
                int allLimit = Convert.ToInt32( condition[1] );
                string text = CommonUtil.Strcat( StrDict.GetStr( limitText ), allLimit );
                itemControl.Limit.Text = text;
                shopData["limit"] = Convert.ToInt32( condition[1] );
                shopData["limit_des"] = text;
            }
        }
        else
        {
            itemControl.Limit.IsVisible = false;
            itemControl.SoldAll.IsVisible = false;
        }

        int objectType = Convert.ToInt32( itemInfo["object_type"] );
        int attachType = Convert.ToInt32( itemInfo["attach_type"] );
        bool show_temp = false;

        // Only these four object types set the name, icon and debris marker: hero and ghost debris
        // get a fragment sprite, and equip stars clear it. Any other type leaves these controls as
        // they are in the prefab.
        if ( ( int )TableCommon.eObjectType.mountEquipStar == objectType )
        {
            show_temp = true;
            itemControl.Debris.SpriteName = string.Empty;
        }
        else if ( ( int )TableCommon.eObjectType.superEquipStar == objectType )
        {
            show_temp = true;
            itemControl.Debris.SpriteName = string.Empty;
        }
        else if ( ( int )TableCommon.eObjectType.heroDebris == objectType )
        {
            show_temp = true;
            itemControl.Debris.SpriteName = "hero_fragment";
        }
        else if ( ( int )TableCommon.eObjectType.ghostDebris == objectType )
        {
            show_temp = true;
            itemControl.Debris.SpriteName = "hero_fragment";
        }

        if ( show_temp )
        {
            itemControl.Name.Text = CommonUtil.GetObjectName( objectType, attachType );
            CommonUtil.SetIcon( itemControl.Icon, objectType, attachType, false );
        }
    }

    /// <summary>
    /// Adds up to two row prefabs of three slots each, so up to six goods per call, and hides any
    /// unused slots in the last row. Example: with 8 goods, the first call places 6; the next call
    /// places a row with 2 goods and 1 hidden slot, then returns at the second row's check.
    /// </summary>
    public void AddScrollItem()
    {
        if ( _curItemCount >= _shopItemList.Count )
            return;

        Dictionary<string, object> token_shop = _roleItemData["token_shop"] as Dictionary<string, object>;
        Dictionary<string, object> curTokenData = token_shop[_tokenType.ToString()] as Dictionary<string, object>;

        for ( int row = 1; row <= 2; ++row )
        {
            // Stops before adding a row that would have no goods in it.
            if ( _curItemCount >= _shopItemList.Count )
            {
                return;
            }

            // The row prefab's children are named with suffixes 1 to 3, one set per slot.
            dfControl item = ScrollPanel.AddPrefab( "UIPanel/Shop/TokenShopItem" );
            for ( int i = 1; i <= 3; ++i )
            {
                ItemControl itemControl = new ItemControl();
                itemControl.Item = item.Find( "Item" + i ) as dfPanel;
                itemControl.SoldAll = item.Find( "SoldAll" + i ) as dfPanel;
                itemControl.Disable = item.Find( "Disable" + i ) as dfPanel;
                itemControl.Count = item.Find( "Count" + i ) as dfLabel;
                itemControl.Name = item.Find( "Name" + i ) as dfLabel;
                itemControl.Price = item.Find( "Price" + i ) as dfLabel;
                itemControl.Limit = item.Find( "Limit" + i ) as dfLabel;
                itemControl.Icon = item.Find( "Icon" + i ) as dfSprite;
                itemControl.Debris = item.Find( "Debris" + i ) as dfSprite;
                itemControl.PriceSprite = item.Find( "PriceSprite" + i ) as dfSprite;
                itemControl.ExchangeBtn = item.Find( "ExchangeBtn" + i );

                if ( _curItemCount < _shopItemList.Count )
                {
                    itemControl.Item.IsVisible = true;
                    // The tag holds the position in _shopItemList, which ExchangeGoods and
                    // ShowGoodsDetail use to find the entry.
                    itemControl.ExchangeBtn.Tag = _curItemCount;
                    itemControl.ExchangeBtn.Click += ExchangeGoods;

                    itemControl.Icon.Tag = _curItemCount;
                    itemControl.Icon.Click += ShowGoodsDetail;

                    UpdateItem( itemControl, _curItemCount, curTokenData, _shopItemList[_curItemCount] as JObject );
                    _curItemCount++;
                }
                else
                {
                    itemControl.Item.IsVisible = false;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole panel from _roleItemData and the config. It runs at Start and again after
    /// each successful purchase.
    /// </summary>
    public void UpdateUI()
    {
        _curItemCount = 0;

        ( TipContent as dfRichTextLabel ).Text = StrDict.GetStr( "shengwangshopsuoming" );
        ( ScrollPanel as dfScrollPanel ).RegisterScrollEndHandler( OnScrollEnd );

        // Removes the old rows, which matches _curItemCount being reset to 0 above.
        ScrollPanel.RemoveAllControl();

        // Token type 1 shows Reputation and any other type shows Exploit; the sprite and title are
        // the same in both branches.
        if ( _tokenType == 1 )
        {
            ( CTCount as dfLabel ).Text = Convert.ToString( GameData.roleProperty.Reputation );
            ( TokenSprite as dfSprite ).SpriteName = "reputation_icon";
            ( TitleSprite as dfLabel ).Text = "shengwang_shop";
        }
        else
        {
            ( CTCount as dfLabel ).Text = Convert.ToString( GameData.roleProperty.Exploit );
            ( TokenSprite as dfSprite ).SpriteName = "reputation_icon";
            ( TitleSprite as dfLabel ).Text = "shengwang_shop";
        }

        // Expects "token_shop" to have an entry for the current token type.
        Dictionary<string, object> token_shop = _roleItemData["token_shop"] as Dictionary<string, object>;
        Dictionary<string, object> curTokenData = token_shop[_tokenType.ToString()] as Dictionary<string, object>;

        // Rebuilding the list invalidates positions stored in tags on the old rows, which
        // RemoveAllControl has just removed.
        _shopItemList.Clear();

        JArray jShopItemList = JSONConfigManager.GetArrayConfigData( "token_shop" );
        // The "token_shop" config is an array of arrays, one per token type.
        JArray jTokenShop = jShopItemList[_tokenType - 1] as JArray;

        // The index is 1-based because purchase counts and the server's "item_index" use 1-based
        // positions. Example: with items 1 to 4 and item 2 at its cap, list positions 0, 1 and 2
        // hold item_index values 1, 3 and 4.
        for ( int i = 1; i <= jTokenShop.Count; ++i )
        {
            JObject jItemObject = jTokenShop[i - 1] as JObject;

            if ( CanBuy( i, jItemObject, curTokenData ) )
            {
                jItemObject["item_index"] = i;
                _shopItemList.Add( jItemObject );
            }
        }

        // Places only the first batch; OnScrollEnd adds the rest.
        AddScrollItem();

        //新手指引
        Tutorial.GetInstance().ProcessExtra( ( int )Tutorial.eExtraType.eClickUI, ( int )Tutorial.eClickUI.eClickShenwangShop1, null, null, null );
    }

    /// <summary>
    /// A response_type of 0 means success: the reply is shown as a prize of attachCount × buyCount,
    /// and the whole message becomes the new role data, so it must carry "token_shop". For any
    /// other response, this only stops the waiting indicator.
    /// </summary>
    public void RecvBuyTokenResult( Dictionary<string, object> msg )
    {
        WaitUIHandle.Stop( false );
        int response_type = Convert.ToInt32( msg["response_type"] );
        if ( response_type == 0 )
        {
            PrizeTable tabel = new PrizeTable();
            tabel.objectType = exchangeData.objectType;
            tabel.attachType = exchangeData.attachType;
            tabel.attachCount = exchangeData.attachCount * exchangeData.buyCount;
            List<PrizeTable> tablist = new List<PrizeTable>();
            tablist.Add( tabel );
            CommonUtil.DisplayPrize( gameObject, tablist, "purchase_success" );

            _roleItemData = msg;

            UpdateUI();
        }
    }

    /// <summary>
    /// Callback given to the purchase panels; order is the 1-based item_index copied into
    /// exchangeData.order, not a list position.
    /// </summary>
    void SendBuyTokenItem( int order, int buyCount )
    {
        // RecvBuyTokenResult stops this waiting indicator.
        WaitUIHandle.Start( 10, "wait_server_tip_default" );

        Dictionary<string, object> dictData = new Dictionary<string, object>()
        {
            { "token_type", _tokenType },
            { "item_index", order },
            { "buy_count", buyCount },
        };
        Network.SendCommonMsg( eMsgEventID.buyTokenItem, dictData );
    }

    /// <summary>
    /// Converts the clicked slot's tag into the config item_index, checks that the player has
    /// enough of the current currency, fills exchangeData and opens a purchase panel.
    /// </summary>
    public void ExchangeGoods( dfControl control, dfMouseEventArgs args )
    {
        int order = Convert.ToInt32( control.Tag );

        JObject jItemObject = _shopItemList[order] as JObject;
        int price = Convert.ToInt32( jItemObject["token_cost"] );
        int order_1 = Convert.ToInt32( jItemObject["item_index"] );
        // These are the values UpdateItem stored for this entry.
        int limit = Convert.ToInt32( jItemObject["limit"] );
        string limitDes = Convert.ToString( jItemObject["limit_des"] );

        JObject itemInfo = jItemObject["item_info"] as JObject;
        int objectType = Convert.ToInt32( itemInfo["object_type"] );
        int attachType = Convert.ToInt32( itemInfo["attach_type"] );
        int attachCount = Convert.ToInt32( itemInfo["attach_count"] );

        if ( 1 == _tokenType && GameData.roleProperty.Reputation < price )
        {
            CommonUtil.DisplayHint( "notenoughreputation" );
            return;
        }
        if ( 2 == _tokenType && GameData.roleProperty.Exploit < price )
        {
            CommonUtil.DisplayHint( "notenoughexploit" );
            return;
        }

        exchangeData.order = order_1;
        exchangeData.typeID = 0;
        exchangeData.soldOut = false;
        // The purchase starts at one unit, and RecvBuyTokenResult multiplies the prize count by
        // buyCount.
        exchangeData.buyCount = 1;
        exchangeData.shopType = "token_shop";
        exchangeData.objectType = objectType;
        exchangeData.attachType = attachType;
        exchangeData.attachCount = attachCount;
        exchangeData.priceType = _tokenType;
        exchangeData.price = price;
        exchangeData.limit = limit;
        exchangeData.limitDes = limitDes;

        // Picks the panel type: debris always uses the stackable panel, super equip stars never
        // do, and mount equip stars use it only when their item config has canStack == 1. Any
        // other object type uses ExchangeTipsPanel.
        bool stackWidget = false;
        if ( ( int )TableCommon.eObjectType.heroDebris == objectType || ( int )TableCommon.eObjectType.ghostDebris == objectType )
        {
            stackWidget = true;
        }
        else if ( ( int )TableCommon.eObjectType.superEquipStar == objectType )
        {
            stackWidget = false;
        }
        else if ( ( int )TableCommon.eObjectType.mountEquipStar == objectType )
        {
            ItemConfig itemConfig = ItemProperty.GetItemConfig( attachType );
            stackWidget = ( itemConfig.canStack == 1 );
        }
        if ( stackWidget )
        {
            ExchangePatchPanel.Create( gameObject, exchangeData, SendBuyTokenItem );
        }
        else
        {
            ExchangeTipsPanel.Create( gameObject, exchangeData, SendBuyTokenItem, null, null );
        }
    }

    /// <summary>
    /// Uses the icon's tag, a position in _shopItemList, to show details for that entry's object.
    /// </summary>
    public void ShowGoodsDetail( dfControl control, dfMouseEventArgs args )
    {
        int index = Convert.ToInt32( control.Tag );
        
        JObject data = _shopItemList[index] as JObject;
        JObject itemInfo = data["item_info"] as JObject;
        int objectType = Convert.ToInt32( itemInfo["object_type"] );
        int attachType = Convert.ToInt32( itemInfo["attach_type"] );
        
        CommonUtil.ShowInfo( objectType, attachType );
    }

    /// <summary>
    /// Unregisters before destroying; OnDestroy unregisters again and clears the static instance.
    /// </summary>
    public void OnClose( dfControl control, dfMouseEventArgs args )
    {
        MsgHandler.UnRegistRequestFun( eMsgRequestType.buyTokenItem, RecvBuyTokenResult );
        Destroy( instance.gameObject );
    }

    public void OnOpenLianhun( dfControl control, dfMouseEventArgs args )
    {
        CommonUtil.DisplayHint( "炼魂功能待开发..." );
    }

    /// <summary>
    /// Finds the child controls by path. It must run before UpdateUI, which writes to these fields,
    /// and Start calls them in that order.
    /// </summary>
    public void InitControl()
    {
        TipContent = gameObject.transform.Find( "ShopTip/TipContent" ).gameObject.GetComponent<dfControl>();
        TitleSprite = gameObject.transform.Find( "TitlePanel/TitleSprite" ).gameObject.GetComponent<dfControl>();
        ScrollPanel = gameObject.transform.Find( "ScrollPanel" ).gameObject.GetComponent<dfControl>();
        CTCount = gameObject.transform.Find( "CurrentGhostPanel/CTCount" ).gameObject.GetComponent<dfControl>();
        TokenSprite = gameObject.transform.Find( "CurrentGhostPanel/TokenSprite" ).gameObject.GetComponent<dfControl>();
        CloseBtn = gameObject.transform.Find( "CloseBtn" ).gameObject.GetComponent<dfButton>();

        CloseBtn.Click += OnClose;
    }

    /// <summary>
    /// Loads the next batch when the scroll panel reaches its end.
    /// </summary>
    public void OnScrollEnd( dfControl control )
    {
        AddScrollItem();
    }

    /// <summary>
    /// Registers in Awake, which runs during AddComponent in Create, so the reply handler exists
    /// before any request is sent.
    /// </summary>
    void Awake()
    {
        MsgHandler.RegistRequestFun( eMsgRequestType.buyTokenItem, RecvBuyTokenResult );
    }

    // Use this for initialization
    void Start()
    {
        InitControl();
        UpdateUI();
    }

    /// <summary>
    /// Clearing the static instance lets Create open the panel again.
    /// </summary>
    void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun( eMsgRequestType.buyTokenItem, RecvBuyTokenResult );
        CloseBtn.Click -= OnClose;

        instance = null;
    }

    /// <summary>
    /// Opens at most one panel: if one exists, it returns without changes. _roleItemData is set
    /// right after AddComponent, so Start's UpdateUI, which runs later, has data to read.
    /// </summary>
    public static void Create( GameObject root, Dictionary<string, object> msg )
    {
        if ( null != instance )
            return;

        dfControl parent = root.GetComponent<dfControl>();
        dfControl control = parent.AddPrefabConcentric( "UIPanel/Shop/TokenShop" );

        _wrInstance = new WeakReference( control.gameObject.AddComponent<TokenShopUIHandle>() );
        instance._roleItemData = msg;

        // Moves the panel 10 to the right and 20 down from where AddPrefabConcentric placed it.
        control.RelativePosition += new Vector3( 10, 20, 0 );
    }
}
