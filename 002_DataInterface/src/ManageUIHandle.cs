/*
 * Popup for acting on one family member. Create instantiates the panel prefab, stores the member
 * info, wires the buttons and fills them in, and keeps the latest popup in Instance until it is
 * destroyed. ShowOperateBtn chooses each button's text and Tag from the operator's and the
 * target's JobType, and OnButtonClick dispatches purely on that Tag. Every action starts the wait
 * indicator and sends one request with the target's Id; kicking a member out goes through a
 * confirmation box first.
 */
using System.Collections.Generic;
using UnityEngine;

internal class ManageUIHandle : MonoBehaviour
{
    public dfSprite IconSprite;
    public dfButton Button1;
    public dfButton Button2;
    public dfButton Button3;
    public dfLabel LevelLabel;
    public dfSprite Vip;
    public dfLabel Name;
    public dfControl RootPanel;
    public dfControl MainPanel;
    public dfButton CloseButton;
    public FamilyMemberInfo Info;

    public static ManageUIHandle Instance;

    private static Dictionary<string, int> md;

    public static ManageUIHandle Create(dfControl rootPanel, FamilyMemberInfo info)
    {
        var mainPanel = rootPanel.AddPrefab("UIPanel/Family/Home/ManagePanel");
        var go = mainPanel.AddComponent<ManageUIHandle>();
        go.MainPanel = mainPanel;
        go.RootPanel = rootPanel;
        go.Info = info;
        // Init needs MainPanel and Info set first, since FindControls searches MainPanel and
        // Refresh reads Info.
        go.Init();
        Instance = go;
        return go;
    }

    public void Init()
    {
        FindControls();
        Button1.Click += OnButtonClick;
        Button2.Click += OnButtonClick;
        Button3.Click += OnButtonClick;
        // The close button shares OnButtonClick with the others and is told apart only by this
        // Tag.
        CloseButton.Tag = "closeBtn";
        CloseButton.Click += OnButtonClick;
        Refresh();
    }

    private void OnDestroy()
    {
        Button1.Click -= OnButtonClick;
        Button2.Click -= OnButtonClick;
        Button3.Click -= OnButtonClick;
        CloseButton.Click -= OnButtonClick;
        // Clears the static reference so a destroyed popup cannot be reached through it.
        Instance = null;
    }

    public void Refresh()
    {
        CommonUtil.SetIcon(IconSprite, 4, Info.ShowType);
        LevelLabel.Text = CommonUtil.Strcat("Lv.{0}", Info.Level.ToString());
        if (Info.VipLevel > 0)
        {
            // Two sprites show the VIP digits: level 12 gives number1 "1" and number2 "2", while
            // level 7 gives number1 "7" with number2 hidden.
            if (Info.VipLevel/10 > 0)
            {
                (Vip.Find("number1") as dfSprite).SpriteName = (Info.VipLevel/10).ToString();
                (Vip.Find("number2") as dfSprite).SpriteName = (Info.VipLevel%10).ToString();
            }
            else
            {
                (Vip.Find("number1") as dfSprite).SpriteName = Info.VipLevel.ToString();
                (Vip.Find("number2") as dfSprite).IsVisible = false;
            }
            Vip.IsVisible = true;
        }
        else
        {
            Vip.IsVisible = false;
        }
        Name.Text = Info.Name;

        ShowOperateBtn();
    }

    /**
     * 显示对应的操作按钮
     * NOTE ..........目前功能已写死，如果有改动需及时修改该方法
     * 家族目前的特性是长老不能进行任何操作
     */

