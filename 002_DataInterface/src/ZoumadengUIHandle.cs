using System.Collections.Generic;
using UnityEngine;

/// <summary>A system message for the marquee and the chat's system page.</summary>
public class ZoumadengMsg
{
    public string msg_info;
    public long msg_recTime;
}

/// <summary>
/// The marquee across the main screen: system messages are kept in allZoumadengList and each new
/// one scrolls once, right to left, through UIPanel/MainUI/Zoumadeng while the main screen shows.
/// </summary>
public class ZoumadengUIHandle : MonoBehaviour
{
    public static List<ZoumadengMsg> allZoumadengList = new List<ZoumadengMsg>();

    // Pixels a second.
    public float speed = 100f;

    private static ZoumadengUIHandle instance;
    private readonly Queue<ZoumadengMsg> _pending = new Queue<ZoumadengMsg>();
    private bool _inMain;
    private dfControl _panel;
    private dfLabel _label;

    public static ZoumadengUIHandle Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("ZoumadengUIHandle");
                instance = go.AddComponent<ZoumadengUIHandle>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    public void AddZoumadeng(ZoumadengMsg msg)
    {
        allZoumadengList.Add(msg);
        _pending.Enqueue(msg);
    }

    /// <summary>The main screen is up: queued messages play once its root panel exists.</summary>
    public void DisplayZoumadengInMain()
    {
        _inMain = true;
    }

    void Update()
    {
        if (!_inMain)
        {
            return;
        }
        if (_panel == null)
        {
            if (MainUIHandle.MainRoot == null || _pending.Count == 0)
            {
                return;
            }
            _panel = MainUIHandle.MainRoot.AddPrefab("UIPanel/MainUI/Zoumadeng");
            _label = _panel.Find("Text") as dfLabel;
            _panel.SetVisible(false);
        }
        if (!_panel.IsVisible)
        {
            if (_pending.Count == 0)
            {
                return;
            }
            _label.Text = _pending.Dequeue().msg_info;
            _label.RelativePosition = new Vector3(_panel.Width, _label.RelativePosition.y, 0f);
            _panel.SetVisible(true);
        }
        Vector3 p = _label.RelativePosition;
        p.x -= speed * Time.deltaTime;
        _label.RelativePosition = p;
        if (p.x < -_label.Width)
        {
            _panel.SetVisible(false);
        }
    }
}
