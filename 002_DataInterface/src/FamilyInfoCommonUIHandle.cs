/*
 * Shows a menu of actions for one player: add or remove friend, private chat, duel and party
 * lineup query. The menu is a prefab added under a root panel. Create fills in the player and
 * panel fields, then Unity's Start calls Init. Init looks up the buttons, wires their clicks,
 * labels the friend button from GameData.relationList and registers SheJiaoReceiveMsg for server
 * responses. Click handlers pass menuPlayerID to CommonEvent or CommonUtil, and the replies come
 * back to SheJiaoReceiveMsg, which updates relationList and the friend button or starts a duel.
 * OnDestroy removes the handlers so a closed menu stops reacting.
 */
using System;
using UnityEngine;
using NordeRen.Scripts.FightHandler;
using System.Collections.Generic;


public class FamilyInfoCommonUIHandle : MonoBehaviour
{
    /// <summary>
    /// These identify the player the menu acts on. Create sets them, and Init and every click
    /// handler read them.
    /// </summary>
    public long menuPlayerID;
    public string menuPlayerName;

    /// <summary>
    /// menuControl is the instantiated prefab and the object Close destroys. rootPanel is its
    /// parent, which private chat reuses to host the chat panel.
    /// </summary>
    public dfControl menuControl;
    public dfControl rootPanel;

    dfButton menuAddFriend;
    dfButton siLiaoBtn;
    dfButton compareBtn;
    dfButton partyBtn;
    dfControl SHEJIAO_menuCloseButton;

