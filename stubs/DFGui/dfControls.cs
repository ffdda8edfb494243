// Stands in for the Daikon Forge GUI (modified build): the concrete controls. They keep their values and
// raise their events; nothing is drawn.
using System.Reflection;
using UnityEngine;

public class dfPanel : dfControl
{
    public string BackgroundSprite { get; set; }
    public Color32 BackgroundColor { get; set; } = new Color32(255, 255, 255, 255);
}

public class dfLabel : dfControl
{
    private string text = "";

    public string Text { get { return Localize(text); } set { text = value; } }
    public float TextScale { get; set; } = 1f;
    public string BackgroundSprite { get; set; }
    public Color32 BackgroundColor { get; set; } = new Color32(255, 255, 255, 255);
    public Color32 BottomColor { get; set; } = new Color32(255, 255, 255, 255);
    public Color32 ShadowColor { get; set; } = new Color32(0, 0, 0, 255);
    public bool ShowGradient { get; set; }
}

public class dfRichTextLabel : dfControl
{
    private string text = "";

    public string Text { get { return Localize(text); } set { text = value; } }
    public bool AutoHeight { get; set; }
}

public class dfSprite : dfControl
{
    public dfAtlas Atlas { get; set; }
    public string SpriteName { get; set; } = "";
    public float FillAmount { get; set; } = 1f;
    public dfSpriteFlip Flip { get; set; }
}

public class dfTiledSprite : dfSprite { }

public class dfRadialSprite : dfSprite { }

public class dfTextureSprite : dfControl
{
    public Texture Texture { get; set; }
    public Rect ClipRect { get; set; } = new Rect(0, 0, 1, 1);
}

public class dfProgressBar : dfControl
{
    public float Value { get; set; }
}

public class dfInteractiveBase : dfControl
{
    public string BackgroundSprite { get; set; }
}

public class dfButton : dfInteractiveBase
{
    public enum ButtonState { Default, Focus, Pressed }

    // Raised on every click of a button whose AudioEnable is set (the game plays its click sound).
    public static event MouseEventHandler ClickAudio;

    private string text = "";

    public string Text { get { return Localize(text); } set { text = value; } }
    public ButtonState State { get; set; }
    public string PressedSprite { get; set; }
    public Color32 TextColor { get; set; } = new Color32(255, 255, 255, 255);
    public Color32 PressedTextColor { get; set; } = new Color32(255, 255, 255, 255);
    public Color32 NormalBackgroundColor { get; set; } = new Color32(255, 255, 255, 255);
    public Color32 PressedBackgroundColor { get; set; } = new Color32(255, 255, 255, 255);

    protected override void OnClicked(dfMouseEventArgs args)
    {
        if (AudioEnable && ClickAudio != null) ClickAudio(this, args);
    }
}

public class dfTextbox : dfInteractiveBase
{
    private string text = "";

    // Host side: assigning Text is typing into the box.
    public string Text { get { return text; } set { text = value ?? ""; if (CursorIndex > text.Length) CursorIndex = text.Length; } }
    public int CursorIndex { get; set; }
    public TouchScreenKeyboardType MobileKeyboardType { get; set; }
}

public class dfCheckbox : dfControl
{
    // Raised on every check change of a box whose AudioEnable is set.
    public static event PropertyChangedEventHandler<bool> CheckedAudio;

    public event PropertyChangedEventHandler<bool> CheckChanged;

    private bool isChecked;

    // The control grouping radio boxes (set in the prefab): a click ticks this box and unticks the group's others.
    public dfControl GroupContainer;

    // Host side: assigning IsChecked (or clicking) raises CheckChanged when the value changes.
    public bool IsChecked
    {
        get { return isChecked; }
        set
        {
            if (value == isChecked) return;
            isChecked = value;
            if (CheckChanged != null) CheckChanged(this, value);
            if (AudioEnable && CheckedAudio != null) CheckedAudio(this, value);
        }
    }

    public void RaiseCheckChanged()
    {
        if (CheckChanged != null) CheckChanged(this, isChecked);
    }

