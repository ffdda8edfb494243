/*
 * Builds the content of the family hall tabs: a member list, an applications list and an activity
 * log. Each tab is added as a component onto the context panel named with the ContextPanel_ prefix
 * followed by its tab index plus one. Each Create fills in the root, main and context panels and
 * the index before calling Init. That order is needed because the base Init finds the tab button
 * under MainPanel from index, and the subclass steps then look up ScrollPanel under ContextPanel.
 * Every subclass reads its rows from the FamilyInfoData singleton when it refreshes, and keeps a
 * static Instance that Create sets and OnDestroy clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared fields for one tab; at this level Init only resolves the Tab button and Refresh does
/// nothing.
/// </summary>
internal class FamilyHallBase : MonoBehaviour
{
    public dfControl RootPanel;
    public dfControl MainPanel;
    public dfControl ContextPanel;
    public dfButton Tab;
    /// <summary>
    /// Zero-based tab position; the control names built from it use index + 1, so index 0 pairs
    /// Button_1 with ContextPanel_1.
    /// </summary>
    public int index;
    public static readonly string ContextPreStr = "ContextPanel_";
    public static readonly string TabPreStr = "Button_";

    /// <summary>
    /// MainPanel and index must be assigned first, as FindControls reads both.
    /// </summary>
    protected void Init()
    {
        FindControls();
    }

    public void Refresh()
    {
    }

    /// <summary>
    /// This method is private, so each subclass's own FindControls hides it rather than replacing
    /// it, and base.Init still resolves the tab button.
    /// </summary>
    void FindControls()
    {
        Tab = MainPanel.Find(CommonUtil.Strcat("{0}{1}", TabPreStr, index + 1)) as dfButton;
    }
}


/// <summary>
/// Member tab that creates rows in pages of LoadCountPre entries, adding the next page each time
/// the scroll panel reports reaching its end.
/// </summary>
class FamilyHallMemberList : FamilyHallBase
{
    public dfScrollPanel ScrollPanel;
    /// <summary>
    /// Rows keyed by member Id; Add throws on a repeated Id, so FamilyMemberList must not hold the
    /// same member twice.
    /// </summary>
    public Dictionary<long, OneMemberInfoUIHandle> MemberInfoUIDic;
    public static FamilyHallMemberList Instance;
    /// <summary>
    /// Number of FamilyMemberList entries already turned into rows, which is also where the next
    /// page starts.
    /// </summary>
    public int CurCountIndex;
    public readonly int LoadCountPre = 5;

    public static FamilyHallMemberList Create(dfControl RootPanel, dfControl MainPanel, int tIndex)
    {
        var cp = MainPanel.Find(CommonUtil.Strcat("{0}{1}", ContextPreStr, tIndex + 1));
        var handle = cp.AddComponent<FamilyHallMemberList>();
        // The static handle points at the most recently created member tab.
        Instance = handle;
        handle.RootPanel = RootPanel;
        handle.MainPanel = MainPanel;
        handle.index = tIndex;
        handle.ContextPanel = cp;
        handle.Init();
        return handle;
    }

    /// <summary>
    /// The base step finds the tab button and this class's FindControls finds ScrollPanel; only
    /// after both can Refresh fill the panel and the scroll-end handler be attached to it.
    /// </summary>
    new void Init()
    {
        base.Init();
        FindControls();
        Refresh();
        ScrollPanel.RegisterScrollEndHandler(LoadMore);
    }

    /// <summary>
    /// Declared with new, so a call through a FamilyHallBase reference runs the empty base method.
    /// This version drops every row, starts a fresh dictionary and resets the page cursor to 0
    /// before loading the first page.
    /// </summary>
    public new void Refresh()
    {

        CurCountIndex = 0;

        ScrollPanel.RemoveAllControl();
        MemberInfoUIDic = new Dictionary<long, OneMemberInfoUIHandle>();
        LoadMore();
    }

    /// <summary>
    /// Builds rows from CurCountIndex up to five more, capped at the list length. With 12 members,
    /// successive calls cover rows 0 to 4, then 5 to 9, then 10 to 11; later calls cap LoadCount at
    /// 12 again and add nothing. The optional control argument lets the method serve as the
    /// scroll-end handler and also be called directly from Refresh.
    /// </summary>
    void LoadMore(dfControl control = null)
    {
        int LoadCount = LoadCountPre + CurCountIndex;
        if (LoadCount > FamilyInfoData.Instance.FamilyMemberList.Count)
        {
            LoadCount = FamilyInfoData.Instance.FamilyMemberList.Count;
        }
        for (int i = CurCountIndex; i < LoadCount; i++)
        {
            var itemHandle = OneMemberInfoUIHandle.Create(RootPanel, ScrollPanel, FamilyInfoData.Instance.FamilyMemberList[i]);
            MemberInfoUIDic.Add(FamilyInfoData.Instance.FamilyMemberList[i].Id, itemHandle);
        }
        CurCountIndex = LoadCount;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    new void FindControls()
    {
        ScrollPanel = ContextPanel.Find("ScrollPanel") as dfScrollPanel;
    }
}

/// <summary>
/// Applications tab, for a leader or an elder (the ranks that manage members): one row per applicant, each answered
/// with E_MSG_REQUEST_CLAN_APPLY_ANSWER.
/// </summary>
class FamilyHallApplyList : FamilyHallBase
{
    public dfScrollPanel ScrollPanel;
    public static FamilyHallApplyList Instance;

    public static FamilyHallApplyList Create(dfControl RootPanel, dfControl MainPanel, int tIndex)
    {
        var cp = MainPanel.Find(CommonUtil.Strcat("{0}{1}", ContextPreStr, tIndex + 1));
        var handle = cp.AddComponent<FamilyHallApplyList>();
        Instance = handle;
        handle.RootPanel = RootPanel;
        handle.MainPanel = MainPanel;
        handle.index = tIndex;
        handle.ContextPanel = cp;
        handle.Init();
        return handle;
    }

    /// <summary>
    /// ScrollPanel is looked up here, before Refresh, which needs it.
    /// </summary>
    new void Init()
    {
        base.Init();
        ScrollPanel = ContextPanel.Find("ScrollPanel") as dfScrollPanel;
        Refresh();
    }

    /// <summary>
    /// Rebuilds every applicant row from ApplycationList in list order; the rows are not kept in
    /// any field, so each refresh starts from an emptied panel.
    /// </summary>
    public new void Refresh()
    {
        ScrollPanel.RemoveAllControl();
        foreach (FamilyApplicationInfo info in FamilyInfoData.Instance.ApplycationList)
        {
            OneApplyInfoUIHandle.Create(RootPanel, ScrollPanel, info);
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }
}

/// <summary>
/// Log tab that renders the whole LogList as a single rich-text label made of one paragraph per
/// entry.
/// </summary>
class FamilyHallLog : FamilyHallBase
{
    public static FamilyHallLog Instance;
    public dfScrollPanel ScrollPanel;
    public dfRichTextLabel LogDesc;
    /// <summary>
    /// For each log id, the length of the argument array handed to the localized format text; the
    /// entry's ParamList is copied into an array of this size.
    /// </summary>
    public readonly Dictionary<int, int> LogParamCountDic = new Dictionary<int, int>()
    {
        {1,1},
        {2,1},
        {3,2},
        {4,2},
        {5,2},
        {6,1},
        {7,1},
        {8,2},
        {9,2},
        {10,2},
    };

    /// <summary>
    /// For each log id, the StrDict key of that entry's format text; every LogId in LogList needs a
    /// key in both tables, since both lookups index them directly.
    /// </summary>
    public readonly Dictionary<int, string> LogStrDic = new Dictionary<int, string>()
    {
        {1,"family_log_desc1"},
        {2,"family_log_desc2"},
        {3,"family_log_desc3"},
        {4,"family_log_desc4"},
        {5,"family_log_desc5"},
        {6,"family_log_desc6"},
        {7,"family_log_desc7"},
        {8,"family_log_desc8"},
        {9,"family_log_desc9"},
        {10,"family_log_desc10"},
    };

    public static FamilyHallLog Create(dfControl RootPanel, dfControl MainPanel, int tIndex)
    {
        var cp = MainPanel.Find(CommonUtil.Strcat("{0}{1}", ContextPreStr, tIndex + 1));
        var handle = cp.AddComponent<FamilyHallLog>();
        Instance = handle;
        Instance.RootPanel = RootPanel;
        Instance.MainPanel = MainPanel;
        Instance.index = tIndex;
        Instance.ContextPanel = cp;
        Instance.Init();
        return handle;
    }

    new void Init()
    {
        base.Init();
        FindControls();
        Refresh();
    }

    /// <summary>
    /// The previous label is destroyed, and a new prefab instance is added to ScrollPanel and given
    /// the full combined text.
    /// </summary>
    public new void Refresh()
    {
        if (LogDesc != null)
        {
            UnityEngine.Object.Destroy(LogDesc);
        }
        LogDesc = ScrollPanel.AddPrefab("UIPanel/Family/LogRichTextLabel") as dfRichTextLabel;
        LogDesc.SetText(CombineLogDesc());
    }

    /// <summary>
    /// Concatenates one paragraph per log in LogList order; an empty list yields an empty string.
    /// </summary>
    string CombineLogDesc()
    {
        string str = string.Empty;
        for (int i = 0; i < FamilyInfoData.Instance.LogList.Count; i++)
        {
            int LogId = FamilyInfoData.Instance.LogList[i].LogId;
            int LogParamCount = LogParamCountDic[LogId];
            string LogStr = LogStrDic[LogId];

            // The array is sized from the table rather than from ParamList, so slots with no
            // matching parameter stay null.
            object[] param = new object[LogParamCount];
            for (int j = 0; j < FamilyInfoData.Instance.LogList[i].ParamList.Count; j++)
            {
                param[j] = FamilyInfoData.Instance.LogList[i].ParamList[j];
            }
            string content = CommonUtil.Strcat(StrDict.GetStr(LogStr), param);

            // LogTime is passed as text to the timestamp converter, and the month, day, hour and
            // minute are each padded to two digits.
            DateTime time = CommonUtil.timeStampToDateTime(FamilyInfoData.Instance.LogList[i].LogTime.ToString());
            string month = DealWithDate(time.Month);
            string day = DealWithDate(time.Day);
            string hour = DealWithDate(time.Hour);
            string minute = DealWithDate(time.Minute);
            string dateString = CommonUtil.Strcat("{0}.{1}", month, day);
            string timeString = CommonUtil.Strcat("{0}:{1}", hour, minute);

            // For month 3, day 5, hour 9 and minute 7, the paragraph holds 03.05 and 09:07
            // followed by the formatted content, each part separated by three spaces.
            string logString = CommonUtil.Strcat("<p>{0}   {1}   {2}</p>", dateString, timeString, content);
            str = CommonUtil.Strcat("{0}{1}", str, logString);
        }
        return str;
    }

    /// <summary>
    /// Adds a leading zero when t / 10 is zero, which holds for 0 through 9: 7 becomes 07, while 12
    /// stays 12.
    /// </summary>
    string DealWithDate(int t)
    {
        string str = string.Empty;
        if (t / 10 == 0)
        {
            str = CommonUtil.Strcat("0{0}", t.ToString());
        }
        else
        {
            str = t.ToString();
        }
        return str;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    new void FindControls()
    {
        ScrollPanel = ContextPanel.Find("ScrollPanel") as dfScrollPanel;
    }
}
