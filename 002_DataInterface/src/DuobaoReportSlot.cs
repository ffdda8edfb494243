/*
 * Renders one battle report row. Create adds the report prefab, stores the data and unread flag,
 * then Init fills the icon, result sprites, message, level, name and a relative time. The play
 * button registers DuobaoViewBase.RecvReplayResult for the battle reply and sends a replay request
 * for ReplayId. OnDestroy detaches the click handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class DuobaoReportSlot : MonoBehaviour
{
    public DuobaoReportProperty ReportData;
    public dfControl Report;
    public dfRichTextLabel Content;
    public dfLabel TimeDesc;
    public dfSprite Icon;
    public dfSprite Win;
    public dfSprite Lose;
    public dfButton PlayBtn;
    public dfLabel LvNum;
    public dfLabel Name;

    //是否显示红点
    private bool UnRead;

    public static void Create(dfControl scrollPanel, DuobaoReportProperty drp,bool UnRead = false)
    {
        dfControl go = scrollPanel.AddPrefab("UIPanel/DuoBaoUI/New/report");
        DuobaoReportSlot slot = go.gameObject.AddComponent<DuobaoReportSlot>();
        slot.Report = go;
        slot.ReportData = drp;
        slot.UnRead = UnRead;
        slot.Init();
    }

    private void Init()
    {
        FindControls();

        
        
        if(UnRead)
        {
            // The unread marker is a separate prefab placed at (134, 11) inside the row.
            Report.AddPrefabWithPosition("UIPanel/CommonPanel/HotDotNew", new Vector3(134, 11, 0));
        }

        PlayBtn.Click += OnReplay;

        CommonUtil.SetIcon(Icon, 4, ReportData.ShowType, false);
        
        

        if (ReportData.IsWin)
        {
            Win.IsVisible = false;
            Lose.IsVisible = true;

            string content;
            // A winning report that is also a robbery appends the debris name (object type 17) to
            // the message.
            if(ReportData.IsRob)
            {
                content = CommonUtil.Strcat(StrDict.GetStr("duobaoqibing_report_rob"),ReportData.Level,ReportData.Name,CommonUtil.GetObjectName(17,ReportData.DebrisTypeId));
            }
            else
            {
                content = CommonUtil.Strcat(StrDict.GetStr("duobaoqibing_report_win"),ReportData.Level,ReportData.Name);
            }
            Content.Text = content;
        }
        else
        {
            Win.IsVisible = true;
            Lose.IsVisible = false;
            Content.Text = CommonUtil.Strcat(StrDict.GetStr("duobaoqibing_report_lose"),ReportData.Level,ReportData.Name);
        }

        LvNum.Text = ReportData.Level.ToString();
        Name.Text = ReportData.Name;

        // Seconds elapsed since the report: server time minus the stored Time.
        int span = (int)(TimeUtil.GetServerStandardTimeStamp() - ReportData.Time);

        string desc;
        // The largest unit that fits wins, and division truncates: 90000 s gives 1 day, 7200 s
        // gives 2 hours and 150 s gives 2 minutes. Anything under 60 s, including a negative span,
        // uses the fallback text.
        if (span >= 24 * 60 * 60)
            desc = CommonUtil.Strcat(StrDict.GetStr("heroranltext5"), span / (24 * 60 * 60));
        else
        if (span < 24 * 60 * 60 && span >= 60 * 60)
            desc = CommonUtil.Strcat(StrDict.GetStr("heroranltext6"), span / (60 * 60));
        else
        if (span < 60 * 60 && span >= 60)
            desc = CommonUtil.Strcat(StrDict.GetStr("heroranltext7"), span / (60));
        else
            desc = StrDict.GetStr("heroranltext8");

        TimeDesc.Text = desc;

    }


    private void FindControls()
    {
        Content = Report.Find("content") as dfRichTextLabel;
        TimeDesc = Report.Find("time") as dfLabel;
        Icon = Report.Find("icon") as dfSprite;
        Win = Report.Find("win") as dfSprite;
        Lose = Report.Find("lose") as dfSprite;
        PlayBtn = Report.Find("play") as dfButton;
        LvNum = Report.Find("Lv_num") as dfLabel;
        Name = Report.Find("Name") as dfLabel;
    }

    void OnDestroy()
    {

        PlayBtn.Click -= OnReplay;
    }

    private void OnReplay(dfControl control, dfMouseEventArgs mouseEvent)
    {
        WaitUIHandle.Start(20, "wait_server_tip_default");
        Dictionary<string, object> msg = new Dictionary<string, object>()
        {
            {"replay_id",ReportData.ReplayId},
        };

        // The callback is removed and added again just before sending. If registration appends,
        // this keeps repeated taps from leaving more than one copy registered.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.eNtfReq_DuobaoBattle, DuobaoViewBase.RecvReplayResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.eNtfReq_DuobaoBattle, DuobaoViewBase.RecvReplayResult);

        Network.SendCommonMsg(eMsgEventID.eMsgPlayerReplayReq, msg);
    }
}
