/*
 * Shows an info window for one jewellery item. Create instantiates the prefab under the newest GUI
 * manager and fills enterType, id, IP and IC. Unity's Start then binds controls, hooks events,
 * builds the shown-attribute list and fills every panel. enterType picks the layout: 1 and 4 open
 * on the detail panel with the upgrade tab hidden, while 2 and 3 open on the upgrade panel. For an
 * owned item each attribute is shown as its stored value minus the bonuses of its unlocked
 * talents. The upgrade tab shows costs, sends an upgrade request, and redraws the labels when the
 * server answers with response_type 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

public class JewelleryInfoUIHandleNew : MonoBehaviour
{
    public int enterType;
    public long id;
    public int TypeId;
    public Callback callback;
    public ItemProperty IP;
    public ItemConfig IC;
    /// <summary>
    /// Property ids to show, each paired with true when the value is drawn with a trailing "%";
    /// filled by InitShowAttr and holding at most three entries.
    /// </summary>
    public List<KeyValuePair<int, bool>> ShowAttr;
    /// <summary>
    /// Upgrade costs cached by SetUpgradeCost so OnClickUpgrade can check them without reading the
    /// table again; they stay 0 until an upgrade panel has been drawn below top level.
    /// </summary>
    int CostSilver;
    int CostCopper;

    public static readonly int _SkillCount = 3;
    public static readonly int _UpgradePropertyCount = 2;
    public static Color32 _skillOffColor = new Color32(68, 156, 34, 255);
    public static Color32 _skillOnColor = new Color32(128, 128, 128, 255);
    #region UI Object
    private dfButton CloseBtn;
    private dfButton UpgradeBtn;
    private dfButton ReplaceBtn;
    private dfSprite UpgradeTab;
    private dfSprite DetailTab;
    private dfSprite SourceTab;
    public dfLabel CurCopper;
    public dfLabel CurSilver;

    private dfPanel EquipDetailPanel;
    private dfPanel EquipUpgradePanel;
    private dfPanel EquipBasicPanel;
    private dfPanel EquipSourcePanel;
    #endregion

    /// <summary>
    /// Tab sprite currently selected; OnClickBtn compares against it to ignore repeat clicks and to
    /// deselect the old tab.
    /// </summary>
    private dfSprite LastTab;
    /// <summary>
    /// Matches an underscore followed by one lowercase letter; ParseItemPropertyDef uses it to turn
    /// snake_case names into camelCase.
    /// </summary>
    public static Regex regex = new Regex(@"_[a-z]");

    /// <summary>
    /// Fields are assigned right after AddComponent, before Unity calls Start, so Start sees them.
    /// IC comes from the given property's Config, or from the item table by TypeId when no property
    /// is passed, as for items shown but not owned.
    /// </summary>
    public static void Create(GameObject root, int enterType,long id,int TypeId, ItemProperty itemProperty = null, Callback callback = null)
    {
        dfGUIManager uiRoot = dfGUIManager.ActiveManagers.LastOrDefault();
        dfControl retVal = uiRoot.AddPrefabConcentric("UIPanel/PackagePrefab/JewlleryBasicPanelNew");
        JewelleryInfoUIHandleNew control = retVal.AddComponent<JewelleryInfoUIHandleNew>();
        control.enterType = enterType;
        control.id = id;
        control.callback = callback;
        control.IP = itemProperty;
        if (itemProperty != null)
        {
            control.IC = control.IP.Config;
        }
        else
        {
            control.IC = ItemProperty.GetItemConfig(TypeId);
        }
    }
    /// <summary>
    /// Fills name, rarity, description and icons from IC, and decides whether the "equipped by"
    /// line is shown.
    /// </summary>
    private void InitEquipInfo()
    {
        dfLabel Name = (dfLabel)gameObject.transform.Find("BasicPanel/BasicInfo/name").GetComponent<dfLabel>();
        dfLabel rarity = (dfLabel)gameObject.transform.Find("BasicPanel/BasicInfo/rarity").GetComponent<dfLabel>();
        dfLabel equipDesc = (dfLabel)gameObject.transform.Find("BasicPanel/EquipDesc/content").GetComponent<dfLabel>();
        dfSprite equipIcon = (dfSprite)gameObject.transform.Find("BasicPanel/BasicInfo/EquipIcon").GetComponent<dfSprite>();
        dfSprite upgradeEquipIcon = (dfSprite)gameObject.transform.Find("EquipUpgradePanel/Sprite2/icon").GetComponent<dfSprite>();

        Name.Text = CommonUtil.GetObjectName((int) TableName.Item5, IC.typeID);
        Name.SetQualityColor(IC.quality);
        rarity.Text = IC.rarity.ToString();
        equipDesc.Text = StrDict.GetObjectDesc((int)TableName.Item5, IC.typeID);
        CommonUtil.SetIcon(equipIcon, (int) TableName.Item5, IC.typeID, false);
        CommonUtil.SetIcon(upgradeEquipIcon, (int)TableName.Item5, IC.typeID, false);
        bool OwnerDescBool = (enterType == 4);

        dfLabel ownerDesc = (dfLabel)gameObject.transform.Find("BasicPanel/BasicInfo/OwnerDesc").GetComponent<dfLabel>();
        // The owner line is hidden for unowned or unequipped items, for orders missing from the
        // cortege list, and whenever enterType is 4.
        if (IP == null || IP.EquipOrder == 0 || !GameData.EquipCortegeList.ContainsKey(IP.EquipOrder) || OwnerDescBool)
        {
            ownerDesc.IsVisible = false;
        }
        else
        {
            // Order 1 is labelled with the role's own name; any other order uses the name of the
            // cortege entry's typeID. With enterType 1 the label stays visible but keeps the
            // prefab's text.
            if (IP.EquipOrder == 1)
            {
                if (enterType != 1)
                    ownerDesc.Text = CommonUtil.Strcat("({0}{1})", StrDict.GetStr("zhuangbeiyu"), GameData.roleProperty.Name);
            }
            else
            {
                if (enterType != 1)
                {
                    int CharacterId = GameData.EquipCortegeList[IP.EquipOrder].typeID;
                    ownerDesc.Text = CommonUtil.Strcat("({0}{1})", StrDict.GetStr("zhuangbeiyu"), CommonUtil.GetObjectName((int) TableName.Item4, CharacterId));
                }
            }
        }
        dfSprite Quality = (dfSprite)gameObject.transform.Find("BasicPanel/BasicInfo/QualityIcon").GetComponent<dfSprite>();
        // Qualities 1 to 4 each pick a sprite; any other value leaves the prefab's sprite in
        // place.
        switch (IC.quality)
        {
            case 1:
                Quality.SpriteName = "jia";
                break;
            case 2:
                Quality.SpriteName = "yi";
                break;
            case 3:
                Quality.SpriteName = "bing";
                break;
            case 4:
                Quality.SpriteName = "ding";
                break;
        }
    }

    /// <summary>
    /// Reads the table row as three pairs of keys (1,2), (3,4) and (5,6): the odd key is a property
    /// id and the even key is 1 for percent display. Pairs with id 0 are skipped. Example: {1:5,
    /// 2:0, 3:0, 4:0, 5:7, 6:1} gives [(5,false), (7,true)].
    /// </summary>
    void InitShowAttr()
    {
        ShowAttr = new List<KeyValuePair<int, bool>>();        
        Dictionary<int, object> TalismanPro = DataInterface.TalismanListShowProperty.Instance.GetData(IC.typeID) as Dictionary<int, object>;
        for (int i = 1; i < 7; i += 2)
        {
            int Attr = TalismanPro[i].ToInt();
            bool Unit2Percent = TalismanPro[i + 1].ToInt() == 1;
            if (Attr != 0)
                ShowAttr.Add(new KeyValuePair<int, bool>(Attr, Unit2Percent));
        }
    }
    /// <summary>
    /// Fills the basic panel's attribute rows attr1, attr2 and so on. With enterType 1 it shows
    /// config base values; otherwise it shows values from IP, so IP must be set.
    /// </summary>
    void SetAttrInfo()
    {
        dfLabel level = (dfLabel)gameObject.transform.Find("BasicPanel/BasicInfo/level").GetComponent<dfLabel>();
        if (IP != null)
            level.Text = IP.Level.ToString();
        else
            level.Text = "1";//默认数

        if (enterType == 1)
        {
            int index = 0, j = 0;
            // index walks ShowAttr while j counts filled rows. A property with no entry in
            // FinalBasePropertyDict decrements j before continue, so the row is reused. Example:
            // if the second of three entries is missing, entries 0 and 2 fill attr1 and attr2.
            for (; index < ShowAttr.Count; index++, j++)
            {
                int PropertyDef = 0;
                if (TalismanFinalBaseProperty.FinalBasePropertyDict.ContainsKey(ShowAttr[index].Key))
                {
                    PropertyDef = TalismanFinalBaseProperty.FinalBasePropertyDict[ShowAttr[index].Key];
                }
                else
                {
                    j--;
                    continue;
                }
                dfLabel name = (dfLabel)gameObject.transform.Find(CommonUtil.Strcat("BasicPanel/AttrPanel/attr{0}/name", j + 1)).GetComponent<dfLabel>();
                dfLabel baseText = (dfLabel)gameObject.transform.Find(CommonUtil.Strcat("BasicPanel/AttrPanel/attr{0}/base", j + 1)).GetComponent<dfLabel>();
                name.SetText(StrDict.GetPropertyName((int) TableName.Item5, PropertyDef));
                float value = ItemProperty.getConfigValueByIndex(IC, PropertyDef);
                if (ShowAttr[index].Value)
                {
                    baseText.SetText(CommonUtil.Strcat("{0}%", value));
                }
                else
                {
                    baseText.SetText(value);
                }
            }
        }
        else
        {
            // Talent bonuses are subtracted so the row shows the value without them. Example:
            // stored attack 150 with an unlocked +20 talent shows 130. Every ShowAttr key is
            // present in tt because GetTalentValues seeds them.
            Dictionary<int,float> tt = GetTalentValues();
            int i = 0, j = 0;
            while (i < ShowAttr.Count)
            {
                int PropertyDef = ShowAttr[i].Key;
                dfLabel name = (dfLabel)gameObject.transform.Find(CommonUtil.Strcat("BasicPanel/AttrPanel/attr{0}/name", j + 1)).GetComponent<dfLabel>();
                name.SetText(StrDict.GetPropertyName((int) TableName.Item5, PropertyDef));
                dfLabel baseText = (dfLabel)gameObject.transform.Find(CommonUtil.Strcat("BasicPanel/AttrPanel/attr{0}/base", j + 1)).GetComponent<dfLabel>();
                float value = IP.itemData[PropertyDef].ToFloat() - tt[PropertyDef];
                if (ShowAttr[i].Value)
                {                    
                    baseText.Text = CommonUtil.Strcat("{0}%", value);
                }
                else
                {
                    baseText.Text = value.ToString();
                }
                ++i; ++j;
            }
        }
    }
    /// <summary>
    /// Fills the upgrade panel's first two rows with the current value, less talent bonuses, and
    /// the per-level increase. It needs IP and at least two ShowAttr entries, and refreshes the
    /// cost labels first.
    /// </summary>
    void SetUpgradeAttr()
    {
        SetUpgradeCost();
        string MaxItem = "--";
        Dictionary<int, float> tt = GetTalentValues();
        //设置属性文本
        for (int i = 0, j = 0; i < _UpgradePropertyCount; ++i)
        {
            int PropertyDef = ShowAttr[i].Key;
            dfLabel name = (dfLabel)gameObject.transform.Find(CommonUtil.Strcat("EquipUpgradePanel/AttrPanel/attr{0}/name", j + 1)).GetComponent<dfLabel>();
            name.SetText(StrDict.GetPropertyName((int) TableName.Item5, PropertyDef));
            dfLabel baseText = (dfLabel)gameObject.transform.Find(CommonUtil.Strcat("EquipUpgradePanel/AttrPanel/attr{0}/CurValue", j + 1)).GetComponent<dfLabel>();
            float value = IP.itemData[PropertyDef].ToFloat() - tt[PropertyDef];
            if (ShowAttr[i].Value)
            {                
                baseText.Text = CommonUtil.Strcat("{0}%", value);
            }
            else
            {
                baseText.Text = value.ToString();
            }

            //设置增加的属性值
            dfLabel LevelAttr = (dfLabel)gameObject.transform.Find(CommonUtil.Strcat("EquipUpgradePanel/AttrPanel/attr{0}/AddValue", j + 1)).GetComponent<dfLabel>();
            // The displayed property id is mapped to its delta-table id through
            // FinalDeltaPropertyDict before the per-level increase is looked up for this item
            // type.
            float DeltaValue = (float)(DataInterface.JItemDeltaValue.GetDeltaValue(IC.typeID, (int)TalismanFinalDeltaProperty.FinalDeltaPropertyDict[PropertyDef]));
            string sDaltaValue = DeltaValue.ToString();
            if (ShowAttr[i].Value)
            {                
                sDaltaValue = CommonUtil.Strcat("{0}%", DeltaValue);
            }
            if (i < _UpgradePropertyCount)
            {
                // At top level the increase is replaced by "--".
                if (IP.Level < IP.TopLevel)
                {                    
                    LevelAttr.SetText(CommonUtil.Strcat("+{0}", sDaltaValue));
                }
                else
                {
                    LevelAttr.SetText(MaxItem);
                }
            }
            ++j;
        }
    }
    /// <summary>
    /// Shows "needed/owned" for both currencies in red when owned is below needed, and "--" at top
    /// level. It must run before OnClickUpgrade so the cached costs match the current level.
    /// </summary>
    void SetUpgradeCost()
    {
        string MaxItem = "--";
        if (IP.Level < IP.TopLevel)
        {
            int CostCopperNeed = DataInterface.JJewelleryUpgradeCost.GetItem(IP.Config.rarity, IP.Level);
            int CostSilverNeed = DataInterface.JJewelleryUpgradeCost.GetSilver(IP.Config.rarity, IP.Level);
            CostCopper = CostCopperNeed;
            CostSilver = CostSilverNeed;
            int CurCostCopper = GameData.GetItemCountByType(1090016);
            int currSilver = GameData.roleProperty.SilverCoin;
            CurCopper.Text = string.Format("{0}/{1}", CostCopperNeed, CurCostCopper);
            CurSilver.Text = string.Format("{0}/{1}", CostSilverNeed, currSilver);
            CurCopper.Color = CurCostCopper < CostCopperNeed ? new Color32(255, 58, 58, 255) : new Color32(255, 252, 202, 255);
            CurSilver.Color = currSilver < CostSilverNeed ? new Color32(255, 58, 58, 255) : new Color32(255, 252, 202, 255);
        }
        else
        {
            CurCopper.SetText(MaxItem);
            CurSilver.SetText(MaxItem);
        }
    }
    /// <summary>
    /// Builds property id to bonus for talents already unlocked at IP.Level. Every shown property
    /// starts at 0 so callers can index it without a key check. Only the first _SkillCount talents
    /// are read. A later talent on the same property replaces the earlier value rather than adding
    /// to it.
    /// </summary>
    Dictionary<int, float> GetTalentValues()
    {
        Dictionary<int, float> EffectDic = new Dictionary<int, float>();
        for(int i = 0; i < ShowAttr.Count; ++i)
        {
            EffectDic[ShowAttr[i].Key] = 0.0f;
        }
		for (int i = 0; i < IC.talent_list.Count; ++i)
		{
            if (i >= _SkillCount)
            {
                Debug.Log("Error More than three skills !!!");
                break;
            }
            if (IP.Level < IC.talent_list[i].level)
                continue;
			int effectId = IC.talent_list [i].effectId;
			TalismanTalentData effectData = TalismanTalentDetailConfig.talismanDic[effectId];
            ItemPropertyDef PropertyDef = ParseItemPropertyDef(effectData.effectProperty);
			EffectDic [(int)PropertyDef] = effectData.effectValue;
		}
        return EffectDic;
    }
    /// <summary>
    /// Converts a server name such as "max_hp" to "maxHp" and parses it as an ItemPropertyDef.
    /// Enum.Parse is case-sensitive here and throws ArgumentException when no member matches.
    /// </summary>
    public static ItemPropertyDef ParseItemPropertyDef(string serverStr)
    {
        string enumStr = regex.Replace(serverStr, (Match match) =>
        {
            return match.Value.Substring(1).ToUpper();
        });
        return (ItemPropertyDef)System.Enum.Parse(typeof(ItemPropertyDef), enumStr);
    }
    /// <summary>
    /// Shows one skill_N panel for each talent in IC.talent_list, so the prefab must hold a panel
    /// for each one. Each panel lays out name, description and unlock level in a row and is
    /// coloured by whether the talent is unlocked.
    /// </summary>
    void ShowTelentSkill()
    {
        for (int i = 0; i < IC.talent_list.Count; ++i)
        {
            dfPanel detailPanel = gameObject.transform.Find(CommonUtil.Strcat("EquipDetailPanel/skill_list/skill_{0}", i + 1)).GetComponent<dfPanel>();
            detailPanel.SetVisible(true);
            dfLabel name = detailPanel.Find("name") as dfLabel;
            dfLabel attr = detailPanel.Find("attr") as dfLabel;
            dfLabel openLevel = detailPanel.Find("openLevel") as dfLabel;
            dfSprite dianliang = detailPanel.Find("Sprite") as dfSprite;
            int OpenLevel = IC.talent_list[i].level;
            int effectId = IC.talent_list [i].effectId;
            name.SetText(CommonUtil.GetObjectName(100, effectId));
			TalismanTalentData effectData = TalismanTalentDetailConfig.talismanDic [effectId];
            attr.SetText(effectData.talentDesName);
            string openLevelDesc = CommonUtil.Strcat(StrDict.GetStr("open_less_level"), OpenLevel);
            openLevel.SetText(string.Format("({0})", openLevelDesc));
            var nameSize = name.GetSize();
            var namePos = name.GetRelativePosition();
            var desSize = attr.GetSize();
            // The description is placed 10 units right of the name, and the unlock label 10 units
            // right of the description, all on the name's baseline.
            attr.RelativePosition = new Vector3(namePos.x + nameSize.x + 10, namePos.y, namePos.z);

            var desPos = attr.RelativePosition;
            openLevel.RelativePosition = new Vector3(desPos.x + desSize.x + 10, namePos.y, namePos.z);
           
            // Unowned items count as level 1, so only talents that unlock at level 1 or lower
            // appear lit.
            int CurLevel = 1;
            if (IP != null)
                CurLevel = IP.Level;
            if (CurLevel >= OpenLevel)
            {
                dianliang.SetSpriteName("dianliang");                
                name.SetColor(_skillOffColor);
                attr.SetColor(_skillOffColor);
                openLevel.SetColor(_skillOffColor);
            }
            else
            {
                dianliang.SetSpriteName("dianhei");
                name.SetColor(_skillOnColor);
                attr.SetColor(_skillOnColor);
                openLevel.SetColor(_skillOnColor);
            }
        }
    }
    /// <summary>
    /// Shared MouseUp handler for the three tabs. It hides every panel, swaps the selected look
    /// from the old tab to the new one, then shows the panel named by the tab's Tag, which
    /// FindAllControl sets.
    /// </summary>
    void OnClickBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {        
        if (LastTab == control as dfSprite)
            return;

        EquipDetailPanel.IsVisible = false;
        EquipSourcePanel.IsVisible = false;
        EquipUpgradePanel.IsVisible = false;
        if (LastTab)
        {
            SwitchTab(LastTab,false);
        }
        LastTab = control as dfSprite;
        SwitchTab(LastTab,true);
        switch ((string)LastTab.Tag)
        {
            case "detail": EquipDetailPanel.IsVisible = true; break;
            case "upgrade": EquipUpgradePanel.IsVisible = true; break;
            case "source": EquipSourcePanel.IsVisible = true; break;
        }
    }
    void SwitchTab(dfSprite TabBtn,bool choose)
    {
        // Both selected and deselected tabs get ZOrder 100. Selection swaps the tab sprite and
        // shows Label2 in place of Label1.
        TabBtn.ZOrder = 100;
        dfSprite target = TabBtn.Find("tab") as dfSprite;
        if (choose)
        {
            target.SpriteName = "tag";
        }
        else
        {
            target.SpriteName = "tag_2";
        }
        target.Find("Label1").IsVisible = !choose;
        target.Find("Label2").IsVisible = choose;
    }
    /// <summary>
    /// Checks run in order: top level, then item count, then silver, where a shortfall opens the
    /// silver purchase window instead of a hint. Only when all pass is the request sent; its answer
    /// arrives in OnUpgradeResult.
    /// </summary>
    void OnClickUpgrade(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (IP.Level >= IP.TopLevel)
        {
            CommonUtil.DisplayHint("max_level_reached");
            return;
        }

        if (CostCopper > GameData.GetItemCountByType(1090016))
        {
            CommonUtil.DisplayHint("notenoughhammer");
            return;
        }
        if (CostSilver > GameData.roleProperty.SilverCoin)
        {
            BuySilverUIHandle.Create();
            return;
        }
        Dictionary<string, object> data = new Dictionary<string, object>()
        {
            { "order",IP.EquipOrder},
            { "id",IP.ID},
        };
        Network.SendCommonMsg(eMsgEventID.USE_ITEM_LEVELUP, data);
    }
    void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The callback runs before the window is destroyed, so the caller is notified while this
        // object still exists.
        if (callback != null)
        {
            callback();
        }
        Destroy(gameObject);
    }
    void OnClickReplaceBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        AllEquipList.Create(gameObject, IP.EquipOrder, (ItemSubType)IP.Config.equipIndex);

    }
    /// <summary>
    /// Resolves controls by their paths in the prefab and tags the tabs with the strings OnClickBtn
    /// switches on. It also attaches the source-panel handler, which needs IC to be set already.
    /// </summary>
    void FindAllControl()
    {
        CloseBtn = (dfButton)gameObject.transform.Find("CloseBtn").GetComponent<dfButton>();
        ReplaceBtn = (dfButton)gameObject.transform.Find("BasicPanel/BasicInfo/ReplaceBtn").GetComponent<dfButton>();
        UpgradeTab = (dfSprite)gameObject.transform.Find("TabList/UpgradeBtn").GetComponent<dfSprite>();
        DetailTab = (dfSprite)gameObject.transform.Find("TabList/DetailBtn").GetComponent<dfSprite>();
        SourceTab = (dfSprite)gameObject.transform.Find("TabList/SourceBtn").GetComponent<dfSprite>();
        UpgradeBtn = (dfButton)gameObject.transform.Find("EquipUpgradePanel/UpgradeBtn").GetComponent<dfButton>();
        DetailTab.Tag = "detail";
        UpgradeTab.Tag = "upgrade";
        SourceTab.Tag = "source";
        CurCopper = (dfLabel)gameObject.transform.Find("EquipUpgradePanel/consume/CurCopper").GetComponent<dfLabel>();
        CurSilver = (dfLabel)gameObject.transform.Find("EquipUpgradePanel/consume/CurSilver").GetComponent<dfLabel>();
        EquipBasicPanel = (dfPanel)gameObject.transform.Find("BasicPanel").GetComponent<dfPanel>();
        EquipDetailPanel = (dfPanel)gameObject.transform.Find("EquipDetailPanel").GetComponent<dfPanel>();
        EquipSourcePanel = (dfPanel)gameObject.transform.Find("EquipSourcePanel").GetComponent<dfPanel>();
        EquipUpgradePanel = (dfPanel)gameObject.transform.Find("EquipUpgradePanel").GetComponent<dfPanel>();
        EquipSourceUIHandler_new sourceHandle = EquipSourcePanel.gameObject.AddComponent<EquipSourceUIHandler_new>();
        sourceHandle.EquipTypeID = IC.typeID;
    }


    /// <summary>
    /// A response_type of 0 for an equip change closes this window.
    /// </summary>
    void OnChangeResult(Dictionary<string, object> msg)
    {
        int response_type = msg["response_type"].ToInt();
        if (response_type == 0)
            Destroy(gameObject);
    }
    /// <summary>
    /// On success it redraws both attribute panels and the talent list from the updated IP, then
    /// spawns the boost effect at the origin.
    /// </summary>
    void OnUpgradeResult(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        int result = msg["response_type"].ToInt();
        if (result == 0)
        {
            SetAttrInfo();
            SetUpgradeAttr();
            ShowTelentSkill();
            GameObject tmp = ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_Boost_4-2") as GameObject;

            GameObject UIGameObj = Instantiate(tmp) as GameObject;
            UIGameObj.SetLocalPosition(new Vector3(0f, 0f, 0f));
            return;
        }
    }
    IEnumerator PlayJewelleryUpgradeEffect()
    {
        yield return new WaitForSeconds(1.5f);
    }
    /// <summary>
    /// Every subscription here is removed in OnDestroy, so no handler stays attached after the
    /// window is gone.
    /// </summary>
    void RegisterAllEvent()
    {
        CloseBtn.Click += OnClickCloseBtn;
        ReplaceBtn.Click += OnClickReplaceBtn;
        UpgradeTab.MouseUp += OnClickBtn;
        DetailTab.MouseUp += OnClickBtn;
        SourceTab.MouseUp += OnClickBtn;
        UpgradeBtn.Click += OnClickUpgrade;
        MsgHandler.RegistRequestFun(eMsgRequestType.EQUIP_CHANGE, OnChangeResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.USE_ITEM_LEVELUP, OnUpgradeResult);
    }

    void OnDestroy()
    {
        CloseBtn.Click -= OnClickCloseBtn;
        ReplaceBtn.Click -= OnClickReplaceBtn;
        UpgradeTab.MouseUp -= OnClickBtn;
        DetailTab.MouseUp -= OnClickBtn;
        SourceTab.MouseUp -= OnClickBtn;
        UpgradeBtn.Click -= OnClickUpgrade;
        MsgHandler.UnRegistRequestFun(eMsgRequestType.EQUIP_CHANGE, OnChangeResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.USE_ITEM_LEVELUP, OnUpgradeResult);
    }
    /// <summary>
    /// Hides all three panels, then shows the one for enterType and records its tab in LastTab so
    /// SwitchTab marks it selected. Types 2 and 3 fill the upgrade panel here. Type 3 shows the
    /// replace button only for an equipped item.
    /// </summary>
    void InitCurPanel()
    {
        EquipDetailPanel.IsVisible = false;
        EquipUpgradePanel.IsVisible = false;
        EquipSourcePanel.IsVisible = false;
        switch (enterType)
        {
            case 1:
                UpgradeTab.IsVisible = false;
                SourceTab.IsVisible = true;
                LastTab = DetailTab; EquipDetailPanel.IsVisible = true;
                ReplaceBtn.IsVisible = false;
                break;
            case 4:
                UpgradeTab.IsVisible = false;
                SourceTab.IsVisible = false;
                DetailTab.SetRelativePositionX(-14f);
                LastTab = DetailTab; EquipDetailPanel.IsVisible = true;
                ReplaceBtn.IsVisible = false;
                break;
            case 2:
                SetUpgradeAttr();
                LastTab = UpgradeTab; EquipUpgradePanel.IsVisible = true;
                ReplaceBtn.IsVisible = false;
                break;
            case 3:
                SetUpgradeAttr();
                LastTab = UpgradeTab; EquipUpgradePanel.IsVisible = true;
                ReplaceBtn.IsVisible = IP.EquipOrder != 0;
                break;
        }
        SwitchTab(LastTab,true);
    }
    /// <summary>
    /// The order matters: controls must be found before events are hooked, and ShowAttr must be
    /// built before any attribute or upgrade panel reads it. InitCurPanel runs last because it may
    /// call SetUpgradeAttr, which needs both.
    /// </summary>
    void Start()
    {
        gameObject.transform.GetComponent<dfPanel>().ZOrder = 100;
        FindAllControl();        
        RegisterAllEvent();
        InitShowAttr();
        InitEquipInfo();
        SetAttrInfo();
        ShowTelentSkill();
        InitCurPanel();
    }
}
