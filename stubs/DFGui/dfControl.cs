// Stands in for the Daikon Forge GUI (modified build): the base control and the event argument classes.
// Nothing is drawn; a control is a component whose properties keep their values, its children are the
// transform's children, and the host raises its events through the Raise*/Simulate* methods.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class dfControl : MonoBehaviour, IComparable<dfControl>
{
    public static event MouseEventHandler staticClickHandler;

    public event MouseEventHandler Click;
    public event MouseEventHandler MouseDown;
    public event MouseEventHandler MouseUp;
    public event MouseEventHandler MouseMove;
    public event DragEventHandler DragStart;
    public event DragEventHandler DragEnd;
    public event DragEventHandler DragDrop;

    public int zindex;
    private dfControl parent;
    private Vector2 size;

    public object Tag { get; set; }
    public int LuaTag { get; set; }
    public bool IsGray { get; set; }
    public bool AudioEnable { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public bool IsEnabled { get; set; } = true;
    public bool IsInteractive { get; set; } = true;
    // Marked in the prefab: the control's text is a key the language manager translates.
    public bool IsLocalized { get; set; }
    public int ZOrder { get; set; }
    public int TabIndex { get; set; } = -1;
    public Color32 Color { get; set; } = new Color32(255, 255, 255, 255);
    public float Opacity { get; set; } = 1f;
    public Vector3 RelativePosition { get; set; }

    public Vector3 Position
    {
        get { var p = RelativePosition; return new Vector3(p.x, -p.y, p.z); }
        set { RelativePosition = new Vector3(value.x, -value.y, value.z); }
    }

    public Vector2 Size { get { return size; } set { size = value; } }
    public float Width { get { return size.x; } set { size = new Vector2(value, size.y); } }
    public float Height { get { return size.y; } set { size = new Vector2(size.x, value); } }

    // The parent seen last is kept while the transform sits under a non-control (e.g. a pool root).
    public dfControl Parent
    {
        get
        {
            var t = transform.parent;
            if (t == null) return parent = null;
            var p = t.GetComponent<dfControl>();
            if (p != null) parent = p;
            return parent;
        }
    }

    public IList<dfControl> Controls
    {
        get
        {
            var list = new List<dfControl>();
            for (int i = 0; i < transform.childCount; i++)
            {
                var c = transform.GetChild(i).GetComponent<dfControl>();
                if (c != null) list.Add(c);
            }
            return list;
        }
    }

    public int CompareTo(dfControl other)
    {
        return ZOrder.CompareTo(other.ZOrder);
    }

    public void Enable() { IsEnabled = true; }
    public void Disable() { IsEnabled = false; }
    public void Focus() { dfGUIManager.ActiveControl = this; }

    public void Unfocus()
    {
        if (dfGUIManager.ActiveControl == this) dfGUIManager.ActiveControl = null;
    }

    public void BringToFront()
    {
        var p = Parent;
        if (p == null) return;
        int max = ZOrder;
        foreach (var c in p.Controls) if (c != this && c.ZOrder >= max) max = c.ZOrder + 1;
        ZOrder = max;
    }

    // There is no layout to resume: nothing is measured or drawn.
    public void ResumeLayout() { }

    public Rect GetScreenRect()
    {
        var pos = Vector3.zero;
        for (var c = this; c != null; c = c.Parent) pos += c.RelativePosition;
        return new Rect(pos.x, pos.y, size.x, size.y);
    }

    public dfGUIManager GetManager()
    {
        for (var t = transform; t != null; t = t.parent)
        {
            var m = t.GetComponent<dfGUIManager>();
            if (m != null) return m;
        }
        return null;
    }

    // A localized control's text through the language manager on its GUI manager's object (the first active
    // manager's for a screen instantiated at the root); an unknown key stays as it is.
    protected string Localize(string key)
    {
        if (!IsLocalized || string.IsNullOrEmpty(key)) return key;
        var m = GetManager();
        foreach (var active in dfGUIManager.ActiveManagers) if (m == null) m = active;
        var lang = m != null ? m.GetComponent<dfLanguageManager>() : null;
        return lang != null ? lang.GetValue(key) : key;
    }

    public dfControl Find(string name)
    {
        return Find<dfControl>(name);
    }

    // Direct children are tried before their descendants; a name with '/' is a transform path.
    public T Find<T>(string name) where T : dfControl
    {
        if (name.IndexOf('/') >= 0)
        {
            var t = transform.Find(name);
            return t != null ? t.GetComponent<T>() : null;
        }
        return FindIn<T>(transform, name);
    }

    private static T FindIn<T>(Transform t, string name) where T : dfControl
    {
        for (int i = 0; i < t.childCount; i++)
        {
            var child = t.GetChild(i);
            if (child.name == name)
            {
                var c = child.GetComponent<T>();
                if (c != null) return c;
            }
        }
        for (int i = 0; i < t.childCount; i++)
        {
            var c = FindIn<T>(t.GetChild(i), name);
            if (c != null) return c;
        }
        return null;
    }

    public dfControl AddControl(Type controlType)
    {
        var go = new GameObject(controlType.Name);
        go.transform.parent = transform;
        var c = (dfControl)go.AddComponent(controlType);
        c.parent = this;
        return c;
    }

    public void AddControl(dfControl child)
    {
        child.transform.parent = transform;
        child.parent = this;
    }

    public dfControl AddPrefab(GameObject prefab)
    {
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        var c = go.GetComponent<dfControl>();
        if (c != null) AddControl(c);
        else go.transform.parent = transform;
        return c;
    }

    public void RemoveControl(dfControl child)
    {
        if (child.transform.parent == transform) child.transform.parent = null;
        child.parent = null;
    }

    // True when the control, every control above it and its GameObject are shown.
    public bool IsVisibleInHierarchy
    {
        get
        {
            if (!gameObject.activeInHierarchy) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<dfControl>();
                if (c != null && !c.IsVisible) return false;
            }
            return true;
        }
    }

    // Host side: raise one event as the input system would.
    public void RaiseMouseDown(dfMouseEventArgs args = null)
    {
        if (MouseDown != null) MouseDown(this, args ?? new dfMouseEventArgs(this));
    }

    public void RaiseMouseUp(dfMouseEventArgs args = null)
    {
        if (MouseUp != null) MouseUp(this, args ?? new dfMouseEventArgs(this));
    }

    public void RaiseMouseMove(dfMouseEventArgs args = null)
    {
        if (MouseMove != null) MouseMove(this, args ?? new dfMouseEventArgs(this));
    }

    // Runs the control's own click behaviour (toggle a checkbox, select a tab, button sound),
    // then Click and the static click hook.
    public void RaiseClick(dfMouseEventArgs args = null)
    {
        args = args ?? new dfMouseEventArgs(this);
        OnClicked(args);
        var strip = Parent as dfTabstrip;
        if (strip != null) strip.SelectedIndex = strip.Controls.IndexOf(this);
        if (Click != null) Click(this, args);
        if (staticClickHandler != null) staticClickHandler(this, args);
    }

    public void RaiseDragStart(dfDragEventArgs args = null)
    {
        if (DragStart != null) DragStart(this, args ?? new dfDragEventArgs(this));
    }

    public void RaiseDragEnd(dfDragEventArgs args = null)
    {
        if (DragEnd != null) DragEnd(this, args ?? new dfDragEventArgs(this));
    }

    public void RaiseDragDrop(dfDragEventArgs args = null)
    {
        if (DragDrop != null) DragDrop(this, args ?? new dfDragEventArgs(this));
    }

    // A user's tap: MouseDown, MouseUp, Click; refused (false) when the control can't be reached.
    public bool SimulateClick()
    {
        if (!IsVisibleInHierarchy || !IsInteractive) return false;
        for (var c = this; c != null; c = c.Parent) if (!c.IsEnabled) return false;
        var args = new dfMouseEventArgs(this);
        RaiseMouseDown(args);
        RaiseMouseUp(args);
        RaiseClick(args);
        return true;
    }

    protected virtual void OnClicked(dfMouseEventArgs args) { }
}

