/*
 * Shows a scrolling list of score-threshold prizes and lets the player view or claim each one.
 * Create instantiates the panel, attaches this component, keeps a weak reference to it, and calls
 * UpdateUI. UpdateUI reads score, prize and claim-status data from
 * ZhenYingZhaoJiangUIHandle.Instance, then rebuilds every prize row in ascending order key. All
 * clicks go to CtlClickHandler, which tells controls apart by their eCtlTags value. Claim requests
 * are sent through ZhenYingZhaoJiangUIHandle.SendMsg, so this class holds no prize state of its
 * own.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class ZhenYingZhaoJiangPrizeUIHandle : MonoBehaviour
{
    /// <summary>
    /// The Icon and Take blocks each hold fifteen consecutive values, so a prize order is turned
    /// into a tag by adding it to Icon1 or Take1.
    /// </summary>
    private enum eCtlTags
    {
        Close,
        Left,
        Right,

        Icon1,
        Icon2,
        Icon3,
        Icon4,
        Icon5,
        Icon6,
        Icon7,
        Icon8,
        Icon9,
        Icon10,
        Icon11,
        Icon12,
        Icon13,
        Icon14,
        Icon15,

        Take1,
        Take2,
        Take3,
        Take4,
        Take5,
        Take6,
        Take7,
        Take8,
        Take9,
        Take10,
        Take11,
        Take12,
        Take13,
        Take14,
        Take15,
    }

    private dfScrollPanel _scpPrizeList;
    private dfLabel _lblScore;
    private dfLabel _lblDiffScore;
    private dfLabel _lblDiffScoreDesc;


    /// <summary>
    /// Every subscribed control by tag, so that ClearPrize and OnDestroy can unsubscribe the same
    /// handlers.
    /// </summary>
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    /// <summary>
    /// Stops the fixed controls from being looked up and subscribed again when UpdateUI runs more
    /// than once; a second Add of the same tag would throw.
    /// </summary>
    private bool ctlInited = false;

    /// <summary>
    /// Prize data keyed by order; the same keys index _scoreGrade and _prizeStatusList.
    /// </summary>
    private Dictionary<int, PrizeTable> _prizeList;
    private Dictionary<int, int> _scoreGrade;
    //State
    public int _score = 0;
    public int _diffScore = 0;
    /// <summary>
    /// When true, the remaining-score description is hidden.
    /// </summary>
    private bool _canTakeAll = false;
    //PrizeOrder - State
    public Dictionary<int, bool> _prizeStatusList = new Dictionary<int, bool>();

    List<int> _cortegePreviewList = new List<int>();

    /// <summary>
    /// Finds the close and arrow buttons and the score labels under this panel. It runs only once.
    /// </summary>
    void InitCtls()
    {
        if (ctlInited == true)
        {
            return;
        }
        ctlInited = true;


        Dictionary<eCtlTags, string> path = new Dictionary<eCtlTags, string>()
        {
            {eCtlTags.Close, "UI/Close"},
            {eCtlTags.Left, "UI/Arrow/Left"},
            {eCtlTags.Right, "UI/Arrow/Right"}
        };

        var go = gameObject;
        foreach (var kvp in path)
        {
            var tag = kvp.Key;
            var ctl = go.FindCtl(kvp.Value);
            ctl.Tag = tag;
            ctl.Click += CtlClickHandler;

            _clickCtls.Add(tag, ctl);
        }

        _scpPrizeList = go.FindCtl("UI/PrizeList") as dfScrollPanel;
        _lblScore = go.FindCtl("UI/Score/ScoreDesc/Value") as dfLabel;
        _lblDiffScore = go.FindCtl("UI/Score/DiffScoreDesc/Value") as dfLabel;
        _lblDiffScoreDesc = go.FindCtl("UI/Score/DiffScoreDesc") as dfLabel;
    }

    /// <summary>
    /// Adds one row to the scroll panel for the prize with this order and wires its icon and claim
    /// button. The order is stored in LuaTag so the click handler can find the prize again.
    /// </summary>
    private void InitPrize(int order, bool isFirst)
    {
        var go = _scpPrizeList.AddPrefab("UIPanel/HuoDong/ZhenYingZhaoJiang/PrizeScrollItem").gameObject;

        var lblCount = go.FindCtl("Count/Value") as dfLabel;
        var lblName = go.FindCtl("Name") as dfLabel;
        var lblScore = go.FindCtl("Score") as dfLabel;
        var sprIcon = go.FindCtl("Icon") as dfSprite;
        var sprStamp = go.FindCtl("Stamp") as dfSprite;
        var takeBtn = go.FindCtl("Take");
        var separator = go.FindCtl("Separator");

        // The first row gets no separator above it.
        separator.SetVisible(!isFirst);


        var pt = _prizeList[order];


        // Claim state from _prizeStatusList: with no entry the button is gray and there is no
        // stamp; with false the button is active; with true the stamp shows and the button is
        // gray.
        bool isTake = false;
        bool isShowStamp = false;
        if (_prizeStatusList.ContainsKey(order))
        {
            //是不是领取
            isTake = !_prizeStatusList[order];
            isShowStamp = !isTake;
        }

        lblScore.SetText(_scoreGrade[order]);
        lblCount.SetText(pt.attachCount);
        lblName.SetText(CommonUtil.GetObjectName(pt.objectType, pt.attachType));
        CommonUtil.SetIcon(sprIcon, pt.objectType, pt.attachType);
        sprStamp.SetVisible(isShowStamp);
        takeBtn.SetGray(!isTake);

        // Example: order 0 maps to Icon1 and Take1, and order 2 maps to Icon3 and Take3.
        var iconTag = (eCtlTags)((int)eCtlTags.Icon1 + order);
        var takeTag = (eCtlTags)((int)eCtlTags.Take1 + order);

        sprIcon.Tag = iconTag;
        sprIcon.LuaTag = order;
        sprIcon.Click += CtlClickHandler;

        _clickCtls[iconTag] = sprIcon;

        takeBtn.Tag = takeTag;
        takeBtn.LuaTag = order;
        takeBtn.Click += CtlClickHandler;

        _clickCtls[takeTag] = takeBtn;
    }

    /// <summary>
    /// Unsubscribes and forgets every per-row icon and claim control, then removes all rows from
    /// the scroll panel.
    /// </summary>
    private void ClearPrize()
    {
        var removedTags = new List<eCtlTags>();
        // Tags are gathered first because removing entries from a Dictionary while enumerating it
        // throws.
        foreach (var kvp in _clickCtls)
        {
            var tag = kvp.Key;
            if ((int)eCtlTags.Icon1 <= (int)tag && (int)tag <= (int)eCtlTags.Icon15 ||
                (int)eCtlTags.Take1 <= (int)tag && (int)tag <= (int)eCtlTags.Take15)
            {
                removedTags.Add(tag);
            }
        }
        foreach (var removedTag in removedTags)
        {
            var ctl = _clickCtls[removedTag];
            _clickCtls.Remove(removedTag);

            ctl.Click -= CtlClickHandler;
        }
        _scpPrizeList.RemoveAllControl();
    }


    /// <summary>
    /// Close destroys the panel, and the arrows show a hint. An icon opens item info for the order
    /// in its LuaTag. A claim button sends a take request only while it is not gray.
    /// </summary>
    void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        var key = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", key);

        switch (key)
        {
            case eCtlTags.Close:
                Clear();
                break;
            case eCtlTags.Left:
            case eCtlTags.Right:
                CommonUtil.DisplayHint("zyzj_scroll_desc");
                break;
            default:
                if ((int)eCtlTags.Icon1 <= (int)key && (int)key <= (int)eCtlTags.Icon15)
                {
                    var pt = _prizeList[ctl.LuaTag];
                    CommonUtil.ShowInfo(pt.objectType, pt.attachType);
                }
                else if ((int)eCtlTags.Take1 <= (int)key && (int)key <= (int)eCtlTags.Take15)
                {
                    // Gray means not claimable, as set in InitPrize.
                    if (ctl.GetGray() == false)
                    {
                        //领取奖励
                        ZhenYingZhaoJiangUIHandle.SendMsg(eMsgEventID.eMsg_Act66_TakeOrder, ctl.LuaTag, false);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Drops the static weak reference and detaches the handler from every tracked control.
    /// </summary>
    void OnDestroy()
    {
        _wrInstance = null;

        foreach (var ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    void Clear()
    {
        GameObjectExtensions.Destroy(gameObject, false);
    }

    /// <summary>
    /// Held weakly, so this static field does not keep a destroyed panel alive.
    /// </summary>
    static WeakReference _wrInstance;
    public static ZhenYingZhaoJiangPrizeUIHandle Instance
    {
        get
        {
            return _wrInstance.ToOrigin(null as ZhenYingZhaoJiangPrizeUIHandle);
        }
    }

    /// <summary>
    /// Instantiates the detail panel under rootGo's control, attaches this handler and fills it at
    /// once.
    /// </summary>
    public static void Create(UnityEngine.GameObject rootGo)
    {

        dfControl _ptCortegeTip = rootGo.GetdfControl().AddPrefabConcentric("UIPanel/HuoDong/ZhenYingZhaoJiang/PrizeDetailPanel") as dfControl;
        _wrInstance = new WeakReference(_ptCortegeTip.AddComponent<ZhenYingZhaoJiangPrizeUIHandle>());
        Instance.UpdateUI();
    }

    /// <summary>
    /// 更新UI
    /// </summary>
    public void UpdateUI()
    {
        InitCtls();

        // The prize dictionaries are read from the main activity handler and are not built here.
        var zyzjMgr = ZhenYingZhaoJiangUIHandle.Instance;
        _score = zyzjMgr._score;
        _diffScore = zyzjMgr._diffScore;
        _canTakeAll = zyzjMgr._canTakeAll;
        _prizeList = zyzjMgr._prizeList;
        _scoreGrade = zyzjMgr._scoreGrade;
        _prizeStatusList = zyzjMgr._prizeStatusList;

        _lblScore.SetText(_score);
        _lblDiffScore.SetText(_diffScore);
        _lblDiffScoreDesc.SetVisible(!_canTakeAll);


        // Dictionary enumeration order is not defined, so the keys are sorted to list prizes from
        // the lowest order up.
        var sortPrizeList = new List<int>();
        foreach (var kvp in _prizeList)
        {
            sortPrizeList.Add(kvp.Key);
        }
        sortPrizeList.Sort();

        // Old rows and their handlers are removed before rebuilding, so a refresh does not
        // duplicate rows.
        ClearPrize();
        bool isFirst = true;
        foreach (var item in sortPrizeList)
        {
            InitPrize(item, isFirst);

            isFirst = false;
        }
    }
}
