/*
 * Lets the player exchange gold for silver, either one exchange at a time or several at once
 * through a sub-panel with plus and minus buttons. Create finds the existing panel, attaches this
 * component and calls InitData. InitData looks up the controls, wires the clicks, fills the labels
 * and registers for roleBuySilverResponse. CalculateGoldSilver prices exchanges by walking rows of
 * a config table from today's exchange count onward, and every request is preceded by a gold
 * check. On a successful response the panel refreshes and a silver tween plays once; OnDestroy
 * undoes the wiring and clears the static fields so that Create works again.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class BuySilverUIHandle : MonoBehaviour
{
	/// <summary>
	/// Static so that Create can refuse to build a second panel. instance and RootPanel point at
	/// the live panel until OnDestroy clears them.
	/// </summary>
	public static bool IsCreated = false;
	public static dfControl RootPanel;
	
	private dfControl CloseButton;
	private dfControl OneButton;
	private dfControl TenButton;
	private dfControl CancelButton;
	private dfControl OkButton;
	private dfControl PlusButton;
	private dfControl SubtractButton;
	private dfControl TenRootPanel;

	private dfControl TitleLabel;
	private dfControl DescLabel;
	
	private dfControl AniSprite;
	
	public static BuySilverUIHandle instance;
	
	/// <summary>
	/// Number of exchanges picked in the multi-exchange sub-panel. OnBuyTen, OnPlusTen and OnSubTen
	/// keep it between 1 and the remaining daily count.
	/// </summary>
	private int multiCount = 0;
	
	public void OnBuySilverResult(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop(); 

        int response_type = System.Convert.ToInt32(msg["response_type"]);
        if (0 == response_type)
        {
			RefreshInfo();
			// The silver amount shown comes from the server's response, not from the local
			// calculation.
			PlaySilverAnimation(System.Convert.ToInt32(msg["silver"]));
        }
	}

	private void RefreshInfo()
	{
		// Cost and yield of the next single exchange, counted from today's exchange count.
		List<int> goldSilverCount = CalculateGoldSilver(1);
		
		(RootPanel.Find("OneGoldLabel") as dfLabel).Text = goldSilverCount[0].ToString();
		(RootPanel.Find("OneSilverLabel") as dfLabel).Text = goldSilverCount[1].ToString();

		int alreadyChangeCount = GameData.roleProperty.TodayAlreadyChangeCount;

		int vipLevel = GameData.roleProperty.VipLevel;
		
		int maxChangeCount = GameData.GetVipCount(vipLevel, VipProperty.changeGoldCountPerDay);
		
		string infoStr = CommonUtil.Strcat(StrDict.GetStr("zhaocaidesc_2"), alreadyChangeCount, maxChangeCount);
		
		(RootPanel.Find("CountLabel") as dfLabel).Text = infoStr;
		
		// When the daily limit is reached, the exchange controls are hidden, the count label turns
		// red and a rich-text notice with a VIP hint is shown.
		if (alreadyChangeCount == maxChangeCount)
		{
			Print.Pf("todayAlreadyChangeCount={0},canChangeCount={1}", alreadyChangeCount, maxChangeCount);
			RootPanel.Find("OneGoldPanel").IsVisible = false;
			RootPanel.Find("OneSilverPanel").IsVisible = false;
			RootPanel.Find("ArrayIcon").IsVisible = false;
			RootPanel.Find("line").IsVisible = false;
			OneButton.IsVisible = false;
			TenButton.IsVisible = false;
			RootPanel.Find("CountLabel").Color = new Color32(255, 0, 0, 255);
			dfRichTextLabel overRichLabel = RootPanel.Find("OverRichLabel") as dfRichTextLabel;
			overRichLabel.IsVisible = true;
			string vipStr = CommonUtil.Strcat("<span style=\"color: #EDA801;\">{0}</span>", StrDict.GetStr("vip_level"));
			string overStr = CommonUtil.Strcat(StrDict.GetStr("zhaocaidesc_3"), vipStr);
			overRichLabel.Text = overStr;
		}
		
		// With exactly one exchange left, the multi-exchange button is greyed and disabled,
		// leaving only the single-exchange button.
		if (alreadyChangeCount == (maxChangeCount-1))
		{
			TenButton.IsGray = true;
			TenButton.enabled = false;
		}
	}
	
	private void RefreshTenInfo()
	{
		List<int> goldSilverCount = CalculateGoldSilver(multiCount);
		
		(RootPanel.Find("TenCountLabel") as dfLabel).Text = multiCount.ToString();
		
		(RootPanel.Find("TenGoldLabel") as dfLabel).Text = goldSilverCount[0].ToString();
		(RootPanel.Find("TenSilverLabel") as dfLabel).Text = goldSilverCount[1].ToString();
	}
	
	/// <summary>
	/// Sums rows alreadyChangeCount through alreadyChangeCount + changeCount - 1, so each exchange
	/// is priced by its position in today's sequence. For example, with 2 exchanges done and
	/// changeCount 3, rows 2, 3 and 4 are used; a row with silver_base 100 and silver_delta 5 at
	/// player level 10 yields 150 silver. Returns [gold, silver], and a changeCount of 0 gives [0,
	/// 0].
	/// </summary>
	private List<int> CalculateGoldSilver(int changeCount)
	{
        JArray changeCost = JSONConfigManager.GetArrayConfigData("change_gold_to_silver");
		
		int needGold = 0;
		int silverCount = 0;
		
        List<int> goldSilverCount = new List<int>();

        int alreadyChangeCount = GameData.roleProperty.TodayAlreadyChangeCount;
        int playerLevel = GameData.PlayerLevel;

		for(int index = alreadyChangeCount; index < (alreadyChangeCount + changeCount); index++)
		{
			JObject currentData = changeCost[index] as JObject;

			needGold += System.Convert.ToInt32(currentData["need_gold"]);
			silverCount += System.Convert.ToInt32(currentData["silver_base"])
				+ playerLevel * System.Convert.ToInt32(currentData["silver_delta"]);
		}
		goldSilverCount.Add(needGold);
		goldSilverCount.Add(silverCount);
		
		return goldSilverCount;
	}
	
	private int GetMaxCount()
	{
		int alreadyChangeCount = GameData.roleProperty.TodayAlreadyChangeCount;
		int maxChangeCount = GameData.GetVipCount(GameData.roleProperty.VipLevel, 
                                                  VipProperty.changeGoldCountPerDay);
		// Remaining exchanges today: the VIP daily limit minus the exchanges already made.
		int maxCount = maxChangeCount - alreadyChangeCount;
		
        return maxCount;
	}
	
	private void SetSilverAnimation(bool isVisible)
	{
		AniSprite.IsVisible = isVisible;
		
		dfTweenGroup twGroup = AniSprite.GetComponent<dfTweenGroup>();
		
		// Each play adds one completion handler and each hide removes one. OnAnimationComplete
		// performs the hide, which closes the pair.
		if(isVisible)
		{
			twGroup.Play();
			twGroup.TweenCompleted += OnAnimationComplete;
		}
		else
		{
			twGroup.TweenCompleted -= OnAnimationComplete;
		}
	}
	
	private void PlaySilverAnimation(int silverCount)
	{
		(RootPanel.Find("SilverCountLabel") as dfLabel).Text = System.Convert.ToString(silverCount);
		
		SetSilverAnimation(true);
	}
	
	private void SendBuySilverMsg(int buyCount)
	{
		List<int> goldSilverCount = CalculateGoldSilver(buyCount);
		int needGold = System.Convert.ToInt32(goldSilverCount[0]);
		// Gold is checked against the summed cost of all buyCount exchanges. When it is short, the
		// charge prompt opens and nothing is sent.
		if (GameData.roleProperty.GoldCoin < needGold)
		{
			MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
			return;
		}
        WaitUIHandle.Start(20, "wait_server_tip_default");   
        
        Dictionary<string, object> data = new Dictionary<string, object>()
        {
            {"count", buyCount},
        };
        Network.SendCommonMsg(eMsgEventID.reqBuySilver, data);
	}
	
	// 关闭界面
	void OnClose(dfControl control, dfMouseEventArgs args)
	{
		GameObject.Destroy(gameObject);
	}
	
	// 兑换一个
	void OnBuyOne(dfControl control, dfMouseEventArgs args)
	{
		SendBuySilverMsg(1);
	}
	
	// 兑换多个
	void OnBuyTen(dfControl control, dfMouseEventArgs args)
	{
		// The sub-panel opens at one exchange with the minus button disabled. The plus button is
		// disabled too when only one exchange remains.
		multiCount = 1;
		int maxCount = GetMaxCount();
		
		TenRootPanel.IsVisible = true;
		(TitleLabel as dfLabel).Text = StrDict.GetStr("zhaocaidesc_4");
		(DescLabel as dfLabel).Text = CommonUtil.Strcat(StrDict.GetStr("zhaocaidesc_5"), maxCount);
		
		if (maxCount == 1)
		{
			PlusButton.IsGray = true;
			PlusButton.IsEnabled = false;
		}
		else
		{
			PlusButton.IsGray = false;
			PlusButton.IsEnabled = true;
		}
		
		SubtractButton.IsGray = true;
		SubtractButton.IsEnabled = false;
		RefreshTenInfo();
	}
	
	// 关闭兑换多个界面
	void OnCancelTen(dfControl control, dfMouseEventArgs args)
	{
		TenRootPanel.IsVisible = false;
	}
	
	// 创建界面
	public static void CreateOK()
	{
		Create(true);
	}
	
    public static void Create(bool isEnough = false)
    {
        if (IsCreated)
        {
            return;
        }

        // If no GUI manager is active, a wait-for-server manager prefab is created first and the
        // lookup is repeated.
        dfGUIManager guiManager = dfGUIManager.ActiveManagers.LastOrDefault();
        GameObject goInstance = null;
        if (null == guiManager)
        {
            goInstance = GameObjectExtensions.Create("UIPanel/WaitForServerUI/WaitForServerManager");
            guiManager = dfGUIManager.ActiveManagers.LastOrDefault();
        }

        RootPanel = CommonUtil.GetDfControl("UIPanel/ChangeUI/ChangeRootPanel");
        RootPanel.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        instance = RootPanel.gameObject.AddComponent<BuySilverUIHandle>();
        instance.InitData();
        // With isEnough false, the default from Create, the not-enough-silver label is shown;
        // CreateOK passes true to skip it.
        if (false == isEnough)
        {
            dfLabel nosilverLabel = RootPanel.Find("NoEnoughSilver") as dfLabel;
            nosilverLabel.IsVisible = true;
        }
        IsCreated = true;
    }
	
	public void InitData()
	{
		CloseButton = RootPanel.Find("CloseButton");
		OneButton = RootPanel.Find("OneButton");
		TenButton = RootPanel.Find("TenButton");
		CancelButton = RootPanel.Find("CancelButton");
		OkButton = RootPanel.Find("OkButton");
		PlusButton = RootPanel.Find("PlusButton");
		SubtractButton = RootPanel.Find("SubtractButton");
		TenRootPanel = RootPanel.Find("TenRootPanel");

		TitleLabel = RootPanel.Find("TitleLabel");
		DescLabel = RootPanel.Find("DescLabel");
		
		AniSprite = RootPanel.Find("AniSprite");
		
		CloseButton.Click+= OnClose;
		OneButton.Click+= OnBuyOne;
		TenButton.Click+= OnBuyTen;
		CancelButton.Click+= OnCancelTen;
		OkButton.Click+= OnConfirmTen;
		PlusButton.Click+= OnPlusTen;
		SubtractButton.Click+= OnSubTen;

		// The sub-panel starts hidden until OnBuyTen opens it.
		TenRootPanel.IsVisible = false;

		RefreshInfo();
		
		MsgHandler.RegistRequestFun(eMsgRequestType.roleBuySilverResponse, OnBuySilverResult);
	}
	
	// 兑换界面确认
	void OnConfirmTen(dfControl control, dfMouseEventArgs args)
	{
		// The request is sent and the sub-panel closed right away. RefreshInfo runs again when the
		// server's success response arrives.
		SendBuySilverMsg(multiCount);
		TenRootPanel.IsVisible = false;
		RefreshInfo();
	}
	
	// +
	void OnPlusTen(dfControl control, dfMouseEventArgs args)
	{
		// Gold is checked for one more exchange before the count rises, so the plus button stops
		// at a count the player can pay for.
		List<int> goldSilverCount = CalculateGoldSilver(multiCount+1);
		int needGold = System.Convert.ToInt32(goldSilverCount[0]);
		if (GameData.roleProperty.GoldCoin < needGold)
		{
			MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
			return;
		}		
		
		int maxCount = GetMaxCount();
		multiCount ++;
		// For example, with 5 remaining, going from 4 to 5 greys the plus button, and reaching 2
		// re-enables the minus button.
		if (multiCount >= maxCount)
		{
			PlusButton.IsGray = true;
			PlusButton.IsEnabled = false;
		}
		
		if (multiCount >= 2)
		{
			SubtractButton.IsGray = false;
			SubtractButton.IsEnabled = true;
		}
		
		RefreshTenInfo();
	}
	
	// -
	void OnSubTen(dfControl control, dfMouseEventArgs args)
	{
		int maxCount = GetMaxCount();
		multiCount --;
		// Dropping below the remaining count re-enables the plus button, and reaching 1 greys the
		// minus button again.
		if (multiCount <= (maxCount - 1))
		{
			PlusButton.IsGray = false;
			PlusButton.IsEnabled = true;
		}
		
		if (multiCount <= 1)
		{
			SubtractButton.IsGray = true;
			SubtractButton.IsEnabled = false;
		}
		
		RefreshTenInfo();
	}

	private void OnAnimationComplete(dfTweenPlayableBase sender)
	{
		SetSilverAnimation(false);
	}
	
	void Start()
	{
		
	}

	void OnDestroy()
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.roleBuySilverResponse, OnBuySilverResult);
		CloseButton.Click-=OnClose;
		OneButton.Click-=OnBuyOne;
		TenButton.Click-=OnBuyTen;
		CancelButton.Click-=OnCancelTen;
		OkButton.Click-=OnConfirmTen;
		PlusButton.Click-=OnPlusTen;
		SubtractButton.Click-=OnSubTen;

		// Hides the tween sprite and removes its completion handler before the static fields are
		// cleared.
		SetSilverAnimation(false);
        instance = null;
		RootPanel = null;
        IsCreated = false;
	}
}
