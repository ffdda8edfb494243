/*
 * Shows the report for one family matchup across three groups: a list of duels per group, the
 * remaining member counts, and replay requests. Create adds the prefab under a parent and attaches
 * this component. Start parses data.msg into groupFightReportData, keyed 1 to 3, plus the two
 * family records. It then computes showCount from elapsed time, so only duels whose time slot has
 * passed by cur_time are listed. Finally it wires the three group tabs and shows group 1. Clicking
 * a duel row sends a replay request. The reply is kept in the static replayMsg, and a fight-end
 * callback is registered that reopens SevenGroupFight. The replay handler is registered in Start
 * and removed in OnDestroy.
 */
using System;
using UnityEngine;
using NordeRen.Scripts.FightHandler;
using System.Collections.Generic;

/// <summary>
/// Holds the raw server message. This panel reads start_time, cur_time and return_data from it.
/// </summary>
public class SevenGroupFightReportData
{
    public Dictionary<string, object> msg;
}

public class SevenGroupFightReport : MonoBehaviour
{
    /// <summary>
    /// Set in UpdateKillTip by matching the winner id against each duelist's role id.
    /// </summary>
    private enum ReportResult
    {
        Left,
        Right,
        None,
    }

    /// <summary>
    /// One duelist. showType feeds commonProxy.SetIcon in CreateControl.
    /// </summary>
    private class ReportData
    {
        public long ID;
        public string name;
        public int level;
        public int showType;
    }

    /// <summary>
    /// Assigned from winning streaks in UpdateKillTip.
    /// </summary>
    private enum KillTip
    {
        None,
        DoubleKill,
        TripleKill,
        QuadraKill,
        GodLike,
        ShutDown,
    }

    private class FamilyShowData
    {
        public string name;
        public int icon;
        public long id;
    }

    /// <summary>
    /// result and killTip are not read from the message. UpdateKillTip fills them after all groups
    /// are parsed.
    /// </summary>
    private class FightReportData
    {
        public ReportData leftReport;
        public ReportData rightReport;
        public ReportResult result;
        public long winnerID;
        public KillTip killTip;
        public long replayID;
    }

    /// <summary>
    /// leftCount and rightCount are each side's starting member count for the group. They stay 0
    /// when the group key is missing.
    /// </summary>
    private class GroupFightReportData
    {
        public List<FightReportData> reportList;
        public int leftCount;
        public int rightCount;
    }

    public SevenGroupFightReportData data;
    
    private Dictionary<int, GroupFightReportData> groupFightReportData = new Dictionary<int, GroupFightReportData>();

    /// <summary>
    /// One duel is revealed per 90 units between start_time and cur_time.
    /// </summary>
    private int secPerCount = 90;

    private int startTime;

    private int serverTime;

    /// <summary>
    /// For example, start 1000 and cur 1275 give 275 / 90 = 3 with integer division, so at most
    /// three duels are listed per group.
    /// </summary>
    private int showCount;

    private int leftCount;

    private int rightCount;

    private FamilyShowData leftFamily;

    private FamilyShowData rightFamily;

    private List<dfButton> groupDetailButtonList = new List<dfButton>();

    /// <summary>
    /// The tab that is currently disabled. It is re-enabled when another tab is chosen.
    /// </summary>
    private dfButton lastGroupDetailButton;

    private dfLabel leftCountLabel;

    private dfLabel rightCountLabel;

    private dfLabel leftNameLabel;

    private dfLabel rightNameLabel;

    private dfScrollPanel scroll;

    private dfButton close;

    private dfSprite leftFlag;

    private dfSprite rightFlag;

    private dfLabel winTip;

    /// <summary>
    /// Static, so the reply outlives this panel. It is written only in RecvSevenFightReplay.
    /// </summary>
    private static Dictionary<string, object> replayMsg;

    public static void Create(dfControl parent, SevenGroupFightReportData data)
    {
        dfControl fightReport = parent.AddPrefab("UIPanel/Family/QiXiong/FightResultDetail");
        // Places the report at the parent's origin.
        fightReport.transform.localPosition = Vector3.zero;
        SevenGroupFightReport reportScript = fightReport.gameObject.AddComponent<SevenGroupFightReport>();
        reportScript.data = data;
    }

    /// <summary>
    /// Ignores every argument and reopens SevenGroupFight. It uses no instance state, so it still
    /// works after this panel is gone.
    /// </summary>
    private static void FightEndCallBack(int result, int fightID, int totalDamage, string skillSeries, FightController controller)
    {
        SevenGroupFight.Create(null, true);
    }

