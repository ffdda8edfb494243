/*
 * Shows recommended lineups from the "party_recommended" config in a three-tab panel, one tab per
 * tier, and builds each tab's content only the first time that tab is selected. Start loads all
 * bond config and calls InitPanel. InitPanel wires the close button and tab strip, fills tab 0 and
 * hides the higher tabs by player level. InitByPage adds one lineup card per config entry; hero
 * icons open hero info when the hero is owned and the hero source panel when it is not, and each
 * card's bagua button is tagged with its tab and position. BaGuaBtn_Click uses that tag to read
 * the entry back and open TuiJianBaGuaUIHandlecs with it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

class PartyTuiJianUIHandle : MonoBehaviour
{
    dfControl RootPanel;
    dfButton CloseBtn;

    /// <summary>
    /// Config object keyed by tab index as a string ("0", "1", "2"), each value a JArray of lineup
    /// entries that carry at least a "cortege_list" array.
    /// </summary>
    JObject partyRecommended;
    /// <summary>
    /// Icons subscribed to ShowInfo and to OnClickSource respectively, kept so the destroy handler
    /// can unsubscribe each one.
    /// </summary>
    List<dfControl> cortageBind = null;
    List<dfControl> sourceBind = null;

    dfTabContainer tabContainter;
    dfTabstrip tabStrip;

    Dictionary<dfControl, dfControl> FatePositionOdd = null;
    Dictionary<dfControl, dfControl> FatePositionEven = null;
    Dictionary<int, FateInfo> fateDic = new Dictionary<int, FateInfo>();

    Dictionary<int, string> epochIcon = new Dictionary<int, string>()
    {
        {0, "hongda"},
        {1, "chunqiu"},
        {2, "qinghan"},
        {3, "sanguo"},
        {4, "suitang"},
        {5, "songyuan"},
        {6, "mingqing"}
    };

    /// <summary>
    /// Maps a tab index to the name of its scroll panel inside the tab container; the indexes must
    /// match the keys of partyRecommended.
    /// </summary>
    Dictionary<int, string> partyDic = new Dictionary<int, string>()
    {
        {0, "lower_ContainerPanel" },
        {1, "advance_ContainerPanel" },
        {2, "super_ContainerPanel" }
    };

    /// <summary>
    /// One flag per tab, set once its page has been built, so TabSelect fills each page only once.
    /// </summary>
    List<bool> IsInitParty = new List<bool>()
    {
        false, false, false,
    };
    
    
    Dictionary<string, FateCombine> _fateDic = new Dictionary<string, FateCombine>();

    /// <summary>
    /// Tag stored on a card's bagua button: level is the tab index and count the card's position in
    /// that tab's array, which is enough to read the entry back from partyRecommended.
    /// </summary>
    struct Party
    {
        public int level;
        public int count;
    }

    /// <summary>
    /// Instantiates the panel prefab at the root's origin and attaches this handler; Unity then
    /// calls Start, which does all the setup.
    /// </summary>
    public static void Create(dfControl root)
    {
        dfControl panel = root.AddPrefabWithPosition("UIPanel/PartyTuiJian/PartyTuiJianBasic", new Vector3(0f, 0f, 0f));
        panel.gameObject.AddComponent<PartyTuiJianUIHandle>();
    }

    // Use this for initialization
    void Start()
    {
        // Bond config is loaded here, before any bagua panel opened from this screen reads
        // FateInfo.AllFateConfig.
        FateInfo.InitAllFateConfig();
        InitPanel();
        
    }
    /// <summary>
    /// Tab strip handler that shows the matching container page and builds it on first visit.
    /// Example: selecting tab 2 for the first time finds "super_ContainerPanel" and fills it from
    /// partyRecommended["2"], passing 2 as the page so its card tags point back to that array.
    /// </summary>
    public void TabSelect(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        tabContainter.SelectedIndex = tabStrip.SelectedIndex;
        if(IsInitParty[tabStrip.SelectedIndex] == false)
        {
            InitByPage(tabContainter.Find(partyDic[tabStrip.SelectedIndex]) as dfScrollPanel, partyRecommended[tabStrip.SelectedIndex.ToString()] as JArray, tabStrip.SelectedIndex);
        }
        IsInitParty[tabStrip.SelectedIndex] = true;
    }

    /// <summary>
    /// Detaches every handler added in InitPanel and InitByPage by walking the same bind lists.
    /// </summary>
    void OnDestory()
    {
        CloseBtn.Click -= Close;
        foreach(dfControl cortege in cortageBind)
        {
            cortege.Click -= ShowInfo;
        }
        
        foreach(dfControl cortege in sourceBind)
        {
            cortege.Click -= OnClickSource;
        }

        tabStrip.Click -= TabSelect;
    }

    public void InitPanel()
    {
        // The lists are created before any page is built, since InitByPage appends to them.
        cortageBind = new List<dfControl>();
        sourceBind = new List<dfControl>();
        RootPanel = gameObject.transform.Find("RootPanel").gameObject.GetComponent<dfControl>();
        CloseBtn = RootPanel.Find("CloseBtn") as dfButton;

        partyRecommended = JSONConfigManager.GetConfigData("party_recommended");

        tabContainter = gameObject.transform.Find("RootPanel/Tab Container").gameObject.GetComponent<dfTabContainer>();
        tabStrip = gameObject.transform.Find("RootPanel/Tabstrip").gameObject.GetComponent<dfTabstrip>();
        tabStrip.Click += TabSelect;
        CloseBtn.Click += Close;

        // Tab 0 is built eagerly and marked, so TabSelect skips it later.
        tabStrip.SelectedIndex = 0;
        InitByPage(tabContainter.Find(partyDic[0]) as dfScrollPanel, partyRecommended["0"] as JArray);
        IsInitParty[0] = true;
        // Level gating: below 60 hides the "super" tab, and below 40 also hides "advance"; at
        // level 45 only "super" is hidden.
        if(GameData.PlayerLevel < 60)
        {
            tabStrip.gameObject.FindCtl("super").SetVisible(false);
            if(GameData.PlayerLevel < 40)
            {
                tabStrip.gameObject.FindCtl("advance").SetVisible(false);
            }
        }

        // Setting 1 and then 0 leaves the container on page 0 whatever index it held, matching the
        // strip set to 0 above; the level gating is then applied again.
        tabContainter.SelectedIndex = 1;
        tabContainter.SelectedIndex = 0;

        if (GameData.PlayerLevel < 60)
        {
            tabStrip.gameObject.FindCtl("super").SetVisible(false);
            if (GameData.PlayerLevel < 40)
            {
                tabStrip.gameObject.FindCtl("advance").SetVisible(false);
            }
        }
    }

    /// <summary>
    /// Adds one PartyCombine card per entry of partyTuiJian to ContainerPanel. page becomes each
    /// card's Party.level and must be the partyRecommended key the array came from, otherwise the
    /// bagua button reads a different entry; the InitPanel call relies on the default 0.
    /// </summary>
    public void InitByPage(dfScrollPanel ContainerPanel, JArray partyTuiJian, int page = 0)
    {
        int count = 0;
        foreach (JObject party in partyTuiJian)
        {
            dfControl CortegeControl = ContainerPanel.AddPrefab("UIPanel/PartyTuiJian/PartyCombine");
            JArray CortegeList = party["cortege_list"] as JArray;
            dfButton criticalBtn = CortegeControl.gameObject.FindCtl("bagua") as dfButton;
            dfLabel partyLabel = CortegeControl.Find(@"parytyTitle") as dfLabel;
            // The title is the localized "party" string followed by the 1-based card number, so
            // the third entry ends in 3.
            partyLabel.Text = string.Format("{0}{1}", StrDict.GetStr("party"), count + 1);

            for (int j = 0; j < CortegeList.Count; j++)
            {
                int cortegeId = Convert.ToInt32(CortegeList[j]);
                // Hero j goes into child HeroIcon{j+1}, so the prefab needs as many HeroIcon
                // children as the longest cortege_list.
                dfSprite cortegeIcon = CortegeControl.gameObject.FindCtl(string.Format(@"HeroIcon{0}", j + 1)) as dfSprite;
                dfLabel cortegeLabel = cortegeIcon.Find(@"HeroName") as dfLabel;

                cortegeIcon.SetVisible(true);
                cortegeLabel.SetVisible(true);
                CommonUtil.SetIcon(cortegeIcon, (int)PropertyType.CORTEGE, cortegeId, false);
                cortegeLabel.Text = CommonUtil.GetObjectName((int)PropertyType.CORTEGE, cortegeId);
                // Unowned heroes are grayed and open the source panel, while owned ones open hero
                // info; each icon is added to the list that matches its handler.
                if (GameData.GetCortegeCountByType(cortegeId) == 0)
                {
                    cortegeIcon.IsGray = true;
                    cortegeLabel.IsGray = true;
                    cortegeIcon.Click += OnClickSource;
                    sourceBind.Add(cortegeIcon);
                }
                else
                {
                    cortegeIcon.IsGray = false;
                    cortegeLabel.IsGray = false;
                    cortegeIcon.Click += ShowInfo;
                    cortageBind.Add(cortegeIcon);
                }
                // Both click handlers cast Tag back to int to get the hero id.
                cortegeIcon.Tag = cortegeId;
            }
            criticalBtn.Click += BaGuaBtn_Click;

            // Example: on tab 1 the third entry gets level 1 and count 2, which is later read as
            // partyRecommended["1"][2].
            Party data = new Party();
            data.level = page;
            data.count = count;
            criticalBtn.Tag = data;
            count++;
        }
    }

    /// <summary>
    /// Unboxes the Party tag and passes the matching config entry to a new bagua panel created
    /// under this panel's root control.
    /// </summary>
    public void BaGuaBtn_Click(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        Party data = ((Party)(control.Tag));
        JObject JData = partyRecommended[data.level.ToString()][data.count] as JObject;
        TuiJianBaGuaUIHandlecs.Create(gameObject.GetComponent<dfControl>(), JData);
    }
    /// <summary>
    /// Destroying the GameObject removes the whole panel.
    /// </summary>
    public void Close(dfControl control = null, dfMouseEventArgs mouseEvent = null)
    {
        Destroy(gameObject);
    }
    public void ShowInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.ShowInfo((int)PropertyType.CORTEGE, (int)control.Tag);
    }
    /// <summary>
    /// Opens the panel showing where an unowned hero can be obtained, parented to RootPanel.
    /// </summary>
    private void OnClickSource(dfControl control, dfMouseEventArgs mouseEvent)
    {
        HeroSourceUIHandler.Create(RootPanel.gameObject, (int)control.Tag);
    }

}
