/*
 * Keeps a single panel showing the debris selected for composing. Create reuses the static
 * instance if there is one, updating DebrisInfo and redrawing; otherwise it adds the prefab,
 * attaches this component and calls Init. Clicking the icon forwards to the view's compose action,
 * and OnDestroy clears instance so the next Create builds a fresh panel.
 */
using UnityEngine;

public class DuobaoBeComposed : MonoBehaviour {

	public static DuobaoBeComposed instance = null;
	private dfControl MainPanel;
	private dfSprite InfoPic;
	private dfButton CanCompose;
	private dfLabel CountLabel;
	private dfLabel Name;


	public DebrisProperty  DebrisInfo;
	
	public static DuobaoBeComposed Create(dfControl RootPanel,DebrisProperty Info)
	{
		if(instance != null)
		{
			instance.DebrisInfo = Info;
			instance.Refresh();
			return instance;
		}
		dfControl mainPanel = RootPanel.AddPrefab(CommonUtil.UIPANEL_PATH+"DuoBaoUI/New/BeSelectedPanel2");	
		DuobaoBeComposed panel = mainPanel.gameObject.AddComponent("DuobaoBeComposed") as DuobaoBeComposed;
		
		// Puts the panel at the world origin.
		panel.gameObject.transform.position = new Vector3(0f,0f,0f);
		instance = panel;
		panel.MainPanel = mainPanel;
		panel.DebrisInfo = Info;
		panel.Init();
		return panel;
	}
	
	
	void Init()
	{
		FindControls();
		InfoPic.Click += OnClick;
		Refresh();
	}
	
	/// <summary>
	/// Uses object type 5 for icon, name and quality colour; the count label combines the owned
	/// count with the number needed to compose.
	/// </summary>
	private void Refresh()
	{
		CommonUtil.SetIcon(InfoPic,5,DebrisInfo.typeId,false);
		Name.IsVisible = true;
		Name.Text = CommonUtil.GetObjectName(5,DebrisInfo.typeId);
		
		int quality = CommonUtil.GetQuality(5,DebrisInfo.typeId);
		Name.SetQualityColor(quality);
		
		CountLabel.Text = CommonUtil.Strcat("{0}/{1}", DebrisInfo.count,DebrisInfo.composeCount);
	}
	
	void FindControls()
	{
		InfoPic = MainPanel.Find("SelectedPicSprite") as dfSprite;
		Name = MainPanel.Find("SelectNameLabel") as dfLabel;
		CanCompose = MainPanel.Find("ComposeButton") as dfButton;
		CountLabel = MainPanel.Find("HaveCountLabel") as dfLabel;
	}
	
	void OnClick(dfControl control,dfMouseEventArgs mouseEvent)
	{
		DuobaoViewBase.viewBase.OnCompose(null,null);
	}
	
	public void Close()
	{
		Destroy(this.gameObject);
	}
	
	void OnDestroy()
	{
		
		InfoPic.Click -= OnClick;
		instance = null;
		
	}
}