    private void Start()
    {
        GetMsg();
        // Max clamps to 0 when cur_time is earlier than start_time.
        showCount = Mathf.Max(0, (serverTime - startTime) / secPerCount);

        // Tags 1 to 3 are mapped back to list index groupID - 1 in ShowGroupDetail, so the order
        // of Add matters.
        for (int i = 1; i <= 3; ++i)
        {
            dfButton groupButton = transform.Find(Util.Strcat("Frame/GroupBtn{0}", i)).GetComponent<dfButton>();
            groupButton.Tag = i;
            groupButton.Click += OnClickGroupDetailButton;
            groupDetailButtonList.Add(groupButton);
        }

        leftCountLabel = transform.Find("Frame/ListInfo/InfoPanel/Left/LeftCount/Count").GetComponent<dfLabel>();
        rightCountLabel = transform.Find("Frame/ListInfo/InfoPanel/Right/RightCount/Count").GetComponent<dfLabel>();
        leftNameLabel = transform.Find("Frame/ListInfo/InfoPanel/Left/Name").GetComponent<dfLabel>();
        rightNameLabel = transform.Find("Frame/ListInfo/InfoPanel/Right/Name").GetComponent<dfLabel>();
        leftFlag = transform.Find("Frame/ListInfo/InfoPanel/Left").GetComponent<dfSprite>();
        rightFlag = transform.Find("Frame/ListInfo/InfoPanel/Right").GetComponent<dfSprite>();
        close = transform.Find("Frame/Close").GetComponent<dfButton>();
        close.Click += OnClickClosePanel;
        scroll = transform.Find("Frame/ListInfo/Scroll").GetComponent<dfScrollPanel>();
        winTip = transform.Find("Frame/ListInfo/WinTip").GetComponent<dfLabel>();
        winTip.IsVisible = false;

        // Runs after every label is found, because ShowGroupDetail writes to all of them.
        ShowGroupDetail(1);

        MsgHandler.RegistRequestFun(eMsgRequestType.clanSevenFightReplay, RecvSevenFightReplay);
    }

