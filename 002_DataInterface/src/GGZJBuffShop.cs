/*
 * Shows a buff shop panel and lets the player buy buffs for lineup slots. Create instantiates the
 * prefab under a parent control and stores the coin count, shop items, lineup status and buff
 * bonuses. Start then draws the goods and hooks clicks and server replies. Buying takes two steps:
 * clicking an affordable, unsold item stores its number in CurGoodsNO and opens a target picker.
 * There the player toggles slots into TargetList, with a preview of the buff on each slot, and the
 * buy button sends the goods number and the chosen slots. Refresh and purchase replies replace the
 * stored dictionaries and redraw, and OnDestroy unhooks what Start hooked.
 */
using UnityEngine;
using System.Collections.Generic;


public class GGZJBuffShop : MonoBehaviour 
{

    /// <summary>
    /// Goods key of the item being bought; every target-picker method reads BuffShopData through
    /// it, so it must be set before ShowChooseTargetPanel runs.
    /// </summary>
    public string CurGoodsNO = "";
    public int ActivityCoin = 0;
    /// <summary>
    /// Keyed by slot number as a string, each value a map from attribute name to bonus percent, as
    /// ShowAttrValue reads it.
    /// </summary>
    public Dictionary<string, object> BuffPlus = new Dictionary<string, object>();                  //名将BUFF
    /// <summary>
    /// Keyed by slot number as a string, each value holding at least cur_hp and cur_energy, as
    /// ShowHPAndEnergy reads it.
    /// </summary>
    public Dictionary<string, object> LineupSataus = new Dictionary<string,object>();               //我方阵容状态（血蓝）
    public Dictionary<string, object> BuffShopData = new Dictionary<string, object>();              //BUFF商店道具
    /// <summary>
    /// Slot numbers picked as buff targets; only the keys matter, and their count is checked
    /// against the item's count.
    /// </summary>
    public Dictionary<int, bool> TargetList = new Dictionary<int,bool>();                           //选中的目标

    /// <summary>
    /// The fields are assigned right after AddComponent, and Unity calls Start later, so the first
    /// RefreshBuffShopInfo already sees the passed data.
    /// </summary>
    public static void Create(dfControl root, int ActivityCoin, Dictionary<string, object> BuffShopData, Dictionary<string, object> LineupSataus, Dictionary<string, object> BuffPlus)
    {
        GameObject panel = Instantiate(ResourceManager.Instance.LoadResource("UIPanel/GGZJ/GGZJBuffShop")) as GameObject;
        panel.transform.parent = root.transform;
        GGZJBuffShop MyPanel = panel.AddComponent<GGZJBuffShop>();

        MyPanel.ActivityCoin = ActivityCoin;
        MyPanel.BuffPlus = BuffPlus;
        MyPanel.LineupSataus = LineupSataus;

        MyPanel.BuffShopData = BuffShopData;

        // Each panel starts with an empty selection.
        MyPanel.TargetList = new Dictionary<int, bool>();
    }

    //刷新界面
    private void RefreshBuffShopInfo()
    {
        transform.Find("CurCoin/value").GetComponent<dfLabel>().Text = ActivityCoin.ToString();
        transform.Find("RefreshBtn/FefreshCost").GetComponent<dfLabel>().Text = GGZJConfig.RefreshShopCost.ToString();

        // Each key of BuffShopData is used as the goods number in node paths, e.g. key "3" draws
        // into "goods/goods3/price".
        foreach (string order in this.BuffShopData.Keys)
        {
            int price = this.BuffShopData[order].ToMsg()["price"].ToInt();
            gameObject.FindGo(CommonUtil.Strcat("goods/goods{0}/price", order)).GetComponent<dfLabel>().Text = price.ToString();

            bool isSell = this.BuffShopData[order].ToMsg()["is_sell"].ToBool();
            gameObject.FindGo(CommonUtil.Strcat("goods/goods{0}/soldout", order)).GetComponent<dfControl>().IsVisible = !isSell;

            dfButton buynode = gameObject.FindCtl(CommonUtil.Strcat("goods/goods{0}/buy", order)) as dfButton;
            // Grayed when the player can't afford the item or it is sold out; OnClickGoodsBtn
            // repeats the same check before opening the picker.
            buynode.IsGray = !(ActivityCoin >= price && isSell);

            //显示BUFF描述
            string type = this.BuffShopData[order].ToMsg()["type"].ToString();
            gameObject.FindGo(CommonUtil.Strcat("goods/goods{0}/desc", order)).GetComponent<dfLabel>().Text = GetBuffDesc(order);
            gameObject.FindGo(CommonUtil.Strcat("goods/goods{0}/title", order)).GetComponent<dfLabel>().Text = CommonUtil.Strcat("{0}_buff_name", type);

            //显示ICON
            int count = this.BuffShopData[order].ToMsg()["count"].ToInt();
            string Icon = "";
            // Counts 1 and 2 have their own sprite, so type "max_hp" with count 2 gives
            // "max_hp_2", while count 3 or more gives "max_hp_more".
            if (count > 2)
            {
                Icon = CommonUtil.Strcat("{0}_more", type);
            }
            else
            {
                Icon = CommonUtil.Strcat("{0}_{1}", type, count);
            }
            gameObject.FindGo(CommonUtil.Strcat("goods/goods{0}/icon", order)).GetComponent<dfSprite>().SpriteName = Icon;
        } 
    }

