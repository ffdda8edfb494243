/*
 * Runs the altar as one component on a fixed panel, kept behind a weak reference so the static
 * reply handler can reach it while it lives. Awake wires four buttons by tag and the tab strip;
 * the tab picks the mode, and switching it drops every pick. Picks arrive from the pick window
 * through SelecteResolveItem, UnSelecteResolveItem and SelecteRevertItem, and AfterSelect redraws
 * the four slots. Resolve or revert then goes through a confirmation or preview to SendMsg, whose
 * single reply clears the picks and shows the prize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The altar (UIPanel/LianhunUI/LIANHUN_MainPanel): resolve up to four heroes or pieces of
/// equipment not in the lineup into materials, or revert one hero, equipment or talisman to its
/// first level for its refund. Tabs: 0 heroes, 1 equipment, 2 revert. Materials are picked in
/// ResolveSelectUIHandle; resolving asks ResolveConfirmUIHandle first for good quality ones,
/// reverting shows the RevertPreview refund first.
/// </summary>
public class ResolveAltarUIHandle : MonoBehaviour
{
    /// <summary>
    /// Caps both the resolve picks and the slot sprites found in Awake (Slot1..Slot4).
    /// </summary>
    private const int _MaxSelectedCount = 4;
    /// <summary>
    /// Indexed by the tab strip's selected index, so the panel's tab order must match: 0 hero, 1
    /// equip, 2 revert.
    /// </summary>
    private static readonly eAltarType[] TabTypes = { eAltarType.hero, eAltarType.equip, eAltarType.revert };

    private enum eCtlTags
    {
        Close,
        Add,
        Resolve,
        SpiritShop,
    }

    private eAltarType _altarType = eAltarType.hero;
    /// <summary>
    /// Ids of the picked heroes or items in pick order; which list they belong to depends on
    /// _altarType.
    /// </summary>
    private List<long> _selected = new List<long>();
    /// <summary>
    /// The single revert pick, a CortegeProperty or an ItemProperty, or null.
    /// </summary>
    private object _revertItem;
    private dfTabstrip _tstType;
    private List<dfSprite> _slots = new List<dfSprite>();
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    private static WeakReference _wrInstance;
    /// <summary>
    /// Static so the static RequestReceiver can decide whether to advance the guide after a reply.
    /// </summary>
    private static bool _guide;

    public static ResolveAltarUIHandle Instance
    {
        get { return _wrInstance.ToOrigin<ResolveAltarUIHandle>(null); }
    }

    public static void Create()
    {
        Create(true);
    }

    /// <summary>guide: run the level-up guide's altar steps once the altar shows.</summary>
    public static void Create(bool guide)
    {
        // Only one altar component exists at a time; a second Create while it lives does nothing,
        // not even update the guide flag.
        if (Instance != null)
        {
            return;
        }
        _guide = guide;
        dfControl panel = CommonUtil.GetDfControl("UIPanel/LianhunUI/LIANHUN_MainPanel");
        _wrInstance = new WeakReference(panel.AddComponent<ResolveAltarUIHandle>());
    }

    void Awake()
    {
        var ctlPathList = new Dictionary<eCtlTags, string>
        {
            { eCtlTags.Close, "CloseButton" },
            { eCtlTags.Add, "AddButton" },
            { eCtlTags.Resolve, "ResolveButton" },
            { eCtlTags.SpiritShop, "SpiritShopButton" },
        };
        foreach (var kv in ctlPathList)
        {
            // The Tag carries the enum so one shared click handler can tell the buttons apart.
            dfControl ctl = gameObject.FindCtl(kv.Value);
            ctl.Tag = kv.Key;
            ctl.Click += CtlClickHandler;
            _clickCtls.Add(kv.Key, ctl);
        }
        // Slots are numbered from 1 in the panel but stored from 0; RefreshSlots fills them in the
        // same order.
        for (int i = 1; i <= _MaxSelectedCount; ++i)
        {
            _slots.Add(gameObject.FindCtl("SlotPanel/Slot" + i) as dfSprite);
        }
        _tstType = gameObject.FindCtl("Tabstrip") as dfTabstrip;
        _tstType.SelectedIndexChanged += SelectedIndexChangeHandler;
    }

    void Start()
    {
        RefreshSlots();
        // The guide steps run as a chain: the first ProcessExtra call's callback starts the
        // second, which can click the Add and spirit shop buttons through cbList.
        if (_guide)
        {
            Tutorial.CallbackFunc[] cbList = new Tutorial.CallbackFunc[2];
            cbList[0] = delegate(int _attr) { _clickCtls[eCtlTags.Add].DoClick(); };
            cbList[1] = delegate(int _attr) { _clickCtls[eCtlTags.SpiritShop].DoClick(); };
            Tutorial.GetInstance().ProcessExtra(777, 55, new Tutorial.CallbackFunc[]
            {
                delegate(int _attr) { Tutorial.GetInstance().ProcessExtra(777, 51, cbList, null, new dfControl[] { _clickCtls[eCtlTags.SpiritShop] }); },
            }, null, null);
        }
    }

    void OnDestroy()
    {
        _wrInstance = null;
        // Unregisters both reply handlers so a reply arriving after close is not delivered here.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.resolveAltar, RequestReceiver);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.revertAltar, RequestReceiver);
        _tstType.SelectedIndexChanged -= SelectedIndexChangeHandler;
        foreach (dfControl ctl in _clickCtls.Values)
        {
            ctl.Click -= CtlClickHandler;
        }
    }

    private void SelectedIndexChangeHandler(dfControl ctl, int index)
    {
        _altarType = TabTypes[index];
        // Picks are dropped because SelectedObjects looks ids up in the list for the current tab,
        // where an id from another tab would not be found.
        _selected.Clear();
        _revertItem = null;
        RefreshSlots();
    }

    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        eCtlTags tag = (eCtlTags)ctl.Tag;
        Print.P("CtlClickHandler", tag);
        switch (tag)
        {
            case eCtlTags.Close:
                gameObject.Destroy(false);
                break;
            case eCtlTags.Add:
                // Revert offers idle heroes, equipment and talismans together; resolve offers only
                // the current tab's candidates plus the number already picked.
                if (_altarType == eAltarType.revert)
                    ResolveSelectUIHandle.Create(gameObject, IdleHeroes(), IdleItems(false), IdleItems(true));
                else
                    ResolveSelectUIHandle.Create(gameObject, Candidates(), _selected.Count, _altarType);
                break;
            case eCtlTags.Resolve:
                OnResolve();
                break;
            case eCtlTags.SpiritShop:
                SpiritShopUIHandle.Create(gameObject, null, _guide);
                break;
        }
    }

    void OnResolve()
    {
        // Talisman is tested before the plain ItemProperty case because talismans are ItemProperty
        // too; each preview gets SendMsg as the action to run.
        if (_altarType == eAltarType.revert)
        {
            if (_revertItem is CortegeProperty)
                RevertPreview.CortegeRevertPreview(_revertItem as CortegeProperty, SendMsg);
            else if (_revertItem is ItemProperty && IsTalisman(_revertItem as ItemProperty))
                RevertPreview.TalismanRevertPreview(_revertItem as ItemProperty, SendMsg);
            else if (_revertItem is ItemProperty)
                RevertPreview.EquipRevertPreview(_revertItem as ItemProperty, SendMsg);
            else
                CommonUtil.DisplayHint(StrDict.GetStr("lianhun_select_tip"));
            return;
        }
        if (_selected.Count == 0)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("lianhun_select_tip"));
            return;
        }
        // When Create returns false no confirmation is shown and the resolve is sent at once.
        if (!ResolveConfirmUIHandle.Create(gameObject, SelectedObjects(), _altarType))
        {
            SendMsg();
        }
    }

    static bool IsTalisman(ItemProperty ip)
    {
        int subType = ip.Config.subType;
        // Books and mounts count as talismans; IdleItems uses this to split talismans from
        // equipment.
        return subType == (int)ItemProperty.SubType.Book || subType == (int)ItemProperty.SubType.Mount;
    }

    static IList IdleHeroes()
    {
        List<CortegeProperty> list = new List<CortegeProperty>();
        foreach (CortegeProperty cp in GameData.cortegeList.Values)
        {
            // Only heroes with neither an equip nor a cheer position are offered.
            if (cp.EquipOrder == 0 && cp.CheerOrder == 0)
                list.Add(cp);
        }
        return list;
    }

    /// <summary>Equipment not worn; talisman picks horses and books, otherwise weapons to shields.</summary>
    static IList IdleItems(bool talisman)
    {
        List<ItemProperty> list = new List<ItemProperty>();
        foreach (ItemProperty ip in GameData.itemList.Values)
        {
            if (ip.EquipOrder != 0)
                continue;
            // Non-talisman items count as equipment when their subtype is at or below Shield,
            // which relies on the subtype enum's order.
            if (talisman ? IsTalisman(ip) : ip.Config.subType <= (int)ItemProperty.SubType.Shield)
                list.Add(ip);
        }
        return list;
    }

    IList Candidates()
    {
        return _altarType == eAltarType.hero ? IdleHeroes() : IdleItems(false);
    }

    IList SelectedObjects()
    {
        // On the hero tab every entry is a hero and otherwise every entry is an item, kept in pick
        // order.
        ArrayList list = new ArrayList();
        foreach (long id in _selected)
        {
            if (_altarType == eAltarType.hero)
                list.Add(GameData.cortegeList[id]);
            else
                list.Add(GameData.itemList[id]);
        }
        return list;
    }

    public bool CheckResolveItemSelected(long id)
    {
        return _selected.Contains(id);
    }

    /// <summary>False when four are already picked.</summary>
    public bool SelecteResolveItem(long id)
    {
        // The cap check comes first, so with four picked even re-picking an already chosen id
        // returns false and shows the full hint.
        if (_selected.Count >= _MaxSelectedCount)
        {
            CommonUtil.DisplayHint(StrDict.GetStr("lianhun_select_full"));
            return false;
        }
        // A duplicate pick under the cap returns true without growing the list.
        if (!_selected.Contains(id))
        {
            _selected.Add(id);
        }
        // Reports the new count to the pick window, so that window must be open.
        ResolveSelectUIHandle.Instance.RefreshSelectedCount(_selected.Count);
        return true;
    }

    public void UnSelecteResolveItem(long id)
    {
        // Removing an id that was never picked changes nothing, yet the count is still reported.
        _selected.Remove(id);
        ResolveSelectUIHandle.Instance.RefreshSelectedCount(_selected.Count);
    }

    public void SelecteRevertItem(object info)
    {
        _revertItem = info;
    }

    /// <summary>The pick window closed: show what was picked.</summary>
    public void AfterSelect()
    {
        RefreshSlots();
    }

    void RefreshSlots()
    {
        List<object> shown = new List<object>();
        // Revert fills at most the first slot; resolve fills one slot per pick.
        if (_altarType == eAltarType.revert)
        {
            if (_revertItem != null)
                shown.Add(_revertItem);
        }
        else
        {
            foreach (object o in SelectedObjects())
                shown.Add(o);
        }
        for (int i = 0; i < _slots.Count; ++i)
        {
            dfSprite slot = _slots[i];
            // Example: two picks put icons in slots 0 and 1 and clear slots 2 and 3.
            if (i >= shown.Count)
            {
                slot.SetSpriteNone();
                continue;
            }
            CortegeProperty cp = shown[i] as CortegeProperty;
            if (cp != null)
                CommonUtil.SetIcon(slot, (int)eItemType.Cortege, cp.typeID);
            else
                CommonUtil.SetIcon(slot, (int)eItemType.Item, (shown[i] as ItemProperty).typeID);
        }
    }

    /// <summary>
    /// Resolve: eMsgResolve {type, id_list {"1".."n": id}}; revert: eMsgRevert {type, id}, type
    /// being 1 for a hero and 3 for an item. The reply carries the materials in "prize".
    /// </summary>
    public void SendMsg()
    {
        Dictionary<string, object> msg = new Dictionary<string, object>();
        eMsgEventID eventId;
        eMsgRequestType reply;
        if (_altarType == eAltarType.revert)
        {
            // With nothing picked, no message goes out and no wait spinner starts.
            if (_revertItem == null)
                return;
            bool hero = _revertItem is CortegeProperty;
            // Talismans and equipment both go out as the equip type with the item's id.
            msg["type"] = (int)(hero ? eAltarType.hero : eAltarType.equip);
            msg["id"] = hero ? (_revertItem as CortegeProperty).ID : (_revertItem as ItemProperty).ID;
            eventId = eMsgEventID.eMsgRevert;
            reply = eMsgRequestType.revertAltar;
        }
        else
        {
            Dictionary<string, object> ids = new Dictionary<string, object>();
            // Keys are 1-based strings in pick order: picks 501 then 733 give {"1": 501, "2":
            // 733}.
            for (int i = 0; i < _selected.Count; ++i)
                ids[(i + 1).ToString()] = _selected[i];
            msg["type"] = (int)_altarType;
            msg["id_list"] = ids;
            eventId = eMsgEventID.eMsgResolve;
            reply = eMsgRequestType.resolveAltar;
        }
        WaitUIHandle.Start();
        // Unregistering first keeps repeated sends from registering the receiver twice.
        MsgHandler.UnRegistRequestFun(reply, RequestReceiver);
        MsgHandler.RegistRequestFun(reply, RequestReceiver);
        Network.SendCommonMsg(eventId, msg);
    }

    static void RequestReceiver(Dictionary<string, object> msg)
    {
        // The spinner stops and the handler unregisters before any check, so a closed altar or a
        // failed reply still ends the wait.
        WaitUIHandle.Stop();
        var reqType = (eMsgRequestType)msg["request_type"].ToInt();
        MsgHandler.UnRegistRequestFun(reqType, RequestReceiver);
        ResolveAltarUIHandle altar = Instance;
        if (altar == null || msg["response_type"].ToInt() != (int)RESPONE_TYPE.SUCCEED)
        {
            return;
        }
        // Picks are cleared only on success.
        altar._selected.Clear();
        altar._revertItem = null;
        altar.RefreshSlots();
        if (msg.ContainsKey("prize"))
        {
            CommonUtil.DisplayPrizeWithWebData(altar.gameObject, msg["prize"].ToMsg(), "lianhun_prize");
        }
        // Reads the static guide flag set by the last Create.
        if (_guide)
        {
            Tutorial.GetInstance().ProcessExtra(777, 52, null, null, null);
        }
    }
}
