/*
 * Runs the create-family tab. Ten icon buttons act as a single-choice selector, with an "effect"
 * child marking the chosen one. The create button checks gold, name and bulletin before sending
 * eCMRequestCreateClan with the selected icon index. It is set up through Create and Init in the
 * same way as the other join tabs.
 */
using UnityEngine;
using System.Collections.Generic;

class FamilyJoinCreate : FamilyJoinBase
{
    public dfTextbox NameTextBox;
    public dfTextbox BulletinTextBox;
    public List<dfButton> SelectIconList;
    public dfLabel NeedGoldLabel;
    /// <summary>
    /// Compared with GoldCoin in OnCreate and also shown in NeedGoldLabel.
    /// </summary>
    public  readonly int NeedGold = 500;  //创建家族所需要的钻石
    public  int CurSelectedIconIndex;     //当前选中的图标，默认为0号
    public dfButton CreateButton;

    public static FamilyJoinCreate Create(dfControl RootPanel, dfControl MainPanel, int tIndex)
    {

        //1寻找到提示面板，2添加组件，3生成面板对象，4初始化
        dfControl ContextPanel = MainPanel.Find(CommonUtil.Strcat("{0}{1}", ContextPreStr, tIndex + 1));
        FamilyJoinCreate familyJoinCreate = ContextPanel.AddComponent<FamilyJoinCreate>();

        familyJoinCreate.RootPanel = RootPanel;
        familyJoinCreate.MainPanel = MainPanel;
        familyJoinCreate.index = tIndex;
        familyJoinCreate.ContextPanel = ContextPanel;
        familyJoinCreate.Init();

        return familyJoinCreate;
    }

    private void Init()
    {
        base.Init();

        FindControls();

        CurSelectedIconIndex = 0;
        // Assumes FindControls collected exactly ten buttons; each Tag holds the zero-based index
        // that OnClickIcon reads, so "Icon_1" gets Tag 0.
        for (int i = 0; i < 10; i++)
        {
            SelectIconList[i].Tag = i;
            SelectIconList[i].Click += OnClickIcon;
        }

        // Marks the default icon 0 as selected when the tab opens.
        SelectIconList[CurSelectedIconIndex].Find("effect").IsVisible = true;
        NeedGoldLabel.Text = NeedGold.ToString();

        CreateButton.Click += OnCreate;
    }

    void OnDestroy()
    {
        // Removes the same ten handlers that Init added.
        for (int i = 0; i < 10; i++)
        {
            SelectIconList[i].Click -= OnClickIcon;
        }

        CreateButton.Click -= OnCreate;
    }

    //创建家族
    void OnCreate(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The checks run in order (gold, empty name, name longer than 7, IsHasSpecialChar false,
        // IsVaildMsg false, bulletin longer than 30), and the first to fail shows its hint and
        // sends nothing.
        if (GameData.roleProperty.GoldCoin < NeedGold)
        {
            CommonUtil.DisplayHint("less_gold");
            return;
        }

        // Both texts are trimmed first, so a name of only spaces counts as empty; lengths count
        // UTF-16 chars, and the bulletin may be empty.
        string strName = NameTextBox.Text.Trim();
        string strBlue = BulletinTextBox.Text.Trim();

        if (strName.Length == 0)
        {
            CommonUtil.DisplayHint("family_create_desc1");//家族名为空
            return;
        }
        if (strName.Length > 7)
        {
            CommonUtil.DisplayHint("family_create_desc3");//家族名称不能大于7个字
            return;
        }
        if(!CommonUtil.IsHasSpecialChar(strName))
        {
            CommonUtil.DisplayHint("family_create_desc4");
            return;
        }
        if(!CommonUtil.IsVaildMsg(strName))
        {
            CommonUtil.DisplayHint("family_create_desc5");
            return;
        }
        if (strBlue.Length > 30)
        {
            CommonUtil.DisplayHint("family_create_desc2");//布告栏内容大于30个字
            return;
        }

        // The reply to this request is not handled in this class.
        WaitUIHandle.Start(20, "wait_server_tip_default");

        Dictionary<string, object> dict;
        dict = new Dictionary<string, object>()
        {
            {"name", strName},
            {"bulletin", strBlue},
            {"icon",CurSelectedIconIndex }

        };
        Network.SendCommonMsg(eMsgEventID.eCMRequestCreateClan, dict);
    }

    void OnClickIcon(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Clicking the icon that is already selected changes nothing.
        if ((int)control.Tag == CurSelectedIconIndex)
            return;

        //消除当前绿色选中框
        SelectIconList[CurSelectedIconIndex].Find("effect").IsVisible = false;
        //添加绿色选中框
        SelectIconList[(int)control.Tag].Find("effect").IsVisible = true;
        //更新选中索引
        CurSelectedIconIndex = (int)control.Tag;
    }

    // Find UI Controls.
    private void FindControls()
    {
        BulletinTextBox = ContextPanel.Find("BulletinTextbox") as dfTextbox;
        NameTextBox = ContextPanel.Find("NameTextbox") as dfTextbox;
        NeedGoldLabel = ContextPanel.Find("NeedGoldCount") as dfLabel;
        CreateButton = ContextPanel.Find("CreateButton") as dfButton;
        SelectIconList = new List<dfButton>();
        // Button names are one-based ("Icon_1" to "Icon_10"), while list indexes and Tags are
        // zero-based.
        for (int i = 1; i <= 10; i++)
        {
            dfButton button = ContextPanel.Find("Icon_" + i) as dfButton;
            SelectIconList.Add(button);
        }
    }
}