    protected override void OnClicked(dfMouseEventArgs args)
    {
        if (GroupContainer == null) { IsChecked = !IsChecked; return; }
        if (IsChecked) return;
        foreach (var box in GroupContainer.GetComponentsInChildren<dfCheckbox>(true))
            if (box != this && box.GroupContainer == GroupContainer) box.IsChecked = false;
        IsChecked = true;
    }
}

public class dfScrollPanel : dfControl
{
    private Vector2 scrollPosition;

    public event ControlCallbackHandler ScrollEndHandler;
    public event PropertyChangedEventHandler<Vector2> ScrollPositionChanged;

    public bool DisableScroll { get; set; }
    public bool NeedPassTouchArgs { get; set; }
    public RectOffset FlowPadding { get; set; } = new RectOffset();

    public Vector2 ScrollPosition
    {
        get { return scrollPosition; }
        set
        {
            if (value.x == scrollPosition.x && value.y == scrollPosition.y) return;
            scrollPosition = value;
            if (ScrollPositionChanged != null) ScrollPositionChanged(this, value);
        }
    }

    // How far the children reach past the panel's own size (at least zero).
    public Vector2 MaxScrollPosition
    {
        get
        {
            float w = 0, h = 0;
            foreach (var c in Controls)
            {
                w = Mathf.Max(w, c.RelativePosition.x + c.Width);
                h = Mathf.Max(h, c.RelativePosition.y + c.Height);
            }
            return new Vector2(Mathf.Max(0, w - Width), Mathf.Max(0, h - Height));
        }
    }

    public void RaiseScrollEnd()
    {
        if (ScrollEndHandler != null) ScrollEndHandler(this);
    }

    // A user's drag: moves within the content and raises ScrollEndHandler on reaching its end.
    public bool SimulateScroll(Vector2 delta)
    {
        if (DisableScroll) return false;
        var max = MaxScrollPosition;
        var p = scrollPosition + delta;
        ScrollPosition = new Vector2(Mathf.Min(Mathf.Max(p.x, 0), max.x), Mathf.Min(Mathf.Max(p.y, 0), max.y));
        if ((delta.y > 0 && scrollPosition.y >= max.y) || (delta.x > 0 && scrollPosition.x >= max.x)) RaiseScrollEnd();
        return true;
    }
}

public class dfTabContainer : dfControl
{
    private int selectedIndex = -1;

    // Only the selected page stays visible.
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            selectedIndex = value;
            var pages = Controls;
            for (int i = 0; i < pages.Count; i++) pages[i].IsVisible = i == value;
        }
    }
}

public class dfTabstrip : dfControl
{
    // No tab is selected until one is (the screens' first SelectedIndex = 0 raises the change).
    private int selectedIndex = -1;

    public event PropertyChangedEventHandler<int> SelectedIndexChanged;

    public dfTabContainer TabPages { get; set; }

    // Host side: assigning SelectedIndex (or clicking a tab) selects the page and, on a change, raises
    // SelectedIndexChanged and calls OnSelectedIndexChanged(dfControl, int) on the components above.
    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            // Without a TabPages reference (a prefab line may set one), the tab container beside the strip is its pages.
            var pages = TabPages;
            if (pages == null && Parent != null)
                foreach (var c in Parent.Controls) if (c is dfTabContainer) pages = (dfTabContainer)c;
            if (pages != null) pages.SelectedIndex = value;
            if (value == selectedIndex) return;
            selectedIndex = value;
            var tabs = Controls;
            for (int i = 0; i < tabs.Count; i++)
            {
                var b = tabs[i] as dfButton;
                if (b != null) b.State = i == value ? dfButton.ButtonState.Focus : dfButton.ButtonState.Default;
            }
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, value);
            var args = new object[] { this, value };
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var mb in t.GetComponents<MonoBehaviour>())
                {
                    var m = mb.GetType().GetMethod("OnSelectedIndexChanged", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                        null, new[] { typeof(dfControl), typeof(int) }, null);
                    if (m != null) m.Invoke(mb, args);
                }
            }
        }
    }
}
