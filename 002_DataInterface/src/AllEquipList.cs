/*
 * A popup that lists the player's items of one subtype as candidates for the slot DesOrder. Start
 * wires the close button, registers the eMRT_equip_item reply and builds the list. InitEquipList
 * runs two passes over GameData.itemListOrder: first it takes items tied through fate config to
 * equipCortegeTypeID, then all remaining items. The count from the first pass marks which slots
 * are shown as involved. A successful reply destroys the panel and the two static controls.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllEquipList : MonoBehaviour {

	public static int ShowEquipCount = 5;
	public ItemSubType EquipType;
	public int DesOrder;
	private dfControl CloseBtn;
	private List<ItemProperty> EquipList;
	private dfScrollPanel EquipScrollPanel;
	/// <summary>
	/// Static, so shared by every instance; a successful reply destroys and clears them.
	/// </summary>
	public static dfControl tempControl = null;
	public static dfControl tempBack = null;
	public Callback cb = null;

	/// <summary>
	/// Zero means no related cortege: InvolvedYuanfen then returns false for every item, so all
	/// items come from the second pass.
	/// </summary>
	private int equipCortegeTypeID = 0;
	private int involvedCount = 0;


	/// <summary>
	/// Returns false to hide the listed typeIDs when the subtype value is 6 or 7. Every item of any
	/// other subtype passes.
	/// </summary>
	private bool filterEuqip(int orderID , int typeID)
	{
		if (orderID == 6) {
			if (typeID == 3063006 || typeID == 3062011 || typeID == 3061016)
				return false;
		}

		if (orderID == 7) {
			if (typeID == 3073009 || typeID == 3072009 || typeID == 3071013)
				return false;
		}

		return true;
	}

	public static void Create(GameObject root, int DesOrder, ItemSubType type, int equipCortegeType = 0, Callback cb = null)
	{
		GameObject obj = (GameObject)GameObject.Instantiate(ResourceManager.Instance.LoadResource("UIPanel/LineupView/AllEquipList"));
		obj.transform.parent = root.transform;
		
		AllEquipList script = obj.AddComponent<AllEquipList>();
		script.EquipType = type;
		script.DesOrder = DesOrder;
		script.cb = cb;
		script.equipCortegeTypeID = equipCortegeType;
	}
	
	private void InitEquipList()
	{
		// 全部
		EquipList = new List<ItemProperty>();

		EquipScrollPanel = transform.Find("MainPanel/EquipList").GetComponent<dfScrollPanel>();
		EquipScrollPanel.RegisterScrollEndHandler(ScrollEndHandler);

		// First pass: keeps only items tied to the cortege and counts them. For example, items A
		// (tied), B and C (tied) give the list A, C, B with involvedCount 2.
		foreach(ItemProperty EquipInfo in GameData.itemListOrder)
		{
			// 当前部位
			if((int)EquipInfo.Config.subType != (int)EquipType)
			{
				continue;
			}

			if (!filterEuqip ((int)EquipType, EquipInfo.typeID))
				continue;

			// 属于正在替换的部位
			if(EquipInfo.EquipOrder == DesOrder)
			{
				continue;
			}

			// 和锦囊有关系的道具 排前面
			if (InvolvedYuanfen (EquipInfo.typeID)) {
				EquipList.Add (EquipInfo);
				involvedCount++;
			}
		}

		// Second pass applies the same filters and skips tied items, so no item is listed twice.
		foreach(ItemProperty EquipInfo in GameData.itemListOrder)
		{
			// 当前部位
			if((int)EquipInfo.Config.subType != (int)EquipType)
			{
				continue;
			}

			if (!filterEuqip ((int)EquipType, EquipInfo.typeID))
				continue;

			// 属于正在替换的部位
			if(EquipInfo.EquipOrder == DesOrder)
			{
				continue;
			}
		
			// 和锦囊有关系的道具 已经排过前面了 不需要再排下面了
			if (InvolvedYuanfen (EquipInfo.typeID)) 
			{
				continue;
			}

			EquipList.Add (EquipInfo);
		}
		
		
		AddSeveralEquipSlot (0);
	}

	private bool InvolvedYuanfen(int equipTypeID)
	{
		bool bingo = false;
		if (equipCortegeTypeID == 0) {
			return bingo;
		}
		// When the type is non-zero, AllFateConfig must hold an entry for it. Only fate entries
		// whose object type is equip are searched, and the loop stops at the first match.
		List<FateInfo> fateList = FateInfo.AllFateConfig [equipCortegeTypeID];
		for(int i = 0; i < fateList.Count; i++)
		{
			if(fateList[i].ObjectType != (int)eFateObjectType.FATE_OBJECT_EQUIP)
			{
				continue;
			}
			
			for(int j = 0; j < fateList[i].ObjectList.Count; j++)
			{
				if(fateList[i].ObjectList[j] == equipTypeID)
				{
					bingo = true;
					break;
				}
			}
			
			if(bingo)
			{
				break;
			}
		}
	
		return bingo;
	}

	private void AddSeveralEquipSlot(int StartIndex)
	{
		for(int i = StartIndex;i < StartIndex + ShowEquipCount;i++)
		{
			if(i >= EquipList.Count)
			{
				break;
			}
			AddOneEquipSlot(EquipList[i], i);
		}
	}
	
	private void AddOneEquipSlot(ItemProperty EquipInfo,int index)
	{		
		dfControl ItemContainer = EquipScrollPanel.AddPrefab("UIPanel/LineupView/EquipSlot");
		EquipInfoSlot ctl = ItemContainer.AddComponent <EquipInfoSlot>() as EquipInfoSlot;
		ctl.MainPanel = ItemContainer;
		ctl.ItemInfo = EquipInfo;
		ctl.FindControls ();
		bool involved = false;
		// Slots are built in list order, and the tied items fill the first involvedCount indexes,
		// so this index test marks exactly them.
		if (index < involvedCount) {
			involved = true;
		}
		ctl.ShowInfo (true, involved);
		       
		EquipControl equipctl = ItemContainer.AddComponent<EquipControl>() as EquipControl;
		equipctl.DesOrder = DesOrder;
		// The item's current equip order is sent with the target order, so the server can move it
		// from one slot to the other.
		equipctl.SrcOrder = EquipInfo.EquipOrder;
		equipctl.ItemID = EquipInfo.ID;
	}
	


	private void ScrollEndHandler(dfControl ctl)
	{
		// The item count of the single scroll panel is the next index to load.
		AddSeveralEquipSlot(((dfScrollPanel)ctl).GetItemCount());
	}

	public void OnChangeResult(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop (false);
		if(MsgValueExtensions.ToInt(msg["response_type"]) != 0)
		{
			return;
		}
		GameObject.Destroy(gameObject);
		if (tempControl != null) 
		{
			GameObject.Destroy(tempControl.gameObject);
			tempControl = null;
		}
		if (tempBack != null) 
		{
			GameObject.Destroy(tempBack.gameObject);
			tempBack = null;
		}
	}


	private void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if(cb != null)
		cb();
		
		GameObject.Destroy(gameObject);
	}

	void OnDestroy()
	{
		CloseBtn.Click -= OnClickCloseBtn;
		
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRT_equip_item, OnChangeResult);
	}

	// Use this for initialization
	void Start () 
	{
		gameObject.transform.localPosition = Vector3.zero;

		dfPanel panel = gameObject.transform.GetComponent<dfPanel>();
		panel.ZOrder = 11;
		
		CloseBtn = gameObject.transform.Find("MainPanel/close").GetComponent<dfControl>();
		CloseBtn.Click += OnClickCloseBtn;
		
		MsgHandler.RegistRequestFun(eMsgRequestType.eMRT_equip_item, OnChangeResult);

		InitEquipList();

		// In tutorial state 720 the guide points at the choose button of the first equip slot
		// found by path.
		if (Tutorial.GetInstance ().GetStateIndex () == 720) {
			Tutorial.GetInstance ().ProcessTutorial (79,null,null,new dfControl[]{transform.Find ("MainPanel/EquipList/EquipSlot(Clone)/ChooseBtn").GetComponent<dfControl>()});
		}

	}
}
