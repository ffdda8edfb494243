/*
 * Opens the display-type selection list after a server round trip. Create(GameObject) stores the
 * parent weakly and sends ShowTypeReq after registering event and response handlers. EventReceiver
 * then unregisters itself, builds the panel under that parent and publishes the instance. Init
 * turns the message's show_type_list into ShowTypeData entries and fills the scroll panel lazily,
 * 18 items at first and 6 more each time the scroll reaches its end. Closing destroys the panel,
 * and OnDestroy removes the server handlers and click hooks.
 */
using UnityEngine;

using System.Collections.Generic;

public class ShowTypeUIHandle : MonoBehaviour 
{
    enum eCtlTags
    {
        Close,
    }

    const int _StartAddItemCount = 18;
    const int _DynamicAddItemCount = 6;

    private List<ShowTypeData> _showTypeData;

    private dfControl _btnClose;
    private dfScrollPanel _scpShowType;
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();
    /// <summary>
    /// Weak references let the static accessors reach the panel and its parent without keeping
    /// those objects from being destroyed.
    /// </summary>
    private static System.WeakReference _wrInstance;
    private static System.WeakReference _wrRootGo;
    public static ShowTypeUIHandle Instance { get { return _wrInstance.ToOrigin<ShowTypeUIHandle>(null); } }
    public static GameObject RootGo { get { return _wrRootGo.ToOrigin<GameObject>(null); } }
    
