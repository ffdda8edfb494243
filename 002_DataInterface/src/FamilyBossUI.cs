/*
 * Drives the family boss screen: it loads a 3D scene of four boss models and a trophy under the
 * view, asks the server for boss data, and turns the reply into the shared
 * FamilyInfoData.Instance.BossData that Refresh then draws as HP bars, labels, a countdown and ten
 * difficulty rows. Clicks arrive two ways: dfControl buttons dispatched by their Tag string
 * through OnButtonClick, and raycasts from RootPanel clicks that reach HeroModel or ModelTouch
 * components on the models. Attacking, buying attack counts, changing difficulty and opening the
 * trophy each start the wait indicator and send a message, and replies come back through Recv
 * handlers registered in Start and removed in OnDestroy. An attack also installs the static
 * FightEndCallBack, which reports the boss damage after the fight using the static LastBossID.
 * Start swaps the scene lighting for this view and OnBack puts it back.
 */
using UnityEngine;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;

internal partial class FamilyBossUI : MonoBehaviour {
	/// <summary>
	/// The public control fields are all reassigned by FindControls from child names, so values set
	/// in the inspector are replaced when Start runs.
	/// </summary>
	public dfControl RootPanel;
	public dfControl DamageInfo;
	public dfButton DamageClose;
	public GameObject BossView;
	public dfButton BackButton;
	public dfButton SkillBtn;
	public dfButton DifficultyTypeButton;
	public dfButton PrizePreviewButton;
	public dfLabel NanduNumber;
	public dfLabel LeftTime;
	public dfLabel ExpValue;
	public dfSprite ExpIcon;
	public dfLabel CanText;
	public dfButton PlusButton;
	public dfControl SelectPanel;
	public dfButton SelectCloseButton;
	public dfLabel OwnerLevelLabel;
	public dfScrollPanel SelectScrollPanel;
	public dfControl BossIntroduction;
	public dfButton BossCloseButton;
	public dfButton PaihangButton;
	public dfButton StartButton;
	public dfSprite BossIcon;
	public dfLabel BossName;
	public dfLabel BossDesc;
	public dfSprite Skill1;
	public dfSprite Skill2;
	public dfSprite Skill3;
	public dfLabel SkillDesc1;
	public dfLabel SkillDesc2;
	public dfLabel SkillDesc3;
	/// <summary>
	/// Holds the ten difficulty rows built in Refresh; row i stands for difficulty i + 1, which is
	/// why CurIndexSelected - 1 is used to index it.
	/// </summary>
	public List<OneSelectUIHandle> DifficultDic;
	/// <summary>
	/// 1-based difficulty currently checked in the selection panel; Refresh seeds it from
	/// NextDificultType, and SendDifficultType compares it to that value.
	/// </summary>
	public int CurIndexSelected = 0;
	/// <summary>
	/// 1-based boss shown in the introduction panel; the attack and ranking buttons both act on it.
	/// </summary>
	public int CurSelectedBoss = 0;
    #region 模型加载
    private GameObject modelGo;
    /// <summary>
    /// These three lists are filled in the same loop in FindModels, so index i in each refers to
    /// the model named (i + 1) and to entry i of BossHpRateList.
    /// </summary>
    private List<HeroModel> allBossModel = new List<HeroModel>();
    private List<Renderer> allBossHpBarRenderer = new List<Renderer>();
    private List<GameObject> allBossHpBar = new List<GameObject>();
    private GameObject trophy;
    private int bossCount = 4;//先硬编码4个boss
    #endregion
    private Camera mainCamera;
    private LightmapData[] currentLightMapData;
    private Color currentAmbientColor = Color.white;
    
    private Animator trophyAnimator;
	public static FamilyBossUI Instance;
    public static bool isInFightScene;

    /// <summary>
    /// VIP settings row for the player's current VIP level, read by DoPlusCount for the daily
    /// purchase limit.
    /// </summary>
    private Dictionary<string,object> vipInfo;

    /// <summary>
    /// Indexed by boss number minus one in OpenBossIntroduction.
    /// </summary>
    public readonly List<int> BossIconList = new List<int>
    {
        120011041,110011004,120011097,120013050
    };

    /// <summary>
    /// Gold cost keyed by which purchase of the day it would be: the first costs 25, the second 50,
    /// the third 100.
    /// </summary>
    public readonly Dictionary<int,int> NeedGoldDic = new Dictionary<int, int>
    {
        {1,25},{2,50},{3,100}
    };

    /// <summary>
    /// Static so the static FightEndCallBack, which has no instance, can still send the boss id
    /// that SendAttachBoss recorded.
    /// </summary>
    public static int LastBossID = 0;
    public static void Create()
    {
        // The component is added at runtime, so its Start runs afterwards and fills the controls
        // through FindControls; isInFightScene then decides what OnBack does.
        var go = ViewController.CreateView("UIPanel/Family/Boss/FamilyBossUIView");
        Instance = go.AddComponent<FamilyBossUI>();
        Instance.BossView = go;
        isInFightScene = false;
    }

