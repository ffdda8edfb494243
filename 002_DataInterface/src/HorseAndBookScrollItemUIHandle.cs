/*
 * Drives one row of the talisman selection list: it shows the item's icon, name, level and total
 * experience, and toggles selection on click. Selection state is held by
 * HorseAndBookInfoUIHandle.Instance, and the checkbox only mirrors it.
 */
using UnityEngine;

public class HorseAndBookScrollItemUIHandle : MonoBehaviour
{
	private dfSprite _sprIcon;
	private dfLabel _lblName;
	private dfLabel _lblLevel;
	private dfLabel _lblExp;
	private dfCheckbox _cbxSelect;
	private dfControl _mainCtl;
	private dfControl _pnlClick;
	private ItemProperty _ip;

	/// <summary>
	/// Awake runs during AddComponent on an active object, so these fields are set before Create
	/// calls Init.
	/// </summary>
	private void Awake()
	{
		GameObject gameObject = base.gameObject;
		this._mainCtl = gameObject.GetdfControl();
		this._pnlClick = gameObject.FindCtl("ClickPanel");
		this._pnlClick.Click += new MouseEventHandler(this.CtlClickHandler);
		this._sprIcon = (gameObject.FindCtl("TFTalismanSlotPic") as dfSprite);
		this._lblName = (gameObject.FindCtl("TFTalismanSlotDesOne") as dfLabel);
		this._lblLevel = (gameObject.FindCtl("TFTalismanSlotDesTwo/Value") as dfLabel);
		this._lblExp = (gameObject.FindCtl("TFTalismanSlotDesThreePanel/TFTalismanSlotDesThree") as dfLabel);
		this._cbxSelect = (gameObject.FindCtl("TFCheckbox") as dfCheckbox);
	}

	private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
	{
		if (this._cbxSelect.GetChecked())
		{
			HorseAndBookInfoUIHandle.Instance.UnSelecteUpgradeItem(this._ip.ID);
			this._cbxSelect.SetChecked(false);
		}
		else if (HorseAndBookInfoUIHandle.Instance.SelecteUpgradeItem(this._ip.ID))
		{
			this._cbxSelect.SetChecked(true);
		}
	}

	private void OnDestroy()
	{
		this._pnlClick.Click -= new MouseEventHandler(this.CtlClickHandler);
	}

	private void Init(ItemProperty ip)
	{
		this._ip = ip;
		CommonUtil.SetIcon(this._sprIcon, 5, ip.typeID, false);
		this._lblName.SetText(CommonUtil.GetObjectName(5, ip.typeID));
		this._lblLevel.SetText(ip.Level);
		this._lblExp.SetText(HorseAndBookInfoUIHandle.GetTotalExp(ip));
		this._cbxSelect.SetChecked(HorseAndBookInfoUIHandle.Instance.CheckUpgradeItemSelected(ip.ID));
	}

	/// <summary>
	/// Instantiates the row prefab inside the scroll panel, attaches this handler and fills it from
	/// ip.
	/// </summary>
	public static void Create(dfScrollPanel fatherScp, ItemProperty ip)
	{
		dfControl dfControl = ((dfControl)fatherScp).AddPrefab("UIPanel/PackagePrefab/TFTalismanSlot");
		HorseAndBookScrollItemUIHandle horseAndBookScrollItemUIHandle = dfControl.AddComponent<HorseAndBookScrollItemUIHandle>();
		horseAndBookScrollItemUIHandle.Init(ip);
	}
}
