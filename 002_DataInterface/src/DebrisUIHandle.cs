/*
 * Shows a debris info popup over a grey background. Create loads both panels and attaches this
 * component with the object type and id; Start finds the labels and fills them, and the close
 * button destroys both panels. Only object types 10 and 17 are filled; for any other type the
 * labels stay as loaded and the close button is never hooked.
 */
using UnityEngine;

public class DebrisUIHandle : MonoBehaviour {
	public dfControl _debriInfoPanel;
	public dfControl _grayBackground;
	public dfSprite BasicPic;
	public dfButton CloseBtn;

	public dfLabel TitleControlLabel;
	public dfLabel NameControlLabel;
	public dfLabel DescControlLabel;

	public int objectType;
	public int typeId;
	
	/// <summary>
	/// Destroys both panels. This component lives on the info panel, so it goes with it, and the
	/// fields are nulled so a repeat call skips them.
	/// </summary>
	private void Close(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if(_debriInfoPanel)
		{
			GameObject.Destroy(_debriInfoPanel.gameObject);
			_debriInfoPanel = null;
		}
		if(_grayBackground)
		{
			GameObject.Destroy(_grayBackground.gameObject);
			_grayBackground = null;
		}
	}

	private void SetDebrisUI(int objectType,int typeId,int needCount)
	{
		CommonUtil.SetIcon(BasicPic, objectType, typeId, false);
		// Close is subscribed here, so the close button only works once ShowDebrisInfo has matched
		// a config type.
		CloseBtn.Click += new MouseEventHandler(Close);

		string title =  StrDict.GetStr("debris_title_name");
		TitleControlLabel.Text = title;

		string debrisName = CommonUtil.GetObjectName(objectType, typeId);
		NameControlLabel.Text = debrisName;

		string debrisDsec = StrDict.GetObjectDesc(objectType, typeId);
		DescControlLabel.Text = debrisDsec;
	}
	
	private void ShowDebrisInfo()
	{
		// Type 10 reads the cortege config and type 17 the item config, in both cases for
		// composeCount.
		if(objectType == 10)
		{
			CortegeConfig info = CortegeProperty.GetCortegeConfig(typeId);
			int needCountPeidai = info.composeCount;
			SetDebrisUI(objectType, typeId, needCountPeidai);
		}
		else if(objectType == 17)
		{
			ItemConfig info = ItemProperty.GetItemConfig(typeId);
			int needCountTianfu = info.composeCount;
			SetDebrisUI(objectType, typeId, needCountTianfu);
		}
	}
	
	void Start () {
		FindControls();//把在面板上的控件查找到
		
		//设置物品数据于视图
		ShowDebrisInfo();
	}
	
	void OnDestry()
	{
		CloseBtn.Click -= new MouseEventHandler(Close);
	}
	
	private void FindControls()
	{
		BasicPic = _debriInfoPanel.Find("ItemBasicPaopaoPic") as dfSprite;
		CloseBtn = _debriInfoPanel.Find("ItemBasicPaoPaoCloseBtn") as dfButton;

		TitleControlLabel = _debriInfoPanel.Find("Label 2") as dfLabel;
		NameControlLabel = _debriInfoPanel.Find("ItemBasicPaopaoDesOneLabel") as dfLabel;
		DescControlLabel = _debriInfoPanel.Find("ItemBasicPaopaoDesTwoLabel") as dfLabel;
	}


	/// <summary>
	/// The fields are set right after AddComponent, and Start runs later, so FindControls and
	/// ShowDebrisInfo see them.
	/// </summary>
	public static DebrisUIHandle Create(int objectType,int typeId)
	{
		//显示属性界面
		dfControl _debriInfoPanel = CommonUtil.GetDfControl(CommonUtil.UIPANEL_PATH + "DebrisUI/DebrisPaopaoPanel");
		DebrisUIHandle newDebrisUIHandle = _debriInfoPanel.gameObject.AddComponent("DebrisUIHandle") as DebrisUIHandle;
		
		//创建灰色背景
		dfControl grayBackground = CommonUtil.GetDfControl(CommonUtil.UIPANEL_PATH + "GreyBackGound");
		newDebrisUIHandle._grayBackground = grayBackground;
		newDebrisUIHandle._debriInfoPanel = _debriInfoPanel;
		newDebrisUIHandle.objectType = objectType;
		newDebrisUIHandle.typeId = typeId;
		return newDebrisUIHandle;
	}
}
