/*
 * Runs the chat window: it builds the panel, fills three tabs of message slots and sends typed
 * messages to the server. Static entry points attach the panel prefab and this script, and Start
 * finds the controls, wires the events, loads the slot prefabs and replays stored messages. Tab
 * check boxes call ChatCheckBoxChange, which reconfigures the shared input, send button and scroll
 * panels through the start methods. Private history is read from a per-role XML file into
 * GameData._siliaoList and grouped by conversation partner on demand. Two repeating invokes drive
 * the send cooldown label and a clock that ticks once per second.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
public class ChatUIHandle : MonoBehaviour
{
    //页面基础按键
    public static dfControl ChatBasicPanel;

    /// <summary>
    /// Static count of unread messages; HotDotChat shows it on the fourth tab and OnDestroy resets
    /// it to zero.
    /// </summary>
    public static int unreadCount;

    /// <summary>
    /// Name of the current private partner, set together with chooseSiliaoId by InitSiliaoHandle or
    /// ClickChatLastSlot.
    /// </summary>
    public static string chooseSiliaoName = string.Empty;
    public static string fayanDesName = string.Empty;
    /// <summary>
    /// Holds the Tag of the last checked tab (1, 3 or 4), which HotDotChat compares against 4.
    /// </summary>
    private int currentPage;//当前选中的聊天子类型ID
    private dfControl ChatCheckBoxOne;
    private dfControl ChatCheckBoxThree;
    private dfControl ChatCheckBoxFour;
    private dfControl ChatSiliaoDuiXiangNameLabel;
    private dfControl ChatTimeLabel;
    private dfControl ChatRightArrowBtn;
    private dfControl ChatChangeSiLiaoBtn;
    private dfControl ChatInput;
    private dfControl ChatFaYanBtn;
    private dfControl ChatSiLiaoDuiXiangLabel;
    private dfControl ChatPrivateTargetPanel;
    private dfControl ChatTimePanel;
    private dfControl ChatTimeLabelDes;
    private dfControl TianXiaInfoScrollPanel;
    private dfControl SiLiaoInfoScrollPanel;
    private dfControl SystemInfoScrollPanel;
    private dfControl BackPanel;

    private dfControl ChatLastSiliaoPanel;
    private dfControl ChatLastCloseBtn;
    private dfControl ChatLastSiliaoMiddleScrollPanel;

    //页签按钮标识
    private const int TAB_TIANXIA = 1;
    private const int TAB_XITONG = 3;
    private const int TAB_SILIAO = 4;

    /// <summary>
    /// Static hook that other code can call to push a new message into the open window; Start
    /// points it at AddSlotFunction and OnDestroy clears it.
    /// </summary>
    public static GetChatMsgEventHandler showAddOneSlotHandler;
    public delegate void SetCheckBoxHandler();

    /// <summary>
    /// Partner ID for the private tab; zero or below means no partner is chosen, so startSiLiao
    /// shows no history.
    /// </summary>
    public static long chooseSiliaoId;
    /// <summary>
    /// The eChatChooseType value of the active tab, sent as the "channel" field.
    /// </summary>
    private int chooseChannel;
    public static bool isSiliaoEnter = false;
    /// <summary>
    /// Static send target; zero blocks sending in ClickChatFaYanBtn, and startTianXia sets it to 1
    /// so that tab can always send.
    /// </summary>
    public static long fayanDesId;
    //预设件
    private GameObject go_chatInfoSlot;
    private GameObject go_xitongInfoSlot;
    private GameObject go_chatLastSlot;
    /// <summary>
    /// Private messages grouped by partner ID, rebuilt from GameData._siliaoList by
    /// InitSiLiaoIdList each time it is needed.
    /// </summary>
    private Dictionary<long, chatDataList> siliaoIdListDic;

    //聊天室时间显示
    private long startTimeStamp;
    /// <summary>
    /// Local clock value, seeded from server time in Start and advanced by one in each
    /// StartCounting call.
    /// </summary>
    private long clockStartTimeStamp;

    /// <summary>
    /// When false, ShowFreezeCountDown keeps the button on its plain label instead of the remaining
    /// seconds; startSiLiao sets it false and startTianXia sets it true.
    /// </summary>
    private bool considerFreeze = true;

    /// <summary>
    /// Static remaining cooldown in seconds, so a value left from an earlier window is still there
    /// when Start runs again.
    /// </summary>
    public static long freezeTime;

    /// <summary>
    /// Shows the unread badge on the fourth tab only while there are unread messages and that tab
    /// is not open; otherwise it hides the badge, clears the count and lets MainUIHandle refresh
    /// its own badge.
    /// </summary>
    public void HotDotChat()
    {
        if (unreadCount > 0 && currentPage != 4)
        {
            dfControl hotDot = CommonUtil.HotDotTip(ChatCheckBoxFour, new Vector2(25f, 5f), unreadCount, true);
            hotDot.IsVisible = true;
        }
        else
        {
            CommonUtil.HotDotTip(ChatCheckBoxFour, new Vector2(25f, 5f), 0, true).IsVisible = false;
            unreadCount = 0;

            MainUIHandle.MainHotDot();
        }
    }
    /// <summary>
    /// Configures the shared controls for the first tab: a wide input at x 52 that is 831 wide, the
    /// send button, and only the first scroll panel visible.
    /// </summary>
    private void startTianXia()
    {
        BackPanel.Size = new Vector2(1010f, 510f);
        BackPanel.RelativePosition = new Vector3(39f, 85f, 0f);

        considerFreeze = true;

        chooseChannel = (int)eChatChooseType.TIANXIA;
        // A nonzero target is required by ClickChatFaYanBtn, so this lets the first tab send
        // without a chosen partner.
        fayanDesId = 1;

        ChatInput.Focus();
        ChatInput.IsVisible = true;
        ChatInput.RelativePosition = new Vector3(52f, 612f, 0f);
        ChatInput.Size = new Vector2(831f, 61f);

        ChatChangeSiLiaoBtn.IsVisible = false;
        ChatFaYanBtn.IsVisible = true;
        ChatSiLiaoDuiXiangLabel.IsVisible = false;
        ChatPrivateTargetPanel.IsVisible = false;
        ChatTimePanel.IsVisible = false;
        ChatTimeLabelDes.IsVisible = false;

        TianXiaInfoScrollPanel.IsVisible = true;
        SystemInfoScrollPanel.IsVisible = false;
        SiLiaoInfoScrollPanel.IsVisible = false;
    }
    /// <summary>
    /// The third tab is read only: a taller back panel, no input or send button, and fayanDesId of
    /// zero so any send attempt returns early.
    /// </summary>
    private void startXiTong()
    {
        BackPanel.Size = new Vector2(1010f, 570f);
        BackPanel.RelativePosition = new Vector3(39f, 85f, 0f);

        fayanDesId = 0;

        chooseChannel = (int)eChatChooseType.XITONG;

        ChatInput.IsVisible = false;
        ChatChangeSiLiaoBtn.IsVisible = false;
        ChatFaYanBtn.IsVisible = false;
        ChatSiLiaoDuiXiangLabel.IsVisible = false;
        ChatPrivateTargetPanel.IsVisible = false;
        ChatTimePanel.IsVisible = false;
        ChatTimeLabelDes.IsVisible = false;

        TianXiaInfoScrollPanel.IsVisible = false;
        SystemInfoScrollPanel.IsVisible = true;
        SiLiaoInfoScrollPanel.IsVisible = false;

        // Clearing first and then re-adding every entry of ZoumadengUIHandle.allZoumadengList
        // means each visit shows the full current list without duplicates.
        SystemInfoScrollPanel.RemoveAllControl();

        for (int i = 0; i < ZoumadengUIHandle.allZoumadengList.Count; i++)
        {
            dfControl _slotControl = SystemInfoScrollPanel.AddPrefab(go_xitongInfoSlot);
            string msg = ZoumadengUIHandle.allZoumadengList[i].msg_info;
            long recTime = ZoumadengUIHandle.allZoumadengList[i].msg_recTime;
            _slotControl.Find("ChatSlotPlayerContent").GetComponent<dfRichTextLabel>().Text = msg;
            string newTimes = TimeUtil.FormatTime(recTime, eTimeFormatType.HOUR_MIN_SEC, false);
            _slotControl.Find("ChatSlotPlayerTime").GetComponent<dfLabel>().Text = newTimes;
        }
    }
    /// <summary>
    /// Opens the private tab for chooseSiliaoId: it shrinks the input to make room for the partner
    /// controls, then redraws the whole history with that partner.
    /// </summary>
    private void startSiLiao()
    {
        BackPanel.Size = new Vector2(1010f, 510f);
        BackPanel.RelativePosition = new Vector3(39f, 85f, 0f);

        // Cleared before replay so that switching partners or reopening the tab never stacks an
        // older conversation under the new one.
        SiLiaoInfoScrollPanel.RemoveAllControl();

        considerFreeze = false;

        chooseChannel = (int)eChatChooseType.SILIAO;
        // Copies the chosen partner into the send target, so messages typed here go to the partner
        // shown in the name label.
        fayanDesId = chooseSiliaoId;
        fayanDesName = chooseSiliaoName;

        ChatInput.Focus();
        ChatInput.IsVisible = true;
        ChatInput.RelativePosition = new Vector3(255f, 612f, 0f);
        ChatInput.Size = new Vector2(633f, 61f);


        ChatChangeSiLiaoBtn.IsVisible = true;
        ChatFaYanBtn.IsVisible = true;
        ChatSiLiaoDuiXiangLabel.IsVisible = true;
        ChatPrivateTargetPanel.IsVisible = true;
        ChatTimePanel.IsVisible = true;
        ChatTimeLabelDes.IsVisible = true;

        TianXiaInfoScrollPanel.IsVisible = false;
        SystemInfoScrollPanel.IsVisible = false;
        SiLiaoInfoScrollPanel.IsVisible = true;

        ChatPrivateTargetPanel.Find("ChatSiliaoDuiXiangNameLabel").GetComponent<dfLabel>().Text = chooseSiliaoName;

        // Regrouping here picks up any private messages that arrived since the last visit.
        InitSiLiaoIdList();

        if (chooseSiliaoId > 0)
        {
            // A partner with no stored messages gets an empty list, so the loop below simply adds
            // nothing.
            if (!siliaoIdListDic.ContainsKey(chooseSiliaoId))
            {
                siliaoIdListDic.Add(chooseSiliaoId, new chatDataList());
            }

            chatDataList _chatDataList = siliaoIdListDic[chooseSiliaoId];

            for (int i = 0; i < _chatDataList.myChatDataList.Count; i++)
            {
                // AddSlotFunction shows a private message only if chooseSiliaoId is its sender or
                // receiver, which every message in this group is.
                AddSlotFunction(_chatDataList.myChatDataList[i], (int)eChatChooseType.SILIAO);
            }
        }

    }

    #region 诸界元素按键回调
    //点击聊天窗口按键
    public void ClickChatCloseBtn(dfControl control, dfMouseEventArgs args)
    {
        Destroy(gameObject);
    }
    //点击ChatCheckBoxOne或者ChatCheckBoxThree或者ChatCheckBoxFour
    public void ChatCheckBoxChange(dfControl control, bool value)
    {
        // Only the box being checked is acted on; the event for the box being unchecked passes
        // false and is ignored.
        if(value)
        {//当控制按钮有过滤器改变
            // The Tag values are assigned in Start, and the cast assumes every box wired to this
            // handler carries an int Tag.
            if ((int)control.Tag == TAB_TIANXIA)
            {
                startTianXia();
            }
            if ((int)control.Tag == TAB_XITONG)
            {
                startXiTong();
            }
            if ((int)control.Tag == TAB_SILIAO)
            {
                startSiLiao();
            }
            // currentPage is updated before HotDotChat, so opening tab 4 clears and hides its
            // unread badge in the same call.
            currentPage = (int)control.Tag;
            HotDotChat();
        }
    }
    public void ClickChatFaYanBtn(dfControl control, dfMouseEventArgs args)
    {
        string inputText = ChatInput.GetComponent<dfTextbox>().Text;
        // The textbox is cleared before the checks, so text typed on a tab that cannot send is
        // discarded.
        ChatInput.GetComponent<dfTextbox>().Text = string.Empty;

        if (fayanDesId == 0)
        {
            return;
        }
        if (inputText.Length <= 0)
        {
            return;
        }

        // Sends a dictionary with the channel, target ID, text and target name as an ER_CHAT
        // message; this method does not look at freezeTime.
        if (fayanDesId > 0 && inputText.Length > 0)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict["channel"] = chooseChannel;
            dict["des_id"] = fayanDesId;
            dict["chat_msg"] = inputText;
            dict["des_name"] = fayanDesName;

            Network.SendCommonMsg(eMsgEventID.ER_CHAT, dict);
        }
      
    }

    //关闭最近私聊界面按键
    public void ClickChatLastCloseBtn(dfControl control, dfMouseEventArgs args)
    {
        // Every slot in the recent list subscribed ClickChatLastSlot when it was built, so each
        // one is unsubscribed before the panel is hidden.
        for (int i = 0; i < ChatLastSiliaoMiddleScrollPanel.transform.childCount; i++)
        {
            ChatLastSiliaoMiddleScrollPanel.transform.GetChild(i).GetComponent<dfControl>().Click -= ClickChatLastSlot;

        }
        ChatLastSiliaoPanel.IsVisible = false;
    }
    /// <summary>
    /// Groups GameData._siliaoList by the other party of each message, keeping the original order
    /// inside each group.
    /// </summary>
    private void InitSiLiaoIdList()
    {
        siliaoIdListDic = new Dictionary<long, chatDataList>();

        for (int i = 0; i < GameData._siliaoList.Count; i++)
        {
            chatData _thisChatData = GameData._siliaoList[i];
            // The partner is the receiver when the local role sent the message and the sender
            // otherwise; with role ID 100, both 100→7 and 7→100 land under key 7.
            long chooseId = _thisChatData.srcId == GameData.roleProperty.ID ? _thisChatData.desId : _thisChatData.srcId;

            if (!siliaoIdListDic.ContainsKey(chooseId))
            {
                siliaoIdListDic.Add(chooseId, new chatDataList());
            }
            siliaoIdListDic[chooseId].myChatDataList.Add(_thisChatData);
        }
    }
    /// <summary>
    /// Runs when a recent conversation slot is clicked and switches the private tab to that
    /// partner.
    /// </summary>
    private void ClickChatLastSlot(dfControl control, dfMouseEventArgs args)
    {
        // The Tag was set to a chatChooseClickPaserData when ClickChatChangeSiLiaoBtn built this
        // slot.
        chatChooseClickPaserData pd = (chatChooseClickPaserData)control.Tag;
        long chooseId = pd._chooseId;
        string chooseName = pd._chooseName;

        //聊天对象ID和名字
        chooseSiliaoId = chooseId;
        chooseSiliaoName = chooseName;

        //聊天发送目标对象ID和名字
        fayanDesId = chooseId;
        fayanDesName = chooseName;

        //释放资源
        for (int i = 0; i < ChatLastSiliaoMiddleScrollPanel.transform.childCount; i++)
        {
            // All slot handlers are removed before the panel hides, the same as the close button
            // does.
            ChatLastSiliaoMiddleScrollPanel.transform.GetChild(i).GetComponent<dfControl>().Click -= ClickChatLastSlot;

        }

        //重启页面
        ChatLastSiliaoPanel.IsVisible = false;
        // startSiLiao clears the private panel and replays the history for the newly chosen
        // partner.
        startSiLiao();
    }
    //点击聊天窗口私聊框，打开最近私聊界面按键
    public void ClickChatChangeSiLiaoBtn(dfControl control, dfMouseEventArgs args)
    {
        // Builds one slot per conversation partner in the recent panel, showing the last message
        // of that conversation.
        ChatLastSiliaoPanel.IsVisible = true;
        // Old slots are removed first so reopening the panel never duplicates entries.
        ChatLastSiliaoMiddleScrollPanel.RemoveAllControl();

        // The dictionary is rebuilt fresh, and a key is only added together with a message, so
        // every group here has at least one message and the last index below exists.
        InitSiLiaoIdList();

        if (siliaoIdListDic.Count > 0)
        {

            foreach (var v in siliaoIdListDic)
            {
                long chooseId = v.Key;
                chatDataList _chatDataList = v.Value;

                chatData _thisChatData = _chatDataList.myChatDataList[_chatDataList.myChatDataList.Count - 1];
                dfControl _slotControl = ChatLastSiliaoMiddleScrollPanel.AddPrefab(go_chatLastSlot);

                // The display name is picked by comparing names: when the receiver's name is the
                // local role's name the sender's name is shown, otherwise the receiver's.
                string chooseName = _thisChatData.desName == GameData.roleProperty.Name ? _thisChatData.srcName : _thisChatData.desName;
                _slotControl.Find("ChatLastSlotPlayerNameLabel").GetComponent<dfLabel>().Text = chooseName;
                _slotControl.Find("ChatLastSlotContentLabel").GetComponent<dfLabel>().Text = _thisChatData.chatMsg;
                CommonUtil.SetIcon(_slotControl.Find("ChatLastSlotPic").GetComponent<dfSprite>(), UIAtlasTypes.BASE, (int)_thisChatData.showType, false);
                // The partner ID and name are kept on the slot so that ClickChatLastSlot can read
                // them back.
                _slotControl.Tag = new chatChooseClickPaserData(chooseId, chooseName);
                _slotControl.Click += ClickChatLastSlot;
            }


        }

    }

    #endregion
    //重置按键倒计时时间文本
    private void ShowFreezeCountDown()
    {
        // Called once per second by InvokeRepeating, and the counter drops by one on every call.
        freezeTime--;
        if (considerFreeze)
        {
            // Shows the remaining seconds on the send button while the cooldown is being
            // displayed.
            ChatFaYanBtn.GetComponent<dfButton>().Text = freezeTime.ToString();
            if (freezeTime < 1)
            {
                // Clamps at zero, stops the repeat and restores the button text, which ends the
                // countdown.
                freezeTime = 0;
                if (IsInvoking("ShowFreezeCountDown"))
                {
                    CancelInvoke("ShowFreezeCountDown");
                    ChatFaYanBtn.GetComponent<dfButton>().Text = "fayan";
                }
            }
        }
        else
        {
            // On the private tab the repeat keeps running and lowering freezeTime, but the button
            // keeps its plain label.
            ChatFaYanBtn.GetComponent<dfButton>().Text = "fayan";
        }

    }
    //同步服务端冷却时间
    private void StartFreezeTime(Dictionary<string, object> msg)
    {

        Print.E(msg);

        startTimeStamp = Convert.ToInt64(msg["cd_time"]);


        // A zero "cd_time" means there is no active cooldown.
        if (startTimeStamp == 0)
        {
            freezeTime = 0;
            startTimeStamp = 0;
        }
        else
        {
            // Remaining seconds are 120 past the cooldown start minus the current server time;
            // with cd_time 1000 and server time 1030 this gives 90.
            freezeTime = startTimeStamp + 120 - TimeUtil.GetServerStandardTimeStamp();
        }

        // Any running repeat is cancelled first so there is only ever one countdown, which would
        // otherwise tick twice per second.
        if (IsInvoking("ShowFreezeCountDown"))
        {
            CancelInvoke("ShowFreezeCountDown");
        }
        InvokeRepeating("ShowFreezeCountDown", 1f, 1f);
    }

    /// <summary>
    /// Caches every child control by name from ChatBasicPanel; BackPanel is instead found under
    /// this component's own dfControl.
    /// </summary>
    public void InitPanel()
    {
        ChatCheckBoxOne = ChatBasicPanel.Find("ChatCheckBoxOne");
        ChatCheckBoxThree = ChatBasicPanel.Find("ChatCheckBoxThree");
        ChatCheckBoxFour = ChatBasicPanel.Find("ChatCheckBoxFour");
        ChatSiliaoDuiXiangNameLabel = ChatBasicPanel.Find("ChatSiliaoDuiXiangNameLabel");
        ChatTimeLabel = ChatBasicPanel.Find("ChatTimeLabel");
        ChatRightArrowBtn = ChatBasicPanel.Find("ChatRightArrowBtn");
        ChatChangeSiLiaoBtn = ChatBasicPanel.Find("ChatChangeSiLiaoBtn");
        ChatInput = ChatBasicPanel.Find("ChatInput");
        ChatFaYanBtn = ChatBasicPanel.Find("ChatFaYanBtn");
        ChatSiLiaoDuiXiangLabel = ChatBasicPanel.Find("ChatSiLiaoDuiXiangLabel");
        ChatPrivateTargetPanel = ChatBasicPanel.Find("ChatPrivateTargetPanel");
        ChatTimePanel = ChatBasicPanel.Find("ChatTimePanel");
        ChatTimeLabelDes = ChatBasicPanel.Find("ChatTimeLabelDes");
        TianXiaInfoScrollPanel = ChatBasicPanel.Find("TianXiaInfoScrollPanel");
        SiLiaoInfoScrollPanel = ChatBasicPanel.Find("SiLiaoInfoScrollPanel");
        SystemInfoScrollPanel = ChatBasicPanel.Find("SystemInfoScrollPanel");

        ChatLastSiliaoPanel = ChatBasicPanel.Find("ChatLastSiliaoPanel");
        ChatLastCloseBtn = ChatBasicPanel.Find("ChatLastCloseBtn");
        ChatLastSiliaoMiddleScrollPanel = ChatBasicPanel.Find("ChatLastSiliaoMiddleScrollPanel");

        BackPanel = GetComponent<dfControl>().Find("BackPanel");
    }

    /// <summary>
    /// InitPanel has to run first because everything below uses the cached controls.
    /// </summary>
    void Start()
    {
        InitPanel();
        MsgHandler.RegistRequestFun(eMsgRequestType.ER_Res_FREEZE, StartFreezeTime);
        // freezeTime is static, so a cooldown still running from an earlier window restarts its
        // per-second countdown here.
        if (freezeTime > 1)
        {
            freezeTime = startTimeStamp + 120 - TimeUtil.GetServerStandardTimeStamp();
            if (IsInvoking("ShowFreezeCountDown"))
            {
                CancelInvoke("ShowFreezeCountDown");
            }
            InvokeRepeating("ShowFreezeCountDown", 1f, 1f);
        }
        else
        {
            freezeTime = 0;
        }


        // These Tags are what ChatCheckBoxChange compares to choose the tab.
        ChatCheckBoxOne.Tag = TAB_TIANXIA;
        ChatCheckBoxThree.Tag = TAB_XITONG;
        ChatCheckBoxFour.Tag = TAB_SILIAO;

        ChatFaYanBtn.Click += ClickChatFaYanBtn;
        ChatChangeSiLiaoBtn.Click += ClickChatChangeSiLiaoBtn;
        ChatLastCloseBtn.Click += ClickChatLastCloseBtn;
        ChatRightArrowBtn.Click += ClickChatCloseBtn;

        (ChatCheckBoxOne as dfCheckbox).CheckChanged += ChatCheckBoxChange;
        (ChatCheckBoxThree as dfCheckbox).CheckChanged += ChatCheckBoxChange;
        (ChatCheckBoxFour as dfCheckbox).CheckChanged += ChatCheckBoxChange;

        // From here on, messages pushed through the static hook go straight into this window's
        // panels.
        showAddOneSlotHandler = AddSlotFunction;


        go_chatInfoSlot = ResourceManager.Instance.LoadResource("UIPanel/ChatUIPrefab/ChatInfoSlot") as GameObject;
        // If any slot prefab fails to load, Start stops here, before any messages, tabs or the
        // clock are set up.
        if (go_chatInfoSlot == null)
            return;

        go_xitongInfoSlot = ResourceManager.Instance.LoadResource("UIPanel/ChatUIPrefab/XitongInfoSlot") as GameObject;
        if (go_xitongInfoSlot == null)
            return;

        go_chatLastSlot = ResourceManager.Instance.LoadResource("UIPanel/ChatUIPrefab/ChatLastSlot") as GameObject;
        if (go_chatLastSlot == null)
            return;

        //Init Data
        for (int i = 0; i < GameData._tianxiaList.Count; i++)
        {
            AddSlotFunction(GameData._tianxiaList[i], (int)eChatChooseType.TIANXIA);
        }
        for (int i = 0; i < GameData._systemList.Count; i++)
        {
            AddSlotFunction(GameData._systemList[i], (int)eChatChooseType.XITONG);
        }

        // Private history is stored per role in client_chat_<roleCortege ID>.xml under
        // PathHelper.DataDir.
        string chatFileName = "client_chat_" + GameData.roleCortege.ID + ".xml";
        string chatFilePath = System.IO.Path.Combine(PathHelper.DataDir, chatFileName);

        // OpenOrCreate creates an empty file on the first run, and the zero length check below
        // then skips deserialization.
        FileStream fs = new FileStream(chatFilePath, FileMode.OpenOrCreate);
        XmlSerializer serializer = new XmlSerializer(typeof(chatDataList));

        if (fs.Length <= 0)
        {
            fs.Close();
        }
        else
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // With a null resolver the reader does not fetch external resources that the XML
            // refers to.
            readerSettings.XmlResolver = null;
            XmlReader reader = XmlReader.Create(fs, readerSettings);
            chatDataList _chatList = (chatDataList)serializer.Deserialize(reader);
            reader.Close();
            fs.Close();

            // Replaces the in-memory private list with the file contents, so messages held only in
            // memory are not kept when the file has data.
            GameData._siliaoList = _chatList.myChatDataList;
        }

        // InitSiliaoHandle sets isSiliaoEnter, so the window opens directly on the private tab
        // with its check box state matching.
        if(isSiliaoEnter)
        {
            startSiLiao();
            ChatCheckBoxOne.GetComponent<dfCheckbox>().IsChecked = false;
            ChatCheckBoxFour.GetComponent<dfCheckbox>().IsChecked = true;
        }
        else
        {
            startTianXia();
        }

        // The clock is seeded from server time and then only advanced locally by StartCounting.
        clockStartTimeStamp = TimeUtil.GetServerStandardTimeStamp();
        if (!IsInvoking("StartCounting"))
        {
            clockStartTimeStamp = TimeUtil.GetServerStandardTimeStamp();
            InvokeRepeating("StartCounting", 1f, 1f);
        }

        // Sets the unread badge once the initial tab is known.
        HotDotChat();
    }

    /// <summary>
    /// 释放
    /// </summary>
    void OnDestroy()
    {

        // Removes every handler added in Start so the static and long-lived controls keep no
        // references to this destroyed component.
        ChatFaYanBtn.Click -= ClickChatFaYanBtn;
        ChatChangeSiLiaoBtn.Click -= ClickChatChangeSiLiaoBtn;
        ChatRightArrowBtn.Click -= ClickChatCloseBtn;
        ChatLastCloseBtn.Click -= ClickChatLastCloseBtn;

        (ChatCheckBoxOne as dfCheckbox).CheckChanged -= ChatCheckBoxChange;
        (ChatCheckBoxThree as dfCheckbox).CheckChanged -= ChatCheckBoxChange;
        (ChatCheckBoxFour as dfCheckbox).CheckChanged -= ChatCheckBoxChange;

        // Slots in the recent panel may still carry ClickChatLastSlot if the panel was left open.
        for (int i = 0; i < ChatLastSiliaoMiddleScrollPanel.transform.childCount; i++)
        {
            ChatLastSiliaoMiddleScrollPanel.transform.GetChild(i).GetComponent<dfControl>().Click -= ClickChatLastSlot;
        }

        if (isSiliaoEnter)
        {
            // Reset so the next window opens on the first tab unless InitSiliaoHandle is called
            // again.
            isSiliaoEnter = false;
        }
        unreadCount = 0;

        // Unregistered so that freeze responses no longer call into this destroyed component.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ER_Res_FREEZE, StartFreezeTime);

        if (IsInvoking("StartCounting"))
        {
            CancelInvoke("StartCounting");
        }

        if (IsInvoking("ShowFreezeCountDown"))
        {
            CancelInvoke("ShowFreezeCountDown");
        }

        // Cleared so outside callers stop adding slots to a destroyed window.
        showAddOneSlotHandler = null;

    }
    /// <summary>
    /// 显示时间
    /// </summary>
    private void StartCounting()
    {
        clockStartTimeStamp = clockStartTimeStamp + 1;
        string newTimes = TimeUtil.FormatTime(clockStartTimeStamp, eTimeFormatType.HOUR_MIN_SEC, false);
        ChatTimePanel.Find("ChatTimeLabel").GetComponent<dfLabel>().Text = newTimes;
    }
    /// <summary>
    /// 改变显示
    /// </summary>
    /// <param name="thisSlot">基础对象</param>
    /// <param name="_thisChatData">改变值</param>
    private void WriteChatInfoSlot(dfControl thisSlot, chatData _thisChatData)
    {
        string newTimes = TimeUtil.FormatTime(_thisChatData.time, eTimeFormatType.HOUR_MIN_SEC, false);
        dfControl _thisSlot = thisSlot.Find("ChatSlotPlayerName");

        dfControl ChatSlotPlayerVIP = thisSlot.Find("ChatSlotPlayerVIP");
        dfControl ChatSlotPlayerVIPNumber1 = thisSlot.Find("ChatSlotPlayerVIPNumber1");
        dfControl ChatSlotPlayerVIPNumber2 = thisSlot.Find("ChatSlotPlayerVIPNumber2");
        dfControl ChatSlotPlayerGroup = thisSlot.Find("ChatSlotPlayerGroup");
        dfControl ChatSlotPlayerBadge = thisSlot.Find("ChatSlotPlayerBadge");

        dfControl ChatSlotPlayerTime = thisSlot.Find("ChatSlotPlayerTime");

        _thisSlot.gameObject.GetComponent<dfLabel>().Text = _thisChatData.srcName;

        // The VIP icon, its two digits, the group and the badge are chained left to right, each
        // placed a fixed distance past the previous one, starting 10 units after the end of the
        // name label.
        ChatSlotPlayerVIP.SetRelativePosition(new Vector3(_thisSlot.RelativePosition.x + _thisSlot.Size.x + 10f, ChatSlotPlayerVIP.RelativePosition.y, ChatSlotPlayerVIP.RelativePosition.z));
        ChatSlotPlayerVIPNumber1.SetRelativePosition(new Vector3(ChatSlotPlayerVIP.RelativePosition.x + 53f, ChatSlotPlayerVIPNumber1.RelativePosition.y, ChatSlotPlayerVIPNumber1.RelativePosition.z));
        ChatSlotPlayerVIPNumber2.SetRelativePosition(new Vector3(ChatSlotPlayerVIPNumber1.RelativePosition.x + 20f, ChatSlotPlayerVIPNumber2.RelativePosition.y, ChatSlotPlayerVIPNumber2.RelativePosition.z));
        ChatSlotPlayerGroup.SetRelativePosition(new Vector3(ChatSlotPlayerVIPNumber2.RelativePosition.x + 40f, ChatSlotPlayerGroup.RelativePosition.y, ChatSlotPlayerGroup.RelativePosition.z));
        ChatSlotPlayerBadge.SetRelativePosition(new Vector3(ChatSlotPlayerGroup.RelativePosition.x + 70f, ChatSlotPlayerBadge.RelativePosition.y, ChatSlotPlayerBadge.RelativePosition.z));


        thisSlot.Find("ChatSlotPlayerName").gameObject.GetComponent<dfLabel>().Text = _thisChatData.srcName;
        thisSlot.Find("ChatSlotPlayerContent").gameObject.GetComponent<dfRichTextLabel>().Text = _thisChatData.chatMsg;
        CommonUtil.SetIcon(thisSlot.Find("ChatInfoSlotPic").GetComponent<dfSprite>(), UIAtlasTypes.BASE,(int)_thisChatData.showType, false);

        ChatSlotPlayerTime.GetComponent<dfLabel>().Text = newTimes;


        // friendType -1 uses the chat_my_info style, moving the picture to the right at x 904 and
        // the background to x -10.
        if (_thisChatData.friendType == -1)
        {
            dfControl _backControl = thisSlot.Find("ChatSlotBack");
            dfControl _pictureControl = thisSlot.Find("ChatInfoSlotPic");
            _backControl.RelativePosition = new Vector3(-10f, 0f, 0f);
            (_backControl as dfSprite).SpriteName = "chat_my_info";
            _pictureControl.RelativePosition = new Vector3(904f, 12f, 0f);
        }
        else
        {
            dfControl _backControl = thisSlot.Find("ChatSlotBack");
            (_backControl as dfSprite).SpriteName = "chat_other_info";
        }

        int vip = _thisChatData.srcVip;
        // VIP levels are drawn as digit sprites: below 10 one digit with the second hidden, and
        // from 10 to 99 two digits, so 37 becomes sprites "3" and "7". Levels above 99 leave both
        // sprites unchanged.
        if (vip < 10)
        {
            ChatSlotPlayerVIPNumber1.GetComponent<dfSprite>().SpriteName = vip.ToString();
            ChatSlotPlayerVIPNumber2.IsVisible = false;
        }
        else if (vip >= 10 && vip <= 99)
        {
            // vip / 10 is integer division, so Floor receives a whole number already.
            float vipint1 = UnityEngine.Mathf.Floor(vip / 10);
            float vipint2 = vip % 10;
            ChatSlotPlayerVIPNumber1.GetComponent<dfSprite>().SpriteName = vipint1.ToString();
            ChatSlotPlayerVIPNumber2.GetComponent<dfSprite>().SpriteName = vipint2.ToString();
        }

        string lm = _thisChatData.chatMsg;


        // Estimates the drawn width by adding each character's width from
        // FontAscllSize.myFontAscllSizeDic, or 28 for characters not in it.
        int j = lm.Length;

        int sizee = 0;
        for (int trt = 0; trt < j; trt++)
        {
            int ll = ((int)lm[trt]);
            int cnji = 0;
            if (FontAscllSize.myFontAscllSizeDic.ContainsKey(ll))
            {
                cnji = FontAscllSize.myFontAscllSizeDic[ll];
            }
            else
            {
                cnji = 28;
            }

            sizee += cnji;
        }
        // Bands for own messages: under 550 the background is 550 wide at x 351; from 550 up to
        // 790 it is sizee + 104 wide, placed so its right edge is always at 901; from 790 the slot
        // grows to 160, or 185 at 1580 and above, with an 888-wide background at x 14. For
        // example, 20 unlisted characters give 560, so the background is 664 wide at x 237.
        if (_thisChatData.friendType == -1)
        {
            if (sizee < 550)
            {

                thisSlot.Find("ChatSlotBack").Size = new Vector2(550f, 147f);

                thisSlot.Find("ChatSlotBack").RelativePosition = new Vector3(351f, 0f, 0f);
            }
            else if (sizee >= 550 && sizee < 790)
            {

                thisSlot.Find("ChatSlotBack").Size = new Vector2(sizee + 104f, 147f);
                thisSlot.Find("ChatSlotBack").RelativePosition = new Vector3(901 - (sizee + 104), 0f, 0f);
            }
            else if (sizee >= 790 && sizee < 1580)
            {

                thisSlot.Size = new Vector2(959f, 160f);
                thisSlot.Find("ChatSlotBack").Size = new Vector2(888, 160f);
                thisSlot.Find("ChatSlotBack").RelativePosition = new Vector3(14f, 0f, 0f);
            }

            else if (sizee >= 1580)
            {
                thisSlot.Size = new Vector2(959f, 185f);
                thisSlot.Find("ChatSlotBack").Size = new Vector2(888, 185f);
                thisSlot.Find("ChatSlotBack").RelativePosition = new Vector3(14f, 0f, 0f);
            }
        }
        else
        {
            // Messages from others use the same width and height bands but keep the background's
            // position from the prefab.
            if (sizee < 550)
            {

                thisSlot.Find("ChatSlotBack").Size = new Vector2(550f, 147f);
            }
            else if (sizee >= 550 && sizee < 790)
            {

                thisSlot.Find("ChatSlotBack").Size = new Vector2(sizee + 104f, 147f);
            }
            else if (sizee >= 790 && sizee < 1580)
            {

                thisSlot.Size = new Vector2(959f, 160f);
                thisSlot.Find("ChatSlotBack").Size = new Vector2(888, 160f);
            }

            else if (sizee >= 1580)
            {
                thisSlot.Size = new Vector2(959f, 185f);
                thisSlot.Find("ChatSlotBack").Size = new Vector2(888, 185f);
            }
        }
    }
    //添加一条聊天消息的回调
    public delegate void GetChatMsgEventHandler(chatData _thisChatData, int _thisChannel);

    /// <summary>
    /// Adds one message to the panel of its channel: TIANXIA messages always, SILIAO messages only
    /// when chooseSiliaoId is the sender or receiver. Any other channel value adds nothing.
    /// </summary>
    private void AddSlotFunction(chatData _thisChatData, int _thisChannel)
    {
        if (_thisChannel == (int)eChatChooseType.TIANXIA)
        {
            dfControl _slotControl = TianXiaInfoScrollPanel.AddPrefab(go_chatInfoSlot);
            // Sets the scroll position after each added slot.
            TianXiaInfoScrollPanel.SetScrollPosition(0f, 100f);

            WriteChatInfoSlot(_slotControl, _thisChatData);
        }
        else if (_thisChannel == (int)eChatChooseType.SILIAO)
        {
            if (_thisChatData.srcId == chooseSiliaoId || _thisChatData.desId == chooseSiliaoId)
            {
                dfControl _slotControl = SiLiaoInfoScrollPanel.AddPrefab(go_chatInfoSlot);
                WriteChatInfoSlot(_slotControl, _thisChatData);
            }
        }
    }

    /// <summary>
    /// Replaces every occurrence of each string in the "invalid_string" config array with "**", one
    /// entry after another in array order.
    /// </summary>
    static String FilterMsg(String chatMsg)
    {
        //屏蔽关键字
        JArray dataArray = JSONConfigManager.GetArrayConfigData("invalid_string");
        for (int index = 0; index < dataArray.Count; index++)
        {
            chatMsg = chatMsg.Replace(dataArray[index].ToString(), "**");
        }
        return chatMsg;
    }

    //外部调用设置频道
    public static void InitSiliaoHandle(long _desId, string _desName)
    {
        isSiliaoEnter = true;
        chooseSiliaoId = _desId;
        chooseSiliaoName = _desName;

        InitChatUIHandle();
    }
    //返回未读的聊天信息数目
    public static int GetUnreadChatCount()
    {
        return unreadCount;
    }
    //挂载一个聊天页面
    public static void InitChatUIHandle(GameObject root)
    {
        // Adds the panel prefab under root and then attaches this script by name through
        // ResourceManager, which runs Start with ChatBasicPanel already set.
        ChatBasicPanel = root.GetComponent<dfControl>().AddPrefab("UIPanel/ChatUIPrefab/ChatBasicPanel");
        ChatBasicPanel.RelativePosition = new Vector3(0f, 0f, 0f);
        ResourceManager.Instance.LoadScript(ChatBasicPanel.gameObject, "ChatUIHandle", "InitData");

    }
    //挂载一个聊天页面
    public static void InitChatUIHandle()
    {
        // Same as the overload above, but the panel comes from CommonUtil.GetDfControl instead of
        // being added under a given root.
        ChatBasicPanel = CommonUtil.GetDfControl("UIPanel/ChatUIPrefab/ChatBasicPanel");
        ChatBasicPanel.RelativePosition = new Vector3(0f, 0f, 0f);
        ResourceManager.Instance.LoadScript(ChatBasicPanel.gameObject, "ChatUIHandle", "InitData");

    }
    /// <summary>
    /// Named in the LoadScript calls above; all setup happens in Start, so this body is empty.
    /// </summary>
    public void InitData()
    {

    }
}
