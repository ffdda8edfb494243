/*
 * Builds and runs the window for joining a family. Create adds the panel prefab and attaches this
 * component, and Start then binds the close button and main panel, builds three tab pages with
 * indices 0 to 2 (apply, search, create) and highlights the current tab. A tab click swaps
 * sprites, text colour, page visibility and z-order. While the window exists it handles server
 * replies for applying to a clan, creating one and cancelling an application. Those replies update
 * the applied-ID list in FamilyInfoData and the clan rows kept in the static dictionaries of
 * FamilyJoinApply and FamilyJoinSearch.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 家族加入UIHandle
/// </summary>
class FamilyJoinUI : MonoBehaviour
{
    public dfButton CloseButton;

    public dfControl RootPanel;
    //主面板
    public dfControl MainPanel;
    //本面板
    public dfControl FamilyJoinUIPanel;

    //参与标签列表
    public List<FamilyJoinBase> TabContextList;

    /// <summary>
    /// Position in TabContextList of the selected tab, which is also the value kept in that tab's
    /// Tag. Create sets it to 0, so the apply page opens first.
    /// </summary>
    public int CurIndex;

    //标签图片样式
    public string TabNormalSprite;
    //标签字体颜色
    public Color32 TabNormalColor;


    /// <summary>
    /// 创建家族加入UI
    /// </summary>
    /// <param name="RootPanel">父控件</param>

    public static void Create(dfControl RootPanel)
    {
        // The panel reference and parent are stored on the new component here, before Start runs,
        // because FindControls in Start searches FamilyJoinUIPanel for its children.
        dfControl FamilyJoinUIPanel = RootPanel.AddPrefab("UIPanel/Family/Join/FamilyJoinPanel");

        FamilyJoinUI newFamilyJoinUIHandle = FamilyJoinUIPanel.AddComponent<FamilyJoinUI>();
        newFamilyJoinUIHandle.FamilyJoinUIPanel = FamilyJoinUIPanel;
        newFamilyJoinUIHandle.RootPanel = RootPanel;
        newFamilyJoinUIHandle.CurIndex = 0;
    }


    void Start()
    {
        FindControls();

        TabContextList = new List<FamilyJoinBase>();
        // Each page is created with the same index as its position in TabContextList, so the Tag
        // read back in OnChangeTab selects the matching page.
        FamilyJoinApply applyPanel = FamilyJoinApply.Create(RootPanel, MainPanel, 0);
        TabContextList.Add(applyPanel);
        FamilyJoinSearch searchPanel = FamilyJoinSearch.Create(RootPanel, MainPanel, 1);
        TabContextList.Add(searchPanel);
        FamilyJoinCreate createPanel = FamilyJoinCreate.Create(RootPanel, MainPanel, 2);
        TabContextList.Add(createPanel);

        CloseButton.Click += OnClose;

        // The bound of 3 matches the three pages added above. The Tag set here is the index that
        // OnChangeTab casts back to int.
        for (int i = 0; i < 3; i++)
        {
            TabContextList[i].Tab.Tag = i;
            TabContextList[i].Tab.Click += OnChangeTab;
        }

        // The unselected style is read from the starting tab before it is switched to its pressed
        // look. OnChangeTab later gives this same sprite and colour to any tab it deselects.
        TabNormalColor = TabContextList[CurIndex].Tab.TextColor;
        TabNormalSprite = TabContextList[CurIndex].Tab.BackgroundSprite;

        TabContextList[CurIndex].Tab.BackgroundSprite = TabContextList[CurIndex].Tab.PressedSprite;
        TabContextList[CurIndex].Tab.NormalBackgroundColor = TabContextList[CurIndex].Tab.PressedBackgroundColor;
        ChangeZOrder(CurIndex);

        //注册处理服务器回复的消息
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequest_Clan_Application, RecvClanApplication);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequest_Create_Clan, RecvCreateClan);
        MsgHandler.RegistRequestFun(eMsgRequestType.eRequest_Clan_Application_Cancle, RecvCancleApplication);
    }
  
    void OnDestroy()
    {
        CloseButton.Click -= OnClose;
  		
        for (int i = 0; i < 3; i++)
        {
            TabContextList[i].Tab.Click -= OnChangeTab;
        }

        FamilySwitch.Clear();

        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequest_Clan_Application, RecvClanApplication);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequest_Create_Clan, RecvCreateClan);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eRequest_Clan_Application_Cancle, RecvCancleApplication);
    }

    //创建家族回复
    void RecvCreateClan(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        // response_type arrives as a string and is parsed, and 0 means success. On any other value
        // only the wait indicator is stopped and the window stays open.
        int response = int.Parse((msg["response_type"]) as string);
        if (response == 0)
        {
            CommonUtil.DisplayHint("family_create_success");
            // On success the join window is destroyed and the family scene is loaded.
            GameObject.Destroy(gameObject);
            SceneManager.Instance.LoadScene(GameSceneDef.family);
        }
    }

    /// <summary>
    /// 申请加入家族回复
    /// </summary>
    void RecvClanApplication(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        int response = int.Parse((msg["response_type"]) as string);
        if (response == 0)
        {
            CommonUtil.DisplayHint("family_apply_success_desc");
            long clanID = long.Parse((msg["clan_id"]) as string);
            FamilyInfoData.Instance.OwnerAlreadyApplyIdList.Add(clanID, true);
            // The clan's row is updated in both the apply and the search page, so its button
            // changes in whichever list shows it. The null checks cover a page whose dictionary
            // has not been filled.
            if (FamilyJoinApply.FamilyInfoUIDic != null && FamilyJoinApply.FamilyInfoUIDic.ContainsKey(clanID))
                FamilyJoinApply.FamilyInfoUIDic[clanID].OnApplySuccess();
            if (FamilyJoinSearch.FamilyInfoUIDic != null && FamilyJoinSearch.FamilyInfoUIDic.ContainsKey(clanID))
                FamilyJoinSearch.FamilyInfoUIDic[clanID].OnApplySuccess();
        }
        // This is checked apart from response_type, so a cooldown hint can show on either outcome.
        // For example, left_time 5400 gives 5400 / 3600 = 1 hour and (5400 % 3600) / 60 = 30
        // minutes as the two format arguments.
        if (msg.ContainsKey("left_time"))
        {
            int cooling = msg["left_time"].ToInt();
            string InfoStr1 = string.Format(StrDict.GetStr("apply_clan_cooling_time"),
                                            cooling / (60 * 60),
                                            (cooling % (60 * 60)) / 60
                                            );
            GameScriptProxy.Instance.commonProxy.DisplayHint(InfoStr1, 255, 255, 255);
        }
    }

    /// <summary>
    /// 取消申请加入家族回复
    /// </summary>
    void RecvCancleApplication(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        int response = int.Parse((msg["response_type"]) as string);
        if (response == 0)
        {
            CommonUtil.DisplayHint("family_apply_cancle_desc");
            long clanID = long.Parse((msg["clan_id"]) as string);
            // The ID is only removed when present. The rows of both pages then switch back to the
            // not-applied state.
            if (FamilyInfoData.Instance.OwnerAlreadyApplyIdList.ContainsKey(clanID))
                FamilyInfoData.Instance.OwnerAlreadyApplyIdList.Remove(clanID);
            if (FamilyJoinApply.FamilyInfoUIDic != null && FamilyJoinApply.FamilyInfoUIDic.ContainsKey(clanID))
                FamilyJoinApply.FamilyInfoUIDic[clanID].OnCancelApplySuccess();
            if (FamilyJoinSearch.FamilyInfoUIDic != null && FamilyJoinSearch.FamilyInfoUIDic.ContainsKey(clanID))
                FamilyJoinSearch.FamilyInfoUIDic[clanID].OnCancelApplySuccess();

        }
    }


    /// <summary>
    /// 绑定控件
    /// </summary>
    void FindControls()
    {
        // The close button and main panel are looked up by child name. Start calls this first
        // because the close hook and page creation need them.
        CloseButton = FamilyJoinUIPanel.Find("CloseButton") as dfButton;

        MainPanel = FamilyJoinUIPanel.Find("MainPanel");
    }
	
	
	/// <summary>
	/// 按下关闭按钮
	/// </summary>
    void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Destroying the object triggers OnDestroy, which removes the click and message handlers.
        // The shared family data is then cleared.
        GameObject.Destroy(gameObject);
        FamilyInfoData.Clear();
    }
	

    /// <summary>
    /// 切换标签
    /// </summary>
    void OnChangeTab(dfControl control, dfMouseEventArgs mouseEvent)
    {
        int index = (int)control.Tag;
        // A click on the selected tab does nothing.
        if (index == CurIndex)
        {
            return;
        }
		// The create page (index 2) needs role level 22. Below that, a hint with 22 appended is
		// shown and the selection stays the same.
		if( index == 2 && GameData.roleCortege.Level < 22 )
        {
            CommonUtil.DisplayHint(  CommonUtil.Strcat( StrDict.GetStr( "activity_less_level" ) , 22 ) );
            return;
        }

        // The old tab gets its normal style back and its page is hidden before the new one is
        // shown, so only one page is visible.
        TabContextList[CurIndex].Tab.BackgroundSprite = TabNormalSprite;
        TabContextList[CurIndex].Tab.TextColor = TabNormalColor;
        TabContextList[CurIndex].ContextPanel.IsVisible = false;

        TabContextList[index].Tab.BackgroundSprite = TabContextList[index].Tab.PressedSprite;
        TabContextList[index].Tab.TextColor = TabContextList[index].Tab.PressedTextColor;
        TabContextList[index].ContextPanel.IsVisible = true;

        CurIndex = index;

        ChangeZOrder(index);
    }

    /// <summary>
    /// 改变层级关系
    /// </summary>
    /// <param name="BeSelectIndex"> </param>
    void ChangeZOrder(int BeSelectIndex)
    {
        // The selected tab gets ZOrder 2 so it is drawn over the other two. Any index outside 0 to
        // 2 leaves the order unchanged.
        switch (BeSelectIndex)
        {
            case 0:
                TabContextList[0].Tab.ZOrder = 2;
                TabContextList[1].Tab.ZOrder = 1;
                TabContextList[2].Tab.ZOrder = 0;
                break;
            case 1:
                TabContextList[0].Tab.ZOrder = 1;
                TabContextList[1].Tab.ZOrder = 2;
                TabContextList[2].Tab.ZOrder = 0;
                break;
            case 2:
                TabContextList[0].Tab.ZOrder = 1;
                TabContextList[1].Tab.ZOrder = 0;
                TabContextList[2].Tab.ZOrder = 2;
                break;
            default:
                break;
        }
    }
}
