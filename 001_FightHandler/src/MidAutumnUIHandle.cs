/*
 * Runs a limited-time shop panel driven by qixiRequest messages from the server. Create shows a
 * wait tip, registers the static ReceiveMsg and sends request 0. A successful reply adds the panel
 * prefab and attaches this component with the reply as msgData. Start then builds one row per
 * goods_list entry and starts a once-a-second countdown. A row's charge button sends request 1
 * with that entry's order, and RefreshMsg updates the clicked row and the coin labels and shows
 * the prize. The buy button compares a stored cost with gold before opening the gift panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class MidAutumnUIHandle : MonoBehaviour
{
    /// <summary>
    /// This is static, so every instance shares it. Start recomputes it from close_time each time a
    /// panel opens.
    /// </summary>
    public static long CountDownTime;

    /// <summary>
    /// Holds the row panel of the last clicked charge button. ChargeBtn_Click sets it before
    /// sending the request, so RefreshMsg knows which row to update.
    /// </summary>
    public dfControl ChargeItem;

    /// <summary>
    /// Holds the icons and charge buttons that AddMidAutumnItem subscribed to, so UnBlindEvent can
    /// detach them.
    /// </summary>
    public List<dfControl> BlindInfo = new List<dfControl>();
    public List<dfControl> BlindCharge = new List<dfControl>();

    private dfButton BuyBtn;
    private dfLabel TotalZhongCoin;
    private dfLabel TotalQiuCoin;
    private dfLabel countDown;

    private dfScrollPanel ContainPanel;

    public static dfControl rootPanel;
    public static MidAutumnUIHandle instance;

    public Dictionary<string, object> msgData;

    public static void Create(dfControl root)
    {
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
        rootPanel = root;
        Dictionary<string, object> dict = new Dictionary<string, object>()
        {
           {"request",0},
           {"order",0},  
        };
        MsgHandler.RegistRequestFun(eMsgRequestType.qixiRequest, ReceiveMsg);
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsQixiRequest, dict);
    }

    public static void ReceiveMsg(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.WaitStop(false);
        GameScriptProxy.Instance.commonProxy.PrintMsg(msg);
        // Any nonzero response_type only shows the not-open hint, and no panel is created.
        int response_type = Convert.ToInt32(msg["response_type"]);
        if (response_type == 0)
        {
            dfControl mainPanel = rootPanel.AddPrefabWithPosition("UIPanel/HuoDong/MidAutumn/MidAutumnPanel", new Vector3(0, 0, 0));
            instance = mainPanel.gameObject.AddComponent<MidAutumnUIHandle>();
            // msgData is set right after AddComponent, and Start runs later, so Start can read it.
            instance.msgData = msg;
            // Unregisters itself so that later qixiRequest replies go to the RefreshMsg that Start
            // registers on the new panel.
            MsgHandler.UnRegistRequestFun(eMsgRequestType.qixiRequest, ReceiveMsg);
        }
        else
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint("not_open_please_wait", 255, 255, 255);
        }
        
    }

    void Start()
    {
        BuyBtn = this.gameObject.FindCtl("Back/BuyBtn") as dfButton;
        TotalZhongCoin = this.gameObject.FindCtl("Back/coin_zhong") as dfLabel;
        TotalQiuCoin = this.gameObject.FindCtl("Back/coin_qiu") as dfLabel;
        countDown = this.gameObject.FindCtl("Back/countdown") as dfLabel;
        ContainPanel = this.gameObject.FindCtl("ContainPanel") as dfScrollPanel;
        BuyBtn.Click += BuyBtn_Click;
        Dictionary<string, object> plusData = msgData["plus_data"] as Dictionary<string, object>;
        // One extra second is added because CountTime decrements before it displays. With
        // close_time 1000 and server time 940 this gives 61, and the first tick, which runs at
        // once, shows 60.
        CountDownTime = plusData["close_time"].ToLong() + 1 - TimeUtil.GetServerStandardTimeStamp();    
        InvokeRepeating("CountTime", 0.0f, 1.0f);
        InintPanel();
    }

    public void InintPanel()
    {
        // RefreshMsg stays registered until OnDestroy, so it handles every later qixiRequest reply
        // while the panel exists.
        MsgHandler.RegistRequestFun(eMsgRequestType.qixiRequest, RefreshMsg);
        RefreshPanel();
    }

    /// <summary>
    /// Detaches the click handlers from every icon and charge button recorded by AddMidAutumnItem,
    /// then empties both lists.
    /// </summary>
    public void UnBlindEvent()
    {
        foreach (var item in BlindInfo)
        {
            item.Click -= HeroIcon_Click;
        }
        BlindInfo.Clear();
        foreach (var item in BlindCharge)
        {
            item.Click -= ChargeBtn_Click;
        }
        BlindCharge.Clear();
    }

    public void RefreshPanel()
    {
        TotalZhongCoin.Text = GameScriptProxy.Instance.commonProxy.GetRoleProperty().QiCoin.ToString();
        TotalQiuCoin.Text = GameScriptProxy.Instance.commonProxy.GetRoleProperty().XiCoin.ToString();
        Dictionary<string, object> plusdata = msgData["plus_data"] as Dictionary<string, object>;
        int buy_bag_cost = plusdata["buy_bag_cost"].ToInt();
        // BuyBtn_Click reads this tag back with an int cast, so it must hold an int.
        BuyBtn.Tag = buy_bag_cost;
        Dictionary<string, object> goodsList = plusdata["goods_list"] as Dictionary<string, object>;
        // Removes the old rows before rebuilding, so the panel ends up with exactly one row per
        // goods_list entry.
        ContainPanel.RemoveAllControl();
        foreach (var item in goodsList)
        {
            this.AddMidAutumnItem(item.Value as Dictionary<string, object>);
        }
    }

    void AddMidAutumnItem(Dictionary<string, object> GoodInfo)
    {
        Dictionary<string, object> Base = GoodInfo["base"] as Dictionary<string, object>;
        dfControl mainPanel = ContainPanel.AddPrefab("UIPanel/HuoDong/MidAutumn/MidAutumnItemPanel");
        dfLabel Name = mainPanel.Find("Name") as dfLabel;
        Name.Text = string.Format(StrDict.GetStr("mid_autumn_name"), GameScriptProxy.Instance.commonProxy.GetObjectName(Base["object_type"].ToInt(), Base["attach_type"].ToInt()), GoodInfo["buy_chance"].ToInt());
        dfSprite HeroIcon = mainPanel.Find("HeroIcon") as dfSprite;
        GameScriptProxy.Instance.commonProxy.SetIcon(HeroIcon, Base["object_type"].ToInt(), Base["attach_type"].ToInt(), false);
        HeroIcon.Click += HeroIcon_Click;
        // The icon's tag carries the base dictionary, which HeroIcon_Click reads back for
        // object_type and attach_type.
        HeroIcon.Tag = Base;
        BlindInfo.Add(HeroIcon);
        dfSprite fragment = HeroIcon.Find("fragment") as dfSprite;
        if (Base["object_type"].ToInt() == 10 || Base["object_type"].ToInt() == 17)
        {//10是英雄碎片，17是折扣宝箱
            fragment.SetVisible(true);
        }
        else
        {
            fragment.SetVisible(false);
        }
        dfLabel countLabel = HeroIcon.Find("num") as dfLabel;
        countLabel.Text = Base["attach_count"].ToString();
        dfButton ChargeBtn = mainPanel.Find("ChargeBtn") as dfButton;
        ChargeBtn.Click += ChargeBtn_Click;
        // The button's tag carries the whole goods entry, because ChargeBtn_Click needs both its
        // order and its base prices.
        ChargeBtn.Tag = GoodInfo;
        // When buy_chance is zero or less, the button is grayed. ChargeBtn_Click then shows a hint
        // instead of sending a request.
        if (GoodInfo["buy_chance"].ToInt() <= 0)
        {//按钮置灰
            ChargeBtn.SetGray(true);
        }
        else
        {
            ChargeBtn.SetGray(false);
        }
        BlindCharge.Add(ChargeBtn);
        //价格
        dfControl CoinQiGroup = mainPanel.Find("coinqi");
        dfLabel CoinQi = CoinQiGroup.Find("free") as dfLabel;
        CoinQi.Text = Base["qi_price"].ToString();
        dfControl CoinXiGroup = mainPanel.Find("coinxi");
        dfLabel CoinXi = CoinXiGroup.Find("free") as dfLabel;
        CoinXi.Text = Base["xi_price"].ToString();
        // When one price is 0, its group is hidden and the other group moves to y 78. For example,
        // qi_price 0 and xi_price 30 shows only the xi group. If both are 0 the first branch runs,
        // so the xi group shows 0. With both prices nonzero, both groups keep the prefab layout.
        if (Base["qi_price"].ToInt() == 0 || Base["xi_price"].ToInt() == 0)
        {
            if (Base["qi_price"].ToInt() == 0)
            {
                CoinQiGroup.SetVisible(false);
                CoinXiGroup.SetVisible(true);
                CoinXiGroup.SetRelativePositionY(78);

            }else{
                CoinQiGroup.SetVisible(true);
                CoinXiGroup.SetVisible(false);
                CoinQiGroup.SetRelativePositionY(78);
            }
        }
    }

    void CountTime()
    {//刷新倒计时
        CountDownTime--;
        if (CountDownTime > 0)
        {
            string timeshow = string.Format(StrDict.GetStr("businessman_countdown"), TimeUtil.CovertSecondsToCountdownStr(CountDownTime, true));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < timeshow.Length; i++)
            {
                sb.Append(timeshow[i]);
                // Appends a line break after every character except inside a run of digits, so the
                // text reads top to bottom with numbers kept whole. For example, "A12" becomes
                // "A", a newline, "12", and a final newline.
                if (timeshow[i] >= '0' && timeshow[i] <= '9' && i < timeshow.Length - 1 && timeshow[i + 1] >= '0' && timeshow[i + 1] <= '9')
                {
                    continue;
                }
                sb.Append('\n');
            }
            countDown.Text = sb.ToString();
        }
        else
        {
            // Once the count reaches 0, the repeating call started in Start is cancelled.
            countDown.Text = "businessman_end";
            CancelInvoke("CountTime");
        }
    }

    void RefreshMsg(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.WaitStop(false);
        int response_type = Convert.ToInt32(msg["response_type"]);
        // A nonzero response_type only ends the wait tip. msgData and the rows keep their previous
        // values.
        if (response_type == 0)
        {
            // Because msgData is replaced here, a later BuyBtn_Click passes the newest server data
            // on.
            msgData = msg;
            if (Convert.ToInt32(msg["request"]) == 1)
            {
                if (Convert.ToInt32(msg["order"]) == 0)
                {//全部中秋佳人礼包
                    List<PrizeTable> DisPrize = new List<PrizeTable>();
                    PrizeTable dfPrize = new PrizeTable();
                    // For order 0 the prize shown is built here with fixed values, not read from
                    // the reply.
                    dfPrize.objectType = 5;
                    dfPrize.attachType = 1110010;
                    dfPrize.attachCount = 1;
                    DisPrize.Add(dfPrize);
                    GameScriptProxy.Instance.commonProxy.DisplayPrize(this.gameObject, DisPrize, "purchase_success");
                }
                else
                {//单个购买
                    List<PrizeTable> DisPrize = new List<PrizeTable>();
                    // If no charge button has been clicked on this panel, ChargeItem is null and
                    // nothing is shown for a single purchase.
                    if (ChargeItem != null)
                    {
                        Dictionary<string, object> plusdata = msgData["plus_data"] as Dictionary<string, object>;
                        Dictionary<string, object> goodsList = plusdata["goods_list"] as Dictionary<string, object>;
                        // goods_list is keyed by the order number as text, so the reply's order is
                        // converted to a string to find the bought entry. Only the clicked row's
                        // name and gray state are updated, not the whole list.
                        Dictionary<string, object> goodInfo = goodsList[Convert.ToInt32(msg["order"]).ToString()] as Dictionary<string, object>;
                        Dictionary<string, object> Base = goodInfo["base"] as Dictionary<string, object>;
                        dfLabel Name = ChargeItem.Find("Name") as dfLabel;
                        Name.Text = string.Format(StrDict.GetStr("mid_autumn_name"), GameScriptProxy.Instance.commonProxy.GetObjectName(Base["object_type"].ToInt(), Base["attach_type"].ToInt()), goodInfo["buy_chance"].ToInt());
                        dfButton ChargeBtn = ChargeItem.Find("ChargeBtn") as dfButton;
                        if (goodInfo["buy_chance"].ToInt() <= 0)
                        {//按钮置灰
                            ChargeBtn.SetGray(true);
                        }
                        else
                        {
                            ChargeBtn.SetGray(false);
                        }
                        PrizeTable dfPrize = new PrizeTable();
                        dfPrize.objectType = Base["object_type"].ToInt();
                        dfPrize.attachType = Base["attach_type"].ToInt();
                        dfPrize.attachCount = Base["attach_count"].ToInt();
                        DisPrize.Add(dfPrize);
                        GameScriptProxy.Instance.commonProxy.DisplayPrize(this.gameObject, DisPrize, "exchange_success");
                    }
                }
                // The coin labels are refreshed after every successful request 1 reply, in both
                // branches.
                TotalZhongCoin.Text = GameScriptProxy.Instance.commonProxy.GetRoleProperty().QiCoin.ToString();
                TotalQiuCoin.Text = GameScriptProxy.Instance.commonProxy.GetRoleProperty().XiCoin.ToString();
            }
        }
    }

    void HeroIcon_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Dictionary<string,object> Info =control.Tag as Dictionary<string,object>;
        GameScriptProxy.Instance.commonProxy.ShowInfo(Info["object_type"].ToInt(), Info["attach_type"].ToInt());
    }

    void ChargeBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // A grayed button, which means no buy_chance is left, only shows a hint.
        if (control.IsGray)
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint("businessman_tip2", 255, 255, 255);
            return;
        }
        Dictionary<string, object> goodInfo = control.Tag as Dictionary<string, object>;
        Dictionary<string,object> Base = goodInfo["base"] as Dictionary<string,object>;
        // Each price is checked against its own coin, so a price of 0 always passes. If either
        // coin is short, a hint is shown and nothing is sent.
        if (Base["qi_price"].ToInt() > GameScriptProxy.Instance.commonProxy.GetRoleProperty().QiCoin || Base["xi_price"].ToInt() > GameScriptProxy.Instance.commonProxy.GetRoleProperty().XiCoin)
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint("mid_autumn_tip3", 255, 255, 255);
            return;
        }
        Dictionary<string, object> dict = new Dictionary<string, object>()
        {
           {"request",1},
           {"order",goodInfo["order"].ToInt()},  
        };
        // Records the clicked row before sending, so RefreshMsg can update that row when the reply
        // comes.
        ChargeItem = control.Parent;
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsQixiRequest, dict);
    }

    void BuyBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The tag holds buy_bag_cost from RefreshPanel. For example, with a cost of 100 and 80
        // gold, the charge tip opens instead of the gift panel.
        if ((int)control.Tag > GameScriptProxy.Instance.commonProxy.GetRoleProperty().GoldCoin)
        {
            GameScriptProxy.Instance.commonProxy.ShowChargeTip();
        }
        else
        {
            MiadAutumnGiftUIHandle.Create(rootPanel,msgData);
        }
    }

    void OnDestroy()
    {
        BuyBtn.Click -= BuyBtn_Click;
        // Only the buy button handler and RefreshMsg are removed here.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.qixiRequest, RefreshMsg);
    }
}
