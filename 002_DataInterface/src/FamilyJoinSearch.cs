/*
 * Runs the search tab of the family join panel. On lookup it clears the list and matches the
 * trimmed text as a substring of each family's name or of its Id modulo 10000. It shows at most
 * the first ten matches and records them by Id in the static FamilyInfoUIDic.
 */
using UnityEngine;
using System.Collections.Generic;

class FamilyJoinSearch : FamilyJoinBase
{
    public dfButton LookUpButton;
    public dfTextbox NameTextBox;
    public dfScrollPanel ScrollPanel;
    public static Dictionary<long, OneFamilyInfoUIHandle> FamilyInfoUIDic;//记住UI上显示的

    public static FamilyJoinSearch Create(dfControl RootPanel, dfControl MainPanel, int tIndex)
    {
        //1寻找到提示面板，2添加组件，3生成面板对象，4初始化
        dfControl ContextPanel = MainPanel.Find(CommonUtil.Strcat("{0}{1}",ContextPreStr,tIndex+1));
        FamilyJoinSearch familyJoinSearch = ContextPanel.AddComponent<FamilyJoinSearch>();

        familyJoinSearch.RootPanel = RootPanel;
        familyJoinSearch.MainPanel = MainPanel;
        familyJoinSearch.index = tIndex;
        familyJoinSearch.ContextPanel = ContextPanel;

        familyJoinSearch.Init();

        return familyJoinSearch;
    }

    private void Init()
    {
        base.Init();
       
        FindControls();
       
        LookUpButton.Click += OnLookUp;
    }

    //关闭监听事件
    void OnDestroy()
    {
        LookUpButton.Click -= OnLookUp;
        FamilyInfoUIDic = null;
    }

    private void OnLookUp(dfControl control,dfMouseEventArgs mouseEvent)
    {
        // The list is cleared before the empty check, so an empty search leaves the panel blank
        // and shows no hint.
        ScrollPanel.RemoveAllControl();

        string search = NameTextBox.Text.Trim();
        if (search.Length == 0)
        {
            return;
        }

        List<FamilyInfoBase> FamilyUIList = new List<FamilyInfoBase>();
        for(int i=0;i<FamilyInfoData.Instance.FamilyList.Count;i++)
        {
            // Example: Id 1234567 gives 4567, so searching "56" matches it; matches keep the order
            // of FamilyList.
            if(FamilyInfoData.Instance.FamilyList[i].Name.IndexOf(search) != -1 || (FamilyInfoData.Instance.FamilyList[i].Id %10000).ToString().IndexOf(search)!=-1)
            {
                FamilyUIList.Add(FamilyInfoData.Instance.FamilyList[i]);
            }
        }
        if(FamilyUIList.Count == 0)
        {
            CommonUtil.DisplayHint("family_search_tips1");
            return;
        }
        // A new dictionary is made for each search, replacing the previous one.
        FamilyInfoUIDic = new Dictionary<long, OneFamilyInfoUIHandle>();
        // sign counts the rows built and stops at 10; each row's rank number is its position among
        // the matches.
        int sign = 0;
        for(int i=0;i<FamilyUIList.Count;i++)
        {
            if (sign == 10)
            {
                break;
            }
            OneFamilyInfoUIHandle oneFamilyInfo = OneFamilyInfoUIHandle.Create(ScrollPanel,FamilyUIList[i],i+1,false);
            FamilyInfoUIDic.Add(FamilyUIList[i].Id, oneFamilyInfo);
            ++sign;
        }

    }

    // Find UI Controls.
    private void FindControls()
    {
        ScrollPanel = ContextPanel.Find("ScrollPanel") as dfScrollPanel;
        NameTextBox = ContextPanel.Find("NameTextbox") as dfTextbox;
        LookUpButton = ContextPanel.Find("LookupButton") as dfButton;
    }
}
