/*
 * Shows where an item can be obtained, as a popup over a grey background with three method tabs.
 * Create loads both controls and hands InitData and its arguments to ResourceManager.LoadScript.
 * Start then binds controls, loads the source lists from SourceUtil and opens the first tab that
 * has entries. Each tab click rebuilds the scroll list with one slot per source, and a slot click
 * goes to SourceUtil.OnJumpSourceTarget. Clicking the grey background destroys the panel, and
 * OnDestroy clears the slots and destroys the background too.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class EquipSourceUIHandler : MonoBehaviour
{
	public int ShowObjectType;
	public int ShowTypeID;
	public eClickType ClickType;

	private dfControl SourceScrollPanel;
	private dfControl NoSourceLabel;
	private dfLabel SuitNameTitle;

	private dfControl GrayBackground;

	/// <summary>
	/// Maps a method number (1 to 3) to its sources. This is the same dictionary SourceUtil caches,
	/// so sorting its lists also changes the cache.
	/// </summary>
	private Dictionary<int, List<tagSourceData>> SourceList;

	private List<dfControl> MethodButtonList = new List<dfControl>();
	private List<dfControl> MethodIconList = new List<dfControl>();

	/// <summary>
	/// Panel positions per click type. A type without an entry keeps the prefab's position, and
	/// InitData sets Cortege, which has no entry.
	/// </summary>
	private static Dictionary<eClickType, Vector3> PositionList = new Dictionary<eClickType, Vector3>{
	 {eClickType.Equip, new Vector3(671, 87, 0)},
	 {eClickType.Talisman, new Vector3(481, 8, 0)},
	};

	public void InitData(int objectType, int typeID, dfControl grayBackground)
	{
		ShowObjectType = objectType;
		ShowTypeID = typeID;
		GrayBackground = grayBackground;
		ClickType = eClickType.Cortege;

		if (GrayBackground != null)
		{
			// The background is subscribed here and is unsubscribed and destroyed in OnDestroy, so
			// its lifetime is tied to this popup.
			GrayBackground.Click += OnClose;
		}
	}

	/// <summary>
	/// 创建装备的来源界面
	/// </summary>
	/// <param name="root">父节点</param>
	/// <param name="objectType">对象类型</param>
	/// <param name="typeID">类型ID</param>
	public static void Create(GameObject root, int objectType, int typeID)
	{
		dfControl grayBackground = CommonUtil.GetDfControl("UIPanel/GreyBackGound");
		dfControl RootPanel = CommonUtil.GetDfControl("UIPanel/EquipUI/EquipSourcePanel");
		ResourceManager.Instance.LoadScript(RootPanel.gameObject,
			"EquipSourceUIHandler",
			"InitData",
			new object[] { objectType, typeID, grayBackground });
	}

	#region 加载配置

	private void LoadSourceConfig()
	{
		SourceList = SourceUtil.GetSourceConfig(ShowTypeID);
		if (SourceList.Count == 0)
		{
			Print.Pf("找不到装备对应的来源:[{0}]", ShowTypeID);
			//当没有来源的时候，则开始显示“暂无来源”
			NoSourceLabel.IsVisible = true;
		}
	}

	#endregion

	#region 清空对应界面

	/// <summary>
	/// 清空来源滚动容器
	/// </summary>
	private void ClearSourceSlot()
	{
		// Repeatedly takes the first child until none remain. It unhooks the jump handler before
		// removing and destroying each slot.
		while (SourceScrollPanel.Controls.Count > 0)
		{
			dfControl BaseSlot = SourceScrollPanel.Controls[0];
			BaseSlot.Click -= SourceUtil.OnJumpSourceTarget;
			SourceScrollPanel.RemoveControl(BaseSlot);
			DestroyImmediate(BaseSlot.gameObject);
			BaseSlot = null;
		}
	}

	#endregion

	#region 事件
	private void OnSwitchPage(dfControl control, dfMouseEventArgs args)
	{
		// Tag holds the 1-based method number set in InitControls, and only the matching highlight
		// icon stays visible.
		int Method = System.Convert.ToInt32(control.Tag);

		for (int index = 0; index < 3; index++)
		{
			MethodIconList[index].IsVisible = (Method == (index + 1));
		}

		ClearSourceSlot();
		// The no-source label is shown first, so a method with no list leaves it visible. After
		// filling, it is hidden only if entries exist.
		NoSourceLabel.IsVisible = true;

		if (!SourceList.ContainsKey(Method))
		{
			//当该类型的获得方式不存在时
			return;
		}

		List<tagSourceData> CurSourceList = SourceList[Method];

		for (int I = 0; I < CurSourceList.Count; I++)
		{
			tagSourceData data = CurSourceList[I];

			dfControl EquipSource = SourceScrollPanel.AddPrefab("UIPanel/EquipUI/EquipSourceSlot");
			(EquipSource.Find("EquipSourceName") as dfLabel).Text = SourceUtil.GetSourceName(Method, data.MainIndex, data.SubIndex);
			EquipSource.Tag = data;
			EquipSource.Click += SourceUtil.OnJumpSourceTarget;
		}
		NoSourceLabel.IsVisible = (CurSourceList.Count == 0);
	}


	private void OnClose(dfControl control, dfMouseEventArgs args)
	{
		CloseSource();
	}

	private void CloseSource()
	{
		Destroy(gameObject);
	}

	#endregion


	#region 初始化

	private void InitControls()
	{
		if (PositionList.ContainsKey(ClickType))
		{
			(transform.GetComponent<dfPanel>()).RelativePosition = PositionList[ClickType];
		}

		SourceScrollPanel = transform.Find("SourceScrollPanel").GetComponent<dfControl>();
		NoSourceLabel = transform.Find("NoSourceLabel").GetComponent<dfControl>();

		//新版中现在只有装备会用到显示名字的地方
		SuitNameTitle = transform.Find("suitname").GetComponent<dfLabel>();
		if (ShowObjectType == (int)eSourceShowObjType.eObjectType_Equip)
		{
			string sName = CommonUtil.GetObjectName(ShowObjectType, ShowTypeID);
			string sWay = StrDict.GetStr("way_to_get");
			SuitNameTitle.Text = CommonUtil.Strcat("{0}{1}", sName, sWay);
		}
		else
		{
			SuitNameTitle.Text = "way_to_get";
		}

		for (int index = 0; index < 3; ++index)
		{
			int indexPlus = index + 1;
			string Method_Background = CommonUtil.Strcat("Method{0}/MethodBack{1}", indexPlus, indexPlus);
			dfControl methodIcon = transform.Find(Method_Background).GetComponent<dfControl>();
			MethodIconList.Add(methodIcon);

			string Method_id = CommonUtil.Strcat("Method{0}", indexPlus);
			dfControl MethodButton = transform.Find(Method_id).GetComponent<dfControl>();
			MethodButtonList.Add(MethodButton);

			MethodButton.Tag = indexPlus;
			MethodButton.Click += OnSwitchPage;
		}
	}

	private void SelectDefaultPage()
	{
		bool ifAlreadyClick = false;

		for (int index = 0; index < 3; index++)
		{
			int indexPlus = index + 1;
			if (SourceList.ContainsKey(indexPlus))
			{
				// Every present list is sorted in tagSourceData order, and the tab's own list is
				// sorted before its click fills the slots. Because the lists are cached, later
				// openings find them already sorted.
				SourceList[indexPlus].Sort();
				if (!ifAlreadyClick)
				{
					ifAlreadyClick = true;
					// Only the lowest method number that has sources is opened. If none exist, no
					// tab is clicked, and LoadSourceConfig has already shown the no-source label.
					MethodButtonList[index].DoClick();
				}
			}
		}
	}


	private void OnDestroy()
	{
		ClearSourceSlot();
		if (GrayBackground != null)
		{
			GrayBackground.Click -= OnClose;
			Destroy(GrayBackground.gameObject);
		}

		for (int index = 0; index < MethodButtonList.Count; index++)
		{
			MethodButtonList[index].Click -= OnSwitchPage;
		}


		SourceScrollPanel = null;
		GrayBackground = null;
	}

	void Start()
	{
		// The order matters: LoadSourceConfig uses NoSourceLabel from InitControls, and
		// SelectDefaultPage needs both SourceList and the method buttons.
		InitControls();
		LoadSourceConfig();
		SelectDefaultPage();
	}
	#endregion
}