    /// <summary>
    /// 获取BUFF描述
    /// </summary>
    private string GetBuffDesc(string order)
    {
        string type = this.BuffShopData[order].ToMsg()["type"].ToString();
        string count = this.BuffShopData[order].ToMsg()["count"].ToString();
        string value = this.BuffShopData[order].ToMsg()["value"].ToString();

        // The localized template for the type gets the count as {0} and the value as {1}; a "%" is
        // then appended to all types except cur_energy, which is shown as a plain amount.
        string desc = string.Format(StrDict.GetStr(CommonUtil.Strcat("{0}_buff_desc", type)), count, value);
        if (type != "cur_energy")
        {
            desc = CommonUtil.Strcat("{0}%", desc);
        }
        return desc;
    }

    //刷新商店
    private void OnRefreshShopRet(Dictionary<string, object> msg)
    {
        // Stops the wait indicator started by the request whatever the result; a nonzero
        // response_type leaves all state unchanged.
        WaitUIHandle.Stop();
        int ret = msg["response_type"].ToInt();
        if (ret == 0)
        {
            this.ActivityCoin = msg["activity_coin"].ToInt();
            // The whole shop is replaced before redrawing.
            this.BuffShopData = msg["buff_shop_data"].ToMsg();
            RefreshBuffShopInfo();
        }
    }

    //购买BUFF返回
    private void OnBuyBuffRet(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        int ret = msg["response_type"].ToInt();
        if (ret == 0)
        {
            this.ActivityCoin = msg["activity_coin"].ToInt();
            // Only the parts present in the reply are replaced. Without new shop data, the bought
            // item is marked unsold locally (as the string "false", read back through ToBool), so
            // its buy button grays out.
            if (msg.ContainsKey("my_buff_plus"))
            {
                this.BuffPlus = msg["my_buff_plus"].ToMsg();
            }
            if (msg.ContainsKey("my_lineup_status"))
            {
                this.LineupSataus = msg["my_lineup_status"].ToMsg();
            }
            if (msg.ContainsKey("buff_shop_data"))
            {
                this.BuffShopData = msg["buff_shop_data"].ToMsg();
            }
            else
            {
                string goodNO = msg["goods_no"].ToString();
                this.BuffShopData[goodNO].ToMsg()["is_sell"] = "false";
            }

            RefreshBuffShopInfo();

            //关闭弹框
            transform.Find("ChooseTargetPanel").GetComponent<dfControl>().IsVisible = false;
        }
    }

