/*
 * Builds and runs a daily check-in panel. Create first checks the prize table against the stored
 * check-in record and then spawns the panel prefab. Start wires the panel's controls, lays out the
 * current seven-day block of slots and fills the cumulative-bonus area. Slot and bonus clicks send
 * DailyCheckin requests with checkin_type 2 (bonus), 3 (today's check-in) or 4 (other past days).
 * CheckBackHandle applies the server reply, writes the new record back to GameData.ServiceData[4]
 * and repaints the affected slot or bonus area. CheckInSlotControl carries the clicked slot button
 * from ChekIn_Click to the reply handler, and CheckingCount and CheckinCount together decide each
 * slot's state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class CheckUIHandle : MonoBehaviour
{
    #region 属性变量
    private List<ButtonList>                        _buttonlist;
    private Dictionary<string,dfControl>            _control_dic;
    private string[]                                _control_name;
    private dfControl                               CheckInBasicControl = null;   //初始化控件
    /// <summary>
    /// Set by ChekIn_Click or the tutorial callback and read by CheckBackHandle to find the slot to
    /// repaint; the button's parent holds its picture and label, and its grandparent is the slot
    /// panel.
    /// </summary>
    private dfControl                               CheckInSlotControl = null;    //签到按钮对应的插槽
    private int                                     type;
    private Dictionary<string, object>              CheckInData;
    static private WeakReference                    _weakReference;
    private GameObject                              CheckInBasicPanel;
    /// <summary>
    /// Keyed by day*3 + prize position, the same value stored in each prize panel's Tag, so
    /// Show_PrizeInfo can find the clicked prize.
    /// </summary>
    private Dictionary<int, JObject>                prizeInfoDic = null;   //当日奖励物品描述
    /// <summary>
    /// Every Click handler attached to spawned slot and prize panels, kept so OnDestroy can detach
    /// them all.
    /// </summary>
    private Dictionary<dfControl, MouseEventHandler> _eventDic = null;
    private bool                                     _is_checked = false;         //签到属性，用来描述是不是已经签到
    /// <summary>
    /// Equals CheckinCount + 1 while today's check-in is pending, and CheckinCount once it is done;
    /// a slot whose day equals it while the two counts differ is today's check-in.
    /// </summary>
    private int                                     CheckingCount = 0;           //当前可签到的天数
    private int                                     CheckinCount = 0; //已经签到的天数
    private dfControl                               grayBackground;
    /// <summary>
    /// Set to the first slot button built while the tutorial state index is 24, then handed to the
    /// tutorial step started in Start.
    /// </summary>
    private dfControl                               TutorialControl;   //新手引导使用的签到按钮
    #endregion

    #region 全局属性
    public bool IsCheked
    {
        set
        {
            _is_checked = value;
        }

        get
        {
            return _is_checked;
        }
    }
    #endregion

    #region 静态函数
    private void Awake()
    {
    }

    //检查签到数据是否异常
    static bool IsLegal()
    {
        // Reads the same stored record Start uses, so the check covers the same week block
        // Init_CheckIn will lay out.
        var CheckInData = GameData.ServiceData[4] as Dictionary<string, object>;
        Print.P(CheckInData);
        int checkin_count = Convert.ToInt32(CheckInData["checkin_count"]); ;
        int checkin_time = Convert.ToInt32(CheckInData["checkin_time"]);
        // Dividing by 86400 seconds compares day numbers: the last check-in shifted by the local
        // zone offset against the server's current day. An earlier day means today's check-in is
        // still pending and counts toward the block, e.g. a count of 7 becomes 8.
        if ((checkin_time + TimeUtil.LocalTimeZone) / 86400L < TimeUtil.GetServerTime() / 86400L)
        {
            checkin_count++;
        }
        // Zero-based seven-day block: counts 1 to 7 give 0, and 8 to 14 give 1.
        int checkin_mouth_index = (checkin_count - 1) / 7;
        JArray pArr_Mouth = JSONConfigManager.GetArrayConfigData("checkin_prize");
        // The result is true when the prize table ends before the end of the current week block,
        // e.g. 14 entries with index 1 gives 14 < 14, false: the week's 7 rows are all there.
        if (pArr_Mouth.Count < ((checkin_mouth_index + 1) * 7))
        {//自动签到保证该判断有效
            return true;
        }
        return false;
    }

    public static void Create(GameObject RootPanel, int type)
    {
        // A true result means the prize table lacks rows for this week's block, so no panel is
        // built and only a hint is shown.
        if (IsLegal())
        { 
            CommonUtil.DisplayHint("checkin_data_error");
            return;
        }
        dfControl CheckIn = RootPanel.GetComponent<dfControl>().AddPrefabWithPosition("UIPanel/CheckInPrefab/CheckUI", new Vector3(0f, 0f, 0f));
        // Init is empty, so all setup happens in Unity's Start on the attached component.
        ResourceManager.Instance.LoadScript(CheckIn.gameObject, "CheckUIHandle", "Init");
    }

    public void Init()
    {
    }

    /// <summary>
    /// 初始化控件引用
    /// </summary>
    public void InitControl()
    {
        // Needs _control_dic filled by Start; each as cast gives null for a control whose type
        // differs.
        QianDaoChiZhiYiHengLabel        = _control_dic["QianDaoChiZhiYiHengLabel"]      as dfLabel ;
        QianDaoChiZhiYiHengNumber       = _control_dic["QianDaoChiZhiYiHengNumber"]     as dfLabel ;
        QianDaoYiQianDaoLabel           = _control_dic["QianDaoYiQianDaoLabel"]         as dfLabel ;
        QianDaoYiQianDaoTotalNumberLabel= _control_dic["QianDaoYiQianDaoTotalNumberLabel"]  as dfLabel ;
        QianDaolibaolight               = _control_dic["QianDaolibaolight"]             as dfButton; 
        QianDaoBonusBtn                 = _control_dic["QianDaoBonusBtn"]               as dfSprite ;
        QianDaoBonusBtnDeath            = _control_dic["QianDaoBonusBtnDeath"]          as dfSprite ;
        LiBaoBtn                        = _control_dic["LiBaoBtn"] ;
    }
    #endregion

    #region 初始化函数
    private dfLabel QianDaoChiZhiYiHengLabel         = null;
    private dfLabel QianDaoChiZhiYiHengNumber        = null;
    private dfLabel QianDaoYiQianDaoLabel            = null;
    private dfLabel QianDaoYiQianDaoTotalNumberLabel = null;
    private dfButton QianDaolibaolight;
    private dfSprite QianDaoBonusBtn                 = null;
    private dfSprite QianDaoBonusBtnDeath            = null;
    private dfControl LiBaoBtn;
    /// <summary>
    /// First key of the server's pending checkin_bonus dictionary; it keeps its last value (0 at
    /// first) when nothing is pending, and ShowPackageIcon skips it only when it is 0.
    /// </summary>
    private int BonusDate;//当前可以点击的礼包领取日期
    /// <summary>
    /// Smallest checkin_bonus config key above CheckinCount, or 9999 when no key is larger.
    /// </summary>
    private int BonusNextDate;//下一个礼包日期

    void Start()
    {
        // The wait indicator stays up until Init_CheckBonus stops it at the end of Init_CheckIn.
        WaitUIHandle.Start(10, "wait_server_tip_default");
        CheckInData = GameData.ServiceData[4] as Dictionary<string, object>;
        // Replies to DailyCheckin requests arrive in CheckBackHandle; OnDestroy unregisters it.
        MsgHandler.RegistRequestFun( eMsgRequestType.eRequestType_CheckInBouns , CheckBackHandle );
        _eventDic = new Dictionary<dfControl,MouseEventHandler>();
        CheckInBasicControl = gameObject.transform.Find("CheckBasicPanel").gameObject.GetComponent<dfControl>();
        CheckInBasicPanel = CheckInBasicControl.gameObject;
        _control_name =new string[] {"QianDaoYiQianDaoLabel","QianDaoChiZhiYiHengLabel"
                                   ,"QianDaolibaolight"
                                   ,"QianDaoMiddlePanel","QianDaoBonusBtn", "QianDaoBonusBtnDeath",
                                   "QianDaoYiQianDaoTotalNumberLabel","QianDaoChiZhiYiHengNumber",
                                   "QiaoDaoSprite","LiBaoBtn"};
        _control_dic = new Dictionary<string,dfControl>();
        int index=0;
        // Looks up each name under CheckBasicPanel; Add throws on a repeated name, so the names
        // must stay distinct.
        for(;index<_control_name.Length;index++)
        {
            _control_dic.Add(_control_name[index],CheckInBasicControl.Find(_control_name[index]));
        }
        InitControl();
        // The bonus sprite reacts on MouseDown and the others on Click; OnDestroy detaches each
        // from the same event.
        QianDaoBonusBtn.MouseDown += CheckinBouns_Click;
        QianDaolibaolight.Click += CheckinBouns_Click;
        QianDaoBonusBtnDeath.Click += CheckinBounsFake_Click;
        LiBaoBtn.Click += CheckinBouns_Click;
        // Runs after InitControl because it ends in Init_CheckBonus, which writes to those labels.
        // It must also run before the tutorial setup, which needs the TutorialControl it assigns.
        Init_CheckIn();
        //新手引导
        Tutorial.CallbackFunc[] tutorialCallbacks = new Tutorial.CallbackFunc[1];
        // When the tutorial step fires, the tutorial button becomes the slot that CheckBackHandle
        // repaints.
        tutorialCallbacks[0] = new Tutorial.CallbackFunc((int _attr) =>
        {
            CheckInSlotControl = TutorialControl;
        });
        dfControl[] tutorialControls = new dfControl[1];
        tutorialControls[0] = TutorialControl;
        // The tutorial slot button passed here stays null unless Init_CheckIn saw tutorial state
        // 24.
        Tutorial.GetInstance().ProcessTutorial(28, tutorialCallbacks, null, tutorialControls);
    }
    /// <summary>
    /// 刷新礼包界面
    /// </summary>
    public void Init_CheckBonus()
    {
        // The config checkin_bonus maps cumulative day counts to bonus lists, while the server's
        // checkin_bonus holds the bonuses ready to claim.
        JObject pCheckInBonus = JSONConfigManager.GetConfigData("checkin_bonus");
        var CheckInBonus = CheckInData["checkin_bonus"] as Dictionary<string, object>;
        //查找下一个领取奖励日期
        BonusNextDate = 9999;
        {
            // Picks the smallest config key above CheckinCount, e.g. keys 7, 14 and 28 with
            // CheckinCount 9 give 14.
            foreach (KeyValuePair<string, JToken> rw in pCheckInBonus)
            {
                int attach_date = Convert.ToInt32(rw.Key);
                if (attach_date > CheckinCount && attach_date < BonusNextDate)
                {
                    BonusNextDate = attach_date;
                }
            }
        }
        // Nothing to claim: shows the gray bonus button and the days left, e.g. 14 - 9 = 5.
        if (CheckInBonus.Count == 0)
        {//没东西可领取
            QianDaoChiZhiYiHengLabel.Text = StrDict.GetStr("qiandaojitiankeling");
            QianDaoChiZhiYiHengNumber.Text = (BonusNextDate - CheckinCount).ToString();
            QianDaoYiQianDaoTotalNumberLabel.Text = CheckinCount.ToString();
            QianDaoBonusBtn.SetVisible(false);
            QianDaolibaolight.SetVisible(false);
            LiBaoBtn.SetVisible(false);
            QianDaoBonusBtnDeath.SetVisible(true);
            QianDaoChiZhiYiHengNumber.SetVisible(true);
        }
        else
        {//有东西可领取
            //取出来累计领取奖励时间
            foreach (KeyValuePair<string, object> rw in CheckInBonus)
            {
                // Dictionary order decides which pending bonus is offered; only the first one is
                // taken.
                BonusDate = Convert.ToInt32(rw.Key);
                break;
            }
            QianDaoChiZhiYiHengLabel.Text = StrDict.GetStr("qingdianjilingqudali");
            QianDaoChiZhiYiHengNumber.SetVisible(false);
            QianDaoYiQianDaoTotalNumberLabel.Text = CheckinCount.ToString();
            QianDaoBonusBtn.SetVisible(true);
            QianDaolibaolight.SetVisible(true);
            LiBaoBtn.SetVisible(true);
            QianDaoBonusBtnDeath.SetVisible(false);
        }
        // Runs after BonusNextDate and BonusDate are set, since it reads both.
        ShowPackageIcon();
        // Closes the wait indicator opened in Start, or by a click whose reply ends here.
        WaitUIHandle.Stop();
    }
    /// <summary>
    /// 初始化本周签到格子
    /// </summary>
    public void Init_CheckIn()
    {
        prizeInfoDic = new Dictionary<int, JObject>();
        int checkin_time = Convert.ToInt32(CheckInData["checkin_time"]);
        // Both counts start from the server count; only CheckingCount gains the pending day below.
        CheckingCount = Convert.ToInt32(CheckInData["checkin_count"]);
        CheckinCount = Convert.ToInt32(CheckInData["checkin_count"]);
        var CheckInPrize = CheckInData["checkin_prize"] as Dictionary<string, object>;
        int role_vip_level = GameData.GetRoleProperty((int)RolePropertyDef.eRolePropertyType_VipLevel);
        if ((checkin_time + TimeUtil.LocalTimeZone) / 86400L < TimeUtil.GetServerTime() / 86400L)
        {//今天还没有签到
            CheckingCount++;
            IsCheked = false;
        }
        else
        {
            IsCheked = true;
        }
        JArray pArr = JSONConfigManager.GetArrayConfigData("checkin_prize");
        // Lays out the seven days of the current block, e.g. CheckingCount 9 gives week_index 1
        // and days 8 to 14.
        int week_index = (CheckingCount - 1) / 7;
        for (int day = week_index * 7 + 1; day <= (week_index + 1) * 7; day++)
        {
            dfControl slot = _control_dic["QianDaoMiddlePanel"].AddPrefab(ResourceManager.Instance.LoadResource("UIPanel/CheckInPrefab/QianDaoSlot") as GameObject);
            dfLabel slotNumLabel = slot.Find("QianDaoSlotNumLabel") as dfLabel;
            dfSprite slotPic = slot.Find("QianDaoSlotBtnPic") as dfSprite;
            dfButton slotBtn = slot.Find("QianDaoSlotBtn") as dfButton;
            // Only the first slot built while the tutorial state is 24 is kept for the tutorial.
            if (Tutorial.GetInstance().GetStateIndex() == 24 && TutorialControl == null)
            {
                TutorialControl = slotBtn;
            }
            dfControl presentPanel = slot.Find("QianDaoSlotPresentPanel");
            dfLabel vipLabel = slot.Find("QianDaoSlotVipNumberLabel") as dfLabel;
            // Config row day-1 belongs to that day, so the table needs (week_index+1)*7 rows,
            // which IsLegal checks before the panel opens.
            JObject prize = pArr[day - 1] as JObject;
            int attach_level = Convert.ToInt32(prize["attach_level"]);
            // A positive attach_level is a VIP-level condition for the day. It is shown in the VIP
            // label and decides below whether a past slot can be claimed again.
            if (attach_level > 0)
            {
                vipLabel.Text = string.Format(StrDict.GetStr("checkin_vip_plus_text"), attach_level);
            }
            //当日奖励物品
            int prize_index = 0;
            foreach (JObject prizeInfo in (JArray)prize["prize_list"])
            {
                dfControl infoPanel = presentPanel.AddPrefab(ResourceManager.Instance.LoadResource("UIPanel/CheckInPrefab/QianDaoPriceInfoPanel") as GameObject);
                // Prize panels sit 110 units apart starting at x 15, e.g. the third one at 235.
                infoPanel.RelativePosition = new Vector2(110 * prize_index + 15, 5f);
                dfSprite infoPic = infoPanel.Find("QianDaoPriceInfoPic") as dfSprite;
                CommonUtil.SetIcon(infoPic, Convert.ToInt32(prizeInfo["object_type"]), Convert.ToInt32(prizeInfo["attach_type"]), false);
                dfLabel infoNumber = infoPanel.Find("QianDaoPriceInfoNumberLabel") as dfLabel;
                infoNumber.Text = CommonUtil.TrasformSliverCount(Convert.ToString(prizeInfo["attach_count"]));
                // Key day*3 + index, e.g. day 8 prize 1 gives 25; prizeInfoDic.Add throws on a
                // repeat, so each day can list at most three prizes.
                infoPanel.Tag = day * 3 + prize_index;
                infoPanel.Click += Show_PrizeInfo;
                _eventDic.Add(infoPanel, Show_PrizeInfo);
                prizeInfoDic.Add(day * 3 + prize_index, prizeInfo);
                prize_index++;
            }
            if (day <= CheckingCount)
            {
                // Today's slot, which exists only while today's check-in is pending.
                if (day == CheckingCount && CheckinCount != CheckingCount)
                {//今天可以签到
                    dfControl effect = slot.AddPrefabWithPosition("_UIEffectAnim/UIEffectLingqu", new Vector3(270f, 55f, 0f));
                    effect.SetSize(165f, 83f);
                    effect.SetRelativePosition(270f, 55f, 0f);
                    effect.BringToFront();
                    slotPic.IsVisible = false;
                    slotBtn.Text = "checkin";
                    slotBtn.Click += ChekIn_Click;
                    _eventDic.Add(slotBtn, ChekIn_Click);
                    slotBtn.Tag = day;
                }
                else if (attach_level == 0 || GameData.GetRoleProperty((int)RolePropertyDef.eRolePropertyType_VipLevel) < attach_level)
                {//已签到
                    // A past day with no VIP condition, or one the player's VIP level does not
                    // reach, is shown as finished.
                    slotPic.SpriteName = "yiwancheng";
                    slotPic.IsVisible = true;
                    slotBtn.IsVisible = false;
                    (slot as dfPanel).BackgroundSprite = "wupingkuangte";
                    (slot.Find("wancheng") as dfSprite).SpriteName = "wancheng";
                }
                else if (Convert.ToInt32(CheckInPrize[day.ToString()]) == 1)
                {//可以补领
                    // The server's checkin_prize marks with 1 a past VIP-eligible day that can
                    // still be claimed.
                    dfControl effect = slot.AddPrefabWithPosition("_UIEffectAnim/UIEffectLingqu", new Vector3(270f, 55f, 0f));
                    effect.SetSize(165f, 83f);
                    effect.SetRelativePosition(270f, 55f, 0f);
                    effect.BringToFront();
                    slotPic.IsVisible = false;
                    slotBtn.Text = "recheckin";
                    slotBtn.Click += ChekIn_Click;
                    _eventDic.Add(slotBtn, ChekIn_Click);
                    slotBtn.Tag = day;
                }
                else
                {//已全部领取
                    slotPic.SpriteName = "yiwancheng";
                    slotPic.IsVisible = true;
                    slotBtn.IsVisible = false;
                    vipLabel.SetVisible(false);
                    (slot as dfPanel).BackgroundSprite = "wupingkuangte";
                    (slot.Find("wancheng") as dfSprite).SpriteName = "wancheng";
                }
            }
            else
            {//未到签到日期
                // Future days get a gray button that still clicks, so ChekIn_Click can show the
                // not-yet hint.
                slotBtn.Text = "checkin";
                slotBtn.IsGray = true;
                slotBtn.Click += ChekIn_Click;
                slotBtn.Tag = day;
                _eventDic.Add(slotBtn, ChekIn_Click);
            }
            slotNumLabel.Text = string.Format(StrDict.GetStr("checkin_time_text"), day);
        }
        // Refreshes the bonus area now that CheckinCount is set.
        Init_CheckBonus();
    }
    /// <summary>
    /// 显示礼包图标
    /// </summary>
    void ShowPackageIcon()
    {
        JObject pCheckInBonus = JSONConfigManager.GetConfigData("checkin_bonus");
        
        // Shows the icon of the first entry in BonusNextDate's bonus list on the gray button.
        JArray bonusArr = (JArray)pCheckInBonus[BonusNextDate.ToString()];
        {
            JObject Bonus = bonusArr[0] as JObject;
            int attach_type = Convert.ToInt32(Bonus["object_type"]);
            int attach_att = Convert.ToInt32(Bonus["attach_type"]);
            int attach_count = Convert.ToInt32(Bonus["attach_count"]);
            CommonUtil.SetIcon(QianDaoBonusBtnDeath, attach_type, attach_att, false);

        }
        //显示累积领取总奖励图标
        if (BonusDate != 0)
        {
            // With BonusDate at 0 no bonus has been offered yet, and the claim button keeps its
            // icon.
            bonusArr = (JArray)pCheckInBonus[BonusDate.ToString()];
            {
                JObject Bonus = bonusArr[0] as JObject;
                int attach_type = Convert.ToInt32(Bonus["object_type"]);
                int attach_att = Convert.ToInt32(Bonus["attach_type"]);
                int attach_count = Convert.ToInt32(Bonus["attach_count"]);
                CommonUtil.SetIcon(QianDaoBonusBtn, attach_type, attach_att, false);
            }
        }

    }
    #endregion

    /// <summary>
    /// 保存签到数据
    /// </summary>
    public void SaveCheckInData()
    {
        // Writes the record back to the shared entry that Create and Start read, so reopening the
        // panel sees the reply's state.
        GameData.ServiceData[4] = CheckInData;
    }

    public void ShowCheckinBouns(string CheckinString,int bonusDate)
    {
        Debug.Log("BonusDate: "+bonusDate);
        JObject pCheckInBonus = JSONConfigManager.GetConfigData("checkin_bonus");
        JArray bonusArr = (JArray)pCheckInBonus[bonusDate.ToString()];
        List<PrizeTable> attList = new List<PrizeTable>();

        // Turns every entry of the config bonus list for bonusDate into a PrizeTable and shows
        // them all with CheckinString as the caption.
        foreach (JObject prizeInfo in bonusArr)
        {
            PrizeTable temp = new PrizeTable();
            temp.objectType = Convert.ToInt32(prizeInfo["object_type"]);
            temp.attachType = Convert.ToInt32(prizeInfo["attach_type"]);
            temp.attachCount = Convert.ToInt32(prizeInfo["attach_count"]);
            attList.Add(temp);
        }
        CommonUtil.DisplayPrize(CheckInBasicPanel, attList, CheckinString);
    }

    /// <summary>
    /// 处理 Check 返回信息
    /// </summary>
    /// <param name="Msg"></param>
    public void CheckBackHandle(Dictionary<string, object> Msg)
    {
        Print.P(Msg);
        // The reply replaces the stored record before anything is checked, even when response_type
        // reports a failure.
        CheckInData = Msg["checkin_data"] as Dictionary<string, object>;
        SaveCheckInData();
        // response_type 0 means success; any other value only shows the cannot-check-in hint.
        if (Convert.ToInt32(Msg["response_type"]) == 0)
        {
            if (HuoDongListUI._HotDot != null)
            {
                HuoDongListUI._HotDot();
            }
            // checkin_type echoes the request: 2 is a bonus claim, 3 is today's check-in, and
            // anything else takes the re-claim path.
            if (Convert.ToInt32(Msg["checkin_type"]) == 2)
            {//签到领礼包
                // Uses BonusDate from before the refresh, which is the bonus that was requested.
                ShowCheckinBouns(string.Empty, BonusDate);
                Init_CheckBonus();  // 修改状态图像
            }
            else
            {//非签到礼包
                CheckInBasicControl.SetEnable(true);
                Debug.Log(Convert.ToInt32(CheckInData["checkin_time"]));
                dfLabel OKTextbox = CheckInSlotControl.Parent.Find("QianDaoSlotBtnLabel") as dfLabel;

                JArray pArr = JSONConfigManager.GetArrayConfigData("checkin_prize");
                {
                    // The slot button's Tag is its day, so row Tag-1 is that day's config entry,
                    // the same row Init_CheckIn used.
                    JObject  temp = (JObject)pArr[((int)CheckInSlotControl.Tag) - 1];
                    List<PrizeTable> attList = new List<PrizeTable>();
                    foreach (JObject prizeInfo in ((JArray)temp["prize_list"]))
                    {
                        PrizeTable tempAttr = new PrizeTable();
                        tempAttr.objectType = Convert.ToInt32(prizeInfo["object_type"]);
                        tempAttr.attachType = Convert.ToInt32(prizeInfo["attach_type"]);
                        tempAttr.attachCount = Convert.ToInt32(prizeInfo["attach_count"]);
                        attList.Add(tempAttr);
                    }

                    int vip_level = Convert.ToInt32(temp["vip_level"]);
                    CommonUtil.DisplayPrize(CheckInBasicPanel, attList, string.Empty);
                    Debug.Log("显示");
                    if (Convert.ToInt32(Msg["checkin_type"]) == 3)
                    {//签到

                        // Uses vip_level here, while Init_CheckIn reads attach_level for the same
                        // decision; checkin_prize rows carry both with one value.
                        if (vip_level == 0 || GameData.GetRoleProperty((int)RolePropertyDef.eRolePropertyType_VipLevel) < vip_level)
                        {
                            // Finished: shows the done picture, swaps the slot background and
                            // removes the claim effect spawned by Init_CheckIn.
                            dfSprite OKPicSprite = CheckInSlotControl.Parent.Find("QianDaoSlotBtnPic") as dfSprite;
                            dfLabel vipLabel = CheckInSlotControl.Parent.Find("QianDaoSlotVipNumberLabel") as dfLabel;
                            CheckInSlotControl.IsVisible = false;
                            CheckInSlotControl.IsVisible = false;
                            OKPicSprite.SpriteName = "yiwancheng";
                            (CheckInSlotControl.Parent.Parent as dfPanel).BackgroundSprite = "wupingkuangte";
                            (CheckInSlotControl.Parent.Parent.Find("wancheng") as dfSprite).SpriteName = "wancheng";
                            GameObject.Destroy(CheckInSlotControl.Parent.Parent.Find("UIEffectLingqu(Clone)").gameObject);
                            OKPicSprite.IsVisible = true;
                            vipLabel.SetVisible(false);
                        }
                        else
                        {
                            (CheckInSlotControl as dfButton).Text = "recheckin";
                        }
                        // CheckinCount now equals CheckingCount, so a later click on this slot
                        // sends the checkin_type 4 request, e.g. for a VIP day left showing
                        // recheckin.
                        CheckinCount++;
                        Init_CheckBonus();
                    }
                    else
                    {//补签

                        // Re-claim reply: the button is disabled and hidden, and the done picture
                        // is shown.
                        dfSprite OKPicSprite = CheckInSlotControl.Parent.Find("QianDaoSlotBtnPic") as dfSprite;
                        CheckInSlotControl.IsEnabled = false;
                        CheckInSlotControl.IsVisible = false;
                        OKPicSprite.SpriteName = "yiwancheng";
                        OKPicSprite.IsVisible = true;
                    }
                }

            }
        }
        else
        {
            CommonUtil.DisplayHint("infocantcheckin");
        }
    }

    /// <summary>
    /// 领取签到礼包
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    public void CheckinBouns_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        //等待缓冲
        WaitUIHandle.Start(10, "wait_server_tip_default");

        //网络请求签到
        Dictionary<string, object> Checkincmd =new Dictionary<string,object>
        {
            {"checkin_type", 2},
            {"day_index",BonusDate}
        };
        // Requests the bonus at BonusDate; the reply with checkin_type 2 is handled in
        // CheckBackHandle.
        Network.SendCommonMsg(eMsgEventID.eMsgEventID_DailyCheckin, Checkincmd);
    }
    /// <summary>
    /// 领取签到礼包解释
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    public void CheckinBounsFake_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Only shows item info for the first entry of the next bonus, the one whose icon
        // ShowPackageIcon put on this button; no request is sent.
        JObject pCheckInBonus = JSONConfigManager.GetConfigData("checkin_bonus");
        JArray bonusArr = (JArray)pCheckInBonus[BonusNextDate.ToString()];
        {
            JObject Bonus = bonusArr[0] as JObject;
            int attach_type = Convert.ToInt32(Bonus["object_type"]);
            int attach_att = Convert.ToInt32(Bonus["attach_type"]);
            int attach_count = Convert.ToInt32(Bonus["attach_count"]);
            CommonUtil.ShowInfo(attach_type, attach_att);

        }
    }
    /// <summary>
    /// 签到按钮响应函数
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    public void ChekIn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        dfLabel OKTextbox = control.Parent.Find("QianDaoSlotBtnLabel") as dfLabel;
        // Tag is the slot's day; a day beyond CheckingCount is in the future and only gets a hint.
        if ((int)(control.Tag) > CheckingCount)
        {
            CommonUtil.DisplayHint("infocantcheckin");
        }
        else if ((int)(control.Tag) == CheckingCount && CheckinCount != CheckingCount)
        {//正常签到
             // The button is disabled before the request, so it cannot send again while the reply
             // is pending.
             control.SetEnable(false);            
            //等待缓冲
            WaitUIHandle.Start(10, "wait_server_tip_default");
            Dictionary<string, object> Checkincmd = new Dictionary<string, object>
            {
                {"checkin_type", 3},
                {"day_index",(int)(control.Tag)}
            };
            Network.SendCommonMsg(eMsgEventID.eMsgEventID_DailyCheckin, Checkincmd);
        }
        else
        {
            // Any other past day, or today after the check-in, goes out as checkin_type 4.
            control.SetEnable(false);            
            //等待缓冲
            WaitUIHandle.Start(10, "wait_server_tip_default");

            //网络请求签到
            Dictionary<string, object> Checkincmd = new Dictionary<string, object>
            {
                {"checkin_type", 4},
                {"day_index",(int)(control.Tag)}
            };
            Network.SendCommonMsg(eMsgEventID.eMsgEventID_DailyCheckin, Checkincmd);
        }
        // Remembered for CheckBackHandle on every branch, including the hint one.
        CheckInSlotControl = control;
    }

    /// <summary>
    ///  显示当日奖励
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    public void Show_PrizeInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Tag holds the same day*3 + index key stored when the prize panel was built.
        JObject jObj = (JObject)prizeInfoDic[(int)(control.Tag)];
        CommonUtil.ShowInfo(Convert.ToInt32(jObj["object_type"]), Convert.ToInt32(jObj["attach_type"]));
    }

    /// <summary>
    ///  关闭签到界面
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    public void Close_CheckIn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // OnDestroy then detaches the handlers and unregisters the reply handler.
        Destroy(gameObject);
    }
    #region 释放资源
    void OnDestroy()
    {
        QianDaoBonusBtn.MouseDown -= CheckinBouns_Click;
        QianDaoBonusBtnDeath.Click -= CheckinBounsFake_Click;
        QianDaolibaolight.Click -= CheckinBouns_Click;
        LiBaoBtn.Click -= CheckinBouns_Click;
        // Detaches every slot and prize handler recorded while the slots were built.
        foreach (var item in _eventDic)
        {
            item.Key.Click -= item.Value;
        }
        _eventDic.Clear();
        // Once unregistered, replies that arrive after the panel closes no longer reach this
        // destroyed component.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestType_CheckInBouns, CheckBackHandle);
        // Notifies the activity list again when the panel closes, as after a successful reply.
        if (HuoDongListUI._HotDot != null)
        {
            HuoDongListUI._HotDot();
        }
    }
    #endregion

    #region 自检函数
    // Update is called once per frame
    void Update()
    {

    }
    #endregion
}
