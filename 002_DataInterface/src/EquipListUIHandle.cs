/*
 * Drives the equipment list view: it files owned equipment into per-tab lists, fills each of six
 * tabs with slots in batches of eight as the player scrolls, and shows count badges for newly
 * gained items. Create builds the view and attaches the handler. Unity then runs Start, which
 * snapshots the new-item IDs, wires the tab buttons, updates the badges and calls Show to reset
 * per-tab state and load the data. Tab index N reads the list for sub type N+1, so the talisman
 * tab (index 5) reads sub type 6, into which the base class folds sub types 6, 7 and 8.
 * Attribute-update messages redraw single slots through the id-to-slot map, and closing the view
 * marks all equipment sub types as seen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

//用于显示装备的“格子”的界面
public class EquipListUIHandle : ItemListUIHandleBase
{
    /// <summary>
    /// Tab indices in Tabstrip order; each value plus one is the key of the sub type list that the
    /// tab shows.
    /// </summary>
    enum TabArray
    {
        weapon = 0,
        armet,
        clothing,
        necklace,
        shoes,
        talisman
    }

    dfButton weaponButton;
    dfButton armetButton;
    dfButton clothingButton;
    dfButton necklaceButton;
    dfButton shoesButton;
    dfButton talismanButton;

    /// <summary>
    /// IDs of every item flagged as new when Start ran, kept so AddASlot can still mark them after
    /// HotDotItem has removed their sub types from GameData.itemListNew.
    /// </summary>
    System.Collections.Generic.List<long> itemListCache;
    /// <summary>
    /// Marker controls made by AddASlot; HotDotItem destroys all of them on each call, so markers
    /// last only until the next tab change.
    /// </summary>
    System.Collections.Generic.List<dfControl> newTipCache;

    /// <summary>
    /// Set to HotDotItem in Start so other code can refresh the badges of the open list.
    /// </summary>
    public static CallBackVoid HotDotRefresh;

    /// <summary>
    /// One flag per tab, set once that tab has been selected; while the selected tab's flag is set,
    /// newly added slots get no marker.
    /// </summary>
    List<bool> isRead = new List<bool> { false, false, false, false, false, false };//@ used cache the 新 please

    // Use this for initialization
    public EquipListUIHandle()
    {
        itemListCache = new List<long>();
        newTipCache = new List<dfControl>();
    }

    //@ 物品ID和物品控件之间的映射关系；
    Dictionary<long, EquipInfoSlot> EquipInfoSlotListById = new Dictionary<long, EquipInfoSlot>();

    int prePage = -1;

    /// <summary>
    /// Instantiates the view, attaches this handler and stores it in the shared static itemList;
    /// ListView is assigned here, before Start runs, because the base Start looks up every control
    /// through it.
    /// </summary>
    public static EquipListUIHandle Create(CallBackVoid FightBack = null)
    {
        var view = ViewController.CreateView("UIPanel/ItemList/BasicPanel/EquipListView");
        ItemListUIHandleBase.itemList = view.AddComponent<EquipListUIHandle>();
        itemList.ListView = view;
        itemList.FightBack = FightBack;
        return itemList as EquipListUIHandle;
    }

    public void RefreshSlotById(long id)
    {
        // Only slots already built by InitSlots or LoadMore are in the map, so IDs on pages not
        // yet scrolled to are ignored.
        if (EquipInfoSlotListById.ContainsKey(id))
        {
            var theSlot = EquipInfoSlotListById[id];
            // Unity's overloaded null check is true for destroyed objects, so a slot whose page
            // was cleared is dropped from the map instead of being redrawn.
            if (theSlot == null || theSlot.gameObject == null)
            {
                EquipInfoSlotListById.Remove(id);
                return;
            }
            EquipInfoSlotListById[id].ShowInfo(false , false);
        }
    }

    //@ initialize the data model.
    void InitEquipData()
    {
        // Rebuilds every sub type list and the unequipped counts from scratch.
        InitItemData();
        //@ put all equip's items as ahead of others.
        for (int i = 1; i <= 8; i++)
        {
            // Moves equipped items (EquipOrder above zero) to the front of each list and keeps the
            // order of the rest.
            EquipOrderFirst(itemListBySubType[i]);
        }
    }
    //@ use the existing of 新 as showing
    public void HotDotItem()
    {
        //清除之前的热点
        for (int i = 0; i < newTipCache.Count; i++)
        {
            // Markers can already be gone with their slot, so null entries are skipped.
            if (newTipCache[i] != null)
            {
                Destroy(newTipCache[i].gameObject);
            }
        }
        newTipCache.Clear();

        //更新缓存区域

        if (HotDic.ContainsKey(Tabstrip.SelectedIndex))
        {

            // Clears the new flags of every sub type behind the selected tab (tab 5 clears sub
            // types 6, 7 and 8), then saves and refreshes the main screen badge.
            foreach (var item in HotDic[Tabstrip.SelectedIndex])
            {
                if (GameData.itemListNew.ContainsKey(item))
                {
                    GameData.itemListNew.Remove(item);
                }
            }
        }
        GameData.SaveItemNew();
        MainUIHandle.MainHotDot();

        // Each badge counts the new items still flagged in its sub types; a count of zero hides
        // the badge rather than removing it.
        int weaponCount = 0;
        if (GameData.itemListNew.ContainsKey(1))
        {
            weaponCount += GameData.itemListNew[1].Count;
        }
        if (weaponCount > 0)
        {
            CommonUtil.HotDotTip(weaponButton, new Vector2(-8f, -8f), weaponCount, true).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(weaponButton, new Vector2(-8f, -8f), weaponCount, true).SetVisible(false);
        }

        int armetCount = 0;
        if (GameData.itemListNew.ContainsKey(2))
        {
            armetCount += GameData.itemListNew[2].Count;
        }
        if (armetCount > 0)
        {
            CommonUtil.HotDotTip(armetButton, new Vector2(-8f, -8f), armetCount, true).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(armetButton, new Vector2(-8f, -8f), armetCount, true).SetVisible(false);
        }

        int clothingCount = 0;
        if (GameData.itemListNew.ContainsKey(3))
        {
            clothingCount += GameData.itemListNew[3].Count;
        }
        if (clothingCount > 0)
        {
            CommonUtil.HotDotTip(clothingButton, new Vector2(-8f, -8f), clothingCount, true).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(clothingButton, new Vector2(-8f, -8f), clothingCount, true).SetVisible(false);
        }

        int necklaceCount = 0;
        if (GameData.itemListNew.ContainsKey(4))
        {
            necklaceCount += GameData.itemListNew[4].Count;
        }
        if (necklaceCount > 0)
        {
            CommonUtil.HotDotTip(necklaceButton, new Vector2(-8f, -8f), necklaceCount, true).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(necklaceButton, new Vector2(-8f, -8f), necklaceCount, true).SetVisible(false);
        }

        int shoesCount = 0;
        if (GameData.itemListNew.ContainsKey(5))
        {
            shoesCount += GameData.itemListNew[5].Count;
        }
        if (shoesCount > 0)
        {
            CommonUtil.HotDotTip(shoesButton, new Vector2(-8f, -8f), shoesCount, true).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(shoesButton, new Vector2(-8f, -8f), shoesCount, true).SetVisible(false);
        }

        // The talisman badge sums sub types 6, 7 and 8, the same set HotDic gives for tab 5; for
        // example 2, 0 and 1 new items show 3.
        int talismanCount = 0;
        if (GameData.itemListNew.ContainsKey(6))
        {
            talismanCount += GameData.itemListNew[6].Count;
        }
        if (GameData.itemListNew.ContainsKey(7))
        {
            talismanCount += GameData.itemListNew[7].Count;
        }
        if (GameData.itemListNew.ContainsKey(8))
        {
            talismanCount += GameData.itemListNew[8].Count;
        }
        if (talismanCount > 0)
        {
            CommonUtil.HotDotTip(talismanButton, new Vector2(-8f, -8f), talismanCount, true).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(talismanButton, new Vector2(-8f, -8f), talismanCount, true).SetVisible(false);
        }
    }

    void Show()
    {
        // Resets per-tab state for all six tabs: no slots loaded and every tab marked for a fresh
        // build.
        _currentEquipCount = 0;
        _gCurrentCount = new int[6];

        _gNeedInit = new bool[]
        {
            true, true, true, true, true, true
        };
        _lastSlotContainer = new SlotsContainer[6];
        // Data must be loaded before a tab is selected, because building slots reads
        // itemListBySubType.
        InitEquipData();

        _curPage = (int)TabArray.weapon;
        Tabstrip.SelectedIndex = _curPage;
        TabContainer.SelectedIndex = _curPage;
        // Shows unequipped equipment against the fixed cap, for example 37/150.
        CountNum.Text = CommonUtil.Strcat("{0}/{1}", _currentEquipCount, _maxOtherEquipCount);
    }

    //@ to add a new slot in a page.
    EquipInfoSlot AddASlot(int page, ItemProperty itemInfo)
    {
        //@ create a slot
        var result = ItemInfoSlotBase.AddASlot(RootPanel, ItemInfoSlotBase.SlotType.equip, TabContainer.Controls[page],
            "UIPanel/ItemList/Slots/EquipSlot", true) as EquipInfoSlot;
        // An item gets the new marker only if it was new when Start ran and the selected tab is
        // not yet marked read. OnSelectedIndexChanged sets that flag after it builds a tab, so
        // only the first batch is marked.
        if (itemListCache.Contains(itemInfo.ID) && !isRead[Tabstrip.SelectedIndex])
        {
            var tmpDfControl = result.gameObject.GetComponent<dfControl>().AddPrefabWithPosition("UIPanel/CommonPanel/HotDotNew", new Vector3(0, 5f, 0));
            newTipCache.Add(tmpDfControl);
        }

        // ItemInfo and page must be set before ShowInfo, which reads the item to fill the
        // controls.
        result.ItemInfo = itemInfo;
        result.page = page; result.FindControls();
        result.ShowInfo(true);
        return result;
    }

    //@ to init a page with slots
    void InitSlots(int page)
    {
        // Skips tabs already built; a tab is rebuilt only after its _gNeedInit flag is set again,
        // as RefreshTalismanList does.
        if (TabContainer.Controls[page] && _gNeedInit[page])
        {
            CommonUtil.RmoveAllControl(TabContainer.Controls[page]);

            //@ init the current count.
            _gCurrentCount[page] = 0;
            //@ calculate the count of child panels
            int leftCount = _countPerPage;
            // Loads at most one batch: 20 items give 8 slots, and 3 items give 3.
            if (_countPerPage > itemListBySubType[page + 1].Count)
            {
                leftCount = itemListBySubType[page + 1].Count;
            }
            // An empty sub type shows the no gear tip instead of slots.
            if (leftCount == 0)
            {
                ShowNoneTip(true);
            }
            else
            {
                ShowNoneTip(false);
            }
            for (int i = 0; i < leftCount; i++)
            {
                var aPairOfSlots = AddASlot(page, itemListBySubType[page + 1][i]);
                // Maps each item ID to its slot so attribute updates can redraw it in place.
                EquipInfoSlotListById[itemListBySubType[page + 1][i].ID] = aPairOfSlots;
            }

            _gCurrentCount[page] = leftCount;

            // Marks the tab as built. The page index is then stored in the panel's Tag, because
            // LoadMore receives only the scrolled panel and needs the index to find its list.
            _gNeedInit[page] = false;

            //@ add 下喇 function
            TabContainer.Controls[page].Tag = page;

            (TabContainer.Controls[page] as dfScrollPanel).RegisterScrollEndHandler(LoadMore);
        }
    }

    //@ scrollPanel.RegisterScrollEndHandler(HandleScrollEnd);
    void LoadMore(dfControl control)
    {
        int slotCount = control.Controls.Count;
        int leftCount = _countPerPage;
        int page = (int)control.Tag;
        // Nothing more is added once every item in the list has a slot.
        if (_gCurrentCount[page] >= itemListBySubType[page + 1].Count)
        {
            return;
        }
        // The last batch is cut to what remains. With 16 slots shown and 20 items, 16 + 8 >= 20,
        // so 4 slots (indices 16 to 19) are added, and the next scroll end returns early.
        if (_gCurrentCount[page] + _countPerPage >= itemListBySubType[page + 1].Count)
        {
            //@ cut off the last part;
            leftCount = itemListBySubType[page + 1].Count - _gCurrentCount[page];
        }
        for (int i = _gCurrentCount[page]; i < _gCurrentCount[page] + leftCount; i++)
        {
            var aPairOfSlots = AddASlot(page, itemListBySubType[page + 1][i]);
            EquipInfoSlotListById[itemListBySubType[page + 1][i].ID] = aPairOfSlots;
        }
        //@ update current count.
        _gCurrentCount[page] += leftCount;
    }

    void ShowNoneTip(bool _isShow)
    {
        if (_isShow)
        {
            NoneTip.Text = StrDict.GetStr("no_gear");//@ 没有装备
            NoneTip.IsVisible = true;
        }
        else
        {
            NoneTip.IsVisible = false;
        }
    }

    /// <summary>
    /// called when the index was changed!
    /// </summary>
    public void OnSelectedIndexChanged(dfControl control, int value)
    {
        // Ignores events from other controls. The badge update runs before the slots are built, so
        // the Start snapshot, not the flags it clears, decides which slots get markers.
        if (control.name == Tabstrip.name && value >= 0)
        {
            HotDotItem();

            if (_gNeedInit[value])
            {
                InitSlots(value);
            }
            else
            {
                // A tab built earlier keeps its slots, so only the empty tip needs setting.
                if (_gCurrentCount[value] == 0)
                {
                    ShowNoneTip(true);
                }
                else if (_gCurrentCount[value] > 0)
                {
                    ShowNoneTip(false);
                }
            }

            // Set after building, so the slots built in this call have already received their
            // markers.
            isRead[Tabstrip.SelectedIndex] = true;
        }

    }


    new void Start()
    {
        // The snapshot is taken before HotDotItem clears any flags; otherwise the first tab's new
        // items would lose their markers.
        foreach (var item in GameData.itemListNew)
        {
            this.itemListCache.AddRange(item.Value);
        }

        // The base Start finds Tabstrip and the other controls, which InitButton and HotDotItem
        // need.
        base.Start();
        InitButton();
        HotDotItem();

        HotDotRefresh = HotDotItem;


        Show();

        //@ register the event handlers.
        MsgHandler.RegistEventFun(eMsgEventID.eMsgEventID_UpdateUnitAttribute, RecvModifyAttribute);
    }

    private void InitButton()
    {

        // Buttons are found by child name under Tabstrip; a missing child makes the .gameObject
        // access throw.
        weaponButton = Tabstrip.transform.Find("Weapon").gameObject.GetComponent<dfButton>();
        clothingButton = Tabstrip.transform.Find("Clothing").gameObject.GetComponent<dfButton>();
        armetButton = Tabstrip.transform.Find("Armet").gameObject.GetComponent<dfButton>();
        shoesButton = Tabstrip.transform.Find("Shoes").gameObject.GetComponent<dfButton>();
        necklaceButton = Tabstrip.transform.Find("Necklace").gameObject.GetComponent<dfButton>();
        talismanButton = Tabstrip.transform.Find("Talisman").gameObject.GetComponent<dfButton>();


    }
    /// <summary>
    /// Maps each tab index to the GameData.itemListNew keys that the tab clears when selected; only
    /// tab 5 covers more than one key.
    /// </summary>
    Dictionary<int, List<int>> HotDic = new Dictionary<int, List<int>>(){
        {0, new List<int>{1}},
        {1, new List<int>{2}},
        {2, new List<int>{3}},
        {3, new List<int>{4}},
        {4, new List<int>{5}},
        {5, new List<int>{6,7,8}},
    };
    void OnDestroy()
    {
        // Closing the list clears the new flags of all eight equipment sub types, viewed or not,
        // then saves and refreshes the main screen badge.
        foreach (var item in HotDic)
        {
            foreach (var id in item.Value)
            {
                if (GameData.itemListNew.ContainsKey(id))
                {
                    GameData.itemListNew.Remove(id);
                }
            }
        }
        GameData.SaveItemNew();
        MainUIHandle.MainHotDot();
        base.OnDestroy();
        // Removes the handler added in Start so messages stop reaching the destroyed view.
        MsgHandler.UnRegistEventFun(eMsgEventID.eMsgEventID_UpdateUnitAttribute, RecvModifyAttribute);
    }

    public void RecvModifyAttribute(Dictionary<string, object> msg)//@ this is to update all of the ITEM info
    {
        // GameData.itemList must hold this ID, because it is indexed directly below; messages for
        // other unit types return before that lookup.
        long id = msg["id"].ToLong();
        int unitType = msg["unit_type"].ToInt();
        if (unitType != 5)
        {
            return;
        }

        //@ the main type
        var item = GameData.itemList[id];
        int itemSubType = item.Config.subType;

        // Only equipment sub types have slots in this view.
        if (itemSubType >= 1 && itemSubType <= 8)
        {
            RefreshSlotById(id);
        }

    }

    //@ for resetable equipment drawings.
    public void RefreshTalismanList()
    {
        // Rebuilds all lists and the count, but only the talisman tab is forced to rebuild; other
        // built tabs keep their existing slots.
        InitEquipData();
        CountNum.Text = CommonUtil.Strcat("{0}/{1}", _currentEquipCount, _maxOtherEquipCount);

        _gNeedInit[(int)TabArray.talisman] = true;
        InitSlots((int)TabArray.talisman);
    }
}
