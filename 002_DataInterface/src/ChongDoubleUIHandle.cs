/*
 * Shows the double-charge event: its date range, four daily time slots with a highlight on the
 * slot that contains the server time, and rank buttons that open a per-slot leaderboard popup.
 * Awake registers the response handler, sends the data request and caches the slot controls under
 * the keys "1" to "4". OnGetChongDouble reads the time_len and top_list entries with those same
 * keys. It fills the labels and wires each rank button, storing that slot's ranking dictionary in
 * Tag. showRankPop builds at most one popup at a time, and OnClickCloseBtn destroys it so another
 * can open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/**
* 充值双倍UI
*/

public class ChongDoubleUIHandle : MonoBehaviour {

    /// <summary>
    /// Set by Create and passed on to the charge screen.
    /// </summary>
    dfControl RootPanel
    {
        get;
        set;
    }

    dfControl selfControl
    {
        get;
        set;
    }

    
    
    Dictionary<string, object> rankMsg;
    dfButton closeBtn;
    dfLabel ActiveTime;
    dfButton ChargeBtn;
    Dictionary<string, dfLabel> TimeLabels;
    Dictionary<string, dfButton> RankBtns;
    Dictionary<string, dfSprite> ActiveSprites;
    /// <summary>
    /// Non-null while a rank popup is open; showRankPop refuses to open a second one.
    /// </summary>
    dfControl RankPop;


    public static void Create(dfPanel contentPanel, dfControl rootPanel)
    {
        dfControl panel = contentPanel.AddPrefabConcentric("UIPanel/HuoDong/ChongDouble/ChongDouble");
        // On an active object, Unity runs Awake inside AddComponent, before these two properties
        // are assigned. Code that needs them must run from Start or later.
        ChongDoubleUIHandle ui = panel.gameObject.AddComponent<ChongDoubleUIHandle>();
        ui.RootPanel = rootPanel;
        ui.selfControl = panel;
    }

	void Awake()
	{
        //<-------------注册服务器响应函数--------------->
        MsgHandler.RegistRequestFun(eMsgRequestType.eReqReward_DoubleReward, OnGetChongDouble);

        //<-------------发送获取充值双倍数据信息请求--------------->

		Network.SendCommonMsg(eMsgEventID.Event_Packet_DoubleReward,  new Dictionary<string, object> {{"flag", 0}});
       

        //获取活动时间Label及排行按钮
        TimeLabels = new Dictionary<string, dfLabel>();

        RankBtns = new Dictionary<string, dfButton>();
        ActiveSprites = new Dictionary<string, dfSprite>();
        // The keys are the strings "1" to "4", and each child path ends in the same number, e.g.
        // RankBtns/RankBtn2 under key "2".
        for (int i = 1; i < 5; i++)
        {
            RankBtns.Add(i.ToString(), transform.Find("RankBtns/RankBtn" + i).GetComponent<dfButton>());
            TimeLabels.Add(i.ToString(), transform.Find("Times/TimeLabel" + i).GetComponent<dfLabel>());
            ActiveSprites.Add(i.ToString(), transform.Find("Actives/ActiveSprite" + i).GetComponent<dfSprite>());
        }
        ActiveTime = transform.Find("ActiveTime").GetComponent<dfLabel>();

        ChargeBtn = transform.Find("ChargeBtn").GetComponent<dfButton>();
        
	}

    void Start()
    {
        ChargeBtn.Click += clickEventHandler;
    }

	// Update is called once per frame
	void Update () {
    }

    public void updateRankPanel(Dictionary<string, object> msg)
    {
    }