public class dfControlEventArgs
{
    public dfControlEventArgs(dfControl source) { Source = source; }
    public dfControl Source { get; set; }
    public bool Used { get; private set; }
    public void Use() { Used = true; }
}

public class dfMouseEventArgs : dfControlEventArgs
{
    public dfMouseEventArgs(dfControl source) : base(source) { }
    public Vector2 Position { get; set; }
    public Vector2 MoveDelta { get; set; }
}

public class dfTouchEventArgs : dfMouseEventArgs
{
    public dfTouchEventArgs(dfControl source, List<Touch> touches) : base(source) { Touches = touches; }
    public List<Touch> Touches { get; set; }
}

public class dfDragEventArgs : dfControlEventArgs
{
    public dfDragEventArgs(dfControl source) : base(source) { }
    public dfDragDropState State { get; set; }
}

public class dfKeyEventArgs : dfControlEventArgs
{
    public dfKeyEventArgs(dfControl source) : base(source) { }
}

public class dfFocusEventArgs : dfControlEventArgs
{
    public dfFocusEventArgs(dfControl source) : base(source) { }
}

[AttributeUsage(AttributeTargets.All)]
public class dfEventCategoryAttribute : Attribute
{
    public dfEventCategoryAttribute(string category) { Category = category; }
    public string Category { get; private set; }
}
