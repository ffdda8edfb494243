/*
 * Runs the pop-up menu shown for a chat message's sender, with friend, blacklist, private chat,
 * duel and report actions. Create adds the menu prefab and copies the sender's id and name onto
 * the component. Start then calls Init, which wires the buttons, labels them from
 * GameData.relationList (where "40" marks a friend and "42" a blacklisted player) and registers
 * SheJiaoReceiveMsg for six request types. The button handlers send requests, and the replies
 * update relationList and the buttons. A successful duel reply starts a fight; its end is reported
 * through static state.
 */
using DataInterface;
using System;
using System.Collections.Generic;
using UnityEngine;
using NordeRen.Scripts.FightHandler;

class SheJiaoCommonUIHandle : MonoBehaviour
{
    /// <summary>
    /// Sender id kept static so sendDuelResult, a static callback that runs after the menu has
    /// closed, can still send it; reset to 0 once sent.
    /// </summary>
    public static long SheJiaoPlayerID;
    public long menuPlayerID;
    public string menuPlayerName;
    public dfControl menuControl;

    private dfButton menuAddFriend;
    private dfButton menuAddBlackList;
    private dfButton siLiaoBtn;
    private dfButton compareBtn;
    private dfButton ReportBtn;
    private dfControl SHEJIAO_menuCloseButton;

    private SiLiaoInit siLiao;

    /// <summary>
    /// Run by the close button before the menu is destroyed.
    /// </summary>
    private CallBackVoid SheJiaoLaHei;

    public chatData thisChat;

    /// <summary>
    /// Fields are set after AddComponent, so Init waits for Start before reading menuPlayerName and
    /// menuControl.
    /// </summary>
    public static void Create(dfControl root, chatData thisChat, SiLiaoInit siLiao, CallBackVoid SheJiaoLaHei)
    {
        dfControl go = root.AddPrefab("UIPanel/ShejiaoUI/SHEJIAO_menuPanel");
        SheJiaoCommonUIHandle r = go.gameObject.AddComponent<SheJiaoCommonUIHandle>();
        r.menuPlayerID = thisChat.srcId;
        r.menuPlayerName = thisChat.srcName;
        r.menuControl = go;
        r.siLiao = siLiao;
        r.SheJiaoLaHei = SheJiaoLaHei;
        SheJiaoPlayerID = thisChat.srcId;
        r.thisChat = thisChat;
    }

    void Start()
    {
        Debug.Log(SheJiaoPlayerID);
        Init();
    }

