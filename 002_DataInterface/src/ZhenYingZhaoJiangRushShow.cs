/*
 * Plays a reveal sequence for a list of cortege ids passed in a message. It adds one entry at a
 * time to a scroll panel, timed with Unity's Invoke. Init reads the ids and schedules ShowCortege,
 * which adds the next entry and either schedules itself again or, for a high-rarity entry, plays
 * an effect and then calls ShowModel. Once the last entry is shown, a tip appears and a click on
 * the mask closes the panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ZhenYingZhaoJiangRushShow : MonoBehaviour
{
    private enum eCtlTags
    {
        Screen,
    }

    /// <summary>
    /// Entries whose config rarity is at least this value get the effect and model display.
    /// </summary>
    private const int _effectRarity = 135;
    private const float _showInterval = 0.3f;
    private const float _effectLen = 2.3f;
    private const string _effectPath = "Effect/_UIEffects/UI_Boost_3-1";

    private dfControl _lblTip;
    private dfScrollPanel _scpCortegeList;

    private List<int> _cortegeList = new List<int>();
    /// <summary>
    /// Index of the last revealed entry. It starts at -1 so the first call shows index 0.
    /// </summary>
    private int _shownIndex = -1;
    private GameObject _effectGo;
    /// <summary>
    /// Set once every entry is shown. Until then, clicks on the mask are ignored.
    /// </summary>
    private bool _cortegeShown = false;


    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    void Init(Dictionary<string, object> msg)
    {
        var path = new Dictionary<eCtlTags, string>()
        {
            {eCtlTags.Screen, "Mask"},
        };

        var go = gameObject;
        foreach (var kvp in path)
        {
            var ctl = go.FindCtl(kvp.Value);
            ctl.Tag = kvp.Key;
            ctl.Click += CtlClickHandler;

            _clickCtls.Add(kvp.Key, ctl);
        }

        _lblTip = go.FindCtl("UI/BottonLabel");
        _lblTip.SetVisible(false);

        _scpCortegeList = go.FindCtl("UI/CortegePanel/CortegeList") as dfScrollPanel;


        // Reads ids from keys "1", "2" and so on, stopping at the first missing key; with keys
        // "1", "2" and "4", only two ids are read.
        for (int i = 1; msg.ContainsKey(i.ToString()); i++)
        {
            _cortegeList.Add(msg[i.ToString()].ToInt());
        }
        
        // The first reveal is scheduled through Invoke, not called directly.
        Invoke("ShowCortege", 0f);
    }

    public void ShowCortege()
    {
        // Example: with three ids, the sequence is done once _shownIndex reaches 2. With no ids,
        // -1 >= -1 ends it on the first call. The tip is shown only the first time.
        if (_shownIndex >= _cortegeList.Count -1)
        {
            if (_cortegeShown == false)
            {
                _cortegeShown = true;
                 _lblTip.SetVisible(true);
            }
           
            
            return;
        }

        _shownIndex++;
        var cortegeId = _cortegeList[_shownIndex];
        var cc = CortegeProperty.GetCortegeConfig(cortegeId);


        var ctl = _scpCortegeList.AddPrefab("UIPanel/HuoDong/ZhenYingZhaoJiang/CortegeScrollItem");
        // The scroll item root is itself the icon sprite.
        var sprIcon = ctl as dfSprite;
        var sprName = ctl.gameObject.FindCtl("Name/Value") as dfLabel;
       
        CommonUtil.SetIcon(sprIcon, (int)eActionAttachType.AAT_COSTUME, cortegeId);
        sprName.SetText(CommonUtil.GetObjectName((int)eActionAttachType.AAT_COSTUME, cortegeId));
        CommonUtil.SetRewardNameColor(sprName, (int)eActionAttachType.AAT_COSTUME, cortegeId);
        if (cc.rarity >= _effectRarity)
        {
            _effectGo = GameObjectExtensions.Create(_effectPath);
            ctl.gameObject.AddChild(_effectGo);
            _effectGo.SetLocalPosition(0.15f, -0.13f, 0f);


            // The next step waits for the effect length, 2.3 seconds, not the normal 0.3-second
            // interval.
            Invoke("ShowModel", _effectLen);
        }
        else
        {
            Invoke("ShowCortege", _showInterval);
        }


    }

    /// <summary>
    /// Removes the effect and opens the recruit display for the entry at the current index.
    /// </summary>
    void ShowModel()
    {
        GameObjectExtensions.Destroy(_effectGo, false);
        _effectGo = null;

        var roleId = _cortegeList[_shownIndex];
        RecruitShowUIHandle.CreateFromOther(new List<int>() { roleId });
    }

    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        var key = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", key);

        switch (key)
        {
            case eCtlTags.Screen:
                // Closing is blocked until the whole sequence has been shown.
                if (_cortegeShown == false)
                {
                    return;
                }

                GameObjectExtensions.Destroy(gameObject, false);



                break;
        }
    }

    void OnDestroy()
    {
        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    static WeakReference _wrInstance;
    public static ZhenYingZhaoJiangRushShow Instance
    {
        get
        {
            return _wrInstance.ToOrigin(null as ZhenYingZhaoJiangRushShow);
        }
    }

    /// <summary>
    /// Instantiates the panel under rootGo's control, attaches this component, keeps a weak
    /// reference and starts the sequence with msg.
    /// </summary>
    public static void Create(UnityEngine.GameObject rootGo, Dictionary<string, object> msg)
    {
        dfControl ctl = rootGo.GetdfControl().AddPrefabConcentric("UIPanel/HuoDong/ZhenYingZhaoJiang/RushShowPanel") as dfControl;
        _wrInstance = new WeakReference(ctl.AddComponent<ZhenYingZhaoJiangRushShow>());
        Instance.Init(msg);
    }
}
