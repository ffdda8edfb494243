/*
 * Builds the family hall panel and runs its tabs. Create adds the component and hands it the panel
 * and root. Start finds the controls, builds one FamilyHallBase per tab, tags and wires each tab
 * button, and shows only the panel at CurIndex. OnChangeTab moves the pressed look and the visible
 * panel between tabs. OnAnswer is registered for the clan management answers in Start and removed
 * in OnDestroy; it closes the wait and manage popups and refreshes the lists after a successful
 * answer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The family hall, opened once the whole clan data has arrived: tab 0 the member list
/// (FamilyHallMemberList), tab 1 the clan log (FamilyHallLog), tab 2 the applications for a leader or
/// an elder (FamilyHallApplyList), built like FamilyJoinUI. The members' and applications' answers
/// (the server pushes the family's data first) refresh them; the role's own leaving returns to the city.
/// </summary>
class FamilyHallUI : MonoBehaviour
{
    public dfButton CloseButton;
    public dfControl RootPanel;
    public dfControl MainPanel;
    public dfControl FamilyHallUIPanel;
    /// <summary>
    /// Two or three entries, depending on whether Start built the applications tab.
    /// </summary>
    public List<FamilyHallBase> TabContextList;
    /// <summary>
    /// Index into TabContextList of the shown tab; Create sets it to 0 before Start reads it.
    /// </summary>
    public int CurIndex;
    /// <summary>
    /// The unpressed look is read once from the first shown tab and given back to every tab that
    /// loses selection, so all tabs are treated as sharing it.
    /// </summary>
    public string TabNormalSprite;
    public Color32 TabNormalColor;

    /// <summary>
    /// Start runs later and reads FamilyHallUIPanel, RootPanel and CurIndex, so they must be set
    /// here first.
    /// </summary>
    public static void Create(dfControl RootPanel)
    {
        dfControl panel = RootPanel.AddPrefab("UIPanel/Family/Home/FamilyHallPanel");
        FamilyHallUI handle = panel.AddComponent<FamilyHallUI>();
        handle.FamilyHallUIPanel = panel;
        handle.RootPanel = RootPanel;
        handle.CurIndex = 0;
    }

    void Start()
    {
        CloseButton = FamilyHallUIPanel.Find("CloseButton") as dfButton;
        MainPanel = FamilyHallUIPanel.Find("MainPanel");

        // The list index is each tab's Tag.
        TabContextList = new List<FamilyHallBase>();
        TabContextList.Add(FamilyHallMemberList.Create(RootPanel, MainPanel, 0));
        TabContextList.Add(FamilyHallLog.Create(RootPanel, MainPanel, 1));
        // Only a JobType of 3 or more gets the applications tab. Otherwise its button and panel
        // are hidden and the list stops at two entries, which keeps the tags at 0 and 1.
        if (FamilyInfoData.Instance.RoleFamilyDataObject.JobType >= 3)
        {
            TabContextList.Add(FamilyHallApplyList.Create(RootPanel, MainPanel, 2));
        }
        else
        {
            MainPanel.Find("Button_3").IsVisible = MainPanel.Find("ContextPanel_3").IsVisible = false;
        }
        foreach (eMsgRequestType type in answers)
        {
            MsgHandler.RegistRequestFun(type, OnAnswer);
        }

        CloseButton.Click += OnClose;
        for (int i = 0; i < TabContextList.Count; i++)
        {
            TabContextList[i].Tab.Tag = i;
            TabContextList[i].Tab.Click += OnChangeTab;
            TabContextList[i].ContextPanel.IsVisible = i == CurIndex;
        }

        // These are read before the pressed look is applied, so they hold the normal sprite and
        // color.
        TabNormalColor = TabContextList[CurIndex].Tab.TextColor;
        TabNormalSprite = TabContextList[CurIndex].Tab.BackgroundSprite;
        TabContextList[CurIndex].Tab.BackgroundSprite = TabContextList[CurIndex].Tab.PressedSprite;
        TabContextList[CurIndex].Tab.TextColor = TabContextList[CurIndex].Tab.PressedTextColor;
    }

    static readonly eMsgRequestType[] answers = { eMsgRequestType.clanDealWithApplication, eMsgRequestType.clanKickMember,
        eMsgRequestType.clanChangeRank, eMsgRequestType.clanAbdicateLeader, eMsgRequestType.clanResignManager, eMsgRequestType.clanPraiseOther };

    /// <summary>
    /// The wait indicator and manage popup are closed before the response_type check, so they also
    /// close when an answer fails (any response_type other than 0).
    /// </summary>
    void OnAnswer(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        if (ManageUIHandle.Instance != null)
        {
            GameObject.Destroy(ManageUIHandle.Instance.gameObject);
        }
        if (msg["response_type"].ToInt() != 0)
        {
            return;
        }
        // A successful clanKickMember whose target_id equals GameData.roleProperty.ID goes to
        // GameData.BeKickedOk instead of refreshing the lists.
        if (msg["target_id"].ToLong() == GameData.roleProperty.ID && msg["request_type"].ToInt() == (int)eMsgRequestType.clanKickMember)
        {
            GameData.BeKickedOk();
            return;
        }
        FamilyHallMemberList.Instance.Refresh();
        // Checked because the applications list exists only when Start built its tab.
        if (FamilyHallApplyList.Instance != null)
        {
            FamilyHallApplyList.Instance.Refresh();
        }
    }

    /// <summary>
    /// Removes every handler and click registration that Start added, so MsgHandler and the buttons
    /// stop calling into this object once it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        foreach (eMsgRequestType type in answers)
        {
            MsgHandler.UnRegistRequestFun(type, OnAnswer);
        }
        CloseButton.Click -= OnClose;
        for (int i = 0; i < TabContextList.Count; i++)
        {
            TabContextList[i].Tab.Click -= OnChangeTab;
        }
    }

    void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Example: with tab 0 shown, clicking the tab tagged 1 gives tab 0 back its normal sprite and
    /// color and hides its panel. It then presses tab 1, shows its panel and sets CurIndex to 1.
    /// Clicking the tab already shown changes nothing.
    /// </summary>
    void OnChangeTab(dfControl control, dfMouseEventArgs mouseEvent)
    {
        int index = (int)control.Tag;
        if (index == CurIndex)
        {
            return;
        }
        TabContextList[CurIndex].Tab.BackgroundSprite = TabNormalSprite;
        TabContextList[CurIndex].Tab.TextColor = TabNormalColor;
        TabContextList[CurIndex].ContextPanel.IsVisible = false;

        TabContextList[index].Tab.BackgroundSprite = TabContextList[index].Tab.PressedSprite;
        TabContextList[index].Tab.TextColor = TabContextList[index].Tab.PressedTextColor;
        TabContextList[index].ContextPanel.IsVisible = true;
        CurIndex = index;
    }
}
