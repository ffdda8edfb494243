/*
 * Extension methods that wrap dfControl members for the screens. The prefab helpers load a
 * GameObject by resource path through ResourceManager and add it under a control. Some of them
 * then position it: the child is added first so that its Size is known, and only then is it
 * centred against the parent or the screen. The rest mostly read or set a single property, such as
 * visibility, enabled or grey state, text, colour, position, size, scrolling, texture or tween
 * playback. The only shared state is the read-only colour tables, which every label helper reads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The screens' helpers over the df* controls: prefabs are loaded by resource path through
/// ResourceManager and added under the control; positions are relative to the parent control.
/// </summary>
public static class dfControlExtension
{
    /// <summary>
    /// Fixed tints for SetColorGray, SetColorGreen and SetColorRed, so every label using them gets
    /// exactly the same colour.
    /// </summary>
    static readonly Color32 colorGray = new Color32(143, 143, 143, 255);
    static readonly Color32 colorGreen = new Color32(85, 200, 40, 255);
    static readonly Color32 colorRed = new Color32(255, 55, 21, 255);

    // Index is the quality: 0 none (white), 1 jia gold, 2 yi purple, 3 bing blue, 4 ding green.
    static readonly Color32[] qualityColors = new Color32[]
    {
        new Color32(255, 255, 255, 255),
        new Color32(253, 174, 54, 255),
        new Color32(219, 68, 255, 255),
        new Color32(95, 156, 255, 255),
        new Color32(122, 255, 122, 255),
    };

    /// <summary>
    /// The as cast gives null for any loaded object that is not a GameObject, and the callers pass
    /// that result straight to AddPrefab.
    /// </summary>
    static GameObject LoadPrefab(string path)
    {
        return ResourceManager.Instance.LoadResource(path) as GameObject;
    }

    public static dfControl AddPrefab(this dfControl parent, string path)
    {
        return parent.AddPrefab(LoadPrefab(path));
    }

    public static dfControl AddPrefabWithPosition(this dfControl parent, string path, Vector3 position)
    {
        // The position is set after the child is added, so it is measured from the parent's
        // top-left corner.
        dfControl child = parent.AddPrefab(path);
        child.RelativePosition = position;
        return child;
    }

    /// <summary>Adds the prefab centred in the parent.</summary>
    public static dfControl AddPrefabConcentric(this dfControl parent, string path)
    {
        dfControl child = parent.AddPrefab(path);
        // Example: a 400x300 parent and a 100x50 child give (150, 125, 0). A child larger than its
        // parent gets negative offsets and overhangs equally on both sides.
        child.RelativePosition = Centre(parent.Size, child.Size);
        return child;
    }

    /// <summary>Adds the prefab centred on the GUI manager's screen.</summary>
    public static dfControl AddPrefabConcentric(this dfGUIManager manager, string path)
    {
        dfControl child = manager.AddPrefab(LoadPrefab(path));
        // Centres against the manager's screen size rather than a parent control, so the child
        // sits in the middle of the whole GUI.
        child.RelativePosition = Centre(manager.GetScreenSize(), child.Size);
        return child;
    }

    /// <summary>Adds the prefab centred horizontally, at y.</summary>
    public static dfControl AddPrefabConcentricY(this dfControl parent, string path, float y)
    {
        dfControl child = parent.AddPrefab(path);
        // Only x is centred. With a parent 400 wide and a child 100 wide, x is 150 and y is the
        // caller's value.
        child.RelativePosition = new Vector3((parent.Size.x - child.Size.x) / 2f, y, 0f);
        return child;
    }

    /// <summary>
    /// Halves the space left over on each axis. Z is always 0, so centring never changes depth.
    /// </summary>
    static Vector3 Centre(Vector2 outer, Vector2 inner)
    {
        return new Vector3((outer.x - inner.x) / 2f, (outer.y - inner.y) / 2f, 0f);
    }

    public static void DoClick(this dfControl control)
    {
        control.RaiseClick();
    }

    /// <summary>Passes a release on the tutorial shade to the control underneath.</summary>
    public static void OnMouseUpAgent(this dfControl target, dfControl source, dfMouseEventArgs mouseEvent)
    {
        // The same dfMouseEventArgs instance is raised on target, so target's handlers receive the
        // event data exactly as the shade got it.
        target.RaiseMouseUp(mouseEvent);
    }

    public static List<dfControl> FindAll(this dfControl control)
    {
        // Copies the Controls collection into a new list, so callers can add or remove children
        // while walking the result without touching the control's own collection.
        return new List<dfControl>(control.Controls);
    }

    public static dfControl FindCtl(this dfControl control, string path)
    {
        // Transform.Find takes a slash-separated path of child names below this control. The
        // result is null when there is no such child, and also when the child has no dfControl.
        Transform t = control.transform.Find(path);
        return t == null ? null : t.GetComponent<dfControl>();
    }

    public static void RemoveAllControl(this dfControl control)
    {
        foreach (dfControl child in control.Controls)
        {
            control.RemoveControl(child);
            // Unity's Object.Destroy only takes effect after the current frame's update, so the
            // child's GameObject still exists until then.
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static dfButton HotDotTip(this dfControl root, Vector2 position, int number, bool isNumber)
    {
        return CommonUtil.HotDotTip(root, position, number, isNumber);
    }

    public static void SetVisible(this dfControl control, bool value)
    {
        control.IsVisible = value;
    }

    public static bool GetVisible(this dfControl control)
    {
        return control.IsVisible;
    }

    public static void SetEnable(this dfControl control, bool enable)
    {
        control.IsEnabled = enable;
    }

    public static bool GetEnable(this dfControl control)
    {
        return control.IsEnabled;
    }

    /// <summary>Greys the control and the controls inside it.</summary>
    public static void SetGray(this dfControl control, bool gray)
    {
        // The flag is applied to this control and then to every descendant, depth first. For
        // example, greying a panel also greys a button inside it and a label inside that button.
        control.IsGray = gray;
        foreach (dfControl child in control.Controls)
        {
            child.SetGray(gray);
        }
    }

    public static bool GetGray(this dfControl control)
    {
        return control.IsGray;
    }

    public static void SetZOrder(this dfControl control, int zOrder)
    {
        control.ZOrder = zOrder;
    }

    public static void SetText(this dfControl control, string text)
    {
        // The types are tested in this order. A control of any other type is left unchanged, and
        // no exception is thrown.
        if (control is dfLabel)
            (control as dfLabel).Text = text;
        else if (control is dfButton)
            (control as dfButton).Text = text;
        else if (control is dfRichTextLabel)
            (control as dfRichTextLabel).Text = text;
        else if (control is dfTextbox)
            (control as dfTextbox).Text = text;
    }

    public static void SetText(this dfControl control, object value)
    {
        // Null becomes an empty string; any other value uses its ToString, so 42 shows as "42".
        control.SetText(value == null ? string.Empty : value.ToString());
    }

    public static string GetText(this dfTextbox textbox)
    {
        return textbox.Text;
    }

    public static void MoveCursorToEnd(this dfTextbox textbox)
    {
        // Setting the index to Text.Length puts the cursor after the last character; for "abc" the
        // index is 3.
        textbox.CursorIndex = textbox.Text.Length;
    }

    public static void SetColor(this dfLabel label, Color32 color)
    {
        label.Color = color;
    }

    public static void SetColor32(this dfLabel label, int r, int g, int b, int a)
    {
        // In C#'s default unchecked context, the byte casts wrap values outside 0..255: 256
        // becomes 0 and -1 becomes 255.
        label.Color = new Color32((byte)r, (byte)g, (byte)b, (byte)a);
    }

    public static void SetColorGray(this dfLabel label)
    {
        label.Color = colorGray;
    }

    public static void SetColorGreen(this dfLabel label)
    {
        label.Color = colorGreen;
    }

    public static void SetColorRed(this dfLabel label)
    {
        label.Color = colorRed;
    }

    public static void SetQualityColor(this dfLabel label, int quality)
    {
        // Quality indexes qualityColors directly, so only 0 to 4 are valid; any other value throws
        // IndexOutOfRangeException.
        label.Color = qualityColors[quality];
    }

    public static void SetBackgroundSprite(this dfButton button, string sprite)
    {
        button.BackgroundSprite = sprite;
    }

    public static bool GetChecked(this dfCheckbox checkbox)
    {
        return checkbox.IsChecked;
    }

    public static void SetChecked(this dfCheckbox checkbox, bool isChecked)
    {
        checkbox.IsChecked = isChecked;
    }

    /// <summary>Raises CheckChanged with the box's current state.</summary>
    public static void OnCheckChanged(this dfCheckbox checkbox)
    {
        // An event can only be raised from inside its own class, so this reads the non-public
        // instance field named CheckChanged by reflection. When no such field exists, or it holds
        // no subscribers, nothing is raised.
        FieldInfo field = typeof(dfCheckbox).GetField("CheckChanged", BindingFlags.Instance | BindingFlags.NonPublic);
        PropertyChangedEventHandler<bool> handler = field == null ? null : field.GetValue(checkbox) as PropertyChangedEventHandler<bool>;
        if (handler != null)
        {
            // Subscribers receive the box and its current IsChecked, as though the state had just
            // changed to that value.
            handler(checkbox, checkbox.IsChecked);
        }
    }

    public static Vector3 GetRelativePosition(this dfControl control)
    {
        return control.RelativePosition;
    }

    public static void SetRelativePosition(this dfControl control, Vector3 position)
    {
        control.RelativePosition = position;
    }

    public static void SetRelativePosition(this dfControl control, float x, float y, float z)
    {
        control.RelativePosition = new Vector3(x, y, z);
    }

    public static void SetRelativePosition(this dfControl control, float x, float y)
    {
        // Only x and y are replaced; the control's current z is kept.
        control.RelativePosition = new Vector3(x, y, control.RelativePosition.z);
    }

    public static void SetRelativePositionX(this dfControl control, float x)
    {
        // Vector3 is a value type, so the copy is changed and written back; changing p alone would
        // leave the control where it was.
        Vector3 p = control.RelativePosition;
        control.RelativePosition = new Vector3(x, p.y, p.z);
    }

    public static void SetRelativePositionY(this dfControl control, float y)
    {
        Vector3 p = control.RelativePosition;
        control.RelativePosition = new Vector3(p.x, y, p.z);
    }

    public static Vector2 GetSize(this dfControl control)
    {
        return control.Size;
    }

    public static void SetSize(this dfControl control, Vector2 size)
    {
        control.Size = size;
    }

    public static void SetSize(this dfControl control, float width, float height)
    {
        control.Size = new Vector2(width, height);
    }

    public static void SetSizeX(this dfControl control, float width)
    {
        // Size is a Vector2 value, so the whole vector is rebuilt, keeping the current height.
        control.Size = new Vector2(width, control.Size.y);
    }

    public static void SetSizeY(this dfControl control, float height)
    {
        control.Size = new Vector2(control.Size.x, height);
    }

    public static int GetItemCount(this dfScrollPanel panel)
    {
        // Counts only the panel's direct child controls.
        return panel.Controls.Count;
    }

    /// <summary>Registers the handler once, however often it is called.</summary>
    public static void RegisterScrollEndHandler(this dfScrollPanel panel, ControlCallbackHandler handler)
    {
        // Removing a delegate that is not subscribed does nothing. Removing first and then adding
        // therefore leaves exactly one subscription, however many times this is called.
        panel.ScrollEndHandler -= handler;
        panel.ScrollEndHandler += handler;
    }

    /// <summary>x and y are fractions of the scroll range (0 start, 1 end); larger values scroll to the end.</summary>
    public static void SetScrollPosition(this dfControl control, float x, float y)
    {
        // Controls that are not scroll panels are ignored without error.
        dfScrollPanel panel = control as dfScrollPanel;
        if (panel == null)
        {
            return;
        }
        Vector2 max = panel.MaxScrollPosition;
        // Example: with MaxScrollPosition (0, 800), y = 0.5 scrolls to (0, 400). A y of 2 is
        // clamped to 1, giving 800, and a negative y gives 0.
        panel.ScrollPosition = new Vector2(max.x * Fraction(x), max.y * Fraction(y));
    }

    static float Fraction(float f)
    {
        // Clamps to the range 0 to 1.
        return Math.Max(0f, Math.Min(1f, f));
    }

    /// <summary>Shifts the content horizontally by offset.</summary>
    public static void SetOffset(this dfScrollPanel panel, float offset)
    {
        // Offset is an absolute horizontal scroll position, not a fraction, and it is not clamped;
        // the vertical position is kept.
        panel.ScrollPosition = new Vector2(offset, panel.ScrollPosition.y);
    }

    public static void SetTexture(this dfTextureSprite sprite, string path)
    {
        // When the loaded object is not a Texture, the as cast gives null and the sprite's Texture
        // is set to null.
        sprite.Texture = ResourceManager.Instance.LoadResource(path) as Texture;
    }

    public static void SetTexture(this dfTextureSprite sprite, Texture texture)
    {
        sprite.Texture = texture;
    }

    public static void SetGoPostion(this dfTextureSprite sprite, int x, int y, int z)
    {
        // Writes the transform's localPosition directly in Unity units rather than going through
        // RelativePosition; the int arguments become floats.
        sprite.gameObject.transform.localPosition = new Vector3(x, y, z);
    }

    public static void Start(this dfTweenGroup group)
    {
        group.Play();
    }

    public static Vector2 WorldPointToGUI(this dfGUIManager manager, Vector3 worldPoint)
    {
        // Camera.main is the camera tagged MainCamera; without one, this throws
        // NullReferenceException. The screen point's depth is dropped before the point is
        // converted to the manager's GUI coordinates.
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPoint);
        return manager.ScreenToGui(new Vector2(screen.x, screen.y));
    }
}

/// <summary>
/// SetSpriteNone clears a sprite's name by assigning string.Empty rather than null.
/// </summary>
public static class dfSpriteExtensions
{
    public static void SetSpriteName(this dfSprite sprite, string spriteName)
    {
        sprite.SpriteName = spriteName;
    }

    public static void SetSpriteNone(this dfSprite sprite)
    {
        sprite.SpriteName = string.Empty;
    }
}
