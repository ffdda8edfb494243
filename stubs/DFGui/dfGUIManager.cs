// Stands in for the Daikon Forge GUI (modified build): the GUI manager (a root for controls, nothing drawn),
// atlas, render data, gestures, and a listing of the visible controls for the host to print.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class dfGUIManager : MonoBehaviour, IDFControlHost
{
    private static readonly List<dfGUIManager> activeManagers = new List<dfGUIManager>();
    private Camera renderCamera;

    public static dfControl ActiveControl { get; internal set; }
    public static IEnumerable<dfGUIManager> ActiveManagers { get { return activeManagers; } }

    // The virtual screen the screens are laid out for.
    public int FixedWidth = 1280;
    public int FixedHeight = 720;

    // Unless set, the camera on a direct child of the manager.
    public Camera RenderCamera
    {
        get
        {
            for (int i = 0; renderCamera == null && i < transform.childCount; i++) renderCamera = transform.GetChild(i).GetComponent<Camera>();
            return renderCamera;
        }
        set { renderCamera = value; }
    }

    protected void OnEnable()
    {
        if (!activeManagers.Contains(this)) activeManagers.Add(this);
    }

    protected void OnDisable()
    {
        activeManagers.Remove(this);
    }

    // Frees the GUI's caches before a scene change (called beside the pool and GC clean-up) and drops
    // the focused control; managers leave the list themselves when disabled.
    public static void Clear()
    {
        ActiveControl = null;
        dfRenderData.FlushObjectPool();
    }

    // Nothing is drawn, so there is nothing to rebuild.
    public static void RefreshAll(bool force) { }

    public Vector2 GetScreenSize()
    {
        return new Vector2(FixedWidth, FixedHeight);
    }

    // Screen pixels (origin bottom left) to GUI units (origin top left).
    public Vector2 ScreenToGui(Vector2 position)
    {
        float sx = Screen.width > 0 ? (float)FixedWidth / Screen.width : 1f;
        float sy = Screen.height > 0 ? (float)FixedHeight / Screen.height : 1f;
        return new Vector2(position.x * sx, (Screen.height - position.y) * sy);
    }

    public T AddControl<T>() where T : dfControl
    {
        return (T)AddControl(typeof(T));
    }

    public dfControl AddControl(Type controlType)
    {
        var go = new GameObject(controlType.Name);
        go.transform.parent = transform;
        return (dfControl)go.AddComponent(controlType);
    }

    public void AddControl(dfControl child)
    {
        child.transform.parent = transform;
    }

    public dfControl AddPrefab(GameObject prefab)
    {
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.transform.parent = transform;
        return go.GetComponent<dfControl>();
    }

    // Host side: one line per visible control under root, as "path <type> "text" [state]"; the path is
    // relative to root (root.transform.Find(path) gets it back).
    public static List<string> ListVisibleControls(GameObject root)
    {
        var lines = new List<string>();
        if (root == null || !root.activeInHierarchy) return lines;
        var self = root.GetComponent<dfControl>();
        if (self != null && !self.IsVisibleInHierarchy) return lines;
        ListVisible(root.transform, "", lines);
        return lines;
    }

    private static void ListVisible(Transform t, string path, List<string> lines)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            var child = t.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            var c = child.GetComponent<dfControl>();
            if (c != null && !c.IsVisible) continue;
            var p = path.Length == 0 ? child.name : path + "/" + child.name;
            if (c != null) lines.Add(Describe(c, p));
            ListVisible(child, p, lines);
        }
    }

    private static string Describe(dfControl c, string path)
    {
        var sb = new StringBuilder(path).Append(" <").Append(c.GetType().Name).Append('>');
        string text = null;
        if (c is dfLabel) text = ((dfLabel)c).Text;
        else if (c is dfButton) text = ((dfButton)c).Text;
        else if (c is dfTextbox) text = ((dfTextbox)c).Text;
        else if (c is dfRichTextLabel) text = ((dfRichTextLabel)c).Text;
        if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
        if (c is dfCheckbox) sb.Append(((dfCheckbox)c).IsChecked ? " [x]" : " [ ]");
        if (c is dfTabstrip) sb.Append(" [tab ").Append(((dfTabstrip)c).SelectedIndex).Append(']');
        if (c is dfScrollPanel) sb.Append(" [scroll ").Append(((dfScrollPanel)c).ScrollPosition.y).Append(']');
        if (c is dfProgressBar) sb.Append(" [value ").Append(((dfProgressBar)c).Value).Append(']');
        if (!c.IsEnabled) sb.Append(" [disabled]");
        if (c.IsGray) sb.Append(" [gray]");
        return sb.ToString();
    }
}

// The language manager on the GUI manager's object: the game's string tables (Config/string_config), read once.
public class dfLanguageManager : MonoBehaviour
{
    private static Dictionary<string, string> strings;

    // A key's text (string.xml before name_string.xml, as StrDict looks it up); an unknown key is returned as it is.
    public string GetValue(string key)
    {
        if (strings == null)
        {
            var table = new Dictionary<string, string>();
            foreach (var file in new[] { "string", "name_string" })
            {
                var asset = Resources.Load(string.Format("Config/string_config/{0}", file)) as TextAsset;
                if (asset == null) continue;
                var doc = new System.Xml.XmlDocument { XmlResolver = null };
                doc.LoadXml(asset.text);
                foreach (System.Xml.XmlElement e in doc.DocumentElement.GetElementsByTagName("string"))
                {
                    var name = e.GetAttribute("name");
                    if (!table.ContainsKey(name)) table[name] = e.InnerText.Replace("\\t", "\t").Replace("\\n", "\n");
                }
            }
            strings = table;
        }
        string value;
        return strings.TryGetValue(key, out value) ? value : key;
    }
}

public class dfAtlas : MonoBehaviour { }

public class dfTouchInfo { }

public abstract class dfGestureBase : MonoBehaviour
{
    public dfGestureState State { get; set; }
    public Vector2 StartPosition { get; set; }
    public Vector2 CurrentPosition { get; set; }
}

public class dfRenderData : IDisposable
{
    private static readonly Queue<dfRenderData> pool = new Queue<dfRenderData>();

    public static void FlushObjectPool() { pool.Clear(); }

    public void Dispose() { pool.Enqueue(this); }
}

public class dfList<T> : List<T>, IDisposable
{
    public void Dispose() { Clear(); }
}
