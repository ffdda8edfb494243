/*
 * Lists battle reports. Create adds the panel at MainPanel's origin, finds its controls and wires
 * the close button, then builds one DuobaoReportSlot per report. Closing sends a request with flag
 * 0, clears the shared unread count and hot dot, and destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class DuobaoReportPanel : MonoBehaviour
{
    public dfControl ReportPanel;
    public dfButton CloseBtn;
    public dfScrollPanel ReportList;

    public static void Create(dfControl MainPanel, List<DuobaoReportProperty> dataList)
    {
        dfControl reportControl = MainPanel.AddPrefabWithPosition("UIPanel/DuoBaoUI/New/ReportPanel", new Vector3(0, 0, 0));
        DuobaoReportPanel handle = reportControl.gameObject.AddComponent<DuobaoReportPanel>();
        handle.ReportPanel = reportControl;
        handle.Init();
        handle.InitList(dataList);

    }

    private void Init()
    {
        FindControls();
        CloseBtn.Click += OnClose;
    }

    private void InitList(List<DuobaoReportProperty> dataList)
    {
        for(int i = 0;i<dataList.Count;i++)
        {
            // The first ReportUnReadcount reports are marked unread. With a count of 2 and five
            // reports, indexes 0 and 1 get the dot. A count above the list length marks all of
            // them.
            if (i < DuobaoViewBase.viewBase.ReportUnReadcount)
            {
                DuobaoReportSlot.Create(ReportList, dataList[i],true);
            }
            else
            {
                DuobaoReportSlot.Create(ReportList, dataList[i]);
            }
            
        }

        
    }

    private void FindControls()
    {
        CloseBtn = ReportPanel.Find("close_btn") as dfButton;
        ReportList = ReportPanel.Find("ReportList") as dfScrollPanel;
    }

    void OnDestroy()
    {
        CloseBtn.Click -= OnClose;
    }

    private void OnClose(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Dictionary<string, object> msg = new Dictionary<string, object>();
        msg["flag"] = 0;
        Network.SendCommonMsg(eMsgEventID.eMsgPlayerLatestReplayReq, msg);
        // Reset before HotDot runs, so the refresh reflects zero unread reports.
        DuobaoViewBase.viewBase.ReportUnReadcount = 0;
        DuobaoViewBase.viewBase.HotDot();
        Destroy(this.gameObject);
    }

    
}
