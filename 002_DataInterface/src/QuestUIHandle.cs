/*
 * Builds a scrollable quest list from server task status and a shared JSON task config, then
 * routes each row's button either to a reward claim or to another game screen. Create stores the
 * parent control, sends the quest data request and registers ReceiveStartMessage, which
 * instantiates the panel prefab, attaches this component and calls Init. Init loads rows in
 * batches through ItemListAugmentation, which runs again whenever the scroll panel reaches its
 * end. A reward click sends a request whose reply lands in ReceiveResult, which updates
 * questStatus, refreshes or removes that row and reorders the list with RearrangeMainCourse. The
 * static fields (root, taskConfig, completed) are shared across instances, and MainCourseComplete
 * queues completion notices that PopComplete shows one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class QuestUIHandle : MonoBehaviour
{
	/// <summary>
	/// Server task data keyed by line index as a string ("0" to "24"); a line whose value is "0"
	/// has nothing to show. It also holds the shared counters such as "hero_top_count" that the
	/// progress labels read.
	/// </summary>
	private Dictionary<string, object> questStatus;

	/// <summary>
	/// Parent control that Create stores and ReceiveStartMessage later adds the panel under, so
	/// Create must run before the reply arrives.
	/// </summary>
	private static dfControl root;

	/// <summary>
	/// Loaded on first use and kept for the process; indexed as taskConfig[line as string][step -
	/// 1].
	/// </summary>
	private static JObject taskConfig;

	/// <summary>
	/// First-in, first-out queue of finished tasks waiting for PopComplete to show a popup.
	/// </summary>
	private static List<completedTask> completed = new List<completedTask>();

	private dfControl questUI;

	private dfControl questPanel;

	private dfControl closeButton;

	private dfControl mainCourse;

	private int showIndex;

	private readonly string[] taskIconMapMainCourse = new string[25]
	{
		string.Empty,
		"hero_collect",
		"cortege_grow",
		"lineup_grow",
		"cortege_grow",
		"jinglianzhuangbei",
		"cortege_grow",
		"duobaoqibing",
		"equipment_grow",
		"tiaozhanfuben",
		"shachangdianbing",
		"yingxiongbang",
		"zhuluzhongyuan",
		"manyizhiluan",
		"duobaoqibing",
		"zhuluzhongyuan",
		"zhuluzhongyuan",
		"lineup_grow",
		"lineup_grow",
		"lineup_grow",
		"lineup_grow",
		"lineup_grow",
		"lineup_grow",
		"lineup_grow",
		"jinglianzhuangbei"
	};

	/// <summary>
	/// Marks lines already given a row, so later passes and batches skip them.
	/// </summary>
	private bool[] displayFlag = new bool[25];

	/// <summary>
	/// The first pass over the lines shows finished quests and the second shows pending ones, which
	/// places finished rows first in the list.
	/// </summary>
	private bool showDone = true;

	/// <summary>
	/// Rows created so far, each with its line index in Tag; ReceiveResult searches it and
	/// RearrangeMainCourse orders it.
	/// </summary>
	private ArrayList questArray = new ArrayList();

	public void Init(Dictionary<string, object> msg)
	{
		// Replaces any earlier status with the message's "task_system_data" block.
		questStatus = MsgValueExtensions.ToMsg(msg["task_system_data"]);
		if (taskConfig == null)
		{
			// Only the first panel pays for this load; PopComplete shares the same cache.
			taskConfig = JSONConfigManager.GetConfigData("task_system_config_data");
		}
		questPanel = questUI.Find("ZHUXIAN_CoverflowPanel");
		mainCourse = questUI.Find("Maincourse");
		questUI.RelativePosition = new Vector3(0f, 0f);
		questUI.BringToFront();
		(questPanel as dfScrollPanel).ScrollEndHandler += ItemListAugmentation;
		// Fills the first batch at once, without waiting for a scroll.
		ItemListAugmentation();
		closeButton = questUI.Find("MEIRI_closeButton");
		closeButton.Click += Close;
		// Reward replies go to ReceiveResult until OnDestroy unregisters it.
		MsgHandler.RegistRequestFun(eMsgRequestType.ReqQuestReward, ReceiveResult);
		WaitUIHandle.Stop();
	}

	private void ItemListAugmentation(dfControl control = null)
	{
		int remaining = 4;
		for (; showIndex <= 24; showIndex++)
		{
			// Lines missing from either the status or the config are skipped.
			if (!questStatus.ContainsKey(showIndex.ToString()))
			{
				continue;
			}
			if (taskConfig[showIndex.ToString()] == null)
			{
				continue;
			}
			if (showIndex == 0 && questStatus[showIndex.ToString()].ToString().Equals("0"))
			{
				GameObjectExtensions.Destroy(questUI.Find("MainCourse").gameObject, false);
				questUI.Find("TopShadow").RelativePosition = new Vector2(37f, 53f);
				questPanel.Size = new Vector2(759f, 645f);
				questPanel.RelativePosition = new Vector2(32f, 30f);
			}
			// A status of "0" means the line has nothing active, so no row is made.
			if (questStatus[showIndex.ToString()].ToString().Equals("0"))
			{
				continue;
			}
			if (showIndex == 0)
			{
				if (displayFlag[showIndex])
				{
					continue;
				}
				displayFlag[showIndex] = true;
			}
			else if ((!displayFlag[showIndex] && showDone && MsgValueExtensions.ToBool(MsgValueExtensions.ToMsg(questStatus[showIndex.ToString()])["is_done"])) || (!displayFlag[showIndex] && !showDone && !MsgValueExtensions.ToBool(MsgValueExtensions.ToMsg(questStatus[showIndex.ToString()])["is_done"])))
			{
				// A non-zero line is taken only when its done state matches the current pass, and
				// it uses up one batch slot.
				displayFlag[showIndex] = true;
				remaining--;
			}
			else
			{
				continue;
			}
			bool isDone = MsgValueExtensions.ToBool(MsgValueExtensions.ToMsg(questStatus[showIndex.ToString()])["is_done"]);
			int curStep = MsgValueExtensions.ToInt(MsgValueExtensions.ToMsg(questStatus[showIndex.ToString()])["cur_step"]);
			// Steps above the player's level get no row; because displayFlag is already set, the
			// line is not tried again while this panel exists.
			if (Convert.ToInt32(taskConfig[showIndex.ToString()][curStep - 1]["min_level"]) > GameData.PlayerLevel)
			{
				continue;
			}
			dfControl row;
			if (showIndex != 0)
			{
				row = questPanel.AddPrefab("UIPanel/MeiriUI/Maincourse_RowPanel");
			}
			else
			{
				row = questUI.Find("MainCourse");
			}
			dfLabel title = row.Find("MEIRI_RowTitle") as dfLabel;
			title.Text = StrDict.GetStr("CZ_TASK_NAME_" + showIndex + "_" + curStep);
			if (showIndex == 0)
			{
				title.ShowGradient = true;
				title.Color = new Color32(byte.MaxValue, byte.MaxValue, 116, byte.MaxValue);
				title.BottomColor = new Color32(227, 147, 25, byte.MaxValue);
			}
			dfLabel desc = row.Find("MEIRI_RowDesc") as dfLabel;
			desc.Text = StrDict.GetStr("CZ_TASK_DESC_" + showIndex + "_" + curStep);
			dfLabel reward1 = row.Find("MEIRI_RowReward1") as dfLabel;
			dfLabel reward2 = row.Find("MEIRI_RowReward2") as dfLabel;
			dfSprite rewardIcon1 = row.Find("MEIRI_RowRewardIcon1") as dfSprite;
			dfSprite rewardIcon2 = row.Find("MEIRI_RowRewardIcon2") as dfSprite;
			// The first prize is always filled; the second label and icon are shown only when
			// prize_list has more than one entry.
			GetMainPrizeContent(showIndex, curStep, reward1, rewardIcon1, 0);
			if (taskConfig[showIndex.ToString()][curStep - 1]["prize_list"].Count() > 1)
			{
				GetMainPrizeContent(showIndex, curStep, reward2, rewardIcon2, 1);
			}
			else
			{
				reward2.IsVisible = false;
				rewardIcon2.IsVisible = false;
			}
			dfSprite rowImage = row.Find("MEIRI_RowImage") as dfSprite;
			rowImage.SpriteName = taskIconMapMainCourse[showIndex];
			int eventType = Convert.ToInt32(taskConfig[showIndex.ToString()][curStep - 1]["event_type"]);
			if (showIndex == 0)
			{
				SetIconByEventType(rowImage, eventType);
				(row.Find("MEIRI_RowBackground") as dfLabel).BackgroundSprite = "wupingkuan_highlight";
			}
			rowImage.Size = new Vector2(130f, 120f);
			dfLabel progress = row.Find("MEIRI_RowProgress") as dfLabel;
			// Five event types show a shared counter against the first config parameter, e.g. a
			// counter of 3 and a parameter of 10 give the "progress" text followed by "3/10"; any
			// other type leaves the label blank.
			switch (eventType)
			{
			case 14:
				progress.Text = StrDict.GetStr("progress") + questStatus["hero_top_count"].ToString() + "/" + taskConfig[showIndex.ToString()][curStep - 1]["param_list"][0].ToString();
				break;
			case 11:
				progress.Text = StrDict.GetStr("progress") + questStatus["duobao_count"].ToString() + "/" + taskConfig[showIndex.ToString()][curStep - 1]["param_list"][0].ToString();
				break;
			case 21:
				progress.Text = StrDict.GetStr("progress") + questStatus["manyizhiluan_count"].ToString() + "/" + taskConfig[showIndex.ToString()][curStep - 1]["param_list"][0].ToString();
				break;
			case 19:
				progress.Text = StrDict.GetStr("progress") + questStatus["guoguanzhanjiang_count"].ToString() + "/" + taskConfig[showIndex.ToString()][curStep - 1]["param_list"][0].ToString();
				break;
			case 24:
				progress.Text = StrDict.GetStr("progress") + questStatus["shachangdianbing_count"].ToString() + "/" + taskConfig[showIndex.ToString()][curStep - 1]["param_list"][0].ToString();
				break;
			default:
				progress.Text = string.Empty;
				break;
			}
			dfControl actionButton = row.Find("MEIRI_RowQianwang");
			// A finished row's button claims the reward with the line index as Tag, while a
			// pending row's button opens a screen with the event type as Tag.
			if (isDone)
			{
				actionButton.Click += MainCourseLingqu;
				actionButton.Tag = showIndex;
				(actionButton as dfButton).Text = "receive_quest_reward";
				(actionButton as dfButton).BackgroundSprite = "button1_3char";
				(actionButton as dfButton).PressedSprite = "button1_3char_pressed";
				(row.Find("MEIRI_RowBackground") as dfLabel).BackgroundColor = new Color32(90, byte.MaxValue, 205, byte.MaxValue);
				(row.Find("MEIRI_RowPrizeBack") as dfLabel).BackgroundColor = new Color32(235, byte.MaxValue, 119, byte.MaxValue);
				// The claim effect is created with one position and then placed at (583, 22)
				// relative to the row.
				dfControl effect = row.AddPrefabWithPosition("_UIEffectAnim/UIEffectLingqu", new Vector3(789f, 18f));
				effect.Size = new Vector2(160f, 82f);
				effect.RelativePosition = new Vector2(583f, 22f);
				effect.BringToFront();
			}
			else
			{
				actionButton.Click += MainCourseQianwang;
				Debug.Log(taskConfig[showIndex.ToString()][curStep - 1]["event_type"].ToString());
				actionButton.Tag = Convert.ToInt32(taskConfig[showIndex.ToString()][curStep - 1]["event_type"]);
			}
			// The line index in Tag is how ReceiveResult finds this row and how
			// RearrangeMainCourse reads its status.
			row.Tag = showIndex;
			questArray.Add(row);
			// Breaking here leaves showIndex on the current line, so the next call starts there
			// and skips it through displayFlag.
			if (remaining == 0)
			{
				break;
			}
		}
		RearrangeMainCourse();
		if (showIndex - 1 == 24 && showDone)
		{
			showIndex = 0;
			showDone = false;
			if (remaining != 0)
			{
				ItemListAugmentation();
			}
		}
	}

	/// <summary>
	/// Chooses a sprite from the event type; types not listed leave the sprite unchanged.
	/// </summary>
	private void SetIconByEventType(dfSprite rowImage, int eventType)
	{
		switch (eventType)
		{
		case 2:
			rowImage.SpriteName = "lineup_grow";
			break;
		case 3:
			rowImage.SpriteName = "lineup_grow";
			break;
		case 4:
			rowImage.SpriteName = "cortege_grow";
			break;
		case 6:
			rowImage.SpriteName = "equipment_grow";
			break;
		case 5:
			rowImage.SpriteName = "cortege_grow";
			break;
		case 8:
			rowImage.SpriteName = "cortege_grow";
			break;
		case 15:
			rowImage.SpriteName = "cortege_grow";
			break;
		case 18:
			rowImage.SpriteName = "lineup_grow";
			break;
		case 24:
			rowImage.SpriteName = "shachangdianbing";
			break;
		case 17:
			rowImage.SpriteName = "lineup_grow";
			break;
		case 14:
			rowImage.SpriteName = "yingxiongbang";
			break;
		case 1:
			rowImage.SpriteName = "tiaozhanfuben";
			break;
		case 12:
			rowImage.SpriteName = "zhuluzhongyuan";
			break;
		case 21:
			rowImage.SpriteName = "manyizhiluan";
			break;
		case 16:
			rowImage.SpriteName = "tiaozhanfuben";
			break;
		case 19:
			rowImage.SpriteName = "tiaozhanfuben";
			break;
		}
	}

	/// <summary>
	/// Writes "x" plus the formatted attach_count for the prize at the given position in
	/// prize_list. Object types 12 and 11 replace the icon with a new prefab of the same size and
	/// position showing "silver" or "gold" and destroy the old one. Every other type goes to
	/// CommonUtil.SetIcon with the object and attach types.
	/// </summary>
	private void GetMainPrizeContent(int line, int step, dfLabel reward, dfSprite icon, int prize)
	{
		reward.Text = "x" + CommonUtil.TrasformSliverCount(taskConfig[line.ToString()][step - 1]["prize_list"][prize]["attach_count"].ToString());
		switch (Convert.ToInt32(taskConfig[line.ToString()][step - 1]["prize_list"][prize]["object_type"]))
		{
		case 12:
		{
			dfSprite silverIcon = icon.transform.parent.GetComponent<dfControl>().AddPrefab("UIPanel/MeiriUI/MEIRI_RowRewardIcon") as dfSprite;
			silverIcon.Size = icon.Size;
			silverIcon.RelativePosition = icon.RelativePosition;
			silverIcon.SpriteName = "silver";
			if (prize == 0)
			{
				// The new icon keeps the old name so that later Find calls by name, such as those
				// in ReceiveResult, still reach it.
				silverIcon.name = "MEIRI_RowRewardIcon1";
			}
			else
			{
				silverIcon.name = "MEIRI_RowRewardIcon2";
			}
			GameObjectExtensions.Destroy(icon.gameObject, false);
			break;
		}
		case 11:
		{
			dfSprite goldIcon = icon.transform.parent.GetComponent<dfControl>().AddPrefab("UIPanel/MeiriUI/MEIRI_RowRewardIcon") as dfSprite;
			goldIcon.Size = icon.Size;
			goldIcon.RelativePosition = icon.RelativePosition;
			goldIcon.SpriteName = "gold";
			if (prize == 0)
			{
				goldIcon.name = "MEIRI_RowRewardIcon1";
			}
			else
			{
				goldIcon.name = "MEIRI_RowRewardIcon2";
			}
			GameObjectExtensions.Destroy(icon.gameObject, false);
			break;
		}
		default:
			CommonUtil.SetIcon(icon, Convert.ToInt32(taskConfig[line.ToString()][step - 1]["prize_list"][prize]["object_type"]), Convert.ToInt32(taskConfig[line.ToString()][step - 1]["prize_list"][prize]["attach_type"]));
			break;
		}
	}

	/// <summary>
	/// Handles the reward reply; only request type 140 with response type 0 changes the panel, and
	/// the wait indicator is stopped in every case.
	/// </summary>
	public void ReceiveResult(Dictionary<string, object> msg)
	{
		int requestType = MsgValueExtensions.ToInt(msg["request_type"]);
		int responseType = MsgValueExtensions.ToInt(msg["response_type"]);
		if (requestType == 140 && responseType == 0)
		{
			int lineType = MsgValueExtensions.ToInt(msg["line_type"]);
			// The new line data is stored first, because the row refresh below and
			// RearrangeMainCourse both read questStatus.
			questStatus[lineType.ToString()] = msg["line_data"];
			bool removeRow = false;
			dfControl row = null;
			int rowIndex = 0;
			// Finds the row whose Tag equals the returned line index, and its position in
			// questArray for removal.
			for (int i = 0; i < questArray.Count; i++)
			{
				dfControl item = questArray[i] as dfControl;
				if ((int)item.Tag == lineType)
				{
					row = item;
					rowIndex = i;
					break;
				}
			}
			// A line reset to "0" has no further step, so its row is removed.
			if (msg["line_data"].ToString().Equals("0"))
			{
				removeRow = true;
			}
			else
			{
				Dictionary<string, object> lineData = MsgValueExtensions.ToMsg(msg["line_data"]);
				bool isDone = MsgValueExtensions.ToBool(lineData["is_done"]);
				int curStep = MsgValueExtensions.ToInt(lineData["cur_step"]);
				// When the next step needs a higher player level, the row is removed rather than
				// refreshed.
				if (Convert.ToInt32(taskConfig[lineType.ToString()][curStep - 1]["min_level"]) > GameData.PlayerLevel)
				{
					removeRow = true;
				}
				else
				{
					// Refreshes the row for the new step with the same keys and config lookups
					// that ItemListAugmentation uses.
					dfLabel title = row.Find("MEIRI_RowTitle") as dfLabel;
					title.Text = StrDict.GetStr("CZ_TASK_NAME_" + lineType + "_" + curStep);
					dfLabel desc = row.Find("MEIRI_RowDesc") as dfLabel;
					desc.Text = StrDict.GetStr("CZ_TASK_DESC_" + lineType + "_" + curStep);
					dfLabel reward1 = row.Find("MEIRI_RowReward1") as dfLabel;
					dfLabel reward2 = row.Find("MEIRI_RowReward2") as dfLabel;
					dfSprite rewardIcon1 = row.Find("MEIRI_RowRewardIcon1") as dfSprite;
					dfSprite rewardIcon2 = row.Find("MEIRI_RowRewardIcon2") as dfSprite;
					GetMainPrizeContent(lineType, curStep, reward1, rewardIcon1, 0);
					if (taskConfig[lineType.ToString()][curStep - 1]["prize_list"].Count() > 1)
					{
						// Visibility is switched back on because an earlier step may have hidden
						// the second prize.
						reward2.IsVisible = true;
						rewardIcon2.IsVisible = true;
						GetMainPrizeContent(lineType, curStep, reward2, rewardIcon2, 1);
					}
					else
					{
						reward2.IsVisible = false;
						rewardIcon2.IsVisible = false;
					}
					dfLabel progress = row.Find("MEIRI_RowProgress") as dfLabel;
					int eventType = Convert.ToInt32(taskConfig[lineType.ToString()][curStep - 1]["event_type"]);
					dfSprite rowImage = row.Find("MEIRI_RowImage") as dfSprite;
					if (lineType == 0)
					{
						SetIconByEventType(rowImage, eventType);
					}
					switch (eventType)
					{
					case 14:
						progress.Text = StrDict.GetStr("progress") + questStatus["hero_top_count"].ToString() + "/" + taskConfig[lineType.ToString()][curStep - 1]["param_list"][0].ToString();
						break;
					case 11:
						progress.Text = StrDict.GetStr("progress") + questStatus["duobao_count"].ToString() + "/" + taskConfig[lineType.ToString()][curStep - 1]["param_list"][0].ToString();
						break;
					case 21:
						progress.Text = StrDict.GetStr("progress") + questStatus["manyizhiluan_count"].ToString() + "/" + taskConfig[lineType.ToString()][curStep - 1]["param_list"][0].ToString();
						break;
					case 19:
						progress.Text = StrDict.GetStr("progress") + questStatus["guoguanzhanjiang_count"].ToString() + "/" + taskConfig[lineType.ToString()][curStep - 1]["param_list"][0].ToString();
						break;
					case 24:
						progress.Text = StrDict.GetStr("progress") + questStatus["shachangdianbing_count"].ToString() + "/" + taskConfig[lineType.ToString()][curStep - 1]["param_list"][0].ToString();
						break;
					default:
						progress.Text = string.Empty;
						break;
					}
					dfControl actionButton = row.Find("MEIRI_RowQianwang");
					// A pending next step turns the claim button back into a go-to button:
					// handlers are swapped, Tag becomes the event type, colours reset and the
					// claim effect is destroyed. If the next step is already finished, the row
					// keeps its claim button with the line index as Tag.
					if (!isDone)
					{
						actionButton.Click -= MainCourseLingqu;
						actionButton.Click += MainCourseQianwang;
						actionButton.Tag = Convert.ToInt32(taskConfig[lineType.ToString()][curStep - 1]["event_type"]);
						(actionButton as dfButton).Text = "go_to";
						(actionButton as dfButton).BackgroundSprite = "button2_3char";
						(actionButton as dfButton).PressedSprite = "button2_3char_pressed";
						(row.Find("MEIRI_RowBackground") as dfLabel).BackgroundColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
						(row.Find("MEIRI_RowPrizeBack") as dfLabel).BackgroundColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
						UnityEngine.Object.Destroy(row.Find("UIEffectLingqu(Clone)").gameObject);
					}
				}
			}
			// A removed row leaves the scroll panel and questArray and is then destroyed.
			if (removeRow)
			{
				questPanel.RemoveControl(row);
				questArray.RemoveAt(rowIndex);
				UnityEngine.Object.Destroy(row.gameObject);
			}
			RearrangeMainCourse();
			// Shows the prizes from the reply's prize_list over the panel.
			CommonUtil.DisplayPrizeWithWebData(questUI.gameObject, msg["prize_list"] as Dictionary<string, object>, "getprice");
		}
		WaitUIHandle.Stop();
	}

	private void RearrangeMainCourse()
	{
		int order = 0;
		for (int i = 0; i < questArray.Count; i++)
		{
			dfControl item = questArray[i] as dfControl;
			int lineType = (int)item.Tag;
			if (lineType == 0)
			{
				continue;
			}
			if (MsgValueExtensions.ToBool(MsgValueExtensions.ToMsg(questStatus[lineType.ToString()])["is_done"]))
			{
				item.ZOrder = order;
				order++;
			}
		}
		for (int j = 0; j < questArray.Count; j++)
		{
			dfControl pendingItem = questArray[j] as dfControl;
			int pendingLineType = (int)pendingItem.Tag;
			if (pendingLineType == 0)
			{
				continue;
			}
			if (!MsgValueExtensions.ToBool(MsgValueExtensions.ToMsg(questStatus[pendingLineType.ToString()])["is_done"]))
			{
				pendingItem.ZOrder = order;
				order++;
			}
		}
	}

	/// <summary>
	/// The argument is an event type; each known type opens its screen, some only above a level
	/// threshold (8, 10, 13, 18, 25 or 30), showing a hint with that level instead. Unlisted types
	/// do nothing.
	/// </summary>
	private static void MainCourseQianwangEntrance(int index)
	{
		switch (index)
		{
		case 1:
			TollgateUIHandle.ResetTollgateTip();
			TollgateUIHandle.Create();
			break;
		case 2:
		case 3:
		case 4:
		case 6:
		case 7:
		case 8:
		case 18:
		case 25:
			LineupUIHandle.Create(GameData.roleProperty, GameData.EquipCortegeList, GameData.CheerCortegeList, GameData.EquipItemList, true);
			break;
		case 5:
			HeroListUIHandle.Create();
			break;
		case 10:
			Tujian.Create(MainUIHandle.MainRoot);
			break;
		case 9:
			SkillConfigUI.Create(MainUIHandle.MainRoot.gameObject);
			break;
		case 11:
			if (GameData.PlayerLevel < 8)
			{
				CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("quest_gameplay_unavailable"), 8));
			}
			else
			{
				DuobaoSelectUIHandle.Create(MainUIHandle.MainRoot);
			}
			break;
		case 12:
		case 13:
			if (GameData.PlayerLevel < 18)
			{
				CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("quest_gameplay_unavailable"), 18));
			}
			else
			{
				ZhuLuViewHandler.Create();
			}
			break;
		case 14:
			if (GameData.PlayerLevel < 13)
			{
				CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("quest_gameplay_unavailable"), 13));
			}
			else
			{
				HeroRank.Create();
			}
			break;
		case 15:
		case 16:
			TollgateUIHandle.Create();
			break;
		case 17:
			RecruitHeroUIHandle.Create();
			break;
		case 19:
			if (GameData.PlayerLevel < 30)
			{
				CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("quest_gameplay_unavailable"), 30));
			}
			else
			{
				GGZJMainHandle.Create();
			}
			break;
		case 20:
			if (GameData.PlayerLevel < 18)
			{
				CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("quest_gameplay_unavailable"), 18));
			}
			else
			{
				ZhuLuViewHandler.Create();
			}
			break;
		case 21:
			if (GameData.PlayerLevel < 25)
			{
				CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("quest_gameplay_unavailable"), 25));
			}
			else
			{
				ManyiUI.Create();
			}
			break;
		case 22:
			Tujian.Create(MainUIHandle.MainRoot);
			break;
		case 23:
			Tujian.Create(MainUIHandle.MainRoot, true);
			break;
		case 24:
			if (GameData.PlayerLevel < 10)
			{
				CommonUtil.DisplayHint(CommonUtil.Strcat(StrDict.GetStr("quest_gameplay_unavailable"), 10));
			}
			else
			{
				Shachangdianbing.CreateShachangdianbing();
			}
			break;
		}
	}

	/// <summary>
	/// Close button handler: destroys the panel, then refreshes the main UI's hot dot.
	/// </summary>
	public void Close(dfControl control, dfMouseEventArgs mouseEvent)
	{
		close();
		MainUIHandle.MeriHotDot();
	}

	private void close()
	{
		// DestroyImmediate runs OnDestroy right away, so handlers are unregistered before the
		// tutorial step below.
		UnityEngine.Object.DestroyImmediate(questUI.gameObject);
		Tutorial.GetInstance().ProcessTutorial(82);
	}

	/// <summary>
	/// One-shot handler for the quest data reply: it unregisters itself first, so later replies of
	/// this type do not open more panels.
	/// </summary>
	public static void ReceiveStartMessage(Dictionary<string, object> msg)
	{
		MsgHandler.UnRegistRequestFun(eMsgRequestType.ReqDayTaskInfo, ReceiveStartMessage);
		Print.P(msg);
		dfControl panel = root.AddPrefab("UIPanel/MeiriUI/QuestPanel");
		QuestUIHandle questUIHandle = panel.gameObject.AddComponent<QuestUIHandle>();
		// questUI must be set before Init, because Init finds every child control through it.
		questUIHandle.questUI = panel;
		questUIHandle.Init(msg);
	}

	/// <summary>
	/// Claims the reward for the line stored in the button's Tag at that line's current step; the
	/// reply reaches ReceiveResult, which stops the wait indicator.
	/// </summary>
	public void MainCourseLingqu(dfControl control, dfMouseEventArgs mouseEvent)
	{
		int lineType = (int)control.Tag;
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["line_type"] = lineType;
		request["step"] = MsgValueExtensions.ToMsg(questStatus[lineType.ToString()])["cur_step"];
		Network.SendCommonMsg(eMsgEventID.TaskAward, request);
		WaitUIHandle.Start(20);
	}

	/// <summary>
	/// Detaches everything Init attached, so no event reaches a destroyed instance.
	/// </summary>
	private void OnDestroy()
	{
		closeButton.Click -= Close;
		(questPanel as dfScrollPanel).ScrollEndHandler -= ItemListAugmentation;
		MsgHandler.UnRegistRequestFun(eMsgRequestType.ReqQuestReward, ReceiveResult);
		MainUIHandle.MeriHotDot();
	}

	/// <summary>
	/// Closes the panel first, then opens the screen for the event type stored in the button's Tag.
	/// </summary>
	public void MainCourseQianwang(dfControl control, dfMouseEventArgs mouseEvent)
	{
		close();
		MainCourseQianwangEntrance((int)control.Tag);
	}

	/// <summary>
	/// Queues a finished task for a popup, but only once the tutorial state index is at least 20;
	/// earlier notices are dropped.
	/// </summary>
	public static void MainCourseComplete(Dictionary<string, object> msg)
	{
		Debug.Log(msg.ToString());
		if (Tutorial.GetInstance().GetStateIndex() < 20)
		{
			return;
		}
		completed.Add(new completedTask(MsgValueExtensions.ToInt(msg["line_type"]), MsgValueExtensions.ToInt(msg["step"])));
	}

	/// <summary>
	/// Shows the oldest queued task in a popup and removes it from the queue; returns at once when
	/// the queue is empty.
	/// </summary>
	public static void PopComplete()
	{
		if (completed.Count == 0)
		{
			return;
		}
		if (taskConfig == null)
		{
			// The config is loaded here as well, because this can run when no quest panel has ever
			// been opened.
			taskConfig = JSONConfigManager.GetConfigData("task_system_config_data");
		}
		// The popup goes on the most recently active GUI manager.
		dfGUIManager manager = dfGUIManager.ActiveManagers.LastOrDefault();
		GameObject prefab = ResourceManager.Instance.LoadResource("UIPanel/MeiriUI/TaskComplete") as GameObject;
		dfControl popup = manager.AddPrefab(prefab);
		popup.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		completedTask task = completed.ElementAt(0);
		dfLabel taskName = popup.Find("TaskName") as dfLabel;
		taskName.Text = StrDict.GetStr("CZ_TASK_NAME_" + task.line + "_" + task.step);
		completed.RemoveAt(0);
		UnityEngine.Object effectResource = ResourceManager.Instance.LoadResource("Effect/_UIEffects/UI_Rwdc");
		GameObject effect = UnityEngine.Object.Instantiate(effectResource) as GameObject;
		effectResource = null;
		effect.transform.parent = popup.gameObject.transform;
		effect.transform.localPosition = new Vector3(0f, 0.1f, -1f);
		// Clicking the popup dismisses it and shows the next queued task; a SelfDestroy component
		// with destroyTime set to 3 is also attached.
		popup.Click += taskCompleteBtn;
		SelfDestroy selfDestroy = popup.gameObject.AddComponent<SelfDestroy>();
		selfDestroy.destroyTime = 3f;
	}

	/// <summary>
	/// Destroys the clicked popup, then calls PopComplete so the next queued task, if any, appears.
	/// </summary>
	public static void taskCompleteBtn(dfControl control, dfMouseEventArgs mouseEvent)
	{
		UnityEngine.Object.Destroy(control.gameObject);
		PopComplete();
	}

	/// <summary>
	/// Entry point: stores the parent, requests quest data with flag 0 and registers the reply
	/// handler before starting the wait indicator.
	/// </summary>
	public static void Create(dfControl r)
	{
		root = r;
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["flag"] = 0;
		Network.SendCommonMsg(eMsgEventID.QuestData, request);
		MsgHandler.RegistRequestFun(eMsgRequestType.ReqDayTaskInfo, ReceiveStartMessage);
		WaitUIHandle.Start(20);
	}

	/// <summary>
	/// Line index and step of a finished task, used to build its name key in PopComplete.
	/// </summary>
	private class completedTask
	{
		public int line;

		public int step;

		public completedTask(int l, int s)
		{
			line = l;
			step = s;
		}
	}
}
