/*
 * Attached to each cortege slot by AllCortegeList. It subscribes OnChoose to the slot's ChooseBtn
 * click in Start and removes it in OnDestroy. OnChoose starts the wait indicator and sends one
 * message chosen by type. The replies reach AllCortegeList.OnChangeResult, which stops the
 * indicator.
 */
using UnityEngine;
using System.Collections.Generic;

public class CortegeControl : MonoBehaviour {

	public long cortege_id;
	public int order;
	public AllCortegeList.OpenType type;

	/// <summary>
	/// Both parameters default to null so the method can also be called directly.
	/// </summary>
	public void OnChoose(dfControl control = null, dfMouseEventArgs mouseEvent = null) 
	{
		WaitUIHandle.Start(20, "wait_server_tip_default");
		switch(type)
		{
		case AllCortegeList.OpenType.ChangeCortege:
			// During tutorial states 3 and 16, picking sends a tutorial state completion with the
			// cortege ID instead of the normal equip message.
			if (Tutorial.GetInstance().GetStateIndex() == 3 || Tutorial.GetInstance().GetStateIndex() == 16) {
				Tutorial.GetInstance().SendStateComplete (28, cortege_id, string.Empty);
			} else {
				Dictionary<string, object> changeCortegeMsg = new Dictionary<string, object> ();
				changeCortegeMsg.Add ("order", order);
				changeCortegeMsg.Add ("cortege_id", cortege_id);
				Network.SendCommonMsg ((eMsgEventID)eMsgOperateCode.eMOC_equip_cortege, changeCortegeMsg);
			}
			break;
			
		case AllCortegeList.OpenType.ChangeCheerCortege:
			Dictionary<string, object> changeCheerCortegeMsg = new Dictionary<string, object> ();
			changeCheerCortegeMsg.Add("cheer_order", order);
			changeCheerCortegeMsg.Add("cortege_id", cortege_id);
			Network.SendCommonMsg((eMsgEventID)eMsgOperateCode.eMOC_cheer_cortege, changeCheerCortegeMsg);
			break;
			
			
			
		case AllCortegeList.OpenType.ChangeCityGuard:
			Dictionary<string, object> changeCityGuardMsg = new Dictionary<string, object>();
			// The same order field is sent under a different key in each mode: order, cheer_order
			// or city_id.
			changeCityGuardMsg.Add("city_id", order);
			changeCityGuardMsg.Add("cortege_id", cortege_id);
			Network.SendCommonMsg((eMsgEventID)eMsgOperateCode.eMOC_updateCity, changeCityGuardMsg);
			break;
		}
	}
	
	void OnDestroy()
	{
		transform.Find("ChooseBtn").GetComponent<dfControl>().Click -= OnChoose;
	}


	// Use this for initialization
	void Awake ()
	{

	}
	
	void Start () 
	{
		transform.Find("ChooseBtn").GetComponent<dfControl>().Click += OnChoose;
	}
}
