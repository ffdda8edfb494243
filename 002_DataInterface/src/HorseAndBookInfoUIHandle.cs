/*
 * Shows a modal info panel for one item and lets the player feed up to six materials of the same
 * subtype into it to raise its level. Create spawns the panel and a grey backdrop. Awake caches
 * every control and wires clicks to CtlClickHandler. Init resolves the item, picks the tabs and
 * builds the fate-owner map before SetCommonInfo draws everything. Upgrades are applied locally:
 * DoUpgrade passes a synthetic response through RequestReceiver, which advances the Adjust level,
 * exp and silver, marks the materials as used and plays a timed effect coroutine. Only Clear sends
 * the accumulated materials to the server, and the static RequestReceiver2 handles the reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public class HorseAndBookInfoUIHandle : MonoBehaviour
{
    /// <summary>
    /// Tags stored on the clickable controls so CtlClickHandler can dispatch by value. Slot1..Slot6
    /// must stay consecutive, because slot indexes are computed as tag - Slot1 and Slot1 + i.
    /// Upgrade2 has no path in Awake, so no control carries it.
    /// </summary>
    private enum eCtlTags
    {
        Close,

        GetWay,
        Upgrade,
        Detail,
        Refine,

        Change,
        Upgrade2,
        DoUpgrade,
        AutoSelect,

        Slot1,
        Slot2,
        Slot3,
        Slot4,
        Slot5,
        Slot6,
    };

    private const int _SkillCount = 3;
    private const int _PropertyCount = 3;
    private const int _UpgradePropertyCount = 3;
    /// <summary>
    /// Caps the selected materials at six, and matches the keys 1..6 of _equipEffect3Positions and
    /// the six slot controls.
    /// </summary>
    private const int _MaxSlotCount = 6;
    /// <summary>
    /// Twelve fate icons, which Awake lays out as three CortegeList groups of four icons each.
    /// </summary>
    private const int _MaxFateCortegeCount = 12;
    /// <summary>
    /// Seconds the per-material effects stay up in PlayTalismanUpgradeEffect; _effect4LastSecs is
    /// how long the boost effect runs before the panel may refresh.
    /// </summary>
    private const float _effect3LastSecs = 1.5f;
    private const float _effect4LastSecs = 1.5f;
    private const float _effect4LastSecs2 = 1.5f;
    private const float _expBarUpdateLastSecs = 0.1f;

    /// <summary>
    /// Maps an item type id to the owner type ids whose fate list names it. Init builds it from the
    /// fate_list config, and SetCommonInfo reads it, so it must be built before that first draw.
    /// </summary>
    private Dictionary<int, ItemCortegesFateList> talismanCortegesDic;
	
	private dfControl TFCloseBtn;
	private dfControl TalismanFangRuPanelControl;

    /// <summary>
    /// Set once any local upgrade has been applied; Clear checks it to decide whether the
    /// accumulated materials must be sent to the server.
    /// </summary>
    private bool _consumedItem = false;
	
	private dfControl TFQueDingBtn;
	private int talismanFangRuNumber;
	private List<dfCheckbox> myTFCheckBox;
	private List<dfCheckbox> myCheckedTFCheckBox;
	private bool isAutoUpgrade = false;


    public static dfControl TalismanSourceUIPanel;

	private int addExp;
	private int cost;
	private int fangruCheckIndex;


    private dfGUIManager _dfMgr;
    private int _typeId = 0;
    private int _subType = 0;

    /// <summary>
    /// Defaults to TuJian, the entry that works without an owned item instance; Init overwrites it.
    /// </summary>
    private eEquipInfoEnterType _enterType = eEquipInfoEnterType.TuJian;
    private bool _fromZhenRong2 = false;

    private Callback _callback = null;
    private ItemConfig _itemConfig = null;
    private ItemProperty _itemProperty = null;

    private dfSprite _sprLastTab = null;

    private dfControl _mainCtl = null;
    private dfControl _bkgCtl = null;
    private dfControl _pnlDetail = null;
    private dfControl _pnlUpgrade = null;
    private dfControl _pnlSource = null;
    private dfControl _pnlRefine = null;
    private dfControl _pnlMask = null;
    private dfLabel _lblName = null;
    private dfLabel _lblDesc = null;
    private dfLabel _lblEquipOn = null;
    private dfLabel _lblLevel = null;
    private dfLabel _lblRarity = null;
    private dfSprite _sprIcon = null;
    private dfSprite _sprQuality = null;
    private dfSprite _sprIconUpgrade = null;
    private dfSprite _btnGetWay = null;
    private dfSprite _btnUpgrade = null;
    private dfSprite _btnDetail = null;
    private dfSprite _btnRefine = null;
    private dfButton _btnChange = null;
    private dfButton _btnDoUpgrade = null;
    private dfLabel _lblUpgradeLevelDelta = null;
    private dfLabel _lblUpgradeLevel = null;
    private dfLabel _lblSilverCost = null;
    private dfLabel _lblExpAdd = null;
    private dfControl _pnlExpBar = null;
    private dfLabel _lblExpProgress = null;
    private dfSprite _sprExpMain = null;
    private dfSprite _sprExpBlink = null;
    private dfControl _sprFateTitle = null;
    private int equipCortegeTypeID;
    private bool playingEffect;
    private List<long> autoFangRuIds;
    /// <summary>
    /// Parallel per-skill control arrays indexed 0..2, filled in Awake from skill_1..skill_3 under
    /// the detail panel.
    /// </summary>
    private dfControl[] _pnlSkills = new dfControl[_SkillCount];
    private dfSprite[] _sprSkillOns = new dfSprite[_SkillCount];
    private dfLabel[] _lblSkillNames = new dfLabel[_SkillCount];
    private dfLabel[] _lblSkillDescs = new dfLabel[_SkillCount];
    private dfLabel[] _lblSkillOpenLevels = new dfLabel[_SkillCount];
    private Color32 _skillOffColor = new Color32(128, 128, 128, 255);
    private Color32 _skillOnColor = new Color32(68, 156, 34, 255);
    private int numberPerPage = 6;
    private int dynamicNumberPerPage = 4;
    private dfLabel[] _lblPropertyValues = new dfLabel[_PropertyCount];
    private dfLabel[] _lblPropertyDescs = new dfLabel[_PropertyCount];
    private dfLabel[] _lblUpgradePropertyValues = new dfLabel[_UpgradePropertyCount];
    private dfLabel[] _lblUpgradePropertyDescs = new dfLabel[_UpgradePropertyCount];
    private dfLabel[] _lblUpgradePropertyDeltas = new dfLabel[_UpgradePropertyCount];
    private dfSprite[] _sprSlotIcons = new dfSprite[_MaxSlotCount];
    private dfLabel[] _lblSlotNames = new dfLabel[_MaxSlotCount];
    private dfSprite[] _sprFateCortegeIcons = new dfSprite[_MaxFateCortegeCount];
    private dfLabel[] _lblFateCortegeNames = new dfLabel[_MaxFateCortegeCount];

    /// <summary>
    /// Clickable controls by tag, filled in Awake; OnDestroy walks it to detach CtlClickHandler.
    /// </summary>
    private Dictionary<eCtlTags, dfControl> _clickCtls = new Dictionary<eCtlTags, dfControl>();

    /// <summary>
    /// Materials currently in the six slots, in slot order: slot n shows _selectedMaterials[n], and
    /// clicking a filled slot removes that entry.
    /// </summary>
    private List<ItemProperty> _selectedMaterials = new List<ItemProperty>();
    /// <summary>
    /// Every material consumed by a local upgrade during this panel's life; SendMsg(true) sends
    /// them all in one request when the panel closes.
    /// </summary>
    private List<ItemProperty> _allSelectedMaterials = new List<ItemProperty>();
    private Dictionary<long, bool> _usingMaterialIds = new Dictionary<long, bool>();
    /// <summary>
    /// Ids consumed locally but not yet reported to the server. GetSelectItemList skips them
    /// because they are still present in GameData.itemList.
    /// </summary>
    private Dictionary<long, bool> _usedMaterialIds = new Dictionary<long, bool>();

    private void Awake()
    {
        // Maps each tag to its control path under the panel root; every entry becomes a clickable
        // control in _clickCtls.
        Dictionary<eCtlTags, string> sCtlsPath = new Dictionary<eCtlTags, string>()
        {
            { eCtlTags.Close,      "CloseBtn"},

            { eCtlTags.GetWay,     "TabList/SourceBtn"},
            { eCtlTags.Upgrade,    "TabList/UpgradeBtn"},
            { eCtlTags.Detail,     "TabList/DetailBtn"},
            { eCtlTags.Refine,     "TabList/RefineBtn"},

            { eCtlTags.Change,     "BasicPanel/BasicInfo/ReplaceBtn"},
            { eCtlTags.DoUpgrade,  "EquipUpgradePanel/UpgradeBtn"},
            { eCtlTags.AutoSelect, "EquipUpgradePanel/AutoUpgradeBtn"},

            { eCtlTags.Slot1,      "EquipUpgradePanel/Slots/Left/slot1"},
            { eCtlTags.Slot2,      "EquipUpgradePanel/Slots/Left/slot2"},
            { eCtlTags.Slot3,      "EquipUpgradePanel/Slots/Left/slot3"},
            { eCtlTags.Slot4,      "EquipUpgradePanel/Slots/Right/slot4"},
            { eCtlTags.Slot5,      "EquipUpgradePanel/Slots/Right/slot5"},
            { eCtlTags.Slot6,      "EquipUpgradePanel/Slots/Right/slot6"},
        };

        GameObject root = gameObject;
        _mainCtl = root.GetdfControl();

        foreach (var sCtlPath in sCtlsPath)
        {
            eCtlTags tag = sCtlPath.Key;

            // Each control gets its tag and the shared click handler. _clickCtls.Add would throw
            // on a repeated tag, and the literal above has none.
            dfControl ctl = root.FindCtl(sCtlPath.Value);
            ctl.Tag = tag;
            ctl.Click += CtlClickHandler;

            _clickCtls.Add(tag, ctl);
        }

        // The tab buttons are cast to dfSprite and the action buttons to dfButton; a control of
        // another kind would leave the field null.
        _btnGetWay = _clickCtls[eCtlTags.GetWay] as dfSprite;
        _btnDetail = _clickCtls[eCtlTags.Detail] as dfSprite;
        _btnUpgrade = _clickCtls[eCtlTags.Upgrade] as dfSprite;
        _btnRefine = _clickCtls[eCtlTags.Refine] as dfSprite;

        _btnChange = _clickCtls[eCtlTags.Change] as dfButton;
        _btnDoUpgrade = _clickCtls[eCtlTags.DoUpgrade] as dfButton;

        _pnlDetail = root.FindCtl("EquipDetailPanel");
        _pnlUpgrade = root.FindCtl("EquipUpgradePanel");
        _pnlSource = root.FindCtl("EquipSourcePanel");
        _pnlRefine = root.FindCtl("EquipRefinePanel");
        _pnlMask = root.FindCtl("MaskPanel");

        _sprIcon = root.FindCtl("BasicPanel/BasicInfo/EquipIcon") as dfSprite;
        _sprQuality = root.FindCtl("BasicPanel/BasicInfo/QualityIcon") as dfSprite;
        _sprIconUpgrade = root.FindCtl("EquipUpgradePanel/Sprite2/icon") as dfSprite;

        _lblName = root.FindCtl("BasicPanel/BasicInfo/name") as dfLabel;
        _lblDesc = root.FindCtl("BasicPanel/EquipDesc/content") as dfLabel;
        _lblEquipOn = root.FindCtl("BasicPanel/BasicInfo/OwnerDesc") as dfLabel;
        _lblLevel = root.FindCtl("BasicPanel/BasicInfo/level") as dfLabel;
        _lblRarity = root.FindCtl("BasicPanel/BasicInfo/rarity") as dfLabel;

        for (int i = 0; i < _SkillCount; ++i)
        {
            string skillPath = "EquipDetailPanel/suit_attr/skill_" + (i + 1);
            _pnlSkills[i] = root.FindCtl(skillPath);

            GameObject go = _pnlSkills[i].gameObject;
            _sprSkillOns[i] = go.FindCtl("Sprite") as dfSprite;
            _lblSkillNames[i] = go.FindCtl("name") as dfLabel;
            _lblSkillDescs[i] = go.FindCtl("attr") as dfLabel;
            _lblSkillOpenLevels[i] = go.FindCtl("openLevel") as dfLabel;
        }

        // Basic-panel attribute rows are numbered attr1..attr3, while the upgrade-panel rows below
        // are attr0..attr2, hence i + 1 here and plain i there.
        for (int i = 0; i < _PropertyCount; ++i)
        {
            GameObject go = root.FindGo(string.Format("BasicPanel/AttrPanel/attr{0}", i + 1));
            _lblPropertyValues[i] = go.FindCtl("base") as dfLabel;
            _lblPropertyDescs[i] = go.FindCtl("name") as dfLabel;
            _lblPropertyValues[i].SetText(string.Empty);
            _lblPropertyDescs[i].SetText(string.Empty);
        }

        for (int i = 0; i < _UpgradePropertyCount; ++i)
        {
            GameObject go = root.FindGo(string.Format("EquipUpgradePanel/AttrPanel/attr{0}", i));
            _lblUpgradePropertyValues[i] = go.FindCtl("CurValue") as dfLabel;
            _lblUpgradePropertyDescs[i] = go.FindCtl("name") as dfLabel;
            _lblUpgradePropertyDeltas[i] = go.FindCtl("AddValue") as dfLabel;
            _lblUpgradePropertyValues[i].SetText(string.Empty);
            _lblUpgradePropertyDescs[i].SetText(string.Empty);
            _lblUpgradePropertyDeltas[i].SetText(string.Empty);
        }

        _lblUpgradeLevel = root.FindCtl("EquipUpgradePanel/AttrPanel/EBlevelPanel/Value") as dfLabel;
        _lblUpgradeLevelDelta = root.FindCtl("EquipUpgradePanel/AttrPanel/EBlevelPanel/Delta") as dfLabel;
        _lblSilverCost = root.FindCtl("EquipUpgradePanel/consume/CurSilver") as dfLabel;
        _lblExpAdd = root.FindCtl("EquipUpgradePanel/ExpAdd") as dfLabel;

        // Slot controls are looked up by enum arithmetic, so i = 3 yields Slot4, which sits in the
        // Right group.
        for (int i = 0; i < _MaxSlotCount; ++i)
        {
            GameObject go = _clickCtls[eCtlTags.Slot1 + i].gameObject;
            _sprSlotIcons[i] = go.FindCtl("fangru_talisman") as dfSprite;
            _lblSlotNames[i] = go.FindCtl("name") as dfLabel;
            _lblSlotNames[i].SetText(string.Empty);
        }

        _pnlExpBar = root.FindCtl("EquipUpgradePanel/Slots/ExpBar");
        _lblExpProgress = root.FindCtl("EquipUpgradePanel/Slots/ExpBar/Progress") as dfLabel;
        _sprExpMain = root.FindCtl("EquipUpgradePanel/Slots/ExpBar/Base") as dfSprite;
        _sprExpBlink = root.FindCtl("EquipUpgradePanel/Slots/ExpBar/Blink") as dfSprite;

        _sprFateTitle = root.FindCtl("EquipDetailPanel/bond_attr/Sprite");
        for (int i = 0; i < _MaxFateCortegeCount; ++i)
        {
            // Icon i goes to group i / 4 and position i % 4, both counted from 1 in the path. For
            // example, i = 5 gives CortegeList_2/cortege_icon_2 and i = 11 gives
            // CortegeList_3/cortege_icon_4.
            int groupIdx = i / 4;
            int slotIdx = i % 4;
            _sprFateCortegeIcons[i] = root.FindCtl("EquipDetailPanel/bond_attr/CortegeList_" + (groupIdx + 1) + "/cortege_icon_" + (slotIdx + 1)) as dfSprite;
            _lblFateCortegeNames[i] = _sprFateCortegeIcons[i].gameObject.FindCtl("cortege_name") as dfLabel;
        }

    }

    /// <summary>
    /// Fills the two refine attribute rows for quality 1 or 2 items only. Each row is named from
    /// plus_fields, and its value is read at the item's IntensifyLevel. It needs valueConfig, which
    /// Init loads before calling it.
    /// </summary>
    private void ShowRefineAttr()
    {
        GameObject root = gameObject;
        int quality = _itemConfig.quality;
        if (quality != 1 && quality != 2)
            return;

        int level = _itemProperty.IntensifyLevel;

        GameObject go1 = root.FindGo("BasicPanel/AttrPanel/RefineAttr1");
        go1.GetComponent<dfControl>().IsVisible = true;
        dfLabel lblValue = go1.FindCtl("base") as dfLabel;
        dfLabel lblName = go1.FindCtl("name") as dfLabel;
        lblName.Text = StrDict.GetPropertyName(5, GetAttrName((ItemSubType)_subType)) + ":";
        lblValue.Text = GetAttr((ItemSubType)_subType, level).ToString();

        GameObject go2 = root.FindGo("BasicPanel/AttrPanel/RefineAttr2");
        go2.GetComponent<dfControl>().IsVisible = true;
        lblValue = go2.FindCtl("base") as dfLabel;
        lblName = go2.FindCtl("name") as dfLabel;
        lblName.Text = StrDict.GetPropertyName(5, GetAttrName2((ItemSubType)_subType)) + ":";
        lblValue.Text = GetAttr2((ItemSubType)_subType, level).ToString();
    }

    /// <summary>
    /// Intensify config keyed by subtype, then quality, then level, with each level holding a
    /// two-value array; plus_fields under the subtype lists the two property ids used as row names.
    /// </summary>
    private JObject valueConfig;

    /// <summary>
    /// Reads element 0 of valueConfig[subtype][quality][level], with every key passed as a string:
    /// subtype 7, quality 2, level 3 looks up "7" → "2" → "3" → [0]. A missing key yields a null
    /// token, and the next index on it throws.
    /// </summary>
    private int GetAttr(ItemSubType subtype, int level)
    {
        return System.Convert.ToInt32(valueConfig[((int)subtype).ToString()][_itemConfig.quality.ToString()][level.ToString()][0]);
    }

    private int GetAttr2(ItemSubType subtype, int level)
    {
        return System.Convert.ToInt32(valueConfig[((int)subtype).ToString()][_itemConfig.quality.ToString()][level.ToString()][1]);
    }

    /// <summary>
    /// Returns the property id that names refine row 1; GetAttrName2 reads the second plus_fields
    /// entry, for row 2.
    /// </summary>
    private int GetAttrName(ItemSubType subtype)
    {
        return System.Convert.ToInt32(valueConfig[((int)subtype).ToString()]["plus_fields"][0]);
    }

    private int GetAttrName2(ItemSubType subtype)
    {
        return System.Convert.ToInt32(valueConfig[((int)subtype).ToString()]["plus_fields"][1]);
    }

    private void CtlClickHandler(dfControl ctl, dfMouseEventArgs mouseEvent)
    {
        eCtlTags tag = (eCtlTags)ctl.Tag;
        Print.P(new object[] { "CtlClickHandler", tag });

        // Unequal counters mean an upgrade effect coroutine is still running. While it runs, only
        // Close, AutoSelect and DoUpgrade are handled, and tab, replace and slot clicks are
        // ignored.
        if (_playEffectTimes != _stopEffectTimes)
        {
            if (tag != eCtlTags.Close && tag != eCtlTags.AutoSelect && tag != eCtlTags.DoUpgrade)
                return;
        }

        switch (tag)
        {
            case eCtlTags.Close:
                Clear();
                break;

            case eCtlTags.GetWay:
            case eCtlTags.Upgrade:
            case eCtlTags.Detail:
                TapClickHandler(ctl, mouseEvent);
                break;

            case eCtlTags.Refine://附魂页签
                {
				// The refine tab opens only from role level 38. Below that, a hint with 38
				// substituted is shown and the current tab stays. The same gate applies when Init
				// or the tutorial opens this tab through this handler.
				if(GameData.roleCortege.Level < 38)
				{
					CommonUtil.DisplayHint(StrDict.GetStr("open_less_level").Replace("{0}", 38.ToString()));
					return;
				}
                    TapClickHandler(ctl, mouseEvent);
                    break;
                }

            case eCtlTags.Change:
                clickBtnChange(ctl, null);
                break;

            case eCtlTags.AutoSelect:
                clickBtnAutoSelect(ctl, null);
                break;

            case eCtlTags.DoUpgrade:
                DoUpgrade();
                break;

            case eCtlTags.Slot1:
            case eCtlTags.Slot2:
            case eCtlTags.Slot3:
            case eCtlTags.Slot4:
            case eCtlTags.Slot5:
            case eCtlTags.Slot6:
                // Slots do nothing once the locally adjusted level has reached the item's top
                // level.
                if (AdjustCurLevel >= _itemProperty.TopLevel)
                {
                    CommonUtil.DisplayHint("max_level_reached");
                    return;
                }

                // The slot index comes from the tag, so Slot4 gives 3. A filled slot (index below
                // the count) is emptied. An empty slot opens the material picker, which receives
                // the current count and exp.
                int idx = tag - eCtlTags.Slot1;
                if (idx < _selectedMaterials.Count)
                {
                    UnSelecteUpgradeItem(_selectedMaterials[idx].ID);
                }
                else
                {
                    // Candidates come from the auto-unfiltered list. If there are none, a hint is
                    // shown and no picker opens.
                    var materials = GetSelectItemList(false);
                    if (materials.Count == 0)
                    {
                        CommonUtil.DisplayHint("meiyoucailiao");
                        break;
                    }
                    HorseAndBookSelectUIHandle.Create(gameObject, materials, _selectedMaterials.Count, _addExp);
                }
                break;
        }
    }

    /// <summary>
    /// Switches the visible panel. A repeat click on the current tab does nothing. Otherwise all
    /// four panels are hidden, the previous tab is drawn unselected, and the new tab is raised to
    /// z-order 1000, drawn selected and given its panel. Every tab control must be a dfSprite.
    /// </summary>
    private void TapClickHandler(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (_sprLastTab == control as dfSprite)
            return;

        _pnlDetail.SetVisible(false);
        _pnlSource.SetVisible(false);
        _pnlUpgrade.SetVisible(false);
        _pnlRefine.SetVisible(false);

        if (_sprLastTab)
            SwitchTab(_sprLastTab, false);

        _sprLastTab = (control as dfSprite);
        _sprLastTab.SetZOrder(1000);

        SwitchTab(_sprLastTab, true);
        var tag = (eCtlTags)_sprLastTab.Tag;
        switch (tag)
        {
            case eCtlTags.Detail:
                _pnlDetail.SetVisible(true);
                break;

            case eCtlTags.Upgrade:
                _pnlUpgrade.SetVisible(true);
                break;

            case eCtlTags.GetWay:
                _pnlSource.SetVisible(true);
                break;

            case eCtlTags.Refine:
                _pnlRefine.SetVisible(true);
                break;
        }
    }

    /// <summary>
    /// Selected tabs use sprite tag and show Label2; unselected tabs use tag_2 and show Label1.
    /// </summary>
    private void SwitchTab(dfSprite tab, bool choose)
    {
        if (choose)
            tab.SpriteName = "tag";
        else
            tab.SpriteName = "tag_2";
        tab.Find("Label1").IsVisible = !choose;
        tab.Find("Label2").IsVisible = choose;
    }

    /// <summary>
    /// Detaches the handlers and runs the caller's callback. It also releases the FightPower block
    /// that Init takes for BaoGuo and ZhenRong entries, keeping the popBlockOn/popBlockOff pair
    /// balanced.
    /// </summary>
    private void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.GetTalismanUpgrade, RequestReceiver);
        foreach (var ctl in _clickCtls.Values)
            ctl.Click -= CtlClickHandler;

        if (_callback != null)
            _callback();

        if (_enterType == eEquipInfoEnterType.BaoGuo || _enterType == eEquipInfoEnterType.ZhenRong)
            FightPower.popBlockOff();
    }

    /// <summary>
    /// Closes the panel and its backdrop. If any local upgrade was applied, SendMsg(true) then
    /// reports all consumed materials to the server.
    /// </summary>
    private void Clear()
    {
        GameObjectExtensions.Destroy(gameObject);
        GameObjectExtensions.Destroy(_bkgCtl.gameObject);

        if (_consumedItem)
        {
            SendMsg(true);
        }
    }

    private void ClearTFSlots()
    {
        for (int i = 0; i < _MaxSlotCount; ++i)
        {
            _sprSlotIcons[i].SetSpriteNone();
            _lblSlotNames[i].SetText(string.Empty);
        }
    }

    void ClearSelectedItem(bool clearManual = true, bool clearAuto = true)
    {
        _usingMaterialIds.Clear();
        if (clearManual && myCheckedTFCheckBox != null)
        {
            myCheckedTFCheckBox.Clear();
        }

        if (clearAuto && autoFangRuIds != null)
        {
            autoFangRuIds.Clear();
        }
    }

    /// <summary>
    /// Exp a material contributes when consumed: its config itemExp, plus its own CurExp, plus the
    /// exp of every level it has already passed. A level 3 material with itemExp 50, CurExp 10 and
    /// level costs 100 and 150 gives 50 + 10 + 100 + 150 = 310. At level 1 the loop adds nothing.
    /// </summary>
    public static int GetTotalExp(ItemProperty thisItemProperty)
    {
        int subType = thisItemProperty.Config.subType;
        int rarity = thisItemProperty.Config.rarity;
        int level = thisItemProperty.Level;
        int exp = thisItemProperty.Config.itemExp + thisItemProperty.CurExp;
        for (int i = 1;i < level;++i)
        {
            exp += DataInterface.JTalismanUpgradeCost.GetExp(subType, rarity, i);
        }

        return exp;
    }

    /// <summary>
    /// Silver cost is charged per exp point at each level's rate, walking level by level from the
    /// adjusted level and exp. For example, needing 80 exp at rate 2 then 200 at rate 3 with
    /// addExp 100 gives 80*2 + 20*3 = 220. Exp beyond TopLevel costs nothing.
    /// </summary>
    private int GetUpgradeCost(ItemProperty thisItemProperty, int addExp)
    {
        int totalCost = 0;
        int rarity = thisItemProperty.Config.rarity;
        // This starts from the Adjust values, so after local upgrades in the same session the cost
        // is computed from the upgraded state.
        int level = AdjustCurLevel;

        int tmpLevel = level;
        int tmpExp = AdjustCurExp;
        while (addExp > 0 && tmpLevel < _itemProperty.TopLevel)
        {
            // Only the first level in the walk has partial progress, so tmpExp is subtracted once
            // and then zeroed for every later level.
            int leftExp = DataInterface.JTalismanUpgradeCost.GetExp(_subType, rarity, tmpLevel) - tmpExp;
            tmpExp = 0;
            int unitCost = DataInterface.JTalismanUpgradeCost.GetMonyeRate(_subType, rarity, tmpLevel);
            int minusExp = (leftExp > addExp ? addExp : leftExp);
            totalCost += minusExp * unitCost;
            ++tmpLevel;
            addExp -= minusExp;
        }

        return totalCost;
    }

    /// <summary>
    /// Lists candidate materials from the player's items: same subtype as this item, not equipped
    /// (EquipOrder 0), not the item itself, and not already consumed locally. With isAuto, items
    /// whose config topLevel is above 1 and whose quality is 1 are also dropped. The result is
    /// empty when nothing matches.
    /// </summary>
    private List<ItemProperty> GetSelectItemList(bool isAuto = false, bool sort = true)
    {
        Dictionary<long, ItemProperty> dicItemProperty = GameData.itemList;
        List<TalismanQiangHuaData> talismanQiangHuaDataList = new List<TalismanQiangHuaData>();

        foreach (var pair in dicItemProperty)
        {
            ItemProperty itemp = pair.Value;
            if (_usedMaterialIds.ContainsKey(itemp.ID))
                continue;

            if (isAuto)
            {
                if (itemp.Config.topLevel > 1
                && itemp.Config.quality == 1)
                {
                    continue;
                }
            }
            if (itemp.Config.subType == _subType
            && itemp.EquipOrder == 0
            && itemp.ID != _itemProperty.ID)
            {
                TalismanQiangHuaData aData = new TalismanQiangHuaData(itemp);
                talismanQiangHuaDataList.Add(aData);
            }
        }

        if (sort)
        {
            // Sorting uses TalismanQiangHuaData's own comparison, so auto-select takes the first
            // six in that order.
            talismanQiangHuaDataList.Sort();
        }

        List<ItemProperty> tmpItemproperty = new List<ItemProperty>();
        for (int i = 0; i < talismanQiangHuaDataList.Count; ++i)
        {
            TalismanQiangHuaData aData = talismanQiangHuaDataList[i];
            // Each wrapper is mapped back to the live ItemProperty through its fangruId.
            tmpItemproperty.Add(GameData.itemList[aData.fangruId]);
        }

        return tmpItemproperty;
    }

    /// <summary>
    /// Adds one material when fewer than six are selected, raising _addExp by its GetTotalExp and
    /// re-pricing the silver cost; an open picker is told the new count. It does not check for a
    /// repeated id and does not redraw the slots, so callers run AfterSelect afterwards. When all
    /// six slots are full it returns false with a hint.
    /// </summary>
    public bool SelecteUpgradeItem(long id)
    {
        if (_selectedMaterials.Count < _MaxSlotCount)
        {
            ItemProperty itemProperty = GameData.itemList[id];
            _selectedMaterials.Add(itemProperty);

            _addExp += GetTotalExp(itemProperty);
            _costSilver = GetUpgradeCost(_itemProperty, _addExp);

            if (HorseAndBookSelectUIHandle.Instance != null)
                HorseAndBookSelectUIHandle.Instance.RefreshSelectedCount(_selectedMaterials.Count, _addExp);

            return true;
        }

        CommonUtil.DisplayHint("lianhun_manual_select_full");

        return false;
    }

    /// <summary>
    /// Removes the first material with this id and reverses its exp and cost. With no picker open
    /// it redraws the slots itself through AfterSelect. An id that is not in the selection changes
    /// nothing.
    /// </summary>
    public void UnSelecteUpgradeItem(long id)
    {
        for (int i = 0; i < _selectedMaterials.Count; ++i)
        {
            ItemProperty itemProperty = _selectedMaterials[i];
            if (itemProperty.ID == id)
            {
                _selectedMaterials.RemoveAt(i);

                _addExp -= GetTotalExp(itemProperty);
                _costSilver = GetUpgradeCost(_itemProperty, _addExp);

                if (HorseAndBookSelectUIHandle.Instance != null)
                    HorseAndBookSelectUIHandle.Instance.RefreshSelectedCount(_selectedMaterials.Count, _addExp);
                else
                    AfterSelect();

                break;
            }
        }
    }

    /// <summary>
    /// Linear scan of the slot list; returns true when any selected material has this id.
    /// </summary>
    public bool CheckUpgradeItemSelected(long id)
    {
        foreach (var item in _selectedMaterials)
        {
            if (item.ID == id)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Redraws the upgrade tab for the current selection and predicts the level and exp the upgrade
    /// would produce.
    /// </summary>
    public void AfterSelect()
    {
        for (int i = 0; i < _MaxSlotCount; ++i)
        {
            // Slot i is visible only when it holds a material, and its name label follows the
            // icon's visibility.
            _sprSlotIcons[i].SetVisible(i < _selectedMaterials.Count);
            _lblSlotNames[i].SetVisible(_sprSlotIcons[i].GetVisible());
            if (_sprSlotIcons[i].GetVisible())
            {
                CommonUtil.SetIcon(_sprSlotIcons[i], 5, _selectedMaterials[i].typeID);
            }
        }

        _lblExpAdd.SetText(_addExp);

        _costSilver = GetUpgradeCost(_itemProperty, _addExp);
        // Shows the cost against the locally tracked silver, which already has earlier local
        // upgrades deducted.
        _lblSilverCost.SetText(string.Format("{0}/{1}", _costSilver, AdjustCurSilver));

        // Preview mode: mainAdd is 0 and blinkAdd is _addExp, so only the blink bar moves.
        SetExpBar(_itemProperty, 0, _addExp);

        int subType = _itemConfig.subType;
        int rarity = _itemConfig.rarity;
        int level = AdjustCurLevel;
        int needExp = DataInterface.JTalismanUpgradeCost.GetExp(subType, rarity, level);
        int leftExp = _addExp + AdjustCurExp;
        // Rolls the total exp through the level table. For example, level 2 with 30 exp and
        // _addExp 200, needing 100 and then 120: 230 → 130 at level 3 → 10 at level 4, so the
        // prediction is level 4 with 10 exp and a +2 delta. Reaching topLevel stops the loop with
        // any leftover exp kept.
        while (leftExp >= needExp)
        {
            leftExp -= needExp;
            ++level;
            if (level >= _itemConfig.topLevel)
                break;

            needExp = DataInterface.JTalismanUpgradeCost.GetExp(subType, rarity, level);
        }

        // myGetTalismanUpgradeMsgHandlerFunction applies these predictions when the upgrade goes
        // through, so AfterSelect must run after the last selection change.
        _newCurExp = leftExp;
        _newCurLevel = level;

        // The level delta shown is at least +1, even when the selection does not reach the next
        // level.
        int upgradeLevel = 1;
        if (level > AdjustCurLevel)
        {
            upgradeLevel = level - AdjustCurLevel;
        }

        SetUpgradeValues(upgradeLevel);
    }

    private void clickBtnAutoSelect(dfControl control, dfMouseEventArgs args)
    {
        if (AdjustCurLevel >= _itemProperty.TopLevel)
        {
            CommonUtil.DisplayHint("max_level_reached");
            return;
        }

        isAutoUpgrade = true;

        // The unfiltered, unsorted list only decides which hint to show: no materials at all, or
        // only materials that the auto filter rejects.
        List<ItemProperty> itemListBeforeFilter = GetSelectItemList(false, false);
        List<ItemProperty> itemList = GetSelectItemList(true);
        if (itemList.Count == 0)
        {
            if (itemListBeforeFilter.Count == 0)
                CommonUtil.DisplayHint("meiyoucailiao");
            else
                CommonUtil.DisplayHint("meiyoucailiao2");
            return;
        }

        // Auto-select replaces any manual selection: the slots and exp are reset before the first
        // six sorted candidates are added.
        _selectedMaterials.Clear();
        _addExp = 0;
        for (int i = 0; i < itemList.Count && i < _MaxSlotCount; ++i)
        {
            SelecteUpgradeItem(itemList[i].ID);
        }

        AfterSelect();
    }

    private void clickEquipment_qianghua_Btn(dfControl control, dfMouseEventArgs args)
    {
        if (AdjustCurLevel >= _itemProperty.TopLevel)
        {
            CommonUtil.DisplayHint("max_level_reached");
            return;
        }

        _usingMaterialIds.Clear();
        if (myCheckedTFCheckBox != null && myCheckedTFCheckBox.Count > 0)
        {
            foreach (dfCheckbox ck1 in myCheckedTFCheckBox)
            {
                ItemProperty itemProperty = ck1.Tag as ItemProperty;
                _usingMaterialIds[itemProperty.ID] = true;
            }
        }

        if (autoFangRuIds != null && autoFangRuIds.Count > 0)
        {
            foreach (long id in autoFangRuIds)
            {
                _usingMaterialIds[id] = true;
            }
        }

        if (_usingMaterialIds.Count == 0)
        {
            CommonUtil.DisplayHint("haimeifangrucailiao");
            return;
        }

        if (cost > AdjustCurSilver)
        {
            MessageBoxUIHandle.ClickOK = BuySilverUIHandle.CreateOK;
            MessageBoxUIHandle.ShowMessageBox("go_to_buy_sliver", "tip_title", "", string.Empty);
            return;
        }

        Dictionary<string, object> higher_item_list = new Dictionary<string, object>();
        int index = 1;

        foreach (long id in _usingMaterialIds.Keys)
        {
            var tmpItemp = GameData.itemList[id];

            Dictionary<string, object> itemList = new Dictionary<string, object>();
            itemList["id"] = tmpItemp.ID;
            itemList["order"] = tmpItemp.EquipOrder;
            higher_item_list[index.ToString()] = itemList;
            ++index;
        }

        Dictionary<string, object> ht = new Dictionary<string, object>();
        ht["talisman_order"] = _itemProperty.EquipOrder;
        ht["talisman_id"] = _itemProperty.ID;
        ht["item_list"] = higher_item_list;

        WaitUIHandle.Start(20);
        Network.SendCommonMsg(eMsgEventID.eMEIUpgradeTalisman, ht);
    }

    private void clickEquipmentBasicCloseBtn_main(dfControl control, dfMouseEventArgs args)
    {
    }

    private void clickBtnGetWay(dfControl control, dfMouseEventArgs args)
    {
        _pnlDetail.SetVisible(false);
        _pnlUpgrade.SetVisible(false);
        _pnlSource.SetVisible(true);
        _pnlRefine.SetVisible(false);
    }

    private void clickBtnDetail(dfControl control, dfMouseEventArgs args)
    {
        _pnlDetail.SetVisible(true);
        _pnlUpgrade.SetVisible(false);
        _pnlSource.SetVisible(false);
        _pnlRefine.SetVisible(false);
    }

    private void clickBtnUpgrade(dfControl control, dfMouseEventArgs args)
    {
        _pnlDetail.SetVisible(false);
        _pnlUpgrade.SetVisible(true);
        _pnlSource.SetVisible(false);
        _pnlRefine.SetVisible(false);
    }

    private void SetCommonInfo0()
    {
    }

    private void setPropertyNameAndValue0(int typeId)
    {
    }

    private void ShowEnterTypeOne()
    {
    }

    /// <summary>
    /// Opens the equipment list to replace this item on its owner. It passes the panel and backdrop
    /// through AllEquipList's static fields, along with the item's order, the equip slot from its
    /// config and the cortege type given to Init.
    /// </summary>
    private void clickBtnChange(dfControl control, dfMouseEventArgs args)
    {
        AllEquipList.tempControl = _mainCtl;
        AllEquipList.tempBack = _bkgCtl;
        AllEquipList.Create(_dfMgr.gameObject, _itemProperty.EquipOrder, (ItemSubType)_itemProperty.Config.equipIndex, equipCortegeTypeID, null);
    }

    /// <summary>
    /// Locally tracked level, exp and silver. They start from the item and the role in Init and
    /// move ahead of the server as local upgrades are applied, so checks and displays here read
    /// them instead of the item.
    /// </summary>
    private int AdjustCurExp
    {
        get { return _adjustCurExp; }
        set { _adjustCurExp = value; }
    }

    private int AdjustCurLevel
    {
        get { return _adjustCurLevel; }
        set { _adjustCurLevel = value; }
    }

    private int AdjustCurSilver
    {
        get { return _adjustCurSilver; }
        set { _adjustCurSilver = value; }
    }

    /// <summary>
    /// _addExp is the summed GetTotalExp of the selected materials and _costSilver its
    /// GetUpgradeCost; both are reset when the last effect finishes.
    /// </summary>
    private int _curExp;
    private int _addExp;
    private int _costSilver;

    /// <summary>
    /// Level and exp predicted by AfterSelect for the current selection.
    /// </summary>
    private int _newCurExp;
    private int _newCurLevel;

    private void myGetTalismanUpgradeMsgHandlerFunction(Dictionary<string, object> msg)
    {
        _consumedItem = true;

        // The predicted values become the new adjusted state and the priced silver is deducted.
        // _addExp and _costSilver stay set until the effect finishes.
        AdjustCurExp = _newCurExp;
        AdjustCurLevel = _newCurLevel;
        AdjustCurSilver -= _costSilver;
        _lblLevel.SetText(CommonUtil.Strcat("{0}/{1}", AdjustCurLevel, _itemProperty.TopLevel));
        _lblUpgradeLevel.SetText(CommonUtil.Strcat("{0}/{1}", AdjustCurLevel, _itemProperty.TopLevel));

        // The count is taken before the list is cleared, because the effect spawns one animation
        // per consumed material.
        int materialCount = _selectedMaterials.Count;
        foreach(var item in _selectedMaterials)
        {
            // Consumed ids are remembered so GetSelectItemList no longer offers them while the
            // server has not yet been told.
            _usedMaterialIds[item.ID] = true;
        }
        _selectedMaterials.Clear();
        for (int i = 0; i < _MaxSlotCount; ++i)
        {
            _sprSlotIcons[i].SetVisible(false);
            _lblSlotNames[i].SetVisible(false);
        }

        StartCoroutine(PlayTalismanUpgradeEffect(materialCount, msg));
    }

    /// <summary>
    /// Counts of started and finished effect runs. CtlClickHandler treats any difference as busy,
    /// and only the run that brings the counts level refreshes the panel, so overlapping runs
    /// refresh once.
    /// </summary>
    private int _playEffectTimes = 0;
    private int _stopEffectTimes = 0;

    private int _adjustCurExp;
    private int _adjustCurLevel;
    private int _adjustOldLevel;
    private int _adjustCurSilver;

    /// <summary>
    /// Slot effect offsets: slots 1 and 6 sit left and right on the centre line at ±0.765, and
    /// slots 2 to 5 sit at the four mirrored corners (±0.46, ±0.18).
    /// </summary>
    private static readonly float[] effect3Xs = new float[] { -0.765f, -0.46f };
    private static readonly float[] effect3Ys = new float[] { 0.0f, 0.18f };
    private static readonly Vector3 _effectPostionAdjust = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Keyed 1..6 to match the prefabs UI_Equipment_3_1..6; the keys cover every count up to
    /// _MaxSlotCount.
    /// </summary>
    private static readonly Dictionary<int, Vector3> _equipEffect3Positions = new Dictionary<int, Vector3>()
    { 
        {1, new Vector3(effect3Xs[0], effect3Ys[0], 0.0f)},
        {2, new Vector3(effect3Xs[1], effect3Ys[1], 0.0f) },
        {3, new Vector3(effect3Xs[1], -effect3Ys[1], 0.0f) },
        {4, new Vector3(-effect3Xs[1], effect3Ys[1], 0.0f) },
        {5, new Vector3(-effect3Xs[1], -effect3Ys[1], 0.0f) },
        {6, new Vector3(-effect3Xs[0], effect3Ys[0], 0.0f) },
    };

    /// <summary>
    /// Plays the upgrade animation in two timed stages. The is_doubled flag picks the boost effect
    /// and shows a hint when it is 1. If this is the last overlapping run, it resets the selection,
    /// exp and cost and redraws through SetCommonInfo.
    /// </summary>
    private IEnumerator PlayTalismanUpgradeEffect(int materialCount, Dictionary<string, object> msg)
    {
        playingEffect = true;
        ++_playEffectTimes;
        int oldLevel = MsgValueExtensions.ToInt(msg["old_level"]);

        List<GameObject> effects = new List<GameObject>();
        for (int i = 1; i <= materialCount; ++i)
        {
            // One effect per consumed material, parented to the upgrade icon, offset by slot and
            // placed on the GUI layer.
            GameObject effect = GameObjectExtensions.Create(string.Format("Effect/_UIEffects/UI_Equipment_3_{0}", i));
            _sprIconUpgrade.gameObject.AddChild(effect);
            effect.SetLocalPosition(_equipEffect3Positions[i] + _effectPostionAdjust);
            effect.SetLayerRecursively("GUI");

            effects.Add(effect);
        }

        yield return new WaitForSeconds(_effect3LastSecs);

        foreach(var effect in effects)
        {
            effect.Destroy();
        }

        // The local path in SendMsg always sets is_doubled to "0", so there the UI_Boost_4-2
        // effect is used.
        bool isDouble = MsgValueExtensions.ToInt(msg["is_doubled"]) == 1;
        GameObject boostEffect;
        if (isDouble)
        {
            boostEffect = GameObjectExtensions.Create("Effect/_UIEffects/UI_Boost_4");
            CommonUtil.DisplayHint("gain_double_exp");
        }
        else
        {
            boostEffect = GameObjectExtensions.Create("Effect/_UIEffects/UI_Boost_4-2");
        }
        boostEffect.SetLocalPosition(0.0f, 0.0f, 0.0f);
        boostEffect.SetLayerRecursively("GUI");

        yield return new WaitForSeconds(_effect4LastSecs);

        ++_stopEffectTimes;

        playingEffect = false;

        if (_playEffectTimes == _stopEffectTimes)
        {
            _selectedMaterials.Clear();
            _addExp = 0;
            _costSilver = 0;
            SetCommonInfo();
        }
    }

    /// <summary>
    /// Handles the synthetic response from SendMsg(false). It stops the wait UI, ignores non-normal
    /// responses, removes itself from the handler table for this request type, and then applies the
    /// local upgrade.
    /// </summary>
    private void RequestReceiver(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();

        Print.P(new object[] { "RequestReceiver", msg });
        eMsgRequestType request_type = (eMsgRequestType)MsgValueExtensions.ToInt(msg["request_type"]);
        eMsgResponseType response_type = (eMsgResponseType)MsgValueExtensions.ToInt(msg["response_type"]);

        if (response_type != eMsgResponseType.eMRT_NORMAL)
            return;

        MsgHandler.UnRegistRequestFun(eMsgRequestType.GetTalismanUpgrade, RequestReceiver);
        myGetTalismanUpgradeMsgHandlerFunction(msg);
    }

    /// <summary>
    /// Static, so it still works after the panel is destroyed. It refreshes the equip list if one
    /// is open and stops the wait UI started by SendMsg(true).
    /// </summary>
    private static void RequestReceiver2(Dictionary<string, object> msg)
    {
        EquipListUIHandle ctl = ItemListUIHandleBase.itemList as EquipListUIHandle;
        if (ctl != null)
        {
            ctl.RefreshTalismanList();
        }

        WaitUIHandle.Stop();
    }

    /// <summary>
    /// Runs the checks before an upgrade, in this order: not at top level, at least one material,
    /// enough local silver, no wasted material on the final level, and a confirm dialog when a
    /// quality 1 material is included.
    /// </summary>
    private void DoUpgrade()
    {
        if (AdjustCurLevel >= _itemProperty.TopLevel)
        {
            CommonUtil.DisplayHint("max_level_reached");
            return;
        }

        if (_selectedMaterials.Count == 0)
        {
            CommonUtil.DisplayHint("haimeifangrucailiao");
            return;
        }

        if (_costSilver > AdjustCurSilver)
        {
            MessageBoxUIHandle.ClickOK = BuySilverUIHandle.CreateOK;
            MessageBoxUIHandle.ShowMessageBox("go_to_buy_sliver", "tip_title", "", string.Empty);
            return;
        }

        // lastExp ends as the smallest GetTotalExp among the selected materials. The list is
        // non-empty here, so LastOrDefault returns an item.
        int lastExp = GetTotalExp(_selectedMaterials.LastOrDefault());
        bool containOrange = false;
        foreach (var item in _selectedMaterials)
        {
            int tmpExp = GetTotalExp(item);
            if (lastExp > tmpExp)
                lastExp = tmpExp;

            if (item.Config.quality == 1)
                containOrange = true;
        }

        // On the last level with two or more materials, the upgrade is refused if dropping the
        // smallest material would still reach the needed exp. For example, need 500, AdjustCurExp
        // 100, _addExp 700 and smallest 200 give 100 + 700 - 200 = 600 ≥ 500, so a hint is shown.
        if (AdjustCurLevel+1 == _itemProperty.Config.topLevel && _selectedMaterials.Count >= 2)
        {
            int needExp = DataInterface.JTalismanUpgradeCost.GetExp(_subType, _itemConfig.rarity, AdjustCurLevel);
            if (needExp <= AdjustCurExp + _addExp - lastExp)
            {
                CommonUtil.DisplayHint("avoid_waste_spare_materials");
                return;
            }
        }

        // When CreateFromTalisman reports that its dialog opened, SendMsg is not called here;
        // otherwise the upgrade is applied at once.
        bool opened = false;
        if (containOrange)
        {
            var resolveParent = gameObject.transform.parent.gameObject;
            opened = ResolveConfirmUIHandle.CreateFromTalisman(resolveParent, _selectedMaterials);
        }

        if (!opened)
        {
            SendMsg();
        }
    }

    /// <summary>
    /// With doSend false, the current selection is appended to _allSelectedMaterials and applied
    /// locally by feeding RequestReceiver a synthetic normal response; nothing goes over the
    /// network. With doSend true, every material collected so far goes to the server in one
    /// request, keyed "1".."n", with RequestReceiver2 as the reply handler.
    /// </summary>
    public void SendMsg(bool doSend = false)
    {
        _curExp = AdjustCurExp;

        if (!doSend)
        {
            for (int i = 0; i < _selectedMaterials.Count; ++i)
            {
                _allSelectedMaterials.Add(_selectedMaterials[i]);
            }

            Dictionary<string, object> msg = new Dictionary<string, object>()
            {
                {"request_type",        ((int)eMsgRequestType.GetTalismanUpgrade).ToString()},
                {"response_type",       ((int)eMsgResponseType.eMRT_NORMAL).ToString()},
                {"old_level",           AdjustCurLevel.ToString()},
                {"is_doubled",          "0"},
            };
            RequestReceiver(msg);
            return;
        }

        Dictionary<string, object> higher_item_list = new Dictionary<string, object>();

        for (int i = 0; i < _allSelectedMaterials.Count; ++i)
        {
            var tmpItemp = _allSelectedMaterials[i];

            Dictionary<string, object> itemList = new Dictionary<string, object>()
            {
                { "id", tmpItemp.ID },
                { "order", tmpItemp.EquipOrder },
            };

            higher_item_list[(i + 1).ToString()] = itemList;
        }
        // Unregistering before registering keeps a single RequestReceiver2 entry if this runs more
        // than once.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.GetTalismanUpgrade, RequestReceiver2);
        MsgHandler.RegistRequestFun(eMsgRequestType.GetTalismanUpgrade, RequestReceiver2);

        Dictionary<string, object> ht = new Dictionary<string, object>()
        {
            { "talisman_order", _itemProperty.EquipOrder},
            { "talisman_id", _itemProperty.ID},
            { "item_list", higher_item_list},
        };
        Print.Pf("Upgrade Talisman: order=[{0}], id=[{1}]", _itemProperty.EquipOrder, _itemProperty.ID);

        WaitUIHandle.Start(20);
        Network.SendCommonMsg(eMsgEventID.eMEIUpgradeTalisman, ht);
    }

    public static void upgradeTalismanFunction(Dictionary<string, object> msg)
    {
    }

    void Start()
    {

    }

    /// <summary>
    /// Redraws the whole panel from the current adjusted state: property rows, icon, name,
    /// description, quality, rarity, level, hidden slots, skills and fate owners. Init calls it,
    /// and so does the last finished upgrade effect.
    /// </summary>
    private void SetCommonInfo()
    {
        SetPropertyNameAndValue();

        CommonUtil.SetIcon(_sprIcon, 5, _typeId);
        CommonUtil.SetIcon(_sprIconUpgrade, 5, _typeId);
        _lblName.SetText(CommonUtil.GetObjectName(5, _typeId));
        _lblName.SetQualityColor(_itemConfig.quality);
        _lblDesc.SetText(StrDict.GetObjectDesc(5, _typeId));
        CommonUtil.SetQualityIcon(_sprQuality, _itemConfig.quality);
        _lblRarity.SetText(_itemConfig.rarity);

        if (_itemProperty != null)
        {
            _lblLevel.SetText(CommonUtil.Strcat("{0}/{1}", AdjustCurLevel, _itemProperty.TopLevel));
        }

        //1 hide upgrade slots
        for (int i = 0; i < _MaxSlotCount; ++i)
        {
            _sprSlotIcons[i].SetVisible(false);
            _lblSlotNames[i].SetVisible(false);
        }

        // 2 show skills
        for (int i = 0; i < _SkillCount; ++i)
        {
            _pnlSkills[i].SetVisible(false);
        }
        // A fourth talent logs an error and returns, which also skips the fate section below.
        for (int i = 0; i < _itemConfig.talent_list.Count; ++i)
        {
            if (i >= _SkillCount)
            {
                Print.P(new object[] { "Error More than three skills !!!" });
                return;
            }

            _pnlSkills[i].SetVisible(true);
            dfLabel lblSkillName = _lblSkillNames[i];
            dfLabel lblSkillDesc = _lblSkillDescs[i];
            dfLabel lblOpenLevel = _lblSkillOpenLevels[i];

            int openLevel = _itemConfig.talent_list[i].level;
            int effectID = _itemConfig.talent_list[i].effectId;

            lblSkillName.SetText(CommonUtil.GetObjectName(100, effectID));
            TalismanTalentData talisman = TalismanTalentDetailConfig.talismanDic[effectID];
            lblSkillDesc.SetText(talisman.talentDesName);

            string leftStr = CommonUtil.Strcat(StrDict.GetStr("open_less_level"), openLevel);
            lblOpenLevel.SetText(string.Format("({0})", leftStr));

            // Lays out the name, description and open-level labels left to right with 10-unit
            // gaps, starting from the name label's position, all on the name's row.
            var sizeSkillName = lblSkillName.GetSize();
            var posSkillName = lblSkillName.GetRelativePosition();

            var sizeSkillDesc = lblSkillDesc.GetSize();
            lblSkillDesc.RelativePosition = new Vector3(posSkillName.x + sizeSkillName.x + 10.0f, posSkillName.y, posSkillName.z);
            var posSkillDesc = lblSkillDesc.RelativePosition;
            lblOpenLevel.RelativePosition = new Vector3(posSkillDesc.x + sizeSkillDesc.x + 10.0f, posSkillName.y, posSkillName.z);

            // Without an owned item (TuJian), skills are judged at level 1. A skill lights up once
            // the level reaches its open level, so open level 5 is lit at level 5.
            int curLevel = 1;
            if (_itemProperty != null)
            {
                curLevel = AdjustCurLevel;
            }

            if (curLevel >= openLevel)
            {
                _sprSkillOns[i].SetSpriteName("dianliang");
                lblSkillName.SetColor(_skillOnColor);
                lblSkillDesc.SetColor(_skillOnColor);
                lblOpenLevel.SetColor(_skillOnColor);
            }
            else
            {
                _sprSkillOns[i].SetSpriteName("dianhei");
                lblSkillName.SetColor(_skillOffColor);
                lblSkillDesc.SetColor(_skillOffColor);
                lblOpenLevel.SetColor(_skillOffColor);
            }
        }

        // 3 show fate cortege
        for (int i = 0; i < _MaxFateCortegeCount; ++i)
        {
            _sprFateCortegeIcons[i].SetVisible(false);
        }
        // The fate title shows whenever the type has an entry, even one with an empty owner list,
        // and at most twelve owners are drawn.
        _sprFateTitle.SetVisible(talismanCortegesDic.ContainsKey(_typeId));
        if (talismanCortegesDic.ContainsKey(_typeId))
        {
            var curGroup = talismanCortegesDic[_typeId];
            var curGroupList = curGroup.myCortegeList;
            for (int i = 0; i < curGroupList.Count && i < _MaxFateCortegeCount; ++i)
            {
                _sprFateCortegeIcons[i].SetVisible(true);

                CommonUtil.SetIcon(_sprFateCortegeIcons[i], 4, curGroupList[i]);
                _lblFateCortegeNames[i].SetText(CommonUtil.GetObjectName(4, curGroupList[i]));
            }
        }
    }

    /// <summary>
    /// Show-property data for _typeId: keys 1, 3 and 5 hold property ids, and keys 2, 4 and 6 hold
    /// their percent flags. Each of these caches is built once per panel.
    /// </summary>
    Dictionary<int, object> tData = null;
    private Dictionary<int, float> talentValues;
    private int[] showProperties;
    private int[] isRateKeys;

    /// <summary>
    /// Fills the property rows of both the basic and the upgrade tabs, using the gain over
    /// upgradeLevel levels as the delta. It needs talentValues from the non-TuJian branch of
    /// SetPropertyNameAndValue.
    /// </summary>
    private void SetUpgradeValues(int upgradeLevel = 1)
    {
        string dash = "--";
        for (int i = 0, j = 0; i < showProperties.Length; ++i, ++j)
        {
            // i walks showProperties while j counts filled rows, and a zero entry steps j back so
            // later properties move up. For {a, 0, c}, a fills row 0 and c fills row 1.
            if (showProperties[i] == 0)
            {
                --j;
                continue;
            }

            string skillName = StrDict.GetPropertyName(5, showProperties[i]);
            _lblPropertyDescs[j].SetText(skillName);

            Print.P(new object[] { "showProperties", i, showProperties[i] });

            float addValue = 0.0f;
            if (TalismanFinalDeltaProperty.FinalDeltaPropertyDict.ContainsKey(showProperties[i]))
            {
                // The per-level delta from JItemDeltaValue is multiplied by the levels gained, so
                // 4 per level over 2 levels shows +8. Properties with no delta mapping show +0.
                addValue = DataInterface.JItemDeltaValue.GetDeltaValue(_typeId, TalismanFinalDeltaProperty.FinalDeltaPropertyDict[showProperties[i]]);
                addValue *= upgradeLevel;
            }

            // The base value is the item's own data when present, else the talent value. The
            // talent share is then subtracted, so rows show the value without talents: 120 with a
            // talent share of 20 shows 100.
            float originValue = talentValues[showProperties[i]];
            if (_itemProperty.itemData.ContainsKey(showProperties[i]))
            {
                originValue = MsgValueExtensions.ToFloat(_itemProperty.itemData[showProperties[i]]);
            }
            Print.P(new object[] { "showPropertys", i, originValue });

            originValue -= talentValues[showProperties[i]];

            Print.P(new object[] { "showPropertys", i, originValue });

            string upgradeValueStr = addValue.ToString();
            string orignValueStr = originValue.ToString();
            // isRateKeys[i] is the flag key paired with showProperties[i]; a flag of 1 appends %
            // to both the value and the delta.
            if (MsgValueExtensions.ToInt(tData[isRateKeys[i]]) == 1)
            {
                upgradeValueStr = CommonUtil.Strcat("{0}%", addValue);
                orignValueStr = CommonUtil.Strcat("{0}%", originValue);
            }

            _lblPropertyValues[j].SetText(orignValueStr);
            if (i < _UpgradePropertyCount)
            {
                _lblUpgradePropertyValues[j].SetText(orignValueStr);
                _lblUpgradePropertyDescs[j].SetText(skillName);

                if (AdjustCurLevel < _itemProperty.TopLevel)
                {
                    _lblUpgradePropertyDeltas[j].SetText(string.Format("+{0}", upgradeValueStr));
                }
                else
                {
                    _lblUpgradePropertyDeltas[j].SetText(dash);
                }
            }
        }

        if (AdjustCurLevel < _itemProperty.TopLevel)
        {
            _lblUpgradeLevelDelta.SetText(string.Format("+{0}", upgradeLevel));
        }
        else
        {
            _lblUpgradeLevelDelta.SetText(dash);
        }
    }

    private void SetPropertyNameAndValue()
    {
        if (tData == null)
        {
            tData = DataInterface.TalismanListShowProperty.Instance.GetData(_typeId) as Dictionary<int, object>;
        }
        int value1 = MsgValueExtensions.ToInt(tData[1]);
        int value2 = MsgValueExtensions.ToInt(tData[3]);
        int value3 = MsgValueExtensions.ToInt(tData[5]);

        if (showProperties == null)
        {
            // The order {key 1, key 5, key 3} lines up with flag keys {2, 6, 4}, pairing each
            // property with the key right after it.
            showProperties = new int[] { value1, value3, value2 };
        }

         if (isRateKeys == null)
        {
            isRateKeys = new int[] { 2, 6, 4 };
        }

        // Without an owned item, the rows show config base values mapped through
        // FinalBasePropertyDict, and the level shows 1. Unmapped properties are skipped with the
        // same j step-back as in SetUpgradeValues.
        if (_enterType == eEquipInfoEnterType.TuJian)
        {
            _lblLevel.SetText(1);
            //尚未获取这张法宝别显示法宝属性
            for (int i = 0, j = 0; i < showProperties.Length; ++i, ++j)
            {
                int basePropertyPropertyName = 0;

                if (TalismanFinalBaseProperty.FinalBasePropertyDict.ContainsKey(showProperties[i]))
                {
                    basePropertyPropertyName = TalismanFinalBaseProperty.FinalBasePropertyDict[showProperties[i]];
                }

                Print.Pf("baseProperty{0} = [{1}]", i, basePropertyPropertyName);
                if (basePropertyPropertyName == 0)
                {
                    --j;
                    continue;
                }

                string propertyName = StrDict.GetPropertyName(5, basePropertyPropertyName);
                _lblPropertyDescs[j].SetText(propertyName);

                float basePropertyValue = ItemProperty.getConfigValueByIndex(_itemConfig, basePropertyPropertyName);
                string showValue = basePropertyValue.ToString();
                if (MsgValueExtensions.ToInt(tData[isRateKeys[i]]) == 1)
                {
                    showValue = CommonUtil.Strcat("{0}%", basePropertyValue);
                }
                _lblPropertyValues[j].SetText(showValue);
            }
        }
        else
        {
            // talentValues holds what unlocked talents add to each shown property, starting at 0
            // for the three shown ones. It is filled once, using the adjusted level at the first
            // call, and later redraws reuse it.
            if (talentValues == null)
            {
                talentValues = new Dictionary<int, float>();
                talentValues[value1] = 0.0f;
                talentValues[value2] = 0.0f;
                talentValues[value3] = 0.0f;

                for (int k = 0; k < _itemConfig.talent_list.Count; ++k)
                {
                    if (k >= _SkillCount)
                    {
                        Debug.Log("Error More than three skills !!!");
                        break;
                    }

                    // Talents not yet open at the adjusted level add nothing.
                    if (AdjustCurLevel < _itemConfig.talent_list[k].level)
                        continue;

                    int effectID = _itemConfig.talent_list[k].effectId;
                    TalismanTalentData talisman = TalismanTalentDetailConfig.talismanDic[effectID];
                    var propertyName = JewelleryInfoUIHandle.ParseItemPropertyDef(talisman.effectProperty);
                    talentValues[(int)propertyName] = talisman.effectValue;
                }
            }

            SetUpgradeValues();

            // ZhenRong2 entries stop after the property rows, so owner, upgrade level, cost and
            // exp bar are left as they are.
            if (_fromZhenRong2)
                return;

            string fullStr = "--";

            int order = _itemProperty.EquipOrder;
            if (!_fromZhenRong2 && GameData.EquipCortegeList.ContainsKey(order))
            {
                CortegeProperty tempCtl2 = GameData.EquipCortegeList[order];
                int ownerTypeId = tempCtl2.typeID;
                string ownerName = string.Empty;
                // These two owner type ids show the role's own name; other owners show their
                // object name.
                if (ownerTypeId == 110012000 || ownerTypeId == 110012001)
                {
                    ownerName = GameData.roleProperty.Name;
                }
                else
                {
                    ownerName = CommonUtil.GetObjectName(4, ownerTypeId);
                }
                _lblEquipOn.SetText(CommonUtil.Strcat(StrDict.GetStr("zhuangbeiyu_string"), ownerName));
            }

            int curLevel = AdjustCurLevel;
            _lblUpgradeLevel.SetText(CommonUtil.Strcat("{0}/{1}", curLevel, _itemProperty.TopLevel));

            // Below top level, cost, exp and delta start at 0, 0 and +1; at the top they show --.
            if (AdjustCurLevel < _itemProperty.TopLevel)
            {
                _lblSilverCost.SetText(string.Format("{0}/{1}", 0, AdjustCurSilver));
                _lblExpAdd.SetText(0);
                _lblUpgradeLevelDelta.SetText("+1");
            }
            else
            {

                _lblSilverCost.SetText(string.Format("{0}/{1}", fullStr, AdjustCurSilver));
                _lblExpAdd.SetText(fullStr);
                _lblUpgradeLevelDelta.SetText(fullStr);
            }

            SetExpBar(_itemProperty);
        }
    }

    /// <summary>
    /// Copies the adjusted level and exp into locals, so the ref updates of the overload leave the
    /// adjusted state untouched.
    /// </summary>
    private void SetExpBar(ItemProperty ip, int mainAdd = 0, int blinkAdd = 0)
    {
        int level = AdjustCurLevel;
        int exp = AdjustCurExp;
        SetExpBar(ip.typeID, ref level, ref exp, mainAdd, blinkAdd);
    }

    /// <summary>
    /// Draws the exp bar for the given level and exp and returns whether mainAdd crossed a level.
    /// At or past the top level it shows an empty bar and 0/0 and returns false.
    /// </summary>
    bool SetExpBar(int typeId, ref int level, ref int curExp, int mainAdd = 0, int blinkAdd = 0)
    {
        var config = ItemProperty.GetItemConfig(typeId);
        int topLevel = config.topLevel;

        if (level >= topLevel)
        {
            _sprExpMain.FillAmount = 0.0f;
            _sprExpBlink.FillAmount = 0.0f;
            _lblExpProgress.SetText("0/0");
            return false;
        }

        int subType = config.subType;
        int rarity = config.rarity;
        int needExp = DataInterface.JTalismanUpgradeCost.GetExp(subType, rarity, level);

        bool levelchanged = false;
        // mainAdd rolls exp into the following levels. At level 2 with 80 exp, needing 100 then
        // 150, a mainAdd of 120 gives 200 → 100 at level 3, shown as 100/150(66.67%), and the
        // method returns true.
        if (mainAdd > 0)
        {
            curExp += mainAdd;
            while (curExp >= needExp)
            {
                levelchanged = true;
                ++level;
                if (level >= topLevel)
                {
                    _sprExpMain.FillAmount = 0.0f;
                    _sprExpBlink.FillAmount = 0.0f;
                    _lblExpProgress.SetText("0/0");
                    return levelchanged;
                }
                curExp -= needExp;
                needExp = DataInterface.JTalismanUpgradeCost.GetExp(subType, rarity, level);
            }
        }
        else if (blinkAdd > 0)
        {
            // blinkAdd only adds, without rolling over to the next level, so the ratio can pass 1:
            // 80/100 plus 50 shows 130/100(130.00%).
            curExp += blinkAdd;
        }

        var PERCENT = curExp / (float)needExp;
        _sprExpBlink.FillAmount = PERCENT;
        // With a blink preview, the main fill is left as it was, so it keeps showing the current
        // exp while the blink fill shows the total.
        if (blinkAdd == 0)
        {
            _sprExpMain.FillAmount = PERCENT;
        }
        string strExpProgress = string.Format("{0}/{1}({2:0.00}%)", curExp, needExp, PERCENT * 100.0f);
        _lblExpProgress.SetText(strExpProgress);

        return levelchanged;
    }

    /// <summary>
    /// Initial tab requested by Create; any value other than 2 or 3 opens the detail tab.
    /// </summary>
    public enum showTypeDef
    {
        detail = 1,
        upgrade,
        refine,
    }

    void Init(dfGUIManager dfMgr, dfControl bkgCtl, eEquipInfoEnterType enterType, long id, int typeId, int showType, Callback callback = null, ItemProperty itemProperty = null, int equipCortegeType = 0)
    {
        _dfMgr = dfMgr;
        _bkgCtl = bkgCtl;
        _callback = callback;
        _enterType = enterType;
        equipCortegeTypeID = equipCortegeType;

        // TuJian works from a type id with no owned item, ZhenRong2 from a passed ItemProperty,
        // and other entries from an id in GameData.itemList. An unknown id logs an error and
        // returns before anything is filled.
        if (enterType == eEquipInfoEnterType.TuJian)
        {
            _typeId = typeId;
            _itemProperty = null;
        }
        else if (enterType == eEquipInfoEnterType.ZhenRong2)
        {
            _itemProperty = itemProperty;
            _typeId = _itemProperty.typeID;
        }
        else
        {
            if (GameData.itemList.ContainsKey(id))
            {
                _itemProperty = GameData.itemList[id];
            }
            else
            {
                Print.Ef("Item Id is NOT in your item list !! id=[{0}]", id);
                return;
            }
            _typeId = _itemProperty.typeID;
        }

        _itemConfig = ItemProperty.GetItemConfig(_typeId);
        _subType = _itemConfig.subType;
        if (_itemProperty != null)
        {
            // ZhenRong2 keeps AdjustCurExp at 0, and TuJian keeps both level and exp at 0.
            if (enterType != eEquipInfoEnterType.ZhenRong2)
            {
                AdjustCurExp = _itemProperty.CurExp;
            }
            AdjustCurLevel = _itemProperty.Level;
        }

        AdjustCurSilver = GameData.roleProperty.SilverCoin;

        //enter type related things

        _fromZhenRong2 = (eEquipInfoEnterType.ZhenRong2 == enterType);
        // The exp bar and upgrade tab show only for entries other than TuJian and ZhenRong2. The
        // source tab shows only for TuJian, the replace button only for ZhenRong, and the detail
        // tab for every entry but ZhenRong2.
        _pnlExpBar.SetVisible(!_fromZhenRong2 && !(eEquipInfoEnterType.TuJian == enterType));
        _btnDetail.SetVisible(!_fromZhenRong2);
        _btnGetWay.SetVisible(!_fromZhenRong2 && eEquipInfoEnterType.TuJian == enterType);
        _btnUpgrade.SetVisible(!_fromZhenRong2 && !(eEquipInfoEnterType.TuJian == enterType));
        _btnChange.SetVisible(!_fromZhenRong2 && eEquipInfoEnterType.ZhenRong == enterType);

        // ZhenRong is forced to the upgrade tab. Tabs are opened through CtlClickHandler, so the
        // refine tab's level gate applies here too.
        if (enterType == eEquipInfoEnterType.ZhenRong)
        {
            showType = (int)showTypeDef.upgrade;
        }
        if (showType == (int)showTypeDef.upgrade)
        {
            CtlClickHandler(_btnUpgrade, null);
        }
        else if (showType == (int)showTypeDef.refine)
        {
            CtlClickHandler(_btnRefine, null);
        }
        else
        {
            CtlClickHandler(_btnDetail, null);
        }

        GameObject root = gameObject;
        var sourceUI = root.FindGo("EquipSourcePanel").AddComponent<EquipSourceUIHandler_new>();
        sourceUI.EquipTypeID = _typeId;

        // The refine panel is set up only for quality 1 or 2 items outside TuJian. Otherwise the
        // detail tab is moved to (144, 1) and the refine tab is hidden.
        if ((_itemConfig.quality == 1 || _itemConfig.quality == 2) && enterType != eEquipInfoEnterType.TuJian)
        {
            var refineUI = root.FindGo("EquipRefinePanel").AddComponent<HorseAndBookRefineHandle>();
            refineUI.Init(id, ShowRefineAttr, !_fromZhenRong2, itemProperty);
        }
        else
        {
            root.FindCtl("TabList/DetailBtn").RelativePosition = new Vector2(144f, 1f);
            root.FindCtl("TabList/RefineBtn").IsVisible = false;
        }

        // Inverts fate_list: each top-level key is an owner type id, and every id in the
        // object_list arrays under its "5" section gets that owner appended. Ids listed under the
        // two excluded owners still get an entry, possibly an empty one. The map must exist before
        // SetCommonInfo reads it.
        talismanCortegesDic = new Dictionary<int, ItemCortegesFateList>();

        JObject jo = JSONConfigManager.GetConfigData("fate_list");

        foreach (var ownerEntry in jo)
        {
            int myJewlleryTypeId = System.Convert.ToInt32(ownerEntry.Key);
            JObject myCfgInfo = jo[myJewlleryTypeId.ToString()] as JObject;
            JObject myCfgVC = myCfgInfo["5"] as JObject;
            foreach (var fateEntry in myCfgVC)
            {
                JObject myCfgObject = myCfgVC[fateEntry.Key] as JObject;
                JArray myCfgAraay = myCfgObject["object_list"] as JArray;
                int myCngAraayCoount = myCfgAraay.Count;
                for (int i = 0; i < myCngAraayCoount; i++)
                {
                    int jewelleryId = System.Convert.ToInt32(myCfgAraay[i]);
                    if (!talismanCortegesDic.ContainsKey(jewelleryId))
                    {
                        ItemCortegesFateList info = new ItemCortegesFateList();
                        talismanCortegesDic.Add(jewelleryId, info);
                    }
                    if (myJewlleryTypeId != 110012000 && myJewlleryTypeId != 110012001)
                    {
                        talismanCortegesDic[jewelleryId].myCortegeList.Add(myJewlleryTypeId);
                    }
                }
            }
        }


        SetCommonInfo();

        // Paired with popBlockOff in OnDestroy for the same two entry types.
        if (_enterType == eEquipInfoEnterType.BaoGuo || _enterType == eEquipInfoEnterType.ZhenRong)
            FightPower.popBlockOn();

        // valueConfig is loaded before ShowRefineAttr runs below, since ShowRefineAttr reads it.
        valueConfig = JSONConfigManager.GetConfigData("talisman_intensify_value");
        if (_itemConfig.quality == 1 || _itemConfig.quality == 2)
        {
            if (enterType != eEquipInfoEnterType.TuJian)
            {
                ShowRefineAttr();
            }
        }

        // Registers a tutorial step whose callback opens the refine tab through the same click
        // handler.
        Tutorial.GetInstance().ProcessExtra(777, 71, new Tutorial.CallbackFunc[]
            {
                (int _attr) =>
                {
                    CtlClickHandler(_btnRefine, null);
                }
            }, null, null);
    }

    /// <summary>
    /// A weak reference does not keep the component reachable for the garbage collector; Create
    /// replaces it on each call.
    /// </summary>
    private static System.WeakReference _wrInstance;
    public static HorseAndBookInfoUIHandle Instance
    {
        get { return _wrInstance.ToOrigin<HorseAndBookInfoUIHandle>(null); }
    }

    /// <summary>
    /// Opens the panel on the most recently active GUI manager, which must exist. It adds the grey
    /// backdrop prefab and the panel prefab, attaches this component, and stores it as Instance
    /// before Init runs.
    /// </summary>
    public static void Create(GameObject rootGo, int enterType, long id, int typeId, int showType, Callback callback = null, ItemProperty itemProperty = null, int equipCortegeType = 0)
    {
        dfGUIManager dfMgr = null;

        dfMgr = dfGUIManager.ActiveManagers.LastOrDefault();

        dfControl bkgCtl = dfMgr.AddPrefabConcentric("UIPanel/GreyBackGound");
        dfControl dc = dfMgr.AddPrefabConcentric("UIPanel/PackagePrefab/TalismanBasicPanel_fixed_backup");
        _wrInstance = new System.WeakReference(dc.AddComponent<HorseAndBookInfoUIHandle>());

        Instance.Init(dfMgr, bkgCtl, (eEquipInfoEnterType)enterType, id, typeId, showType, callback, itemProperty, equipCortegeType);
    }
}
