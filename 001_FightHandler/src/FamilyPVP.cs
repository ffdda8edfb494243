/*
 * Runs the family boss-guard screen: the static Create sends an info request, and RecvInitResult
 * builds the view and hands the server message to Init. Init reads the config tables and the
 * message, wires the buttons, places the boss model, works out the family title and emblem, and
 * starts the attack-refill countdown. The report, title, reward and rank popups are added as
 * prefabs and destroyed by their close handlers, with hideEffect and showEffect moving the click
 * effect and shadow out of the way and back around them. An attack runs ClickTouchPad,
 * confirmAttack, RecvAttackResult, the fight-end callbacks and then the static ConfirmFightResult,
 * whose static fields outlive this view and are shown by the next Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NordeRen.Scripts.FightHandler;
using UnityEngine;

public class FamilyPVP : MonoBehaviour
{
	private enum innerStyle
	{
		common = 1,
		consume
	}

	private enum mbStyle
	{
		okOnly = 1,
		okCancel
	}

	/// <summary>
	/// Static because RecvInitResult creates the view before any FamilyPVP instance exists.
	/// </summary>
	private static GameObject viewGo;

	private dfControl rootpanel;

	private dfControl closeBtn;

	private dfControl tipBtn;

	private dfControl reportBtn;

	private dfControl titleBtn;

	private dfControl rewardBtn;

	private dfControl rankBtn;

	private dfControl buyCountBtn;

	private dfControl touchPad;

	private dfSprite emblem;

	private dfLabel rankLabel;

	private dfLabel nextTitle;

	private dfLabel presentHonor;

	private dfLabel needHonor;

	private dfLabel enemyName;

	private dfLabel enemyLevel;

	private dfLabel enemyLife;

	private dfSprite enemyLifeBar;

	private dfLabel remainCount;

	private dfLabel skifamilyHonor;

	private dfLabel recoverTime;

	private dfSprite headIcon;

	private dfControl rewardPanel;

	private dfControl rewardClose;

	private dfControl rankPanel;

	private dfControl rankClose;

	private dfControl titlePanel;

	private dfControl titleClose;

	private dfControl reportPanel;

	private dfControl reportClose;

	/// <summary>
	/// Purchase cap taken from the VIP service table in Init; ClickBuyCount refuses once buyCount
	/// reaches it.
	/// </summary>
	private int maxBuyCount;

	/// <summary>
	/// Purchases made so far; it also indexes buyCost, so the nth purchase costs buyCost[n].
	/// </summary>
	private int buyCount;

	/// <summary>
	/// Attacks left; raised locally by chanceCountdown and by a successful purchase in
	/// RecvBuyResult.
	/// </summary>
	private int attackCount;

	private int myHonor;

	private int familyHonor;

	/// <summary>
	/// True when the title popup was opened from the rank popup's TitleDetail (Tag 1), so
	/// ClickTitleClose leaves effects hidden while the rank popup is still open.
	/// </summary>
	private bool fromRank;

	/// <summary>
	/// Set by Create before the view exists; when true, ClickClose loads the MainCity scene instead
	/// of destroying the view.
	/// </summary>
	private static bool fromFightEnd;

	/// <summary>
	/// Compared with each ranked family's "id" in Init to find this family's place.
	/// </summary>
	public static long myFamilyID;

	/// <summary>
	/// Server rank list keyed by the strings "1" to Count; Init and ClickRank look up every key in
	/// that range.
	/// </summary>
	private Dictionary<string, object> familyRank;

	/// <summary>
	/// Claimed personal rewards keyed by reward index; AddRewardItem skips any index present, and
	/// RecvRewardResult adds one on success.
	/// </summary>
	private Dictionary<string, object> rewardStatus;

	/// <summary>
	/// Fight reports keyed by number strings; ClickReport scans keys "0" to "119".
	/// </summary>
	private Dictionary<string, object> reportData;

	/// <summary>
	/// Cost of each purchase, indexed by buyCount.
	/// </summary>
	private JArray buyCost;

	private JArray honorPrize;

	private JArray titleData;

	/// <summary>
	/// Family title rows with "honour" thresholds and "title_id"; Init and AddRankItem walk them in
	/// order, so they are read as ascending.
	/// </summary>
	private JArray familyTitle;

	/// <summary>
	/// Reward row waiting for the server's answer; RecvRewardResult destroys it on success.
	/// </summary>
	private dfControl requestRewardItem;

	/// <summary>
	/// 2 selects boss resource 6008 and any other value 6007; it is also the suffix of the report
	/// header string key.
	/// </summary>
	private int bossType;

	private bool bossDead;

	/// <summary>
	/// Honour from the last attack, written by ConfirmFightResult; a nonzero value makes the next
	/// Init show the result panel and then reset it to 0.
	/// </summary>
	private static int lastFightHonour;

	private static int lastFightTime;

	private static bool isLucky;

	private static bool isSkip;

	public static int skipHonour;

	/// <summary>
	/// Only created when the boss is alive, so it stays null otherwise and the effect methods check
	/// for that.
	/// </summary>
	private GameObject clickEffect;

	/// <summary>
	/// Found by name under the boss model; it may be null if no such child exists.
	/// </summary>
	private GameObject heroShadow;

	/// <summary>
	/// Filled by AttackFightEndCallBackEx and read by AttackFightEndCallBack, so the Ex callback
	/// must run first.
	/// </summary>
	private FightEndData fightData;

	/// <summary>
	/// Eight sprites indexed by icon_id % 10 - 1, so only icon IDs ending in 1 to 8 map into range;
	/// icon_id 23 gives index 2.
	/// </summary>
	private readonly string[] iconIDToSprite = new string[]
	{
		"c_jianrui",
		"c_xiaoqi",
		"c_tanlang",
		"c_pojun",
		"c_baihu",
		"c_qinglong",
		"c_zhuque",
		"c_xuanwu"
	};

	/// <summary>
	/// Highest title the family has reached, or -1 for none; ClickRank reads it for the title
	/// label.
	/// </summary>
	private int titleID = -1;

	public FamilyPVP()
	{
	}

	static FamilyPVP()
	{
	}

	/// <summary>
	/// Must run once, right after the component is added, because every click handler uses fields
	/// set here; msg is the server's successful info reply.
	/// </summary>
	private void Init(Dictionary<string, object> msg)
	{
		this.buyCost = JSONConfigManager.GetArrayConfigData("safeguard_buy_attack_count_cost");
		this.honorPrize = JSONConfigManager.GetArrayConfigData("safeguard_personal_honour_prize");
		// Only element [1] of the title config is used as the title row list.
		this.titleData = (JSONConfigManager.GetArrayConfigData("title_base_index_data")[1] as JArray);
		this.familyTitle = JSONConfigManager.GetArrayConfigData("clan_honour_prize_data");
		Dictionary<string, object> vipServiceTable = GameScriptProxy.Instance.commonProxy.GetServiceData()[1] as Dictionary<string, object>;
		// Service table from the second element of GetServiceData, keyed by the VIP level as a
		// string, then read at key "36" for the purchase cap.
		this.maxBuyCount = ((vipServiceTable[GameScriptProxy.Instance.commonProxy.GetRoleProperty().VipLevel.ToString()] as Dictionary<string, object>)[36.ToString()]).ToInt();
		this.rootpanel = base.gameObject.GetComponent<dfControl>();
		this.closeBtn = this.rootpanel.Find("CloseBtn");
		this.closeBtn.Click += new MouseEventHandler(this.ClickClose);
		this.tipBtn = this.rootpanel.Find("IntroductionBtn");
		this.tipBtn.Click += new MouseEventHandler(this.ClickTip);
		this.reportBtn = this.rootpanel.Find("ShowNewsBtn");
		this.reportBtn.Click += new MouseEventHandler(this.ClickReport);
		this.titleBtn = this.rootpanel.Find("DeatilsBtn");
		this.titleBtn.Click += new MouseEventHandler(this.ClickTitle);
		// ClickTitle casts Tag to int, so it must be set; 0 marks opening from the main screen.
		this.titleBtn.Tag = 0;
		this.rewardBtn = this.rootpanel.Find("Reward");
		this.rewardBtn.Click += new MouseEventHandler(this.ClickReward);
		this.rankBtn = this.rootpanel.Find("Rank");
		this.rankBtn.Click += new MouseEventHandler(this.ClickRank);
		this.buyCountBtn = this.rootpanel.Find("BuyCount");
		this.buyCountBtn.Click += new MouseEventHandler(this.ClickBuyCount);
		this.touchPad = this.rootpanel.Find("TouchPad");
		this.touchPad.Click += new MouseEventHandler(this.ClickTouchPad);
		this.emblem = (this.rootpanel.Find("Emblem") as dfSprite);
		this.rankLabel = (this.rootpanel.Find("RankLabel") as dfLabel);
		this.nextTitle = (this.rootpanel.Find("NextTitle") as dfLabel);
		this.presentHonor = (this.rootpanel.Find("PresentHonor") as dfLabel);
		this.needHonor = (this.rootpanel.Find("NeedHonor") as dfLabel);
		this.enemyName = (this.rootpanel.Find("enemyName") as dfLabel);
		this.enemyLevel = (this.rootpanel.Find("enemyLevel") as dfLabel);
		this.enemyLife = (this.rootpanel.Find("enemyLife") as dfLabel);
		this.enemyLifeBar = (this.rootpanel.Find("enemyLifeBar") as dfSprite);
		this.remainCount = (this.rootpanel.Find("RemainCount") as dfLabel);
		this.skifamilyHonor = (this.rootpanel.Find("SkifamilyHonor") as dfLabel);
		this.recoverTime = (this.rootpanel.Find("RecoverTime") as dfLabel);
		this.headIcon = (this.rootpanel.Find("HeadIcon") as dfSprite);
		dfTextureSprite backgroundTexture = this.rootpanel.Find("Texture") as dfTextureSprite;
		backgroundTexture.Texture = (GameScriptProxy.Instance.resourceProxy.LoadResource("Bkg/Texture/familyPVP") as Texture);
		dfGUIManager manager = this.rootpanel.GetManager();
		Vector2 screenSize = manager.GetScreenSize();
		// Width fixed at 1280 and height scaled to the screen aspect; a 1920x1080 screen gives
		// 1280 * 0.5625 = 720.
		backgroundTexture.Size = new Vector2(1280f, 1280f * (screenSize.y / screenSize.x));
		backgroundTexture.gameObject.SetLocalPosition(new Vector3(0f, 0f, 10f));
		this.myHonor = msg["cur_my_honour"].ToInt();
		this.familyRank = (msg["clan_honour_top"] as Dictionary<string, object>);
		this.rewardStatus = (msg["prize_token_list"] as Dictionary<string, object>);
		this.reportData = (msg["fight_report_list"] as Dictionary<string, object>);
		this.presentHonor.Text = msg["cur_clan_honour"].ToString();
		// Parsed separately as an int because the label only shows the raw value; title and rank
		// checks use this number.
		this.familyHonor = Convert.ToInt32(msg["cur_clan_honour"]);
		this.attackCount = msg["left_attack_count"].ToInt();
		this.buyCount = msg["buy_attack_count"].ToInt();
		FamilyPVP.skipHonour = msg["today_top_honour"].ToInt();
		// A zero top honour hides the whole skip panel instead of showing 0.
		if (FamilyPVP.skipHonour == 0)
		{
			this.rootpanel.Find("SkipPanel").IsVisible = false;
		}
		else
		{
			(this.rootpanel.Find("SkipHonor") as dfLabel).Text = FamilyPVP.skipHonour.ToString();
		}
		this.bossType = msg["boss_type"].ToInt();
		long bossCurHp = msg["boss_cur_hp"].ToLong();
		GameObject bossObject;
		HeroModel bossModel;
		if (this.bossType == 2)
		{
			this.enemyName.Text = "family_pvp_enemy_name1";
			bossModel = HeroModel.CreateByResourceID(6008);
			bossObject = bossModel.gameObject;
			this.rootpanel.Find("Model").gameObject.AddChild(bossObject);
		}
		else
		{
			this.enemyName.Text = "family_pvp_enemy_name1";
			bossModel = HeroModel.CreateByResourceID(6007);
			bossObject = bossModel.gameObject;
			this.rootpanel.Find("Model").gameObject.AddChild(bossObject);
		}
		// A dead boss gets the death animation and no click effect, so clickEffect stays null and
		// ClickTouchPad will refuse attacks.
		if (bossCurHp == 0L)
		{
			this.bossDead = true;
			bossModel.SetAnimatorTrigger(HashIDs.Instance.deadTrigger);
		}
		else
		{
			// The hit effect is placed at the model's origin and on the GUI layer, the same layer
			// the boss model is moved to below.
			this.clickEffect = (UnityEngine.Object.Instantiate(GameScriptProxy.Instance.resourceProxy.LoadResource("Effect/_UIEffects/UI-diji")) as GameObject);
			this.rootpanel.Find("Model").gameObject.AddChild(this.clickEffect);
			this.clickEffect.transform.localPosition = new Vector3(0f, 0f, 0f);
			this.clickEffect.SetLayerRecursively("GUI");
		}
		bossObject.SetLayerRecursively("GUI");
		bossObject.transform.localPosition = new Vector3(0f, -0.55f, 5f);
		bossObject.transform.localRotation = Quaternion.Euler(new Vector3(10f, 175f, 0f));
		bossObject.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		// Kept so hideEffect and showEffect can move the shadow together with the click effect.
		this.heroShadow = bossObject.FindGo("Shadow(Clone)");
		this.enemyLevel.Text = msg["boss_level"].ToString();
		this.enemyLife.Text = msg["boss_cur_hp"].ToString() + "/" + msg["boss_total_hp"].ToString();
		// Fraction of health left as a float; 3000 of 12000 gives a fill of 0.25.
		this.enemyLifeBar.FillAmount = (float)msg["boss_cur_hp"].ToLong() / (float)msg["boss_total_hp"].ToLong();
		this.titleID = -1;
		int nextTitleID = -1;
		// familyTitle is walked in order, assuming ascending honour thresholds. titleID becomes
		// the last threshold reached, and nextTitleID becomes the first one not yet reached. Example:
		// thresholds 100/300/600 and honour 350 give the second title as current and the third as
		// next.
		for (int j = 0; j < this.familyTitle.Count; j++)
		{
			JObject titleEntry = this.familyTitle[j] as JObject;
			int titleHonour = Convert.ToInt32(titleEntry["honour"]);
			if (this.familyHonor < titleHonour)
			{
				nextTitleID = Convert.ToInt32(titleEntry["title_id"]);
				break;
			}
			this.titleID = Convert.ToInt32(titleEntry["title_id"]);
		}
		// No title reached: the first emblem sprite is shown greyed out.
		if (this.titleID == -1)
		{
			this.emblem.SpriteName = this.iconIDToSprite[0];
			this.emblem.IsGray = true;
		}
		else
		{
			// Finds the titleData row with the same title_id to pick the emblem; if none matches,
			// the emblem keeps its prefab sprite.
			for (int k = 0; k < this.titleData.Count; k++)
			{
				JObject titleRow = this.titleData[k] as JObject;
				int rowTitleID = Convert.ToInt32(titleRow["title_id"]);
				if (this.titleID == rowTitleID)
				{
					this.emblem.SpriteName = this.iconIDToSprite[Convert.ToInt32(titleRow["icon_id"]) % 10 - 1];
					break;
				}
			}
		}
		// -1 here means every threshold was reached or the table is empty.
		if (nextTitleID == -1)
		{
			this.nextTitle.Text = "notavailable";
			this.needHonor.Text = "notavailable";
		}
		else
		{
			this.nextTitle.Text = StrDict.GetStr("title_name_" + nextTitleID);
			// Shows the absolute honour threshold of the next title, unlike AddRankItem, which
			// shows how much is still missing.
			for (int l = 0; l < this.familyTitle.Count; l++)
			{
				JObject nextTitleEntry = this.familyTitle[l] as JObject;
				int entryTitleID = Convert.ToInt32(nextTitleEntry["title_id"]);
				if (nextTitleID == entryTitleID)
				{
					this.needHonor.Text = nextTitleEntry["honour"].ToString();
					break;
				}
			}
		}
		// Looks up keys "1" to Count in order; if this family's ID is absent, rankLabel keeps its
		// prefab text.
		for (int m = 0; m < this.familyRank.Count; m++)
		{
			Dictionary<string, object> rankFamily = this.familyRank[(m + 1).ToString()] as Dictionary<string, object>;
			if (FamilyPVP.myFamilyID == rankFamily["id"].ToLong())
			{
				this.rankLabel.Text = StrDict.GetStr("family_pvp_rank_at") + (m + 1);
			}
		}
		this.remainCount.Text = this.attackCount.ToString();
		// Time left in the 7200-second refill cycle: with server time 1000 and last recovery 400,
		// 7200 - 600 = 6600 seconds.
		long secondsToRefill = 7200L - (msg["cur_server_time"].ToLong() - msg["last_recovery_time"].ToLong());
		// A cycle that has already run out restarts at a full 7200 instead of going negative.
		if (secondsToRefill <= 0L)
		{
			secondsToRefill = 7200L;
		}
		// Runs for the life of this component; Unity stops the coroutine when the GameObject is
		// destroyed.
		base.StartCoroutine(this.chanceCountdown(secondsToRefill));
		// Shows the outcome of the attack that ended while the fight ran, using the static fields
		// set by AttackFightEndCallBack and ConfirmFightResult.
		if (FamilyPVP.lastFightHonour != 0)
		{
			dfControl attackResultPanel = this.rootpanel.Find("bossAttackResult");
			dfRichTextLabel damageLabel = attackResultPanel.Find("damage") as dfRichTextLabel;
			dfControl sureButton = attackResultPanel.Find("sure");
			// A skipped fight has no meaningful duration, so its message leaves out the time.
			if (!FamilyPVP.isSkip)
			{
				damageLabel.Text = string.Format(StrDict.GetStr("family_pvp_honour_tip_with_time"), FamilyPVP.lastFightTime, FamilyPVP.lastFightHonour);
			}
			else
			{
				damageLabel.Text = string.Format(StrDict.GetStr("family_pvp_honour_tip"), FamilyPVP.lastFightHonour);
			}
			sureButton.Click += new MouseEventHandler(this.CloseDamagePanel);
			dfRichTextLabel luckyLabel = attackResultPanel.Find("lucky") as dfRichTextLabel;
			if (FamilyPVP.isLucky)
			{
				luckyLabel.Text = StrDict.GetStr("family_pvp_lukcy_tip");
				luckyLabel.IsVisible = true;
			}
			else
			{
				luckyLabel.IsVisible = false;
			}
			// Cleared here so reopening the screen later doesn't show the same result again.
			FamilyPVP.lastFightHonour = 0;
			FamilyPVP.lastFightTime = 0;
			FamilyPVP.isLucky = false;
			FamilyPVP.isSkip = false;
			attackResultPanel.IsVisible = true;
			// Effects stay hidden until CloseDamagePanel brings them back.
			this.hideEffect();
		}
		// The buy and prize handlers stay registered while the view lives, and OnDestroy removes
		// them; the attack handlers register and remove themselves per request.
		MsgHandler.UnRegistRequestFun(eMsgRequestType.familyGuardBuyCount, new MsgHandler.MsgEventHandler(this.RecvBuyResult));
		MsgHandler.RegistRequestFun(eMsgRequestType.familyGuardBuyCount, new MsgHandler.MsgEventHandler(this.RecvBuyResult));
		MsgHandler.UnRegistRequestFun(eMsgRequestType.familyGuardPrize, new MsgHandler.MsgEventHandler(this.RecvRewardResult));
		MsgHandler.RegistRequestFun(eMsgRequestType.familyGuardPrize, new MsgHandler.MsgEventHandler(this.RecvRewardResult));
	}

	/// <summary>
	/// Only the two handlers Init registered are removed here; the static info and fight-result
	/// handlers don't depend on this instance.
	/// </summary>
	private void OnDestroy()
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.familyGuardBuyCount, new MsgHandler.MsgEventHandler(this.RecvBuyResult));
		MsgHandler.UnRegistRequestFun(eMsgRequestType.familyGuardPrize, new MsgHandler.MsgEventHandler(this.RecvRewardResult));
	}

	/// <summary>
	/// Pushes the effect and shadow to local z 50 instead of disabling them, and showEffect moves
	/// them back to the origin; both skip null objects.
	/// </summary>
	private void hideEffect()
	{
		if (this.clickEffect != null)
		{
			this.clickEffect.transform.localPosition = new Vector3(0f, 0f, 50f);
		}
		if (this.heroShadow != null)
		{
			this.heroShadow.transform.localPosition = new Vector3(0f, 0f, 50f);
		}
	}

	private void showEffect()
	{
		if (this.clickEffect != null)
		{
			this.clickEffect.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		if (this.heroShadow != null)
		{
			this.heroShadow.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
	}

	/// <summary>
	/// Detaches itself from the sure button, hides the result panel and restores the effects.
	/// </summary>
	private void CloseDamagePanel(dfControl control, dfMouseEventArgs args)
	{
		control.Click -= new MouseEventHandler(this.CloseDamagePanel);
		this.rootpanel.Find("bossAttackResult").IsVisible = false;
		this.showEffect();
	}

	/// <summary>
	/// Each second it shows the remaining time, counts down and waits; at zero it adds one attack
	/// to the local count and restarts at 7200. With time 2 it shows 2, then shows 1 and reaches 0,
	/// adds an attack and continues from 7200. The loop only ends when the component goes away.
	/// </summary>
	private IEnumerator chanceCountdown(long time)
	{
		while (true)
		{
			this.recoverTime.Text = TimeUtil.CovertSecondsToTimeStr(time);
			time -= 1L;
			if (time <= 0L)
			{
				this.attackCount++;
				this.remainCount.Text = this.attackCount.ToString();
				time = 7200L;
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// After a fight the screen was reached through Create(true), so closing goes back to the city
	/// scene; otherwise only this view is removed and the family home refreshed.
	/// </summary>
	public void ClickClose(dfControl control, dfMouseEventArgs args)
	{
		if (FamilyPVP.fromFightEnd)
		{
			SceneManager.Instance.LoadScene("MainCity");
		}
		else
		{
			GameScriptProxy.Instance.commonProxy.DestroyView();
			GameScriptProxy.Instance.commonProxy.RefreshFamilyHome();
		}
	}

	public void ClickTip(dfControl control, dfMouseEventArgs args)
	{
		this.hideEffect();
		GameScriptProxy.Instance.commonProxy.ShowActivityRule(this.rootpanel.gameObject, "family_pvp_tip_title", "family_pvp_tip_content");
	}

	/// <summary>
	/// Builds one rich-text block per report key found between "0" and "119". A block gets a line
	/// for a lucky strike and a line for the boss death time. Entries with neither key add nothing.
	/// </summary>
	public void ClickReport(dfControl control, dfMouseEventArgs args)
	{
		if (this.reportData.Count == 0)
		{
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("family_pvp_report_null_tip"), 255, 255, 255);
		}
		else
		{
			this.hideEffect();
			this.reportPanel = this.rootpanel.AddPrefab("UIPanel/Family/FamilyPVPreport");
			dfControl reportList = this.reportPanel.Find("TabContextPanel");
			for (int i = 0; i < 120; i++)
			{
				if (this.reportData.ContainsKey(i.ToString()))
				{
					Dictionary<string, object> reportEntry = this.reportData[i.ToString()] as Dictionary<string, object>;
					string reportText = string.Empty;
					if (reportEntry.ContainsKey("lucky_boy_name"))
					{
						reportText = reportText + "     " + reportEntry["lucky_boy_name"].ToString() + StrDict.GetStr("family_pvp_lukcy_strike") + "<br>";
					}
					if (reportEntry.ContainsKey("died_time"))
					{
						DateTime diedTime = GameScriptProxy.Instance.commonProxy.timeStampToDateTime(reportEntry["died_time"].ToString());
						reportText = string.Concat(new string[]
						{
							reportText,
							"     ",
							diedTime.Hour.ToString(),
							":",
							diedTime.Minute.ToString(),
							"   ",
							StrDict.GetStr("family_pvp_boss_die"),
							"<br>"
						});
					}
					if (reportText.Length > 0)
					{
						// The header uses the boss-type string with {0} replaced by the report's
						// number.
						string headerText = "<p color=\"#ffcb7f\" style=\" margin: 25px;font-size:35\">" + StrDict.GetStr("family_pvp_log_enemy_name" + this.bossType.ToString()).Replace("{0}", i.ToString()) + "</p>";
						reportText = headerText + reportText;
						dfRichTextLabel reportLabel = reportList.AddPrefab("UIPanel/Family/LogRichTextLabel") as dfRichTextLabel;
						// Each report label is made 104 units narrower than its prefab.
						reportLabel.Size += new Vector2(-104f, 0f);
						reportLabel.Text = reportText;
					}
				}
			}
			this.reportClose = this.reportPanel.Find("CloseButton");
			this.reportClose.Click += new MouseEventHandler(this.ClickReportClose);
		}
	}

	/// <summary>
	/// Unsubscribes, destroys the report popup and restores the effects hidden by ClickReport.
	/// </summary>
	public void ClickReportClose(dfControl control, dfMouseEventArgs args)
	{
		this.reportClose.Click -= new MouseEventHandler(this.ClickReportClose);
		GameObjectExtensions.Destroy(this.reportPanel.gameObject, false);
		this.showEffect();
	}

	/// <summary>
	/// Shared by the main DeatilsBtn (Tag 0) and the rank popup's TitleDetail (Tag 1); the cast
	/// needs an int Tag on both.
	/// </summary>
	public void ClickTitle(dfControl control, dfMouseEventArgs args)
	{
		this.hideEffect();
		this.fromRank = ((int)control.Tag == 1);
		this.titlePanel = this.rootpanel.AddPrefab("UIPanel/Family/FamilyPVPshengwang");
		dfLabel titleLabel = this.titlePanel.Find("title") as dfLabel;
		titleLabel.Text = StrDict.GetStr("family_pvp_title_desc");
		dfControl titleList = this.titlePanel.Find("TabContextPanel");
		for (int i = 0; i < this.titleData.Count; i++)
		{
			this.AddTitleItem(titleList, this.titleData[i] as JObject);
		}
		this.titleClose = this.titlePanel.Find("CloseButton");
		this.titleClose.Click += new MouseEventHandler(this.ClickTitleClose);
	}

	/// <summary>
	/// The row's "index" field is 1-based and points into familyTitle: index 3 checks
	/// familyTitle[2]'s threshold to decide whether "owned" shows.
	/// </summary>
	private void AddTitleItem(dfControl scrollPanel, JObject title)
	{
		dfControl titleItem = scrollPanel.AddPrefab("UIPanel/Family/onePVPshengwang");
		dfLabel descLabel = titleItem.Find("desc") as dfLabel;
		dfSprite iconSprite = titleItem.Find("icon") as dfSprite;
		dfSprite ownedSprite = titleItem.Find("owned") as dfSprite;
		iconSprite.SpriteName = this.iconIDToSprite[Convert.ToInt32(title["icon_id"]) % 10 - 1];
		int index = Convert.ToInt32(title["index"]) - 1;
		ownedSprite.IsVisible = (this.familyHonor >= Convert.ToInt32((this.familyTitle[index] as JObject)["honour"]));
		descLabel.Text = StrDict.GetStr("title_desc_" + title["title_id"]);
	}

	/// <summary>
	/// When opened from the rank popup, the effects stay hidden until ClickRankClose.
	/// </summary>
	public void ClickTitleClose(dfControl control, dfMouseEventArgs args)
	{
		this.titleClose.Click -= new MouseEventHandler(this.ClickTitleClose);
		GameObjectExtensions.Destroy(this.titlePanel.gameObject, false);
		if (!this.fromRank)
		{
			this.showEffect();
		}
	}

	/// <summary>
	/// Personal reward rows get 1-based indexes matching the keys in rewardStatus.
	/// </summary>
	public void ClickReward(dfControl control, dfMouseEventArgs args)
	{
		this.hideEffect();
		this.rewardPanel = this.rootpanel.AddPrefab("UIPanel/Family/FamilyPVPreward");
		dfControl rewardList = this.rewardPanel.Find("TabContextPanel");
		for (int i = 0; i < this.honorPrize.Count; i++)
		{
			this.AddRewardItem(rewardList, this.honorPrize[i] as JObject, i + 1);
		}
		this.rewardClose = this.rewardPanel.Find("CloseButton");
		this.rewardClose.Click += new MouseEventHandler(this.ClickRewardClose);
	}

	/// <summary>
	/// Claimed rewards get no row, and only the first prize of each row's list is shown.
	/// </summary>
	private void AddRewardItem(dfControl scrollPanel, JObject rewardData, int index)
	{
		if (this.rewardStatus.ContainsKey(index.ToString()))
		{
			return;
		}
		dfControl rewardItem = scrollPanel.AddPrefab("UIPanel/Family/onePVPreward");
		dfLabel descLabel = rewardItem.Find("Desc") as dfLabel;
		dfLabel progressLabel = rewardItem.Find("Progress") as dfLabel;
		dfLabel iconNumberLabel = rewardItem.Find("IconNumber") as dfLabel;
		dfSprite iconSprite = rewardItem.Find("Icon") as dfSprite;
		dfButton getRewardButton = rewardItem.Find("GetReward") as dfButton;
		int neededHonour = Convert.ToInt32(rewardData["honour"]);
		JObject firstPrize = (rewardData["prize_list"] as JArray)[0] as JObject;
		descLabel.Text = StrDict.GetStr("family_pvp_honorprize_desc").Replace("{0}", neededHonour.ToString());
		progressLabel.Text = this.myHonor.ToString() + "/" + neededHonour.ToString();
		iconNumberLabel.Text = firstPrize["attach_count"].ToString();
		GameScriptProxy.Instance.commonProxy.SetIcon(iconSprite, Convert.ToInt32(firstPrize["object_type"]), Convert.ToInt32(firstPrize["attach_type"]), false);
		// Reachable rewards link button to row and row to index through their Tags, for GetReward
		// to read; unreached ones close the reward popup when clicked.
		if (this.myHonor >= neededHonour)
		{
			getRewardButton.Click += new MouseEventHandler(this.GetReward);
			getRewardButton.Tag = rewardItem;
			rewardItem.Tag = index;
			getRewardButton.BackgroundSprite = "button1_3char";
			getRewardButton.PressedSprite = "button1_3char_pressed";
			getRewardButton.Text = "lingqu";
			(rewardItem as dfPanel).BackgroundSprite = "wupingkuangte";
		}
		else
		{
			getRewardButton.Click += new MouseEventHandler(this.ClickRewardClose);
		}
	}

	/// <summary>
	/// Follows button Tag to the row and row Tag to the index, keeps the row for RecvRewardResult,
	/// sends the claim and starts the wait indicator.
	/// </summary>
	public void GetReward(dfControl control, dfMouseEventArgs args)
	{
		this.requestRewardItem = (control.Tag as dfControl);
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["index"] = (int)(control.Tag as dfControl).Tag;
		GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsFamilyGuardPrize, request);
		GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
	}

	/// <summary>
	/// On success the index is recorded so the reward stays hidden if the popup is reopened, and
	/// its row is removed; the wait indicator stops either way.
	/// </summary>
	public void RecvRewardResult(Dictionary<string, object> msg)
	{
		int responseType = Convert.ToInt32(msg["response_type"]);
		if (responseType == 0)
		{
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("family_pvp_reward_receive"), 255, 255, 255);
			this.rewardStatus.Add(msg["index"].ToString(), true);
			GameObjectExtensions.Destroy(this.requestRewardItem.gameObject, false);
		}
		GameScriptProxy.Instance.commonProxy.WaitStop(false);
	}

	public void ClickRewardClose(dfControl control, dfMouseEventArgs args)
	{
		this.rewardClose.Click -= new MouseEventHandler(this.ClickRewardClose);
		GameObjectExtensions.Destroy(this.rewardPanel.gameObject, false);
		this.showEffect();
	}

	/// <summary>
	/// An empty rank list only shows a hint; otherwise it builds the popup with this family's title
	/// and one row per ranked family.
	/// </summary>
	public void ClickRank(dfControl control, dfMouseEventArgs args)
	{
		this.hideEffect();
		if (this.familyRank.Count == 0)
		{
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("family_pvp_no_rank"), 255, 255, 255);
		}
		else
		{
			this.rankPanel = this.rootpanel.AddPrefab("UIPanel/Family/FamilyPVPRank");
			dfLabel familyTitleLabel = this.rankPanel.Find("FamilyTitle") as dfLabel;
			if (this.titleID == -1)
			{
				familyTitleLabel.Text = "notavailable";
			}
			else
			{
				familyTitleLabel.Text = StrDict.GetStr("title_name_" + this.titleID);
			}
			dfControl titleDetail = this.rankPanel.Find("TitleDetail");
			// Tag 1 lets ClickTitle know it was opened over the rank popup.
			titleDetail.Tag = 1;
			titleDetail.Click += new MouseEventHandler(this.ClickTitle);
			dfControl rankList = this.rankPanel.Find("TabContextPanel");
			for (int i = 0; i < this.familyRank.Count; i++)
			{
				Dictionary<string, object> rankFamily = this.familyRank[(i + 1).ToString()] as Dictionary<string, object>;
				this.AddRankItem(rankList, rankFamily, i + 1);
			}
			this.rankClose = this.rankPanel.Find("CloseButton");
			this.rankClose.Click += new MouseEventHandler(this.ClickRankClose);
		}
	}

	/// <summary>
	/// The top three get medal and background sprites and hide the number label; lower ranks show a
	/// formatted rank number. The family icon sprite is the icon value plus one.
	/// </summary>
	private void AddRankItem(dfControl scrollPanel, Dictionary<string, object> familyData, int rank)
	{
		dfControl rankItem = scrollPanel.AddPrefab("UIPanel/Family/onePVPRank");
		dfLabel familyNameLabel = rankItem.Find("FamilyName") as dfLabel;
		dfLabel presentHonorLabel = rankItem.Find("PresentHonor") as dfLabel;
		dfLabel needHonorLabel = rankItem.Find("NeedHonor") as dfLabel;
		dfSprite rankIcon = rankItem.Find("RankIcon") as dfSprite;
		dfSprite familyIcon = rankItem.Find("FamilyIcon") as dfSprite;
		dfLabel rankNumberLabel = rankItem.Find("RankLabel") as dfLabel;
		familyNameLabel.Text = familyData["name"].ToString();
		presentHonorLabel.Text = familyData["honour"].ToString();
		familyIcon.SpriteName = "family_icon_" + (Convert.ToInt32(familyData["icon"]) + 1);
		if (rank <= 3)
		{
			rankIcon.SpriteName = "z-" + rank;
			rankNumberLabel.IsVisible = false;
			(rankItem as dfPanel).BackgroundSprite = "rank_back_" + rank;
		}
		else
		{
			rankIcon.SpriteName = string.Empty;
			rankNumberLabel.Text = StrDict.GetStr("loulan_enemy_rank").Replace("{0}", rank.ToString());
			rankNumberLabel.IsVisible = true;
			(rankItem as dfPanel).BackgroundSprite = "rank_back_normal";
		}
		// Stays "notavailable" when the family has reached every threshold.
		needHonorLabel.Text = StrDict.GetStr("notavailable");
		int familyHonour = familyData["honour"].ToInt();
		for (int i = 0; i < this.familyTitle.Count; i++)
		{
			JObject titleEntry = this.familyTitle[i] as JObject;
			int titleHonour = Convert.ToInt32(titleEntry["honour"]);
			if (familyHonour < titleHonour)
			{
				// Shows how much honour is still missing: honour 250 with thresholds 100/300 shows
				// 50.
				needHonorLabel.Text = (titleHonour - familyHonour).ToString();
				break;
			}
		}
	}

	public void ClickRankClose(dfControl control, dfMouseEventArgs args)
	{
		this.rankClose.Click -= new MouseEventHandler(this.ClickRankClose);
		GameObjectExtensions.Destroy(this.rankPanel.gameObject, false);
		this.showEffect();
	}

	/// <summary>
	/// The price comes from buyCost[buyCount], so with two purchases made the third entry is shown
	/// in the confirmation box.
	/// </summary>
	public void ClickBuyCount(dfControl control, dfMouseEventArgs args)
	{
		this.hideEffect();
		if (this.buyCount >= this.maxBuyCount)
		{
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("sangumaolu_buy_limit_exceeded"), 255, 255, 255);
		}
		else
		{
			int costnum = Convert.ToInt32(this.buyCost[this.buyCount]);
			GameScriptProxy.Instance.commonProxy.SetClickOK(new MessageClickHandler(this.confirmBuy));
			GameScriptProxy.Instance.commonProxy.SetClickCancel(new MessageClickHandler(this.cancelBuy));
			GameScriptProxy.Instance.commonProxy.ShowMessageBox("family_pvp__buy_limit_confirm_tip", "tip_title", string.Empty, string.Empty, 2, 2, costnum, string.Empty, 0);
		}
	}

	/// <summary>
	/// The box's cancel path only brings back the effects hidden by ClickBuyCount.
	/// </summary>
	private void cancelBuy()
	{
		this.showEffect();
	}

	/// <summary>
	/// The answer comes back through RecvBuyResult, which Init registered.
	/// </summary>
	private void confirmBuy()
	{
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["flag"] = 1;
		GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsFamilyGuardBuyCount, request);
		GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
	}

	/// <summary>
	/// Success bumps both counts locally instead of asking the server again; the wait indicator and
	/// effects are restored whatever the response.
	/// </summary>
	public void RecvBuyResult(Dictionary<string, object> msg)
	{
		int responseType = Convert.ToInt32(msg["response_type"]);
		if (responseType == 0)
		{
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("sangumaolu_buy_success_tip"), 255, 255, 255);
			this.attackCount++;
			this.buyCount++;
			this.remainCount.Text = this.attackCount.ToString();
		}
		GameScriptProxy.Instance.commonProxy.WaitStop(false);
		this.showEffect();
	}

	/// <summary>
	/// A dead boss is checked before the attack count, so it takes precedence in the hint.
	/// </summary>
	public void ClickTouchPad(dfControl control, dfMouseEventArgs args)
	{
		this.hideEffect();
		if (this.bossDead)
		{
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("family_pvp_boss_dead"), 255, 255, 255);
		}
		else if (this.attackCount <= 0)
		{
			GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("family_pvp_no_count"), 255, 255, 255);
		}
		else
		{
			GameScriptProxy.Instance.commonProxy.SetClickOK(new MessageClickHandler(this.confirmAttack));
			GameScriptProxy.Instance.commonProxy.ShowMessageBox("family_pvp_attack_confirm", "tip_title", string.Empty, string.Empty, 2, 1, 0, string.Empty, 0);
		}
	}

	/// <summary>
	/// The result handler is registered here and removes itself in RecvAttackResult, so it handles
	/// one reply per confirmation.
	/// </summary>
	private void confirmAttack()
	{
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["flag"] = 1;
		GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsFamilyGuardAttack, request);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.familyGuardAttack, new MsgHandler.MsgEventHandler(this.RecvAttackResult));
		MsgHandler.RegistRequestFun(eMsgRequestType.familyGuardAttack, new MsgHandler.MsgEventHandler(this.RecvAttackResult));
		GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
	}

	/// <summary>
	/// Only a successful reply installs the fight-end callbacks; the wait indicator is stopped
	/// either way.
	/// </summary>
	public void RecvAttackResult(Dictionary<string, object> msg)
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.familyGuardAttack, new MsgHandler.MsgEventHandler(this.RecvAttackResult));
		GameScriptProxy.Instance.commonProxy.WaitStop(false);
		int responseType = Convert.ToInt32(msg["response_type"]);
		if (responseType == 0)
		{
			GameScriptProxy.Instance.fightCallBackProxy.SetFightEndCallBackEx(new FightEndCallBackEx(this.AttackFightEndCallBackEx));
			GameScriptProxy.Instance.fightCallBackProxy.SetFightEndCallBack(new FightEndCallBack(this.AttackFightEndCallBack));
		}
	}

	private void AttackFightEndCallBackEx(FightEndData endData)
	{
		this.fightData = endData;
	}

	/// <summary>
	/// Shows the fight-end UI, registers ConfirmFightResult and reports the fight's round, time,
	/// damage and skip flag to the server. It reads fightData, which AttackFightEndCallBackEx must
	/// have set first.
	/// </summary>
	private void AttackFightEndCallBack(int result, int fightID, int totalDamage, string skillSeries, FightController controller)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("FightType", 15);
		dictionary.Add("is_win", true.ToString());
		dictionary.Add("is_attacking", true.ToString());
		GameScriptProxy.Instance.fightCallBackProxy.CreateFightEndUI(dictionary);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.familyGuardAttackResult, new MsgHandler.MsgEventHandler(FamilyPVP.ConfirmFightResult));
		MsgHandler.RegistRequestFun(eMsgRequestType.familyGuardAttackResult, new MsgHandler.MsgEventHandler(FamilyPVP.ConfirmFightResult));
		// Time and skip flag are stored now; the honour only arrives with the server's reply in
		// ConfirmFightResult.
		FamilyPVP.lastFightTime = this.fightData.loopUseTime;
		FamilyPVP.isSkip = this.fightData.isSkip;
		dictionary = new Dictionary<string, object>();
		dictionary.Add("round", this.fightData.loopWave);
		dictionary.Add("time", this.fightData.loopUseTime);
		dictionary.Add("skill_series", skillSeries);
		dictionary.Add("damage", totalDamage);
		dictionary.Add("fight_id", fightID);
		dictionary.Add("is_win", false);
		dictionary.Add("is_skip", this.fightData.isSkip);
		GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsFamilyGuardAttackResult, dictionary);
	}

	/// <summary>
	/// Static so it can fill the static result fields without this instance; a failed reply leaves
	/// lastFightHonour at 0, so the next Init shows no result panel.
	/// </summary>
	private static void ConfirmFightResult(Dictionary<string, object> msg)
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.familyGuardAttackResult, new MsgHandler.MsgEventHandler(FamilyPVP.ConfirmFightResult));
		int responseType = Convert.ToInt32(msg["response_type"]);
		if (responseType == 0)
		{
			FamilyPVP.lastFightHonour = msg["honour"].ToInt();
			FamilyPVP.isLucky = msg["is_lucky"].ToBool();
		}
	}

	/// <summary>
	/// One-shot handler for Create's request: on success it creates the view, adds this component
	/// to its RootPanel and runs Init; the wait indicator stops either way.
	/// </summary>
	public static void RecvInitResult(Dictionary<string, object> msg)
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.familyGuardInfo, new MsgHandler.MsgEventHandler(FamilyPVP.RecvInitResult));
		int responseType = Convert.ToInt32(msg["response_type"]);
		if (responseType == 0)
		{
			FamilyPVP.viewGo = GameScriptProxy.Instance.commonProxy.CreateView("UIPanel/Family/FamilyPVPView");
			FamilyPVP.viewGo.SetLocalPosition(new Vector3(0f, 0f, 0f));
			GameObject rootPanelObject = FamilyPVP.viewGo.FindGo("RootPanel");
			FamilyPVP familyPVP = rootPanelObject.AddComponent<FamilyPVP>();
			familyPVP.Init(msg);
		}
		GameScriptProxy.Instance.commonProxy.WaitStop(false);
	}

	/// <summary>
	/// Entry point for opening the screen; fightEnd true makes closing return to the MainCity
	/// scene.
	/// </summary>
	public static void Create(bool fightEnd = false)
	{
		FamilyPVP.fromFightEnd = fightEnd;
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["flag"] = 1;
		GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsFamilyGuardInfo, request);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.familyGuardInfo, new MsgHandler.MsgEventHandler(FamilyPVP.RecvInitResult));
		MsgHandler.RegistRequestFun(eMsgRequestType.familyGuardInfo, new MsgHandler.MsgEventHandler(FamilyPVP.RecvInitResult));
		GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
	}
}
