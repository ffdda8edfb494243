/*
 * Drives a two-sided battle selection screen: the left side (tag 1) uses the Wu counters and
 * config entry "1", and the right side (tag 2) uses the Wen counters and entry "2".
 * CreateShachangdianbing builds the view and calls Init, which caches controls, wires click
 * handlers, registers server replies and runs UpdateUI to grey out sides not open today. Picking a
 * side opens a detail panel that shows a difficulty and its prizes. Buying extra tries and
 * starting a fight both go to the server, and the fight reply installs sendFightResult as the
 * fight's end callback. Static selectType carries the chosen side into the static finish handler.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class Shachangdianbing : MonoBehaviour
{
    /// <summary>
    /// Four prize slots in the detail panel; updateDetail rewrites each slot's Tag to the index of
    /// the prize_list entry it shows.
    /// </summary>
    private dfSprite[] prize = new dfSprite[4];
    /// <summary>
    /// Difficulty checkboxes; their Tags are 1 to 3 and become the difficulty value in CheckBox.
    /// </summary>
    private dfCheckbox[] checkBox = new dfCheckbox[3];
    private HeroModel heroLeft;
    private HeroModel heroRight;
    private dfLabel leftLabel1;
    private dfLabel leftLabel2;
    private dfLabel leftLabel3;
    private dfLabel leftTitleLabel;
    private dfControl leftTitle;
    private dfControl leftFrame;
    private dfControl leftFrameInner;
    private dfControl wuBK;
    private dfLabel rightLabel1;
    private dfLabel rightLabel2;
    private dfLabel rightLabel3;
    private dfControl rightTitle;
    private dfLabel rightTitleLabel;
    private dfControl rightFrame;
    private dfControl rightFrameInner;
    private dfControl wenBK;
    private dfControl detailPanel;
    private dfLabel title;
    private dfLabel leftTips;
    private dfLabel levelLimit;
    private dfLabel leftTimes;
    private dfControl sureBtn;
    private dfControl leftCountPanel;
    private dfControl rightCountPanel;
    private dfLabel leftTimeCount;
    private dfLabel rightTimeCount;
    private dfControl leftAddButton;
    private dfControl rightAddButton;
    private dfControl closeDetail;
    private dfControl leftGoin;
    private dfControl rightGoin;
    private dfControl close;

    /// <summary>
    /// Static so that the static ReceiveFightFinish can read which side (1 left, 2 right) was
    /// chosen.
    /// </summary>
    private static int selectType;

    /// <summary>
    /// Current difficulty, 1 to 3, used as a 1-based index into min_level and into the prize
    /// config.
    /// </summary>
    private int difficulty;

    /// <summary>
    /// True while the detail panel is open; it makes updateDetail choose a default difficulty only
    /// on the first open and not on later refreshes.
    /// </summary>
    private bool detailFlag;

    /// <summary>
    /// UpdateUI clears this when the left side is closed today, and updateDetail then refuses tag
    /// 1; wenOpen plays the same role for tag 2.
    /// </summary>
    private bool wuOpen = true;

    private bool wenOpen = true;

    /// <summary>
    /// Per-side difficulty shared across instances; Init loads these from PlayerPrefs and OnDestroy
    /// writes them back.
    /// </summary>
    private static int wenDifficulty = 1;

    private static int wuDifficulty = 1;

    JObject config;

    JArray prizeConfig;

    JArray prizeList;

    bool inFightScene;

    /// <summary>
    /// Number of extra tries the VIP level allows buying; BuyChallengeTime compares it with the
    /// count already bought.
    /// </summary>
    int vipBuyCount;

    /// <summary>
    /// Gold prices indexed by how many tries have already been bought.
    /// </summary>
    JArray buyGold;

    int goldCost;

    /// <summary>
    /// Side (1 or 2) whose tries are being bought, kept from BuyChallengeTime until the confirm
    /// callback Buy sends it.
    /// </summary>
    int buyType;

    private void UpdateUI()
    {
        // Open days are matched as string keys of the open_day object, and the week value is
        // reduced modulo 7 first, so a value of 7 is looked up as key "0" and 3 as "3".
        long currWeek = TimeUtil.GetCurrentWeek(true) % 7;

        // The local named wenOpen holds config entry "1", which governs the left side and the
        // wuOpen field, while the local wuOpen holds entry "2" for the right side. These locals
        // hide the fields of the same names, hence the this. prefix below.
        JObject wenOpen = config[1.ToString()]["open_day"] as JObject;
        JObject wuOpen = config[2.ToString()]["open_day"] as JObject;

        leftLabel1.Text = StrDict.GetStr("SHACHANGDIANBING_TIMEDESC_1");
        leftLabel3.Text = StrDict.GetStr("SHACHANGDIANBING_PRIZEDESC_1");
        rightLabel1.Text = StrDict.GetStr("SHACHANGDIANBING_TIMEDESC_2");
        rightLabel3.Text = StrDict.GetStr("SHACHANGDIANBING_PRIZEDESC_2");

        bool contain = false;
        // Only the keys are compared; the values under open_day are not read.
        foreach (KeyValuePair<string, JToken> openDay in wenOpen)
        {
            if (openDay.Key.Equals(currWeek.ToString()))
            {
                contain = true;
                break;
            }
        }

        // A closed side has its title and texts greyed, its background dimmed, its try counter
        // hidden and its hero model frozen and drawn with a grey shader.
        if (!contain)
        {
            Color32 textColor = new Color32(78, 78, 78, 255);

            //开放时间为灰色
            leftTitle.IsGray = true;
            leftTitleLabel.Color = new Color32(143, 143, 143, 255);
            leftLabel1.Color = textColor;
            leftLabel2.Color = textColor;
            leftLabel3.Color = textColor;

            //背景变灰
            wuBK.Color = new Color32(120, 120, 120, 255);
            leftFrame.Opacity = 0.6f;
            leftFrameInner.Opacity = 0.8f;

            //隐藏进入计时器
            leftCountPanel.IsVisible = false;

            heroLeft.FreezeAnimator();
            heroLeft.GaryShader();

            this.wuOpen = false;
        }
        else
        {
            //设置次数显示
            leftTimeCount.Text = StrDict.GetStr("left_times") + GameData.roleProperty.ShachangdianbingWuCanCount.ToString() + "/2";
        }

        contain = false;
        foreach (KeyValuePair<string, JToken> openDay in wuOpen)
        {
            if (openDay.Key.Equals(currWeek.ToString()))
            {
                contain = true;
                break;
            }
        }

        if (!contain)
        {
            Color32 textColor = new Color32(78, 78, 78, 255);

            //开放时间为灰色
            rightTitle.IsGray = true;
            rightTitleLabel.Color = new Color32(143, 143, 143, 255);
            rightLabel1.Color = textColor;
            rightLabel2.Color = textColor;
            rightLabel3.Color = textColor;

            //背景变灰
            wenBK.Color = new Color32(120, 120, 120, 255);
            rightFrame.Opacity = 0.6f;
            rightFrameInner.Opacity = 0.8f;

            //隐藏进入计时器
            rightCountPanel.IsVisible = false;

            heroRight.FreezeAnimator();
            heroRight.GaryShader();

            this.wenOpen = false;
        }
        else
        {
            //设置次数显示
            rightTimeCount.Text = StrDict.GetStr("left_times") + GameData.roleProperty.ShachangdianbingWenCanCount.ToString() + "/2";
        }
    }


    /// <summary>
    /// fromFightScene records whether the screen was opened from the fight scene, which decides how Close
    /// leaves.
    /// </summary>
    private void Init(bool fromFightScene)
    {
        inFightScene = fromFightScene;

        //贴图
        (this.gameObject.transform.Find("DianBing/WenBk").GetComponent<dfControl>() as dfTextureSprite).Texture = ResourceManager.Instance.LoadResource("Bkg/Texture/bk1") as Texture;
        (this.gameObject.transform.Find("DianBing/WuBk").GetComponent<dfControl>() as dfTextureSprite).Texture = ResourceManager.Instance.LoadResource("Bkg/Texture/bk2") as Texture;

        //VIP次数
        vipBuyCount = GameData.GetVipCount(GameData.roleProperty.VipLevel, VipProperty.SHACHANGDIANBING_COUNT);
        //购买需要的金币
        buyGold = JSONConfigManager.GetArrayConfigData("shachangdianbing_gold_buy_fight_count");

        //读取保存难度
        long playerId = GameData.roleProperty.ID;
        // PlayerPrefs.GetInt returns 0 for a missing key, and 0 counts as no saved choice, which
        // leaves the static value (initially 1) in place. Keys are the player ID followed by a
        // name, so each player keeps separate choices.
        int sId = PlayerPrefs.GetInt(playerId + "WenSelectedDifficulty");
        if (sId != 0)
        {
            wenDifficulty = sId;
        }
        sId = PlayerPrefs.GetInt(playerId + "WuSelectedDifficulty");
        if (sId != 0)
        {
            wuDifficulty = sId;
        }

        //界面控件
        leftLabel1 = this.gameObject.transform.Find("DianBing/LeftPanel/LeftBot/LeftLabel1").GetComponent<dfControl>()as dfLabel;
        leftLabel2 = this.gameObject.transform.Find("DianBing/LeftPanel/LeftBot/LeftLabel2").GetComponent<dfControl>()as dfLabel;
        leftLabel3 = this.gameObject.transform.Find("DianBing/LeftPanel/LeftBot/LeftLabel3").GetComponent<dfControl>()as dfLabel;
        rightLabel1 = this.gameObject.transform.Find("DianBing/RightPanel/RightBot/RightLabel1").GetComponent<dfControl>()as dfLabel;
        rightLabel2 = this.gameObject.transform.Find("DianBing/RightPanel/RightBot/RightLabel2").GetComponent<dfControl>()as dfLabel;
        rightLabel3 = this.gameObject.transform.Find("DianBing/RightPanel/RightBot/RightLabel3").GetComponent<dfControl>()as dfLabel;

        leftTitle = this.gameObject.transform.Find("DianBing/LeftPanel/LeftBot/LeftTitle").GetComponent<dfControl>();
        leftTitleLabel = this.gameObject.transform.Find("DianBing/LeftPanel/LeftBot/LeftTitle/Label").GetComponent<dfLabel>();

        leftFrame = this.gameObject.transform.Find("DianBing/LeftPanel/LeftBot/LeftFrame").GetComponent<dfControl>();
        leftFrameInner = this.gameObject.transform.Find("DianBing/LeftPanel/LeftBot/LeftFrameInner").GetComponent<dfControl>();

        wuBK = this.gameObject.transform.Find("DianBing/WuBk").GetComponent<dfControl>();

        rightTitle = this.gameObject.transform.Find("DianBing/RightPanel/RightBot/RightTitle").GetComponent<dfControl>();
        rightTitleLabel = this.gameObject.transform.Find("DianBing/RightPanel/RightBot/RightTitle/Label").GetComponent<dfLabel>();

        rightFrame = this.gameObject.transform.Find("DianBing/RightPanel/RightBot/RightFrame").GetComponent<dfControl>();
        rightFrameInner = this.gameObject.transform.Find("DianBing/RightPanel/RightBot/RightFrameInner").GetComponent<dfControl>();

        wenBK = this.gameObject.transform.Find("DianBing/WenBk").GetComponent<dfControl>();

        detailPanel = this.gameObject.transform.Find("DianBingDetail").GetComponent<dfControl>();
        title = this.gameObject.transform.Find("DianBingDetail/Title/TitleText").GetComponent<dfControl>()as dfLabel;
        leftTips = this.gameObject.transform.Find("DianBingDetail/LeftTips").GetComponent<dfControl>()as dfLabel;
        leftTimes = this.gameObject.transform.Find("DianBingDetail/LeftTimes").GetComponent<dfControl>()as dfLabel;
        levelLimit = this.gameObject.transform.Find("DianBingDetail/LevelLimit").GetComponent<dfControl>()as dfLabel;

        leftCountPanel = this.gameObject.transform.Find("DianBing/LeftPanel/LeftTimePanel").GetComponent<dfControl>();
        rightCountPanel = this.gameObject.transform.Find("DianBing/RightPanel/RightTimePanel").GetComponent<dfControl>();

        leftTimeCount = this.gameObject.transform.Find("DianBing/LeftPanel/LeftTimePanel/LeftTimeCount").GetComponent<dfControl>()as dfLabel;
        rightTimeCount = this.gameObject.transform.Find("DianBing/RightPanel/RightTimePanel/RightTimeCount").GetComponent<dfControl>()as dfLabel;

        leftAddButton = this.gameObject.transform.Find("DianBing/LeftPanel/LeftTimePanel/LeftAddTime").GetComponent<dfControl>();
        rightAddButton = this.gameObject.transform.Find("DianBing/RightPanel/RightTimePanel/RightAddTime").GetComponent<dfControl>();
        // Tags 1 and 2 on the add and enter buttons tell the shared handlers which side was
        // clicked.
        leftAddButton.Tag = 1;
        rightAddButton.Tag = 2;
        leftAddButton.Click += BuyChallengeTime;
        rightAddButton.Click += BuyChallengeTime;

        sureBtn = this.gameObject.transform.Find("DianBingDetail/SureBtn").GetComponent<dfControl>();
        sureBtn.Click += Fight;

        closeDetail = this.gameObject.transform.Find("DianBingDetail/CloseBtn").GetComponent<dfControl>();
        closeDetail.Click += CloseDetail;

        leftGoin = this.gameObject.transform.Find("DianBing/LeftPanel/Goin").GetComponent<dfControl>();
        leftGoin.Tag = 1;
        leftGoin.Click += UpdateDetailUI;

        rightGoin = this.gameObject.transform.Find("DianBing/RightPanel/Goin").GetComponent<dfControl>();
        rightGoin.Tag = 2;
        rightGoin.Click += UpdateDetailUI;

        for (int i = 0; i < 4; ++i)
        {
            // Prize slot Tags start as 0 to 3; updateDetail replaces them with prize_list indices.
            dfControl temp = this.gameObject.transform.Find("DianBingDetail/Price" + (i + 1).ToString()).GetComponent<dfControl>();
            temp.Tag = i;
            temp.Click += ShowGoodsDetail;

            prize[i] = temp as dfSprite;
        }

        for (int i = 0; i < 3; ++i)
        {
            dfCheckbox temp = this.gameObject.transform.Find("DianBingDetail/Checkbox" + (i + 1).ToString()).GetComponent<dfControl>()as dfCheckbox;
            // Checkbox Tags 1 to 3 are the difficulty each box selects.
            temp.Tag = 1 + i;
            temp.CheckChanged += CheckBox;

            checkBox[i] = temp;
        }

        //关闭按钮
        close = transform.Find("DianBing/CloseBtn").GetComponent<dfControl>();
        close.Click += Close;

        config = JSONConfigManager.GetConfigData("shachangdianbing_config");

        prizeConfig = JSONConfigManager.GetArrayConfigData("shachangdianbing_prize");

        //创建英雄
        heroLeft = HeroModel.CreateByTypeID(110011003);
        heroLeft.transform.parent = this.gameObject.transform;
        heroLeft.SetLayer("GUI");
        heroLeft.SetLocalPosition(new Vector3(-1.12f, -0.81f, 2));
        heroLeft.SetLocalScale(new Vector3(1, 1, 1));
        heroLeft.SetLocalRotation(new Vector3(0, 146, 0));
        wuBK.RelativePosition = new Vector2(-443f, -241f);
        wuBK.gameObject.SetLocalPosition(wuBK.gameObject.GetLocalPosition() + new Vector3(0, 0, 3.5f));
        wuBK.gameObject.SetLocalScale(new Vector3(1.8f, 1.8f, 1.8f));

        heroRight = HeroModel.CreateByTypeID(110014031);
        heroRight.transform.parent = this.gameObject.transform;
        heroRight.SetLayer("GUI");
        heroRight.SetLocalPosition(new Vector3(1.1f, -0.81f, 2));
        heroRight.SetLocalScale(new Vector3(1, 1, 1));
        heroRight.SetLocalRotation(new Vector3(0, 180, 0));
        wenBK.RelativePosition = new Vector2(562f, -234f);
        wenBK.gameObject.SetLocalPosition(wenBK.gameObject.GetLocalPosition() + new Vector3(0, 0, 3.5f));
        wenBK.gameObject.SetLocalScale(new Vector3(1.8f, 1.8f, 1.8f));

        // ServiceData[1] maps VIP level strings to settings; the value under key "14" replaces the
        // purchasable try count read earlier.
        Dictionary<string, object> vipConfigs = GameData.ServiceData[1] as Dictionary<string, object>;
        Dictionary<string, object> vips = vipConfigs[GameData.roleProperty.VipLevel.ToString()] as Dictionary<string, object>;
        vipBuyCount = Convert.ToInt32(vips[14.ToString()]);

        // OnDestroy removes the fight and buy handlers; the finish handler is static and removes
        // itself when it runs.
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequest_SHACHANGFIGHT, ReceiveFightRequest);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequest_SHACHANGFINISH, ReceiveFightFinish);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequest_SHACHANGBUYFIGHT, ReceiveBuyFightCount);

        // UpdateUI needs config and every control cached above, so it runs last.
        UpdateUI();
        StartCoroutine(delayAdjustModel());
    }

    /// <summary>
    /// After the frame ends, shows both heroes again. Where an animator is disabled, it is enabled
    /// and then frozen, so a model UpdateUI froze stays frozen.
    /// </summary>
    IEnumerator delayAdjustModel()
    {
        yield return new WaitForEndOfFrame();

        heroLeft.gameObject.SetActive(true);
        if (!heroLeft.CurrentAnimator.enabled)
        {
            heroLeft.CurrentAnimator.enabled = true;
            heroLeft.FreezeAnimator();
        }

        heroRight.gameObject.SetActive(true);
        if (!heroRight.CurrentAnimator.enabled)
        {
            heroRight.CurrentAnimator.enabled = true;
            heroRight.FreezeAnimator();
        }
    }

    /// <summary>
    /// Opens or refreshes the detail panel for a side; the enter buttons call it, and CheckBox
    /// calls it again when the difficulty changes.
    /// </summary>
    private void updateDetail(int tag)
    {
        //未开放无法进入
        if (tag == 1 && !wuOpen)
        {
            CommonUtil.DisplayHint("activity_tip10");
            return;
        }

        if (tag == 2 && !wenOpen)
        {
            CommonUtil.DisplayHint("activity_tip10");
            return;
        }

        // Stored statically so that Fight, sendFightResult and ReceiveFightFinish later use this
        // side.
        selectType = tag;

        heroLeft.gameObject.SetActive(false);
        heroRight.gameObject.SetActive(false);

        // On the first open, picks the highest difficulty whose min_level is at most the player
        // level, scanning in order and stopping at the first level that is too high. Example:
        // min_level [10, 30, 50] with player level 35 gives 2.
        if (!detailFlag)
        {
            detailFlag = true;
            for (int i = 1; i <= 3; ++i)
            {
                if (Convert.ToInt32(config[selectType.ToString()]["min_level"][(i - 1)]) <= GameData.PlayerLevel)
                {
                    difficulty = i;
                }
                else
                {
                    break;
                }
            }

            // detailFlag is already set, so if checking a box raises CheckChanged and CheckBox
            // re-enters this method, the default-pick block is skipped and the chosen difficulty
            // stays.
            checkBox[0].IsChecked = false;
            checkBox[1].IsChecked = false;
            checkBox[2].IsChecked = false;

            checkBox[difficulty - 1].IsChecked = true;
        }

        // Saves the difficulty shown for this side into the static that OnDestroy persists.
        if (tag == 2)
        {
            wenDifficulty = difficulty;
        }
        else
        {
            wuDifficulty = difficulty;
        }

        int times = 0;

        if (tag == 1)
        {
            title.Text = "shaowubingchang";
            leftTips.Text = "SHACHANGDIANBING_DESC_1";
            times = GameData.roleProperty.ShachangdianbingWuCanCount;
        }
        else if (tag == 2)
        {
            title.Text = "wendebingchang";
            leftTips.Text = "SHACHANGDIANBING_DESC_2";
            times = GameData.roleProperty.ShachangdianbingWenCanCount;
        }

        int minLevel =Convert.ToInt32(config[selectType.ToString()]["min_level"][(difficulty - 1)]);

        levelLimit.Text = minLevel.ToString();
        leftTimes.Text = times.ToString();

        // The button is only greyed here; Fight checks the level again on its own.
        if (minLevel > GameData.PlayerLevel)
        {
            sureBtn.IsGray = true;
        }
        else
        {
            sureBtn.IsGray = false;
        }

        // prizeConfig is indexed by side and then difficulty, both 1-based here, so side 2 at
        // difficulty 3 reads prizeConfig[1][2].
        prizeList = prizeConfig[selectType - 1][difficulty - 1]["prize_list"] as JArray;

        // Shows at most four prizes with distinct attach_type and keeps the first entry of each.
        // Example: attach types [5, 5, 7] put entry 0 in slot 0 and entry 2 in slot 1, and slots 2
        // and 3 are hidden.
        Dictionary<int, int> filter = new Dictionary<int, int>();
        int count = 0;

        for (int i = 0; i < prizeList.Count; ++i)
        {
            if (filter.ContainsKey(Convert.ToInt32(prizeList[i]["attach_type"])))
            {
                continue;
            }

            filter[Convert.ToInt32(prizeList[i]["attach_type"])] = 1;

            prize[count].IsVisible = true;
            // The slot keeps the original list index, which ShowGoodsDetail uses to look up the
            // entry.
            prize[count].Tag = i;

            CommonUtil.SetIcon(
                prize[count],
                Convert.ToInt32(prizeList[i]["object_type"]),
                Convert.ToInt32(prizeList[i]["attach_type"]),
                false);

            count++;

            if (count >= 4)
            {
                break;
            }
        }

        if (count < 4)
        {
            for (; count < 4; ++count)
            {
                prize[count].IsVisible = false;
            }
        }

        detailPanel.IsVisible = true;
    }

    public void UpdateDetailUI(dfControl control, dfMouseEventArgs mouseEvent)
    {
        int tag = (Int32)control.Tag;
       
        updateDetail(tag);
    }

    /// <summary>
    /// Uses the slot's Tag as an index into the prizeList last set by updateDetail.
    /// </summary>
    public void ShowGoodsDetail(dfControl control, dfMouseEventArgs mouseEvent)
    {
        int tag = (Int32)control.Tag;
        CommonUtil.ShowInfo((Int32)prizeList[tag]["object_type"], (Int32)prizeList[tag]["attach_type"]);
    }

    /// <summary>
    /// Buying is offered only when the side has no tries left and the VIP allowance is not used up;
    /// in that case a gold cost prompt appears and Buy runs on confirmation.
    /// </summary>
    public void BuyChallengeTime(dfControl control, dfMouseEventArgs mouseEvent)
    {
        int tag = (Int32)control.Tag;
        int left = 0;

        //剩余次数大于0,无需购买
        if (tag == 1)
        {
            left = GameData.roleProperty.ShachangdianbingWuCanCount;
        }
        else
        {
            left = GameData.roleProperty.ShachangdianbingWenCanCount;
        }
        if (left > 0)
        {
            CommonUtil.DisplayHint("shachang_not_yet_buy");
            return;
        }

        //判断购买次数
        int bCount = 0;
        if (tag == 1)
        {
            bCount = GameData.roleProperty.ShachangdianbingWuBuyCount;
        }
        else
        {
            bCount = GameData.roleProperty.ShachangdianbingWenBuyCount;
        }

        if (vipBuyCount - bCount <= 0)
        {
            CommonUtil.DisplayHint("shachang_buy_count_exceeded");
            return;
        }

        //弹出金币确认
        goldCost = Convert.ToInt32(buyGold[bCount]);

        buyType = tag;
        MessageBoxUIHandle.ShowCostTip("shachang_buy_tip", "tip_title", goldCost, string.Empty, string.Empty);
        // Buy runs later and reads the buyType and goldCost stored here.
        MessageBoxUIHandle.ClickOK = Buy;

        StartCoroutine(messageboxRelocal());
    }

    //确认框位置调整
    private IEnumerator messageboxRelocal()
    {
        yield return new WaitForSeconds(0.02f);

        Transform messagebox = this.gameObject.transform.Find("MessageBox(Clone)");
        messagebox.localPosition = new Vector3(0f, 0f, -1.25f);
        messagebox.localScale = new Vector3(0.7f, 0.7f, 0.7f);
    }

    //购买请求
    public void Buy()
    {
        // Without enough gold, a recharge prompt is shown and no request is sent.
        if (goldCost > GameData.roleProperty.GoldCoin)
        {
            MessageBoxUIHandle.ShowChargeTip("goto_charge_tip", "less_gold_tip_title");
            return;
        }

        UnityEngine.Debug.Log("buy");

        Dictionary<string, System.Object> msg = new Dictionary<string, System.Object>();
        msg["type"] = buyType;

        Network.SendCommonMsg(eMsgEventID.eMsg_CMShachangBuyFight, msg);

        // ReceiveBuyFightCount stops this wait overlay and refreshes the counters through
        // UpdateUI.
        WaitUIHandle.Start(20, "wait_server_tip_default");
    }

    /// <summary>
    /// Only a box becoming checked acts, and an unchecking event is ignored. The box's Tag becomes
    /// the difficulty and the panel is redrawn for the current side.
    /// </summary>
    public void CheckBox(dfControl control, bool value)
    {
        if (value)
        {
            difficulty = (Int32)control.Tag;

            updateDetail(selectType);
        }
    }

    public void Fight(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Repeats the level and try checks because the button is only greyed, not disabled.
        int minLevel = Convert.ToInt32(config[selectType.ToString()]["min_level"][(difficulty - 1)]);

        //等级不够
        if (minLevel > GameData.PlayerLevel)
        {
            CommonUtil.DisplayHint("activity_tip9");
            return;
        }

        int left = 0;
        //剩余次数小于0,还需购买
        if (selectType == 1)
        {
            left = GameData.roleProperty.ShachangdianbingWuCanCount;
        }
        else
        {
            left = GameData.roleProperty.ShachangdianbingWenCanCount;
        }
        if (left <= 0)
        {
            CommonUtil.DisplayHint("no_fight_count");
            return;
        }

        Dictionary<string, System.Object> msg = new Dictionary<string, System.Object>();

        msg["type"] = selectType;
        msg["level"] = difficulty;

        // The server reply arrives in ReceiveFightRequest, which stops the wait overlay.
        Network.SendCommonMsg(eMsgEventID.eMsg_CMShachangFight, msg);

        WaitUIHandle.Start(20, "wait_server_tip_default");
    }

    public void CloseDetail(dfControl control, dfMouseEventArgs mouseEvent)
    {
     
        detailPanel.IsVisible = false;
        heroLeft.gameObject.SetActive(true);
        if (!heroLeft.CurrentAnimator.enabled)
        {
            heroLeft.CurrentAnimator.enabled = true;
            heroLeft.FreezeAnimator();
        }

        heroRight.gameObject.SetActive(true);
        if (!heroRight.CurrentAnimator.enabled)
        {
            heroRight.CurrentAnimator.enabled = true;
            heroRight.FreezeAnimator();
        }

        // Reset so that the next open picks a default difficulty again.
        detailFlag = false;
    }

    /// <summary>
    /// Saves both difficulties under player-specific keys and detaches the click, checkbox and
    /// message handlers attached in Init, except the finish handler.
    /// </summary>
    private void OnDestroy()
    {        
        long playerId = GameData.roleProperty.ID;
        PlayerPrefs.SetInt(playerId + "WenSelectedDifficulty", wenDifficulty);
        PlayerPrefs.SetInt(playerId + "WuSelectedDifficulty", wuDifficulty);

        leftAddButton.Click -= BuyChallengeTime;
        rightAddButton.Click -= BuyChallengeTime;
        sureBtn.Click -= Fight;
        closeDetail.Click -= CloseDetail;
        leftGoin.Click -= UpdateDetailUI;
        rightGoin.Click -= UpdateDetailUI;

        for (int i = 0; i < 4; ++i)
        {
            prize[i].Click -= ShowGoodsDetail;
        }

        for (int i = 0; i < 3; ++i)
        {
            checkBox[i].CheckChanged -= CheckBox;
        }

        close.Click -= Close;

        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequest_SHACHANGFIGHT, ReceiveFightRequest);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequest_SHACHANGBUYFIGHT, ReceiveBuyFightCount);

    }

    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // When opened from the fight scene, closing sets the main scene as the target and loads
        // the Loading scene; otherwise only this view is destroyed.
        if (inFightScene)
        {
            Globe.loadName = GameSceneDef.mainScene;
            Application.LoadLevel("Loading");
        }
        else
        {
            ViewController.DestroyView();
        }
    }

    public void ReceiveFightRequest(Dictionary<string, System.Object> msg)
    {
        int response_type = MsgValueExtensions.ToInt((msg["response_type"]));

        // Response type 0 sets the fight's end callback to sendFightResult; the wait overlay stops
        // in every case.
        if (response_type == 0)
        {
            FightHandle.endCallback = sendFightResult;
        }

        WaitUIHandle.Stop(false);
    }

    /// <summary>
    /// Static, so it relies on the static selectType. It removes its own registration first, then
    /// tags the message with a fight type for the chosen side. On a win it also copies prize_list
    /// into monster_prize and sets Silver to 0 before the end screen gets the message.
    /// </summary>
    public static void ReceiveFightFinish(Dictionary<string, System.Object> msg)
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequest_SHACHANGFINISH, ReceiveFightFinish);

        int response_type = MsgValueExtensions.ToInt((msg["response_type"]));
        bool is_win = MsgValueExtensions.ToBool((msg["is_win"]));

        if (selectType == 1)
        {
            msg["FightType"] = (int)FightControllerType.fctWuBingChang;
        }
        else
        {
            msg["FightType"] = (int)FightControllerType.fctWenDeChang;
        }

        if (is_win)
        {
            msg["monster_prize"] = msg["prize_list"];
            msg["Silver"] = 0;
        }

        // The end screen is only created for response type 0; the wait overlay stops either way.
        if (response_type == 0)
        {
            FightEndUIHandle.Create(msg, 0);
        }

        WaitUIHandle.Stop(false);
    }

    public void ReceiveBuyFightCount(Dictionary<string, System.Object> msg)
    {
        UpdateUI();

        WaitUIHandle.Stop(false);
    }

    /// <summary>
    /// A result of 1 is reported as a win and any other value as a loss; the side and difficulty
    /// come from the current fields.
    /// </summary>
    private void sendFightResult(int result, int fightID, int damage, string skillSeries, NordeRen.Scripts.FightHandler.FightController controller)
    {
        Dictionary<string, System.Object> msg = new Dictionary<string, System.Object>();

        msg["type"] = selectType;
        msg["fight_id"] = fightID;
        msg["level"] = difficulty;
        msg["is_win"] = result == 1;
        msg["skill_series"] = skillSeries;

        Network.SendCommonMsg(eMsgEventID.eMsg_CMShachangResult, msg);
    }

    /// <summary>
    /// Creates the view, adds this component and calls Init; flag marks an opening from the fight
    /// scene.
    /// </summary>
    public static void CreateShachangdianbing(bool flag = false)
    {
        GameObject dianBingView = ViewController.CreateView("UIPanel/DianBing/DianBing", null);
        Shachangdianbing shachang = dianBingView.AddComponent<Shachangdianbing>();

        shachang.Init(flag);
    }
}
