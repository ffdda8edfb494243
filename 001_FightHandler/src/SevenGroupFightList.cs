/*
 * Shows seven rows of group fights built from one server message. Create spawns the view and
 * attaches this component with its data. Start first parses the message into allFightResults, then
 * binds each row's widgets into fightGroupControls, then writes the round tip and fills the rows.
 * Both dictionaries share the row keys 1 to 7. Parsing has to come first, because UpdateFightRound
 * and UpdateFightList read only the parsed results, and those results depend on the server time
 * captured during parsing. The close button destroys the view through commonProxy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SevenGroupFightList : MonoBehaviour
{
    private enum ButtonTag
    {
        Close,
    }

    /// <summary>
    /// Filled from the numeric "status" field by a direct cast, so a code with no named member
    /// still converts without error.
    /// </summary>
    private enum FightStatus
    {
        None,
        FightEnd = 1,
        DirectlyRise = 10,
    }

    /// <summary>
    /// Derived in GetFightResultData by comparing fight_over_time with the captured server time.
    /// </summary>
    private enum FightTimeStatus
    {
        None,
        Prepare,
        Fighting,
        FightEnd,
    }

    private enum FightResult
    {
        None,
        First,
        Second,
    }

    /// <summary>
    /// One side of a fight; flag selects the sprite "family_icon_{flag + 1}".
    /// </summary>
    private class GroupData
    {
        public string name;
        public int flag;
        public long id;
    }

    /// <summary>
    /// first or second may be null when that side is empty, but never both. winner points at first,
    /// at second, or is null when the winner id matches neither.
    /// </summary>
    private class FightResultData
    {
        public GroupData first;
        public GroupData second;
        public long winnerID;
        public FightResult result;
        public GroupData winner;
        public FightStatus fightStatus;
        public int fightEndTime;
        public FightTimeStatus fightTimeStatus;
    }

    /// <summary>
    /// The widgets of one row under RootPanel/FightGroup{i}.
    /// </summary>
    private class GroupControls
    {
        public dfSprite fighting;
        public dfButton dice;
        public dfSprite group1;
        public dfLabel groupNamel;
        public dfSprite group2;
        public dfLabel groupName2;
        public dfSprite winner;
        public dfLabel winnerName;
        public dfSprite firstWin;
        public dfSprite secondWin;
    }

    public SevenGroupFightListData data;

    /// <summary>
    /// Keyed by row 1 to 7. A row is absent when both of its sides are empty, so readers check
    /// ContainsKey first.
    /// </summary>
    private Dictionary<int, FightResultData> allFightResults = new Dictionary<int, FightResultData>();

    /// <summary>
    /// Filled in Start for every row 1 to 7, so UpdateFightList can index it without checking.
    /// </summary>
    private Dictionary<int, GroupControls> fightGroupControls = new Dictionary<int, GroupControls>();

    private dfLabel groupFightTip;

    /// <summary>
    /// The reference "now" for every time-status comparison. GetMsg sets it before it calls
    /// GetFightResultData.
    /// </summary>
    private int currentServerTime;

    /// <summary>
    /// Ends up as 1, 2 or 3 in UpdateFightRound and selects the tip string keys.
    /// </summary>
    private int fightRound = 1;

    private dfButton closeButton;

    public static void Create(SevenGroupFightListData data)
    {
        GameObject child = GameScriptProxy.Instance.commonProxy.CreateView("UIPanel/Family/QiXiong/FamilyFightGroup");
        SevenGroupFightList fightList = child.AddComponent<SevenGroupFightList>();
        // Data is assigned right after AddComponent, before Unity calls Start, so Start can read
        // it.
        fightList.data = data;
    }

    private void Start()
    {
        // Must run before UpdateFightRound and UpdateFightList, which read only allFightResults.
        GetMsg();

        closeButton = transform.Find("RootPanel/Close").GetComponent<dfButton>();
        closeButton.Tag = ButtonTag.Close;
        closeButton.Click += OnClickButton;

        for (int i = 1; i <= 7; ++i)
        {
            GroupControls rowControls = new GroupControls();
            // Each path is built from row index i, so the prefab needs FightGroup1 to FightGroup7
            // with all of these children. A missing child makes Find return null and the
            // GetComponent call throw.
            rowControls.dice = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Dice", i)).GetComponent<dfButton>();
            rowControls.fighting = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Fighting", i)).GetComponent<dfSprite>();
            rowControls.firstWin = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Win1", i)).GetComponent<dfSprite>();
            rowControls.group1 = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Fight1", i)).GetComponent<dfSprite>();
            rowControls.group2 = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Fight2", i)).GetComponent<dfSprite>();
            rowControls.groupName2 = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Fight2/Name", i)).GetComponent<dfLabel>();
            rowControls.groupNamel = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Fight1/Name", i)).GetComponent<dfLabel>();
            rowControls.secondWin = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Win2", i)).GetComponent<dfSprite>();
            rowControls.winner = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Winner", i)).GetComponent<dfSprite>();
            rowControls.winnerName = transform.Find(Util.Strcat("RootPanel/FightGroup{0}/Winner/Name", i)).GetComponent<dfLabel>();
            fightGroupControls[i] = rowControls;
        }

        groupFightTip = transform.Find("RootPanel/Tip").GetComponent<dfLabel>();
        UpdateFightRound();
        UpdateFightList();
    }

    private void OnDestroy()
    {
        // Removes the handler that Start attached.
        closeButton.Click -= OnClickButton;
    }

    private void GetMsg()
    {
        allFightResults.Clear();
        // A missing key throws. A null string converts to 0.
        currentServerTime = Convert.ToInt32(data.msg["now_time"] as string);
        var fightDatas = data.msg["return_data"] as Dictionary<string, object>;
        // Every key "1" to "7" must exist in return_data, or the indexer throws.
        for (int i = 1; i <= 7; ++i)
        {
            var resultData = fightDatas[i.ToString()] as Dictionary<string, object>;
            var fightResultData = GetFightResultData(resultData);
            if (fightResultData != null)
            {
                allFightResults[i] = fightResultData;
            }
        }
    }

    /// <summary>
    /// Returns null only when both sides are empty. In that case the row is left out of
    /// allFightResults.
    /// </summary>
    private FightResultData GetFightResultData(Dictionary<string, object> msg)
    {
        FightResultData result = new FightResultData();
        var first = GetGroupData(msg["a"] as Dictionary<string, object>);
        var second = GetGroupData(msg["b"] as Dictionary<string, object>);
        if (first == null && second == null)
        {
            return null;
        }
        result.first = first;
        result.second = second;

        // With fight_over_time 1000: now 900 or 1000 gives Prepare, now 3000 gives Fighting (3000
        // <= 6400), and now 7000 gives FightEnd. A value of 0 gives None.
        int fightEndTime = Convert.ToInt32(msg["fight_over_time"] as string);
        if (fightEndTime == 0)
        {
            result.fightTimeStatus = FightTimeStatus.None;
        }
        else if (currentServerTime <= fightEndTime)
        {
            result.fightTimeStatus = FightTimeStatus.Prepare;
        }
        else if (currentServerTime <= fightEndTime + 5400)
        {
            result.fightTimeStatus = FightTimeStatus.Fighting;
        }
        else
        {
            result.fightTimeStatus = FightTimeStatus.FightEnd;
        }
        result.fightStatus = (FightStatus)Convert.ToInt32(msg["status"] as string);
        // The winner id is matched against each side's id in turn. A value that matches neither
        // side yields FightResult.None and a null winner.
        long winner = Convert.ToInt64(msg["winner"] as string);
        if (result.first != null && result.first.id == winner)
        {
            result.winner = result.first;
            result.result = FightResult.First;
        }
        else if (result.second != null && result.second.id == winner)
        {
            result.winner = result.second;
            result.result = FightResult.Second;
        }
        else
        {
            result.winner = null;
            result.result = FightResult.None;
        }
        return result;
    }

    /// <summary>
    /// A side dictionary with at most one entry counts as empty and yields null. Otherwise icon,
    /// name and id must all be present.
    /// </summary>
    private GroupData GetGroupData(Dictionary<string, object> msg)
    {
        if (msg.Count <= 1)
        {
            return null;
        }
        GroupData result = new GroupData();
        result.flag = Convert.ToInt32(msg["icon"] as string);
        result.name = msg["name"] as string;
        result.id = Convert.ToInt64(msg["id"] as string);

        return result;
    }

    /// <summary>
    /// fightEndCount starts at 1, so it equals the number of ended rows plus one. For example, 3
    /// ended rows give 4 and round 2, and 5 ended rows give 6 and round 3. Absent rows and rows in
    /// None count toward neither total.
    /// </summary>
    private void UpdateFightRound()
    {
        bool fighting = false;
        int fightEndCount = 1;
        for (int i = 1; i <= 7; ++i)
        {
            if (!allFightResults.ContainsKey(i))
            {
                continue;
            }

            var result = allFightResults[i];
            if (result.fightTimeStatus == FightTimeStatus.FightEnd)
            {
                ++fightEndCount;
            }
            else if (result.fightTimeStatus == FightTimeStatus.Fighting || result.fightTimeStatus == FightTimeStatus.Prepare)
            {
                fighting = true;
            }
        }

        if (fightEndCount < 4)
        {
            fightRound = 1;
        }
        else if (fightEndCount >= 4 && fightEndCount < 6)
        {
            fightRound = 2;
        }
        else if (fightEndCount >= 6)
        {
            fightRound = 3;
        }
        else
        {
            fightRound = 1;
        }

        // The round tip always appears. The start tip is appended only when no row is in Prepare
        // or Fighting.
        string tip = StrDict.GetStr("group_fight_round_tip" + fightRound);
        if (!fighting)
        {
            tip += StrDict.GetStr("group_fight_start_tip" + fightRound);
        }
        groupFightTip.Text = tip;
    }

    /// <summary>
    /// Each row is first fully hidden, so a refresh never leaves stale widgets visible. Only the
    /// parts that apply are then revealed.
    /// </summary>
    private void UpdateFightList()
    {
        for (int i = 1; i <= 7; ++i)
        {
            GroupControls rowControls = fightGroupControls[i];
            HideAllGroupControl(rowControls);
            if (!allFightResults.ContainsKey(i))
            {
                continue;
            }
            var result = allFightResults[i];
            
            // The fighting marker depends only on the time status and is shown for every row, row
            // 1 included.
            if (result.fightTimeStatus == FightTimeStatus.Fighting)
            {
                rowControls.fighting.IsVisible = true;
            }
            
            // Row 1 shows neither side nor the win marks, only the fighting marker and the winner
            // panel.
            if (i != 1)
            {
                var first = result.first;
                if (first != null)
                {
                    rowControls.group1.IsVisible = true;
                    rowControls.groupNamel.IsVisible = true;
                    // The flag is zero-based. Flag 0 gives "family_icon_1".
                    rowControls.group1.SpriteName = "family_icon_" + (first.flag + 1);
                    rowControls.groupNamel.Text = first.name;
                }

                var second = result.second;
                if (second != null)
                {
                    rowControls.group2.IsVisible = true;
                    rowControls.groupName2.IsVisible = true;
                    rowControls.group2.SpriteName = "family_icon_" + (second.flag + 1);
                    rowControls.groupName2.Text = second.name;
                }

                // Win marks appear only after the fight has ended, or when there is no fight time
                // at all.
                if (result.fightTimeStatus == FightTimeStatus.FightEnd || result.fightTimeStatus == FightTimeStatus.None)
                {
                    if (result.result == FightResult.First)
                    {
                        rowControls.firstWin.IsVisible = true;
                    }
                    else if (result.result == FightResult.Second)
                    {
                        rowControls.secondWin.IsVisible = true;
                    }
                }
            }

            // The winner panel follows the same status rule for every row, row 1 included.
            if (result.fightTimeStatus == FightTimeStatus.FightEnd || result.fightTimeStatus == FightTimeStatus.None)
            {
                var winner = result.winner;
                if (result.winner != null)
                {
                    rowControls.winner.IsVisible = true;
                    rowControls.winnerName.IsVisible = true;
                    rowControls.winner.SpriteName = "family_icon_" + (winner.flag + 1);
                    rowControls.winnerName.Text = winner.name;
                }
            }
        }
    }

    /// <summary>
    /// Hides all ten widgets, including dice, which nothing here shows again.
    /// </summary>
    private void HideAllGroupControl(GroupControls groupControls)
    {
        groupControls.winnerName.IsVisible = false;
        groupControls.winner.IsVisible = false;
        groupControls.dice.IsVisible = false;
        groupControls.fighting.IsVisible = false;
        groupControls.firstWin.IsVisible = false;
        groupControls.group1.IsVisible = false;
        groupControls.group2.IsVisible = false;
        groupControls.groupName2.IsVisible = false;
        groupControls.groupNamel.IsVisible = false;
        groupControls.secondWin.IsVisible = false;
    }

    private void OnClickButton(dfControl control, dfMouseEventArgs args)
    {
        // The Tag was set to ButtonTag.Close in Start. The close button is the only control wired
        // to this handler.
        ButtonTag tag = (ButtonTag)control.Tag;
        switch (tag)
        {
            case ButtonTag.Close:
                {
                    GameScriptProxy.Instance.commonProxy.DestroyView();
                    break;
                }
        }
    }
}