    /// <summary>
    /// 在战斗结束后创建
    /// </summary>
    public static void CreateInFightScene()
    {
        var go = ViewController.CreateView("UIPanel/Family/Boss/FamilyBossUIView");
        Instance = go.AddComponent<FamilyBossUI>();
        Instance.BossView = go;
        isInFightScene = true;
    }

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {

        // The scene is parented to this view so it is destroyed with it.
        modelGo = Instantiate(ResourceManager.Instance.LoadResource("3DScenes/juntuanfuben")) as GameObject;
        modelGo.transform.parent = transform;
        modelGo.transform.localPosition = new Vector3(1000f, 1000f, 0f);
        // The current lightmaps and ambient color are saved before being cleared so OnBack can
        // restore them when leaving.
        currentLightMapData = LightmapSettings.lightmaps;
        RenderSettings.fog = false;
        mainCamera = Camera.main;
        LightmapSettings.lightmaps = null;
        currentAmbientColor = RenderSettings.ambientLight;
        RenderSettings.ambientLight = Color.white;
        // FindModels needs modelGo and FindControls must run before the tags and click handlers
        // below touch the buttons.
        FindModels();
		FindControls();
		
		// OnButtonClick tells the buttons apart only by these Tag strings, so a tag changed here
		// must be changed in its switch too.
		SelectCloseButton.Tag = "SelectCloseButton";
		DifficultyTypeButton.Tag = "DifficultyTypeButton";
		PlusButton.Tag = "PlusButton";
		PrizePreviewButton.Tag = "PrizePreviewButton";
		BossCloseButton.Tag = "BossCloseButton";
		PaihangButton.Tag = "PaihangButton";
		StartButton.Tag = "StartButton";
		
		BackButton.Click += OnBack;
		SkillBtn.Click += OnClickSkill;
		
		SelectCloseButton.Click += OnButtonClick;
		DifficultyTypeButton.Click += OnButtonClick;
		PlusButton.Click += OnButtonClick;
		PrizePreviewButton.Click += OnButtonClick;
		BossCloseButton.Click += OnButtonClick;
		PaihangButton.Click += OnButtonClick;
		StartButton.Click += OnButtonClick;
		// Clicks on the root panel are turned into raycasts so the 3D models and trophy can be
		// tapped.
		RootPanel.Click += ClickEventHandle;

		// Each handler registered here is unregistered in OnDestroy; a handler left registered
		// would keep a destroyed view reachable from MsgHandler.
		MsgHandler.RegistRequestFun(eMsgRequestType.FamilyGetBossData, RecvGetBossData);
		MsgHandler.RegistRequestFun(eMsgRequestType.FamilyGetPrize, RecvPrizeData);
		MsgHandler.RegistRequestFun(eMsgRequestType.FamilySetBossDifficulty, RecvSetDifficulty);
		MsgHandler.RegistRequestFun(eMsgRequestType.FamilyBuyBossAttackCount, RecvBuyCount);
        MsgHandler.RegistRequestFun(eMsgRequestType.FamilyAttackBoss, RecvAttackBoss);

	    var vipLevel = GameData.roleProperty.VipLevel;

        // The VIP table is looked up by the level as a string key, e.g. level 3 reads entry "3".
        var info = GameData.ServiceData[1] as Dictionary<string, object>;
        vipInfo = info[vipLevel.ToString()] as Dictionary<string, object>;


		// The reply lands in RecvGetBossData, which stores the data and calls Refresh; nothing is
		// drawn from boss data until then.
		GetBossData();

        DisPlayDamage();
    }

