/*
 * Shows a three-tier group-buy panel where the player buys a discounted bag at one tier and claims
 * up to four prizes as that tier's purchase count passes thresholds. Create stores the parent
 * control, sends request 1 and waits for the reply. The static RecvInitResult then builds the
 * panel prefab, attaches this component and calls Init with the reply. Init parses all three tiers
 * into levels, wires the controls, shows tier 0, registers RecvResult for later replies and starts
 * the countdown. Buy sends request 2 and GetReward sends request 3, and RecvResult re-parses the
 * replied tier and redraws it through changeLevel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GroupBuying : MonoBehaviour
{
    /// <summary>
    /// Parsed state of one tier; levels holds indexes 0 to 2, which match the server keys "1" to
    /// "3" and the lowPanel, midPanel and highPanel controls.
    /// </summary>
    private class SelectLevel
    {
        public string name;
        /// <summary>
        /// Purchases made at this tier, from buy_frequency in role_data.buy_info; the chances left
        /// are buyChance minus buyTime.
        /// </summary>
        public int buyTime;
        /// <summary>
        /// Purchase limit read from the role's service data entry; Init and RecvResult store the
        /// same value for every tier.
        /// </summary>
        public int buyChance;
        /// <summary>
        /// One flag per prize slot, true only when get_prize_flag holds a true entry for that
        /// 1-based key; missing keys stay false.
        /// </summary>
        public bool[] rewardBought;
        public int priceBefore;
        public int priceAfter;
        public Dictionary<string, object> ware;
        public Dictionary<string, object> prizeList;
        /// <summary>
        /// Four purchase-count thresholds from group_limit keys "1" to "4"; prize i unlocks once
        /// totalBuyTime reaches targetNumber[i].
        /// </summary>
        public int[] targetNumber = new int[4];
        /// <summary>
        /// Count read from group_data for this tier, separate from the role's own buyTime; it is
        /// compared against targetNumber.
        /// </summary>
        public int totalBuyTime;
        /// <summary>
        /// Highlight child that is visible only for the tier currently on screen.
        /// </summary>
        public dfControl selected;
    }
    /// <summary>
    /// UI parts of one of the four prize slots; changeLevel switches their visibility between
    /// locked, claimable and received.
    /// </summary>
    private class Reward
    {
        public dfControl getBtn;
        public dfControl received;
        public dfLabel desc;
        public dfLabel count;
        public dfControl shade;
        public dfSprite icon;
    }
    /// <summary>
    /// Item identity stored in an icon's Tag, so ShowDetail can open the info for whichever icon
    /// was clicked.
    /// </summary>
    private class ItemTag
    {
        public int objectType;
        public int attachType;
        public ItemTag(int o, int a)
        {
            objectType = o;
            attachType = a;
        }
    }

    /// <summary>
    /// Parent control saved by Create and used by RecvInitResult to add the panel; it is static
    /// because both run before any instance exists.
    /// </summary>
    static private dfControl root;
    private dfControl groupBuyingPanel;
    private dfControl mainPanel;
    private dfSprite favorPanel;
    private dfSprite favorIcon;
    private dfSprite favorIconFrame;
    private dfLabel priceBefore;
    private dfLabel priceAfter;
    private dfLabel favorItemName;
    private dfLabel favorItemCount;
    private dfLabel timeLeft;
    private dfLabel countDown;
    private dfLabel tip;
    private dfButton buyBtn;
    /// <summary>
    /// Index into levels of the tier on screen; Buy and GetReward send it plus one as grade.
    /// </summary>
    private int currentLevel;
    /// <summary>
    /// Seconds left until close_time. countDownTick decrements it, and Buy and GetReward refuse to
    /// send when it is zero or less.
    /// </summary>
    private long countDownTime;

    /// <summary>
    /// Prefixes used both to find the tier panels and to build the favor and frame sprite names, so
    /// their order matches server keys 1 to 3.
    /// </summary>
    private readonly string[] levelTag = { "low", "mid", "high" };
    private SelectLevel[] levels = new SelectLevel[3];
    private Reward[] rewards = new Reward[4];

	/// <summary>
	/// Expects the reply to request 1, whose plus_data holds group_data, role_data.buy_info and
	/// tuangou_detials, each keyed "1" to "3"; a missing key throws.
	/// </summary>
	private void Init(Dictionary<string, object> msg)
    {
        groupBuyingPanel = gameObject.GetComponent<dfControl>();

        #region 获取数据
        Dictionary<string, object> groupData = ((Dictionary<string, object>)msg["plus_data"])["group_data"] as Dictionary<string, object>;
        Dictionary<string, object> info = (Dictionary<string, object>)msg["plus_data"];
        info = info["role_data"] as Dictionary<string, object>;
        info = info["buy_info"] as Dictionary<string, object>;
        Dictionary<string, object> detail = (Dictionary<string, object>)msg["plus_data"];
        detail = detail["tuangou_detials"] as Dictionary<string, object>;
        // Tier i is stored under the string key i+1 in every server map.
        for (int i = 0; i < 3; ++i)
        {
            SelectLevel level = new SelectLevel();

            Dictionary<string, object> taskInfo = info[(i + 1).ToString()] as Dictionary<string, object>;
            Dictionary<string, object> taskDetail = detail[(i + 1).ToString()] as Dictionary<string, object>;
            
            level.buyTime = taskInfo["buy_frequency"].ToInt();
            Dictionary<string, object> serviceData = GameScriptProxy.Instance.gameDataProxy.ServiceData()[1] as Dictionary<string, object>;
            Dictionary<string, object> roleInfo = serviceData[GameScriptProxy.Instance.gameDataProxy.GetRoleProperty(10).ToString()] as Dictionary<string, object>;
            level.buyChance = System.Convert.ToInt32(roleInfo[39.ToString()]);
            level.prizeList = taskDetail["group_prize"] as Dictionary<string, object>;
            Dictionary<string, object> limit = taskDetail["group_limit"] as Dictionary<string, object>;
            for (int j = 0; j < level.targetNumber.Length; j++)
            {
                level.targetNumber[j] = limit[(j + 1).ToString()].ToInt();
            }
            level.rewardBought = new bool[4];
            Dictionary<string, object> rewardInfo = taskInfo["get_prize_flag"] as Dictionary<string, object>;
            for (int j = 0; j < level.rewardBought.Length; j++)
            {
                if (rewardInfo.ContainsKey((j + 1).ToString()))
                {
                    if (rewardInfo[(j + 1).ToString()].ToBool())
                    {
                        level.rewardBought[j] = true;
                    }
                }
            }
            level.priceBefore = taskDetail["origin_price"].ToInt();
            level.priceAfter = taskDetail["real_price"].ToInt();
            level.ware = (taskDetail["gift_bag"] as Dictionary<string, object>)["1"] as Dictionary<string, object>;
            level.totalBuyTime = groupData[(i + 1).ToString()].ToInt();

            dfControl select = groupBuyingPanel.Find(levelTag[i] + "Panel");
            level.selected = select.Find("Selected");
            level.selected.IsVisible = false;
            // The tier index goes into Tag so the shared SwitchLevel handler knows which panel was
            // clicked.
            select.Tag = i;
            select.Click += SwitchLevel;
            levels[i] = level;
        }

        #endregion

        long currentTime = TimeUtil.GetServerStandardTimeStamp();
        long endTime =(msg["plus_data"] as Dictionary<string, object>)["close_time"].ToLong();
        // Example: a close_time of 5000 and a server time of 4400 give 600, so the countdown runs
        // for 600 one-second ticks.
        countDownTime = endTime - currentTime;
        
        mainPanel = groupBuyingPanel.Find("MainPanel");
        favorPanel = mainPanel.Find("Favor") as dfSprite;
        favorIcon = mainPanel.Find("FavorIcon") as dfSprite;
        favorIconFrame = favorIcon.Find("FavorIconFrame") as dfSprite;
        priceBefore = favorPanel.Find("PriceBefore") as dfLabel;
        priceAfter = favorPanel.Find("PriceAfter") as dfLabel;
        favorItemName = favorPanel.Find("Name") as dfLabel;
        favorItemCount = favorPanel.Find("FavorItemCount") as dfLabel;
        timeLeft = favorPanel.Find("TimeLeft") as dfLabel;
        countDown = groupBuyingPanel.Find("CountDown") as dfLabel;
        tip = groupBuyingPanel.Find("Tip") as dfLabel;
        buyBtn = groupBuyingPanel.Find("BuyBtn") as dfButton;

        favorIcon.Click += ShowDetail;
        buyBtn.Text = StrDict.GetStr("huodong_button1");
        buyBtn.Click += Buy;

        for (int i = 0; i < 4; ++i)
        {
            Reward reward = new Reward();
            dfControl rewardObj = mainPanel.Find("Reward" + (i + 1).ToString());
            reward.getBtn = rewardObj.Find("Get");
            reward.received = rewardObj.Find("Received");
            reward.shade = rewardObj.Find("Shade");
            reward.desc = rewardObj.Find("Desc") as dfLabel;
            reward.count = rewardObj.Find("Count") as dfLabel;
            reward.icon = rewardObj.Find("Icon") as dfSprite;
            (reward.getBtn as dfButton).Text = StrDict.GetStr("lingqu");
            // All four Get buttons share GetReward; the slot each one claims comes from the Tag
            // that changeLevel sets.
            reward.getBtn.Click += GetReward;
            reward.icon.Click += ShowDetail;
            rewards[i] = reward;
        }

        // currentLevel is set first because changeLevel hides the previous tier's highlight before
        // it shows the new one.
        currentLevel = 0;
        changeLevel(0);

        // From here on, replies to groupBuying requests go to RecvResult; RecvInitResult has
        // already unregistered itself.
        MsgHandler.RegistRequestFun(eMsgRequestType.groupBuying, new MsgHandler.MsgEventHandler(RecvResult));
        StartCoroutine(countDownTick());
	}

    /// <summary>
    /// Updates the countdown label once per second until countDownTime reaches zero, then shows the
    /// ended text; if the time was already zero or negative, the ended text appears at once.
    /// </summary>
    IEnumerator countDownTick()
    {
        while (countDownTime > 0)
        {
            countDown.Text = StrDict.GetStr("activity_countdown") + TimeUtil.CovertSecondsToCountdownStr(countDownTime, false);
            yield return new WaitForSeconds(1.0f);
            --countDownTime;
        }
        countDown.Text = StrDict.GetStr("activity_ended");
    }

    /// <summary>
    /// Removes the RecvResult registration made in Init, so later replies are not routed to this
    /// destroyed panel.
    /// </summary>
    void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.groupBuying, new MsgHandler.MsgEventHandler(RecvResult));
    }

    /// <summary>
    /// Clicking the tier that is already selected does nothing; otherwise the panel redraws for the
    /// tier stored in the clicked control's Tag.
    /// </summary>
    public void SwitchLevel(dfControl control, dfMouseEventArgs mouseEvent)
    {
        int id = (int)control.Tag;
        if (currentLevel != id)
        {
            changeLevel(id);
        }
    }

    public void ShowDetail(dfControl control, dfMouseEventArgs args)
    {
        // Tag holds the ItemTag that changeLevel assigned to this icon for the current tier.
        ItemTag item = (ItemTag)control.Tag;
        GameScriptProxy.Instance.commonProxy.ShowInfo(item.objectType, item.attachType);
    }

    /// <summary>
    /// Checks run in this order: activity ended, no purchases left, not enough gold. Request 2 is
    /// sent for the current tier only when all three pass.
    /// </summary>
    public void Buy(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (countDownTime <= 0)
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("activity_ended"), 255, 255, 255);
            return;
        }
        // Example: a buyChance of 3 and a buyTime of 3 leave 0, so the depleted hint is shown and
        // nothing is sent.
        if (levels[currentLevel].buyChance - levels[currentLevel].buyTime <= 0)
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("groupbuying_depleted"), 255, 255, 255);
            return;
        }

        if (levels[currentLevel].priceAfter > GameScriptProxy.Instance.commonProxy.GetRoleProperty().GoldCoin)
        {
            GameScriptProxy.Instance.commonProxy.ShowChargeTip();
            return;
        }

        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg["request"] = 2;
        msg["grade"] = currentLevel + 1;
        msg["order"] = 0;

        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsGroupBuying, msg);
        // Shows the waiting indicator until RecvResult calls WaitStop.
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
    }

    public void GetReward(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (countDownTime <= 0)
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("activity_ended"), 255, 255, 255);
            return;
        }
        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg["request"] = 3;
        msg["grade"] = currentLevel + 1;
        // The Tag is the 1-based prize slot, which changeLevel sets only for claimable slots;
        // RecvResult uses the echoed order as the group_prize key.
        msg["order"] = (int)control.Tag;

        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsGroupBuying, msg);
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
    }

    /// <summary>
    /// On response_type 0, the replied tier is re-parsed in full from plus_data and redrawn, then
    /// the obtained items are shown; any other response only closes the waiting indicator.
    /// </summary>
    public void RecvResult(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.WaitStop(false);
        int res = msg["response_type"].ToInt();
        if(res == 0)
        {
            Dictionary<string,object> groupInfo= (msg["plus_data"] as Dictionary<string,object>)["group_data"] as Dictionary<string,object>;
            Dictionary<string,object> info=  (msg ["plus_data"] as Dictionary<string,object>) ["role_data"] as Dictionary<string,object>;
            info = info["buy_info"] as Dictionary<string, object>;
            Dictionary<string,object> detail=  (((msg ["plus_data"] as Dictionary<string,object>)["tuangou_detials"] )as Dictionary<string,object>);
            // grade comes back 1-based; subtracting one gives the levels index, and the panel
            // switches to that tier.
            int grade = msg["grade"].ToInt() - 1;
            Dictionary<string, object> taskInfo = info[(grade + 1).ToString()] as Dictionary<string, object>;
            Dictionary<string, object> taskDetail = detail[(grade + 1).ToString()] as Dictionary<string, object>;
            SelectLevel level = levels[grade];
            level.buyTime = taskInfo["buy_frequency"].ToInt();
            Dictionary<string, object> serviceData = GameScriptProxy.Instance.gameDataProxy.ServiceData()[1] as Dictionary<string, object>;
            Dictionary<string, object> roleInfo = serviceData[GameScriptProxy.Instance.gameDataProxy.GetRoleProperty(10).ToString()] as Dictionary<string, object>;
            level.buyChance = System.Convert.ToInt32(roleInfo[39.ToString()]);
            // A fresh array is built so that flags absent from the reply are false.
            level.rewardBought = new bool[4];
            Dictionary<string, object> rewardInfo = taskInfo["get_prize_flag"] as Dictionary<string, object>;
            for (int j = 0; j < level.rewardBought.Length; j++)
            {
                if (rewardInfo.ContainsKey((j + 1).ToString()))
                {
                    if (rewardInfo[(j + 1).ToString()].ToBool())
                    {
                        level.rewardBought[j] = true;
                    }
                }
            }
            level.priceBefore = taskDetail["origin_price"].ToInt();
            level.priceAfter = taskDetail["real_price"].ToInt();
            level.ware = (taskDetail["gift_bag"] as Dictionary<string, object>)["1"] as Dictionary<string, object>;
            level.prizeList = taskDetail["group_prize"] as Dictionary<string, object>;
            Dictionary<string, object> limit = taskDetail["group_limit"] as Dictionary<string, object>;
            for (int j = 0; j < level.targetNumber.Length; j++)
            {
                level.targetNumber[j] = limit[(j + 1).ToString()].ToInt();
            }
            level.totalBuyTime = groupInfo[(grade + 1).ToString()].ToInt();
            // changeLevel makes the replied tier current and refreshes its prices, remaining
            // chances, tip and prize slots.
            changeLevel(grade);

            // Request 2 is a purchase, so the whole gift_bag is shown; any other request reaching
            // this point is a prize claim and shows only the group_prize entry for the echoed
            // order.
            if (msg["request"].ToInt() == 2)
            {
                GameScriptProxy.Instance.commonProxy.DisplayPrizeWithWebData(groupBuyingPanel.gameObject, taskDetail["gift_bag"] as Dictionary<string, object>, StrDict.GetStr("getprice"));
            }
            else
            {
                int order = msg["order"].ToInt();
                Dictionary<string, object> prizeMap = new Dictionary<string, object>();
                // The single prize is wrapped under key "1", which gives DisplayPrizeWithWebData
                // the same keyed-map shape as gift_bag.
                prizeMap.Add("1", (taskDetail["group_prize"] as Dictionary<string, object>)[order.ToString()]);
                GameScriptProxy.Instance.commonProxy.DisplayPrizeWithWebData(groupBuyingPanel.gameObject, prizeMap, StrDict.GetStr("getprice"));
            }
        }
    }
	
    /// <summary>
    /// Redraws every tier-dependent control from levels[newLevel] and makes that tier current; it
    /// reads the old currentLevel first so it can hide that tier's highlight.
    /// </summary>
    void changeLevel(int newLevel)
    {
        levels[currentLevel].selected.IsVisible = false;
        currentLevel = newLevel;
        levels[currentLevel].selected.IsVisible = true;
        favorPanel.SpriteName = levelTag[currentLevel] + "favor";
        favorIconFrame.SpriteName = levelTag[currentLevel] + "frame";
        mainPanel.ZOrder = currentLevel;
        SelectLevel level = levels[currentLevel];
        priceBefore.Text = StrDict.GetStr("original_price") + level.priceBefore.ToString();
        priceAfter.Text = StrDict.GetStr("sale_price") + level.priceAfter.ToString();
        favorItemName.Text = GameScriptProxy.Instance.commonProxy.GetObjectName(level.ware["object_type"].ToInt(), level.ware["attach_type"].ToInt());
        GameScriptProxy.Instance.commonProxy.SetIcon(favorIcon, level.ware["object_type"].ToInt(), level.ware["attach_type"].ToInt(), false);
        favorItemCount.Text = level.ware["attach_count"].ToString();
        timeLeft.Text = StrDict.GetStr("buy_chance_left").Replace("{0}", (level.buyChance - level.buyTime).ToString());
        favorIcon.Tag = new ItemTag(level.ware["object_type"].ToInt(), level.ware["attach_type"].ToInt());
        // Greys the buy button when no chances remain; Buy still checks the count again on click.
        buyBtn.IsGray = level.buyChance <= level.buyTime;

        // The tip names the first threshold not yet reached. Example: a totalBuyTime of 30 with
        // targets 10, 50, 100 and 200 stops at 50 and shows 30 bought, 20 more needed and a target
        // of 50.
        for (int i = 0; i < 4; ++i)
        {
            if (level.totalBuyTime < level.targetNumber[i])
            {
                tip.Text = string.Format(StrDict.GetStr("groupbuying_tip"), 
                    level.totalBuyTime.ToString(), (level.targetNumber[i] - level.totalBuyTime).ToString(), level.targetNumber[i].ToString());
                break;
            }
        }
        // Once the last threshold is reached, the loop sets no text and the all-reached tip is
        // shown instead.
        if (level.totalBuyTime >= level.targetNumber[3])
        {
            tip.Text = string.Format(StrDict.GetStr("groupbuying_tip2"), level.totalBuyTime.ToString());
        }

        for (int i = 0; i < 4; ++i)
        {
            Reward reward = rewards[i];
            // Prize slot i reads group_prize key i+1, and its icon's Tag is refreshed so
            // ShowDetail shows this tier's item.
            Dictionary<string, object> ware = level.prizeList[(i + 1).ToString()] as Dictionary<string, object>;
            GameScriptProxy.Instance.commonProxy.SetIcon(reward.icon, ware["object_type"].ToInt(), ware["attach_type"].ToInt(), false);
            reward.count.Text = ware["attach_count"].ToString();
            reward.icon.Tag = new ItemTag(ware["object_type"].ToInt(), ware["attach_type"].ToInt());

            // Each slot shows one state: received when already claimed, locked with shade and
            // target text while totalBuyTime is below its threshold, and otherwise the Get button.
            if (level.rewardBought[i])
            {
                reward.desc.IsVisible = false;
                reward.getBtn.IsVisible = false;
                reward.shade.IsVisible = false;
                reward.received.IsVisible = true;
            }
            else
            {
                if (level.totalBuyTime < level.targetNumber[i])
                {
                    reward.desc.IsVisible = true;
                    reward.getBtn.IsVisible = false;
                    reward.shade.IsVisible = true;
                    reward.received.IsVisible = false;
                    reward.desc.Text = StrDict.GetStr("groupbuying_prize").Replace("{0}", level.targetNumber[i].ToString());
                }
                else
                {
                    reward.desc.IsVisible = false;
                    reward.getBtn.IsVisible = true;
                    reward.shade.IsVisible = false;
                    reward.received.IsVisible = false;
                    // The 1-based slot number becomes the order that GetReward sends.
                    reward.getBtn.Tag = i + 1;
                }
            }
        }
    }

    /// <summary>
    /// Handles the reply to Create's request 1. It unregisters itself so that later groupBuying
    /// replies reach only the instance's RecvResult, adds the panel prefab under root and
    /// initialises the new component with the reply.
    /// </summary>
    public static void RecvInitResult(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.WaitStop(false);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.groupBuying, new MsgHandler.MsgEventHandler(RecvInitResult));
        dfControl panel = root.AddPrefabWithPosition("UIPanel/HuoDong/GroupBuying/GroupBuyingPanel", new Vector3(0, 0, 0));
        GroupBuying cmp = panel.gameObject.AddComponent<GroupBuying>();
        cmp.Init(msg);
    }

    /// <summary>
    /// Saves the parent, sends request 1 for grade 1 and shows the waiting indicator. The reply
    /// goes to RecvInitResult, which is registered here after an unregister aimed at any
    /// registration left by an earlier call.
    /// </summary>
    static public void Create(dfControl r)
    {
        root = r;
        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg["request"] =  1;
        msg["grade"] = 1;
        msg["order"] = 0;

        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsGroupBuying, msg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.groupBuying, new MsgHandler.MsgEventHandler(RecvInitResult));
        MsgHandler.RegistRequestFun(eMsgRequestType.groupBuying, new MsgHandler.MsgEventHandler(RecvInitResult));
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
    }
}
