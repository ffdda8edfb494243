/*
 * Runs the mail window. It loads the cached mail list into the static AllMailList, drops expired
 * entries, and splits the rest into unread, system, fight and question lists. One list at a time
 * is shown as paged slots on the left. Clicking a slot fills the right side with either a question
 * thread (questions, GM replies and star-rating panels) or a mail body with attachments and
 * accept/refuse buttons. Button handlers send network requests and mark mails read through the
 * static MarkMailRead, which rewrites the cache and refreshes the red-dot counts. Create must run
 * before Start, because Start looks up every control under the EmailBasicPanel that Create
 * assigns; OnDestroy unhooks events and saves the cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// 游箭系统。
/// 
/// </summary>
public class YouJianUIHandle : MonoBehaviour
{
    #region 游箭系统
    /// <summary>
    /// 问题时间,目前为一天
    /// </summary>
    private static long QuestionDurationTime = 1 * 24 * 60 * 60;
    /// <summary>
    /// 邮件存活时间、、目前为30天
    /// </summary>
    private static long MailDurationTime = 30 * 24 * 60 * 60;
    /// <summary>
    /// 是否阅读颜色
    /// </summary>
    private static Color32 ReadedColor = new Color32(230, 214, 201, 255);
    /// <summary>
    /// 未阅读颜色
    /// </summary>
    private static Color32 UnReadColor = new Color32(225, 140, 84, 255);
    #endregion

    #region Creat Slots

    /// <summary>
    /// 增加玩家发送的问题
    /// </summary>
    /// <param name="showTitle"></param>
    /// <param name="showContent"></param>
    private void AddQuestionItem(string showTitle, string showContent, bool isAsk = true)
    {
        // Each call appends a new slot at the end of QuestionInfoScrollPanel, so questions and
        // replies must be added in display order; ClearRightSlots is what empties the panel
        // between mails.
        dfControl slot = QuestionInfoScrollPanel.AddPrefab("UIPanel/EmailUIPrefab/QuestionSlot");
        dfLabel title = slot.Find("TitleLabel") as dfLabel;
        dfLabel content = slot.Find("ContentLabel") as dfLabel;

        title.Text = showTitle;
        content.Text = showContent;
        if (isAsk)
        {
            // Only the player's own entries (isAsk true) get the green title colour; GM replies
            // keep the prefab's colour.
            title.Color = new Color32(68, 156, 34, 255);
        }
        // The slot is resized to stack both labels plus 30 units of padding; for example, a
        // 20-high title and a 60-high content label give a slot 110 high. The width follows the
        // title label.
        slot.Size = new Vector2(title.Size.x, title.Size.y + content.Size.y + 30);
    }

    /// <summary>
    /// 增加 GM 回复的问题
    /// </summary>
    /// <param name="replyList"></param>
    /// <param name="questionID"></param>
    private void AddReplyItem(List<ReplyData> replyList, long questionID)
    {
        int showLength = replyList.Count;
        for (int loopindex = 0; loopindex < showLength; loopindex++)
        {
            // Every reply is shown under the fixed title key "gm_answer", in list order, directly
            // after its question.
            AddQuestionItem("gm_answer", replyList[loopindex].Content, false);
            // A rating panel is added only while UserPoint is 0, meaning the reply has no score
            // yet; once OnSendFeedback's score is stored through MarkMailFeedback, reopening the
            // mail no longer shows stars for that reply.
            if (replyList[loopindex].UserPoint == 0)
                AddFeedbackItem(questionID, replyList[loopindex].ReplyID);
        }
    }

    /// <summary>
    /// 增加玩家反馈的问题
    /// </summary>
    /// <param name="questionID"></param>
    private Dictionary<long, Dictionary<int, dfControl>> FeedbackPanelList = new Dictionary<long, Dictionary<int, dfControl>>();
    /// <summary>
    /// Adds a five-star rating panel under a reply and records it in FeedbackPanelList as [mail
    /// id][reply id], so OnRecvFeedbackResult can find and destroy that exact panel once the server
    /// accepts the score.
    /// </summary>
    private void AddFeedbackItem(long questionID, int replyID)
    {
        if (FeedbackPanelList.ContainsKey(questionID) == false)
            FeedbackPanelList.Add(questionID, new Dictionary<int, dfControl>());

        dfControl feedbackPanel = QuestionInfoScrollPanel.AddPrefab("UIPanel/EmailUIPrefab/QuestionFeedbackPanel");

        // Dictionary.Add throws if the same reply id is already stored for this mail;
        // ClearRightSlots empties the map before every redraw, so each reply is added once per
        // display.
        FeedbackPanelList[questionID].Add(replyID, feedbackPanel);

        for (int i = 0; i < 5; i++)
        {

            // The prefab must contain children named StarIcon1 to StarIcon5; the loop index i maps
            // to StarIcon(i+1).
            dfSprite starIcon = feedbackPanel.Find("StarIcon" + (i + 1)) as dfSprite;
            dfSprite tmpSprite = starIcon;
            // Each star carries its own context: key 0 is its zero-based index, 1 the mail id, 2
            // the reply id and 3 the panel. OnSelectFeedback and OnSendFeedback read these same
            // keys back.
            tmpSprite.Tag = new Dictionary<int, object>() { { 0, i }, { 1, questionID }, { 2, replyID }, { 3, feedbackPanel } };
            // MouseDown only repaints the stars and MouseUp sends the score, so a single click
            // both previews and submits; ClearFeedbackPanel detaches both handlers.
            starIcon.MouseDown += OnSelectFeedback;
            starIcon.MouseUp += OnSendFeedback;
        }
    }

    #endregion
    #region slot事件
    /// <summary>
    /// 点击问题板栏
    /// </summary>
    /// <param name="myPaserData"></param>
    private void ClickQuestionSlot(emailClickPaserData myPaserData)
    {
        // Shows only the question pane; the mail body, attachment and accept/refuse panels are
        // hidden so the two views never overlap.
        QuestionInfoPanel.IsVisible = true;
        EmailInfoPanel.IsVisible = false;
        CheckAttachPanel.IsVisible = false;
        EmailFriedPanel.IsVisible = false;
        if (AskAgainBtn == null)
        {
            Print.Pf("AskAgainBtn == null:{0}", 0);
        }
        if (myPaserData == null)
        {
            Print.Pf("myPaserData == null:{0}", 0);
        }
        // The ask-again button carries the whole mail, so OnAskAgain can read its id and receive
        // time.
        AskAgainBtn.Tag = myPaserData.thisEmailData;
        List<QuestionData> filteredQData = myPaserData.thisEmailData.questionList;
        // A null question list is treated like an empty one, and the pane is left blank.
        int thisDataLength = filteredQData != null ? filteredQData.Count : 0;
        if (thisDataLength == 0) 
            return;

        for (int subindex = 0; subindex < thisDataLength; subindex++)
        {
            AddQuestionItem("your_question", filteredQData[subindex].Question, true);
            // Replies of every question are keyed by the mail id; this is the id that
            // OnSendFeedback later sends as p_id.
            AddReplyItem(filteredQData[subindex].ReplyList, myPaserData.thisEmailData.emailId);
        }
    }
    /// <summary>
    /// 点击邮件板栏
    /// </summary>
    /// <param name="myPaserData"></param>
    private void ClickMailSlot(emailClickPaserData myPaserData)
    {
        // Shows the mail view and hides the question and friend panels; the friend panel is
        // reopened below only for unread showIcon "3" or "4" mails.
        EmailInfoPanel.IsVisible = true;
        QuestionInfoPanel.IsVisible = false;
        CheckAttachPanel.IsVisible = false;
        EmailFriedPanel.IsVisible = false;
        emailData mailData = myPaserData.thisEmailData;
        EmailInfoContentLabel.GetComponent<dfLabel>().Text = mailData.mailBody;
        // Attachment icons and accept/refuse handlers from the previously shown mail are removed
        // first, so icons do not accumulate and button handlers do not stack across clicks.
        RemoveAllAttachIcon();
        RemoveEvent();

        //交友邮件
        if ((mailData.showIcon == "3") && (!mailData.isRead))
        {
            // The accept/refuse panel appears only while a showIcon "3" mail is unread; after
            // RemoveFriend marks it read, clicking it again shows just the body.
            EmailFriedPanel.IsVisible = true;
            EmailFriedPanel.Find("ConfirmButton").Click += EmailAddFriend;
            EmailFriedPanel.Find("ConfirmButton").Tag = myPaserData;

            EmailFriedPanel.Find("RefuseButton").Click += EmailRefuseFriend;
            EmailFriedPanel.Find("RefuseButton").Tag = myPaserData;
        }

        //助战邮件
        if ((mailData.showIcon == "4") && (!mailData.isRead))
        {
            EmailFriedPanel.IsVisible = true;
            // Unsubscribing before subscribing leaves exactly one subscription of each assist
            // handler, however many times this branch runs.
            EmailFriedPanel.Find("ConfirmButton").Click -= EmailAssistZhulu;
            EmailFriedPanel.Find("ConfirmButton").Click += EmailAssistZhulu;
            EmailFriedPanel.Find("ConfirmButton").Tag = myPaserData;

            EmailFriedPanel.Find("RefuseButton").Click -= EmailRefuseZhulu;
            EmailFriedPanel.Find("RefuseButton").Click += EmailRefuseZhulu;
            EmailFriedPanel.Find("RefuseButton").Tag = myPaserData;
        }

        //附件显示
        if (mailData.attachList.Count > 0)
        {
            // The collect button's tag is the mail id as a long; OnPickupAttach casts it straight
            // back.
            CheckAttachButton.Tag = myPaserData.thisEmailData.emailId;
            // The prefab is loaded once and instantiated per attachment; if loading fails, the
            // method returns before CheckAttachPanel is made visible.
            GameObject go_attachDesPanel = ResourceManager.Instance.LoadResource("UIPanel/EmailUIPrefab/AttachDesPanel") as GameObject;
            if (go_attachDesPanel == null)
            {
                Debug.Log("go_attachDesPanel is NULL !!!");
                return;
            }

            for (int i = 0; i < mailData.attachList.Count; i++)
            {
                emailAttachData eachEmailData = mailData.attachList[i];
                int myObjectType = eachEmailData.objectType;
                int myAttachType = eachEmailData.attachType;
                int myAttachCount = eachEmailData.attachCount;

                // One panel per attachment entry, in list order; RemoveAllAttachIcon later
                // detaches the click handler and destroys each one.
                dfControl addedPanel = AttachScrollPanel.AddPrefab(go_attachDesPanel);
                //附件点击事件
                addedPanel.Click += clickSlotShowAttachInfo;
                //传丢参数
                clickShowInfoData dataTag = new clickShowInfoData();
                dataTag.TypeId = myAttachType;
                dataTag.ObjectType = myObjectType;
                //tag更改
                addedPanel.Tag = dataTag;
                dfSprite spriteControl = addedPanel.Find("AttachDesPic").GetComponent<dfSprite>();
                CommonUtil.SetIcon(spriteControl, myObjectType, myAttachType);
                dfControl framentIcon = addedPanel.Find("fragment");
                // The fragment overlay is shown only for card and System prize types and hidden
                // for every other type.
                if (myObjectType == (int)ePrizeType.card || myObjectType == (int)ePrizeType.System)
                {
                    framentIcon.SetVisible(true);
                }
                else
                {
                    framentIcon.SetVisible(false);
                }
                // The count is shown with an "x" prefix, so an attachCount of 3 reads "x3".
                addedPanel.Find("AttachDesNumber").GetComponent<dfLabel>().Text = "x" + myAttachCount.ToString();
            }
            CheckAttachPanel.IsVisible = true;
        }
    }

    /// <summary>
    /// 添加好友
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    public void EmailAddFriend(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The mail's src_id is used as the player to befriend.
        long destid = (control.Tag as emailClickPaserData).thisEmailData.src_id;

        // If the sender is already a friend, no request is sent and the success hint is shown
        // immediately.
        if (!GameData.IsFriend(destid))
        {
            Dictionary<string, object> addFriendInfo = new Dictionary<string, object>();
            addFriendInfo["request_type"] = (int)eMsgRequestType.Req_AddFriend;
            addFriendInfo["des_id"] = destid;
            // The reply handler is registered per request and unregisters itself in
            // AddFriendReceiveMsg.
            MsgHandler.RegistRequestFun (eMsgRequestType.Req_AddFriend, AddFriendReceiveMsg);

            // The wait overlay started here is stopped in AddFriendReceiveMsg.
            WaitUIHandle.Start(20, "wait_server_tip_default");

            Network.SendCommonMsg(eMsgEventID.MsgEventID_Request, addFriendInfo);
        }
        else
        {
            CommonUtil.DisplayHint("add_friend_success");
        }   

        // The mail is marked read and the panel is closed right away, without waiting for the
        // server's answer.
        RemoveFriend((control.Tag as emailClickPaserData).thisEmailData.emailId);
    }

    public void AddFriendReceiveMsg(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        // response_type arrives as a string; only a value of 0 updates relationList and shows the
        // hint.
        if (Convert.ToInt32(msg["response_type"] as string) == 0)
        {
            Dictionary<string, object> modData = msg["plus_info"] as Dictionary<string, object>;
            string addfriendId = modData["id"] as string;

            GameData.relationList[addfriendId] = 40.ToString();

            CommonUtil.DisplayHint("add_friend_success");
        }

        // The handler removes itself whatever the response, so each add request gets at most one
        // callback.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.Req_AddFriend, AddFriendReceiveMsg);
    }

    /// <summary>
    /// 拒绝添加好友
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    public void EmailRefuseFriend(dfControl control, dfMouseEventArgs mouseEvent)
    {
        RemoveFriend((control.Tag as emailClickPaserData).thisEmailData.emailId);
    }

    /// <summary>
    /// 移除好友
    /// </summary>
    /// <param name="emailID"></param>
    public void RemoveFriend(long emailID)
    {
        // Closes the friend panel and detaches its handlers, repaints the selected left slot, and
        // marks the mail read.
        EmailFriedPanel.Find("ConfirmButton").Click -= EmailAddFriend;
        EmailFriedPanel.Find("RefuseButton").Click -= EmailRefuseFriend;
        EmailFriedPanel.IsVisible = false;
        if (_theHandlingControlSlot != null)
        {
            // The slot's label, colours and icon are set by hand to the look CreateLeftSlot gives
            // a read mail; the colour literal matches ReadedColor.
            _theHandlingControlSlot.Find("EmailLeftSlotLabelOne").GetComponent<dfLabel>().Text = "system";
            (_theHandlingControlSlot.Find("EmailLeftSlotLabelOne").GetComponent<dfLabel>() as dfControl).Color = new Color32(230, 214, 201, 255);
            (_theHandlingControlSlot.Find("EmailLeftSlotLabelTwo").GetComponent<dfLabel>() as dfControl).Color = new Color32(230, 214, 201, 255);
            _theHandlingControlSlot.Find("EmailLeftSlotPic").GetComponent<dfSprite>().SpriteName = "email_two";
        }

        // Besides setting isRead, MarkMailRead clears the mail's attachment list and rewrites the
        // cache.
        MarkMailRead(emailID);
    }

    /// <summary>
    /// 助战邮件-出战
    /// </summary>
    public void EmailAssistZhulu(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // assistMailID is static so AssistZhuluReceiveMsg can mark this mail read when the request
        // succeeds.
        assistMailID = (control.Tag as emailClickPaserData).thisEmailData.emailId;
        Dictionary<string, object> minfo = new Dictionary<string, object>();
        minfo["boss_id"] = (control.Tag as emailClickPaserData).thisEmailData.src_id;
        minfo["mail_id"] = (control.Tag as emailClickPaserData).thisEmailData.emailId;
        // The boss id and fight type are written into ZhuluBoss before the request is sent, so
        // they are already in place when the reply arrives.
        ZhuluBoss.currentFightBossID = (control.Tag as emailClickPaserData).thisEmailData.src_id;
        ZhuluBoss.bossFightMainType = (control.Tag as emailClickPaserData).thisEmailData.boss_type;

        // Unregistering first keeps a single registration even if the button is pressed again
        // before a reply.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.Req_BossAssistData, AssistZhuluReceiveMsg);
        MsgHandler.RegistRequestFun(eMsgRequestType.Req_BossAssistData, AssistZhuluReceiveMsg);

        WaitUIHandle.Start(20, "wait_server_tip_default");

        Network.SendCommonMsg(eMsgEventID.MsgEventID_ReqeustAssistDataFortheBoss, minfo);
    }
    public void AssistZhuluReceiveMsg(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop();
        if (Convert.ToInt32(msg["response_type"] as string) == 0)
        {
            // On success only the fight-end callback and mailFightFlag are set and the mail is
            // marked read.
            FightHandle.endCallback = ZhuluBoss.sendBossFightResult;
            ZhuluBoss.mailFightFlag = true;

            MarkMailRead(assistMailID);
        }
        else
        {
            // On failure the mail id is taken from the reply's mail_id field instead of
            // assistMailID.
            MarkMailRead(MsgValueExtensions.ToLong(msg["mail_id"]));
        }

        // With either outcome, the selected slot is repainted in the read colours with the read
        // icon.
        if (_theHandlingControlSlot != null)
        {
            _theHandlingControlSlot.Find("EmailLeftSlotLabelOne").GetComponent<dfLabel>().Color = new Color32(230, 214, 201, 255);
            _theHandlingControlSlot.Find("EmailLeftSlotLabelTwo").GetComponent<dfLabel>().Color = new Color32(230, 214, 201, 255);
            _theHandlingControlSlot.Find("EmailLeftSlotPic").GetComponent<dfSprite>().SpriteName = "email_two";
        }
        MsgHandler.UnRegistRequestFun(eMsgRequestType.Req_BossAssistData, AssistZhuluReceiveMsg);
    }

    /// <summary>
    /// 助战邮件-拒绝
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    public void EmailRefuseZhulu(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Both assist handlers are detached and the panel is hidden before the mail is marked
        // read, so a second click cannot resend anything.
        EmailFriedPanel.Find("ConfirmButton").Click -= EmailAssistZhulu;
        EmailFriedPanel.Find("RefuseButton").Click -= EmailRefuseZhulu;
        EmailFriedPanel.IsVisible = false;
        MarkMailRead((control.Tag as emailClickPaserData).thisEmailData.emailId);

        if (_theHandlingControlSlot != null)
        {
            _theHandlingControlSlot.Find("EmailLeftSlotLabelOne").GetComponent<dfLabel>().Color = new Color32(230, 214, 201, 255);
            _theHandlingControlSlot.Find("EmailLeftSlotLabelTwo").GetComponent<dfLabel>().Color = new Color32(230, 214, 201, 255);
            _theHandlingControlSlot.Find("EmailLeftSlotPic").GetComponent<dfSprite>().SpriteName = "email_two";
        }
    }

    /// <summary>
    /// 附件的点击事件
    /// </summary>
    /// <param name="mouseEvent"></param>
    public void clickSlotShowAttachInfo(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Reads back the clickShowInfoData that ClickMailSlot stored on the attachment panel and
        // opens its info popup.
        clickShowInfoData clickData = control.Tag as clickShowInfoData;
        int typeID = clickData.TypeId;
        int type = clickData.ObjectType;
        CommonUtil.ShowInfo(type, typeID);
    }

    /// <summary>
    /// 移除所有附件图标
    /// </summary>
    public void RemoveAllAttachIcon()
    {
        // Taking index 0 each round stays valid while the collection shrinks; the click handler is
        // detached before the GameObject is destroyed.
        while (AttachScrollPanel.Controls.Count > 0)
        {
            dfControl tmpControll = AttachScrollPanel.Controls[0];
            AttachScrollPanel.RemoveControl(tmpControll);
            tmpControll.Click -= clickSlotShowAttachInfo;
            DestroyImmediate(tmpControll.gameObject);
            tmpControll = null;
        }
        // With no icons left, the collect panel is hidden as well.
        CheckAttachPanel.IsVisible = false;
    }

    /// <summary>
    /// Detaches all four accept/refuse handlers whichever mail type set them; removing a delegate
    /// that is not subscribed does nothing in C#.
    /// </summary>
    public void RemoveEvent()
    {
        EmailFriedPanel.Find("ConfirmButton").Click -= EmailAddFriend;
        EmailFriedPanel.Find("RefuseButton").Click -= EmailRefuseFriend;
        EmailFriedPanel.Find("ConfirmButton").Click -= EmailAssistZhulu;
        EmailFriedPanel.Find("RefuseButton").Click -= EmailRefuseZhulu;
        CheckAttachPanel.IsVisible = false;
        EmailFriedPanel.IsVisible = false;
    }

    /// <summary>
    /// 左边点击版块
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    private void ClickLeftSlot(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The clicked slot is remembered so that later server replies (friend, assist, attachment)
        // can repaint it.
        _theHandlingControlSlot = control;
        emailClickPaserData paserData = (emailClickPaserData)control.Tag;

        // Every slot background is reset to "anniu1" and then the clicked one is set to "anniu2".
        // thisIndex matches the child position because CreateLeftSlot receives the list index and
        // slots are appended in order.
        for (int i = 0; i < EmailLeftPanel.transform.childCount; i++)
        {
            dfControl tempControler = EmailLeftPanel.transform.GetChild(i).gameObject.GetComponent<dfControl>();
            tempControler.gameObject.GetComponent<dfPanel>().BackgroundSprite = "anniu1";
        }

        // _processMailID is also read by OnRecvFeedbackResult, so a rating result applies to the
        // mail last clicked.
        _processMailID = paserData.thisEmailData.emailId;
        EmailLeftPanel.transform.GetChild(paserData.thisIndex).gameObject.GetComponent<dfPanel>().BackgroundSprite = "anniu2";
        

        //标记已读
        if ((paserData.thisEmailData.attachList.Count == 0) && (paserData.thisEmailData.showIcon != "3") && (paserData.thisEmailData.showIcon != "4") )
        {
            // Only mails with no attachments that are not showIcon "3" or "4" become read on
            // click; the others become read when their attachment is collected or their request is
            // answered.
            _theHandlingControlSlot.Find("EmailLeftSlotPic").GetComponent<dfSprite>().SpriteName = "email_two";
            (_theHandlingControlSlot.Find("EmailLeftSlotLabelOne").GetComponent<dfLabel>() as dfControl).Color = ReadedColor;
            (_theHandlingControlSlot.Find("EmailLeftSlotLabelTwo").GetComponent<dfLabel>() as dfControl).Color = ReadedColor;
            MarkMailRead(_processMailID);
        }

        // The right pane is cleared before either view adds its slots.
        ClearRightSlots();

        // showIcon "2" opens the question thread, and every other value opens the mail view.
        if (paserData.thisEmailData.showIcon == "2")
            ClickQuestionSlot(paserData);
        else
            ClickMailSlot(paserData);
    }
    #endregion
 
    #region 内存交互、辅助的一些方法
    /// <summary>
    /// 打标记
    /// </summary>
    /// <param name="mailID"></param>
    public static void MarkMailRead(long mailID)
    {
        // Static, so it also works while no window exists. It scans the whole list and rewrites
        // the cache once for each matching mail.
        for (int i = 0; i < YouJianUIHandle.AllMailList.Count; i++)
        {
            if (AllMailList[i].emailId == mailID)
            {
                // Clearing the attachments means a read mail no longer counts as holding
                // attachments, so FilterAllMailList can drop it once it is older than
                // MailDurationTime.
                if (AllMailList[i].attachList != null)
                    AllMailList[i].attachList.Clear();
                AllMailList[i].isRead = true;
                WriteMailToCache();
            }
        }
        //刷新邮件红点.当问题进来是不会实例化
        if (Instance != null)
            Instance.HotDotEmail();
    }

    /// <summary>
    /// 反馈标记
    /// </summary>
    /// <param name="mailID"></param>
    private void MarkMailFeedback(long mailID, int replyID, int userPoint)
    {
        // Stores the score on each reply with the given id in the given mail. The break only
        // leaves the innermost loop, so the other questions of the same mail are still scanned.
        int i;
        for (i = 0; i < YouJianUIHandle.AllMailList.Count; i++)
        {
            if (AllMailList[i].emailId != mailID)
                continue;
            for (int j = 0; j < AllMailList[i].questionList.Count; j++)
            {
                List<ReplyData> replyDataList = AllMailList[i].questionList[j].ReplyList;
                for (int k = 0; k < replyDataList.Count; k++)
                {
                    if (replyDataList[k].ReplyID != replyID)
                        continue;
                    AllMailList[i].questionList[j].ReplyList[k].UserPoint = userPoint;
                    WriteMailToCache();
                    break;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Shared by the static helpers and the window. It is loaded by ReadMailFromCache or, if still
    /// null, by GetUnreadEmailCount, and FilterAllMailList replaces its reference.
    /// </summary>
    public static List<emailData> AllMailList;
    private dfControl GrayBackground;
    private dfControl EmailBasicPanel;
    private dfControl EmailLeftPanel;
    private dfControl CheckAttachPanel;
    private dfControl EmailFriedPanel;
    private dfControl AttachScrollPanel;

    private dfControl EmailInfoContentLabel;
    private dfControl EmailNoMailInfo;

    private dfControl EmailInfoPanel;
    private dfControl QuestionInfoPanel;
    private dfControl QuestionInfoScrollPanel;

    private dfControl CheckAttachButton;
    private dfControl EmailCloseBtn;
    private dfControl AskAgainBtn;

    //四个按钮
    private dfCheckbox EmailCheckBoxOne;
    private dfCheckbox EmailCheckBoxTwo;
    private dfCheckbox EmailCheckBoxThree;
    private dfCheckbox EmailCheckBoxFour;

    //小红点
    private dfControl EmailCheckBoxOneChecked;
    private dfControl EmailCheckBoxOnePic;

    private dfControl EmailCheckBoxTwoChecked;
    private dfControl EmailCheckBoxTwoPic;

    private dfControl EmailCheckBoxThreeChecked;
    private dfControl EmailCheckBoxThreePic;

    private dfControl EmailCheckBoxFourChecked;
    private dfControl EmailCheckBoxFourPic;

    /// <summary>
    /// The left slot last clicked. Handlers repaint it when replies arrive, and it is set to null
    /// in OnDestroy.
    /// </summary>
    private dfControl _theHandlingControlSlot;

    private dfControl EmailFengexian;

    private dfButton AllEmailRead;

    /// <summary>
    /// Set by Create and cleared in OnDestroy; MarkMailRead checks it before refreshing the red
    /// dots.
    /// </summary>
    public static YouJianUIHandle Instance;

    /// <summary>
    /// 每一面的邮件数量
    /// </summary>
    private int _numberPerPage = 5;      

    /// <summary>
    /// These four lists are rebuilt by SortAllMailToThreeType. The unread list overlaps the other
    /// three, which partition all mails by showIcon.
    /// </summary>
    private List<emailData> _unreadMail;
    private List<emailData> _systemMail;
    private List<emailData> _fightMail;
    private List<emailData> _questionMail;

    private List<long> _myServerEmailIds;
    
    /// <summary>
    /// 复选框
    /// </summary>
    private dfCheckbox SelectControl;
    
    private string _mySiLiaoFilePath;

    private long _processMailID;

    /// <summary>
    /// Static so that it survives between EmailAssistZhulu and its reply handler.
    /// </summary>
    private static long assistMailID;

    /// <summary>
    /// Holds the Tag (1 to 4) of the last selected tab checkbox.
    /// </summary>
    private int currentPage = 1;
    

    #region 全部已阅读按钮

    /// <summary>
    /// Uses the same rule as ClickLeftSlot: mails with attachments and showIcon "3"/"4" mails stay
    /// unread. The cache is written once after the loop.
    /// </summary>
    public void AllEmailRead_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        for (int i = 0; i < YouJianUIHandle.AllMailList.Count; i++)
        {
            if ((YouJianUIHandle.AllMailList[i].attachList.Count == 0) && (YouJianUIHandle.AllMailList[i].showIcon != "3") && (YouJianUIHandle.AllMailList[i].showIcon != "4"))
            {
                YouJianUIHandle.AllMailList[i].isRead = true;
            }
        }
        YouJianUIHandle.WriteMailToCache();

        // Redraws the current tab, which also re-sorts the lists and refreshes the red dots;
        // SelectControl is set by the first CheckBoxChange call in Start.
        CheckBoxChange(SelectControl, true);
    }
    #endregion
    #region 再次追问
    /// <summary>
    /// 再次追问
    /// </summary>
    /// <param name="control"></param>
    /// <param name="args"></param>
    public void OnAskAgain(dfControl control, dfMouseEventArgs args)
    {
        emailData data = control.Tag as emailData;
        // A thread older than QuestionDurationTime (one day) opens a fresh question by passing 0
        // instead of the mail id; for example, recTime 1000 and a server time of 87401 differ by
        // 86401, which is past the limit, so 0 is passed.
        QuestionUIHandle.Create(EmailBasicPanel.gameObject, OutofData(data.recTime, QuestionDurationTime) ? 0 : data.emailId);
    }
    #endregion
    #region 用户评价管理系统

    private int _processReplyID;
    private int _userPoint;

    public void OnSelectFeedback(dfControl control, dfMouseEventArgs args)
    {
        var param = control.Tag as Dictionary<int, object>;

        // Stars up to and including the pressed index are filled; pressing index 2 fills StarIcon1
        // to 3 and blanks StarIcon4 and 5.
        int index = Convert.ToInt32(param[0]);
        dfControl feedbackPanel = param[3] as dfControl;

        for (int i = 0; i < 5; i++)
        {
            dfSprite tmpStarIcon = feedbackPanel.Find("StarIcon" + (i + 1)) as dfSprite;
            if (i <= index)
                tmpStarIcon.SpriteName = "star";
            else
                tmpStarIcon.SpriteName = "star_bkg";
        }
    }

    public void OnSendFeedback(dfControl control, dfMouseEventArgs args)
    {
        // Only a hint is shown, with no wait overlay; the result arrives in OnRecvFeedbackResult,
        // which Start registers.
        CommonUtil.DisplayHint("submit_please_wait");

        var param = control.Tag as Dictionary<int, object>;
        // The zero-based star index becomes a score of 1 to 5, leaving 0 to mean "not rated" in
        // AddReplyItem.
        int userPoint = Convert.ToInt32(param[0]) + 1;
        long mailID = Convert.ToInt64(param[1]);
        int replyID = Convert.ToInt32(param[2]);

        // The reply id and score are stored because OnRecvFeedbackResult reads them from these
        // fields, not from the response.
        _processReplyID = replyID;
        _userPoint = userPoint;

        var sendData = new Dictionary<string, object>()
        {
            {"p_id", mailID},
            {"reply_id", replyID},
            {"user_point", userPoint}
        };
        Network.SendCommonMsg(eMsgEventID.MsgEventID_UpdateFeedBackPoint, sendData);
    }

    private void OnRecvFeedbackResult(Dictionary<string, object> msg)
    {
        // response_type is parsed as an int string; only setcustomerscore_ok updates anything.
        int resultCode = int.Parse(msg["response_type"] as string);

        if (resultCode == (int)eStatusCode.setcustomerscore_ok)
        {
            // The mail id used is _processMailID, the mail last clicked, not the p_id sent with
            // the score.
            MarkMailFeedback(_processMailID, _processReplyID, _userPoint);

            if (FeedbackPanelList.ContainsKey(_processMailID) &&
                FeedbackPanelList[_processMailID].ContainsKey(_processReplyID))
            {
                // The rated panel is removed from the scroll panel, destroyed and dropped from the
                // map, so the same reply cannot be rated again in this view.
                dfControl tmpControl = FeedbackPanelList[_processMailID][_processReplyID];
                QuestionInfoScrollPanel.RemoveControl(tmpControl);
                DestroyImmediate(tmpControl.gameObject);

                FeedbackPanelList[_processMailID].Remove(_processReplyID);
            }
        }
    }
    #endregion
    private void InitPanel()
    {
        // Each control is found by name under EmailBasicPanel, so this needs Create to have set
        // that field first.
        EmailInfoPanel = EmailBasicPanel.Find("EmailInfoPanel");
        EmailLeftPanel = EmailBasicPanel.Find("EmailLeftPanel");
        CheckAttachPanel = EmailBasicPanel.Find("CheckAttachPanel");
        EmailFriedPanel = EmailBasicPanel.Find("EmailFriedPanel");
        AttachScrollPanel = EmailBasicPanel.Find("AttachScrollPanel");
        EmailInfoContentLabel = EmailBasicPanel.Find("EmailInfoContentLabel");
        EmailNoMailInfo = EmailBasicPanel.Find("EmailNoMailInfo");

        EmailInfoPanel = EmailBasicPanel.Find("EmailInfoPanel");
        QuestionInfoPanel = EmailBasicPanel.Find("QuestionInfoPanel");
        QuestionInfoScrollPanel = EmailBasicPanel.Find("QuestionInfoScrollPanel");

        CheckAttachButton = EmailBasicPanel.Find("CheckAttachButton");
        EmailCloseBtn = EmailBasicPanel.Find("EmailCloseBtn");
        AskAgainBtn = EmailBasicPanel.Find("AskAgainBtn");

        EmailCheckBoxOne = EmailBasicPanel.Find("EmailCheckBoxOne") as dfCheckbox;
        EmailCheckBoxTwo = EmailBasicPanel.Find("EmailCheckBoxTwo") as dfCheckbox;
        EmailCheckBoxThree = EmailBasicPanel.Find("EmailCheckBoxThree") as dfCheckbox;
        EmailCheckBoxFour = EmailBasicPanel.Find("EmailCheckBoxFour") as dfCheckbox;

        EmailCheckBoxOneChecked = EmailBasicPanel.Find("EmailCheckBoxOneChecked");
        EmailCheckBoxOnePic = EmailBasicPanel.Find("EmailCheckBoxOnePic");

        EmailCheckBoxTwoChecked = EmailBasicPanel.Find("EmailCheckBoxTwoChecked");
        EmailCheckBoxTwoPic = EmailBasicPanel.Find("EmailCheckBoxTwoPic");

        EmailCheckBoxThreeChecked = EmailBasicPanel.Find("EmailCheckBoxThreeChecked");
        EmailCheckBoxThreePic = EmailBasicPanel.Find("EmailCheckBoxThreePic");

        EmailCheckBoxFourChecked = EmailBasicPanel.Find("EmailCheckBoxFourChecked");
        EmailCheckBoxFourPic = EmailBasicPanel.Find("EmailCheckBoxFourPic");

        EmailFengexian = EmailBasicPanel.Find("fengexian");

        AllEmailRead = EmailBasicPanel.Find("AllReadBtn") as dfButton;
    }

    /// <summary>
    /// 事件注册
    /// </summary>
    public void InitEvent()
    {
        // InitEvent is called once from Start, and OnDestroy removes the same subscriptions.
        CheckAttachButton.Click += OnPickupAttach;
        EmailCloseBtn.Click += OnClose;
        AskAgainBtn.Click += OnAskAgain;

        // The integer tags 1 to 4 tell CheckBoxChange which tab was switched.
        EmailCheckBoxOne.Tag = 1;
        EmailCheckBoxTwo.Tag = 2;
        EmailCheckBoxThree.Tag = 3;
        EmailCheckBoxFour.Tag = 4;
        EmailCheckBoxOne.CheckChanged += CheckBoxChange;
        EmailCheckBoxTwo.CheckChanged += CheckBoxChange;
        EmailCheckBoxThree.CheckChanged += CheckBoxChange;
        EmailCheckBoxFour.CheckChanged += CheckBoxChange;
        AllEmailRead.Click += AllEmailRead_Click;
    }

    #region 生成左边
    private void CreateLeftSlot(int i, emailData myData)
    {
        // i is the mail's index in the shown list; it is kept in the click data and used by
        // ClickLeftSlot as the child index.
        emailClickPaserData clickData = new emailClickPaserData(myData, i);
        GameObject go_EmailLeftPanelSlot = ResourceManager.Instance.LoadResource("UIPanel/EmailUIPrefab/EmailLeftPanelSlot") as GameObject;
        dfControl myControl = EmailLeftPanel.AddPrefab(go_EmailLeftPanelSlot);
        dfSprite tempSprite = myControl.Find("EmailLeftSlotPic").GetComponent<dfSprite>();
        dfLabel labelOne = myControl.Find("EmailLeftSlotLabelOne").GetComponent<dfLabel>();
        dfLabel labelTwo = myControl.Find("EmailLeftSlotLabelTwo").GetComponent<dfLabel>();
        // Read mails get the "email_two" icon and ReadedColor; unread ones get "email_one" and
        // UnReadColor.
        if (myData.isRead)
        {
            tempSprite.SpriteName = "email_two";
            labelOne.Color = ReadedColor;
            labelTwo.Color = ReadedColor;
        }
        else
        {
            tempSprite.SpriteName = "email_one";
            labelOne.Color = UnReadColor;
            labelTwo.Color = UnReadColor;
        }

        // showIcon "0" and "3" are labelled as system (with an attachment variant), "2" as
        // service, "4" as help_fight, and any other value as fight_email.
        if (myData.showIcon == "0" || myData.showIcon == "3")
        {
            if (myData.attachList.Count == 0)
                labelOne.Text = "system";
            else
                labelOne.Text = "system_with_attach";
        }
        else if (myData.showIcon == "2")
        {
            labelOne.Text = "service";
        }
        else if (myData.showIcon == "4")
        {
            labelOne.Text = "help_fight";
        }
        else
        {
            labelOne.Text = "fight_email";
        }
        // Only month and day of recTime are shown.
        string newTime = TimeUtil.FormatTime(myData.recTime, eTimeFormatType.MMdd);
        labelTwo.Text = newTime;
        myControl.Tag = clickData;
        myControl.Click += ClickLeftSlot;
        // The first slot is clicked immediately, so opening a tab shows its first mail.
        if (i == 0)
            myControl.DoClick();
    }

    /// <summary>
    /// 清除左边板块
    /// </summary>
    private void ClearLeftSlots()
    {
        // Removes from index 0 until empty, detaching ClickLeftSlot from each slot before
        // destroying it.
        while (EmailLeftPanel.Controls.Count > 0)
        {
            dfControl tmpControll = EmailLeftPanel.Controls[0];
            EmailLeftPanel.RemoveControl(tmpControll);
            tmpControll.Click -= ClickLeftSlot;
            DestroyImmediate(tmpControll.gameObject);
            tmpControll = null;
        }
    }

    /// <summary>
    /// 清除评价面板列表
    /// </summary>
    private void ClearFeedbackPanel()
    {
        // Only the star handlers are detached here; the panels themselves are removed by
        // RemoveAllControl in ClearRightSlots.
        foreach (var stageDic in FeedbackPanelList)
        {
            var feedbackIconList = stageDic.Value;
            foreach (var feedbackIcon in feedbackIconList.Values)
            {
                for (int i = 0; i < 5; i++)
                {
                    dfSprite starIcon = feedbackIcon.Find("StarIcon" + (i + 1)) as dfSprite;
                    starIcon.MouseDown -= OnSelectFeedback;
                    starIcon.MouseUp -= OnSendFeedback;
                }
            }

            // Clearing an inner dictionary does not change the outer one's keys, so the
            // enumeration can continue; the outer map is cleared after the loop.
            FeedbackPanelList[stageDic.Key].Clear();
        }

        FeedbackPanelList.Clear();
    }

    /// <summary>
    /// 清除右边板块
    /// </summary>
    private void ClearRightSlots()
    {
        // Handlers are detached while the star panels still exist, before the scroll panel's
        // controls are removed.
        ClearFeedbackPanel();

        if (QuestionInfoScrollPanel.Controls.Count > 0)
            QuestionInfoScrollPanel.RemoveAllControl();
    }

    /// <summary>
    /// 向左边板块
    /// </summary>
    private void CreatLeftSlots(List<emailData> theReadingList)
    {
        ClearLeftSlots();
        ClearRightSlots();
        // An empty list shows the no-mail hint and leaves the left panel empty.
        if (theReadingList.Count < 1)
        {
            EmailNoMailInfo.IsVisible = true;
        }
        else
        {
            EmailNoMailInfo.IsVisible = false;
            // The first page shows min(_numberPerPage, count) slots; for example, 12 mails show 5
            // and 3 mails show 3.
            int readingListCount = theReadingList.Count();
            int maxNum = _numberPerPage;
            if (_numberPerPage > readingListCount)
                maxNum = readingListCount;

            for (int i = 0; i < maxNum; ++i)
            {
                CreateLeftSlot(i, theReadingList[i]);
            }

            // The whole list is stored in the panel's tag so OnScrollEnd can page through it;
            // unhooking first keeps one scroll handler.
            EmailLeftPanel.Tag = theReadingList;
            EmailLeftPanel.GetComponent<dfScrollPanel>().ScrollEndHandler -= OnScrollEnd;
            EmailLeftPanel.GetComponent<dfScrollPanel>().ScrollEndHandler += OnScrollEnd;
        }
    }
    #region 邮件的数据

    /// <summary>
    /// 移除已过期的邮件
    /// </summary>
    public static void FilterAllMailList()
    {
        List<emailData> tmpList = new List<emailData>();
        for (int i = 0; i < YouJianUIHandle.AllMailList.Count; i++)
        {
            // A mail is kept if it is a question (showIcon "2"), is no older than MailDurationTime
            // (30 days), or still holds attachments; for example, a read 40-day-old system mail
            // with no attachments is dropped.
            if ((YouJianUIHandle.AllMailList[i].showIcon == "2") || !OutofData(YouJianUIHandle.AllMailList[i].recTime,
                                                   YouJianUIHandle.MailDurationTime) || 
                                                   YouJianUIHandle.AllMailList[i].attachList.Count > 0)
            {
                tmpList.Add(YouJianUIHandle.AllMailList[i]);
            }
            else
            {
                Print.Pf("邮件已经过期:[id={0},showicon={1},recvtime={2}]",
                    AllMailList[i].emailId, AllMailList[i].showIcon, AllMailList[i].recTime);
            }
        }

        // The old list is emptied and the static reference is replaced by the filtered list.
        AllMailList.Clear();
        AllMailList = tmpList;
    }

    /// <summary>
    /// 统计未读邮件
    /// </summary>
    /// <param name="showIcon"></param>
    /// <returns></returns>
    private int CountUnreadEmail(string showIcon = null)
    {
        int count = 0;
        // A null showIcon counts every unread mail; otherwise only unread mails with that exact
        // showIcon are counted.
        if (showIcon == null)
        {
            for (int i = 0; i < AllMailList.Count; i++)
            {
                emailData data = AllMailList[i];
                if (!data.isRead)
                    count++;
            }
        }
        else
        {
            for(int i = 0;i < AllMailList.Count;i++)
            {
                emailData data = AllMailList[i];
                if (data.showIcon == showIcon && !data.isRead)
                    count++;
            }
        }

        return count;
    }

    /// <summary>
    /// 分类
    /// </summary>
    private void SortAllMailToThreeType()
    {
        int mailLength = AllMailList.Count;

        // The lists are cleared and refilled from AllMailList, so read flags set since the last
        // call take effect.
        _unreadMail.Clear();
        _systemMail.Clear();
        _fightMail.Clear();
        _questionMail.Clear();

        for (int i = 0; i < mailLength; ++i)
        {
            emailData data = AllMailList[i];
            // Unread is checked on its own, so an unread mail also lands in exactly one of the
            // category lists below.
            if (data.isRead == false)
                _unreadMail.Add(data);
            if (data.showIcon == "0" || data.showIcon == "3")
                _systemMail.Add(data);
            else if (data.showIcon == "2")
                _questionMail.Add(data);
            else
                _fightMail.Add(data);
        }
    }

    /// <summary>
    /// 缓存写文件
    /// </summary>
    public static void WriteMailToCache()
    {
        // The static list is wrapped in emailDataList and saved as a whole on every call.
        emailDataList theList = new emailDataList();
        theList.myEmailDataList = AllMailList;
        emailDataList.SaveEmail(theList);
    }

    /// <summary>
    /// 读缓存文件
    /// </summary>
    private void ReadMailFromCache()
    {
        emailDataList _dataList = emailDataList.ReadEmail();
        // The list is sorted with emailData's default ordering before filtering and splitting, and
        // the split lists keep that order.
        AllMailList = _dataList.myEmailDataList;

        //服务器时间和本地时间主要来判断30天
        AllMailList.Sort();
        FilterAllMailList();
        SortAllMailToThreeType();
    }

    public static bool OutofData(long thisTime, long durationTime)
    {
        // Age is measured against the server timestamp. Only a difference strictly greater than
        // durationTime is out of date, so at exactly 86400 seconds a question still counts as
        // current.
        long currenttime = TimeUtil.GetServerStandardTimeStamp();

        if (currenttime - thisTime > durationTime)
            return true;
        return false;
    }

    /// <summary>
    /// 复选框选择改变
    /// </summary>
    /// <param name="control"></param>
    /// <param name="value"></param>
    public void CheckBoxChange(dfControl control, bool value)
    {
        // Only a check (value true) redraws; unchecking does nothing.
        if (value)
        {
            RemoveAllAttachIcon();
            RemoveEvent();
            // Lists are rebuilt and the right pane is reset before the chosen list is drawn.
            SortAllMailToThreeType();
            EmailInfoPanel.IsVisible = true;
            QuestionInfoPanel.IsVisible = false;
            EmailInfoContentLabel.GetComponent<dfLabel>().Text = string.Empty;

            // Tag 1 shows unread, 2 system, 3 fight and 4 question mails. The chosen tab gets
            // ZOrder 3 to sit on top, and the divider is shown only for tabs 1 and 2.
            if ((int)control.Tag == 1)
            {
                CreatLeftSlots(_unreadMail);
                EmailCheckBoxOne.ZOrder = 3;
                EmailCheckBoxTwo.ZOrder = 2;
                EmailCheckBoxThree.ZOrder = 1;
                EmailCheckBoxFour.ZOrder = 0;
                EmailFengexian.IsVisible = true;
            }
            if ((int)control.Tag == 2)
            {
                CreatLeftSlots(_systemMail);
                EmailCheckBoxTwo.ZOrder = 3;
                EmailCheckBoxOne.ZOrder = 2;
                EmailCheckBoxThree.ZOrder = 1;
                EmailCheckBoxFour.ZOrder = 0;
                EmailFengexian.IsVisible = true;
            }
            if ((int)control.Tag == 3)
            {
                CreatLeftSlots(_fightMail);
                EmailCheckBoxThree.ZOrder = 3;
                EmailCheckBoxOne.ZOrder = 2;
                EmailCheckBoxTwo.ZOrder = 1;
                EmailCheckBoxFour.ZOrder = 0;
                EmailFengexian.IsVisible = false;
            }
            if ((int)control.Tag == 4)
            {
                CreatLeftSlots(_questionMail);
                EmailCheckBoxFour.ZOrder = 3;
                EmailCheckBoxOne.ZOrder = 2;
                EmailCheckBoxTwo.ZOrder = 1;
                EmailCheckBoxThree.ZOrder = 0;
                EmailFengexian.IsVisible = false;
            }
            currentPage = (int)control.Tag;
            // Red dots are refreshed, and the checkbox is remembered so AllEmailRead_Click can
            // redraw the same tab.
            HotDotEmail();
            SelectControl = control as dfCheckbox;
        }
    }

    //往下滚加载
    public void OnScrollEnd(dfControl control)
    {
        // Appends the next page of slots when the left panel is scrolled to its end; for example,
        // with 12 mails and 5 shown it adds indices 5 to 9, next time 10 and 11, and after that
        // returns.
        List<emailData> allEmail = control.Tag as List<emailData>;

        var emailCount = allEmail.Count();
        int onUsed = EmailLeftPanel.transform.childCount;

        // Fewer shown slots than one page means the whole list already fits, so nothing is added.
        if (onUsed < this._numberPerPage)
            return;

        if (onUsed >= emailCount)
            return;
        {
            int unReadMaxNum = this._numberPerPage;
            if (onUsed + this._numberPerPage > emailCount)
                unReadMaxNum = emailCount - onUsed;

            for (int abc = onUsed; abc < onUsed + unReadMaxNum; ++abc)
            {
                CreateLeftSlot(abc, allEmail[abc]);
            }
        }
    }
    #endregion
    #region 按钮事件，mono的方法
    /// <summary>
    /// 领取邮件
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    public void OnPickupAttach(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The tag is the long mail id set in ClickMailSlot; the server's answer is handled in
        // RecvmailAttach, which stops the wait overlay.
        long emailID = (long)control.Tag;

        Dictionary<string, object> sendInfo = new Dictionary<string, object>();
        sendInfo["mail_id"] = emailID;
        sendInfo["flag"] = false;
        Network.SendCommonMsg(eMsgEventID.RECEIVE_MAIL_ATTACH, sendInfo);
        WaitUIHandle.Start(20, "wait_server_tip_default");

        // This refresh runs before the reply; MarkMailRead in RecvmailAttach refreshes the red
        // dots again once the attachment is taken.
        HotDotEmail();
    }
    /// <summary>
    /// 关闭
    /// </summary>
    /// <param name="control"></param>
    /// <param name="args"></param>
    public void OnClose(dfControl control, dfMouseEventArgs args)
    {
        // Cleanup happens in OnDestroy, which Unity calls for this component when the panel is
        // destroyed.
        Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        // The grey background is a separate control added by Create under the root, so it has to
        // be destroyed on its own.
        Destroy(GrayBackground.gameObject);
        _theHandlingControlSlot = null;
        CheckAttachButton.Click -= OnPickupAttach;
        EmailCloseBtn.Click -= OnClose;
        AskAgainBtn.Click -= OnAskAgain;
        EmailCheckBoxOne.CheckChanged -= CheckBoxChange;
        EmailCheckBoxTwo.CheckChanged -= CheckBoxChange;
        EmailCheckBoxThree.CheckChanged -= CheckBoxChange;
        EmailCheckBoxFour.CheckChanged -= CheckBoxChange;
        AllEmailRead.Click -= AllEmailRead_Click;
        EmailLeftPanel.GetComponent<dfScrollPanel>().ScrollEndHandler -= OnScrollEnd;

        // Both handlers registered in Start are removed here, so replies after closing are not
        // delivered to this component.
        MsgHandler.UnRegistRequestFun(eMsgRequestType.Rec_mailattach, RecvmailAttach);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.Req_SendFeedBack, OnRecvFeedbackResult);
        ClearLeftSlots();
        RemoveAllAttachIcon();
        // The cache is saved and Instance is cleared, so MarkMailRead stops refreshing red dots on
        // a destroyed window.
        YouJianUIHandle.WriteMailToCache();
        YouJianUIHandle.Instance = null;
    }
    private void Start()
    {
        // Controls must be found before events are hooked and the lists are created before
        // ReadMailFromCache fills them.
        InitPanel();
        InitEvent();
        CheckAttachPanel.IsVisible = false;
        EmailFriedPanel.IsVisible = false;
        _unreadMail = new List<emailData>();
        _systemMail = new List<emailData>();
        _fightMail = new List<emailData>();
        _questionMail = new List<emailData>();
        MsgHandler.RegistRequestFun(eMsgRequestType.Rec_mailattach, RecvmailAttach);
        MsgHandler.RegistRequestFun(eMsgRequestType.Req_SendFeedBack, OnRecvFeedbackResult);
        ReadMailFromCache();

       EmailCheckBoxOne.OnCheckChanged();
       QuestionDataQuery.QueryQuestion();
       // An explicit call opens the unread tab and draws its first page.
       CheckBoxChange(EmailCheckBoxOne, true);
    }

    public static void Create(GameObject root)
    {
        // Instance is assigned before Start runs, and Start reads the EmailBasicPanel set on the
        // next lines.
        dfControl UI = root.GetComponent<dfControl>().AddPrefab("UIPanel/EmailUIPrefab/EmailBasicPanel");
        Instance = UI.AddComponent<YouJianUIHandle>();
        // The grey background is added to the root, not inside the mail panel, and BringToFront
        // then raises the mail panel.
        Instance.GrayBackground = root.GetdfControl().AddPrefab("UIPanel/GreyBackGound");
        Instance.EmailBasicPanel = UI;
        UI.BringToFront();
    }
    #endregion
    public void HotDotEmail()
    {
        EmailCheckBoxOneChecked = EmailBasicPanel.Find("EmailCheckBoxOneChecked");
        EmailCheckBoxOnePic = EmailBasicPanel.Find("EmailCheckBoxOnePic");
        // Tab one's dot counts all unread mails, tab two's counts "0" and "3", tab four's counts
        // "2", and tab three's counts "1" and "4".
        int unreadCount = CountUnreadEmail();
        if (unreadCount > 0)
        {
            CommonUtil.HotDotTip(EmailCheckBoxOneChecked, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(true);
            CommonUtil.HotDotTip(EmailCheckBoxOnePic, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(EmailCheckBoxOneChecked, new Vector2(-5.0f, 20.0f), 0).SetVisible(false); 
            CommonUtil.HotDotTip(EmailCheckBoxOnePic, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(false);
        }

        // The mark-all-read button appears only with 10 or more unread mails.
        if (unreadCount >= 10)
            AllEmailRead.SetVisible(true);
        else
            AllEmailRead.SetVisible(false);

        unreadCount = CountUnreadEmail("0") + CountUnreadEmail("3");
        if (unreadCount > 0)
        {
            CommonUtil.HotDotTip(EmailCheckBoxTwoChecked, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(true);
            CommonUtil.HotDotTip(EmailCheckBoxTwoPic, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(EmailCheckBoxTwoChecked, new Vector2(-5.0f, 20.0f), 0).SetVisible(false);
            CommonUtil.HotDotTip(EmailCheckBoxTwoPic, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(false);
        }

        unreadCount = CountUnreadEmail("2");
        if (unreadCount > 0)
        {
            CommonUtil.HotDotTip(EmailCheckBoxFourChecked, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(true);
            CommonUtil.HotDotTip(EmailCheckBoxFourPic, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(EmailCheckBoxFourChecked, new Vector2(-5.0f, 20.0f), 0).SetVisible(false);
            CommonUtil.HotDotTip(EmailCheckBoxFourPic, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(false);
        }

        unreadCount = CountUnreadEmail("1") + CountUnreadEmail("4");
        if (unreadCount > 0)
        {
            CommonUtil.HotDotTip(EmailCheckBoxThreeChecked, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(true);
            CommonUtil.HotDotTip(EmailCheckBoxThreePic, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(EmailCheckBoxThreeChecked, new Vector2(-5.0f, 20.0f), 0).SetVisible(false);
            CommonUtil.HotDotTip(EmailCheckBoxThreePic, new Vector2(-5.0f, 20.0f), unreadCount).SetVisible(false);
        }

        // The main screen's red dot is refreshed after the tab dots.
        MainUIHandle.MainHotDot();
    }


    /// <summary>
    /// 领取附件.
    /// </summary>
    public void RecvmailAttach(Dictionary<string, object> msg)
    {
        Dictionary<string, object> modData = msg["plus_data"] as Dictionary<string, object>;

        // The response code decides both the prize display and whether the mail is cleared.
        int receiveValue = System.Convert.ToInt16(msg["response_type"]);
        //领取成功,附件的显示 && 邮件成功都整合到这里

        long mailid = System.Convert.ToInt64(modData["mail_id"]);
        if (receiveValue == 0)
        {
            WaitUIHandle.Stop();
            //領取附件

            Dictionary<string, object> attachList = modData["attach_list"] as Dictionary<string, object>;

            List<PrizeTable> myList = new List<PrizeTable>();
            // attach_list is keyed "1", "2", ... up to its count; three entries are read from keys
            // "1", "2" and "3".
            for (int i = 1; i <= attachList.Count; i++)
            {
                PrizeTable attachPrize = new PrizeTable();
                string attachKey = i.ToString();
                Dictionary<string, object> attachment = attachList[attachKey] as Dictionary<string, object>;
                attachPrize.objectType = Convert.ToInt32(attachment["object_type"]);
                attachPrize.attachType = Convert.ToInt32(attachment["attach_type"]);
                attachPrize.attachCount = Convert.ToInt32(attachment["attach_count"]);
                myList.Add(attachPrize);
            }
            
            //主要显示领取附件UI

            CommonUtil.DisplayPrize(EmailBasicPanel.gameObject, myList, "getprice");
        }
        //如果领取成功，或者服务器返回无附件也干掉
        if (receiveValue == 0 || receiveValue == (int)eStatusCode.getattachment_DBerror || receiveValue == (int)eStatusCode.getattachment_mailid_DBerror)
        {
            // Success and the two attachment DB error codes are all handled as the attachment
            // being gone: the slot is repainted, the icons are removed, and the mail is marked
            // read.
            if (_theHandlingControlSlot != null)
            {
                _theHandlingControlSlot.Find("EmailLeftSlotLabelOne").GetComponent<dfLabel>().Text = "system";
                (_theHandlingControlSlot.Find("EmailLeftSlotLabelOne").GetComponent<dfLabel>() as dfControl).Color = new Color32(230, 214, 201, 255);
                (_theHandlingControlSlot.Find("EmailLeftSlotLabelTwo").GetComponent<dfLabel>() as dfControl).Color = new Color32(230, 214, 201, 255);
                _theHandlingControlSlot.Find("EmailLeftSlotPic").GetComponent<dfSprite>().SpriteName = "email_two";
            }
            //标记已读
            RemoveAllAttachIcon();
            MarkMailRead(mailid);
        }

        

        // The wait overlay is stopped whatever the response code.
        WaitUIHandle.Stop();
    }
    #endregion
    /// <summary>
    /// 返回未阅读数量
    /// </summary>
    /// <returns></returns>
     public static int GetUnreadEmailCount()
     {
         int unreadMailCount = 0;
         // Static, so the count works without a window; the cache is loaded, sorted and filtered
         // only if no list has been loaded yet.
         if (AllMailList == null)
         {
             AllMailList = emailDataList.ReadEmail().myEmailDataList;
             AllMailList.Sort();
             FilterAllMailList();
         }
  
         foreach (emailData mail in AllMailList)
         {
             if (!mail.isRead)
             {
                 unreadMailCount++;
             }
         }
         return unreadMailCount;
     }
}
