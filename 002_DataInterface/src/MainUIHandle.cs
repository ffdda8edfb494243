/*
 * Builds and drives the game's main-screen overlay: it loads four UI prefabs under its own panel,
 * wires their buttons to one click dispatcher, and keeps the red "hot dot" badges and the animated
 * welfare (fuli) buttons in step with game state. Awake must run before Start, because Start reads
 * the button table Awake builds; Start then registers instance methods into static delegates so
 * other screens can trigger refreshes through the static wrapper methods. Update closes or reopens
 * the welfare effects each frame depending on whether other panels, the story panel or the
 * tutorial cover the screen. OnDestroy unhooks the click handlers and nulls every static delegate,
 * so wrapper calls after that do nothing.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Scripts.UI.福利;

/// <summary>
/// One instance is expected per main scene, because Start overwrites the static MainRoot,
/// _MainButtonDic and refresh delegates with this instance's values.
/// </summary>
public class MainUIHandle : MonoBehaviour
{
    // Fields
    public GameObject rootPanel;
    /// <summary>
    /// Root of the instantiated accout_fuli prefab; it is the lookup root for the welfare buttons
    /// and the parent of every welfare effect object.
    /// </summary>
    private dfControl accout_fuli_control;
    private dfControl main_interface_control;
    private dfControl player_property_control;
    private dfControl player_wealth_control;
    private dfControl message_control;
    private dfControl root_control;
    /// <summary>
    /// These static delegates are set in Start or InitFuli and cleared in OnDestroy; the public
    /// static wrappers below invoke them only when they are non-null.
    /// </summary>
    private static MainUIHandle.FuliEffect _FuliEffectOpen;
    private static MainUIHandle.FuliEffect _FuliEffectClose;
    private static MainUIHandle.FuliEffect _MainRefresh;
    private static MainUIHandle.FuliEffect _MainHotDot;
    private static MainUIHandle.FuliEffect _MeriHotDot;
    private static MainUIHandle.FuliEffect _DengJiLiBaoRefresh;
    private static MainUIHandle.FuliEffect _QiDaoRefresh;
    private static CallBackVoid _ChatRefresh;
    public static MainUIHandle Instance;
    public static Dictionary<string, dfControl> _MainButtonDic;
    public static dfControl MainRoot;
    /// <summary>
    /// Countdown text under the cidengsongjia button; it is found only when RefreshCiDeng reaches
    /// the branch where that event is open, so it can be null before then.
    /// </summary>
    private dfLabel _cidengCountDownLabel;
    private dfLabel RecentMsg;
    /// <summary>
    /// Seconds left until midnight after the role's creation day, set by CiDengSongJia and
    /// decremented once per second by UpdateCiDengCountDown.
    /// </summary>
    private long _cidengCountDown;
    /// <summary>
    /// Child names looked up under the root control in Start; each becomes a key of _control_dic,
    /// and HotDotRefresh, MeriHotDotReceive and DisplayRecentMsg index that dictionary by these
    /// exact strings.
    /// </summary>
    private string[] _control_name;
    /// <summary>
    /// Welfare button state keyed by button name; InitFuli fills it with six entries, and
    /// RefreshFuli lays out the visible ones.
    /// </summary>
    private Dictionary<string, Fuli> _fuli_dic;
    private dfControl eventPanel;
    private dfControl eventInformer;
    private EventInformer ei;
    /// <summary>
    /// Filled in Awake with a hierarchy path, an integer tag and a handler for each main-screen
    /// button; Start resolves each path and stores the tag in the control's LuaTag.
    /// </summary>
    private List<ButtonList> _buttonlist;
    /// <summary>
    /// Remembers each control whose Click event Start subscribed, so OnDestroy can unsubscribe the
    /// same handler.
    /// </summary>
    private Dictionary<dfControl, MouseEventHandler> _eventDic;
    private Dictionary<string, dfControl> _control_dic;
    private Dictionary<string, dfControl> _HotDotDic;
    public static int nnn = 0;
    private GameObject City;
    /// <summary>
    /// True while the welfare effects are considered shown; RefreshFuli sets it and CloseFuliEffect
    /// clears it, and Update uses it to avoid refreshing every frame.
    /// </summary>
    private bool IsEffect = false;
    /// <summary>
    /// Growth-fund tier list, loaded once by GetHuoDongSttae and then shared across instances
    /// because the field is static.
    /// </summary>
    public static List<JiJin> jijinConfig;
    private static Dictionary<string, int> ov;
    public GameObject storyPanel;
    public static bool FirstInsideGame = true;

    // Methods
    public MainUIHandle()
    {
    }

    /// <summary>
    /// Each of these static wrappers forwards to the matching delegate, so callers elsewhere can
    /// request a refresh without holding a reference to this component and without effect when the
    /// main UI is not alive.
    /// </summary>
    public static void FuliEffectOpen()
    {
        if (_FuliEffectOpen != null)
        {
            _FuliEffectOpen();
        }
    }

    public static void FuliEffectClose()
    {
        if (_FuliEffectClose != null)
        {
            _FuliEffectClose();
        }
    }

    public static void MainRefresh()
    {
        if (_MainRefresh != null)
        {
            _MainRefresh();
        }
    }

    public static void MainHotDot()
    {
        if (_MainHotDot != null)
        {
            _MainHotDot();
        }
    }

    public static void MeriHotDot()
    {
        if (_MeriHotDot != null)
        {
            _MeriHotDot();
        }
    }

    public static void DengJiLiBaoRefresh()
    {
        if (_DengJiLiBaoRefresh != null)
        {
            _DengJiLiBaoRefresh();
        }
    }

    public static void QiDaoRefresh()
    {
        if (_QiDaoRefresh != null)
        {
            _QiDaoRefresh();
        }
    }

    public static void ChatRefresh()
    {
        if (_ChatRefresh != null)
        {
            _ChatRefresh();
        }
    }

    private void Awake()
    {
        // Order here does not matter, but every name must exist under the root control after the
        // prefabs load, or Start stores a null control under that key.
        this._control_name = new string[] { "Email", "Chat", "hero", "daoju", "zhengrong", "renwu", "zhuangbei", "skill", "RecentMsg", "MsgBlack", "ZhuXian" };
        this._buttonlist = new List<ButtonList>();
        // The integer given to each button is cast to eButtonType in button_handle, so it must
        // match that enum's implicit values: 0 is MonthCard, 2 VIP, 20 firstcharge, 0x12 (18)
        // CiDengSongJia, 0x13 (19) huodong, 0x16 (22) TuiJian.
        this._buttonlist.Add(new ButtonList("accout_fuli(Clone)/yueka", 0, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("accout_fuli(Clone)/vip", 2, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("accout_fuli(Clone)/firstcharge", 20, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("accout_fuli(Clone)/cidengsongjia", 0x12, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("accout_fuli(Clone)/huodong", 0x13, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("accout_fuli(Clone)/TuiJian", 0x16, new MouseEventHandler(this.button_handle)));
        // Main-interface buttons: 5 Equip, 6 DailyTask, 7 Lineup, 8 Item, 9 Cortege; the "(Clone)"
        // segment is the name the prefab instances get when Start adds them under the root.
        this._buttonlist.Add(new ButtonList("main_interface(Clone)/zhuangbei", 5, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("main_interface(Clone)/renwu", 6, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("main_interface(Clone)/zhengrong", 7, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("main_interface(Clone)/daoju", 8, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("main_interface(Clone)/hero", 9, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("EventPanel(Clone)/ZhuXian", 0x17, new MouseEventHandler(this.button_handle)));
        // 15 is Mail and 0x10 (16) is Chat; the recent-message label and its dark backdrop share
        // the Chat tag, so clicking either opens chat too, while 0x15 (21) is SheJiao and 0x11
        // (17) is Skill.
        this._buttonlist.Add(new ButtonList("Message(Clone)/Email", 15, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("Message(Clone)/Chat", 0x10, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("Message(Clone)/RecentMsg", 0x10, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("Message(Clone)/MsgBlack", 0x10, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("Message(Clone)/SheJiao", 0x15, new MouseEventHandler(this.button_handle)));
        this._buttonlist.Add(new ButtonList("main_interface(Clone)/skill", 0x11, new MouseEventHandler(this.button_handle)));
        // Runs once per process because the static flag is cleared right after; later loads of the
        // main scene skip these requests and reads.
        if (FirstInsideGame)
        {
            ChongZhiLeiJiUI.RequestChongZLJMsg();
            XiaoFeiLJUI.RequestxiaoFeiLJMsg();
            GameData.ReadItemNew();
            GameData.ReadSkillNew();
            ChatUI.ReadPrivateMessage();
            FirstInsideGame = false;
        }
        StrDict.IsInit = false;
    }

    /// <summary>
    /// Waits, then opens the bulletin only if it has not been set up yet; welfare effects are
    /// closed first and RefreshFuli is handed over so the bulletin can bring them back when it
    /// closes.
    /// </summary>
    private System.Collections.IEnumerator DisplayBulletin(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (!BulletinUIHandle.HasInitBulletin)
        {
            CloseFuliEffect();
            BulletinUIHandle.Create(new FuliHandler(this.RefreshFuli), true);
        }
    }

    /// <summary>
    /// Stops any pending bulletin coroutine, then starts a new delayed one.
    /// </summary>
    private void DelayBulletin(float waitSecond)
    {
        base.StopCoroutine("DisplayBulletin");
        base.StartCoroutine(this.DisplayBulletin(waitSecond));
    }

    /// <summary>
    /// Recomputes every main-button badge from current game data; counted badges use offset (60,5)
    /// and show a number, plain badges use (70,10) and show only a dot.
    /// </summary>
    public void HotDotRefresh()
    {
        // Chat badge counts unread private messages plus unread family messages, for example 2
        // private and 3 family give a badge of 5.
        int dotCount = ChatUI.GetUnreadMessage(0L) + ChatUI.GetUnreadFamilyMsg();
        if (dotCount > 0)
        {
            CommonUtil.HotDotTip(this._control_dic["Chat"], new Vector2(60f, 5f), dotCount, true).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(this._control_dic["Chat"], new Vector2(60f, 5f), dotCount, true).SetVisible(false);
        }
        dotCount = YouJianUIHandle.GetUnreadEmailCount();
        if (YouJianUIHandle.GetUnreadEmailCount() > 0)
        {
            CommonUtil.HotDotTip(this._control_dic["Email"], new Vector2(60f, 5f), dotCount, true).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(this._control_dic["Email"], new Vector2(60f, 5f), dotCount, true).SetVisible(false);
        }
        // Hero and skill buttons get a plain dot, not a count, when their condition holds.
        if (GameData.IsNeedCortegeCube())
        {
            CommonUtil.HotDotTip(this._control_dic["hero"], new Vector2(70f, 10f), 1, false).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(this._control_dic["hero"], new Vector2(70f, 10f), 1, false).SetVisible(false);
        }
        if (GameData.HasNewSkill())
        {
            CommonUtil.HotDotTip(this._control_dic["skill"], new Vector2(70f, 10f), 1, false).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(this._control_dic["skill"], new Vector2(70f, 10f), 1, false).SetVisible(false);
        }
        // Equipment badge is the sum of new-item counts in categories 1 to 8; a category missing
        // from itemListNew adds nothing, so with only categories 1 (two items) and 4 (one item)
        // the badge shows 3.
        dotCount = 0;
        if (GameData.itemListNew.ContainsKey(1))
        {
            dotCount += GameData.itemListNew[1].Count;
        }
        if (GameData.itemListNew.ContainsKey(2))
        {
            dotCount += GameData.itemListNew[2].Count;
        }
        if (GameData.itemListNew.ContainsKey(3))
        {
            dotCount += GameData.itemListNew[3].Count;
        }
        if (GameData.itemListNew.ContainsKey(4))
        {
            dotCount += GameData.itemListNew[4].Count;
        }
        if (GameData.itemListNew.ContainsKey(5))
        {
            dotCount += GameData.itemListNew[5].Count;
        }
        if (GameData.itemListNew.ContainsKey(6))
        {
            dotCount += GameData.itemListNew[6].Count;
        }
        if (GameData.itemListNew.ContainsKey(7))
        {
            dotCount += GameData.itemListNew[7].Count;
        }
        if (GameData.itemListNew.ContainsKey(8))
        {
            dotCount += GameData.itemListNew[8].Count;
        }
        if (dotCount > 0)
        {
            CommonUtil.HotDotTip(this._control_dic["zhuangbei"], new Vector2(60f, 5f), dotCount, true).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(this._control_dic["zhuangbei"], new Vector2(60f, 5f), dotCount, true).SetVisible(false);
        }
        // The item button shows the plain dot when a better piece of equipment can be compared;
        // only otherwise does it show a count of new items in categories 9 to 13.
        if (CommonUtil.HasCompareEquipment())
        {
            CommonUtil.HotDotTip(this._control_dic["daoju"], new Vector2(70f, 10f), 1, false).SetVisible(true);
        }
        else
        {
            int newItemCount = 0;
            if (GameData.itemListNew.ContainsKey(9))
            {
                newItemCount += GameData.itemListNew[9].Count;
            }
            if (GameData.itemListNew.ContainsKey(10))
            {
                newItemCount += GameData.itemListNew[10].Count;
            }
            if (GameData.itemListNew.ContainsKey(11))
            {
                newItemCount += GameData.itemListNew[11].Count;
            }
            if (GameData.itemListNew.ContainsKey(12))
            {
                newItemCount += GameData.itemListNew[12].Count;
            }
            if (GameData.itemListNew.ContainsKey(13))
            {
                newItemCount += GameData.itemListNew[13].Count;
            }
            if (newItemCount > 0)
            {
                CommonUtil.HotDotTip(this._control_dic["daoju"], new Vector2(60f, 5f), newItemCount, true).SetVisible(true);
            }
            else
            {
                CommonUtil.HotDotTip(this._control_dic["daoju"], new Vector2(60f, 5f), newItemCount, true).SetVisible(false);
            }
            // In the count branch the plain item dot is hidden explicitly, so it does not stay on
            // from an earlier pass where the compare condition held.
            CommonUtil.HotDotTip(this._control_dic["daoju"], new Vector2(70f, 10f), 1, false).SetVisible(false);
        }
        // Lineup gets a plain dot if any of the three conditions holds; CommonUtil's checks are
        // evaluated left to right and stop at the first true one.
        if ((CommonUtil.HasHeroFree() || CommonUtil.HasZhuZhenFree()) || CommonUtil.HasImprovementAvailable())
        {
            CommonUtil.HotDotTip(this._control_dic["zhengrong"], new Vector2(70f, 10f), 1, false).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(this._control_dic["zhengrong"], new Vector2(70f, 10f), 1, false).SetVisible(false);
        }
    }

    /// <summary>
    /// Registers the reply handler before sending, so the server's answer cannot arrive with no
    /// handler in place.
    /// </summary>
    public void MeriHotDotRequest()
    {
        var data = new Dictionary<string, object> {
            { "flag", 0 }
        };
        MsgHandler.RegistRequestFun(eMsgRequestType.MeriHotDot, new MsgHandler.MsgEventHandler(this.MeriHotDotReceive));
        Network.SendCommonMsg(eMsgEventID.MeriHotDotRequest, data);
    }

    /// <summary>
    /// Unregisters itself first, which makes the request one-shot: each MeriHotDotRequest call gets
    /// at most one handling of the reply.
    /// </summary>
    public void MeriHotDotReceive(Dictionary<string, object> msg)
    {
        MsgHandler.UnRegistRequestFun(eMsgRequestType.MeriHotDot, new MsgHandler.MsgEventHandler(this.MeriHotDotReceive));
        bool showDot = false;
        JObject taskConfig = JSONConfigManager.GetConfigData("task_system_config_data");
        Dictionary<string, object> taskData = msg["task_system_data"].ToMsg();
        Dictionary<string, object> weekly = msg["weekly"] as Dictionary<string, object>;
        Dictionary<string, object> daily = msg["daily"] as Dictionary<string, object>;
        if (taskData != null)
        {
            // Walks keys "0" through "24" of the task data, 25 entries; each key must be present
            // in taskData or the indexer throws.
            for (int i = 0; i <= 24; i++)
            {
                string key = i.ToString();
                // A value of "0" marks a task slot with no data, which is skipped.
                if (taskData[key].ToString().Equals("0"))
                {
                    continue;
                }
                Dictionary<string, object> task = taskData[key].ToMsg();
                bool isDone = task["is_done"].ToBool();
                int curStep = task["cur_step"].ToInt();
                // cur_step is 1-based, so step 1 reads element 0 of the task's config array; a
                // step whose min_level is above the player's level does not count even if it is
                // done.
                if (Convert.ToInt32(taskConfig[key][curStep - 1]["min_level"]) > GameData.PlayerLevel)
                {
                    continue;
                }
                // One finished task whose level requirement is met is enough to light the ZhuXian
                // dot.
                if (isDone)
                {
                    showDot = true;
                    break;
                }
            }
        }
        if (showDot)
        {
            CommonUtil.HotDotTip(this._control_dic["ZhuXian"], new Vector2(60f, 0f), 1, false).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(this._control_dic["ZhuXian"], new Vector2(60f, 0f), 1, false).SetVisible(false);
        }
        // The flag is reused for the daily/weekly task button, which only considers tasks at
        // player level 21 or above.
        showDot = false;
        if (GameData.PlayerLevel >= 21)
        {
            foreach (KeyValuePair<string, object> pair in daily)
            {
                Dictionary<string, object> dailyTask = pair.Value as Dictionary<string, object>;
                // A daily entry counts when its status is 2; the weekly map holds plain values and
                // counts when a value is 2, and it is checked only when no daily entry matched.
                if (dailyTask["status"].ToInt() == 2)
                {
                    showDot = true;
                    break;
                }
            }
        }
        if (!showDot && (GameData.PlayerLevel >= 21))
        {
            foreach (KeyValuePair<string, object> pair in weekly)
            {
                if (pair.Value.ToInt() == 2)
                {
                    showDot = true;
                    break;
                }
            }
        }
        // If the task button was not found in Start, the dot for it is skipped.
        if (this._control_dic["renwu"] == null)
        {
            return;
        }
        if (showDot)
        {
            CommonUtil.HotDotTip(this._control_dic["renwu"], new Vector2(70f, 10f), 1, false).SetVisible(true);
        }
        else
        {
            CommonUtil.HotDotTip(this._control_dic["renwu"], new Vector2(70f, 10f), 1, false).SetVisible(false);
        }
    }

    /// <summary>
    /// Shows the most recent world-chat message, or the last two when the last one fits on a single
    /// line, and hides the label and its backdrop when the list is empty.
    /// </summary>
    public void DisplayRecentMsg()
    {
        if (GameData.tianXiaList.Count < 1)
        {
            this._control_dic["RecentMsg"].SetVisible(false);
            this._control_dic["MsgBlack"].SetVisible(false);
        }
        else
        {
            this._control_dic["RecentMsg"].SetVisible(true);
            this._control_dic["MsgBlack"].SetVisible(true);
            // MsgLenth calls back synchronously with the measured width and the message body, so
            // the nested lambdas run before the tween below starts.
            this.MsgLenth(GameData.tianXiaList[GameData.tianXiaList.Count - 1].srcName, GameData.tianXiaList[GameData.tianXiaList.Count - 1].chatMsg, 1, (Action<int, string>) ((width, msg) => {
                // A width at or past the label width means the latest message already spans the
                // first line or more, so only it is shown; with a single message there is no
                // earlier one to add.
                if ((width >= this._control_dic["RecentMsg"].Size.x) || (GameData.tianXiaList.Count == 1))
                {
                    (this._control_dic["RecentMsg"] as dfRichTextLabel).Text = string.Format(@"<span style=""color: #FFCC5E;"">{0}:</span><span style=""color: #AAAAAA;"">{1}</span>", GameData.tianXiaList[GameData.tianXiaList.Count - 1].srcName, msg);
                }
                else
                {
                    // Otherwise the previous message is measured with num 2, which cuts it at its
                    // line-break point, and it is shown on the first line above the full latest
                    // message.
                    this.MsgLenth(GameData.tianXiaList[GameData.tianXiaList.Count - 2].srcName, GameData.tianXiaList[GameData.tianXiaList.Count - 2].chatMsg, 2, (Action<int, string>) ((width2, msg2) => {
                        (this._control_dic["RecentMsg"] as dfRichTextLabel).Text = string.Format(@"<span style=""color: #FFCC5E;"">{0}:</span><span style=""color: #AAAAAA;"">{1}</span><br><span style=""color: #FFCC5E;"">{2}:</span><span style=""color: #AAAAAA;"">{3}</span>", new object[] { GameData.tianXiaList[GameData.tianXiaList.Count - 2].srcName, msg2, GameData.tianXiaList[GameData.tianXiaList.Count - 1].srcName, GameData.tianXiaList[GameData.tianXiaList.Count - 1].chatMsg });
                    }));
                }
            }));
            // Starts the tween group on the label each time the text changes.
            dfTweenGroup msgTween = this._control_dic["RecentMsg"].GetComponent<dfTweenGroup>();
            msgTween.Start();
        }
    }

    /// <summary>
    /// Measures "name:content" against the label width using per-character pixel widths and passes
    /// back the measured width and a reshaped body: num 1 inserts spaces at line-break points, any
    /// other num cuts the text at a break point.
    /// </summary>
    public void MsgLenth(string thisMsgName, string thisMsgContent, int num, Action<int, string> callback)
    {
        float x = (this._control_dic["RecentMsg"] as dfRichTextLabel).Size.x;
        string content = string.Format("{0}:{1}", thisMsgName, thisMsgContent);
        int length = content.Length;
        List<int> breakIndexes = new List<int>();
        int textWidth = 0;
        for (int i = 0; i < length; i++)
        {
            // Characters missing from the font table are counted as 0x18 (24) pixels wide.
            int key = content[i];
            int charWidth = 0;
            if (FontAscllSize.myFontAscllSizeDic.ContainsKey(key))
            {
                charWidth = FontAscllSize.myFontAscllSizeDic[key];
            }
            else
            {
                charWidth = 0x18;
            }
            // Records a break index when this character is the one that crosses the label width;
            // only characters listed in the font table can become break points. Example: label
            // width 100, text width 90 so far, next character 12 wide, so 90 < 100 and 102 >= 100
            // and its index is recorded.
            if (((textWidth < x) && ((textWidth + charWidth) >= x)) && FontAscllSize.myFontAscllSizeDic.ContainsKey(key))
            {
                breakIndexes.Add(i);
            }
            // Crossing twice the label width truncates the text before that character and appends
            // "...", so at most about two lines of text are kept.
            if ((textWidth < (x * 2f)) && ((textWidth + charWidth) >= (x * 2f)))
            {
                content = string.Format("{0}...", content.Substring(0, i));
                break;
            }
            textWidth += charWidth;
        }
        if (num == 1)
        {
            // For the single-message case a space is inserted at each recorded break index, giving
            // the rich-text label a place to wrap.
            using (List<int>.Enumerator enumerator = breakIndexes.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    int breakIndex = enumerator.Current;
                    content = content.Insert(breakIndex, " ");
                }
            }
        }
        else
        {
            // For the second-message case the text is cut at each recorded index in turn, so the
            // last recorded index wins and the text ends where the first line ends.
            using (List<int>.Enumerator enumerator2 = breakIndexes.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    int cutIndex = enumerator2.Current;
                    content = string.Format("{0}", content.Substring(0, cutIndex));
                }
            }
        }
        // textWidth is the width summed up to the cut, not the full text width. The "name:" prefix is
        // stripped before the callback, which assumes the name contains no characters that shift
        // the split.
        callback(textWidth, content.Substring(thisMsgName.Length + 1));
    }

    public void Refresh()
    {
    }

    /// <summary>
    /// Derives the seconds remaining until midnight after the role's creation day and starts or
    /// clears the countdown; the button argument is not read.
    /// </summary>
    private void CiDengSongJia(dfButton cidengButton)
    {
        long createTime = GameData.roleProperty.CreateTime;
        DateTime time = TimeUtil.ToDateTime(createTime, false);
        // Truncates the creation time to 00:00 on that day, then adds one day. Example: a role
        // created at 15:00 on some day gets a target of 00:00 the next day, nine hours later.
        DateTime time2 = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
        time2 = time2.AddDays(1.0);
        // Local time of the Unix epoch (year 0x7b2, January 1), used as the base so the target
        // midnight becomes a timestamp in seconds.
        DateTime time3 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(0x7b2, 1, 1));
        long num2 = (long) (time2 - time3).TotalSeconds;
        long serverStandardTimeStamp = TimeUtil.GetServerStandardTimeStamp();
        // Remaining seconds equal target timestamp minus server timestamp; a value of zero or less
        // means the window has passed.
        this._cidengCountDown = num2 - serverStandardTimeStamp;
        // Outside the event window the countdown label is hidden without starting the timer.
        if (!HuoDongListUI.IsHuoDongOpen(HuoDongType.CiDengSongJia, GameData.roleProperty.CreateTime))
        {
            this._cidengCountDownLabel.IsVisible = false;
        }
        else if (this._cidengCountDown > 0L)
        {
            // The IsInvoking check keeps repeated refreshes from stacking a second one-second
            // timer.
            if ((this._cidengCountDownLabel != null) && !base.IsInvoking("UpdateCiDengCountDown"))
            {
                base.InvokeRepeating("UpdateCiDengCountDown", 0f, 1f);
            }
        }
        else if (this._cidengCountDownLabel != null)
        {
            this._cidengCountDownLabel.Text = string.Empty;
        }
    }

    /// <summary>
    /// Ticks once per second while the countdown runs, formatting the remaining seconds as HH:MM:SS
    /// before decrementing.
    /// </summary>
    private void UpdateCiDengCountDown()
    {
        if ((this._cidengCountDownLabel != null) && this._fuli_dic.ContainsKey("cidengsongjia"))
        {
            // 0xe10 is 3600 seconds per hour. Example: 3725 seconds gives 1 hour, 125 left, then 2
            // minutes and 5 seconds, shown as "01:02:05".
            long num = this._cidengCountDown / 0xe10L;
            long num2 = this._cidengCountDown - (num * 0xe10L);
            long num3 = num2 / 60L;
            num2 -= num3 * 60L;
            long num4 = num2;
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("{0:D2}:{1:D2}:{2:D2}", num, num3, num4);
            this._cidengCountDownLabel.Text = builder.ToString();
            this._cidengCountDown -= 1L;
            // When the count reaches zero the timer stops, the label is hidden and the welfare row
            // is rebuilt so the button state follows the ended countdown.
            if (this._cidengCountDown <= 0L)
            {
                base.CancelInvoke("UpdateCiDengCountDown");
                Fuli fuli = this._fuli_dic["cidengsongjia"];
                dfButton button = fuli.button;
                this._cidengCountDownLabel.IsVisible = false;
                this.RefreshFuli();
            }
        }
    }

    /// <summary>
    /// Creates the welfare entries, builds their effect objects, runs one refresh and then exposes
    /// RefreshFuli and CloseFuliEffect through the static delegates; Start must call it before
    /// CloseFuliEffect, which reads these entries.
    /// </summary>
    public void InitFuli()
    {
        this._fuli_dic = new Dictionary<string, Fuli>();
        List<string> fuliKeys = new List<string> { "vip", "firstcharge", "yueka", "huodong", "TuiJian", "cidengsongjia" };
        // Each entry starts visible with no effect; the Refresh methods then decide visibility,
        // and the button is whatever Find returns under the accout_fuli root.
        for (int i = 0; i < fuliKeys.Count; i++)
        {
            dfButton button = this.accout_fuli_control.Find(fuliKeys[i]) as dfButton;
            this._fuli_dic.Add(fuliKeys[i], new Fuli(true, button, null));
        }
        // Four entries share the UI_Gift_X effect prefab and differ only in the two textures
        // placed on its gift_1 and gift_2 children; each copy is parented under the welfare root
        // and starts inactive.
        GameObject firstChargeEffect = Instantiate(ResourceManager.Instance.LoadResource("Effect/Fuli/UI_Gift_X")) as GameObject;
        firstChargeEffect.transform.parent = this.accout_fuli_control.gameObject.transform;
        firstChargeEffect.SetActive(false);
        this._fuli_dic["firstcharge"].effect = firstChargeEffect;
        firstChargeEffect.transform.Find("gift_1").gameObject.GetComponent<Renderer>().material.mainTexture = ResourceManager.Instance.LoadResource("Effect/Fuli/firstcharge_1") as Texture;
        firstChargeEffect.transform.Find("gift_2").gameObject.GetComponent<Renderer>().material.mainTexture = ResourceManager.Instance.LoadResource("Effect/Fuli/shouchong_title") as Texture;
        GameObject vipEffect = Instantiate(ResourceManager.Instance.LoadResource("Effect/Fuli/UI_Gift_X")) as GameObject;
        vipEffect.transform.parent = this.accout_fuli_control.gameObject.transform;
        vipEffect.SetActive(false);
        vipEffect.transform.Find("gift_1").gameObject.GetComponent<Renderer>().material.mainTexture = ResourceManager.Instance.LoadResource("Effect/Fuli/VIP_new") as Texture;
        vipEffect.transform.Find("gift_2").gameObject.GetComponent<Renderer>().material.mainTexture = ResourceManager.Instance.LoadResource("Effect/Fuli/VIP_title") as Texture;
        this._fuli_dic["vip"].effect = vipEffect;
        GameObject yuekaEffect = Instantiate(ResourceManager.Instance.LoadResource("Effect/Fuli/UI_Gift_X")) as GameObject;
        yuekaEffect.transform.parent = this.accout_fuli_control.gameObject.transform;
        yuekaEffect.SetActive(false);
        yuekaEffect.transform.Find("gift_1").gameObject.GetComponent<Renderer>().material.mainTexture = ResourceManager.Instance.LoadResource("Effect/Fuli/yueka_new") as Texture;
        yuekaEffect.transform.Find("gift_2").gameObject.GetComponent<Renderer>().material.mainTexture = ResourceManager.Instance.LoadResource("Effect/Fuli/yueka_title") as Texture;
        this._fuli_dic["yueka"].effect = yuekaEffect;
        GameObject huodongEffect = Instantiate(ResourceManager.Instance.LoadResource("Effect/Fuli/UI_Gift_X")) as GameObject;
        huodongEffect.transform.parent = this.accout_fuli_control.gameObject.transform;
        huodongEffect.SetActive(false);
        huodongEffect.transform.Find("gift_1").gameObject.GetComponent<Renderer>().material.mainTexture = ResourceManager.Instance.LoadResource("Effect/Fuli/jingcaihuodong_new") as Texture;
        huodongEffect.transform.Find("gift_2").gameObject.GetComponent<Renderer>().material.mainTexture = ResourceManager.Instance.LoadResource("Effect/Fuli/jingcaihuodong_title") as Texture;
        this._fuli_dic["huodong"].effect = huodongEffect;
        // The cidengsongjia entry uses a different prefab with no texture swap; TuiJian gets no
        // effect object, so its effect stays null.
        GameObject cidengEffect = Instantiate(ResourceManager.Instance.LoadResource("Effect/Fuli/UI_SongKX")) as GameObject;
        this._fuli_dic["cidengsongjia"].effect = cidengEffect;
        cidengEffect.transform.parent = this.accout_fuli_control.gameObject.transform;
        cidengEffect.SetActive(false);
        this.RefreshFuli();
        _FuliEffectOpen = new FuliEffect(this.RefreshFuli);
        _FuliEffectClose = new FuliEffect(this.CloseFuliEffect);
    }

    /// <summary>
    /// Turns off every welfare effect and puts the normal sprite back on each button, since an
    /// active effect runs with the button background emptied.
    /// </summary>
    public void CloseFuliEffect()
    {
        this.IsEffect = false;
        this._fuli_dic["vip"].effect.SetActive(false);
        this._fuli_dic["vip"].button.BackgroundSprite = "VIP1";
        this._fuli_dic["huodong"].effect.SetActive(false);
        this._fuli_dic["huodong"].button.BackgroundSprite = "jingcaihuodong1";
        this._fuli_dic["yueka"].effect.SetActive(false);
        this._fuli_dic["yueka"].button.BackgroundSprite = "yueka1";
        Fuli fuli = this._fuli_dic["cidengsongjia"];
        // The cidengsongjia and first-charge effects are null-checked, while vip, huodong and
        // yueka are read directly, so InitFuli must have run before this is called.
        if (fuli.effect != null)
        {
            fuli.effect.SetActive(false);
        }
        Fuli fuli2 = this._fuli_dic["firstcharge"];
        if (fuli2.effect != null)
        {
            fuli2.effect.SetActive(false);
        }
        // Flag 1 is the state in which RefreshFirstCharge blanks this button's sprite for the
        // effect, so only then is the first-charge sprite restored here.
        if (GameData.roleProperty.FirstChargeGiftFlag == 1)
        {
            fuli2.button.BackgroundSprite = "shouchong1";
            fuli2.button.PressedSprite = "shouchong_2";
        }
        // Stops the event informer's button bounce alongside the welfare effects; RefreshFuli
        // turns it back on.
        if (this.ei != null)
        {
            this.ei.SetButtonBounce(false);
        }
    }

    /// <summary>
    /// Reports whether the check-in entry needs a dot: either the last check-in falls on an earlier
    /// day than the current server day, or there is at least one pending check-in bonus.
    /// </summary>
    public static bool GetQianDaoState()
    {
        bool showDot = false;
        Dictionary<string, object> checkinData = GameData.ServiceData[4] as Dictionary<string, object>;
        int checkinTime = Convert.ToInt32(checkinData["checkin_time"]);
        int checkinCount = Convert.ToInt32(checkinData["checkin_count"]);
        Dictionary<string, object> checkinPrize = checkinData["checkin_prize"] as Dictionary<string, object>;
        // roleLevel and checkinCount are read but do not affect the result.
        int roleLevel = GameData.GetRoleProperty(Convert.ToInt32(RolePropertyDef.Level));
        // 0x15180 is 86400 seconds per day, so both sides become whole-day numbers; the time-zone
        // offset is added to the check-in time first. Example: a check-in on day 19000 while the
        // server is on day 19001 gives a dot.
        if (((checkinTime + TimeUtil.LocalTimeZone) / 0x15180L) < (TimeUtil.GetServerTime() / 0x15180L))
        {
            showDot = true;
        }
        Dictionary<string, object> checkinBonus = checkinData["checkin_bonus"] as Dictionary<string, object>;
        if (checkinBonus.Count > 0)
        {
            showDot = true;
        }
        return showDot;
    }

    /// <summary>
    /// Decides whether the activity button needs highlighting by testing sources in a fixed order
    /// and stopping at the first that returns true, so later, possibly costlier checks are skipped.
    /// </summary>
    public bool GetHuoDongSttae()
    {
        bool showDot = false;
        if (jijinConfig == null)
        {
            jijinConfig = this.GetJiJinConfig();
        }
        // Growth-fund tiers count only when bit 0 of the record is set; tier i uses bit i+1.
        // Example: record 3 has bits 0 and 1 set, so tier 0 is already taken and tier 1 lights the
        // dot once the player reaches its level.
        for (int i = 0; i < jijinConfig.Count; i++)
        {
            if (this.CheckIsGet(0))
            {
                if (this.CheckIsGet(i + 1))
                {
                    continue;
                }
                if (GameData.PlayerLevel >= jijinConfig[i].level)
                {
                    showDot = true;
                    break;
                }
            }
        }
        if (!showDot && (ZhenYingZhaoJiangUIHandle.GetFreeLeftTime() <= 0L) && HuoDongListUI.IsHuoDongOpen(HuoDongType.ZhenYingZhaoJiang, -1L))
        {
            showDot = true;
        }
        // Check-in state counts from player level 7, the level-gift state from level 6, matching
        // the gates in RefreshQianDao and RefreshDengJiLibao.
        if (!showDot && (GameData.PlayerLevel >= 7))
        {
            showDot = GetQianDaoState();
        }
        if (!showDot && (GameData.PlayerLevel >= 6))
        {
            showDot = GetDengJiLiBaoState();
        }
        // The remaining checks apply only while their activity is open; passing -1 as the second
        // argument asks about the activity without a role creation time.
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.ChongZhiLeiJi, -1L))
        {
            showDot = ChongZhiLeiJiUI.GetChongZLJState();
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.XiaoFeiLeiJi, -1L))
        {
            showDot = XiaoFeiLJUI.GetXiaoFeiLJState();
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.Roulette, -1L))
        {
            showDot = Roulette.RouletteAvailable();
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.XingYunLunPan, -1L) && (GameData.roleProperty.XylpHotDot == 2))
        {
            showDot = true;
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.MaLaChuanCai, -1L))
        {
            showDot = MaLaChuanCaiUI.GetHotDotState(HuoDongType.MaLaChuanCai);
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.TeamBuySale, -1L))
        {
            showDot = MaLaChuanCaiUI.GetHotDotState(HuoDongType.TeamBuySale);
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.SingleBuySale, -1L))
        {
            showDot = MaLaChuanCaiUI.GetHotDotState(HuoDongType.SingleBuySale);
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.LimitedTimeBuySale, -1L))
        {
            showDot = MaLaChuanCaiUI.GetHotDotState(HuoDongType.LimitedTimeBuySale);
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.LoginPrize, -1L))
        {
            showDot = LoginPrizeUI.GetHotDotState();
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.MysteriousBusinessman, -1L))
        {
            showDot = MysteriousBuisnessmanGoTO.OpenState();
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.QuanMinXunBao, -1L) && (GameData.roleProperty.QmxbFlag != 0))
        {
            showDot = true;
        }
        if (!showDot && HuoDongListUI.IsHuoDongOpen(HuoDongType.RechargeRank, -1L) && (GameData.roleProperty.ChongZhiRankFlag != 0))
        {
            showDot = true;
        }
        return showDot;
    }

    /// <summary>
    /// True when bit index of the growth-fund record is set; index 0 is the base bit, index 1
    /// upward the tiers.
    /// </summary>
    private bool CheckIsGet(int index)
    {
        int growupFoundationRecord = GameData.roleProperty.GrowupFoundationRecord;
        return ((growupFoundationRecord & (1 << index)) != 0);
    }

    private List<JiJin> GetJiJinConfig()
    {
        return DataInterface.JGrowFund.GetFundConfig();
    }

    /// <summary>
    /// Each key of the upgrade_gift_bag config is a level; a gift is claimable when the player has
    /// reached that level and GiftData has no entry for it. Example: at level 12 with keys 10 and
    /// 20 and GiftData lacking 10, the result is true.
    /// </summary>
    public static bool GetDengJiLiBaoState()
    {
        bool hasClaimableGift = false;
        JObject jsonObj = JSONConfigManager.GetConfigData("upgrade_gift_bag");
        foreach (KeyValuePair<string, JToken> pair in jsonObj)
        {
            int giftLevel = Convert.ToInt32(pair.Key);
            if ((GameData.PlayerLevel >= giftLevel) && !GameData.GiftData.ContainsKey(giftLevel))
            {
                hasClaimableGift = true;
                break;
            }
        }
        return hasClaimableGift;
    }

    /// <summary>
    /// From level 6 this shows the level-gift entry and picks effect or sprite from
    /// GetDengJiLiBaoState; below level 6 the entry is hidden; it reads the "dengjilibao" key of
    /// _fuli_dic.
    /// </summary>
    public void RefreshDengJiLibao()
    {
        int playerLevel = GameData.PlayerLevel;
        if (playerLevel >= 6)
        {
            this._fuli_dic["dengjilibao"].is_visible = true;
            if (GetDengJiLiBaoState())
            {
                this._fuli_dic["dengjilibao"].effect.SetActive(true);
                this._fuli_dic["dengjilibao"].button.BackgroundSprite = string.Empty;
            }
            else
            {
                this._fuli_dic["dengjilibao"].effect.SetActive(false);
                this._fuli_dic["dengjilibao"].button.BackgroundSprite = "dengjilibao1";
            }
        }
        else
        {
            this._fuli_dic["dengjilibao"].is_visible = false;
        }
    }

    /// <summary>
    /// Same pattern for check-in from level 7, reading the "qiandao" key of _fuli_dic.
    /// </summary>
    public void RefreshQianDao()
    {
        int playerLevel = GameData.PlayerLevel;
        if (playerLevel >= 7)
        {
            this._fuli_dic["qiandao"].is_visible = true;
            if (GetQianDaoState())
            {
                this._fuli_dic["qiandao"].effect.SetActive(true);
                this._fuli_dic["qiandao"].button.BackgroundSprite = string.Empty;
            }
            else
            {
                this._fuli_dic["qiandao"].effect.SetActive(false);
                this._fuli_dic["qiandao"].button.BackgroundSprite = "qiandao1";
            }
        }
        else
        {
            this._fuli_dic["qiandao"].is_visible = false;
        }
    }

    /// <summary>
    /// A blank background lets the active effect take the button's place; when there is nothing to
    /// claim the normal VIP sprite returns.
    /// </summary>
    public void RefreshVIP()
    {
        if (this.hasUnboughtVIPBag())
        {
            this._fuli_dic["vip"].effect.SetActive(true);
            this._fuli_dic["vip"].button.BackgroundSprite = string.Empty;
        }
        else
        {
            this._fuli_dic["vip"].effect.SetActive(false);
            this._fuli_dic["vip"].button.BackgroundSprite = "VIP1";
        }
    }

    /// <summary>
    /// Hides the activity button when no activity is open at all; otherwise it stays visible and
    /// shows the effect only when GetHuoDongSttae finds something to act on.
    /// </summary>
    public void RefreshHuoDong()
    {
        if (!HuoDongListUI.HasHuoDongOpen())
        {
            this._fuli_dic["huodong"].is_visible = false;
            this._fuli_dic["huodong"].effect.SetActive(false);
        }
        else if (this.GetHuoDongSttae())
        {
            this._fuli_dic["huodong"].is_visible = true;
            this._fuli_dic["huodong"].effect.SetActive(true);
            this._fuli_dic["huodong"].button.BackgroundSprite = string.Empty;
        }
        else
        {
            this._fuli_dic["huodong"].is_visible = true;
            this._fuli_dic["huodong"].effect.SetActive(false);
            this._fuli_dic["huodong"].button.BackgroundSprite = "jingcaihuodong1";
        }
    }

    public void RefreshYueKa()
    {
        if (MonthCardHandle.MonthCardRewardAvailable())
        {
            this._fuli_dic["yueka"].effect.SetActive(true);
            this._fuli_dic["yueka"].button.BackgroundSprite = string.Empty;
        }
        else
        {
            this._fuli_dic["yueka"].effect.SetActive(false);
            this._fuli_dic["yueka"].button.BackgroundSprite = "yueka1";
        }
    }

    /// <summary>
    /// Visibility is reset to hidden first, and the button is shown again only when the event is
    /// open by either check and the free cortege has not been claimed, in which case the countdown
    /// starts.
    /// </summary>
    public void RefreshCiDeng()
    {
        if (this._fuli_dic.ContainsKey("cidengsongjia"))
        {
            Fuli fuli = this._fuli_dic["cidengsongjia"];
            // While the tutorial blocks the bulletin the entry stays hidden regardless of the
            // event.
            if (Tutorial.GetInstance().GetBlockBullitin())
            {
                fuli.is_visible = false;
                fuli.effect.SetActive(false);
            }
            else
            {
                fuli.is_visible = false;
                fuli.effect.SetActive(false);
                if (!HuoDongListUI.IsHuoDongOpen(HuoDongType.CiDengSongJia, -1L) && !HuoDongListUI.IsHuoDongOpen(HuoDongType.CiDengSongJia, GameData.roleProperty.CreateTime))
                {
                    fuli.is_visible = false;
                    fuli.effect.SetActive(false);
                }
                else
                {
                    dfButton button = fuli.button;
                    this._cidengCountDownLabel = button.Find("countdown") as dfLabel;
                    // A record of 0 means the free reward is unclaimed; any other value hides the
                    // button and its countdown.
                    if (GameData.roleProperty.GetFreeCortegeRecord == 0)
                    {
                        fuli.is_visible = true;
                        fuli.effect.SetActive(true);
                        this.CiDengSongJia(button);
                    }
                    else
                    {
                        this._cidengCountDownLabel.IsVisible = false;
                        fuli.is_visible = false;
                        fuli.effect.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flag 1 shows the first-charge effect with a blank background; flag 2 switches the button to
    /// the normal charge sprites; the flag also decides which screen button_handle opens.
    /// </summary>
    public void RefreshFirstCharge()
    {
        if (this._fuli_dic.ContainsKey("firstcharge"))
        {
            Fuli fuli = this._fuli_dic["firstcharge"];
            dfButton button = fuli.button;
            if (GameData.roleProperty.FirstChargeGiftFlag == 1)
            {
                fuli.effect.SetActive(true);
                button.BackgroundSprite = string.Empty;
            }
            else
            {
                fuli.effect.SetActive(false);
                if (GameData.roleProperty.FirstChargeGiftFlag == 2)
                {
                    button.BackgroundSprite = "charge1";
                    button.PressedSprite = "charge2";
                }
                else if (GameData.roleProperty.FirstChargeGiftFlag == 1)
                {
                    button.BackgroundSprite = "shouchong1";
                    button.PressedSprite = "shouchong_2";
                }
            }
        }
    }

    /// <summary>
    /// Marks the effects as on, refreshes each welfare entry, then lays out the visible buttons in
    /// one row and moves each effect onto its button.
    /// </summary>
    public void RefreshFuli()
    {
        this.IsEffect = true;
        this.RefreshCiDeng();
        this.RefreshFirstCharge();
        this.RefreshVIP();
        this.RefreshHuoDong();
        this.RefreshYueKa();
        // The vip button's current position is the anchor: the n-th visible entry in enumeration
        // order is placed n button widths to its left. Example: anchor x 300 and width 60 put the
        // entries at 300, 240, 180.
        Vector2 relativePosition = this._fuli_dic["vip"].button.RelativePosition;
        Vector2 size = this._fuli_dic["vip"].button.Size;
        int visibleCount = 0;
        using (Dictionary<string, Fuli>.Enumerator enumerator = this._fuli_dic.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                KeyValuePair<string, Fuli> entry = enumerator.Current;
                if (entry.Value.is_visible)
                {
                    entry.Value.button.IsVisible = true;
                    // Y is set to 0 for every visible button, so the row sits at the top of the
                    // welfare root.
                    entry.Value.button.RelativePosition = new Vector2(relativePosition.x - (size.x * visibleCount), 0f);
                    visibleCount++;
                    // Effects are positioned in world space on the button's transform after it
                    // moves; entries with no effect, such as TuiJian, match no case.
                    switch (entry.Key)
                    {
                        case "cidengsongjia":
                            this._fuli_dic["cidengsongjia"].effect.transform.position = entry.Value.button.gameObject.transform.position;
                            break;

                        case "firstcharge":
                            this._fuli_dic["firstcharge"].effect.transform.position = entry.Value.button.gameObject.transform.position;
                            break;

                        case "vip":
                            this._fuli_dic["vip"].effect.transform.position = entry.Value.button.gameObject.transform.position;
                            break;

                        case "huodong":
                            this._fuli_dic["huodong"].effect.transform.position = entry.Value.button.gameObject.transform.position;
                            break;

                        case "yueka":
                            this._fuli_dic["yueka"].effect.transform.position = entry.Value.button.gameObject.transform.position;
                            break;
                    }
                }
                else
                {
                    entry.Value.button.IsVisible = false;
                }
            }
        }
        // Turns the event informer's bounce on and redraws it, the counterpart of CloseFuliEffect
        // turning the bounce off.
        if (this.ei != null)
        {
            this.ei.SetButtonBounce(true);
            this.ei.DisplayEventInformUI();
        }
    }

    /// <summary>
    /// Routes every main-screen click by the LuaTag Start stored on the control, cast to
    /// eButtonType; tags with no case only log the control name.
    /// </summary>
    public void button_handle(dfControl control, dfMouseEventArgs mouseEvent)
    {
        switch (((eButtonType) control.LuaTag))
        {
            case eButtonType.Checkin:
                CheckUIHandle.Create(this.rootPanel, 1);
                break;

            case eButtonType.UpgradeGift:
                UpLevelGiftUIHandle.Create(MainRoot);
                break;

            case eButtonType.Mail:
                YouJianUIHandle.Create(this.rootPanel);
                break;

            case eButtonType.Chat:
                ChatUI.Create(base.gameObject.GetComponent<dfControl>(), 0);
                break;

            case eButtonType.Equip:
                EquipListUIHandle.Create(null);
                break;

            case eButtonType.Item:
                PropListUIHandle.Create();
                break;

            case eButtonType.Lineup:
                LineupUIHandle.Create(GameData.roleProperty, GameData.EquipCortegeList, GameData.CheerCortegeList, GameData.EquipItemList, true, null);
                break;

            case eButtonType.DailyTask:
                MeiriUIHandle.CreateMeiri(this.rootPanel.GetComponent<dfControl>());
                break;

            case eButtonType.Cortege:
                HeroListUIHandle.Create(null);
                break;

            case eButtonType.Skill:
                SkillConfigUI.Create(this.rootPanel, null);
                break;

            case eButtonType.CiDengSongJia:
                CiDengSongJiaUI.Create(this._cidengCountDown, new FuliHandler(this.RefreshFuli));
                break;

            case eButtonType.VIP:
                VIPUI.Create(this.rootPanel.GetComponent<dfControl>());
                break;

            case eButtonType.MonthCard:
                MonthCardHandle.CreateSmall(this.rootPanel.GetComponent<dfControl>(), null);
                break;

            case eButtonType.huodong:
                HuoDongListUI.Create(MainRoot, HuoDongType.None);
                break;

            // Until the first-charge gift is finished (flag 2) the first-charge screen opens;
            // afterwards the same button opens the regular charge screen.
            case eButtonType.firstcharge:
                if (GameData.roleProperty.FirstChargeGiftFlag != 2)
                {
                    FirstChargeUI.Create(MainRoot);
                }
                else
                {
                    ChargeUIHandle.Create(MainRoot, 0f);
                }
                break;

            case eButtonType.SheJiao:
                ShejiaoUIHandle.CreateShejiao(this.rootPanel.GetComponent<dfControl>());
                break;

            case eButtonType.TuiJian:
                PartyTuiJianUIHandle.Create(MainRoot);
                break;

            case eButtonType.ZhuXian:
                QuestUIHandle.Create(this.rootPanel.GetComponent<dfControl>());
                break;

            default:
                Debug.Log(control.name);
                break;
        }
        // Runs after every click, whichever case ran.
        Tutorial.GetInstance().RemoveHint();
    }

    /// <summary>
    /// Handles a server kick: disconnects at once, then shows a tip looked up by the kick reason;
    /// pressing OK returns to login.
    /// </summary>
    public static void RecvKickPlayerMsg(Dictionary<string, object> msg)
    {
        Print.Pf("\x6536\x5230\x88ab\x8e22\x4e0b\x7ebf\x6d88\x606f:[reason={0}]", new object[] { Convert.ToInt32(msg["reason"]) });
        Network.Disconnect();
        eMsgRequestType unknownRequestType = eMsgRequestType.UnknownRequestType;
        eMsgResponseType kickReason = (eMsgResponseType) msg["reason"].ToInt();
        string tipString = CommonUtil.GetTipString((int) unknownRequestType, (int) kickReason);
        // An empty tip string shows no message box, so the player is left disconnected without the
        // login redirect that OK would trigger.
        if (tipString.Length > 0)
        {
            MessageBoxUIHandle.ShowMessageBox(tipString, "tip_title", string.Empty, string.Empty, 1, 1, 0, string.Empty, 0);
            MessageBoxUIHandle.ClickOK = new MessageClickHandler(MainUIHandle.ReturnToLoginUI);
        }
    }

    /// <summary>
    /// Handles a forced quit: stops the wait UI, disconnects and shows text keyed by "force_quit_"
    /// plus the reason number, such as "force_quit_2".
    /// </summary>
    public static void RecvForceQuitMsg(Dictionary<string, object> msg)
    {
        WaitUIHandle.Stop(false);
        Network.Disconnect();
        int quitReason = Convert.ToInt32(msg["quit_reason"]);
        string clientIp = Convert.ToString(msg["client_ip"]);
        string quitText = StrDict.GetStr("force_quit_" + quitReason);
        // Only texts with a {0} placeholder receive the client IP.
        if (quitText.IndexOf("{0}") >= 0)
        {
            quitText = CommonUtil.Strcat(quitText, clientIp);
        }
        string content = quitText;
        MessageBoxUIHandle.ShowMessageBox(content, "tip_title", string.Empty, string.Empty, 1, 1, 0, string.Empty, 0);
        MessageBoxUIHandle.ClickOK = new MessageClickHandler(MainUIHandle.ReturnToLoginUI);
    }

    /// <summary>
    /// Tears down session state and loads the Login scene; ClickOK is cleared so a later message
    /// box does not route back here.
    /// </summary>
    public static void ReturnToLoginUI()
    {
        Network.ResetLoginStatus();
        Network.Disconnect();
        GameObject gameSetting = GameObject.Find("GameSetting");
        // These objects are looked up by name and destroyed so the login scene starts without the
        // previous session's controllers.
        UnityEngine.Object.Destroy(gameSetting);
        GameObject gameController = GameObject.Find("GameController");
        UnityEngine.Object.Destroy(gameController);
        MessageBoxUIHandle.ClickOK = null;
        GameData.ClearData();
        UnityEngine.Object.Destroy(GameObject.Find("ThirdParty"));
        SceneManager.Instance.LoadScene("Login");
        // The third-party logout runs only when its user is marked online.
        if (ThirdPartyAPI.userInfo.online)
        {
            ThirdPartyAPI.Logout();
        }
    }

    /// <summary>
    /// Builds the main screen; the order matters because button paths, the control dictionary and
    /// the welfare entries each depend on the step before.
    /// </summary>
    private void Start()
    {
        this.rootPanel = base.gameObject;
        if (this.rootPanel.transform.parent != null)
        {
            // The story panel is a sibling of this panel; if it is missing, storyPanel keeps
            // whatever value it already had.
            Transform storyTransform = this.rootPanel.transform.parent.Find("StoryPanel");
            if (storyTransform != null)
            {
                this.storyPanel = storyTransform.gameObject;
            }
        }
        this.root_control = this.rootPanel.GetComponent<dfControl>();
        // Published statically so other screens, and button_handle, can parent new windows to the
        // main root.
        MainRoot = this.root_control;
        this.accout_fuli_control = this.root_control.AddPrefab(ResourceManager.Instance.LoadResource("UIPanel/MainUI/accout_fuli") as GameObject);
        this.main_interface_control = this.root_control.AddPrefab(ResourceManager.Instance.LoadResource("UIPanel/MainUI/main_interface") as GameObject);
        this.message_control = this.root_control.AddPrefab(ResourceManager.Instance.LoadResource("UIPanel/MainUI/Message") as GameObject);
        this.eventPanel = this.root_control.AddPrefab(ResourceManager.Instance.LoadResource("UIPanel/MainUI/EventPanel") as GameObject);
        // Fixed positions in the root's pixel space for each prefab block.
        this.accout_fuli_control.RelativePosition = new Vector2(610f, 70f);
        this.main_interface_control.RelativePosition = new Vector2(605f, 610f);
        this.message_control.RelativePosition = new Vector2(0f, 505f);
        this.eventPanel.RelativePosition = new Vector2(0f, 132f);
        this.eventInformer = this.eventPanel.Find("EventInformer");
        this._eventDic = new Dictionary<dfControl, MouseEventHandler>();
        for (int i = 0; i < this._buttonlist.Count; i++)
        {
            // Paths come from Awake's table and resolve under this panel; a missing path throws
            // here because gameObject is read from the Find result.
            dfControl buttonControl = this.rootPanel.transform.Find(this._buttonlist[i].name).gameObject.GetComponent<dfControl>();
            buttonControl.Click += this._buttonlist[i].handleProcess;
            buttonControl.LuaTag = this._buttonlist[i].tag;
            // A fresh delegate to the same method and target compares equal in .NET, so OnDestroy
            // can remove the subscription with this stored copy.
            this._eventDic.Add(buttonControl, new MouseEventHandler(this.button_handle));
        }
        this._control_dic = new Dictionary<string, dfControl>();
        for (int j = 0; j < this._control_name.Length; j++)
        {
            dfControl namedControl = this.root_control.Find(this._control_name[j]);
            this._control_dic.Add(this._control_name[j], namedControl);
        }
        // Shares the same dictionary object, so outside code sees the controls this instance
        // found.
        _MainButtonDic = this._control_dic;
        this.HotDotRefresh();
        _MainHotDot = new FuliEffect(this.HotDotRefresh);
        // The task-dot request and its delegate exist only from player level 5; below that the
        // delegate is null and MeriHotDot does nothing.
        if (GameData.PlayerLevel >= 5)
        {
            this.MeriHotDotRequest();
            _MeriHotDot = new FuliEffect(this.MeriHotDotRequest);
        }
        else
        {
            _MeriHotDot = null;
        }
        _DengJiLiBaoRefresh = new FuliEffect(this.RefreshDengJiLibao);
        _QiDaoRefresh = new FuliEffect(this.RefreshQianDao);
        _ChatRefresh = new CallBackVoid(this.DisplayRecentMsg);
        // Fills the recent-message line once now; later refreshes come through ChatRefresh.
        this.DisplayRecentMsg();
        this.InitFuli();
        // Effects start off and come back through RefreshFuli, either from the bulletin or from
        // Update when nothing covers the screen.
        this.CloseFuliEffect();
        this.DelayBulletin(0.5f);
        MainFrameUIHandle.Create(this.root_control.gameObject, 1);
        // The event informer is added as a component on the EventInformer child and is what
        // CloseFuliEffect and RefreshFuli bounce.
        this.ei = this.eventInformer.AddComponent<EventInformer>();
        this.ei.Init(this.rootPanel.GetComponent<dfControl>());
        EventInformer.ForceRefresh();
        this.ei.DisplayEventInformUI();
    }

    /// <summary>
    /// Toggles the welfare effects each frame: they close when anything covers the main screen and
    /// reopen when all of it clears.
    /// </summary>
    private void Update()
    {
        // More than 6 children under the root panel is taken as another window being open; a
        // non-empty story panel, the buy-silver or wait window, or the tutorial blocking while
        // effects are on also close them.
        if (((((this.storyPanel != null) && (this.storyPanel.transform.childCount >= 1)) || (this.rootPanel.transform.childCount > 6)) || ((BuySilverUIHandle.instance != null) || (WaitUIHandle.instance != null))) || (Tutorial.GetInstance().GetBlockBullitin() && this.IsEffect))
        {
            this.CloseFuliEffect();
        }
        // Reopening needs every condition clear and a story panel present; IsEffect makes
        // RefreshFuli run once per transition rather than every frame.
        if ((((this.storyPanel != null) && (this.storyPanel.transform.childCount < 1)) && ((this.rootPanel.transform.childCount <= 6) && (BuySilverUIHandle.instance == null))) && ((WaitUIHandle.instance == null) && !Tutorial.GetInstance().GetBlockBullitin()))
        {
            if (!this.IsEffect)
            {
                this.RefreshFuli();
            }
        }
    }

    /// <summary>
    /// Unsubscribes every click handler Start added and resets all static hooks, so later calls
    /// through the static wrappers do nothing.
    /// </summary>
    private void OnDestroy()
    {
        using (Dictionary<dfControl, MouseEventHandler>.Enumerator enumerator = this._eventDic.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                KeyValuePair<dfControl, MouseEventHandler> entry = enumerator.Current;
                entry.Key.Click -= entry.Value;
            }
        }
        this._eventDic.Clear();
        _MainRefresh = null;
        _FuliEffectClose = null;
        _FuliEffectOpen = null;
        _MainHotDot = null;
        _MeriHotDot = null;
        MainRoot = null;
        _ChatRefresh = null;
        _DengJiLiBaoRefresh = null;
        _QiDaoRefresh = null;
        // Replaced with an empty dictionary rather than null, so readers of _MainButtonDic find no
        // entries.
        _MainButtonDic = new Dictionary<string, dfControl>();
        Instance = null;
    }

    /// <summary>
    /// Checks VIP levels 1 through the current VIP level and returns true at the first whose bag is
    /// not bought; VIP level 0 checks nothing and returns false.
    /// </summary>
    private bool hasUnboughtVIPBag()
    {
        int vipLevel = GameData.roleProperty.VipLevel;
        bool flag = false;
        for (int i = 1; i <= vipLevel; i++)
        {
            if (!GameData.VipBagIsBought(i))
            {
                flag = true;
                break;
            }
        }
        return flag;
    }

    // Nested Types
    public delegate void FuliEffect();

    /// <summary>
    /// Values follow declaration order from 0, and they are the integers used as button tags in
    /// Awake, so inserting or reordering members changes which screen each button opens.
    /// </summary>
    private enum eButtonType
    {
        MonthCard,
        Checkin,
        VIP,
        ChouJiang,
        UpgradeGift,
        Equip,
        DailyTask,
        Lineup,
        Item,
        Cortege,
        PlayerCenter,
        BuyGold,
        BuyStrength,
        BuySilver,
        BuyEnergy,
        Mail,
        Chat,
        Skill,
        CiDengSongJia,
        huodong,
        firstcharge,
        SheJiao,
        TuiJian,
        ZhuXian
    }
}
