/*
 * Attached to each equip slot by AllEquipList. A ChooseBtn click starts the wait indicator and
 * sends an exchange request naming the item, its current order and the target order;
 * AllEquipList.OnChangeResult handles the reply.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipControl : MonoBehaviour {

	public long ItemID;
	public int SrcOrder;
	public int DesOrder;

	private void OnChoose(dfControl control, dfMouseEventArgs mouseEvent) 
	{
		WaitUIHandle.Start (20, "wait_server_tip_default");
		Dictionary<string, object> changeEquipMsg = new Dictionary<string, object>();
		changeEquipMsg.Add("src_id", ItemID);
		changeEquipMsg.Add("src_order", SrcOrder);
		changeEquipMsg.Add("des_order", DesOrder);
		Network.SendCommonMsg((eMsgEventID)eMsgOperateCode.eMOC_exchange_equip, changeEquipMsg);
	}
	
	void OnDestroy()
	{
		transform.Find("ChooseBtn").GetComponent<dfControl>().Click -= OnChoose;
	}
	
	void Start () 
	{
		transform.Find("ChooseBtn").GetComponent<dfControl>().Click += OnChoose;
	}
}
