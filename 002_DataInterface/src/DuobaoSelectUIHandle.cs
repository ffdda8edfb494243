/*
 * Shows a selection screen with a grey background behind it, from which the player opens either a
 * horse view or a book view. Create instantiates the panel, attaches this component, and records
 * it in a static field. Unity then calls Start, which looks up the child controls, loads their
 * textures, wires the click and press handlers, calls the tutorial with id 29 and switches to
 * fighting music. Closing restores default music, destroys the panel and background, and clears
 * the static field.
 */
using System;
using UnityEngine;

public class DuobaoSelectUIHandle : MonoBehaviour
{
	public dfControl RootPanel;
	public dfButton CloseBtn;
	public dfTextureSprite BookSelect;
	public dfTextureSprite HorseSelect;
	public dfControl BackGroundPanel;
	/// <summary>
	/// Create overwrites this on every call and OnClose sets it to null.
	/// </summary>
	public static DuobaoSelectUIHandle duobaoSelectUI;
	
	public static DuobaoSelectUIHandle Create(dfControl rootPanel)
	{
		dfControl selectPanel;
		if (rootPanel != null)
		{
			selectPanel = rootPanel.AddPrefabWithPosition("UIPanel/DuoBaoUI/DuobaoSelectPanel", new Vector3(0f, 0f, 0f));
		}
		else
		{
			selectPanel = CommonUtil.GetDfControl("UIPanel/DuoBaoUI/DuobaoSelectPanel");
		}
		DuobaoSelectUIHandle.duobaoSelectUI = selectPanel.gameObject.AddComponent<DuobaoSelectUIHandle>();
		if (rootPanel != null)
		{
			// The background goes under the root panel, and BringToFront below then raises the
			// select panel above it.
			DuobaoSelectUIHandle.duobaoSelectUI.BackGroundPanel = rootPanel.AddPrefab("UIPanel/GreyBackGound");
			DuobaoSelectUIHandle.duobaoSelectUI.BackGroundPanel.Opacity = 1f;
		}
		else
		{
			DuobaoSelectUIHandle.duobaoSelectUI.BackGroundPanel = CommonUtil.GetDfControl("UIPanel/GreyBackGound");
			DuobaoSelectUIHandle.duobaoSelectUI.BackGroundPanel.Opacity = 1f;
		}
		selectPanel.BringToFront();
		// This must be set before Start, because FindControls searches under RootPanel. Unity
		// defers Start after AddComponent, so assigning it here is early enough.
		DuobaoSelectUIHandle.duobaoSelectUI.RootPanel = selectPanel;
		return DuobaoSelectUIHandle.duobaoSelectUI;
	}
	
	private void Start()
	{
		// The controls must be found first, since the handlers below attach to them.
		this.FindControls();
		
		CloseBtn.Click += new MouseEventHandler(this.OnClose);
		HorseSelect.Click += new MouseEventHandler(this.OnHorse);
		BookSelect.Click += new MouseEventHandler(this.OnBook);
		
		HorseSelect.MouseDown += new MouseEventHandler(this.OnMouseDownEvent);
		BookSelect.MouseDown += new MouseEventHandler(this.OnMouseDownEvent);
		HorseSelect.MouseUp += new MouseEventHandler(this.OnMouseUpEvent);
		BookSelect.MouseUp += new MouseEventHandler(this.OnMouseUpEvent);
		
		Tutorial.CallbackFunc[] callbacks = new Tutorial.CallbackFunc[1];
		// The one tutorial callback opens the horse view, and BookSelect is the control handed to
		// the tutorial.
		callbacks[0] = delegate(int _attr)
		{
			DuobaoHorseView.Create(false, false);
		};
		Tutorial.GetInstance().ProcessTutorial(29, callbacks, null, new dfControl[]{BookSelect});
		AudioController.PlayFightingMusic();
	}
	
	private void FindControls()
	{
		this.HorseSelect = (this.RootPanel.Find("HorseSprite") as dfTextureSprite);
		this.BookSelect = (this.RootPanel.Find("BookSprite") as dfTextureSprite);
		this.CloseBtn = (this.RootPanel.Find("CloseButton") as dfButton);
		(this.RootPanel.Find("MainBGSprite") as dfTextureSprite).Texture = (ResourceManager.Instance.LoadResource("Bkg/Texture/Duobao/select_bg") as Texture);
		this.HorseSelect.Texture = (ResourceManager.Instance.LoadResource("Bkg/Texture/Duobao/horse_select") as Texture);
		this.BookSelect.Texture = (ResourceManager.Instance.LoadResource("Bkg/Texture/Duobao/book_select") as Texture);
	}
	
	private void OnHorse(dfControl control, dfMouseEventArgs mouseEvent)
	{
		DuobaoHorseView.Create(false, false);
	}
	
	private void OnBook(dfControl control, dfMouseEventArgs mouseEvent)
	{
		DuobaoBookView.Create(false, false);
	}
	
	private void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
	{
		AudioController.PlayDefaultMusic();
		// The panel carries this component, so destroying it also triggers OnDestroy. Destroy is
		// deferred until the frame ends, so BackGroundPanel can still be read afterwards.
		UnityEngine.Object.Destroy(DuobaoSelectUIHandle.duobaoSelectUI.gameObject);
		DuobaoSelectUIHandle.duobaoSelectUI = null;
		UnityEngine.Object.Destroy(this.BackGroundPanel.gameObject);
	}
	
	private void OnMouseDownEvent(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// A pressed sprite is darkened and made slightly translucent, and mouse-up restores it to
		// opaque white.
		control.Color = new Color32(90, 90, 90, 220);
	}
	
	private void OnMouseUpEvent(dfControl control, dfMouseEventArgs mouseEvent)
	{
		control.Color = new Color32(255, 255, 255, 255);
	}
	
	private void OnDestroy()
	{
		// A new delegate for the same method and target compares equal, so this removes the
		// handler added in Start.
		CloseBtn.Click -= new MouseEventHandler(this.OnClose);
		HorseSelect.Click -= new MouseEventHandler(this.OnHorse);
		BookSelect.Click -= new MouseEventHandler(this.OnBook);
		HorseSelect.MouseDown -= new MouseEventHandler(this.OnMouseDownEvent);
		BookSelect.MouseDown -= new MouseEventHandler(this.OnMouseDownEvent);
		HorseSelect.MouseUp -= new MouseEventHandler(this.OnMouseUpEvent);
		BookSelect.MouseUp -= new MouseEventHandler(this.OnMouseUpEvent);
	}
}
