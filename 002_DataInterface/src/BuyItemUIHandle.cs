/*
 * Shows a purchase-and-use panel for one of two consumable families, selected by an item type of 1
 * or 2, with each family having a main and a minor item id. Create builds the panel once and hands
 * the type to InitData. Start then fills the labels from item config, wires the buttons and
 * registers server response handlers, which OnDestroy removes. Buying and using both start a wait
 * overlay and send a network request; OnBuyItemResult or OnUseItemResult stop the overlay and, on
 * a zero response_type, refresh the counts and show a hint. All item state lives in static fields,
 * and IsCreated keeps more than one panel from being built.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class BuyItemUIHandle : MonoBehaviour
{
    /// <summary>
    /// Static state shared by the static Create and the instance handlers. ItemType 1 or 2 selects
    /// the item family; any other value skips both branches in Start and leaves the ids and effects
    /// from an earlier panel in place.
    /// </summary>
    public static int ItemType;
	public static int ItemTypeID;
    public static int ItemTypeID2;
	public static int HasBuyCount;
	/// <summary>
	/// Remaining purchases today and the price of the next one. RefreshItemInfo recomputes both and
	/// OnBuy reads them.
	/// </summary>
	public static int LeftBuyCount;
	public static int CurBuyPrice;
    /// <summary>
    /// Stat gain of the main and minor items, read from strengthPlus for type 1 and from energyPlus
    /// for type 2.
    /// </summary>
    public static int ItemEffect;
    public static int ItemEffect2;

    /// <summary>
    /// Effect of the item last sent for use, captured at send time so the success hint matches
    /// whichever use button was pressed. The response handler does not look up which item was used.
    /// </summary>
    public static int RequestedItemEffect = 0;
	public static dfControl RootPanel;

    private dfControl CloseButton;
    private dfControl UseButton;
    private dfControl UseSmallButton;
	private dfControl BuyButton;

    /// <summary>
    /// Set by Create and cleared by OnDestroy; while it is true, further Create calls return
    /// without building anything.
    /// </summary>
    public static bool IsCreated = false;
	
	public static void Create(GameObject parent, int itemType)
	{
        if (IsCreated) { return;}
		dfControl rootControl = parent.GetComponent<dfControl>();
		dfControl go = rootControl.AddPrefabWithPosition("UIPanel/buy_item/buy_item", new Vector3(0.0f, 0.0f, 0.0f));
        // The item type is passed along with the InitData method name. Start reads ItemType, so it
        // must be set before the panel's first frame.
        ResourceManager.Instance.LoadScript(go.gameObject, "BuyItemUIHandle", "InitData", itemType);   
        RootPanel = go.GetComponent<dfControl>(); 
        IsCreated = true;   
	}

    public void InitData(int itemType)
    {
        ItemType = itemType;
    }
	
	void Start()
	{
        // Type 1 reads strengthPlus from config and type 2 reads energyPlus. The hint1 label
        // appends that value, and both use buttons get the "use" string followed by the item name.
        if (ItemType == 1)
        {
            ItemTypeID = 1100003;  
            ItemConfig itemConfig = ItemProperty.GetItemConfig(ItemTypeID);
            CommonUtil.SetIcon(RootPanel.Find("item_icon") as dfSprite, 5, ItemTypeID);

            (RootPanel.Find("hint1") as dfLabel).Text 
                = CommonUtil.Strcat(StrDict.GetStr("baozi_purchase_hint1"), itemConfig.strengthPlus);
            (RootPanel.Find("hint2") as dfLabel).Text = StrDict.GetStr("baozi_purchase_hint2");
            (RootPanel.Find("use_button") as dfButton).Text = StrDict.GetStr("use") + StrDict.GetObjectName(5, ItemTypeID);
            ItemEffect = itemConfig.strengthPlus;

            ItemTypeID2 = 1100001;
            ItemConfig itemConfig2 = ItemProperty.GetItemConfig(ItemTypeID2);
            (RootPanel.Find("minor_use_button") as dfButton).Text 
                = StrDict.GetStr("use") + StrDict.GetObjectName(5, ItemTypeID2);
            ItemEffect2 = itemConfig2.strengthPlus;
        }
        else if (ItemType == 2)
        {
            ItemTypeID = 1100006;
            ItemConfig itemConfig = ItemProperty.GetItemConfig(ItemTypeID);
            CommonUtil.SetIcon(RootPanel.Find("item_icon") as dfSprite, 5, ItemTypeID);
            (RootPanel.Find("hint1") as dfLabel).Text
                = CommonUtil.Strcat(StrDict.GetStr("jitui_purchase_hint1"), itemConfig.energyPlus);
            (RootPanel.Find("hint2") as dfLabel).Text = StrDict.GetStr("jitui_purchase_hint2");
            (RootPanel.Find("use_button") as dfButton).Text = StrDict.GetStr("use") + StrDict.GetObjectName(5, ItemTypeID);
            ItemEffect = itemConfig.energyPlus;

            ItemTypeID2 = 1100004;
            ItemConfig itemConfig2 = ItemProperty.GetItemConfig(ItemTypeID2);
            (RootPanel.Find("minor_use_button") as dfButton).Text
                = StrDict.GetStr("use") + StrDict.GetObjectName(5, ItemTypeID2);
            ItemEffect2 = itemConfig2.energyPlus;
        }

		RefreshItemInfo();
        CloseButton = RootPanel.Find("close");
        UseButton = RootPanel.Find("use_button");
        UseSmallButton = RootPanel.Find("minor_use_button");
		BuyButton = RootPanel.Find("buy_button");
		
		CloseButton.Click += OnClose;
        // Both use buttons share OnUse and are told apart by their Tag: 1 for the main item and 2
        // for the minor one.
        UseButton.Tag = 1;
        UseButton.Click += OnUse;
        UseSmallButton.Tag = 2;
        UseSmallButton.Click += OnUse;
		BuyButton.Click += OnBuy;
		
		// The buy request is answered with roleBuyGoldCoinResponse, which matches the
		// reqRoleBuyGoldCoin message sent by SendBuyItemMsg.
		MsgHandler.RegistRequestFun(eMsgRequestType.roleBuyGoldCoinResponse, OnBuyItemResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.itemUseResponse, OnUseItemResult);
	}

	void OnDestroy()
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.roleBuyGoldCoinResponse, OnBuyItemResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.itemUseResponse, OnUseItemResult);
        CloseButton.Click -= OnClose;
	    UseButton.Click -= OnUse;
		BuyButton.Click -= OnBuy;
		RootPanel = null;
        IsCreated = false;
	}
	
	public void OnBuyItemResult(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop(); 
  
        // A non-zero response_type only stops the wait overlay; the labels stay as they were.
        int response_type = System.Convert.ToInt32(msg["response_type"]);
        if (0 == response_type)
        {
            RefreshItemInfo();
            CommonUtil.DisplayHint("buy_success");
        }
	}
	
	public void OnUseItemResult(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop(); 
		
		int response_type = System.Convert.ToInt32(msg["response_type"]);
		if (0 == response_type)
		{
            RefreshItemInfo();
            // The hint text depends on the family: type 1 uses use_success_tip1 and any other type
            // uses use_success_tip2. Either is followed by the effect captured when the request
            // was sent.
            if (ItemType == 1)
            {
                CommonUtil.DisplayHint(
                    StrDict.GetStr("use_success_tip1") + RequestedItemEffect);
            }
            else
            {
                CommonUtil.DisplayHint(
                    StrDict.GetStr("use_success_tip2") + RequestedItemEffect);
            }			
		}
	}
	
	private void RefreshItemInfo()
	{
		int itemCount = GameData.GetItemCountByType(ItemTypeID);
        int itemCount2 = GameData.GetItemCountByType(ItemTypeID2);
		
		// Each family tracks its own daily counter on the role (BuyStrengthItemCount or
		// BuyEnergyItemCount) against its own VIP limit and its own price table.
		if (1 == ItemType)
		{
            LeftBuyCount = GetStrengthLeftBuyCount(
                GameData.roleProperty.BuyStrengthItemCount, VipProperty.strengthItemBuyCountLimit);
            CurBuyPrice = GetCurPrice(
                GameData.roleProperty.BuyStrengthItemCount, "strength_item_price_config");
		}
		else if (2 == ItemType)
		{
            LeftBuyCount = GetStrengthLeftBuyCount(
                GameData.roleProperty.BuyEnergyItemCount, VipProperty.energyItemBuyCountLimit);
            CurBuyPrice = GetCurPrice(
                GameData.roleProperty.BuyEnergyItemCount, "energy_item_price_config");
		}	
		
        (RootPanel.Find("left_count") as dfLabel).Text = CommonUtil.Strcat("{0}", itemCount);
        (RootPanel.Find("minor_left_count") as dfLabel).Text = CommonUtil.Strcat("{0}", itemCount2);    
		(RootPanel.Find("cur_price") as dfLabel).Text = CommonUtil.Strcat("{0}", CurBuyPrice);
		(RootPanel.Find("left_buy_count") as dfLabel).Text = CommonUtil.Strcat("{0}", LeftBuyCount);
		
		// When nothing is left to buy, the price and its currency icon are hidden. OnBuy then
		// shows a limit hint instead of sending a request.
		if (1 > LeftBuyCount)
		{
			RootPanel.Find("cur_price").IsVisible = false;
			RootPanel.Find("yuanbaoicon").IsVisible = false;
		}
	}
	
	private int GetStrengthLeftBuyCount(int hasBuyCount, VipProperty vipProperty)
	{
        // The limit comes from the player's VIP level. The difference is floored at zero, so a
        // limit of 3 with 5 already bought gives 0 rather than -2.
        int limit = GameData.GetVipCount(GameData.roleProperty.VipLevel, vipProperty);
		int leftBuyCount = limit - hasBuyCount;
		if (leftBuyCount < 0)
		{
			leftBuyCount = 0;
		}
		
		return leftBuyCount;
	}
	
	private int GetCurPrice(int hasBuyCount, string configName)
	{
        JArray config = JSONConfigManager.GetArrayConfigData(configName);
        // The price table is indexed by the number of purchases already made and clamps to its
        // last entry. With [10, 20, 50], a count of 1 gives 20 and a count of 5 gives 50.
        if (hasBuyCount >= config.Count)
        {
            return System.Convert.ToInt32(config[config.Count-1]);
        }
        return System.Convert.ToInt32(config[hasBuyCount]);
	}
	
	private void SendBuyItemMsg()
	{
        WaitUIHandle.Start(20, "wait_server_tip_default");   

		Dictionary<string, object> data = new Dictionary<string, object>()
		{
            {"item_type_id", ItemTypeID},
		};
        // Only the main item id is sent, so the minor item can be used from this panel but not
        // bought.
        Network.SendCommonMsg(eMsgEventID.reqRoleBuyGoldCoin, data);
	}
	
	private void SendUseItemMsg()
	{
		// A missing list and an empty one both end with the same no_item_in_packet hint, and no
		// request is sent.
		Dictionary<long, ItemProperty> itemList = GameData.GetItemListByType(ItemTypeID);
		if (null == itemList)
		{
			CommonUtil.DisplayHint("no_item_in_packet");
			return;
		}
			
		ItemProperty item = null;
		// The loop leaves item set to the last value enumerated. One unit of whichever entry of
		// this type that is gets used.
		foreach (var kvp in itemList)
		{
			item = kvp.Value;
		}
		
		if (null == item)
		{
			CommonUtil.DisplayHint("no_item_in_packet");
			return;
		}
		
		WaitUIHandle.Start(20, "wait_server_tip_default");

        // Captured before sending so that OnUseItemResult reports the main item's effect.
        RequestedItemEffect = ItemEffect;

		Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{"item_id", item.ID},
			{"item_count", 1},
			{"des_id", 0},
			{"extra_data", string.Empty},
		};
        Network.SendCommonMsg(eMsgEventID.reqItemUse, data);
	}

    private void SendUseSmallItemMsg()
    {
        Dictionary<long, ItemProperty> itemList = GameData.GetItemListByType(ItemTypeID2);
        if (null == itemList)
        {
            CommonUtil.DisplayHint("no_item_in_packet");
            return;
        }

        ItemProperty item = null;
        foreach (var kvp in itemList)
        {
            item = kvp.Value;
        }

        if (null == item)
        {
            CommonUtil.DisplayHint("no_item_in_packet");
            return;
        }

        WaitUIHandle.Start(20, "wait_server_tip_default");

        // Same flow as SendUseItemMsg, but for the minor item id and its effect.
        RequestedItemEffect = ItemEffect2;
        Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{"item_id", item.ID},
			{"item_count", 1},
			{"des_id", 0},
			{"extra_data", string.Empty},
		};
        Network.SendCommonMsg(eMsgEventID.reqItemUse, data);
    }
    private void OnClose(dfControl control, dfMouseEventArgs args)
    {
        GameObject.Destroy(gameObject);
    }
	
	private void OnBuy(dfControl control, dfMouseEventArgs args)
	{
		// The checks run in order: remaining count first, then gold against CurBuyPrice. The
		// request is sent only if both pass; when gold is short, the charge prompt opens instead.
		if (0 >= LeftBuyCount)
		{
			if (1 == ItemType)
			{
				CommonUtil.DisplayHint("buy_strength_item_tip");
			}
			else
			{
				CommonUtil.DisplayHint("buy_energy_item_tip");
			}
			
			return;
		}

        int goldCoin = GameData.roleProperty.GoldCoin;
        if (goldCoin < CurBuyPrice)
        {
			MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
            return;
        }

        SendBuyItemMsg();
	}

    private void OnUse(dfControl control, dfMouseEventArgs args)
    {
        // Tag 1 is the main use button; any other tag, here 2, goes to the minor item.
        if (1 == (int)control.Tag)
        {
            SendUseItemMsg();
        }
        else
        {
            SendUseSmallItemMsg();
        }
    }
}