    /// <summary>
    /// Fields are assigned right after AddComponent. Unity calls Start later, not inside
    /// AddComponent, so Init sees them filled in.
    /// </summary>
    public static void Create(dfControl root, long playerID, string playerName)
    {
        dfControl mainControl = root.AddPrefab("UIPanel/Family/Common/Family_menuPanel");
        FamilyInfoCommonUIHandle mainUIHandler = mainControl.gameObject.AddComponent<FamilyInfoCommonUIHandle>();

        mainUIHandler.menuPlayerID = playerID;
        mainUIHandler.menuPlayerName = playerName;
        mainUIHandler.menuControl = mainControl;
        mainUIHandler.rootPanel = root;
    }
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Removes this menu's response handler and click handlers so a destroyed menu does not react
    /// to later server messages or clicks.
    /// </summary>
    void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_TYPE_GET_ADD_FRIEND, SheJiaoReceiveMsg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_TYPE_REMOVE_FRIEND, SheJiaoReceiveMsg);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_TYPE_GET_CHALLENGE_QUERY, SheJiaoReceiveMsg);

        menuAddFriend.Click -= CardAddFriend;
        SHEJIAO_menuCloseButton.Click -= Close;
        SHEJIAO_menuCloseButton.Click -= Close;
        siLiaoBtn.Click -= SheJiaoSiLiao;
        compareBtn.Click -= SheJiaoCompare;
    }

    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Close();
    }
    /// <summary>
    /// This component lives on menuControl's object, so destroying it also runs OnDestroy.
    /// </summary>
    public void Close()
    {
        Destroy(this.menuControl.gameObject);
    }

    /// <summary>
    /// One handler serves the responses Init registers. The fields arrive as strings and are
    /// converted with Convert.ToInt32, and a response_type of 0 counts as success. The wait
    /// indicator is stopped first, so it clears on both success and failure.
    /// </summary>
    public void SheJiaoReceiveMsg(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        Print.P(msg);
        if (!(msg["response_type"] is System.String) || !(msg["response_type"] is System.String))
        {
            Debug.LogError("invalid msg, can't find response_type or response_type");
            return;
        }
        Debug.Log(("receive " + Convert.ToInt32(msg["request_type"] as System.String)));
        switch (Convert.ToInt32(msg["request_type"] as System.String))
        {
            case (int)eMsgRequestType.MSG_TYPE_GET_ADD_FRIEND:
                if (Convert.ToInt32(msg["response_type"] as System.String) == 0)
                {
                    // On success the target id comes from plus_info. relationList records the
                    // friendship by storing the add-friend request code as a string, the same form
                    // Init and SheJiaoSiLiao compare against.
                    Dictionary<string, object> plus_info = msg["plus_info"] as Dictionary<string, object>;
                    string targetID = plus_info["id"] as string;
                    GameData.relationList[targetID] = ((int)eMsgRequestType.MSG_TYPE_GET_ADD_FRIEND).ToString();
                    menuAddFriend.IsEnabled = false;
                    menuAddFriend.Text = "already_added";
                    CommonUtil.DisplayHint("add_friend_success");
                }
                break;
            case (int)eMsgRequestType.MSG_TYPE_REMOVE_FRIEND:
                if (Convert.ToInt32(msg["response_type"] as System.String) == 0)
                {
                    Dictionary<string, object> plus_info = msg["plus_info"] as Dictionary<string, object>;
                    string targetID = plus_info["id"] as string;
                    // Removing the entry makes the next opened menu show the add label again.
                    GameData.relationList.Remove(targetID);
                    menuAddFriend.IsEnabled = false;
                    menuAddFriend.Text = "already_removed";
                    CommonUtil.DisplayHint("remove_success");
                }
                break;
            case (int)eMsgRequestType.MSG_TYPE_GET_CHALLENGE_QUERY:
                // 发起决斗
                if (Convert.ToInt32(msg["response_type"] as System.String) == 0)
                {
                    // The static mail handler removes itself on its first call, so it fires once
                    // per successful duel query.
                    MsgHandler.RegistRequestFun(eMsgRequestType.MSG_TYPE_GET_MAIL, ReiceiveCompareMailMsg);
                    CommonEvent.PlayerID = menuPlayerID;
                    if (msg.ContainsKey("fight_data"))
                    {
                        var f_data = (msg["fight_data"]).ToMsg();
                        var fID = f_data["fight_id"].ToLong();
                        // The fight result is computed locally from fight_data and stored for
                        // CommonEvent.sendDuelResult. That callback is set as the end callback
                        // before GetFightData, so it is in place when the fight finishes.
                        FightResult result = FightHandle.CalculateFightResult(f_data, string.Empty);
                        CommonEvent._compareHostWin = result == FightResult.Win ? true : false;
                        FightHandle.endCallback = CommonEvent.sendDuelResult;
                        // bool.ToString gives "True", so the flag is stored as a string like the
                        // other message fields.
                        f_data.Add("is_attacking", true.ToString());
                        FightHandle.GetFightData(f_data);
                    }
                    // The menu closes after a successful query whether or not fight_data came
                    // back.
                    Close();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Its only job is to unregister itself, consuming one mail response after a duel.
    /// </summary>
    public static void ReiceiveCompareMailMsg(Dictionary<string, object> msg)
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MSG_TYPE_GET_MAIL, ReiceiveCompareMailMsg);
    }

    public void CardAddFriend(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonEvent.CardAddFriend(menuPlayerID);
    }

    public void SheJiaoCompare(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonEvent.SheJiaoCompare(menuPlayerID);
    }

    public void SheJiaoSiLiao(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Chat is refused when relationList holds the blacklist code for this player. A non-string
        // value becomes null through "as", and Convert.ToInt32 turns null into 0.
        if (GameData.relationList.ContainsKey(menuPlayerID.ToString()) && 
            Convert.ToInt32(GameData.relationList[menuPlayerID.ToString()] as System.String) == (int)eMsgRequestType.MSG_TYPE_REMOVE_BLACK_LIST)
        {
            CommonUtil.DisplayHint("already_black");
            return;
        }
        // Opens chat on rootPanel, then destroys this object, which is the same object Close
        // destroys because Create attached the handler to it.
        ChatUI.InitSiliaoHandle(rootPanel, menuPlayerID, menuPlayerName);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Requires menuControl and the player fields from Create. Children are found by name, so a
    /// renamed prefab child yields null here.
    /// </summary>
    public void Init()
    {
        (menuControl.Find("SHEJIAO_menuName") as dfLabel).Text = menuPlayerName;     
        menuAddFriend = menuControl.Find("SHEJIAO_menuAddfriend") as dfButton;
        SHEJIAO_menuCloseButton = menuControl.Find("SHEJIAO_menuCloseButton");
        siLiaoBtn = menuControl.Find("SHEJIAO_menuChat") as dfButton;
        compareBtn = menuControl.Find("SHEJIAO_menuDuel") as dfButton;
        partyBtn = menuControl.Find("SHEJIAO_menuParty") as dfButton;
        menuAddFriend.Click += CardAddFriend;
        partyBtn.Click += partyBtn_Click;
        SHEJIAO_menuCloseButton.Click += Close;
        siLiaoBtn.Click += SheJiaoSiLiao;
        compareBtn.Click += SheJiaoCompare;

        // Both branches enable the button and differ only in the label, which reads "removefriend"
        // when relationList already marks this player as a friend.
        if (GameData.relationList.ContainsKey(menuPlayerID.ToString()) &&
            Convert.ToInt32(GameData.relationList[menuPlayerID.ToString()] as System.String) == (int)eMsgRequestType.MSG_TYPE_GET_ADD_FRIEND)
        {
            menuAddFriend.IsEnabled = true;
            menuAddFriend.Text = "removefriend";
        }
        else
        {
            menuAddFriend.IsEnabled = true;
            menuAddFriend.Text = "addfriend";
        }
        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_TYPE_GET_ADD_FRIEND, SheJiaoReceiveMsg);//add
        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_TYPE_REMOVE_FRIEND, SheJiaoReceiveMsg);
        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_TYPE_GET_CHALLENGE_QUERY, SheJiaoReceiveMsg);//Compare
        MsgHandler.RegistRequestFun(eMsgRequestType.MSG_TYPE_GET_PARTY_QUERY, SheJiaoReceiveMsg);
    }

    /// <summary>
    /// Sends a lineup query for this player. The party response that Init routes to
    /// SheJiaoReceiveMsg has no case in its switch and is ignored there.
    /// </summary>
    void partyBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.SendQueryLineupMsg(menuPlayerID);
    }
}
