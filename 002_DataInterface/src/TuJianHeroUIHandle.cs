/*
 * Shows a paged cover-flow catalogue of heroes grouped by era, with one tab per era. Create
 * attaches the component to an existing panel and works from the server message with type 0.
 * CreatePreview instantiates the panel prefab and supplies preview lists with the caller's type,
 * and Start calls InitPreview only for a nonzero type. Start wires the controls, fills epochDic
 * with hero ids per era from the chosen source, builds empty pages for every era in InitSlot and
 * fills page 0. Other pages are filled once each by InitIcon when the cover flow, the arrows or
 * the tabs reach them, while PageEpoch and EpochPage keep pages and tabs in step.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

internal class TuJianHeroUIHandle : MonoBehaviour
{
    /// <summary>
    /// Hero slots that InitIcon subscribed to ShowInfo, kept so OnDestory can remove those
    /// handlers.
    /// </summary>
    public List<dfControl> bindingControl = new List<dfControl>();

    private JArray cortegeList;

    private Dictionary<string, object> cortegeData;

    public dfControl CoverFlowPanel;

    public dfControl TuJianCortege;

    public dfCoverflowCustom CoverflowInfo;

    public dfTabstrip TabstripCortege;

    /// <summary>
    /// Tab index for each page, stored as the era key minus one; InitIcon adds the one back to find
    /// the era's hero list.
    /// </summary>
    public List<int> PageEpoch = new List<int>();

    /// <summary>
    /// First page of each era in the order InitSlot visits epochDic; CortegeChanged reads it by tab
    /// index.
    /// </summary>
    public List<int> EpochPage = new List<int>();

    public bool IsPageChanged;

    public Dictionary<string, object> MsgData;

    /// <summary>
    /// Hero ids mapped to a flag; a false flag makes InitIcon show only a quality sprite for that
    /// hero. It is empty in preview mode.
    /// </summary>
    public Dictionary<string, object> protectData;

    /// <summary>
    /// Starts with an empty list for six eras, so each of them gets at least one page in InitSlot
    /// even with no heroes. Eras found in the data but not listed here are added as they are read.
    /// </summary>
    public Dictionary<epochStatus, List<int>> epochDic = new Dictionary<epochStatus, List<int>>
    {
        {
            epochStatus.epoch_chunqiu,
            new List<int>()
        },
        {
            epochStatus.epoch_qinhan,
            new List<int>()
        },
        {
            epochStatus.epoch_sanguo,
            new List<int>()
        },
        {
            epochStatus.epoch_suitang,
            new List<int>()
        },
        {
            epochStatus.epoch_songyuan,
            new List<int>()
        },
        {
            epochStatus.epoch_mingqing,
            new List<int>()
        }
    };

    /// <summary>
    /// Sprite shown in place of the icon for a protected hero, indexed by the hero's quality;
    /// quality 0 maps to an empty name.
    /// </summary>
    private readonly string[] qualityToSprite = new string[]
    {
        string.Empty,
        "wuhero",
        "sihero",
        "sanhero"
    };

    private dfButton RightBtn;

    private dfButton LeftBtn;

    private dfLabel PageIndexLabel;

    public int PerPage = 1;

    private int pageIndex;

    /// <summary>
    /// Page panels in page order, indexed by the same page number as preLoad and PageEpoch.
    /// </summary>
    private List<dfControl> PageControls = new List<dfControl>();

    /// <summary>
    /// Per-page flag set once InitIcon has filled the page, so its slots are not filled or
    /// subscribed twice.
    /// </summary>
    public Dictionary<int, bool> preLoad = new Dictionary<int, bool>();

    /// <summary>
    /// Picture for the first slot of an era's pages, indexed by the numeric era key.
    /// </summary>
    private readonly string[] epochToSprite = new string[]
    {
        "wuchaodai",
        "chunqiu",
        "qinhan",
        "sanguo",
        "suitang",
        "songyuan",
        "mingqing"
    };

    /// <summary>
    /// 0 selects the server-data path in Start and enables graying of heroes not owned; any other
    /// value selects InitPreview.
    /// </summary>
    public int type;

    private Dictionary<epochStatus, List<DataInterface.RecruitPreviewInfo>> previewData;

    public static TuJianHeroUIHandle instance = null;

    /// <summary>
    /// Instantiates the catalogue prefab under root at a fixed position and attaches the handler to
    /// the new panel. The preview lists and type are set right away, before Start reads them.
    /// </summary>
    public static void CreatePreview(dfControl root, Dictionary<epochStatus, List<DataInterface.RecruitPreviewInfo>> previewData, int type)
    {
        dfControl panel = root.AddPrefabWithPosition("UIPanel/TujianUI/TuJianCortege", new Vector3(160f, 84f, 0f));
        instance = panel.gameObject.AddComponent<TuJianHeroUIHandle>();
        instance.previewData = previewData;
        instance.type = type;
    }

    /// <summary>
    /// Attaches the handler to root itself in server-data mode; type 0 makes Start read MsgData.
    /// </summary>
    public static void Create(dfControl root, Dictionary<string, object> data)
    {
        Debug.Log("Create Tujian Hero");
        instance = root.gameObject.AddComponent<TuJianHeroUIHandle>();
        instance.MsgData = data;
        instance.type = 0;
    }

    /// <summary>
    /// InitPanel runs first because later steps use the controls it finds, and the data step must
    /// fill epochDic before InitSlot counts pages from it.
    /// </summary>
    private void Start()
    {
        TuJianCortege = gameObject.GetComponent<dfPanel>();
        InitPanel();
        if (type == 0)
        {
            InitData();
        }
        else
        {
            InitPreview();
        }
        InitSlot();
        TabstripCortege.SelectedIndex = 0;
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
        foreach (dfControl boundControl in bindingControl)
        {
            boundControl.Click -= ShowInfo;
        }
    }

    /// <summary>
    /// Same control lookup as the equipment catalogue but with the TabstripCortege tab strip; the
    /// right button is tagged 1 and the left 2 for TujianArrow.
    /// </summary>
    public void InitPanel()
    {
        CoverFlowPanel = gameObject.transform.Find("CoverFlowPanel").gameObject.GetComponent<dfControl>();
        RightBtn = gameObject.transform.Find("BottomPanel/TuJianToRightBtn").gameObject.GetComponent<dfButton>();
        LeftBtn = gameObject.transform.Find("BottomPanel/TuJianToLeftBtn").gameObject.GetComponent<dfButton>();
        PageIndexLabel = gameObject.transform.Find("BottomPanel/PageIndexLabel").gameObject.GetComponent<dfLabel>();
        TabstripCortege = gameObject.transform.Find("TabstripCortege").gameObject.GetComponent<dfTabstrip>();
        CoverflowInfo = CoverFlowPanel.GetComponent<dfCoverflowCustom>();
        CoverflowInfo.SelectedIndexChanged += PageChanged;
        TabstripCortege.SelectedIndexChanged += CortegeChanged;
        RightBtn.Tag = 1;
        RightBtn.MouseUp += TujianArrow;
        LeftBtn.Tag = 2;
        LeftBtn.MouseUp += TujianArrow;
        CoverFlowPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Appends each preview entry's TypeId to its era's list, keeping the given order. protectData
    /// is set empty, so every hero is clickable.
    /// </summary>
    public void InitPreview()
    {
        foreach (KeyValuePair<epochStatus, List<DataInterface.RecruitPreviewInfo>> epoch in previewData)
        {
            foreach (DataInterface.RecruitPreviewInfo previewInfo in epoch.Value)
            {
                if (epochDic.ContainsKey(epoch.Key))
                {
                    epochDic[epoch.Key].Add(previewInfo.TypeId);
                }
                else
                {
                    epochDic.Add(epoch.Key, new List<int>
                    {
                        previewInfo.TypeId
                    });
                }
            }
        }
        protectData = new Dictionary<string, object>();
    }

    /// <summary>
    /// Reads owned heroes and protected ids from the message, with an empty map when a key is
    /// missing. It then sorts the config's first id list into eras by each hero's configured epoch,
    /// keeping list order within an era.
    /// </summary>
    public void InitData()
    {
        if (MsgData.ContainsKey("cortege_list"))
        {
            cortegeData = (MsgData["cortege_list"] as Dictionary<string, object>);
        }
        else
        {
            cortegeData = new Dictionary<string, object>();
        }
        if (MsgData.ContainsKey("protect_id_list"))
        {
            protectData = (MsgData["protect_id_list"] as Dictionary<string, object>);
        }
        else
        {
            protectData = new Dictionary<string, object>();
        }
        JArray arrayConfigData = JSONConfigManager.GetArrayConfigData("collector_id_list");
        cortegeList = (arrayConfigData[0] as JArray);
        for (int i = 0; i < cortegeList.Count; i++)
        {
            int heroId = Convert.ToInt32(cortegeList[i]);
            int epoch = CortegeProperty.GetCortegeConfig(heroId).epoch;
            if (epochDic.ContainsKey((epochStatus)epoch))
            {
                epochDic[(epochStatus)epoch].Add(heroId);
            }
            else
            {
                epochDic.Add((epochStatus)epoch, new List<int>
                {
                    heroId
                });
            }
        }
    }

    /// <summary>
    /// Tab handler. A direct tab pick jumps the cover flow to that era's first page, while a tab
    /// change made by PageChanged or TujianArrow (IsPageChanged true) keeps the current page. The
    /// flag is then cleared.
    /// </summary>
    public void CortegeChanged(object obj = null, int value = 0)
    {
        if (!IsPageChanged)
        {
            CoverflowInfo.selectedIndex = EpochPage[TabstripCortege.SelectedIndex];
        }
        IsPageChanged = false;
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
        InitIcon(CoverflowInfo.selectedIndex);
    }

    /// <summary>
    /// Cover flow handler: updates the label, moves the tab to the page's era when it differs
    /// (marking it with IsPageChanged), then fills the page.
    /// </summary>
    public void PageChanged(object obj = null, int value = 0)
    {
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
        if (TabstripCortege.SelectedIndex != PageEpoch[CoverflowInfo.selectedIndex])
        {
            IsPageChanged = true;
            TabstripCortege.SelectedIndex = PageEpoch[CoverflowInfo.selectedIndex];
        }
        InitIcon(CoverflowInfo.selectedIndex);
    }

    /// <summary>
    /// Tag 1 moves right and any other tag moves left, clamped to 0..pageIndex. Because
    /// selectedIndex is written directly, this method updates the label, syncs the tab and fills
    /// the page itself.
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
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
        if (TabstripCortege.SelectedIndex != PageEpoch[CoverflowInfo.selectedIndex])
        {
            IsPageChanged = true;
            TabstripCortege.SelectedIndex = PageEpoch[CoverflowInfo.selectedIndex];
        }
        InitIcon(CoverflowInfo.selectedIndex);
    }

    /// <summary>
    /// Builds empty pages per era in epochDic iteration order. An era's first page shows the era
    /// picture in slot 1 and holds 17 heroes, and each extra page holds 18. For example, an era
    /// with 20 heroes gets two pages holding 17 and 3, and an era with none gets one page with only
    /// its picture.
    /// </summary>
    public void InitSlot()
    {
        pageIndex = -1;
        foreach (KeyValuePair<epochStatus, List<int>> epoch in epochDic)
        {
            pageIndex++;
            EpochPage.Add(pageIndex);
            PageEpoch.Add((int)(epoch.Key - 1));
            dfControl pagePanel = CoverFlowPanel.AddPrefab("UIPanel/TujianUI/TuJianHeroCoverFlowSlotPanel");
            dfControl firstSlot = pagePanel.Find("TuJianHeroDesSlot1");
            (firstSlot.Find("TuJianHeroDesSlotPic1") as dfSprite).SpriteName = epochToSprite[(int)epoch.Key];
            firstSlot.Find("Sliced Sprite").IsVisible = false;
            int slotIndex = 1;
            PageControls.Add(pagePanel);
            preLoad.Add(pageIndex, false);
            firstSlot.SetVisible(true);
            foreach (int heroId in epoch.Value)
            {
                slotIndex++;
                if (slotIndex > 18)
                {
                    pageIndex++;
                    pagePanel = CoverFlowPanel.AddPrefab("UIPanel/TujianUI/TuJianHeroCoverFlowSlotPanel");
                    firstSlot = pagePanel.Find("TuJianHeroDesSlot1");
                    (firstSlot.Find("TuJianHeroDesSlotPic1") as dfSprite).SpriteName = epochToSprite[(int)epoch.Key];
                    // 19 % 18 gives 1, which counts the hero that opened this page.
                    slotIndex %= 18;
                    PageEpoch.Add((int)(epoch.Key - 1));
                    firstSlot.SetVisible(true);
                    PageControls.Add(pagePanel);
                    preLoad.Add(pageIndex, false);
                }
            }
        }
        // Fills page 0 now; every other page waits until it is shown.
        InitIcon(0);
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
    }

    /// <summary>
    /// Fills a page once. It finds the page's era through PageEpoch and that era's first page
    /// through EpochPage, and the offset between them picks which hero entries go into slots 1..18.
    /// </summary>
    public void InitIcon(int page)
    {
        if (preLoad[page])
        {
            return;
        }
        int pageStart = 0;
        // EpochPage[PageEpoch[page]] is the era's first page, so pageStart is 18 times this page's
        // offset within the era.
        pageStart = (page - EpochPage[PageEpoch[page]]) * 18;
        int heroesOnPage = 18;
        if ((page - EpochPage[PageEpoch[page]] + 1) * 18 > epochDic[(epochStatus)(PageEpoch[page] + 1)].Count)
        {
            heroesOnPage = epochDic[(epochStatus)(PageEpoch[page] + 1)].Count - (page - EpochPage[PageEpoch[page]]) * 18;
        }
        preLoad[page] = true;
        for (int i = 1; i <= 18; i++)
        {
            // Slot i shows list entry pageStart + i - 2. On an era's first page, slot 1 is the picture
            // and slots 2..18 show entries 0..16. A page at offset k shows entries 18k - 1 to 18k
            // + 16, stopping at the end of the list.
            if (page == EpochPage[PageEpoch[page]] && i == 1)
            {
                continue;
            }
            List<int> eraHeroes = epochDic[(epochStatus)(PageEpoch[page] + 1)];
            int heroId = 0;
            if (page - EpochPage[PageEpoch[page]] == 0)
            {
                if (eraHeroes.Count <= pageStart + i - 2)
                {
                    break;
                }
                heroId = Convert.ToInt32(eraHeroes[pageStart + i - 2]);
            }
            else
            {
                if (eraHeroes.Count <= pageStart + i - 2)
                {
                    break;
                }
                heroId = Convert.ToInt32(eraHeroes[pageStart + i - 2]);
            }
            dfControl slot = PageControls[page].Find(string.Format("TuJianHeroDesSlot{0}", i));
            slot.SetVisible(true);
            dfSprite heroIcon = slot.Find(string.Format("TuJianHeroDesSlotPic{0}", i)) as dfSprite;
            dfLabel nameLabel = slot.Find(string.Format("TuJianHeroDesSlotLabel{0}", i)) as dfLabel;
            // A hero listed as protected with a false flag shows only its quality sprite and gets
            // no click handler. Every other hero becomes clickable and, in type 0, is grayed
            // unless its id is in cortege_list.
            if (protectData.ContainsKey(heroId.ToString()) && !protectData[heroId.ToString()].ToBool())
            {
                int quality = CortegeProperty.GetCortegeConfig(heroId).quality;
                heroIcon.SpriteName = qualityToSprite[quality];
            }
            else
            {
                slot.Tag = heroId;
                slot.Click += ShowInfo;
                bindingControl.Add(slot);
                if (type == 0)
                {
                    if (!cortegeData.ContainsKey(heroId.ToString()))
                    {
                        heroIcon.IsGray = true;
                    }
                    else
                    {
                        heroIcon.IsGray = false;
                    }
                }
                CommonUtil.SetIcon(heroIcon, 4, heroId);
            }
            // The name label is set for both kinds of slot.
            nameLabel.Text = CommonUtil.GetObjectName(4, heroId);
        }
    }

    /// <summary>
    /// Opens the info view for the hero id that InitIcon stored in the slot's Tag, using the same
    /// category code 4 passed to SetIcon and GetObjectName.
    /// </summary>
    public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.ShowInfo(4, (int)control.Tag);
    }
}