	// Use this for initialization
	void Awake () 
    {
        Dictionary<eCtlTags, string> clickedItems = new Dictionary<eCtlTags, string>()
        {
            {eCtlTags.Close, "ShowTypePanel/CloseButton"},
        };

        // 自动查找 控件，并挂载上 点击调用 函数
        GameObject objRoot = this.gameObject;
        foreach(var tmpKvp in clickedItems)
        {
            eCtlTags tag = tmpKvp.Key;
            dfControl ctl = objRoot.FindCtl(tmpKvp.Value);
            ctl.Tag = tag;

            ctl.Click += CtlClickHandler;

            _clickCtls.Add(tag, ctl);
        }

        _scpShowType = objRoot.FindCtl("ShowTypePanel/ShowTypeScrollPanel") as dfScrollPanel;
	}

    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        eCtlTags tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch(tag)
        {
        case eCtlTags.Close:
            Clear();
            break;
        }
    }
	
    void OnDestroy()
    {
        MsgHandler.UnRegistEventFun(eMsgEventID.ShowTypeEvent, EventReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ChgShowType, RequestReceiver);

        foreach(var tmpCtl in _clickCtls.Values)
        {
            tmpCtl.Click -= CtlClickHandler;
        }
    }

    /// <summary>
    /// Called by the close button and by a list item right after it sends its change request.
    /// </summary>
    public void Clear()
    {
        GameObjectExtensions.Destroy(this.gameObject, false);
    }


    //////////////////////////////////////////////////////////////////////////    
    void InitOneItem(ShowTypeData info)
    {
        ShowTypeScrollItemUIHandle.Create(_scpShowType, info);
    }
    
    void AddOneItem()
    {
        // The number of items already in the panel is the index of the next entry, so items are
        // appended in data order and stop at the end of the list.
        int curShowTypeCount = _scpShowType.GetItemCount();
        if(curShowTypeCount >= _showTypeData.Count)
            return;

        var showTypeDataInfo = _showTypeData[curShowTypeCount];
        // A null entry is logged and no item is added for it.
        if(showTypeDataInfo == null) { 
            Print.E("show type data is null in ShowTypeUIHandle.AddOneRow"); 
            return;
        }
        InitOneItem(showTypeDataInfo);
    }

    /// <summary>
    /// Scroll-end callback; each call appends up to six more items.
    /// </summary>
    void DynamicAddScrollItem(dfControl ctl)
    {
        for(int i=0; i<_DynamicAddItemCount; i++)
            AddOneItem();
    }

    void InitScrollPanel()
    {
        for(int i=0; i<_StartAddItemCount; i++)
            AddOneItem();

        // Registered after the first batch, so later items come from scrolling to the end.
        _scpShowType.RegisterScrollEndHandler(DynamicAddScrollItem);
        _scpShowType.SetScrollPosition(0,0);
        _scpShowType.SetVisible(true);
    }

    //////////////////////////////////////////////////////////////////////////
    void Init(Dictionary<string, object> msg)
    {
        _showTypeData = BuildShowTypeData(msg);
        InitScrollPanel();
    }

    static List<ShowTypeData> BuildShowTypeData(Dictionary<string, object> msg)
    {
        // show_type_list maps the strings "1" to Count onto entries; a missing key in that range
        // throws KeyNotFoundException.
        var showTypeListMsg = (Dictionary<string, object>)msg["show_type_list"];

        int showTypeCount = showTypeListMsg.Count;

        List<ShowTypeData> tmpList = new List<ShowTypeData>();
        for(int i=1; i<=showTypeCount; i++)
        {
            object showTypeValue = showTypeListMsg[i.ToString()];
            tmpList.Add(new ShowTypeData((Dictionary<string, object>)showTypeValue.ToMsg()));
        }
        return tmpList;
    }

    // Req
    static void Create(Dictionary<string, object> msg)
    {
        // Needs RootGo to still be alive; the panel is placed at the origin of the parent's
        // control.
        dfControl newRoot = RootGo.GetdfControl().AddPrefabWithPosition("UIPanel/MainUI/MAIN_ShowTypeRootPanel", new Vector3(0, 0, 0));

        // 添加主脚本
        var comp = newRoot.AddComponent<ShowTypeUIHandle>();
        // Set here so list items can call Instance.Clear when clicked.
        _wrInstance = new System.WeakReference(comp);
        comp.Init(msg);
    }

    // Event
    static void EventReceiver(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        Print.P("ShowType EventReceiver");
        // The event handler removes itself, so a later ShowTypeEvent does not open a second panel
        // unless SendMsg registers it again.
        MsgHandler.UnRegistEventFun(eMsgEventID.ShowTypeEvent, EventReceiver);
        Create(msg);
    }

    // Request
    static void RequestReceiver(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        Print.P("ShowType RequestReceiver", msg);
        var reqType = (eMsgRequestType)msg["request_type"].ToInt();
        var resType = (eMsgResponseType)msg["response_type"].ToInt();
        if(reqType == eMsgRequestType.ChgShowType)
        {
            // Only a ChgShowType response removes this handler.
            MsgHandler.UnRegistRequestFun(eMsgRequestType.ChgShowType, RequestReceiver);
        }
    }

    // Global
    static void SendMsg()
    {
        // 设置等待时间
        WaitUIHandle.Start(20, "wait_server_tip_default");
        // Unregistering before registering keeps each handler registered once, even if the list is
        // requested repeatedly.
        MsgHandler.UnRegistEventFun(eMsgEventID.ShowTypeEvent, EventReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ChgShowType, RequestReceiver);

        MsgHandler.RegistEventFun(eMsgEventID.ShowTypeEvent, EventReceiver);
        MsgHandler.RegistRequestFun(eMsgRequestType.ChgShowType, RequestReceiver);

        Dictionary<string, object> tmpMsg = new Dictionary<string, object>()
        {
            {"flag", 1},
        };

        // The reply arrives through the registered handlers, and both EventReceiver and
        // RequestReceiver stop the wait screen started above.
        Network.SendCommonMsg(eMsgEventID.ShowTypeReq, tmpMsg);
    }

    public static void Create(GameObject rootGo)
    {
        // The parent is held weakly until EventReceiver builds the panel under it.
        _wrRootGo = new System.WeakReference(rootGo);
        SendMsg();
    }
}
