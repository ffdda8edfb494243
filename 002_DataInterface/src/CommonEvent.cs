/*
 * Turns player-menu actions into server messages: a duel result, a friend request or acceptance,
 * and a comparison request. sendDuelResult reads the shared statics PlayerID and _compareHostWin,
 * so both must be set before it runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonEvent
{

    public static long PlayerID;
    public static bool _compareHostWin;
    public static void sendDuelResult(int result, int fightID, int damage, string skillSeries, NordeRen.Scripts.FightHandler.FightController controller)
    {
		Print.P(new object[] { "########## CommonShejiao sendDuelResult" });
		 FightHandle.endCallback = null;
		//获取对手数据
		Dictionary<string,object> dataDueOpponent = new Dictionary<string,object>{
			{"FightType" ,3 },
			{"is_win" ,_compareHostWin.ToString() },
		};
		
		FightEndUIHandle.Create(dataDueOpponent, 1);
		Dictionary<string, object> Send = new Dictionary<string, object>
		{
			{ "role_id", PlayerID },
			{"host_win", _compareHostWin},
		};
		Network.SendCommonMsg((eMsgEventID)eMsgEventID.eMsgDuelVsOver, Send);
		
    }

    public static void CardAddFriend(long menuPlayerID)
    {
        long targetId = menuPlayerID;
        // A stored relation of 40 marks a request, so 41 is sent back; a missing key, or a
        // non-string value that Convert.ToInt32 reads as 0, sends 40 instead.
        if (GameData.relationList.ContainsKey(targetId.ToString()) && Convert.ToInt32(GameData.relationList[targetId.ToString()] as string) == 40)
        {
            Dictionary<string, object> data1 = new Dictionary<string, object>();
            data1["request_type"] = 41; //同意
            data1["des_id"] = targetId;
            Network.SendCommonMsg((eMsgEventID)eMsgEventID.eMsgFriendRequest, data1);
        }
        else
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["request_type"] = 40; //请求
            data["des_id"] = targetId;
            Network.SendCommonMsg((eMsgEventID)eMsgEventID.eMsgFriendRequest, data);
        }
    }
	//发送社交对比
	public static void SheJiaoCompare(long menuPlayerID)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
		dic["role_id"] = menuPlayerID;
        // The wait screen is raised before the request is sent.
        WaitUIHandle.Start(20, "wait_server_tip_default");
		Network.SendCommonMsg((eMsgEventID)eMsgEventID.eMsgDuelVsState, dic);
	}
}
