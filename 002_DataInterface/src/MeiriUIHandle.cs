/*
 * Runs the daily and weekly task panel and the red dots on its two tabs. CreateMeiri checks the
 * player level, stores the shared root, sends a refresh request and registers ReceiveStartMessage.
 * That handler builds the panel, attaches this component and calls Init. Init reads task and tier
 * states from the reply and prize data from config, builds one row per eligible task, then calls
 * Rearrange and Refresh. Clicking a claim stores its index in requestDaily or requestWeekly, so
 * ReceiveResult can apply the reply to that entry. HotDot works apart from the panel, patching the
 * MeriMsg cache from pushed messages and recomputing both tab dots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class MeiriUIHandle : MonoBehaviour
{
	/// <summary>
	/// Cached server data keyed by request type. HotDot replaces or patches the inner dictionaries
	/// and then scans them to decide the tab1 and tab2 red dots.
	/// </summary>
	public Dictionary<eMsgRequestType, Dictionary<string, object>> MeriMsg;

	/// <summary>
	/// Indexed by the 0-based daily task index, the same index used for dailyTaskPrize and
	/// dailyList. Its 22 entries match MAXDAILYCOUNT.
	/// </summary>
	private readonly string[] taskIconMap = new string[]
	{
		"manhanquanxi",
		"yingxiongbang",
		"tiaozhanfuben",
		"duobaoqibing",
		"zhuluzhongyuan",
		"mingjiangbaifang",
		"shachangdianbing",
		"manyizhiluan",
		"jinglianzhuangbei",
		"caishuhengtong",
		"guoguanzhanjiang",
		"lingdizhengtao",
		"recruit",
		"goldshop",
		"baozi",
		"monthcard",
		"mingjiangfive",
		"jitui",
		"zhululianbing",
		"shoprefresh",
		"familyboss",
		"equipment_grow"
	};

    private readonly Vector2[] taskIconSize = new Vector2[]
        {
            new Vector2(113,114),
            new Vector2(134,133),
            new Vector2(100,92),
            new Vector2(112,95),
            new Vector2(114,100),
            new Vector2(110,114),
            new Vector2(106,99),
            new Vector2(118,114),
            new Vector2(106,120),
            new Vector2(111,126),
            new Vector2(111,126),
            new Vector2(111,126),
        };

	/// <summary>
	/// One sprite per weekly tier 0..3. Refresh and ReceiveResult swap it in once a tier becomes
	/// claimable or claimed.
	/// </summary>
	private readonly string[] indexToSprite = new string[]
	{
		"meiri_normal_received",
		"meiri_blue_received",
		"meiri_yellow_received",
		"meiri_purple_received"
	};

	/// <summary>
	/// Sizes dailyList and bounds the row loop in Init. That loop reads dailyTaskPrize[i] and
	/// dailyList[i] for every i below 22, so both the config and the reply need that many entries.
	/// </summary>
	private static readonly int MAXDAILYCOUNT =22;

	/// <summary>
	/// Static and shared by all instances. CreateMeiri sets it before sending its request,
	/// ReceiveStartMessage hangs the panel prefab on it, and QianwangEntrance passes it to several
	/// target panels.
	/// </summary>
	private static dfControl root;

    private dfControl meiriUI;

	private dfControl dailyPanel;

	private dfControl rewardPanel;

	private dfSprite totalActive;

	private dfControl closeButton;

    private dfButton tab1;

    private dfButton tab2;

    /// <summary>
    /// rewardLabel, rewardImage and rewardReceived each hold one slot per weekly tier. Init fills
    /// them from controls whose names end in 1 to 4.
    /// </summary>
    private dfLabel[] rewardLabel = new dfLabel[4];

    private dfSprite[] rewardImage = new dfSprite[4];

    private dfControl[] rewardReceived = new dfControl[4];

	private dfLabel totalActiveness;

	/// <summary>
	/// Total activeness points. Refresh draws them as a fraction of 1000 and compares them against
	/// each tier's threshold, and a successful daily claim adds that task's activeness.
	/// </summary>
	private int activeness;

    /// <summary>
    /// One slot per task index. Init stores the reply key "i" in slot i-1.
    /// </summary>
    private dailyStatus[] dailyList = new dailyStatus[MAXDAILYCOUNT];

	/// <summary>
	/// Per-tier state used by Refresh, RewardButton and ReceiveResult: 1 shows the threshold, 2 can
	/// be claimed, 3 is already claimed.
	/// </summary>
	private int[] weeklyStatus = new int[4];

	/// <summary>
	/// The row controls currently shown. Each row's Tag holds its task index.
	/// </summary>
	private ArrayList dailyArray = new ArrayList();

	/// <summary>
	/// Prize lists built once per tier in Init. RewardButton shows them as a preview, and
	/// ReceiveResult shows them after a claim succeeds.
	/// </summary>
	private List<PrizeTable>[] weeklyPrizeList = new List<PrizeTable>[4];

	/// <summary>
	/// Index of the last daily claim sent. Each Lingqu click overwrites it, and ReceiveResult reads
	/// it when the reply comes back.
	/// </summary>
	private int requestDaily;

	/// <summary>
	/// Index of the last weekly tier claim sent, written by RewardButton and read by ReceiveResult.
	/// </summary>
	private int requestWeekly;

    private int tabSelected = 1;

    private bool isInit = true;

	private JArray dailyTaskPrize;

    private JArray weeklyPrize;

    private Dictionary<string, object> mainCourseStatus;

	/// <summary>
	/// Status and current step of one daily task, copied from the reply in Init.
	/// </summary>
	private class dailyStatus
	{
		public int status;

		public int curStep;
	}

    /// <summary>
    /// Seeds MeriMsg with empty dictionaries for four request types, so HotDot can index each key
    /// before any data has arrived.
    /// </summary>
    public MeiriUIHandle()
    {
        this.MeriMsg = new Dictionary<eMsgRequestType, Dictionary<string, object>>
        {
			{
				eMsgRequestType.enMsgType_MeiriRQ_Frash,
				new Dictionary<string, object>()
			},
			{
				eMsgRequestType.enMsgType_MeiriRQ_Weekiy,
				new Dictionary<string, object>()
			},
			{
				eMsgRequestType.enMsgType_MeiriRQ,
				new Dictionary<string, object>()
			},
			{
				eMsgRequestType.enMsgType_TaskSystemRQ_FetchLine,
				new Dictionary<string, object>()
			}
		}; 
    }

    /// <summary>
    /// Fills one reward slot of a row from prize number `prize` of task `index`. The label shows
    /// "x" and the formatted count; the icon is chosen by object_type, and any other type leaves
    /// the icon as it was.
    /// </summary>
    private void GetPrizeContent(dfLabel reward, dfSprite icon, int index, int prize)
    {
        reward.Text = "x" + CommonUtil.TrasformSliverCount(dailyTaskPrize[index]["prize_list"][prize]["attach_count"].ToString());
        switch (Convert.ToInt32(dailyTaskPrize[index]["prize_list"][prize]["object_type"]))
        {
        case (int)eRewardType.HeroSilver:
            icon.SpriteName = "silver";
            break;
        case (int)eRewardType.HeroGold:
            icon.SpriteName = "gold";
            break;
        case (int)eRewardType.Equip:
            CommonUtil.SetIcon(icon, (int)eRewardType.Equip, Convert.ToInt32(dailyTaskPrize[index]["prize_list"][prize]["attach_type"]));
            break;
        }
    }

	private void Refresh()
	{
		// Example: activeness 350 gives a fill of 0.35.
		this.totalActive.FillAmount = (float)this.activeness / 1000f;
		this.totalActiveness.Text = this.activeness.ToString();
		for (int i = 0; i < 4; i++)
		{
			// A tier moves from 1 to 2 once activeness reaches its threshold; tiers already at 3
			// stay. For example, threshold 300 with activeness 350 and status 1 becomes 2 and
			// shows gift_available.
			if (this.activeness >= Convert.ToInt32(this.weeklyPrize[i]["activeness"]) && this.weeklyStatus[i] == 1)
			{
				this.weeklyStatus[i] = 2;
			}
			// Any status other than 1, 2 or 3 leaves the tier's controls untouched.
			switch (this.weeklyStatus[i])
			{
			case 1:
				this.rewardLabel[i].Text = this.weeklyPrize[i]["activeness"].ToString();
				break;
			case 2:
				this.rewardLabel[i].Text = "gift_available";
				this.rewardImage[i].SpriteName = this.indexToSprite[i];
				this.rewardLabel[i].SetColorGreen();
				break;
			case 3:
				this.rewardLabel[i].Text = string.Empty;
				this.rewardImage[i].SpriteName = this.indexToSprite[i];
                this.rewardLabel[i].SetColorGray();
				this.rewardReceived[i].IsVisible = true;
				break;
			}
		}
	}

	/// <summary>
	/// Sets ZOrder so claimable rows (status 2) come first, then status 1 rows, each group keeping
	/// its order in dailyArray. Example: statuses [1,2,1,2] get orders 3,1,4,2. Rows with any other
	/// status keep their ZOrder.
	/// </summary>
	private void Rearrange()
	{
		int order = 1;
		for (int i = 0; i < this.dailyArray.Count; i++)
		{
			dfControl row = this.dailyArray[i] as dfControl;
			if (this.dailyList[(int)row.Tag].status == 2)
			{
				row.ZOrder = order;
				order++;
			}
		}
		for (int i = 0; i < this.dailyArray.Count; i++)
		{
			dfControl row = this.dailyArray[i] as dfControl;
			if (this.dailyList[(int)row.Tag].status == 1)
			{
				row.ZOrder = order;
				order++;
			}
		}
    }

    public void ReceiveResult(Dictionary<string, object> msg)
    {
		// The 57 branch applies a daily claim and the 58 branch a weekly one; each acts only when
		// response_type is 0.
		int type = msg["request_type"].ToInt();
		int responseType = msg["response_type"].ToInt();
		if (type == 57 && responseType == 0)
        {
            // Marks the claimed task and adds its activeness before Refresh runs, so a tier whose
            // threshold is crossed by this claim turns claimable at once.
            this.dailyList[this.requestDaily].status = 3;
            this.activeness += Convert.ToInt32(this.dailyTaskPrize[this.requestDaily]["activeness"]);

            // Removes the one row whose Tag matches. The break is needed because RemoveAt shifts
            // the later indices.
            for (int i = 0; i < dailyArray.Count; i++)
            {
                dfControl g = dailyArray[i] as dfControl;
                if ((int)g.Tag != this.requestDaily)
                    continue;
                
                dailyPanel.RemoveControl(g);
                dailyArray.RemoveAt(i);
                UnityEngine.Object.Destroy(g.gameObject);
                break;
            }

            // Rearrange closes the gap left by the removed row, and then Refresh redraws the bar
            // and tiers from the new total.
            Rearrange();
            Refresh();
            // Builds the popup prize list from this task's config entries, in the same way Init
            // builds the weekly lists.
            var prizeList = new List<PrizeTable>();
            for (int i = 0; i < this.dailyTaskPrize[this.requestDaily]["prize_list"].Count(); i++)
            {
                var p = new PrizeTable();
                p.attachCount = Convert.ToInt32(this.dailyTaskPrize[this.requestDaily]["prize_list"][i]["attach_count"]);
                p.objectType = Convert.ToInt32(this.dailyTaskPrize[this.requestDaily]["prize_list"][i]["object_type"]);
                p.attachType = Convert.ToInt32(this.dailyTaskPrize[this.requestDaily]["prize_list"][i]["attach_type"]);
                prizeList.Add(p);
            }
            CommonUtil.DisplayPrize(this.meiriUI.gameObject, prizeList, "getprice");
        }
		// Shows the tier's prizes and sets its controls to the claimed state. It also stores
		// status 3 so a later Refresh keeps the tier claimed.
		if (type == 58 && responseType == 0)
		{
            CommonUtil.DisplayPrize(this.meiriUI.gameObject, this.weeklyPrizeList[this.requestWeekly], "getprice");
			this.rewardLabel[this.requestWeekly].Text = string.Empty;
            this.rewardLabel[this.requestWeekly].SetColorGray();
			this.rewardImage[this.requestWeekly].SpriteName = this.indexToSprite[this.requestWeekly];
			this.rewardReceived[this.requestWeekly].IsVisible = true;
			this.weeklyStatus[this.requestWeekly] = 3;
		}
		// Runs for every reply, failed ones included, closing the wait indicator started by Lingqu
		// or RewardButton.
		WaitUIHandle.Stop(false);
	}

    /// <summary>
    /// Updates the cache according to the message type, then recomputes both red dots from the
    /// whole cache, not just the changed entry.
    /// </summary>
    public void HotDot(Dictionary<string, object> msg)
    {
        bool hasHotDot = false;
        int type = msg["request_type"].ToInt();
        int responseType = msg["response_type"].ToInt();
        switch (type)
        {
        // A full refresh replaces three cached dictionaries. Any value that is not a dictionary
        // becomes null through the `as` cast.
        case 56:
            this.MeriMsg[eMsgRequestType.enMsgType_MeiriRQ] = msg["daily"] as Dictionary<string, object>;
            this.MeriMsg[eMsgRequestType.enMsgType_MeiriRQ_Weekiy] = msg["weekly"] as Dictionary<string, object>;
            this.MeriMsg[eMsgRequestType.enMsgType_TaskSystemRQ_FetchLine] = msg["task_system_data"] as Dictionary<string, object>;
			break;
        // A claimed daily task: its entry is copied, its status set to 3, and the copy stored back
        // under the same key.
        case 57:
        {
            string taskKey = msg["t_type"].ToString();
            Dictionary<string, object> dailyEntry = this.MeriMsg[eMsgRequestType.enMsgType_MeiriRQ][taskKey].ToMsg();
            dailyEntry["status"] = 3;
            this.MeriMsg[eMsgRequestType.enMsgType_MeiriRQ][taskKey] = dailyEntry;
			break;
        }
        case 58:
        {
            string tierKey = msg["t_type"].ToString();
            // Weekly values are plain numbers, so the tier's value is set to 3 directly.
            this.MeriMsg[eMsgRequestType.enMsgType_MeiriRQ_Weekiy][tierKey] = 3;
			break;
        }
        case 140:
        {
            // Replaces the data of one task line, keyed by line_type.
            string line_type = msg["line_type"].ToString();
            this.MeriMsg[eMsgRequestType.enMsgType_TaskSystemRQ_FetchLine][line_type] = msg["line_data"];
			break;
        }
        default:
			break;
        }

        JArray cfgArr = JSONConfigManager.GetArrayConfigData("task_system_config_data");
        // Lines are keyed "1" to Count; a value that prints as "0" is skipped. Config row i-1 at
        // step cur_step-1 gives the level needed. For example, line "2" at cur_step 3 reads
        // cfgArr[1][2]. The first done line whose level the player meets lights the tab1 dot.
        for (int i = 1; i <= MeriMsg[eMsgRequestType.enMsgType_TaskSystemRQ_FetchLine].Count; i++)
        {
            if (MeriMsg[eMsgRequestType.enMsgType_TaskSystemRQ_FetchLine][i.ToString()].ToString().Equals("0"))
                continue;
            Dictionary<string, object> MeriMsg0 = MeriMsg[eMsgRequestType.enMsgType_TaskSystemRQ_FetchLine][i.ToString()].ToMsg();
            bool isDone = MeriMsg0["is_done"].ToBool();
            int curStep = MeriMsg0["cur_step"].ToInt();

            // 该项任务需要的等级
            int needLevel =Convert.ToInt32(cfgArr[i-1][curStep-1]["min_level"]);
            // 玩家当前等级小于任务要求的等级 continue
            if (needLevel> GameData.PlayerLevel)
                continue;
            
            if (isDone == true)
            {
                hasHotDot = true;
                break;
            }
        }
        if (hasHotDot == true)
        {
            (CommonUtil.HotDotTip(tab1, new Vector2(-9,-9), 1)).SetVisible(true);
        }
        else
        {
            (CommonUtil.HotDotTip(tab1, new Vector2(-9, -9), 1)).SetVisible(false);
        }

        // The tab2 dot is only recomputed at level 21 and above; below that it is left as it was.
        hasHotDot = false;
        // 玩家等级达到21级后，每日任务需要红点提示
        if (GameData.PlayerLevel >= 21)
        {
            // Any daily entry with status 2, or any weekly value of 2, lights the tab2 dot.
            foreach (var m in MeriMsg[eMsgRequestType.enMsgType_MeiriRQ])
            {
                Dictionary<string, object> dic = m.Value as Dictionary<string, object>;
                if (Convert.ToInt32(dic["status"])==2)
                {
                    hasHotDot = true;
                    break;
                }
            }

            foreach (var m in MeriMsg[eMsgRequestType.enMsgType_MeiriRQ_Weekiy])
            {
                if (Convert.ToInt32(m.Value) == 2)
                {
                    hasHotDot = true;
                    break;
                }
            }

            if (hasHotDot == true)
            {
                (CommonUtil.HotDotTip(tab2, new Vector2(-9, -9), 1)).SetVisible(true);
            }
            else
            {
                (CommonUtil.HotDotTip(tab2, new Vector2(-9, -9), 1)).SetVisible(false);
            }
        }


    }

    /// <summary>
    /// meiriUI must already be set, as ReceiveStartMessage does. msg needs activeness, daily
    /// entries keyed "1", "2" and so on, and weekly keys "1" to "4".
    /// </summary>
    public void Init(Dictionary<string, object> msg)
    {
        meiriUI.RelativePosition = new UnityEngine.Vector3(0, 0);
        this.activeness = msg["activeness"].ToInt();
        Dictionary<string, object> dailyMsg = msg["daily"].ToMsg();
        // Reads consecutive keys and stops at the first one that is missing.
        for (int i = 1; dailyMsg.ContainsKey(i.ToString()); i++)
        {
            Dictionary<string, object> dailyEntry = dailyMsg[i.ToString()].ToMsg();
            MeiriUIHandle.dailyStatus dailyStatus = new MeiriUIHandle.dailyStatus();
            dailyStatus.status = dailyEntry["status"].ToInt();
            dailyStatus.curStep = dailyEntry["cur_step"].ToInt();
            this.dailyList[i - 1] = dailyStatus;
        }
        Dictionary<string, object> weeklyMsg = msg["weekly"].ToMsg();
        for (int i = 0; i < 4; i++)
        {
            // Weekly keys "1" to "4" map to tiers 0 to 3.
            weeklyStatus[i] = weeklyMsg[(i + 1).ToString()].ToInt();
        }

        meiriUI.RelativePosition = new UnityEngine.Vector3(0, 0);
        meiriUI.BringToFront();

        // These lookups must run before the reward controls are wired up and before Refresh, since
        // both use the fields they fill.
        this.dailyPanel = this.meiriUI.Find("MEIRI_CoverflowPanel");
        this.rewardPanel = this.meiriUI.Find("MEIRI_rewardPanel");
        this.totalActive = this.rewardPanel.Find("MEIRI_progress") as dfSprite;
        this.totalActiveness = this.rewardPanel.Find("MEIRI_livenessLabel") as dfLabel;
        for (int i = 0; i < 4; i++)
        {
            this.rewardLabel[i] = (this.rewardPanel.Find("MEIRI_rewardLabel" + (i + 1).ToString())) as dfLabel;
            this.rewardImage[i] = (this.rewardPanel.Find("MEIRI_rewardImage" + (i + 1).ToString())) as dfSprite;
            this.rewardReceived[i] = this.rewardPanel.Find("MEIRI_rewardReceived" + (i + 1).ToString());
            this.rewardImage[i].Click += new MouseEventHandler(this.RewardButton);
            // The tier index in Tag is how RewardButton knows which tier was clicked.
            this.rewardImage[i].Tag = i;
        }
        this.closeButton = this.meiriUI.Find("MEIRI_closeButton");
        this.closeButton.Click += new MouseEventHandler(this.Close);
        this.dailyTaskPrize = JSONConfigManager.GetArrayConfigData("daily_task_prize");
        this.weeklyPrize = JSONConfigManager.GetArrayConfigData("weekly_prize");

        // Turns each tier's config prize_list into PrizeTable objects once, for later previews and
        // claim popups.
        for (int i = 0; i < 4; i++)
        {
            var prizeList = new List<PrizeTable>();
            for (int j = 0; j < this.weeklyPrize[i]["prize_list"].Count(); j++)
            {
                var p = new PrizeTable();
                p.attachCount = Convert.ToInt32(this.weeklyPrize[i]["prize_list"][j]["attach_count"]);
                p.objectType = Convert.ToInt32(this.weeklyPrize[i]["prize_list"][j]["object_type"]);
                p.attachType = Convert.ToInt32(this.weeklyPrize[i]["prize_list"][j]["attach_type"]);
                prizeList.Add(p);
            }
            this.weeklyPrizeList[i] = prizeList;
        }

        int level = GameData.PlayerLevel;
        for (int i = 0; i < MAXDAILYCOUNT; i++)
        {
            // 如果当前等级刚开始 小于每日任务列表中的题目开始等级 && 玩家没有完成该任务
            if (Convert.ToInt32(this.dailyTaskPrize[i]["min_level"]) <= level && this.dailyList[i].status != 3)
            {
                var row = this.dailyPanel.AddPrefab("UIPanel/MeiriUI/MEIRI_RowPanel");
                var rowImage = row.Find("MEIRI_RowImage") as dfSprite;
                rowImage.SpriteName = this.taskIconMap[i];
                rowImage.Size = new UnityEngine.Vector2(130, 120);

                var rowTitle = row.Find("MEIRI_RowTitle") as dfLabel;
                // Text keys use the 1-based task number, so index 0 reads DAILY_TASK_NAME_1.
                rowTitle.Text = StrDict.GetStr("DAILY_TASK_NAME_" + (i + 1));

                var rowDesc = row.Find("MEIRI_RowDesc") as dfLabel;
                rowDesc.Text = StrDict.GetStr("DAILY_TASK_DESC_" + (i + 1)).Replace("%d", this.dailyTaskPrize[i]["all_steps"].ToString());

                var reward1 = row.Find("MEIRI_RowReward1") as dfLabel;
                var reward2 = row.Find("MEIRI_RowReward2") as dfLabel;
                var rewardIcon1 = row.Find("MEIRI_RowRewardIcon1") as dfSprite;
                var rewardIcon2 = row.Find("MEIRI_RowRewardIcon2") as dfSprite;
                var rowActive = row.Find("MEIRI_RowRewardActive") as dfLabel;
                rowActive.Text = StrDict.GetStr("active_count").Replace("%d", this.dailyTaskPrize[i]["activeness"].ToString());
                GetPrizeContent(reward1, rewardIcon1, i, 0);
                // The second reward slot is filled only when the task has more than one prize;
                // otherwise it is hidden.
                if (this.dailyTaskPrize[i]["prize_list"].Count() > 1)
                {
                    GetPrizeContent(reward2, rewardIcon2, i, 1);
                }
                else
                {
                    reward2.IsVisible=false;
                    rewardIcon2.IsVisible=false;
                }

                var rowProgress = row.Find("MEIRI_RowProgress") as dfLabel;
                var rowOption = row.Find("MEIRI_RowQianwang") as dfButton;
                // Claimable rows get the Lingqu button, highlight colours and a claim animation.
                // Other rows show progress and a Qianwang button; for example, curStep 2 with
                // all_steps 5 shows "2/5".
                if (this.dailyList[i].status == 2)
                {
                    rowProgress.IsVisible=false;
                    var hide = row.Find("MEIRI_RowProgressTitle");
                    hide.IsVisible=false;
                    rowOption.Click += new MouseEventHandler(this.Lingqu);
                    rowOption.Tag = i;
                    rowOption.BackgroundSprite = "button1_3char";
                    rowOption.PressedSprite = "button1_3char_pressed";
                    rowOption.Text = "receive_quest_reward";
                    var animDaiLingqu = row.AddPrefabWithPosition("_UIEffectAnim/UIEffectLingqu", new UnityEngine.Vector3(789, 18, 0));
                    animDaiLingqu.Size = new UnityEngine.Vector2(160, 82);
                    animDaiLingqu.RelativePosition = new UnityEngine.Vector2(583, 46);
                    animDaiLingqu.BringToFront();
                    var rowBackground = row.Find("MEIRI_RowBackground") as dfLabel;
                    rowBackground.BackgroundColor = new UnityEngine.Color32(90, 255, 205, 255);
                    var prizeBackground = row.Find("MEIRI_RowPrizeBack") as dfLabel;
                    prizeBackground.BackgroundColor = new UnityEngine.Color32(235, 255, 119, 255);
                }
                else
                {
                    rowProgress.Text = this.dailyList[i].curStep + "/" + this.dailyTaskPrize[i]["all_steps"];
                    rowOption.Click += new MouseEventHandler(this.Qianwang);
                    rowOption.Tag = i;
                }
                // Rearrange, ReceiveResult and OnDestroy all find the task index through this Tag.
                row.Tag = i;
                this.dailyArray.Add(row);
            }
        }
        this.Rearrange();
        this.Refresh();
        // Handlers are registered only after all the state above is built, so a reply always finds
        // filled arrays.
        MsgHandler.RegistRequestFun(eMsgRequestType.enMsgType_MeiriRQ, new MsgHandler.MsgEventHandler(this.ReceiveResult));
        MsgHandler.RegistRequestFun(eMsgRequestType.enMsgType_MeiriRQ_Weekiy, new MsgHandler.MsgEventHandler(this.ReceiveResult));
        meiriUI.IsVisible=true;
        WaitUIHandle.Stop(false);
    }

    /// <summary>
    /// Coroutine that waits half a second, then shows the panel and stops the wait indicator.
    /// </summary>
    IEnumerator delayShow()
    {
        yield return new WaitForSeconds(0.5f);
        meiriUI.IsVisible=true;
        WaitUIHandle.Stop(false);
    }

	/// <summary>
	/// Unregisters itself first, making it a one-shot handler for each CreateMeiri request. meiriUI
	/// is assigned before Init because Init uses it straight away.
	/// </summary>
	public static void ReceiveStartMessage(Dictionary<string, object> msg)
	{
        MsgHandler.UnRegistRequestFun(eMsgRequestType.enMsgType_MeiriRQ_Frash, new MsgHandler.MsgEventHandler(ReceiveStartMessage));
        Print.P(msg);

        dfControl meiriUIo = root.AddPrefab("UIPanel/MeiriUI/MEIRI_RootPanel");
        MeiriUIHandle MeiriUIHandle = meiriUIo.gameObject.AddComponent<MeiriUIHandle>();
        MeiriUIHandle.meiriUI = meiriUIo;
        MeiriUIHandle.Init(msg);
	}

	/// <summary>
	/// Acts only on a claimable task. It sends the 1-based task number and keeps the index for
	/// ReceiveResult.
	/// </summary>
	public void Lingqu(dfControl control, dfMouseEventArgs mouseEvent)
	{
		int taskIndex = (int)control.Tag;
		if (this.dailyList[taskIndex].status == 2)
		{
			Dictionary<string, object> request = new Dictionary<string, object>();
			request["type"] = taskIndex + 1;
			Network.SendCommonMsg(eMsgEventID.enMsgType_MeiriEQ_Get_Prize, request);
			WaitUIHandle.Start();
			this.requestDaily = taskIndex;
		}
	}

	/// <summary>
	/// Closes this panel before opening the activity linked to the row's task index.
	/// </summary>
	public void Qianwang(dfControl control, dfMouseEventArgs mouseEvent)
	{
        this.close();
        QianwangEntrance((int)control.Tag);
	}

	public void Close(dfControl control, dfMouseEventArgs mouseEvent)
	{
		this.close();
	}

	/// <summary>
	/// Removes the handlers that Init attached. Both Qianwang and Lingqu are removed from each row,
	/// since a row has one or the other. It then unregisters ReceiveResult and calls
	/// MainUIHandle.MeriHotDot.
	/// </summary>
	private void OnDestroy()
	{
		for (int i = 0; i < 4; i++)
		{
			this.rewardImage[i].Click -= new MouseEventHandler(this.RewardButton);
		}
		for (int i = 0; i < this.dailyArray.Count; i++)
		{
			dfControl control = this.dailyArray[i] as dfControl;
			control.Find("MEIRI_RowQianwang").Click -= new MouseEventHandler(this.Qianwang);
            control.Find("MEIRI_RowQianwang").Click -= new MouseEventHandler(this.Lingqu);
		}
		this.closeButton.Click -= new MouseEventHandler(this.Close);
        MsgHandler.UnRegistRequestFun(eMsgRequestType.enMsgType_MeiriRQ, new MsgHandler.MsgEventHandler(this.ReceiveResult));
        MsgHandler.UnRegistRequestFun(eMsgRequestType.enMsgType_MeiriRQ_Weekiy, new MsgHandler.MsgEventHandler(this.ReceiveResult));
        MainUIHandle.MeriHotDot();
	}

	private void close()
	{
		// DestroyImmediate runs OnDestroy's cleanup at once, before the tutorial is notified.
		UnityEngine.Object.DestroyImmediate(meiriUI.gameObject);
        Tutorial.GetInstance().ProcessTutorial(82, null, null, null);

	}

	/// <summary>
	/// Branches on the tier's status: 1 shows a preview of its prizes, 2 sends a claim and keeps
	/// the tier index for ReceiveResult, 3 shows the already-received hint.
	/// </summary>
	public void RewardButton(dfControl control, dfMouseEventArgs mouseEvent)
	{
		int tierIndex = (int)control.Tag;
		switch (this.weeklyStatus[tierIndex])
		{
		case 1:
            CommonUtil.DisplayPrize(this.meiriUI.gameObject, this.weeklyPrizeList[tierIndex], "check_reward");
			break;
		case 2:
		{
			Dictionary<string, object> request = new Dictionary<string, object>();
			request["type"] = tierIndex + 1;
			Network.SendCommonMsg(eMsgEventID.enMsgType_MeiriRQ_Get_Weekiy, request);
			WaitUIHandle.Start();
			this.requestWeekly = tierIndex;
			break;
		}
		case 3:
			CommonUtil.DisplayHint("gift_received");
			break;
		}
	}

	/// <summary>
	/// Players below level 21 get a hint and nothing is sent. Otherwise root is stored before the
	/// request, because ReceiveStartMessage needs it to build the panel.
	/// </summary>
	public static void CreateMeiri(dfControl r)
	{
        if (GameData.PlayerLevel < 21)
        {
            string levelHint = string.Format(StrDict.GetStr("activity_less_level"), 21);
            CommonUtil.DisplayHint(levelHint);
            return;
        }
        MeiriUIHandle.root = r;
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["flag"] = 0;
        Network.SendCommonMsg(eMsgEventID.enMsgType_MeiriRQ_Frash, request);
        MsgHandler.RegistRequestFun(eMsgRequestType.enMsgType_MeiriRQ_Frash, new MsgHandler.MsgEventHandler(MeiriUIHandle.ReceiveStartMessage));
		WaitUIHandle.Start();
	}

    /// <summary>
    /// Turns the 0-based task index into a 1-based case. Cases 5 and 19 open the same view, and so
    /// do 6 and 17; case 12 first checks that ClanID is not 0. An index outside 0 to 21 opens
    /// nothing.
    /// </summary>
    private static void QianwangEntrance(int index)
    {
        switch (index + 1)
        {
        case 1:
            EatFoodUIHandle.Create();
            break;
        case 2:
            HeroRank.Create();
            break;
        case 3:
            TollgateUIHandle.Create();
            break;
        case 4:
            DuobaoSelectUIHandle.Create(MeiriUIHandle.root);
            break;
        case 5:
        case 19:
            ZhuLuViewHandler.Create(false);
            break;
        case 6:
            MingjiangUIHandle.CreateMingjiang(null);
            break;
        case 7:
            Shachangdianbing.CreateShachangdianbing(false);
            break;
        case 8:
            ManyiUI.Create();
            break;
        case 9:
            EquipListUIHandle.Create(null);
			break;
        case 10:
            BuySilverUIHandle.Create(false);
            break;
        case 11:
            GGZJMainHandle.Create(false);
            break;
        case 12:
			if (GameData.roleProperty.ClanID == 0)
			{
				CommonUtil.DisplayHint("not_in_family");
			}
			else
			{
                FamilySwitch.Open(root.GetComponent<dfControl>());
			}
            break;
        case 13:
            RecruitHeroUIHandle.Create();
            break;
        case 14:
            VipShopUIHandle.Create(MeiriUIHandle.root.gameObject, null);
            break;
        case 15:
            BuyItemUIHandle.Create(MeiriUIHandle.root.gameObject, 1);
            break;
        case 16:
            MonthCardHandle.Create(null, null);
            break;
        case 17:
            MingjiangUIHandle.CreateMingjiang(null);
            break;
        case 18:
            BuyItemUIHandle.Create(MeiriUIHandle.root.gameObject, 2);
            break;
        case 20:
            SpiritShopUIHandle.Create(MeiriUIHandle.root.gameObject, null);
            break;
        case 21:
            FamilySwitch.Open(root);
			break;
        case 22:
            ResolveAltarUIHandle.Create(false);
            break;
        }
    }
}
