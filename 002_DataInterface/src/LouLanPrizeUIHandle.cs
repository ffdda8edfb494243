/*
 * Shows either the LouLan reward list or a ranking list in one scroll panel, filled lazily. The
 * parameterless Create and Init build the reward list from JLouLanPrize segments ordered by their
 * Order; the other pair takes a ready list plus the player's score and rank. Both paths run
 * InitCtls, which binds the Close button and then calls InitScrollPanel. InitScrollPanel adds the
 * first ten rows and registers a scroll-end handler that adds five more each time. Rows are built
 * by LouLanScrollItemUIHandle, which is told which mode is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DataInterface;

public class LouLanPrizeUIHandle : MonoBehaviour {


    /// <summary>
    /// Number of rows created when the panel opens, and number added on each scroll-end event.
    /// </summary>
    private const int _StartAddItemCount = 10;
    private const int _DynamicAddItemCount = 5;

    private dfScrollPanel _scpItems;

    private LouLanPrize[] _prizes;
    private bool _isTopList;

    private dfLabel _lblScore;
    private dfLabel _lblRank;

    private int _score;
    private int _rank;

    /// <summary>
    /// Row source for either mode; the element at the panel's current item count is the next one to
    /// add.
    /// </summary>
    private IList _itemList;
    #region UIControl

    private enum eCtlTags
    {
        Close = 0,
    }

    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    private void Awake()
    {
    }

    private void Init()
    {
        _isTopList = false;
        InitCtls();
    }

    private void Init(IList topList, int score, int rank)
    {
        _isTopList = true;
        _itemList = topList;
        _score = score;
        _rank = rank;
        InitCtls();
    }

    private void InitCtls()
    {
        GameObject parent = gameObject;

        Dictionary<eCtlTags, string> ctlName;
        if (_isTopList)
        {
            ctlName = new Dictionary<eCtlTags, string>()
            {
                {eCtlTags.Close, "Close"},
            };

            _scpItems = parent.FindCtl("ScrollPanel") as dfScrollPanel;
            _lblScore = parent.FindCtl("Point") as dfLabel;
            _lblRank = parent.FindCtl("Rank") as dfLabel;
            _lblScore.SetText(_score);
            _lblRank.SetText(_rank);
        }
        else
        {
            ctlName = new Dictionary<eCtlTags, string>()
            {
                {eCtlTags.Close, "Close"},
            };
            _scpItems = parent.FindCtl("ScrollPanel") as dfScrollPanel;

            int count = JLouLanPrize.GetSegmentCount();
            _prizes = new LouLanPrize[count];
            // When LouLan is closed, the next prize cortege is used instead of the current one.
            int prizeCortege = LouLanUIHandle.Instance._louLanData.PrizeCortege;
            if (!LouLanUIHandle.Instance._louLanData.IsOpen)
            {
                prizeCortege = LouLanUIHandle.Instance._louLanData.NextPrizeCortege;
            }

            for (int i = 0; i < count; i++)
            {
                var prize = JLouLanPrize.GetLouLanPrize(i);
                // Segments are placed by Order, so Orders must run from 1 to count and be
                // distinct: an Order out of range throws, and a duplicate leaves another slot
                // null, which AddOneItem later reports.
                _prizes[prize.Order - 1] = prize;
                foreach (var item in prize.PrizeList)
                {
                    if (item.objectType == _StartAddItemCount)
                    {
                        item.attachType = prizeCortege;
                    }
                }
            }

            _itemList = new List<LouLanPrize>();
            for (int i = 0; i < count; i++)
            {
                _itemList.Add(_prizes[i]);
            }
        }

        foreach (var prize in ctlName)
        {
            dfControl dfCtl = parent.FindCtl(prize.Value);
            dfCtl.Tag = prize.Key;
            dfCtl.Click += CtlClickHandler;
            _clickCtls.Add(prize.Key, dfCtl);
        }

        InitScrollPanel();
    }

    private void InitOneItem(object info)
    {
        LouLanScrollItemUIHandle.Create(_scpItems, info, _isTopList);
    }

    private void AddOneItem()
    {
        // Rows are appended in order, so the number already in the panel is the next index; once
        // it reaches the list length, further calls do nothing.
        int indx = _scpItems.GetItemCount();
        if (indx >= _itemList.Count)
        {
            return;
        }

        object info = _itemList[indx];
        // A null entry logs an error and adds no row.
        if (info == null)
        {
            Print.E("item data is null");
            return;
        }

        InitOneItem(info);
    }

    /// <summary>
    /// With 23 entries the panel holds 10 rows after InitScrollPanel, then 15, 20 and 23 after
    /// successive scroll ends; later scroll ends add nothing.
    /// </summary>
    private void DynamicAddScrollItem(dfControl ctl)
    {
        for (int i = 0; i < _DynamicAddItemCount; i++)
        {
            AddOneItem();
        }
    }

    private void InitScrollPanel()
    {
        for (int i = 0; i < _StartAddItemCount; i++)
        {
            AddOneItem();
        }
        _scpItems.RegisterScrollEndHandler(DynamicAddScrollItem);
        // The handler is registered after the initial rows are added, and the panel is then
        // scrolled back to the top.
        _scpItems.SetScrollPosition(0, 0);
    }

    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        eCtlTags tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.Close:
                Clear();
                break;

            default:
                break;
        }
    }

    private void OnDestroy()
    {
        foreach (var dfCtl in _clickCtls.Values)
        {
            dfCtl.Click -= CtlClickHandler;
        }
    }
    #endregion

    #region Initializatwion

    private void Clear()
    {
        GameObjectExtensions.Destroy(this.gameObject, false);
    }

    #endregion

    #region LouLanPrizeUIHandle Create

    public static void Create(GameObject rootGo)
    {
        dfControl parentCtl = rootGo.GetdfControl();
        // The two Create overloads differ only in prefab, position and Init call; BringToFront
        // keeps the new panel above existing siblings.
        dfControl prizeObj = parentCtl.AddPrefabWithPosition("UIPanel/LouLan/PrizeList", new Vector3(328, 15, 0));
        prizeObj.BringToFront();
        LouLanPrizeUIHandle script = prizeObj.AddComponent<LouLanPrizeUIHandle>();
        script.Init();
    }

    public static void Create(GameObject rootGo, IList topList, int score, int rank)
    {
        dfControl parentCtl = rootGo.GetdfControl();
        dfControl prizeObj = parentCtl.AddPrefabWithPosition("UIPanel/LouLan/TopList", new Vector3(328, 36, 0));
        prizeObj.BringToFront();
        LouLanPrizeUIHandle script = prizeObj.AddComponent<LouLanPrizeUIHandle>();
        script.Init(topList, score, rank);
    }
    #endregion
}
