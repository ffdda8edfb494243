/*
 * Shared behaviour for the activity list screens. OnActivityOpen checks the player's level, sends
 * an activity request and registers RecvActivityStatus for the reply, which opens the daily or
 * trial screen depending on the returned type. A subclass Create stores the new instance in the
 * static activityList and calls ParseMsg, and the subclass Start lays out the filtered, sorted
 * typeList. Closing destroys that instance and clears the static reference.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityListUIHandleBase : MonoBehaviour
{
    public dfButton BackBtn;
    public dfTextureSprite BgSprite;
    public dfControl RootPanel;
    public GameObject BackCamera;
    public GameObject ListView;
    public dfControl LayoutPanel;
    public dfSprite StartLine;
    public dfSprite EndLine;

    public dfScrollPanel ScrollPanel;
    /// <summary>
    /// Holds the single open list screen; a subclass Create sets it and the close button clears it.
    /// </summary>
    protected static ActivityListUIHandleBase activityList = null;
    /// <summary>
    /// Holds every activity in the reply, keyed by type; typeList holds only the opened ones,
    /// sorted by minimum level.
    /// </summary>
    protected Dictionary<int, ActivityInfo> StatusList;
    protected List<ActivityInfo> typeList;
    public Dictionary<int, ActivityInfoSlotBase> ActivitySlotsList;



    protected void Start()
    {
        FindControls();
        BackBtn.Click += OnClickClose;
        ScrollPanel.SetOffset(-150f);
    }

    protected void OnDestroy()
    {
        BackBtn.Click -= OnClickClose;

    }

    private void FindControls()
    {
        RootPanel = ListView.FindCtl("RootPanel");
        BgSprite = RootPanel.Find("bgSprite") as dfTextureSprite;
        StartLine = RootPanel.Find("StartSprite") as dfSprite;
        EndLine = RootPanel.Find("EndSprite") as dfSprite;
        BackBtn = RootPanel.Find("BackBtn") as dfButton;
        BackCamera = CommonUtil.FindChildRecursive(ListView, "Back Camera");
        LayoutPanel = RootPanel.Find("LayoutPanel");
        ScrollPanel = RootPanel.Find("ScrollPanel") as dfScrollPanel;
    }

    /// <summary>
    /// Destroys the screen through the static reference rather than through this component, then
    /// asks ViewController to remove the view.
    /// </summary>
    public void OnClickClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Object.Destroy(activityList.gameObject);
        activityList = null;
        ViewController.DestroyView();
    }

    /// <summary>
    /// Each key of statusList is an activity type in text form, and each value is a dictionary with
    /// is_opened, is_open_time, min_level and an optional plus_info. Closed activities stay in
    /// StatusList but are left out of typeList, so they get no slot.
    /// </summary>
    public void ParseMsg(Dictionary<string, object> statusList)
    {
        StatusList = new Dictionary<int, ActivityInfo>();
        typeList = new List<ActivityInfo>();
        foreach (var status in statusList)
        {
            ActivityInfo info = new ActivityInfo();
            info.type = status.Key.ToInt();
            Dictionary<string, object> tmpDict = status.Value as Dictionary<string, object>;
            info.isOpened = tmpDict["is_opened"].ToBool();
            info.isOpenTime = tmpDict["is_open_time"].ToBool();
            info.minLevel = tmpDict["min_level"].ToInt();
            if (tmpDict.ContainsKey("plus_info")) info.plusInfo = tmpDict["plus_info"] as Dictionary<string, object>;
            StatusList.Add(info.type, info);
            if(info.isOpened)
            {
                typeList.Add(info);
            }
        }
        typeList.InsertSort<ActivityInfo>(SortActivity);
    }

    /// <summary>
    /// Orders by ascending minLevel; e.g. levels 5 and 10 give -1, so the level 5 activity comes
    /// first. Equal levels return 0.
    /// </summary>
    protected int SortActivity(ActivityInfo arg0, ActivityInfo arg1)
    {
        if (arg0.minLevel > arg1.minLevel) return 1;
        else if (arg0.minLevel < arg1.minLevel) return -1;
        return 0;
    }

    /// <summary>
    /// Only types 1 and 2 have a required level here: type 1 needs level 1 and type 2 needs level
    /// 8. Below that level a hint is shown and no request is sent.
    /// </summary>
    public static void OnActivityOpen(int tType)
    {
        //如果小于开启等级，不开启
        Dictionary<int, int> needLevel = new Dictionary<int, int>()
        {
            {1, 1},
            {2, 8},
        };
        int iLevel = GameData.PlayerLevel;
        if(iLevel < needLevel[tType])
        {
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("activity_less_level"), needLevel[tType]));
            return;
        }

        WaitUIHandle.Start();//等网络消息
        Dictionary<string, object> msg = new Dictionary<string, object>
        {
            {"event_id", (int)eMsgEventID.eMsgEventID_ACTIVITY}, 
            {"type", tType}
        };
        // Removing before adding keeps RecvActivityStatus registered once, even if this runs again
        // before a reply arrives.
        MsgHandler.UnRegistRequestFun((eMsgRequestType)117, RecvActivityStatus);
        MsgHandler.RegistRequestFun((eMsgRequestType)117, RecvActivityStatus);
        Network.SendCommonMsg(eMsgEventID.eMsgEventID_ACTIVITY, msg);
    }

    public static void RecvActivityStatus(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();//等网络消息
        // The handler unregisters itself on the first reply, so later replies of this request type
        // go unhandled until OnActivityOpen runs again.
        MsgHandler.UnRegistRequestFun((eMsgRequestType)117, RecvActivityStatus);
        Debug.Log("RecvActivityStatus");
        int errid = msg["response_type"].ToInt();

        // Any other response_type only closes the wait indicator, and an a_type other than 1 or 2
        // opens nothing.
        if (errid == (int)errorlist.error_no_error)
        {
            Dictionary<string, object> statusList = msg["status_list"] as Dictionary<string, object>;
            int activity_type = msg["a_type"].ToInt();
            if(activity_type == 1)
            {
                //日常活动界面
                RichangListUIHandle.Create(statusList);
            }
            else if(activity_type == 2)
            {
                //试炼活动界面
                ShilianListUIHandle.Create(statusList);
            }
        }
    }
}

public class ActivityInfo
{
    public int type;
    public int minLevel;
    public bool isOpenTime;
    public bool isOpened;
    public Dictionary<string, object> plusInfo;
}
