/*
 * Shows the player's title panel. Create asks the server for title info, and ReceiveNameSysMsg
 * builds the panel and attaches this component carrying the reply. Start then turns that reply
 * into tabs and title entries through InitPanel and InitItem. For each enabled tab, only
 * NameSysArray titles whose id is at least the server's max_title_id are listed, and only the one
 * equal to it can be activated. Activate buttons send a use-title request, and the reply updates
 * all buttons in ButtonList. Other buttons open the screen for that title type. The static
 * instance and rootPanel link the static callbacks to the live panel.
 */
using System.Collections.Generic;
using UnityEngine;

class NameSysUIHandle : MonoBehaviour
{
    /// <summary>
    /// Each entry produces one tab whose label is the localized value. eNameSys_qi_nu only gets a
    /// disabled, gray tab.
    /// </summary>
    Dictionary<NameSysType, string> NameSysDic;
    /// <summary>
    /// Sprite names for liang_cang_jun title entries, keyed by title id. Ids not listed keep the
    /// prefab's own sprite.
    /// </summary>
    Dictionary<long, string> FamilyIconDic;
    /// <summary>
    /// Filled by InitItem with each enabled type's max_title_id. NameSysClick sends that id when an
    /// activate button is pressed.
    /// </summary>
    Dictionary<NameSysType, long> ActiveDic;
    public static NameSysUIHandle instance;         //UI界面脚本实例
    public static dfControl rootPanel;               //UI界面面板
    public List<dfButton> ButtonList;                //按钮列表
    public dfTabstrip Tabstrip;                      //选项卡
    public dfTabContainer TabContainer;              //容器
    public dfButton CloseBtn;                        //关闭按钮
    /// <summary>
    /// The last button clicked. ReceiveActiveMessge reads it when the server reply arrives.
    /// </summary>
    dfButton ClickBtn;                               //点击的按钮
    public long CurTitle;                            //当前称号id
    public Dictionary<string, object> MsgData;       //服务端消息


    /// <summary>
    /// Fills the lookup tables when the component is created by AddComponent, before Start runs
    /// InitItem.
    /// </summary>
    public NameSysUIHandle()
    {
        NameSysDic = new Dictionary<NameSysType, string>() { 
            { NameSysType.eNameSys_exam, "exam_namesys" },
            { NameSysType.eNameSys_liang_cang_jun, "liang_cang_namesys" },
            { NameSysType.eNameSys_qi_nu, "qixiong_namesys" }
        };

        FamilyIconDic = new Dictionary<long, string>()
        {
            { 20001, "c_jianrui" },//前期称呼数据id
            { 20002, "c_xiaoqi" },
            { 20003, "c_tanlang" },
            { 20004, "c_pojun" },
            { 20005, "c_qinglong" },
            { 20006, "c_baihu" },
            { 20007, "c_zhuque" },
            { 20008, "c_xuanwu" }
        };
    }
    //显示命名
    public static void Create(dfControl root)
    {
        WaitUIHandle.Start(20, "wait_server_tip_default");
        // The reply handler is registered before the request is sent, so the reply is handled
        // whenever it comes.
        MsgHandler.RegistRequestFun(eMsgRequestType.eMsgType_Username_Info, ReceiveNameSysMsg); 
        //注册
        rootPanel = root;
        Dictionary<string, object> sendMsg = new Dictionary<string, object>();
        sendMsg["flag"] = 0;
        Network.SendCommonMsg(eMsgEventID.eMsgUsername_Info, sendMsg);

    }
    //请求命名  
    public static void ReceiveNameSysMsg(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        Print.P(msg);
        // Unregisters itself so a later title info reply, such as one from RefreshNameSys, does
        // not build a second panel.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgType_Username_Info, ReceiveNameSysMsg);
        dfControl prefabRoot = rootPanel.AddPrefabWithPosition("UIPanel/NameSysUI/NameSysPanel", new Vector3(0, 0, 0));
        instance = prefabRoot.gameObject.AddComponent<NameSysUIHandle>();
        // Set right after AddComponent, before Unity calls Start, so InitItem finds the reply in
        // place.
        instance.MsgData = msg;
    }
    /// <summary>
    /// unity生命周期 开始
    /// </summary>
    void Start()
    {
        InitPanel();
        InitItem();
    }

    /// <summary>
    /// unity生命周期 销毁
    /// </summary>
    void OnDestroy()
    {
        this.CloseBtn.Click -= this.closeButton;
    }

    /// <summary>
    /// 初始化面板
    /// </summary>
    public void InitPanel()
    {
        Tabstrip = this.gameObject.FindCtl("RootPanel/LeftPanel/Tabstrip") as dfTabstrip;
        TabContainer = this.gameObject.FindCtl("RootPanel/RightPanel") as dfTabContainer;
        CloseBtn = this.gameObject.FindCtl("RootPanel/CloseBtn") as dfButton;
        CloseBtn.Click += this.closeButton;
    }

