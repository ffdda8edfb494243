/*
 * Drives the equipment refine window: the player picks a refine tier with one of three checkboxes,
 * sends a single or five-count refine request, then saves or discards the server's rolled
 * attribute changes. Create instantiates the panel and sets ItemID. Start then binds controls by
 * path, fills the attribute and item-count labels, and registers click and server-reply handlers,
 * which OnDestroy removes again. Each refine or save request opens a wait overlay that the
 * matching reply handler stops. A successful refine swaps ChoosePanel for ResultPanel and previews
 * per-attribute deltas, and a successful save redraws the attributes and swaps back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class EquipRefineUIHandler : MonoBehaviour {

	public long ItemID;
	/// <summary>
	/// Refine tier sent as the request's "type". It holds the Tag string of the last checkbox that
	/// became checked, and Start sets it to "0".
	/// </summary>
	private string RefineType;

	/// <summary>
	/// Three attribute ids refined for each equipment subtype. A list's position picks the
	/// attr0..attr2 label nodes, so each list has to fit the nodes the prefab provides. A subtype
	/// missing here makes the dictionary indexer throw KeyNotFoundException in ShowRefineResult and
	/// RefreshAttrPanel.
	/// </summary>
	private static Dictionary<ItemSubType,List<int>> EquipAttrMap = new Dictionary<ItemSubType,List<int>> {
		{ItemSubType.Weapon,new List<int>{(int)MapParamType.MPT_PhyAttack,(int)MapParamType.MPT_MagicAttack,(int)MapParamType.MPT_BlockEffect}}, //武器
		{ItemSubType.Helmet,new List<int>{(int)MapParamType.MPT_MagicAttack,(int)MapParamType.MPT_SkillDamageDec,(int)MapParamType.MPT_AuraEffect}}, //头盔
		{ItemSubType.Clothes,new List<int>{(int)MapParamType.MPT_MagicAttack,(int)MapParamType.MPT_SkillDamageInc,(int)MapParamType.MPT_AuraEffect}}, //衣服
		{ItemSubType.Belt,new List<int>{(int)MapParamType.MPT_MagicAttack,(int)MapParamType.MPT_NormalAttackDec,(int)MapParamType.MPT_BlockEffect}},//腰带
		{ItemSubType.Boots,new List<int>{(int)MapParamType.MPT_MagicAttack,(int)MapParamType.MPT_HPRestore,(int)MapParamType.MPT_AuraEffect}}//鞋子
	};

	/// <summary>
	/// These control fields are public, but Start overwrites every one of them by looking it up by
	/// path under this object.
	/// </summary>
	public dfButton MultipleRefineBtn;
	public dfButton SingleRefineBtn;
	public dfButton SaveRefineResultBtn;
	public dfButton CancelRefineResultBtn;
	public dfButton RecycleBtn;
	public dfButton ReOperateBtn;
	public dfControl ChoosePanel;
	public dfControl ResultPanel;
	public dfControl EffectPanel;

	public dfLabel ItemCount1;
	public dfLabel ItemCount2;


	public dfCheckbox NormalRefineCheckbox;
	public dfCheckbox AdvanceRefineCheckbox;
	public dfCheckbox SuperRefineCheckbox;


	/// <summary>
	/// Refine count sent by both the accumulated refine button and the continue button.
	/// </summary>
	private readonly int MultipleRefineCount = 5;
	
	public static EquipRefineUIHandler Create(GameObject root,ItemProperty IP)
	{
		GameObject GoRefineWindow = (GameObject)Instantiate(ResourceManager.Instance.LoadResource("UIPanel/EquipUI/EquipRefinePanel"));
		GoRefineWindow.transform.parent = root.transform;
		
		// Unity runs Start later, before the first frame update, so ItemID is already set when
		// Start reads GameData.itemList[ItemID].
		EquipRefineUIHandler RefineWnd = GoRefineWindow.AddComponent<EquipRefineUIHandler>();
		RefineWnd.ItemID = IP.ID;
		return RefineWnd;
	}

	//单次精炼
	public void OnClickSingleRefineBtn(dfControl control,dfMouseEventArgs mouseEvent)
	{
		WaitUIHandle.Start(20,"wait_server_tip_default");
		
		// Same message as the accumulated refine except that count is 1. The reply arrives through
		// OnRefineResult, which RegisterAllEvent hooks up.
		Dictionary<string,object> vMessageTable = new Dictionary<string, object> ()
		{
			{ "equip_id", ItemID},
			{ "equip_order", GameData.itemList[ItemID].EquipOrder},
			{ "type", RefineType},
			{ "count", 1},
		};
		Network.SendCommonMsg (eMsgEventID.eMsgEventID_ItemRefine, vMessageTable);
	}
	
	//累计精炼
	public void OnClickMultipleRefineBtn(dfControl control,dfMouseEventArgs mouseEvent)
	{
		WaitUIHandle.Start(20,"wait_server_tip_default");
		
		Dictionary<string,object> vMessageTable = new Dictionary<string, object> ()
		{
			{ "equip_id", ItemID},
			{ "equip_order", GameData.itemList[ItemID].EquipOrder},
			{ "type", RefineType},
			{ "count", MultipleRefineCount},
		};
		Network.SendCommonMsg (eMsgEventID.eMsgEventID_ItemRefine, vMessageTable);
	}

	//点击保存结果按钮
	public void OnClickSaveRefineResultBtn(dfControl control,dfMouseEventArgs mouseEvent)
	{
		// Only the item identity is sent. The reply is handled by OnSaveRefineResult, which also
		// stops this wait overlay.
		WaitUIHandle.Start(20,"wait_server_tip_default");

		Dictionary<string, object> vMessageTable = new Dictionary<string, object>()
		{
			{ "equip_id", ItemID},
			{ "equip_order", GameData.itemList[ItemID].EquipOrder},
		};
		Network.SendCommonMsg(eMsgEventID.eMsgEventID_ItemRefineSave, vMessageTable);
	}

	//点击继续精炼按钮
	public void OnClickReOperateBtn(dfControl control,dfMouseEventArgs mouseEvent)
	{
		WaitUIHandle.Start(20,"wait_server_tip_default");
		
		Dictionary<string,object> vMessageTable = new Dictionary<string, object> ()
		{
			{ "equip_id", ItemID},
			{ "equip_order", GameData.itemList[ItemID].EquipOrder},
			{ "type", RefineType},
			{ "count", MultipleRefineCount},
		};
		// Continue refining repeats the accumulated request with the current RefineType, so the
		// reply again lands in OnRefineResult and rebuilds the result view.
		Network.SendCommonMsg (eMsgEventID.eMsgEventID_ItemRefine, vMessageTable);
	}

	//点击取消精炼结果
	public void OnClickCancelRefineResultBtn(dfControl control,dfMouseEventArgs mouseEvent)
	{
		// Discarding only swaps the panels locally. No message is sent, so the item data and the
		// attribute labels stay as they were.
		ChoosePanel.IsVisible = true;
		ResultPanel.IsVisible = false;
	}

	/// <summary>
	/// Removes each subscription added in RegisterAllEvent, so MsgHandler no longer calls into this
	/// destroyed component.
	/// </summary>
	private void OnDestroy()
	{
		SingleRefineBtn.Click -= OnClickSingleRefineBtn;
		MultipleRefineBtn.Click -= OnClickMultipleRefineBtn;
		SaveRefineResultBtn.Click -= OnClickSaveRefineResultBtn;
		CancelRefineResultBtn.Click -= OnClickCancelRefineResultBtn;
		RecycleBtn.Click -= OnClickRecycleBtn;
		ReOperateBtn.Click -= OnClickReOperateBtn;
		NormalRefineCheckbox.CheckChanged -= OnCheckedChange;
		AdvanceRefineCheckbox.CheckChanged -= OnCheckedChange;
		SuperRefineCheckbox.CheckChanged -= OnCheckedChange;

		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgEventID_ItemRefine, OnRefineResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgEventID_ItemRefineSave, OnSaveRefineResult);
		MsgHandler.UnRegistRequestFun(eMsgRequestType.eMsgEventID_ItemUpgrade, OnUpgradeResult);
	}

	//精炼结果消息
	public void OnRefineResult(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		// A response_type of 0 is success. Any other value leaves both panels unchanged, with only
		// the wait overlay stopped.
		int ret = msg["response_type"].ToInt();
		if(ret == 0)
		{
			ChoosePanel.IsVisible = false;
			ResultPanel.IsVisible = true;

			//杀掉原来的论盘特效
			GameObject oldEffect = gameObject.FindGo("effect/UI_ChanceTex(Clone)");
			// The effect is found by the "(Clone)" name Unity gives an instantiated copy. This
			// removes a wheel still playing from an earlier refine before a new one is parented to
			// EffectPanel.
			if (oldEffect)
			{
				oldEffect.Destroy();
			}
			//播放论盘旋转特效
			GameObject goEffect = (GameObject)Instantiate(ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_ChanceTex"));
			goEffect.transform.parent = EffectPanel.transform;
			goEffect.transform.localPosition = new Vector3(0f, 0f, 0f);
			goEffect.AddComponent<SelfDestroy>();

			RefreshItemCount();
			ShowRefineResult(msg["intensify_result"] as Dictionary<string,object>);

			//完成精炼升级任务
			QuestUIHandle.PopComplete();
		}
	}

	//点击保存结果返回消息
	public void OnSaveRefineResult(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop();
		int ret = msg["response_type"].ToInt();
		if (ret == 0)
		{
			// Redraws both attribute panels from GameData after a successful save, then returns to
			// the choose view.
			RefreshAttrPanel();
			ChoosePanel.IsVisible = true;
			ResultPanel.IsVisible = false;
		}
	}

	//升级返回消息
	public void OnUpgradeResult(Dictionary<string, object> msg)
	{
		// Upgrade replies can change Level, which feeds GetPropertyMaxValue, so the caps are
		// redrawn here. This handler does not touch the wait overlay.
		int ret = msg["response_type"].ToInt();
		if (ret == 0)
		{
			RefreshAttrPanel();
		}
	}

	public void OnCheckedChange(dfControl control, bool IsChecked)
	{
		if (IsChecked)
		{
			// The Tag that Start sets ("0", "1" or "2") becomes the tier for later requests.
			// Unchecking leaves RefineType as it was and only switches the sprite.
			RefineType = control.Tag as string;
			(control.Find("Sprite 1") as dfSprite).SpriteName = "refinebtn";
		}
		else
		{
			(control.Find("Sprite 1") as dfSprite).SpriteName = "refinebtn2";
		}
	}

	//打开祭坛回收一个装备
	public void OnClickRecycleBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Opens the altar with false and leaves this refine window in place underneath.
		ResolveAltarUIHandle.Create(false);
	}

	#region 事件

	/// <summary>
	/// Called last in Start, after the checkboxes are set up, so setting IsChecked there does not
	/// route through OnCheckedChange. Each subscription here has a matching removal in OnDestroy.
	/// </summary>
	public void RegisterAllEvent()
	{
		SingleRefineBtn.Click += OnClickSingleRefineBtn;
		MultipleRefineBtn.Click += OnClickMultipleRefineBtn;
		SaveRefineResultBtn.Click += OnClickSaveRefineResultBtn;
		CancelRefineResultBtn.Click += OnClickCancelRefineResultBtn;
		RecycleBtn.Click += OnClickRecycleBtn;
		ReOperateBtn.Click += OnClickReOperateBtn;
		NormalRefineCheckbox.CheckChanged += OnCheckedChange;
		AdvanceRefineCheckbox.CheckChanged += OnCheckedChange;
		SuperRefineCheckbox.CheckChanged += OnCheckedChange;

		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgEventID_ItemRefine, OnRefineResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgEventID_ItemRefineSave, OnSaveRefineResult);
		MsgHandler.RegistRequestFun(eMsgRequestType.eMsgEventID_ItemUpgrade, OnUpgradeResult);
	}
	#endregion

	//精炼结果显示
	public void ShowRefineResult(Dictionary<string,object> RefineResult)
	{
		ItemProperty IP = GameData.itemList[ItemID];
		List<int> Attrs = EquipAttrMap[(ItemSubType)IP.Config.subType];
		// Each attribute id is looked up in RefineResult by its string form. A nonzero delta
		// previews the new total: current 50 with "-3" shows "(-3)" and 47 in red, and with "4"
		// shows "(+4)" and 54 in green. A missing or zero entry shows the current value in the
		// pale default colour and hides the delta label.
		for (int index = 0; index < Attrs.Count; ++index)
		{
			string attr_name = StrDict.GetPropertyName(5,Attrs[index]);
			gameObject.transform.Find(CommonUtil.Strcat("ResultPanel/RefineResult/attr{0}/name",index)).GetComponent<dfLabel>().Text = attr_name;
			dfLabel CurAttrValue = gameObject.transform.Find(CommonUtil.Strcat("ResultPanel/RefineResult/attr{0}/CurValue",index)).GetComponent<dfLabel>();
			dfLabel ModifyAttrValue = gameObject.transform.Find(CommonUtil.Strcat("ResultPanel/RefineResult/attr{0}/ModifyValue", index)).GetComponent<dfLabel>();
			// The base value comes from the stored item data, not from the result, so the total
			// shown is only current plus delta.
			int CurValue = IP.itemData[Attrs[index]].ToInt();
			if (RefineResult.ContainsKey(Attrs[index].ToString()))
			{
				if (RefineResult[Attrs[index].ToString()].ToInt() != 0)
				{
					int ModifyValue = RefineResult[Attrs[index].ToString()].ToInt();
					if (ModifyValue > 0)
					{
						ModifyAttrValue.Text = CommonUtil.Strcat("(+{0})", ModifyValue);
						ModifyAttrValue.Color = new Color32((byte)122, (byte)255, (byte)122, (byte)255);
						CurAttrValue.Text = (CurValue + ModifyValue).ToString();
						CurAttrValue.Color = new Color32((byte)122, (byte)255, (byte)122, (byte)255);
					}
					else
					{
						ModifyAttrValue.Text = CommonUtil.Strcat("({0})",ModifyValue);
						ModifyAttrValue.Color = new Color32((byte)255, (byte)58, (byte)58, (byte)255);
						CurAttrValue.Text = (CurValue + ModifyValue).ToString();
						CurAttrValue.Color = new Color32((byte)255, (byte)58, (byte)58, (byte)255);
					}
					ModifyAttrValue.IsVisible = true;
					// continue skips the reset below, which otherwise shows the unchanged value
					// and hides the delta label.
					continue;
				}
			}
			CurAttrValue.Text = CurValue.ToString();
			CurAttrValue.Color = new Color32((byte)255,(byte)252,(byte)202,(byte)255);
			ModifyAttrValue.IsVisible = false;
		}
	}

	//获取熔炉精炼属性的论盘上限
	public int GetPropertyMaxValue(int property)
	{
		//当前等级的属性上限
		int subType = GameData.itemList[ItemID].Config.subType;
		int rarity = GameData.itemList[ItemID].Config.rarity;
		int Level = GameData.itemList[ItemID].Level;
		// Both config arrays are indexed by subType - 1, then by rarity and property id as string
		// keys. The cap grows linearly with level: base 100 and plus 10 at level 3 give 100 + 10 *
		// 2 = 120, while at level 1 only the base counts. The int cast truncates the float sum
		// toward zero.
		JArray baseConfig = JSONConfigManager.GetArrayConfigData("equip_intensify_top_value_base");
		JArray plusConfig = JSONConfigManager.GetArrayConfigData("equip_intensify_top_value_plus");
		
		float baseValue = baseConfig[subType - 1][rarity.ToString()][property.ToString()].ToFloat();
		float plusValue = plusConfig[subType - 1][rarity.ToString()][property.ToString()].ToFloat() * (Level - 1);
		return (int)(baseValue + plusValue);
	}

	public void RefreshItemCount()
	{
		// The same count goes to one label on each panel, so whichever view is showing stays
		// current after a refine.
		string ItemCount = GameData.GetItemCountByType(1090002).ToString();
		ItemCount1.Text = ItemCount;
		ItemCount2.Text = ItemCount;
	}

	public void RefreshAttrPanel()
	{
		// Writes names, current values and level caps into the matching attr{index} nodes of both
		// panels' AttrPanel, so the two views agree whichever is visible.
		ItemProperty IP = GameData.itemList[ItemID];
		List<int> Attrs = EquipAttrMap[(ItemSubType)IP.Config.subType];
		for (int index = 0; index < Attrs.Count; ++index)
		{
			string attr_name = StrDict.GetPropertyName(5,Attrs[index]);
			gameObject.transform.Find(CommonUtil.Strcat("ChoosePanel/AttrPanel/attr{0}/name", index)).GetComponent<dfLabel>().Text = attr_name;
			gameObject.transform.Find(CommonUtil.Strcat("ResultPanel/AttrPanel/attr{0}/name", index)).GetComponent<dfLabel>().Text = attr_name;
			// The stored value is converted through its string form, so it has to print as plain
			// integer text for Int32.Parse.
			string attr_value = System.Int32.Parse(IP.itemData[Attrs[index]].ToString()).ToString();
			gameObject.transform.Find(CommonUtil.Strcat("ChoosePanel/AttrPanel/attr{0}/CurValue", index)).GetComponent<dfLabel>().Text = attr_value;
			gameObject.transform.Find(CommonUtil.Strcat("ResultPanel/AttrPanel/attr{0}/CurValue", index)).GetComponent<dfLabel>().Text = attr_value;
			// The cap is recomputed for every attribute from the item's current level and rarity
			// config.
			string maxValueText = CommonUtil.Strcat("({0}{1})", StrDict.GetStr("max_value_is"), GetPropertyMaxValue(Attrs[index]));
			gameObject.transform.Find(CommonUtil.Strcat("ChoosePanel/AttrPanel/attr{0}/MaxValue", index)).GetComponent<dfLabel>().Text = maxValueText;
			gameObject.transform.Find(CommonUtil.Strcat("ResultPanel/AttrPanel/attr{0}/MaxValue", index)).GetComponent<dfLabel>().Text = maxValueText;
		}
	}

	#region 初始化

	void Start () 
	{
		// Every control is found by path under the instantiated panel, replacing any inspector
		// value, so the prefab's node names must match these paths.
		ChoosePanel = transform.Find("ChoosePanel").GetComponent<dfPanel>();
		ChoosePanel.IsVisible = true;
		MultipleRefineBtn = transform.Find("ChoosePanel/MultipleRefineBtn").GetComponent<dfButton>();
		SingleRefineBtn = transform.Find("ChoosePanel/SingleRefineBtn").GetComponent<dfButton>();
		RecycleBtn = transform.Find("ChoosePanel/RecycleBtn").GetComponent<dfButton>();
		ItemCount1 = transform.Find("ChoosePanel/ItemCount").GetComponent<dfLabel>();

		ResultPanel = transform.Find("ResultPanel").GetComponent<dfPanel>();
		ResultPanel.IsVisible = false;
		SaveRefineResultBtn = transform.Find("ResultPanel/SaveRefineResultBtn").GetComponent<dfButton>();
		CancelRefineResultBtn = transform.Find("ResultPanel/CancelRefineResultBtn").GetComponent<dfButton>();
		ReOperateBtn = transform.Find("ResultPanel/ReOperateBtn").GetComponent<dfButton>();
		ItemCount2 = transform.Find("ResultPanel/ItemCount").GetComponent<dfLabel>();
		EffectPanel = transform.Find("effect").GetComponent<dfPanel>();

		NormalRefineCheckbox = transform.Find("ChoosePanel/NormalRefineCheckbox").GetComponent<dfCheckbox>();
		// Tags "0", "1" and "2" are the tier values that OnCheckedChange copies into RefineType.
		// The normal box starts checked, and the sprites are set by hand because no handler is
		// attached yet.
		NormalRefineCheckbox.Tag = "0";
		NormalRefineCheckbox.IsChecked = true;
		(NormalRefineCheckbox.Find("Sprite 1") as dfSprite).SpriteName = "refinebtn";
		AdvanceRefineCheckbox = transform.Find("ChoosePanel/AdvanceRefineCheckbox").GetComponent<dfCheckbox>();
		AdvanceRefineCheckbox.Tag = "1";
		AdvanceRefineCheckbox.IsChecked = false;
		(AdvanceRefineCheckbox.Find("Sprite 1") as dfSprite).SpriteName = "refinebtn2";
		SuperRefineCheckbox = transform.Find("ChoosePanel/SuperRefineCheckbox").GetComponent<dfCheckbox>();
		SuperRefineCheckbox.Tag = "2";
		SuperRefineCheckbox.IsChecked = false;
		(SuperRefineCheckbox.Find("Sprite 1") as dfSprite).SpriteName = "refinebtn2";
		dfSprite iconSprite = transform.Find("Sprite2/icon").GetComponent<dfSprite>();
		CommonUtil.SetIcon(iconSprite, 5, GameData.itemList[ItemID].typeID);

		// This default matches the checked normal box. RegisterAllEvent comes last, so the setup
		// and refreshes above run before any handler is attached.
		RefineType = "0";
		RefreshItemCount();
		RefreshAttrPanel();
		RegisterAllEvent();
	}
	



	#endregion
}
