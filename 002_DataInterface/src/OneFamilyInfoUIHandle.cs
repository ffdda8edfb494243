/*
 * One row in a family list. Create adds the row prefab to the scroll panel, and Init fills in the
 * index, flag icon, name, level, member count and leader. With isHideApply the apply button is
 * hidden and the row is narrowed. Otherwise the button toggles between apply and cancel, chosen
 * from FamilyInfoData.Instance.OwnerAlreadyApplyIdList, and OnApplySuccess and
 * OnCancelApplySuccess swap its look.
 */
using System.Collections.Generic;
using UnityEngine;

internal class OneFamilyInfoUIHandle : MonoBehaviour
{
    public dfControl MainPanel;
    public dfSprite IconSprite;
    public dfLabel IndexLabel;
    public dfLabel NameLabel;
    public dfLabel LevelLabel;
    public dfLabel CountLabel;
    public dfButton AButton;
    public dfLabel LeadName;
    public FamilyInfoBase Info;
    public int Index;
    public bool IsHideApply;

    /// <summary>
    ///     初始化ScrollPanel需要的index标识
    /// </summary>
    /// <param name="scp"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public static OneFamilyInfoUIHandle Create(dfScrollPanel scp, FamilyInfoBase info,
                                               int index, bool isHideApply = false)
    {
        var mainPanel = scp.AddPrefab("UIPanel/Family/Common/OneFamilyInfoPanel");
        var go = mainPanel.AddComponent<OneFamilyInfoUIHandle>();
        go.MainPanel = mainPanel;
        go.Info = info;
        go.Index = index;
        go.IsHideApply = isHideApply;
        go.Init();
        return go;
    }

    public void Init()
    {
        FindControls();
        IndexLabel.Text = Index.ToString();
        // FlagID is shifted by one in the sprite name: FlagID 0 gives family_icon_1.
        IconSprite.SpriteName = CommonUtil.Strcat("family_icon_{0}", Info.FlagID + 1);
        // Only the last four digits of the Id are shown: Id 1230045 gives ID45.
        NameLabel.Text = CommonUtil.Strcat("{0}(ID{1})", Info.Name, Info.Id%10000);
        LevelLabel.Text = CommonUtil.Strcat("{0}:{1}", StrDict.GetStr("level"), Info.Level);
        CountLabel.Text = CommonUtil.Strcat("{0}:{1}/{2}", StrDict.GetStr("family_member_count"), Info.CurPersons
                                            , Info.MaxPersons);
        LeadName.Text = string.Format(StrDict.GetStr("family_leader_name"), Info.LeadName);
        if (IsHideApply)
        {
            AButton.IsVisible = false;
            MainPanel.Width = 580;
        }
        else
        {
            // A full family, with CurPersons at or above MaxPersons, only gets a red count;
            // applying is not blocked here.
            if (Info.MaxPersons <= Info.CurPersons)
            {
                CountLabel.SetColorRed();
            }
            // A clan the player has already applied to starts with the cancel look.
            if (FamilyInfoData.Instance.OwnerAlreadyApplyIdList.ContainsKey(Info.Id))
            {
                OnApplySuccess();
            }
            AButton.Click += OnApply;
        }
    }

    public void OnApplySuccess()
    {
        // Each swap checks the current background first, so calling OnApplySuccess twice, or
        // OnCancelApplySuccess on a button that is not showing cancel, changes nothing.
        if (AButton.BackgroundSprite.Equals("button2_3char"))
        {
            AButton.Text = StrDict.GetStr("cancel");
            AButton.BackgroundSprite = "button3_3char";
            AButton.PressedSprite = "button3_3char_pressed";
        }
    }

    public void OnCancelApplySuccess()
    {
        if (AButton.BackgroundSprite.Equals("button3_3char"))
        {
            AButton.Text = StrDict.GetStr("apply");
            AButton.BackgroundSprite = "button2_3char";
            AButton.PressedSprite = "button2_3char_pressed";
        }
    }

    private void OnApply(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Apply versus cancel is decided from the applied set at click time, not from the button's
        // look.
        var isCancel = FamilyInfoData.Instance.OwnerAlreadyApplyIdList.ContainsKey(Info.Id);
        // Example: CountCanApply 0 blocks a new application with a hint but still lets an existing
        // application be cancelled.
        if (Info.CountCanApply <= 0 && !isCancel)//取消申请没有计数限制
        {
            CommonUtil.DisplayHint("family_apply_cout_max_desc");
            return;
        }
        WaitUIHandle.Start(20);
        var dic = new Dictionary<string, object> {{"clan_id", Info.Id}};
        if (isCancel)
        {
            Network.SendCommonMsg(eMsgEventID.E_MSG_REQUEST_CANCEL_CLAN_APPLY, dic); //取消公会申请
        }
        else
        {
            Network.SendCommonMsg(eMsgEventID.E_MSG_REQUEST_CLAN_APPLY, dic); //申请公会
        }
    }

    private void OnDestroy()
    {
        // When IsHideApply was set, OnApply was never attached, and this removal has no effect.
        AButton.Click -= OnApply;
    }

    private void FindControls()
    {
        IconSprite = MainPanel.Find("IconSprite") as dfSprite;
        IndexLabel = MainPanel.Find("IndexLabel") as dfLabel;
        NameLabel = MainPanel.Find("NameLabel") as dfLabel;
        LevelLabel = MainPanel.Find("LevelLabel") as dfLabel;
        CountLabel = MainPanel.Find("CountLabel") as dfLabel;
        LeadName = MainPanel.Find("LeadName") as dfLabel;
        AButton = MainPanel.Find("Button") as dfButton;
    }
}
