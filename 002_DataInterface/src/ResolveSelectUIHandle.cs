/*
 * Shows a modal picker of candidate items for resolve or revert. Each static Create adds a grey
 * background and the panel prefab, moves the panel 31 on y, keeps the component in a weak static
 * reference and calls the matching Init. Init stores reversed copies of the lists and calls
 * InitCtls. In resolve mode that sets up one scroll panel and a selection counter; in revert mode
 * it sets up a tab strip over three scroll panels. Each panel gets 8 rows the first time it is
 * shown and 4 more each time it is scrolled to the end. Close and confirm both call Clear, which
 * notifies the altar and destroys the panel and background.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

/// <summary>
/// 熔炼材料挑选界面
/// 熔炼与还原，挑选的界面是不一样的
/// </summary>
public class ResolveSelectUIHandle : MonoBehaviour
{
    /// <summary>
    /// Rows added when a scroll panel is filled for the first time.
    /// </summary>
    private const int _StartAddItemCount = 8;
    /// <summary>
    /// Rows added each time a panel reports reaching its scroll end.
    /// </summary>
    private const int _DynamicAddItemCount = 4;
    /// <summary>
    /// Only used as the denominator in the selected-count label.
    /// </summary>
    private const int _MaxSelectedCount = 4;

    private enum eCtlTags
    {
        Close,
        Confirm,
    }

    /// <summary>
    /// Revert values follow tab order, because the tab index is cast straight to this enum: tab 0
    /// is hero, 1 equip, 2 talisman. RevertHero is also the field's default value of 0.
    /// </summary>
    private enum eScrollType
    {
        RevertHero,
        RevertEquip,
        RevertTalisman,
        Resolve,
    }

    private dfControl _pnlHeroTitle;
    private dfControl _pnlEquipTitle;
    //熔炼标题
    private dfLabel _lblSelectedCount;
    //还原标题
    private dfLabel _lblEmptyTipHero;
    private dfLabel _lblEmptyTipEquip;
    private dfLabel _lblEmptyTipTalisman;
    //滚动容器
    private dfScrollPanel _scpResolve;
    private dfScrollPanel _scpRevertHero;
    private dfScrollPanel _scpRevertEquip;
    private dfScrollPanel _scpRevertTalisman;
    private dfTabstrip _tstRevert;
    private dfTabContainer _tcnRevert;
    //背景
    private GameObject _bkgGo;

    private eAltarType _altarType;
    private eScrollType _scrollType;
    //滚动条列表
    private IList _resolveItemList;
    private IList _revertHeroList;
    private IList _revertEquipList;
    private IList _revertTalismanList;
    private bool _revertHeroInited;
    private bool _revertEquipInited;
    private bool _revertTalismanInited;
    //已选中列表
    private Dictionary<long, bool> _selectedItems;
    //可滚动子次
    private Dictionary<eScrollType, IList> _scrollItemLists;
    private Dictionary<eScrollType, dfScrollPanel> _scrollPnls;
    private Dictionary<eScrollType, bool> _scrollPnlInited;
    //操作控件
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    #region Behavior Handle
    void Awake()
    {
    }
    #endregion

    private void InitCtls()
    {
        GameObject srcGo = gameObject;

        Dictionary<eCtlTags, string> ctlPathList;


        // Revert mode has no confirm button and no count label; those fields stay null.
        if (_altarType == eAltarType.revert)
        {
            //还原
            ctlPathList = new Dictionary<eCtlTags, string>()
            {
                { eCtlTags.Close, "LIANHUN_SelectCloseButton" },
            };

            _lblEmptyTipHero = srcGo.FindCtl("EmptyTipPanel/Hero") as dfLabel;
            _lblEmptyTipEquip = srcGo.FindCtl("EmptyTipPanel/Equip") as dfLabel;
            _lblEmptyTipTalisman = srcGo.FindCtl("EmptyTipPanel/Talisman") as dfLabel;

            //选项卡控件
            _tcnRevert = srcGo.FindCtl("TabContainer") as dfTabContainer;
            _tstRevert = srcGo.FindCtl("Tabstrip") as dfTabstrip;
            _tstRevert.TabPages = _tcnRevert;
            _tstRevert.SelectedIndexChanged += SelectedIndexChangeHandler;

            GameObject tcnGo = _tcnRevert.gameObject;
            _scpRevertHero = tcnGo.FindCtl("ScrollPanelHero") as dfScrollPanel;
            _scpRevertEquip = tcnGo.FindCtl("ScrollPanelEquip") as dfScrollPanel;
            _scpRevertTalisman = tcnGo.FindCtl("ScrollPanelTalisman") as dfScrollPanel;
        }
        else
        {
            //熔炼
            ctlPathList = new Dictionary<eCtlTags, string>()
            {
                { eCtlTags.Close, "LIANHUN_SelectCloseButton" },
                { eCtlTags.Confirm, "LIANHUN_SelectConfirmButton" },
            };

            _pnlHeroTitle = srcGo.FindCtl("LIANHUN_HeroTitlePanel");
            _pnlEquipTitle = srcGo.FindCtl("LIANHUN_EquipTitlePanel");
            // Only the hero or equip altar shows a title; any other resolve type shows neither.
            _pnlHeroTitle.SetVisible(_altarType == eAltarType.hero);
            _pnlEquipTitle.SetVisible(_altarType == eAltarType.equip);

            _lblSelectedCount = srcGo.FindCtl("LIANHUN_SelectCount") as dfLabel;
            _scpResolve = srcGo.FindCtl("LIANHUN_SelectScrollPanel") as dfScrollPanel;
            // Resolve mode uses a single fixed panel; in revert mode the tab handler changes the
            // type.
            _scrollType = eScrollType.Resolve;
        }

        foreach (var kv in ctlPathList)
        {
            dfControl ctl = srcGo.FindCtl(kv.Value);
            ctl.Click += CtlClickHandler;
            eCtlTags tagKey = kv.Key;
            ctl.Tag = tagKey;
            _clickCtls.Add(tagKey, ctl);
        }


        // Holds the list references as they are now, so Init must set the lists before calling
        // InitCtls. The other mode's entries are null, and only the current _scrollType entry is
        // read.
        this._scrollItemLists = new Dictionary<eScrollType, IList>()
        {
            { eScrollType.Resolve, _resolveItemList},
            { eScrollType.RevertHero, _revertHeroList },
            { eScrollType.RevertEquip, _revertEquipList},
            { eScrollType.RevertTalisman,  _revertTalismanList},
        };

        this._scrollPnls = new Dictionary<eScrollType, dfScrollPanel>()
        {
            { eScrollType.Resolve, _scpResolve },
            { eScrollType.RevertHero, _scpRevertHero },
            { eScrollType.RevertEquip, _scpRevertEquip},
            { eScrollType.RevertTalisman, _scpRevertTalisman},
        };

        // Ensures each panel is filled and its scroll-end handler registered at most once.
        this._scrollPnlInited = new Dictionary<eScrollType, bool>()
        {
            { eScrollType.Resolve, false },
            { eScrollType.RevertHero, false },
            { eScrollType.RevertEquip, false },
            { eScrollType.RevertTalisman, false },
        };

        //选项卡
        if (_tstRevert != null)
        {
            // InitScrollPanel below fills the panel for the current _scrollType, which defaults to
            // RevertHero. If this assignment raises SelectedIndexChanged, the inited flag stops a
            // second fill.
            _tstRevert.SelectedIndex = 0;
        }

        InitScrollPanel();
    }

    //单次数据填充
    private void InitOneItem(object info)
    {
        ResolveScrollItemUIHandle.Create(_scrollPnls[_scrollType], info, _altarType);
    }

    //新增单个数据
    private void AddOneItem()
    {
        // The next index is the number of rows already present, so rows match list positions. For
        // example, with 8 rows and a 10-item list, calls add index 8, then 9, and later calls
        // return at once.
        int index = _scrollPnls[_scrollType].GetItemCount();
        IList itemList = _scrollItemLists[_scrollType];
        if (index >= itemList.Count)
            return;

        object info = itemList[index];
        // No row is added, so the row count stays the same and later calls stop at this same
        // index.
        if (info == null)
        {
            Print.E("item data is null in ResolveSelectUIHandle.AddOneItem");
            return;
        }

        InitOneItem(info);
    }

    //滚动到最下面
    private void DynamicAddScrollItem(dfControl ctl)
    {
        // The control argument is not used; each scroll end adds up to 4 rows.
        for (int i = 0; i < _DynamicAddItemCount; ++i)
        {
            AddOneItem();
        }
    }

    //滚动列表部分 不一次性全部展示
    private void InitScrollPanel()
    {
        if (_scrollPnlInited[_scrollType])
            return;
        _scrollPnlInited[_scrollType] = true;

        for (int i = 0; i < _StartAddItemCount; ++i)
        {
            AddOneItem();
        }
        // Registered once per panel because of the inited flag above.
        _scrollPnls[_scrollType].RegisterScrollEndHandler(DynamicAddScrollItem);
        _scrollPnls[_scrollType].SetScrollPosition(0, 0);
    }

    //创建「熔炼」时初始化
    private void Init(GameObject bkgGo, IList itemList, int selectedCount, eAltarType altarType)
    {
        this._bkgGo = bkgGo;
        this._altarType = altarType;
        // A reversed copy, so [a, b, c] becomes [c, b, a]; the caller's list is not changed.
        this._resolveItemList = SortItemList(itemList);
        InitCtls();
        // Must follow InitCtls, which finds the label. In revert mode the label stays null, so
        // RefreshSelectedCount only works on resolve panels.
        RefreshSelectedCount(selectedCount);
    }

    //创建「还原」时初始化
    private void Init(GameObject bkgGo, IList heroList, IList equipList, IList talismanList)
    {
        this._bkgGo = bkgGo;
        this._altarType = eAltarType.revert;
        _revertHeroList = SortItemList(heroList);
        _revertEquipList = SortItemList(equipList);
        _revertTalismanList = SortItemList(talismanList);
        InitCtls();
    }

    //反序
    private IList SortItemList(IList list)
    {
        // A null list throws on Count, so each Create overload needs non-null lists.
        IList newList = new List<object>();
        for (int i = list.Count - 1; i >= 0; --i)
        {
            newList.Add(list[i]);
        }
        return newList;
    }

    public void RefreshSelectedCount(int selectedCount)
    {
        // For example, 3 selected gives "3/4".
        _lblSelectedCount.SetText(string.Format("{0}/{1}", selectedCount, _MaxSelectedCount));
    }

    //移除控件事件响应
    private void OnDestroy()
    {
        _wrInstance = null;
        foreach (dfControl ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }

        if (_tstRevert != null)
        {
            _tstRevert.SelectedIndexChanged -= SelectedIndexChangeHandler;
        }
    }

    #region Public Operate

    public void Clear()
    {
        // The altar is told first, then the panel and its grey background are destroyed.
        ResolveAltarUIHandle.Instance.AfterSelect();
        GameObjectExtensions.Destroy(gameObject, false);
        GameObjectExtensions.Destroy(_bkgGo, false);
    }

    #endregion

    #region 控件事件响应
    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        eCtlTags tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.Close:
            // Confirm and close share one path; rows have already applied each selection to the
            // altar as it was made.
            case eCtlTags.Confirm:
                this.Clear();
                break;

            default:
                break;
        }
    }

    private void SelectedIndexChangeHandler(dfControl ctl, int index)
    {
        // Relies on the tab order matching eScrollType.
        _scrollType = (eScrollType)index;
        // Each empty tip shows only while its own tab is active and its list has no items.
        _lblEmptyTipHero.SetVisible(_revertHeroList.Count == 0 && _scrollType == eScrollType.RevertHero);
        _lblEmptyTipEquip.SetVisible(_revertEquipList.Count == 0 && _scrollType == eScrollType.RevertEquip);
        _lblEmptyTipTalisman.SetVisible(_revertTalismanList.Count == 0 && _scrollType == eScrollType.RevertTalisman);
        InitScrollPanel();
    }
    #endregion

    #region Static Operate
    private static WeakReference _wrInstance;

    /// <summary>
    /// 界面实例
    /// </summary>
    public static ResolveSelectUIHandle Instance
    {
        get
        {
            return _wrInstance.ToOrigin<ResolveSelectUIHandle>(null);
        }
    }

    //创建「熔炼」
    public static void Create(GameObject rootGo, IList itemList, int selectedCount, eAltarType altarType)
    {
        dfControl rootCtl = GameObjectExtensions.GetdfControl(rootGo);

        dfControl greyBkg = rootCtl.AddPrefabConcentric("UIPanel/GreyBackGound");
        dfControl resolveSelect = rootCtl.AddPrefabConcentric("UIPanel/LianhunUI/LIANHUN_SelectPanel");
        // The panel is centred first, then shifted 31 on y; the background stays centred.
        resolveSelect.RelativePosition += new Vector3(0, 31, 0);
        _wrInstance = new WeakReference(resolveSelect.AddComponent<ResolveSelectUIHandle>());
        ResolveSelectUIHandle.Instance.Init(greyBkg.gameObject, itemList, selectedCount, altarType);
    }

    //创建「还原」
    public static void Create(GameObject rootGo, IList heroList, IList equipList, IList talismanList)
    {
        dfControl rootCtl = GameObjectExtensions.GetdfControl(rootGo);

        dfControl greyBkg = rootCtl.AddPrefabConcentric("UIPanel/GreyBackGound");
        // Revert uses the single-select prefab, which has the tab strip and no confirm button.
        dfControl resolveSelect = rootCtl.AddPrefabConcentric("UIPanel/LianhunUI/LIANHUN_SingleSelectPanel");
        resolveSelect.RelativePosition += new Vector3(0, 31, 0);
        _wrInstance = new WeakReference(resolveSelect.AddComponent<ResolveSelectUIHandle>());
        ResolveSelectUIHandle.Instance.Init(greyBkg.gameObject, heroList, equipList, talismanList);
    }

    #endregion
}
