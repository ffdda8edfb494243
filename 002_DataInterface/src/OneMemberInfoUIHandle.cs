/*
 * Builds one row of the family member list from a prefab and keeps it in step with one
 * FamilyMemberInfo. Create adds the prefab under the scroll panel and stores the panel and member.
 * Init then resolves the child controls by name, hooks four click handlers and paints the row.
 * Refresh decides which buttons show by comparing the row's member with the current role and with
 * that role's job and praise records in FamilyInfoData, and ShowState turns the offline time into
 * text, colour and opacity. The manage button carries a tag that OnManage reads to choose between
 * leaving, resigning and opening the manage panel; leaving and resigning pass through a
 * confirmation box before their request is sent.
 */
using System.Collections.Generic;
using UnityEngine;

internal class OneMemberInfoUIHandle : MonoBehaviour
{
    public dfSprite IconSprite;
    public dfButton DianzanButton;
    public dfButton HuizanButton;
    public dfButton ManageButton;
    public dfLabel LevelLabel;
    public dfSprite JobIcon;
    public dfSprite Vip;
    public dfLabel Name;
    public dfLabel FightPower;
    public dfLabel Contribution;
    public dfLabel ContributionDay;
    public dfLabel State;
    public dfControl RootPanel;
    public dfControl MainPanel;
    public dfSprite AlreadySprite;
    /// <summary>
    /// Thresholds in seconds, compared with OfflineTime in ShowState: 2,592,000 for thirty days and
    /// 86,400 for one day.
    /// </summary>
    readonly long time30Day = 30*24*3600L;
    readonly long time24Hour = 24*3600L;
    public FamilyMemberInfo Info;

    /// <summary>
    /// Sprite name for each job number, where job 1 maps to an empty name; Refresh indexes the
    /// table directly, so JobType must be 1 to 4.
    /// </summary>
    public readonly Dictionary<int,string> JobDic = new Dictionary<int, string>()
    {
        {4,"zuzhang"},
        {3,"zhanglao"},
        {2,"jingying"},
        {1,string.Empty},
    };

    /// <summary>
    /// MainPanel and Info must be set before Init, since FindControls searches MainPanel and
    /// Refresh reads Info.
    /// </summary>
    public static OneMemberInfoUIHandle Create(dfControl rootPanel, dfControl scp, FamilyMemberInfo info)
    {
        var panel = scp.AddPrefab("UIPanel/Family/Common/oneFamilymemberPanel");
        var handle = panel.AddComponent<OneMemberInfoUIHandle>();
        handle.MainPanel = panel;
        handle.RootPanel = rootPanel;
        handle.Info = info;
        handle.Init();
        return handle;
    }


    public void Init()
    {
        FindControls();
        ManageButton.Click += OnManage;
        DianzanButton.Click += OnDianzan;
        HuizanButton.Click += OnHuizan;
        IconSprite.Click += OnFamilyInfo;
        Refresh();
    }

    /// <summary>
    /// Any control can be null after the as casts in FindControls, hence the checks before
    /// unsubscribing.
    /// </summary>
    void OnDestroy()
    {
        if (ManageButton != null)
        {
            ManageButton.Click -= OnManage;
        }

        if (DianzanButton != null)
        {
            DianzanButton.Click -= OnDianzan;
        }

        if (HuizanButton != null)
        {
            HuizanButton.Click -= OnHuizan;
        }
        if (IconSprite != null)
        {
            IconSprite.Click -= OnFamilyInfo;
        }
    }

    //点击阵型按钮
    void OnLineup(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (Info.Id == GameData.roleProperty.ID)
        {
            LineupUIHandle.Create(GameData.roleProperty, GameData.EquipCortegeList, GameData.CheerCortegeList, GameData.EquipItemList, true);
        }
        else
        {
            CommonUtil.SendQueryLineupMsg(Info.Id);
        }
    }