    public void OnGetChongDouble(Dictionary<string, object> msg)
    {
        Print.P(msg);
        int response_type = MsgValueExtensions.ToInt(msg["response_type"]);
        // Any nonzero response_type leaves the screen unchanged.
        if (response_type != 0)
        {
            return;
        }

        
        DateTime begintime = CommonUtil.timeStampToDateTime(msg["begin_time"].ToString());
        DateTime closetime = CommonUtil.timeStampToDateTime(msg["close_time"].ToString());
        DateTime servertime = CommonUtil.timeStampToDateTime(msg["server_time"].ToString());
        // Only the dates are shown: begin and close days, each formatted as year.month.day and
        // joined by a separator.
        string activeTime = String.Format("{0:yyyy.MM.dd}", begintime) + "——" + String.Format("{0:yyyy.MM.dd}", closetime);

        ActiveTime.Text = activeTime;



        Dictionary<string, object> timeLens = (Dictionary<string, object>)msg["time_len"]; //字典timeLens包含key 1——4的四个时间段的键值对
        Dictionary<string, object> topData = (Dictionary<string, object>)msg["top_list"];

        for (int i = 1; i < 5; i++)
        {

            Dictionary<string, object> timeLen = (Dictionary<string, object>)timeLens[i.ToString()]; //字典timeLen包含前后时间的两个键值对


            Dictionary<string, object> start = (Dictionary<string, object>)timeLen["start_time"];
            Dictionary<string, object> end = (Dictionary<string, object>)timeLen["end_time"];

            // Minutes below 10 are zero-padded and hours are not, so hour 9, minute 5 gives
            // "9:05".
            string start_hm = start["hour"].ToString() + ":" + (MsgValueExtensions.ToInt(start["min"]) < 10 ? "0" + MsgValueExtensions.ToInt(start["min"]) : start["min"].ToString());
            string end_hm = end["hour"].ToString() + ":" + (MsgValueExtensions.ToInt(end["min"]) < 10 ? "0" + MsgValueExtensions.ToInt(end["min"]) : end["min"].ToString());
            string timeBlock = start_hm + "——" + end_hm;
            TimeLabels[i.ToString()].Text = timeBlock;


            //判断每个时间段label是否要加发光背景

            string h = servertime.ToString("HH");
            string m = servertime.ToString("mm");

            bool isActive = false;
            // The server time and the slot bounds are compared as minutes since midnight; 13:05
            // becomes 785. Both bounds are inclusive. A slot whose end is earlier than its start
            // never matches.
            int serverMinute = MsgValueExtensions.ToInt(h) * 60 + MsgValueExtensions.ToInt(m);
            int startMinute = MsgValueExtensions.ToInt(start["hour"]) * 60 + MsgValueExtensions.ToInt(start["min"]);
            int endMinute = MsgValueExtensions.ToInt(end["hour"]) * 60 + MsgValueExtensions.ToInt(end["min"]);
            

            if (serverMinute >= startMinute && serverMinute <= endMinute) { isActive = true; }


            if (isActive)
            {
                ActiveSprites[i.ToString()].IsVisible = true;
            }
            else
            {
                ActiveSprites[i.ToString()].IsVisible = false;
            }


            Dictionary<string, object> topTimeId = (Dictionary<string, object>)topData[i.ToString()];

            // A rank button is shown only when its slot has ranking entries. Tag carries that
            // dictionary to OnClickShowRank.
            if (topTimeId.Count > 0)
            {
                RankBtns[i.ToString()].IsVisible = true;
                RankBtns[i.ToString()].Tag = topTimeId;
                RankBtns[i.ToString()].Click += this.OnClickShowRank;
            }
            else
            {
                RankBtns[i.ToString()].IsVisible = false;
            }
        }
        
    }

    public void OnDestroy()      //类似析构函数
    {
        for (int i = 1; i < 5; i++)
        {
            // Detaches the rank handlers of all four slots, then the charge and response handlers.
            RankBtns[i.ToString()].Click -= this.OnClickShowRank;  
        }

        ChargeBtn.Click -= clickEventHandler;

        MsgHandler.UnRegistRequestFun(eMsgRequestType.eReqReward_DoubleReward, OnGetChongDouble);
    }


