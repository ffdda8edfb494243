/*
 * Turns server fight-result messages into the end-of-fight screen. Start registers one handler per
 * result message type with MsgHandler, and OnDestroy removes the same ones. Each handler adds keys
 * such as FightType, is_win, Silver, Reputation or monster_prize to the message and passes it to
 * FightEndUIHandle.Create. The ranked-fight path copies the message into a static dictionary,
 * starts the fight, and creates the screen only from the fight end callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class FightEndMsg : MonoBehaviour
{
	public static Dictionary<string,object> heroTopFightResult = new Dictionary<string, object>();

	// Use this for initialization
	void Start () {

		MsgHandler.RegistRequestFun(eMsgRequestType.FIGHT_MSG_REQUEST, RecvTollgateFightEndData);
		MsgHandler.RegistRequestFun(eMsgRequestType.FIGHT_CITY_ATTACK_BOSS, DealWithManyiAttachBossResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.CITY_FIGHT_RETURN, OnCityFightReturn);
		MsgHandler.RegistRequestFun(eMsgRequestType.ACTIVITY_GGZJ_FIGHT_RETURN,OnGGZJFightReturn);
		MsgHandler.RegistRequestFun(eMsgRequestType.OPEN_FAMILY_BOSS_FIGHT_RESPONSE, OnFamilyBossFightReturn);
	}

	void OnDestroy()
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.FIGHT_MSG_REQUEST,RecvTollgateFightEndData);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.FIGHT_CITY_ATTACK_BOSS, DealWithManyiAttachBossResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.CITY_FIGHT_RETURN, OnCityFightReturn);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.ACTIVITY_GGZJ_FIGHT_RETURN,OnGGZJFightReturn);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.OPEN_FAMILY_BOSS_FIGHT_RESPONSE, OnFamilyBossFightReturn);
	}

	/// <summary>
	/// Silver comes from the config of TollgateUIHandle.requestTollgateID, not from the message.
	/// The message's is_win is copied into requestSubLevelWin.
	/// </summary>
	public void RecvTollgateFightEndData(Dictionary<string,object> msg)
	{
		TollgateConfig tollgateConfig = TollgateProperty.GetTollgateConfig(TollgateUIHandle.requestTollgateID);
		msg.Add("Silver",tollgateConfig.silver);
		msg.Add("FightType",FightHandle.fightType);
		FightEndUIHandle.Create(msg,0);
		TollgateUIHandle.isFightComplete = true;
		TollgateUIHandle.requestSubLevelWin = msg["is_win"].ToBool();
	}

	/// <summary>
	/// Always recorded as a win ("1"). Reputation and silver are lifted from the nested
	/// attack_damage_prize map, and ManyiUI keeps the whole message.
	/// </summary>
	public void DealWithManyiAttachBossResult(Dictionary<string,object> msg)
	{
		Dictionary<string,object> attack_damage_prize = msg["attack_damage_prize"] as Dictionary<string,object>;
		msg.Add("Reputation", attack_damage_prize["reputation"]);
		msg.Add("Silver", attack_damage_prize["silver"]);
		msg.Add("FightType", FightHandle.TYPE_OF_MANYI_BOSS);
		msg.Add("is_win", "1");
		ManyiUI.AttackBossResult = msg;		
		EventInformer.ForceRefresh();
		FightEndUIHandle.Create(msg, 0);
	}

	/// <summary>
	/// Reputation and Silver are added only on a win, Exp always. Dictionary.Add throws on an
	/// existing key, so heroTopFightResult must be empty and msg must not hold the keys added
	/// above.
	/// </summary>
	public static void DealWithHeroTopFightResult(Dictionary<string,object> msg)
	{
		if(msg["is_win"].ToBool())
		{
			heroTopFightResult.Add("Reputation",msg["add_reputation"]);
			heroTopFightResult.Add("Silver",msg["add_silver_coin"]);
		}

		heroTopFightResult.Add("Exp",msg["add_exp"]);
		heroTopFightResult.Add("FightType",FightHandle.TYPE_OF_RANK);
		
		foreach(var pair in msg)
		{
			heroTopFightResult.Add(pair.Key,pair.Value);
		}
		
		// The screen waits for TopFightEnd. fight_data gets is_attacking as the string "True"
		// before FightHandle receives it.
		FightHandle.endCallback += TopFightEnd;

		var fightData = heroTopFightResult["fight_data"] as Dictionary<string,object>;
		fightData.Add("is_attacking",true.ToString());
		FightHandle.GetFightData(fightData);
	}

	private static void TopFightEnd(int result, int fightID, int damage, string skillSeries, NordeRen.Scripts.FightHandler.FightController controller )
	{
		FightEndUIHandle.Create(heroTopFightResult, 0);
	}


    private static void OnCityFightReturn(Dictionary<string, object> msg)
    {
		msg.Add("FightType", FightHandle.TYPE_OF_CITY);

		if (msg["is_win"].ToBool())
		{
			msg.Add("monster_prize", msg["prize_list"]);
		}

		FightEndUIHandle.Create(msg, 0);
    }

	private static void OnGGZJFightReturn(Dictionary<string, object> msg){
		msg.Add("FightType", FightHandle.TYPE_OF_GGZJ);
		msg.Add("is_win", "true");
		msg.Add("monster_prize", new Dictionary<string, object>());
		GGZJMainHandle.LastGetCoin = msg["activity_coin"].ToString();

		FightEndUIHandle.Create(msg, 0);
	}

	/// <summary>
	/// Only response_type 0 is handled; any other type shows nothing.
	/// </summary>
	private static void  OnFamilyBossFightReturn(Dictionary<string, object> msg){
		int responseType = msg["response_type"].ToInt();
		if(responseType == 0){
			msg.Add("FightType", FightHandle.TYPE_OF_GANG_BOSS);
			msg["is_win"] = "true";
			FamilyInfoData.FightEndMsg = msg;
			FightEndUIHandle.Create(msg, 0);
		}
	}
}