    /// <summary>
    /// Clicking the icon on one's own row opens the local lineup built from GameData; on any other
    /// row it opens the common info panel for that member.
    /// </summary>
    void OnFamilyInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (Info.Id == GameData.roleProperty.ID)
        {
            LineupUIHandle.Create(GameData.roleProperty, GameData.EquipCortegeList, GameData.CheerCortegeList, GameData.EquipItemList, true);
        }
        else
        {
            FamilyInfoCommonUIHandle.Create(RootPanel, Info.Id, Info.Name);
        }
    }

    /// <summary>
    /// The tag was set by Refresh. ClickOK is assigned before the box is shown, so confirming runs
    /// the matching request; a tag outside the three cases does nothing.
    /// </summary>
    void OnManage(dfControl control, dfMouseEventArgs mouseEvent)
    {
        switch ((string)control.Tag)
        {
            case "exit":
                MessageBoxUIHandle.ClickOK = DoExit;
                MessageBoxUIHandle.ShowMessageBox("family_operate_remind_desc1", "tip_title");
                break;
            case "resign":
                MessageBoxUIHandle.ClickOK = DoResign;
                MessageBoxUIHandle.ShowMessageBox("family_operate_remind_desc3", "tip_title");
                break;
            case "manage":
                ManageUIHandle.Create(RootPanel, Info);
                break;

        }
    }

    /// <summary>
    /// Sends message 1960 with the current role itself as target_id.
    /// </summary>
    void DoExit()
    {
        WaitUIHandle.Start();
        Dictionary<string, object> msg = new Dictionary<string, object>()
        {
            {"target_id",GameData.roleProperty.ID},
        };

        Network.SendCommonMsg((eMsgEventID)1960, msg);
    }

    /// <summary>
    /// Sends message 1965 with flag set to 1 and no target.
    /// </summary>
    void DoResign()
    {
        WaitUIHandle.Start();
        Dictionary<string, object> msg = new Dictionary<string, object>()
        {
            {"flag",1},
        };

        Network.SendCommonMsg((eMsgEventID)1965, msg);
    }

    //点击回赞按钮
    void OnHuizan(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Opens the reply-praise panel; Refresh shows this button only on the current role's own
        // row.
        FamilyReplyZanUIHandle.Create(RootPanel);
    }

    //点击赞按钮
    void OnDianzan(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Sends message 1953 with this row's member as target_id.
        WaitUIHandle.Start();
        Dictionary<string, object> msg = new Dictionary<string, object>()
        {
            {"target_id",Info.Id},
        };

        Network.SendCommonMsg((eMsgEventID)1953, msg);
    }

    /// <summary>
    /// On one's own row only the reply-praise button shows. On other rows the praise button shows
    /// until PraiseDic holds this member's Id, after which the already-praised sprite takes its
    /// place.
    /// </summary>
    public void Refresh()
    {
        CommonUtil.SetIcon(IconSprite, 4, Info.ShowType);
        LevelLabel.Text = CommonUtil.Strcat("Lv.{0}", Info.Level);
        JobIcon.SpriteName = JobDic[Info.JobType];

        if (GameData.roleProperty.ID == Info.Id)
        {
            HuizanButton.IsVisible = true;
            DianzanButton.IsVisible = false;
            AlreadySprite.IsVisible = false;
        }
        else
        {
            HuizanButton.IsVisible = false;
            if (FamilyInfoData.Instance.RoleFamilyDataObject.PraiseDic.ContainsKey(Info.Id))
            {
                DianzanButton.IsVisible = false;
                AlreadySprite.IsVisible = true;
            }
            else
            {
                DianzanButton.IsVisible = true;
                AlreadySprite.IsVisible = false;
            }
        }

        State.SetRelativePositionY(5);
        //设置Manage按钮
        if (Info.Id == GameData.roleProperty.ID)
        {
            // On one's own row, job 1 or 2 offers exit and job 3 offers resign. Any other job
            // hides the button, unless the member list holds exactly one entry, in which case exit
            // is offered.
            if (
                FamilyInfoData.Instance.RoleFamilyDataObject.JobType == 1
                ||
                FamilyInfoData.Instance.RoleFamilyDataObject.JobType == 2
                )
            {
                ManageButton.IsVisible = true;
                ManageButton.Tag = "exit";
                ManageButton.Text = "exit";
            }
            else if (FamilyInfoData.Instance.RoleFamilyDataObject.JobType == 3)
            {
                ManageButton.IsVisible = true;
                ManageButton.Tag = "resign";
                ManageButton.Text = "resign";
            }
            else
            {
                ManageButton.IsVisible = false;
                if (FamilyInfoData.Instance.FamilyMemberList.Count == 1)
                {
                    ManageButton.IsVisible = true;
                    ManageButton.Tag = "exit";
                    ManageButton.Text = "exit";
                }

            }
        }
        else
        {
            // On another member's row, manage appears only when the viewer has job 3 or 4 and a
            // job number higher than the member's: 4 over 3 shows it, 3 over 3 does not.
            if (
                (FamilyInfoData.Instance.RoleFamilyDataObject.JobType == 4
                ||
                FamilyInfoData.Instance.RoleFamilyDataObject.JobType == 3)
                && FamilyInfoData.Instance.RoleFamilyDataObject.JobType > Info.JobType)
            {
                ManageButton.IsVisible = true;
                ManageButton.Tag = "manage";
                ManageButton.Text = "manage";
            }
            else
            {
                ManageButton.IsVisible = false;
            }
        }

        // The VIP level is drawn as digit sprites: 12 sets number1 to 1 and number2 to 2, while 7
        // sets number1 to 7 and hides number2. A level of 0 or less hides the whole badge.
        if (Info.VipLevel > 0)
        {
            if (Info.VipLevel / 10 > 0)
            {

                (Vip.Find("number1") as dfSprite).SpriteName = (Info.VipLevel / 10).ToString();
                (Vip.Find("number2") as dfSprite).SpriteName = (Info.VipLevel % 10).ToString();
            }
            else
            {
                (Vip.Find("number1") as dfSprite).SpriteName = (Info.VipLevel).ToString();
                (Vip.Find("number2") as dfSprite).IsVisible = false;
            }
            Vip.IsVisible = true;
        }
        else
        {
            Vip.IsVisible = false;
        }
        Name.Text = Info.Name;
        this.FightPower.Text = Info.FightPower.ToString();
        Contribution.Text = Info.AllContribution.ToString();
        ContributionDay.Text = Info.TodayContribution.ToString();
        ShowState();
    }

    /// <summary>
    /// Each call starts from white text at half opacity; only the online case restores green text
    /// and full opacity.
    /// </summary>
    void ShowState()
    {
        State.Color = new Color32(255, 255, 255, 255);
        (MainPanel as dfPanel).Opacity = 0.5f;

        // The checks run from longest to shortest, so anything over thirty days shows a fixed text
        // with no count.
        if (Info.OfflineTime > time30Day)
        {
            State.Text = StrDict.GetStr("offline_desc4");
        }
        else if (Info.OfflineTime > time24Hour)
        {
            // Whole days, truncated: 90,000 seconds gives 1.
            int day = (int)(Info.OfflineTime / time24Hour);
            State.Text = CommonUtil.Strcat(StrDict.GetStr("offline_desc3"), day);
        }
        else if (Info.OfflineTime > 0)
        {
            // Whole hours: 7,200 seconds gives 2, while anything under 3,600 gives 0 and switches
            // to the text with no number.
            int hour = (int)(Info.OfflineTime / 3600L);
            if (hour == 0)
            {
                State.Text = StrDict.GetStr("offline_desc2");
            }
            else
            {
                State.Text = CommonUtil.Strcat(StrDict.GetStr("offline_desc1"), hour);
            }
        }
        else
        {
            // An OfflineTime of zero or less counts as online.
            State.Text = StrDict.GetStr("online");
            State.Color = new Color32(68, 156, 34,255);
            (MainPanel as dfPanel).Opacity = 1f;
        }
    }

    /// <summary>
    /// Looks up children by name under MainPanel; a child of another type leaves its field null.
    /// </summary>
    public void FindControls()
    {
        IconSprite = MainPanel.Find("IconSprite") as dfSprite;
        DianzanButton = MainPanel.Find("DianzanButton") as dfButton;
        HuizanButton = MainPanel.Find("HuizanButton") as dfButton;
        ManageButton = MainPanel.Find("ManageButton") as dfButton;
        LevelLabel = MainPanel.Find("Levelnumber") as dfLabel;
        JobIcon = MainPanel.Find("jobicon") as dfSprite;
        Vip = MainPanel.Find("vip") as dfSprite;
        Name = MainPanel.Find("name") as dfLabel;
        FightPower = MainPanel.Find("Fightingnumber") as dfLabel;
        Contribution = MainPanel.Find("Contributionnumber") as dfLabel;
        ContributionDay = MainPanel.Find("ContributionDaynumber") as dfLabel;
        State = MainPanel.Find("state") as dfLabel;
        AlreadySprite = MainPanel.Find("AlreadySprite") as dfSprite;
    }
}