    /// <summary>
    /// 初始化
    /// </summary>      
    public void InitItem()
    {
        // InitItem also reruns on refresh. It clears both controls and recreates ButtonList and
        // ActiveDic, so no entry from the previous reply carries over.
        this.ButtonList = new List<dfButton>();
        Dictionary<string, object> titleListData = MsgData["title_list"] as Dictionary<string, object>;
        CurTitle = MsgData["cur_title"].ToLong();
        Tabstrip.RemoveAllControl();
        TabContainer.RemoveAllControl();
        ActiveDic = new Dictionary<NameSysType, long>();
        foreach (KeyValuePair<NameSysType, string> kvp in NameSysDic)
        {
            //选项卡
            if (kvp.Key != NameSysType.eNameSys_qi_nu)
            {
                dfButton tabButton = Tabstrip.AddPrefab("UIPanel/NameSysUI/NameLeftItem") as dfButton;
                tabButton.Text = StrDict.GetStr(kvp.Value);

                //容器
                dfControl Container = TabContainer.AddPrefabWithPosition("UIPanel/NameSysUI/RightContainItem", new Vector3(0, 6, 0));

                //容器item
                Dictionary<string, object> table = titleListData[((int)kvp.Key).ToString()] as Dictionary<string, object>;
                long max_title_id = table["max_title_id"].ToLong();
                ActiveDic.Add(kvp.Key, max_title_id);
                for (int i = 0; i < NameSysArray.Instance.TitleDic[kvp.Key].Count; i++)
                {
                    // Titles below the max id are skipped. Example: ids 10, 11 and 12 with a max
                    // of 11 show 11 as the activatable entry and 12 as a go-to entry; 10 is
                    // hidden.
                    if (NameSysArray.Instance.TitleDic[kvp.Key][i].title_id < max_title_id) continue;
                    dfControl item = Container.AddPrefab("UIPanel/NameSysUI/NameSysInfo");

                    dfButton btn = item.Find("Button") as dfButton; //激活或前往按钮
                    dfLabel durLabel = item.Find("duration_day_value") as dfLabel; //还剩几天Label
                    dfLabel tianLabel = item.Find("duration_day") as dfLabel;  //天Label
                    dfSprite activeS = item.Find("actived") as dfSprite;      //当前激活Sprite
                    // The max entry goes into ButtonList whether it is the current title or not,
                    // so ReceiveActiveMessge can reset every tab's button.
                    if (NameSysArray.Instance.TitleDic[kvp.Key][i].title_id == max_title_id)
                    {
                        if (max_title_id == CurTitle)
                        {
                            activeS.SetVisible(true);
                            btn.SetVisible(false);
                        }
                        else
                        {
                            activeS.SetVisible(false);
                            btn.SetVisible(true);
                            btn.Text = StrDict.GetStr("activate");
                        }
                        this.ButtonList.Add(btn);
                        // Converts the seconds left into days, plus one. Example: 90000 s gives 1
                        // + 1 = 2, and 0 s gives 1.
                        durLabel.Text = (table["left_time"].ToLong() / 86400L + 1L ).ToString();

                        tianLabel.SetVisible(true);
                        durLabel.SetVisible(true);

                        (item as dfPanel).BackgroundSprite = "wupingkuangte";
                        btn.PressedSprite = "button1_3char";
                        btn.BackgroundSprite = "button1_3char_pressed";
                    }
                    else
                    {
                        // Higher titles are not yet earned. Their button sends the player to the
                        // screen where the title is earned, and they show no day count.
                        btn.Text = StrDict.GetStr("go_to");

                        tianLabel.SetVisible(false);
                        durLabel.SetVisible(false);

                        (item as dfPanel).BackgroundSprite = "wupingkuan";
                        btn.PressedSprite = "button2_3char";
                        btn.BackgroundSprite = "button2_3char_pressed";
                    }
                    // The tab's type rides on the button, so NameSysClick knows which ActiveDic id
                    // to send and which screen to open.
                    btn.Tag = kvp.Key;
                    btn.Click += NameSysClick;

                    dfSprite BigIcon = item.Find("BigIcon") as dfSprite;
                    dfSprite FamilyIcon = item.Find("familyIcon") as dfSprite;
                    dfSprite qixiongIcon = item.Find("qixiongIcon") as dfSprite;
                    dfLabel lblDesc = item.Find("DesLabel") as dfLabel;
                    if (kvp.Key == NameSysType.eNameSys_exam)
                    {
                        BigIcon.SetVisible(true);
                        FamilyIcon.SetVisible(false);
                        qixiongIcon.SetVisible(false);
                        BigIcon.SpriteName = NameSysArray.Instance.TitleDic[kvp.Key][i].icon_id.ToString();
                        lblDesc.Text = StrDict.GetStr("title_desc_" + NameSysArray.Instance.TitleDic[kvp.Key][i].title_id);
                    }
                    else if (kvp.Key == NameSysType.eNameSys_liang_cang_jun)
                    {
                        BigIcon.SetVisible(false);
                        FamilyIcon.SetVisible(true);
                        qixiongIcon.SetVisible(false);
                        // Without a mapped sprite, the family icon keeps whatever the prefab set.
                        if (FamilyIconDic.ContainsKey(NameSysArray.Instance.TitleDic[kvp.Key][i].title_id))
                        {
                            FamilyIcon.SpriteName = FamilyIconDic[NameSysArray.Instance.TitleDic[kvp.Key][i].title_id];
                        }
                        lblDesc.Text = StrDict.GetStr("title_desc_" + NameSysArray.Instance.TitleDic[kvp.Key][i].title_id);
                    }
                    else
                    {
                        BigIcon.SetVisible(false);
                        FamilyIcon.SetVisible(false);
                        qixiongIcon.SetVisible(true);
                        lblDesc.Text = StrDict.GetStr("title_desc_" + NameSysArray.Instance.TitleDic[kvp.Key][i].title_id);
                    }
                }
            }
            else
            {
                dfButton tabButton = Tabstrip.AddPrefab("UIPanel/NameSysUI/NameLeftItem") as dfButton;
                tabButton.Text = StrDict.GetStr(kvp.Value);
                tabButton.SetEnable(false);
                tabButton.SetGray(true);
            }
        }
        // Opens the first tab and its matching container together.
        Tabstrip.SelectedIndex = 0;
        TabContainer.SelectedIndex = 0;
    }

