/*
 * Shows a lucky-wheel activity panel. The static create call asks the server for the wheel state,
 * and when the reply arrives it instantiates the panel prefab and attaches this component with
 * that reply. On Start the reply is split into prize, wheel and run sections and the controls are
 * wired up. Three checkboxes pick which wheel is shown, and a play button and two claim buttons
 * send award requests. A successful spin reply is parsed again and starts a frame-driven spin in
 * Update that speeds up, holds speed, then slows onto the won segment before the reward is shown.
 * The parsed dictionaries, wheelRun and the rotation fields are shared by these handlers, so each
 * reply refreshes them before the UI is updated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class FortuneWheelUIHandle : MonoBehaviour
{
    /// <summary>
    /// Set by create and read by ReceiveMsg as the parent for the prefab, so create must run before
    /// the reply is handled.
    /// </summary>
    public static dfControl rootPanel = null;

    /// <summary>
    /// The whole server reply; each successful award reply replaces it before InitData parses it
    /// again.
    /// </summary>
    public Dictionary<string, object> MsgData;
    /// <summary>
    /// Keyed by wheel number as a string ("1" to "3", matching WheelType values); each entry holds
    /// a "prize_list".
    /// </summary>
    public Dictionary<string, object> WheelPrize;
    /// <summary>
    /// Reward lists for the two claim orders "1" and "3", read by ShowPrize.
    /// </summary>
    public Dictionary<string, object> PrizeData;
    /// <summary>
    /// Per-wheel claim state, keyed like WheelPrize and read through IsAcitive.
    /// </summary>
    public Dictionary<string, object> WheelData;
    /// <summary>
    /// The "data" section; besides wheel_data and run_data it carries charge_yuan and run_day, read
    /// by InitPanel.
    /// </summary>
    public Dictionary<string, object> TakenTypeData;
    /// <summary>
    /// Claim state for the orders "1" and "3", keyed like PrizeData.
    /// </summary>
    public Dictionary<string, object> RunData;
    public Dictionary<string, object> PlusData;

    /// <summary>
    /// One-based; set from prize_index in PlayResult and used by DisPlayReward as the key into
    /// prize_list.
    /// </summary>
    private int resultIndex = 1;//接受到结果的位置

    private dfLabel left_time_value;

    private dfControl spinner;
    private dfButton PlayeButton;
    private dfControl zone;
    private dfCheckbox CheckboxOne;
    private dfCheckbox CheckboxTwo;
    private dfCheckbox CheckboxThree;
    private dfButton LingQuBtn1;
    private dfButton LingQuBtn2;
    private dfControl yiwancheng1;
    private dfControl yiwancheng2;

    private dfControl yiwancheng3;

    /// <summary>
    /// Speeds are in degrees per frame. Deceleration takes speed from maxSpeed to zero in 150
    /// frames and covers about 75 * maxSpeed degrees (10 * 150 / 2 = 750), which startRotation
    /// relies on.
    /// </summary>
    private static float acceleration = 0.5f;
    private static float maxSpeed = 10f;
    private static float deceleration = maxSpeed / 150f;

    private dfSprite prize_icon_1;
    private dfSprite prize_icon_2;

    /// <summary>
    /// Wheel currently displayed; its int value is the string key into WheelPrize and WheelData.
    /// </summary>
    private WheelType wheelRun;
    /// <summary>
    /// Drives the switch in Update; only the stable stage lets Play send a request.
    /// </summary>
    private rotationStageList rotationStage = rotationStageList.stable;
    private float rotationSpeed = 0;
    private float rotationDestZ;
    /// <summary>
    /// Cumulative angle in degrees, not wrapped at 360, so it can be compared directly with
    /// thresholds such as 1800 + destZ.
    /// </summary>
    private float rotationZ = 0;
    private float rotationStartDecelerateZ;
    private float rotationGoal;

    /// <summary>
    /// Icons that currently have ShowDetail attached, kept so UnBlindEvent can detach them.
    /// </summary>
    public List<dfControl> BlindList = new List<dfControl>();

    /// <summary>
    /// Shown by startRotation during a spin and hidden by DisPlayReward.
    /// </summary>
    private dfControl MenBan;

    private dfRichTextLabel chargeNum;
    private dfLabel ChargeDay;

    /// <summary>
    /// Mirrors whether the displayed wheel can be spun; set only by SetPlayType and checked by
    /// Play.
    /// </summary>
    private bool available = false;

    public static void create(dfControl root)
    {
		WaitUIHandle.Start (20, "wait_server_tip_default");
		
        rootPanel = root;
        Dictionary<string, object> msgData = new Dictionary<string, object>{{"flag", 1}};

        // The handler is registered before the request is sent, so the reply has a listener when
        // it arrives.
        MsgHandler.RegistRequestFun(eMsgRequestType.RequestLuckyBag, new MsgHandler.MsgEventHandler(ReceiveMsg));
        Network.SendCommonMsg (eMsgEventID.BROWSE_LUCK_BAG, msgData);
    }

    public static void ReceiveMsg(Dictionary<string, object> msg)
    {
			WaitUIHandle.Stop (false);
			// Unregistered so a later reply of this type does not add another panel through this
			// handler.
			MsgHandler.UnRegistRequestFun (eMsgRequestType.RequestLuckyBag, new MsgHandler.MsgEventHandler (ReceiveMsg));

            var root = rootPanel.AddPrefabWithPosition("UIPanel/HuoDong/FortuneWheel/FortuneWheelUIHandle", new Vector3(0, 0, 0));

            // Unity runs Start later, before the first Update, so MsgData assigned on the next
            // line is in place when Start parses it.
            var handle = root.gameObject.AddComponent<FortuneWheelUIHandle>();
            handle.MsgData = msg;
    }

    void Start()
    {
        // InitData must come first because InitPanel reads RunData, TakenTypeData and WheelPrize.
        InitData();

        InitPanel();
    }

    private void InitData()
    {
        // plus_data is required; each optional section below keeps its previous value when its key
        // is absent, which matters when a later reply is parsed.
        PlusData = MsgData["plus_data"] as Dictionary<string, object>;
        if (PlusData.ContainsKey("wheel"))
        {
            WheelPrize = PlusData["wheel"] as Dictionary<string, object>;
        }
        if (PlusData.ContainsKey("run"))
        {
            PrizeData = PlusData["run"] as Dictionary<string, object>;
        }
        if (PlusData.ContainsKey("data"))
        {
            TakenTypeData = PlusData["data"] as Dictionary<string, object>;
        }
        // TakenTypeData is read here without a check, so the first reply must include the "data"
        // section.
        if (TakenTypeData.ContainsKey("wheel_data"))
        {
            WheelData = TakenTypeData["wheel_data"] as Dictionary<string, object>;
        }
        if (TakenTypeData.ContainsKey("run_data"))
        {
            RunData = TakenTypeData["run_data"] as Dictionary<string, object>;
        }
    }

    /// <summary>
    /// Runs every frame: it advances the spin stage, then redraws the spinner, the highlight zone
    /// and the countdown, even when stable.
    /// </summary>
    void Update()
    {
        switch (rotationStage)
        {
            case rotationStageList.accelerate:
                // Adding 0.5 per frame reaches 10 after 20 frames, covering 0.5 + 1 + … + 10 = 105
                // degrees.
                rotationSpeed += acceleration;
                rotationZ += rotationSpeed;
                if (rotationSpeed >= maxSpeed)
                {
                    rotationStage = rotationStageList.constantSpeed;
                }
                break;

            case rotationStageList.constantSpeed:
                rotationZ += rotationSpeed;
                if (rotationZ >= rotationStartDecelerateZ)
                {
                    rotationStage = rotationStageList.decelerate;
                }
                break;

            case rotationStageList.decelerate:
                rotationSpeed -= deceleration;
                rotationZ += rotationSpeed;
                // Whichever comes first, stopping or passing the goal, the angle snaps to
                // rotationGoal, and the stage turns stable so DisPlayReward runs once.
                if (rotationSpeed <= 0 || rotationZ >= rotationGoal)
                {
                    rotationSpeed = 0;
                    rotationZ = rotationGoal;
                    rotationStage = rotationStageList.stable;
                    DisPlayReward();
                }
                break;
        }
        spinner.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -rotationZ));
        // Segments are 40 degrees wide. For example, rotationZ 1900 gives 1900 % 360 = 100, then
        // 100 / 40 = 2, plus 1 = segment 3, and the zone is turned to -120 degrees.
        var stopPosition = Mathf.RoundToInt(rotationZ) % 360 / 40 +1;
        zone.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -40 * stopPosition));
        // Recomputed each frame as the activity close time minus the current server time.
        left_time_value.Text = TimeUtil.CovertSecondsToCountdownStr(HuoDongListUI.GetHuoDongCloseTimeStamp(HuoDongType.HUODONG_TYPE_BROWSE) - TimeUtil.GetServerStandardTimeStamp(), true);
    }

    /// <summary>
    /// Detaches the handlers attached in InitPanel, and through UnBlindEvent those attached in
    /// RefreshFortune.
    /// </summary>
    void OnDestroy()
    {
        CheckboxOne.CheckChanged -= ChatCheckBoxChange;
        CheckboxTwo.CheckChanged -= ChatCheckBoxChange;
        CheckboxThree.CheckChanged -= ChatCheckBoxChange;
        LingQuBtn1.Click-=LingQu;
        LingQuBtn2.Click -= LingQu;
        prize_icon_1.Click -= ShowPrizeClick;
        prize_icon_2.Click -= ShowPrizeClick;
        PlayeButton.Click -= Play;
        UnBlindEvent();
    }

    /// <summary>
    /// Looks up and labels the controls, tags the checkboxes and claim controls, sets the claim
    /// buttons and charge texts from the parsed state, then shows the first wheel.
    /// </summary>
    public void InitPanel()
    {
        (gameObject.FindCtl("Container/Checkbox1/CheckOne/Label") as dfLabel).Text = StrDict.GetStr("wheel_1");
        (gameObject.FindCtl("Container/Checkbox1/CheckedOne/Label") as dfLabel).Text = StrDict.GetStr("wheel_1");
        (gameObject.FindCtl("PrizePanel/Instruction/prize_tip_1") as dfLabel).Text = StrDict.GetStr("fortune_tip_1");


        (gameObject.FindCtl("Back") as dfTextureSprite).Texture = ResourceManager.Instance.LoadResource("Bkg/Texture/HuoDong/huodong_zhaojiang") as Texture;

        // The spinner is rotated by Update; the zone is the highlight turned to the segment under
        // the current angle.
        spinner = gameObject.FindCtl("Container/FortuneWheel/spinner");

        zone = gameObject.FindCtl("Container/FortuneWheel/zone");


        PlayeButton = gameObject.FindCtl("PrizePanel/Instruction/PlayeButton") as dfButton;
        CheckboxOne = gameObject.FindCtl("Container/Checkbox1") as dfCheckbox;
        CheckboxTwo = gameObject.FindCtl("Container/Checkbox2") as dfCheckbox;
        CheckboxThree = gameObject.FindCtl("Container/Checkbox3") as dfCheckbox;
    

        left_time_value = gameObject.FindCtl("title_panel/left_time_value") as dfLabel;

        yiwancheng1=gameObject.FindCtl("PrizePanel/yiwancheng1");
        yiwancheng2 =gameObject.FindCtl("PrizePanel/yiwancheng2");
        yiwancheng3=gameObject.FindCtl("PrizePanel/yiwancheng3");


        MenBan = gameObject.FindCtl("MenBan");

        // Each tag carries a WheelType that ChatCheckBoxChange reads back.
        CheckboxOne.Tag = WheelType.Six;
        CheckboxOne.CheckChanged += ChatCheckBoxChange;
        CheckboxTwo.Tag = WheelType.Ten;
        CheckboxTwo.CheckChanged += ChatCheckBoxChange;
        CheckboxThree.Tag = WheelType.Fifty;
        CheckboxThree.CheckChanged += ChatCheckBoxChange;
        PlayeButton.Click += Play;


        LingQuBtn1 = gameObject.FindCtl("PrizePanel/prize_btn_1") as dfButton;
        LingQuBtn2 = gameObject.FindCtl("PrizePanel/prize_btn_2") as dfButton;
        prize_icon_1=gameObject.FindCtl("PrizePanel/prize_icon_1") as dfSprite;
        prize_icon_2 = gameObject.FindCtl("PrizePanel/prize_icon_2") as dfSprite;
        LingQuBtn1.Click += LingQu;
        prize_icon_1.Click += ShowPrizeClick;
        // Tags 1 and 3 are the order keys into RunData and PrizeData, and are sent as "order" by
        // LingQu.
        prize_icon_1.Tag = 1;
        LingQuBtn1.Tag = 1;
        LingQuBtn2.Click += LingQu;
        prize_icon_2.Click += ShowPrizeClick;
        prize_icon_2.Tag = 3;
        LingQuBtn2.Tag = 3;

        // Three states: Available enables the button; NoCharge greys it without the yiwancheng1
        // mark; anything else greys it and shows the mark.
        if(IsAcitive(RunData["1"] as Dictionary<string,object>)==(int)WheelState.Available)
        {
            LingQuBtn1.SetGray(false);
        }
        else if (IsAcitive(RunData["1"] as Dictionary<string,object>)==(int)WheelState.NoCharge)
        {
            LingQuBtn1.SetGray(true);
            yiwancheng1.SetVisible(false);
        }
        else
        {
            LingQuBtn1.SetGray(true);
            yiwancheng1.SetVisible(true);
        }

        if (IsAcitive(RunData["3"] as Dictionary<string, object>) == (int)WheelState.Available)
        {
            LingQuBtn2.SetGray(false);
        }
        else if(IsAcitive(RunData["3"] as Dictionary<string, object>) == (int)WheelState.NoCharge)
        {
            LingQuBtn2.SetGray(true);
            yiwancheng2.SetVisible(false);
        }
        else
        {
            LingQuBtn2.SetGray(true);
            yiwancheng2.SetVisible(true);
        }

        chargeNum=gameObject.FindCtl("PrizePanel/Instruction/chargeNum") as dfRichTextLabel;
        chargeNum.Text = string.Format(StrDict.GetStr("fortune_chongzhi"),TakenTypeData["charge_yuan"]);
        ChargeDay= gameObject.FindCtl("PrizePanel/ChargeDay") as dfLabel;
        // Progress is shown modulo 3; for example run_day 4 shows "1/3", while 0, 3, 6 and so on
        // hide the label.
        var runDay=MsgValueExtensions.ToInt(TakenTypeData["run_day"]);
        if(runDay%3==0)
        {
            ChargeDay.SetVisible(false);
        }
        else
        {
            ChargeDay.SetVisible(true);
            ChargeDay.Text = string.Format("{0}/3", runDay % 3);
        }

        // The Six wheel is the one shown when the panel opens.
        RefreshFortune(WheelType.Six);
    }

    /// <summary>
    /// Resets the angle and starts a spin that ends at 1800 + destZ degrees.
    /// </summary>
    private void startRotation(float destZ)
    {
        rotationDestZ = destZ;
        rotationSpeed = 0;
        rotationZ = 0;
        rotationStage = rotationStageList.accelerate;
        zone.IsVisible = true;
        // Deceleration covers about 75 * maxSpeed = 750 degrees, so it starts that far before the
        // goal. For destZ 100 it starts at 1150 and ends at 1900; since 1800 is five full turns,
        // the final visible angle equals destZ.
        rotationStartDecelerateZ = 1800 - 75 * maxSpeed + destZ;
        rotationGoal = 1800 + destZ;

        MenBan.SetVisible(true);
    }

    /// <summary>
    /// Shows or hides the hint dots for each checkbox, the play button and both claim buttons from
    /// the parsed claim state.
    /// </summary>
    private void HotDot()
    {
        // A checkbox gets a dot only when its wheel is not the one displayed and is still
        // available.
        if (wheelRun!=WheelType.Six&&IsAcitive(WheelData["1"] as Dictionary<string,object>)==(int)WheelState.Available)
        {
            CommonUtil.HotDotTip(CheckboxOne, new Vector2(55, -44), HotDotTipDirection.RightDown).SetVisible(true);
        }
        else
            CommonUtil.HotDotTip(CheckboxOne, new Vector2(55, -44), HotDotTipDirection.RightDown).SetVisible(false);
        if (wheelRun != WheelType.Ten && IsAcitive(WheelData["2"] as Dictionary<string, object>) == (int)WheelState.Available)
        {
            CommonUtil.HotDotTip(CheckboxTwo, new Vector2(55, -44), HotDotTipDirection.RightDown).SetVisible(true);
        }
        else
            CommonUtil.HotDotTip(CheckboxTwo, new Vector2(55, -44), HotDotTipDirection.RightDown).SetVisible(false);
        if (wheelRun != WheelType.Fifty && IsAcitive(WheelData["3"] as Dictionary<string, object>) == (int)WheelState.Available)
        {
            CommonUtil.HotDotTip(CheckboxThree, new Vector2(55, -44), HotDotTipDirection.RightDown).SetVisible(true);
        }
        else
            CommonUtil.HotDotTip(CheckboxThree, new Vector2(55, -44), HotDotTipDirection.RightDown).SetVisible(false);
        // The play button's dot follows the wheel being displayed.
        if (IsAcitive(WheelData[((int)wheelRun)+""] as Dictionary<string, object>) == (int)WheelState.Available)
        {
            CommonUtil.HotDotTip(PlayeButton, new Vector2(158, 0), HotDotTipDirection.RightDown).SetVisible(true);
        }
        else
            CommonUtil.HotDotTip(PlayeButton, new Vector2(158, 0), HotDotTipDirection.RightDown).SetVisible(false);
        if (IsAcitive(RunData["1"] as Dictionary<string, object>) == (int)WheelState.Available)
        {
            CommonUtil.HotDotTip(LingQuBtn1, new Vector2(100, -5), HotDotTipDirection.RightDown).SetVisible(true);
        }
        else
            CommonUtil.HotDotTip(LingQuBtn1, new Vector2(100, -5), HotDotTipDirection.RightDown).SetVisible(false);
        if (IsAcitive(RunData["3"] as Dictionary<string, object>) == (int)WheelState.Available)
        {
            CommonUtil.HotDotTip(LingQuBtn2, new Vector2(100, -5), HotDotTipDirection.RightDown).SetVisible(true);
        }
        else
            CommonUtil.HotDotTip(LingQuBtn2, new Vector2(100, -5), HotDotTipDirection.RightDown).SetVisible(false);
    }

    /// <summary>
    /// Icons are found again by name on each RefreshFortune, so detaching here keeps ShowDetail
    /// from being attached twice to the same sprite.
    /// </summary>
    void UnBlindEvent()
    {
        if(BlindList.Count>0)
        {
            foreach(var boundIcon in BlindList)
            {
                boundIcon.Click -= ShowDetail;
            }
        }
        BlindList = new List<dfControl>();
    }

    /// <summary>
    /// Fills the wheel icons from the chosen wheel's prize_list, then updates the play state,
    /// wheelRun and the hint dots.
    /// </summary>
    private void RefreshFortune(WheelType Tag)
    {

        var chosenWheel = WheelPrize[((int)Tag) + ""] as Dictionary<string, object>;

         var PrizeList=chosenWheel["prize_list"]as Dictionary<string, object>;
        UnBlindEvent();
        // prize_list keys run "1" to Count and map to item_icon_1 onward, so each entry needs a
        // matching icon in the prefab.
        for (int i = 0; i <PrizeList.Count; i++)
        {
            var icon = gameObject.FindCtl("Container/FortuneWheel/item_icon_" + (i + 1)) as dfSprite;
                var dict = PrizeList[(i + 1) + ""] as Dictionary<string, object>;
                CommonUtil.SetIcon(icon, MsgValueExtensions.ToInt(dict["object_type"]), MsgValueExtensions.ToInt(dict["attach_type"]),false);
                var label = gameObject.FindCtl("Sliced Sprite/item_num", icon.gameObject) as dfLabel;
                label.Text = CommonUtil.TrasformSliverCount(dict["attach_count"].ToString());
                // Stored so ShowDetail can look up the item when the icon is clicked.
                icon.Tag = new ItemTag(MsgValueExtensions.ToInt(dict["object_type"]), MsgValueExtensions.ToInt(dict["attach_type"]));
                icon.Click += ShowDetail;
                BlindList.Add(icon);
        }

        SetPlayType(IsAcitive(WheelData[((int)Tag) + ""] as Dictionary<string, object>));
        wheelRun = Tag;
        // Hides the highlight and resets the angle so the next Update draws the spinner at 0.
        zone.IsVisible = false;
        rotationZ = 0;
        HotDot();
    }

    /// <summary>
    /// Maps a state from IsAcitive onto the play button, the yiwancheng3 mark and the available
    /// flag.
    /// </summary>
    private void SetPlayType(int type)
    {
        if (type==(int)WheelState.Available)
        {
            available = true;
            PlayeButton.SetGray(false);
            yiwancheng3.SetVisible(false);
        }
        else if(type==(int)WheelState.NoCharge)
        {
            available = false;
            PlayeButton.SetGray(true);
            yiwancheng3.SetVisible(false);
        }
        else
        {
            available = false;
            PlayeButton.SetGray(true);
            yiwancheng3.SetVisible(true);
        }
    }

    /// <summary>
    /// Called once by Update when a spin settles; it shows the won prize and marks the displayed
    /// wheel as taken.
    /// </summary>
    private void DisPlayReward()
    {
        var prize_data = WheelPrize[((int)wheelRun) + ""] as Dictionary<string, object>;
        var prize_list = prize_data["prize_list"] as Dictionary<string, object>;
        // The single won entry is wrapped under key "1" for the display call.
        CommonUtil.DisplayPrizeWithWebData(gameObject, new Dictionary<string, object> { { "1", prize_list[resultIndex + ""] } }, "getprice");

        // Marks the wheel as taken locally, which disables further play on it.
        SetPlayType((int)WheelState.GetPrize);

        HuoDongListUI._HotDot();
        HotDot();

        // Removes the blocker shown by startRotation.
        MenBan.SetVisible(false);
    }
    public void ShowDetail(dfControl control, dfMouseEventArgs args)
    {
        // The tag is the ItemTag set in RefreshFortune.
        ItemTag tag = control.Tag as ItemTag;
        CommonUtil.ShowInfo(tag.objectType, tag.attachType);
    }

    public void ShowPrizeClick(dfControl control, dfMouseEventArgs args)
    {
        // The tag is the claim order, 1 or 3, set in InitPanel.
        ShowPrize((int)control.Tag,"PreviewBonus");
    }

    /// <summary>
    /// Builds a PrizeTable list from the rewards of order "1" when Tag is 1, or of order "3" for
    /// any other value, and shows it with the given display key.
    /// </summary>
    public void ShowPrize(int Tag, string PrizeSring)//领或预览
    {
        var prize = new List<PrizeTable>();
        Dictionary<string, object> PrizePara = new Dictionary<string, object>();
        if (Tag == 1)
        {
            PrizePara = PrizeData["1"] as Dictionary<string, object>;
        }
        else
        {
            PrizePara = PrizeData["3"] as Dictionary<string, object>;
        }
        foreach(var prizeEntry in PrizePara)
        {
            var prizeInfo = prizeEntry.Value as Dictionary<string, object>;
            PrizeTable prizeRow = new PrizeTable();
            prizeRow.objectType = MsgValueExtensions.ToInt(prizeInfo["object_type"]);
            prizeRow.attachType = MsgValueExtensions.ToInt(prizeInfo["attach_type"]);
            prizeRow.attachCount = MsgValueExtensions.ToInt(prizeInfo["attach_count"]);
            prize.Add(prizeRow);
        }
        CommonUtil.DisplayPrize(gameObject, prize, PrizeSring);
    }

    /// <summary>
    /// A false value is ignored, so the SetChecked(false) calls below re-enter this handler and
    /// return at once.
    /// </summary>
    public void ChatCheckBoxChange(dfControl control, bool value)
    {
        if (value)
        {
            switch ((WheelType)control.Tag)
            {
                case WheelType.Six:
                    CheckboxTwo.SetChecked(false);
                    CheckboxThree.SetChecked(false);
                    CheckboxOne.BringToFront();
                    RefreshFortune((WheelType)control.Tag);
                    break;
                case WheelType.Ten:
                    CheckboxOne.SetChecked(false);
                    CheckboxThree.SetChecked(false);
                    RefreshFortune((WheelType)control.Tag);
                    CheckboxTwo.BringToFront();
                    break;
                case WheelType.Fifty:
                    CheckboxTwo.SetChecked(false);
                    CheckboxOne.SetChecked(false);
                    RefreshFortune((WheelType)control.Tag);
                    CheckboxThree.BringToFront();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// A missing entry or missing taken_flag means NoCharge; taken_flag false means Available; true
    /// means GetPrize.
    /// </summary>
    private int IsAcitive(Dictionary<string, object> ItemInfo)
    {
        if (ItemInfo == null || !ItemInfo.ContainsKey("taken_flag"))
        {
            return (int)WheelState.NoCharge;
        }
        if (!MsgValueExtensions.ToBool(ItemInfo["taken_flag"]))
        {
            return (int)WheelState.Available;
        }
        return (int)WheelState.GetPrize;
    }

    /// <summary>
    /// Claims the reward for the order in the button's tag, or shows a hint when the button is
    /// grey.
    /// </summary>
    public void LingQu(dfControl control, dfMouseEventArgs mouseEvent)
    {

        if (control.IsGray)
        {
            // The hint depends on the order: NoCharge gets a charge hint, and the other grey state
            // gets a not-available hint.
            if (IsAcitive(RunData[((int)control.Tag) + ""] as Dictionary<string, object>) == (int)WheelState.NoCharge)
            {
                if ((int)control.Tag == 1)
                    CommonUtil.DisplayHint("fortune_chongzhi_tip");
                else
                    CommonUtil.DisplayHint("fortune_chongzhi_tip_3");
            }
            else
            {
                if ((int)control.Tag == 1)
                    CommonUtil.DisplayHint("fortune_chongzhi_not_available");
                else
                    CommonUtil.DisplayHint("fortune_chongzhi_not_available_3");
            }
            return;
        }

        // is_wheel false marks a claim rather than a spin on the same request event; the reply
        // goes to LinQuResult.
        Dictionary<string, object> msgData = new Dictionary<string, object> { { "is_wheel", false }, { "order", control.Tag } };

        MsgHandler.RegistRequestFun(eMsgRequestType.RequestGetLuckyBag,new MsgHandler.MsgEventHandler(LinQuResult));
        Network.SendCommonMsg(eMsgEventID.GET_LUCK_AWARD, msgData);

    }

    public void Play(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Clicks during a spin are ignored.
        if(rotationStage!=rotationStageList.stable)
        {
            return;
        }
        if(available)
        {
			WaitUIHandle.Start (20, "wait_server_tip_default");
			
            // order is the displayed wheel's number; the reply goes to PlayResult.
            Dictionary<string, object> msgData = new Dictionary<string, object> { { "is_wheel", true }, { "order", (int)wheelRun } };

            MsgHandler.RegistRequestFun(eMsgRequestType.RequestGetLuckyBag, new MsgHandler.MsgEventHandler(PlayResult));
            Network.SendCommonMsg(eMsgEventID.GET_LUCK_AWARD, msgData);
        }
        else
        {
            // NoCharge opens a charge prompt; the already-taken state only shows a hint.
            if (IsAcitive(WheelData[((int)wheelRun)+""] as Dictionary<string, object>) == (int)WheelState.NoCharge)
            {
                MessageBoxUIHandle.ShowChargeTip("goto_charge_tip_2", "less_gold_tip_title_2");
            }
            else
            {
                CommonUtil.DisplayHint("fortune_chongzhi_not_available");
            }
            return;
        }
    }

    /// <summary>
    /// On success, parses the new state and starts a spin towards the won segment; other responses
    /// only clear the wait tip.
    /// </summary>
    public void PlayResult(Dictionary<string, object> msg)
    {
		WaitUIHandle.Stop(false);
		MsgHandler.UnRegistRequestFun (eMsgRequestType.RequestGetLuckyBag, new MsgHandler.MsgEventHandler (PlayResult));

        var status = Convert.ToInt32(msg["response_type"]);
            if (status == (int)eResponseType.SucessAck)
            {
            Print.P(msg);
            MsgData = msg;
            InitData();
            resultIndex = MsgValueExtensions.ToInt(PlusData["prize_index"]);
            // For resultIndex 3 the target is 100 ± 10, so it lies within 90 to 110, inside
            // segment 3 (80 to 120), and Update's stopPosition then yields 3.
            startRotation((resultIndex - 1) * 40 + 20 + UnityEngine.Random.Range(-10f,10f));
        }

    }

    /// <summary>
    /// On success, parses the new state, shows the claimed rewards and greys the matching claim
    /// button.
    /// </summary>
    public void LinQuResult(Dictionary<string, object> msg)
    {
		WaitUIHandle.Stop(false);
		MsgHandler.UnRegistRequestFun (eMsgRequestType.RequestGetLuckyBag, new MsgHandler.MsgEventHandler (LinQuResult));

        var status = Convert.ToInt32(msg["response_type"]);
        if (status == (int)eResponseType.SucessAck)
        {
            MsgData = msg;
            InitData();
            // The order is read from the reply, not from the clicked button.
            ShowPrize(MsgValueExtensions.ToInt(PlusData["order"]), "getprice");
            if(MsgValueExtensions.ToInt(PlusData["order"])==1)
            {
                LingQuBtn1.SetGray(true);
                yiwancheng1.SetVisible(true);
            }
            else if (MsgValueExtensions.ToInt(PlusData["order"]) == 3)
            {
                LingQuBtn2.SetGray(true);
                yiwancheng2.SetVisible(true);
            }
            HuoDongListUI._HotDot();
            HotDot();
        }
    }



    /// <summary>
    /// The numeric values matter: WheelType values are used as string keys into the server data.
    /// </summary>
    enum rotationStageList { stable = 0, accelerate = 1, constantSpeed = 2, decelerate = 3 }
    enum WheelType { Six = 1, Ten = 2, Fifty = 3 }
    class ItemTag
    {
        public int objectType;
        public int attachType;

        public ItemTag(int o, int a)
        {
            objectType = o;
            attachType = a;
        }
    }
}
