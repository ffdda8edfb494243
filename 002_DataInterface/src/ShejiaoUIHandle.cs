/*
 * Builds and runs a social panel with four tabs: search, the player's own info, friends and black
 * list. CreateShejiao adds the root prefab and calls Init, which finds the child controls, wires
 * the click handlers, registers ReceiveResult with MsgHandler for seven request types, and asks
 * the server for the friend list, the black list and the first search page. Server replies come
 * back through ReceiveResult. It updates the static playerLists dictionaries and
 * GameData.relationList, sets the button states on either the popup menu or the player card, and
 * calls RefreshList to rebuild the rows of the visible tab. checkedIndex is shared by all of
 * these: it indexes checkControl, checkContentControl, checkContentLabel and playerLists. A duel
 * registers extra reply handlers only for its own length and passes the fight to FightHandle,
 * whose end callback sendDuelResult reports the result.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Added to the root panel at runtime by CreateShejiao. Every field is filled in Init rather than
/// in a Unity lifecycle method, so every handler below assumes Init has already run.
/// </summary>
public class ShejiaoUIHandle : MonoBehaviour
{
    private dfControl closeButton;
    private dfControl searchPanelControl;
    private dfTextbox searchTextBox;
    private dfControl searchContentLabel;

    private dfControl searchContentControl;
    private dfControl searchTip;
    private dfControl searchButton;
    private dfControl searchTipButton;
    /// <summary>
    /// The four per-tab arrays use the same index: 0 search, 1 own info, 2 friends, 3 black list.
    /// Slot 1 of checkContentControl and checkContentLabel is never set, because the info tab has
    /// no list and RefreshList returns before using it.
    /// </summary>
    private dfControl[] checkControl = new dfControl[4];
    private dfControl[] checkContentControl = new dfControl[4];
    private dfControl[] checkContentLabel = new dfControl[4];
    private dfCheckbox[] checkBox = new dfCheckbox[4];
    private dfControl friendPanelControl;

    private dfControl friendContentControl;
    private dfControl friendContentLabel;

    private dfControl blacklistPanelControl;

    private dfControl blacklistContentControl;
    private dfControl blacklistContentLabel;

    private dfControl infoPanelControl;
    private dfLabel infoName;
    private dfLabel infoLevel;
    private dfLabel infoZhandouli;

    private dfLabel qqGroupLabel;

    private dfLabel signLabel;

    private dfControl infoPortrait;
    private dfControl infoQQGroupButton;
    private dfControl infoSignButton;
    private dfControl inputPanelControl;
    private dfTextbox inputTextBox;
    private dfControl inputButton;
    private dfControl inputCloseButton;
    private dfControl shejiaoPortrait;
    private dfControl cardPanelControl;
    private dfLabel cardName;

    private dfLabel cardLevel;

    private dfSprite cardVIPNum1;

    private dfSprite cardVIPNum2;

    private dfLabel cardZhandouli;

    private dfLabel cardQQGroup;

    private dfLabel cardGuild;
    private dfLabel cardSign;
    private dfButton cardAddFriend;
    private dfButton cardAddBlackList;
    private dfButton cardChat;
    private dfButton cardDuel;
    private dfSprite cardPortrait;
    private dfControl cardClose;

    private dfLabel cardLevelPanel;

    private RoleProperty playerData;
    private CortegeProperty playerCortege;
    /// <summary>
    /// The playerLists entry of the row last clicked in ItemClick. The card button handlers read
    /// its "id" and "name".
    /// </summary>
    private Dictionary<string, object> cardInfo;
    /// <summary>
    /// Index of the visible tab, 0 to 3. It selects which array slots RefreshList and ItemClick
    /// work on.
    /// </summary>
    private int checkedIndex = 0;
    /// <summary>
    /// Running count of search entries received. Each entry is stored under this count as a string
    /// key ("1", "2", ...), so later pages continue the numbering.
    /// </summary>
    private int searchResultCount;
    /// <summary>
    /// How many search entries already have rows. RefreshList skips these when it appends a later
    /// page.
    /// </summary>
    private int searchDisplayCount;
    /// <summary>
    /// Set when a later search page comes back empty. search then refuses further requests until
    /// the text box text changes.
    /// </summary>
    private bool searchDoneFlag;
    /// <summary>
    /// 0 when no edit is open, otherwise a modType value that tells ConfirmModify which field the
    /// input box is editing.
    /// </summary>
    private int modifyType;
    /// <summary>
    /// True from the moment search sends a request until a successful FRIEND_SEARCH reply clears
    /// it. It stops overlapping search requests.
    /// </summary>
    private bool searchingFlag = false;
    private string searchText;
    /// <summary>
    /// 1-based page number sent as "search_index". Page 1 replaces the search results; higher pages
    /// append to them.
    /// </summary>
    private int searchPage;

    /// <summary>
    /// Static because sendDuelResult is a static callback and reads the opponent id from here after
    /// the fight.
    /// </summary>
    private static long fightTargetID;

    /// <summary>
    /// One dictionary per tab index; slot 1 is never filled. The array is static, so the lists
    /// outlive this component, and a new panel shows the old contents until fresh replies replace
    /// them.
    /// </summary>
    private static Dictionary<string, object>[] playerLists = new Dictionary<string, object>[4];

    /// <summary>
    /// Values match the tab indices used by checkedIndex, so (int)listType.friendList selects the
    /// same slot as the friend checkbox.
    /// </summary>
    private enum listType {
        friendList = 2,
        blackList = 3,
        searchList = 0,
    }

    /// <summary>
    /// Values stored in modifyType; 0 is left free to mean that no edit is open.
    /// </summary>
    private enum modType {
        QQGroup = 1,
        Sign = 2,
    }

    /// <summary>
    /// Must run once before any handler fires. It finds controls by name under the component's own
    /// dfControl, sets the initial tab state and starts the first three server requests.
    /// </summary>
    void Init()
    {
        dfControl root = gameObject.GetComponent<dfControl>();
        this.closeButton = root.Find("SHEJIAO_closeButton");
        this.searchPanelControl = root.Find("SHEJIAO_searchPanel");
        this.searchTextBox = this.searchPanelControl.Find("SHEJIAO_searchTextbox") as dfTextbox;
        this.searchContentLabel = this.searchPanelControl.Find("SHEJIAO_searchContentLabel");
        this.searchContentControl = this.searchPanelControl.Find("SHEJIAO_searchContent");
        this.searchTip = this.searchPanelControl.Find("SHEJIAO_searchTipPanel");
        this.searchButton = this.searchPanelControl.Find("SHEJIAO_searchButton");
        this.searchTipButton = this.searchPanelControl.Find("SHEJIAO_searchTipButton");

        this.friendPanelControl = root.Find("SHEJIAO_friendPanel");
        this.friendContentControl = this.friendPanelControl.Find("SHEJIAO_friendContent");
        this.friendContentLabel = this.friendPanelControl.Find("SHEJIAO_friendContentLabel");

        this.blacklistPanelControl = root.Find("SHEJIAO_blacklistPanel");
        this.blacklistContentControl = this.blacklistPanelControl.Find("SHEJIAO_blacklistContent");
        this.blacklistContentLabel = this.blacklistPanelControl.Find("SHEJIAO_blacklistContentLabel");

        this.infoPanelControl = root.Find("SHEJIAO_infoPanel");
        this.infoName = this.infoPanelControl.Find("SHEJIAO_infoName") as dfLabel;
        this.infoLevel = this.infoPanelControl.Find("SHEJIAO_infoLevel") as dfLabel;
        this.infoZhandouli = this.infoPanelControl.Find("SHEJIAO_infoZhandouli") as dfLabel;
        this.shejiaoPortrait = this.infoPanelControl.Find("SHEJIAO_infoPortrait");
        this.infoQQGroupButton = this.infoPanelControl.Find("SHEJIAO_infoQQGroupButton") as dfButton;
        this.infoSignButton = this.infoPanelControl.Find("SHEJIAO_infoSignButton") as dfButton;
        this.inputPanelControl = root.Find("SHEJIAO_inputPanel");
        this.inputTextBox = this.inputPanelControl.Find("SHEJIAO_inputTextbox") as dfTextbox;
        this.inputButton = this.inputPanelControl.Find("SHEJIAO_inputButton");
        this.inputCloseButton = this.inputPanelControl.Find("SHEJIAO_inputCloseButton");

        this.cardPanelControl = root.Find("SHEJIAO_cardPanel");
        this.cardName = this.cardPanelControl.Find("SHEJIAO_cardName") as dfLabel;
        this.cardLevel = this.cardPanelControl.Find("SHEJIAO_cardLevel") as dfLabel;
        this.cardVIPNum1 = this.cardPanelControl.Find("SHEJIAO_itemVIPNumber1") as dfSprite;
        this.cardVIPNum2 = this.cardPanelControl.Find("SHEJIAO_itemVIPNumber2") as dfSprite;
        this.cardZhandouli = this.cardPanelControl.Find("SHEJIAO_cardZhandouli") as dfLabel;
        this.cardQQGroup = this.cardPanelControl.Find("SHEJIAO_cardQQGroup") as dfLabel;
        this.cardGuild = this.cardPanelControl.Find("SHEJIAO_cardGuild") as dfLabel;
        this.cardSign = this.cardPanelControl.Find("SHEJIAO_cardSign") as dfLabel;
        this.cardAddFriend = this.cardPanelControl.Find("SHEJIAO_cardAddfriend") as dfButton;
        this.cardAddBlackList = this.cardPanelControl.Find("SHEJIAO_cardAddblacklist") as dfButton;
        this.cardChat = this.cardPanelControl.Find("SHEJIAO_cardChat") as dfButton;
        this.cardDuel = this.cardPanelControl.Find("SHEJIAO_cardDuel") as dfButton;
        this.cardPortrait = this.cardPanelControl.Find("SHEJIAO_cardPortrait") as dfSprite;
        this.cardClose = this.cardPanelControl.Find("SHEJIAO_cardCloseButton");
        this.cardLevelPanel = this.cardPanelControl.Find("SHEJIAO_cardLevelPanel") as dfLabel;

        // Puts the panel at a high ZOrder among its siblings so it sits over other UI.
        root.transform.localPosition = new Vector3(0, 0, 1);
        root.ZOrder = 99;

        this.qqGroupLabel = this.infoPanelControl.Find("SHEJIAO_infoQQGroup") as dfLabel;
        this.signLabel = this.infoPanelControl.Find("SHEJIAO_infoSign") as dfLabel;

        playerData = GameData.roleProperty;
        playerCortege = GameData.roleCortege;

        // The checkbox order sets the tab indices, so it must match listType and the checkControl
        // slots filled below.
        checkBox[0] = root.Find("SHEJIAO_SearchCheckbox") as dfCheckbox;
        checkBox[1] = root.Find("SHEJIAO_MeCheckbox") as dfCheckbox;
        checkBox[2] = root.Find("SHEJIAO_FriendCheckbox") as dfCheckbox;
        checkBox[3] = root.Find("SHEJIAO_BlackCheckbox") as dfCheckbox;
        for (int i = 0; i < 4; ++i)
        {
            // Tag holds the tab index as an int; CheckBoxChanged casts it back to find the tab
            // that was picked.
            checkBox[i].CheckChanged += CheckBoxChanged;
            checkBox[i].Tag = i;
        }
        checkControl[0] = searchPanelControl;
        checkControl[1] = infoPanelControl;
        checkControl[2] = friendPanelControl;
        checkControl[3] = blacklistPanelControl;
        checkContentControl[0] = searchContentControl;
        checkContentControl[2] = friendContentControl;
        checkContentControl[3] = blacklistContentControl;
        checkContentLabel[0] = searchContentLabel;
        checkContentLabel[2] = friendContentLabel;
        checkContentLabel[3] = blacklistContentLabel;
        // Points to the same child as shejiaoPortrait. InitHeroModel parents the model under it,
        // so it must be assigned before InitHeroModel is called.
        infoPortrait = this.infoPanelControl.Find("SHEJIAO_infoPortrait");
        infoName.Text = playerData.Name;
        infoLevel.Text = playerCortege.Level.ToString();
        infoZhandouli.Text = playerData.TeamFightCapacity.ToString();
        dfSprite vipOne = infoPanelControl.Find("vip_leftnumber") as dfSprite;
        dfSprite vipTwo = infoPanelControl.Find("vip_rightnumber") as dfSprite;
        // The VIP level is drawn as digit sprites. For example, 7 shows sprite "7" and hides the
        // second sprite, while 12 shows "1" and "2". Only two digits are drawn.
        if(playerData.VipLevel < 10)
        {
            vipOne.IsVisible = true;
            vipTwo.IsVisible = false;
            vipOne.SpriteName = playerData.VipLevel.ToString();
        }
        else
        {
            vipOne.IsVisible = true;
            vipTwo.IsVisible = true;
            vipOne.SpriteName = (playerData.VipLevel / 10).ToString();
            vipTwo.SpriteName = (playerData.VipLevel % 10).ToString();
        }

        // A null or empty signature shows the text "nosignature" instead of a blank label.
        if (playerData.Signatrue == null || playerData.Signatrue.Equals(String.Empty))
        {
            signLabel.Text = "nosignature";
        }
        else
        {
            signLabel.Text = playerData.Signatrue;
        }

        // A QQGroup of 0 means none is set, so the label is left blank.
        if (playerData.QQGroup == 0L)
        {
            qqGroupLabel.Text = String.Empty;
        }
        else 
        {
            qqGroupLabel.Text = playerData.QQGroup.ToString();
        }

        (searchTip.Find("SHEJIAO_searchTip") as dfRichTextLabel).Text = StrDict.GetStr("search_tip_info");

        // Needs infoPortrait and checkControl[1] already assigned, because it parents the model
        // and then deactivates the info panel.
        InitHeroModel();
        // The panel opens on the search tab, which matches checkBox[0] as the selected tab.
        checkedIndex = 0;
        searchPanelControl.IsVisible = true;
        infoPanelControl.IsVisible = false;
        friendPanelControl.IsVisible = false;
        blacklistPanelControl.IsVisible = false;

        inputButton.Click += ConfirmModify;
        inputCloseButton.Click += InputClose;
        searchButton.Click += Search;
        searchTip.Click += ToggleSearchTip;
        searchTipButton.Click += ToggleSearchTip;
        infoSignButton.Click += ModifySign;
        infoQQGroupButton.Click += ModifyQQGroup;
        closeButton.Click += Close;
        cardClose.Click += CardClose;
        cardAddFriend.Click += CardAddFriend;
        cardAddBlackList.Click += CardAddBlackList;
        cardChat.Click += CardChat;
        cardDuel.Click += CardDuel;
        cardPortrait.Click += CardPortrait;
        
        // These seven registrations are undone in OnDestroy. GET_OTHER_ROLE_INFO and
        // CHALLENGE_ROLE are not registered here; they are added only while a duel started from
        // the card is pending.
        MsgHandler.RegistRequestFun(eMsgRequestType.GET_FRIEND_LIST, ReceiveResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.GET_BLACKLIST, ReceiveResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.REMOVE_FRIEND, ReceiveResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.REMOVE_BLACKLIST, ReceiveResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.ADD_SIGN, ReceiveResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.ADD_QQGROUP, ReceiveResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.FRIEND_SEARCH, ReceiveResult);

        // Friend and black list replies may come in several messages. The "first_send" flag in
        // ReceiveResult resets the list before the chunks are merged.
        Dictionary<string, object> req = new Dictionary<string, object>();
        req["request_type"] = eMsgRequestType.GET_FRIEND_LIST;
        Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL_LIST, req);
        
        Dictionary<string, object> req2 = new Dictionary<string, object>();
        req2["request_type"] = eMsgRequestType.GET_BLACKLIST;
        Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL_LIST, req2);

        // An empty search string on page 1 fills the search tab when the panel opens.
        // searchingFlag is not set here, so a Search click before this reply arrives can still
        // send its own request.
        searchPage = 1;
        searchText = String.Empty;
        Dictionary<string, object> req3 = new Dictionary<string, object>();
        req3["search_index"] = searchPage;
        req3["search_string"] = searchText;
        Network.SendCommonMsg(eMsgEventID.REQUEST_SEARCH_FRIEND, req3);
        // Shows the wait overlay; ReceiveResult stops it at the start of every reply.
        WaitUIHandle.Start(20, "wait_server_tip_default");
        Debug.Log("start end");
    }

    /// <summary>
    /// Creates the 3D model for the player's cortege type under the info portrait, on the GUI
    /// layer, and hooks drag-to-rotate and tap. It then deactivates the info panel's GameObject so
    /// the model stays hidden until the info tab is chosen.
    /// </summary>
    private void InitHeroModel()
    {
        model = HeroModel.CreateByTypeID(playerCortege.typeID);
        model.transform.parent = infoPortrait.transform;
        model.SetLayer("GUI");
        model.SetLocalPosition(new Vector3(0.52f, -1.17f, -2.0f));
        model.SetLocalRotation(new Vector3(0.0f, 157.0f, 0.0f));
        model.SetLocalScale(new Vector3(0.7f, 0.7f, 0.7f));

        infoPortrait.MouseDown += ModelMouseDown;
        infoPortrait.MouseUp += ModelMouseUp;

        checkControl[1].gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays one random animation on the model when a press is short enough to count as a tap.
    /// </summary>
    private void TapHero()
    {
        model.RandomAnimation(1);
    }

    private HeroModel model;
    /// <summary>
    /// Counts 0.03 s ticks of ModelUpdate while the portrait is held; ModelMouseUp uses it to tell
    /// a tap from a drag.
    /// </summary>
    private int modelPressTime;
    private Vector2 modelStartPos;
    private Vector3 modelStartRot;

    /// <summary>
    /// Records the pointer in GUI coordinates and the model's yaw at press time, so rotation is
    /// measured from here. The coroutine is started by name so that StopCoroutine by name in
    /// ModelMouseUp can stop it.
    /// </summary>
    public void ModelMouseDown(dfControl control, dfMouseEventArgs mouseEvent) {
        modelPressTime = 0;
        modelStartPos = infoPortrait.GetManager().ScreenToGui(Input.mousePosition);
        modelStartRot = model.transform.localRotation.eulerAngles;
        StartCoroutine("ModelUpdate");
    }

    /// <summary>
    /// Runs until stopped. Roughly every 0.03 s it sets the yaw to the start yaw minus a third of
    /// the horizontal pointer movement. For example, with a start yaw of 157 and the pointer moved
    /// 30 GUI units right, the yaw becomes 147.
    /// </summary>
    private System.Collections.IEnumerator ModelUpdate()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.03f);
            ++modelPressTime;
            Vector2 tempPos = infoPortrait.GetManager().ScreenToGui(Input.mousePosition);
            model.SetLocalRotation(new Vector3(0.0f, modelStartRot.y - (tempPos.x - modelStartPos.x) / 3.0f, 0.0f));
        }
    }

    /// <summary>
    /// A release within 10 ticks (about 0.3 s) counts as a tap and plays an animation; a longer
    /// hold leaves the model at its dragged angle.
    /// </summary>
    public void ModelMouseUp(dfControl control, dfMouseEventArgs mouseEvent) {
        
        StopCoroutine("ModelUpdate");
        if (modelPressTime < 10)
        {
            TapHero();
        }
    }

    /// <summary>
    /// Sends a REQUEST_SOCIAL message carrying PB_COLIMAP_FIGHT_RESULT as "event_id" and the given
    /// role id.
    /// </summary>
    private void SendFightResult(long _id)
    {
        Dictionary<string, object> tempDic = new Dictionary<string, object>();
        tempDic["event_id"] = eMsgEventID.PB_COLIMAP_FIGHT_RESULT;
        tempDic["role_id"] = _id;
        Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL, tempDic);
    }

    /// <summary>
    /// Opens the shared input box for the QQGroup field, prefilled with the current value, so an
    /// unset group shows "0". It switches to a number pad on mobile. modifyType tells ConfirmModify
    /// which branch to take.
    /// </summary>
    public void ModifyQQGroup(dfControl control, dfMouseEventArgs mouseEvent)
    {
		modifyType = (int)modType.QQGroup;
		inputPanelControl.IsVisible = true;
        inputTextBox.Text = playerData.QQGroup.ToString();
        inputTextBox.Focus();
        inputTextBox.MoveCursorToEnd();
        inputTextBox.MobileKeyboardType = TouchScreenKeyboardType.NumberPad;
        inputPanelControl.BringToFront();
    }

    /// <summary>
    /// Opens the same input box for the signature, prefilled with the stored text, and sets
    /// modifyType so ConfirmModify sends an ADD_SIGN request.
    /// </summary>
    public void ModifySign(dfControl control, dfMouseEventArgs mouseEvent)
    {
        modifyType = (int)modType.Sign;
        inputPanelControl.IsVisible = true;
        inputTextBox.Text = GameData.roleProperty.Signatrue;
        inputTextBox.Focus();
        inputTextBox.MoveCursorToEnd();
        inputTextBox.MobileKeyboardType = TouchScreenKeyboardType.NamePhonePad;
        inputPanelControl.BringToFront();
    }

    /// <summary>
    /// Checks the input and sends it. Both fields go out on the REQUEST_MODIFY_QQGROUP event and
    /// are told apart by request_type. If a check fails, it returns early and leaves the panel open
    /// with the text kept. If the request is sent, the panel closes at once and the labels change
    /// only when the ADD_QQGROUP or ADD_SIGN reply arrives.
    /// </summary>
    public void ConfirmModify(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (modifyType == (int)modType.QQGroup) {
            string newString = inputTextBox.Text;
            // More than 16 characters is rejected before parsing, which also keeps any number that
            // passes within the range of long.
            if (newString.Length > 16) 
            {
                CommonUtil.DisplayHint("qq_group_invalid");
                return;
            }

            try
            {
                // The parsed value is not used; the parse only checks that the text is a whole
                // number. An empty box throws FormatException and shows the same hint. The
                // original text, not the parsed number, is what gets sent.
                long test = long.Parse(newString);
            }
            catch (FormatException)
            {
                CommonUtil.DisplayHint("qq_group_invalid");
                return;
            }

            Dictionary<string, object> request = new Dictionary<string, object>();
            request["request_type"] = eMsgRequestType.ADD_QQGROUP;
            request["new_info"] = newString;

            Network.SendCommonMsg(eMsgEventID.REQUEST_MODIFY_QQGROUP, request);
        }
        else if (modifyType == (int)modType.Sign) {
            string newString = inputTextBox.Text;

            // The 60-character limit applies to the text as typed, before FilterMsg changes it.
            if (newString.Length > 60)
            {
                CommonUtil.DisplayHint("sign_too_long");
                return;
            }

			newString = CommonUtil.FilterMsg(newString);

            Dictionary<string, object> request = new Dictionary<string, object>();
            request["request_type"] = eMsgRequestType.ADD_SIGN;
            request["new_info"] = newString;

            Network.SendCommonMsg(eMsgEventID.REQUEST_MODIFY_QQGROUP, request);
        }

        // Reached after either branch sends, and also when modifyType is 0, in which case nothing
        // is sent and the box just closes.
        inputPanelControl.IsVisible = false;
        modifyType = 0;
        inputTextBox.Text = String.Empty;
    }

    /// <summary>
    /// Static, so only one player menu exists at a time across panel instances. closeMenu destroys
    /// it and resets these fields together.
    /// </summary>
    private static dfControl menuControl = null;
	private static long menuPlayerID = 0L;
	private static string menuPlayerName = String.Empty;
	private static dfButton menuAddFriend;
	private static dfButton menuAddBlackList;

    /// <summary>
    /// Adds the menu prefab under the given root for one player. Each of the seven buttons gets its
    /// index as LuaTag so MenuButtonHandle can switch on it. The first two buttons are labelled
    /// from GameData.relationList, where each value is a string holding the eMsgRequestType number
    /// of the relation (ADD_FRIEND or ADD_BLACKLIST).
    /// </summary>
    public void showPlayerMenu(dfControl root, long playerID, string playerName) {
        menuPlayerID = playerID;
		menuPlayerName = playerName;
        menuControl = root.AddPrefab("UIPanel/ShejiaoUI/SHEJIAO_menuPanel");

        (menuControl.Find("SHEJIAO_menuName") as dfLabel).Text = playerName;

        // 7 is the length of menuButtonList; the loop index becomes both the LuaTag and the
        // MenuButtonHandle case.
        for (int i = 0; i < 7; ++i)
        {
            var button = menuControl.Find(menuButtonList[i]);
            button.LuaTag = i;
            button.Click += MenuButtonHandle;
        }

        menuAddFriend = menuControl.Find("SHEJIAO_menuAddfriend") as dfButton;
        menuAddBlackList = menuControl.Find("SHEJIAO_menuAddblacklist") as dfButton;

        if (GameData.relationList.ContainsKey(menuPlayerID.ToString()) && Convert.ToInt32(GameData.relationList[menuPlayerID.ToString()] as string) == (int)eMsgRequestType.ADD_FRIEND)
        {
            menuAddFriend.IsEnabled = true;
            menuAddFriend.Text = "removefriend";
        }
        else 
        {
            menuAddFriend.IsEnabled = true;
            menuAddFriend.Text = "addfriend";
        }

        if (GameData.relationList.ContainsKey(menuPlayerID.ToString()) && Convert.ToInt32(GameData.relationList[menuPlayerID.ToString()] as string) == (int)eMsgRequestType.ADD_BLACKLIST)
        {
            menuAddBlackList.IsEnabled = true;
            menuAddBlackList.Text = "removeblacklist";
        }
        else 
        {
            menuAddBlackList.IsEnabled = true;
            menuAddBlackList.Text = "addblacklist";
        }

        // Set last. While it is true, ReceiveResult writes relation changes to the menu buttons
        // instead of the card buttons.
        menuPanelEnabled = true;
    }

    /// <summary>
    /// Rebuilds the rows of the visible tab from playerLists[checkedIndex]. The own-info tab has no
    /// list and returns at once. On the search tab after page 1, the existing rows are kept and
    /// only entries after searchDisplayCount are added.
    /// </summary>
    private void RefreshList()
    {
        if (checkedIndex == 1) {
            return;
        }
        dfControl panel = checkContentControl[checkedIndex];

        // This branch is left empty on purpose: a later search page keeps the rows already shown.
        if (checkedIndex == 0 && searchPage != 1)
        {
        }
        else
        {
            // Removes each child from the panel before destroying it, so Controls shrinks and the
            // loop ends when the panel is empty.
            while (panel.Controls.Count > 0)
            {
                dfControl item = panel.Controls[0];
                panel.RemoveControl(item);
                DestroyImmediate(item.gameObject);
                item = null;
            }

            (panel as dfScrollPanel).ScrollPosition = new Vector2(0, 0);
            // A full rebuild of the search tab starts counting displayed rows from zero again.
            if (checkedIndex == 0)
            {
                searchDisplayCount = 0;
            }
        }
        
        // A missing or empty list shows the tab's empty-list label in front and builds no rows.
        if(playerLists[checkedIndex] == null || playerLists[checkedIndex].Count == 0)
        {
            checkContentLabel[checkedIndex].IsVisible = true;
            checkContentLabel[checkedIndex].BringToFront();
            return;
        }
        else
        {
            checkContentLabel[checkedIndex].IsVisible = false;
        }
        // Each row prefab holds two items. right switches after every item: a new row is added for
        // the left item and the same row is reused for the right one. For example, 5 entries give
        // rows 1 and 2 full and row 3 with only its left item.
        int i = 0;
        bool right = false;//item left or right
        dfControl rowpanel = null;
        foreach (var node in playerLists[checkedIndex]) {
            ++i;
            // i is 1-based, in the same order as the "1".."n" keys written by the FRIEND_SEARCH
            // case, so the first searchDisplayCount entries are the ones already on screen.
            if (checkedIndex == 0 && i <= searchDisplayCount)
            {
                continue;
            }

            dfControl item;
            if (right)
            {
                item = rowpanel.Find("SHEJIAO_itemPanelRight");
                // Tag holds the playerLists key (a role id, or the search number on the search
                // tab) so ItemClick can find the entry again.
                item.Tag = node.Key;
                item.Click += ItemClick;
                right = false;
            }
            else {
                rowpanel = panel.AddPrefab("UIPanel/ShejiaoUI/SHEJIAO_rowPanel");
                item = rowpanel.Find("SHEJIAO_itemPanelLeft");
                item.Tag = node.Key;
                item.Click += ItemClick;
                right = true;
            }
            // Each item gets a ShejiaoRowItem that holds a reference back to this handler.
            var itemComponent = item.AddComponent<ShejiaoRowItem>();
            itemComponent.script = this;

            Dictionary<string, object> data = node.Value as Dictionary<string, object>;
            
            if (checkedIndex == 0)
            {
                // Search entries are looked up by the number key i, which gives the same entry as
                // node.Value because the keys were added in order.
                data = playerLists[checkedIndex][i.ToString()] as Dictionary<string, object>;
                ++searchDisplayCount;
            }
            
            (item.Find("SHEJIAO_itemName") as dfLabel).Text = data["name"] as string;
            // Moves the level panel to sit at the right edge of the name label, so it follows
            // names of any length.
            var tempPos = (item.Find("SHEJIAO_itemName") as dfLabel).GetRelativePosition();
            var tempSize = (item.Find("SHEJIAO_itemName") as dfLabel).GetSize();
            var levelPos = new Vector3(tempPos.x + tempSize.x, tempPos.y, tempPos.z);
            (item.Find("LevelPanel") as dfLabel).SetRelativePosition(levelPos);
            (item.Find("SHEJIAO_itemLevel") as dfLabel).Text = Convert.ToInt32(data["level"]).ToString();
            (item.Find("SHEJIAO_itemZhandouli") as dfLabel).Text = data["power"].ToString();

            CommonUtil.SetIcon(item.Find("SHEJIAO_itemPortrait") as dfSprite, 4, Convert.ToInt32(data["show_type"]));

            // A qq_group of -1 or 0 means no group and shows the "no_qq_group" string; any other
            // value is shown after the "qq_group" string.
            long tempQQGroup = (data["qq_group"]).ToLong();
            if (tempQQGroup == -1L || tempQQGroup == 0L)
            {
                (item.Find("SHEJIAO_itemQQGroup") as dfLabel).Text = StrDict.GetStr("no_qq_group");
            }
            else
            {
                (item.Find("SHEJIAO_itemQQGroup") as dfLabel).Text = StrDict.GetStr("qq_group") + tempQQGroup;
            }

            // The same two-sprite VIP digits as in Init; levels under 10 hide the second sprite.
            int tempVip = Convert.ToInt32(data["vip"]);
            if (tempVip < 10)
            {
                (item.Find("SHEJIAO_itemVIPNumber1") as dfSprite).SpriteName = tempVip.ToString();
                (item.Find("SHEJIAO_itemVIPNumber2") as dfSprite).IsVisible = false;
            }
            else
            {
                (item.Find("SHEJIAO_itemVIPNumber1") as dfSprite).SpriteName = (tempVip / 10).ToString();
                (item.Find("SHEJIAO_itemVIPNumber2") as dfSprite).SpriteName = (tempVip % 10).ToString();
            }
        }
        // With an odd number of new items, the last row has no right entry, so its right item is
        // hidden.
        if (right)
        {
            rowpanel.Find("SHEJIAO_itemPanelRight").IsVisible = false;
        }
    }

    /// <summary>
    /// tag 1 starts a new search with the text box contents on page 1; any other tag asks for the
    /// next page of the stored searchText. Nothing is sent while a request is pending, or after an
    /// empty later page while the box still holds the same text.
    /// </summary>
    private void search(int tag)
    {
		if (searchingFlag == true)
		{
			return;
		}
		if (searchDoneFlag == true && searchText.Equals(searchTextBox.Text))
		{
            return;
        }
		// Both flags change before the request is sent, so a second click before the reply is
		// ignored and a new page can be asked for again.
		searchingFlag = true;
		searchDoneFlag = false;
        if (tag == 1)
        {
            searchText = searchTextBox.Text;
            searchPage = 1;
        }
        else {
            ++searchPage;
        }
        Dictionary<string, object> req = new Dictionary<string, object>();
        req["search_index"] = searchPage;
        req["search_string"] = searchText;
        Network.SendCommonMsg(eMsgEventID.REQUEST_SEARCH_FRIEND, req);
        WaitUIHandle.Start(20, "wait_server_tip_default");
    }

    /// <summary>
    /// Single handler for every registered request type. It dispatches on request_type and acts
    /// only when response_type equals SUCCESS, except for CHALLENGE_ROLE. Both fields arrive as
    /// strings and are compared after Convert.ToInt32.
    /// </summary>
    public void ReceiveResult(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        if(!(msg["response_type"] is string) || !(msg["response_type"] is string))
        {
            Debug.LogError("invalid msg, can't find response_type or response_type");
            return;
        }
        Debug.Log("receive " + Convert.ToInt32(msg["request_type"] as string));

        switch (Convert.ToInt32(msg["request_type"] as string))
        {
            case (int)eMsgRequestType.GET_FRIEND_LIST:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMessageType.SUCCESS)
                {
                    // A reply with "role_list" is part of the full list: "first_send" true starts
                    // a new dictionary and each chunk is merged by role id. A reply without it is
                    // one newly added friend, which also moves out of the black list and sets the
                    // relation to ADD_FRIEND.
                    Dictionary<string, object> plusInfo = msg["plus_info"] as Dictionary<string, object>;

                    if (plusInfo.ContainsKey("role_list"))
                    {
                        if (bool.Parse(plusInfo["first_send"].ToString()))
                        {
                            playerLists[(int)listType.friendList] = new Dictionary<string, object>();
                        }
                        foreach (var node in (plusInfo["role_list"] as Dictionary<string, object>))
                        {
                            playerLists[(int)listType.friendList][(node.Value as Dictionary<string, object>)["id"] as string] = node.Value;
                        }	
                    }
                    else 
                    {
                        if (playerLists[(int)listType.friendList] == null) 
                        {
                            playerLists[(int)listType.friendList] = new Dictionary<string, object>();
                        }
                        string tempID = plusInfo["id"] as string;
                        playerLists[(int)listType.friendList][tempID] = plusInfo;
                        if (GameData.relationList.ContainsKey(tempID) && Convert.ToInt32(GameData.relationList[tempID] as string) == (int)eMsgRequestType.ADD_BLACKLIST && playerLists[(int)listType.blackList].ContainsKey(tempID))
                        {
                            playerLists[(int)listType.blackList].Remove(tempID);
                        }
                        GameData.relationList[tempID] = ((int)eMsgRequestType.ADD_FRIEND).ToString();

                        // Updates whichever surface started the request: the popup menu if it is
                        // open, otherwise the player card.
                        if (menuPanelEnabled)
                        {
                            menuAddFriend.IsEnabled = false;
                            menuAddFriend.Text = "already_added";
                            menuAddBlackList.IsEnabled = true;
                            menuAddBlackList.Text = "addblacklist";
                        }
                        else {
                            cardChat.IsGray = false;
                            cardChat.IsEnabled = true;
                            cardAddFriend.IsEnabled = false;
                            cardAddFriend.Text = "already_added";
                            

                            cardAddBlackList.IsEnabled = true;
                            cardAddBlackList.Text = "addblacklist";
                        }
                        CommonUtil.DisplayHint("add_friend_success");
                    }

                    // The black list tab is rebuilt here because the new friend may have just been
                    // taken off that list.
                    if (checkedIndex == (int)listType.blackList)
                    {
                        RefreshList();
                    }
                }
                break;

            // Removes the id from the friend list and from relationList, then marks the friend
            // button as already removed on the menu or the card.
            case (int)eMsgRequestType.REMOVE_FRIEND:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMessageType.SUCCESS)
                {
                    Dictionary<string, object> plusInfo = msg["plus_info"] as Dictionary<string, object>;
                    string tempID = plusInfo["id"] as string;
                    if (playerLists[(int)listType.friendList].ContainsKey(tempID)) {
                        playerLists[(int)listType.friendList].Remove(tempID);
                    }
                    GameData.relationList.Remove(tempID);
                    if (menuPanelEnabled)
                    {
                        menuAddFriend.IsEnabled = false;
                        menuAddFriend.Text = "already_removed";
                        menuAddBlackList.IsEnabled = true;
                        menuAddBlackList.Text = "addblacklist";
                    }
                    else {
                        cardAddFriend.IsEnabled = false;
                        cardAddFriend.Text = "already_removed";
                        cardAddBlackList.IsEnabled = true;
                        cardAddBlackList.Text = "addblacklist";

                        // Only the card branch rebuilds the friend tab when it is visible.
                        if (checkedIndex == (int)listType.friendList)
                        {
                            RefreshList();
                        }
                    }
                    CommonUtil.DisplayHint("remove_success");
                }
                break;

            case (int)eMsgRequestType.GET_BLACKLIST:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMessageType.SUCCESS)
                {
                    // Mirrors the friend list case: a "role_list" reply builds or merges the black
                    // list, while a single reply adds one entry, takes it off the friend list and
                    // sets the relation to ADD_BLACKLIST.
                    Dictionary<string, object> plusInfo = msg["plus_info"] as Dictionary<string, object>;

                    if (plusInfo.ContainsKey("role_list"))
                    {
                        if (bool.Parse(plusInfo["first_send"].ToString()))
                        {
                            playerLists[(int)listType.blackList] = new Dictionary<string, object>();
                        }
                        foreach (var node in (plusInfo["role_list"] as Dictionary<string, object>))
                        {
                            playerLists[(int)listType.blackList][(node.Value as Dictionary<string, object>)["id"] as string] = node.Value;
                        }	
                    }
                    else 
                    {
                        if (playerLists[(int)listType.blackList] == null) 
                        {
                            playerLists[(int)listType.blackList] = new Dictionary<string, object>();
                        }
                        string tempID = plusInfo["id"] as string;
                        playerLists[(int)listType.blackList][tempID] = plusInfo;
                        if (GameData.relationList.ContainsKey(tempID) && Convert.ToInt32(GameData.relationList[tempID] as string) == (int)eMsgRequestType.ADD_FRIEND && playerLists[(int)listType.friendList].ContainsKey(tempID))
                        {
                            playerLists[(int)listType.friendList].Remove(tempID);
                        }
                        GameData.relationList[tempID] = ((int)eMsgRequestType.ADD_BLACKLIST).ToString();

                        if (menuPanelEnabled)
                        {
                            menuAddFriend.IsEnabled = true;
                            menuAddFriend.Text ="addfriend";
                            menuAddBlackList.IsEnabled = false;
                            menuAddBlackList.Text = "already_black";
                        }
                        else {
                            // Chat is disabled and greyed for a blocked player, matching what
                            // ItemClick does for a player already on the black list.
                            cardChat.IsGray = true;
                            cardChat.IsEnabled = false;

                            cardAddFriend.IsEnabled = true;
                            cardAddFriend.Text = "addfriend";

                            cardAddBlackList.IsEnabled = false;
                            cardAddBlackList.Text = "already_black";
                        }
                        
                        CommonUtil.DisplayHint("add_black_list_success");
                    }

                    if (checkedIndex == (int)listType.friendList)
                    {
                        RefreshList();
                    }
                }
                break;

            // Mirrors REMOVE_FRIEND for the black list. Chat on the card is enabled again, since
            // the player is no longer blocked.
            case (int)eMsgRequestType.REMOVE_BLACKLIST:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMessageType.SUCCESS)
                {
                    Dictionary<string, object> plusInfo = msg["plus_info"] as Dictionary<string, object>;
                    string tempID = plusInfo["id"] as string;
                    if (playerLists[(int)listType.blackList].ContainsKey(tempID)) {
                        playerLists[(int)listType.blackList].Remove(tempID);
                    }
                    GameData.relationList.Remove(tempID);
                    if (menuPanelEnabled)
                    {
                        menuAddFriend.IsEnabled = true;
                        menuAddFriend.Text = "addfriend";
                        menuAddBlackList.IsEnabled = true;
                        menuAddBlackList.Text = "already_removed";
                    }
                    else {
                        cardChat.IsGray = false;
                        cardChat.IsEnabled = true;
                        cardAddBlackList.IsEnabled = false;
                        cardAddBlackList.Text = "already_removed";

                        if (checkedIndex == (int)listType.blackList)
                        {
                            RefreshList();
                        }
                    }
                    CommonUtil.DisplayHint("remove_success");
                }
                break;

            case (int)eMsgRequestType.ADD_QQGROUP:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMessageType.SUCCESS)
                {
                    // plus_info returns the stored group as a string. It is shown as is and kept
                    // in GameData as a long.
                    qqGroupLabel.Text = (msg["plus_info"] as string);
                    GameData.roleProperty.QQGroup = (msg["plus_info"]).ToLong();
                }
                break;

            case (int)eMsgRequestType.ADD_SIGN:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMessageType.SUCCESS)
                {
                    // An empty returned signature shows "nosignature" but is still stored as
                    // empty.
                    string getSign = msg["plus_info"] as string;
                    if (getSign.Equals(String.Empty))
                    {
                        signLabel.Text = "nosignature";
                    }
                    else {
                        signLabel.Text = getSign;
                    }
                    GameData.roleProperty.Signatrue = getSign;
                }
                break;

            // Registered only by CardDuel. On success it swaps to the CHALLENGE_ROLE handler. If
            // fight data came back, the result is worked out before the fight is played, kept in
            // _compareHostWin, and read by sendDuelResult when FightHandle ends. The social panel
            // then closes.
            case (int)eMsgRequestType.GET_OTHER_ROLE_INFO:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMessageType.SUCCESS)
                {
                    MsgHandler.UnRegistRequestFun(eMsgRequestType.GET_OTHER_ROLE_INFO, ReceiveResult);
                    MsgHandler.RegistRequestFun(eMsgRequestType.CHALLENGE_ROLE, ReceiveResult);
                    if (msg.ContainsKey("fight_data"))
                    {
                        Dictionary<string, object> fightData = (msg["fight_data"]).ToMsg();
                        var fightID = fightData["fight_id"].ToLong();
                        var result = FightHandle.CalculateFightResult(fightData, "");
                        // Only a Win result counts as a host win; any other FightResult counts as
                        // a loss.
                        _compareHostWin = (result == NordeRen.Scripts.FightHandler.FightResult.Win ? true : false);
                        FightHandle.endCallback = sendDuelResult;
						fightData.Add("is_attacking", true.ToString());
                        FightHandle.GetFightData(fightData);
                    }
                    close();
                }
                break;
            // Runs whatever the response; it only removes the one-shot registration added in the
            // case above.
            case (int)eMsgRequestType.CHALLENGE_ROLE:
                MsgHandler.UnRegistRequestFun(eMsgRequestType.CHALLENGE_ROLE, ReceiveResult);
                break;
            // Page 1 replaces the results and numbers them from 1. Later pages continue the
            // numbering, and an empty later page sets searchDoneFlag. For example, 8 results on
            // page 1 and 8 on page 2 give keys "1".."16", and RefreshList with searchDisplayCount
            // 8 adds rows only for 9 to 16.
            case (int)eMsgRequestType.FRIEND_SEARCH:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMessageType.SUCCESS)
                {
                    searchingFlag = false;
                    Dictionary<string, object> plusInfo = msg["plus_info"] as Dictionary<string, object>;
                    if (searchPage == 1) {
                        playerLists[(int)listType.searchList] = new Dictionary<string, object>();
                        searchResultCount = 0;
                        foreach (var node in plusInfo)
                        {
                            ++searchResultCount;
                            playerLists[(int)listType.searchList][searchResultCount.ToString()] = node.Value;
                        }
                        if (plusInfo.Count == 0) { 
                            searchContentLabel.IsVisible = true;
                        }
                        else {
                            searchContentLabel.IsVisible = false;
                            // Resetting here makes RefreshList rebuild the whole tab from the
                            // first result.
                            searchDisplayCount = 0;
                        }
                    }
                    else
                    {
                        if (plusInfo.Count == 0)
                        {
                            searchDoneFlag = true;
                        }
                        foreach (var node in plusInfo)
                        {
                            ++searchResultCount;
                            playerLists[(int)listType.searchList][searchResultCount.ToString()] = node.Value;
                        }
                    }
                    RefreshList();
                }
                break;
        }
    }

    /// <summary>
    /// Closes the static popup menu first, since it may sit under another root, then destroys this
    /// panel, which runs OnDestroy.
    /// </summary>
    void close()
    {
		closeMenu();
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Detaches the handlers added in Init and InitHeroModel and unregisters the seven request
    /// types, so MsgHandler keeps no reference to a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        inputButton.Click -= ConfirmModify;
        inputCloseButton.Click += InputClose;
        searchButton.Click -= Search;
        searchTip.Click += ToggleSearchTip;
        searchTipButton.Click -= ToggleSearchTip;
        infoSignButton.Click -= ModifySign;
        infoQQGroupButton.Click -= ModifyQQGroup;
        closeButton.Click -= Close;
        cardClose.Click -= CardClose;
        cardAddFriend.Click -= CardAddFriend;
        cardAddBlackList.Click -= CardAddBlackList;
        cardChat.Click -= CardChat;
        cardDuel.Click -= CardDuel;
        cardPortrait.Click -= CardPortrait;

        infoPortrait.MouseDown -= ModelMouseDown;
        infoPortrait.MouseUp -= ModelMouseUp;

        for (int i = 0; i < 4; ++i)
        {
            checkBox[i].CheckChanged -= CheckBoxChanged;
        }

        // close() has already called closeMenu, which sets menuControl to null, so this loop runs
        // only when the panel is destroyed some other way while a menu is still open.
        if (menuControl != null)
        {
            for (int i = 0; i < 7; ++i)
            {
                var button = menuControl.Find(menuButtonList[i]);
                button.Click -= MenuButtonHandle;
            }
        }

        MsgHandler.UnRegistRequestFun(eMsgRequestType.GET_FRIEND_LIST, ReceiveResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.GET_BLACKLIST, ReceiveResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.REMOVE_FRIEND, ReceiveResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.REMOVE_BLACKLIST, ReceiveResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ADD_SIGN, ReceiveResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ADD_QQGROUP, ReceiveResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.FRIEND_SEARCH, ReceiveResult);
    }
    /// <summary>
    /// Static flag, true while a popup menu exists. It chooses between menu and card buttons in
    /// ReceiveResult and guards closeMenu.
    /// </summary>
    private static bool menuPanelEnabled = false;

    /// <summary>
    /// Array position is the button's LuaTag and its MenuButtonHandle case; positions 3 and 5 have
    /// no case and do nothing.
    /// </summary>
    private static string[] menuButtonList = {"SHEJIAO_menuAddfriend",
                                              "SHEJIAO_menuAddblacklist",
                                              "SHEJIAO_menuDuel",
                                              "SHEJIAO_menuParty",
                                              "SHEJIAO_menuChat",
                                              "SHEJIAO_menuReport",
                                              "SHEJIAO_menuCloseButton"};

    /// <summary>
    /// Does nothing unless a menu is open. It destroys the menu and resets every static menu field
    /// so the next showPlayerMenu starts fresh.
    /// </summary>
    private void closeMenu()
    {
        if (menuPanelEnabled)
        {
            GameObject.Destroy(menuControl.gameObject);

            menuControl = null;
            menuPlayerID = 0L;
            menuPlayerName = String.Empty;
            menuAddFriend = null;
            menuAddBlackList = null;
            menuPanelEnabled = false;
        }
    }

    /// <summary>
    /// Case 0 and case 1 each toggle a relation based on the current relationList value: remove it
    /// if it is set, otherwise add it. The result arrives later in ReceiveResult. Case 2 requests
    /// the player's last lineup, case 4 opens a private chat, case 6 only closes; both 2 and 4
    /// close the menu as well.
    /// </summary>
    public void MenuButtonHandle(dfControl control, dfMouseEventArgs mouseEvent)
    {
        int tag = control.LuaTag;
        switch (tag)
        {
            case 0:
                if (GameData.relationList.ContainsKey(menuPlayerID.ToString()) && Convert.ToInt32(GameData.relationList[menuPlayerID.ToString()] as string) == (int)eMsgRequestType.ADD_FRIEND)
                {
                    Dictionary<string, object> req = new Dictionary<string, object>();
                    req["request_type"] = eMsgRequestType.REMOVE_FRIEND;
                    req["des_id"] = menuPlayerID;
                    Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL, req);
                }
                else {
                    Dictionary<string, object> req = new Dictionary<string, object>();
                    req["request_type"] = eMsgRequestType.ADD_FRIEND;
                    req["des_id"] = menuPlayerID;
                    Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL, req);
                }
                break;
            case 1:
                if (GameData.relationList.ContainsKey(menuPlayerID.ToString()) && Convert.ToInt32(GameData.relationList[menuPlayerID.ToString()] as string) == (int)eMsgRequestType.ADD_BLACKLIST)
                {
                    Dictionary<string, object> req = new Dictionary<string, object>();
                    req["request_type"] = eMsgRequestType.REMOVE_BLACKLIST;
                    req["des_id"] = menuPlayerID;
                    Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL, req);
                }
                else {
                    Dictionary<string, object> req = new Dictionary<string, object>();
                    req["request_type"] = eMsgRequestType.ADD_BLACKLIST;
                    req["des_id"] = menuPlayerID;
                    Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL, req);
                }
                break;
            case 2:
                Dictionary<string, object> fightReq = new Dictionary<string, object>();
                fightReq["role_id"] = menuPlayerID;
                WaitUIHandle.Start(20, "wait_server_tip_default");
                Network.SendCommonMsg(eMsgEventID.REQUEST_GET_ROLE_LAST_LINEUP, fightReq);
                closeMenu();
                break;
            case 4:
                ChatUI.InitSiliaoHandle(MainUIHandle.MainRoot, menuPlayerID, menuPlayerName);
                closeMenu();
                break;
            case 6:
                closeMenu();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Fills the player card from the clicked entry, found through the Tag key in the visible tab's
    /// list. The friend and black list buttons, and the chat button's state, come from
    /// relationList, and the card is shown last.
    /// </summary>
    public void ItemClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        string tag = control.Tag as string;
        cardInfo = playerLists[checkedIndex][tag] as Dictionary<string, object>;

        cardName.Text = cardInfo["name"] as string;
        var tempPos = cardName.GetRelativePosition();
        var tempSize = cardName.GetSize();
        var levelPos = new Vector3(tempPos.x + tempSize.x, tempPos.y, tempPos.z);
        cardLevelPanel.SetRelativePosition(levelPos);
        cardLevel.Text = Convert.ToInt32(cardInfo["level"]).ToString();
        cardZhandouli.Text = cardInfo["power"].ToString();
        CommonUtil.SetIcon(cardPortrait, 4, Convert.ToInt32(cardInfo["show_type"]));
        // Here qq_group is read as a string. Values shorter than 4 characters, such as "0" or
        // "-1", hide the label instead of showing them.
        string tempQQGroup = cardInfo["qq_group"] as string;
        if (tempQQGroup.Length < 4) {
            cardQQGroup.IsVisible = false;
        }else{
            cardQQGroup.IsVisible = true;
            cardQQGroup.Text = StrDict.GetStr("qq_group") + tempQQGroup;
        }

        int tempVip = Convert.ToInt32(cardInfo["vip"]);
        if (tempVip < 10)
        {
            cardVIPNum1.SpriteName = tempVip.ToString();
            cardVIPNum2.IsVisible = false;
        } else {
            cardVIPNum2.IsVisible = true;
            cardVIPNum1.SpriteName = (tempVip / 10).ToString();
            cardVIPNum2.SpriteName = (tempVip % 10).ToString();
        }

        // A blank guild name leaves the label empty; otherwise it is prefixed with the
        // "union_name" string.
        string tempGuildName = cardInfo["union"] as string;
        if (tempGuildName.Length == 0 || tempGuildName.Equals(String.Empty))
        {
            cardGuild.Text = String.Empty;
        }
        else 
        {
            cardGuild.Text = StrDict.GetStr("union_name") + tempGuildName;
        }

        string tempSign = cardInfo["signature"] as string;
        if (tempSign.Length == 0 || tempSign.Equals(String.Empty))
        {
            cardSign.Text = "nosignature";
        }
        else {
            cardSign.Text = tempSign;
        }

        string tempID = cardInfo["id"] as string;
        if (GameData.relationList.ContainsKey(tempID) && Convert.ToInt32(GameData.relationList[tempID] as string) == (int)eMsgRequestType.ADD_FRIEND)
        {
            cardAddFriend.IsEnabled = true;
            cardAddFriend.Text = "removefriend";
        }
        else 
        {
            cardAddFriend.IsEnabled = true;
            cardAddFriend.Text = "addfriend";
        }

        // A blocked player gets a remove-from-black-list button and a disabled, greyed chat
        // button.
        if (GameData.relationList.ContainsKey(tempID) && Convert.ToInt32(GameData.relationList[tempID] as string) == (int)eMsgRequestType.ADD_BLACKLIST)
        {
            cardAddBlackList.IsEnabled = true;
            cardAddBlackList.Text = "removeblacklist";
            cardChat.IsEnabled = false;
            cardChat.IsGray = true;
        }
        else 
        {
            cardAddBlackList.IsEnabled = true;
            cardAddBlackList.Text = "addblacklist";
            cardChat.IsEnabled = true;
            cardChat.IsGray = false;
        }

        cardPanelControl.IsVisible = true;
    }

    /// <summary>
    /// Click handler for the search button; always starts a new search from page 1.
    /// </summary>
    public void Search(dfControl control, dfMouseEventArgs mouseEvent)
    {
        search(1);
    }

    /// <summary>
    /// The tip button and the tip panel itself both toggle the tip's visibility. When shown, the
    /// tip is brought to the front.
    /// </summary>
    public void ToggleSearchTip(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Debug.Log("toggle " + searchTip.IsVisible);
        if (searchTip.IsVisible)
        {
            searchTip.IsVisible = false;
        }
        else
        {
            searchTip.IsVisible = true;
            searchTip.BringToFront();
        }
    }

    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        close();
    }

    public void CardClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        cardPanelControl.IsVisible = false;
    }

    /// <summary>
    /// Cancels an edit with the same reset that ConfirmModify does after it sends.
    /// </summary>
    public void InputClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        inputPanelControl.IsVisible = false;
        modifyType = 0;
        inputTextBox.Text = string.Empty;
    }

    /// <summary>
    /// Reacts only when a different checkbox becomes checked; unchecks and re-checking the current
    /// tab are ignored. It hides the old tab's panel and shows the new one. The info panel's
    /// GameObject is active only while tab 1 is chosen, which also shows or hides the hero model.
    /// </summary>
    public void CheckBoxChanged(dfControl control, bool value)
    {
        Debug.Log("check index " + (int)control.Tag + " value " + value + " checked " + checkedIndex);
        if ((int)control.Tag != checkedIndex && value) {
            checkControl[checkedIndex].IsVisible = false;
            checkedIndex = (int)control.Tag;
            checkControl[checkedIndex].IsVisible = true;
            if ((int)control.Tag == 1)
            {
                checkControl[1].gameObject.SetActive(true);
            }
            else
            {
                checkControl[1].gameObject.SetActive(false);
            }
        } else {
            return;
        }
        RefreshList();
    }

    /// <summary>
    /// Sends REMOVE_FRIEND if relationList marks the card's player as a friend, otherwise
    /// ADD_FRIEND. The reply in ReceiveResult updates the buttons and lists.
    /// </summary>
    public void CardAddFriend(dfControl control, dfMouseEventArgs mouseEvent)
    {
        long tempID = long.Parse(cardInfo["id"] as string);
        if (GameData.relationList.ContainsKey(tempID.ToString()) && Convert.ToInt32(GameData.relationList[tempID.ToString()] as string) == (int)eMsgRequestType.ADD_FRIEND)
        {
            Dictionary<string, object> req = new Dictionary<string, object>();
            req["request_type"] = eMsgRequestType.REMOVE_FRIEND;
            req["des_id"] = tempID;
            Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL, req);
        }
        else
        {
            Dictionary<string, object> req = new Dictionary<string, object>();
            req["request_type"] = eMsgRequestType.ADD_FRIEND;
            req["des_id"] = tempID;
            Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL, req);
        }
    }

    /// <summary>
    /// The same toggle as CardAddFriend for the black list, deciding on an ADD_BLACKLIST relation.
    /// </summary>
    public void CardAddBlackList(dfControl control, dfMouseEventArgs mouseEvent)
    {
        long tempID = long.Parse(cardInfo["id"] as string);
        if (GameData.relationList.ContainsKey(tempID.ToString()) && Convert.ToInt32(GameData.relationList[tempID.ToString()] as string) == (int)eMsgRequestType.ADD_BLACKLIST)
        {
            Dictionary<string, object> req = new Dictionary<string, object>();
            req["request_type"] = eMsgRequestType.REMOVE_BLACKLIST;
            req["des_id"] = tempID;
            Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL, req);
        }
        else
        {
            Dictionary<string, object> req = new Dictionary<string, object>();
            req["request_type"] = eMsgRequestType.ADD_BLACKLIST;
            req["des_id"] = tempID;
            Network.SendCommonMsg(eMsgEventID.REQUEST_SOCIAL, req);
        }
    }

    /// <summary>
    /// Stores the target in the static fightTargetID for sendDuelResult, and registers the
    /// GET_OTHER_ROLE_INFO handler before sending so the lineup reply reaches ReceiveResult.
    /// </summary>
    public void CardDuel(dfControl control, dfMouseEventArgs mouseEvent)
    {
        fightTargetID = long.Parse(cardInfo["id"] as string);
        MsgHandler.RegistRequestFun(eMsgRequestType.GET_OTHER_ROLE_INFO, ReceiveResult);
        Dictionary<string, object> req = new Dictionary<string, object>();
        req["role_id"] = fightTargetID;
        WaitUIHandle.Start(20, "wait_server_tip_default");
        Network.SendCommonMsg(eMsgEventID.REQUEST_GET_ROLE_LAST_LINEUP, req);
    }

    public void CardParty(dfControl control, dfMouseEventArgs mouseEvent)
    {

    }

    /// <summary>
    /// Opens a private chat with the card's player under MainUIHandle.MainRoot, then closes the
    /// social panel.
    /// </summary>
    public void CardChat(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ChatUI.InitSiliaoHandle(MainUIHandle.MainRoot, (cardInfo["id"]).ToLong(), cardInfo["name"] as string);
        close();
    }

    public void CardReport(dfControl control, dfMouseEventArgs mouseEvent)
    {
        
    }

    /// <summary>
    /// Sends a lineup query for the card's player id.
    /// </summary>
    public void CardPortrait(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.SendQueryLineupMsg(cardInfo["id"]);
    }

    /// <summary>
    /// Win flag worked out in ReceiveResult before the fight is played. It is static because
    /// sendDuelResult, the static callback that reads it, runs after this panel has closed.
    /// </summary>
    static bool _compareHostWin;
	/// <summary>
	/// End callback set on FightHandle for a duel; its parameters are not used. It clears
	/// endCallback so it runs only once, opens the fight end UI with fight type 3 and the
	/// precomputed result, and reports the opponent and host_win to the server.
	/// </summary>
	private static void sendDuelResult(int result, int fightID, int damage, string skillSeries, NordeRen.Scripts.FightHandler.FightController controller)
	{
        Print.P("########## Shejiao sendDuelResult");
		FightHandle.endCallback = null;
        Dictionary<string, object> fightData = new Dictionary<string, object>{
            {"FightType", 3},	//fight type 3
            {"is_win", _compareHostWin.ToString()},
            {"is_attacking", true.ToString()}
        };
        FightEndUIHandle.Create(fightData, 0);

        Dictionary<string, object> pvpResult = new Dictionary<string, object>
		{
			{"role_id", fightTargetID},
			{"host_win", _compareHostWin},
		};

        // Cleared only after pvpResult has copied the id, so the message still carries the
        // opponent.
        fightTargetID = 0L;
		Network.SendCommonMsg(eMsgEventID.PB_COLIMAP_FIGHT_RESULT, pvpResult);
    }

    /// <summary>
    /// True only when relationList has an entry for the id whose string value converts to
    /// ADD_FRIEND. Ids are looked up by their decimal string.
    /// </summary>
    public static bool IsFriend(long requestID)
    {
        if (GameData.relationList.ContainsKey(requestID.ToString()) && Convert.ToInt32(GameData.relationList[requestID.ToString()] as string) == (int)eMsgRequestType.ADD_FRIEND)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only when relationList has an entry for the id whose string value converts to
    /// ADD_BLACKLIST.
    /// </summary>
    public static bool IsBlacklist(long requestID)
    {
        if (GameData.relationList.ContainsKey(requestID.ToString()) && Convert.ToInt32(GameData.relationList[requestID.ToString()] as string) == (int)eMsgRequestType.ADD_BLACKLIST)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Entry point: adds the root prefab at the origin under the given control, attaches this
    /// handler and runs Init, which starts the server requests.
    /// </summary>
    public static void CreateShejiao(dfControl root)
    {
        dfControl uiRoot = root.AddPrefabWithPosition("UIPanel/ShejiaoUI/SHEJIAO_RootPanel", new Vector3(0.0f, 0.0f, 0.0f));
        var shejiaoHandle = uiRoot.AddComponent<ShejiaoUIHandle>();

        shejiaoHandle.Init();
    }
}
