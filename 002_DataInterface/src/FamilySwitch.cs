/*
 * Entry point to the family screens. Open checks the role level, asks the server for the player's
 * family and waits for RecvGetMyClanData. A reply that carries clan_id loads the family scene; one
 * without it records the clans already applied to and opens the join panel under RootPanel, the
 * root saved by Open. Clear drops that root and the pending handler.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 家族界面跳转管理
/// </summary>
internal class FamilySwitch : MonoBehaviour
{
    public static dfControl RootPanel;

    public static void Open(dfControl _rootPanel)
    {
        // Roles below level 22 only get a hint naming the required level, and no request is sent.
        if (GameData.roleCortege.Level < 22)
        {
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("activity_less_level"),22));
            return;
        }

        WaitUIHandle.Start(20);
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("flag", 1);
        Network.SendCommonMsg(eMsgEventID.E_MSG_REQUEST_GET_MY_FAMILY, dic);//获取我的公会数据 
        // Unregistering before registering keeps repeated Open calls from adding the handler
        // twice.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.E_MSG_REQUEST_GET_MY_FAMILY, RecvGetMyClanData);
        MsgHandler.RegistRequestFun(eMsgRequestType.E_MSG_REQUEST_GET_MY_FAMILY, RecvGetMyClanData);
        RootPanel = _rootPanel;
    }
    public static void RecvGetMyClanData(Dictionary<string, object> msg)
    {
        Print.P(msg);//返回公会数据
        WaitUIHandle.Stop();
        // The handler removes itself, so each Open leads to at most one handled reply.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.E_MSG_REQUEST_GET_MY_FAMILY, RecvGetMyClanData);
        int responseType = int.Parse(msg["response_type"] as string);
        // A non-zero response_type does nothing beyond closing the wait indicator.
        if (responseType == 0)
        {
            if (msg.ContainsKey("clan_id"))
            {
                long clanId = long.Parse(msg["clan_id"] as string);
                SceneManager.Instance.LoadScene(GameSceneDef.family);
            }
            else
            {
                Dictionary<string, object> tempIdList = msg["m_clan_apply_list"] as Dictionary<string, object>;
                //得到已经申请的公会Id
                FamilyInfoData.Instance.OwnerAlreadyApplyIdList = new Dictionary<long, bool>();
                foreach (var VARIABLE in tempIdList)
                {
                    long clanId = VARIABLE.Value.ToLong();
                    FamilyInfoData.Instance.OwnerAlreadyApplyIdList.Add(clanId, true);
                }

                FamilyJoinUI.Create(RootPanel);
            }
        }
    }

    public static void Clear()
    {
        RootPanel = null;
        MsgHandler.UnRegistRequestFun(eMsgRequestType.E_MSG_REQUEST_GET_MY_FAMILY, RecvGetMyClanData);
    }
}
