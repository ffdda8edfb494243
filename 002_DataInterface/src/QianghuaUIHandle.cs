/*
 * Drives a panel where the player feeds three tiers of upgrade items to one cortege and previews
 * the result before anything is sent to the server. CreateQianghua checks the player level, loads
 * the panel prefab and hands the new component its cortege and close callback; Start then binds
 * the controls and subscribes the buttons. Holding an item button runs the Pressed coroutine,
 * which calls AddItem repeatedly. AddItem and LevelUP change only local copies of experience,
 * level, silver and item counts, while UpdateSilver keeps the silver display current. Close sends
 * the accumulated item counts in one request, and the panel is destroyed once the reply arrives,
 * or at once if nothing was used.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
                                                     
public class QianghuaUIHandle : MonoBehaviour {
    public delegate void Callback();
    /// <summary>
    /// Cortege key into GameData.cortegeList. ID, callback, cortegeData and cortegeConfig are set
    /// by CreateQianghua right after AddComponent and must be in place before Start reads them.
    /// </summary>
    private long ID;
    private int typeID;
    private CortegeProperty cortegeData;
    private Callback callback;
    private CortegeConfig cortegeConfig;
    private string cortegeName;
    /// <summary>
    /// Indexed by cortegeConfig.quality - 1, so quality is expected in 1 to 4.
    /// </summary>
    private readonly string[] categoryToSprite = { "jia", "yi", "bing", "ding" };
    /// <summary>
    /// Stat keys for hp, atk, def and mdef, in the same order as statName and the first four
    /// entries of deltaList. They index cortegeData.cortegeData and build the cortege_property_
    /// text keys.
    /// </summary>
    private readonly int[] statList = {111, 112, 113, 115};
    /// <summary>
    /// Prefixes of the child control names, combined with _now and _after in Start.
    /// </summary>
    private readonly string[] statName = {"hp", "atk", "def", "mdef"};
    private dfControl qianghuaPanel;
    private dfSprite barFront;
    private dfLabel barNumber;
    private dfLabel silverCount;
    private dfLabel levelBefore;
    private dfSprite rankStar;
    private dfSprite portrait;
    private dfLabel name;
    private dfLabel lowNumber;
    private dfLabel midNumber;
    private dfLabel highNumber;
    private dfLabel lowExp;
    private dfLabel midExp;
    private dfLabel highExp;
    private dfButton lowButton;
    private dfButton midButton;
    private dfButton highButton;
    private dfSprite lowIcon;
    private dfSprite midIcon;
    private dfSprite highIcon;
    private dfSprite category;
    private dfSprite quality;
    private dfLabel rarity;
    private dfLabel[] infoBefore = new dfLabel[4];
    private dfLabel[] infoAfter = new dfLabel[4];
    private dfControl closeBtn;
    private int silver;
    private int exp;
    /// <summary>
    /// Experience needed to finish the current level. exp is the amount gathered toward it and can
    /// stay at or above expMax when leveling stops at the player-level cap.
    /// </summary>
    private int expMax;
    private int deltaExp;
    /// <summary>
    /// These three arrays are indexed 0 for low, 1 for mid and 2 for high items, matching the
    /// button tags set in Start.
    /// </summary>
    private int[] itemCount = new int[3];
    /// <summary>
    /// Items used on this panel but not yet sent; Close sends them and SendAddMessage zeroes them.
    /// </summary>
    private int[] itemCost = new int[3];
    private int[] expAdd = new int[3];
    /// <summary>
    /// Experience estimate used only to pace the held-button repeat in Pressed.
    /// </summary>
    private int expToMaxLevel;
    private int level;
    /// <summary>
    /// Silver as tracked locally: LevelUP deducts level-up costs from it, and DataDisplayRefresh
    /// adds any change in the real balance seen since initSilver was last sampled.
    /// </summary>
    private int silverOwned;
    private int initSilver;
    private int[] deltaList = new int[5];
    private int itemType;
    /// <summary>
    /// Frames since the current press began; Pressed uses it to switch from the slow starting rate
    /// to the fast one.
    /// </summary>
    private int pressTime;
    private float pressInterval = 0.2f;
    private float pressRemain;
    /// <summary>
    /// When false, ButtonDown and AddItem ignore input.
    /// </summary>
    private bool qianghuaAvailable = true;
    /// <summary>
    /// Set by DataDisplayRefresh; when it is false, ButtonDown opens the buy-silver box instead of
    /// starting a press.
    /// </summary>
    private bool enoughSilver = true;
    private JArray cortegeExperience;

    /// <summary>
    /// Silver to rise from the given level is that level's need_exp times its silver_rate, e.g.
    /// need_exp 200 and silver_rate 5 give 1000. The table is read by level - 1, so level must be
    /// from 1 up to the table length.
    /// </summary>
    private int GetSilverNeed(int level)
    {
        return Convert.ToInt32(cortegeExperience[level-1]["need_exp"])*Convert.ToInt32(cortegeExperience[level-1]["silver_rate"]);
    }
    /// <summary>
    /// Experience needed to rise from the given level, read from the same row as GetSilverNeed.
    /// </summary>
    private int GetExpNeed(int level)
    {
        return Convert.ToInt32(cortegeExperience[level-1]["need_exp"]);
    }
    /// <summary>
    /// Redraws the experience bar and item counts from the local state. It does not touch silver or
    /// stats, which DataDisplayRefresh handles.
    /// </summary>
    private void Refresh()
    {
        //处理经验
        deltaExp = expMax / 50 + 20;
        int viewExp = exp;         
        // Past the cap the bar is pinned full and reads expMax/expMax(100%) rather than showing a
        // value over 100.
        if (viewExp > expMax)
        {
            barFront.FillAmount = 1;
            barNumber.Text = expMax.ToString() + "/" + expMax.ToString() + "(" + Math.Floor(expMax * 100.0f / (expMax)).ToString() + "%)";
        }
        else
        {
            // For exp 30 and expMax 120 this fills a quarter of the bar and reads 30/120(25%).
            barFront.FillAmount = (float)viewExp/expMax;
            barNumber.Text = (viewExp).ToString() + "/" + expMax.ToString() + "(" + Math.Floor(viewExp * 100.0f / expMax).ToString() + "%)";
        }
        
        //处理道具
       
        if (itemCount[0] == 0) 
        {
            // An empty stack shows 0 and grays its button with white text.
            lowNumber.Text = "0";
            lowButton.IsGray = true;
            lowButton.TextColor = new Color32(255, 255, 255, 255);
        }
        else
        {
            lowNumber.Text = itemCount[0].ToString();
        }

        if (itemCount[1] == 0)
        {
            midNumber.Text = "0";
            midButton.IsGray = true;
            midButton.TextColor = new Color32(255, 255, 255, 255);
        }
        else
        {
            midNumber.Text = itemCount[1].ToString();
        }

        if (itemCount[2] == 0)
        {
            highNumber.Text = "0";
            highButton.IsGray = true;
            highButton.TextColor = new Color32(255, 255, 255, 255);
        }
        else
        {
            highNumber.Text = itemCount[2].ToString();
        }
    }
    /// <summary>
    /// Removes the handlers Start may have added and also stops any waiting indicator left running.
    /// </summary>
    void OnDestroy()
    {
        lowButton.MouseUp -= ButtonUp;
        midButton.MouseUp -= ButtonUp;
        highButton.MouseUp -= ButtonUp;
        lowButton.MouseDown -= ButtonDown;
        midButton.MouseDown -= ButtonDown;
        highButton.MouseDown -= ButtonDown;
        lowIcon.Find("Icon").Click -= ShowInfo;
        midIcon.Find("Icon").Click -= ShowInfo;
        highIcon.Find("Icon").Click -= ShowInfo;
        closeBtn.Click -= Close;
        WaitUIHandle.Stop();
    }
    /// <summary>
    /// Runs after CreateQianghua has filled in ID, callback, cortegeData and cortegeConfig. It
    /// looks up each child control by name in the loaded prefab.
    /// </summary>
    void Start()
    {
        qianghuaPanel = GetComponent<dfControl>();
        qianghuaPanel.RelativePosition = new Vector3(0,0,0);
        typeID=(int)GameData.cortegeList[ID].typeID;
        cortegeExperience = JSONConfigManager.GetArrayConfigData("cortege_experience");
        dfControl MainPanel = qianghuaPanel.Find("HERO_qianghuaMainPanel");
        barFront = MainPanel.Find("HERO_qianghuaBarFront1") as dfSprite;
        barNumber = MainPanel.Find("HERO_qianghuaBarNumber") as dfLabel;
        silverCount = qianghuaPanel.Find("silver_count") as dfLabel;
        levelBefore = MainPanel.Find("HERO_qianghuaBeforeLevel") as dfLabel;
        rankStar = MainPanel.Find("HERO_qianghuaInfoRankStar") as dfSprite;
        portrait = MainPanel.Find("HERO_qianghuaInfoPortrait") as dfSprite;
        name = MainPanel.Find("HERO_qianghuaInfoName") as dfLabel;
        lowNumber = qianghuaPanel.Find("HERO_qianghuaLowNumber") as dfLabel;
        midNumber = qianghuaPanel.Find("HERO_qianghuaMidNumber") as dfLabel;
        highNumber = qianghuaPanel.Find("HERO_qianghuaHighNumber") as dfLabel;
        lowExp = qianghuaPanel.Find("HERO_qianghuaLowExp") as dfLabel;
        midExp = qianghuaPanel.Find("HERO_qianghuaMidExp") as dfLabel;
        highExp = qianghuaPanel.Find("HERO_qianghuaHighExp") as dfLabel;
        dfControl lowButtonControl = qianghuaPanel.Find("HERO_qianghuaLowButton");
        dfControl midButtonControl = qianghuaPanel.Find("HERO_qianghuaMidButton");
        dfControl highButtonControl = qianghuaPanel.Find("HERO_qianghuaHighButton");
        lowIcon = lowButtonControl.Find("Icon") as dfSprite;
        midIcon = midButtonControl.Find("Icon") as dfSprite;
        highIcon = highButtonControl.Find("Icon") as dfSprite;
        lowButton = lowButtonControl.Find("lowButton") as dfButton;
        midButton = midButtonControl.Find("midButton") as dfButton;
        highButton = highButtonControl.Find("highButton") as dfButton;
        category = MainPanel.Find("category") as dfSprite;
        quality = MainPanel.Find("quality") as dfSprite;
        rarity = MainPanel.Find("rarity") as dfLabel;
        for (int i = 0; i < 4; ++i)
        {
            infoBefore[i] = MainPanel.Find(statName[i] + "_now") as dfLabel;
            infoAfter[i] = MainPanel.Find(statName[i] + "_after") as dfLabel;
        }
        closeBtn = MainPanel.Find("HERO_qianghuaCloseButton");

        // The local level, exp, expMax and silver start from the stored cortege and role data.
        // Later steps change only these copies until Close sends the items.
        level = cortegeData.Level;
        initSilver = GameData.roleProperty.SilverCoin;
        silverOwned = initSilver;
        exp = cortegeData.CurExp;
        expMax = cortegeData.NextExp;
        lowExp.Text = StrDict.GetStr("exp") + "+" + UpgradeItemList.LOW;
        midExp.Text = StrDict.GetStr("exp") + "+" + UpgradeItemList.MID;
        highExp.Text = StrDict.GetStr("exp") + "+" + UpgradeItemList.HIGH;
        expAdd[0] = (int)UpgradeItemList.LOW;
        expAdd[1] = (int)UpgradeItemList.MID;
        expAdd[2] = (int)UpgradeItemList.HIGH;
        CommonUtil.SetIcon(portrait, (int)GlobalDefine.eIconType.ICON_CORTEGE, typeID, false);
        cortegeName = CommonUtil.GetObjectName((int)GlobalDefine.eIconType.ICON_CORTEGE, typeID);
        name.Text = cortegeName;
        name.SetQualityColor(cortegeConfig.quality);
        Vector3 rankStarCenter = rankStar.RelativePosition;
        Vector2 starSize = rankStar.Size;
        // The star strip is widened to AdvanceLevel times its prefab width.
        rankStar.Size = new Vector2(starSize.x * cortegeData.AdvanceLevel, starSize.y);
        category.SpriteName = "lineup_" + cortegeConfig.category.ToString();
        quality.SpriteName = categoryToSprite[cortegeConfig.quality-1];
        rarity.Text = StrDict.GetStr("rarity") + cortegeConfig.rarity.ToString();
        rarity.SetQualityColor(cortegeConfig.quality);

        // Per-level stat gains, used both for the previewed stats and for the +N labels and fly-up
        // hints.
        deltaList[0] = cortegeData.Config.deltaMaxHp;
        deltaList[1] = cortegeData.Config.deltaPhysicalAttack;
        deltaList[2] = cortegeData.Config.deltaPhysicalDefence;
        deltaList[3] = cortegeData.Config.deltaMagicDefence;
        for (int i = 0; i < 4; ++i)
        {
            infoAfter[i].Text = "+" + deltaList[i].ToString();
        }
        // In tutorial state 17 the item buttons get no press handlers and no tags, so holding them
        // does nothing here.
        if (Tutorial.GetInstance().GetStateIndex() != 17)
        {
            lowButton.MouseUp += ButtonUp;
            midButton.MouseUp += ButtonUp;
            highButton.MouseUp += ButtonUp;
            lowButton.MouseDown += ButtonDown;
            midButton.MouseDown += ButtonDown;
            highButton.MouseDown += ButtonDown;
            // Tags are the item index read by ButtonDown.
            lowButton.Tag = 0;
            midButton.Tag = 1;
            highButton.Tag = 2;
        }
        CommonUtil.SetIcon(lowIcon, (int)GlobalDefine.eIconType.ICON_ITEM, (int)ITEM_ID.UPGRADE_SMALL, false);
        CommonUtil.SetIcon(midIcon, (int)GlobalDefine.eIconType.ICON_ITEM, (int)ITEM_ID.UPGRADE_MIDDLE, false);
        CommonUtil.SetIcon(highIcon, (int)GlobalDefine.eIconType.ICON_ITEM, (int)ITEM_ID.UPGRADE_BIG, false);
        itemCount[0] = GameData.GetItemCountByType((int)ITEM_ID.UPGRADE_SMALL);
        itemCount[1] = GameData.GetItemCountByType((int)ITEM_ID.UPGRADE_MIDDLE);
        itemCount[2] = GameData.GetItemCountByType((int)ITEM_ID.UPGRADE_BIG);

        lowIcon.Find("Icon").Click += ShowInfo; 
        midIcon.Find("Icon").Click += ShowInfo; 
        highIcon.Find("Icon").Click += ShowInfo;         
        // Icon tags hold the item ID that ShowInfo passes on.
        lowIcon.Find("Icon").Tag = (int)ITEM_ID.UPGRADE_SMALL;
        midIcon.Find("Icon").Tag = (int)ITEM_ID.UPGRADE_MIDDLE;
        highIcon.Find("Icon").Tag = (int)ITEM_ID.UPGRADE_BIG;

        closeBtn.Click += Close;
        
        // Draws the initial state; after that, UpdateSilver repeats DataDisplayRefresh every half
        // second for the life of the panel.
        Refresh();
        DataDisplayRefresh();
        StartCoroutine(UpdateSilver());

		// During the CORTEGE_UPGRADE_1 tutorial step the low button is the highlighted control.
		// Its callback adds one low item directly, without the press coroutine.
		Tutorial.CallbackFunc[] callback = new Tutorial.CallbackFunc[1];
		callback[0] = delegate(int _attr)	//选择小加强
		{
			itemType = 0;
			AddItem();
		};
		Tutorial.GetInstance().ProcessTutorial((int)Tutorial.StepIndex.CORTEGE_UPGRADE_1, callback, new long[] { ID }, new dfControl[] { lowButton });		
    }
    /// <summary>
    /// Polls so that silver gained while the panel is open, such as through the buy-silver box, is
    /// reflected in the cost color and in enoughSilver.
    /// </summary>
    IEnumerator UpdateSilver()
    {
        while(true)
        {
            DataDisplayRefresh();
            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// Shows the silver needed for the current local level and that level against the player level,
    /// then recomputes silverOwned and the previewed stats.
    /// </summary>
    private void DataDisplayRefresh()
    {
        int nowSilverNeed = GetSilverNeed(level);
        silverCount.Text = nowSilverNeed.ToString();
        levelBefore.Text = level.ToString() + "/" + GameData.PlayerLevel.ToString();
        // Only the change in the real balance since the last sample is applied, so local
        // deductions made by LevelUP survive. With initSilver 5000 and silverOwned 3000, a real
        // balance of 7000 adds 2000, giving 5000, and initSilver becomes 7000.
        int deltaSilver = GameData.roleProperty.SilverCoin - initSilver;
        silverOwned = silverOwned + deltaSilver;
        initSilver = GameData.roleProperty.SilverCoin;
        // The cost turns red and enoughSilver turns false when the next level cannot be paid for.
        if (silverOwned < nowSilverNeed)
        {
            silverCount.Color = new Color32(255, 0, 0, 255);
            enoughSilver = false;
        }
        else
        {
            silverCount.Color = new Color32(230, 214, 201, 255);
            enoughSilver = true;
        }


        for (int i = 0; i < 4; ++i)
        {
            // The previewed stat is the stored stat plus its per-level gain times the levels
            // gained on this panel, e.g. 500 + 20 × 2 = 540.
            infoBefore[i].Text = (cortegeData.cortegeData[statList[i]].ToInt() + deltaList[i] * (level - cortegeData.Level)).ToString();
        }
    }
    
    





    /// <summary>
    /// Entry point. Below player level 3 it shows a hint and creates nothing; otherwise it loads
    /// the panel prefab under root and passes the cortege and the close callback to the new
    /// component, whose Start then runs.
    /// </summary>
    public static void CreateQianghua(dfControl root, long id, Callback cb)
    {
        Debug.Log(GameData.roleCortege.ID + "  " + GameData.PlayerLevel);
        if (GameData.PlayerLevel < 3)
        {
            string str = string.Format(StrDict.GetStr("activity_less_level"), 3);
            CommonUtil.DisplayHint(str);
            return;
        } 
        CortegeProperty cortegeData = GameData.cortegeList[id];
        CortegeConfig cortegeConfig = CortegeProperty.GetCortegeConfig(cortegeData.typeID);
        dfControl qianghuaPanel = root.AddPrefab("UIPanel/HeroUI/HERO_qianghuaRootPanel_fixed");
        QianghuaUIHandle qianghuaUIHandle = qianghuaPanel.gameObject.AddComponent<QianghuaUIHandle>();
        qianghuaUIHandle.ID = id;
        qianghuaUIHandle.callback = cb;
        qianghuaUIHandle.cortegeData = cortegeData;
        qianghuaUIHandle.cortegeConfig = cortegeConfig;
    }
    /// <summary>
    /// Runs the caller's callback, destroys the panel and notifies QuestUIHandle.
    /// </summary>
    private void close()
    {
        if (callback != null)
        {
            callback();
        }
        Destroy(this.gameObject);
		   
	    QuestUIHandle.PopComplete();
    }
    /// <summary>
    /// Click handler for the close button; it stops any held press before totalling the items used.
    /// </summary>
    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        StopCoroutine("Pressed");

        int deltaInt = 0;
        for(int i=0;i<3;++i)
        {
            deltaInt+=itemCost[i];
        }
        // Nothing was used, so the panel closes without contacting the server.
        if (deltaInt == 0)
        {
            close();
            return;
        }
        // The reply handler is registered before sending. The panel is hidden but kept alive until
        // ReceiveResult closes it.
        MsgHandler.RegistRequestFun(eMsgRequestType.REQUEST_CORTEGE_UPGRADE, ReceiveResult); 

        WaitUIHandle.Start(20, "wait_server_tip_default");
        qianghuaPanel.IsVisible = false;
        SendAddMessage();
    }
    /// <summary>
    /// Sends one request with how many items of each tier were used, then clears itemCost so the
    /// same counts are not sent again.
    /// </summary>
    private void SendAddMessage()
    {
        Dictionary<string, object> sendData = new Dictionary<string, object>();
        sendData["cortege_id"] = ID;
        sendData["low_item_count"] = itemCost[0];
        sendData["mid_item_count"] = itemCost[1];
        sendData["high_item_count"] = itemCost[2];
        Network.SendCommonMsg(eMsgEventID.MSG_CORTEGE_UPGRADE_REQ, sendData);
        for (int i = 0; i < 3; ++i)
        {
            itemCost[i] = 0;
        }
        WaitUIHandle.Start(20, "wait_server_tip_default");
    }
    /// <summary>
    /// Consumes one item of the selected tier into the local preview. The silver check happens in
    /// LevelUP, and only when the added experience completes a level.
    /// </summary>
    private void AddItem()
    {
        if (!qianghuaAvailable)
        {
            return;
        }
        if (itemCount[itemType] <= 0)
        {
            CommonUtil.DisplayHint("not_enough_cortege_upgrade_item");
            StopCoroutine("Pressed");
            return;
        }
        // Compares the locally raised level, so the cap stops a press partway through once
        // previewed levels reach the player level.
        if (level == GameData.PlayerLevel)
        {
            CommonUtil.DisplayHint("no_more_than_hero_level");
            StopCoroutine("Pressed");
            return;
        }

        itemCost[itemType] = itemCost[itemType] + 1;
        itemCount[itemType] = itemCount[itemType] - 1;
        exp = exp + expAdd[itemType];

        // A single large item can cross several levels, so LevelUP loops rather than raising just
        // one level.
        if (exp >= expMax)
        {
            LevelUP(itemType);
        }
        else
        {
            Refresh();
        }
    }
    /// <summary>
    /// Repeat driver for a held button. It is started by name so that StopCoroutine("Pressed") can
    /// end it from any handler. Each frame adds a fixed 1/30 to pressRemain and fires one AddItem
    /// per full pressInterval; at the initial 0.2 that is one item every 6 frames.
    /// </summary>
    private IEnumerator Pressed()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            ++pressTime;
            pressRemain += 1.0f/30;
            // On the 13th frame the rate switches to spread expToMaxLevel over about 5 seconds of
            // accumulated time, never slower than 0.05. The quotient is integer division:
            // expToMaxLevel 4000 with expAdd 20 gives 5 / 200 = 0.025, while 1000 with 100 gives
            // 0.5, which is cut to 0.05. A quotient of 0 gives infinity, which the cap also turns
            // into 0.05.
            if (pressTime == 13)
            {
                pressInterval = 5.0f / (expToMaxLevel / expAdd[itemType]);
                if (pressInterval > 0.05f)
                {
                    pressInterval = 0.05f;
                }
                Debug.Log("pressInterval  " + pressInterval);
                // The time accumulated so far is discarded, so the new rate starts from one
                // frame's worth.
                pressRemain = 1.0f/30;
            }
            // Several items can fire in one frame when the interval is below 1/30; the remainder
            // carries over to the next frame.
            int delta=(int)Mathf.FloorToInt(pressRemain/pressInterval);
            pressRemain -=delta*pressInterval;
            for(int i=0;i<delta;++i)
            {
                AddItem();
            }
        }
    }
    /// <summary>
    /// Resets the pacing state so each press starts at the slow rate.
    /// </summary>
    private void startPress()
    {
        pressTime = 0;
        pressInterval = 0.2f;
        pressRemain = 0;
        //触发单击累加经验(连击的第一下)
        StartCoroutine("Pressed");
        AddItem();
    }
    /// <summary>
    /// Starts a held press on the tapped tier after checking availability, stock, silver for the
    /// next level, and the stored cortege level against the player level.
    /// </summary>
    public void ButtonDown(dfControl control, dfMouseEventArgs mouseEvent)
    {
        
        if (!qianghuaAvailable)
        {
            return;
        }
        int type = (int)control.Tag;
        if (itemCount[type] <= 0)        //多余判断
        {
            CommonUtil.DisplayHint("not_enough_cortege_upgrade_item");
            StopCoroutine("Pressed");
            return;
        }  
        // Without enough silver for the current level, the buy-silver dialog opens and no press
        // starts.
        if (!enoughSilver)
        {
            MessageBoxUIHandle.ClickOK =BuySilverUIHandle.CreateOK;
            MessageBoxUIHandle.ShowMessageBox( "go_to_buy_sliver","tip_title", "", "", 2);
            return;
        }
        if (cortegeData.Level == GameData.PlayerLevel)
        {
            CommonUtil.DisplayHint("no_more_than_hero_level");
            StopCoroutine("Pressed");
            return;
        }
        // Pacing target: expMax plus need_exp of each level from level + 1 up to but not including
        // GameData.roleCortege.Level. With level 5 and that level at 8, it adds need_exp for
        // levels 6 and 7.
        expToMaxLevel = expMax;
        for (int nextLevel = level + 1; nextLevel < GameData.roleCortege.Level; ++nextLevel)
        {
            expToMaxLevel += GetExpNeed(nextLevel);
        }
        itemType = type;
        startPress();

    }
    /// <summary>
    /// Releasing any item button ends the repeat.
    /// </summary>
    public void ButtonUp(dfControl control, dfMouseEventArgs mouseEvent)
    {
        StopCoroutine("Pressed");
    }
    
    public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.ShowInfo((int)GlobalDefine.eIconType.ICON_ITEM, (int)control.Tag);
    }
    /// <summary>
    /// Server reply for the upgrade request; it unregisters first so this handler runs once per
    /// request.
    /// </summary>
    public void ReceiveResult(Dictionary<string, object> msg)
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.REQUEST_CORTEGE_UPGRADE, ReceiveResult);
        WaitUIHandle.Stop();

        close();
    }
    /// <summary>
    /// Applies completed levels to copies first, so a shortfall leaves level, exp and silver as
    /// they were. Each pass pays GetSilverNeed for the level being left, then loads the new level's
    /// need_exp. For example, exp 250, expMax 100 and need_exp 120 for the next level give one
    /// level with 150 left, then a second with 30 left, if silver covers both and the cap is not
    /// reached.
    /// </summary>
    private void LevelUP(int type)
    {
        int viewExp = exp;
        int viewSilver = silverOwned;
        int viewLevel = level;
        int viewExpMax = expMax;
        bool isFinished = true;
        while (viewExp >= viewExpMax)
        {
            viewExp -= viewExpMax;
            viewSilver -= GetSilverNeed(viewLevel);
            // Silver runs out partway, so the whole batch is abandoned and only the last item is
            // returned.
            if (viewSilver < 0)
            {
                isFinished = false;
                break;
            }
            viewLevel = viewLevel + 1;
            viewExpMax = GetExpNeed(viewLevel);
            // Reaching the player level ends both the loop and the press. This can leave exp at or
            // above the new expMax, which Refresh shows as a full bar.
            if (viewLevel == GameData.PlayerLevel)
            {
                StopCoroutine("Pressed");
                CommonUtil.DisplayHint("no_more_than_hero_level");
                break;
            }
        }  
        // The rollback undoes only the single AddItem that triggered this call; levels completed
        // by earlier items are already committed.
        if(!isFinished)
        {
            //只允许消耗充足的道具
            itemCost[type] = itemCost[type] - 1;
            itemCount[type] = itemCount[type] + 1;
            exp = exp - expAdd[type];
            StopCoroutine("Pressed");
            MessageBoxUIHandle.ClickOK =BuySilverUIHandle.CreateOK;
            MessageBoxUIHandle.ShowMessageBox( "go_to_buy_sliver","tip_title", "", "", 2);
            return;
        }
        // lvlDif counts the levels gained by this one item, before the simulated values are
        // committed.
        int lvlDif = viewLevel - level;
        level = viewLevel;
        silverOwned = viewSilver;
        exp = viewExp;
        expMax = viewExpMax;
        Refresh(); 
        DataDisplayRefresh();       //检查银两
        qianghuaAvailable = true;
        if (lvlDif > 0)
        {
            GameObject effect;
            // The level-up number is drawn as sprite frames. Below 10, a single digit uses lvlDif
            // as its frame; otherwise the tens go to num_1 and the units to num_2, so 12 gives
            // frames 1 and 2.
            if (lvlDif < 10)
            {
                    UnityEngine.Object resource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_LVUP_1digit");
                    effect = UnityEngine.Object.Instantiate(resource) as GameObject;
                    resource = null;
                    effect.transform.parent = qianghuaPanel.gameObject.transform;
                    effect.transform.localPosition = new Vector3(0, 0, 0);
                    NcSpriteAnimation ex=effect.transform.Find("num_1").GetComponent<NcSpriteAnimation>();
                    ex.m_nStartFrame = lvlDif;
                               
            }
            else
            {
                    UnityEngine.Object resource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_LVUP_2digit");
                    effect = UnityEngine.Object.Instantiate(resource) as GameObject;
                    resource = null;
                    effect.transform.parent = qianghuaPanel.gameObject.transform;
                    effect.transform.localPosition = new Vector3(0, 0, 0);
                    
                    NcSpriteAnimation ex=effect.transform.Find("num_1").GetComponent<NcSpriteAnimation>();
                    ex.m_nStartFrame = lvlDif/10;
                    NcSpriteAnimation ex2=effect.transform.Find("num_2").GetComponent<NcSpriteAnimation>();
                    ex2.m_nStartFrame = lvlDif%10;
            }

            StartCoroutine(UpgradeHint(lvlDif));
            StartCoroutine(BoostEffect());
        }
		// Tutorial step CORTEGE_UPGRADE_2 highlights the close button. Its callback calls close
		// directly, without the item request that Close would send.
		Tutorial.CallbackFunc[] callback = new Tutorial.CallbackFunc[1];
		callback[0] = delegate(int _attr)	//关闭
		{
			close();
		};
		Tutorial.GetInstance().ProcessTutorial((int)Tutorial.StepIndex.CORTEGE_UPGRADE_2, callback, null, new dfControl[] { closeBtn });				
    }
    /// <summary>
    /// Every 0.5 seconds adds one fly-up line per stat, four in all. Each reads the stat name, then
    /// + and deltaList times lvlDif, so a gain of 20 over 3 levels shows + 60. It stops early once
    /// the panel has been destroyed.
    /// </summary>
    IEnumerator UpgradeHint(int lvlDif)
    {
        int hintCount = 0;
        while(true)
        {
            yield return new WaitForSeconds(0.5f);
            if(qianghuaPanel==null)
            {
                break;
            }
            dfControl hintLine = qianghuaPanel.AddPrefab("UIPanel/MingjiangUI/attr_hintfly");
            hintLine.RelativePosition = new Vector3(390, 440, 0);
            (hintLine as dfLabel).Text = StrDict.GetStr("cortege_property_" + statList[hintCount]) + " + " + (deltaList[hintCount] * lvlDif);
            hintLine.GetComponent<dfTweenFloat>().StartDelay = 1.0f;
            hintCount++;
            if (hintCount >= 4)
                break;
        }
    }
    /// <summary>
    /// Adds the boost effect under the panel 0.3 seconds after the level-up number appears.
    /// </summary>
    IEnumerator BoostEffect()
    {
        yield return new WaitForSeconds(0.3f);
        UnityEngine.Object resource2 = ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_Boost_5");
        GameObject effect = UnityEngine.Object.Instantiate(resource2) as GameObject;
        resource2=null;
        effect.transform.parent = qianghuaPanel.gameObject.transform;
        effect.transform.localPosition = new Vector3(0, 0, 0);
    }
}
