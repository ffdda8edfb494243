/*
 * Shows a boss-fight activity panel with the weekly damage ranking, weekly prize tiers, inspire
 * (damage boost) purchases and fight attempts. The static Create loads the panel prefab under a
 * parent control, attaches this component and hands it the boss tag and inspire data; showFlag
 * blocks a second panel while one is open. Start registers server-response handlers, requests the
 * boss data, caches child controls by name and wires the button clicks, and OnDestroy undoes both.
 * Server replies arrive through the DealWith* handlers, most of which check response_type before
 * refreshing the view, and every one of them stops the wait overlay. Two counters drive the reward
 * UI: prizeOrder (tiers reached by weekly damage) and prizeGotOrder (tiers already claimed).
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using System;
using Newtonsoft.Json.Linq;
public class ManyiDetail : MonoBehaviour
{
    //根节点
    public GameObject root;
    //根控件
    dfControl RootControl;
    dfLabel Name;
    dfLabel RankMe;
    dfLabel Damage;
    dfSprite Reward_hint;
    dfTweenVector2 Reward_Tween;
    dfLabel WeekDamage;
    dfSprite DamagePercent;
    dfLabel LeftName;
    dfSprite LeftPic;
    dfLabel RightName;
    dfSprite RightPic;
    dfLabel Tip;
    dfControl StatusSprite;
    dfLabel GuWuTimes;
    dfLabel DamgePlus;
    dfLabel GuWuGold;
    dfLabel FightTimes;
    dfControl Fight;
    dfControl Inspire;
    dfControl Reward;
    dfControl RewardSure;
    dfControl DamageShow;
    dfLabel FightStatus;
    dfControl Reward_info;
    dfLabel RewardWeekDamage;
    dfLabel RewardDamage;
    dfLabel Count2;
    dfLabel Count1;
    dfControl CloseBtn;
    dfControl Encourage;
    dfControl Reward_button;
    dfControl DetailFight;
    dfControl RewardClose;

    /// <summary>
    /// Filled by GetTopList from the common_string config and cycled through the Tip label by
    /// ShowDialog every 10 seconds.
    /// </summary>
    private List<string> dialogList = new List<string>();
    int dialogShowIndex = 0;
    /// <summary>
    /// prizeOrder is how many prize tiers the weekly damage has reached and prizeGotOrder is how
    /// many have been claimed; a tier is claimable while prizeGotOrder &lt; prizeOrder, e.g. 3
    /// reached and 1 claimed leaves tier 2 claimable.
    /// </summary>
    int prizeOrder = 0;
    int prizeGotOrder = 0;
    public static Dictionary<int, int> BossNameMap = new Dictionary<int, int>() { { 1, 120013057 }, { 2, 120013053 }, { 3, 110013020 }, { 4, 110013028 }, { 5, 110022074 } };
    /// <summary>
    /// Static, so it outlives the panel; it is set when a fight is requested, and RefreshAttackData
    /// only updates the attempt count while it is false.
    /// </summary>
    public static bool inFightScene = false;
    int weekDamage = 0;
    /// <summary>
    /// Static guard set by Create and cleared in OnDestroy, so only one panel can be open at a
    /// time.
    /// </summary>
    public static bool showFlag = false;
    /// <summary>
    /// Static boss tag taken from inspireData in Create; it is sent as boss_name in every request
    /// and selects the portrait pair in GetTopList.
    /// </summary>
    public static int FightDetailTag = 0;
    /// <summary>
    /// Same dictionary object the caller passed to Create; RefreshInspireData overwrites three of
    /// its keys, so the caller sees the new values too.
    /// </summary>
    public Dictionary<string, object> inspireData;


    /// <summary>
    /// 创建活动界面
    /// </summary>
    public static void Create(GameObject parent, Dictionary<string, object> inspireData)
    {
        if (showFlag)
            return;
        int tag = Convert.ToInt32(inspireData["boss_tag"]);

        //先开启通讯屏蔽
        WaitUIHandle.Start(20, "wait_server_tip_default");

        //加载控件
        dfControl c = parent.GetComponent<dfControl>();
        // The wait overlay started above stays up until a response handler calls
        // WaitUIHandle.Stop.
        dfControl d = c.AddPrefabWithPosition("UIPanel/ManyiUI/Detail", new Vector3(120, 44, 0));
        // Unity runs Start on a later frame than AddComponent, so root and inspireData assigned
        // below are already set when Start reads them.
        d.AddComponent<ManyiDetail>();
        d.gameObject.GetComponent<ManyiDetail>().root = d.gameObject;
        FightDetailTag = tag;
        d.gameObject.GetComponent<ManyiDetail>().inspireData = inspireData;
        showFlag = true;
    }

    //开始
    void Start()
    {
        //先注册事件
        MsgHandler.RegistRequestFun(eMsgRequestType.RequestTopListTwo, DealWithGetTopList);
        // Handlers are registered before the request below is sent, so the reply has a receiver
        // when it arrives.
        MsgHandler.RegistRequestFun(eMsgRequestType.AttackBoss, DealWithManyizhiluanAttackBoss);
        MsgHandler.RegistRequestFun(eMsgRequestType.GetWeeklyPrizeTwo, DealWithGetWeeklyPrize);
        MsgHandler.RegistRequestFun(eMsgRequestType.InspireTwo, DealWithManyizhiluanInspireOnce);

        Dictionary<string, object> msg = new Dictionary<string, object>();
        // The request is keyed by the numeric boss tag from the data passed to Create.
        msg.Add("boss_name", Convert.ToInt32(inspireData["boss_tag"]));
        Network.SendCommonMsg(eMsgEventID.GetManyiLuanDialog, msg);

        //获取组件
        dfControl c = root.GetComponent<dfControl>();
        RootControl = c;
        RankMe = c.Find("RankMe").GetComponent<dfLabel>();
        Damage = c.Find("RankMeDamage").GetComponent<dfLabel>();
        Reward_hint = c.Find("Reward_hint").GetComponent<dfSprite>();
        WeekDamage = c.Find("WeekDamage").GetComponent<dfLabel>();
        DamagePercent = c.Find("DamagePercent").GetComponent<dfSprite>();
        LeftName = c.Find("LeftName").GetComponent<dfLabel>();
        LeftPic = c.Find("LeftPic").GetComponent<dfSprite>();
        RightName = c.Find("RightName").GetComponent<dfLabel>();
        RightPic = c.Find("RightPic").GetComponent<dfSprite>();
        Tip = c.Find("Tip").GetComponent<dfLabel>();
        StatusSprite = c.Find("StatusSprite");
        GuWuTimes = c.Find("GuWuTimes").GetComponent<dfLabel>();
        DamgePlus = c.Find("DamgePlus").GetComponent<dfLabel>();
        GuWuGold = c.Find("GuWuGold").GetComponent<dfLabel>();
        FightTimes = c.Find("FightTimes").GetComponent<dfLabel>();
        Fight = c.Find("Fight");
        // Inspire and Encourage both resolve the child "Encourage", and Fight and DetailFight both
        // resolve "Fight"; each pair is the same control under two fields.
        Inspire = c.Find("Encourage");
        Reward = c.Find("Reward");
        RewardSure = c.Find("RewardSure");
        DamageShow = c.Find("DamageShow");
        FightStatus = c.Find("FightStatus").GetComponent<dfLabel>();
        Reward_info = c.Find("Reward_info");
        RewardWeekDamage = c.Find("RewardWeekDamage").GetComponent<dfLabel>();
        RewardDamage = c.Find("RewardDamage").GetComponent<dfLabel>();
        Count2 = c.Find("Count2").GetComponent<dfLabel>();
        Count1 = c.Find("Count1").GetComponent<dfLabel>();
        CloseBtn = c.Find("CloseBtn");
        Encourage = c.Find("Encourage");
        Reward_button = c.Find("Reward_button");
        // This tween is played or stopped to flag whether a reached prize tier is still unclaimed.
        Reward_Tween = Reward_button.GetComponent<dfTweenVector2>();
        DetailFight = c.Find("Fight");
        RewardClose = c.Find("Close");


        //注册事件
        CloseBtn.Click += CloseButtonClick;
        Encourage.Click += InspireClick;
        Reward_button.Click += RewardButtonClick;
        DetailFight.Click += FightClick;
        RewardClose.Click += RewardCloseClick;
        // RewardSure is the claim button inside the reward popup.
        RewardSure.Click += GetReward;
    }

    //结束
    void Close()
    {
        //销毁
        Destroy(root);
        // Destroy takes effect at the end of the frame, and OnDestroy then removes the click and
        // message handlers.
        root = null;

    }

    //结束时，进行一些清除工作
    void OnDestroy()
    {
        // Handlers are detached so MsgHandler and the controls no longer call into this destroyed
        // component.
        CloseBtn.Click -= CloseButtonClick;
        Encourage.Click -= InspireClick;
        Reward_button.Click -= RewardButtonClick;
        DetailFight.Click -= FightClick;
        RewardClose.Click -= RewardCloseClick;
        RewardSure.Click -= GetReward;

        MsgHandler.UnRegistRequestFun(eMsgRequestType.RequestTopListTwo, DealWithGetTopList);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.AttackBoss, DealWithManyizhiluanAttackBoss);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.GetWeeklyPrizeTwo, DealWithGetWeeklyPrize);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.InspireTwo, DealWithManyizhiluanInspireOnce);


        // Clearing the guard lets Create open the panel again.
        showFlag = false;

    }

    /// <summary>
    /// Fills the reward popup with the next unclaimed tier from manyizhiluan_weekly_prize and
    /// enables claiming only when a reached tier is still unclaimed.
    /// </summary>
    void RefreshRewardInfo()
    {
        JArray tdJson = JSONConfigManager.GetArrayConfigData("manyizhiluan_weekly_prize");
        Reward_info.IsVisible = true;
        // shownTier is the 1-based tier to display, the next unclaimed one. When all tiers are claimed
        // it is clamped to the last tier so the index stays in range.
        int shownTier = prizeGotOrder + 1;
        if (shownTier > tdJson.Count)
        {
            shownTier = tdJson.Count;
        }
        // Example: prizeOrder 3 and prizeGotOrder 1 enable the button and show tier 2; prizeOrder
        // 2 and prizeGotOrder 2 grey it out while still showing tier 3's figures.
        if (prizeGotOrder >= prizeOrder || prizeGotOrder >= tdJson.Count)
        {
            RewardSure.IsEnabled = false;
            RewardSure.IsGray = true;
        }
        else
        {
            RewardSure.IsEnabled = true;
            RewardSure.IsGray = false;
        }

        RewardDamage.Text = tdJson[shownTier - 1]["damage"].ToString();
        Count1.Text = tdJson[shownTier - 1]["reputation"].ToString();
        Count2.Text = CommonUtil.TrasformSliverCount(tdJson[shownTier - 1]["silver"].ToString());
    }

    /// <summary>
    /// 刷新奖励领取状态
    /// </summary>
    /// <param name="msg"></param>
    void RefreshPrizeStatus(Dictionary<string, object> msg)
    {
        Print.P(msg);
        // The server's prize_level replaces the local claimed count, so the hint and popup follow
        // the server after a claim.
        prizeGotOrder = msg["prize_level"].ToInt();
        if (prizeGotOrder >= prizeOrder)
        {
            Reward_hint.IsVisible = false;
            Reward_Tween.Stop();
        }
        else
        {
            Reward_hint.IsVisible = true;
            Reward_Tween.Play();
        }
        RefreshRewardInfo();
    }

    /// <summary>
    /// 刷新鼓舞信息
    /// </summary>
    /// <param name="msg"></param>
    void RefreshInspireData(Dictionary<string, object> msg)
    {

        // Written back into inspireData so later reads, such as InspireClick's gold check and
        // GetTopList's labels, use the new cost and count.
        inspireData["inspire_count"] = msg["inspire_count"];
        inspireData["inspire_add_rate"] = msg["inspire_add_rate"];
        inspireData["inspire_cost"] = msg["inspire_cost"];

        DamgePlus.Text = CommonUtil.Strcat("{0}%", inspireData["inspire_add_rate"].ToString());
        GuWuGold.Text = CommonUtil.Strcat(StrDict.GetStr("inspire_gold"), (inspireData["inspire_cost"].ToInt()).ToString());
        GuWuTimes.Text = CommonUtil.Strcat("X{0}", (inspireData["inspire_count"].ToInt()).ToString());
    }

    /// <summary>
    /// 刷新攻击信息
    /// </summary>
    /// <param name="msg"></param>
    void RefreshAttackData(Dictionary<string, object> msg)
    {
        if (!inFightScene)
        {
            // Zero attempts greys out and disables Fight and Encourage; nothing here re-enables
            // them when the count is above zero.
            if (Convert.ToInt32(msg["left_count"]) == 0)
            {
                Fight.IsGray = true;
                Inspire.IsGray = true;
                Fight.IsEnabled = false;
                Inspire.IsEnabled = false;
            }
            FightTimes.Text = Convert.ToInt32(msg["left_count"]).ToString();
        }
    }

    /// <summary>
    /// 获取排行榜
    /// </summary>
    /// <param name="msg"></param>
    void GetTopList(Dictionary<string, object> msg)
    {
        // The claimed-tier count is the number of entries in weekly_prize_record.
        Dictionary<string, object> rpg = msg["weekly_prize_record"] as Dictionary<string, object>;
        prizeGotOrder = rpg.Count;
        JObject lang = JSONConfigManager.GetConfigData("common_string");

        // Reads MANYIZHILUAN_DIALOG_1, _2 and so on until the first missing key, at most 999
        // lines; each call appends to dialogList rather than replacing it.
        for (int i = 1; i < 1000; i++)
        {
            string key = CommonUtil.Strcat("MANYIZHILUAN_DIALOG_{0}", i);
            if (lang[key] != null)
            {
                dialogList.Add(lang[key].ToString());
            }
            else
                break;
        }
        JArray tdJson = JSONConfigManager.GetArrayConfigData("manyizhiluan_weekly_prize");
        int weeklyDamage = msg["weekly_damage_stat"].ToInt();
        // Tiers are walked in order and the loop stops at the first unmet threshold, e.g.
        // thresholds 100, 500, 2000 with weekly damage 700 give prizeOrder 2.
        for (int i = 0; i < tdJson.Count; i++)
        {
            if (weeklyDamage < Convert.ToInt32(tdJson[i]["damage"]))
                break;
            else
                prizeOrder = i + 1;
        }
        Dictionary<string, object> data = msg["top_ten_data"] as Dictionary<string, object>;
        Print.P(data);

        // top_ten_data is keyed "1", "2" and so on, and row i fills the labels at Rank{i}/Name and
        // Rank{i}/Damage under DamageShow.
        for (int i = 0; i < data.Count; i++)
        {

            Dictionary<string, object> rankEntry = data[(i + 1).ToString()] as Dictionary<string, object>;
            string rankText = CommonUtil.Strcat("Rank{0}/Name", (i + 1));
            string damageText = CommonUtil.Strcat("Rank{0}/Damage", (i + 1));
            dfLabel nameLabel = DamageShow.gameObject.FindCtl(rankText).GetComponent<dfLabel>();
            nameLabel.Text = rankEntry["name"].ToString();
            dfLabel damageLabel = DamageShow.gameObject.FindCtl(damageText).GetComponent<dfLabel>();
            damageLabel.Text = rankEntry["damage"].ToString();
        }

        RankMe.Text = msg["my_order"].ToInt().ToString();
        Damage.Text = msg["my_damage"].ToInt().ToString();
        // Same hint rule as RefreshPrizeStatus: the reward button pulses only while a reached tier
        // is unclaimed.
        if (prizeGotOrder >= prizeOrder)
        {
            Reward_hint.IsVisible = false;
            Reward_Tween.Stop();
        }
        else
        {
            Reward_hint.IsVisible = true;
            Reward_Tween.Play();
        }

        int neededDamage = 0;
        // The bar targets the next tier's threshold, or the last tier's once every tier is
        // reached; with thresholds 100, 500, 2000 and prizeOrder 2 the target is 2000.
        if (prizeOrder >= tdJson.Count)
            neededDamage = Convert.ToInt32(tdJson[prizeOrder - 1]["damage"]);
        else
            neededDamage = Convert.ToInt32(tdJson[prizeOrder]["damage"]);
        weekDamage = msg["weekly_damage_stat"].ToInt();
        // Integer math: 700 damage against 2000 gives 35, a fill of 0.35 and the text "700/2000";
        // anything past the target is capped at 100.
        int percent = (weekDamage * 100) / neededDamage;
        if (percent > 100)
            percent = 100;
        DamagePercent.FillAmount = (float)Math.Round(percent / 100.0, 2);
        WeekDamage.Text = CommonUtil.Strcat("{0}/{1}", weekDamage, neededDamage);

        //界面赋值
        int banner = 120044166;
        int manyiID = 120013053;
        if (FightDetailTag == 2)
        {
            banner = 120044166;
            manyiID = 120013053;
        }
        else if (FightDetailTag == 4)
        {
            banner = 110044161;
            manyiID = 110013028;
        }
        else if (FightDetailTag == 3)
        {
            banner = 110044162;
            manyiID = 110013020;
        }
        else if (FightDetailTag == 1)
        {
            banner = 120044167;
            manyiID = 120013057;
        }
        else if (FightDetailTag == 5)
        {
            banner = 110021071;
            manyiID = 110022074;
        }
        // The left slot shows the id chosen as manyiID and the right slot the one chosen as
        // banner, both looked up under category 4.
        CommonUtil.SetIcon(LeftPic, 4, manyiID);
        LeftName.Text = CommonUtil.GetObjectName(4, manyiID);
        CommonUtil.SetIcon(RightPic, 4, banner);
        RightName.Text = CommonUtil.GetObjectName(4, banner);

        FightStatus.Text = StrDict.GetStr("fighting");
        DamgePlus.Text = CommonUtil.Strcat("{0}%", inspireData["inspire_add_rate"].ToString());
        // These figures come from inspireData, not from the top-list reply.
        FightTimes.Text = inspireData["left_count"].ToString();
        GuWuGold.Text = CommonUtil.Strcat(StrDict.GetStr("inspire_gold"), (inspireData["inspire_cost"].ToInt()).ToString());
        GuWuTimes.Text = CommonUtil.Strcat("X{0}", (inspireData["inspire_count"].ToInt()).ToString());


        if (Convert.ToInt32(inspireData["left_count"]) == 0)
        {
            Fight.IsGray = true;
            Inspire.IsGray = true;
            Fight.IsEnabled = false;
            Inspire.IsEnabled = false;
        }

        // The first dialog line shows at once; the IsInvoking check stops repeated top-list
        // replies from starting extra 10-second timers.
        Tip.Text = dialogList[0];
        if (!IsInvoking("ShowDialog"))
        {
            InvokeRepeating("ShowDialog", 10.0f, 10.0f);
        }
        dfTweenVector2 tw = StatusSprite.GetComponent<dfTweenVector2>();
        // A defeated boss greys the right portrait, shows the fight-end text and disables both
        // action buttons; otherwise the status tween keeps playing.
        if (!inspireData["is_alive"].ToBool())
        {
            RightPic.IsGray = true;
            FightStatus.Text = StrDict.GetStr("fight_end");
            Fight.IsGray = true;
            Fight.IsEnabled = false;
            Inspire.IsGray = true;
            Inspire.IsEnabled = false;
            tw.Stop();
        }
        else
        {
            tw.Play();
        }
    }

    /// <summary>
    /// 在首页界面开始战斗
    /// </summary>
    /// <param name="msg"></param>
    void BeginToFight(Dictionary<string, object> msg)
    {
        // Sets the end-of-fight callback and the fight flag, then closes the panel.
        FightHandle.endCallback = SendTollgateFightRes;
        inFightScene = true;
        this.Close();
    }

    /// <summary>
    /// 显示对话内容
    /// </summary>
    void ShowDialog()
    {

        // Wraps to the start: with three lines the shown index runs 1, 2, 0, 1, and so on.
        dialogShowIndex++;
        if (dialogShowIndex > dialogList.Count - 1)
            dialogShowIndex = 0;
        Tip.Text = dialogList[dialogShowIndex];
    }

    /// <summary>
    /// 打完boss 发送战斗结果
    /// </summary>
    void SendTollgateFightRes(int result, int fightID, int damage, String skillSeries, NordeRen.Scripts.FightHandler.FightController controller)
    {
        // The builder holds the boss tag followed by the damage, e.g. tag 3 and damage 1500 give
        // "31500", and GetFightResultMsgKey combines it with FightHandle.fightMsg to build the
        // flag value.
        StringBuilder sb = new StringBuilder();
        sb.Append(FightDetailTag);
        sb.Append(damage);

        //初始化

        Dictionary<string, object> msg = new Dictionary<string, object>()
        {
            {"fight_id",fightID},
            {"skill_series",skillSeries},
            {"boss_name",FightDetailTag},
            {"damage",damage},
            {"is_win",result == 1},
            {"flag",CommonUtil.GetFightResultMsgKey(FightHandle.fightMsg,sb)},
        };
        // The reply comes back through DealWithManyizhiluanAttackBoss.
        Network.SendCommonMsg(eMsgEventID.AttackBoss, msg);
    }
    #region 响应事件
    public void CloseButtonClick(dfControl control, dfMouseEventArgs args)
    {
        Close();
    }

    public void RewardButtonClick(dfControl control, dfMouseEventArgs args)
    {
        // Shows the weekly damage stored by the last GetTopList.
        RewardWeekDamage.Text = weekDamage.ToString();
        RefreshRewardInfo();
    }

    public void RewardCloseClick(dfControl control, dfMouseEventArgs args)
    {
        Reward_info.IsVisible = false;
    }

    public void FightClick(dfControl control, dfMouseEventArgs args)
    {
        //请求开始战斗
        WaitUIHandle.Start(20, "wait_server_tip_default");
        // The flag and callback are set before the request, so when the fight ends its result is
        // reported through SendTollgateFightRes.
        inFightScene = true;
        FightHandle.endCallback = SendTollgateFightRes;

        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg.Add("boss_name", FightDetailTag);
        Network.SendCommonMsg(eMsgEventID.AttackBossDialog, msg);
    }

    public void InspireClick(dfControl control, dfMouseEventArgs args)
    {
        // The gold check runs on the client before anything is sent; when it fails, no request
        // goes out and no overlay is shown.
        if (Convert.ToInt32(inspireData["inspire_cost"]) > GameData.roleProperty.GoldCoin)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("less_gold_tip_title"));
            return;
        }
        WaitUIHandle.Start(20, "wait_server_tip_default");

        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg.Add("boss_name", FightDetailTag);
        // The reply goes to DealWithManyizhiluanInspireOnce, which updates the boost labels.
        Network.SendCommonMsg(eMsgEventID.InspireTwo, msg);
    }

    void FightCallback()
    {
        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg.Add("boss_name", FightDetailTag);
        Network.SendCommonMsg(eMsgEventID.GetManyiLuanDialog, msg);
    }

    //领取奖励
    public void GetReward(dfControl control, dfMouseEventArgs args)
    {
        //先开启通讯屏蔽
        WaitUIHandle.Start(20, "wait_server_tip_default");
        //请求领取奖励
        Dictionary<string, object> msg = new Dictionary<string, object>();
        // Claims the tier one past the claimed count; the popup enables this button only when that
        // tier has been reached.
        msg.Add("prize_level", prizeGotOrder + 1);
        Network.SendCommonMsg(eMsgEventID.TopListPrizesTwo, msg);
    }
    #endregion

    #region 消息处理
    public void DealWithGetTopList(Dictionary<string, object> msg)
    {
        Print.P(msg);
        // A response_type of 0 marks a reply whose data is applied; the overlay is stopped either
        // way.
        if (Convert.ToInt32(msg["response_type"]) == 0)
        {
            GetTopList(msg);
        }
        WaitUIHandle.Stop();
    }

    public void DealWithManyizhiluanInspireOnce(Dictionary<string, object> msg)
    {
        if (Convert.ToInt32(msg["response_type"]) == 0)
        {
            RefreshInspireData(msg);
        }

        WaitUIHandle.Stop();

    }

    public void DealWithManyizhiluanAttackBoss(Dictionary<string, object> msg)
    {

        // This handler does not check response_type; it forces an event refresh on every reply.
        EventInformer.ForceRefresh();

        WaitUIHandle.Stop();
    }

    public void DealWithManyiAttachBossResult(Dictionary<string, object> msg)
    {
        if (Convert.ToInt32(msg["response_type"]) == 0)
        {
            RefreshAttackData(msg);
        }
        WaitUIHandle.Stop();
    }
    public void DealWithGetWeeklyPrize(Dictionary<string, object> msg)
    {
        if (Convert.ToInt32(msg["response_type"]) == 0)
        {
            // A successful claim reply updates prizeGotOrder and redraws the hint and popup.
            RefreshPrizeStatus(msg);
        }
        WaitUIHandle.Stop();
    }
    #endregion
}
