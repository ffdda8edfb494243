/*
 * Shows a purchase dialog for a single item, with its price and remaining purchases taken from a
 * server message. Create loads the prefab, attaches this component with the message and sets the
 * static IsCreated flag, so a second call does nothing until OnDestroy clears it. Start wires the
 * controls, draws from that message, then registers RefreshBuyMsg so that each qixiRequest reply
 * replaces msgData and redraws the dialog.
 */
using UnityEngine;
using System.Collections.Generic;


public class MiadAutumnGiftUIHandle : MonoBehaviour
{
    #region PublicMember

    /// <summary>
    /// Static guard shared by all instances; it is true from Create until the dialog's OnDestroy.
    /// </summary>
    public static bool IsCreated = false;

    /// <summary>
    /// 已购买数量.
    /// </summary>
    public int HasBuyCount = 0;

    /// <summary>
    /// 剩余购买次数.
    /// </summary>
    public int LeftBuyCount = 0;

    /// <summary>
    /// 当前购买价格.
    /// </summary>
    public int CurBuyPrice = 0;

    /// <summary>
    /// 物品类型.
    /// </summary>
    public int ItemTypeID = 0;

    /// <summary>
    /// 界面根节点.
    /// </summary>
    public static dfControl RootPanel;

    #endregion

    #region PrivateMember

    /// <summary>
    /// 关闭按钮.
    /// </summary>
    private dfControl CloseButton;

    /// <summary>
    /// 购买按钮.
    /// </summary>
    private dfControl BuyButton;

    /// <summary>
    /// 物品图标.
    /// </summary>
    private dfSprite ItemIcon;

    private dfLabel left_count;

    private dfLabel price;

    public Dictionary<string, object> msgData;

    #endregion

    #region  PublicMethod

    /// <summary>
    /// 创建界面
    /// </summary>
    public static void Create(dfControl parent, Dictionary<string, object> msg)
    {
        // Returns without building a second dialog while one already exists.
        if (IsCreated) return;

        dfControl root = parent;
        dfControl uiPanel = GameScriptProxy.Instance.commonProxy.GetDfControl("UIPanel/HuoDong/MidAutumn/mid_autumn_gift_buy");
        MiadAutumnGiftUIHandle giftHandle = uiPanel.gameObject.AddComponent<MiadAutumnGiftUIHandle>();
        // msgData is assigned right after AddComponent and before Start runs, which matters
        // because Start's Refresh reads it.
        giftHandle.msgData= msg;
        IsCreated = true;
    }

    #endregion

    #region  PrivateMethod

    // Use this for initialization
    void Start()
    {
        ItemTypeID = 1110010;
        ItemIcon = GameObjectExtensions.FindCtl(gameObject, "main/item_icon") as dfSprite;
        // ShowInfo passes the same object type and ItemTypeID, so the icon and its info view refer
        // to one item.
        GameScriptProxy.Instance.commonProxy.SetIcon(ItemIcon, 5, ItemTypeID, false);
        left_count = GameObjectExtensions.FindCtl(gameObject, "main/left_count") as dfLabel;
        price = GameObjectExtensions.FindCtl(gameObject, "main/price") as dfLabel;
        BuyButton = GameObjectExtensions.FindCtl(gameObject, "main/buy_button") as dfButton;
        CloseButton = GameObjectExtensions.FindCtl(gameObject, "main/close") as dfButton;
        BuyButton.Click += BuyButton_Click;
        CloseButton.Click += CloseButton_Click;
        this.ItemIcon.Click += this.ShowInfo;
        Refresh();


        // Registered after the first Refresh; later replies to the buy request redraw the dialog
        // through RefreshBuyMsg.
        MsgHandler.RegistRequestFun(eMsgRequestType.qixiRequest, RefreshBuyMsg);
    }

    private void CloseButton_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Undoes every registration made in Start and clears IsCreated, so Create can open the
        // dialog again.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.qixiRequest, RefreshBuyMsg);
        BuyButton.Click -= BuyButton_Click;
        CloseButton.Click -= CloseButton_Click;
        this.ItemIcon.Click -= this.ShowInfo;
        IsCreated = false;
    }

    private void RefreshBuyMsg(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.PrintMsg(msg);
        msgData = msg;
        Refresh();
    }

    /// <summary>
    /// 物品信息.
    /// </summary>
    public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        GameScriptProxy.Instance.commonProxy.ShowInfo(5, ItemTypeID);
    }

    /// <summary>
    /// 购买按钮.
    /// </summary>
    private void BuyButton_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        //金币判断
        if (GameScriptProxy.Instance.commonProxy.GetRoleProperty().GoldCoin < CurBuyPrice)
        {
            GameScriptProxy.Instance.commonProxy.ShowChargeTip();
            return;
        }

        Dictionary<string, object> msg;
        Dictionary<string, object> details = new Dictionary<string, object>();
        details.Add("request", 1);
        details.Add("order", 0);
        msg = details;

        // The waiting indicator starts before the request is sent; RefreshBuyMsg handles the
        // reply.
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsQixiRequest, msg);
    }

    /// <summary>
    /// 刷新信息.
    /// </summary>
    public void Refresh()
    {
        // Reads buy_bag_cost and buy_bag_count from plus_data; remaining purchases are the
        // VIP-level limit minus the purchases made. Example: a limit of 5 with 2 bought leaves 3,
        // and at 0 or below the buy button is greyed and disabled.
        var data = msgData["plus_data"] as Dictionary<string, object>;
        CurBuyPrice = ((data["buy_bag_cost"])).ToInt();
        HasBuyCount = ((data["buy_bag_count"])).ToInt();
        LeftBuyCount = GameScriptProxy.Instance.commonProxy.GetVipCount(GameScriptProxy.Instance.commonProxy.GetRoleProperty().VipLevel, VipProperty.buyQixiBagLimit) - HasBuyCount;
        

        price.Text = CurBuyPrice.ToString();
        left_count.Text = string.Format(StrDict.GetStr("mid_autumn_buy_tip2"), LeftBuyCount);
        if (LeftBuyCount <= 0)
        {
            BuyButton.IsGray = true;
            BuyButton.IsEnabled = false;
        }
        else
        {
            BuyButton.IsGray = false;
            BuyButton.IsEnabled = true;
        }
    }

    #endregion
}
