/*
 * Drives a two-tab screen that lists the player's heroes and hero pieces, each narrowed by a
 * four-way type filter and filled into a scroll panel five entries at a time. Create builds the
 * view and attaches this component. Start then looks up the controls, tags them, binds handlers,
 * copies hero and piece data out of GameData and fills the hero tab. Checkbox and click events are
 * dispatched by the enum stored in each control's Tag. The piece tab is built lazily on its first
 * visit, and a debris-compose reply rebuilds piece data and marks the hero tab for rebuild. Static
 * isInHeroList and HeroHotDot expose the open screen to other code until OnDestroy clears them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HeroListUIHandle : MonoBehaviour
{
    /// <summary>
    /// Values stored in the Tag of the two clickable controls; OnClickEventHandle casts the Tag
    /// back to pick the action.
    /// </summary>
    private enum CanClickArray
    {
        HeroListReturnBtn,
        CollectorBtn,
    }

    /// <summary>
    /// Values stored in each checkbox's Tag. The order matters: the four filter entries sit at
    /// 2..5, and OnTypeCheckChanged subtracts 2 to get filter index 0..3, so AllTypeCheckBox maps
    /// to 0, which means no filtering.
    /// </summary>
    private enum CheckBoxArray
    {
        HeroPageCheckBox,
        PiecePageCheckBox,
        AllTypeCheckBox,
        ShortTypeCheckBox,
        MiddleTypeCheckBox,
        LongTypeCheckBox,
    }

    /// <summary>
    /// Points at the live screen's HotDotRefresh so other code can refresh the red dot; it is set
    /// in Start and cleared in OnDestroy.
    /// </summary>
    public static CallBackVoid HeroHotDot;
    /// <summary>
    /// Number of slots created in the scroll panel currently being filled; reset by InitHeroSlots
    /// and InitPieceSlots and advanced by LoadMore.
    /// </summary>
    private int _gCurrentCount;
    /// <summary>
    /// Count of heroes whose EquipOrder, CheerOrder and TaishouOrder are all 0, taken in
    /// InitHeroData and shown as the numerator of HeroCountLabel.
    /// </summary>
    private int _currentOtherCount;

    //每页展示数
    private static int _countPerPage = 5;

    //收集更多英雄所需卡片
    private static int _maxOtherCortegeCount = 100;
    /// <summary>
    /// Lazy-rebuild flags. The piece tab starts dirty, so its slots are built only on its first
    /// visit. The hero tab is built in Start and becomes dirty only after a compose reply.
    /// </summary>
    private bool _needInitPiecePanel;
    private bool _needInitHeroPanel;

    /// <summary>
    /// 0 while the hero tab is active, 1 for the piece tab.
    /// </summary>
    private int _currentPage;
    /// <summary>
    /// Selected filter index for each tab, 0..3. A value of 0 shows every entry; any other value
    /// must equal an entry's scope type (see CheckCanShow).
    /// </summary>
    private int _heroTypeChecked;
    private int _pieceTypeChecked;

    #region 组件定义
    public GameObject HeroListView;
    public dfControl RootPanel;
    public dfControl HeroListBasePanel;
    public dfControl HeroListReturnBtn;
    public dfButton CollectorBtn;
    public dfControl HeroListScrollPanel;
    public dfControl PieceListScrollPanel;
    public dfCheckbox HeroPageCheckBox;
    public dfCheckbox PiecePageCheckBox;
    public dfCheckbox AllTypeCheckBox;
    public dfCheckbox ShortTypeCheckBox;
    public dfCheckbox MiddleTypeCheckBox;
    public dfCheckbox LongTypeCheckBox;
    public dfLabel AllTypeTitle;
    public dfLabel ShortTypeTitle;
    public dfLabel MiddleTypeTitle;
    public dfLabel LongTypeTitle;
    public dfLabel TipsNoLabel;
    public dfLabel HeroCountLabel;
    #endregion
    #region 数据定义
    public CallBackVoid FightBack;
    /// <summary>
    /// The data lists hold every entry in display order. The show lists are the filtered subsets,
    /// and slots are created from them by index.
    /// </summary>
    private List<CortegeProperty> heroDataList;
    private List<CortegeProperty> heroShowList;
    private List<DebrisProperty> pieceDataList;
    private List<DebrisProperty> pieceShowList;
    /// <summary>
    /// Filter titles and checkboxes, indexed by filter index 0..3; filled once by FindControls.
    /// </summary>
    private readonly List<dfLabel> typeTitleList;
    private readonly List<dfCheckbox> typeCheckboxList;
    #endregion

    public HeroListUIHandle()
    {
        typeTitleList = new List<dfLabel>();
        typeCheckboxList = new List<dfCheckbox>();
    }

    /// <summary>
    /// Set true by Create as soon as the view exists, and set back to false in OnDestroy.
    /// </summary>
    public static bool isInHeroList = false;
    public static bool IsInHeroListView()
    {
        return isInHeroList;
    }
    /// <summary>
    /// 创建
    /// </summary>
    /// <param name="FightBack"></param>
    /// <returns></returns>
    public static HeroListUIHandle Create(CallBackVoid FightBack = null)
    {
        // Assigns HeroListView, which FindControls searches under. The controls are looked up only
        // when Start runs, after this method has returned.
        var view = ViewController.CreateView("UIPanel/HeroList/HeroListView");
        var handle = view.AddComponent<HeroListUIHandle>();
        handle.HeroListView = view;
        handle.FightBack = FightBack;
        isInHeroList = true;
        return handle;
    }

    #region Unity 生命周期
    // Use this for initialization
    void Start()
    {
        // Controls must be found before their Tags are set and events are bound. Tags are set
        // before any handler is bound, so every handler can dispatch on them.
        FindControls();
        // 初始化参数
        _gCurrentCount = 0;
        _currentOtherCount = 0;
        _needInitPiecePanel = true;
        _needInitHeroPanel = false;
        _currentPage = 0;
        _heroTypeChecked = 0;
        _pieceTypeChecked = 0;
        // Empty show lists let UpdateScrollPanel and LoadMore read Count before either tab has
        // been built.
        heroShowList = new List<CortegeProperty>();
        pieceShowList = new List<DebrisProperty>();

        //初始化点击TAG
        HeroListReturnBtn.Tag = CanClickArray.HeroListReturnBtn;
        CollectorBtn.Tag = CanClickArray.CollectorBtn;
        HeroPageCheckBox.Tag = CheckBoxArray.HeroPageCheckBox;
        PiecePageCheckBox.Tag = CheckBoxArray.PiecePageCheckBox;
        AllTypeCheckBox.Tag = CheckBoxArray.AllTypeCheckBox;
        ShortTypeCheckBox.Tag = CheckBoxArray.ShortTypeCheckBox;
        MiddleTypeCheckBox.Tag = CheckBoxArray.MiddleTypeCheckBox;
        LongTypeCheckBox.Tag = CheckBoxArray.LongTypeCheckBox;

        BindEvent();
        // Data is copied before any slots are built. Piece data is loaded now, but its slots wait
        // until the piece tab is first selected.
        InitHeroData();
        InitPieceData();
        InitHeroSlots();
        // Shows the hero tab first, matching _currentPage = 0.
        UpdateScrollPanel(1);
        HotDotRefresh();

        HeroHotDot = HotDotRefresh;
        // Compose replies are routed to RecvDebrisCompose while the screen lives; OnDestroy
        // unregisters the same handler.
        MsgHandler.RegistRequestFun(eMsgRequestType.DEBRIS_COMPOSE_REQUEST, RecvDebrisCompose);
    }

    /// <summary>
    /// 红点刷新
    /// </summary>
    public void HotDotRefresh()
    {
        // The red dot on the piece-tab checkbox shows only when GameData asks for it and the hero
        // tab is active. On the piece tab it is always hidden.
        bool isNeedCortege = GameData.IsNeedCortegeCube();
        if (isNeedCortege && _currentPage == 0)
        {
            CommonUtil.HotDotTip(PiecePageCheckBox, new Vector2(-5f, -5f), 1, false).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(PiecePageCheckBox, new Vector2(-5f, -5f), 1, false).SetVisible(false);
        }
    }

    /// <summary>
    /// The filter lists are appended in All, Short, Middle, Long order, matching filter indices
    /// 0..3 and the title order UpdateTypeStatus relies on.
    /// </summary>
    private void FindControls()
    {
        // Overwrites any inspector-assigned controls with children found by name under root_panel.
        // The casts use as, so a control of another type yields null.
        RootPanel = HeroListView.FindCtl("root_panel");
        HeroListBasePanel = RootPanel.Find("HeroListBasePanel");
        HeroListReturnBtn = RootPanel.Find("HeroListReturnBtn");
        CollectorBtn = RootPanel.Find("CollectorBtn") as dfButton;
        HeroListScrollPanel = RootPanel.Find("HeroListScrollPanel");
        PieceListScrollPanel = RootPanel.Find("PieceListScrollPanel");
        HeroPageCheckBox = RootPanel.Find("HeroPageCheckBox") as dfCheckbox;
        PiecePageCheckBox = RootPanel.Find("PiecePageCheckBox") as dfCheckbox;
        AllTypeCheckBox = RootPanel.Find("AllTypeCheckBox") as dfCheckbox;
        ShortTypeCheckBox = RootPanel.Find("ShortTypeCheckBox") as dfCheckbox;
        MiddleTypeCheckBox = RootPanel.Find("MiddleTypeCheckBox") as dfCheckbox;
        LongTypeCheckBox = RootPanel.Find("LongTypeCheckBox") as dfCheckbox;
        AllTypeTitle = RootPanel.Find("AllTypeTitle") as dfLabel;
        ShortTypeTitle = RootPanel.Find("ShortTypeTitle") as dfLabel;
        MiddleTypeTitle = RootPanel.Find("MiddleTypeTitle") as dfLabel;
        LongTypeTitle = RootPanel.Find("LongTypeTitle") as dfLabel;
        TipsNoLabel = RootPanel.Find("TipsNoLabel") as dfLabel;
        HeroCountLabel = RootPanel.Find("HeroCountLabel") as dfLabel;

        //Bkg
        dfTextureSprite TextureSprite = HeroListView.FindCtl("HeroListTexture") as dfTextureSprite;
        TextureSprite.Texture = ResourceManager.Instance.LoadResource("Bkg/Texture/cangku") as Texture;

        //typeGather
        typeTitleList.Add(AllTypeTitle);
        typeTitleList.Add(ShortTypeTitle);
        typeTitleList.Add(MiddleTypeTitle);
        typeTitleList.Add(LongTypeTitle);

        typeCheckboxList.Add(AllTypeCheckBox);
        typeCheckboxList.Add(ShortTypeCheckBox);
        typeCheckboxList.Add(MiddleTypeCheckBox);
        typeCheckboxList.Add(LongTypeCheckBox);
    }

    /// <summary>
    /// All six checkboxes share OnCheckboxChange and both buttons share OnClickEventHandle; each
    /// dispatches on the control's Tag.
    /// </summary>
    private void BindEvent()
    {
        //ToggleButton event
        HeroPageCheckBox.CheckChanged += OnCheckboxChange;
        PiecePageCheckBox.CheckChanged += OnCheckboxChange;

        //Filter Button event
        AllTypeCheckBox.CheckChanged += OnCheckboxChange;
        ShortTypeCheckBox.CheckChanged += OnCheckboxChange;
        MiddleTypeCheckBox.CheckChanged += OnCheckboxChange;
        LongTypeCheckBox.CheckChanged += OnCheckboxChange;

        HeroListReturnBtn.Click += OnClickEventHandle;
        CollectorBtn.Click += OnClickEventHandle;
    }

    /// <summary>
    /// Removes exactly the pairs BindEvent adds. It is called from OnDestroy so the controls stop
    /// calling into this component.
    /// </summary>
    private void UnBindEvent()
    {
        HeroPageCheckBox.CheckChanged -= OnCheckboxChange;
        PiecePageCheckBox.CheckChanged -= OnCheckboxChange;
        AllTypeCheckBox.CheckChanged -= OnCheckboxChange;
        ShortTypeCheckBox.CheckChanged -= OnCheckboxChange;
        MiddleTypeCheckBox.CheckChanged -= OnCheckboxChange;
        LongTypeCheckBox.CheckChanged -= OnCheckboxChange;
        HeroListReturnBtn.Click -= OnClickEventHandle;
        CollectorBtn.Click -= OnClickEventHandle;
    }

    /// <summary>
    /// 碎片排序
    /// </summary>
    /// <param name="arg0"></param>
    /// <param name="arg1"></param>
    /// <returns></returns>
    private int CSortPiece(DebrisProperty arg0, DebrisProperty arg1)
    {
        // Composite key, larger first: collected outranks count, and count outranks rarity, as
        // long as count*1000 + rarity stays below 100000 and rarity stays below 1000. For example,
        // collected 1, count 3, rarity 2 gives 103002, which sorts ahead of collected 0, count 50,
        // rarity 5 at 50005.
        long value1 = arg0.collected * 100000 + arg0.count * 1000 + arg0.rarity;
        long value2 = arg1.collected * 100000 + arg1.count * 1000 + arg1.rarity;
        if (value1 > value2)
        {
            // Returning negative when arg0 has the larger key makes List.Sort order descending.
            return -1;
        }
        else if (value1 < value2)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// 选择类型
    /// </summary>
    /// <param name="type"></param>
    private void UpdateScrollPanel(int type)
    {
        // Type 1 shows the hero panel with its count label, and type 2 shows the piece panel.
        // TipsNoLabel is shared between them, so its text is reset for whichever list is empty.
        if (type == 1)
        {
            HeroListScrollPanel.IsVisible = true;
            PieceListScrollPanel.IsVisible = false;
            HeroCountLabel.IsVisible = true;
            if (heroShowList.Count == 0)
            {
                TipsNoLabel.Text = StrDict.GetStr("tips_has_no_cortege");
                TipsNoLabel.IsVisible = true;
            }
            else
            {
                TipsNoLabel.IsVisible = false;
            }
            // For example, 37 unassigned heroes gives 37/100. The numerator comes from the last
            // InitHeroData call, not from the filtered list.
            HeroCountLabel.Text = string.Format("{0}/{1}",
                _currentOtherCount, _maxOtherCortegeCount);
        }
        else if (type == 2)
        {
            HeroListScrollPanel.IsVisible = false;
            PieceListScrollPanel.IsVisible = true;
            HeroCountLabel.IsVisible = false;
            if (pieceShowList.Count == 0)
            {
                TipsNoLabel.Text = StrDict.GetStr("tips_has_no_piece");
                TipsNoLabel.IsVisible = true;
            }
            else
            {
                TipsNoLabel.IsVisible = false;
            }

        }
    }

    /// <summary>
    /// 初始化英雄数据
    /// </summary>
    private void InitHeroData()
    {
        // Copies GameData.cortegeListOrder after SortCortege, then moves heroes with EquipOrder >
        // 0 toward the front.
        GameData.SortCortege();
        heroDataList = new List<CortegeProperty>();
        _currentOtherCount = 0;
        for (int i = 0; i < GameData.cortegeListOrder.Count; i++)
        {
            int firstOrder = GameData.cortegeListOrder[i].EquipOrder;
            int secondOrder = GameData.cortegeListOrder[i].CheerOrder;
            int otherOrder = GameData.cortegeListOrder[i].TaishouOrder;

            // Heroes with no equip, cheer or TaishouOrder value count toward the total in
            // HeroCountLabel.
            if (firstOrder == 0 && secondOrder == 0 && otherOrder == 0)
            {
                _currentOtherCount++;
            }
            heroDataList.Add(GameData.cortegeListOrder[i]);
        }

        // Position 0 is never moved; equipped heroes found later are pulled to index 1, 2 and so
        // on, in the order they are met. For example, with C and D equipped, [A, B, C, D] becomes
        // [A, C, B, D] and then [A, C, D, B].
        int index = 1;
        //参战英雄放在最前
        for (int i = 1; i < heroDataList.Count; i++)
        {
            if (heroDataList[i].EquipOrder <= 0)
                continue;
            // An equipped entry that is already at or before the insertion point stays where it
            // is, and index does not advance.
            if (i <= index)
                continue;

            CortegeProperty hero = heroDataList[i];
            // Removing at i and inserting at index < i shifts the entries between them right by
            // one. The entry now at i was already examined, so continuing from i + 1 skips nothing
            // unexamined.
            heroDataList.RemoveAt(i);
            heroDataList.Insert(index, hero);
            //排序完成之后，index进行自增　
            index++;
        }
    }

    /// <summary>
    /// 初始化碎片数据
    /// </summary>
    private void InitPieceData()
    {
        // Dictionary enumeration order is not relied on; CSortPiece fixes the order afterwards.
        pieceDataList = new List<DebrisProperty>();
        foreach (var debrisProperty in GameData.cortegeDebrisList.Values)
        {
            pieceDataList.Add(debrisProperty);
        }

        pieceDataList.Sort(CSortPiece);
    }

    /// <summary>
    /// 滚动到底时加载更多
    /// </summary>
    /// <param name="control"></param>
    private void LoadMore(dfControl control)
    {
        // Registered as the scroll-end handler of both panels. The Tag set by InitHeroSlots (1) or
        // InitPieceSlots (2) picks the list, and the panel's current child count is the index of
        // the next entry to create.
        int _currentCount = control.Controls.Count;
        _gCurrentCount = _currentCount;
        int _loadingCount = _countPerPage;
        // 根据控制器的tag属性，找到相应的方法创建英雄展示
        if (((int)control.Tag) == 1)
        {
            if (_currentCount >= heroShowList.Count)
            {
                return;
            }
            // Clamps the batch to what remains. With 12 heroes and 5 children it creates entries
            // 5..9; with 10 children, 10 + 5 >= 12, so it creates only 10 and 11; with 12 children
            // it returns early.
            if (_gCurrentCount + _countPerPage >= heroShowList.Count)
            {
                _loadingCount = heroShowList.Count - _gCurrentCount;
            }
            for (int i = _gCurrentCount; i < _gCurrentCount + _loadingCount; i++)
            {
                HeroInfoSlot.CreateHero(RootPanel, HeroListScrollPanel, heroShowList[i]);
            }
        }
        else
        {
            if (_currentCount >= pieceShowList.Count)
            {
                return;
            }
            if (_gCurrentCount + _countPerPage >= pieceShowList.Count)
            {
                _loadingCount = pieceShowList.Count - _gCurrentCount;
            }
            for (int i = _gCurrentCount; i < _gCurrentCount + _loadingCount; i++)
            {
                HeroInfoSlot.CreatePiece(RootPanel, PieceListScrollPanel, pieceShowList[i]);
            }
        }
        _gCurrentCount += _loadingCount;
    }

    /// <summary>
    /// 初始化英雄Slot
    /// </summary>
    private void InitHeroSlots()
    {
        // Uses Unity's object truth test, so the rebuild is skipped when the panel is missing or
        // destroyed.
        if (HeroListScrollPanel)
        {
            // Rebuilds from scratch on each call. It clears old slots, refilters heroDataList with
            // the current hero filter and creates at most _countPerPage slots; the rest arrive
            // through LoadMore.
            CommonUtil.RmoveAllControl(HeroListScrollPanel);
            _gCurrentCount = 0;
            heroShowList = new List<CortegeProperty>();
            for (int i = 0; i < heroDataList.Count; i++)
            {
                if (!CheckCanShow((int)heroDataList[i].ScopeType, 1))
                    continue;
                heroShowList.Add(heroDataList[i]);
            }
            // For example, 3 matching heroes gives 3 slots, while 12 gives 5.
            int _createCount = _countPerPage;
            if (_countPerPage > heroShowList.Count)
            {
                _createCount = heroShowList.Count;
            }
            if (_createCount == 0)
            {
                TipsNoLabel.Text = StrDict.GetStr("tips_has_no_cortege");
                TipsNoLabel.IsVisible = true;
            }
            else
            {
                TipsNoLabel.IsVisible = false;
            }
            for (int i = 0; i < _createCount; i++)
            {
                HeroInfoSlot.CreateHero(RootPanel, HeroListScrollPanel, heroShowList[i]);
            }
            _gCurrentCount = _createCount;
            // Tag 1 tells LoadMore to read heroShowList for this panel.
            HeroListScrollPanel.Tag = 1;

            //注册循环页面事件
            (HeroListScrollPanel as dfScrollPanel).RegisterScrollEndHandler(LoadMore);
        }
    }

    /// <summary>
    /// 初始化英雄碎片
    /// </summary>
    private void InitPieceSlots()
    {
        // Same flow as InitHeroSlots, applied to the piece list with the piece filter and Tag 2.
        if (PieceListScrollPanel)
        {
            CommonUtil.RmoveAllControl(PieceListScrollPanel);
            _gCurrentCount = 0;
            pieceShowList = new List<DebrisProperty>();
            for (int i = 0; i < pieceDataList.Count; i++)
            {
                if (!CheckCanShow((int)pieceDataList[i].scopeType, 2))
                    continue;
                pieceShowList.Add(pieceDataList[i]);
            }
            int _createCount = _countPerPage;
            if (_countPerPage > pieceShowList.Count)
            {
                _createCount = pieceShowList.Count;
            }
            if (_createCount == 0)
            {
                TipsNoLabel.Text = StrDict.GetStr("tips_has_no_piece");
                TipsNoLabel.IsVisible = true;
            }
            else
            {
                TipsNoLabel.IsVisible = false;
            }
            for (int i = 0; i < _createCount; i++)
            {
                HeroInfoSlot.CreatePiece(RootPanel, PieceListScrollPanel, pieceShowList[i]);
            }
            _gCurrentCount = _createCount;
            PieceListScrollPanel.Tag = 2;

            //注册循环页面事件
            (PieceListScrollPanel as dfScrollPanel).RegisterScrollEndHandler(LoadMore);
        }
    }

    /// <summary>
    /// 检查该英雄是否可以显示
    /// </summary>
    /// <param name="scopeType"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    private bool CheckCanShow(int scopeType, int type)
    {
        // Type 1 uses the hero-tab filter and type 2 the piece-tab filter; any other type shows
        // nothing. For example, filter 0 shows every entry, and filter 3 shows only entries whose
        // scope type is 3.
        if (type == 1)
        {
            //英雄Tab
            if (_heroTypeChecked == 0 || scopeType == _heroTypeChecked)
            {
                return true;
            }
        }
        else if (type == 2)
        {
            //碎片Tab
            if (_pieceTypeChecked == 0 || scopeType == _pieceTypeChecked)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 设置Title状态
    /// </summary>
    /// <param name="needChangeI"></param>
    /// <param name="isChecked"></param>
    private void UpdateTypeStatus(int needChangeI, bool isChecked)
    {
        // needChangeI is a filter index 0..3 into typeTitleList. Checked titles get one fixed
        // color and unchecked titles another.
        if (isChecked)
        {
            typeTitleList[needChangeI].Color = new Color32((byte)153, (byte)233, (byte)38, (byte)255);
        }
        else
        {
            typeTitleList[needChangeI].Color = new Color32((byte)202, (byte)168, (byte)146, (byte)255);
        }
    }

    /// <summary>
    /// 页面切换
    /// </summary>
    /// <param name="Tag"></param>
    private void OnPageCheckChanged(CheckBoxArray Tag)
    {
        // Each tab keeps its own filter. When the two differ, the filter checkboxes are switched
        // from the other tab's choice to this tab's. _currentPage is set first, so any handler run
        // by those IsChecked changes sees the new tab.
        if (Tag == CheckBoxArray.HeroPageCheckBox)
        {
            _currentPage = 0;
            if (_heroTypeChecked != _pieceTypeChecked)
            {
                typeCheckboxList[_pieceTypeChecked].IsChecked = false;
                typeCheckboxList[_heroTypeChecked].IsChecked = true;
            }
            // Rebuilds only when marked dirty: the hero tab after a compose reply, and the piece
            // tab on its first visit.
            if (_needInitHeroPanel)
            {
                InitHeroData();
                InitHeroSlots();
                _needInitHeroPanel = false;
            }
            UpdateScrollPanel(1);
        }
        else
        {
            _currentPage = 1;
            if (_heroTypeChecked != _pieceTypeChecked)
            {
                typeCheckboxList[_heroTypeChecked].IsChecked = false;
                typeCheckboxList[_pieceTypeChecked].IsChecked = true;
            }
            if (_needInitPiecePanel)
            {
                InitPieceData();
                InitPieceSlots();
                _needInitPiecePanel = false;
            }
            UpdateScrollPanel(2);
        }
        // Re-evaluated because the dot depends on _currentPage.
        HotDotRefresh();
    }

    /// <summary>
    /// 英雄分路筛选
    /// </summary>
    /// <param name="control"></param>
    private void OnTypeCheckChanged(dfControl control)
    {
        // Tag values 2..5 become filter index 0..3; for example, ShortTypeCheckBox (3) gives 1.
        int _needChangeI = (int)control.Tag - 2;
        bool _isChecked = (control as dfCheckbox).IsChecked;

        UpdateTypeStatus(_needChangeI, _isChecked);
        // Unchecking only recolors the title. The filter changes when the newly checked box
        // reports in.
        if (_isChecked == false)
        {
            return;
        }
        if (_currentPage == 0)
        {
            //Hero
            if (_heroTypeChecked != _needChangeI)
            {
                // Reached only for a different filter: the scroll position resets to the top and
                // the slots are rebuilt.
                _heroTypeChecked = _needChangeI;
                (HeroListScrollPanel as dfScrollPanel).ScrollPosition = new Vector2(0, 0);
                InitHeroSlots();
            }
        }
        else
        {
            //Piece
            if (_pieceTypeChecked != _needChangeI)
            {
                _pieceTypeChecked = _needChangeI;
                (PieceListScrollPanel as dfScrollPanel).ScrollPosition = new Vector2(0, 0);
                InitPieceSlots();
            }
        }
    }

    /// <summary>
    /// CheckBox切换Handle
    /// </summary>
    /// <param name="control"></param>
    /// <param name="value"></param>
    public void OnCheckboxChange(dfControl control, bool value)
    {
        // Dispatches on the enum that Start stored in the Tag. The two tab boxes and the four
        // filter boxes go to different handlers.
        switch ((CheckBoxArray)control.Tag)
        {
            case CheckBoxArray.HeroPageCheckBox:
            case CheckBoxArray.PiecePageCheckBox:
                OnPageCheckChanged((CheckBoxArray)control.Tag);
                break;
            case CheckBoxArray.AllTypeCheckBox:
            case CheckBoxArray.ShortTypeCheckBox:
            case CheckBoxArray.MiddleTypeCheckBox:
            case CheckBoxArray.LongTypeCheckBox:
                OnTypeCheckChanged(control);
                break;
            default:
                Debug.LogError("OnCheckboxChange has Default case");
                break;
        }
    }

    /// <summary>
    /// 点击事件Handle(返回，图鉴)
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    public void OnClickEventHandle(dfControl control, dfMouseEventArgs mouseEvent)
    {
        switch ((CanClickArray)control.Tag)
        {
            case CanClickArray.HeroListReturnBtn:
                OnClose();
                break;
            case CanClickArray.CollectorBtn:
                Tujian.Create(RootPanel, false);
                break;
            default:
                Debug.Log("HeroListUIHandle OnEventHandle has no Default case");
                break;
        }
    }

    /// <summary>
    /// 关闭页面
    /// </summary>
    private void OnClose()
    {
        // Destroy takes effect at the end of the frame, so OnDestroy's cleanup runs after
        // FightBack below. FightBack is cleared after one call, so it fires once.
        Destroy(HeroListView);
        ViewController.DestroyView();
        if (FightBack != null)
        {
            FightBack();
            FightBack = null;
        }
    }

    private void OnDestroy()
    {
        // Resets static state that outlives the instance, so IsInHeroListView and HeroHotDot stop
        // referring to this screen.
        isInHeroList = false;
        HeroHotDot = null;
        UnBindEvent();
        MsgHandler.UnRegistRequestFun(eMsgRequestType.DEBRIS_COMPOSE_REQUEST, RecvDebrisCompose);
    }

    public void RecvDebrisCompose(Dictionary<string, object> msg)
    {
        // Stops the wait indicator for every reply, before any parsing.
        WaitUIHandle.Stop();
        // Fields arrive as strings. A missing key throws KeyNotFoundException, and a non-string or
        // non-numeric value makes int.Parse throw.
        int _responseType = int.Parse(msg["response_type"] as string);
        int _heroType = int.Parse(msg["object_type"] as string);
        int _itemType = int.Parse(msg["type_id"] as string);
        // Acts only on response_type 0 with object_type 10; any other reply is ignored once the
        // wait indicator has stopped.
        if (_responseType == 0 && _heroType == 10)
        {
            // The hero tab is only marked for rebuild on its next visit. Piece data is rebuilt
            // now, and its slots only if the piece tab is showing.
            _needInitHeroPanel = true;
            InitPieceData();
            if (PiecePageCheckBox.IsChecked)
            {
                InitPieceSlots();
                UpdateScrollPanel(2);
            }
            List<int> _itemList = new List<int>();
            _itemList.Add(_itemType);
            // type_id is passed on as a one-element list.
            RecruitShowUIHandle.CreateFromOther(_itemList);
        }
    }
    #endregion
}