	void OnDestroy()
	{
		// Every subscription made in Start is removed here, and Instance is cleared so static
		// callers can tell the view is gone.
		BackButton.Click -= OnBack;
		SkillBtn.Click -= OnClickSkill;
		
		SelectCloseButton.Click -= OnButtonClick;
		DifficultyTypeButton.Click -= OnButtonClick;
		PlusButton.Click -= OnButtonClick;
		PrizePreviewButton.Click -= OnButtonClick;
		BossCloseButton.Click -= OnButtonClick;
		PaihangButton.Click -= OnButtonClick;
		StartButton.Click -= OnButtonClick;
		RootPanel.Click -= ClickEventHandle;
		Instance = null;
		// The family home screen may not exist, for example when this view was opened from the
		// fight scene.
		if (FamilyHomeUI.Instance!=null)
		{
			FamilyHomeUI.Instance.RefreshTip();
		}
		
		MsgHandler.UnRegistRequestFun(eMsgRequestType.FamilyGetBossData, RecvGetBossData);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.FamilyGetPrize, RecvPrizeData);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.FamilySetBossDifficulty, RecvSetDifficulty);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.FamilyBuyBossAttackCount, RecvBuyCount);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.FamilyAttackBoss, RecvAttackBoss);

		MsgHandler.UnRegistRequestFun(eMsgRequestType.FamilyAttackBoss, RecvAttackBoss);
	}

	/// <summary>
	/// Called once a second by InvokeRepeating from Refresh; it decrements the shared LeftTime
	/// itself, so the countdown keeps running without new server data.
	/// </summary>
	protected void UpdateTime()
	{
		FamilyInfoData.Instance.BossData.LeftTime--;
		
		// Only the label is held at 00:00:00; the stored value keeps decreasing past zero.
		if (FamilyInfoData.Instance.BossData.LeftTime <= 0)
		{
			LeftTime.Text = CommonUtil.Strcat(StrDict.GetStr("boss_left_time"), "00:00:00");
		}
		else
		{
			LeftTime.Text = CommonUtil.Strcat(StrDict.GetStr("boss_left_time"),
				            TimeUtil.CovertSecondsToTimeStr(FamilyInfoData.Instance.BossData.LeftTime));
		}
    }
	
	/// <summary>
	/// The damage of the last boss fight (FightEndMsg.OnFamilyBossFightReturn keeps its reply) is
	/// shown once, then cleared, so reopening the view does not show it again.
	/// </summary>
	void DisPlayDamage()
	{
		if (FamilyInfoData.FightEndMsg == null)
		{
			return;
		}
		// The damage panel is a prefab added on top of RootPanel, so FindControls must already
		// have run, which Start guarantees by calling this last.
		DamageInfo = RootPanel.AddPrefab("UIPanel/Family/Boss/familydamage");
		(DamageInfo.Find("damage") as dfLabel).Text = FamilyInfoData.FightEndMsg["damage"].ToString();
		DamageClose = DamageInfo.Find("CloseButton") as dfButton;
		DamageClose.Click += DamageEndEventHandle;
		FamilyInfoData.FightEndMsg = null;
	}

	void DamageEndEventHandle(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// The handler unsubscribes before the panel is destroyed so the button holds no reference
		// to this view.
		DamageClose.Click -= DamageEndEventHandle;
		Destroy(DamageInfo.gameObject);
	}

	/// <summary>
	/// Makes the difficulty rows act like radio buttons: exactly one stays checked, and index is
	/// 1-based like CurIndexSelected.
	/// </summary>
	public void OnDifficultCheckBoxChange(int index)
	{
		// Clicking the checked row again unchecks it, so the rows are counted and, if none is
		// checked, that row is rechecked rather than leaving no difficulty.
		if (index == CurIndexSelected)
		{
			int checkSum = 0;
			for (int i = 0; i < DifficultDic.Count; i++)
			{
				if (DifficultDic[i].getCheck())
				{
					checkSum++;
				}
			}

			if (checkSum == 0)
			{
				DifficultDic[CurIndexSelected - 1].SetCheck(true);
			}
		}
		else
		{
			// Switching rows unchecks the old one first; e.g. with 3 selected and row 5 clicked,
			// DifficultDic[2] is unchecked and CurIndexSelected becomes 5.
			DifficultDic[CurIndexSelected - 1].SetCheck(false);
			CurIndexSelected = index;
		}
	}

	/// <summary>
	/// Redraws everything from FamilyInfoData.Instance.BossData; it is called after each boss data
	/// reply, including replies with a non-zero response_type, in which case the previously stored
	/// data is used.
	/// </summary>
	public void Refresh()
	{
		FamilyBossData data = FamilyInfoData.Instance.BossData;
		NanduNumber.Text = data.CurDifficultType.ToString();

		// The bar shows damage done, not HP left: a TotalHpRate of 0.25 gives a fill of 0.75 and a
		// label of 75.
		ExpIcon.FillAmount = 1.0f - data.TotalHpRate;
		ExpValue.Text = CommonUtil.Strcat("{0}%", (int)(100f - data.TotalHpRate * 100f));

		CanText.Text = CommonUtil.Strcat(StrDict.GetStr("today_can_count"), data.TodayCanFightCount, 3);


		int bossDieCount = 0;
        for(int i=0; i<FamilyInfoData.Instance.BossData.BossHpRateList.Count;i ++)
        {
			
            // A living boss gets its bar set to CurHP / InitHP, e.g. 300 / 1200 gives 0.25; a boss
            // at zero or below is frozen and grayed instead.
            if (FamilyInfoData.Instance.BossData.BossHpRateList[i].CurHP>0)
            {
                SetBossHp(i, (float)FamilyInfoData.Instance.BossData.BossHpRateList[i].CurHP / (float)FamilyInfoData.Instance.BossData.BossHpRateList[i].InitHP);
            }
            else
            {
                BossDie(i);
				bossDieCount++;
            }
        }

		//如果BOSS全死
		if (bossDieCount == FamilyInfoData.Instance.BossData.BossHpRateList.Count)
		{
			//显示宝箱
			ShowTrophy();
			//如果打开过宝箱
			if (FamilyInfoData.Instance.BossData.IsGetBossPrize || FamilyInfoData.Instance.BossData.IsGetConstrcution)
			{
				OpenTrophy();
			}
		}


		// Refresh can run many times, so any running timer is cancelled first to keep a single
		// one-second tick.
		if (IsInvoking("UpdateTime"))
		{
			CancelInvoke("UpdateTime");
		}
		
		InvokeRepeating("UpdateTime", 0, 1f);

        CurIndexSelected = FamilyInfoData.Instance.BossData.NextDificultType;
		

		OwnerLevelLabel.Text = CommonUtil.Strcat(StrDict.GetStr("family_average_level"), data.AverageLevel);

		// The rows are destroyed and rebuilt on every refresh so each reflects the current
		// MaxPassDifficultType.
		if (DifficultDic != null)
		{
			for (int i = 0; i < DifficultDic.Count; i++)
			{
				if (DifficultDic[i] != null)
				{
					Destroy(DifficultDic[i].gameObject);
				}
			}
		}
		DifficultDic = new List<OneSelectUIHandle>();
		for (int i = 0; i < 10; i++)
		{
			var tmpDifficult = OneSelectUIHandle.Create(RootPanel,SelectScrollPanel,i + 1,FamilyInfoData.Instance.BossData.MaxPassDifficultType);
			DifficultDic.Add(tmpDifficult);
		}

		// NextDificultType must be between 1 and 10 here, since it picks one of the ten rows just
		// created.
		DifficultDic[CurIndexSelected - 1].SetCheck(true);
	}

	/// <summary>
	/// index is 1-based: ClickHeroModel passes the model tag plus one, so the first boss builds
	/// keys such as CLAN_BOSS_NAME_1.
	/// </summary>
	public void OpenBossIntroduction(int index)
	{
		CurSelectedBoss = index;
		
		// The three skill icons are the same for every boss; only the texts below change with
		// index.
		CommonUtil.SetSkillIcon(Skill1, 41101);
		CommonUtil.SetSkillIcon(Skill2, 41202);
		CommonUtil.SetSkillIcon(Skill3, 41304);

		CommonUtil.SetIcon(BossIcon, 4, BossIconList[index - 1]);

		BossName.Text = StrDict.GetStr("CLAN_BOSS_NAME_" + index);
		BossDesc.Text = StrDict.GetStr("CLAN_BOSS_DESC_" + index);
		
		SkillDesc1.Text = StrDict.GetStr("CLAN_BOSS_SKILL_" + index + "_1");
		SkillDesc2.Text = StrDict.GetStr("CLAN_BOSS_SKILL_" + index + "_2");
		SkillDesc3.Text = StrDict.GetStr("CLAN_BOSS_SKILL_" + index + "_3");

		BossIntroduction.IsVisible = true;
		// The start button is grayed for a dead boss; SendAttachBoss checks the same HP again
		// before sending.
		StartButton.IsGray = false;
		if (FamilyInfoData.Instance.BossData.BossHpRateList[CurSelectedBoss - 1].CurHP <= 0)
		{
			StartButton.IsGray = true;
		}

	}

	void GetBossData()
	{
		// The wait indicator started here is stopped by RecvGetBossData.
		WaitUIHandle.Start();
		var data = new Dictionary<string, object>
		{
			{"flag",1}
		};

		Network.SendCommonMsg(eMsgEventID.FamilyGetBossData,data);
	}

    void ClickEventHandle(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The click position is cast from the main camera into the boss scene; a hit object can
        // carry a HeroModel (a boss) or a ModelTouch (the trophy), and each one found is notified.
        if (mainCamera != null)
        {
            Ray ray = mainCamera.ScreenPointToRay(mouseEvent.Position);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                GameObject g =hit.transform.gameObject;
                var m = g.GetComponent<HeroModel>();
                if (m!=null)
                {
                    m.TouchedModel();
                }

                var n = g.GetComponent<ModelTouch>();
                if (n!=null)
                {
                    n.TouchedModel();
                }
            }
        }

    }

    #region 模型动画  
    void FindModels()
    {
        // The trophy is hidden until Refresh finds every boss dead; its ModelTouch sends taps to
        // ClickTrophy.
        trophy = modelGo.FindGo("Trophy");
        trophy.SetActive(false);
        trophyAnimator = trophy.GetComponent<Animator>();
        var tm = trophy.AddComponent<ModelTouch>();
        tm.touchedHandle = ClickTrophy;
        for (int i = 0; i < bossCount; i++ )
        {
                // Boss models are found by the child names "1", "2" and so on, and each HeroModel
                // tag holds the 0-based index that ClickHeroModel receives.
                GameObject go = modelGo.FindGo((i+1).ToString());
                GameObject bar = go.FindGo("HPBar");
                var m = go.AddComponent<HeroModel>();
                m.tag = i;
                m.canTap = true;
                m.touchedHandle = ClickHeroModel;

                allBossHpBar.Add(bar);

                allBossModel.Add(m);
                // The bar renderer is cached so SetBossHp can set its material without searching
                // again.
                var hpBarRenderer = bar.FindGo("Bar").GetComponent<Renderer>();
                allBossHpBarRenderer.Add(hpBarRenderer);
        }
        
    }

    void ClickHeroModel(int index)
    {
        Debug.Log(index);
        // The model tag is 0-based while OpenBossIntroduction expects a 1-based boss number.
        OpenBossIntroduction(index + 1);
    }

    void ClickTrophy(ModelTouch model)
    {
        WaitUIHandle.Start();
        var data = new Dictionary<string, object>
		{
			{"flag",1}
		};
        Network.SendCommonMsg(eMsgEventID.COMMON_CMD_1986, data);
    }

    void BossDie(int index)
    {
        // A dead boss stays visible but is frozen, grayed and loses its HP bar.
        allBossModel[index].FreezeAnimator();
        allBossModel[index].GaryShader();
        allBossHpBar[index].SetActive(false);
    }

    /// <summary>
    /// Sets the boss hp.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="ratio">Ratio.</param>
    void SetBossHp(int index, float ratio)
    {
        // A ratio of zero or below is treated as death, so callers need not check HP themselves.
        if (ratio <= 0)
        {
            BossDie(index);
            return;
        }
        // Renderer.material gives this renderer its own material instance, so each bar keeps its
        // own _Rate.
        allBossHpBarRenderer[index].material.SetFloat("_Rate", ratio);
    }

    /// <summary>
    /// Shows the trophy.
    /// </summary>
    void ShowTrophy()
    {
        trophy.SetActive(true);
    }

    void OpenTrophy()
    {
        // The trophy is activated here as well because RecvPrizeData calls this without Refresh
        // having shown it.
        trophy.SetActive(true);
        trophyAnimator.SetTrigger(HashIDs.Instance.openTrigger);
    }
    #endregion
   

	void OnButtonClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// The string set as Tag in Start selects the action; a control with any other tag is
		// ignored.
		var tpye = control.Tag as string;

		switch (tpye)
		{
			case "SelectCloseButton":
				SelectPanel.IsVisible = false;
				// Closing the difficulty panel is what commits the choice; SendDifficultType sends
				// nothing if it is unchanged.
				SendDifficultType();
				break;
			case "DifficultyTypeButton":
				SelectPanel.IsVisible = true;
				break;
			case "PlusButton":
				DoPlusCount();
				break;
			case "PrizePreviewButton":
				PreviewListUIHandle.Create(RootPanel);
				break;
			case "BossCloseButton":
				BossIntroduction.IsVisible = false;
				break;
			case "PaihangButton":
				// The ranking uses the boss last opened in the introduction, and shows a hint
				// instead of an empty list.
				if (FamilyInfoData.Instance.BossData.BossServerTopList[CurSelectedBoss - 1].Count == 0)
				{
					CommonUtil.DisplayHint("family_paihang_tips1");
				}
				else
				{
					TopListUIHandle.Create(RootPanel, CurSelectedBoss);
				}
				break;
			case "StartButton":
				SendAttachBoss();
				break;
		}
	}

	void SendAttachBoss()
	{
		// Dead bosses and an exhausted daily count are both refused locally before any message is
		// sent.
		var bossInfo = FamilyInfoData.Instance.BossData.BossHpRateList[CurSelectedBoss - 1];
		if (bossInfo.CurHP <= 0)
		{
			CommonUtil.DisplayHint("family_boss_is_died");
			return;
		}

		if (FamilyInfoData.Instance.BossData.TodayCanFightCount <= 0)
		{
			CommonUtil.DisplayHint("family_fight_count_less");
			return;
		}
		
		WaitUIHandle.Start();
		var data = new Dictionary<string, object>
		{
			{"boss_id",CurSelectedBoss}
		};
		Network.SendCommonMsg(eMsgEventID.COMMON_CMD_1981, data);
        // The id and callback are stored only once the request is sent, so FightEndCallBack
        // reports the boss that was actually attacked.
        LastBossID = CurSelectedBoss;

		FightHandle.endCallback = FightEndCallBack;
	}

	/// <summary>
	/// Static because FightHandle calls it at the end of the fight; it works out the boss damage
	/// from the fight state and sends it together with the fight id and result.
	/// </summary>
	public static void FightEndCallBack(int result, int fightID, int totalDamage, string skillSeries, FightController controller)
	{
	    var damage = 0L;

		for (int i = 0; i < controller.AllEnemyList.Count; i++)
		{
			var tmpData = controller.AllEnemyList[i];
			// The first defender whose config resource lies in the range is taken; its damage is
			// InitHP - CurrentHP, e.g. 50000 - 32000 = 18000, and damage stays 0 if none matches.
			if (tmpData.IsDefender)
			{
				var cortegeCfg = CortegeProperty.GetCortegeConfig(tmpData.Data.TypeID);
				if (cortegeCfg.resource >= 6002 && cortegeCfg.resource <= 6005)//如果是家族boss
				{
                    damage = tmpData.InitHP - tmpData.CurrentHP;
                    Debug.Log(damage);
					break;
				}
			}
		}

		var data = new Dictionary<string, object>
		{
			{"boss_id",LastBossID},
			{"fight_id",fightID},
			{"skill_series",skillSeries},
			{"is_win",result == 1},
			{"damage",damage},
		};
		
		Network.SendCommonMsg(eMsgEventID.COMMON_CMD_1982, data);
	}

	void SendPlusCount()
	{
		WaitUIHandle.Start();
		var data = new Dictionary<string, object>
		{
			{"flag",1}
		};
		Network.SendCommonMsg(eMsgEventID.BuyBossAttackCount, data);
	}

	void DoPlusCount()
	{
	    // The daily purchase limit comes from the VIP row loaded in Start; once the already-bought
	    // count reaches it, no purchase is offered.
	    var count = vipInfo[31.ToString()].ToInt();
	    if (count <= FamilyInfoData.Instance.BossData.TodayAlreadyBuyCount)
	    {
            CommonUtil.DisplayHint("family_buy_count_desc1");
            return;
	    }

	    // The next purchase number picks its price: with one already bought, index is 2 and the
	    // cost is 50 gold.
	    var index = FamilyInfoData.Instance.BossData.TodayAlreadyBuyCount + 1;

        

		var needGold = NeedGoldDic[index];

        // Gold is checked before asking, so the confirmation box is shown only when the player can
        // pay.
        if (GameData.roleProperty.GoldCoin < needGold)
        {
            CommonUtil.DisplayHint("less_gold");
            return;
        }

        var tip = StrDict.GetStr("family_buy_count_desc2");

        MessageBoxUIHandle.ShowCostTip(tip, "tip_title", needGold);
        // SendPlusCount runs only if the player confirms the cost box.
        MessageBoxUIHandle.ClickOK = SendPlusCount;
	}

	void SendDifficultType()
	{
	    // An unchanged choice sends nothing, so closing the panel without changes costs no round
	    // trip.
	    if (CurIndexSelected == FamilyInfoData.Instance.BossData.NextDificultType)
	    {
            return;
	    }
		WaitUIHandle.Start();
		var data = new Dictionary<string, object>
		{
			{"difficulty",CurIndexSelected}
		};
		Network.SendCommonMsg(eMsgEventID.COMMON_CMD_1980, data);
	}

	void OnBack(dfControl control, dfMouseEventArgs mouseEvent)
	{
        // After a fight the family scene is reloaded; otherwise the fog, ambient light and
        // lightmaps saved in Start are put back before the family screen is shown again and this
        // view is destroyed.
        if (isInFightScene)
        {
            SceneManager.Instance.LoadScene(GameSceneDef.family);
        }
        else
        {
            RenderSettings.fog = true;
            RenderSettings.ambientLight = currentAmbientColor;
            FamilyHomeUI.Instance.ShowFamilyInfo();

            ViewController.DestroyView();
            LightmapSettings.lightmaps = currentLightMapData;
        }
	}

	void OnClickSkill(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SkillConfigUI.Create(RootPanel.gameObject);
	}

    /// <summary>
    /// A non-zero response_type reloads the boss data and closes the introduction panel; a zero
    /// reply only stops the wait indicator.
    /// </summary>
    public void RecvAttackBoss(Dictionary<string,object> msg)
    {
        WaitUIHandle.Stop();
        var responseType = msg["response_type"].ToInt();
        if (responseType != 0)
        {
            GetBossData();
            BossIntroduction.IsVisible = false;
        }
    }

	public void RecvBuyCount(Dictionary<string,object> msg)
	{
		WaitUIHandle.Stop();
		var responseType = msg["response_type"].ToInt();
		if (responseType == 0)
		{
			CommonUtil.DisplayHint("caozuo_success");

			// On success both counters are raised locally and the label is redrawn without asking
			// the server for fresh boss data.
			FamilyInfoData.Instance.BossData.TodayAlreadyBuyCount++;
			FamilyInfoData.Instance.BossData.TodayCanFightCount++;

			CanText.Text = CommonUtil.Strcat(StrDict.GetStr("today_can_count"), FamilyInfoData.Instance.BossData.TodayCanFightCount, 3);
		}
	}

	public void RecvSetDifficulty(Dictionary<string,object> msg)
	{
		WaitUIHandle.Stop();
		var responseType = msg["response_type"].ToInt();
		if (responseType == 0)
		{
			CommonUtil.DisplayHint("caozuo_success");
			// Only the next difficulty changes; CurDifficultType stays as the server sent it.
			FamilyInfoData.Instance.BossData.NextDificultType = CurIndexSelected;
		}
	}

	public void RecvPrizeData(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		var responseType = msg["response_type"].ToInt();
		if (responseType == 0)
		{
			// The contribution and prizes go into the shared FamilyInfoData before the trophy
			// animation plays and the prize list opens, so the list can read them.
			var my_contribution = msg["my_contribution"].ToInt();

			FamilyInfoData.Instance.PrizeContribution = my_contribution;


			var prizeList = msg["prize_list"] as Dictionary<string, object>;

			PrasePrizeList(prizeList);
			OpenTrophy();

			PrizeListUIHandle.Create(RootPanel);
		}
	}

    /// <summary>
    /// Prize entries are keyed "1" up to the dictionary's count without gaps, or the indexer
    /// throws; only entry "1" of each prize's inner dictionary is read.
    /// </summary>
    public void PrasePrizeList(Dictionary<string, object> prizeList)
    {
        FamilyInfoData.Instance.BossPrizeList = new List<FamilyBossPrize>();
        for (int i = 1; i <= prizeList.Count; i++)
        {
            var prize = prizeList[i.ToString()] as Dictionary<string, object>;
            var inPrize = prize["prize"] as Dictionary<string, object>;
            var inPrizeD = inPrize["1"] as Dictionary<string, object>;

            FamilyBossPrize familyBossPrize = new FamilyBossPrize();
            familyBossPrize.ObjectType = inPrizeD["object_type"].ToInt();
            familyBossPrize.AttachType = inPrizeD["attach_type"].ToInt();
            familyBossPrize.AttachCount = inPrizeD["attach_count"].ToInt();
            familyBossPrize.AttachLevel = inPrizeD["attach_level"].ToInt();
            familyBossPrize.IsGet = prize["is_get"].ToBool();

            // The owner name is read only for taken prizes; others get an empty name.
            if (familyBossPrize.IsGet)
            {
                familyBossPrize.OwnerName = prize["owner"].ToString();
            }
            else
            {
                familyBossPrize.OwnerName = string.Empty;
            }

            FamilyInfoData.Instance.BossPrizeList.Add(familyBossPrize);
        }
		
    }

	public void RecvGetBossData(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
        Print.P(msg);
		// response_type is parsed as a string here, unlike the other handlers, which convert it
		// with ToInt.
		var responseType = int.Parse(msg["response_type"] as string);
		
		if (responseType == 0)
		{

		    var topLists = msg["top_list"] as Dictionary<string, object>;

		    var bossData = msg["boss_data"] as Dictionary<string, object>;
		    var bossHp = msg["boss_hp"] as Dictionary<string, object>;

            var serverTopList = msg["server_top_list"] as Dictionary<string, object>;

		    // A new FamilyBossData is built and swapped in at the end, so Refresh never sees a
		    // half-filled one.
		    var familyBossData = new FamilyBossData();
		    familyBossData.LeftTime = bossData["left_time"].ToLong();

		    familyBossData.CurDifficultType = bossData["cur_difficulty"].ToInt();
		    familyBossData.NextDificultType = bossData["next_difficulty"].ToInt();
		    familyBossData.MaxPassDifficultType = bossData["max_difficulty"].ToInt();

		    familyBossData.TotalHpRate = bossData["total_hp"].ToFloat();

		    familyBossData.AverageLevel = FamilyInfoData.Instance.GetAverageLevel();

		    familyBossData.TodayCanFightCount = bossData["left_attack_count"].ToInt();

		    familyBossData.IsGetBossPrize = bossData["is_get_boss_prize"].ToBool();

		    familyBossData.IsGetConstrcution = bossData["is_get_construction"].ToBool();

		    familyBossData.TodayAlreadyBuyCount = bossData["buy_attack_count"].ToInt();

		    familyBossData.BossHpRateList = new List<FamilyBossHPInfo>();
		    // HP entries are keyed "1".."n" and kept in that order, so position i - 1 matches boss
		    // i and the model named i.
		    for (int i = 1; i <= bossHp.Count; i++)
		    {
                var tmpHp = bossHp[i.ToString()] as Dictionary<string, object>;

                FamilyBossHPInfo tmpHPInfo;
                tmpHPInfo.CurHP = tmpHp["cur_hp"].ToLong();
                tmpHPInfo.InitHP = tmpHp["init_hp"].ToLong();

		        familyBossData.BossHpRateList.Add(tmpHPInfo);
		    }

		    familyBossData.BossFamilyTopList = new List<List<FamilyMemberTopInfo>>();
		    // Family ranking i belongs to boss i, and each row's TotalDamage is that boss's
		    // InitHP, so the ranking screen can set a damage against the boss total.
		    for (int i = 1; i <= topLists.Count; i++)
		    {
		        List<FamilyMemberTopInfo> familyMemberTops = new List<FamilyMemberTopInfo>();
                var topList = topLists[i.ToString()] as Dictionary<string, object>;
		        for (int j = 1; j <= topList.Count; j++)
		        {
		            var topInfo = topList[j.ToString()] as Dictionary<string, object>;

		            var familyMemberId = topInfo["role_id"].ToLong();
		            var damage = topInfo["damage"].ToLong();

		            if (!FamilyInfoData.Instance.FamilyMemberDic.ContainsKey(familyMemberId))
		            {
                        continue;//忽略掉 那些 玩家被踢出帮派   但是 boss 伤害还存在 的玩家
		            }

		            FamilyMemberTopInfo familyTopInfo;
		            familyTopInfo.Damage = damage;
		            var familyMemberInfo = FamilyInfoData.Instance.FamilyMemberDic[familyMemberId];
		            
                    familyTopInfo.Member = familyMemberInfo;
		            familyTopInfo.TotalDamage = familyBossData.BossHpRateList[i - 1].InitHP;

		            familyMemberTops.Add(familyTopInfo);

                }
		        familyBossData.BossFamilyTopList.Add(familyMemberTops);
		    }

		    // The server ranking must be parsed after BossHpRateList is filled, since it reads
		    // each boss's InitHP.
		    familyBossData.BossServerTopList = ParseServerTopList(familyBossData.BossHpRateList, serverTopList);
            
		    
		    FamilyInfoData.Instance.BossData = familyBossData;

		}
        Refresh();
	}

    /// <summary>
    /// Builds one list per boss from keys "1".."n", each holding that boss's ranking rows in key
    /// order; e.g. serverTopList["2"]["1"] becomes the first row of list 1, with TotalDamage taken
    /// from BossHpRateList[1].InitHP.
    /// </summary>
    public List<List<BossServerTopInfo>> ParseServerTopList(List<FamilyBossHPInfo> BossHpRateList, Dictionary<string, object> serverTopList)
    {
        List<List<BossServerTopInfo>> infoList = new List<List<BossServerTopInfo>>();

        for (int j = 1; j <= serverTopList.Count; j++)
        {
            var tmpInfoList = new List<BossServerTopInfo>();

            var bossTopData = serverTopList[j.ToString()] as Dictionary<string, object>;

            for (int i = 1; i <= bossTopData.Count; i++)
            {
                BossServerTopInfo bossServerTopInfo;
                var bossTopInfo = bossTopData[i.ToString()] as Dictionary<string, object>;
                bossServerTopInfo.Id = bossTopInfo["id"].ToLong();
                bossServerTopInfo.Damage = bossTopInfo["damage"].ToLong();
                bossServerTopInfo.ClanName = bossTopInfo["clan_name"].ToString();
                bossServerTopInfo.Name = bossTopInfo["name"].ToString();
                bossServerTopInfo.Level = bossTopInfo["level"].ToInt();
                bossServerTopInfo.Power = bossTopInfo["power"].ToInt();
                bossServerTopInfo.VipLevel = bossTopInfo["vip_level"].ToInt();
                bossServerTopInfo.ShowType = bossTopInfo["show_type"].ToInt();
                bossServerTopInfo.TotalDamage = BossHpRateList[j - 1].InitHP;

                tmpInfoList.Add(bossServerTopInfo);
            }

            infoList.Add(tmpInfoList);
        }

        return infoList;
    }

	/// <summary>
	/// Binds the control fields by child name under RootPanel and its two popup panels; Start
	/// relies on every button found here being non-null before tagging and subscribing.
	/// </summary>
	void FindControls ()
	{
		RootPanel = BossView.FindCtl("RootPanel");
		BackButton = RootPanel.Find("BackButton") as dfButton;
		SkillBtn = RootPanel.Find("SkillBtn") as dfButton;
		DifficultyTypeButton = RootPanel.Find("DifficultyTypeButton") as dfButton;
		PrizePreviewButton = RootPanel.Find("PrizePreviewButton") as dfButton;
		NanduNumber = RootPanel.Find("nandunumber") as dfLabel;
		LeftTime = RootPanel.Find("lefttime") as dfLabel;
		CanText = RootPanel.Find("CanText") as dfLabel;
		PlusButton = RootPanel.Find("PlusButton") as dfButton;
		ExpIcon = RootPanel.Find("exp_icon") as dfSprite;
		ExpValue = RootPanel.Find("exp_value") as dfLabel;

		//弹出难度选择列表
		SelectPanel = RootPanel.Find("SelectPanel");
		SelectCloseButton = SelectPanel.Find("CloseButton") as dfButton;

		OwnerLevelLabel = SelectPanel.Find("OwnerPower") as dfLabel;
		SelectScrollPanel = SelectPanel.Find("ScrollPanel") as dfScrollPanel;

		//弹出bossview
		BossIntroduction = RootPanel.Find("BossIntroduction");
		BossCloseButton = BossIntroduction.Find("CloseButton") as dfButton;
		PaihangButton = BossIntroduction.Find("paihangButton") as dfButton;
		StartButton = BossIntroduction.Find("startButton") as dfButton;
		BossIcon = BossIntroduction.Find("icon") as dfSprite;
		BossName = BossIntroduction.Find("BossName") as dfLabel;
		BossDesc = BossIntroduction.Find("BossDesc") as dfLabel;
		Skill1 = BossIntroduction.Find("skill1") as dfSprite;
		Skill2 = BossIntroduction.Find("skill2") as dfSprite;
		Skill3 = BossIntroduction.Find("skill3") as dfSprite;
		SkillDesc1 = BossIntroduction.Find("skilltext1") as dfLabel;
		SkillDesc2 = BossIntroduction.Find("skilltext2") as dfLabel;
		SkillDesc3 = BossIntroduction.Find("skilltext3") as dfLabel;
	}
}
