/*
 * Builds a paged cover-flow catalogue of equipment and talisman items, with a tab strip that
 * follows the current category. Create attaches the component and stores the server message. Start
 * then wires the panel controls and reads the owned and protected id maps from that message, plus
 * the two id lists from the collector_id_list config. It then lays out empty page panels for both
 * categories and fills page 0. Each later page is filled by InitIcon only once, when the cover
 * flow, the arrow buttons or the tabs first reach it. PageEquipment and EquipmentPage map pages to
 * tabs and tabs to first pages, which keeps the two controls in step.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

internal class TuJianEquipmentUIHandle : MonoBehaviour
{
    public List<dfControl> bindingControlCortege = new List<dfControl>();

    /// <summary>
    /// Item slots that InitIcon subscribed to ShowInfo, kept so OnDestory can remove those handlers
    /// again.
    /// </summary>
    public List<dfControl> bindingControlItem = new List<dfControl>();

    private JArray cortegeList;

    private JArray euipmentList;

    private Dictionary<string, object> euipmentData;

    private Dictionary<string, object> talismanData;

    private JArray tailsmanList;

    private Dictionary<string, object> MsgData;

    private Dictionary<string, object> protectData;

    public dfControl CoverFlowPanel;

    public dfControl TuJianCortege;

    public dfCoverflowCustom CoverflowInfo;

    public dfTabstrip TabstripCortege;

    public bool IsPageChanged;

    private dfButton RightBtn;

    private dfButton LeftBtn;

    private dfLabel PageIndexLabel;

    /// <summary>
    /// Tab index for each page, indexed by page number: 0 for every equipment page, 1 for every
    /// talisman page.
    /// </summary>
    public List<int> PageEquipment = new List<int>();

    /// <summary>
    /// First page of each category, indexed by tab: entry 0 is page 0 and entry 1 is the first
    /// talisman page.
    /// </summary>
    public List<int> EquipmentPage = new List<int>();

    /// <summary>
    /// Per-page flag that InitIcon sets once it has filled a page, so slots are never filled twice
    /// and ShowInfo is not subscribed again.
    /// </summary>
    public Dictionary<int, bool> preLoad = new Dictionary<int, bool>();

    /// <summary>
    /// Index of the last page InitSlot built, so the total shown in the page label is pageIndex +
    /// 1.
    /// </summary>
    private int pageIndex;

    public int FirstPage = 2;

    public int PerPage = 1;

    /// <summary>
    /// Page panels in page order, indexed by the same page number as preLoad and PageEquipment.
    /// </summary>
    private List<dfControl> PageControls = new List<dfControl>();

    /// <summary>
    /// Sprite shown in place of the icon for a protected item, indexed by the item's quality;
    /// quality 0 maps to an empty name.
    /// </summary>
    private readonly string[] qualityToSprite = new string[]
    {
        string.Empty,
        "wuhero",
        "sihero",
        "sanhero"
    };

    public static TuJianEquipmentUIHandle instance = null;

    /// <summary>
    /// Adds the handler to root's game object and stores the message; Start runs afterwards, so
    /// MsgData is already set when InitData reads it.
    /// </summary>
    public static void Create(dfControl root, Dictionary<string, object> data)
    {
        instance = root.gameObject.AddComponent<TuJianEquipmentUIHandle>();
        instance.MsgData = data;
    }

    /// <summary>
    /// Clears the static instance and removes the handlers that InitPanel and InitIcon added.
    /// </summary>
    private void OnDestory()
    {
        instance = null;
        CoverflowInfo.SelectedIndexChanged -= PageChanged;
        TabstripCortege.SelectedIndexChanged -= CortegeChanged;
        RightBtn.MouseUp -= TujianArrow;
        LeftBtn.MouseUp -= TujianArrow;
        foreach (dfControl boundControl in bindingControlItem)
        {
            boundControl.Click -= ShowInfo;
        }
    }

    /// <summary>
    /// Order matters here. InitPanel finds the controls that InitSlot and InitIcon write to, and
    /// InitData loads the lists that InitIcon reads. Selecting tab 0 last syncs the cover flow to
    /// the first page, and a wait tip stays up for the whole setup.
    /// </summary>
    private void Start()
    {
        WaitUIHandle.Start(20, "wait_server_tip_default");
        TuJianCortege = gameObject.GetComponent<dfPanel>();
        InitPanel();
        InitData();
        InitSlot();
        TabstripCortege.SelectedIndex = 0;
        WaitUIHandle.Stop();
    }

    /// <summary>
    /// Looks up child controls by fixed path and hooks the cover flow, tab strip and arrow buttons.
    /// The buttons are tagged 1 for right and 2 for left so that TujianArrow can tell them apart.
    /// </summary>
    public void InitPanel()
    {
        CoverFlowPanel = gameObject.transform.Find("CoverFlowPanel").gameObject.GetComponent<dfControl>();
        RightBtn = gameObject.transform.Find("BottomPanel/TuJianToRightBtn").gameObject.GetComponent<dfButton>();
        LeftBtn = gameObject.transform.Find("BottomPanel/TuJianToLeftBtn").gameObject.GetComponent<dfButton>();
        PageIndexLabel = gameObject.transform.Find("BottomPanel/PageIndexLabel").gameObject.GetComponent<dfLabel>();
        TabstripCortege = gameObject.transform.Find("TabstripEquipment").gameObject.GetComponent<dfTabstrip>();
        CoverflowInfo = CoverFlowPanel.GetComponent<dfCoverflowCustom>();
        CoverflowInfo.SelectedIndexChanged += PageChanged;
        TabstripCortege.SelectedIndexChanged += CortegeChanged;
        RightBtn.Tag = 1;
        RightBtn.MouseUp += TujianArrow;
        LeftBtn.Tag = 2;
        LeftBtn.MouseUp += TujianArrow;
        CoverFlowPanel.gameObject.SetActive(true);
    }

    public void InitData()
    {
        // Entry 1 of the config array lists equipment ids and entry 2 talisman ids; entry 0 is not
        // read here.
        JArray collectorIdList = JSONConfigManager.GetArrayConfigData("collector_id_list");
        euipmentList = collectorIdList[1] as JArray;
        tailsmanList = collectorIdList[2] as JArray;
        // A missing key gives an empty map, so InitIcon's lookups still work. A key whose value is
        // not a Dictionary<string, object> leaves the field null after the as cast.
        if (MsgData.ContainsKey("talisman_list"))
        {
            talismanData = (MsgData["talisman_list"] as Dictionary<string, object>);
        }
        else
        {
            talismanData = new Dictionary<string, object>();
        }
        if (MsgData.ContainsKey("equip_list"))
        {
            euipmentData = (MsgData["equip_list"] as Dictionary<string, object>);
        }
        else
        {
            euipmentData = new Dictionary<string, object>();
        }
        if (MsgData.ContainsKey("protect_id_list"))
        {
            protectData = (MsgData["protect_id_list"] as Dictionary<string, object>);
        }
        else
        {
            protectData = new Dictionary<string, object>();
        }
    }

    /// <summary>
    /// Tab handler. When the tab is picked directly, the cover flow jumps to that category's first
    /// page. When PageChanged or TujianArrow set the tab, IsPageChanged is true and the current
    /// page is kept; the flag is cleared either way.
    /// </summary>
    public void CortegeChanged(object obj = null, int value = 0)
    {
        if (!IsPageChanged)
        {
            CoverflowInfo.selectedIndex = EquipmentPage[TabstripCortege.SelectedIndex];
        }
        IsPageChanged = false;
        InitIcon(CoverflowInfo.selectedIndex);
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
    }

    /// <summary>
    /// Cover flow handler: refreshes the label, moves the tab to the page's category if it differs
    /// (marking the change with IsPageChanged), then fills the page.
    /// </summary>
    public void PageChanged(object obj = null, int value = 0)
    {
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
        if (TabstripCortege.SelectedIndex != PageEquipment[CoverflowInfo.selectedIndex])
        {
            IsPageChanged = true;
            TabstripCortege.SelectedIndex = PageEquipment[CoverflowInfo.selectedIndex];
        }
        InitIcon(CoverflowInfo.selectedIndex);
    }

    /// <summary>
    /// Tag 1 moves one page right and any other tag one page left, clamped to 0..pageIndex. It
    /// writes selectedIndex directly, then fills the page, updates the label and syncs the tab
    /// itself.
    /// </summary>
    public void TujianArrow(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (Convert.ToInt32(control.Tag) == 1)
        {
            if (CoverflowInfo.selectedIndex < pageIndex)
            {
                CoverflowInfo.selectedIndex++;
            }
        }
        else if (CoverflowInfo.selectedIndex > 0)
        {
            CoverflowInfo.selectedIndex--;
        }
        InitIcon(CoverflowInfo.selectedIndex);
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
        if (TabstripCortege.SelectedIndex != PageEquipment[CoverflowInfo.selectedIndex])
        {
            IsPageChanged = true;
            TabstripCortege.SelectedIndex = PageEquipment[CoverflowInfo.selectedIndex];
        }
    }

    /// <summary>
    /// Builds the empty page panels. Each category gets a first page whose slot 1 shows the
    /// category picture, then one more page each time the running slot count passes 18. Only panels
    /// and bookkeeping are made here; InitIcon fills the slots.
    /// </summary>
    public void InitSlot()
    {
        JArray collectorIdList = JSONConfigManager.GetArrayConfigData("collector_id_list");
        pageIndex = -1;
        for (int i = 1; i <= 2; i++)
        {
            JArray categoryIds = collectorIdList[i] as JArray;
            pageIndex++;
            dfControl pagePanel = CoverFlowPanel.AddPrefab("UIPanel/TujianUI/TuJianHeroCoverFlowSlotPanel");
            dfControl firstSlot = pagePanel.Find("TuJianHeroDesSlot1");
            // Maps this first page to tab i - 1 and records it as the category's first page.
            PageEquipment.Add(i - 1);
            EquipmentPage.Add(pageIndex);
            if (i == 1)
            {
                (firstSlot.Find("TuJianHeroDesSlotPic1") as dfSprite).SpriteName = "zhuangbei";
            }
            else
            {
                (firstSlot.Find("TuJianHeroDesSlotPic1") as dfSprite).SpriteName = "fabao";
            }
            firstSlot.SetVisible(true);
            firstSlot.Find("Sliced Sprite").IsVisible = false;
            int slotNumber = 1;
            PageControls.Add(pagePanel);
            preLoad.Add(pageIndex, false);
            for (int j = 0; j < categoryIds.Count; j++)
            {
                // slotNumber counts slots on the current page, starting at 1 for the picture slot.
                // The item that pushes it to 19 opens a new page and counts as 1 there, so each
                // later page holds 18 items. For example, 40 equipment items give pages of 17, 18
                // and 5 items.
                slotNumber++;
                if (slotNumber > 18)
                {
                    pageIndex++;
                    pagePanel = CoverFlowPanel.AddPrefab("UIPanel/TujianUI/TuJianHeroCoverFlowSlotPanel");
                    firstSlot = pagePanel.Find("TuJianHeroDesSlot1");
                    if (i == 1)
                    {
                        (firstSlot.Find("TuJianHeroDesSlotPic1") as dfSprite).SpriteName = "zhuangbei";
                    }
                    else
                    {
                        (firstSlot.Find("TuJianHeroDesSlotPic1") as dfSprite).SpriteName = "fabao";
                    }
                    firstSlot.SetVisible(true);
                    slotNumber %= 18;
                    PageEquipment.Add(i - 1);
                    PageControls.Add(pagePanel);
                    preLoad.Add(pageIndex, false);
                }
            }
        }
        // Fills page 0 now; every other page waits until it is shown.
        InitIcon(0);
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
    }

    public void InitIcon(int page)
    {
        // A page already filled returns at once, so its slots do not get ShowInfo added a second
        // time.
        if (preLoad[page])
        {
            return;
        }
        int entryBase = 0;
        // Pages 0 to Count / 18 belong to equipment, as InitSlot builds them, and later pages
        // belong to talismans. entryBase is 18 times the page's offset within its category. For example,
        // with 40 equipment items, page 3 is the first talisman page and its entryBase is 0.
        if (page < euipmentList.Count / 18 + 1)
        {
            entryBase = 18 * page;
        }
        else
        {
            entryBase = 18 * (page - euipmentList.Count / 18 - 1);
        }
        preLoad[page] = true;
        for (int i = 1; i <= 18; i++)
        {
            int itemID = 0;
            // Slot i shows list entry entryBase + i - 2. On a category's first page, slot 1 holds the
            // picture and is skipped, so slots 2..18 show entries 0..16. A later page at offset k
            // shows entries 18k - 1 to 18k + 16.
            if ((page == 0 || page == euipmentList.Count / 18 + 1) && i == 1)
            {
                continue;
            }
            if (page < euipmentList.Count / 18 + 1)
            {
                if (euipmentList.Count <= entryBase + i - 2)
                {
                    break;
                }
                itemID = Convert.ToInt32(euipmentList[entryBase + i - 2]);
            }
            else
            {
                if (tailsmanList.Count <= entryBase + i - 2)
                {
                    break;
                }
                itemID = Convert.ToInt32(tailsmanList[entryBase + i - 2]);
            }
            dfControl slot = PageControls[page].Find(string.Format("TuJianHeroDesSlot{0}", i));
            slot.SetVisible(true);
            dfSprite slotPic = slot.Find(string.Format("TuJianHeroDesSlotPic{0}", i)) as dfSprite;
            dfLabel slotLabel = slot.Find(string.Format("TuJianHeroDesSlotLabel{0}", i)) as dfLabel;
            // An item listed in protect_id_list with a false value shows only its quality sprite
            // and gets no click handler. Every other item becomes clickable and is grayed unless
            // its id is in equip_list or talisman_list.
            if (protectData.ContainsKey(itemID.ToString()) && !protectData[itemID.ToString()].ToBool())
            {
                int quality = ItemProperty.GetItemConfig(itemID).quality;
                slotPic.SpriteName = qualityToSprite[quality];
            }
            else
            {
                slot.Tag = itemID;
                slot.Click += ShowInfo;
                bindingControlItem.Add(slot);
                if (!euipmentData.ContainsKey(itemID.ToString()) && !talismanData.ContainsKey(itemID.ToString()))
                {
                    slotPic.IsGray = true;
                }
                else
                {
                    slotPic.IsGray = false;
                }
                CommonUtil.SetIcon(slotPic, 5, itemID);
            }
            // The name label is set for both kinds of slot.
            slotLabel.Text = CommonUtil.GetObjectName(5, itemID);
        }
    }

    /// <summary>
    /// Opens the info view for the id that InitIcon stored in the slot's Tag, using the same
    /// category code 5 passed to SetIcon and GetObjectName.
    /// </summary>
    public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.ShowInfo(5, (int)control.Tag);
    }

    /// <summary>
    /// The values 1 and 2 match the collector_id_list indices that InitData reads for equipment and
    /// talismans.
    /// </summary>
    private enum eZhuangbei
    {
        equipment = 1,
        talisman
    }
}
