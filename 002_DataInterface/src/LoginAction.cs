/*
 * Starts a login or account registration. RegistEventFun hooks the login, game-entry, bulletin,
 * attribute, map, tollgate, kick and config messages to their handlers. It then asks Network to
 * log in or register with the LoginData held in loginDataSave. OnLoginResponse shows a tip for a
 * nonzero result when one exists, and InSideGame completes entry by saving login data, passing the
 * message to GameData and notifying the SDK. UnRegistLoginAction removes the same handler pairs.
 */
using System.Collections.Generic;
using UnityEngine;

class LoginAction : MonoBehaviour
{
    /// <summary>
    /// Shared between the request and InSideGame, which saves it after the game-entry message
    /// arrives; each login or registration call overwrites it.
    /// </summary>
    public static LoginData loginDataSave;

    public static void LoginGame(LoginData loginData)
    {
        loginDataSave = loginData;
        RegistEventFun(false);
    }

    public static void RegistGame(LoginData loginData,CallBackVoid registCallBack)
    {
        loginDataSave = loginData;
        RegistEventFun(true,registCallBack);
    }

    /// <summary>
    /// Handlers are registered before the Network call so any response to it already has a
    /// listener; registCallBack is used only on the registration path.
    /// </summary>
    public static void RegistEventFun(bool registFlag,CallBackVoid registCallBack = null)
    {
        ThirdPartyAPI.IsChangeAccout = false;
        ThirdPartyAPI.IsChangeAccout = false;

        WaitUIHandle.Start(30, "l_connect_game");
        MsgHandler.RegistEventFun(eMsgEventID.eMsgLoginResponse, OnLoginResponse);
        MsgHandler.RegistEventFun(eMsgEventID.eMsgInsideGame, InSideGame);
        MsgHandler.RegistEventFun(eMsgEventID.eMsgBulletinResponse, BulletinDataHandle.RecvBulletinList);
        MsgHandler.RegistEventFun(eMsgEventID.eMsgPlayerAttributeUpdate, GameData.RecvModifyAttribute);
        MsgHandler.RegistEventFun(eMsgEventID.eMsgUpLevelGiftList, GameData.RecvUpLevelGiftList);
        MsgHandler.RegistEventFun(eMsgEventID.eMsgGetMapList, GameData.RecvMapList);
        MsgHandler.RegistEventFun(eMsgEventID.eMsgGetTollgateList, GameData.RecvTollgateList);
        MsgHandler.RegistEventFun(eMsgEventID.eMsgGetMapData, GameData.RecvMapData);
        MsgHandler.RegistEventFun(eMsgEventID.eMsgGetTollgateData, GameData.RecvTollgateData);
       
        MsgHandler.RegistEventFun(eMsgEventID.eMsgKickPlayer, MainUIHandle.RecvKickPlayerMsg);
        MsgHandler.RegistEventFun(eMsgEventID.eMsgForceQuitResponse, MainUIHandle.RecvForceQuitMsg);
        MsgHandler.RegistRequestFun(eMsgRequestType.eMsgServerConfig, GameData.RecvServerConfig);
        MsgHandler.RegistRequestFun(eMsgRequestType.eMsgStatusControl, GameData.RecvHuoDongConfig);

        if (!registFlag)
        {
            Network.LoginGame(loginDataSave);
        }
        else
        {
            Network.RegistGame(loginDataSave, registCallBack);
        }
    }

    /// <summary>
    /// Lists the same message and handler pairs as RegistEventFun; keep both lists in step when a
    /// handler is added or removed.
    /// </summary>
    public static void UnRegistLoginAction()
    {
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgLoginResponse, OnLoginResponse);
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgInsideGame, InSideGame);
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgBulletinResponse, BulletinDataHandle.RecvBulletinList);
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgPlayerAttributeUpdate, GameData.RecvModifyAttribute);
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgUpLevelGiftList, GameData.RecvUpLevelGiftList);
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgGetMapList, GameData.RecvMapList);
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgGetTollgateList, GameData.RecvTollgateList);
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgGetMapData, GameData.RecvMapData);
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgGetTollgateData, GameData.RecvTollgateData);

        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgKickPlayer, MainUIHandle.RecvKickPlayerMsg);
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgForceQuitResponse, MainUIHandle.RecvForceQuitMsg);

        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgServerConfig, GameData.RecvServerConfig);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgStatusControl, GameData.RecvHuoDongConfig);
    }

    public static void OnLoginResponse(Dictionary<string, object> msg)
    {
        // A missing "result" key throws KeyNotFoundException; 0 shows nothing here, since entry
        // into the game is completed in InSideGame.
        int result = System.Convert.ToInt32(msg["result"]);

        if (result != 0)
        {
            string messageString = CommonUtil.GetTipString(10, result);
            // An empty tip string for this code suppresses the message box.
            if (messageString.Length > 0)
            {
                MessageBoxUIHandle.ShowMessageBox(messageString, "tip_title");
                MessageBoxUIHandle.ClickOK = MainUIHandle.ReturnToLoginUI;
            }
        }
    }

    public static void InSideGame(Dictionary<string, object> msg)
    {
        Debug.Log("InSideGame!!!!");

        // loginDataSave is handed to LoginSetting only here, once the game-entry message has
        // arrived.
        WaitUIHandle.Stop(false);

        //保存tbUserAccount
        LoginSetting.SaveLastMobileLoginInfo(loginDataSave);

        //保存SID
        LoginSetting.SaveLoginData();

        GameData.OnRoleEnterGame(msg);

        //渠道号，ios暂时用的~~
        if (ThirdPartyAPI.platformFlag == 1 || ThirdPartyAPI.platformFlag == 110)
        {
            ThirdPartyAPI.DoSDKAction("check_unfinish_order");
        }

        // The SDK is told of entry, and config preloading requested, only after the role data has
        // gone to GameData.
        ThirdPartyAPI.EnterGame();

        //配置表的预加载请求
        JSONConfigManager.InitPreLoadConfig();
    }
}
