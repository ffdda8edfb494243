/*
 * Drives a Unity screen where the player views and raises the loyalty of listed corteges, swaps
 * loyalty between two of them, and browses them by epoch. CreateMingjiang sends the list request.
 * ReceiveStartMessage builds the view, then ReceiveResult fills CortegeList, CortegeRefList and
 * cortegeIDList before Init wires the controls and calls Refresh. All three collections hold the
 * same cortegeObject instances, so a level change made through one is seen by the others. Later
 * server replies go to ReceiveResult or ExchangeResult, which update those shared objects and
 * redraw, while coroutines animate model drags and hint labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class MingjiangUIHandle : MonoBehaviour
{
	/// <summary>
	/// Callback handed to CreateMingjiang. Close runs it at most once and then clears it. Being
	/// static, it outlives the view.
	/// </summary>
	private static CallBackVoid FightBack;
	/// <summary>
	/// Indexed by a cortege config quality value to pick the quality frame sprite in the transit
	/// selection list; index 0 is an empty name.
	/// </summary>
	public static readonly List<string> CateToSprite = new List<string>(){"", "jia", "yi", "bing", "ding"};

	/// <summary>
	/// One listed cortege with its loyalty level and exp, plus config values copied in by
	/// ReceiveResult. CompareTo gives the CortegeList order: entries whose typeID is a key in
	/// equipTypeList come first, then lower epoch, then lower typeID. Example: an equipped epoch 5
	/// entry sorts before an unequipped epoch 0 entry.
	/// </summary>
	private class cortegeObject : IComparable
    {
        public int level;
        public int epoch;
        public int typeID;
        public int exp;
        public int category;
        public int rarity;

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            cortegeObject otherCortege = obj as cortegeObject;
            // equipTypeList is static so this nested class can read it. It must be filled before
            // CortegeList.Sort runs, which ReceiveResult does.
            bool myEquip = equipTypeList.ContainsKey(this.typeID);
            bool otherEquip = equipTypeList.ContainsKey(otherCortege.typeID);

            if (myEquip && !otherEquip)
            {
                return -1;
            }
            if (!myEquip && otherEquip)
            {
                return 1;
            }

            // Epoch is compared only when both or neither are equipped. typeID breaks epoch ties,
            // and since typeIDs come from dictionary keys, two distinct entries never compare
            // equal.
            if (otherCortege.epoch != epoch)
            {
                return epoch.CompareTo(otherCortege.epoch);
            }
            return typeID.CompareTo(otherCortege.typeID);
        }
    }

	/// <summary>
	/// Wraps a cortegeObject so CortegeRefList can have its own order without copying: equipped
	/// first, then lower rarity, then lower category. The wrapped object is the same instance held
	/// in CortegeList and cortegeIDList. Example: of two unequipped entries with rarity 3 and 2,
	/// the rarity 2 one sorts first.
	/// </summary>
	private class cortegeRef : IComparable
    {
        public cortegeObject refCortege;
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            cortegeRef otherCortege = obj as cortegeRef;
            cortegeObject otherCortegeObject = otherCortege.refCortege;
            bool myEquip = equipTypeList.ContainsKey(this.refCortege.typeID);
            bool otherEquip = equipTypeList.ContainsKey(otherCortegeObject.typeID);

            if (myEquip && !otherEquip)
            {
                return -1;
            }
            if (!myEquip && otherEquip)
            {
                return 1;
            }

            if (this.refCortege.rarity != otherCortegeObject.rarity)
            {
                return this.refCortege.rarity.CompareTo(otherCortegeObject.rarity);
            }

            return this.refCortege.category.CompareTo(otherCortegeObject.category);
        }
    }

	// 组件
	dfControl rootPanel;
    dfControl cortegePanel;
    dfControl cortegePagePanel;
    dfControl cortegeScrollPanel;
    Transform rootBackground;
    dfControl cortegeModel;
    dfLabel cortegeName;
    dfLabel cortegeLoyalty;
    dfSprite cortegeEpoch;
    dfSprite cortegeExp;
    dfLabel cortegeExpNumber;
    dfLabel visitCountLabel;
    dfControl shade;
    dfControl modelBack;

    dfControl attributePanel;
    dfControl attributeContentPanel;
    dfLabel attributeContentName;
    dfRichTextLabel attributeLevel;
    dfSprite[] attributeHeart = new dfSprite[100];

    dfControl presentPanel;
    dfControl presentScrollPanel;
    dfControl presentNoExist;

    dfControl leftButton;
    dfControl rightButton;
    dfControl closeButton;
    dfControl visitButton;
    dfControl presentButton;
    dfControl cortegeListButton;
    dfControl detailButton;
    dfControl presentClose;
    dfControl attributeFold;
    dfControl cortegeClose;

	dfControl transitPanel; // 变换界面
    dfButton transitLeftCortege; // 来源那将
    dfButton transitRightCortege; // 目标那将
    dfRichTextLabel transitAttrNameLeft; // 来源等级属性，五项
    dfRichTextLabel transitAttrNameRight; // 目标等级属性，五项
    dfRichTextLabel transitAttrLeft; // 来源属性改变
    dfRichTextLabel transitAttrRight; // 目标属性改变
    dfControl transitTransitBtn; // 变换按钮
    dfControl transitClose; // 关闭变换界面
    dfControl transitToggle; // 开启变换界面
    dfControl transitSelectPanel; // 选择武将界面
    dfControl transitSelectList; // 选择武将列表
    dfControl transitSelectClose; // 关闭选择武将界面
    dfSprite transitLeftIcon; // 显示左边头像
    dfSprite transitRightIcon; // 显示右边头像
    dfLabel transitLeftName; // 显示左边名字
	dfLabel transitRightName; // 显示右边名字
	dfControl mingjiangUI;

    /// <summary>
    /// Sum of loyalty levels across listed corteges. ReceiveResult adds each level at load time and
    /// adjusts the sum by the difference whenever a level changes.
    /// </summary>
    int totalLoyalty = 0;
    /// <summary>
    /// Set when exactly one cortege is listed. It hides the arrow buttons and makes StartDrag and
    /// EndDrag return early, because both wraparound neighbours would be that same entry.
    /// </summary>
    bool singleFlag = false;
    /// <summary>
    /// Remaining visits for today, as last reported by the server. Refresh shows it and turns the
    /// label red at zero.
    /// </summary>
    int visitCount = 0;

    /// <summary>
    /// Index into CortegeList of the shown cortege. Every writer sets selectedCortege to
    /// CortegeList[displayIndex] right after, and stepping past either end wraps around.
    /// </summary>
    int displayIndex;
    cortegeObject selectedCortege;
    int unlockAchievment;
    /// <summary>
    /// typeID of the cortege whose models are currently built. Refresh rebuilds the three models
    /// only when the selected typeID differs. It starts at 0.
    /// </summary>
    int modelCortege;
    /// <summary>
    /// Both arrays are indexed by cortege epoch; epochToName supplies the page button labels for
    /// epochs 0 to 6.
    /// </summary>
    readonly string[] epochToSprite = { "wuchaodai", "chunqiuzhanguo", "qinhan", "sanguo", "suitang", "songyuan", "mingqing", "shangzhen" };
    readonly string[] epochToName = { "wuchaodai", "chunqiuzhanguo1", "qinhan", "sanguo", "suitang", "songyuan", "mingqing" };
    /// <summary>
    /// roleModel shows the selected cortege. leftModel and rightModel show its wraparound
    /// neighbours at zero scale until a drag grows them.
    /// </summary>
    HeroModel roleModel, leftModel, rightModel;

    /// <summary>
    /// Drag positions in GUI coordinates and model local positions captured when a drag starts;
    /// UpdateModelAttr offsets everything from these.
    /// </summary>
    Vector2 dragStartPos;
    Vector2 dragEndPos;
    Vector3 roleStartPos;
    Vector3 leftStartPos;
    Vector3 rightStartPos;
    /// <summary>
    /// Outcome chosen in EndDrag and read by ResetUpdate. 0 snaps back, 1 finishes a swipe to the
    /// left and advances to the next entry, and 2 finishes a swipe to the right and goes to the
    /// previous entry.
    /// </summary>
    int resetType = 0;

    /// <summary>
    /// Number of present slots currently on the panel; at zero the empty notice is shown.
    /// </summary>
    int presentItemNum;
    /// <summary>
    /// Item type of the last present sent. The reply handler in ReceiveResult uses it to find which
    /// slot to update.
    /// </summary>
    int presentRequestID;

    readonly string[] city_sprite_name = { "", "big_city", "mid_city", "mid_city", "small_city", "small_city" };
    JArray expTable;
    JArray attrPlusTable;
    JArray loyalCityPlus;

    /// <summary>
    /// Tick counter read by ShowHint; callers reset it to 0 before starting that coroutine.
    /// </summary>
    int hintTimer = 0;
    string hintContent;
    /// <summary>
    /// The two sides of a loyalty exchange: transitSource is the left pick and transitDest the
    /// right. Both are references into CortegeList, so ExchangeResult swaps the live data directly.
    /// </summary>
    cortegeObject transitSource = null;
    cortegeObject transitDest = null;
    /// <summary>
    /// selectDisplayType is 1 while picking the source and 2 while picking the destination; it is
    /// copied from the clicked button's Tag. selectDisplayIndex is the cursor into CortegeRefList
    /// for the next batch of rows.
    /// </summary>
    int selectDisplayType;
    int selectDisplayIndex;
    string transitAttrNameStr;
    /// <summary>
    /// Four attribute totals per side, in attrNameList order. "Before" is the total at that side's
    /// current level and "after" is the total it would have at the other side's level.
    /// SelectCortege fills them and ExchangeResult reads them for the hint.
    /// </summary>
    int[] attrLeftBeforeList = new int[4] { 0, 0, 0, 0 };
    int[] attrLeftAfterList = new int[4] { 0, 0, 0, 0 };
    int[] attrRightBeforeList = new int[4] { 0, 0, 0, 0 };
    int[] attrRightAfterList = new int[4] { 0, 0, 0, 0 };
    string[] attrNameList = new string[4] { "", "", "", "" };

    /// <summary>
    /// Page highlighted in the list panel, or -1 before the first ChangePage. Pages 0 to 6 are
    /// epochs and page 7 shows equipped entries only.
    /// </summary>
    int currentPage = -1;
    /// <summary>
    /// One flag per epoch, set in ReceiveResult for every epoch that has a listed cortege. Init
    /// adds a page button only for set flags, so it must run after ReceiveResult.
    /// </summary>
    bool[] epochShow = new bool[7] { false, false, false, false, false, false, false };
    /// <summary>
    /// Eight slots so page 7 can share these arrays with the epoch pages. Slots of epochs without a
    /// button stay null.
    /// </summary>
    dfSprite[] pageButtonList = new dfSprite[8];
    dfLabel[] pageNameList = new dfLabel[8];
    /// <summary>
    /// CortegeList holds cortegeObjects in CompareTo order and drives the main view and the list
    /// panel. CortegeRefList holds cortegeRef wrappers for the transit selection list.
    /// cortegeIDList maps typeID to the same objects for server replies.
    /// </summary>
    ArrayList CortegeList = new ArrayList();
    ArrayList CortegeRefList = new ArrayList();
    Dictionary<int, cortegeObject> cortegeIDList = new Dictionary<int, cortegeObject>();
    /// <summary>
    /// Icons whose Click is bound to CortegeItemHandle, kept so the binding can be removed before
    /// they are rebuilt or destroyed.
    /// </summary>
    ArrayList showCortegeControlList = new ArrayList();
    ArrayList transitSelectBtnList = new ArrayList();

    /// <summary>
    /// Cleared by EndDrag and set again when ResetUpdate finishes, so a new drag cannot start while
    /// a snap animation is running.
    /// </summary>
    bool dragEnable = true;
    /// <summary>
    /// Keyed by present item type ID: the slot control, its count label and the last known count.
    /// </summary>
    Dictionary<int, dfControl> presentItemList = new Dictionary<int, dfControl>();
    Dictionary<int, dfLabel> presentLabelList = new Dictionary<int, dfLabel>();
    Dictionary<int, int> presentCountList = new Dictionary<int, int>();
    /// <summary>
    /// Maps each equipped cortege typeID to its equip order. It is filled from GameData in
    /// ReceiveResult and cleared in Close. Only the key set is read here, for sorting, for the
    /// equipped page and for the inline marker.
    /// </summary>
    public static Dictionary<int, int> equipTypeList = new Dictionary<int, int>();


    /// <summary>
    /// Redraws the main view for selectedCortege: name, loyalty level, epoch sprite, exp bar, visit
    /// count, the three models and the loyalty detail panel. It needs expTable and attrPlusTable
    /// loaded and attributeHeart filled, which Init does before its own call.
    /// </summary>
    private void Refresh()
    {
        string selectedCortegeName = CommonUtil.GetObjectName((int)eResType.Cortege, selectedCortege.typeID);
        cortegeName.Text = selectedCortegeName;
        cortegeName.SetQualityColor(CortegeProperty.GetCortegeConfig(selectedCortege.typeID).quality);
        cortegeLoyalty.Text = StrDict.GetStr("loyalty") + selectedCortege.level;
        cortegeEpoch.SpriteName = epochToSprite[selectedCortege.epoch];
        

        // Level 100 is treated as the cap: the bar is full and no next threshold is looked up.
        if (selectedCortege.level == 100)
        {
            cortegeExp.FillAmount = 1.0f;
            cortegeExpNumber.Text = "- / -";
        }
        else
        {
            // expTable is indexed by the current level and gives the exp needed to reach the next
            // one. Example: exp 30 with expTable[level] of 120 fills the bar to 0.25 and shows
            // "30/120".
            cortegeExp.FillAmount = (float)selectedCortege.exp / Convert.ToSingle(expTable[selectedCortege.level]);
            cortegeExpNumber.Text = selectedCortege.exp.ToString() + "/" + expTable[selectedCortege.level].ToString();
        }
        attributeContentName.Text = selectedCortegeName;
        attributeContentName.SetQualityColor(CortegeProperty.GetCortegeConfig(selectedCortege.typeID).quality);

        visitCountLabel.Text = visitCount.ToString();
        if (visitCount == 0)
        {
            visitCountLabel.Color = new Color32(255, 55, 21, 255);
        }

        // 更新模型Roleprefab
        if (selectedCortege.typeID != modelCortege)
        {
            // Old models are removed with DestroyImmediate before new ones are made, so only one
            // set exists under cortegeModel.
            modelCortege = selectedCortege.typeID;
            if (roleModel != null)
            {
                GameObject.DestroyImmediate(roleModel.gameObject);
                roleModel = null;
            }
            roleModel = HeroModel.CreateByTypeID(modelCortege);
            roleModel.transform.parent = cortegeModel.transform;
            roleModel.SetLayer("GUI");
            roleModel.SetLocalPosition(new Vector3(0, -0.3f, 1));
            roleModel.SetLocalScale(new Vector3(0.5f, 0.5f, 0.5f));
            roleModel.SetLocalRotation(new Vector3(10, 180, 0));

            if (rightModel != null)
            {
                GameObject.DestroyImmediate(rightModel.gameObject);
                rightModel = null;
            }

            // The right neighbour wraps to index 0 past the end, and the left neighbour wraps to
            // the last index before the start. Example: with 5 entries and displayIndex 0, left is
            // 4 and right is 1.
            int rightIndex = displayIndex + 1;
            if (rightIndex >= CortegeList.Count)
            {
                rightIndex = 0;
            }

            rightModel = HeroModel.CreateByTypeID((CortegeList[rightIndex] as cortegeObject).typeID);
            rightModel.transform.parent = cortegeModel.transform;
            rightModel.SetLayer("GUI");
            rightModel.SetLocalPosition(new Vector3(1, 0, 1));
            // Neighbour models start at zero scale, so they stay hidden until a drag sets their
            // scale through UpdateModelAttr.
            rightModel.SetLocalScale(new Vector3(0.0f, 0.0f, 0.0f));
            rightModel.SetLocalRotation(new Vector3(10, 180, 0));

            if (leftModel != null)
            {
                GameObject.DestroyImmediate(leftModel.gameObject);
                leftModel = null;
            }

            int leftIndex = displayIndex - 1;
            if (leftIndex < 0)
            {
                leftIndex = CortegeList.Count - 1;
            }

            leftModel = HeroModel.CreateByTypeID((CortegeList[leftIndex] as cortegeObject).typeID);
            leftModel.transform.parent = cortegeModel.transform;
            leftModel.SetLayer("GUI");
            leftModel.SetLocalPosition(new Vector3(-1, 0, 1));
            leftModel.SetLocalScale(new Vector3(0.0f, 0.0f, 0.0f));
            leftModel.SetLocalRotation(new Vector3(10, 180, 0));
        }

        // 更新武将属性
        int cortegeCategory = CortegeProperty.GetCortegeConfig(selectedCortege.typeID).category;
        // attriText collects the unlocked bonus lines and attrTextHeight the locked ones. Both
        // become rich text labels placed at the same position. For every unlocked row,
        // attrTextHeight gets a dark dot line, so the locked lines start on the row of their own
        // level. Example: at level 3, rows 1 to 3 come from attriText and rows 4 to 100 from
        // attrTextHeight.
        string attriText = string.Empty;
        string attrTextHeight = string.Empty;

        // attrPlusTable is indexed first by category minus one, then by level minus one, so row i
        // holds the bonus for reaching level i + 1. The same index lights heart i here or dims it
        // in the next loop.
        for (int i = 0; i < selectedCortege.level; i++ )
        {
            attriText +=
                StrDict.GetStr("CORTEGE_PROPERTY_" + (string)attrPlusTable[cortegeCategory - 1][i]["attr_type"]) +
                "<span style=\"color: #55c828;\"> +" +
                attrPlusTable[cortegeCategory - 1][i]["attr_plus"] +
                "</span><br>";
            attrTextHeight += "<span style=\"color: #33291E\">.</span><br>";
            attributeHeart[i].Color = new Color32(255, 255, 255, 255);
        }
        // This loop reads rows up to index 99, matching the 100 entries of attributeHeart.
        for (int i = selectedCortege.level; i < 100; i++)
        {
            attrTextHeight +=
                StrDict.GetStr("CORTEGE_PROPERTY_" + (string)attrPlusTable[cortegeCategory - 1][i]["attr_type"]) +
                " +" +
                attrPlusTable[cortegeCategory - 1][i]["attr_plus"] +
                "<br>";
            attributeHeart[i].Color = new Color32(100, 100, 100, 255);
        }

        // The previous content labels are detached and destroyed before new ones are added, so
        // repeated Refresh calls do not stack them.
        dfControl deleteControl = attributeContentPanel.Find("MINGJIANG_AttributeContent(Clone)");
        if (deleteControl != null)
        {
            attributeContentPanel.RemoveControl(deleteControl);
            GameObject.Destroy(deleteControl.gameObject);
        }
        deleteControl = attributeContentPanel.Find("MINGJIANG_AttributeContentBottom(Clone)");
        if (deleteControl != null)
        {
            attributeContentPanel.RemoveControl(deleteControl);
            GameObject.Destroy(deleteControl.gameObject);
        }

        dfRichTextLabel attributeContentText = attributeContentPanel.AddPrefabWithPosition("UIPanel/MingjiangUI/MINGJIANG_AttributeContent", new Vector3(120f, 5f, 0f)) as dfRichTextLabel;
        dfRichTextLabel attributeContentTextTail = attributeContentPanel.AddPrefabWithPosition("UIPanel/MingjiangUI/MINGJIANG_AttributeContentBottom", new Vector3(120f, 5f, 0f)) as dfRichTextLabel;

        attributeContentText.Text = attriText;
        attributeContentTextTail.Text = attrTextHeight;
        
    }
    /// <summary>
    /// Looks up controls by name, shifts the background and the model backdrop along z, builds the
    /// present slots and page buttons, and preloads the level column and hearts. It then reads the
    /// config tables, binds handlers, registers server replies and draws the first cortege.
    /// ReceiveStartMessage calls it after ReceiveResult, because the page buttons, ChangePage and
    /// the first selection all read CortegeList and epochShow.
    /// </summary>
    private void Init() {
        rootPanel = gameObject.GetComponent<dfControl>();
        cortegePanel = rootPanel.Find("MINGJIANG_CortegePanel");
        cortegePagePanel = cortegePanel.Find("MINGJIANG_CortegePagePanel");
        cortegeScrollPanel = cortegePanel.Find("MINGJIANG_CortegeScrollPanel");
        cortegeModel = rootPanel.Find("MINGJIANG_Model");
        modelBack = cortegeModel.Find("MINGJIANG_ModelBack");
        cortegeName = rootPanel.Find("MINGJIANG_CortegeName") as dfLabel;
        cortegeLoyalty = rootPanel.Find("MINGJIANG_Loyalty") as dfLabel;
        cortegeEpoch = rootPanel.Find("MINGJIANG_Era") as dfSprite;
        cortegeExp = rootPanel.Find("MINGJIANG_ExpBar") as dfSprite;
        cortegeExpNumber = rootPanel.Find("MINGJIANG_ExpNumber") as dfLabel;
        visitCountLabel = rootPanel.Find("MINGJIANG_VisitCount") as dfLabel;
        shade = rootPanel.Find("mengban_shadow");
        attributePanel = rootPanel.Find("MINGJIANG_AttributePanel");
        attributeContentPanel = attributePanel.Find("AttributeContentPanel");
        attributeContentName = attributePanel.Find("MINGJIANG_AttributePanelCortegeName") as dfLabel;
        attributeLevel = attributeContentPanel.Find("MINGJIANG_AttributeLevel") as dfRichTextLabel;
        presentPanel = rootPanel.Find("MINGJIANG_PresentPanel");
        presentScrollPanel = presentPanel.Find("MINGJIANG_PresentScrollPanel");
        presentNoExist = presentPanel.Find("MINGJIANG_PresentNoExist");

        leftButton = rootPanel.Find("MINGJIANG_AltarLeftButton");
        rightButton = rootPanel.Find("MINGJIANG_AltarRightButton");

        rootBackground = gameObject.transform.Find("HERO_rootBackground");
        rootBackground.GetComponent<dfTextureSprite>().Texture = ResourceManager.Instance.LoadResource("Bkg/View/mingjiang") as Texture;
        closeButton = rootPanel.Find("MINGJIANG_CloseButton");
        visitButton = rootPanel.Find("MINGJIANG_Visit");
        presentButton = rootPanel.Find("MINGJIANG_Present");
        cortegeListButton = rootPanel.Find("MINGJIANG_CortegeList");
        detailButton = rootPanel.Find("MINGJIANG_Detail");
        presentClose = presentPanel.Find("MINGJIANG_PresentCloseButton");
        attributeFold = attributePanel.Find("MINGJIANG_AttributeFold");
        cortegeClose = cortegePanel.Find("MINGJIANG_CortegeCloseButton");

		transitPanel = rootPanel.Find("MINGJIANG_TransitionPanel"); // 变换界面
        transitLeftCortege = transitPanel.Find("LeftCortege") as dfButton; // 来源那将
        transitRightCortege = transitPanel.Find("RightCortege") as dfButton; // 目标那将
        transitTransitBtn = transitPanel.Find("Transit"); // 变换按钮
        transitClose = transitPanel.Find("MINGJIANG_TransitionCloseButton"); // 关闭变换界面
        transitToggle = rootPanel.Find("MINGJIANG_Transit"); // 开启变换界面
        transitSelectPanel = transitPanel.Find("TransitSelectPanel"); // 选择武将界面
        transitSelectList = transitSelectPanel.Find("List"); // 选择武将列表
        transitSelectClose = transitSelectPanel.Find("SelectClose"); // 关闭选择武将界面
        transitLeftIcon = transitPanel.Find("LeftIcon") as dfSprite; // 显示左边头像
        transitRightIcon = transitPanel.Find("RightIcon") as dfSprite; // 显示右边头像
        transitLeftName = transitPanel.Find("LeftName") as dfLabel; // 显示左边名字
        transitRightName = transitPanel.Find("RightName") as dfLabel; // 显示右边名字
		
        // 前置一层
        Vector3 tempBackVector;
        // Offsets the background by 6 and the model backdrop by 2 along local z, changing their
        // depth relative to the models and controls.
        tempBackVector = rootBackground.localPosition;
        tempBackVector.z = tempBackVector.z + 6;
        rootBackground.localPosition = tempBackVector;

        tempBackVector = modelBack.gameObject.transform.localPosition;
        tempBackVector.z = tempBackVector.z + 2;
        modelBack.gameObject.transform.localPosition = tempBackVector;

        // 初始化礼物选项
        for (int i = 0; i < 16; i++)
        {
            // Checks sixteen consecutive present item type IDs and adds a slot only for types the
            // player holds. The slot's Tag keeps the ID for SendPresent, and the three
            // dictionaries let ReceiveResult update or remove the slot later.
            int presentID = 1100007 + i;

            int itemCount = GameData.GetItemCountByType(presentID);
            if (itemCount != 0)
            {
                dfControl presentItem = presentScrollPanel.AddPrefab("UIPanel/MingjiangUI/MINGJIANG_PresentItem");
                dfRichTextLabel presentAttribute = presentItem.Find("MINGJIANG_PresentAttribute") as dfRichTextLabel;
                dfLabel presentCount = presentItem.Find("MINGJIANG_PresentCount") as dfLabel;
                presentItem.Tag = presentID;
                presentItem.MouseUp += new MouseEventHandler(SendPresent);
                presentAttribute.Text = StrDict.GetStr("loyalty_short") + "<span style=\"color: #C8FF00;\">+" + ItemProperty.GetItemConfig(presentID).itemExp + "</span>";
                CommonUtil.SetIcon(presentItem as dfSprite, (int)eResType.Item, presentID, false);
                presentCountList[presentID] = itemCount;
                presentLabelList[presentID] = presentCount;
                presentItemList[presentID] = presentItem;
                presentCount.Text = itemCount.ToString();
                presentItemNum = presentItemNum + 1;
            }
        }
        if (presentItemNum == 0)
        {
            presentNoExist.IsVisible = true;
        }

        // 显示所有
        dfControl pageItem = cortegePagePanel.AddPrefab("UIPanel/MingjiangUI/MINGJIANG_CortegePageButton");
        pageItem.Tag = 7;
        pageItem.Click += new MouseEventHandler(SwitchPage);
        pageButtonList[7] = pageItem as dfSprite;
        pageNameList[7] = pageItem.Find("PageName") as dfLabel;
        pageNameList[7].Text = "inline";
        for (int i = 0; i < 7; i++)
        {
            if (!epochShow[i])
            {
                continue;
            }
            pageItem = cortegePagePanel.AddPrefab("UIPanel/MingjiangUI/MINGJIANG_CortegePageButton");
            pageItem.Tag = i;
            pageItem.Click += new MouseEventHandler(SwitchPage);
            pageButtonList[i] = pageItem as dfSprite;
            pageNameList[i] = pageItem.Find("PageName") as dfLabel;
            pageNameList[i].Text = epochToName[i];
        }
        // The view opens on the equipped page.
        ChangePage(7);
        loyalCityPlus = JSONConfigManager.GetArrayConfigData("loyal_city_plus");

        // 忠诚详细属性界面
        displayIndex = 0;
        // Shows the first hero of the sorted list. ReceiveStartMessage only builds the view when
        // at least one entry passes the filter in ReceiveResult, so CortegeList is not empty.
        selectedCortege = CortegeList[displayIndex] as cortegeObject;
        // Builds a column of the level numbers 1 to 100, one per line, beside the attribute rows.
        string strBuilder = string.Empty;
        for (int i = 1; i <= 100; i++)
        {
            strBuilder += i.ToString() + "<br>";
        }
        attributeLevel.Text = strBuilder;
        for (int i = 0; i < 100; i++)
        {
            // One heart per level, 44 units apart; for example, heart 3 sits at y 134. Refresh
            // recolors the hearts by the selected level.
            attributeHeart[i] = attributeContentPanel.AddPrefabWithPosition("UIPanel/MingjiangUI/loyaltyIcon", new Vector3(58, 2 + i * 44)) as dfSprite;
        }

        // 忠诚转化页
        attrNameList[0] = StrDict.GetStr("CORTEGE_PROPERTY_" + 231);
        attrNameList[1] = StrDict.GetStr("CORTEGE_PROPERTY_" + 232);
        attrNameList[2] = StrDict.GetStr("CORTEGE_PROPERTY_" + 234);
        attrNameList[3] = StrDict.GetStr("CORTEGE_PROPERTY_" + 235);
        transitAttrNameStr = StrDict.GetStr("loyalty") + ":<br>" +
            StrDict.GetStr("CORTEGE_PROPERTY_" + 231) + ":<br>" +
            StrDict.GetStr("CORTEGE_PROPERTY_" + 232) + ":<br>" +
            StrDict.GetStr("CORTEGE_PROPERTY_" + 234) + ":<br>" +
            StrDict.GetStr("CORTEGE_PROPERTY_" + 235) + ":";

        unlockAchievment = 0;

        if (singleFlag)
        {
            leftButton.IsVisible = false;
            rightButton.IsVisible = false;
        }
        // Both tables must load before the Refresh at the end of Init, which reads them.
        expTable = JSONConfigManager.GetArrayConfigData("cortege_loyal_exp");
        attrPlusTable = JSONConfigManager.GetArrayConfigData("loyal_attr_plus");

        // Each binding here is removed in OnDestroy with an equal delegate.
        cortegeModel.MouseDown += new MouseEventHandler(StartDrag);
        cortegeModel.MouseUp += new MouseEventHandler(EndDrag);
        closeButton.Click += new MouseEventHandler(Close);
        leftButton.MouseUp += new MouseEventHandler(SwitchLeft);
        rightButton.MouseUp += new MouseEventHandler(SwitchRight);
        visitButton.MouseUp += new MouseEventHandler(Visit);
        presentButton.Click += new MouseEventHandler(TogglePresent);
        cortegeListButton.Click += new MouseEventHandler(ToggleCortegeList);
        detailButton.Click += new MouseEventHandler(DetailHandle);
        presentClose.Click += new MouseEventHandler(TogglePresent);
        attributeFold.Click += new MouseEventHandler(DetailHandle);
        cortegeClose.Click += new MouseEventHandler(ToggleCortegeList);

        transitToggle.Click += new MouseEventHandler(TransitHandle);
        transitClose.Click += new MouseEventHandler(TransitHandle);
        transitSelectClose.Click += new MouseEventHandler(CloseSelect);
        transitTransitBtn.Click += new MouseEventHandler(TransitConfirm);
        // Tag 1 marks the source side and Tag 2 the destination; SelectTransitCortege copies the
        // Tag into selectDisplayType.
        transitLeftCortege.Tag = 1;
        transitRightCortege.Tag = 2;
        transitLeftCortege.Click += new MouseEventHandler(SelectTransitCortege);
        transitRightCortege.Click += new MouseEventHandler(SelectTransitCortege);
        (transitSelectList as dfScrollPanel).ScrollEndHandler += ScrollEndHandler;

        // Visit and present replies both go to ReceiveResult, which tells them apart by
        // request_type; exchange replies go to ExchangeResult.
        MsgHandler.RegistRequestFun(eMsgRequestType.KnightLoyaltyAddToDesRespond, ReceiveResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.KnightLoyaltyAddByItemRespond, ReceiveResult);

        MsgHandler.RegistRequestFun(eMsgRequestType.KnightLoyaltyExchange, ExchangeResult);

        Refresh();
    }

    /// <summary>
    /// Tag is the entry's index in the full CortegeList, set in ChangePage, not its position on the
    /// filtered page. The handler closes the list panel and shows that entry.
    /// </summary>
    public void CortegeItemHandle(dfControl control, dfMouseEventArgs mouseEvent)
    {
        cortegePanel.IsVisible = false;
        shade.IsVisible = false;
        displayIndex = (int)control.Tag;
        selectedCortege = CortegeList[displayIndex] as cortegeObject;
        Refresh();
    }

    /// <summary>
    /// Opening calls InitTransit first, so every opening starts with no selection and a disabled
    /// exchange button.
    /// </summary>
    public void TransitHandle(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (transitPanel.IsVisible)
        {
            transitPanel.IsVisible = false;
            shade.IsVisible = false;
        }
        else
        {
            InitTransit();
            transitPanel.IsVisible = true;
            shade.IsVisible = true;
        }
    }

    /// <summary>
    /// IsGray stays true until SelectCortege has set both sides. Equal levels are refused with a
    /// hint, as is a GoldCoin balance under 20; otherwise both type IDs are sent as strings.
    /// ExchangeResult stops the wait overlay.
    /// </summary>
    public void TransitConfirm(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (transitTransitBtn.IsGray)
        {
            return;
        }
        if (transitSource.level == transitDest.level)
        {
            CommonUtil.DisplayHint("LoyaltyExchangeSameLevel");
            return;
        }
        if (GameData.roleProperty.GoldCoin < 20)
        {
            CommonUtil.DisplayHint("notenoughgoldcoin");
            return;
        }
        Dictionary<string, object> transitionDic = new Dictionary<string, object>();
        transitionDic["src_type_id"] = transitSource.typeID.ToString();
        transitionDic["des_type_id"] = transitDest.typeID.ToString();
        Network.SendCommonMsg(eMsgEventID.MsgEventID_KnightLoyaltyExchange, transitionDic);
        WaitUIHandle.Start(20);
    }

    /// <summary>
    /// On success, closes the panel and swaps level and exp between the two shared objects, which
    /// updates CortegeList directly. After the swap, the side with the higher level is the one that
    /// gained, and its nonzero before-to-after differences form the hint text. The main view then
    /// jumps to that cortege. Example: source 8 and destination 3 become 3 and 8, so the
    /// destination gained and the right lists are used.
    /// </summary>
    public void ExchangeResult(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);

        // A response_type of 0 means success; any other value only stops the wait overlay.
        int responseType = Convert.ToInt32(msg["response_type"] as string);
        if (responseType == 0)
        {
            transitPanel.IsVisible = false;
            shade.IsVisible = false;
            int tempLevel = transitSource.level;
            int tempExp = transitSource.exp;
            transitSource.level = transitDest.level;
            transitSource.exp = transitDest.exp;
            transitDest.level = tempLevel;
            transitDest.exp = tempExp;
            dfLabel hintLabel = mingjiangUI.AddPrefab("UIPanel/MingjiangUI/minjiang_hintfly") as dfLabel;
            hintLabel.RelativePosition = new Vector3(397, 450);
            hintLabel.Text = "loyalty_exchange_success";
            int changedID = 0;
            hintContent = string.Empty;
            if (transitSource.level > transitDest.level)
            {
                changedID = transitSource.typeID;
                for (int i = 0; i < 4; i++)
                {
                    if (attrLeftAfterList[i] - attrLeftBeforeList[i] != 0)
                    {
                        hintContent +=
                            attrNameList[i] + " +" +
                            (attrLeftAfterList[i] - attrLeftBeforeList[i]).ToString() + "\n";
                    }
                }
            }
            else
            {
                changedID = transitDest.typeID;
                for (int i = 0; i < 4; i++)
                {
                    if (attrRightAfterList[i] - attrRightBeforeList[i] != 0)
                    {
                        hintContent +=
                            attrNameList[i] + " +" +
                            (attrRightAfterList[i] - attrRightBeforeList[i]).ToString() + "\n";
                    }
                }
            }
            hintTimer = 0;
            StartCoroutine("ShowHint");

            // CortegeList order does not depend on level, so the swapped entry keeps its index and
            // a linear search by typeID finds it.
            for (int i = 0; i < CortegeList.Count; i++)
            {
                if ((CortegeList[i] as cortegeObject).typeID == changedID)
                {
                    displayIndex = i;
                    break;
                }
            }
            selectedCortege = CortegeList[displayIndex] as cortegeObject;

            Refresh();
        }
    }

    /// <summary>
    /// Unbinds and clears the previous candidate buttons, resets the cursor to the start of
    /// CortegeRefList and shows the first batch.
    /// </summary>
    public void SelectTransitCortege(dfControl control, dfMouseEventArgs mouseEvent)
    {
        selectDisplayIndex = 0;
        selectDisplayType = (int)control.Tag;
        
        while (transitSelectBtnList.Count != 0)
        {
            (transitSelectBtnList[transitSelectBtnList.Count - 1] as dfControl).Click -= SelectCortege;
            transitSelectBtnList.RemoveAt(transitSelectBtnList.Count - 1);
        }
        transitSelectList.RemoveAllControl();

        AddDisplaySelectCortege();

        transitSelectPanel.IsVisible = true;
    }

    /// <summary>
    /// Walks CortegeRefList from selectDisplayIndex and adds at most five rows per call. The cursor
    /// moves past every entry it examines, so ScrollEndHandler can continue from where it stopped.
    /// Source picks skip entries with zero level and zero exp, and the current destination.
    /// Destination picks skip types that GameData counts as zero, and the current source. Example:
    /// with 12 entries and none skipped, successive calls show 0 to 4, then 5 to 9, then 10 and 11.
    /// </summary>
    void AddDisplaySelectCortege()
    {
        int displayCount = 0;
        while (displayCount < 5 && selectDisplayIndex < CortegeRefList.Count)
        {
            cortegeObject tempRefCortege = (CortegeRefList[selectDisplayIndex] as cortegeRef).refCortege;
            if (selectDisplayType == 1 && tempRefCortege.exp == 0 && tempRefCortege.level == 0)
            {
                selectDisplayIndex = selectDisplayIndex + 1;
            }
            else if (selectDisplayType == 1 && transitDest != null && transitDest.typeID == tempRefCortege.typeID)
            {
                selectDisplayIndex = selectDisplayIndex + 1;
            }
            else if (selectDisplayType == 2 && GameData.GetCortegeCountByType(tempRefCortege.typeID) == 0)
            {
                selectDisplayIndex = selectDisplayIndex + 1;
            }
            else if (selectDisplayType == 2 && transitSource != null && transitSource.typeID == tempRefCortege.typeID)
            {
                selectDisplayIndex = selectDisplayIndex + 1;
            }
            else
            {
                AddSingleSelectCortege(tempRefCortege);
                displayCount++;
                selectDisplayIndex = selectDisplayIndex + 1;
            }
        }
    }

    /// <summary>
    /// The choose button's Tag holds the cortegeObject itself, so SelectCortege receives the shared
    /// instance.
    /// </summary>
    void AddSingleSelectCortege(cortegeObject cortege)
    {
        dfControl hero = transitSelectList.AddPrefab("UIPanel/MingjiangUI/MingjiangTransitCortegeSlot");
        dfLabel heroName = hero.Find("HeroNameLabel") as dfLabel;
        dfLabel heroPower = hero.Find("HeroPowerLabel") as dfLabel;
        dfLabel heroLevel = hero.Find("HeroLevelLabel") as dfLabel;
        dfSprite heroQuality = hero.Find("QualitySprite") as dfSprite;
        dfSprite heroSprite = hero.Find("HeroIconSprit") as dfSprite;
        dfControl chooseBtn = hero.Find("ChooseBtn") as dfControl;

        heroName.Text = CommonUtil.GetObjectName((int)eResType.Cortege, cortege.typeID);
        heroPower.Text = CommonUtil.Strcat("{0}:{1}", StrDict.GetStr("rarity"), cortege.rarity);
        heroLevel.Text = CommonUtil.Strcat("{0}:{1}", StrDict.GetStr("loyalty"), cortege.level);
        heroQuality.SpriteName = CateToSprite[CortegeProperty.GetCortegeConfig(cortege.typeID).quality];
        CommonUtil.SetIcon(heroSprite, (int)eResType.Cortege, cortege.typeID, false);

        chooseBtn.Tag = cortege;
        chooseBtn.Click += SelectCortege;
        transitSelectBtnList.Add(chooseBtn);
    }

    /// <summary>
    /// Recreates the value labels, stores the pick on the active side and recomputes the preview.
    /// For each side, attribute totals are summed from attrPlusTable using that side's own
    /// category, then snapshotted at its own level (before) and at the other side's level (after).
    /// The exchange button is enabled once both sides are set, and the selection list closes.
    /// </summary>
    public void SelectCortege(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ReSetAttrLabel();
        if (selectDisplayType == 1)
        {
            transitSource = control.Tag as MingjiangUIHandle.cortegeObject;
            CommonUtil.SetIcon(transitLeftIcon, (int)eResType.Cortege, transitSource.typeID, false);
        }
        if (selectDisplayType == 2)
        {
            transitDest = control.Tag as MingjiangUIHandle.cortegeObject;
            CommonUtil.SetIcon(transitRightIcon, (int)eResType.Cortege, transitDest.typeID, false);
        }
        if (transitDest != null)
        {
            // Stays -1 when no source is picked. The loop then runs only to transitDest.level, and
            // no after snapshot is taken.
            int tempSource = -1;
            if (transitSource != null)
            {
                tempSource = transitSource.level;
            }
            int cortegeCategory = CortegeProperty.GetCortegeConfig(transitDest.typeID).category;
            int[] attrAdd = new int[4];
            // Running sums: the snapshot taken where i equals a level minus one holds the totals
            // for that level. Example: destination level 2 and source level 4 loop i from 0 to 3,
            // taking before at i 1 and after at i 3.
            for (int i = 0; i < Mathf.Max(transitDest.level, tempSource); i++)
            {
                int attrType = Convert.ToInt32(attrPlusTable[cortegeCategory - 1][i]["attr_type"]);
                int attrDelta = Convert.ToInt32(attrPlusTable[cortegeCategory - 1][i]["attr_plus"]);
                // Only the four attribute types named in attrNameList are counted; any other type
                // falls through.
                switch (attrType)
                {
                    case 231:
                        attrAdd[0] = attrAdd[0] + attrDelta;
                        break;
                    case 232:
                        attrAdd[1] = attrAdd[1] + attrDelta;
                        break;
                    case 234:
                        attrAdd[2] = attrAdd[2] + attrDelta;
                        break;
                    case 235:
                        attrAdd[3] = attrAdd[3] + attrDelta;
                        break;
                    default:
                        break;
                }

                if (i == transitDest.level - 1)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        attrRightBeforeList[j] = attrAdd[j];
                    }
                }
                if (i == tempSource - 1)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        attrRightAfterList[j] = attrAdd[j];
                    }
                }
            }
            // Level 0 never matches i == level - 1 inside the loop, so its totals are set to zero
            // here.
            if (transitDest.level == 0)
            {
                for (int j = 0; j < 4; j++)
                {
                    attrRightBeforeList[j] = 0;
                }
            }                    
            if (tempSource == 0)
            {
                for (int j = 0; j < 4; j++)
                {
                    attrRightAfterList[j] = 0;
                }
            }                    
        }
        if (transitSource != null)
        {
            int tempDest = -1;
            if (transitDest != null)
            {
                tempDest = transitDest.level;
            }
            int cortegeCategory = CortegeProperty.GetCortegeConfig(transitSource.typeID).category;
            int[] attrAdd = new int[4];
            for (int i = 0; i < Mathf.Max(transitSource.level, tempDest); i++)
            {
                int attrType = Convert.ToInt32(attrPlusTable[cortegeCategory - 1][i]["attr_type"]);
                int attrDelta = Convert.ToInt32(attrPlusTable[cortegeCategory - 1][i]["attr_plus"]);
                switch (attrType)
                {
                    case 231:
                        attrAdd[0] = attrAdd[0] + attrDelta;
                        break;
                    case 232:
                        attrAdd[1] = attrAdd[1] + attrDelta;
                        break;
                    case 234:
                        attrAdd[2] = attrAdd[2] + attrDelta;
                        break;
                    case 235:
                        attrAdd[3] = attrAdd[3] + attrDelta;
                        break;
                    default:
                        break;
                }

                if (i == transitSource.level - 1)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        attrLeftBeforeList[j] = attrAdd[j];
                    }
                }
                if (i == tempDest - 1)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        attrLeftAfterList[j] = attrAdd[j];
                    }
                }
            }
            if (transitSource.level == 0)
            {
                for (int j = 0; j < 4; j++)
                {
                    attrLeftBeforeList[j] = 0;
                }
            }
            if (tempDest == 0)
            {
                for (int j = 0; j < 4; j++)
                {
                    attrLeftAfterList[j] = 0;
                }
            }
        }
        // Builds five lines per side: the level, then the four totals. When the other side is
        // chosen, the level line shows the other level in red if it is lower and in green
        // otherwise, and each total shows its change. Example: before 10 and after 25 prints "10
        // (+15)" in green, and before 25 and after 10 prints "25 (-15)" in red.
        if (transitSource != null)
        {
            string attrLeft = transitSource.level.ToString();
            if (transitDest != null)
            {
                if (transitDest.level < transitSource.level)
                {
                    attrLeft += "   <span style=\"color: #ff3715;\">(" + transitDest.level.ToString() + ")</span>";
                }
                else
                {
                    attrLeft += "   <span style=\"color: #449c22;\">(" + transitDest.level.ToString() + ")</span>";
                }
            }
            attrLeft += "<br>";
            for (int i = 0; i < 4; i++)
            {
                attrLeft += attrLeftBeforeList[i].ToString();
                if (transitDest != null)
                {
                    if (attrLeftAfterList[i] < attrLeftBeforeList[i])
                    {
                        attrLeft += "   <span style=\"color: #ff3715;\">(-" + (attrLeftBeforeList[i] - attrLeftAfterList[i]).ToString() + ")</span>";
                    }
                    else
                    {
                        attrLeft += "   <span style=\"color: #449c22;\">(+" + (attrLeftAfterList[i] - attrLeftBeforeList[i]).ToString() + ")</span>";
                    }
                }
                attrLeft += "<br>";
            }
            transitAttrLeft.Text = attrLeft;
            transitLeftName.Text = CommonUtil.GetObjectName((int)eResType.Cortege, transitSource.typeID);
            CommonUtil.SetRewardNameColor(transitLeftName, (int)eResType.Cortege, transitSource.typeID);
        }
        else
        {
            transitAttrLeft.Text = string.Empty;
        }

        if (transitDest != null)
        {
            string attrRight = transitDest.level.ToString();
            if (transitSource != null)
            {
                if (transitSource.level < transitDest.level)
                {
                    attrRight += "   <span style=\"color: #ff3715;\">(" + transitSource.level.ToString() +  ")</span>";
                }
                else
                {
                    attrRight += "   <span style=\"color: #449c22;\">(" + transitSource.level.ToString() +  ")</span>";
                }
            }
            attrRight += "<br>";
            for (int i = 0; i < 4; i++)
            {
                attrRight += attrRightBeforeList[i].ToString();
                if (transitSource != null)
                {
                    if (attrRightAfterList[i] < attrRightBeforeList[i])
                    {
                        attrRight += "   <span style=\"color: #ff3715;\">(-" + (attrRightBeforeList[i] - attrRightAfterList[i]).ToString() + ")</span>";
                    }
                    else
                    {
                        attrRight += "   <span style=\"color: #449c22;\">(+" + (attrRightAfterList[i] - attrRightBeforeList[i]).ToString() + ")</span>";
                    }
                }
                attrRight += "<br>";
            }
            transitAttrRight.Text = attrRight;
            transitRightName.Text = CommonUtil.GetObjectName((int)eResType.Cortege, transitDest.typeID);
            CommonUtil.SetRewardNameColor(transitRightName, (int)eResType.Cortege, transitDest.typeID);
        }
        else
        {
            transitAttrRight.Text = string.Empty;
        }

        // 重置按钮
        if (transitSource != null && transitDest != null)
        {
            transitTransitBtn.IsGray = false;
        }

        transitSelectPanel.IsVisible = false;
    }

    public void CloseSelect(dfControl control, dfMouseEventArgs mouseEvent)
    {
        transitSelectPanel.IsVisible = false;
    }

    /// <summary>
    /// Appends the next batch when the list scrolls to its end, using the cursor and filter left by
    /// the last SelectTransitCortege.
    /// </summary>
    void ScrollEndHandler(dfControl ctl)
    {
        AddDisplaySelectCortege();
    }

    public void DetailHandle(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (attributePanel.IsVisible)
        {
            attributePanel.IsVisible = false;
        }
        else
        {
            attributePanel.IsVisible = true;
        }
    }

    /// <summary>
    /// Opening rebuilds the current page so the shown levels match the shared objects, then scrolls
    /// to the top.
    /// </summary>
    public void ToggleCortegeList(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (cortegePanel.IsVisible)
        {
            cortegePanel.IsVisible = false;
            shade.IsVisible = false;
        }
        else
        {
            ChangePage(currentPage);
            cortegePanel.IsVisible = true;
            shade.IsVisible = true;
            cortegeScrollPanel.SetScrollPosition(0, 1.0f);
        }
    }

    /// <summary>
    /// Unbinds handlers from the present slots, the epoch page buttons, the list icons and the
    /// fixed controls, and unregisters the server reply handlers so they no longer call this
    /// destroyed component.
    /// </summary>
    void OnDestroy()
	{
		foreach(var item in presentItemList.Values)
		{
			item.MouseUp -= new MouseEventHandler(SendPresent);
		}
		for (int i = 0; i < 7; i++)
        {
            if (pageButtonList[i] != null)
            {
                pageButtonList[i].Click -= new MouseEventHandler(SwitchPage);
            }
        }

        while (showCortegeControlList.Count != 0)
        {
            (showCortegeControlList[showCortegeControlList.Count - 1] as dfControl).Click -= CortegeItemHandle;
            showCortegeControlList.RemoveAt(showCortegeControlList.Count - 1);
        }

        cortegeModel.MouseDown -= new MouseEventHandler(StartDrag);
        cortegeModel.MouseUp -= new MouseEventHandler(EndDrag);
        closeButton.Click -= new MouseEventHandler(Close);
        leftButton.MouseUp -= new MouseEventHandler(SwitchLeft);
        rightButton.MouseUp -= new MouseEventHandler(SwitchRight);
        visitButton.MouseUp -= new MouseEventHandler(Visit);
        presentButton.Click -= new MouseEventHandler(TogglePresent);
        cortegeListButton.Click -= new MouseEventHandler(ToggleCortegeList);
        detailButton.Click -= new MouseEventHandler(DetailHandle);
        presentClose.Click -= new MouseEventHandler(TogglePresent);
        attributeFold.Click -= new MouseEventHandler(DetailHandle);
        cortegeClose.Click -= new MouseEventHandler(ToggleCortegeList);

        transitToggle.Click -= new MouseEventHandler(TransitHandle);
        transitClose.Click -= new MouseEventHandler(TransitHandle);
        transitSelectClose.Click -= new MouseEventHandler(CloseSelect);
        transitLeftCortege.Click -= new MouseEventHandler(SelectTransitCortege);
        transitRightCortege.Click -= new MouseEventHandler(SelectTransitCortege);

        MsgHandler.UnRegistRequestFun(eMsgRequestType.KnightLoyaltyAddToDesRespond, ReceiveResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.KnightLoyaltyAddByItemRespond, ReceiveResult);

        MsgHandler.UnRegistRequestFun(eMsgRequestType.KnightLoyaltyExchange, ExchangeResult);
    }

    /// <summary>
    /// Clears the static equipTypeList before destroying the view, so the next opening rebuilds it
    /// from GameData. Then it runs FightBack once and drops it.
    /// </summary>
    public void Close(dfControl control, dfMouseEventArgs mouseEvent)
    {
        equipTypeList.Clear();
        ViewController.DestroyView();
        if(FightBack != null)
        {
            FightBack();
            FightBack = null;
        }
    }

    public void TogglePresent(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (presentPanel.IsVisible)
        {
            presentPanel.IsVisible = false;
        }
        else
        {
            presentPanel.IsVisible = true;
        }
    }

    /// <summary>
    /// Moves to the previous entry, wrapping from index 0 to the last index.
    /// </summary>
    public void SwitchLeft(dfControl control, dfMouseEventArgs mouseEvent)
    {
        displayIndex = displayIndex - 1;
        if (displayIndex < 0)
        {
            displayIndex = CortegeList.Count - 1;
        }
        selectedCortege = CortegeList[displayIndex] as cortegeObject;
        Refresh();
    }

    /// <summary>
    /// Moves to the next entry, wrapping from the last index to 0.
    /// </summary>
    public void SwitchRight(dfControl control, dfMouseEventArgs mouseEvent)
    {
        displayIndex = displayIndex + 1;
        if (displayIndex >= CortegeList.Count)
        {
            displayIndex = 0;
        }
        selectedCortege = CortegeList[displayIndex] as cortegeObject;
        Refresh();
    }

    /// <summary>
    /// Scales under 0.2 become 0, so a barely grown neighbour stays hidden; values over 1 are
    /// capped. Example: 0.15 gives 0, 0.6 stays, and 1.3 gives 1.
    /// </summary>
    float TruncateScale(float input)
    {
        return input < 0.2f ? 0.0f : input > 1.0f ? 1.0f : input;
    }

    /// <summary>
    /// Clamps a vertical offset factor to the range 0 to 1.
    /// </summary>
    float TruncatePosition(float input)
    {
        return input < 0.0f ? 0.0f : input > 1.0f ? 1.0f : input;
    }

    /// <summary>
    /// Places the three models for a drag position. Each scale multiplies the base of 0.5 set in
    /// Refresh. Every model shifts by the horizontal drag divided by 500; the selected model also
    /// rises by 0.3 times that shift's size, and each neighbour drops by 0.3 times its clamped
    /// factor. Example: a 250 unit drag to the right gives deltaX 0.5, role scale 0.25, left scale
    /// 0.25 and right scale 0, and lifts the role by 0.15.
    /// </summary>
    void UpdateModelAttr(float newX, float tempScale, float leftScale, float rightScale, float rightY, float leftY)
    {
        
        tempScale = TruncateScale(tempScale);
        leftScale = TruncateScale(leftScale);
        rightScale = TruncateScale(rightScale);

        roleModel.SetLocalScale(new Vector3(0.5f * tempScale, 0.5f * tempScale, 0.5f * tempScale));
        leftModel.SetLocalScale(new Vector3(0.5f * leftScale, 0.5f * leftScale, 0.5f * leftScale));
        rightModel.SetLocalScale(new Vector3(0.5f * rightScale, 0.5f * rightScale, 0.5f * rightScale));

        rightY = TruncatePosition(rightY);
        leftY = TruncatePosition(leftY);

        float deltaX = (newX - dragStartPos.x) / 500;
        roleModel.SetLocalPosition(new Vector3(roleStartPos.x + deltaX, roleStartPos.y + 0.3f * System.Math.Abs(deltaX), roleStartPos.z));
        rightModel.SetLocalPosition(new Vector3(rightStartPos.x + deltaX, rightStartPos.y - 0.3f * rightY, rightStartPos.z));
        leftModel.SetLocalPosition(new Vector3(leftStartPos.x + deltaX, leftStartPos.y - 0.3f * leftY, leftStartPos.z));
    }

    /// <summary>
    /// Every 0.03 seconds, for ten steps, moves the drag position from dragEndPos toward a target:
    /// the start for type 0, 500 units left of it for type 1, and 500 units right of it for type 2.
    /// Example: start 100, end -200, type 1 gives target -400; step 5 gives -300 and step 10 gives
    /// -400.
    /// </summary>
    IEnumerator ResetUpdate()
    {
        int resetTime = 0;
        while (true)
        {
            yield return new WaitForSeconds(0.03f);
            resetTime++;

            float resetX = 0;
            if (resetType == 0)
            {
                resetX = dragEndPos.x + (dragStartPos.x - dragEndPos.x) * resetTime / 10;
            }
            if (resetType == 1)
            {
                resetX = dragEndPos.x + (dragStartPos.x - 500 - dragEndPos.x) * resetTime / 10;
            }
            if (resetType == 2)
            {
                resetX = dragEndPos.x + (dragStartPos.x + 500 - dragEndPos.x) * resetTime / 10;
            }
            // Uses the same scale and offset formulas as DragUpdate, so the animation continues
            // from where the pointer was released.
            float tempScale = 1.0f - System.Math.Abs(resetX - dragStartPos.x) / 500;
            float leftScale = (resetX - dragStartPos.x) / 500;
            float rightScale = -(resetX - dragStartPos.x) / 500;
            float rightY = -(resetX - dragStartPos.x) / 500;
            float leftY = (resetX - dragStartPos.x) / 500;

            UpdateModelAttr(resetX, tempScale, leftScale, rightScale, rightY, leftY);

            // After ten steps the models sit at the target. For type 0 they are back at their
            // start positions, so the Refresh below, with the same typeID, leaves the models in
            // place.
            if (resetTime >= 10)
            {
                StopCoroutine("ResetUpdate");

                // 更换忠诚
                if (resetType == 1)
                {
                    displayIndex = displayIndex + 1;
                    if (displayIndex >= CortegeList.Count)
                    {
                        displayIndex = 0;
                    }
                    selectedCortege = CortegeList[displayIndex] as cortegeObject;
                }
                if (resetType == 2)
                {
                    displayIndex = displayIndex - 1;
                    if (displayIndex < 0)
                    {
                        displayIndex = CortegeList.Count - 1;
                    }
                    selectedCortege = CortegeList[displayIndex] as cortegeObject;
                }

                // For types 1 and 2 the selected typeID changes, so Refresh rebuilds all three
                // models at their rest positions and scales before dragging is enabled again.
                Refresh();

                dragEnable = true;
            }
        }
    }

    /// <summary>
    /// Polls the mouse every 0.03 seconds while the button is held and clamps it to 600 units
    /// either side of the start; UpdateModelAttr then places the models. EndDrag stops this
    /// coroutine by name.
    /// </summary>
    IEnumerator DragUpdate()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.03f);

            Vector2 newPos = cortegeModel.GetManager().ScreenToGui(Input.mousePosition);
            // Example: with a start at x 100, a pointer at 900 is treated as 700.
            if (newPos.x > dragStartPos.x + 600)
            {
                newPos = new Vector2(dragStartPos.x + 600, newPos.y);
            }
            if (newPos.x < dragStartPos.x - 600)
            {
                newPos = new Vector2(dragStartPos.x - 600, newPos.y);
            }

            float tempScale = 1.0f - System.Math.Abs(newPos.x - dragStartPos.x) / 500;
            float leftScale = (newPos.x - dragStartPos.x) / 500;
            float rightScale = -(newPos.x - dragStartPos.x) / 500;
            float rightY = -(newPos.x - dragStartPos.x) / 500;
            float leftY = (newPos.x - dragStartPos.x) / 500;
            
            UpdateModelAttr(newPos.x, tempScale, leftScale, rightScale, rightY, leftY);
        }
    }

    /// <summary>
    /// Ignored while a snap animation runs or when only one entry is listed. Records the start
    /// position in GUI space and the three models' positions, which UpdateModelAttr and ResetUpdate
    /// offset from.
    /// </summary>
    public void StartDrag(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (!dragEnable)
        {
            return;
        }

        if (singleFlag)
        {
            return;
        }

        dragStartPos = cortegeModel.GetManager().ScreenToGui(Input.mousePosition);
        roleStartPos = roleModel.transform.localPosition;
        leftStartPos = leftModel.transform.localPosition;
        rightStartPos = rightModel.transform.localPosition;

        StartCoroutine("DragUpdate");
    }

    /// <summary>
    /// Stops the polling, clamps the release point as DragUpdate does, and picks the snap. Under
    /// 250 units either way snaps back, 250 or more to the left advances, and 250 or more to the
    /// right goes back. Example: a release 300 units to the left gives type 1. Dragging stays
    /// disabled until ResetUpdate finishes.
    /// </summary>
    public void EndDrag(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (!dragEnable)
        {
            return;
        }

        if (singleFlag)
        {
            return;
        }

        StopCoroutine("DragUpdate");

        dragEndPos = cortegeModel.GetManager().ScreenToGui(Input.mousePosition);

        if (dragEndPos.x > dragStartPos.x + 600)
        {
            dragEndPos.x = dragStartPos.x + 600;
        }
        if (dragEndPos.x < dragStartPos.x - 600)
        {
            dragEndPos.x = dragStartPos.x - 600;
        }

        if (System.Math.Abs(dragEndPos.x - dragStartPos.x) < 250)
        {
            resetType = 0;
        }
        if (dragEndPos.x - dragStartPos.x <= -250)
        {
            resetType = 1;
        }
        if (dragEndPos.x - dragStartPos.x >= 250)
        {
            resetType = 2;
        }

        dragEnable = false;

        StartCoroutine("ResetUpdate");
    }
    
    /// <summary>
    /// Level 100 is refused locally. Otherwise the server's reply arrives in ReceiveResult through
    /// the visit response registration.
    /// </summary>
    public void Visit(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (selectedCortege.level == 100)
        {
            CommonUtil.DisplayHint("max_loyalty");
            return;
        }
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic["type_id"] = selectedCortege.typeID;
        Network.SendCommonMsg(eMsgEventID.MsgEventID_KnightLoyaltyAddToDes, sendDic);
        WaitUIHandle.Start(20);
    }

    /// <summary>
    /// Refuses at level 100 or when the slot's count is zero. Otherwise it remembers the item type
    /// for the reply and sends the ID of the first item instance of that type in
    /// GameData.itemListType.
    /// </summary>
    public void SendPresent(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (selectedCortege.level == 100)
        {
            CommonUtil.DisplayHint("max_loyalty");
            return;
        }

        int presentID = (int)control.Tag;
        this.presentRequestID = presentID;

        if (presentCountList[presentID] == 0)
        {
            CommonUtil.DisplayHint("inefficient_loyalty_item");
            return;
        }

        long itemID = 0;
        foreach (ItemProperty item in GameData.itemListType[presentID].Values)
        {
            itemID = item.ID;
            break;
        }

        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic["type_id"] = selectedCortege.typeID;
        sendDic["item_id"] = itemID;
        Network.SendCommonMsg(eMsgEventID.MsgEventID_KnightLoyaltyAddByItem, sendDic);
        WaitUIHandle.Start(20);
    }

    /// <summary>
    /// Clicking the page already shown does nothing.
    /// </summary>
    public void SwitchPage(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if ((int)control.Tag == currentPage)
        {
            return;
        }
        ChangePage((int)control.Tag);
    }

    /// <summary>
    /// Restores the old page button's look, unbinds the old icons, highlights the new page and
    /// rebuilds the list. Entries are kept if their epoch matches the page, or, for page 7, if they
    /// are equipped, and they are laid out five to a row. Example: seven matching entries fill one
    /// row and slots 1 and 2 of a second.
    /// </summary>
    void ChangePage(int epoch)
    {
        if (currentPage != -1)
        {
            pageButtonList[currentPage].SpriteName = "page_button_1";
            pageNameList[currentPage].Color = new Color32(224, 178, 119, 255);
            pageNameList[currentPage].ShadowColor = new Color32(7, 6, 3, 255);
        }

        while (showCortegeControlList.Count != 0)
        {
            (showCortegeControlList[showCortegeControlList.Count - 1] as dfControl).Click -= CortegeItemHandle;
            showCortegeControlList.RemoveAt(showCortegeControlList.Count - 1);
        }

        currentPage = epoch;
        pageButtonList[currentPage].SpriteName = "page_button_2";
        pageNameList[currentPage].Color = new Color32(255, 243, 190, 255);
        pageNameList[currentPage].ShadowColor = new Color32(120, 72, 36, 255);

        cortegeScrollPanel.RemoveAllControl();
        // Starting at 5 forces a new row for the first match. itemCount then runs from 1 to 5 and
        // picks the slot controls by their numeric suffix.
        int itemCount = 5;
        dfControl tempControl = null;
        for (int i = 0; i < CortegeList.Count; i++)
        {
            cortegeObject tempCortege = CortegeList[i] as cortegeObject;
            if (epoch == 7)
            {
                if (!equipTypeList.ContainsKey(tempCortege.typeID))
                {
                    continue;
                }
            }
            else
            {
                if (tempCortege.epoch != epoch)
                {
                    continue;
                }
            }

            if (itemCount == 5)
            {
                tempControl = cortegeScrollPanel.AddPrefab("UIPanel/MingjiangUI/MINGJIANG_CortegeItemRow");
                itemCount = 0;
            }
            itemCount++;
            dfControl tempItem = tempControl.Find("MINGJIANG_CortegeItemIcon" + itemCount.ToString());
            tempItem.Click += new MouseEventHandler(CortegeItemHandle);
            tempItem.Tag = i;
            CommonUtil.SetIcon(tempItem as dfSprite, (int)eResType.Cortege, tempCortege.typeID, false);
            string nameText = CommonUtil.Strcat("MINGJIANG_CortegeItemName{0}", itemCount);
            (tempControl.Find(nameText) as dfLabel).Text = CommonUtil.GetObjectName((int)eResType.Cortege, tempCortege.typeID);
            CortegeConfig cortegeConfig = CortegeProperty.GetCortegeConfig(tempCortege.typeID);
            (tempControl.Find(nameText) as dfLabel).SetQualityColor(cortegeConfig.quality);
            (tempControl.Find("MINGJIANG_CortegeItemLevel" + itemCount.ToString()) as dfLabel).Text = tempCortege.level.ToString();
            tempControl.Find("MINGJIANG_CortegeItemLoyalty" + itemCount.ToString()).IsVisible = true;
            if (equipTypeList.ContainsKey(tempCortege.typeID))
            {
                // Places the equipped marker over its slot; for example, slot 3 gets x 291.
                dfControl tempInline = tempControl.AddPrefabWithPosition("UIPanel/MingjiangUI/MINGJIANG_CortegeInLine", new Vector3(150 * (itemCount - 1) - 9, 53));
            }
            showCortegeControlList.Add(tempItem);
        }
    }

    /// <summary>
    /// Destroys the previous pair of value labels, if any, and adds fresh ones, then brings the
    /// selection panel to the front so the new labels do not cover it.
    /// </summary>
    void ReSetAttrLabel()
    {
        if (transitAttrLeft != null)
        {
            GameObject.Destroy(transitAttrLeft.gameObject);
            GameObject.Destroy(transitAttrRight.gameObject);
        }
        transitAttrLeft = transitPanel.AddPrefabWithPosition("UIPanel/MingjiangUI/transitAttr", new Vector3(175, 253)) as dfRichTextLabel;
        transitAttrRight = transitPanel.AddPrefabWithPosition("UIPanel/MingjiangUI/transitAttr", new Vector3(504, 253)) as dfRichTextLabel;
        transitSelectPanel.BringToFront();
    }

    /// <summary>
    /// Adds the two name column labels and fresh value labels, clears the icons, names and both
    /// picks, grays the exchange button and re-sorts CortegeRefList by cortegeRef order.
    /// </summary>
    void InitTransit()
    {
        transitAttrNameLeft = transitPanel.AddPrefabWithPosition("UIPanel/MingjiangUI/transitAttr", new Vector3(43, 253)) as dfRichTextLabel;
        transitAttrNameRight = transitPanel.AddPrefabWithPosition("UIPanel/MingjiangUI/transitAttr", new Vector3(376, 253)) as dfRichTextLabel;

        ReSetAttrLabel();

        transitAttrNameLeft.Text = transitAttrNameStr;
        transitAttrNameRight.Text = transitAttrNameStr;
        transitAttrLeft.Text = string.Empty;
        transitAttrRight.Text = string.Empty;
        transitLeftIcon.SpriteName = string.Empty;
        transitRightIcon.SpriteName = string.Empty;
        transitLeftName.Text = string.Empty;
        transitRightName.Text = string.Empty;
        transitSource = null;
        transitDest = null;
        transitTransitBtn.IsGray = true;
        CortegeRefList.Sort();
    }
	
    // The role's own hero (either sex) and empty entries are never listed.
    private static bool IsListedCortege(int typeID, Dictionary<string, object> attCortege)
    {
        return typeID != 110012001 && typeID != 110012000 && attCortege.Count != 0;
    }

    /// <summary>
    /// True when at least one entry would be listed; ReceiveStartMessage uses it to refuse opening
    /// an empty view.
    /// </summary>
    private static bool HasShownCortege(Dictionary<string, object> shownCorteges)
    {
        foreach (KeyValuePair<string, object> cortegeEntry in shownCorteges)
        {
            if (IsListedCortege(Convert.ToInt32(cortegeEntry.Key), cortegeEntry.Value as Dictionary<string, object>))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One-shot reply handler registered by CreateMingjiang, which unregisters itself first. With
    /// no listable entry it only shows a hint. Otherwise it creates the view, finds the child named
    /// MINGJIANG_RootPanel and adds the handler component there, then calls ReceiveResult, sets
    /// mingjiangUI and calls Init, in that order.
    /// </summary>
    public static void ReceiveStartMessage(Dictionary<string, object> msg)
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.KnightLoyaltyGetMyKnightsRespond, ReceiveStartMessage);
        if(!HasShownCortege(msg["cortege_list"] as Dictionary<string, object>))
        {
            CommonUtil.DisplayHint("no_available_loyalty_cortege");
            WaitUIHandle.Stop(false);
            return;
        }
        GameObject mingjiangView = ViewController.CreateView("UIPanel/MingjiangUI/MingjiangView");
        float xOffset = 0;
        float yOffset = 0;

        mingjiangView.transform.position = new Vector3(xOffset, yOffset, 0);

        // Passing true includes inactive children, so the root panel is found even when it is not
        // active.
        Transform[] rootPanelList = mingjiangView.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < rootPanelList.Length; i++)
        {
            if (rootPanelList[i].name == "MINGJIANG_RootPanel")
            {
                MingjiangUIHandle mingjiangHandle = rootPanelList[i].AddComponent<MingjiangUIHandle>();
                mingjiangHandle.ReceiveResult(msg);
                mingjiangHandle.mingjiangUI = rootPanelList[i].GetComponent<dfControl>();
                mingjiangHandle.Init();
            }
        }
        WaitUIHandle.Stop(false);
    }

    /// <summary>
    /// Handles three replies. The list reply fills equipTypeList and the cortege collections and
    /// reads the visit count. Visit and present replies update one cortege's level and exp, show a
    /// level-up or exp hint and refresh counts. A different request type or a nonzero response_type
    /// changes nothing, and every call ends by stopping the wait overlay.
    /// </summary>
    public void ReceiveResult(Dictionary<string, object> msg)
    {
        // 服务器推送的武将信息
        int requestType = Convert.ToInt32(msg["request_type"] as string);
        int responseType = Convert.ToInt32(msg["response_type"] as string);

        if (requestType == (int)eMsgRequestType.KnightLoyaltyGetMyKnightsRespond && responseType == 0)
        {
            // 装备忠诚
            foreach (CortegeProperty equippedCortege in GameData.EquipCortegeList.Values)
            {
                // Filled before CortegeList.Sort, whose comparer reads it.
                equipTypeList[equippedCortege.typeID] = equippedCortege.EquipOrder;
            }

            Dictionary<string, object> msgCortegeList = msg["cortege_list"] as Dictionary<string, object>;
            Debug.Log("msgCortegeList.Count " + msgCortegeList.Count);
            int displayCount = 0;
            foreach (KeyValuePair<string, object> currentCortege in msgCortegeList)
            {
                cortegeObject newCortege = new cortegeObject();
                Dictionary<string, object> attCortege = currentCortege.Value as Dictionary<string, object>;
                int typeID = Convert.ToInt32(currentCortege.Key);

                // Entries IsListedCortege leaves out are never added to CortegeList,
                // CortegeRefList or cortegeIDList, and they do not count toward singleFlag.
                if (!IsListedCortege(typeID, attCortege))
                {
                    continue;
                }
                int loyalLevel = Convert.ToInt32(attCortege["cur_loyal_level"] as string);
                int epoch = CortegeProperty.GetCortegeConfig(typeID).epoch;
                int rarity = CortegeProperty.GetCortegeConfig(typeID).rarity;
                int category = CortegeProperty.GetCortegeConfig(typeID).category;
                int loyalExp = Convert.ToInt32(attCortege["cur_loyal_exp"] as string);
                totalLoyalty += loyalLevel;
                epochShow[epoch] = true;

                newCortege.typeID = typeID;
                newCortege.level = loyalLevel;
                newCortege.epoch = epoch;
                newCortege.rarity = rarity;
                newCortege.category = category;
                newCortege.exp = loyalExp;
                CortegeList.Add(newCortege);
                cortegeRef newCortegeRef = new cortegeRef();
                newCortegeRef.refCortege = newCortege;
                CortegeRefList.Add(newCortegeRef);
                cortegeIDList[typeID] = newCortege;
                displayCount++;
            }
            CortegeList.Sort();
            // displayCount counts only the entries that passed the filter.
            if (displayCount == 1)
            {
                singleFlag = true;
            }
            visitCount = msg["today_can_visit_count"].ToInt();
        }

        if ((requestType == (int)eMsgRequestType.KnightLoyaltyAddToDesRespond
            || requestType == (int)eMsgRequestType.KnightLoyaltyAddByItemRespond) && responseType == 0)
        {
            int newLoyalty = msg["cur_loyal"].ToInt();
            int newExp = msg["cur_exp"].ToInt();
            int typeID = msg["type_id"].ToInt();
            cortegeObject editedCortege = cortegeIDList[typeID];
            int cortegeCategory = CortegeProperty.GetCortegeConfig(editedCortege.typeID).category;

            // The new level is compared with the stored one before that is overwritten below. The
            // gain hint reads row newLoyalty - 1 of the bonus table, the bonus for the level just
            // reached. Example: reaching level 5 reads row 4.
            if (newLoyalty > editedCortege.level)
            {
                dfLabel hintLabel = mingjiangUI.AddPrefab("UIPanel/MingjiangUI/minjiang_hintfly2") as dfLabel;
                hintLabel.RelativePosition = new Vector3(397, 320);
                if (msg["is_crit"].ToBool())
                {
                    hintLabel.Text = "loyalty_level_up_crit";
                }
                else
                {
                    hintLabel.Text = "loyalty_level_up";
                }
                hintTimer = 0;
                Debug.Log("newLevel " + newLoyalty);
                hintContent = StrDict.GetStr("CORTEGE_PROPERTY_" + (string)attrPlusTable[cortegeCategory - 1][newLoyalty - 1]["attr_type"])
                    + " +" + (string)attrPlusTable[cortegeCategory - 1][newLoyalty - 1]["attr_plus"];
                StartCoroutine("ShowHint");
            }
            else
            {
                // Exp gained is computed before editedCortege.exp is updated: old 40 and new 55
                // give 15, which replaces "%d" in the hint string.
                int expChanged = newExp - editedCortege.exp;
                dfLabel expHintLabel = mingjiangUI.AddPrefab("UIPanel/MingjiangUI/minjiang_hintfly") as dfLabel;
                expHintLabel.RelativePosition = new Vector3(397, 450);
                expHintLabel.Text = StrDict.GetStr("loyalty_exp_+").Replace("%d", expChanged.ToString());
            }

            // Subtracting the old level and adding the new one keeps totalLoyalty equal to the sum
            // of all levels.
            totalLoyalty = totalLoyalty - editedCortege.level + newLoyalty;
            editedCortege.level = newLoyalty;
            editedCortege.exp = newExp;
            if (requestType == (int)eMsgRequestType.KnightLoyaltyAddToDesRespond)
            {
                visitCount = msg["today_can_visit_count"].ToInt();
            }
            // The present count is re-read from GameData. When it reaches zero, the slot is
            // unbound, destroyed and dropped from all three dictionaries, and the empty notice
            // appears if no slot remains.
            if (requestType == (int)eMsgRequestType.KnightLoyaltyAddByItemRespond)
            {
                presentCountList[presentRequestID] = GameData.GetItemCountByType(presentRequestID);
                if (presentCountList[presentRequestID] == 0)
                {
                    presentItemList[presentRequestID].Click -= new MouseEventHandler(SendPresent);
                    GameObject.DestroyImmediate(presentItemList[presentRequestID].gameObject);
                    presentItemList.Remove(presentRequestID);
                    presentLabelList.Remove(presentRequestID);
                    presentCountList.Remove(presentRequestID);
                    presentItemNum = presentItemNum - 1;
                    if (presentItemNum == 0)
                    {
                        presentNoExist.IsVisible = true;
                    }
                }
                else
                {
                    presentLabelList[presentRequestID].Text = presentCountList[presentRequestID].ToString();
                }
            }
            
            Refresh();
        }

        WaitUIHandle.Stop(false);
    }

    /// <summary>
    /// Copies hintContent at the start, so later changes do not alter this run. Every 0.2 seconds
    /// it advances hintTimer: at tick 1 it spawns the boost effect under the view, and at tick 6,
    /// about 1.2 seconds in, it adds the floating attribute label and stops itself.
    /// </summary>
    IEnumerator ShowHint()
    {
        string hintText = hintContent;
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            hintTimer++;
            if (hintTimer == 1)
            {
                UnityEngine.Object resource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_Boost_5");
                GameObject effect = UnityEngine.Object.Instantiate(resource) as GameObject;
                resource = null;
                effect.transform.parent = mingjiangUI.gameObject.transform;
                effect.transform.localPosition = new Vector3(0,0,0);
            }
            if (hintTimer == 6)
            {
                dfLabel hint = mingjiangUI.AddPrefab("UIPanel/MingjiangUI/attr_hintfly") as dfLabel;
                hint.RelativePosition = new Vector3(397, 450);
                hint.Text = hintText;
                StopCoroutine("ShowHint");
            }

        }
    }

    /// <summary>
    /// Refuses below player level 19 with a hint. Otherwise it sends the list request with flag 0,
    /// registers ReceiveStartMessage for the reply, shows the wait overlay and stores the callback
    /// that Close will run.
    /// </summary>
    public static void CreateMingjiang(CallBackVoid FightBackM = null)
    {
		//必须达到19级才能打开名将
        if(GameData.PlayerLevel < 19)
        {
            var msg = string.Format(StrDict.GetStr("activity_less_level"), 19);
            CommonUtil.DisplayHint(msg);
            return;
        }
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic["flag"] = 0;
        Network.SendCommonMsg(eMsgEventID.MsgEventID_KnightLoyaltyGetMyKnights, sendDic);
        MsgHandler.RegistRequestFun(eMsgRequestType.KnightLoyaltyGetMyKnightsRespond, ReceiveStartMessage);
        WaitUIHandle.Start(20);

        FightBack = FightBackM;

        Tutorial.GetInstance().ProcessExtra(777,47);
    }
    
}
