/*
 * Runs a round-by-round activity screen: a UI view with a 3D track whose per-round models,
 * colliders and prize boxes reflect progress cached in this component's fields. Awake sends the
 * init request, Start wires UI and network handlers, finds the camera and coin label, and swaps in
 * this scene's lightmap, fog and ambient light; OnDestroy unwires the same handlers and restores
 * the ambient light. Server replies (init, reset, shop refresh, buff purchase, prize claim)
 * overwrite the cached dictionaries and balance, then redraw through ShowBoxOrModel or
 * ShowFightPanel. Clicking a round model opens the fight panel, and a difficulty button sends the
 * attack request and installs the static FightEndCallBack, which reports the player's heroes back
 * to the server. Dragging on the root panel pans the camera along x within limits set around the
 * current round's model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NordeRen.Scripts.FightHandler;

public class GGZJMainHandle : MonoBehaviour
{
    public bool IsFightScene;

    public GameObject MainView;
	
	/// <summary>
	/// Server flag from the init reply; when false ResetBtn is grayed and OnClickResetBtn refuses,
	/// and a successful reset clears it.
	/// </summary>
	private bool CanReset;
	/// <summary>
	/// Coin balance shown in CurCoin; replaced by the init, shop refresh and buff purchase replies
	/// and zeroed on reset.
	/// </summary>
	private int ActivityCoin;
	/// <summary>
	/// 1-based round currently open; every round below it counts as passed, so CurRound - 1 is the
	/// number of rounds cleared.
	/// </summary>
	private int CurRound;
	/// <summary>
	/// Per-slot bonuses keyed by slot number as a string, each value a dictionary of attribute name
	/// to percentage.
	/// </summary>
	private Dictionary<String, object> BuffPlus; 
	/// <summary>
	/// Per-slot state keyed "1".."6", holding cur_hp as a percent (0-100) and cur_energy;
	/// ShowFightPanel turns these into bar fills.
	/// </summary>
	private Dictionary<String, object> LineupSataus;
	/// <summary>
	/// Shop entries keyed by goods number; OnBuyBuffRet can mark one entry's is_sell locally.
	/// </summary>
	private Dictionary<String, object> BuffShopData;
	/// <summary>
	/// Rounds whose prize box is still unclaimed, keyed by round number as a string; a passed round
	/// missing here is drawn as an opened box, and any entry blocks reset.
	/// </summary>
	private Dictionary<String, object> PrizeData;
	private String EnemyName;
	private String EnemyLevel;
	/// <summary>
	/// Enemy formation keyed by position "1".."6"; each value is an id resolved through
	/// CortegeProperty.GetCortegeConfig.
	/// </summary>
	private Dictionary<String, object> EnemyCortegeList;
	/// <summary>
	/// Accumulated prize list keyed "1".."n" without gaps; set to null by a successful reset.
	/// </summary>
	private Dictionary<String, object> TotalPrize;

    /// <summary>
    /// Static, so it outlives this component: when non-null it holds the coins just gained as an
    /// integer string, which ShowCoinAddEffect animates and PlayEffect clears.
    /// </summary>
    public static String LastGetCoin = null;

	/// <summary>
	/// Drag origin captured in OnMouseDown: pointer position in GUI coordinates and camera position
	/// at press, so OnMouseMove offsets from a fixed start instead of accumulating.
	/// </summary>
	private bool IsMouseDown;
	private Vector2 MousePosition;
	private Vector3 CameraPosition;

    /// <summary>
    /// Lightmaps in effect before Start replaced them; OnClickCloseBtn writes them back when
    /// staying in the main scene.
    /// </summary>
    private LightmapData[] currentLightMapData;
    /// <summary>
    /// Material values saved when the current round's model is pressed and written back on release.
    /// </summary>
    private float RimPowerValue;
    private Color ColorValue;

    /// <summary>
    /// Ambient light saved in Start before it is overwritten, restored in OnDestroy.
    /// </summary>
    private Color AmbientLight;

	/// <summary>
	/// Camera x aimed at the current round's collider after clamping to the config range; it
	/// anchors the left drag limits in OnMouseUp and OnMouseMove.
	/// </summary>
	private float CurModelXValue;

    private GameObject MainCamera;

    private GameObject RootPanel;

    private GameObject dust;

    private dfLabel CurCoin;

	/// <summary>
	/// Builds the view prefab, parents the 3D scene under it, then attaches this handler. Unity
	/// runs Awake inside AddComponent, so the init request goes out before MainView and
	/// IsFightScene are assigned; anything needing MainView waits for Start.
	/// </summary>
	public static void Create(bool IsFightScene = false)
	{
		GameObject MainObject = ViewController.CreateView("UIPanel/GGZJ/GGZJ_View");
		GameObject UIPanel = CommonUtil.CreateGo ("3DScenes/guoguanzhanjiang");
		MainObject.AddChild(UIPanel);

        GGZJMainHandle CSHandle = MainObject.AddComponent<GGZJMainHandle>();
	    CSHandle.MainView = MainObject;
        CSHandle.IsFightScene = IsFightScene;
	}

	/// <summary>
	/// Shows the waiting overlay and asks the server for the activity state with flag 0; the
	/// overlay is stopped at the top of OnInitMsg.
	/// </summary>
	void SendInitMsg()
	{
		WaitUIHandle.Start(20);

		Dictionary<String, object> msg = new Dictionary<String, object> {
        	{"flag", 0}
        };

		Network.SendCommonMsg(eMsgEventID.eMET_ACTIVITY_0089, msg);
	}

	void OnInitMsg(Dictionary<String, object> msg)
	{
		WaitUIHandle.Stop();

		// Any non-zero response_type leaves every cached field at its default and draws nothing.
		if (msg["response_type"].ToInt() != 0)
		{
			return;
		}
		
		// Every key read below must be present; a missing one makes the indexer throw
		// KeyNotFoundException.
		CanReset = msg["can_reset"].ToBool();
		ActivityCoin = msg["activity_coin"].ToInt();
		CurRound = msg["cur_round"].ToInt();
		PrizeData = msg["prize_data"].ToMsg();
		BuffPlus = msg["my_buff_plus"].ToMsg();
		LineupSataus = msg["my_lineup_status"].ToMsg();
		BuffShopData = msg["buff_shop_data"].ToMsg();
		EnemyName = msg["enemy_name"].ToString();
		EnemyLevel = msg["enemy_level"].ToString();
		EnemyCortegeList = msg["enemy_cortege_list"].ToMsg();
		TotalPrize = msg["total_prize"].ToMsg();

		if (!this.CanReset) 
		{
			(MainView.FindCtl("root_panel/ResetBtn") as dfButton).IsGray = true;
		}

        // CurCoin and MainCamera are assigned in Start, so this handler relies on Start having run
        // before the reply is processed.
        CurCoin.Text = ActivityCoin.ToString();

        ShowBoxOrModel();

        // Runs after the full balance is written so ShowCoinAddEffect can roll the label back to
        // the pre-gain value and animate the rise.
        ShowCoinAddEffect();

        QuestUIHandle.PopComplete();
	}

	/// <summary>
	/// Redraws the whole track from CurRound and PrizeData, which is why OnResetRet can simply call
	/// it again. For each round 1..MaxRound it sets the link strip's brightness, then either hides
	/// a passed round's model and shows its prize box, or shows an open round's model with click
	/// handlers, a marker animation duration and, for future rounds, a gray shader. Last, the
	/// camera is moved to the current round's x.
	/// </summary>
	void ShowBoxOrModel()
	{
		//进度联动光带
		for(int i=1; i<=GGZJConfig.MaxRound; i++)
        {
            if (i != GGZJConfig.MaxRound)
            {
            	Material liandong_mat = MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/collider/{0}/UImojizhixian", i)).GetComponent<Renderer>().material;
            	Color color = liandong_mat.GetColor("_TintColor");
            	// Alpha is 150/256 (about 0.59) for strips before the current round and 50/256
            	// (about 0.20) otherwise; RGB is kept from the material.
            	if ( i < CurRound)
            	{
            		liandong_mat.SetColor("_TintColor", new Color(color.r,color.g,color.b,150/256f));
            	}
            	else
            	{
            		liandong_mat.SetColor("_TintColor", new Color(color.r,color.g,color.b,50/256f));
            	}
            }

        	// Example: with CurRound 4, rounds 1-3 are passed and get boxes, round 4 is current,
        	// and rounds 5 and up are grayed.
        	if (i< CurRound)//if is passed
        	{
        		MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/model{0}", i)).SetActive(false);
        		MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/collider/{0}", i)).GetComponent<Collider>().enabled = false;
        		
        		// The box starts opened when PrizeData has no entry for the round, meaning its
        		// prize has already been claimed.
        		AddPrizeBox(i, !PrizeData.ContainsKey(i.ToString()));
        	}
        	else //do not passed
        	{
        		MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/model{0}", i)).SetActive(true);
        		MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/collider/{0}", i)).GetComponent<Collider>().enabled = true;
        		
        		ClickHandler ch = MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/collider/{0}", i)).GetComponent<ClickHandler>();
        		// The handler is added only when the collider has none, so a redraw after reset
        		// does not stack handlers; Tag carries the round number into the callbacks.
        		if (ch == null)
        		{
        			ch = MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/collider/{0}", i)).AddComponent<ClickHandler>();
                    ch.Handler = OnClickModel;
                    ch.MouseUpHandler = OnModelMouseUp;
                    ch.MouseDownHandler = OnModelMouseDown;
                    ch.Tag = i;
        		}

        		//标识数字
				NcCurveAnimation uimoji1 = MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/collider/{0}/UImoji1", i)).GetComponent<NcCurveAnimation>();
                NcCurveAnimation uimoji2 = MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/collider/{0}/UImoji2", i)).GetComponent<NcCurveAnimation>();

                // The current round's two marker animations get duration 10; every other open
                // round gets 200.
                if (i == CurRound)
            	{
                    uimoji1.m_fDurationTime = 10f;
                    uimoji2.m_fDurationTime = 10f;
            	}
            	else
            	{
                    uimoji1.m_fDurationTime = 200f;
                    uimoji2.m_fDurationTime = 200f;
            	}

	            // Rounds past the current one switch to the Custom/Gray shader.
	            if (i > CurRound)
	            {
                    if (i == 1)
                    {
                        MainView.FindGo("guoguanzhanjiang(Clone)/model2/shugan/yezi").GetComponent<Renderer>().material.shader = Shader.Find("Custom/Gray");
                        MainView.FindGo("guoguanzhanjiang(Clone)/model2/shugan").GetComponent<Renderer>().material.shader = Shader.Find("Custom/Gray");
                    }
                    else
                    {
                        GetRenderer(i).material.shader = Shader.Find("Custom/Gray");
                    }
	            }
        	}
        }

		// The camera target is capped at collider 18, so any later round reuses its position; the
		// x is then clamped to CameraMinXValue..CameraMaxXValue.
		int CurRollModelIndex = CurRound;
		if (CurRollModelIndex > 18)
		{
			CurRollModelIndex = 18;
		}
		CurModelXValue = MainView.FindGo (CommonUtil.Strcat ("guoguanzhanjiang(Clone)/collider/{0}", CurRollModelIndex)).transform.position.x;
		if (CurModelXValue < GGZJConfig.CameraMinXValue) 
		{
			CurModelXValue = GGZJConfig.CameraMinXValue;
		}

		if (CurModelXValue > GGZJConfig.CameraMaxXValue) 
		{
			CurModelXValue = GGZJConfig.CameraMaxXValue;
		}
		// Only x changes; the camera keeps its current y and z.
		MainCamera.SetPosition (new Vector3 (CurModelXValue, MainCamera.transform.position.y, MainCamera.transform.position.z));
	}

    /// <summary>
    /// Example: ActivityCoin 120 and LastGetCoin "20" first show 100, and PlayEffect later shows
    /// 120. int.Parse throws if LastGetCoin is not an integer string.
    /// </summary>
    void ShowCoinAddEffect()
    {
        if (LastGetCoin != null)
        {
            CurCoin.Text = (ActivityCoin - int.Parse(LastGetCoin)).ToString();
            StartCoroutine(PlayEffect());

        }

    }

    /// <summary>
    /// Timeline: after 0.3 s an effect is spawned under CurCoin and removes itself via SelfDestroy,
    /// after another 1.3 s a floating "+N" label appears, and after another 1.2 s the real balance
    /// is shown and LastGetCoin cleared, about 2.8 s in all. LastGetCoin is read at the 1.6 s mark,
    /// so it must stay set until then.
    /// </summary>
    IEnumerator PlayEffect()
    {
        yield return new WaitForSeconds(0.3f);
        GameObject effect = Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_ZhanJiang_1")) as GameObject;
        effect.transform.parent = RootPanel.FindCtl("CurCoin").transform;
        effect.SetLocalPosition(new Vector3(0.7f, 0.8f, 0));
        
        effect.AddComponent<SelfDestroy>();

        yield return new WaitForSeconds(1.3f);

        // AddPrefab puts the floating text under the CurCoin control; the result is cast to
        // dfLabel, so the prefab's root must be one.
        dfControl hintLine = RootPanel.FindCtl("CurCoin").AddPrefab("UIPanel/MingjiangUI/attr_hintfly");
        hintLine.transform.localPosition = new Vector3(0.18f, -0.28f, 0);
        (hintLine as dfLabel).Text = string.Format("+{0}", LastGetCoin);

        yield return new WaitForSeconds(1.2f);

        CurCoin.Text = ActivityCoin.ToString();
        LastGetCoin = null;
    
    }

    /// <summary>
    /// On success, rolls local state back to round 1 without a fresh init reply: boxes of passed
    /// rounds are hidden, coins, buffs and prize records cleared, every slot restored to full hp
    /// and zero energy, and the track redrawn. On failure only the overlay is stopped.
    /// </summary>
    void OnResetRet(Dictionary<String, object> msg)
	{		
		if(msg["response_type"].ToInt() != 0)
		{
			WaitUIHandle.Stop();
			return;
		}

        // Boxes are found by the prize_{i} names AddPrizeBox gave them; this loop runs before
        // CurRound is set to 1 because its bound needs the old value.
        for (int i = 1; i < CurRound; i++)
        {
            MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/box/prize_{0}", i)).SetActive(false);
        }

		CanReset = false;
		ActivityCoin = 0;
		CurRound = 1;
		BuffPlus = new Dictionary<String, object>();
		CurCoin.Text = ActivityCoin.ToString();
		TotalPrize = null;
		PrizeData.Clear();

        List<string> keys = new List<string>(LineupSataus.Keys);
        foreach(string key in keys)

		{
			// Each slot's inner dictionary is edited in place; cur_hp 100 is full health since hp
			// is stored as a percent.
			LineupSataus[key].ToMsg()["cur_hp"] = 100;
			LineupSataus[key].ToMsg()["cur_energy"] = 0;
		}
		
		(MainView.FindCtl("root_panel/ResetBtn") as dfButton).IsGray = true;
		MainView.FindCtl("root_panel/ResetPanel").IsVisible = false;
		ShowBoxOrModel();
		WaitUIHandle.Stop();
	}

	/// <summary>
	/// Updates balance and shop contents on success; failure replies change nothing.
	/// </summary>
	void OnRefreshShopRet(Dictionary<String, object> msg)
	{
		if(msg["response_type"].ToInt() == 0)
		{
			ActivityCoin = msg["activity_coin"].ToInt();
			BuffShopData = msg["buff_shop_data"].ToMsg();
			CurCoin.Text = ActivityCoin.ToString();
		}
	}

	/// <summary>
	/// Applies a purchase: the balance always, buffs and lineup only when the reply includes them.
	/// Without a full buff_shop_data, the entry named by goods_no gets is_sell set to the string
	/// "false". If the fight panel is open it is redrawn so bars and bonuses show the purchase.
	/// </summary>
	void OnBuyBuffRet(Dictionary<String, object> msg)
	{
		if(msg["response_type"].ToInt() == 0)
		{
			ActivityCoin = msg["activity_coin"].ToInt();
			CurCoin.Text = ActivityCoin.ToString();

			if (msg.ContainsKey("my_buff_plus"))
			{
				BuffPlus = msg["my_buff_plus"].ToMsg();
			}

			if (msg.ContainsKey("my_lineup_status"))
			{
				LineupSataus = msg["my_lineup_status"].ToMsg();
			}

			if (msg.ContainsKey("buff_shop_data"))
			{
				BuffShopData = msg["buff_shop_data"].ToMsg();
			}
			else
			{				
				String BuyKey = msg["goods_no"].ToString();		
				BuffShopData[BuyKey].ToMsg()["is_sell"] = "false";
			}

			if (MainView.FindCtl("root_panel/FightPanel").IsVisible)
			{
				ShowFightPanel();
			}
		}
	}

	/// <summary>
	/// On success removes the claimed round from PrizeData, which lets reset proceed once none
	/// remain, appends silver as one more entry of the prize list, replaces TotalPrize and shows
	/// the prize popup.
	/// </summary>
	void OnGetPrizeRet(Dictionary<String, object> msg)
	{
		WaitUIHandle.Stop();
		if(msg["response_type"].ToInt() == 0)
		{
			PrizeData.Remove(msg["round_no"].ToString());

			Dictionary<String, object> prizeList = msg["prize"].ToMsg();
			Dictionary<String, object> silverPrize = new Dictionary<String, object>(){
				{"object_type",  ((int)eCharacterProperty.Silver).ToString()},
				{"attach_type", "1"},
                {"attach_count", msg["silver_count"] }};
            // The key continues the "1".."n" numbering: with 2 items the silver entry becomes "3".
            // Add throws if that key already exists.
            prizeList.Add((prizeList.Count+1).ToString(), silverPrize);
            TotalPrize = msg["total_prize"].ToMsg();

            CommonUtil.DisplayPrizeWithWebData(RootPanel, prizeList, "getprice");
		}
	}


    /// <summary>
    /// Static so it can be stored in FightHandle.endCallback. Any result other than 1 shows the
    /// defeat screen and sends nothing; a win reports each of the player's heroes with fight_id.
    /// </summary>
    public static void FightEndCallBack(int result, int fightID, int totalDamage, string skillSeries, FightController controller)
	{
		if (result != 1)//-1:lost  other:win  
		{
            Dictionary<String, object> loseMsg = new Dictionary<String, object>(){
                    {"is_win", "false"},
                    {"FightType", FightType.eFightType_InvitePK}
                };

            FightEndUIHandle.Create(loseMsg, 0);
            return;
		}

		//发送组合状态
		Dictionary<String, object> lineupSataus = new Dictionary<String, object>();
		foreach(HeroController hero in controller.AllMyList)
		{
            // HP is sent as a percent of BaseMaxHP, truncated by the int cast. Example: 4321 of
            // 8000 gives 54.
            int currentHp = (int)(hero.CurrentHP * 100L / hero.Data.BaseMaxHP);
			Dictionary<String, object> status = new Dictionary<String, object>(){
				{"cur_hp", currentHp},
				{"cur_energy", hero.CurrentPower},
                {"order", hero.Data.EquipOrder.ToString()}                
				};
			// Entries are numbered "1", "2", ... in AllMyList order, with each hero's EquipOrder
			// sent alongside.
			lineupSataus.Add((lineupSataus.Count+1).ToString(), status);
		}

		Dictionary<String, object> msg = new Dictionary<String, object>(){
			{"fight_id", fightID},
			{"is_win", result == 1},
			{"lineup_status", lineupSataus}
			};
        Network.SendCommonMsg(eMsgEventID.eMET_ACTIVITY_0091, msg);
	}

	/// <summary>
	/// In the main scene the saved lightmaps are restored before the view is destroyed; from any
	/// other scene it sets Globe.loadName and loads the Loading scene.
	/// </summary>
	void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
        if (Application.loadedLevelName == GameSceneDef.mainScene)
        {
            LightmapSettings.lightmaps = currentLightMapData;
            ViewController.DestroyView();
        }
        else
        {
            Globe.loadName = GameSceneDef.mainScene;
            Application.LoadLevel("Loading");
        }
	}

	/// <summary>
	/// control.TabIndex was set to 0..2 in RegisterAllEvent, so it carries the chosen difficulty;
	/// the end callback is installed with the request.
	/// </summary>
	void OnClickAttackBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		WaitUIHandle.Start(20);
		Dictionary<String, object> msg = new Dictionary<String, object>(){
			{"difficulty", control.TabIndex}

			};
		Network.SendCommonMsg(eMsgEventID.eMET_ACTIVITY_0090, msg);
		FightHandle.endCallback = FightEndCallBack;
	}

	/// <summary>
	/// Reset needs CanReset and no unclaimed boxes, otherwise a hint is shown. The panel previews
	/// the exchange as the ceiling of ActivityCoin × CoinConvertRate next to the raw coin count;
	/// with a fractional rate, 25 coins at 0.5 give 12.5, shown as 13.
	/// </summary>
	void OnClickResetBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if (!CanReset)
		{
			CommonUtil.DisplayHint("guoguan_tip_2");
			return;
		}

		if (PrizeData.Count > 0) //有宝箱没领取
		{
			CommonUtil.DisplayHint("guoguan_tip_3");
			return;
		}

		if (CanReset)
		{
			dfLabel ExploitLabel = MainView.FindCtl("root_panel/ResetPanel/main/count/jungong/value") as dfLabel;
			ExploitLabel.Text = Math.Ceiling((double)(ActivityCoin * GGZJConfig.CoinConvertRate)).ToString();

			dfLabel SilverLabel = MainView.FindCtl("root_panel/ResetPanel/main/count/junliang/value") as dfLabel;
			SilverLabel.Text = ActivityCoin.ToString();

			MainView.FindCtl("root_panel/ResetPanel").IsVisible = true;
		}  		
	}

	void OnCloseResetPanel(dfControl control, dfMouseEventArgs mouseEvent)
	{
		MainView.FindCtl("root_panel/ResetPanel").IsVisible = false;
	}

	/// <summary>
	/// Only sends the request; OnResetRet applies the result and stops the overlay.
	/// </summary>
	void OnResetActivity(dfControl control, dfMouseEventArgs mouseEvent)
	{
		WaitUIHandle.Start(20);

		Dictionary<String, object> msg = new Dictionary<String, object>(){
			{"flag", 0}
		};
		Network.SendCommonMsg(eMsgEventID.eMET_ACTIVITY_0087, msg);
	}

	/// <summary>
	/// Opens the buff shop under root_panel with the current balance and the cached shop, lineup
	/// and buff dictionaries.
	/// </summary>
	void OnClickBuffShop(dfControl control, dfMouseEventArgs mouseEvent)
	{
		GGZJBuffShop.Create(MainView.FindCtl("root_panel"), ActivityCoin, BuffShopData, LineupSataus, BuffPlus);
	}

	/// <summary>
	/// TotalPrize must be keyed "1".."Count" without gaps or the lookup throws. The popup's
	/// progress line shows CurRound - 1 as rounds cleared, e.g. 3 while on round 4.
	/// </summary>
	void OnClickTotalPrize(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if (TotalPrize == null || TotalPrize.Count == 0)
		{
			CommonUtil.DisplayHint("noprize");
			return;
		}

		//读取礼包数值
		List<PrizeTable> prizes = new List<PrizeTable>();
		for(int i =1; i<=TotalPrize.Count; i++)
		{
			Dictionary<String, object> prize = TotalPrize[i.ToString()] as Dictionary<String, object> ;
			PrizeTable prizeRow = new PrizeTable();
			prizeRow.objectType = prize["object_type"].ToInt();
			prizeRow.attachType = prize["attach_type"].ToInt();
			prizeRow.attachCount = prize["attach_count"].ToInt();
			prizes.Add(prizeRow);
		}

        PriceMoreThanFour.Create(RootPanel, prizes, "jinrizhanhuo", "UIPanel/GGZJ/PrizeList");
        dfLabel curRoundLabel = MainView.FindCtl("PrizeList(Clone)/cur_round") as dfLabel;
        curRoundLabel.Text = string.Format(StrDict.GetStr("guoguanjindu"), CurRound - 1);
	}

	void OnClickExploitShop(dfControl control, dfMouseEventArgs mouseEvent)
	{
		ExploitShopUIHandle.Create(RootPanel, null);
	}

    void OnClickSkill(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SkillConfigUI.Create(RootPanel, null);
    }

    void OnCloseFightPanel(dfControl control, dfMouseEventArgs mouseEvent)
	{
		MainView.FindCtl("root_panel/FightPanel").IsVisible = false;
	}

	/// <summary>
	/// Fills the fight panel from cached state: enemy name, level and up to six formation icons
	/// (empty positions hidden), the reward text for the three difficulties of the current round,
	/// and the player's six slots with hp and energy bars and bonus percentages, then shows it.
	/// </summary>
	void ShowFightPanel()
	{
		GameObject FightPanel = MainView.FindGo("root_panel/FightPanel");

		FightPanel.transform.Find("EnemyPanel/name").GetComponent<dfLabel>().Text = EnemyName;
		FightPanel.transform.Find("EnemyPanel/level").GetComponent<dfLabel>().Text = EnemyLevel;
		for(int i=1; i<=6; i++)
		{

			dfSprite CortegeList_IconSprite = FightPanel.FindCtl(CommonUtil.Strcat("EnemyPanel/CortegeList/{0}", i)) as dfSprite;
			if (EnemyCortegeList.ContainsKey(i.ToString())) //判断战斗阵列是否有第i位置
			{
				int BaseID = CortegeProperty.GetCortegeConfig(EnemyCortegeList[i.ToString()].ToInt()).baseTypeID;
				CommonUtil.SetIcon(CortegeList_IconSprite, 4, BaseID);
			}
			else
			{
				CortegeList_IconSprite.IsVisible = false;
			}
		}

		

		for(int fight_level=0; fight_level<3; fight_level++)
		{
            dfLabel prize = FightPanel.FindCtl(CommonUtil.Strcat("ChoosePanel/{0}/prize", fight_level)) as dfLabel;
            // EnemyPrizeConfig is indexed by zero-based round, so round 1 reads row 0; columns
            // 0..2 match ChoosePanel/0..2 and the difficulty TabIndex.
            String exploitStr = GGZJConfig.EnemyPrizeConfig[CurRound - 1][fight_level];   
            prize.Text = string.Format(StrDict.GetStr("shenglihuode"), exploitStr);
		}

		//显示我的阵型
        FightPanel.transform.Find("MyLineupPanel/name").GetComponent<dfLabel>().Text = GameData.roleProperty.Name;
		FightPanel.transform.Find("MyLineupPanel/level").GetComponent<dfLabel>().Text = GameData.roleCortege.Level.ToString();
		for(int i=1; i<=6; i++)
		{
			// Slots without an equipped entry are hidden; each equipped slot needs a matching
			// string key in LineupSataus or the lookup throws.
			if (!GameData.EquipCortegeList.ContainsKey(i))
			{
				FightPanel.FindCtl(CommonUtil.Strcat("MyLineupPanel/Panel/cortege{0}", i)).IsVisible = false;
				continue;
			}

			dfSprite icon  = FightPanel.FindCtl(CommonUtil.Strcat("MyLineupPanel/Panel/cortege{0}/icon", i)) as dfSprite;
			CommonUtil.SetIcon(icon, 4, GameData.EquipCortegeList[i].Config.baseTypeID);
			
			dfSprite cur_hp = FightPanel.FindCtl(CommonUtil.Strcat("MyLineupPanel/Panel/cortege{0}/cur_hp", i)) as dfSprite;
			dfSprite cur_energy = FightPanel.FindCtl(CommonUtil.Strcat("MyLineupPanel/Panel/cortege{0}/cur_energy", i)) as dfSprite;
			// cur_hp is a percent, so 54 fills 0.54 of the bar. Energy is divided by
			// MainHeroMaxEnergy for slot 1 and by OtherHeroMaxEnergy for the others.
			cur_hp.FillAmount = LineupSataus[i.ToString()].ToMsg()["cur_hp"].ToFloat() / 100;
			cur_energy.FillAmount = LineupSataus[i.ToString()].ToMsg()["cur_energy"].ToFloat()/(i==1?GGZJConfig.MainHeroMaxEnergy : GGZJConfig.OtherHeroMaxEnergy);
			// cur_hp and cur_energy are skipped because they are drawn as bars; each other
			// attribute shows its BuffPlus value, or +0% when the slot or attribute has none.
			foreach(String attr in GGZJConfig.AttrList)
			{
				if (attr == "cur_hp" || attr == "cur_energy")
				{
					continue;
				}
				int plus = 0;
                if (BuffPlus.ContainsKey(i.ToString()))
                {
                    Dictionary<String, object> plus_status = BuffPlus[i.ToString()].ToMsg();
                    if (plus_status.ContainsKey(attr))
                    {
                        plus += plus_status[attr].ToInt();
                    }
                }

				dfLabel plusLabel = FightPanel.FindCtl(CommonUtil.Strcat("MyLineupPanel/Panel/cortege{0}/{1}", i, attr)) as dfLabel;
				plusLabel.Text = CommonUtil.Strcat("+{0}%", plus);
			}
		}

		MainView.FindCtl("root_panel/FightPanel").IsVisible = true;
	}

	void OnMouseDown(dfControl control, dfMouseEventArgs mouseEvent)
	{
		IsMouseDown = true;
		MousePosition = MainView.FindCtl("root_panel").GetManager().ScreenToGui(Input.mousePosition);
		CameraPosition = MainCamera.transform.position;
	}

	/// <summary>
	/// On release the camera is pulled back to at most 70 left of CurModelXValue, while drags may
	/// reach 100 left, so a release between those snaps back. Example: CurModelXValue 500 and
	/// camera at 420 snaps to 430.
	/// </summary>
	void OnMouseUp(dfControl control, dfMouseEventArgs mouseEvent)
	{
		IsMouseDown = false;
		float CheckMinX = CurModelXValue - 70f;
		if (MainCamera.transform.position.x < CheckMinX )
		{
			MainCamera.SetPosition(new Vector3(CheckMinX, CameraPosition.y, CameraPosition.z));
		}
	}

	/// <summary>
	/// Moves only once the pointer is more than 15 GUI units from the press point, then pans by a
	/// quarter of that distance, clamped between CurModelXValue - 100 (not below CameraMinXValue)
	/// and CameraMaxXValue. Example: camera 300 at press, pointer -80, camera goes to 280.
	/// </summary>
	void OnMouseMove(dfControl control, dfMouseEventArgs mouseEvent)
	{
		float CheckMinX = CurModelXValue - 100f;
		if (CheckMinX < GGZJConfig.CameraMinXValue)
		{
			CheckMinX = GGZJConfig.CameraMinXValue;
		}
		if (IsMouseDown)
		{
			Vector2 CurMousePosition = MainView.FindCtl("root_panel").GetManager().ScreenToGui(Input.mousePosition);
			float MovValue = CurMousePosition.x - MousePosition.x;					
			if(Math.Abs(MovValue) > 15)
			{
				float FinValue = CameraPosition.x + MovValue/4f;
				FinValue = FinValue < CheckMinX ? CheckMinX : FinValue;
				FinValue = FinValue > GGZJConfig.CameraMaxXValue ? GGZJConfig.CameraMaxXValue : FinValue;
				MainCamera.SetPosition(new Vector3(FinValue, CameraPosition.y, CameraPosition.z));
			}			 	    
		}
	}

	/// <summary>
	/// Rounds beyond the current one show a hint, and rounds listed in LevelLimit need
	/// roleCortege.Level at least that value; otherwise the title is set and the fight panel drawn.
	/// </summary>
	void OnClickModel(dfControl control, dfMouseEventArgs mouseEvent, int tag)
	{
		if (tag > CurRound)
		{
			CommonUtil.DisplayHint("guoguan_tip");
			return;
		}

		if (GGZJConfig.LevelLimit.ContainsKey(tag))
		{
			//小于等级限制 提示
			if (GameData.roleCortege.Level < GGZJConfig.LevelLimit[tag])
			{
                var hint = string.Format(StrDict.GetStr("guoguan_level_limit_tip"), GGZJConfig.LevelLimit[tag]);
				CommonUtil.DisplayHint(hint);
				return;
			}
		}


   		//显示标题
        dfSprite FightPanelTitle = MainView.FindCtl("root_panel/FightPanel/title_bg/title") as dfSprite;
        // The title sprite is chosen from CurRound as round{CurRound}.
        FightPanelTitle.SpriteName = CommonUtil.Strcat("round{0}", CurRound);

        ShowFightPanel();
	}

	/// <summary>
	/// 打开子节点宝箱
	/// </summary>
	/// <param name="control">Control.</param>
	/// <param name="mouseEvent">Mouse event.</param>
	/// <param name="tag">Tag.</param>
	void OnClickPrize(dfControl control, dfMouseEventArgs mouseEvent, int tag)
	{
		//宝箱动画 和 后台领取处理
		if (PrizeData.ContainsKey(tag.ToString()))
        {
            // Special prize rounds animate the box's own Animator, others its UI_GiftOfGod_3
            // child, matching AddPrizeBox.
            if (GGZJConfig.SpecialPrize.ContainsKey(tag))
            {
                MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/box/prize_{0}", tag)).GetComponent<Animator>().SetTrigger(HashIDs.Instance.openTrigger);
            }
            else
            {
                MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/box/prize_{0}/UI_GiftOfGod_3", tag)).GetComponent<Animator>().SetTrigger(HashIDs.Instance.openTrigger);
            }
            
 			// The claim is sent alongside the open animation; PrizeData changes only when
 			// OnGetPrizeRet succeeds.
 			Dictionary<String, object> msg = new Dictionary<String, object>{
            	{"round_no", tag}
            };
            Network.SendCommonMsg(eMsgEventID.eMET_ACTIVITY_0094, msg);
		}
		else
		{
			CommonUtil.DisplayHint("combine status has taken prize");
		}
	}

	/// <summary>
	/// Shows the box of a passed round, wires its click and press handlers with the round as Tag,
	/// and plays the open trigger at once when IsOpen says the prize was already claimed.
	/// </summary>
	void AddPrizeBox(int order, bool IsOpen = false)
	{
		// Renamed to prize_{order} so OnClickPrize and OnResetRet find it under that name.
		GameObject box = MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/box/{0}", order));
		box.name = CommonUtil.Strcat("prize_{0}", order);
        box.SetActive(true);

		ClickHandler ch = box.AddComponent<ClickHandler>();
		ch.Handler = OnClickPrize;
        ch.MouseUpHandler = OnModelMouseUp;
        ch.MouseDownHandler = OnModelMouseDown;
		ch.Tag = order;

        //is opened
		if (IsOpen)
		{
			if (GGZJConfig.SpecialPrize.ContainsKey(order))
			{
				box.GetComponent<Animator>().SetTrigger(HashIDs.Instance.openTrigger);
			}
        	else
        	{
                box.FindGo("UI_GiftOfGod_3").GetComponent<Animator>().SetTrigger(HashIDs.Instance.openTrigger);
        	}
		}
    }           

    /// <summary>
    /// Acts only for the current round and writes back the value OnModelMouseDown saved, so it
    /// relies on a matching press first.
    /// </summary>
    void OnModelMouseUp(dfControl control, dfMouseEventArgs mouseEvent, int tag)
    {
        if (tag != CurRound)
            return;

        if (tag == 1)
        {
            GetRenderer(tag).material.SetColor("_Color", ColorValue);
        }
        else
        {
            GetRenderer(tag).material.SetFloat("_RimPower", RimPowerValue);
        }
    }

    /// <summary>
    /// Press feedback for the current round only: round 1 saves _Color and tints it green (150,
    /// 255, 150); other rounds save _RimPower and set it to 0.
    /// </summary>
    void OnModelMouseDown(dfControl control, dfMouseEventArgs mouseEvent, int tag)
    {
        if (tag != CurRound)
            return;

        Renderer modelRenderer = GetRenderer(tag);
        if (tag == 1)
        {
            ColorValue = modelRenderer.material.GetColor("_Color");

            modelRenderer.material.SetColor("_Color", new Color(150/255f, 1f, 150/255f));
        }
        else
        {
            RimPowerValue = modelRenderer.material.GetFloat("_RimPower");
            modelRenderer.material.SetFloat("_RimPower", 0f);
        }
        
    }

    /// <summary>
    /// Round 6 keeps its renderer on the chengmen child and round 1 on shugan/yezi; every other
    /// round uses the model root.
    /// </summary>
    Renderer GetRenderer(int order)
    {
        if (order == 6)
        {
            return MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/model{0}/chengmen", order)).GetComponent<Renderer>();
        }
        else if (order == 1)
        {
            return MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/model{0}/shugan/yezi", order)).GetComponent<Renderer>();
		}
		else
		{
            return MainView.FindGo(CommonUtil.Strcat("guoguanzhanjiang(Clone)/model{0}", order)).GetComponent<Renderer>();
        }        
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDestroy, so a new handler must be added
    /// in both places.
    /// </summary>
    void RegisterAllEvent()
	{
		MainView.FindCtl("root_panel/CloseBtn").Click += OnClickCloseBtn;
		MainView.FindCtl("root_panel/ResetBtn").Click += OnClickResetBtn;
		MainView.FindCtl("root_panel/TotalPrize").Click += OnClickTotalPrize;
		MainView.FindCtl("root_panel/FightPanel/BuffShopBtn").Click += OnClickBuffShop;
		MainView.FindCtl("root_panel/ExploitShopBtn").Click += OnClickExploitShop;
        MainView.FindCtl("root_panel/SkillBtn").Click += OnClickSkill;
		MainView.FindCtl("root_panel/FightPanel/close").Click += OnCloseFightPanel;
		MainView.FindCtl("root_panel/ResetPanel/main/btn").Click += OnResetActivity;
		MainView.FindCtl("root_panel/ResetPanel/main/close").Click += OnCloseResetPanel;
		MainView.FindCtl("root_panel/ResetPanel/close2").Click += OnCloseResetPanel;
		MainView.FindCtl("root_panel").MouseDown += OnMouseDown;
		MainView.FindCtl("root_panel").MouseUp += OnMouseUp;
		MainView.FindCtl("root_panel").MouseMove += OnMouseMove;

		// The three difficulty buttons share OnClickAttackBtn and are told apart by the TabIndex
		// set here.
		for(int i=0; i<3; i++)
		{
			MainView.FindCtl (CommonUtil.Strcat("root_panel/FightPanel/ChoosePanel/{0}",i)).TabIndex = i;
			MainView.FindCtl (CommonUtil.Strcat("root_panel/FightPanel/ChoosePanel/{0}",i)).Click += OnClickAttackBtn;
		}

		MsgHandler.RegistRequestFun(eMsgRequestType.eMRT_ACTIVITY_0022, OnInitMsg);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMRT_ACTIVITY_0023, OnResetRet);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMRT_ACTIVITY_0024, OnRefreshShopRet);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMRT_ACTIVITY_0025, OnBuyBuffRet);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMRT_ACTIVITY_0028, OnGetPrizeRet);
	}

	
	void OnDestroy()
	{
		MainView.FindCtl("root_panel/CloseBtn").Click -= OnClickCloseBtn;
		MainView.FindCtl("root_panel/ResetBtn").Click -= OnClickResetBtn;
		MainView.FindCtl("root_panel/TotalPrize").Click -= OnClickTotalPrize;
		MainView.FindCtl("root_panel/FightPanel/BuffShopBtn").Click -= OnClickBuffShop;
		MainView.FindCtl("root_panel/ExploitShopBtn").Click -= OnClickExploitShop;
        MainView.FindCtl("root_panel/SkillBtn").Click -= OnClickSkill;
		MainView.FindCtl("root_panel/FightPanel/close").Click -= OnCloseFightPanel;
		MainView.FindCtl("root_panel/ResetPanel/main/btn").Click -= OnResetActivity;
		MainView.FindCtl("root_panel/ResetPanel/main/close").Click -= OnCloseResetPanel;
		MainView.FindCtl("root_panel/ResetPanel/close2").Click -= OnCloseResetPanel;
		MainView.FindCtl("root_panel").MouseDown -= OnMouseDown;
		MainView.FindCtl("root_panel").MouseUp -= OnMouseUp;
		MainView.FindCtl("root_panel").MouseMove -= OnMouseMove;
		for(int i=0; i<3; i++)
		{
			MainView.FindCtl (CommonUtil.Strcat("root_panel/FightPanel/ChoosePanel/{0}",i)).Click -= OnClickAttackBtn;
		}

		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRT_ACTIVITY_0022, OnInitMsg);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRT_ACTIVITY_0023, OnResetRet);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRT_ACTIVITY_0024, OnRefreshShopRet);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRT_ACTIVITY_0025, OnBuyBuffRet);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRT_ACTIVITY_0028, OnGetPrizeRet);
        // Fog is turned off and the ambient light saved in Start restored.
        RenderSettings.fog = false;
        RenderSettings.ambientLight = AmbientLight;
	}

	/// <summary>
	/// Runs inside AddComponent in Create, before MainView is assigned, so only the network request
	/// happens here.
	/// </summary>
	void Awake()
	{
		SendInitMsg();
	}

	/// <summary>
	/// Order matters: config is initialised before anything reads it, and RootPanel, MainCamera and
	/// CurCoin must be set before OnInitMsg is processed.
	/// </summary>
	void Start()
	{
		GGZJConfig.init();
		RegisterAllEvent();
		RootPanel = MainView.FindGo("root_panel");
		MainCamera = MainView.FindGo("guoguanzhanjiang(Clone)/CameraCarrier/Main Camera");
		CurCoin = MainView.FindGo("root_panel/CurCoin/value").GetComponent<dfLabel>();
		RootPanel.AddComponent<DuobaoEventHandler3d>();

		// The current lightmaps are saved, then replaced by a single entry whose lightmapFar is
		// the GGZJ_LightMap texture.
		currentLightMapData = LightmapSettings.lightmaps;
		LightmapData[] lightmaps = new LightmapData[1];
		for (int i = 0; i < lightmaps.Length; i++)
		{
			lightmaps[i] = new LightmapData();
			Texture2D lightMapTexture = ResourceManager.Instance.LoadResource("Bkg/Texture/GGZJ_LightMap") as Texture2D;
			lightmaps[i].lightmapFar = lightMapTexture;
		}
		LightmapSettings.lightmaps = lightmaps;

		// Linear fog from 100 to 500; OnDestroy turns fog back off.
		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogColor = new Color(31/255f, 129/255f, 228/255f);
		RenderSettings.fogStartDistance = 100f;
		RenderSettings.fogEndDistance = 500f;

		// Saved before being overwritten so OnDestroy can restore it.
		AmbientLight = RenderSettings.ambientLight;
		RenderSettings.ambientLight = new Color(1f, 228/255f, 207/255f);
	}
}
