/*
 * Fills the apply tab of the family join panel with a paged list of every family in
 * FamilyInfoData.Instance.FamilyList. Create finds the tab's ContextPanel by index, attaches the
 * component, copies the panels and index into the base fields, and calls Init. Each scroll to the
 * end adds up to ten more rows and records them by family Id in the static FamilyInfoUIDic.
 */
using UnityEngine;
using System.Collections.Generic;

class FamilyJoinApply : FamilyJoinBase
{
    public dfScrollPanel ScrollPanel;
    //加载的数据计数器
    public int CurCountIndex;
    //记住UI上显示的
    public static Dictionary<long, OneFamilyInfoUIHandle> FamilyInfoUIDic;
    //每次加载数量
    public readonly  int LoadCountPre = 10;

    /// <summary>
    /// tIndex is zero-based: 0 finds "ContextPanel_1".
    /// </summary>
    public static  FamilyJoinApply Create(dfControl RootPanel,dfControl MainPanel,int tIndex)
    {
        //1寻找到提示面板，2添加组件，3生成面板对象，4初始化
        dfControl ContextPanel = MainPanel.Find(CommonUtil.Strcat("{0}{1}",ContextPreStr,tIndex+1));
        FamilyJoinApply familyJoinApply = ContextPanel.AddComponent<FamilyJoinApply>();

        familyJoinApply.RootPanel = RootPanel;
        familyJoinApply.MainPanel = MainPanel;
        familyJoinApply.index = tIndex;
        familyJoinApply.ContextPanel = ContextPanel;

        familyJoinApply.Init();

        return familyJoinApply;
    }

    private void Init()
    {
        base.Init();

        FindControls();

        FamilyInfoUIDic = new Dictionary<long, OneFamilyInfoUIHandle>();

        CurCountIndex = 0;
        LoadMore();
        ScrollPanel.RegisterScrollEndHandler(LoadMore);  //注册下拉滚动栏的更新事件
    }

    /// <summary>
    /// Example with 23 families: the first call builds rows 0-9, the next builds 10-19, and the
    /// third clamps 30 to 23 and builds 20-22. Later calls add nothing, and a duplicate Id would
    /// make Dictionary.Add throw.
    /// </summary>
    private void LoadMore(dfControl control = null)
    {
        //计算要加载的总数
        int LoadCount = LoadCountPre + CurCountIndex;
        if (LoadCount > FamilyInfoData.Instance.FamilyList.Count)
        {
            LoadCount = FamilyInfoData.Instance.FamilyList.Count;
        }
        for (int i = CurCountIndex; i < LoadCount; i++)
        {
            OneFamilyInfoUIHandle oneFamilyInfo = OneFamilyInfoUIHandle.Create(ScrollPanel, FamilyInfoData.Instance.FamilyList[i], i + 1,false);
            FamilyInfoUIDic.Add(FamilyInfoData.Instance.FamilyList[i].Id, oneFamilyInfo);
        }
        CurCountIndex = LoadCount;
    }


    //关闭监听事件
    void OnDestroy()
    {
        // The dictionary is static, so it is dropped here when this tab is destroyed.
        FamilyInfoUIDic = null;
    }


    // Find UI Controls.
    private void FindControls()
    {
        ScrollPanel = ContextPanel.Find("ScrollPanel") as dfScrollPanel;
    }
}
