/*
 * Shows a modal popup on a grey background that lists talismans to pick as upgrade material, with
 * the selected count and the experience they add. Create builds both prefabs, stores the instance
 * in a weak reference and calls Init, which fills the labels and the first rows. More rows are
 * added in list order each time the scroll panel reaches its end. Close and Confirm both tear the
 * popup down through Clear, which first tells HorseAndBookInfoUIHandle to update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HorseAndBookSelectUIHandle : MonoBehaviour
{
	private enum eCtlTags
	{
		Close,
		Confirm
	}

	private const int _StartAddItemCount = 6;

	private const int _DynamicAddItemCount = 4;

	private const int _MaxSelectedCount = 6;

	/// <summary>
	/// Each clickable control keeps its enum key in Tag, so one click handler can tell them apart;
	/// the controls are kept here so OnDestroy can unhook them.
	/// </summary>
	private Dictionary<HorseAndBookSelectUIHandle.eCtlTags, dfControl> _clickCtls = new Dictionary<HorseAndBookSelectUIHandle.eCtlTags, dfControl>();

	private dfScrollPanel _scpSelect;

	private List<ItemProperty> _itemList;

	private dfLabel _lblSelectedCount;

	private dfLabel _lblAddExp;

	private GameObject _bkgGo;

	/// <summary>
	/// Weak, so the static reference does not keep a destroyed panel alive; OnDestroy also clears
	/// it.
	/// </summary>
	private static WeakReference _wrInstance;

	public static HorseAndBookSelectUIHandle Instance
	{
		get
		{
			return HorseAndBookSelectUIHandle._wrInstance.ToOrigin<HorseAndBookSelectUIHandle>(null);
		}
	}

	private void Awake()
	{
		Dictionary<HorseAndBookSelectUIHandle.eCtlTags, string> ctlPaths = new Dictionary<HorseAndBookSelectUIHandle.eCtlTags, string>
		{
			{
				HorseAndBookSelectUIHandle.eCtlTags.Close,
				"TFCloseBtn"
			},
			{
				HorseAndBookSelectUIHandle.eCtlTags.Confirm,
				"TFQueDingBtn"
			}
		};
		GameObject selectGo = base.gameObject;
		foreach (KeyValuePair<HorseAndBookSelectUIHandle.eCtlTags, string> ctlPath in ctlPaths)
		{
			dfControl tagCtl = selectGo.FindCtl(ctlPath.Value);
			tagCtl.Click += new MouseEventHandler(this.CtlClickHandler);
			HorseAndBookSelectUIHandle.eCtlTags key = ctlPath.Key;
			tagCtl.Tag = key;
			this._clickCtls.Add(key, tagCtl);
		}
		this._scpSelect = (selectGo.FindCtl("TFBasicMiddlePanel") as dfScrollPanel);
		this._lblSelectedCount = (selectGo.FindCtl("TFNumberLabel") as dfLabel);
		this._lblAddExp = (selectGo.FindCtl("TFCurrentExpValue") as dfLabel);
	}

	private void Init(GameObject bkgGo, List<ItemProperty> itemList, int selectedCount, int addExp)
	{
		this._bkgGo = bkgGo;
		this._itemList = itemList;
		this.RefreshSelectedCount(selectedCount, addExp);
		this.InitScrollPanel();
	}

	private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		HorseAndBookSelectUIHandle.eCtlTags clickedTag = (HorseAndBookSelectUIHandle.eCtlTags)ctl.Tag;
		Print.P(new object[]
		{
			"CtlClickHandler",
			clickedTag
		});
		switch (clickedTag)
		{
		case HorseAndBookSelectUIHandle.eCtlTags.Close:
		// Close and Confirm do the same thing, because selections are already applied row by row
		// as they are clicked.
		case HorseAndBookSelectUIHandle.eCtlTags.Confirm:
			this.Clear();
			break;
		}
	}

	private void OnDestroy()
	{
		HorseAndBookSelectUIHandle._wrInstance = null;
		foreach (dfControl clickCtl in this._clickCtls.Values)
		{
			clickCtl.Click -= new MouseEventHandler(this.CtlClickHandler);
		}
	}

	/// <summary>
	/// Notifies the info panel before destroying the popup and its background, so the info panel
	/// can update from the selections made.
	/// </summary>
	public void Clear()
	{
		HorseAndBookInfoUIHandle.Instance.AfterSelect();
		base.gameObject.Destroy(false);
		this._bkgGo.Destroy(false);
	}

	public void RefreshSelectedCount(int selectedCount, int addExp)
	{
		// The 6 here matches _MaxSelectedCount; for example, three picks show "3/6".
		this._lblSelectedCount.SetText(string.Format("{0}/{1}", selectedCount, 6));
		this._lblAddExp.SetText(addExp);
	}

	private void InitOneItem(ItemProperty ip)
	{
		HorseAndBookScrollItemUIHandle.Create(this._scpSelect, ip);
	}

	/// <summary>
	/// The current row count is the index of the next item, so rows are added in list order and
	/// stop once every item has a row.
	/// </summary>
	private void AddOneItem()
	{
		int itemCount = this._scpSelect.GetItemCount();
		if (itemCount >= this._itemList.Count)
		{
			return;
		}
		ItemProperty itemProperty = this._itemList[itemCount];
		if (itemProperty == null)
		{
			Print.E(new object[]
			{
				"item data is null in AddOneItem"
			});
			return;
		}
		this.InitOneItem(itemProperty);
	}

	private void DynamicAddScrollItem(dfControl ctl)
	{
		for (int i = 0; i < 4; i++)
		{
			this.AddOneItem();
		}
	}

	/// <summary>
	/// Builds the first six rows at once; each later scroll-end event adds up to four more, so long
	/// lists are not built in full when the popup opens.
	/// </summary>
	private void InitScrollPanel()
	{
		for (int i = 0; i < 6; i++)
		{
			this.AddOneItem();
		}
		this._scpSelect.RegisterScrollEndHandler(new ControlCallbackHandler(this.DynamicAddScrollItem));
		((dfControl)this._scpSelect).SetScrollPosition(0f, 0f);
	}

	public static void Create(GameObject rootGo, List<ItemProperty> itemList, int selectedCount, int addExp)
	{
		dfControl rootCtl = rootGo.GetdfControl();
		dfControl bkgCtl = rootCtl.AddPrefabConcentric("UIPanel/GreyBackGound");
		dfControl panelCtl = rootCtl.AddPrefabConcentric("UIPanel/PackagePrefab/TalismanFangRuPanel");
		// The instance must be stored before Init, because Instance reads it through the weak
		// reference.
		HorseAndBookSelectUIHandle._wrInstance = new WeakReference(panelCtl.AddComponent<HorseAndBookSelectUIHandle>());
		HorseAndBookSelectUIHandle.Instance.Init(bkgCtl.gameObject, itemList, selectedCount, addExp);
	}
}
