/*
 * Builds and runs a three-tab collection catalogue panel. A static Create sends a collector
 * request; its reply creates the panel prefab under the shared root, attaches this component and
 * calls Init with the reply data. Init wires the close button, page arrows and tab checkboxes,
 * then fills the hero book: it lays ids from collector_id_list onto coverflow pages grouped into
 * chapters and greys entries the player does not own. The equipment/talisman book and the
 * set-reward view are built only the first time their tab is checked. Arrows, side checkboxes and
 * coverflow events all end in HeroPageChanged or EquipPageChanged; the set view can send a prize
 * claim whose reply updates the stored status and shows the rewards.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

/// <summary>
/// One instance lives on the panel prefab that ReceiveCreateResult adds under root. All the state
/// below belongs to that panel and is released when CloseTujian destroys its game object.
/// </summary>
public class TujianUIHandle : MonoBehaviour {
    /// <summary>
    /// Static so that Create and ReceiveCreateResult can share it before any instance exists.
    /// ReceiveResult also uses it as the parent for the reward popup. CloseTujian clears it, so
    /// Create must run again to reopen the panel.
    /// </summary>
    private static dfControl root;
    /// <summary>
    /// The dfControl on this component's own game object. Destroying its game object in CloseTujian
    /// therefore destroys this component and triggers OnDestroy.
    /// </summary>
    private dfControl tujianBasicPanel;

    //右侧显示总区域
    private dfControl tujianRightPanel;

    //关闭图鉴按钮
    private dfControl tujianCloseBtn;

    //上一页与下一页按钮
    private dfControl tujianRightBtn;   //右换页按钮
    private dfControl tujianLeftBtn;    //左换页按钮

    //图鉴切换CheckBox button
    private dfCheckbox tujianCheckbox1;
    private dfCheckbox tujianCheckbox2;
    private dfCheckbox tujianCheckbox3;
    //CheckBox文字
    private dfLabel tujianCheckboxLabel1;
    private dfLabel tujianCheckboxLabel2;
    private dfLabel tujianCheckboxLabel3;

    //当前页码指示lable
    private dfLabel pageIndexLabel;
    private dfLabel pageIndexLabel2;

    //竖列切换CheckBox的父结点
    private dfControl heroCheckboxsPanel;

    //花瓣的结点
    private dfControl heroCoverflowPanel;

    //当前选中的书页
    private int heroSelectedColumn;

    //武将竖列调试CheckBox
    private dfControl[] heroCheckboxs = new dfControl[6];
    //武将竖列的选中指示小图片
    private dfControl[] heroCheckIcons = new dfControl[6];
    //花瓣的总numele
    private dfControl[] heroPageControls = new dfControl[7];

    //装备法宝的父节点
    private dfControl combinePanel;
    /// <summary>
    /// The combine fields stay null until the set tab is first checked and InitCombineTujian runs.
    /// </summary>
    private dfControl combineRightPanel;
    private dfControl combinePrizeBtn;
    private dfControl combineDesPanel;
    private dfControl combineMiddlePanel;
    /// <summary>
    /// Title label of the set view. It shows the selected set's name, or ????? while that set is
    /// still locked.
    /// </summary>
    private dfLabel combineSelect;
    /// <summary>
    /// The left-hand slot panel whose background is currently highlighted. It must be non-null
    /// before ClickCombineLeftBtn runs, because that method resets the previous highlight first.
    /// InitCombineTujian therefore seeds it with the first slot.
    /// </summary>
    private dfControl selectedCombineSlot;

    /// <summary>
    /// Each entry is a three-element array: [0] is an object keyed by object type listing member
    /// ids, [1] lists attribute bonuses, and [2] lists rewards. Entry i is shown as set number i+1.
    /// </summary>
    private JArray combinePrize;
    /// <summary>
    /// Status of the set shown on the right, read from combine_status_list in ClickCombineLeftBtn.
    /// ClickPrizeBtn only sends a claim when this equals 2.
    /// </summary>
    private int combineStatus;

    //竖列切换CheckBox的父结点
    private dfControl equipCheckBoxsPanel;

    //花瓣的结点
    private dfControl equipCoverflowPanel;

    //当前选中的书页
    private int equipSelectedColumn;

    //武将竖列调试CheckBox
    private dfControl[] equipCheckboxs = new dfControl[2];
    //武将竖列的选中指示小图片
    private dfControl[] equipCheckIcons = new dfControl[2];
    //花瓣的总numele
    private dfControl[] equipPageControls = new dfControl[10];

    //读图模式0 武将 1装备 2技能
    private int readingMode;

    //拿到的图鉴信息
    private Dictionary<string, object> msgData;
    /// <summary>
    /// Element 0 is the hero id list. Elements 1 and 2 are the equipment and talisman id lists used
    /// by InitEquipSlot.
    /// </summary>
    private JArray collectorIDList;

    //最大页码(0到max)
    private readonly string[] epochToSprite = { "wuchaodai", "chunqiu", "qinhan", "sanguo", "suitang", "songyuan", "mingqing" };
    /// <summary>
    /// Indexed by hero quality when a locked set member is drawn. Quality 0 maps to the empty
    /// entry.
    /// </summary>
    private readonly string[] qualityToSprite = { "", "wuhero", "sihero", "sanhero" };

    /// <summary>
    /// Highest zero-based hero page index, so the hero book has 7 pages. This matches the length of
    /// heroPageControls and the "1/7" label.
    /// </summary>
    private readonly int heroMaxPage = 6;
    /// <summary>
    /// Highest zero-based equipment page index, so that book has 10 pages. This matches the length
    /// of equipPageControls.
    /// </summary>
    private readonly int equipMaxPage = 9;

    /// <summary>
    /// Detaches every handler that Init and the lazy builders attached. Hero controls are always
    /// built in Init, so they are unhooked unconditionally. The equipment and set controls exist
    /// only if their tab was opened, hence the null checks.
    /// </summary>
    private void OnDestroy()
    {
        tujianCloseBtn.Click -= new MouseEventHandler(CloseTujian);
        tujianRightBtn.Click -= new MouseEventHandler(ClickTujianArrow);
        tujianLeftBtn.Click -= new MouseEventHandler(ClickTujianArrow);
        tujianCheckbox1.CheckChanged -= new PropertyChangedEventHandler<bool>(CheckBoxChanged);
        tujianCheckbox2.CheckChanged -= new PropertyChangedEventHandler<bool>(CheckBoxChanged);
        tujianCheckbox3.CheckChanged -= new PropertyChangedEventHandler<bool>(CheckBoxChanged);
        for (int i = 0; i < 6; i++)
        {
            heroCheckboxs[i].Click -= new MouseEventHandler(OnHeroCheckChanged);
        }
        heroCoverflowPanel.GetComponent<dfCoverflowCustom>().SelectedIndexChanged -= new ValueChangedEventHandler<int>(HeroPageChanged);
        // equipCheckboxs stays empty unless InitEquipTujian ran. Both entries are filled together,
        // so checking the first is enough.
        if (equipCheckboxs[0] != null)
        {
            equipCheckboxs[0].Click -= new MouseEventHandler(OnEquipCheckChanged);
            equipCheckboxs[1].Click -= new MouseEventHandler(OnEquipCheckChanged);
        }
        if (combinePrizeBtn != null)
        {
            combinePrizeBtn.Click -= new MouseEventHandler(ClickPrizeBtn);
        }
        // The unbind lists hold each dynamically created sprite or button that received a Click
        // handler, so the handlers can be removed here.
        for (int i = 0; i < unbindHero.Count; i++)
        {
            unbindHero[i].Click -= new MouseEventHandler(ShowInfo);
        }
        for (int i = 0; i < unbindEquip.Count; i++)
        {
            unbindEquip[i].Click -= new MouseEventHandler(ShowItemInfo);
        }
        for (int i = 0; i < unbindCombineLeft.Count; i++)
        {
            unbindCombineLeft[i].Click -= new MouseEventHandler(ClickCombineLeftBtn);
        }
    }

    /// <summary>
    /// Filled by InitHeroSlot, InitEquipSlot and InitCombineTujian as they attach Click handlers.
    /// Each is only consumed by OnDestroy.
    /// </summary>
    private List<dfControl> unbindHero = new List<dfControl>();
    private List<dfControl> unbindEquip = new List<dfControl>();
    private List<dfControl> unbindCombineLeft = new List<dfControl>();
    /// <summary>
    /// Holds the right-hand member pictures of the set currently shown. ClickCombineLeftBtn
    /// detaches and clears it before rebuilding that area.
    /// </summary>
    private List<dfControl> unbindCombineRight = new List<dfControl>();

    /// <summary>
    /// Receives the collector reply from ReceiveCreateResult. The reply is kept in msgData; its
    /// cortege_list, equip_list, talisman_list and combine_status_list dictionaries drive the
    /// greying and prize states everywhere else.
    /// </summary>
    private void Init(Dictionary<string, object> msg)
    {
        Debug.Log(msg.ToString());
        msgData = msg;
        // Loaded from local config rather than from the reply. The reply only says which of these
        // ids the player owns.
        collectorIDList = JSONConfigManager.GetArrayConfigData("collector_id_list");

        //背景大图
        tujianBasicPanel = gameObject.GetComponent<dfControl>();
        tujianBasicPanel.RelativePosition = new Vector3(165f, 20f);

        gameObject.transform.Find("Texture Sprite").GetComponent<dfTextureSprite>().Texture =
            ResourceManager.Instance.LoadResource("Bkg/Texture/hero_list_back") as Texture;

        //书本背景图
        gameObject.transform.Find("Texture Sprite 1").GetComponent<dfTextureSprite>().Texture =
            ResourceManager.Instance.LoadResource("Bkg/Texture/book_new") as Texture;


        tujianCloseBtn = tujianBasicPanel.Find("TuJianCloseBtn");
        tujianCloseBtn.Click += new MouseEventHandler(CloseTujian);

        //上下箭头
        pageIndexLabel = tujianBasicPanel.Find("PageIndexLabel") as dfLabel;
        pageIndexLabel2 = tujianBasicPanel.Find("PageIndexLabeltwo") as dfLabel;
        // The labels start on page 1. They show the page count as max index + 1, e.g. heroMaxPage
        // 6 gives "1/7".
        pageIndexLabel.Text = CommonUtil.Strcat("1/{0}", heroMaxPage + 1);
        pageIndexLabel2.Text = CommonUtil.Strcat("1/{0}", equipMaxPage + 1);

        tujianRightBtn = tujianBasicPanel.Find("TuJianToRightBtn");
        // ClickTujianArrow reads the tag: 1 moves forward and 2 moves back.
        tujianRightBtn.Tag = 1;
        tujianRightBtn.Click += new MouseEventHandler(ClickTujianArrow);

        tujianLeftBtn = tujianBasicPanel.Find("TuJianToLeftBtn");
        tujianLeftBtn.Tag = 2;
        tujianLeftBtn.Click += new MouseEventHandler(ClickTujianArrow);

        tujianCheckbox1 = tujianBasicPanel.Find("TuJianCheckboxOne") as dfCheckbox;
        tujianCheckbox2 = tujianBasicPanel.Find("TuJianCheckboxTwo") as dfCheckbox;
        tujianCheckbox3 = tujianBasicPanel.Find("TuJianCheckboxThree") as dfCheckbox;

        tujianCheckboxLabel1 = tujianBasicPanel.Find("TuJianCheckboxOneLabel") as dfLabel;
        tujianCheckboxLabel2 = tujianBasicPanel.Find("TuJianCheckboxTwoLabel") as dfLabel;
        tujianCheckboxLabel3 = tujianBasicPanel.Find("TuJianCheckboxThreeLabel") as dfLabel;

        // CheckBoxChanged switches on these tags: 1 is heroes, 2 is sets, 3 is equipment.
        tujianCheckbox1.Tag = 1;
        tujianCheckbox2.Tag = 2;
        tujianCheckbox3.Tag = 3;

        //为图鉴增加分页
        tujianCheckbox1.CheckChanged += new PropertyChangedEventHandler<bool>(CheckBoxChanged);
        tujianCheckbox2.CheckChanged += new PropertyChangedEventHandler<bool>(CheckBoxChanged);
        tujianCheckbox3.CheckChanged += new PropertyChangedEventHandler<bool>(CheckBoxChanged);

        // Every book and the set view are added as children of this panel.
        tujianRightPanel = tujianBasicPanel.Find("TuJianRightPanel");
        //默认显示第一页的hero
        InitHeroTujian();
        //Init 打开后显示武将
    }

    //初始化至几个
    //collectorIDList
    private void InitHeroTujian()
    {
        //判断是否创建过
        if (heroCheckboxsPanel == null)
        {
            // Guarded so a second call reuses the existing side panel instead of adding another
            // prefab.
            heroCheckboxsPanel = tujianBasicPanel.AddPrefab("UIPanel/TujianUI/TuJianHeroCheckBoxsPanel");
            heroCheckboxsPanel.RelativePosition = new Vector3(934f, 63f);


            // Six side checkboxes, one per hero chapter. InitHeroSlot later stores in each one's
            // Tag the first coverflow page of its chapter.
            for (int i = 0; i < 6; i++)
            {
                heroCheckboxs[i] = heroCheckboxsPanel.Find(CommonUtil.Strcat("Checkbox_{0}", (i + 1)));
                heroCheckboxs[i].Click += new MouseEventHandler(OnHeroCheckChanged);
                // Looked up with the same names as the checkboxes, so each icon entry refers to
                // the same found control as its checkbox.
                heroCheckIcons[i] = heroCheckboxsPanel.Find(CommonUtil.Strcat("Checkbox_{0}", (i + 1)));
            }
            // Starts on page 0. HeroPageChanged reads heroSelectedColumn as the previous page, so
            // it must be valid before the first page change.
            heroSelectedColumn = 0;
            heroCheckIcons[heroSelectedColumn].IsVisible = true;
        }

        if (heroCoverflowPanel == null)
        {
            heroCoverflowPanel = tujianRightPanel.AddPrefab("UIPanel/TujianUI/TuJianHeroCoverFlowPanel");
            heroCoverflowPanel.RelativePosition = new Vector3(-0f, -30f);
            // Coverflow swipes report the new index through HeroPageChanged, the same path the
            // arrows and side checkboxes use.
            heroCoverflowPanel.GetComponent<dfCoverflowCustom>().SelectedIndexChanged += new ValueChangedEventHandler<int>(HeroPageChanged);
        }
        InitHeroSlot();
    }

    /// <summary>
    /// Lays the hero ids onto coverflow pages of 18 slots, starting a new cover page whenever the
    /// epoch changes. The ids must be grouped by epoch, because a repeated epoch later in the list
    /// would open another chapter. drawingPages is the page index and rendedPages is the chapter
    /// index, so there can be at most 6 chapters and 7 pages. Example: a 20-hero chapter fills
    /// slots 2..18 of its cover page, then slots 1..3 of the next page, and slots 4..18 of that
    /// page are hidden.
    /// </summary>
    private void InitHeroSlot()
    {
        // Hero ids sit in element 0 of the config list.
        JArray heroIdList = collectorIDList[0] as JArray;
        //已经画过封面的列数
        int rendedPages = -1;
        //正在绘画的列数
        int drawingPages = -1;
        //下一个空位
        int nextSlot = 0;

        // Holds the epoch of the previous id. The -1 start makes the first id always open a
        // chapter.
        int endPointOfLastChapter = -1;

        for (int i = 0; i < heroIdList.Count; i++)
        {
            // Each id's epoch comes from its hero config.
            int cortegeId = Convert.ToInt32(heroIdList[i]);

            //读取这个武将位的数据
            int currentChapterNum = CortegeProperty.GetCortegeConfig(cortegeId).epoch;

            //判断是否换章节
            if (currentChapterNum != endPointOfLastChapter)
            {
                //关掉最后一个空位的显示
                if (drawingPages != -1)
                {
                    // Hides the unused slots on the last page of the chapter being closed.
                    for (int j = nextSlot; j <= 18; j++)
                    {
                        dfControl emptySlot = heroPageControls[drawingPages].Find(CommonUtil.Strcat("TuJianHeroDesSlot{0}", j));
                        emptySlot.IsVisible = false;
                    }
                }

                //如果换章节换作者,注意一定不能放武将,否则drawing会出错
                endPointOfLastChapter = currentChapterNum;
                // A new chapter always starts on a fresh page whose slot 1 is the chapter cover.
                ++drawingPages;
                heroPageControls[drawingPages] = heroCoverflowPanel.AddPrefab("UIPanel/TujianUI/TuJianHeroCoverFlowSlotPanel");
                dfControl left = heroPageControls[drawingPages].Find("TuJianHeroDesSlot1");
                //图片拿不到
                dfSprite leftPic = left.Find("TuJianHeroDesSlotPic1") as dfSprite;
                // Slot 1 becomes the cover. Its sprite comes from the epoch and its "Sliced
                // Sprite" child is hidden.
                leftPic.SpriteName = epochToSprite[currentChapterNum];
                left.Find("Sliced Sprite").IsVisible = false;

                //当前是从哪一个checkbox翻页的
                ++rendedPages;
                // This two-way link lets OnHeroCheckChanged jump to a chapter's first page and
                // lets HeroPageChanged find which chapter a page belongs to.
                heroCheckboxs[rendedPages].Tag = drawingPages;
                // Every page of a chapter is tagged with that chapter's index.
                heroPageControls[drawingPages].Tag = rendedPages;

                //跳过第一个地方
                nextSlot = 2;
            }

            //换页检查, 至少保证别画在最后的空位上
            if (nextSlot >= 19)
            {
                // Slot 18 is the last one, so reaching 19 starts a continuation page.
                ++drawingPages;
                heroPageControls[drawingPages] = heroCoverflowPanel.AddPrefab("UIPanel/TujianUI/TuJianHeroCoverFlowSlotPanel");
                heroPageControls[drawingPages].Tag = rendedPages;

                // A continuation page has no cover, so its filling starts at slot 1.
                nextSlot = 1;
            }

            //画武将图片
            dfControl slotPanel = heroPageControls[drawingPages].Find(CommonUtil.Strcat("TuJianHeroDesSlot{0}", nextSlot));
            dfLabel slotNameLabel = slotPanel.Find(CommonUtil.Strcat("TuJianHeroDesSlotLabel{0}", nextSlot)) as dfLabel;
            dfSprite slotPic = slotPanel.Find(CommonUtil.Strcat("TuJianHeroDesSlotPic{0}", nextSlot)) as dfSprite;
            // The sprite's Tag carries the hero id for ShowInfo.
            slotPic.Tag = cortegeId;
            slotPic.Click += new MouseEventHandler(ShowInfo);
            unbindHero.Add(slotPic);

            // Owned heroes appear in the reply's cortege_list keyed by id text. All others are
            // greyed.
            if ((msgData["cortege_list"] as Dictionary<string, object>).ContainsKey(cortegeId.ToString()))
            {
                slotPic.IsGray = false;
            }

            else
            {
                slotPic.IsGray = true;
            }

            // Icon and name are looked up as hero objects from the id.
            CommonUtil.SetIcon(slotPic, (int)eObjectType.OT_CORTEGE, cortegeId);

            slotNameLabel.Text = CommonUtil.GetObjectName((int)eObjectType.OT_CORTEGE, cortegeId);

            ++nextSlot;
        }

        // Hides the unused slots after the last hero. This is skipped only when the list produced
        // no page at all.
        if (drawingPages != -1)
        {
            for (int i = nextSlot; i <= 18; i++)
            {
                dfControl emptySlot = heroPageControls[drawingPages].Find(CommonUtil.Strcat("TuJianHeroDesSlot{0}", i));
                emptySlot.IsVisible = false;
            }
        }
    }

    //换头像控件
    private void InitEquipSlot()
    {
        //已经画过封面的列数
        int rendedPages = -1;
        //正在绘画的列数
        int drawingPages = -1;
        //下一个空位
        int nextSlot = 0;

        // Pass 1 reads the equipment ids in element 1, and pass 2 reads the talisman ids in
        // element 2. Each pass gets its own cover page. Here rendedPages is the page index and
        // drawingPages is the chapter/checkbox index, the reverse of InitHeroSlot.
        for (int rinko = 1; rinko <= 2; rinko++)
        {
            // The cover flag is reset per pass, so each list opens a new chapter at its first kept
            // id.
            JArray equipmentList = collectorIDList[rinko] as JArray;

            //记录进入这一章节前的情况
            bool isDrawEpochHead = false;

            for (int i = 0; i < equipmentList.Count; i++)
            {
                // Entries whose text is at most one character are skipped without taking a slot.
                // For example, 7 is skipped and 1001 is kept. A list with no kept entries gets no
                // cover page.
                if (equipmentList[i].ToString().Length <= 1)
                {
                    continue;
                }
                // Convert.ToInt32 throws on text that is not numeric, so every kept entry must be
                // an integer.
                int equipmentId = Convert.ToInt32(equipmentList[i]);


                //只有开始进该章节的时候才会画章节封面
                if (!isDrawEpochHead)
                {
                    // Set once per pass, so only the first kept id of each list creates a cover.
                    isDrawEpochHead = true;

                    //** 创建章节封面 ** //
                    ++rendedPages;
                    // The total pages across both lists must not exceed 10, the length of
                    // equipPageControls.
                    equipPageControls[rendedPages] = equipCoverflowPanel.AddPrefab("UIPanel/TujianUI/TuJianEquipmentAndTalismanCoverFlowSlotPanel");
                    dfControl left = equipPageControls[rendedPages].Find("TuJianHeroDesSlot1");
                    //图片拿不到
                    dfSprite leftPic = left.Find("TuJianHeroDesSlotPic1") as dfSprite;

                    //区分装备和法宝的章节标签
                    if (rinko == 1)
                    {
                        // The equipment cover sprite is also resized and moved; the talisman cover
                        // keeps its prefab size.
                        leftPic.SpriteName = "zhuangbei";
                        leftPic.Size = new Vector2(72f, 97f);
                        leftPic.RelativePosition = new Vector2(19f, 0f);
                    }

                    else
                    {
                        leftPic.SpriteName = "fabao";
                    }

                    // The equipment page prefab names this child "Sliced Sprite 1", unlike the
                    // hero page.
                    left.Find("Sliced Sprite 1").IsVisible = false;

                    //当前是从哪一个checkbox翻页的
                    ++drawingPages;
                    // Links checkbox to first page and page to checkbox, as in the hero book.
                    // OnEquipCheckChanged and EquipPageChanged depend on this link.
                    equipCheckboxs[drawingPages].Tag = rendedPages;
                    // The first page of each pass is tagged with that pass's chapter index.
                    // Continuation pages are tagged below.
                    equipPageControls[rendedPages].Tag = drawingPages;

                    //跳过第一个地方
                    nextSlot = 2;
                }

                //页面已经画满了, 至少保证别画在最后的空位上
                if (nextSlot >= 19)
                {
                    // Slots run 1..18, so reaching 19 starts a continuation page.
                    ++rendedPages;
                    equipPageControls[rendedPages] = equipCoverflowPanel.AddPrefab("UIPanel/TujianUI/TuJianEquipmentAndTalismanCoverFlowSlotPanel");
                    equipPageControls[rendedPages].Tag = drawingPages;

                    // Continuation pages have no cover, so filling starts at slot 1.
                    nextSlot = 1;
                }

                //画装备or法宝
                dfControl slotPanel = equipPageControls[rendedPages].Find(CommonUtil.Strcat("TuJianHeroDesSlot{0}", nextSlot));
                dfLabel slotNameLabel = slotPanel.Find(CommonUtil.Strcat("TuJianHeroDesSlotLabel{0}", nextSlot)) as dfLabel;
                dfSprite slotPic = slotPanel.Find(CommonUtil.Strcat("TuJianHeroDesSlotPic{0}", nextSlot)) as dfSprite;
                // The sprite's Tag carries the item id for ShowItemInfo.
                slotPic.Tag = equipmentId;
                slotPic.Click += new MouseEventHandler(ShowItemInfo);
                unbindEquip.Add(slotPic);

                //判断是否有,是否是法宝
                if (rinko == 1)
                {
                    // Ownership is checked against equip_list in pass 1. The key check means a
                    // reply without that list greys every item.
                    if (msgData.ContainsKey("equip_list")
                        && (msgData["equip_list"] as Dictionary<string, object>).ContainsKey(equipmentId.ToString()))
                    {
                        slotPic.IsGray = false;
                    }

                    else
                    {
                        slotPic.IsGray = true;
                    }
                }

                else
                {
                    // Pass 2 checks talisman_list the same way.
                    if ((msgData.ContainsKey("talisman_list"))
                        && (msgData["talisman_list"] as Dictionary<string, object>).ContainsKey(equipmentId.ToString()))
                    {
                        slotPic.IsGray = false;
                    }

                    else
                    {
                        slotPic.IsGray = true;
                    }
                }

                // Equipment and talismans are both shown as item objects.
                CommonUtil.SetIcon(slotPic, (int)eObjectType.OT_ITEM, equipmentId, true);

                slotNameLabel.Text = CommonUtil.GetObjectName((int)eObjectType.OT_ITEM, equipmentId);

                ++nextSlot;
            }

            //统一关掉最后一个空位的显示
            if (rendedPages != -1)
            {
                // Hides trailing slots on the current last page after each pass. If the talisman
                // pass kept nothing, this repeats the hiding on the equipment pass's last page.
                for (int j = nextSlot; j <= 18; j++)
                {
                    dfControl emptySlot = equipPageControls[rendedPages].Find(CommonUtil.Strcat("TuJianHeroDesSlot{0}", j));
                    emptySlot.IsVisible = false;
                }
            }
        }
    }

    /// <summary>
    /// Builds the set view once, on the first check of tab 2. It adds one left-hand slot per
    /// combine_prize entry, marks each slot by its status, then selects the first slot.
    /// combine_status_list must hold a key "1".."n" for every entry. At least one entry is needed,
    /// because the first button is passed to ClickCombineLeftBtn.
    /// </summary>
    private void InitCombineTujian()
    {

        //改成动态生成
        combinePanel = tujianRightPanel.AddPrefab("UIPanel/TujianUI/TuJianCombinePanel");
        // Offsets the set view inside the right panel.
        combinePanel.RelativePosition = new Vector3(40f, 33f);

        // These right-side parts are shared by all sets. ClickCombineLeftBtn rebuilds their
        // contents on each selection.
        combineRightPanel = combinePanel.Find("TuJianCombineRightPanel");
        combinePrizeBtn = combineRightPanel.Find("TuJianShouJiBtn");
        combineDesPanel = combineRightPanel.Find("TuJianCombineDesPanel");
        combineMiddlePanel = combineRightPanel.Find("TuJianCombineMiddlePanel");

        //注册领奖按钮
        combinePrizeBtn.Click += new MouseEventHandler(ClickPrizeBtn);

        combineSelect = combinePanel.Find("TuJianSelectLabel") as dfLabel;

        dfControl combineLeftPanel = combinePanel.Find("TuJianCombineLeftPanel");

        //拿到相应数据结构
        combinePrize = JSONConfigManager.GetArrayConfigData("combine_prize");
        // Keys are 1-based set numbers as text, and values are status codes.
        Dictionary<string, object> combinePrizeStatus = msgData["combine_status_list"] as Dictionary<string, object>;
        dfControl firstPrize = null;

        // Entry i is shown as set i+1 in its number, name and status-key lookups.
        for (int i = 0; i < combinePrize.Count; i++)
        {

            //动态加载
            dfControl combineLeftSlot = combineLeftPanel.AddPrefab("UIPanel/TujianUI/TuJianCombineLeftSlotPanel");

            dfLabel slotLabelOne = combineLeftSlot.Find("TuJianCombineLeftSlotLabelOne") as dfLabel;
            slotLabelOne.Text = CommonUtil.Strcat("{0}.", (i + 1));

            dfLabel slotLabelTwo = combineLeftSlot.Find("TuJianCombineLeftSlotLabelTwo") as dfLabel;
            slotLabelTwo.Text = StrDict.GetStr(CommonUtil.Strcat("COMBINE_NAME_{0}",i+1));

            dfControl combineDot = combineLeftSlot.Find("TuJianCombineDot");
            dfSprite combineStatusIcon = combineLeftSlot.Find("TuJianLeftStateIcon") as dfSprite;
            dfLabel combineStatusLabel = combineLeftSlot.Find("TuJianCombineStatusLabel") as dfLabel;

            // Throws if the status list lacks this set's key.
            int combineLevel = Convert.ToInt32(combinePrizeStatus[(i+1).ToString()]);

            //判断领奖状态
            dfControl combineLeftSlotBtn = combineLeftSlot.Find("TuJianCombineLeftSlotBtn");
            // The button's Tag points at its slot panel and the slot's Tag holds the zero-based
            // index. ClickCombineLeftBtn follows both links.
            combineLeftSlot.Tag = i;
            // ClickCombineLeftBtn reads this link to reach the slot panel from the clicked button.
            combineLeftSlotBtn.Tag = combineLeftSlot;

            combineLeftSlotBtn.Click += new MouseEventHandler(ClickCombineLeftBtn);

            unbindCombineLeft.Add(combineLeftSlotBtn);

            //只赋值一次
            if (firstPrize == null)
            {
                // The first slot's button is selected when the loop ends.
                firstPrize = combineLeftSlotBtn;
            }

            // Seeds the highlight target, which ClickCombineLeftBtn resets before highlighting the
            // new slot.
            if (selectedCombineSlot == null)
            {
                selectedCombineSlot = combineLeftSlot;
            }

            // The status icon and dot are set per status. Only COMPLETE shows the dot, which
            // ReceiveResult later hides after a successful claim.
            switch (combineLevel)
            {
                // A locked set hides its name behind question marks and shows neither icon nor
                // dot.
                case (int)ePrizeStatus.NULL_STATUS:
                    combineStatusLabel.Text = "combine status null";
                    //未解锁的时候，不展示任何信息
                    slotLabelTwo.Text = "??????";
                    combineSelect.Text = "?????";

                    combineStatusIcon.SpriteName = "";
                    combineDot.IsVisible = false;
                    break;

                // A discovered set keeps its name but shows neither icon nor dot.
                case (int)ePrizeStatus.DISCOVER:
                    combineStatusLabel.Text = "combine status discover";
                    combineStatusIcon.SpriteName = "";
                    combineDot.IsVisible = false;
                    break;

                // A completed set shows the finish icon plus the dot.
                case (int)ePrizeStatus.COMPLETE:
                    combineStatusLabel.Text = "combine status complete";
                    combineStatusIcon.SpriteName = "wancheng";
                    combineDot.IsVisible = true;
                    break;

                // A set whose prize was taken keeps the finish icon but loses the dot.
                case (int)ePrizeStatus.HAS_TAKEN_PRIZE:
                    combineStatusLabel.Text = "combine status has taken prize";
                    combineStatusIcon.SpriteName = "wancheng";
                    combineDot.IsVisible = false;
                    break;
            }
        }

        // Called directly with no mouse event to render the first set on the right and highlight
        // its slot.
        ClickCombineLeftBtn(firstPrize);

    }

    /// <summary>
    /// Runs once, the first time tab 3 is checked. It builds the two side checkboxes and the
    /// coverflow, then fills the pages.
    /// </summary>
    private void InitEquipTujian()
    {
        // This side panel is a child of the right panel, unlike the hero side panel, which hangs
        // off the base panel.
        equipCheckBoxsPanel = tujianRightPanel.AddPrefab("UIPanel/TujianUI/TuJianEquipmentCheckBoxsPanel");
        equipCheckBoxsPanel.RelativePosition = new Vector2(954f, 20f);


        // Two side checkboxes: 1 is equipment and 2 is talismans.
        for (int i = 1; i <= 2; i++)
        {
            equipCheckboxs[i - 1] = equipCheckBoxsPanel.Find(CommonUtil.Strcat("Checkbox_{0}", i));
            equipCheckboxs[i - 1].Click += new MouseEventHandler(OnEquipCheckChanged);
            equipCheckIcons[i - 1] = equipCheckBoxsPanel.Find(CommonUtil.Strcat("Checkbox_{0}", i));
        }
        // Starts on page 0. EquipPageChanged reads this as the previous page.
        equipSelectedColumn = 0;
        // This sets the checkbox's visibility, not the icon's; the two entries refer to the same
        // found control.
        equipCheckboxs[equipSelectedColumn].IsVisible = true;

        equipCoverflowPanel = tujianRightPanel.AddPrefab("UIPanel/TujianUI/TuJianEquipmentAndTalismanCoverFlowPanel");
        equipCoverflowPanel.RelativePosition = new Vector2(0f, -30f);
        // Swipes report through EquipPageChanged, the same path the arrows and side checkboxes
        // use.
        equipCoverflowPanel.GetComponent<dfCoverflowCustom>().SelectedIndexChanged += new ValueChangedEventHandler<int>(EquipPageChanged);

        // Must run after the coverflow exists, because InitEquipSlot adds its pages to it.
        InitEquipSlot();
    }


    //关闭图鉴
    public void CloseTujian(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Destroying the panel's game object also destroys this component, so OnDestroy detaches
        // the handlers.
        Destroy(tujianBasicPanel.gameObject);
        // Clears the shared root so no later step can reach the closed panel through it.
        root = null;
    }

    //翻页状态
    public void ClickTujianArrow(dfControl control, dfMouseEventArgs mouseEvent)
    {

        // The coverflow index is set first and the change handler is called directly. The handler
        // reads the old index from the selected-column field before overwriting it, so this order
        // matters.
        dfCoverflowCustom coverflow;

        // Tag 1 is the right arrow (next page) and tag 2 is the left arrow (previous page), as set
        // in Init.
        int arrowTag = (int)control.Tag;
        // Only reading modes 0 and 2 are handled. The set tab hides both arrows.
        if (arrowTag == 1)
        {
            switch (readingMode)
            {
                case 0://hero
                    // The bound is the fixed last page index, not the number of pages actually
                    // built. For example, on hero page 6 the right arrow only shows the
                    // "last_page" hint.
                    if (heroSelectedColumn >= heroMaxPage)
                    {
                        CommonUtil.DisplayHint("last_page");
                        break;
                    }
                    coverflow = heroCoverflowPanel.GetComponent<dfCoverflowCustom>();
                    // Moves one page forward, e.g. from page 2 to page 3, and the label then reads
                    // "4/7".
                    coverflow.selectedIndex = heroSelectedColumn + 1;
                    // Refreshes the chapter marker and page label for the new index.
                    HeroPageChanged();
                    break;

                case 2://equip
                    if (equipSelectedColumn >= equipMaxPage)
                    {
                        CommonUtil.DisplayHint("last_page");
                        break;
                    }
                    coverflow = equipCoverflowPanel.GetComponent<dfCoverflowCustom>();
                    coverflow.selectedIndex = equipSelectedColumn + 1;
                    EquipPageChanged();
                    break;
            }
        }


        // Mirrors the forward branch, stopping at page 0 with the "first_page" hint.
        if (arrowTag == 2)
        {
            switch (readingMode)
            {
                case 0://hero
                    // On page 0 the left arrow shows the hint and leaves the index unchanged.
                    if (heroSelectedColumn <= 0)
                    {
                        CommonUtil.DisplayHint("first_page");
                        break;
                    }
                    coverflow = heroCoverflowPanel.GetComponent<dfCoverflowCustom>();
                    coverflow.selectedIndex = heroSelectedColumn - 1;
                    HeroPageChanged();
                    break;
                case 2://equip
                    if (equipSelectedColumn <= 0)
                    {
                        CommonUtil.DisplayHint("first_page");
                        break;
                    }
                    coverflow = equipCoverflowPanel.GetComponent<dfCoverflowCustom>();
                    coverflow.selectedIndex = equipSelectedColumn - 1;
                    EquipPageChanged();
                    break;
            }
        }
    }

    /// <summary>
    /// True while a prize claim is in flight, so repeated clicks send nothing until ReceiveResult
    /// clears it.
    /// </summary>
    private bool requestFlag;
    /// <summary>
    /// The slot that was selected when the claim was sent. ReceiveResult hides this slot's dot even
    /// if the user has since selected another set.
    /// </summary>
    private dfControl requestSlot;

    //点击领取藏品奖励
    public void ClickPrizeBtn(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // A claim is sent only for status 2, and only while no earlier claim is awaiting its
        // reply.
        if (combineStatus == 2 && !requestFlag)
        {
            requestFlag = true;
            // Captured before sending, because selectedCombineSlot changes as soon as another set
            // is clicked.
            requestSlot = selectedCombineSlot;

            // The reply handler is registered before the message goes out and removes itself on
            // arrival.
            MsgHandler.RegistRequestFun(eMsgRequestType.eRequest_CombinePrize,
                                           ReceiveResult);
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // The server gets the 1-based set number. For example, the third slot (Tag 2) sends
            // combine_type 3.
            dic["combine_type"] = ((int)selectedCombineSlot.Tag)+1;



            // The reply arrives later in ReceiveResult.
            Network.SendCommonMsg(eMsgEventID.MSG_COMBINE_PRIZE, dic);
        }
    }

    //点击图鉴左侧的按钮来切换截面
    public void ClickCombineLeftBtn(dfControl control, dfMouseEventArgs mouseEvent = null)
    {
        //改变上一个选中的状态
        (selectedCombineSlot.Find("ComLeftSlotBack") as dfSprite).SpriteName = "huadongtiao1_new";


        // The clicked control is the left button, and its Tag is the slot panel being selected.
        selectedCombineSlot = control.Tag as dfControl;


        //改变右侧标题
        int prizeIndex = (int)(control.Tag as dfControl).Tag;
        // The title comes from the string table by 1-based set number. A locked set replaces it
        // just below.
        combineSelect.Text = StrDict.GetStr(CommonUtil.Strcat("COMBINE_NAME_{0}", prizeIndex+1));

        //判断级别
        Dictionary<string, object> combinePrizeStatus = msgData["combine_status_list"] as Dictionary<string, object>;

        
        // Refreshes combineStatus for this set. ClickPrizeBtn and the layout below both depend on
        // it.
        combineStatus = Convert.ToInt32(combinePrizeStatus[(prizeIndex + 1).ToString()]);

        // Locked sets hide their title.
        if (combineStatus == (int)ePrizeStatus.NULL_STATUS)
        {
            combineSelect.Text = "?????";
        }

        // Both panels are shown by default. The status switch at the end hides them again for
        // locked sets.
        combineDesPanel.gameObject.SetActive(true);
        combineMiddlePanel.gameObject.SetActive(true);

        //清空之前记录的图片数量
        combineRightPanel.Find("TuJianCombineRightPicArea").Size = new Vector2(397f, 270f);

        //右侧花瓣部分
        dfControl combineheadPanel = combineRightPanel.Find("TuJianCombineRightPicArea");
        // The attribute-bonus panel and the reward panel, filled from entries [1] and [2] of the
        // set's config.
        dfControl addsPanel = combineRightPanel.Find("TuJianCombineShuXingJiaChengPanel");
        dfControl prizePanel = combineRightPanel.Find("TuJianCombineShouJiJiangLiPanel");

        //高亮
        ((control.Tag as dfControl).Find("ComLeftSlotBack") as dfSprite).SpriteName = "huadongtiao2_new";


        // Handlers on the previous set's member pictures are detached before those controls are
        // removed.
        for (int i = 0; i < unbindCombineRight.Count; i++)
        {
            unbindCombineRight[i].Click -= new MouseEventHandler(ShowInfo);
        }
        // The list now tracks only the pictures of the set being built.
        unbindCombineRight.Clear();

        //先卸载掉
        combineheadPanel.RemoveAllControl();
        // All three areas are rebuilt from scratch on each selection.
        addsPanel.RemoveAllControl();
        prizePanel.RemoveAllControl();

        // Object type text maps to a list of member ids. Members are laid out in the object's key
        // order.
        JObject membersByType = combinePrize[prizeIndex][0] as JObject;

        // One position is shared by both branches below, so item members continue from wherever
        // the hero members stopped.
        Vector2 position = new Vector2(15f, 10f);
        // Only hero and item types are drawn; any other key is skipped.
        foreach (KeyValuePair<string, JToken> iter in membersByType)
        {
            // Keys are object type numbers stored as text.
            int objectType = Convert.ToInt32(iter.Key);
            switch (objectType)
            {
                //藏品
                case (int)eObjectType.OT_CORTEGE:
                    // Counts heroes placed so far and decides the layout row.
                    int width = 0;
                    JArray headList = iter.Value as JArray;

                    // Pictures go three to a row, 140 apart. The first six fill rows at y 10 and y
                    // 140. From the seventh on, a third row at y 270 is used and the area grows to
                    // 410 high. For example, the eighth hero lands at x 155, y 270.
                    for (int i = 0; i < headList.Count; i++)
                    {
                        width++;
                        int cortegeId = Convert.ToInt32(headList[i]);
                        dfControl slotPanel = combineheadPanel.AddPrefab("UIPanel/TujianUI/TuJianCombineRightPicSlotPanel");

                        if ((msgData["cortege_list"] as Dictionary<string, object>).ContainsKey(cortegeId.ToString()))
                        {
                            slotPanel.Find("TuJianCombineSlotPic").IsGray = false;
                        }

                        else
                        {
                            slotPanel.Find("TuJianCombineSlotPic").IsGray = true;
                        }


                        // Advancing x past 350 wraps to the next row: 15, 155 and 295 are used,
                        // and the next step to 435 wraps.
                        if (width <= 6)
                        {
                            slotPanel.RelativePosition = position;
                            position.x = position.x + 140;
                            if (position.x > 350f)
                            {
                                position = new Vector2(15f, 140f);
                            }
                        }

                        else if (width >= 7)
                        {
                            // Enlarges the area for the third row. The start of this method
                            // shrinks it back to 270 on the next selection.
                            combineheadPanel.Size = new Vector2(397f, 410f);
                            // The third row is placed by index instead of advancing the shared
                            // position.
                            position = new Vector2(15f + 140 * (width - 7), 270f);
                            slotPanel.RelativePosition = position;
                        }
                        //右侧图片部分
                        dfSprite combinePic = slotPanel.Find("TuJianCombineSlotPic") as dfSprite;
                        //这个图片未解锁的时候要先展示为黑图

                        if (combineStatus != (int)ePrizeStatus.NULL_STATUS)
                        {
                            //右侧简单文字部分
                            dfLabel combinePicNameLabel = slotPanel.Find("TuJianCombinePicNameLabel") as dfLabel;
                            // Unlocked sets show each member's real name and icon, and the picture
                            // opens that hero's details.
                            combinePicNameLabel.Text = CommonUtil.GetObjectName((int)eObjectType.OT_CORTEGE,cortegeId);

                            //添加各种标志
                            CommonUtil.SetIcon(combinePic, (int)eObjectType.OT_CORTEGE, cortegeId);
                            //右侧藏品点击展示详细信息模块添加
                            dfControl combinePicBtn = slotPanel.Find("TuJianCombineSlotPic");   //鼠标摁下用那个
                            // ShowInfo reads the hero id from this Tag.
                            combinePicBtn.Tag = cortegeId;
                            combinePicBtn.Click += new MouseEventHandler(ShowInfo);
                            unbindCombineRight.Add(combinePicBtn);
                        }

                        else
                        {
                            //右侧简单文字部分
                            dfLabel combinePicNameLabel = slotPanel.Find("TuJianCombinePicNameLabel") as dfLabel;
                            combinePicNameLabel.Text = "?????";

                            // A locked set shows each member only as a quality sprite.
                            int quality = CortegeProperty.GetCortegeConfig(cortegeId).quality;

                            // The quality value must lie in 0..3.
                            combinePic.SpriteName = qualityToSprite[quality];
                            // Clears the ownership grey set above, so the quality sprite shows in
                            // colour.
                            combinePic.IsGray = false;  //不在叠图
                        }
                    }
                    break;

                //装备
                case (int)eObjectType.OT_ITEM:
                    // Item members are counted as owned against the reply's talisman_list, which
                    // must then be present.
                    JArray equipList = iter.Value as JArray;
                    for (int i = 0; i < equipList.Count; i++)
                    {
                        int equipmentId = Convert.ToInt32(equipList[i]);
                        dfControl slotPanel = combineheadPanel.AddPrefab("UIPanel/TujianUI/TuJianCombineRightPicSlotPanel");

                        // Owned items are keyed by id text; others are greyed.
                        if ((msgData["talisman_list"] as Dictionary<string, object>).ContainsKey(equipmentId.ToString()))
                        {
                            slotPanel.Find("TuJianCombineSlotPic").IsGray = false;
                        }

                        else
                        {
                            slotPanel.Find("TuJianCombineSlotPic").IsGray = true;
                        }


                        // Items advance 120 apart. Past 350 they wrap to x 110 at the top row.
                        slotPanel.RelativePosition = position;
                        position.x = position.x + 120;
                        if (position.x > 350f)
                        {
                            // The wrap goes to a fixed point, so a later wrap repeats the same
                            // spot.
                            position = new Vector2(110f, 0f);
                        }


                        //右侧简单文字部分
                        dfLabel combinePicNameLabel = slotPanel.Find("TuJianCombinePicNameLabel") as dfLabel;
                        // Item members get a name but no icon or click handler.
                        combinePicNameLabel.Text = CommonUtil.GetObjectName((int)eObjectType.OT_ITEM, equipmentId);
                    }
                    break;
            }
        }

        //搞数据
        dfLabel desOne = (dfLabel)combineRightPanel.Find("TuJianCombineLabelOne");
        // Both description labels are filled by 1-based set number, using two string-table keys.
        dfLabel desTwo = (dfLabel)combineRightPanel.Find("TuJianCombineLabelTwo");
        desOne.Text = StrDict.GetStr(CommonUtil.Strcat("COMBINE_DESC_{0}", prizeIndex + 1));
        desTwo.Text = StrDict.GetStr(CommonUtil.Strcat("combine_desc1_{0}", prizeIndex + 1));

        // Entry [2] holds the rewards, and each reward object carries object_type, attach_type and
        // attach_count.
        JArray getTwos = combinePrize[prizeIndex][2] as JArray;

        //右侧法宝排版
        Vector2 prizePanelPosition = new Vector2(0f, 60f);
        // One label per reward, stacked 35 apart from y 60.
        for (int i = 0; i < getTwos.Count; i++)
        {
            dfLabel prizePanel1 = (dfLabel)prizePanel.AddPrefab("UIPanel/TujianUI/TuJianSJJLDesLabel");

            JObject prizeDetail = (JObject)getTwos[i];

            string prizeName = "";

            // Items are named by their attach_type id, and money and gold by fixed strings. Any
            // other type leaves the name empty, so only the count shows.
            int objectType = Convert.ToInt32(prizeDetail["object_type"]);
            switch (objectType)
            {
                case (int)eObjectType.OT_ITEM:
                    prizeName = CommonUtil.GetObjectName((int)eObjectType.OT_ITEM, Convert.ToInt32(prizeDetail["attach_type"]));
                    break;

                case (int)eObjectType.OT_MONEY:
                    prizeName = StrDict.GetStr("money");
                    break;

                case (int)eObjectType.OT_GOLD:
                    prizeName = StrDict.GetStr("gold");
                    break;
            }

            // The name and count are joined with no separator.
            prizePanel1.Text = prizeName + Convert.ToInt32(prizeDetail["attach_count"]);

            // Each reward label takes the current position, which then moves 35 down for the next
            // one.
            prizePanel1.RelativePosition = prizePanelPosition;
            prizePanelPosition.y = prizePanelPosition.y + 35;
        }



        // Entry [1] holds attribute bonuses as attr_type and plus.
        JArray getOnes = combinePrize[prizeIndex][1] as JArray;
        //右侧法宝排版
        Vector2 addPanelPosition = new Vector2(15f, 60f);
        // Bonus rows also stack 35 apart, starting from (15, 60).
        for (int i = 0; i < getOnes.Count; i++)
        {
            JObject prizeDetail = (JObject)getOnes[i];
            dfControl addPanel1 = addsPanel.AddPrefab("UIPanel/TujianUI/TuJianCombineSXJCDesPanel");

            dfLabel addPanelLabelOneDes = addPanel1.Find("TuJianCombineSXJCLabelOneDes") as dfLabel;
            dfLabel addPanelLabelOneAmount = addPanel1.Find("TuJianCombineSXJCLabelOne") as dfLabel;

            //左侧属性描述
            addPanelLabelOneDes.Text = StrDict.GetStr(CommonUtil.Strcat("cortege_property_{0}", Convert.ToInt32(prizeDetail["attr_type"])));
            //右侧加减
            addPanelLabelOneAmount.Text = Convert.ToInt32(prizeDetail["plus"]).ToString();




            // Each bonus row takes the current position before it moves down.
            addPanel1.RelativePosition = addPanelPosition;
            addPanelPosition.y = addPanelPosition.y + 35;
        }

        //根据状态修改是否需要礼物
        switch (combineStatus)
        {
            // A locked set hides the description and middle panels; the claim button is left as it
            // was.
            case (int)ePrizeStatus.NULL_STATUS:
                combineDesPanel.gameObject.SetActive(false);
                combineMiddlePanel.gameObject.SetActive(false);
                break;

            // A discovered set shows the claim button greyed.
            case (int)ePrizeStatus.DISCOVER:
                combinePrizeBtn.IsVisible = true;
                combinePrizeBtn.IsGray = true;
                combineDesPanel.gameObject.SetActive(true);
                combineMiddlePanel.gameObject.SetActive(true);
                break;

            // A completed set shows the claim button in colour.
            case (int)ePrizeStatus.COMPLETE:
                combinePrizeBtn.IsVisible = true;
                combinePrizeBtn.IsGray = false;
                combineDesPanel.gameObject.SetActive(true);
                combineMiddlePanel.gameObject.SetActive(true);
                break;

            // After the prize is taken, the button is hidden.
            case (int)ePrizeStatus.HAS_TAKEN_PRIZE:
                combinePrizeBtn.IsVisible = false;
                combineDesPanel.gameObject.SetActive(true);
                combineMiddlePanel.gameObject.SetActive(true);
                break;
        }
    }

    //左侧的调试武将按钮换页
    //value代表tag点击上去执行的，改个名方便看
    public void OnHeroCheckChanged(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // InitHeroSlot stored the chapter's first page index in this Tag.
        int value = (int)control.Tag;
        dfCoverflowCustom coverflow = heroCoverflowPanel.GetComponent<dfCoverflowCustom>();
        // The index is set first, and the change handler then moves the marker from the old page's
        // chapter to the new one.
        coverflow.selectedIndex = value;
        // Called directly rather than waiting for a coverflow event.
        HeroPageChanged();
    }

    //左侧的调试武士按钮换页
    public void OnEquipCheckChanged(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Same as the hero version, but for the equipment book, whose checkbox Tags were set in
        // InitEquipSlot.
        int value = (int)control.Tag;
        dfCoverflowCustom coverflow = equipCoverflowPanel.GetComponent<dfCoverflowCustom>();
        coverflow.selectedIndex = value;
        EquipPageChanged();
    }

    //查看藏品
    public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The picture's Tag holds the hero id set when the slot was drawn.
        CommonUtil.ShowInfo((int)eObjectType.OT_CORTEGE, (int)control.Tag);
    }


    //查看装备法宝
    public void ShowItemInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The sprite's Tag holds the item id set in InitEquipSlot.
        CommonUtil.ShowInfo((int)eObjectType.OT_ITEM, (int)control.Tag);
    }

    //Tag 1左侧藏品界面，2右侧集合界面，3左侧装备界面
    public void CheckBoxChanged(dfControl control, bool value)
    {
        // Each branch shows its view when checked and hides it when unchecked.
        int tag = (int)control.Tag;
        if (tag == 1)
        {
            if (value)
            {
                // Mode 0 makes ClickTujianArrow page the hero book. The hero page label replaces
                // the equipment one.
                readingMode = 0;
                tujianRightBtn.IsVisible = true;
                tujianLeftBtn.IsVisible = true;
                pageIndexLabel.IsVisible = true;
                pageIndexLabel2.IsVisible = false;
                heroCoverflowPanel.IsVisible = true;
                heroCheckboxsPanel.IsVisible = true;
            }

            else
            {
                heroCoverflowPanel.IsVisible = false;
                heroCheckboxsPanel.IsVisible = false;
            }
        }

        // The set view has no paging, so the arrows and both page labels are hidden. readingMode
        // is left unchanged here.
        if (tag == 2)
        {
            if (value)
            {
                //关翻页
                tujianRightBtn.IsVisible = false;
                tujianLeftBtn.IsVisible = false;
                pageIndexLabel.IsVisible = false;
                pageIndexLabel2.IsVisible = false;

                // Built on the first check only. Later checks just show the existing panel.
                if (combinePanel == null)
                {
                    InitCombineTujian();
                }
                combinePanel.IsVisible = true;
            }

            else
            {
                combinePanel.IsVisible = false;
            }
        }

        // Mode 2 makes the arrows page the equipment book, which is built on its first check.
        if (tag == 3)
        {
            if (value)
            {
                // ClickTujianArrow handles 2 as the equipment mode.
                readingMode = 2;
                tujianRightBtn.IsVisible = true;
                tujianLeftBtn.IsVisible = true;
                pageIndexLabel.IsVisible = false;
                pageIndexLabel2.IsVisible = true;

                // The coverflow field doubles as the built flag for the whole equipment view.
                if (equipCoverflowPanel == null)
                {
                    InitEquipTujian();
                }

                equipCoverflowPanel.IsVisible = true;
                equipCheckBoxsPanel.IsVisible = true;
            }

            else
            {
                equipCoverflowPanel.IsVisible = false;
                equipCheckBoxsPanel.IsVisible = false;
            }


        }
    }

    #region 两个Changed

    /// <summary>
    /// Moves the chapter marker and page label to the coverflow's current index. It is used both as
    /// the SelectedIndexChanged handler and called directly after an index change, so its arguments
    /// are ignored. heroSelectedColumn must still hold the previous page on entry. Chapter 0 lights
    /// up Label_7 as well as Label_1.
    /// </summary>
    public void HeroPageChanged(object obj = null, int value = 0)
    {
        // The old page's Tag is its chapter index. That chapter's icon is hidden and its label
        // reset to the pale colour.
        int lastTag = (int)heroPageControls[heroSelectedColumn].Tag;
        heroCheckIcons[lastTag].IsVisible = false;

        dfLabel cbLabel = heroCheckboxsPanel.Find(CommonUtil.Strcat("Label_{0}", (lastTag + 1))) as dfLabel;
        // The pale colour marks unselected chapters.
        cbLabel.Color = new Color32(0xff, 0xf8, 0xdb, 0xff);

        // Chapter 0 also has a second label, Label_7, that is updated the same way.
        if (lastTag == 0)
        {
            cbLabel = heroCheckboxsPanel.Find("Label_7") as dfLabel;

            cbLabel.Color = new Color32(0xff, 0xf8, 0xdb, 0xff);
        }

        //取得当前页号
        dfCoverflowCustom coverflow = heroCoverflowPanel.GetComponent<dfCoverflowCustom>();
        // From here on heroSelectedColumn holds the new page.
        heroSelectedColumn = coverflow.selectedIndex;

        // For example, page 3 tagged with chapter 1 shows checkbox 2's icon and darkens Label_2.
        int currentTag = (int)heroPageControls[heroSelectedColumn].Tag;
        heroCheckIcons[currentTag].IsVisible = true;

        cbLabel = heroCheckboxsPanel.Find(CommonUtil.Strcat("Label_{0}", (currentTag + 1))) as dfLabel;
        // The dark brown colour marks the current chapter.
        cbLabel.Color = new Color32(0x4d, 0x27, 0x05, 0xff);

        if (currentTag == 0)
        {
            cbLabel = heroCheckboxsPanel.Find("Label_7") as dfLabel;

            cbLabel.Color = new Color32(0x4d, 0x27, 0x05, 0xff);
        }

        // The label is 1-based, so index 4 shows "5/7".
        pageIndexLabel.Text = CommonUtil.Strcat("{0}/{1}", coverflow.selectedIndex + 1, heroMaxPage + 1);
    }

    /// <summary>
    /// Equipment counterpart of HeroPageChanged. It moves only the checkbox icon, with no label
    /// colours, then updates the "n/10" label. equipSelectedColumn must still hold the previous
    /// page on entry.
    /// </summary>
    public void EquipPageChanged(object obj = null, int value = 0)
    {
        // The old page's Tag is its chapter: 0 is equipment and 1 is talismans.
        int lastTag = (int)equipPageControls[equipSelectedColumn].Tag;
        equipCheckIcons[lastTag].IsVisible = false;

        dfCoverflowCustom coverflow = equipCoverflowPanel.GetComponent<dfCoverflowCustom>();
        // From here on equipSelectedColumn holds the new page.
        equipSelectedColumn = coverflow.selectedIndex;

        int currentTag = (int)equipPageControls[equipSelectedColumn].Tag;
        equipCheckIcons[currentTag].IsVisible = true;

        // The label is 1-based against equipMaxPage + 1.
        pageIndexLabel2.Text = CommonUtil.Strcat("{0}/{1}", coverflow.selectedIndex + 1, equipMaxPage + 1);
    }
    #endregion

    /// <summary>
    /// Handles the claim reply. The handler is removed and the in-flight flag cleared on every
    /// reply, so a failed claim can be retried. On success it hides the button and the claimed
    /// slot's dot, stores status 3 in msgData so the next selection of that set reads it, and shows
    /// the set's reward list.
    /// </summary>
    public void ReceiveResult(Dictionary<string, object> msg)
    {
        // Registered only for one claim, so it is removed on arrival.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequest_CombinePrize,
                                       ReceiveResult);
        // Cleared before the response type is checked, so other response types also allow a new
        // claim.
        requestFlag = false;

        // Only the common response type counts as a successful claim.
        eLogicFlow m_iLogicPhase = (eLogicFlow)Convert.ToInt32((msg["response_type"]));
        //对领取奖励的返回进行处理
        if (m_iLogicPhase == eLogicFlow.UI_LOGIC_PHASE_COMMON)
        {
            // t_type is the 1-based set number echoed back, e.g. 3 for config entry 2.
            int combineIndex = Convert.ToInt32(msg["t_type"]);
            // The claim button is hidden as soon as the claim succeeds.
            combinePrizeBtn.IsVisible = false;
            // Uses the slot captured at send time, not the current selection.
            requestSlot.Find("TuJianCombineDot").IsVisible = false;

            (msgData["combine_status_list"] as Dictionary<string, object>)[combineIndex.ToString()] = 3;

            //展示领取到的状态
            JArray combinePrizes = combinePrize[combineIndex - 1][2] as JArray;

            // The rewards come from local config entry [2] of the claimed set, not from the reply.
            List<PrizeTable> table = new List<PrizeTable>();

            // Each reward becomes a PrizeTable of object type, attach type, count and level.
            for (int i = 0; i < combinePrizes.Count; i++)
            {
                JObject prize = combinePrizes[i] as JObject;

                PrizeTable prizeTable = new PrizeTable(Convert.ToInt32(prize["object_type"]), Convert.ToInt32(prize["attach_type"]),
                                                         Convert.ToInt32(prize["attach_count"]), Convert.ToInt32(prize["attach_level"]));

                table.Add(prizeTable);
            }
            // The popup is parented under the shared root.
            CommonUtil.DisplayPrize(root.gameObject, table, "getprice");
        }
    }

    /// <summary>
    /// Entry point for opening the catalogue. It records the parent, asks the server for collector
    /// data and shows the wait indicator. The panel itself is built only when ReceiveCreateResult
    /// gets the reply.
    /// </summary>
    public static void Create(dfControl r)
    {
        // Stored before sending, because the static reply handler needs it to add the panel.
        root = r;
        // Registered before sending, so the reply cannot arrive unhandled.
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequest_Collector,
                                       ReceiveCreateResult);

        Dictionary<string, object> dic = new Dictionary<string, object>();

        // The collector request is sent with flag 0.
        dic["flag"] = 0;
        Network.SendCommonMsg(eMsgEventID.MSG_COLLECTOR, dic);

        // The wait indicator stays up until ReceiveCreateResult stops it.
        WaitUIHandle.Start(20);
    }

    /// <summary>
    /// Builds the panel from the collector reply. The handler unregisters itself, adds the base
    /// prefab under root, attaches a new TujianUIHandle and passes it the reply, then hides the
    /// wait indicator.
    /// </summary>
    public static void ReceiveCreateResult(Dictionary<string, object> msg)
    {
        // Prints the raw reply.
        Print.P(msg);
        // Removed at once, so one Create call builds at most one panel.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequest_Collector,
                                       ReceiveCreateResult);

        //还是得拿数据啊
        dfControl backPanel = root.AddPrefab("UIPanel/TujianUI/TuJianBasicPanel");
        // The component is added at run time, so Init, not Unity's inspector, supplies all its
        // data.
        TujianUIHandle handle = backPanel.gameObject.AddComponent<TujianUIHandle>();
        // Init must run on the freshly added component before any of its handlers can fire.
        handle.Init(msg);

        // Stopped only after Init has built the hero book.
        WaitUIHandle.Stop(false);
    }
}
