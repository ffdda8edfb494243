/*
 * Runs a two-tab item panel, one tab for props and one for materials, whose slots come from
 * itemListBySubType. Each tab is built on demand, one page of _countPerPage slots at a time.
 * _gNeedInit marks a tab for rebuilding: InitSlots clears and refills it, and LoadMore adds the
 * next page when the scroll panel reaches its end. Both record slots by item ID, and by type ID
 * for stackable items, so a single slot can be redrawn later. Server messages about attribute
 * changes, removed items and used items re-sort the data and rebuild the affected tabs. Red-dot
 * "new" badges come from GameData.itemListNew, which HotDotItem and OnDestroy clear as tabs are
 * viewed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

public class PropListUIHandle : ItemListUIHandleBase 
{
    /// <summary>
    /// Tab indexes; the same values index Tabstrip, TabContainer.Controls, isRead and the per-tab
    /// arrays set up in Show.
    /// </summary>
    enum TabArray
    {
        prop =0,
        material=1,
    }

    /// <summary>
    /// Chooses the itemListBySubType list a tab shows: the prop tab lists only ITEM_PROP, while
    /// HotDic also counts the consumable sub-types toward that tab.
    /// </summary>
    Dictionary<int, int> pageToSubType = new Dictionary<int, int>
    {
        { (int)TabArray.prop,(int)ItemConfig.eSubType.ITEM_PROP },
        { (int)TabArray.material,(int)ItemConfig.eSubType.ITEM_STUFF },
    };

    /// <summary>
    /// Both lookups are replaced with empty dictionaries each time InitSlots runs, so they only
    /// hold slots created since the last rebuild, whichever tab that was.
    /// </summary>
    private Dictionary<long, PropInfoSlot> PropInfoSlotListById = new Dictionary<long, PropInfoSlot>();
    /// <summary>
    /// Only stackable items are keyed by type ID; if two shown items share a type ID, the one added
    /// later wins.
    /// </summary>
    private Dictionary<int, PropInfoSlot> PropInfoSlotListByTypeId = new Dictionary<int, PropInfoSlot>();

    //Button
    dfButton PropButton;
    dfButton OtherButton;

    //hot dot
    List<long> itemListCache = new List<long>();
    /// <summary>
    /// Marker controls created by AddASlot; HotDotItem destroys them all and empties the list.
    /// </summary>
    List<dfControl> newTipCache = new List<dfControl>();
    /// <summary>
    /// One flag per tab, set once the tab has been selected. AddASlot reads it by the currently
    /// selected tab, not by the page it is filling.
    /// </summary>
    List<bool> isRead = new List<bool>() { false, false };
    /// <summary>
    /// Points at the live panel's HotDotItem from Start until OnDestroy, so other code can refresh
    /// the badges while the panel is open.
    /// </summary>
    public static CallBackVoid HotDotRefresh;

    /// <summary>
    /// Maps each tab index to every sub-type whose unread entries count toward that tab; viewing
    /// the tab clears these entries.
    /// </summary>
    Dictionary<int, List<int>> HotDic = new Dictionary<int, List<int>>
    {
        {0,new List<int>{(int)ItemConfig.eSubType.ITEM_PROP,(int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_XUANYUANDAN,(int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_XINGDUDAN,(int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_ERSHUANGDAN } },
        {1,new List<int>{ (int)ItemConfig.eSubType.ITEM_STUFF} }
    };
    

    /// <summary>
    /// Loads the view prefab at the origin, attaches this handler and stores it in the shared
    /// itemList field before returning it.
    /// </summary>
    public static PropListUIHandle Create()
    {
        GameObject _view = ViewController.CreateView("UIPanel/ItemList/BasicPanel/PropListView", null);
        _view.SetLocalPosition(new Vector3(0.0f,0.0f,0.0f));
        itemList = _view.AddComponent<PropListUIHandle>();
        itemList.ListView = _view;
        return itemList as PropListUIHandle;
    }

    /// <summary>
    /// Redraws one slot in place; IDs with no slot currently built are ignored.
    /// </summary>
    public void RefreshSlotById(long id)
    {
        if(PropInfoSlotListById.ContainsKey(id))
        {
            PropInfoSlotListById[id].ShowInfo();
        }
    }

    public void RefreshSlotByTypeId(int typeId)
    {
        if (PropInfoSlotListByTypeId.ContainsKey(typeId))
        {
            PropInfoSlotListByTypeId[typeId].ShowInfo();
        }
    }

    /// <summary>
    /// Reloads base item data, then re-sorts the material and prop lists that the two tabs read
    /// from.
    /// </summary>
    void InitPropData()
    {
        InitItemData();
        PropSortAgain(itemListBySubType[(int)ItemConfig.eSubType.ITEM_STUFF]);
        PropSortAgain(itemListBySubType[(int)ItemConfig.eSubType.ITEM_PROP]);
    }

    //hot dot
    public void HotDotItem()
    {
        // Removes every per-slot marker first, so the selected tab's markers disappear at once.
        for (int i = 0; i < newTipCache.Count; i++)
        {
            if(newTipCache[i] != null)
                GameObject.Destroy(newTipCache[i].gameObject);
        }
        newTipCache.Clear();

        // Only keys 0 and 1 exist, so any other selected index, such as -1, clears nothing. The
        // later save and the main-screen refresh still run.
        if (HotDic.ContainsKey(Tabstrip.SelectedIndex))
        {
            foreach (int subType in HotDic[Tabstrip.SelectedIndex])
            {
                if (GameData.itemListNew.ContainsKey(subType))
                {
                    GameData.itemListNew.Remove(subType);
                }
            }
        }
        GameData.SaveItemNew();
        MainUIHandle.MainHotDot();

        //other item button
        if(CommonUtil.HasCompareEquipment() == true)
        {
           // When comparable equipment exists, the Other button shows the plain dot at offset -5
           // in place of a count badge.
           CommonUtil.HotDotTip(OtherButton, new Vector2(-5f, -5f)).SetVisible(true);
        }
        else
        {
            // Otherwise the Other badge shows the number of unread material entries. For example,
            // 3 unread ITEM_STUFF IDs show "3", and 0 hides the badge.
            int totalCount = 0;
            if (GameData.itemListNew.ContainsKey((int)ItemConfig.eSubType.ITEM_STUFF))
            {
                totalCount += GameData.itemListNew[(int)ItemConfig.eSubType.ITEM_STUFF].Count;
            }
            if (totalCount > 0)
            {
                CommonUtil.HotDotTip(OtherButton, new Vector2(-8f, -8f), totalCount).SetVisible(true);
            }
            else
            {
                CommonUtil.HotDotTip(OtherButton, new Vector2(-8f, -8f), totalCount).SetVisible(false);
            }
            // Hides the plain dot, so only the count badge can show on this branch.
            CommonUtil.HotDotTip(OtherButton, new Vector2(-5f, -5f)).SetVisible(false);
        }

        //prop item button
        int propTotalCount = 0;
        // The prop badge adds up the unread entries of all four prop-related sub-types. For
        // example, 2 ITEM_PROP plus 1 ERSHUANGDAN shows "3".
        if (GameData.itemListNew.ContainsKey((int)ItemConfig.eSubType.ITEM_PROP))
        {
            propTotalCount += GameData.itemListNew[(int)ItemConfig.eSubType.ITEM_PROP].Count;
        }
        if (GameData.itemListNew.ContainsKey((int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_ERSHUANGDAN))
        {
            propTotalCount += GameData.itemListNew[(int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_ERSHUANGDAN].Count;
        }
        if (GameData.itemListNew.ContainsKey((int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_XUANYUANDAN))
        {
            propTotalCount += GameData.itemListNew[(int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_XUANYUANDAN].Count;
        }
        if (GameData.itemListNew.ContainsKey((int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_XINGDUDAN))
        {
            propTotalCount += GameData.itemListNew[(int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_XINGDUDAN].Count;
        }
        if (propTotalCount > 0)
        {
            CommonUtil.HotDotTip(PropButton, new Vector2(-8f, -8f), propTotalCount).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(PropButton, new Vector2(-8f, -8f), propTotalCount).SetVisible(false);
        }
    }

    void Show()
    {
        //property slot
        _currentPropCount = 0;
        _gCurrentCount = new int[2];
        // Both tabs start unbuilt; OnSelectedIndexChanged calls InitSlots the first time it sees a
        // tab selected.
        _gNeedInit = new bool[] { true, true };
        _lastSlotContainer = new SlotsContainer[2];

        InitPropData();

        _curPage = (int) TabArray.prop;
        Tabstrip.SelectedIndex = _curPage;
        TabContainer.SelectedIndex = _curPage;

        // Shows the count as "current/max" using the values left by InitPropData.
        CountNum.Text = CommonUtil.Strcat("{0}/{1}", _currentPropCount, _maxOtherPropCount);
    }
   

    private PropInfoSlot AddASlot(int page, ItemProperty itemInfo)
    {
        // Creates the slot under the given tab's container. A marker is added only if the item was
        // unread at Start and the selected tab has not been viewed yet.
        PropInfoSlot slotInfo = ItemInfoSlotBase.AddASlot(RootPanel, ItemInfoSlotBase.SlotType.prop, TabContainer.Controls[page], "UIPanel/ItemList/Slots/PropSlot", false) as PropInfoSlot;
        //hot dot
        if (itemListCache.Contains(itemInfo.ID) && !isRead[Tabstrip.SelectedIndex])
        {
            dfControl newTip = slotInfo.gameObject.GetComponent<dfControl>().AddPrefabWithPosition("UIPanel/CommonPanel/HotDotNew", new Vector3(0f, 5f, 0f));
            newTipCache.Add(newTip);
        }
        
        slotInfo.ItemInfo = itemInfo;
        slotInfo.page = page;
        slotInfo.ShowInfo();
        return slotInfo;
    }

    private void InitSlots(int page)
    {
        // Does nothing unless the tab's container exists and the tab is flagged; callers set
        // _gNeedInit to force a full rebuild.
        if (TabContainer.Controls[page] && _gNeedInit[page])
        {
            CommonUtil.RmoveAllControl(TabContainer.Controls[page]);
            _gCurrentCount[page] = 0;

            // The first page is capped at the list size. For example, _countPerPage 20 with 7
            // items creates 7 slots, and 0 items shows the "no_prop" tip.
            int countToCreate = _countPerPage;
            if (_countPerPage > itemListBySubType[pageToSubType[page]].Count)
            {
                countToCreate = itemListBySubType[pageToSubType[page]].Count;
            }

            if( countToCreate == 0)
            {
                ShowNoneTip(true);
            }
            else
            {
                ShowNoneTip(false);
            }

            // Fresh dictionaries also drop the lookups for slots on the other tab.
            PropInfoSlotListById = new Dictionary<long, PropInfoSlot>();
            PropInfoSlotListByTypeId = new Dictionary<int, PropInfoSlot>();
            for (int i = 0; i < countToCreate; i++)
            {
                PropInfoSlot _propInfo = AddASlot(page, itemListBySubType[pageToSubType[page]][i]);
                if (itemListBySubType[pageToSubType[page]][i].CanStack)
                {
                    PropInfoSlotListByTypeId[itemListBySubType[pageToSubType[page]][i].typeID] = _propInfo;
                }
                PropInfoSlotListById[itemListBySubType[pageToSubType[page]][i].ID] = _propInfo;
            }

            _gCurrentCount[page] = countToCreate;
            _gNeedInit[page] = false;

            // The tag lets LoadMore find out which tab's panel scrolled.
            TabContainer.Controls[page].Tag = page;
            (TabContainer.Controls[page] as dfScrollPanel).RegisterScrollEndHandler(LoadMore);
        }
    }

    private void LoadMore(dfControl control)
    {
        // Appends the next page. For example, with 45 items and pages of 20, the calls create 20,
        // then 5, and after that return early.
        int count = control.Controls.Count;
        int countToCreate = _countPerPage;
        int currentPage = (int)control.Tag;

        // All items for this tab are already shown.
        if (_gCurrentCount[currentPage] >= itemListBySubType[pageToSubType[currentPage]].Count)
        {
            return;
        }

        // The last page is trimmed to the items that remain: 40 + 20 ≥ 45 gives 45 − 40 = 5.
        if (_gCurrentCount[currentPage] + _countPerPage >= itemListBySubType[pageToSubType[currentPage]].Count)
        {
            countToCreate = itemListBySubType[pageToSubType[currentPage]].Count - _gCurrentCount[currentPage];
        }
        for (int i = _gCurrentCount[currentPage]; i < _gCurrentCount[currentPage] + countToCreate; i++)
        {
            PropInfoSlot _propInfo = AddASlot(currentPage, itemListBySubType[pageToSubType[currentPage]][i]);
            if (itemListBySubType[pageToSubType[currentPage]][i].CanStack)
            {
                PropInfoSlotListByTypeId[itemListBySubType[pageToSubType[currentPage]][i].typeID] = _propInfo;
            }
            PropInfoSlotListById[itemListBySubType[pageToSubType[currentPage]][i].ID] = _propInfo;
        }
        _gCurrentCount[currentPage] += countToCreate;
    }

    private void ShowNoneTip(bool _isShow)
    {
        if (_isShow)
        {
            NoneTip.Text = StrDict.GetStr("no_prop");
            NoneTip.IsVisible = true;
        }
        else
        {
            NoneTip.IsVisible = false;
        }
    }

    public void OnSelectedIndexChanged(dfControl control, int value)
    {   
        // Only the tab strip is handled here, and negative indexes are ignored.
        if (control.name == Tabstrip.name)
        {
            if (value >= 0)
            {
                //hot dot
                HotDotItem();

                // A tab is built on its first view; after that only the empty tip is toggled, from
                // the cached slot count.
                if (_gNeedInit[value])
                {
                    InitSlots(value);
                }
                else if(_gCurrentCount[value] == 0)
                {
                    ShowNoneTip(true);
                }
                else if(_gCurrentCount[value] > 0)
                {
                    ShowNoneTip(false);
                }
                // From here on, rebuilding this tab adds no new markers.
                isRead[Tabstrip.SelectedIndex] = true;
            }
        }
    }

    private void Start() 
    {
        //hot dot init, get not read list
        foreach (KeyValuePair<int, List<long>> newItems in GameData.itemListNew)
        {
            itemListCache.AddRange(newItems.Value);
        }

        base.Start();
        // Must run before HotDotItem, which puts badges on these two buttons.
        InitButton();
        HotDotItem();
        HotDotRefresh = HotDotItem;
        Show();

        MsgHandler.RegistEventFun(eMsgEventID.ECHARACTER_ATTRIBUTE, RecvModifyAttribute);
        MsgHandler.RegistEventFun(eMsgEventID.ERRESPONSE_REMOVE_ITEM, RecvRemoveItem);
        MsgHandler.RegistRequestFun(eMsgRequestType.REQUEST_USE_ITEM, RecvUseItemResult);
    }

    private void InitButton()
    {
        PropButton = Tabstrip.transform.Find("Prop").gameObject.GetComponent<dfButton>();
        OtherButton = Tabstrip.transform.Find("Other").gameObject.GetComponent<dfButton>();
    }

    private void OnDestroy()
    {
        //hot dot, clear the cache
        foreach (KeyValuePair<int, List<int>> hotEntry in HotDic)
        {
            foreach (int subType in hotEntry.Value)
            {
                if (GameData.itemListNew.ContainsKey(subType))
                {
                    GameData.itemListNew.Remove(subType);
                }
            }
        }
        GameData.SaveItemNew();
        MainUIHandle.MainHotDot();

        base.OnDestroy();
        HotDotRefresh = null;

        // Removes the same three handlers that Start registered.
        MsgHandler.UnRegistEventFun(eMsgEventID.ECHARACTER_ATTRIBUTE, RecvModifyAttribute);
        MsgHandler.UnRegistEventFun(eMsgEventID.ERRESPONSE_REMOVE_ITEM, RecvRemoveItem);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.REQUEST_USE_ITEM, RecvUseItemResult);
    }

    private void RecvModifyAttribute(Dictionary<string, object> msg)
    {
        Debug.Log("RecvModifyAttribute");
        // Only item units are handled. The sub-type is read from GameData.itemList for the given
        // id, and the slot is redrawn for any of the five list sub-types.
        long _dataID = msg["id"].ToLong();
        int _attrbiuteType = msg["unit_type"].ToInt();
        int subType = 0;
        if (_attrbiuteType == (int)UnitType.UNIT_ITEM)
        {
            subType = GameData.itemList[_dataID].Config.subType;
            if(subType == (int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_XUANYUANDAN
                || subType == (int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_XINGDUDAN
                || subType == (int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_ERSHUANGDAN
                || subType == (int)ItemConfig.eSubType.ITEM_STUFF
                || subType == (int)ItemConfig.eSubType.ITEM_PROP)
            {
                RefreshSlotById(_dataID);
            }
            // A material change rebuilds the material tab.
            if(subType == (int)ItemConfig.eSubType.ITEM_STUFF)
            {
                _gNeedInit[(int)TabArray.material] = true;
                InitSlots((int)TabArray.material);
            }
        }
    }

    private void RecvRemoveItem(Dictionary<string, object> msg)
    {
        Debug.Log("RecvRemoveItem");
        // The sub-type comes from the config for type_id, not from GameData.itemList; sub-types
        // outside these two groups are ignored.
        long _dataId = msg["id"].ToLong();
        int typeId = msg["type_id"].ToInt();
        int subType = ItemProperty.GetItemConfig(typeId).subType;
        if (subType == (int)ItemConfig.eSubType.ITEM_STUFF)
        {
            // Removing a material rebuilds both tabs after re-sorting; removing a prop rebuilds
            // only the prop tab.
            InitPropData();
            CountNum.Text = CommonUtil.Strcat("{0}/{1}", _currentPropCount, _maxOtherPropCount);

            _gNeedInit[(int)TabArray.material] = true;
            InitSlots((int)TabArray.material);

            _gNeedInit[(int)TabArray.prop] = true;
            InitSlots((int)TabArray.prop);
        }
        else if ( subType == (int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_XUANYUANDAN
                || subType == (int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_XINGDUDAN
                || subType == (int)ItemConfig.eSubType.ITEM_PROP_CONSUMABLE_ERSHUANGDAN
                || subType == (int)ItemConfig.eSubType.ITEM_PROP )
        {
            InitPropData();
            CountNum.Text = CommonUtil.Strcat("{0}/{1}", _currentPropCount, _maxOtherPropCount);

            _gNeedInit[(int)TabArray.prop] = true;
            InitSlots((int)TabArray.prop);
        }
    }

    private void RecvUseItemResult(Dictionary<string, object> msg)
    {
        Debug.Log("RecvUseItemResult");
        // Only successful use responses are handled.
        if(msg["response_type"].ToInt() != (int)ProtoErrorCode.SUCCEED)
        {
            return;
        }

        Dictionary<string, object> plusData = msg["plus_data"] as Dictionary<string, object>;
        Dictionary<string, object> propertyList = new Dictionary<string, object>();
        Dictionary<string, object> itemPrizeList = new Dictionary<string, object>();
        // Separate counters give each list consecutive keys starting at "1". Item rewards are
        // queued for delayed hints; all other rewards are shown at once.
        int i = 1, j = 1;
        foreach (var plusEntry in plusData)
        {
            Dictionary<string, object> plusDataItem = plusEntry.Value as Dictionary<string, object>;
            if (plusDataItem["object_type"].ToInt() == (int)eATTACH_OBJECT.EATTACH_OBJECT_ITEM) //显示的弹出信息
            {
                itemPrizeList.Add((j++).ToString(), plusEntry.Value);
            }
            else
            {
                propertyList.Add((i++).ToString(), plusEntry.Value);
            }
        }
        CommonUtil.DisplayPrizeWithWebData(gameObject, propertyList, string.Empty);
        StartCoroutine(DisplayeDelay(itemPrizeList));

        // Rebuilds only the prop tab after re-sorting the data.
        InitPropData();
        CountNum.Text = CommonUtil.Strcat("{0}/{1}", _currentPropCount, _maxOtherPropCount);

        _gNeedInit[(int)TabArray.prop] = true;
        InitSlots((int)TabArray.prop);
    }

    public IEnumerator DisplayeDelay(Dictionary<string,object> propertyList)
    {
        // Waits 0.5 s before each entry, so three entries finish after 1.5 s.
        foreach (KeyValuePair<string, object> prizeEntry in propertyList)
        {
            yield return new WaitForSeconds(0.5f);
            DisPlayProrperty(prizeEntry.Value as Dictionary<string, object>);
        }
    }

    public void DisPlayProrperty(Dictionary<string, object> przieInfo)
    {
        // Shows a hint for five attach types, formatting the count into the localized text; any
        // other type shows nothing.
        int _attachType = przieInfo["attach_type"].ToInt();
        int _attachCount = przieInfo["attach_count"].ToInt();
        if (_attachType == (int)eArrachType.ARTIFACT_PRIZE_TYPE_BILITI)
        {
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("you_get_strength_number"), _attachCount));
        }
        else if(_attachType == (int)eArrachType.ARTIFACT_PRIZE_TYPE_TILI)
        {
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("you_get_energy_number"), _attachCount));
        }
        else if(_attachType == (int)eArrachType.ARTIFACT_PRIZE_TYPE_COPPER)
        {
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("you_get_spirit_coin"), _attachCount));
        }
        else if(_attachType == (int)eArrachType.ARTIFACT_PRIZE_TYPE_QI_POINT)
        {
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("you_get_qi_number"), _attachCount));
        }
        else if (_attachType == (int)eArrachType.ARTIFACT_PRIZE_TYPE_XI_POINT)
        {
            CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("you_get_xi_number"), _attachCount));
        }
    }
}
