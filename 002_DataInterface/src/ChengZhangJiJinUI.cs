/*
 * Presents the growth-fund purchase page: price, total gain and required VIP level from
 * DataInterface.JGrowFund, plus buy, charge and detail buttons. Bit 0 of GrowupFoundationRecord
 * decides whether the buy button buys the fund or opens the claim list. A purchase passes through
 * a cost confirmation box, a network request and the registered response handler, which relabels
 * the button and refreshes red dots. The static _HotDot delegate points at this instance's HotDot
 * from Start until OnDestroy clears it, so other screens can refresh the dot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChengZhangJiJinUI : MonoBehaviour
{
    public dfControl RootPanel
    {
        get;
        set;
    }

    /// <summary>
    /// Gold threshold used by the purchase checks and the confirmation box. The price label is
    /// filled separately from GetBuyCost.
    /// </summary>
    int costGold = 1200;
    dfButton _purchaseButton;
    dfButton _chargeButton;
    dfButton _detailButton;
    void Start()
    {
        GameObject go = this.gameObject;
        dfTextureSprite spr = (dfTextureSprite)go.FindCtl("Bkg");
        spr.SetTexture(LouLanUIHandle.LoadTexture("Bkg/Texture/HuoDong/huodong_jijin"));
        dfLabel price = (dfLabel)go.FindCtl("Content/Price");
        dfLabel gain = (dfLabel)go.FindCtl("Content/Gain");
        dfLabel vipTip = (dfLabel)go.FindCtl("Content/Vip/Value");
        price.SetText(DataInterface.JGrowFund.GetBuyCost());
        gain.SetText(DataInterface.JGrowFund.GetTakeTotal());
        vipTip.SetText(string.Empty);
        dfSprite vip = (dfSprite)go.FindCtl("Content/Vip/Level1");
        dfSprite vip1 = (dfSprite)go.FindCtl("Content/Vip/Level1/Level2");
        int vipLevel = DataInterface.JGrowFund.GetBuyVip();
        // Only the last digit of the VIP level is drawn: VIP 12 gives sprite "2". The second-digit
        // sprite is cleared.
        vip.SetSpriteName((vipLevel % 10).ToString());
        vip1.SetSpriteNone();
        _purchaseButton = go.FindCtl("Content/Btns/Buy") as dfButton;

        // Before purchase, the button is greyed when VIP is under 4 or gold is under costGold.
        // After purchase it is relabelled instead.
        if (!CheckIsGet(0))
        {
            if (GameData.roleProperty.VipLevel < 4
                || GameData.roleProperty.GoldCoin < costGold)
            {
                _purchaseButton.IsGray = true;
            }
            
        }
        else
        {
            CheckButtonStatus();
        }
        
        _purchaseButton.Click += clickBuyEventHandler;  
              
        _chargeButton = go.FindCtl("Content/Btns/Charge") as dfButton;
        _chargeButton.Click += clickChargeButton;

        _detailButton = go.FindCtl("Content/Detail") as dfButton;
        _detailButton.Click += clickDetailButton;

        HotDot();
        _HotDot = this.HotDot;
        MsgHandler.RegistRequestFun(eMsgRequestType.eReqReward_GrowFundBuy, RecvBuyChengZhangJiJin); 
    }

	/// <summary>
	/// 显示红点
	/// </summary>
	public void HotDot()
	{
		bool hot = false;
	// Reads the tier list cached by MainUIHandle and returns without touching the dot while that
	// list is not loaded.
	if(MainUIHandle.jijinConfig == null)
			return ;
		for(int i=0;i<MainUIHandle.jijinConfig.Count;i++)
		{
			// The dot is hot when the fund is bought and any unclaimed tier's level has been
			// reached. The loop stops at the first such tier.
			if (CheckIsGet(0) //已购买
			    && !CheckIsGet(i+1)) //未领取
			{
				if(GameData.PlayerLevel >= MainUIHandle.jijinConfig[i].level)
				{
					hot = true;
					break;
				}
			}
		}

		float offX = 190f;

		if(hot){
		 	// A hot dot also un-greys the button; both branches use the same dot offset.
		 	_purchaseButton.SetGray (false);
			_purchaseButton.HotDotTip (new Vector2 (offX, 0.0f), 1, false).SetVisible (true);
		}else{			
			_purchaseButton.HotDotTip (new Vector2 (offX, 0.0f), 1, false).SetVisible (false);
		}
	}


    bool CheckIsGet(int index)
    {
        int takenRecord = GameData.roleProperty.GrowupFoundationRecord;
        return ((takenRecord & (1 << (index))) != 0);
    }    

    void clickBuyEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Once bought, this button opens the claim list instead of buying.
        if (CheckIsGet(0))//已经购买  点击查看领取
        {
            ChengZhangJiJinDetailUI.Create(RootPanel);
            return;
        }
        if (GameData.roleProperty.VipLevel < 4)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("chengzhangjijin_tip5"));
            return;
        }
        if (GameData.roleProperty.GoldCoin < costGold)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("chengzhangjijin_tip6"));
            return;
        }
        MessageBoxUIHandle.ShowCostTip("chengzhangjijin_tip7", "tip_title",costGold);
        // Buy runs only if the confirmation box later invokes ClickOK.
        MessageBoxUIHandle.ClickOK = Buy;

       
    }
    void Buy()
    {
        Dictionary<string, object> data = new Dictionary<string, object>
        {
            {"flag",1}
        };
        // Sends the purchase request and shows the wait indicator until RecvBuyChengZhangJiJin
        // stops it.
        Network.SendCommonMsg(eMsgEventID.Event_Packet_GrowFundBuy, data);
        WaitUIHandle.Start(20, "wait_server_tip_default");
    }
    void RecvBuyChengZhangJiJin(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        int response_type = (Convert.ToInt32(msg["response_type"]));
        // Only response_type 0 counts as success; other values just close the wait indicator.
        if (response_type == 0)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("chengzhangjijin_tip4"));
            // Both calls read the record bits, so the label and the dot change only once bit 0 is
            // set.
            CheckButtonStatus();
		    HotDot();
			HuoDongListUI._HotDot();
        }
    }

    void CheckButtonStatus()
    {
        if (CheckIsGet(0))//已经购买  
        {        
            _purchaseButton.Text = StrDict.GetStr("huodong_button4");
        }
    }

    void clickChargeButton(dfControl control, dfMouseEventArgs mouseEvent)
    {
       ChargeUIHandle.Create(RootPanel);
    }

    void clickDetailButton(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ChengZhangJiJinDetailUI.Create(RootPanel);
    }

    void OnDestroy()
    {
        UnRegister();
        // Cleared so callers of _HotDot no longer reach this destroyed instance.
        _HotDot = null;
    }
    void UnRegister()
    {
        _purchaseButton.Click -= clickBuyEventHandler;
        _detailButton.Click -= clickDetailButton;
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eReqReward_GrowFundBuy, RecvBuyChengZhangJiJin);     
    }

    public static void Create(dfPanel contentPanel, dfControl rootPanel)
    {
        // The page goes into contentPanel, while rootPanel is kept as the parent for the detail
        // and charge screens it opens.
        dfControl panel = contentPanel.AddPrefabConcentric("UIPanel/HuoDong/ChengZhangJiJin/ChengZhangJiJin");
        ChengZhangJiJinUI ui = panel.AddComponent<ChengZhangJiJinUI>();
        ui.RootPanel = rootPanel;
    }

	/// <summary>
	/// Assigned in Start. The claim handler in ChengZhangJiJinDetailUI invokes it after a
	/// successful claim.
	/// </summary>
	public static CallBackVoid _HotDot;
}