    private void ShowOperateBtn()
    {
        // All three buttons start visible; each branch then hides or relabels them.
        Button1.IsVisible = true;
        Button2.IsVisible = true;
        Button3.IsVisible = true;

        //操作者为族长
        if (FamilyInfoData.Instance.RoleFamilyDataObject.JobType == 4)
        {
            //对象为长老
            if (Info.JobType == 3)
            {
                // When the operator's JobType is 4 and the target's is 3, only two actions are
                // offered: handing over the lead and dropping the target to rank 1.
                Button2.IsVisible = false;
                Button1.Text = StrDict.GetStr("zhuanrangzuzhang");
                Button1.Tag = "zhuanrangzuzhang";
                Button3.Text = StrDict.GetStr("quxiaozhanglao");
                Button3.Tag = "quxiaozhanglao";
                // With Button2 hidden, the two outer buttons move 60 units toward the middle.
                Button1.SetRelativePositionX(Button1.RelativePosition.x + 60f);
                Button3.SetRelativePositionX(Button3.RelativePosition.x - 60f);
            }
            else
            {
                //不论是否是精英都是这个顺序
                Button1.Text = StrDict.GetStr("renmingzhanglao");
                Button1.Tag = "renmingzhanglao";
                ToJingying(Button2);
                ToTiRen(Button3);
            }
        }
        else
        {
            //NOTE 目前长老没有权限，保证长老不能进来才不会显示该情况
            Button2.IsVisible = false;
            // For any operator JobType other than 4, only the rank-2 toggle and the kick are
            // offered.
            ToJingying(Button1);
            ToTiRen(Button3);
            Button1.SetRelativePositionX(Button1.RelativePosition.x + 60f);
            Button3.SetRelativePositionX(Button3.RelativePosition.x - 60f);
        }
    }

    private void ToJingying(dfButton btn)
    {
        // A target with JobType 2 gets the removal, which sends rank 1; any other JobType gets the
        // promotion, which sends rank 2.
        if (Info.JobType == 2)
        {
            //精英选择撤销精英 
            btn.Text = StrDict.GetStr("quxiaojingying");
            btn.Tag = "quxiaojingying";
        }
        else
        {
            //成员/长老选择提拔精英
            btn.Text = StrDict.GetStr("tibajingying");
            btn.Tag = "tibajingying";
        }
    }

    private void ToTiRen(dfButton btn)
    {
        btn.Text = StrDict.GetStr("tiren");
        btn.Tag = "tiren";
    }

    private void OnButtonClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Tag strings must match those set in ShowOperateBtn, ToJingying, ToTiRen and Init; any
        // other tag only logs an error.
        switch ((string) control.Tag)
        {
            case "zhuanrangzuzhang":
                ZhuanRang();
                break;
            case "quxiaozhanglao":
                // Both removal cases send new_rank 1; the only ranks sent are 1, 2 and 3.
                RenMingOrQuXiao(1);
                break;
            case "renmingzhanglao":
                RenMingOrQuXiao(3);
                break;
            case "quxiaojingying":
                RenMingOrQuXiao(1);
                break;
            case "tibajingying":
                RenMingOrQuXiao(2);
                break;
            case "tiren":
                // TiRen runs only if OK is pressed; ClickOK is a static member, so it holds
                // whichever callback was assigned last.
                MessageBoxUIHandle.ClickOK = TiRen;
                MessageBoxUIHandle.ShowMessageBox("family_operate_remind_desc2");
                break;
            case "closeBtn":
                Destroy(gameObject);
                break;
            default:
                Debug.LogError("family manage OnButtonClick error");
                break;
        }
    }

    private void ZhuanRang()
    {
        WaitUIHandle.Start(20);
        var dic = new Dictionary<string, object> {{"target_id", Info.Id}};
        Network.SendCommonMsg(eMsgEventID.E_MSG_REQUEST_PASS_CLANLEADER_POS, dic);
    }

    private void RenMingOrQuXiao(int newRank)
    {
        WaitUIHandle.Start(20);
        var dic = new Dictionary<string, object> {{"target_id", Info.Id}, {"new_rank", newRank}};
        Network.SendCommonMsg(eMsgEventID.E_MSG_REQUEST_CLAN_MEMBER_RANKING_RDIT, dic);
    }

    private void TiRen()
    {
        WaitUIHandle.Start(20);
        var dic = new Dictionary<string, object> {{"target_id", Info.Id}};
        Network.SendCommonMsg(eMsgEventID.E_MSG_REQUEST_CLAN_KICK_OUT, dic);
    }

    public void FindControls()
    {
        // Controls are looked up by child name; a child of a different type leaves its field null
        // because of the as cast.
        IconSprite = MainPanel.Find("IconSprite") as dfSprite;
        CloseButton = MainPanel.Find("CloseButton") as dfButton;
        Button1 = MainPanel.Find("Button1") as dfButton;
        Button2 = MainPanel.Find("Button2") as dfButton;
        Button3 = MainPanel.Find("Button3") as dfButton;
        Vip = MainPanel.Find("vip") as dfSprite;
        Name = MainPanel.Find("name") as dfLabel;
        LevelLabel = MainPanel.Find("Levelnumber") as dfLabel;
    }
}