    private void OnClickRefreshBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // No request is sent when coins are short; the reply comes back through OnRefreshShopRet,
        // which stops the wait indicator started here.
        if (ActivityCoin >= GGZJConfig.RefreshShopCost)
        {
            WaitUIHandle.Start(20, "wait_server_tip_default");
            Dictionary<string, object> data = new Dictionary<string, object> { { "flag", 0 } };
            Network.SendCommonMsg(eMsgEventID.GGZJRefreshBuffShop, data);
        }
    }

    #region 选择目标相关

    /// <summary>
    /// 显示选择目标界面
    /// </summary>
    private void ShowChooseTargetPanel()
    {
        // The selection is reset each time the picker opens.
        TargetList.Clear();
        int count = this.BuffShopData[CurGoodsNO].ToMsg()["count"].ToInt();
        GameObjectExtensions.FindGo(gameObject, "ChooseTargetPanel/effect").GetComponent<dfLabel>().Text = count.ToString();

        for (int i = 1; i <= GGZJConfig.MaxCortegeCount; i++)
        {
            dfControl choose = gameObject.FindCtl(CommonUtil.Strcat("ChooseTargetPanel/MyLineupPanel/Panel/cortege{0}/choose", i));
            // When the item covers at least as many targets as the lineup has members, every
            // slot's tick is shown and preselected below. Otherwise all ticks stay hidden and the
            // player picks, e.g. count 3 with 5 members preselects none.
            choose.IsVisible = (count >= GameData.EquipCortegeList.Count);
        }
     
        //我方阵容状态
        ShowLineupStatus();
        
        //刷新效果（如果有足够的可选目标，显示）
        if (count >= GameData.EquipCortegeList.Count)
        {
            // This runs after ShowLineupStatus, so each preview drawn by AddClickEffect isn't
            // overwritten by the base values.
            for (int i = 1; i <= GameData.EquipCortegeList.Count; i++)
            {
                TargetList[i] = true;
                AddClickEffect(i);
            }
        }

        dfButton btn = GameObjectExtensions.FindGo(gameObject, "ChooseTargetPanel/MyLineupPanel/BufBtn").GetComponent<dfButton>();
        // The buy button stays gray until the selection is complete.
        btn.IsGray = !CheckTargetCount();

        // The effect label ends up showing the buff description, replacing the count written
        // above.
        GameObjectExtensions.FindGo(this.gameObject, "ChooseTargetPanel/effect").GetComponent<dfLabel>().Text = GetBuffDesc(CurGoodsNO);
    }

    /// <summary>
    /// 显示我方阵容状态(血和蓝)
    /// </summary>
    private void ShowLineupStatus()
    {
        // Unused slots are hidden; each used slot gets its icon and every attribute in AttrList,
        // and the picker is shown last.
        for (int i = 1; i <= GGZJConfig.MaxCortegeCount; i++)
        {
            if (!GameData.EquipCortegeList.ContainsKey(i))
            {
                gameObject.FindCtl(CommonUtil.Strcat("ChooseTargetPanel/MyLineupPanel/Panel/cortege{0}", i)).IsVisible = false;
            }
            else
            {
                //icon
                dfSprite pic = gameObject.FindCtl(CommonUtil.Strcat("ChooseTargetPanel/MyLineupPanel/Panel/cortege{0}/icon", i)) as dfSprite;

                CommonUtil.SetIcon(pic, 4, GameData.EquipCortegeList[i].Config.baseTypeID);

                //显示系数和血量蓝量
                foreach (string attr in GGZJConfig.AttrList)
                {
                    // HP and energy are drawn as fill bars, the other attributes as percent
                    // labels.
                    if (attr == "cur_hp" || attr == "cur_energy")
                    {
                        ShowHPAndEnergy(i, attr);
                    }
                    else
                    {
                        ShowAttrValue(i, attr);
                    }
                }


            }
        }
      
        GameObjectExtensions.FindCtl(gameObject, "ChooseTargetPanel").IsVisible = true;
    }

    //显示生命和能量
    private void ShowHPAndEnergy(int order, string attr, int value = 0)
    {
        // value is the preview bonus added to the current amount. HP is read on a 0–100 scale, so
        // 60 plus a 20 bonus fills 0.8. Energy is divided by MainHeroMaxEnergy for slot 1 and by
        // OtherHeroMaxEnergy for the others, so 500 on slot 2 fills 0.5.
        value += this.LineupSataus[order.ToString()].ToMsg()[attr].ToInt();
        dfSprite node = gameObject.FindCtl(CommonUtil.Strcat("ChooseTargetPanel/MyLineupPanel/Panel/cortege{0}/attr/{1}", order, attr)) as dfSprite;
        if (attr == "cur_hp")
        {
            node.FillAmount = ((float)value) / 100;
        }
        else
        {
            node.FillAmount = ((float)value) / (order == 1 ? GGZJConfig.MainHeroMaxEnergy : GGZJConfig.OtherHeroMaxEnergy);
        }
    }

    //显示属性值
    private void ShowAttrValue(int order, string attr, int value = 0)
    {
        // The stored bonus plus the preview value; a missing slot or attribute counts as 0, e.g. a
        // stored 10 plus a preview of 5 shows "+15%".
        if (this.BuffPlus.ContainsKey(order.ToString()))
        {
            Dictionary<string, object> data = this.BuffPlus[order.ToString()].ToMsg();
            if (data.ContainsKey(attr))
            {
                value += data[attr].ToInt();
            }
        }
        dfLabel node = gameObject.FindCtl(CommonUtil.Strcat("ChooseTargetPanel/MyLineupPanel/Panel/cortege{0}/attr/{1}", order, attr)) as dfLabel;
        node.Text = CommonUtil.Strcat("+{0}%", value);
    }

    //选择目标
    private void OnChooseTarget(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // TabIndex holds the slot number set in RegisterAllEvent.
        int order = control.TabIndex;
        int count = this.BuffShopData[CurGoodsNO].ToMsg()["count"].ToInt();

        // Clicking a selected slot deselects it and restores its base display; an unselected slot
        // is added only while fewer than count are chosen, and further clicks are ignored.
        if (TargetList.ContainsKey(order))
        {
            RemoveClickEffect(order);
            control.Find("choose").IsVisible = false;
            
        }
        else if (TargetList.Count < count)
        {
            AddClickEffect(order);
            control.Find("choose").IsVisible = true;
        }

        dfButton btn = GameObjectExtensions.FindGo(gameObject, "ChooseTargetPanel/MyLineupPanel/BufBtn").GetComponent<dfButton>();
        btn.IsGray = !CheckTargetCount();
    }

    /// <summary>
    /// Marks the slot and redraws only the attribute matching the buff type, with the buff value
    /// added as a preview.
    /// </summary>
    private void AddClickEffect(int i)
    {
        TargetList[i] = true;
        int value =  this.BuffShopData[CurGoodsNO].ToMsg()["value"].ToInt();
        string type = this.BuffShopData[CurGoodsNO].ToMsg()["type"].ToString();
   
        if (type == "cur_hp" || type == "cur_energy")
        {
            ShowHPAndEnergy(i, type, value);
        }
        else
        {
            ShowAttrValue(i, type, value);
        }
    }

    /// <summary>
    /// Unmarks the slot and redraws that attribute without the bonus.
    /// </summary>
    private void RemoveClickEffect(int i)
    {
        TargetList.Remove(i);
        string type = this.BuffShopData[CurGoodsNO].ToMsg()["type"].ToString();

        if (type == "cur_hp" || type == "cur_energy")
        {
            ShowHPAndEnergy(i, type);
        }
        else
        {
            ShowAttrValue(i, type);
        }
    }

    private bool CheckTargetCount()
    {
        int targetCount = this.TargetList.Count;
        int count = this.BuffShopData[CurGoodsNO].ToMsg()["count"].ToInt();
        // The selection is complete when it matches the item's count, or when it covers the whole
        // lineup because the item allows more targets than there are members, e.g. count 3 with 2
        // members needs only 2.
        if (targetCount == count || targetCount == GameData.EquipCortegeList.Count)
        {
            return true;
        }

        return false;
    }

    //提交目标
    private void OnClickBuyBuffBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Guards against a click on the grayed button.
        if (!CheckTargetCount())
        {
            return;
        }

        //拼装数据
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // Slot numbers are joined with a trailing "|", e.g. slots 1 and 3 give "1|3|".
        foreach (int order in TargetList.Keys)
        {
            sb.Append(order);
            sb.Append("|");
        }

        WaitUIHandle.Start(20, "wait_server_tip_default");
        Dictionary<string, object> data = new Dictionary<string, object> {{"goods_no", CurGoodsNO},{"target", sb}};
        Network.SendCommonMsg(eMsgEventID.GGZJBuyBuff, data);
    }

    #endregion

    //购买BUFF
    private void OnClickGoodsBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Tag holds the goods number set in RegisterAllEvent.
        int price = this.BuffShopData[control.Tag.ToString()].ToMsg()["price"].ToInt();
        bool isSell = this.BuffShopData[control.Tag.ToString()].ToMsg()["is_sell"].ToBool();

        if (ActivityCoin < price || !isSell)
        {
            return;
        }

        this.CurGoodsNO = control.Tag.ToString();
        ShowChooseTargetPanel();
    }

    private void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Destroying the panel runs OnDestroy, which unhooks every handler.
        Destroy(gameObject);
    }

    private void OnCloseChoosePanel(dfControl control, dfMouseEventArgs mouseEvent)
    {
        transform.Find("ChooseTargetPanel").GetComponent<dfControl>().IsVisible = false;
    }

    /// <summary>
    /// Buy buttons are tagged with goods numbers 1..BuffShopCount and lineup slots get their slot
    /// number in TabIndex; OnClickGoodsBtn and OnChooseTarget depend on these.
    /// </summary>
    private void RegisterAllEvent()
    {
        transform.Find("close").GetComponent<dfControl>().Click += OnClickCloseBtn;
        transform.Find("RefreshBtn").GetComponent<dfControl>().Click += OnClickRefreshBtn;

        transform.Find("ChooseTargetPanel/close").GetComponent<dfControl>().Click += OnCloseChoosePanel;
        transform.Find("ChooseTargetPanel/MyLineupPanel/BufBtn").GetComponent<dfControl>().Click += OnClickBuyBuffBtn;


        for (int i = 1; i <= GGZJConfig.BuffShopCount; i++)
        {
            dfControl btn = gameObject.FindCtl(CommonUtil.Strcat("goods/goods{0}/buy", i));
            btn.Tag = i.ToString();
            btn.Click += OnClickGoodsBtn;
        }

        //我方军团
        for (int i = 1; i <= GGZJConfig.MaxCortegeCount; i++)
        {
            dfControl pic = gameObject.FindCtl(CommonUtil.Strcat("ChooseTargetPanel/MyLineupPanel/Panel/cortege{0}", i));
            pic.TabIndex = i;
            pic.Click += OnChooseTarget;
        }

        // Server replies for refresh and purchase are routed to this panel.
        MsgHandler.RegistRequestFun(eMsgRequestType.eCommonRefreshBuffShop, OnRefreshShopRet);
        MsgHandler.RegistRequestFun(eMsgRequestType.eCommonBuy, OnBuyBuffRet);

    }

    /// <summary>
    /// Mirrors RegisterAllEvent, so any handler added there must also be removed here.
    /// </summary>
    private void OnDestroy()
    {
        transform.Find("close").GetComponent<dfControl>().Click -= OnClickCloseBtn;
        transform.Find("RefreshBtn").GetComponent<dfControl>().Click -= OnClickRefreshBtn;

        transform.Find("ChooseTargetPanel/close").GetComponent<dfControl>().Click -= OnCloseChoosePanel;
        transform.Find("ChooseTargetPanel/MyLineupPanel/BufBtn").GetComponent<dfControl>().Click -= OnClickBuyBuffBtn;


        for (int i = 1; i <= GGZJConfig.BuffShopCount; i++)
        {
            dfControl btn = gameObject.FindCtl(CommonUtil.Strcat("goods/goods{0}/buy", i));
            btn.Click -= OnClickGoodsBtn;
        }

        //我方军团
        for (int i = 1; i <= GGZJConfig.MaxCortegeCount; i++)
        {
            dfControl pic = gameObject.FindCtl(CommonUtil.Strcat("ChooseTargetPanel/MyLineupPanel/Panel/cortege{0}", i));
            pic.Click -= OnChooseTarget;
        }


        MsgHandler.UnRegistRequestFun(eMsgRequestType.eCommonRefreshBuffShop, OnRefreshShopRet);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eCommonBuy, OnBuyBuffRet);

    }

	// Use this for initialization
	void Start () 
    {
        // The goods are drawn before the handlers are hooked, and BringToFront puts the panel
        // above its siblings.
        RefreshBuffShopInfo();

        RegisterAllEvent();
	
	    gameObject.GetComponent<dfControl>().BringToFront();
	}

}
