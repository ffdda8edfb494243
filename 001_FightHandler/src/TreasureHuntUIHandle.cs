/*
 * Runs an event panel for free and paid searches, driven by qmxbRequest messages. Create sends
 * request 0 to the static ReceiveMsg, which on success adds the panel prefab with the reply as
 * msgData. Start then finds the controls, starts the countdown and calls Refresh to show the free
 * and paid counts and gray the hunt buttons. Both hunt buttons share HuntBtn_Click and differ only
 * by their tag, the search count, which is sent with request 1. ReceiveHuntMsg stores the reply,
 * refreshes and shows the prizes. The preview button hands preview_list to HuntPreviewUIHandle.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

public class TreasureHuntUIHandle : MonoBehaviour
{
    private dfButton YuLanBtn;
    private dfButton ShouMingBtn;
    private dfButton HuntBtn;
    private dfButton HuntFiveBtn;

    private dfLabel price;
    private dfLabel priceFive;
    private dfLabel goldNum;
    private dfLabel countdown;
    private dfLabel tip;

    /// <summary>
    /// Free searches left from the VIP allowance. Refresh sets it and HuntBtn_Click reads it.
    /// </summary>
    private int _leftFreeCount;
    private int seekCost;

    public static dfControl RootPanel;

    public Dictionary<string, object> msgData;
    public Dictionary<string, object> preview_list;

    /// <summary>
    /// This is a per-instance field, unlike the static counter in MidAutumnUIHandle.
    /// </summary>
    private long CountDownTime;
    public static void Create(dfControl root)
    {
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
        RootPanel = root;
        Dictionary<string, object> dict = new Dictionary<string, object>()
        {
           {"request",0},
           {"count",0},  
        };
        MsgHandler.RegistRequestFun(eMsgRequestType.qmxbRequest, ReceiveMsg);
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsQmxbRequest, dict);
    }

    public static void ReceiveMsg(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.WaitStop(false);
        int response_type = Convert.ToInt32(msg["response_type"]);
        if (response_type == 0)
        {
            dfControl mainPanel = RootPanel.AddPrefabWithPosition("UIPanel/HuoDong/TreasureHunt/treasureHuntMainPanel", new Vector3(0, 0, 0));
            TreasureHuntUIHandle com = mainPanel.gameObject.AddComponent<TreasureHuntUIHandle>();
            com.msgData = msg;
            // Unregisters only after a successful reply, so later qmxbRequest replies go to
            // ReceiveHuntMsg instead.
            MsgHandler.UnRegistRequestFun(eMsgRequestType.qmxbRequest, ReceiveMsg);
        }
        else
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint("not_open_please_wait", 255, 255, 255);
        }

    }

    void Start()
    {
        InitPanel();
        Refresh();
    }

    void InitPanel()
    {
        YuLanBtn = this.gameObject.FindCtl("YuLanBtn") as dfButton;
        HuntBtn = this.gameObject.FindCtl("HuntBtn") as dfButton;
        HuntFiveBtn = this.gameObject.FindCtl("HuntFiveBtn") as dfButton;
        YuLanBtn.Click += YuLanBtn_Click;
        ShouMingBtn = this.gameObject.FindCtl("ShouMingBtn") as dfButton;
        ShouMingBtn.Click += ShouMingBtn_Click;
        price = this.gameObject.FindCtl("price") as dfLabel;
        priceFive = this.gameObject.FindCtl("pricefive") as dfLabel;
        goldNum = this.gameObject.FindCtl("goldNum") as dfLabel;
        countdown = this.gameObject.FindCtl("countdown") as dfLabel;
        tip = this.gameObject.FindCtl("tip") as dfLabel;
        HuntBtn.Click += HuntBtn_Click;
        HuntFiveBtn.Click += HuntBtn_Click;
        // The tags hold the search count. HuntBtn_Click multiplies seekCost by it and sends it as
        // count.
        HuntBtn.Tag = 1;
        HuntFiveBtn.Tag = 5;
        Dictionary<string, object> plusData = msgData["plus_data"] as Dictionary<string, object>;
        preview_list = plusData["preview_list"] as Dictionary<string, object>;
        // The +1 offsets the decrement that CountTime makes before its first display.
        CountDownTime = plusData["close_time"].ToLong() + 1 - TimeUtil.GetServerStandardTimeStamp();
        InvokeRepeating("CountTime", 0.0f, 1.0f);
        
    }

    void Refresh()
    {
        Dictionary<string, object> plusData = msgData["plus_data"] as Dictionary<string, object>;        
        int free_count = plusData["free_count"].ToInt();//已经免费寻宝次数
        int pay_count = plusData["pay_count"].ToInt();//已经付费寻宝次数
        seekCost = plusData["seek_cost"].ToInt();//一次寻宝花费
        int max_pay_count = plusData["max_pay_count"].ToInt();//最大付费寻宝次数
        int vipFreeCount = GameScriptProxy.Instance.commonProxy.GetVipCount(GameScriptProxy.Instance.commonProxy.GetRoleProperty().VipLevel, VipProperty.qmxbFreeSeekCount);
        // For example, an allowance of 3 and a free_count of 1 give 2 left, shown as 2 of 3. The
        // value goes negative if free_count exceeds the allowance.
        _leftFreeCount = vipFreeCount - free_count;
        tip.Text = string.Format(StrDict.GetStr("treasure_hunt_tip"), pay_count, max_pay_count);
        if (free_count < vipFreeCount)
        {//还有免费次数
            price.Text = string.Format(StrDict.GetStr("treasure_hunt_free"), _leftFreeCount,vipFreeCount);
            price.Find("gold").SetVisible(false);
        }
        else
        {
            price.Text = string.Format("(    {0})", seekCost);
            price.Find("gold").SetVisible(true);
        }
        // The single search is grayed only when no free search is left and one more paid search
        // would pass max_pay_count. For example, pay_count 50 with a max of 50 gives 51 > 50.
        if (_leftFreeCount <= 0 && pay_count + 1 > max_pay_count)
        {
            HuntBtn.IsGray = true;
        }
        else
        {
            HuntBtn.IsGray = false;
        }
        // The five-search check ignores free searches, so with a max of 50 the button is gray from
        // pay_count 46.
        if (pay_count + 5 > max_pay_count)
        {
            HuntFiveBtn.IsGray = true;
        }
        else
        {
            HuntFiveBtn.IsGray = false;
        }
        priceFive.Text = string.Format("(    {0})", seekCost * 5);
        goldNum.Text = string.Format(StrDict.GetStr("treasure_hunt_gold"), GameScriptProxy.Instance.commonProxy.GetRoleProperty().GoldCoin);
    }

    void CountTime()
    {//刷新倒计时
        CountDownTime--;
        if (CountDownTime > 0)
        {
            countdown.Text = string.Format(StrDict.GetStr("businessman_countdown"), TimeUtil.CovertSecondsToCountdownStr(CountDownTime, true));
        }
        else
        {
            countdown.Text = "businessman_end";
            CancelInvoke("CountTime");
        }
    }

    void ReceiveHuntMsg(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.PrintMsg(msg);
        GameScriptProxy.Instance.commonProxy.WaitStop(false);
        int response_type = Convert.ToInt32(msg["response_type"]);
        if (response_type == 0)
        {
            msgData = msg;
            Refresh();
            MsgHandler.UnRegistRequestFun(eMsgRequestType.qmxbRequest, ReceiveHuntMsg);
            if (Convert.ToInt32(msg["request"]) == 1)
            {
                // prize_list is read from the top level of the reply, not from plus_data. A list
                // with exactly one entry also triggers HuoDongHot before the prize view opens.
                Dictionary<string, object> plusData = msgData["prize_list"] as Dictionary<string, object>;
                if (plusData.Count == 1)
                {
                    GameScriptProxy.Instance.commonProxy.HuoDongHot();
                }
                GameScriptProxy.Instance.commonProxy.TianJiangCreate(plusData,3);
            }
        }
    }

    void HuntBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (control.IsGray)
        {//按钮置灰不能点击
            GameScriptProxy.Instance.commonProxy.DisplayHint("treasure_hunt_tip2", 255, 255, 255);
            return;
        }
        // The cost is the tag times seekCost. For example, with seekCost 20 the five-search button
        // needs 100 gold, while a single search costs 0 as long as free searches remain.
        int needGole = (int)control.Tag * seekCost;
        if ((int)control.Tag == 1 && _leftFreeCount > 0)
        {//判断免费领取寻宝次数可用
            needGole = 0;
        }
        if (needGole > GameScriptProxy.Instance.commonProxy.GetRoleProperty().GoldCoin)
        {
            GameScriptProxy.Instance.commonProxy.ShowChargeTip();
        }
        else
        {
            Dictionary<string, object> dict = new Dictionary<string, object>()
            {
               {"request",1},
               {"count",control.Tag},  
            };
            // ReceiveHuntMsg is registered again for each send, because it unregisters itself
            // after a successful reply.
            MsgHandler.RegistRequestFun(eMsgRequestType.qmxbRequest, ReceiveHuntMsg);
            GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsQmxbRequest, dict);
            GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
        }
    }

    void ShouMingBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {//帮助活动rule
        GameScriptProxy.Instance.commonProxy.ActivityRuleUIHandleCreate("loulan_desc_title", "loulan_desc_content");
    }

    void YuLanBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // preview_list comes from plus_data in the first reply. HuntPreviewUIHandle shows its
        // values, one row per distinct object_type and attach_type.
        HuntPreviewUIHandle.Create(preview_list);//打开预览面板

    }

    void OnDestroy()
    {
        // Removes both handlers, so a reply that arrives after the panel closes does not reach
        // this component. The static ReceiveMsg is included in case it is still registered.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.qmxbRequest, ReceiveMsg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.qmxbRequest, ReceiveHuntMsg);
    }
}