    private void OnDestroy()
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.clanSevenFightReplay, RecvSevenFightReplay);
    }

    /// <summary>
    /// Stores the reply and registers the fight-end callback. Playback itself is not started here.
    /// </summary>
    private void RecvSevenFightReplay(Dictionary<string, object> msg)
    {
        replayMsg = msg;

        GameScriptProxy.Instance.fightCallBackProxy.SetFightEndCallBack(FightEndCallBack);
    }

    private void OnClickGroupDetailButton(dfControl control, dfMouseEventArgs args)
    {
        int groupID = (int)control.Tag;
        ShowGroupDetail(groupID);
    }

    private void OnClickClosePanel(dfControl control, dfMouseEventArgs args)
    {
        GameObject.Destroy(gameObject);
    }

    private void OnClickCheckFightReplay(dfControl control, dfMouseEventArgs args)
    {
        // The Tag carries the FightReportData that CreateControl attached to this row. Its
        // replay_id is sent, and the answer arrives in RecvSevenFightReplay.
        FightReportData data = (FightReportData)control.Tag;
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
        var msg = new Dictionary<string, object>()
        {
            { "replay_id", data.replayID },
        };
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsClanSevenFightReplay, msg);
    }

    private void GetMsg()
    {
        var msg = data.msg;
        // Values are converted straight from the object, so numbers and numeric strings both work.
        // A missing key throws.
        startTime = Convert.ToInt32(msg["start_time"]);
        serverTime = Convert.ToInt32(msg["cur_time"]);
        GetGroupFightReport(msg["return_data"] as Dictionary<string, object>);
    }

    private void GetGroupFightReport(Dictionary<string, object> msg)
    {
        groupFightReportData.Clear();
        for (int i = 1; i <= 3; ++i)
        {
            GroupFightReportData groupData = new GroupFightReportData();
            var reportData = new List<FightReportData>();
            groupData.reportList = reportData;
            // A missing group yields an empty list and zero counts. The group is still stored, so
            // ShowGroupDetail can always index keys 1 to 3.
            if (msg.ContainsKey(i.ToString()))
            {
                var infoData = msg[i.ToString()] as Dictionary<string, object>;
                var listData = infoData["list"] as Dictionary<string, object>;
                groupData.leftCount = Convert.ToInt32(infoData["a_count"]);
                groupData.rightCount = Convert.ToInt32(infoData["b_count"]);
                // List keys must run "1" to Count without gaps, or the indexer throws.
                for (int j = 1; j <= listData.Count; ++j)
                {
                    var reportInfo = listData[j.ToString()] as Dictionary<string, object>;
                    FightReportData report = new FightReportData();
                    report.leftReport = GetReportData(reportInfo["a_role_data"] as Dictionary<string, object>);
                    report.rightReport = GetReportData(reportInfo["b_role_data"] as Dictionary<string, object>);
                    report.winnerID = Convert.ToInt64(reportInfo["winner_id"]);
                    report.replayID = Convert.ToInt64(reportInfo["replay_id"]);
                    reportData.Add(report);
                }
            }

            groupFightReportData[i] = groupData;
        }

        // The family records come from the same return_data as the groups.
        leftFamily = GetFamilyShowData(msg["a_clan_data"] as Dictionary<string, object>);
        rightFamily = GetFamilyShowData(msg["b_clan_data"] as Dictionary<string, object>);

        // Must run after every group is parsed, because it fills result and killTip on those
        // reports.
        UpdateKillTip();
    }

    private FamilyShowData GetFamilyShowData(Dictionary<string, object> msg)
    {
        FamilyShowData result = new FamilyShowData();
        result.id = Convert.ToInt64(msg["id"]);
        result.icon = Convert.ToInt32(msg["icon"]);
        result.name = msg["name"] as string;
        return result;
    }

    private ReportData GetReportData(Dictionary<string, object> msg)
    {
        ReportData result = new ReportData();
        result.ID = Convert.ToInt64(msg["role_id"]);
        result.level = Convert.ToInt32(msg["level"]);
        result.name = msg["name"] as string;
        result.showType = Convert.ToInt32(msg["show_type"]);
        return result;
    }

    /// <summary>
    /// Tracks the current winner's streak through each group's reports in order. For winners A, A,
    /// A, B the counts are 1, 2, 3, then B ends a streak longer than one and the count resets to 1.
    /// The tips are None, DoubleKill, TripleKill, ShutDown.
    /// </summary>
    private void UpdateKillTip()
    {
        for (int i = 1; i <= groupFightReportData.Count; ++i)
        {
            if (groupFightReportData.ContainsKey(i))
            {
                var reportList = groupFightReportData[i].reportList;
                int killCount = 0;
                long tmpWinner = 0;
                for (int j = 0; j < reportList.Count; ++j)
                {
                    FightReportData report = reportList[j];
                    bool shutdown = false;
                    if (tmpWinner == 0)
                    {
                        tmpWinner = report.winnerID;
                        killCount++;
                    }
                    else
                    {
                        if (tmpWinner == report.winnerID)
                        {
                            killCount++;
                        }
                        else
                        {
                            // A shutdown is marked only when the broken streak had more than one
                            // win, and that takes precedence over the new count.
                            if (killCount > 1)
                            {
                                shutdown = true;
                            }
                            killCount = 1;
                            tmpWinner = report.winnerID;
                        }
                    }

                    if (report.winnerID == report.leftReport.ID)
                    {
                        report.result = ReportResult.Left;
                    }
                    else if (report.winnerID == report.rightReport.ID)
                    {
                        report.result = ReportResult.Right;
                    }
                    else
                    {
                        report.result = ReportResult.None;
                    }


                    if (shutdown)
                    {
                        report.killTip = KillTip.ShutDown;
                    }
                    else if (killCount == 2)
                    {
                        report.killTip = KillTip.DoubleKill;
                    }
                    else if (killCount == 3)
                    {
                        report.killTip = KillTip.TripleKill;
                    }
                    else if (killCount == 4)
                    {
                        report.killTip = KillTip.QuadraKill;
                    }
                    else if (killCount >= 5)
                    {
                        report.killTip = KillTip.GodLike;
                    }
                    else
                    {
                        report.killTip = KillTip.None;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Swaps which tab is disabled, clears the scroll list, and rebuilds the first count rows. Each
    /// shown duel won by Left subtracts one from the right side; any other result subtracts one
    /// from the left. For example, 5 vs 5 with results Left, Right, Left gives 4/5 and 3/5, and no
    /// win tip.
    /// </summary>
    private void ShowGroupDetail(int groupID)
    {
        if (lastGroupDetailButton != null)
        {
            lastGroupDetailButton.Enable();
        }

        dfButton button = groupDetailButtonList[groupID - 1];
        if (button != null)
        {
            button.Disable();
            lastGroupDetailButton = button;
        }

        var dataList = groupFightReportData[groupID].reportList;
        scroll.RemoveAllControl();
        int left = groupFightReportData[groupID].leftCount;
        int right = groupFightReportData[groupID].rightCount;

        leftNameLabel.Text = leftFamily.name;
        rightNameLabel.Text = rightFamily.name;
        leftFlag.SpriteName = "family_icon_" + (leftFamily.icon + 1);
        rightFlag.SpriteName = "family_icon_" + (rightFamily.icon + 1);
        int tmpLeft = left;
        int tmpRight = right;
        int count = Mathf.Min(showCount, dataList.Count);
        for (int i = 0; i < count; ++i)
        {
            var data = dataList[i];
            if (data.result == ReportResult.Left)
            {
                --tmpRight;
            }
            else
            {
                --tmpLeft;
            }
        }
        // If both sides reach 0, the left check runs first, so the right family is named as the
        // winner.
        if (tmpLeft <= 0 || tmpRight <= 0)
        {
            if (tmpLeft <= 0)
            {
                winTip.Text = rightFamily.name + StrDict.GetStr("group_fight_win");
            }
            else
            {
                winTip.Text = leftFamily.name + StrDict.GetStr("group_fight_win");
            }
            winTip.IsVisible = true;
        }
        else
        {
            winTip.IsVisible = false;
        }
        // The shown remainder is clamped at 0. The starting total follows the slash.
        leftCountLabel.Text = Mathf.Max(0, tmpLeft) + "/" + left;
        rightCountLabel.Text = Mathf.Max(0, tmpRight) + "/" + right;
        for (int i = 0; i < count; ++i)
        {
            CreateControl(dataList[i]);
        }
    }

    /// <summary>
    /// Each row is tagged with its report so a click can request that duel's replay.
    /// </summary>
    private void CreateControl(FightReportData data)
    {
        var child = scroll.AddPrefab("UIPanel/Family/QiXiong/FightResultInfo");
        child.Click += OnClickCheckFightReplay;
        child.Tag = data;

        dfSprite killType = child.Find("KillTip") as dfSprite;

        if (data.killTip != KillTip.None)
        {
            killType.IsVisible = true;
            switch (data.killTip)
            {
                case KillTip.DoubleKill:
                    killType.SpriteName = "double_kill";
                    break;
                case KillTip.ShutDown:
                    killType.SpriteName = "shutdown";
                    break;
                case KillTip.TripleKill:
                    killType.SpriteName = "triple_kill";
                    break;
                case KillTip.QuadraKill:
                    killType.SpriteName = "quadra_kill";
                    break;
                case KillTip.GodLike:
                    killType.SpriteName = "god_like";
                    break;
            }
        }
        else
        {
            killType.IsVisible = false;
        }

        // A right-side win mirrors the background and moves the kill tip to the other end of the
        // row.
        if (data.result == ReportResult.Right)
        {
            (child.Find("Bkg") as dfSprite).Flip = dfSpriteFlip.FlipHorizontal;
            killType.RelativePosition = new Vector3(480, 22 - 4, 0);
        }


        dfLabel leftNameLabel = child.transform.Find("Left/Name").GetComponent<dfLabel>();
        dfLabel leftLevelLabel = child.transform.Find("Left/Level").GetComponent<dfLabel>();
        dfLabel rightNameLabel = child.transform.Find("Right/Name").GetComponent<dfLabel>();
        dfLabel rightLevelLabel = child.transform.Find("Right/Level").GetComponent<dfLabel>();
        leftNameLabel.Text = data.leftReport.name;
        leftLevelLabel.Text = data.leftReport.level.ToString();
        rightNameLabel.Text = data.rightReport.name;
        rightLevelLabel.Text = data.rightReport.level.ToString();
        // The Left and Right root sprites get each duelist's icon from its showType.
        dfSprite icon = child.transform.Find("Left").GetComponent<dfSprite>();
        GameScriptProxy.Instance.commonProxy.SetIcon(icon, 4, data.leftReport.showType);
        icon = child.transform.Find("Right").GetComponent<dfSprite>();
        GameScriptProxy.Instance.commonProxy.SetIcon(icon, 4, data.rightReport.showType);
    }
}
