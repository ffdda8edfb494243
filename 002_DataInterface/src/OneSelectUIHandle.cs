/*
 * Builds one difficulty row for the family boss screen. Create adds the prefab, stores Index and
 * MaxIndex and runs Init. Init finds the controls, forwards each checkbox change to
 * FamilyBossUI.Instance with this row's Index, and sets the labels and the enabled state.
 */
using System;
using UnityEngine;

internal class OneSelectUIHandle : MonoBehaviour
{
    public dfCheckbox CheckBox;
    public dfLabel RecommonLevelLabel;
    public dfLabel StartLevelLabel;
    public dfLabel NanduNumber;
    public dfControl RootPanel;
    public dfControl MainPanel;
    public int Index;
    public int StartLevel;
    public int MaxIndex;
    /// <summary>
    /// Assigned after Init, so it holds the most recently created row; any row's OnDestroy clears
    /// it.
    /// </summary>
    public static OneSelectUIHandle Instance;

    public static OneSelectUIHandle Create(dfControl rootPanel, dfControl scp, int index,int MaxIndex)
    {
        var panel = scp.AddPrefab("UIPanel/Family/Common/OneFamilynandu");
        var handle = panel.AddComponent<OneSelectUIHandle>();
        handle.MainPanel = panel;
        handle.RootPanel = rootPanel;
        handle.Index = index;
        handle.MaxIndex = MaxIndex;
        handle.Init();
        Instance = handle;
        return handle;
    }


    public void Init()
    {
        FindControls();
        CheckBox.CheckChanged += CheckBoxChanged;
        Refresh();
    }

    void OnDestroy()
    {
        CheckBox.CheckChanged -= CheckBoxChanged;
        Instance = null;
    }
    //选择难度
    public void CheckBoxChanged(dfControl control, bool value)
    {
        FamilyBossUI.Instance.OnDifficultCheckBoxChange(Index);
    }

    //保留从上一个Pannel传过来难度
    public void SetCheck(bool value)
    {
        CheckBox.IsChecked = value;
    }

    public bool getCheck() {
        return CheckBox.IsChecked; 
    }

    public void Refresh()
    {

        NanduNumber.Text = Index.ToString();
        // The recommended-level text comes from a StrDict key that ends in the difficulty index.
        RecommonLevelLabel.Text = StrDict.GetStr(CommonUtil.Strcat("CLAN_BOSS_level_{0}", Index));

        //难度大于bossLevel把该难度置灰
        if (Index > MaxIndex)
        {
            // With MaxIndex 3, rows 1 to 3 stay selectable while row 4 is dimmed and disabled; the
            // job check below can still disable any row.
            MainPanel.Opacity = 0.5f;
            CheckBox.IsEnabled = false; 
        }

        //用户不是群主时，不可以点击
        if (FamilyInfoData.Instance.RoleFamilyDataObject.JobType != 4 && FamilyInfoData.Instance.RoleFamilyDataObject.JobType != 3)
        {
            // Only jobs 4 and 3 may choose a difficulty; for every other job each row's checkbox
            // is disabled.
            CheckBox.IsEnabled = false;
        }
    }

    public void FindControls()
    {
        CheckBox = MainPanel.Find("MiddleTypeCheckBox") as dfCheckbox;
        RecommonLevelLabel = MainPanel.Find("RecommonNumber") as dfLabel;
        NanduNumber = MainPanel.Find("nandunumber") as dfLabel;
    }
}
