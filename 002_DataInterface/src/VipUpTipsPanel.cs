/*
 * Shows a dialog comparing the player's current VIP level with the next one for a limited
 * purchase. Create adds the prefab under a parent control, attaches this component and stores the
 * shop type, item and callback. Unity runs Start later; Start binds the child controls, draws both
 * levels as one or two digit sprites, and fills in the purchase counts from the item or, when
 * those are not positive, from the VIP service table. If the next level reaches the table's row
 * count, a single-button layout is used. Otherwise cancel and confirm buttons are shown, and
 * confirm either runs the callback or opens the charge screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VipUpTipsPanel : MonoBehaviour
{
    public ShopSureCallback sureCallback;
    public GameObject root;
    public dfSprite VIP0;
    public dfSprite VIP1;
    public dfSprite VIP3;
    public dfSprite VIP4;
    public dfLabel Name1;
    public dfLabel Count;
    public dfLabel Name2;
    public dfControl Panel1;
    public dfControl Panel2;
    public dfControl Btn;
    public dfControl CancelBtn;
    public dfControl SureBtn;

    /// <summary>
    /// The fields set here are in place before Start runs, because Unity calls Start later and not
    /// inside AddComponent.
    /// </summary>
    public static void Create(eShopType shopType, GameObject parent, BuyTipsItem item, ShopSureCallback callback = null)
    {
        dfControl root = parent.GetComponent<dfControl>();
        dfControl ctrl = root.AddPrefabConcentric("UIPanel/Shop/VipUpTipsPanel");
        VipUpTipsPanel panel = ctrl.gameObject.AddComponent<VipUpTipsPanel>();
        panel._shopType = shopType;
        panel._tipsItem = item;
        panel.sureCallback = callback;
        panel.root = ctrl.gameObject;
    }

    private eShopType _shopType;
    private BuyTipsItem _tipsItem;

    void Start()
    {
        // root is only set by Create, so a panel added any other way draws nothing and binds no
        // buttons.
        if (root == null)
        {
            return;
        }

        InitControl();
        int oldVip = GameData.roleProperty.VipLevel;
        // Levels 0–9 use the single VIP1 sprite. From 10 on, VIP1 holds the tens digit and VIP0
        // the units; for example, level 12 gives VIP1 "1" and VIP0 "2". Only two digits are
        // handled.
        if (oldVip < 10)
        {
            VIP0.IsVisible = false;
            VIP1.IsVisible = true;
            VIP1.SpriteName = oldVip.ToString();
        }
        else
        {
            VIP0.IsVisible = true;
            VIP1.IsVisible = true;
            VIP0.SpriteName = (oldVip % 10).ToString();
            VIP1.SpriteName = (oldVip / 10).ToString();
        }
        // The next level is always one above the current level and is drawn with VIP4 and VIP3 in
        // the same way.
        int currentVip = oldVip + 1;
        if (currentVip < 10)
        {
            VIP3.IsVisible = false;
            VIP4.IsVisible = true;
            VIP4.SpriteName = currentVip.ToString();
        }
        else
        {
            VIP3.IsVisible = true;
            VIP4.IsVisible = true;
            VIP3.SpriteName = (currentVip % 10).ToString();
            VIP4.SpriteName = (currentVip / 10).ToString();
        }

        Dictionary<string, object> vipConfig = GameData.ServiceData[1] as Dictionary<string, object>;
        // vipConfig is looked up with level numbers as string keys. Once the next level reaches
        // the row count, Panel2 is hidden and only Btn, which cancels, remains.
        if (currentVip >= vipConfig.Count)
        {
            Panel1.RelativePosition = new Vector2(65, 148);
            Name1.Text = CommonUtil.Strcat(StrDict.GetStr("shop_buy_tip_18"), _tipsItem.chanceName);
            Panel2.IsVisible = false;
            Btn.IsVisible = true;
            SureBtn.IsVisible = false;
            CancelBtn.IsVisible = false;
        }
        else
        {
            int currentCount = _tipsItem.todayHasBuy;
            // A non-positive count from the item means the count is read from the current level's
            // row instead. The column read depends on the shop type, and any other shop type keeps
            // the item's value.
            if(currentCount <= 0)
            {
                Dictionary<string, object> currentRow = vipConfig[oldVip.ToString()] as Dictionary<string, object>;
                if(_shopType == eShopType.Gun)
                {
                    currentCount = Convert.ToInt32(currentRow[6.ToString()]);
                }
                else if (_shopType == eShopType.DragonSoul)
                {
                    currentCount = Convert.ToInt32(currentRow[23.ToString()]);
                }
                else if (_shopType == eShopType.Meridians)
                {
                    currentCount = GameData.GetVipPropertyInt(VipProperty.MeridiansCamp);
                }
            }

            int nextCount = _tipsItem.nextBuyLimit;
            // The same fallback applies to the next level's count, which is read from the next
            // level's row.
            if(nextCount <= 0)
            {
                Dictionary<string, object> nextRow = vipConfig[currentVip.ToString()] as Dictionary<string, object>;
                if (_shopType == eShopType.Gun)
                {
                    nextCount = Convert.ToInt32(nextRow[6.ToString()]);
                }
                else if (_shopType == eShopType.DragonSoul)
                {
                    nextCount = Convert.ToInt32(nextRow[23.ToString()]);
                }
                else if(_shopType == eShopType.Meridians)
                {
                    nextCount = GameData.GetVipPropertyNextInt(VipProperty.MeridiansCamp);
                }
            }

            Count.Text = nextCount.ToString();

            Name2.Text = CommonUtil.Strcat(StrDict.GetStr("shop_buy_tip_23"), _tipsItem.chanceName);

            Panel1.RelativePosition = new Vector2(53, 32);
            // Panel1 is moved back up for the two-panel layout.
            Name1.Text = CommonUtil.Strcat(StrDict.GetStr("shop_buy_tip_25"), currentCount, _tipsItem.chanceName);
            Panel2.IsVisible = true;
            Btn.IsVisible = false;

            SureBtn.IsVisible = true;
            CancelBtn.IsVisible = true;
        }
    }

    void OnDestroy()
    {
        Btn.Click -= CancelClickHandle;
        CancelBtn.Click -= CancelClickHandle;
        SureBtn.Click -= SureClickHandle;
    }

    public void InitControl()
    {
        VIP0 = gameObject.transform.Find("Panel1/VIP0").gameObject.GetComponent<dfSprite>();
        VIP1 = gameObject.transform.Find("Panel1/VIP1").gameObject.GetComponent<dfSprite>();

        VIP3 = gameObject.transform.Find("Panel2/VIP3").gameObject.GetComponent<dfSprite>();
        VIP4 = gameObject.transform.Find("Panel2/VIP4").gameObject.GetComponent<dfSprite>();

        Name1 = gameObject.transform.Find("Panel1/Name1").gameObject.GetComponent<dfLabel>();
        Count = gameObject.transform.Find("Panel2/Count").gameObject.GetComponent<dfLabel>();
        Name2 = gameObject.transform.Find("Panel2/Name2").gameObject.GetComponent<dfLabel>();
        Panel1 = gameObject.transform.Find("Panel1").gameObject.GetComponent<dfControl>();
        Panel2 = gameObject.transform.Find("Panel2").gameObject.GetComponent<dfControl>();
        Btn = gameObject.transform.Find("Btn").gameObject.GetComponent<dfControl>();
        CancelBtn = gameObject.transform.Find("CancelBtn").gameObject.GetComponent<dfControl>();
        SureBtn = gameObject.transform.Find("SureBtn").gameObject.GetComponent<dfControl>();

        // Btn and CancelBtn share the cancel handler; OnDestroy removes the same three handlers.
        Btn.Click += CancelClickHandle;
        CancelBtn.Click += CancelClickHandle;
        SureBtn.Click += SureClickHandle;
    }

    public void CancelClickHandle(dfControl control, dfMouseEventArgs args)
    {
        Destroy(root);
        root = null;
    }

    public void SureClickHandle(dfControl control, dfMouseEventArgs args)
    {
        if(sureCallback != null)
        {
            // The callback gets the fixed arguments 0 and 1. With no callback, the charge screen
            // opens instead. In either case the panel closes.
            sureCallback(0, 1);
        }
        else
        {
            ChargeUIHandle.Create(null, 0);
        }

        Destroy(root);
        root = null;
    }
}
