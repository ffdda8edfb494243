/*
 * Keeps one chat panel alive through a weak reference and rebuilds its scroll list from the
 * GameData store whenever a page is shown. Incoming messages pass through Parse and then
 * AddMessage. AddMessage files each one by channel and saves private ones to disk. It adds a slot
 * only when the open page shows that channel and, for private chat, the current partner. OnSend
 * only posts an ER_CHAT request and adds nothing locally, so a sent line appears only when it
 * comes back through one of the two receive methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chat screen (UIPanel/ChatUIPrefab/ChatUI) and the chat store behind it. Pages: 0 world,
/// 1 private, 2 system, 3 family. Messages arrive through GetOneChatMsg (from others) and
/// GetOneFeekbackMsg (the server's copy of what this player sent) and are kept in GameData's
/// tianXiaList, xiTongList, familyChatList and siLiaoDic (by partner). Private and family
/// messages count as unread until their page is shown; private ones are saved per role.
/// </summary>
public class ChatUI : MonoBehaviour
{
    /// <summary>
    /// Page 3's channel, kept as a constant so it can serve as a case label in PageMessages.
    /// </summary>
    private const int FAMILY = (int)eChatChooseType.FAMILY;
    /// <summary>
    /// The page index is the array index and the value is that page's channel. ShowPage,
    /// AddMessage, PageMessages and OnSend all index it with _page, so a page outside 0–3 throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static readonly int[] PageChannels =
    {
        (int)eChatChooseType.TIANXIA, (int)eChatChooseType.SILIAO, (int)eChatChooseType.XITONG, FAMILY,
    };

    /// <summary>
    /// The panel is held weakly. Create and AddMessage treat a null Instance as meaning no panel is
    /// open.
    /// </summary>
    private static WeakReference _wrInstance;

    private int _page;
    /// <summary>
    /// The partner for the private page. 0 means none has been chosen, and OnSend refuses private
    /// sends while it is 0.
    /// </summary>
    private long _siliaoId;
    private string _siliaoName = string.Empty;
    private dfScrollPanel _scpMsg;
    private dfTextbox _tbxInput;
    private dfLabel _lblTarget;
    private dfControl _btnSend;
    private dfControl _btnClose;
    private List<dfCheckbox> _tabs = new List<dfCheckbox>();

    private static ChatUI Instance
    {
        get { return _wrInstance.ToOrigin(null as ChatUI); }
    }

    public static void Create(dfControl root, int page)
    {
        // An open panel is reused and only its page changes, so repeated calls never stack panels.
        ChatUI chat = Instance;
        if (chat == null)
        {
            dfControl panel = root.AddPrefabWithPosition("UIPanel/ChatUIPrefab/ChatUI", Vector3.zero);
            chat = panel.AddComponent<ChatUI>();
            _wrInstance = new WeakReference(chat);
        }
        chat.ShowPage(page);
    }

    /// <summary>Opens the private page talking to the given player.</summary>
    public static void InitSiliaoHandle(dfControl root, long id, string name)
    {
        // Create runs first so Instance is not null. Create's own ShowPage used the previous
        // partner, so ShowPage runs again once the new id and name are set.
        Create(root, 1);
        Instance._siliaoId = id;
        Instance._siliaoName = name;
        Instance.ShowPage(1);
    }

    public static void GetOneChatMsg(Dictionary<string, object> msg)
    {
        AddMessage(Parse(msg, false));
    }

    public static void GetOneFeekbackMsg(Dictionary<string, object> msg)
    {
        AddMessage(Parse(msg, true));
    }

    /// <summary>Unread private messages from that player; 0 counts every player.</summary>
    public static int GetUnreadMessage(long id)
    {
        // With id 0, every partner's list is summed: two partners holding 2 and 3 unread give 5.
        int count = 0;
        foreach (var pair in GameData.siLiaoDic)
        {
            if (id != 0 && pair.Key != id)
            {
                continue;
            }
            count += pair.Value.FindAll(d => !d.isRead).Count;
        }
        return count;
    }

    public static int GetUnreadFamilyMsg()
    {
        return GameData.familyChatList.FindAll(d => !d.isRead).Count;
    }

    /// <summary>Loads this role's saved private messages.</summary>
    public static void ReadPrivateMessage()
    {
        // Clearing first keeps a repeated load from duplicating saved messages.
        GameData.siLiaoDic.Clear();
        foreach (chatData d in chatDataList.ReadChatData().myChatDataList)
        {
            // Saved messages form one flat list and are regrouped here by partner.
            PrivateList(d).Add(d);
        }
    }

    static chatData Parse(Dictionary<string, object> msg, bool mine)
    {
        chatData d = new chatData();
        // Get substitutes the default when a key is missing or null, so a sparse message still
        // parses.
        d.channel = Get(msg, "channel", 0).ToInt();
        // A message without a time is stamped with the current server time.
        d.time = msg.ContainsKey("time") ? msg["time"].ToLong() : TimeUtil.GetServerStandardTimeStamp();
        d.chatMsg = CommonUtil.FilterMsg(Get(msg, "chat_msg", string.Empty).ToString());
        d.showType = Get(msg, "show_type", 0).ToLong();
        d.srcVip = Get(msg, "src_vip", 0).ToInt();
        d.srcLevel = Get(msg, "src_level", 0).ToInt();
        // For the player's own message the source is this role, which makes PrivateList file it
        // under des_id.
        d.srcId = mine ? GameData.roleProperty.ID : Get(msg, "src_id", 0).ToLong();
        d.srcName = mine ? GameData.roleProperty.Name : Get(msg, "src_name", string.Empty).ToString();
        d.desId = Get(msg, "des_id", 0).ToLong();
        d.desName = Get(msg, "des_name", string.Empty).ToString();
        d.union_name = Get(msg, "union_name", string.Empty).ToString();
        d.title = Get(msg, "title", 0).ToInt();
        // Own messages are drawn on the other side and are never unread.
        d.friendType = mine ? -1 : Get(msg, "friend_type", 0).ToInt();
        d.isRead = mine;
        return d;
    }

    static object Get(Dictionary<string, object> msg, string key, object absent)
    {
        object value;
        return msg.TryGetValue(key, out value) && value != null ? value : absent;
    }

    static List<chatData> PrivateList(chatData d)
    {
        // The list key is always the other party. Example with own ID 100: a message from 100 to
        // 200 and one from 200 to 100 both land in list 200.
        long partner = d.srcId == GameData.roleProperty.ID ? d.desId : d.srcId;
        List<chatData> list;
        if (!GameData.siLiaoDic.TryGetValue(partner, out list))
        {
            list = new List<chatData>();
            GameData.siLiaoDic.Add(partner, list);
        }
        return list;
    }

    static void AddMessage(chatData d)
    {
        // Channels that are not one of the four pages go to GmList. PageChannels has no entry for
        // them, so no page ever shows them.
        if (d.channel == (int)eChatChooseType.TIANXIA)
        {
            GameData.tianXiaList.Add(d);
            MainUIHandle.ChatRefresh();
        }
        else if (d.channel == (int)eChatChooseType.XITONG)
        {
            GameData.xiTongList.Add(d);
            // System messages are also pushed to the scrolling marquee.
            ZoumadengUIHandle.Instance.AddZoumadeng(new ZoumadengMsg { msg_info = d.chatMsg, msg_recTime = d.time });
        }
        else if (d.channel == FAMILY)
        {
            GameData.familyChatList.Add(d);
        }
        else if (d.channel == (int)eChatChooseType.SILIAO)
        {
            PrivateList(d).Add(d);
            // The whole private store is written after each private message, not only the new
            // line.
            SavePrivate();
        }
        else
        {
            GameData.GmList.Add(d);
        }
        ChatUI chat = Instance;
        // The slot is added and the message marked read only when the open page's channel matches
        // and Shows accepts it. Otherwise it stays unread for the hot dots.
        if (chat != null && PageChannels[chat._page] == d.channel && chat.Shows(d))
        {
            d.isRead = true;
            chat.AddSlot(d);
        }
        if (MainUIHandle.Instance != null)
        {
            // Unread counts may have changed, so the main screen's hot dots are refreshed even
            // when no panel is open.
            MainUIHandle.Instance.HotDotRefresh();
        }
    }

    static void SavePrivate()
    {
        List<chatData> all = new List<chatData>();
        foreach (List<chatData> list in GameData.siLiaoDic.Values)
        {
            all.AddRange(list);
        }
        // Messages from every partner are merged into one list sorted by chatData's own ordering
        // before saving.
        all.Sort();
        chatDataList.SaveChatData(new chatDataList(all));
    }

    void Awake()
    {
        _scpMsg = gameObject.FindCtl("MsgScrollPanel") as dfScrollPanel;
        _tbxInput = gameObject.FindCtl("Input") as dfTextbox;
        _lblTarget = gameObject.FindCtl("Target") as dfLabel;
        _btnSend = gameObject.FindCtl("SendBtn");
        _btnClose = gameObject.FindCtl("CloseBtn");
        // Tabs are found by the names Tab0 to Tab3. Each Tag holds its page index, which
        // OnTabChanged reads back.
        for (int i = 0; i < PageChannels.Length; ++i)
        {
            dfCheckbox tab = gameObject.FindCtl("Tab" + i) as dfCheckbox;
            tab.Tag = i;
            tab.CheckChanged += OnTabChanged;
            _tabs.Add(tab);
        }
        _btnSend.Click += OnSend;
        _btnClose.Click += OnClose;
    }

    void OnDestroy()
    {
        // Detaches the handlers Awake attached, once per tab.
        foreach (dfCheckbox tab in _tabs)
        {
            tab.CheckChanged -= OnTabChanged;
        }
        _btnSend.Click -= OnSend;
        _btnClose.Click -= OnClose;
    }

    bool Shows(chatData d)
    {
        // Non-private messages always pass. A private one passes only if the current partner sent
        // or received it.
        return d.channel != (int)eChatChooseType.SILIAO || d.srcId == _siliaoId || d.desId == _siliaoId;
    }

    List<chatData> PageMessages()
    {
        switch (PageChannels[_page])
        {
            case (int)eChatChooseType.TIANXIA:
                return GameData.tianXiaList;
            case (int)eChatChooseType.XITONG:
                return GameData.xiTongList;
            case FAMILY:
                return GameData.familyChatList;
            default:
                List<chatData> list;
                // A partner with no history gets a fresh empty list, which is not stored in
                // siLiaoDic.
                return GameData.siLiaoDic.TryGetValue(_siliaoId, out list) ? list : new List<chatData>();
        }
    }

    /// <summary>Shows one page with its messages, which then count as read.</summary>
    void ShowPage(int page)
    {
        // _page is set before the tabs are checked, so the CheckChanged events this raises find
        // Tag equal to _page and OnTabChanged does not call back into ShowPage.
        _page = page;
        for (int i = 0; i < _tabs.Count; ++i)
        {
            _tabs[i].AudioEnable = false;
            _tabs[i].IsChecked = i == page;
            _tabs[i].AudioEnable = true;
        }
        // The system page has no input box or send button.
        bool canSend = PageChannels[page] != (int)eChatChooseType.XITONG;
        _tbxInput.SetVisible(canSend);
        _btnSend.SetVisible(canSend);
        _lblTarget.SetVisible(PageChannels[page] == (int)eChatChooseType.SILIAO);
        _lblTarget.Text = _siliaoName;
        // The list is rebuilt from scratch on every page change, so slots never duplicate.
        _scpMsg.RemoveAllControl();
        foreach (chatData d in PageMessages())
        {
            // Everything on the shown page counts as read, which clears its unread count.
            d.isRead = true;
            AddSlot(d);
        }
        if (MainUIHandle.Instance != null)
        {
            MainUIHandle.Instance.HotDotRefresh();
        }
    }

    void AddSlot(chatData d)
    {
        bool system = d.channel == (int)eChatChooseType.XITONG;
        // System lines use their own prefab and get no name, portrait or background choice.
        dfControl slot = _scpMsg.AddPrefab(system ? "UIPanel/ChatUIPrefab/XitongInfoSlot" : "UIPanel/ChatUIPrefab/ChatInfoSlot");
        slot.Find("ChatSlotPlayerContent").SetText(d.chatMsg);
        slot.Find("ChatSlotPlayerTime").SetText(TimeUtil.FormatTime(d.time, eTimeFormatType.HOUR_MIN_SEC, false));
        if (!system)
        {
            slot.Find("ChatSlotPlayerName").SetText(d.srcName);
            CommonUtil.SetIcon(slot.Find("ChatInfoSlotPic") as dfSprite, UIAtlasTypes.BASE, (int)d.showType, false);
            (slot.Find("ChatSlotBack") as dfSprite).SpriteName = d.friendType == -1 ? "chat_my_info" : "chat_other_info";
            // Only another player's line gets the portrait menu. From that menu the player can
            // open private chat or re-show the current page.
            if (d.friendType != -1)
            {
                // Another player's portrait opens the player menu on this line.
                slot.Find("ChatInfoSlotPic").Click += (control, args) =>
                    SheJiaoCommonUIHandle.Create(gameObject.GetComponent<dfControl>(), d, OpenSiliao, () => ShowPage(_page));
            }
        }
        // Scrolls to the bottom so the newest line is visible.
        _scpMsg.SetScrollPosition(0f, 1f);
    }

    void OpenSiliao(long id, string name)
    {
        // Called back from the player menu to switch to private chat with the chosen player.
        _siliaoId = id;
        _siliaoName = name;
        ShowPage(1);
    }

    void OnTabChanged(dfControl control, bool value)
    {
        // Uncheck events and clicks on the tab already shown are ignored.
        if (value && (int)control.Tag != _page)
        {
            ShowPage((int)control.Tag);
        }
    }

    void OnSend(dfControl control, dfMouseEventArgs mouseEvent)
    {
        string text = _tbxInput.Text;
        int channel = PageChannels[_page];
        // Empty text, or a private page with no partner, sends nothing and leaves the input as it
        // is.
        if (text.Length == 0 || (channel == (int)eChatChooseType.SILIAO && _siliaoId == 0))
        {
            return;
        }
        _tbxInput.Text = string.Empty;
        bool siliao = channel == (int)eChatChooseType.SILIAO;
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["channel"] = channel;
        // Channels other than private send des_id 1 and an empty des_name.
        dict["des_id"] = siliao ? _siliaoId : 1;
        dict["chat_msg"] = text;
        dict["des_name"] = siliao ? _siliaoName : string.Empty;
        Network.SendCommonMsg(eMsgEventID.ER_CHAT, dict);
    }

    void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Closing destroys the panel's game object. The static chat store in GameData is kept.
        gameObject.Destroy(false);
    }
}