    /// <summary>
    /// Unhooks what Init hooked. Close and SheJiaoSiLiao both destroy this object, so this runs on
    /// either path.
    /// </summary>
    void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestAddFriend, SheJiaoReceiveMsg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestAddBlack, SheJiaoReceiveMsg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestRemoveFriend, SheJiaoReceiveMsg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestRemoveBlack, SheJiaoReceiveMsg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestCompare, SheJiaoReceiveMsg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestReport, SheJiaoReceiveMsg);

        menuAddFriend.Click -= CardAddFriend;
        menuAddBlackList.Click -= CardAddBlackList;

        SHEJIAO_menuCloseButton.Click -= Close;

        siLiaoBtn.Click -= SheJiaoSiLiao;

        compareBtn.Click -= SheJiaoCompare;

        ReportBtn.Click -= SheJiaoReport;
    }

    /// <summary>
    /// Close-button handler: runs the SheJiaoLaHei callback first, then destroys the menu.
    /// </summary>
    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SheJiaoLaHei();
        Close();
    }

    public void Close()
    {
        // menuControl's object carries this component, so destroying it also removes this handler.
        Destroy(menuControl.gameObject);
    }

    /// <summary>
    /// Values arrive as strings and are parsed with Convert.ToInt32. A non-string response_type
    /// logs an error and drops the message. Each case acts only on success and takes the player id
    /// from plus_info.
    /// </summary>
    public void SheJiaoReceiveMsg(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        Print.P(msg);
        if (!(msg["response_type"] is string) || !(msg["response_type"] is string))
        {
            Debug.LogError("invalid msg, can't find response_type or response_type");
            return;
        }
        Debug.Log("receive " + Convert.ToInt32(msg["request_type"] as string));
        switch (Convert.ToInt32(msg["request_type"] as string))
        {
            case (int)eMsgRequestType.eRequestAddFriend:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMsgResponseType.eResponseSucceed)
                {
                    Dictionary<string, object> addFriendInfo = msg["plus_info"] as Dictionary<string, object>;
                    string addFriendID = addFriendInfo["id"] as string;
                    // relationList holds one value per id, so adding a friend replaces any
                    // blacklist entry; that is why the blacklist button is re-enabled.
                    GameData.relationList[addFriendID] = 40.ToString();

                    menuAddFriend.IsEnabled = false;
                    menuAddFriend.Text = "already_added";
                    menuAddBlackList.IsEnabled = true;
                    menuAddBlackList.Text = "addblacklist";

                    CommonUtil.DisplayHint("add_friend_success");
                }
                break;
            case (int)eMsgRequestType.eRequestRemoveFriend:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMsgResponseType.eResponseSucceed)
                {
                    Dictionary<string, object> addFriendInfo = msg["plus_info"] as Dictionary<string, object>;
                    string addFriendID = addFriendInfo["id"] as string;
                    // Removing deletes the id outright, so afterwards the player counts as neither
                    // friend nor blacklisted.
                    GameData.relationList.Remove(addFriendID);

                    menuAddFriend.IsEnabled = false;
                    menuAddFriend.Text = "already_removed";
                    menuAddBlackList.IsEnabled = true;
                    CommonUtil.DisplayHint("remove_success");
                }
                break;

            case (int)eMsgRequestType.eRequestAddBlack:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMsgResponseType.eResponseSucceed)
                {
                    Dictionary<string, object> addFriendInfo = msg["plus_info"] as Dictionary<string, object>;
                    string addFriendID = addFriendInfo["id"] as string;
                    // Blacklisting overwrites a friend entry with 42, so the friend button is
                    // offered again.
                    GameData.relationList[addFriendID] = 42.ToString();

                    menuAddFriend.IsEnabled = true;
                    menuAddFriend.Text = "addfriend";
                    menuAddBlackList.IsEnabled = false;
                    menuAddBlackList.Text = "already_black";
                    CommonUtil.DisplayHint("add_black_list_success");
                }
                break;
            case (int)eMsgRequestType.eRequestRemoveBlack:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMsgResponseType.eResponseSucceed)
                {
                    Dictionary<string, object> addFriendInfo = msg["plus_info"] as Dictionary<string, object>;
                    string addFriendID = addFriendInfo["id"] as string;
                    GameData.relationList.Remove(addFriendID);

                    menuAddFriend.IsEnabled = true;
                    menuAddFriend.Text = "addfriend";
                    menuAddBlackList.IsEnabled = true;
                    menuAddBlackList.Text = "already_removed";
                    CommonUtil.DisplayHint("remove_success");
                }
                break;
            case (int)eMsgRequestType.eRequestCompare:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMsgResponseType.eResponseSucceed)
                {
                    // Registers a one-shot handler for the fight mail reply;
                    // ReiceiveCompareMailMsg only unregisters itself.
                    MsgHandler.RegistRequestFun(eMsgRequestType.eRequestHangUpFightMail, ReiceiveCompareMailMsg);

                    if (msg.ContainsKey("fight_data"))
                    {
                        Dictionary<string, object> fightData = msg["fight_data"].ToMsg();
                        long fightId = fightData["fight_id"].ToLong();

                        // The outcome is computed from the reply before the fight plays, and kept
                        // static for sendDuelResult.
                        FightResult result = FightHandle.CalculateFightResult(fightData);
                        _compareHostWin = result == FightResult.Win;

                        FightHandle.endCallback = sendDuelResult;

                        // Added after CalculateFightResult has run, so the computed outcome does
                        // not see this flag.
                        fightData.Add("is_attacking", true.ToString());
                        FightHandle.GetFightData(fightData);
                    }
                    // The menu closes here, which is why the duel end relies on static fields
                    // rather than this instance.
                    Close();
                }
                break;
            case (int)eMsgRequestType.eRequestReport:
                if (Convert.ToInt32(msg["response_type"] as string) == (int)eMsgResponseType.eResponseSucceed)
                {
                    // A successful report also marks the player as blacklisted locally.
                    GameData.relationList[menuPlayerID.ToString()] = 42.ToString();
                    menuAddFriend.IsEnabled = true;
                    menuAddFriend.Text = "addfriend";
                    menuAddBlackList.IsEnabled = false;
                    menuAddBlackList.Text = "already_black";
                    CommonUtil.DisplayHint(string.Format(StrDict.GetStr("report_sucess"), menuPlayerName));
                }
                break;

            default:
                break;
        }
    }

    public static void ReiceiveCompareMailMsg(Dictionary<string, object> msg)
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequestHangUpFightMail, ReiceiveCompareMailMsg);
    }

    private static bool _compareHostWin = false;

    /// <summary>
    /// Clears endCallback first so it fires once per duel. Then shows the fight end screen with the
    /// stored outcome, reports host_win for the stored player and resets the id.
    /// </summary>
    static void sendDuelResult(int result, int fightID, int damage, string skillSeries, FightController controller)
    {
        Print.P("########## CommonShejiao sendDuelResult");
        FightHandle.endCallback = null;
        var dic = new Dictionary<string, object>()
        {
            {"FightType", 3 },
            {"is_win", _compareHostWin.ToString() },
        };

        FightEndUIHandle.Create(dic, 0);

        Dictionary<string, object> contestMsg = new Dictionary<string, object>()
        {
            { "role_id", SheJiaoPlayerID },
            { "host_win", _compareHostWin },
        };
        SheJiaoPlayerID = 0;
        Network.SendCommonMsg(eMsgEventID.eAskCompareResult, contestMsg);
    }

    /// <summary>
    /// Toggles friendship: an existing "40" entry sends a remove request, and anything else sends
    /// an add; the reply arrives in SheJiaoReceiveMsg.
    /// </summary>
    public void CardAddFriend(dfControl control, dfMouseEventArgs mouseEvent)
    {
        long userId = menuPlayerID;
        if (GameData.relationList.ContainsKey(userId.ToString()) && Convert.ToInt32(GameData.relationList[userId.ToString()] as string) == 40)
        {
            Dictionary<string, object> removeMsg = new Dictionary<string, object>()
            {
                {"request_type", (int)eMsgRequestType.eRequestRemoveFriend},
                {"des_id", userId},
            };
            Network.SendCommonMsg(eMsgEventID.eAskEditRelation, removeMsg);
            return;
        }

        Dictionary<string, object> addMsg = new Dictionary<string, object>()
        {
            {"request_type", (int)eMsgRequestType.eRequestAddFriend},
            {"des_id", userId},
        };
        Network.SendCommonMsg(eMsgEventID.eAskEditRelation, addMsg);

    }

    /// <summary>
    /// The same toggle for the blacklist, keyed on "42".
    /// </summary>
    public void CardAddBlackList(dfControl control, dfMouseEventArgs mouseEvent)
    {
        long userId = menuPlayerID;
        if (GameData.relationList.ContainsKey(userId.ToString()) && Convert.ToInt32(GameData.relationList[userId.ToString()] as string) == 42)
        {
            Dictionary<string, object> removeMsg = new Dictionary<string, object>()
            {
                {"request_type", (int)eMsgRequestType.eRequestRemoveBlack},
                {"des_id", userId},
            };
            Network.SendCommonMsg(eMsgEventID.eAskEditRelation, removeMsg);
            return;
        }

        Dictionary<string, object> addMsg = new Dictionary<string, object>()
        {
            {"request_type", (int)eMsgRequestType.eRequestAddBlack},
            {"des_id", userId},
        };
        Network.SendCommonMsg(eMsgEventID.eAskEditRelation, addMsg);

    }

    /// <summary>
    /// Starts the wait indicator; SheJiaoReceiveMsg stops it when the duel reply arrives.
    /// </summary>
    public void SheJiaoCompare(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Dictionary<string, object> contestMsg = new Dictionary<string, object>()
        {
            {"role_id", menuPlayerID},
        };

        WaitUIHandle.Start();
        Network.SendCommonMsg(eMsgEventID.eAskCompare, contestMsg);
    }

    /// <summary>
    /// Asks for confirmation first; MessageBoxUIHandle.ClickOK runs SendReporMsg when OK is
    /// pressed.
    /// </summary>
    public void SheJiaoReport(dfControl control, dfMouseEventArgs mouseEvent)
    {
        MessageBoxUIHandle.ClickOK = SendReporMsg;

        MessageBoxUIHandle.ShowMessageBox(string.Format(StrDict.GetStr("report_tip"), menuPlayerName), "tip_title");
    }

    /// <summary>
    /// Reports one chat line: the channel, sender, time and text all come from thisChat.
    /// </summary>
    public void SendReporMsg()
    {
        Dictionary<string, object> chatReportInfo = new Dictionary<string, object>
        {
            {"channel", thisChat.channel},
            {"des_id", thisChat.srcId},
            {"chat_time", thisChat.time},
            {"chat_msg", thisChat.chatMsg}
        };


        WaitUIHandle.Start();
        Network.SendCommonMsg(eMsgEventID.eAskChatReport, chatReportInfo);
    }

    /// <summary>
    /// Blacklisted players can't be messaged. Otherwise the siLiao callback receives the player and
    /// the menu closes.
    /// </summary>
    public void SheJiaoSiLiao(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (GameData.relationList.ContainsKey(menuPlayerID.ToString()) && Convert.ToInt32(GameData.relationList[menuPlayerID.ToString()] as string) == 42)
        {
            CommonUtil.DisplayHint("already_black");
            return;
        }

        siLiao(menuPlayerID, menuPlayerName);
        Destroy(gameObject);
    }

    /// <summary>
    /// Requires Create to have set menuControl and menuPlayerName first.
    /// </summary>
    public void Init()
    {
        (menuControl.Find("SHEJIAO_menuName") as dfLabel).Text = menuPlayerName;
        menuAddFriend = menuControl.Find("SHEJIAO_menuAddfriend") as dfButton;
        menuAddBlackList = menuControl.Find("SHEJIAO_menuAddblacklist") as dfButton;
        SHEJIAO_menuCloseButton = menuControl.Find("SHEJIAO_menuCloseButton");
        siLiaoBtn = menuControl.Find("SHEJIAO_menuChat") as dfButton;
        compareBtn = menuControl.Find("SHEJIAO_menuDuel") as dfButton;
        ReportBtn = menuControl.Find("SHEJIAO_menuReport") as dfButton;

        menuAddFriend.Click += CardAddFriend;
        menuAddBlackList.Click += CardAddBlackList;

        SHEJIAO_menuCloseButton.Click += Close;

        siLiaoBtn.Click += SheJiaoSiLiao;

        compareBtn.Click += SheJiaoCompare;

        ReportBtn.Click += SheJiaoReport;

        // Both buttons stay enabled; only their labels switch between add and remove, based on the
        // stored relation.
        if (GameData.relationList.ContainsKey(menuPlayerID.ToString()) && Convert.ToInt32(GameData.relationList[menuPlayerID.ToString()] as string) == 40)
        {
            menuAddFriend.IsEnabled = true;
            menuAddFriend.Text = "removefriend";
        }
        else
        {
            menuAddFriend.IsEnabled = true;
            menuAddFriend.Text = "addfriend";
        }

        if (GameData.relationList.ContainsKey(menuPlayerID.ToString()) && Convert.ToInt32(GameData.relationList[menuPlayerID.ToString()] as string) == 42)
        {
            menuAddBlackList.IsEnabled = true;
            menuAddBlackList.Text = "removeblacklist";
        }
        else
        {
            menuAddBlackList.IsEnabled = true;
            menuAddBlackList.Text = "addblacklist";
        }

        // Matched by the unregister calls in OnDestroy.
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequestAddFriend, SheJiaoReceiveMsg);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequestAddBlack, SheJiaoReceiveMsg);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequestRemoveFriend, SheJiaoReceiveMsg);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequestRemoveBlack, SheJiaoReceiveMsg);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequestCompare, SheJiaoReceiveMsg);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequestReport, SheJiaoReceiveMsg);
    }

}
