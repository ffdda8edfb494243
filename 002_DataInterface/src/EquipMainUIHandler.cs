/*
 * Drives a single shared equipment panel with detail, upgrade, refine and source tabs. A Create
 * overload stores the item, its config, the open mode and the callback in static fields. It then
 * calls InitInstance, which instantiates or reactivates the one panel and adds this component.
 * Awake reads those statics to attach the sub-panel handlers. Start picks the visible tabs and the
 * starting panel, fills the name, quality and attribute rows, and subscribes to clicks and server
 * replies. Server results refresh the attribute rows or close the panel. OnDestroy undoes the
 * subscriptions and removes the sub handlers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

public partial class EquipMainUIHandler : MonoBehaviour
{
    /// <summary>
    /// Open mode. Awake uses it to choose which sub handlers to add, InitCurBtn to choose which
    /// tabs and whether the replace button show, and InitCurPanel to choose which panel starts
    /// selected.
    /// </summary>
    public enum eOpenType
    {
        detail = 1, // 详情
        upgrade = 2, // 强化
        refine = 3, // 精炼
        other = 4, // 获取途径
        lookonly = 5,   //仅仅展示，用于换装备，偷看别人的装备, 和Detail的区别是没有强化和精炼keytab
		lineup = 6,
    }

    /// <summary>
    /// Maps each equipment sub type to the property ids shown in rows attr1, attr2 and attr3, in
    /// that order. RefreshEquipAttr indexes this by IC.subType, so a sub type missing here throws
    /// KeyNotFoundException.
    /// </summary>
    static Dictionary<ItemSubType, List<int> > EquipAttrMap = new Dictionary<ItemSubType, List<int>>
    { 
		{ ItemSubType.WEAPON, new List<int>{191, 195, 187}},
		{ ItemSubType.HELMET, new List<int>{195, 194, 188}},
		{ ItemSubType.ARMOUR, new List<int>{195, 193, 188}},
        { ItemSubType.BOOT,	new List<int>{195, 197, 187}},
        { ItemSubType.SHIELD, new List<int>{195, 196, 188}},        
    };

	/// <summary>
	/// Maps each sub type to the refine bonus property ids for the first two rows only.
	/// RefreshEquipAttr subtracts each one from the matching row's total so that the base and the
	/// (+bonus) are shown apart.
	/// </summary>
	static Dictionary<ItemSubType, List<int> > EquipAttrPlusMap = new Dictionary<ItemSubType, List<int>>
	{ 
		{ ItemSubType.WEAPON, new List<int>{181, 182}},
		{ ItemSubType.HELMET, new List<int>{182, 184}},
		{ ItemSubType.ARMOUR, new List<int>{182, 183}},
		{ ItemSubType.BOOT,	new List<int>{182, 185}},
		{ ItemSubType.SHIELD, new List<int>{182, 186}},        
	};	


    /// <summary>
    /// These are static so that a Create overload can set them before the component exists. Awake
    /// and Start then read them, and they describe the one panel held in instance.
    /// </summary>
    static ItemProperty IP;
    static ItemConfig IC;

    /// <summary>
    /// Only the type id overload of Create sets this. In the other mode, Awake passes it to the
    /// source handler.
    /// </summary>
    static int TypeID;
    static eOpenType OpenType;
    static Callback cb;

    static bool IsSelf;

	static Dictionary<int, ItemProperty> EquipList;

    /// <summary>
    /// The single live panel. After Destroy, Unity's overloaded comparison treats it as null, so
    /// InitInstance then builds a new one.
    /// </summary>
    public static GameObject instance = null;

    bool IsSuit;

    int SuitID;

    /// <summary>
    /// The tab that is currently selected. OnClickBtn ignores clicks on it and deselects it when
    /// another tab is picked.
    /// </summary>
    dfSprite LastTab;

    /// <summary>
    /// Passed on to AllEquipList when the replace button is clicked.
    /// </summary>
    int equipCortegeTypeID;
    //--UI--
    //按钮
    static dfButton CloseBtn;
    static dfButton ReplaceBtn;
    //顶部tab
    static dfSprite RefineTab;
    static dfSprite UpgradeTab;
    static dfSprite DetailTab;
    static dfSprite SourceTab;

    //内容
    static dfPanel EquipDetailPanel;
    /// <summary>
    /// Content panels, one per tab. OnClickBtn hides all four and then shows only the panel for the
    /// chosen tab. The basic panel is never hidden by these calls.
    /// </summary>
    static dfPanel EquipUpgradePanel;
    static dfPanel EquipRefinePanel;
    static dfPanel EquipBasicPanel;
    static dfPanel EquipSourcePanel;

    /// <summary>
    /// Opens the panel for an owned item. The statics are updated first. If the panel is already
    /// active, it is returned without being rebuilt and Start does not run again. Otherwise the
    /// panel is built under root and the fight power pop block is turned on; popBlockOff in
    /// OnDestroy balances it.
    /// </summary>
    public static GameObject Create(GameObject root, ItemProperty _ip, eOpenType _type, Dictionary<int, ItemProperty> _EquipList, Callback _cb = null, bool _IsSelf = true, int equipCortegeType = 0)
    {
        IP = _ip;
        IC = IP.Config;
        OpenType = _type;
        cb = _cb;
        IsSelf = _IsSelf;
		EquipList = _EquipList;

        if (instance && instance.activeSelf)
        {
            return instance;
        }

        InitInstance();
        instance.transform.parent = root.transform;
        EquipMainUIHandler script = instance.GetComponent<EquipMainUIHandler>();
        script.equipCortegeTypeID = equipCortegeType;

        FightPower.popBlockOn();

        return instance;
    }

    public static GameObject Create(GameObject root, int typeID, eOpenType _type, Callback _cb = null, int equipCortegeType = 0)
    {
        // An active panel opened for an owned item had turned the pop block on. It is turned off
        // here because IP is about to be cleared, which makes OnDestroy skip its own popBlockOff.
        if (instance && instance.activeSelf && IP != null)
        {
            FightPower.popBlockOff();
        }
        // With no owned item, later code takes its config-only paths, such as level 1 and
        // attribute values read from IC. IsSelf and EquipList keep whatever the last call stored.
        IP = null;

        TypeID = typeID;
        IC = ItemProperty.GetItemConfig(typeID);
        OpenType = _type;
        cb = _cb;

        InitInstance();

        // Without a parent, the panel is attached to the first active GUI manager.
        if (root == null)
        {
            dfGUIManager manager = dfGUIManager.ActiveManagers.FirstOrDefault();
            manager.AddControl(instance.GetComponent<dfControl>());
        }
        else
        {
            instance.transform.parent = root.transform;
        }

        EquipMainUIHandler script = instance.GetComponent<EquipMainUIHandler>();
        script.equipCortegeTypeID = equipCortegeType;

        return instance;
    }

    public static void InitInstance()
    {
        // FindAllControl runs only for a freshly instantiated panel. A reactivated panel keeps the
        // references that were already found.
        if (instance == null)
        {
            instance = GameObject.Instantiate(ResourceManager.Instance.LoadResource("UIPanel/EquipUI/EquipMainPanel")) as GameObject;
            FindAllControl();
        }
        else
        {
            instance.SetActive(true);
        }

        // When the component is added here, Awake runs inside AddComponent. By then FindAllControl
        // has filled the controls Awake uses, and the caller has stored the statics it reads.
        if (instance.GetComponent<EquipMainUIHandler>() == null)
        {
            instance.AddComponent<EquipMainUIHandler>();
        }

        return;
    }

    public static void DestroyInstance()
    {
        if (instance)
        {
            GameObject.Destroy(instance);
            instance = null;
        }
    }

    static void FindAllControl()
    {
        CloseBtn = instance.transform.Find("BasicPanel/CloseBtn").GetComponent<dfButton>();
        ReplaceBtn = instance.transform.Find("BasicPanel/BasicInfo/ReplaceBtn").GetComponent<dfButton>();

        UpgradeTab = instance.transform.Find("TabList/UpgradeBtn").GetComponent<dfSprite>();
        DetailTab = instance.transform.Find("TabList/DetailBtn").GetComponent<dfSprite>();
        RefineTab = instance.transform.Find("TabList/RefineBtn").GetComponent<dfSprite>();
        SourceTab = instance.transform.Find("TabList/SourceBtn").GetComponent<dfSprite>();
        // OnClickBtn tells the four tabs apart by these tags, since all four share one handler.
        DetailTab.Tag = "detail";
        RefineTab.Tag = "refine";
        UpgradeTab.Tag = "upgrade";
        SourceTab.Tag = "source";

        EquipBasicPanel = instance.transform.Find("BasicPanel").GetComponent<dfPanel>();
        EquipDetailPanel = instance.transform.Find("EquipDetailPanel").GetComponent<dfPanel>();
        EquipSourcePanel = instance.transform.Find("EquipSourcePanel").GetComponent<dfPanel>();
        EquipUpgradePanel = instance.transform.Find("EquipUpgradePanel").GetComponent<dfPanel>();
        EquipRefinePanel = instance.transform.Find("EquipRefinePanel").GetComponent<dfPanel>();
    }

    void OnClickCloseBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The callback runs before the panel is destroyed; OnDestroy then does the cleanup.
        if (cb != null)
        {
            cb();
        }

        GameObject.Destroy(instance);

        Tutorial.GetInstance().ProcessTutorial(TutorialID.PanleOpenByStage, null, null, null);
    }

    void OnClickReplaceBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Opens the equipment list for this item's slot. It passes the item's equip order and uses
        // the config's equipIndex as the sub type.
        AllEquipList.Create(gameObject, IP.EquipOrder, (ItemSubType)IP.Config.equipIndex, equipCortegeTypeID);
    }

    void OnClickBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Clicking the tab that is already selected does nothing.
        if (LastTab == control as dfSprite)
        {
            return;
        }

        // Refining is offered only for items at level 50 or above. Below that, a hint is shown and
        // the selected tab stays unchanged.
        if (((string)control.Tag == "refine") && (IP.Level < 50))
        {
            CommonUtil.DisplayHint("IntensifyTip");
            return;
        }

        // Hides every tab panel and deselects the old tab. It then selects the clicked tab and
        // shows its panel, chosen by the tag set in FindAllControl.
        EquipDetailPanel.IsVisible = false;
        EquipSourcePanel.IsVisible = false;
        EquipUpgradePanel.IsVisible = false;
        EquipRefinePanel.IsVisible = false;

        if(LastTab)
        {
            SwitchTab(LastTab, false);
        }

        LastTab = control as dfSprite;
        SwitchTab(LastTab, true);

        switch ((string)LastTab.Tag)
        {
            case "detail":
                EquipDetailPanel.IsVisible = true;
                break;
            case "upgrade":
                EquipUpgradePanel.IsVisible = true;
                break;
            case "refine":
                EquipRefinePanel.IsVisible = true;
                Tutorial.GetInstance().ProcessExtra(TutorialID.PanelGuid, (int)Tutorial.ePanelGuidStage.EquipRefine);
                break;
            case "source":
                EquipSourcePanel.IsVisible = true;
                break;
        }
    }   

    void OnUpgradeResult(Dictionary<string, object> msg)
	{

		// Only a successful upgrade refreshes the rows. The tutorial step below runs on every
		// reply.
		if (msg["response_type"].ToInt() == (int)eMsgResponseType.success) {
			RefreshEquipAttr ();
		}

	    // The upgrade button and the close button are handed to the tutorial as its control list,
	    // with the item id as extra data.
	    dfControl[] CList = new dfControl[2];
	    CList[0] = EquipUpgradePanel.GetComponent<EquipUpgradeUIHandler>().UpgradeBtn;
	    CList[1] = CloseBtn;

	    long[] Extra = new long[1];
	    Extra[0] = IP.ID;
	    Tutorial.GetInstance().ProcessTutorial(TutorialID.UpgradeEquip, null, Extra, CList);
    }

    void OnSaveRefineResult(Dictionary<string, object> msg)
    {
        if (msg["response_type"].ToInt() == (int)eMsgResponseType.success)
        {
            RefreshEquipAttr();
        }
    }

    void OnChangeResult(Dictionary<string, object> msg)
    {
        if (msg["response_type"].ToInt() == (int)eMsgResponseType.success)
        {
            // A successful equipment change closes the panel; OnDestroy then handles the cleanup.
            GameObject.Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        // Removes every subscription made in RegisterAllEvent, both the control events and the
        // message handlers.
        CloseBtn.Click -= OnClickCloseBtn;
        ReplaceBtn.Click -= OnClickReplaceBtn;
        RefineTab.MouseUp -= OnClickBtn;
        UpgradeTab.MouseUp -= OnClickBtn;
        DetailTab.MouseUp -= OnClickBtn;
        SourceTab.MouseUp -= OnClickBtn;

        MsgHandler.UnRegistRequestFun(eMsgRequestType.ReqEquipUpgrade, OnUpgradeResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ReqEquipSaveRefine, OnSaveRefineResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.ReqChangeEquip, OnChangeResult);

        EquipDetailPanel.IsVisible = false;
        EquipSourcePanel.IsVisible = false;
        EquipRefinePanel.IsVisible = false;
        EquipUpgradePanel.IsVisible = false;

        // Removes the sub handlers that Awake may have added. Each one is checked first, because
        // the open mode decides which of them exist.
        EquipDetailUIHandler detailHandler = EquipDetailPanel.gameObject.GetComponent<EquipDetailUIHandler>();
        if (detailHandler)
        {
            GameObject.Destroy(detailHandler);
        }
        EquipSourceUIHandler_new sourceHandler = EquipSourcePanel.gameObject.GetComponent<EquipSourceUIHandler_new>();        
        if (sourceHandler)
        {
            GameObject.Destroy(sourceHandler);
        }
        EquipRefineUIHandler refineHandler = EquipRefinePanel.gameObject.GetComponent<EquipRefineUIHandler>();
        if (refineHandler)
        {
            GameObject.Destroy(refineHandler);
        }
        EquipUpgradeUIHandler upgradeHandler = EquipUpgradePanel.gameObject.GetComponent<EquipUpgradeUIHandler>();
        if (upgradeHandler)
        {
            GameObject.Destroy(upgradeHandler);
        }

        // Balances the popBlockOn from the owned-item Create. With no item, the block was never
        // turned on by that call.
        if (IP != null)
        {
            FightPower.popBlockOff();
        }
    }

    void RegisterAllEvent()
    {
        CloseBtn.Click += OnClickCloseBtn;
        ReplaceBtn.Click += OnClickReplaceBtn;
        RefineTab.MouseUp += OnClickBtn;
        UpgradeTab.MouseUp += OnClickBtn;
        DetailTab.MouseUp += OnClickBtn;
        SourceTab.MouseUp += OnClickBtn;

        MsgHandler.RegistRequestFun(eMsgRequestType.ReqEquipUpgrade, OnUpgradeResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.ReqEquipSaveRefine, OnSaveRefineResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.ReqChangeEquip, OnChangeResult);
    }

    void InitEquipInfo()
    {
        dfLabel TypeName = gameObject.transform.Find("BasicPanel/BasicInfo/name").GetComponent<dfLabel>();
        dfLabel Rarity = gameObject.transform.Find("BasicPanel/BasicInfo/rarity").GetComponent<dfLabel>();
        dfLabel Content = gameObject.transform.Find("BasicPanel/EquipDesc/content").GetComponent<dfLabel>();
        dfSprite Icon = gameObject.transform.Find("BasicPanel/BasicInfo/EquipIcon").GetComponent<dfSprite>();

        TypeName.Text = StrDict.GetObjectName(ItemType.EQUIP, IC.typeID);
        TypeName.SetQualityColor(IC.quality);
        Rarity.Text = IC.rarity.ToString();
        Content.Text = StrDict.GetObjectDesc(ItemType.EQUIP, IC.typeID);

        CommonUtil.SetIcon(Icon, ItemType.EQUIP, IC.typeID, false);

        dfLabel OwnerDesc = gameObject.transform.Find("BasicPanel/BasicInfo/OwnerDesc").GetComponent<dfLabel>();
        // An EquipOrder of 0 hides the owner line, and 1 names the player role. Any other value
        // looks up the cortege at that order in GameData.EquipCortegeList. In lookonly mode the
        // owner text is not written.
        if ((IP == null) || (IP.EquipOrder == 0))
        {
            // 隐藏
            OwnerDesc.IsVisible = false;
        }
        else if (IP.EquipOrder == 1)
        {
            if (OpenType != eOpenType.lookonly)
            {
                OwnerDesc.Text = CommonUtil.Strcat("({0}{1})", StrDict.GetStr("zhuangbeiyu"), GameData.roleProperty.Name);
            }
        }
        else
        {
            if (OpenType != eOpenType.lookonly)
            {
                int EquipTypeID = GameData.EquipCortegeList[IP.EquipOrder].typeID;
                OwnerDesc.Text = CommonUtil.Strcat("({0}{1})", StrDict.GetStr("zhuangbeiyu"), StrDict.GetObjectName(ItemType.EQUIPCORTEGE, EquipTypeID));
            }
        }
        dfSprite Quality = gameObject.transform.Find("BasicPanel/BasicInfo/QualityIcon").GetComponent<dfSprite>();
        // Quality values outside the four listed cases leave the sprite as it was.
        switch(IC.quality)
        {
            case (int)eEquipQuality.JIA:
                Quality.SpriteName = "jia";
                break;
            case (int)eEquipQuality.YI:
                Quality.SpriteName = "yi";
                break;
            case (int)eEquipQuality.BING:
                Quality.SpriteName = "bing";
                break;
            case (int)eEquipQuality.DING:
                Quality.SpriteName = "ding";
                break;
        }
    }

    void RefreshEquipAttr()
    {
        //LevelLabel
        dfLabel Level = gameObject.transform.Find("BasicPanel/BasicInfo/level").GetComponent<dfLabel>();
        // Config-only views show level 1.
        if (IP != null)
        {
            Level.Text = IP.Level.ToString();
        }
        else
        {
            Level.Text = "1";
        }

        // Row i uses Attr[i] and the label attr{i+1}. The maps hold three ids and two refine ids,
        // which matches the i < 2 check below.
        List<int> Attr = EquipAttrMap[(ItemSubType)IC.subType];
        List<int> AttrPlus = EquipAttrPlusMap[(ItemSubType)IC.subType];
        for (int i = 0; i < Attr.Count; ++i)
        {
            // 获取属性描述
            dfLabel Name = gameObject.transform.Find(CommonUtil.Strcat("BasicPanel/AttrPanel/attr{0}/name",(i+1))).GetComponent<dfLabel>();
            Name.Text = StrDict.GetPropertyName((int)PropertyClassify.Equip, Attr[i]);

            // 获取装备属性值
            dfLabel BaseValue = gameObject.transform.Find(CommonUtil.Strcat("BasicPanel/AttrPanel/attr{0}/base", (i+1))).GetComponent<dfLabel>();
            int Value = 0;

            if (IP != null)
            {
                // An owned item's itemData is keyed by the same property ids that the maps use.
                Value = (int)IP.itemData[Attr[i]].ToFloat();
                
            }
            else
            {
                // Without an item, each id is read from the matching base field of the config. An
                // id not listed here leaves Value at 0.
                switch (Attr[i])
                {
                    case 191:
                        Value = (int)IC.base_physical_attack_plus;
                        break;
                    case 193:
                        Value = (int)IC.base_physical_defence_plus;
                        break;
                    case 194:
                        Value = (int)IC.base_magic_defence_plus;
                        break;
                    case 195:
                        Value = (int)IC.base_max_hp_plus;
                        break;
                    case 196:
                        Value = (int)IC.base_duck_plus;
                        break;
                    case 197:
                        Value = (int)IC.base_veracity_plus;
                        break;
                    case 187:
                        Value = (int)IC.base_final_damage_plus_rate;
                        break;
                    case 188:
                        Value = (int)IC.base_final_damage_subtrac_rate;
                        break;
                }
            }
            // A zero or negative value hides the row's name and base labels.
            Name.IsVisible = (Value > 0);
            BaseValue.IsVisible = (Value > 0);

            // 获取洗炼属性值
            if (i < 2)
            {
                dfLabel PlusLabel = gameObject.transform.Find (CommonUtil.Strcat ("BasicPanel/AttrPanel/attr{0}/plus", (i+1))).GetComponent<dfLabel>();
                int PlusValueData;
                if (IP != null)
                {
					// The refine bonus is read from itemData using the plus map id. Config-only
					// views have no bonus.
					PlusValueData = (int)float.Parse(IP.itemData[AttrPlus [i]].ToString ());
                }
                else
                {
                    PlusValueData = 0;
                }
                // For example, a row total of 120 with 20 from refining shows a base of 100 and
                // (+20). With no item, the bonus is 0 and its label is hidden.
                BaseValue.Text = (Value - PlusValueData).ToString();
                PlusLabel.Text = CommonUtil.Strcat("(+{0})", PlusValueData);
                PlusLabel.IsVisible = (PlusValueData > 0);
            }
            else
            { 
                // The third row has no refine part, so its total is shown unchanged.
                BaseValue.Text = Value.ToString();
            }
        }

    }

    void Awake()
    {
        // The other mode needs only the source handler, which gets the type id from the type id
        // Create. All remaining modes except lookonly get refine and upgrade handlers. Those
        // handlers read IP.ID, so IP must be set for them.
        if (OpenType == eOpenType.other)
        {
            EquipSourceUIHandler_new handler = EquipSourcePanel.gameObject.AddComponent<EquipSourceUIHandler_new>();
            handler.EquipTypeID = TypeID;
        }
        else if (OpenType != eOpenType.lookonly)
        {
            EquipRefineUIHandler rs = EquipRefinePanel.gameObject.AddComponent<EquipRefineUIHandler>();
            rs.ItemID = IP.ID;
            EquipUpgradeUIHandler us = EquipUpgradePanel.gameObject.AddComponent<EquipUpgradeUIHandler>();
            us.ItemID = IP.ID;
        }

        // IsSuit must be set before Start, where InitCurBtn also reads it.
        CreateSuitPanel();
    }

    /// <summary>
    /// Marks whether the item is in a suit, which InitCurPanel (in Start) reads to show the suit
    /// detail tab.
    /// </summary>
    void CreateSuitPanel()
    {
        IsSuit = CommonUtil.GetSuitList(IC.typeID) != null;
    }

    void InitCurPanel()
    {
        // Starts with all panels hidden, all tabs deselected and the wide layout. The switch below
        // changes only what each mode needs.
        EquipUpgradePanel.IsVisible = false;
        EquipRefinePanel.IsVisible = false;
        EquipDetailPanel.IsVisible = false;
        EquipSourcePanel.IsVisible = false;

        SwitchTab(DetailTab, false);
        SwitchTab(SourceTab, false);
        SwitchTab(UpgradeTab, false);
        SwitchTab(RefineTab, false);

        instance.FindCtl("TabList").IsVisible = true;
        EquipBasicPanel.Width = 1124;
        CloseBtn.SetRelativePositionX(1057);
        DetailTab.SetRelativePositionX(282);
        // LastTab is set to the tab whose panel starts visible, so OnClickBtn ignores a click on
        // that tab.
        switch (OpenType)
        {
            case eOpenType.lookonly:
                LastTab = DetailTab;
                EquipDetailPanel.IsVisible = IsSuit;
                // A lookonly view of a non-suit item has no tab to show. The tab list is hidden,
                // the panel is narrowed to the basic info and the close button is moved in. With a
                // suit, the detail tab is moved to x 6 instead.
                if (!IsSuit)
                {
                    instance.FindCtl("TabList").IsVisible = false;
                    EquipBasicPanel.Width = 408;
                    CloseBtn.SetRelativePositionX(343);
                }
                else
                {
                    DetailTab.SetRelativePositionX(6);
                }
                break;
            case eOpenType.detail:
                // Detail mode opens the suit tab when the item is in a suit, and the upgrade tab
                // otherwise.
                EquipDetailPanel.IsVisible = IsSuit;
                EquipUpgradePanel.IsVisible = !IsSuit;
                LastTab = IsSuit ? DetailTab : UpgradeTab;               
                break;
            case eOpenType.other:
                LastTab = SourceTab;
                DetailTab.SetRelativePositionX(144);
                EquipSourcePanel.IsVisible = true;                
                break;
            case eOpenType.upgrade:
            case eOpenType.lineup:
                LastTab = UpgradeTab;
                EquipUpgradePanel.IsVisible = true;
                break;
            case eOpenType.refine:
                LastTab = RefineTab;
                EquipRefinePanel.IsVisible = true;
                break;
        }
        SwitchTab(LastTab, true);
    }

	void SwitchTab(dfSprite tab, bool choose)
    {
		// Every switch, whether selecting or deselecting, sets the tab's ZOrder to 100.
		tab.ZOrder = 100;
        if (choose)
        {
            tab.SpriteName = "tag";
        }
        else
        {
            tab.SpriteName = "tag_2";
        }
        // Label1 is shown on unselected tabs and Label2 on the selected one.
        tab.Find("Label1").IsVisible = !choose;
        tab.Find("Label2").IsVisible = choose;
    }

    void InitCurBtn()
    {
        // The default case covers detail, upgrade, refine and lineup. The detail tab appears only
        // for suit items. The replace button appears only in lineup mode, for an item whose equip
        // order is not 0.
        switch (OpenType)
        {
            case eOpenType.lookonly:
                RefineTab.IsVisible = false;
                UpgradeTab.IsVisible = false;
                ReplaceBtn.IsVisible = false;
                DetailTab.IsVisible = IsSuit;
                SourceTab.IsVisible = false;
                break;
            case eOpenType.other:
                RefineTab.IsVisible = false;
                UpgradeTab.IsVisible = false;
                ReplaceBtn.IsVisible = false;
                DetailTab.IsVisible = IsSuit;
                SourceTab.IsVisible = true;
                break;
            default:
                RefineTab.IsVisible = true;
                UpgradeTab.IsVisible = true;
                SourceTab.IsVisible = false;
                DetailTab.IsVisible = IsSuit;
                ReplaceBtn.IsVisible = (OpenType == eOpenType.lineup) && (IP.EquipOrder != 0);
                break;
        }
    }

    void Start()
    {
        // The calls below run in a set order. InitCurBtn and InitCurPanel rely on IsSuit from
        // Awake, InitEquipInfo and RefreshEquipAttr fill the basic panel, and events are
        // subscribed last.
        dfPanel MainInstancePanel = gameObject.transform.GetComponent<dfPanel>();
		MainInstancePanel.ZOrder = 100;

        InitCurBtn();
        InitCurPanel();
        InitEquipInfo();
        RefreshEquipAttr();
        RegisterAllEvent();

        {
            //ProcessExtra添加的处理额外操作的方法
            Tutorial.CallbackFunc[] callbackFunc = new Tutorial.CallbackFunc[2];

            // 1.0
            callbackFunc[0] = (int _attr) =>
            {
                ManualClickRefineTab();
            };

            // 1.1
            callbackFunc[1] = (int _attr) =>
            {

            };
            // The first callback clicks the refine tab through ManualClickRefineTab, and the
            // second does nothing. RefineTab is passed as the filter control for the refine guide
            // stage.
            dfControl[] filterList = new dfControl[1];
            filterList[0] = RefineTab;
            Tutorial.GetInstance().ProcessExtra(TutorialID.PanelGuid, (int)Tutorial.ePanelGuidStage.EquipRefineGuide, callbackFunc, null, filterList);
        }


        // 针对 01 引导部分 精炼引导界面 显示第三方  控制页面显示状态
        if (Tutorial.GetInstance().GetExtraIndex(TutorialID.PanelGuid) && IP != null
            && (IP.Level >= 50 && GameData.roleCortege.Level >= 38)
            )
        {
            // This runs only while the guide's extra index is set, for an owned item at level 50
            // or above with a cortege level of at least 38.
            Tutorial.GetInstance().ProcessExtra(TutorialID.PanelGuid, (int)Tutorial.ePanelGuidStage.EquipDetailInfo);
        }
    }

    public void ManualClickRefineTab()
    {
        // Takes the same path as a tab click, including the level 50 refine check. The null mouse
        // event is not used by OnClickBtn.
        OnClickBtn(RefineTab, null);
    }
}