    //提前关闭
    private void closeButton(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Destroying the object triggers OnDestroy, which removes this handler.
        GameObject.Destroy(gameObject);
    }

    //激活消息
    public void ReceiveActiveMessge(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        // On success, every listed button is reset to a visible activate button, and then only the
        // clicked one is marked activated. On any other result the buttons stay as they were.
        // Either way the handler unregisters.
        if (msg["response_type"].ToInt() == (int)eMsgOperateResult.OR_OK)
        {
            foreach (dfButton btn in ButtonList)
            {
                btn.SetVisible(true);

                btn.Parent.gameObject.FindCtl("actived").SetVisible(false);
                btn.Text = StrDict.GetStr("activate");
            }
            ClickBtn.Parent.gameObject.FindCtl("actived").SetVisible(true);
            ClickBtn.Text = StrDict.GetStr("activated");
        }
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgUseTitleResultReturn, ReceiveActiveMessge);
    }

    /// <summary>
    /// 点击领取
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    private void NameSysClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ClickBtn = control as dfButton;
        // Button text is compared as both the raw key and its localized string. The shown code
        // only ever sets the localized text.
        if (ClickBtn.Text == "activate" || ClickBtn.Text == StrDict.GetStr("activate"))
        {
            WaitUIHandle.Start(20, "wait_server_tip_default");
            MsgHandler.RegistRequestFun(eMsgRequestType.eMsgUseTitleResultReturn, ReceiveActiveMessge);
            Dictionary<string, object> sendMsg = new Dictionary<string, object>();
            // Sends the max_title_id of the button's tab. This is the only entry that can show the
            // activate text.
            sendMsg["title_id"] = ActiveDic[(NameSysType)control.Tag];
            Network.SendCommonMsg(eMsgEventID.eMsgUseTitle, sendMsg);
        }
        else if (ClickBtn.Text == "activated" || ClickBtn.Text == StrDict.GetStr("activated"))
        {
            CommonUtil.DisplayHint("namesys_activated");
        }
        else
        {
            // Go-to buttons: exam opens only at player level 23 or higher and otherwise shows a
            // hint with that level. Both family title types open FamilySwitch.
            switch ((NameSysType)control.Tag)
            {
                case NameSysType.eNameSys_exam:
                    if (GameData.PlayerLevel >= 23) ExamUIHandle.Create(this.gameObject.GetComponent<dfControl>());
                    else CommonUtil.DisplayHint(string.Format(StrDict.GetStr("activity_less_level"), 23));
                    break;
                case NameSysType.eNameSys_qi_nu:
                    FamilySwitch.Open(this.gameObject.GetComponent<dfControl>().GetComponent<dfControl>());
                    break;
                case NameSysType.eNameSys_liang_cang_jun:
                    FamilySwitch.Open(this.gameObject.GetComponent<dfControl>().GetComponent<dfControl>());
                    break;
                default:
                    break;
            }
        }
    }
    
    //刷新
    public void RefreshNameSys()
    {
        WaitUIHandle.Start(20, "wait_server_tip_default");
        // Uses the same request as Create, but the reply goes to ReceiveRefreshMsg, which rebuilds
        // the items on this panel instead of adding a new one.
        MsgHandler.RegistRequestFun(eMsgRequestType.eMsgType_Username_Info, ReceiveRefreshMsg); 
        Dictionary<string, object> sendMsg = new Dictionary<string, object>();
        sendMsg["flag"] = 0;
        Network.SendCommonMsg(eMsgEventID.eMsgUsername_Info, sendMsg);
    }
    public void ReceiveRefreshMsg(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgType_Username_Info, ReceiveRefreshMsg);
        this.MsgData = msg;
        InitItem();
        
    }
}
