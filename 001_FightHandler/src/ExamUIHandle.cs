/*
 * Drives a timed daily quiz panel built on dfControl widgets. The static Create sends a subject
 * query to the server and registers two handlers. When the reply arrives, RecvQueryResult
 * instantiates the panel prefab, attaches this component and calls Init, which caches controls and
 * server data. The start button runs a three-second lead-in. Then each subject is shown in turn,
 * with a per-second countdown driven by InvokeRepeating, and the chosen or timed-out answers are
 * collected in sendExamResult. After the last subject the answers go to the server with an elapsed
 * time and a hashed signature, and RecvSubmitResult shows the result panel through the static
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// One instance exists per opened panel; the static fields carry the root panel and the live
/// instance between the static network callbacks.
/// </summary>
public class ExamUIHandle : MonoBehaviour
{
    /// <summary>
    /// Time taken from TimeUtil.GetTime when StartExam runs; the submitted exam time and the
    /// signature are both measured from it.
    /// </summary>
    private long beginExamTime = 0;
    private int countdownTime = 0;
    private int curExamIndex = 0;
    private int curSubjectId = 0;
    /// <summary>
    /// Seconds left on the current subject; StartNextSubject sets it to 10 and ExamCountdown
    /// decrements it once per second.
    /// </summary>
    private int curCounddownTime = 0;
    /// <summary>
    /// One-based key into historyTopList for the history page on display, kept between 1 and
    /// historyTopList.Count by the page buttons.
    /// </summary>
    private int curExamHistoryIndex = 0;
    private int curExamHistoryID = 0;
    /// <summary>
    /// Parent control for the prefab, stored by Create and used later by RecvQueryResult, so Create
    /// has to run first.
    /// </summary>
    private static dfControl rootPanel;
    /// <summary>
    /// Highest weekday number that counts as an exam day, and also the round-name slot used on days
    /// 6 and 0.
    /// </summary>
    private static int maxRoundIndex = 5;
    /// <summary>
    /// Latest instance created by RecvQueryResult; RecvSubmitResult forwards the server reply to
    /// it.
    /// </summary>
    private static ExamUIHandle examUIHandle;
    private GameObject effectCounddown;
    /// <summary>
    /// Value taken from the query reply's "confusion" field and appended to the elapsed time before
    /// hashing in MakeSignature.
    /// </summary>
    private string timeConfusion = string.Empty;
    private dfControl examBasePanel;
    private dfControl historyPanel;
    private dfControl topPrizePanel;
    private dfControl examPanel;
    private dfControl resultPanel;
    private GameObject answerEffect;

    //UI Control
    dfLabel mainCurTitle;
    dfLabel mainCurRound;
    dfControl mainCloseBtn;
    dfControl startCoundDownBtn;
    dfControl viewPrizeBtn;
    dfControl viewHistoryBtn;
    dfControl Mask;
    dfScrollPanel topItemPanel;
    dfControl prizeBackBtn;
    dfLabel curSubjectIdLabel;
    dfRichTextLabel curSubjectDes;
    dfLabel curCoundDownLabel;
    dfControl aniSprite;

    dfLabel resultExamIndex;
    dfLabel resultTotalScore;
    dfLabel resultExamTime;
    dfLabel examCurScore;
    dfLabel examCurTitle;
    dfLabel examCurTitle1;
    dfLabel examCurTitle2;
    dfLabel examCurPrize;
    dfLabel examPassStamp;
    dfLabel SilverCount;
    dfButton takePrizeBtn;

    dfLabel TotalScore;
    dfLabel ScoreValue;
    dfLabel TotalTime;
    dfLabel TimeValue;

    dfControl historyCloseBtn;
    dfControl historyPrePage;
    dfControl historyNextPage;
    dfLabel roundIndexLabel;

    /// <summary>
    /// Answers to send, keyed by the one-based subject index as a string, each holding the subject
    /// id and the chosen answer slot (0 when time ran out).
    /// </summary>
    Dictionary<string, object> sendExamResult = new Dictionary<string, object>();
    Dictionary<string, object> recvExamResult = new Dictionary<string, object>();
    Dictionary<string, object> recvExamData = new Dictionary<string, object>();
    Dictionary<string, object> subjectList = new Dictionary<string, object>();
    Dictionary<string, object> historyTopList = new Dictionary<string, object>();

    /// <summary>
    /// Slots 1 to 6 in the prize panel, filled two per rank by OnViewPrize.
    /// </summary>
    Dictionary<int, dfSprite> prizeIconList = new Dictionary<int, dfSprite>();
    Dictionary<int, dfLabel> prizeCountList = new Dictionary<int, dfLabel>();

    /// <summary>
    /// Answer slots 1 to 4, matching the Tag values set on the answer buttons in InitControls.
    /// </summary>
    Dictionary<int, dfControl> answerLabelList = new Dictionary<int, dfControl>();
    Dictionary<int, dfControl> answerBtnList = new Dictionary<int, dfControl>();
    Dictionary<int, dfLabel> answerDesList = new Dictionary<int, dfLabel>();

    Dictionary<int, dfControl> itemPanelList = new Dictionary<int, dfControl>();
    Dictionary<int, dfControl> orderItemlList = new Dictionary<int, dfControl>();
    Dictionary<int, dfControl> noPlayerLabelList = new Dictionary<int, dfControl>();
    Dictionary<int, dfSprite> playerIconList = new Dictionary<int, dfSprite>();
    Dictionary<int, dfLabel> playerNameList = new Dictionary<int, dfLabel>();
    Dictionary<int, dfLabel> playerScoreList = new Dictionary<int, dfLabel>();
    Dictionary<int, dfLabel> playerTimeList = new Dictionary<int, dfLabel>();

    /// <summary>
    /// Prize slots for the three history rows, two per row: row 1 uses keys 1 and 2, row 2 uses 3
    /// and 4, and row 3 uses 5 and 6.
    /// </summary>
    Dictionary<int, dfSprite> hisPrizeIconList = new Dictionary<int, dfSprite>();
    Dictionary<int, dfLabel> hisPrizeCountList = new Dictionary<int, dfLabel>();

    /// <summary>
    /// Must run once, right after the component is added, because InitControls subscribes handlers
    /// and uses Add on the slot dictionaries, which would throw on a second call.
    /// </summary>
    private void Init(Dictionary<string, object> msg, dfControl _examBasePanel)
    {
        examBasePanel = _examBasePanel;
        InitControls();

        beginExamTime = 0;
        countdownTime = 0;
        curExamIndex = 0;
        curSubjectId = 0;
        curCounddownTime = 0;
        timeConfusion = string.Empty;

        sendExamResult.Clear();
        recvExamResult.Clear();
        recvExamData.Clear();
        subjectList.Clear();
        // Only a response_type of 0 supplies the subject list and the confusion value. On any
        // other type subjectList stays empty, so StartNextSubject would submit straight away.
        int eResponseType = Convert.ToInt32(msg["response_type"]);
        if (eResponseType == 0)
        {
            timeConfusion = msg["confusion"].ToString();
            subjectList = msg["subject_list"] as Dictionary<string, object>;
        }

        // exam_data and history_list are optional. When a key is absent, the field keeps its
        // cleared or earlier value.
        if (msg.ContainsKey("exam_data"))
        {
            recvExamData = msg["exam_data"] as Dictionary<string, object>;
        }

        if (msg.ContainsKey("history_list"))
        {
            historyTopList = msg["history_list"] as Dictionary<string, object>;
        }

        UpdateExamName();
        UpdateExamTitle();
        InitExamTotal();

        topPrizePanel.IsVisible = false;
        historyPanel.IsVisible = false;
        topPrizePanel.IsVisible = false;
        examPanel.IsVisible = false;
        resultPanel.IsVisible = false;
    }

    /// <summary>
    /// Sums every per-subject entry of the stored exam_result to show today's totals. For example,
    /// scores 3 and 5 with times 40 and 85 show 8 and "2'5''" (125 seconds is 2 minutes and 5
    /// seconds).
    /// </summary>
    private void InitExamTotal()
    {
        Dictionary<string, object> examResult = recvExamData["exam_result"] as Dictionary<string, object>;
        // No earlier result: the four total labels are hidden, not left showing zeros.
        if (examResult == null || examResult.Count == 0)
        {
            TotalScore.SetVisible(false);
            ScoreValue.SetVisible(false);
            TotalTime.SetVisible(false);
            TimeValue.SetVisible(false);
        }
        else
        {
            TotalScore.SetVisible(true);
            ScoreValue.SetVisible(true);
            TotalTime.SetVisible(true);
            TimeValue.SetVisible(true);

            int score = 0, time = 0;
            foreach (var item in examResult)
            {
                Dictionary<string, object> dict = item.Value as Dictionary<string, object>;
                score += dict["cur_score"].ToInt();
                time += dict["cur_time"].ToInt();
            }
            ScoreValue.Text = score.ToString();

            TimeValue.Text = GameScriptProxy.Instance.commonProxy.Strcat("{0}'{1}''", (time / 60), (time % 60));
        }
    }

    /// <summary>
    /// Handles the server reply to SubmitExamResult. A response_type of 0 replaces the stored
    /// result and exam data and shows the result panel. Any other type only hides the question
    /// panel.
    /// </summary>
    private void UpdateExamResult(Dictionary<string, object> msg)
    {
        int eResponseType = Convert.ToInt32(msg["response_type"]);
        if (eResponseType == 0)
        {
            recvExamResult = msg["exam_result"] as Dictionary<string, object>;
            recvExamData = msg["exam_data"] as Dictionary<string, object>;

            historyPanel.IsVisible = false;
            topPrizePanel.IsVisible = false;
            examPanel.IsVisible = false;
            resultPanel.IsVisible = true;

            int examIndex = recvExamResult["exam_index"].ToInt();
            int roundIndex = recvExamResult["round_index"].ToInt();
            int totalScore = recvExamResult["total_score"].ToInt();
            int totalTime = recvExamResult["total_time"].ToInt();
            int curSubjectCount = recvExamResult["cur_count"].ToInt();
            int curSubjectScore = recvExamResult["cur_score"].ToInt();
            int curPrize = recvExamResult["prize_count"].ToInt();
            bool passed = recvExamResult["passed"].ToBool();

            resultExamIndex.Text = GameScriptProxy.Instance.commonProxy.Strcat(StrDict.GetStr("exam_top_index"), examIndex);
            resultTotalScore.Text = GameScriptProxy.Instance.commonProxy.Strcat(StrDict.GetStr("exam_total_score2"), totalScore);
            resultExamTime.Text = FormatTimeString(totalTime);
            examCurScore.Text = GameScriptProxy.Instance.commonProxy.Strcat(StrDict.GetStr("exam_cur_score"), curSubjectCount, curSubjectScore);
            // Integer division, so a prize_count of 25000 shows 2 and anything below 10000 shows
            // 0.
            examCurPrize.Text = GameScriptProxy.Instance.commonProxy.Strcat(StrDict.GetStr("exam_cur_prize"), curPrize / 10000);
            TotalScore.SetVisible(true);
            ScoreValue.SetVisible(true);
            TotalTime.SetVisible(true);
            TimeValue.SetVisible(true);

            ScoreValue.Text = totalScore.ToString();
            TimeValue.Text = GameScriptProxy.Instance.commonProxy.Strcat("{0}'{1}''", totalTime / 60, totalTime % 60);

            if (passed)
            {
                examPassStamp.IsVisible = true;
                examCurTitle1.IsVisible = true;
                examCurTitle2.IsVisible = true;
                examCurTitle.IsVisible = true;
                // exam_title is a zero-based config array and round_index starts at 1, so round 3
                // reads element 2.
                examCurTitle.Text = JSONConfigManager.GetArrayConfigData("exam_title")[roundIndex - 1].ToString();
            }
            else
            {
                examPassStamp.IsVisible = false;
                examCurTitle1.IsVisible = false;
                examCurTitle2.IsVisible = false;
                examCurTitle.IsVisible = false;
            }

            // The button text and OnTakePrize use the same prize_count test, so the button label
            // matches what clicking it will do.
            if (recvExamResult.ContainsKey("prize_count") && recvExamResult["prize_count"].ToInt() > 0)
            {
                takePrizeBtn.Text = "lingqu";
            }
            else
            {
                takePrizeBtn.Text = "sure";
            }

            // Refreshes the main title from the newly received exam_data, which may carry a higher
            // max_title.
            UpdateExamTitle();
        }
        else
        {
            examPanel.IsVisible = false;
        }
    }

    /// <summary>
    /// Looks up every child control by name and wires the click handlers. OnDestroy removes exactly
    /// these subscriptions.
    /// </summary>
    private void InitControls()
    {
        historyPanel = examBasePanel.Find("historyPanel");
        topPrizePanel = examBasePanel.Find("topPrizePanel");
        examPanel = examBasePanel.Find("examPanel");
        resultPanel = examBasePanel.Find("resultPanel");
        mainCloseBtn = examBasePanel.Find("mainCloseBtn");
        startCoundDownBtn = examBasePanel.Find("startCoundDownBtn");
        viewPrizeBtn = examBasePanel.Find("viewPrizeBtn");
        viewHistoryBtn = examBasePanel.Find("viewHistoryBtn");

        mainCurTitle = examBasePanel.Find("mainCurTitle") as dfLabel;
        mainCurRound = examBasePanel.Find("mainCurRound") as dfLabel;
        Mask = examBasePanel.Find("Mask");

        TotalScore = examBasePanel.Find("total_score") as dfLabel;
        ScoreValue = examBasePanel.Find("scroe_value") as dfLabel;
        TotalTime = examBasePanel.Find("total_time") as dfLabel;
        TimeValue = examBasePanel.Find("time_value") as dfLabel;

        topItemPanel = historyPanel.Find("ItemPanel") as dfScrollPanel;
        prizeBackBtn = topPrizePanel.Find("prizeBackBtn");

        // Six prize slots, enough for OnViewPrize's i * 2 + j + 1 with up to three ranks of two
        // prizes each.
        for (int i = 1; i <= 6; i++)
        {
            prizeIconList.Add(i, topPrizePanel.Find("PrizeIcon" + i) as dfSprite);
            prizeCountList.Add(i, topPrizePanel.Find("PrizeCount" + i) as dfLabel);
            prizeIconList[i].Click += OnClickItem;
        }

        curSubjectIdLabel = examPanel.Find("curSubjectIdLabel") as dfLabel;
        curSubjectDes = examPanel.Find("curSubjectDes") as dfRichTextLabel;
        curCoundDownLabel = examPanel.Find("curCoundDownLabel") as dfLabel;

        for (int i = 1; i <= 4; i++)
        {
            var answerlabel = examPanel.Find("answer" + i);
            var answerBtn = examPanel.Find("answerBtn" + i);
            var answerDes = examPanel.Find("answerDes" + i) as dfLabel;
            answerLabelList.Add(i, answerlabel);
            answerBtnList.Add(i, answerBtn);
            answerDesList.Add(i, answerDes);
            // The Tag stores the one-based slot number; OnSelectAnswer reads it back as the chosen
            // answer index.
            answerBtn.Tag = i;
            answerBtn.Click += OnSelectAnswer;
        }

        resultExamIndex = resultPanel.Find("resultExamIndex") as dfLabel;
        resultTotalScore = resultPanel.Find("resultTotalScore") as dfLabel;
        resultExamTime = resultPanel.Find("resultExamTime") as dfLabel;
        examCurScore = resultPanel.Find("examCurScore") as dfLabel;
        examCurTitle = resultPanel.Find("examCurTitle") as dfLabel;
        examCurTitle1 = resultPanel.Find("examCurTitle1") as dfLabel;
        examCurTitle2 = resultPanel.Find("examCurTitle2") as dfLabel;
        examCurPrize = resultPanel.Find("examCurPrize") as dfLabel;
        examPassStamp = resultPanel.Find("examPassStamp") as dfLabel;
        SilverCount = resultPanel.Find("SilverCount") as dfLabel;
        aniSprite = resultPanel.Find("AniSprite") as dfSprite;
        takePrizeBtn = resultPanel.Find("takePrizeBtn") as dfButton;
        
        historyCloseBtn = historyPanel.Find("historyCloseBtn");
        historyPrePage = historyPanel.Find("historyPrePage");
        historyNextPage = historyPanel.Find("historyNextPage");
        roundIndexLabel = historyPanel.Find("roundIndex") as dfLabel;

        for (int i = 0; i < 3; i++)
        {
            int test = i + 1;
            var itemPanel = historyPanel.Find("orderItem" + test);
            itemPanelList.Add(test, itemPanel);

            var orderItem = itemPanel.Find("OrderItemPanel");
            orderItemlList.Add(test, orderItem);

            var noPlayer = itemPanel.Find("NoPlayerLabel");
            noPlayerLabelList.Add(test, noPlayer);

            playerIconList[test] = orderItem.Find("PlayerIcon") as dfSprite;
            playerNameList[test] = orderItem.Find("PlayerName") as dfLabel;
            playerScoreList[test] = orderItem.Find("PlayerScore") as dfLabel;
            playerTimeList[test] = orderItem.Find("TimeCount") as dfLabel;

            for (int j = 1; j <= 2; j++)
            {
                // Example: for the second row (i = 1) the loop gives k = 3 and 4, the keys
                // ShowOrderInfo computes as (order - 1) * 2 + i + 1 for order 2.
                int k = i * 2 + j;
                hisPrizeIconList[k] = orderItem.Find("PrizeIcon" + j) as dfSprite;
                hisPrizeCountList[k] = orderItem.Find("PrizeCount" + j) as dfLabel;
                hisPrizeIconList[k].Click += OnClickItem;
            }
        }

        mainCloseBtn.Click += OnClose;
        startCoundDownBtn.Click += OnStartCoundDown;
        takePrizeBtn.Click += OnTakePrize;
        prizeBackBtn.Click += OnViewPrize;
        viewPrizeBtn.Click += OnViewPrize;
        viewHistoryBtn.Click += OnViewHistory;
        historyCloseBtn.Click += OnCloseHistory;
        historyPrePage.Click += OnHistoryPrePage;
        historyNextPage.Click += OnHistoryNextPage;
    }

    /// <summary>
    /// Three-second lead-in started by OnStartCoundDown, matching the countdown effect shown at the
    /// same time; StartExam then removes that effect.
    /// </summary>
    private IEnumerator ReadyCountdown()
    {
        yield return new WaitForSeconds(3f);
        StopCoroutine(ReadyCountdown());
        StartExam();
    }

    /// <summary>
    /// Lets the prize animation play for three seconds before the result panel is hidden.
    /// </summary>
    private IEnumerator CloseResultPanel()
    {
        yield return new WaitForSeconds(3f);
        StopCoroutine(CloseResultPanel());
        resultPanel.IsVisible = false;
    }

    /// <summary>
    /// Runs once a second after InvokeRepeating starts it. Starting from 10, ticks 1 to 10 show 9
    /// down to 0, and tick 11 finds 0 and records a timeout.
    /// </summary>
    private void ExamCountdown()
    {
        if (curCounddownTime == 0)
        {
            // Answer slot 0 records that nothing was chosen. Dictionary.Add throws on a repeated
            // key, so each subject index may be recorded only once, here or in OnSelectAnswer.
            Dictionary<string, object> examResult = new Dictionary<string, object>();
            examResult["id"] = curSubjectId;
            examResult["index"] = 0;
            sendExamResult.Add(curExamIndex.ToString(), examResult);
            if (IsInvoking("ExamCountdown"))
            {
                CancelInvoke("ExamCountdown");
            }
            // The invoke is cancelled first so no further tick can record the same subject again
            // during the one-second ShowAnswer pause.
            StartCoroutine(ShowAnswer());
        }
        else
        {
            --curCounddownTime;
            curCoundDownLabel.Text = curCounddownTime.ToString();
        }
    }

    /// <summary>
    /// Weekdays 6 and 0 fall back to the last round name. Day 6 becomes 5 and reads element 4 of
    /// exam_name; days 1 to 5 read elements 0 to 4.
    /// </summary>
    private void UpdateExamName()
    {
        int curDayIndex = GetWeekDay();
        if (curDayIndex == 6 || curDayIndex == 0)
        {
            curDayIndex = maxRoundIndex;
        }
        var roundNameList = JSONConfigManager.GetArrayConfigData("exam_name");
        mainCurRound.Text = roundNameList[curDayIndex - 1].ToString();
    }

    /// <summary>
    /// max_title is a one-based index into exam_title. A value of 0 or a missing key shows the
    /// literal "exam_no_title" text.
    /// </summary>
    private void UpdateExamTitle()
    {
        if (recvExamData.ContainsKey("max_title"))
        {
            var topTitle = recvExamData["max_title"].ToInt();
            if (topTitle > 0)
            {
                var topTitleList = JSONConfigManager.GetArrayConfigData("exam_title");
                mainCurTitle.Text = topTitleList[topTitle - 1].ToString();
            }
            else
            {
                mainCurTitle.Text = "exam_no_title";
            }
        }
        else
        {
            mainCurTitle.Text = "exam_no_title";
        }
    }

    private int GetWeekDay()
    {
        long curDate = TimeUtil.GetLocalTime(TimeUtil.GetServerStandardTimeStamp());
        int curWeekDay = TimeUtil.GetWeekDays(curDate);
        return curWeekDay;
    }

    /// <summary>
    /// Open only on weekdays 1 to maxRoundIndex, from 43200 to 50400 seconds into the day
    /// inclusive, so 14:00:00 still passes and 14:00:01 does not.
    /// </summary>
    private bool IsExamTime()
    {
        int curWeekDay = GetWeekDay();
        if (curWeekDay > maxRoundIndex || curWeekDay <= 0)
        {
            return false;
        }

        long beginTime = 12 * 3600; //12:00
        long endTime = 14 * 3600;   //14:00
        DateTime curDateTime = TimeUtil.ToDateTime(TimeUtil.GetServerStandardTimeStamp());
        long curTime = curDateTime.Hour * 3600 + curDateTime.Minute * 60 + curDateTime.Second;
        if (curTime >= beginTime && curTime <= endTime)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The window starts 3 hours (10800 seconds) after the week start given by TimeUtil and runs
    /// 604800 seconds (7 days), with both ends inclusive.
    /// </summary>
    private static bool IsExamWeek(long inputTime)
    {
        long weekStart = TimeUtil.GetWeekBeginTime(TimeUtil.GetServerStandardTimeStamp()) + 3 * 60 * 60;
        long weekEnd = weekStart + 7 * 24 * 3600;
        long curDateTime = TimeUtil.GetLocalTime(inputTime);

        if (curDateTime >= weekStart && curDateTime <= weekEnd)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Treats the exam as already taken today when the stored submit time falls on the same weekday
    /// as now and is less than 86400 seconds away. One day later the weekday differs; seven days
    /// later the gap is too large.
    /// </summary>
    private bool IsResultSubmit()
    {
        if (!recvExamData.ContainsKey("submit_time"))
        {
            return false;
        }

        var submitTime = recvExamData["submit_time"].ToInt();
        long lastAnswerDate = TimeUtil.GetLocalTime(submitTime);
        long curDate = TimeUtil.GetLocalTime(TimeUtil.GetServerStandardTimeStamp());
        // The names are swapped: lastAnswerDay holds today's weekday and curWeekDay holds the
        // submission's weekday. The equality test gives the same result either way.
        int lastAnswerDay = TimeUtil.GetWeekDays(curDate);
        int curWeekDay = TimeUtil.GetWeekDays(lastAnswerDate);
        if (lastAnswerDay == curWeekDay && Math.Abs(curDate - lastAnswerDate) < 24 * 3600)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Splits seconds into minutes and remainder, for example 125 as "2'5''", then places that text
    /// into the localized time-consumed template.
    /// </summary>
    private string FormatTimeString(int timeSeconds)
    {
        string timeValue = GameScriptProxy.Instance.commonProxy.Strcat("{0}'{1}''", timeSeconds / 60, timeSeconds % 60);
        string timeString = GameScriptProxy.Instance.commonProxy.Strcat(StrDict.GetStr("exam_time_consume"), timeValue); 
        return timeString;
    }

    private void OnAnimationComplete(dfTweenPlayableBase sender)
    {
        SetSilverAnimation(false);
    }

    /// <summary>
    /// Each show subscribes OnAnimationComplete once, and the completion callback calls back here
    /// with false to remove it again, so handlers do not pile up across plays.
    /// </summary>
    private void SetSilverAnimation(bool isVisible)
    {
        aniSprite.IsVisible = isVisible;
        dfTweenGroup twGroup = aniSprite.GetComponent<dfTweenGroup>();
        if (isVisible)
        {
            twGroup.Play();
            twGroup.TweenCompleted += OnAnimationComplete;
        }
        else
        {
            twGroup.TweenCompleted -= OnAnimationComplete;
        }
    }

    /// <summary>
    /// Shows the prize amount as received, without the division by 10000 used for the result text.
    /// </summary>
    private void PlaySilverAnimation()
    {
        if (recvExamResult.ContainsKey("prize_count"))
        {
            SilverCount.Text = Convert.ToString(recvExamResult["prize_count"].ToInt());
            SetSilverAnimation(true);
        }
    }

    private int GetPlayerIcon(int order, Dictionary<string, object> topInfo)
    {
        return topInfo["show_type"].ToInt();
    }

    private string GetOrderName(int order, Dictionary<string, object> topInfo)
    {
        return topInfo["name"].ToString();
    }

    private string GetOrderScore(int order, Dictionary<string, object> topInfo)
    {
        int score = topInfo["score"].ToInt();
        string scoreString = GameScriptProxy.Instance.commonProxy.Strcat(StrDict.GetStr("exam_top_score"), score);
        return scoreString;
    }

    private string GetOrderTime(int order, Dictionary<string, object> topInfo)
    {
        int answerTime = topInfo["time"].ToInt();
        string timeString = FormatTimeString(answerTime);
        return timeString;
    }

    /// <summary>
    /// historyTopList is keyed "1".."n". Each entry has an index shown as the round number and a
    /// top_list keyed "1" to "3", and a missing rank shows the no-player label in its row.
    /// </summary>
    private void ShowCurHistoryInfo()
    {
        Dictionary<string, object> examHistoryDict = historyTopList[curExamHistoryIndex.ToString()] as Dictionary<string, object>;
        curExamHistoryID = examHistoryDict["index"].ToInt();
        Dictionary<string, object> topPlayerList = examHistoryDict["top_list"] as Dictionary<string, object>;

        roundIndexLabel.Text = GameScriptProxy.Instance.commonProxy.Strcat(StrDict.GetStr("exam_top_index"), curExamHistoryID);

        for (int i = 1; i <= 3; i++)
        {
            if (topPlayerList.ContainsKey(i.ToString()))
            {
                orderItemlList[i].IsVisible = true;
                noPlayerLabelList[i].IsVisible = false;
                ShowOrderInfo(i, topPlayerList[i.ToString()] as Dictionary<string, object>);
            }
            else
            {
                noPlayerLabelList[i].IsVisible = true;
                orderItemlList[i].IsVisible = false;
            }
        }
    }

    /// <summary>
    /// Prize slots come from the exam_prize config row for this rank, not from the server entry.
    /// Each icon's Tag keeps its JObject so OnClickItem can open its details.
    /// </summary>
    private void ShowOrderInfo(int order, Dictionary<string, object> topInfo)
    {
        GameScriptProxy.Instance.commonProxy.SetIcon(playerIconList[order],
            4, GetPlayerIcon(order, topInfo), true);
        playerNameList[order].Text = GetOrderName(order, topInfo);
        playerScoreList[order].Text = GetOrderScore(order, topInfo);
        playerTimeList[order].Text = GetOrderTime(order, topInfo);

        Newtonsoft.Json.Linq.JArray examPrizeList = JSONConfigManager.GetArrayConfigData("exam_prize");
        Newtonsoft.Json.Linq.JArray curOrderPrizeList = examPrizeList[order - 1] as Newtonsoft.Json.Linq.JArray;
        for (int i = 0; i < curOrderPrizeList.Count; ++i)
        {
            Newtonsoft.Json.Linq.JObject curPrizeItem = curOrderPrizeList[i] as Newtonsoft.Json.Linq.JObject;
            int object_type = (int)curPrizeItem["object_type"];
            int attach_type = (int)curPrizeItem["attach_type"];
            int attach_count = (int)curPrizeItem["attach_count"];
            int index = (order - 1) * 2 + i + 1;
            GameScriptProxy.Instance.commonProxy.SetIcon(hisPrizeIconList[index], object_type, attach_type, true);
            hisPrizeIconList[index].Tag = curPrizeItem;
            hisPrizeCountList[index].Text = attach_count.ToString();
        }
    }

    /// <summary>
    /// Resets the per-attempt state right before the first subject. sendExamResult must be empty
    /// here, because its keys restart at 1.
    /// </summary>
    private void StartExam()
    {
        if (effectCounddown != null)
        {
            effectCounddown.Destroy();
        }
        countdownTime = 0;
        curExamIndex = 0;
        curSubjectId = 0;
        curCounddownTime = 0;

        sendExamResult.Clear();
        recvExamResult.Clear();

        examPanel.IsVisible = true;
        // Taken before the first subject appears, so the measured time includes every countdown
        // and every one-second answer pause.
        beginExamTime = TimeUtil.GetTime();
        StartNextSubject();
    }

    /// <summary>
    /// Advances through subjectList keys "1".."n". Once curExamIndex reaches the subject count, the
    /// same call submits instead of showing another subject.
    /// </summary>
    private void StartNextSubject()
    {
        if (curExamIndex >= subjectList.Count)
        {
            SubmitExamResult();
            return;
        }
        ++curExamIndex;
        curCounddownTime = 10;
        var curSubjectDict = subjectList[curExamIndex.ToString()] as Dictionary<string, object>;
        curSubjectId = curSubjectDict["id"].ToInt();
        curSubjectIdLabel.Text = GameScriptProxy.Instance.commonProxy.Strcat(StrDict.GetStr("exam_index"), curExamIndex);
        curSubjectDes.Text = curSubjectDict["subject"].ToString();
        curCoundDownLabel.Text = curCounddownTime.ToString();
        // All four slots are hidden and cleared first, so a subject with fewer answers leaves no
        // stale options or selection highlight behind.
        for (int i = 1; i <= answerBtnList.Count; ++i)
        {
            answerLabelList[i].IsVisible = false;
            (answerBtnList[i] as dfButton).BackgroundSprite = string.Empty;
        }

        var curAnswerDict = curSubjectDict["answer_list"] as Dictionary<string, object>;
        // Answer keys run "1".. up to the count, and only that many slots are shown. A subject
        // needs at most four answers to fit the slots.
        for (int i = 1; i <= curAnswerDict.Count; ++i)
        {
            answerLabelList[i].IsVisible = true;
            var answerContent = curAnswerDict[i.ToString()] as Dictionary<string, object>;
            answerDesList[i].Text = answerContent["answer"].ToString();
        }

        // First tick one second from now, then every second, until ExamCountdown or OnSelectAnswer
        // cancels it.
        InvokeRepeating("ExamCountdown", 1f, 1f);
    }

    private void SubmitExamResult()
    {
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");

        Dictionary<string, object> submitMsg = new Dictionary<string, object>();
        // One unit per subject is taken off the elapsed time, the same number as the one-second
        // ShowAnswer pauses. For example, a start at 1000, a finish at 1062 and 5 subjects send
        // 57.
        submitMsg.Add("exam_time", TimeUtil.GetTime() - beginExamTime - subjectList.Count);
        submitMsg.Add("signature", MakeSignature());
        submitMsg.Add("exam_result", sendExamResult);
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsSubmitExamResult, submitMsg);
    }

    /// <summary>
    /// Joins the elapsed time, computed with the same formula as exam_time, to the confusion value
    /// as "{time}&amp;{confusion}", then hashes it with StringToMD5.
    /// </summary>
    private string MakeSignature()
    {
        string timeString = GameScriptProxy.Instance.commonProxy.Strcat("{0}&{1}", TimeUtil.GetTime() - beginExamTime - subjectList.Count, timeConfusion);
        string signature = GameScriptProxy.Instance.commonProxy.StringToMD5(timeString);
        return signature;
    }

	void Update () 
    {
	}

    /// <summary>
    /// The server reply to Create's query. It needs rootPanel to be set, and it replaces
    /// examUIHandle with the new instance.
    /// </summary>
    public static void RecvQueryResult(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.PrintMsg(msg);
        GameScriptProxy.Instance.commonProxy.WaitStop();
        var examBasePanel = rootPanel.GetComponent<dfControl>().AddPrefabWithPosition("UIPanel/ExamUI/ExamUIPanel", new Vector3(0, 0, 0));
        examUIHandle = examBasePanel.gameObject.AddComponent<ExamUIHandle>();
        examUIHandle.Init(msg, examBasePanel);
    }

    /// <summary>
    /// Routes the submit reply to the instance from RecvQueryResult, so it relies on that reply
    /// having been handled first.
    /// </summary>
    public static void RecvSubmitResult(Dictionary<string, object> msg)
    {
        GameScriptProxy.Instance.commonProxy.WaitStop();
        examUIHandle.UpdateExamResult(msg);
    }

    /// <summary>
    /// The time window is checked before the already-submitted test, so outside the window only the
    /// time hint appears.
    /// </summary>
    public void OnStartCoundDown(dfControl control, dfMouseEventArgs args)
    {
        if (!IsExamTime())
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("exam_time_tip"), 255, 255, 255);
        }
        else if (IsResultSubmit())
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("exam_result_submit"), 255, 255, 255);
        }
        else
        {
            effectCounddown = GameObjectExtensions.Create(string.Format("Effect/_UIEffects/Daoshu"));
            GameObjectExtensions.AddChild(this.gameObject, effectCounddown);
            effectCounddown.transform.parent = examBasePanel.transform;
            effectCounddown.transform.localPosition = new Vector3(0, 0, 0);
            // Disabling the button keeps a second click from starting another countdown and exam
            // while this one runs.
            startCoundDownBtn.Disable();
            StartCoroutine(ReadyCountdown());
        }
    }

    /// <summary>
    /// Toggles the prize panel, and the prize back button uses the same toggle. Slots are refilled
    /// from the config each time the panel opens.
    /// </summary>
    public void OnViewPrize(dfControl control, dfMouseEventArgs args)
    {
        topPrizePanel.IsVisible = !topPrizePanel.IsVisible;
        if (topPrizePanel.IsVisible)
        {
            Newtonsoft.Json.Linq.JArray examPrizeList = JSONConfigManager.GetArrayConfigData("exam_prize");
            for (int i = 0; i < examPrizeList.Count; ++i)
            {
                Newtonsoft.Json.Linq.JArray curOrderPrizeList = examPrizeList[i] as Newtonsoft.Json.Linq.JArray;
                for (int j = 0; j < curOrderPrizeList.Count; ++j)
                {
                    Newtonsoft.Json.Linq.JObject curPrizeItem = curOrderPrizeList[j] as Newtonsoft.Json.Linq.JObject;
                    int object_type = (int)curPrizeItem["object_type"];
                    int attach_type = (int)curPrizeItem["attach_type"];
                    int attach_count = (int)curPrizeItem["attach_count"];
                    int index = i * 2 + j + 1;
                    GameScriptProxy.Instance.commonProxy.SetIcon(prizeIconList[index], object_type, attach_type, true);
                    prizeIconList[index].Tag = curPrizeItem;
                    prizeCountList[index].Text = attach_count.ToString();
                }
            }
        }
    }

    public void OnCloseHistory(dfControl control, dfMouseEventArgs args)
    {
        historyPanel.IsVisible = false;
    }

    /// <summary>
    /// Opens on page 1 each time. Without any history entries only a hint is shown and the panel
    /// stays closed.
    /// </summary>
    public void OnViewHistory(dfControl control, dfMouseEventArgs args)
    {
        if (historyTopList.Count == 0)
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("exam_top_no_data"), 255, 255, 255);
            return;
        }

        historyPanel.IsVisible = true;
        curExamHistoryIndex = 1;
        ShowCurHistoryInfo();
    }

    /// <summary>
    /// Moves to the next higher history key. It stops with a hint at historyTopList.Count.
    /// </summary>
    public void OnHistoryPrePage(dfControl control, dfMouseEventArgs args)
    {
        if (curExamHistoryIndex >= historyTopList.Count)
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("exam_top_reach_end"), 255, 255, 255);
        }
        else
        {
            curExamHistoryIndex++;
            ShowCurHistoryInfo();
        }
    }

    /// <summary>
    /// Moves to the next lower history key. It stops with a hint at 1.
    /// </summary>
    public void OnHistoryNextPage(dfControl control, dfMouseEventArgs args)
    {
        if (curExamHistoryIndex <= 1)
        {
            GameScriptProxy.Instance.commonProxy.DisplayHint(StrDict.GetStr("exam_top_reach_end"), 255, 255, 255);
        }
        else
        {
            curExamHistoryIndex--;
            ShowCurHistoryInfo();
        }
    }

    /// <summary>
    /// Works only after a Tag has been set by OnViewPrize or ShowOrderInfo; each tag holds the
    /// prize's config JObject.
    /// </summary>
    private void OnClickItem(dfControl control, dfMouseEventArgs mouseEvent)
    {
        Newtonsoft.Json.Linq.JObject curPrizeItem = control.Tag as Newtonsoft.Json.Linq.JObject;
        int object_type = (int)curPrizeItem["object_type"];
        int attach_type = (int)curPrizeItem["attach_type"];
        GameScriptProxy.Instance.commonProxy.ShowInfo(object_type, attach_type);
    }

    /// <summary>
    /// With a prize, the panel closes after three seconds while the animation plays, and the button
    /// is disabled so the prize cannot be claimed twice. Without one, the panel closes at once.
    /// </summary>
    public void OnTakePrize(dfControl control, dfMouseEventArgs args)
    {
        if (recvExamResult.ContainsKey("prize_count") && recvExamResult["prize_count"].ToInt() > 0)
        {
            StartCoroutine(CloseResultPanel());
            takePrizeBtn.Disable();
            PlaySilverAnimation();
        }
        else
        {
            resultPanel.IsVisible = false;
        }
    }

    /// <summary>
    /// The Tag set in InitControls gives the answer slot, 1 to 4, that is recorded for the current
    /// subject.
    /// </summary>
    public void OnSelectAnswer(dfControl control, dfMouseEventArgs args)
    {
        (control as dfButton).BackgroundSprite = "xuanzhong_new";
        Dictionary<string, object> examResult = new Dictionary<string, object>();
        examResult.Add("id", curSubjectId);
        examResult.Add("index", (int)control.Tag);
        sendExamResult.Add(curExamIndex.ToString(), examResult);
        // Stops the countdown so the timeout branch in ExamCountdown cannot also record this
        // subject.
        if (IsInvoking("ExamCountdown"))
        {
            CancelInvoke("ExamCountdown");
        }

        Dictionary<string, object> curSubjectDict = subjectList[curExamIndex.ToString()] as Dictionary<string, object>;
        Dictionary<string, object> curAnswerDict = curSubjectDict["answer_list"] as Dictionary<string, object>;
        Dictionary<string, object> answerContent = curAnswerDict[((int)control.Tag).ToString()] as Dictionary<string, object>;

        StartCoroutine(ShowAnswer());
    }

    /// <summary>
    /// The mask stays visible for the one-second pause, which blocks further clicks until the next
    /// subject is set up or the answers are submitted.
    /// </summary>
    public IEnumerator ShowAnswer()
    {
        Mask.SetVisible(true);
        yield return new WaitForSeconds(1f);
        StartNextSubject();
        Mask.SetVisible(false);
    }

    public void OnClose(dfControl control, dfMouseEventArgs args)
    {
        this.gameObject.Destroy();
    }

    /// <summary>
    /// Undoes every click subscription from InitControls and the two handler registrations from
    /// Create, and cancels any running countdown, so no callback reaches the destroyed panel.
    /// </summary>
    void OnDestroy()
    {
        mainCloseBtn.Click -= OnClose;
        startCoundDownBtn.Click -= OnStartCoundDown;
        takePrizeBtn.Click -= OnTakePrize;
        prizeBackBtn.Click -= OnViewPrize;
        viewPrizeBtn.Click -= OnViewPrize;
        viewHistoryBtn.Click -= OnViewHistory;
        historyCloseBtn.Click -= OnCloseHistory;
        historyPrePage.Click -= OnHistoryPrePage;
        historyNextPage.Click -= OnHistoryNextPage;

        for (int i = 1; i <= prizeIconList.Count; i++)
        {
            prizeIconList[i].Click -= OnClickItem;
        }

        for (int i = 1; i <= hisPrizeIconList.Count; i++)
        {
            hisPrizeIconList[i].Click -= OnClickItem;
        }

        for (int i = 1; i <= answerBtnList.Count; i++)
        {
            answerBtnList[i].Click -= OnSelectAnswer;
        }

        StopCoroutine(ReadyCountdown());
        StopCoroutine(CloseResultPanel());

        if (IsInvoking("ExamCountdown"))
			CancelInvoke("ExamCountdown");

        MsgHandler.UnRegistRequestFun(eMsgRequestType.submitExamResult, RecvSubmitResult);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.queryExamSubject, RecvQueryResult);
        GameScriptProxy.Instance.commonProxy.RefreshNameSys();
    }

    /// <summary>
    /// Opens the flow: it stores the root panel, sends the subject query with flag 0, registers the
    /// submit and query reply handlers, and shows a wait tip that RecvQueryResult stops.
    /// </summary>
    public static void Create(dfControl root)
    {
        rootPanel = root;
        Dictionary<string, object> sendMsg = new Dictionary<string, object>();
        sendMsg.Add("flag", 0);
        GameScriptProxy.Instance.netProxy.SendCommonMsg(eMsgEventID.gsQueryExamSubject, sendMsg);

        MsgHandler.RegistRequestFun(eMsgRequestType.submitExamResult, RecvSubmitResult);
        MsgHandler.RegistRequestFun(eMsgRequestType.queryExamSubject, RecvQueryResult);
        GameScriptProxy.Instance.commonProxy.WaitStart(20, "wait_server_tip_default");
    }
}
