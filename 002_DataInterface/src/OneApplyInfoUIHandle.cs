/*
 * One row of the family application list. Create adds the row prefab to the scroll container scp,
 * stores the application and fills the row from it in Init. The agree and refuse buttons send the
 * same answer request for the applicant and differ only in is_passed, while clicking the icon asks
 * for the applicant's lineup. Handlers attached in Init are removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

internal class OneApplyInfoUIHandle : MonoBehaviour
{
    public dfSprite IconSprite;
    public dfButton AgreeButton;
    public dfButton RefuseButton;
    public dfLabel LevelLabel;
    public dfSprite Vip;
    public dfLabel Name;
    public dfLabel FightPower;
    /// <summary>
    /// Stored by Create but not read by this class.
    /// </summary>
    public dfControl RootPanel;
    public dfControl MainPanel;
    public FamilyApplicationInfo Info;

    public static OneApplyInfoUIHandle Create(dfControl rootPanel, dfControl scp, FamilyApplicationInfo info)
    {
        var mainPanel = scp.AddPrefab("UIPanel/Family/Common/oneApplymemberPanel");
        var go = mainPanel.AddComponent<OneApplyInfoUIHandle>();
        go.MainPanel = mainPanel;
        go.RootPanel = rootPanel;
        // Info must be set before Init, which reads it immediately.
        go.Info = info;
        go.Init();
        return go;
    }

    public void Init()
    {
        FindControls();
        CommonUtil.SetIcon(IconSprite, 4, Info.ApplicantShowType);
        LevelLabel.Text = CommonUtil.Strcat("Lv.{0}", Info.ApplicantLevel.ToString());
        if (Info.ApplicantVipLevel > 0)
        {
            // ApplicantVipLevel 15 shows "1" and "5", level 3 shows "3" with the second digit
            // hidden, and level 0 hides the whole VIP sprite.
            if (Info.ApplicantVipLevel/10 > 0)
            {
                (Vip.Find("number1") as dfSprite).SpriteName = (Info.ApplicantVipLevel/10).ToString();
                (Vip.Find("number2") as dfSprite).SpriteName = (Info.ApplicantVipLevel%10).ToString();
            }
            else
            {
                (Vip.Find("number1") as dfSprite).SpriteName = Info.ApplicantVipLevel.ToString();
                (Vip.Find("number2") as dfSprite).IsVisible = false;
            }
            Vip.IsVisible = true;
        }
        else
        {
            Vip.IsVisible = false;
        }
        Name.Text = Info.ApplicantName;

        FightPower.Text = Info.ApplicantFightPower.ToString();
        // Handlers are attached only after the row has been filled.
        AgreeButton.Click += OnAgree;
        RefuseButton.Click += OnRefuse;
        IconSprite.Click += OnLineup;
    }

    private void OnDestroy()
    {
        AgreeButton.Click -= OnAgree;
        RefuseButton.Click -= OnRefuse;
        IconSprite.Click -= OnLineup;
    }

    private void OnLineup(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CommonUtil.SendQueryLineupMsg(Info.ApplicantId);
    }

    private void OnAgree(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Each click starts the wait indicator and sends the answer; the row itself is not changed
        // here.
        WaitUIHandle.Start(20);
        var dic = new Dictionary<string, object> {{"target_id", Info.ApplicantId}, {"is_passed", true}};
        Network.SendCommonMsg(eMsgEventID.E_MSG_REQUEST_CLAN_APPLY_ANSWER, dic);
    }

    private void OnRefuse(dfControl control, dfMouseEventArgs mouseEvent)
    {
        WaitUIHandle.Start(20);
        var dic = new Dictionary<string, object> {{"target_id", Info.ApplicantId}, {"is_passed", false}};
        Network.SendCommonMsg(eMsgEventID.E_MSG_REQUEST_CLAN_APPLY_ANSWER, dic);
    }

    private void FindControls()
    {
        IconSprite = MainPanel.Find("IconSprite") as dfSprite;
        AgreeButton = MainPanel.Find("Button1") as dfButton;
        RefuseButton = MainPanel.Find("Button2") as dfButton;
        LevelLabel = MainPanel.Find("Levelnumber") as dfLabel;
        Vip = MainPanel.Find("vip") as dfSprite;
        Name = MainPanel.Find("name") as dfLabel;
        FightPower = MainPanel.Find("Fightingnumber") as dfLabel;
    }
}
