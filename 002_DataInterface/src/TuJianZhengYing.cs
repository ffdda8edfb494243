/*
 * Builds a paged hero gallery in a coverflow, grouped by epoch, from the preview data handed to
 * CreatePreview. Start runs InitPanel to find the controls and hook the coverflow and arrow
 * buttons, then InitPreview to group hero type ids by epoch in epochDic, then InitSlot to lay
 * those groups out as pages while recording each page's epoch in PageEpoch. The order matters
 * because each step reads what the previous one set. Page changes from either the coverflow or the
 * arrows refresh the "current/total" label, and PageChanged also moves the hidden tab strip to the
 * page's epoch. Clicking a filled slot shows that hero's info.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;
class TuJianZhengYing : MonoBehaviour
{

    //Data
    public static TuJianZhengYing instance = null;
    private JArray cortegeList;
    private Dictionary<string, object> cortegeData;
    public dfControl CoverFlowPanel;
    public dfControl TuJianCortege;
    public dfCoverflowCustom CoverflowInfo;
    public dfTabstrip TabstripCortege;
    /// <summary>
    /// PageChanged sets this to true just before it changes the tab selection.
    /// </summary>
    public bool IsPageChanged = false;
    /// <summary>
    /// Every slot subscribed to ShowInfo, kept so the handlers can be removed.
    /// </summary>
    public List<dfControl> bindingControl = new List<dfControl>();
    /// <summary>
    /// For each coverflow page, the tab index of that page's epoch, which is the epoch value minus
    /// one.
    /// </summary>
    public List<int> PageEpoch = new List<int>();
    public List<int> EpochPage = new List<int>();

    //Button

    private dfButton RightBtn;
    private dfButton LeftBtn;
    private dfLabel PageIndexLabel;
    /// <summary>
    /// After InitSlot this is the index of the last page, so pageIndex + 1 is the page count.
    /// </summary>
    private int pageIndex = 0;


    public int type;

    public int PerPage = 1;

    /// <summary>
    /// Indexed by the epochStatus value, so every key laid out must fall within 0 to 6.
    /// </summary>
    private readonly string[] epochToSprite = {"wuchaodai","chunqiu","qinhan","sanguo","suitang","songyuan","mingqing"};

    public Dictionary<epochStatus, List<int>> epochDic = new Dictionary<epochStatus, List<int>>();

    /// <summary>
    /// Supplied by CreatePreview before Start runs and read by InitPreview.
    /// </summary>
    private Dictionary<epochStatus, List<DataInterface.RecruitPreviewInfo>> previewData;

    private List<dfControl> PageControls = new List<dfControl>();

    /// <summary>
    /// Adds the gallery prefab at (160, 84) under root, attaches this component and stores the
    /// preview data it will lay out.
    /// </summary>
    public static void CreatePreview(dfControl root, Dictionary<epochStatus, List<DataInterface.RecruitPreviewInfo>> previewData)
    {
        var panel = root.AddPrefabWithPosition("UIPanel/TujianUI/TuJianCortege", new Vector3(160f, 84f));
        instance = panel.gameObject.AddComponent<TuJianZhengYing>();
        instance.previewData = previewData;
        Print.P(previewData);
        
    }

    /// <summary>
    /// Tab 0 is selected only after the pages exist.
    /// </summary>
    private void Start()
    {
        TuJianCortege = gameObject.GetComponent<dfPanel>();
        InitPanel();
        InitPreview();
        InitSlot();
        TabstripCortege.SelectedIndex = 0;
    }

    /// <summary>
    /// Keys are the indexes of overflow pages, those started when an epoch fills its page; every
    /// value is false.
    /// </summary>
    public Dictionary<int, bool> preLoad = new Dictionary<int, bool>();

    /// <summary>
    /// Clears the static instance and removes the handlers added in InitPanel and InitSlot.
    /// </summary>
    void OnDestory()
    {
        instance = null;
        CoverflowInfo.SelectedIndexChanged -= PageChanged;
        RightBtn.MouseUp -= TujianArrow;
        LeftBtn.MouseUp -= TujianArrow;
        foreach(dfControl control in bindingControl)
        {
            control.Click -= ShowInfo;
        }
    }
    

    public void InitPanel()
    {
        CoverFlowPanel = gameObject.transform.Find("CoverFlowPanel").gameObject.GetComponent<dfControl>();
        RightBtn = gameObject.transform.Find("BottomPanel/TuJianToRightBtn").gameObject.GetComponent<dfButton>();
        LeftBtn = gameObject.transform.Find("BottomPanel/TuJianToLeftBtn").gameObject.GetComponent<dfButton>();
        PageIndexLabel = gameObject.transform.Find("BottomPanel/PageIndexLabel").gameObject.GetComponent<dfLabel>();
        TabstripCortege = gameObject.transform.Find("TabstripCortege").gameObject.GetComponent<dfTabstrip>();
        CoverflowInfo = CoverFlowPanel.GetComponent<dfCoverflowCustom>();
        CoverflowInfo.SelectedIndexChanged += PageChanged;
        // The tags tell TujianArrow which way to move: 1 means right and any other value means
        // left.
        RightBtn.Tag = 1;
        RightBtn.MouseUp += TujianArrow;
        LeftBtn.Tag = 2;
        LeftBtn.MouseUp += TujianArrow;
        CoverFlowPanel.gameObject.SetActive(true);
        // The tab strip is hidden, but PageChanged still updates its selection.
        TabstripCortege.IsVisible = false;
    }

    /// <summary>
    /// Appends each preview entry's TypeId to epochDic under its epoch, extending keys that already
    /// exist. An epoch whose list is empty gets no key and therefore no page.
    /// </summary>
    public void InitPreview()
    {
        foreach (var kvp in previewData)
        {

            foreach (DataInterface.RecruitPreviewInfo previewInfo in kvp.Value)
            {
                if (epochDic.ContainsKey(kvp.Key))
                {
                    epochDic[kvp.Key].Add(previewInfo.TypeId);
                }
                else
                {
                    epochDic.Add(kvp.Key, new List<int> { previewInfo.TypeId });
                }
            }
        }
    } 

    /// <summary>
    /// Fills epochDic from the first array of the "collector_id_list" config, looking up each
    /// hero's epoch; entries go into the same dictionary InitPreview fills.
    /// </summary>
    public void InitData()
    {
        JArray JAlllist = JSONConfigManager.GetArrayConfigData("collector_id_list");
        cortegeList = JAlllist[0] as JArray;
        for (int i = 0; i < cortegeList.Count; i++)
        {
            int cortegeId = Convert.ToInt32(cortegeList[i]);
            int epoch = CortegeProperty.GetCortegeConfig(cortegeId).epoch;
            if (epochDic.ContainsKey((epochStatus)epoch))
            {
                epochDic[(epochStatus)epoch].Add(cortegeId);
            }
            else
            {
                epochDic.Add((epochStatus)epoch, new List<int> { cortegeId });   
            }
        }
    }

    /// <summary>
    /// Example: with 3 pages and page 1 selected, the label reads ". 2/3 ." and the tab becomes
    /// PageEpoch[1]; the tab is reassigned only when it differs.
    /// </summary>
    public void PageChanged(object obj = null, int value = 0)
    {
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
        if(TabstripCortege.SelectedIndex != PageEpoch[CoverflowInfo.selectedIndex])
        {
            IsPageChanged = true;
            TabstripCortege.SelectedIndex = PageEpoch[CoverflowInfo.selectedIndex];
        }
    }

    /// <summary>
    /// Moves one page per click, stopping at 0 on the left and at the last page (pageIndex) on the
    /// right.
    /// </summary>
    public void TujianArrow(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if(Convert.ToInt32(control.Tag) == 1)
        {
            //right
            if(CoverflowInfo.selectedIndex < pageIndex)
            {
                CoverflowInfo.selectedIndex = (CoverflowInfo.selectedIndex + 1);
            }
        }
        else
        {
            //left
            if(CoverflowInfo.selectedIndex > 0)
            {
                CoverflowInfo.selectedIndex = (CoverflowInfo.selectedIndex - 1);
            }
        }
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
    }
    
    /// <summary>
    /// Lays epochDic out as coverflow pages in dictionary enumeration order. Each epoch starts a
    /// new page whose slot 1 shows the epoch picture, so its heroes fill slots 2 to 18 (17 heroes);
    /// each further page for the same epoch holds up to 18 heroes starting at slot 1. Example: 40
    /// heroes give pages of 17, 18 and 5.
    /// </summary>
    public void InitSlot()
    {
        // Starts at -1 so the first epoch's increment makes it 0.
        pageIndex = -1;
        bool result = false;
        foreach (KeyValuePair<epochStatus, List<int>> kvp in epochDic)
        {
            pageIndex++;//每个时代起始一Page
            PageEpoch.Add((int)kvp.Key - 1);
            dfControl coverflowSlot = CoverFlowPanel.AddPrefab("UIPanel/TujianUI/TuJianHeroCoverFlowSlotPanel");
            dfControl SlotPanel = coverflowSlot.Find("TuJianHeroDesSlot1");
            (SlotPanel.Find("TuJianHeroDesSlotPic1") as dfSprite).SpriteName = epochToSprite[(int)kvp.Key];
            SlotPanel.Find("Sliced Sprite").IsVisible = false;

            int j = 1;
            SlotPanel.SetVisible(true);
            foreach (int cortegeId in kvp.Value)
            {
                 // j is advanced before use, so the first hero of an epoch goes into slot 2.
                 j++;
                // Past slot 18 a new page is started for the same epoch and j restarts at 1, so
                // the next hero goes into slot 1 of that page.
                if (j>18)
                {
                    pageIndex++;                    
                    coverflowSlot = CoverFlowPanel.AddPrefab("UIPanel/TujianUI/TuJianHeroCoverFlowSlotPanel");
                    SlotPanel = coverflowSlot.Find("TuJianHeroDesSlot1");	
                    (SlotPanel.Find("TuJianHeroDesSlotPic1") as dfSprite).SpriteName = epochToSprite[(int)kvp.Key];
                    SlotPanel.SetVisible(true);
                    preLoad.Add(pageIndex, result);
                    PageEpoch.Add((int)kvp.Key - 1);
                    j = 1;
                }                
                dfControl slot = coverflowSlot.Find(string.Format("TuJianHeroDesSlot{0}", j));
                slot.SetVisible(true);
                dfSprite slotPic = slot.Find(string.Format("TuJianHeroDesSlotPic{0}", j)) as dfSprite;
                dfLabel slotDes = slot.Find(string.Format("TuJianHeroDesSlotLabel{0}", j)) as dfLabel;
                // ShowInfo reads the hero id back from Tag.
                slot.Tag = cortegeId;
                slot.Click += ShowInfo;
                bindingControl.Add(slot);

                CommonUtil.SetIcon(slotPic, (int)PropertyType.CORTEGE, cortegeId, true);
                slotDes.Text = CommonUtil.GetObjectName((int)PropertyType.CORTEGE, cortegeId);

            }
        }
        PageIndexLabel.Text = string.Format(". {0}/{1} .", CoverflowInfo.selectedIndex + 1, pageIndex + 1);
    }
    public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.ShowInfo((int)PropertyType.CORTEGE, (int)control.Tag);
    }

    


}

/// <summary>
/// Data holder with a name, an active flag that starts false, a list of member ids and a list of
/// effect entries; it has no behaviour of its own.
/// </summary>
class FateCombine
{
    public string FateName;
    public bool IsActive = false;
    public List<int> CortageList;

    public List<EffectInfo> FateEffect;
}

/// <summary>
/// Data holder pairing an int-to-int map with a list of ids; it has no logic.
/// </summary>
class EffectInfo
{
    public Dictionary<int, int> EffectList;
    public List<int> CortageList;
}