    void clickEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ChargeUIHandle.Create(RootPanel);
    }


    public void OnClickShowRank(dfControl control, dfMouseEventArgs mouseEvent)
    {     
        // The popup is parented to this screen's own control, and the slot's ranking dictionary
        // comes from the pressed button's Tag.
        showRankPop(gameObject.GetComponent<dfControl>(), (Dictionary<string, object>)control.Tag);
    }


    public void showRankPop(dfControl parentPanel, Dictionary<string, object> msg)
    {
        // A second click while a popup is open does nothing.
        if(RankPop != null) return;

        RankPop = parentPanel.AddPrefab("UIPanel/HuoDong/ChongZRank/RankPop");
        (RankPop.transform.FindChild("Title")).GetComponent<dfLabel>().Text = StrDict.GetStr("chongdouble_rankTitle");

        closeBtn = (RankPop.transform.FindChild("Close")).GetComponent<dfButton>();
        closeBtn.Click += this.OnClickCloseBtn;

        dfScrollPanel scrollPanel = (RankPop.transform.Find("ScrollPanel")).GetComponent<dfScrollPanel>();

        // Each key is a rank number as a string. Each value is a dictionary holding name,
        // show_type, gold_count and settime. Rows are added in the dictionary's enumeration order.
        foreach (KeyValuePair<string, object> rankEntry in msg)
        {
            dfPanel slot = ((dfPanel)scrollPanel.AddPrefab("UIPanel/HuoDong/ChongZRank/RankSlot")).gameObject.GetComponent<dfPanel>();

            Dictionary<string, object> topData = rankEntry.Value as Dictionary<string, object>;

            //设置名称
           dfLabel nameLabel = (slot.transform.Find("Name")).GetComponent<dfLabel>(); 
           //设置icon
           dfSprite headIcon = (slot.transform.Find("Icon")).GetComponent<dfSprite>();
           //设置名次
           dfLabel numLabel = (slot.transform.Find("NumLabel")).GetComponent<dfLabel>();
           dfSprite picSprite = (slot.transform.Find("NumPic")).GetComponent<dfSprite>();
           //设置元宝
           dfLabel goldLabel = (slot.transform.Find("YuanBao/Count")).GetComponent<dfLabel>();
           //设置充值时间
           dfLabel timeLabel = (slot.transform.Find("Time")).GetComponent<dfLabel>(); 

           // Ranks 1 to 3 get their own background and a picture sprite "z-1" to "z-3" instead of
           // the number label; any other key of 3 or below falls to the default background. Higher
           // ranks show formatted text.
           if (MsgValueExtensions.ToInt(rankEntry.Key) <= 3)
           {
               switch (rankEntry.Key)
               {
                   case "1":
                       slot.BackgroundSprite = "first_place_panel";
                       break;
                   case "2":
                       slot.BackgroundSprite = "second_place_panel";
                       break;
                   case "3":
                       slot.BackgroundSprite = "third_place_panel";
                       break;
                   default:
                       slot.BackgroundSprite = "normal_panel";
                       break;
               }
               numLabel.IsVisible = false;
               picSprite.SpriteName = "z-" + rankEntry.Key;
           }
           else
           {
               slot.BackgroundSprite = "normal_panel";
               picSprite.IsVisible = false;
               numLabel.Text = String.Format(StrDict.GetStr("ranknum"), rankEntry.Key);
           }

            //设置名字
           nameLabel.Text = topData["name"].ToString(); 
           //设置头像
           CommonUtil.SetIcon(headIcon,4,MsgValueExtensions.ToInt(topData["show_type"]),false);
           //设置元宝数量
           string gold = (string)topData["gold_count"];
           // Strings longer than five characters drop their last four digits and take a suffix, so
           // "1234567" becomes "123" plus the suffix. "12345" is shown unchanged.
           goldLabel.Text = gold.Length > 5 ? gold.Substring(0, gold.Length - 4) + "万" : gold;
           //所花的时间
           timeLabel.Text = String.Format("{0:HH:mm:ss}", CommonUtil.timeStampToDateTime(topData["settime"].ToString()));
           timeLabel.IsVisible = true;
        }
    
    }


    public void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (closeBtn != null)
        {
            // Unhooks the close button before its popup is destroyed.
            closeBtn.Click -= this.OnClickCloseBtn;
        }

       

        if (RankPop != null)
        {
            // The popup is removed at once, and clearing RankPop lets showRankPop open a new one.
            DestroyImmediate(RankPop.gameObject);
            RankPop = null;
        }
    }
}
