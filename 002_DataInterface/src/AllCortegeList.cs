/*
 * A popup that lists the player's cortege entries that can be picked for one slot. The slot is an
 * equip slot, a cheer slot or a city guard post, depending on OpenType. Create instantiates the
 * prefab and attaches this script; Start then wires the close button, registers the four server
 * replies and calls InitCortegeList. InitCortegeList filters GameData.cortegeListOrder into an all
 * list and near, mid and far lists, and fills four scroll panels a page at a time. Each slot
 * carries a CortegeControl that sends the choice. A reply with response_type 0 destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class AllCortegeList : MonoBehaviour {

	/// <summary>
	/// Page size for lazy loading: each scroll panel gets this many slots at start and again on
	/// each scroll end. Being static, it is shared by every instance.
	/// </summary>
	public static int ShowCortegeCount = 5;
	private dfControl CloseBtn;
	private List<CortegeProperty> AllList;
	private List<CortegeProperty> NearCortegeList;
	private List<CortegeProperty> MidCortegeList;
	private List<CortegeProperty> FarCortegeList;
	/// <summary>
	/// Meaning follows type: a city key into ZhuLuViewHandler.CityConfig for ChangeCityGuard, a key
	/// into GameData.CheerCortegeList for ChangeCheerCortege, and in every mode the value
	/// CortegeControl sends to the server.
	/// </summary>
	public int order;
	public OpenType type;
	public Callback cb;

	public enum OpenType
	{
		ChangeCortege = 1,
		ChangeCheerCortege = 2,
		ChangeCityGuard = 3,
	}

	/// <summary>
	/// Holds the most recently built slot and its cortege ID, which Start hands to the tutorial.
	/// Panels are filled in the order all, near, mid, far, so this ends up as the last slot of the
	/// last non-empty panel.
	/// </summary>
	private dfControl TutorialControl = null;
	private long TutorialCortegeID = 0;

	public static void Create(GameObject root, int _order, OpenType type, Callback cb = null)
	{
		// Fields are set after AddComponent returns; this works because Unity runs Start later, so
		// InitCortegeList already sees order, type and cb.
		GameObject obj = (GameObject)GameObject.Instantiate(ResourceManager.Instance.LoadResource("UIPanel/LineupView/AllCortegeList"));
		obj.transform.parent = root.transform;
		
		AllCortegeList script = obj.AddComponent<AllCortegeList>();
		script.order = _order;
		script.type = type;
		script.cb = cb;
	}

	private void InitCortegeList()
	{
		// 全部
		AllList = new List<CortegeProperty>();

		// 不同范围段
		NearCortegeList = new List<CortegeProperty>();
		MidCortegeList = new List<CortegeProperty>();
		FarCortegeList = new List<CortegeProperty>();

		Dictionary<int, bool> RepeatedCortegeList = GetRepeatedCortegeList();
		List<CortegeProperty> AdvancedCortegeList = GetAdvancedCortegeList();

		// Recommended entries go in first so they lead the all list and their range tab. They skip
		// IsAvailableCortege, so a recommended entry that is already in use still appears, and
		// AddOneCortegeSlot hides its choose button.
		foreach(CortegeProperty CortegeInfo in AdvancedCortegeList)
		{
			AddOneCortege(CortegeInfo);
		}

		// 遍历可携带的锦囊列表
		foreach(CortegeProperty CortegeInfo in GameData.cortegeListOrder)
		{
			if(!IsAvailableCortege(CortegeInfo, RepeatedCortegeList))
			{
				continue;
			}
			// Prevents a recommended entry from being listed a second time.
			if(AdvancedCortegeList.Contains(CortegeInfo))
			{
				continue;
			}
			AddOneCortege(CortegeInfo);
		}

		// The entry currently in this cheer slot was filtered out above because its CheerOrder is
		// set. It is put back at the head of the all list only, and AddOneCortegeSlot hides its
		// choose button.
		if(type == OpenType.ChangeCheerCortege)
		{
			if(GameData.CheerCortegeList.ContainsKey(order))
			{
				List<CortegeProperty> tmpList = new List<CortegeProperty>();
				tmpList.Add(GameData.CheerCortegeList[order]);
				tmpList.AddRange(AllList);
				AllList = tmpList;
			}
		}

		// These child names must match the cases in ScrollEndHandler, which picks the list to
		// extend by the panel's name.
		dfScrollPanel AllScrollPanel = transform.Find("MainPanel/TabContainer/all").GetComponent<dfScrollPanel>();
		dfScrollPanel NearScrollPanel = transform.Find("MainPanel/TabContainer/near").GetComponent<dfScrollPanel>();
		dfScrollPanel MidScrollPanel = transform.Find("MainPanel/TabContainer/mid").GetComponent<dfScrollPanel>();
		dfScrollPanel FarScrollPanel = transform.Find("MainPanel/TabContainer/far").GetComponent<dfScrollPanel>();
		AllScrollPanel.RegisterScrollEndHandler(ScrollEndHandler);
		NearScrollPanel.RegisterScrollEndHandler(ScrollEndHandler);
		MidScrollPanel.RegisterScrollEndHandler(ScrollEndHandler);
		FarScrollPanel.RegisterScrollEndHandler(ScrollEndHandler);
		AddSeveralCortegeSlot(AllScrollPanel, AllList, 0);
		AddSeveralCortegeSlot(NearScrollPanel, NearCortegeList, 0);
		AddSeveralCortegeSlot(MidScrollPanel, MidCortegeList, 0);
		AddSeveralCortegeSlot(FarScrollPanel, FarCortegeList, 0);
	}

	private void AddOneCortege(CortegeProperty CortegeInfo)
	{
		// 放进一般列表
		AllList.Add(CortegeInfo);
		// Every entry goes into AllList. Only the near, mid and far scopes also reach a range tab,
		// so RANGE_COMMON or any other value shows only under all.
		switch((eAttackRange)CortegeInfo.ScopeType)
		{
		// 携带无限制
		case eAttackRange.RANGE_COMMON:
			break;

		case eAttackRange.RANGE_NEAR:
			NearCortegeList.Add(CortegeInfo);
			break;

		case eAttackRange.RANGE_MID:
			MidCortegeList.Add(CortegeInfo);
			break;

		case eAttackRange.RANGE_FAR:
			FarCortegeList.Add(CortegeInfo);
			break;
		}
	}

	private List<CortegeProperty> GetAdvancedCortegeList()
	{
		// 推荐锦囊
		List<CortegeProperty> AdvancedList = new List<CortegeProperty>();

		// Only city guard mode has a recommendation; the other modes return an empty list. The
		// city config must hold an entry for order, and every entry whose typeID equals its
		// recommended_taishou value is collected, in cortegeListOrder order.
		if (type == OpenType.ChangeCityGuard) 
		{
			JObject cityInfo = ZhuLuViewHandler.CityConfig[order.ToString ()] as JObject;
			int recommendTypeID = (int)cityInfo ["recommended_taishou"];
			foreach (CortegeProperty CortegeInfo in GameData.cortegeListOrder) {
				if (CortegeInfo.typeID == recommendTypeID) {
					AdvancedList.Add (CortegeInfo);
				}
			}
		}
		return AdvancedList;
	}

	/// <summary>
	/// Rejects an entry if its type is already taken, or if it is equipped or guarding a city. A
	/// cheering entry is rejected too unless the mode is ChangeCortege. For example, an entry with
	/// CheerOrder 2 is offered for an equip slot but not for a cheer slot.
	/// </summary>
	private bool IsAvailableCortege(CortegeProperty CortegeInfo, Dictionary<int, bool> RepeatedCortegeList)
	{
		// 同类锦囊已存在，不添加
		if(RepeatedCortegeList.ContainsKey(CortegeInfo.typeID))
		{
			return false;
		}
		
		// 正在佩戴
		if(CortegeInfo.EquipOrder > 0 || CortegeInfo.TaishouOrder > 0)
		{
			return false;
		}
		
		// 正在追随
		if(type != OpenType.ChangeCortege && CortegeInfo.CheerOrder > 0)
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// The dictionary is used as a set of typeIDs. In ChangeCortege, one equipped copy of a type
	/// hides every other copy of that type.
	/// </summary>
	private Dictionary<int, bool> GetRepeatedCortegeList()
	{
		// 已参加锦囊里存在的锦囊
		Dictionary<int, bool> RepeatedCortegeList = new Dictionary<int, bool>();
		switch(type)
		{
		// 锦囊编组，剔除所有已经编组的锦囊
		case OpenType.ChangeCortege:
			foreach(CortegeProperty CortegeInfo in GameData.EquipCortegeList.Values)
			{
				RepeatedCortegeList[CortegeInfo.typeID] = true;
			}
			break;

		// 追随锦囊，剔除所有对方已经编组、追随的锦囊
		case OpenType.ChangeCheerCortege:
			foreach(CortegeProperty CortegeInfo in GameData.EquipCortegeList.Values)
			{
				RepeatedCortegeList[CortegeInfo.typeID] = true;
			}
			foreach(CortegeProperty CortegeInfo in GameData.CheerCortegeList.Values)
			{
				RepeatedCortegeList[CortegeInfo.typeID] = true;
			}
			break;

		// 城池锦囊，则不处理
		case OpenType.ChangeCityGuard:
			break;
		}
		return RepeatedCortegeList;
	}

	private void AddOneCortegeSlot(dfScrollPanel root, CortegeProperty CortegeInfo)
	{
		dfControl PanelContainer = root.AddPrefab("UIPanel/LineupView/CortegeSlot");
		// The slot's display is set up before CortegeControl is attached. The flag passed to
		// InitOneHero is true only in city guard mode.
		HeroInfoSlot SlotScript = PanelContainer.AddComponent<HeroInfoSlot>();
		SlotScript.HeroInfo = CortegeInfo;
		SlotScript.MainPanel = PanelContainer;
		SlotScript.FindControls();
		SlotScript.InitOneHero (type == OpenType.ChangeCityGuard);

		CortegeControl ctlScript = PanelContainer.AddComponent<CortegeControl>() as CortegeControl;
		ctlScript.order = order;
		ctlScript.cortege_id = CortegeInfo.ID;
		ctlScript.type = type;

		switch(type)
		{
		case OpenType.ChangeCortege:
			break;
			
		case OpenType.ChangeCheerCortege:
			if(GameData.CheerCortegeList.ContainsKey(order) && CortegeInfo.ID == GameData.CheerCortegeList[order].ID)
			{
				PanelContainer.Find("ChooseBtn").IsVisible = false;
			}
			break;

		case OpenType.ChangeCityGuard:
			if(type == OpenType.ChangeCityGuard)
			{
				// Recommended entries reach this point even when in use, so their choose button is
				// hidden here.
				if(CortegeInfo.EquipOrder > 0 || CortegeInfo.CheerOrder > 0 || CortegeInfo.TaishouOrder > 0)
				{
					PanelContainer.Find("ChooseBtn").IsVisible = false;
				}
			}

			// Recomputes the recommended type for each slot to show the recommendation marker. The
			// comparison here uses Config.typeID.
			JObject cityInfo = ZhuLuViewHandler.CityConfig[order.ToString()] as JObject;
			int recommendTypeID = (int)cityInfo["recommended_taishou"];
			if(CortegeInfo.Config.typeID == recommendTypeID)
			{
				PanelContainer.Find("tuijiantaishou").IsVisible = true;
			}
			break;

		}

		// Overwritten by every slot built, including slots added later on scroll.
		TutorialControl = PanelContainer;
		TutorialCortegeID = CortegeInfo.ID;
	}

	private void AddSeveralCortegeSlot(dfScrollPanel ctl, List<CortegeProperty> CortegeList, int StartIndex)
	{
		// Adds at most ShowCortegeCount slots from StartIndex. With StartIndex 5 and 12 entries it
		// adds indexes 5 to 9; with 7 entries it adds only 5 and 6.
		for(int i = StartIndex;i < StartIndex + ShowCortegeCount;i++)
		{
			if(i >= CortegeList.Count)
			{
				break;
			}
			AddOneCortegeSlot(ctl, CortegeList[i]);
		}
	}

	private void ScrollEndHandler(dfControl ctl)
	{
		List<CortegeProperty> CortegeList = null;
		switch(ctl.name)
		{
		case "all":
			CortegeList = AllList;
			break;
		case "near":
			CortegeList = NearCortegeList;
			break;
		case "mid":
			CortegeList = MidCortegeList;
			break;
		case "far":
			CortegeList = FarCortegeList;
			break;
		}
		// The panel's current item count is the next index to load, which holds only while the
		// panel contains nothing but slots added by this class.
		AddSeveralCortegeSlot(ctl as dfScrollPanel, CortegeList, ((dfScrollPanel)ctl).GetItemCount());
	}

	void OnDestroy()
	{
		// The four server replies are registered in Start and unregistered here so a destroyed
		// list gets no callbacks.
		CloseBtn.Click -= OnClickCloseBtn;
		
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRT_changeCortege, OnChangeResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRT_changeTaishouCortege, OnChangeResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMRT_changeCityGuard, OnChangeResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.MsgChangeCheerOrderReq, OnChangeResult);
	}

	private void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if(cb != null)
			cb();
		
		GameObject.Destroy(gameObject);
	}

	public void OnChangeResult(Dictionary<string, object> msg)
	{
		// The wait indicator started by CortegeControl.OnChoose is stopped on every reply. A
		// non-zero response_type leaves the panel open, so the player can pick again. Success
		// closes the panel without calling cb, which only the close button calls.
		WaitUIHandle.Stop(false);
		if(MsgValueExtensions.ToInt(msg["response_type"]) != 0)
		{
			return;
		}
		
		GameObject.Destroy(gameObject);
	}
	
	// Use this for initialization
	void Start () 
	{
		gameObject.transform.localPosition = Vector3.zero;
		dfPanel panel = gameObject.transform.GetComponent<dfPanel>();
		// Z order 11 keeps the popup in front of the lineup view below it.
		panel.ZOrder = 11;
		
		transform.Find("MainPanel/Tabstrip/Tab 1").GetComponent<dfButton>().State = dfButton.ButtonState.Focus;
		transform.Find("MainPanel/Tabstrip").GetComponent<dfTabstrip>().SelectedIndex = 0;
		
		CloseBtn = gameObject.transform.Find("MainPanel/close").GetComponent<dfControl>();
		CloseBtn.Click += OnClickCloseBtn;
		
		// Handlers are registered before the list is built, so a reply to any slot's request
		// reaches OnChangeResult.
		MsgHandler.RegistRequestFun(eMsgRequestType.eMRT_changeCortege, OnChangeResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMRT_changeTaishouCortege, OnChangeResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMRT_changeCityGuard, OnChangeResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.MsgChangeCheerOrderReq, OnChangeResult);
		
		InitCortegeList();
		// With no slot built there is nothing for the tutorial to point at.
		if (TutorialControl == null)
			return;
		
		// The tutorial callback reports activity 4 and then clicks the stored slot's choose button
		// from code, which runs CortegeControl.OnChoose once that component's Start has subscribed
		// it.
		Tutorial.GetInstance().ProcessExtra(6, 5, 
		                                    new Tutorial.CallbackFunc[]{(int _attr) => {Tutorial.GetInstance().SendActivityComplete(4);TutorialControl.gameObject.transform.Find("ChooseBtn").GetComponent<dfControl>().DoClick();}},
		                                    null, new dfControl[]{TutorialControl.gameObject.transform.Find("ChooseBtn").GetComponent<dfControl>()});


		// States 16 and 3 are the same states in which CortegeControl.OnChoose sends a tutorial
		// completion instead of the equip message.
		if (Tutorial.GetInstance().GetStateIndex() == 16 || Tutorial.GetInstance().GetStateIndex() == 3) {
			Tutorial.GetInstance().ProcessTutorial(7, null, new long[] { TutorialCortegeID }, new dfControl[] { TutorialControl.gameObject.transform.Find("ChooseBtn").GetComponent<dfControl>() });
		}
	}
}
