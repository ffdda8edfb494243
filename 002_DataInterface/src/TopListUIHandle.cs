/*
 * Shows damage rankings for one clan boss in two tabs, chosen by BossId. Tab 0 lists entries from
 * BossFamilyTopList and tab 1 from BossServerTopList. Create sets the boss and starts on tab 0.
 * Start finds the two tab buttons and panels, tags each button with its index and calls Refresh,
 * which fills both lists and gives the current tab its pressed look. OnChangeTab then swaps the
 * looks and panel visibility between tabs, restoring the old tab from the sprite and colour
 * Refresh saved.
 */
using UnityEngine;
using System.Collections.Generic;

class TopListUIHandle : MonoBehaviour
{
    public dfControl RootPanel;
    public dfControl MainPanel;
    public dfButton CloseButton;
    public dfLabel DifficultType;
    public dfLabel BossName;
    /// <summary>
    /// The boss number is 1-based. Refresh reads index BossId - 1 of both top lists and builds the
    /// name key from it.
    /// </summary>
    public int BossId;
    public static TopListUIHandle Instance;
    public List<dfControl> TabContextList;
    public List<dfButton> TabList;
    /// <summary>
    /// Index of the selected tab. TabNormalSprite and TabNormalColor hold the unpressed look saved
    /// from that tab before it was changed.
    /// </summary>
    public int CurIndex;
    public string TabNormalSprite;
    public Color32 TabNormalColor;
    
    public static TopListUIHandle Create(dfControl rootPanel,int bossId)
    {
        dfControl panel = rootPanel.AddPrefab("UIPanel/Family/Common/shanghaipaiming");
        TopListUIHandle handle = panel.AddComponent<TopListUIHandle>();
        handle.MainPanel = panel;
        handle.RootPanel = rootPanel;
        handle.BossId = bossId;
        handle.CurIndex = 0;
        Instance = handle;
        return handle;

    }
    public void Start()
    {
        FindControls();
        CloseButton.Click += OnClose;
        // The loop count of 2 matches the two buttons FindControls adds. The tag lets OnChangeTab
        // recover the index from the clicked control.
        for (int i = 0; i < 2; i++)
        {
            TabList[i].Tag = i;
            TabList[i].Click += OnChangeTab;
        }
        Refresh();
    }

    void OnDestroy()
    {
        CloseButton.Click -= OnClose;
        for (int i = 0; i < 2; i++)
        {
            TabList[i].Click -= OnChangeTab;
        }
        Instance = null;
    }

    void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Destroy(this.gameObject);
    }

    public void Refresh()
    {
        DifficultType.Text = FamilyInfoData.Instance.BossData.CurDifficultType.ToString();
        // For example, BossId 2 looks up the string CLAN_BOSS_NAME_2.
        BossName.Text = StrDict.GetStr(CommonUtil.Strcat("CLAN_BOSS_NAME_{0}", BossId));
        dfScrollPanel servrePanel = TabContextList[0].Find("ScrollPanel") as dfScrollPanel;
        for (int i = 0; i < FamilyInfoData.Instance.BossData.BossFamilyTopList[BossId-1].Count; i++)
        {
            OnePlayerInfoUIHandle.CreateFamilyList(RootPanel, servrePanel, FamilyInfoData.Instance.BossData.BossFamilyTopList[BossId - 1][i], i);
        }
        dfScrollPanel roleNameNanel = TabContextList[1].Find("ScrollPanel") as dfScrollPanel;
        for (int i = 0; i < FamilyInfoData.Instance.BossData.BossServerTopList[BossId-1].Count; i++)
        {
            OnePlayerInfoUIHandle.CreateServerList(RootPanel, roleNameNanel, FamilyInfoData.Instance.BossData.BossServerTopList[BossId - 1][i], i);
        }
        // The normal look is saved before the pressed sprite is applied so OnChangeTab can restore
        // it.
        TabNormalColor = TabList[CurIndex].TextColor;
        TabNormalSprite = TabList[CurIndex].BackgroundSprite;
        TabList[CurIndex].BackgroundSprite = TabList[CurIndex].PressedSprite;
        TabList[CurIndex].NormalBackgroundColor = TabList[CurIndex].PressedBackgroundColor;
        ChangeZOrder(CurIndex);
    }

    public void FindControls()
    {
        CloseButton = MainPanel.Find("CloseButton") as dfButton;
        DifficultType = MainPanel.Find("Nandunumber") as dfLabel;
        BossName = MainPanel.Find("Bossname") as dfLabel;
        TabContextList = new List<dfControl>();
        TabList = new List<dfButton>();
        dfControl context1 = MainPanel.Find("ContextPanel_1");
        dfControl context2 = MainPanel.Find("ContextPanel_2");
        TabContextList.Add(context1);
        TabContextList.Add(context2);

        dfButton tabButton1 = MainPanel.Find("Button_1") as dfButton;
        dfButton tabButton2 = MainPanel.Find("Button_2") as dfButton;
        TabList.Add(tabButton1);
        TabList.Add(tabButton2);
    }

    void OnChangeTab(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Clicking the selected tab does nothing. Otherwise the old tab gets its saved look and
        // its panel is hidden before the new tab's panel is shown.
        int tabIndex = (int)control.Tag;
        if (tabIndex == CurIndex)
            return;
        TabList[CurIndex].BackgroundSprite = TabNormalSprite;
        TabList[CurIndex].TextColor = TabNormalColor;
        TabContextList[CurIndex].IsVisible = false;
        TabList[tabIndex].BackgroundSprite = TabList[tabIndex].PressedSprite;
        TabList[tabIndex].TextColor = TabList[tabIndex].PressedTextColor;
        TabContextList[tabIndex].IsVisible = true;
        CurIndex = tabIndex;
        ChangeZOrder(tabIndex);
    }

    /// <summary>
    /// Raises the selected button to ZOrder 1 and drops the other to 0. Any index other than 0 or 1
    /// changes nothing.
    /// </summary>
    void ChangeZOrder(int BeSelectIndex)
    {
        switch (BeSelectIndex)
        {
            case 0:
                 TabList[0].ZOrder = 1;
				 TabList[1].ZOrder = 0;
                 break;
            case 1:
                 TabList[0].ZOrder = 0;
				 TabList[1].ZOrder = 1;
                 break;
            default:break;
        }

    }
}
