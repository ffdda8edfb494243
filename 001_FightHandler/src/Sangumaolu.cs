/*
 * Runs a timed visit screen: the static Create sends a data request, and its one-shot reply
 * handler builds the view, attaches this component and calls Init with the server data. Init works
 * out the starting status from the last visited hero and the visit start time, wires the controls,
 * registers the visit and buy reply handlers and starts a once-a-second Countdown coroutine.
 * Clicks and server replies move the status from empty through heroSelected and onGoing to
 * finished and back to empty. Each status change ends in Refresh, which sets panel visibility, fog
 * and cost labels, then rebuilds the hero model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sangumaolu : MonoBehaviour
{
	/// <summary>
	/// Visit states; Init only ever picks empty, onGoing or finished from server data, and
	/// heroSelected is reached only by picking a hero in the selection list.
	/// </summary>
	private enum visitStatus
	{
		empty = 1,
		heroSelected,
		onGoing,
		finished
	}

	private enum mbStyle
	{
		okOnly = 1,
		okCancel
	}

	private enum innerStyle
	{
		common = 1,
		consume
	}

	/// <summary>
	/// Local placement of the visiting hero under viewGo, applied each time displayHeroModel
	/// recreates the model.
	/// </summary>
	private static readonly Vector3 HeroPostion = new Vector3(1.95f, -2.6f, 7.2f);

	private static readonly Vector3 HeroRotation = new Vector3(0f, 248f, 0f);

	private static readonly Vector3 HeroScale = new Vector3(0.85f, 0.85f, 0.85f);

	/// <summary>
	/// Placement of the effect attached to the hero in the onGoing and finished states.
	/// </summary>
	private static readonly Vector3 FootEffectPosition = new Vector3(0f, 0f, 0f);

	private static readonly Vector3 FootEffectRotation = new Vector3(0f, 0f, 0f);

	private static readonly Vector3 FootEffectScale = new Vector3(1.7f, 1.7f, 1.7f);

	/// <summary>
	/// Base placement of the narrator model; Init shifts its x by the screen aspect ratio.
	/// </summary>
	private static readonly Vector3 NarratorPostion = new Vector3(4.4f, -2.89f, 8.18f);

	private static readonly Vector3 NarratorRotation = new Vector3(0f, 350f, 0f);

	private static readonly Vector3 NarratorScale = new Vector3(0.8f, 0.8f, 0.8f);

	/// <summary>
	/// Root of the created view, static so RecvInitResult can set it before Init runs;
	/// displayHeroModel parents the hero under it.
	/// </summary>
	private static GameObject viewGo;

	private Sangumaolu.visitStatus status = Sangumaolu.visitStatus.onGoing;

	/// <summary>
	/// Visits left; Refresh shows it out of 1, and buying is offered only when it is zero.
	/// </summary>
	private int availableTime = 1;

	/// <summary>
	/// Soul cost by hero rarity: index 0 is used for rarity 120, index 1 for rarity 135.
	/// </summary>
	private readonly int[] soulCost = new int[2]
	{
		100,
		100
	};

	/// <summary>
	/// Gold price of each extra purchase, indexed by todayBuyTime, so its length of 3 is also the
	/// daily purchase limit.
	/// </summary>
	private readonly int[] goldCostList = new int[3]
	{
		50,
		100,
		150
	};

	/// <summary>
	/// Minimum VIP level for each purchase, indexed like goldCostList; Init overwrites entries from
	/// service data, and any entry it doesn't match keeps 13.
	/// </summary>
	private readonly int[] vipLevelList = new int[3]
	{
		13,
		13,
		13
	};

	/// <summary>
	/// Number of bubble text keys, suffixed 0 to 7.
	/// </summary>
	private readonly int bubbleContentCount = 8;

	private HeroModel heroModel;

	private dfControl rootpanel;

	private dfControl shadow;

	private dfControl scrollPanel;

	private dfControl selectPanel;

	private dfControl soulPanel;

	private dfLabel soulLeft;

	private dfLabel heroName;

	private dfSprite heroQuality;

	private dfControl infoPanel;

	private dfControl buttonPanel;

	private dfButton confirmButton;

	private dfControl timePanel;

	private dfControl banner;

	private dfControl buyTime;

	private dfLabel timeLeft;

	private dfControl heroBubble;

	private dfLabel heroBubbleText;

	private dfLabel countdown;

	private dfControl closeBtn;

	private int selectedHero;

	private GameObject heroObject;

	private List<int> availableHeroList = new List<int>();

	private List<dfControl> scrollItems = new List<dfControl>();

	private int todayBuyTime;

	/// <summary>
	/// Server time the current visit began; a visit lasts 300 seconds from here.
	/// </summary>
	private long visitStartTime;

	/// <summary>
	/// Ticks left before the bubble text and hero animation change again.
	/// </summary>
	private int refreshBubbleCountdown;

	private int bubbleContentIndex;

	/// <summary>
	/// Server time from the last message, then advanced by one per Countdown tick instead of being
	/// read from the device clock.
	/// </summary>
	private long curTime;

	/// <summary>
	/// Soul cost of the selected hero, computed in Refresh and checked again in ClickBtn.
	/// </summary>
	private int soulNeed;

	/// <summary>
	/// Copies the visit fields from an init or visit-start reply, so curTime is resynchronised to
	/// the server each time.
	/// </summary>
	private void UpdateData(Dictionary<string, object> msg)
	{
		availableTime = msg["can_count"].ToInt();
		visitStartTime = msg["last_visit_time"].ToInt();
		curTime = msg["cur_time"].ToLong();
		selectedHero = msg["last_visit_type_id"].ToInt();
	}

	private void Init(Dictionary<string, object> msg)
	{
		Dictionary<string, object> serviceData = GameScriptProxy.Instance.gameDataProxy.ServiceData()[1] as Dictionary<string, object>;
		// Walks VIP levels from highest to lowest, reading each level's allowed purchase count;
		// since lower levels are written last, each slot ends up holding the lowest level allowing
		// exactly that many purchases. Example: if levels 5 and 7 both allow 2, slot 1 holds 5.
		// Counts of 0 or above 3 are ignored.
		for (int vipLevel = serviceData.Count - 1; vipLevel >= 0; vipLevel--)
		{
			Dictionary<string, object> levelService = serviceData[vipLevel.ToString()] as Dictionary<string, object>;
			int buyCountAllowed = Convert.ToInt32(levelService[32.ToString()]);
			if (buyCountAllowed <= vipLevelList.Length && buyCountAllowed > 0)
			{
				vipLevelList[buyCountAllowed - 1] = vipLevel;
			}
		}
		todayBuyTime = msg["today_already_buy_count"].ToInt();
		UpdateData(msg);
		// Status must be decided after UpdateData. With a start of 1000 and server time 1200, 100
		// seconds remain and the visit is onGoing; at 1300 or later it is finished.
		if (selectedHero == 0)
		{
			status = Sangumaolu.visitStatus.empty;
		}
		else if (visitStartTime + 300 > curTime)
		{
			status = Sangumaolu.visitStatus.onGoing;
		}
		else
		{
			status = Sangumaolu.visitStatus.finished;
		}
		rootpanel = base.gameObject.GetComponent<dfControl>();
		closeBtn = rootpanel.Find("Close");
		closeBtn.Click += ClickClose;
		shadow = rootpanel.Find("Shadow");
		shadow.Click += ClickShadow;
		soulPanel = rootpanel.Find("soulPanel");
		soulLeft = rootpanel.Find("soulLeft") as dfLabel;
		infoPanel = rootpanel.Find("Info");
		heroName = rootpanel.Find("Name") as dfLabel;
		heroQuality = rootpanel.Find("Quality") as dfSprite;
		buttonPanel = rootpanel.Find("btnPanel");
		confirmButton = (rootpanel.Find("Button") as dfButton);
		confirmButton.Click += ClickBtn;
		timePanel = rootpanel.Find("timePanel");
		banner = rootpanel.Find("banner");
		buyTime = rootpanel.Find("buyTime");
		buyTime.Click += ClickBuyTime;
		timeLeft = (rootpanel.Find("timeLeft") as dfLabel);
		heroBubble = rootpanel.Find("heroBubble");
		heroBubbleText = (rootpanel.Find("heroBubbleText") as dfLabel);
		countdown = (rootpanel.Find("countdown") as dfLabel);
		dfControl bubble = rootpanel.Find("bubble");
		// The narrator sits in the bubble control; the divisor equals 16/9 minus 4/3, so the x
		// offset is zero on a 16:9 screen and 0.4 on a 4:3 screen, giving x 4.0 there.
		GameObject narratorObject = HeroModel.CreateByResourceID(4004).gameObject;
		bubble.gameObject.AddChild(narratorObject);
		Vector2 screenSize = bubble.GetManager().GetScreenSize();
		narratorObject.transform.localPosition = NarratorPostion - new Vector3((16f / 9f - screenSize.x / screenSize.y) / 0.44444442f * 0.4f, 0f, 0f);
		narratorObject.transform.localRotation = Quaternion.Euler(NarratorRotation);
		narratorObject.transform.localScale = NarratorScale;
		(bubble.Find("bubbleText") as dfLabel).Text = StrDict.GetStr("sangumaolu_narrator_tip");
		(rootpanel.Find("timeLeftTitle") as dfLabel).Text = StrDict.GetStr("left_fight_times");
		(rootpanel.Find("countdownTitle") as dfLabel).Text = StrDict.GetStr("sangumaolu_countdown");
		// These reply handlers are removed again in OnDestroy.
		MsgHandler.RegistRequestFun(eMsgRequestType.sangumaoluVisit, RecvVisitResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.sangumaoluBuy, RecvBuyResult);
		// Refresh needs every control found above and viewGo already set, so it runs only after
		// the lookups.
		Refresh();
		GameScriptProxy.Instance.commonProxy.CreateMainFrameUI(rootpanel.gameObject, 2);
		StartCoroutine(Countdown());
	}

	/// <summary>
	/// Runs for the component's lifetime, ticking once a second; beyond advancing curTime, only the
	/// onGoing state uses the tick.
	/// </summary>
	private IEnumerator Countdown()
	{
		while (true)
		{
			yield return new WaitForSeconds(1f);
			curTime++;
			if (status == Sangumaolu.visitStatus.onGoing)
			{
				long remainTime = visitStartTime + 300 - curTime;
				// When time runs out the status flips to finished and Refresh shows the reward
				// button; the loop keeps going so later ticks still advance curTime.
				if (remainTime <= 0)
				{
					status = Sangumaolu.visitStatus.finished;
					Refresh();
					continue;
				}
				// Minutes and seconds without zero padding, so 125 seconds shows as 2:5.
				countdown.Text = (remainTime / 60L).ToString() + ":" + (remainTime % 60L).ToString();
				// The counter is reset to 10 and counted down to 0, so the bubble and animation
				// change every 11 ticks, starting on the first onGoing tick.
				if (refreshBubbleCountdown == 0)
				{
					// Adds 1 to 6 (the Range upper bound is excluded) modulo 8, so the next text
					// always differs from the current one; from index 5, a step of 6 gives 3.
					bubbleContentIndex += UnityEngine.Random.Range(1, bubbleContentCount - 1);
					bubbleContentIndex %= bubbleContentCount;
					heroBubbleText.Text = StrDict.GetStr("sangumaolu_bubble_content_" + bubbleContentIndex);
					refreshBubbleCountdown = 10;
					UnityEngine.Random.seed = (int)(TimeUtil.GetTime() % 10000000);
					UnityEngine.Debug.Log("UnityEngine.Random.Range(0, 100)%2" + UnityEngine.Random.Range(0, 100) % 2);
					// Picks the attack or the cast animation at random on the model that
					// displayHeroModel built.
					if (UnityEngine.Random.Range(0, 100) % 2 == 0)
					{
						heroModel.CurrentAnimator.SetTrigger(HashIDs.Instance.attackTrigger);
					}
					else
					{
						heroModel.CurrentAnimator.SetTrigger(HashIDs.Instance.castTrigger);
					}
				}
				else
				{
					refreshBubbleCountdown--;
				}
			}
		}
	}

	private void Update()
	{
	}

	private void Refresh()
	{
		// The shadow is fully opaque only in empty; every other state keeps it at 0.01.
		switch (status)
		{
		case Sangumaolu.visitStatus.empty:
			soulPanel.IsVisible = false;
			buttonPanel.IsVisible = false;
			shadow.Opacity = 1f;
			infoPanel.IsVisible = false;
			banner.IsVisible = false;
			heroBubble.IsVisible = false;
			break;
		case Sangumaolu.visitStatus.heroSelected:
			soulPanel.IsVisible = true;
			buttonPanel.IsVisible = true;
			shadow.Opacity = 0.01f;
			infoPanel.IsVisible = true;
			banner.IsVisible = false;
			heroBubble.IsVisible = false;
			confirmButton.Text = StrDict.GetStr("sangumaolu_start");
			break;
		case Sangumaolu.visitStatus.onGoing:
			soulPanel.IsVisible = false;
			buttonPanel.IsVisible = false;
			shadow.Opacity = 0.01f;
			infoPanel.IsVisible = true;
			banner.IsVisible = true;
			heroBubble.IsVisible = true;
			break;
		case Sangumaolu.visitStatus.finished:
			soulPanel.IsVisible = false;
			buttonPanel.IsVisible = true;
			shadow.Opacity = 0.01f;
			infoPanel.IsVisible = true;
			banner.IsVisible = false;
			heroBubble.IsVisible = false;
			confirmButton.Text = StrDict.GetStr("sangumaolu_get_reward");
			break;
		}
		// onGoing uses dense exponential fog; every other state uses the same light linear fog
		// that OnDestroy restores.
		if (status == Sangumaolu.visitStatus.onGoing)
		{
			RenderSettings.fogMode = FogMode.Exponential;
			RenderSettings.fogColor = new Color32(0, 123, 239, byte.MaxValue);
			RenderSettings.fogDensity = 0.03f;
			RenderSettings.fogStartDistance = -11f;
			RenderSettings.fogEndDistance = 22f;
		}
		else
		{
			RenderSettings.fogMode = FogMode.Linear;
			RenderSettings.fogColor = new Color32(31, 129, 228, byte.MaxValue);
			RenderSettings.fogDensity = 0.001f;
			RenderSettings.fogStartDistance = 0f;
			RenderSettings.fogEndDistance = 1000f;
		}
		int soulCount = GameScriptProxy.Instance.gameDataProxy.GetRoleProperty(27);
		soulNeed = 0;
		// Only heroSelected needs souls; a rarity other than the two listed leaves the cost at
		// zero.
		if (status == Sangumaolu.visitStatus.heroSelected)
		{
			switch ((int)CortegeProperty.GetCortegeConfig(selectedHero).rarity)
			{
			case 120:
				soulNeed = soulCost[0];
				break;
			case 135:
				soulNeed = soulCost[1];
				break;
			}
		}
		soulLeft.Text = soulNeed.ToString();
		// The cost turns red-orange when the current soul count is below it.
		if (soulCount < soulNeed)
		{
			soulLeft.Color = new Color32(byte.MaxValue, 55, 21, byte.MaxValue);
		}
		else
		{
			soulLeft.Color = new Color32(229, 212, 194, byte.MaxValue);
		}
		// Visits are always shown out of one, and zero turns the label red-orange.
		timeLeft.Text = availableTime + "/1";
		if (availableTime == 0)
		{
			timeLeft.Color = new Color32(byte.MaxValue, 55, 21, byte.MaxValue);
		}
		else
		{
			timeLeft.Color = new Color32(byte.MaxValue, 176, 53, byte.MaxValue);
		}
		// Rebuilding the model last keeps heroModel matched to the status just applied.
		displayHeroModel();
	}

	public void ClickBtn(dfControl control, dfMouseEventArgs args)
	{
		switch (status)
		{
		// Starting needs a visit left and enough souls; the request itself is sent only from the
		// confirmation box's OK callback.
		case Sangumaolu.visitStatus.heroSelected:
		{
			if (availableTime == 0)
			{
				GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("sangumaolu_no_available_time"), byte.MaxValue, byte.MaxValue, byte.MaxValue);
				break;
			}
			int soulCount = GameScriptProxy.Instance.gameDataProxy.GetRoleProperty(27);
			if (soulCount < soulNeed)
			{
				GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("notenoughjianghun"), byte.MaxValue, byte.MaxValue, byte.MaxValue);
			}
			else
			{
				GameScriptProxy.Instance.commonProxy.SetClickOK(confirmStart);
				GameScriptProxy.Instance.commonProxy.ShowMessageBox("sangumaolu_confirm_visit_tip", "tip_title", string.Empty, string.Empty, 2);
			}
			break;
		}
		// Claims the reward with type 2; RecvVisitResult treats any type other than 1 as a claim.
		case Sangumaolu.visitStatus.finished:
		{
			Dictionary<string, object> request = new Dictionary<string, object>();
			request["type"] = 2;
			request["type_id"] = selectedHero;
			GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsSangumaoluVisit, request);
			// The wait indicator started here is stopped in RecvVisitResult.
			GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
			break;
		}
		}
	}

	/// <summary>
	/// Requests a visit start with type 1 for the selected hero.
	/// </summary>
	private void confirmStart()
	{
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["type"] = 1;
		request["type_id"] = selectedHero;
		GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsSangumaoluVisit, request);
		GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
	}

	/// <summary>
	/// Buying is offered only with no visits left and fewer than three purchases today; the VIP
	/// requirement and price come from slot todayBuyTime, so after one purchase the price is 100
	/// gold.
	/// </summary>
	public void ClickBuyTime(dfControl control, dfMouseEventArgs args)
	{
		if (availableTime != 0)
		{
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("sangumaolu_no_available_buy"), byte.MaxValue, byte.MaxValue, byte.MaxValue);
		}
		else if (todayBuyTime >= goldCostList.Length)
		{
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("sangumaolu_buy_limit_exceeded"), byte.MaxValue, byte.MaxValue, byte.MaxValue);
		}
		else
		{
			int vipLevel = GameScriptProxy.Instance.gameDataProxy.GetRoleProperty(10);
			int requiredVipLevel = vipLevelList[todayBuyTime];
			int goldCost = goldCostList[todayBuyTime];
			if (vipLevel < requiredVipLevel)
			{
				GameScriptProxy.Instance.commonProxy.DisplayHint(GameScriptProxy.Instance.commonProxy.Strcat(StrDict.GetStr("sangumaolu_buy_limit_vip"), requiredVipLevel.ToString()), byte.MaxValue, byte.MaxValue, byte.MaxValue);
			}
			else
			{
				int gold = GameScriptProxy.Instance.gameDataProxy.GetRoleProperty(8);
				if (gold < goldCost)
				{
					// Not enough gold shows the charge tip instead of the confirmation.
					GameScriptProxy.Instance.commonProxy.ShowChargeTip();
				}
				else
				{
					GameScriptProxy.Instance.commonProxy.SetClickOK(confirmBuy);
					GameScriptProxy.Instance.commonProxy.ShowMessageBox("sangumaolu_buy_limit_confirm_tip", "tip_title", string.Empty, string.Empty, 2, 2, goldCost);
				}
			}
		}
	}

	/// <summary>
	/// Sends the purchase; RecvBuyResult applies the resulting counts.
	/// </summary>
	private void confirmBuy()
	{
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["flag"] = 1;
		GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsSangumaoluBuy, request);
	}

	/// <summary>
	/// On success, takes both counts from the server instead of incrementing locally, then
	/// refreshes; a failure changes nothing.
	/// </summary>
	public void RecvBuyResult(Dictionary<string, object> msg)
	{
		int responseType = Convert.ToInt32(msg["response_type"]);
		if (responseType == 0)
		{
			availableTime = msg["can_count"].ToInt();
			todayBuyTime = msg["today_already_buy_count"].ToInt();
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("sangumaolu_buy_success_tip"), byte.MaxValue, byte.MaxValue, byte.MaxValue);
			Refresh();
		}
	}

	public void RecvVisitResult(Dictionary<string, object> msg)
	{
		// The wait indicator is stopped before the result is checked, so it closes on failure too.
		GameScriptProxy.Instance.commonProxy.WaitStop(false);
		int responseType = Convert.ToInt32(msg["response_type"]);
		if (responseType == 0)
		{
			int visitType = msg["type"].ToInt();
			// Type 1 starts the visit using the server's start time; any other type is the reward
			// claim, which returns to empty and shows three prizes: debris for selectedHero, an
			// item and silver.
			if (visitType == 1)
			{
				UpdateData(msg);
				status = Sangumaolu.visitStatus.onGoing;
			}
			else
			{
				status = Sangumaolu.visitStatus.empty;
				List<PrizeTable> prizes = new List<PrizeTable>();
				PrizeTable debrisPrize = new PrizeTable();
				debrisPrize.objectType = 10;
				debrisPrize.attachType = selectedHero;
				debrisPrize.attachCount = msg["debris_count"].ToInt();
				prizes.Add(debrisPrize);
				PrizeTable itemPrize = new PrizeTable();
				itemPrize.objectType = 5;
				itemPrize.attachType = msg["item_type_id"].ToInt();
				itemPrize.attachCount = msg["item_count"].ToInt();
				prizes.Add(itemPrize);
				PrizeTable silverPrize = new PrizeTable();
				silverPrize.objectType = 12;
				silverPrize.attachCount = msg["silver_count"].ToInt();
				prizes.Add(silverPrize);
				GameScriptProxy.Instance.commonProxy.DisplayPrize(rootpanel.gameObject, prizes, StrDict.GetStr("sangumaolu_reward_title"));
			}
			Refresh();
			// Triggered after Refresh because Refresh replaces heroModel; an earlier trigger would
			// target the model about to be replaced.
			if (visitType == 1)
			{
				heroModel.CurrentAnimator.SetTrigger(HashIDs.Instance.attackTrigger);
			}
		}
	}

	public void ClickClose(dfControl control, dfMouseEventArgs args)
	{
		GameScriptProxy.Instance.commonProxy.DestroyView();
	}

	/// <summary>
	/// The shadow opens the hero list only before a visit starts.
	/// </summary>
	public void ClickShadow(dfControl control, dfMouseEventArgs args)
	{
		if (status == Sangumaolu.visitStatus.empty || status == Sangumaolu.visitStatus.heroSelected)
		{
			selectHero();
		}
	}

	/// <summary>
	/// Tag holds the type ID set in selectHero; the close handler is detached before the list panel
	/// is destroyed.
	/// </summary>
	public void ClickItem(dfControl control, dfMouseEventArgs args)
	{
		selectedHero = (int)control.Tag;
		selectPanel.Find("CloseButton").Click -= ClickCloseSelect;
		selectPanel.gameObject.Destroy(false);
		status = Sangumaolu.visitStatus.heroSelected;
		Refresh();
	}

	public void ClickCloseSelect(dfControl control, dfMouseEventArgs args)
	{
		control.Click -= ClickCloseSelect;
		selectPanel.gameObject.Destroy(false);
	}

	/// <summary>
	/// Detaches the handlers and restores the linear fog, so the onGoing fog doesn't outlive the
	/// view.
	/// </summary>
	private void OnDestroy()
	{
		closeBtn.Click -= ClickClose;
		shadow.Click -= ClickShadow;
		confirmButton.Click -= ClickBtn;
		buyTime.Click -= ClickBuyTime;
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogColor = new Color32(31, 129, 228, byte.MaxValue);
		RenderSettings.fogDensity = 0.001f;
		RenderSettings.fogStartDistance = 0f;
		RenderSettings.fogEndDistance = 1000f;
		MsgHandler.UnRegistRequestFun(eMsgRequestType.sangumaoluVisit, RecvVisitResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.sangumaoluBuy, RecvBuyResult);
	}

	/// <summary>
	/// Destroys any previous hero and, unless the status is empty, creates the selected hero under
	/// viewGo; the foot effect is added only in onGoing and finished.
	/// </summary>
	private void displayHeroModel()
	{
		if (heroObject != null)
		{
			heroObject.Destroy(false);
		}
		if (status != Sangumaolu.visitStatus.empty)
		{
			heroObject = HeroModel.CreateCharByTypeID(selectedHero, out heroModel);
			viewGo.AddChild(heroObject);
			heroObject.transform.localPosition = HeroPostion;
			heroObject.transform.localRotation = Quaternion.Euler(HeroRotation);
			heroObject.transform.localScale = HeroScale;
			heroName.Text = StrDict.GetObjectName(4, selectedHero);
			if (status != Sangumaolu.visitStatus.heroSelected)
			{
				GameObject footEffect = GameObjectExtensions.Create("Effect/choujiang/Scene_Cj_1_3");
				heroObject.AddChild(footEffect);
				footEffect.transform.localPosition = FootEffectPosition;
				footEffect.transform.localRotation = Quaternion.Euler(FootEffectRotation);
				footEffect.transform.localScale = FootEffectScale;
			}
		}
	}

	/// <summary>
	/// Builds a fresh selection panel listing heroes with advance level 4 or more and quality 1,
	/// leaving out the role's own cortege and repeated type IDs, which availableHeroList tracks.
	/// </summary>
	private void selectHero()
	{
		availableHeroList.Clear();
		selectPanel = (rootpanel.AddPrefabWithPosition("UIPanel/MainUI/MAIN_ShowTypeRootPanel", new Vector3(0f, 0f, 0f)) as dfControl);
		(selectPanel.Find("TitleFrgSprite") as dfLabel).Text = StrDict.GetStr("select_cortege");
		(selectPanel.Find("TipLabel") as dfLabel).Text = StrDict.GetStr("sangumaolu_select_hero_tip");
		dfControl closeButton = selectPanel.Find("CloseButton");
		closeButton.Click += ClickCloseSelect;
		scrollPanel = rootpanel.Find("ShowTypeScrollPanel");
		List<CortegeProperty> cortegeListOrder = GameScriptProxy.Instance.gameDataProxy.CortegeListOrder;
		for (int i = 0; i < cortegeListOrder.Count; i++)
		{
			CortegeProperty cortegeProperty = cortegeListOrder[i];
			if (cortegeProperty.AdvanceLevel >= 4 && cortegeProperty.Config.quality == 1 && cortegeProperty.ID != GameScriptProxy.Instance.gameDataProxy.RoleCortegeId && !availableHeroList.Contains(cortegeProperty.typeID))
			{
				dfControl heroItem = scrollPanel.AddPrefab("UIPanel/MainUI/MAIN_ShowTypeScrollItem");
				dfSprite iconSprite = heroItem.Find("IconSprite") as dfSprite;
				GameScriptProxy.Instance.commonProxy.SetIcon(iconSprite, 4, cortegeProperty.typeID, false);
				heroItem.Click += ClickItem;
				heroItem.Tag = cortegeProperty.typeID;
				availableHeroList.Add(cortegeProperty.typeID);
				// The splash marker stays visible only on the currently selected hero, and never
				// in the empty state.
				if (status == Sangumaolu.visitStatus.empty || cortegeProperty.typeID != selectedHero)
				{
					heroItem.Find("SplashSprite").IsVisible = false;
				}
			}
		}
	}

	/// <summary>
	/// One-shot: unregisters itself first, then on success builds the view and initialises this
	/// component on its RootPanel; a failure creates nothing.
	/// </summary>
	public static void RecvInitResult(Dictionary<string, object> msg)
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.sangumaoluData, RecvInitResult);
		int responseType = Convert.ToInt32(msg["response_type"]);
		if (responseType == 0)
		{
			viewGo = GameScriptProxy.Instance.commonProxy.CreateView("UIPanel/Sangumaolu/SangumaoluView");
			Sangumaolu sangumaolu = GameObjectExtensions.FindGo(viewGo, "RootPanel").AddComponent<Sangumaolu>();
			sangumaolu.Init(msg);
		}
	}

	/// <summary>
	/// Entry point; the reply comes back through the RecvInitResult handler registered here.
	/// </summary>
	public static void Create()
	{
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["flag"] = 1;
		GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsSangumaoluData, request);
		MsgHandler.RegistRequestFun(eMsgRequestType.sangumaoluData, RecvInitResult);
	}
}
