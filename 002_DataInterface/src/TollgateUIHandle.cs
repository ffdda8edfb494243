/*
 * Runs the stage-selection screen. Start draws one control per entry of MapProperty.MapConfigList
 * and stops after the first map the player cannot enter. Expanding a map fills a pooled container
 * with sub-level cards, and picking a card opens a detail panel with up to three difficulty slots,
 * prizes, stars and remaining attempts. From that panel the player starts a fight, a multi-fight
 * sweep limited by a cooldown, or a paid attempt reset; each is sent through Network and answered
 * by a handler that Start registers with MsgHandler and OnDestroy removes. Static fields keep the
 * last chosen map and card across scene loads, so FindCurrentTipTollgate can move the highlight on
 * when the player returns from a fight. A star-exchange panel lets the player claim three prize
 * tiers per map, and star-box tweens flag tiers that can be claimed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using NordeRen.UI.Tollgate;
using System.Linq;
using NordeRen.Scripts.FightHandler;

/// <summary>
/// Added to the instantiated panel by Create. Start looks children up by fixed paths, so the prefab
/// hierarchy must contain every path used here, or GetComponent on a null Find result will throw.
/// </summary>
public class TollgateUIHandle : MonoBehaviour {
	/// <summary>
	/// The one Choose sprite currently shown; TipTollgate hides it before showing another, so at
	/// most one card carries the highlight.
	/// </summary>
	private dfSprite _tollgateTipSprite;

	/// <summary>
	/// Set by RequestFight just before the fight request is sent; FightEndCallBack reports it, and
	/// FightBackAndCreate and AddStoryPanel read it after the fight scene returns.
	/// </summary>
	public static int requestTollgateID;
	public static int requestTollgateDifficulty;
	/// <summary>
	/// Index of the highlighted card within the chosen map's tollgateList; -1 means no card.
	/// CloseView and ResetTollgateTip restore -1, and FindCurrentTipTollgate may advance it by one.
	/// </summary>
	public static int tipChooseTollgateIndex = -1;
	/// <summary>
	/// Indexed by today's purchase count in CheckFightCount, so the first purchase of a day costs
	/// 20 and the fourth (count 3) costs 50. The table holds ten prices; CheckFightCount reads it
	/// only while the VIP allowance is above today's count.
	/// </summary>
	private static readonly int[] buyTollgateChanceCost = { 20, 30, 40, 50, 60, 70, 80, 90, 100, 100 };

	/// <summary>
	/// Tag of the card whose detail panel is open; UpdateFightCount, CheckFightCount, RequestSweep
	/// and UpdateSweepButtonStatus take its MainLevel to find the player's map data.
	/// </summary>
	public static TollgateTag currentTollgateTag;

	/// <summary>
	/// ID and MapConfigList index of the map to expand; 0 and -1 mean none, in which case
	/// FindCurrentTipTollgate picks one. ShowTollgateLevel expands the map whose ID equals this
	/// value.
	/// </summary>
	public static int lastChooseMapID;
	public static int lastChooseMapIndex;

	/// <summary>
	/// First sub-level ID of the highlighted card; 0 means none, and DrawSubLevel then highlights
	/// any NotPass card instead.
	/// </summary>
	public static int tipChooseTollgateID;

	/// <summary>
	/// Start reads this with isFightComplete, subLevelAlreadyPassed and requestSubLevelWin; only
	/// when all four point to a first-time won fight does it try to show the post-fight story.
	/// </summary>
	public static bool isFromFightScene;
	public static bool isFightComplete;
	/// <summary>
	/// Set by SetTargetTollgate; ExpandMainLevel clears it after taking the card at
	/// tipChooseTollgateIndex as the one to open automatically.
	/// </summary>
	public static bool isAutoOpenSubLevel;

	/// <summary>
	/// Set by RequestFight from the stage state before the fight, so a replay of an already passed
	/// stage does not trigger the story.
	/// </summary>
	public static bool subLevelAlreadyPassed;

	public static bool requestSubLevelWin;
	/// <summary>
	/// True from Start until OnDestroy.
	/// </summary>
	public static bool isInTollgateUIHandle;
	/// <summary>
	/// True only when the requested ID is the first ID of the map's last card and that stage is
	/// still NotPass; FightBackAndCreate then plays the pass effect if the stage has since become
	/// Pass.
	/// </summary>
	public static bool canShowPassTollgate;
	private JArray _mapList;
	private TollgateControlsManager _controlsManager;
	private int _mainLevelCount;
	private dfControl _mainLevelBkg;
	private dfControl _mainLevelBkg2;
	private dfControl _mainLevelBkg3;

	private GameObject _globalStarBoxInfoPanel;

	private dfScrollPanel _scrollPanel;

	private dfPanel _storyPanel;
	private bool _needShowFightEndStory;

	private dfPanel _subLevelPanel;
	private dfLabel _subLevelName;
	private dfSprite _subLevelNameBkg;
	private dfButton _closeSubLevel;

	private dfLabel _challengeCount;
	private dfLabel _consumeStrength;

	private dfTiledSprite _subLevelStar;
	private dfTiledSprite _subLevelStarBkg;
	private dfTextureSprite _subLevelMapSprite;

	private GameObject _mainLevelPrefab;
	private GameObject _subLevelPrefab;
	private GameObject _subLevelContainerPrefab;

	/// <summary>
	/// Pooled container under the scroll panel that holds the cards of the expanded map; it is
	/// recycled by FoldSubLevel.
	/// </summary>
	private dfControl _currentSubLevelContainer;
	private dfButton _subLevelContainerFold;
	/// <summary>
	/// Map ID of the expanded map, 0 when none; ExpandMainLevel compares it to decide whether a
	/// click opens or folds.
	/// </summary>
	private int _currentExpandMainLevel;
	/// <summary>
	/// List index of the expanded map; UpdateGlobalStarBoxTween reads _currentMainLevelControl at
	/// this index, which is 0 until a map has been expanded.
	/// </summary>
	private int _currentExpandIndex;

	/// <summary>
	/// Cache from map ID to copies of each card's ID array, filled on first request by
	/// GetSubLevelList.
	/// </summary>
	private Dictionary<int, List<int[]>> _subLevelDict = new Dictionary<int, List<int[]>>();
	private Dictionary<int, TollgateConfig> _tollgateConfigDict = new Dictionary<int, TollgateConfig>();
	/// <summary>
	/// Keyed by map ID and filled by DrawMainLevel; UpdateStarBoxTween reads both the tween and the
	/// Got sprite for every unlocked map.
	/// </summary>
	private Dictionary<int, dfTweenVector3> _starBoxTweenDict = new Dictionary<int, dfTweenVector3>();
	private Dictionary<int, dfSprite> _starGotDict = new Dictionary<int, dfSprite>();
	/// <summary>
	/// Maximum stars per map, one per ID across all its cards, recorded once by DrawMainLevel.
	/// </summary>
	private Dictionary<int, int> _tollgateTotalStarCount = new Dictionary<int, int>();

	private dfPanel _flushCountPanel;
	private dfRichTextLabel _flushCountLabel;
	private dfButton _ensureFlushButton;
	private dfButton _cancelFlushButton;

	/// <summary>
	/// Each of these four lists gets three entries in Start, one per difficulty slot; the list
	/// index equals the difficulty number stored in the fight button Tag.
	/// </summary>
	private List<dfButton> _fightButtons = new List<dfButton>(3);
	private List<dfButton> _multiFightButtons = new List<dfButton>(3);
	private List<dfLabel> _fightSilverCount = new List<dfLabel>(3);
	private List<dfLabel> _multiFightLabel = new List<dfLabel>(3);

	/// <summary>
	/// Lazy-initialisation flags: CheckIsControlGot looks up the star-exchange controls once, and
	/// Bind/UnbindStarExchangeButton use the second flag so handlers are never added twice or
	/// removed when never added.
	/// </summary>
	private bool _isStarPanelControlGot;
	private bool _isStarPanelButtonBind;
	private dfPanel _startExchangePanel;
	private dfButton _closeStarExchange;
	private List<dfSprite> _lowPrizeSpriteList;
	private List<dfLabel> _lowPrizeCountLabelList;
	private List<dfSprite> _lowDebrisSpriteList;
	private dfLabel _lowPrizeNeedStar;
	private dfButton _lowPrizeGetButton;
	private dfSprite _lowPrizeGotTip;
	private List<dfSprite> _midPrizeSpriteList;
	private List<dfLabel> _midPrizeCountLabelList;
	private List<dfSprite> _midDebrisSpriteList;
	private dfLabel _midPrizeNeedStar;
	private dfButton _midPrizeGetButton;
	private dfSprite _midPrizeGotTip;
	private List<dfSprite> _highPrizeSpriteList;
	private List<dfLabel> _highPrizeCountLabelList;
	private List<dfSprite> _highDebrisSpriteList;
	private dfLabel _highPrizeNeedStar;
	private dfButton _highPrizeGetButton;
	private dfSprite _highPrizeGotTip;
	/// <summary>
	/// Map whose star-exchange panel is open; ClickMapPrizeEventHandler sends it and
	/// RecvGetMapPrizeData uses it to find the prize lists for the reply.
	/// </summary>
	private int _currentTapMapID;

	/// <summary>
	/// Per-slot and per-prize-group controls collected in Start; _prizeSprizeList, _prizeNameList
	/// and _prizeNameBkgList hold one inner list per prize group.
	/// </summary>
	private List<dfControl> _difficultySpriteGroupPanel = new List<dfControl>(3);
	private List<dfControl> _difficultyLabelGroupPanel = new List<dfControl>(3);
	private List<dfControl> _prizeIconGroupPanel = new List<dfControl>(3);
	private List<dfControl> _prizeLabelGroupPanel = new List<dfControl>(3);
	private List<dfControl> _prizeSpriteGroupPanel = new List<dfControl>(3);
	private List<List<dfSprite>> _prizeSprizeList = new List<List<dfSprite>>(3);
	private List<List<dfLabel>> _prizeNameList = new List<List<dfLabel>>(3);
	private List<List<dfSprite>> _prizeNameBkgList = new List<List<dfSprite>>(3);
	private List<dfLabel> _prizeCountList = new List<dfLabel>(5);
	private List<dfSprite> _subLevelStarSpriteList = new List<dfSprite>(3);

	/// <summary>
	/// One control per drawn map, in MapConfigList order, so a map's list index is also its index
	/// here; ShowTutorial and UpdateGlobalStarBoxTween rely on that.
	/// </summary>
	private List<dfControl> _currentMainLevelControl = new List<dfControl>();
	/// <summary>
	/// Cards of the expanded map in tollgateList order; FoldSubLevel empties it.
	/// </summary>
	private List<dfControl> _currentSubLevelControl = new List<dfControl>();
	/// <summary>
	/// State of each visible difficulty slot, rebuilt by CreateSubPanel; UpdateSweepButtonStatus
	/// walks it to grey the sweep buttons.
	/// </summary>
	private List<TollgateState> _currentTollgateStates = new List<TollgateState>();

	private bool _isSweepPanelControlGot;
	/// <summary>
	/// ID of the difficulty chosen for the last sweep; ShowSweepResult reads its silver amount and
	/// name.
	/// </summary>
	private int _sweepTollgateID;

	private float _sweepScrollSpeed = 500f;
	/// <summary>
	/// Fight prizes of the last sweep flattened under keys "1", "2", ...; DisplayTianJiang passes
	/// it on when the sweep panel closes.
	/// </summary>
	private Dictionary<string, object> _sweepFightPrizeDict = new Dictionary<string, object>();
	/// <summary>
	/// One list of drops per sweep round, in round order; ShowNextSweepPrize renders entry n-1 for
	/// row n.
	/// </summary>
	private List<List<PrizeTable>> _sweepPrizeTableList = new List<List<PrizeTable>>();
	private dfButton _closeSweepButton;
	private dfPanel _sweepPanel;
	private dfScrollPanel _sweepScrollPanel;
	private dfTweenVector2 _sweepScrollTween;
	/// <summary>
	/// Height of each result row; ShowSweepResult adds 245 for every round.
	/// </summary>
	private List<float> _allRowHeight = new List<float>();
	private dfPanel _sweepScrollContainerPanel;
	private dfLabel _sweepTollgateName;
	/// <summary>
	/// While rows still fit, the y at which the next row comes to rest; it stops growing once rows
	/// overflow the scroll panel.
	/// </summary>
	private float _sweepNextDesination;
	/// <summary>
	/// Scroll offset already reached by the sweep scroll tween; each overflowing row tweens from
	/// here to here plus the overflow.
	/// </summary>
	private float _sweepScrollPos;
	/// <summary>
	/// One-based number of the row being shown; reset to 0 so the first increment gives row 1.
	/// </summary>
	private int _sweepNextShowIndex;
	private int _sweepSilverPrize;
	private int _sweepExpPrize;
	/// <summary>
	/// Start sets it to 0 for VIP levels whose service entry "29" is 1; GetSweepCD adds it to the
	/// last sweep timestamp.
	/// </summary>
	private long _sweepCD = 1 * 60 * 60;//一个小时
	/// <summary>
	/// Remaining cooldown in seconds; UpdateSweepCD lowers it once a second, and values of 0 or
	/// below count as no cooldown.
	/// </summary>
	private long _currentSweepCD;
	/// <summary>
	/// Price shown in the prompt that clears a running sweep cooldown.
	/// </summary>
	private int _flushCostGold = 10;

	private dfButton _closePanel;
	private dfPanel _rootPanel;

	private HeroModel _monsterCaptainModel;

	/// <summary>
	/// IDs of the open card's difficulties, indexed by difficulty. Index 0 decides attempt counts,
	/// strength cost and the name, while the prizes come from the last entry.
	/// </summary>
	private int[] _currentSubLeveIDs;

	void Start()
	{
		// ServiceData[1] maps a VIP level, as a string, to that level's service table. Entry "29"
		// equal to 1 removes the sweep cooldown.
		int vip=GameData.roleProperty.VipLevel;
		var d=GameData.ServiceData[1]as Dictionary<string,object>;
		var dvip=d[vip.ToString()]as Dictionary<string,object>;
		object sweepCdFree = dvip[29.ToString()];
		if(Convert.ToInt32(sweepCdFree)==1)
		{
			_sweepCD=0;
		}
		// Marks the screen as open until OnDestroy clears it.
		isInTollgateUIHandle = true;

		// Main-level controls are made with AddPrefab from this prefab, while cards and containers
		// come from PoolManager and go back to it.
		_mainLevelPrefab = ResourceManager.Instance.LoadResource("UIPanel/TollgatePanel/MainLevel") as GameObject;
		_subLevelPrefab = ResourceManager.Instance.LoadResource("UIPanel/TollgatePanel/SubLevel") as GameObject;
		_subLevelContainerPrefab = ResourceManager.Instance.LoadResource("UIPanel/TollgatePanel/SubLevelContainer") as GameObject;

		_subLevelPanel = transform.Find("SubLevelPanel").GetComponent<dfPanel>();
		_subLevelPanel.IsVisible = false;

		_closePanel = transform.Find("RootPanel/Close").GetComponent<dfButton>();
		_closePanel.Click += ClickEventHandler;
		_closePanel.Tag = ControlTagEnum.CloseTollgate;

		_storyPanel = transform.Find("StoryPanel").GetComponent<dfPanel>();

		_closeSubLevel = transform.Find("SubLevelPanel/ContentPanel/SpritePanel/CloseSubLevel").GetComponent<dfButton>();
		_closeSubLevel.Click += ClickEventHandler;
		_closeSubLevel.Tag = ControlTagEnum.CloseSubLevel;

		// One StringBuilder is reused for the paths; Length is set to 0 after each use because
		// AppendFormat appends to what is already there.
		var sb = new StringBuilder();
		var frontSpritePrefabLiteral = "SubLevelPanel/ContentPanel/SpritePanel/Difficulty{0}";
		var frontLabelPrefabLiteral = "SubLevelPanel/ContentPanel/LabelPanel/Difficulty{0}";
		// Visits Difficulty1 to Difficulty3; each button Tag is i - 1, so the handlers receive the
		// difficulties 0, 1 and 2 that index _currentSubLeveIDs.
		for (var i = 1; i <= 3 ; ++i)
		{
			sb.AppendFormat(frontSpritePrefabLiteral, i);
			var difficultyControl = transform.Find(sb.ToString()).GetComponent<dfControl>();
			_difficultySpriteGroupPanel.Add(difficultyControl);

			var fight = difficultyControl.Find("Fight") as dfButton;
			fight.Click += FightClickEventHandler;
			fight.Tag = i - 1;
			_fightButtons.Add(fight);

			var multiFight = difficultyControl.Find("MultiFight") as dfButton;
			multiFight.Click += MultiFightClickEventHandler;
			multiFight.Tag = i - 1;
			_multiFightButtons.Add(multiFight);

			var star = difficultyControl.Find("Star") as dfSprite;
			_subLevelStarSpriteList.Add(star);

			sb.Length = 0;

			sb.AppendFormat(frontLabelPrefabLiteral, i);
			var difficultyLabelControl = transform.Find(sb.ToString()).GetComponent<dfControl>();
			_difficultyLabelGroupPanel.Add(difficultyLabelControl);

			var silverCount = difficultyLabelControl.Find("SilverCount") as dfLabel;
			_fightSilverCount.Add(silverCount);

			var multiFightLabel = difficultyLabelControl.Find("MultiFightLabel") as dfLabel;
			_multiFightLabel.Add(multiFightLabel);

			sb.Length = 0;
		}

		_subLevelName = transform.Find("SubLevelPanel/ContentPanel/LabelPanel/SubLevelName").GetComponent<dfLabel>();
		_subLevelNameBkg = transform.Find("SubLevelPanel/ContentPanel/SpritePanel2/NameBkg").GetComponent<dfSprite>();
		_challengeCount = transform.Find("SubLevelPanel/ContentPanel/LabelPanel/Challenge/Count").GetComponent<dfLabel>();
		_consumeStrength = transform.Find("SubLevelPanel/ContentPanel/LabelPanel/StrengthConsume/Count").GetComponent<dfLabel>();
		sb.Length = 0;
		var prefabLiteral1 = "SubLevelPanel/ContentPanel/SpritePanel/PrizePanel{0}";
		var prefabLiteral2 = "SubLevelPanel/ContentPanel/LabelPanel/PrizePanel{0}";
		var prefabLiteral3 = "SubLevelPanel/ContentPanel/IconPanel/PrizePanel{0}";
		for (var i = 1; i <= 3; ++i)
		{
			sb.AppendFormat(prefabLiteral1, i);
			var prizeSpriteGroupControl = transform.Find(sb.ToString()).GetComponent<dfControl>();
			_prizeSpriteGroupPanel.Add(prizeSpriteGroupControl);
			sb.Length = 0;
			sb.AppendFormat(prefabLiteral2, i);
			var prizeLabelGroupControl = transform.Find(sb.ToString()).GetComponent<dfControl>();
			_prizeLabelGroupPanel.Add(prizeLabelGroupControl);
			sb.Length = 0;
			sb.AppendFormat(prefabLiteral3, i);
			var prizeIconGroupControl = transform.Find(sb.ToString()).GetComponent<dfControl>();
			_prizeIconGroupPanel.Add(prizeIconGroupControl);

			var sprizeList = new List<dfSprite>();
			var nameList = new List<dfLabel>();
			var nameBkgList = new List<dfSprite>();
			// Slots missing from the prefab are skipped, so an inner list may hold fewer than
			// three controls; CreateSubPanel indexes the name and background lists by the icon
			// list's count, so all three must have the same length.
			for (var j = 1; j <= 3; j++)
			{
				var prizeGoodsIcon = prizeIconGroupControl.Find("Prize" + j) as dfSprite;
				if (prizeGoodsIcon != null)
				{
					sprizeList.Add(prizeGoodsIcon);
				}

				var nameLabel = prizeLabelGroupControl.Find("Prize" + j) as dfLabel;
				if (nameLabel != null)
				{
					nameList.Add(nameLabel);
				}

				var nameBkg = prizeSpriteGroupControl.Find("Sprite" + j) as dfSprite;
				if (nameBkg != null)
				{
					nameBkgList.Add(nameBkg);
				}
			}
			_prizeSprizeList.Add(sprizeList);
			_prizeNameList.Add(nameList);
			_prizeNameBkgList.Add(nameBkgList);
			sb.Length = 0;
		}

		_subLevelStar = transform.Find("SubLevelPanel/ContentPanel/SpritePanel2/StarMask/StarBkg/Star").GetComponent<dfTiledSprite>();
		_subLevelStarBkg = transform.Find("SubLevelPanel/ContentPanel/SpritePanel2/StarMask/StarBkg").GetComponent<dfTiledSprite>();

		_subLevelMapSprite = transform.Find("SubLevelPanel/ContentPanel/Map").GetComponent<dfTextureSprite>();
		// Computes the remaining cooldown and then counts it down every second, starting at once,
		// through UpdateSweepCD.
		GetSweepCD();
		InvokeRepeating("UpdateSweepCD", 0, 1);

		_flushCountPanel = transform.Find("SubLevelPanel/FlushCountPanel").GetComponent<dfPanel>();
		_flushCountLabel= transform.Find("SubLevelPanel/FlushCountPanel/Bkg/Count").GetComponent<dfRichTextLabel>();
		_ensureFlushButton = transform.Find("SubLevelPanel/FlushCountPanel/Bkg/Ensure").GetComponent<dfButton>();
		_cancelFlushButton = transform.Find("SubLevelPanel/FlushCountPanel/Bkg/Cancel").GetComponent<dfButton>();

		var darkGoldIcon=transform.Find("SubLevelPanel/FlushCountPanel/Bkg/Sprite").GetComponent<dfSprite>();
		// Shows the icon of object type 5, id 1090012, the same item whose count
		// ShowFlushCountPanel reports.
		CommonUtil.SetIcon(darkGoldIcon,5,1090012);

		_ensureFlushButton.Click += ClickEventHandler;
		_ensureFlushButton.Tag = ControlTagEnum.EnsureFlushCount;
		_cancelFlushButton.Click += ClickEventHandler;
		_cancelFlushButton.Tag = ControlTagEnum.CancelFlushCount;

		// star exchange control get
		_startExchangePanel = transform.Find("StarExchangePanel").GetComponent<dfPanel>();
		_closeStarExchange = transform.Find("StarExchangePanel/Close").GetComponent<dfButton>();
		_closeStarExchange.Click += ClickEventHandler;
		_closeStarExchange.Tag = ControlTagEnum.CloseStarExchange;

		_scrollPanel = transform.Find("RootPanel/Scroll").GetComponent<dfScrollPanel>();
		_rootPanel = transform.Find("RootPanel").GetComponent<dfPanel>();
		_sweepTollgateName = transform.Find("SubLevelPanel/SweepPanel/TollgateName").GetComponent<dfLabel>();

		// AddStoryPanel sets _needShowFightEndStory only when it finds matching story entries;
		// when it does, the tutorial waits for the story's ShowTutorial callback instead of
		// starting below.
		_needShowFightEndStory = false;
		if (isFromFightScene && isFightComplete && subLevelAlreadyPassed == false && requestSubLevelWin)
		{
			AddStoryPanel(tipChooseTollgateID);
		}
		// Must run before ShowTutorial and UpdateGlobalStarBoxTween, which both read
		// _currentMainLevelControl.
		ShowTollgateLevel();
		MainFrameUIHandle.Create(_rootPanel.gameObject, 2);

		if (!_needShowFightEndStory)
		{
			ShowTutorial();
		}

		// The four reply handlers; OnDestroy removes the same four.
		MsgHandler.RegistRequestFun(eMsgRequestType.eGame_ReChallenge, RecvGetMapPrizeData);
		MsgHandler.RegistRequestFun(eMsgRequestType.eGame_Sweep, RecvGetSweepData);
		MsgHandler.RegistRequestFun(eMsgRequestType.eGame_ResetFightTimes, RecvGetFlushSweepData);
		MsgHandler.RegistRequestFun(eMsgRequestType.eGame_ResetFightCount, this.RecvResetFightCount);


		AudioController.PlayFightingMusic();
		UpdateGlobalStarBoxTween();

		MysteriousBuisnessmanGoTO.Create(_rootPanel);
	}

	/// <summary>
	/// Sets up tutorial step 2 with six callbacks and five highlight targets. Target 3 reads the
	/// second map control, so at least two maps must be drawn. Target 4 is filled only when the
	/// card index is above 0 and the tutorial state is below 28. Callback 5 clicks the card at
	/// tipChooseTollgateIndex, so a map must be expanded by then. CheckSweepPanel calls this again
	/// after each sweep.
	/// </summary>
	void ShowTutorial()
	{
		Tutorial.CallbackFunc[] callbackFunc = new Tutorial.CallbackFunc[6];
		callbackFunc[0] = delegate(int _attr)
		{
			TollgateTag tag = new TollgateTag(LevelControlType.SubLevel, 1, 0, new int[] {1011});
			CreateSubPanel(tag);
		};
		callbackFunc[1] = delegate(int _attr)
		{
			TollgateTag tag = new TollgateTag(LevelControlType.SubLevel, 1, 1, new int[] {1021});
			CreateSubPanel(tag);
		};
		callbackFunc[2] = delegate(int _attr)
		{
			_scrollPanel.ScrollPosition = new Vector2(0, 0);
		};
		callbackFunc[3] = delegate(int _attr)
		{
			ShowStarExchange(1);
		};
		callbackFunc[4] = delegate(int _attr)
		{
			_scrollPanel.ScrollPositionChanged += RemoveHintWhenScrolled;
		};
		callbackFunc[5] = delegate(int _attr)
		{
			_currentSubLevelControl[tipChooseTollgateIndex].DoClick();
		};

		dfControl[] bTarget=new dfControl[5];
		bTarget[0] = _currentMainLevelControl[0].transform.Find("InfoPanel/StarBox").GetComponent<dfControl>();
		bTarget[1] = _currentMainLevelControl[0].transform.Find("InfoPanel/StarBoxTween").GetComponent<dfControl>();
		bTarget[2] = this.gameObject.GetComponent<dfControl>();
		bTarget[3] = this._currentMainLevelControl[1];
		if (tipChooseTollgateIndex > 0 && Tutorial.GetInstance().GetStateIndex() < 28)
		{
			bTarget[4] = this._currentSubLevelControl[tipChooseTollgateIndex];
		}
		
		Tutorial.GetInstance().ProcessTutorial(2, callbackFunc, null, bTarget);
		Tutorial.GetInstance().ProcessExtra(777, 2, null, null, null);
	}

	/// <summary>
	/// Subscribed by tutorial callback 4 and removed in CloseView; any scroll movement clears the
	/// current hint.
	/// </summary>
	void RemoveHintWhenScrolled(dfControl control, Vector2 vec)
	{
		if (_scrollPanel != null)
		{
			Tutorial.GetInstance().RemoveHint();
		}
	}

	/// <summary>
	/// The cleanup runs only in play mode. It removes the reply handlers and the control handlers
	/// added in Start, DrawMainLevel and ExpandMainLevel, then clears the pool that holds the cards
	/// and containers.
	/// </summary>
	void OnDestroy()
	{
		isInTollgateUIHandle = false;
		if (Application.isPlaying)
		{
			MsgHandler.UnRegistRequestFun(eMsgRequestType.eGame_ReChallenge, RecvGetMapPrizeData);
			MsgHandler.UnRegistRequestFun(eMsgRequestType.eGame_Sweep, RecvGetSweepData);
			MsgHandler.UnRegistRequestFun(eMsgRequestType.eGame_ResetFightTimes, RecvGetFlushSweepData);
			MsgHandler.UnRegistRequestFun(eMsgRequestType.eGame_ResetFightCount, this.RecvResetFightCount);

			_closeSubLevel.Click -= ClickEventHandler;
			for (var i = 0; i < 2; ++i)
			{
				_fightButtons[i].Click -= ClickEventHandler;
				_multiFightButtons[i].Click -= ClickEventHandler;
			}

			UnbindStarExchangeButton();
			UnbindSweepPanelEvent();

			for (var i = 0; i < _currentMainLevelControl.Count; ++i)
			{
				_currentMainLevelControl[i].Click -= OnClickMainLevel;
				_currentMainLevelControl[i].MouseDown -= OnMouseDownClickHandle;
				_currentMainLevelControl[i].MouseUp -= OnMouseUpEventHandle;
			}

			for (var i = 0; i < _currentSubLevelControl.Count; ++i)
			{
				_currentSubLevelControl[i].Click -= OnClickSubLevel;
				_currentSubLevelControl[i].MouseDown -= OnMouseDownClickHandle;
				_currentSubLevelControl[i].MouseUp -= OnMouseUpEventHandle;
			}

			PoolManager.Instance.ClearAllPooledObject();
		}
	}

	/// <summary>
	/// The button Tag holds the difficulty 0 to 2 set in Start.
	/// </summary>
	void FightClickEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
	{
		var difficulty = (int)control.Tag;
		RequestFight(difficulty);
	}

	void MultiFightClickEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
	{
		var difficulty = (int)control.Tag;
		RequestSweep(difficulty);
	}

	/// <summary>
	/// Routes the close and confirm buttons by the ControlTagEnum value stored in each Tag; the
	/// fight and sweep buttons use their own handlers.
	/// </summary>
	void ClickEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
	{
		var tag = (ControlTagEnum)(int)control.Tag;
		switch (tag)
		{
			case ControlTagEnum.CloseSubLevel:
				CloseSubPanel();
				break;
			case ControlTagEnum.CloseTollgate:
				CloseView();
				break;
			case ControlTagEnum.CloseStarExchange:
				CloseStarExchange();
				break;
			case ControlTagEnum.CloseSweepPanel:
				CloseSweepPanel();
				break;
			case ControlTagEnum.EnsureFlushCount:
				FlushFightCount();
				break;
			case ControlTagEnum.CancelFlushCount:
				HideFlushCountPanel();
				break;
		}
	}

	/// <summary>
	/// Asks the server to reset the attempts of the open card's first ID; RecvResetFightCount stops
	/// the wait started here.
	/// </summary>
	void FlushFightCount()
	{
		var tmp = new Dictionary<string, object>
		{
			{"tollgate_id", _currentSubLeveIDs[0]}
		};
		Network.SendCommonMsg(eMsgEventID.MSGEVENT_RESETFIGHTCOUNT, tmp);
		WaitUIHandle.Start(20);
	}

	/// <summary>
	/// Fills the localized template with the owned count of item 1090012.
	/// </summary>
	void ShowFlushCountPanel()
	{
		_flushCountPanel.IsVisible = true;
		var challengeTokenCount=GameData.GetItemCountByType(1090012);
		_flushCountLabel.Text = new StringBuilder()
			.AppendFormat(StrDict.GetStr("challenge_token_count"),challengeTokenCount)
			.ToString();
		_ensureFlushButton.Text = StrDict.GetStr("sure");
		_cancelFlushButton.Text = StrDict.GetStr("cancel");
	}

	void HideFlushCountPanel()
	{
		_flushCountPanel.IsVisible = false;
	}

	/// <summary>
	/// On failure only the wait ends and the panel stays open. On success the server's purchase
	/// count replaces the local one, which sets the price of the next purchase in CheckFightCount.
	/// </summary>
	void RecvResetFightCount(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop(false);
		var responseType=(eMsgResponseType)msg["response_type"].ToInt();
		if (responseType != eMsgResponseType.eResponse_Success)
		{
			return;
		}
		GameData.mapData.TollgateBuyCount = msg["today_buy_tollgate_count"].ToInt();
		HideFlushCountPanel();
		UpdateFightCount();
	}

	void CloseStarExchange()
	{		
		_startExchangePanel.IsVisible = false;
		Tutorial.GetInstance().ProcessTutorial(67);
	}

	/// <summary>
	/// Clears the static choice so the next opening picks its highlight again. In the main scene it
	/// just pops this view; otherwise it loads the Loading scene with the main scene as target.
	/// </summary>
	void CloseView()
	{
		lastChooseMapID = 0;
		lastChooseMapIndex = -1;
		tipChooseTollgateID = 0;
		tipChooseTollgateIndex = -1;
		AudioController.PlayDefaultMusic();
		_scrollPanel.ScrollPositionChanged -= RemoveHintWhenScrolled;

		if (Application.loadedLevelName == GameSceneDef.mainScene)
		{
			ViewController.DestroyView();
			return;
		}

		Globe.loadName = GameSceneDef.mainScene;
		Application.LoadLevel("Loading");
	}

	/// <summary>
	/// True when the player's map data has an entry for the map.
	/// </summary>
	public bool CanUseMap(int mainLevel)
	{	
		if(!GameData.mapData.MapList.ContainsKey(mainLevel))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Builds the card ID arrays on the first call for a map and caches them. A tollgateList with
	/// lists {a} and {b, c} gives two arrays, and DrawMainLevel sums their lengths to 3 as the
	/// map's maximum stars.
	/// </summary>
	public List<int[]> GetSubLevelList(int mainLevel)
	{
		if(!_subLevelDict.ContainsKey(mainLevel))
		{
			var subLevelList = new List<int[]>();
			var mapConfig = MapProperty.GetMapConfig (mainLevel);
			for(var i = 0; i < mapConfig.tollgateList.Count; ++i)
			{
				var subLevels = new int[mapConfig.tollgateList[i].list.Length];
				for(var j = 0; j < subLevels.Length; ++j)
				{
					subLevels [j] = mapConfig.tollgateList [i].list [j];
				}
				subLevelList.Add(subLevels);
			}

			_subLevelDict.Add(mainLevel, subLevelList);
		}

		return _subLevelDict[mainLevel];
	}

	/// <summary>
	/// Remaining = last sweep time + cooldown - server time. A sweep at T with the clock at T + 600
	/// and a 3600 s cooldown leaves 3000; an expired cooldown gives a negative value, which every
	/// check treats as none.
	/// </summary>
	void GetSweepCD()
	{
		_currentSweepCD = GameData.mapData.LastRushTime + _sweepCD - TimeUtil.GetServerStandardTimeStamp();
	}

	/// <summary>
	/// A successful reply clears both the stored sweep time and the local countdown, so the sweep
	/// buttons come back at once.
	/// </summary>
	void RecvGetFlushSweepData(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop(false);
		var responseType = (eMsgResponseType)msg["response_type"].ToInt();
		if (responseType != eMsgResponseType.eResponse_Success)
		{
			return;
		}

		GameData.mapData.LastRushTime = 0;
		_currentSweepCD = 0;
		UpdateSweepButtonStatus();
	}

	/// <summary>
	/// Sent when the player confirms the cooldown-clear prompt opened by RequestSweep; flag 1 goes
	/// with the rush request.
	/// </summary>
	void RequestFlushSweep()
	{
		var tmp = new Dictionary<string, object>
		{
			{"flag", 1}
		};
		Network.SendCommonMsg(eMsgEventID.MSGEVENT_RUSH_TOLLGATE, tmp);
		WaitUIHandle.Start(20);
	}

	/// <summary>
	/// Shows remaining/limit for the card's first ID: limit 3 with FightCount 1 gives "2/3". It
	/// indexes TollgateList directly, so the ID must be present.
	/// </summary>
	void UpdateFightCount()
	{
		var map = GameData.mapData.MapList[currentTollgateTag.MainLevel];
		var config = TollgateProperty.GetTollgateConfig(_currentSubLeveIDs[0]);
		var tollgate = map.TollgateList[_currentSubLeveIDs[0]];

		_challengeCount.Text = new StringBuilder().AppendFormat("{0}/{1}", config.fightLimit - tollgate.FightCount, config.fightLimit).ToString();
		UpdateSweepButtonStatus();
	}

	/// <summary>
	/// Returns true when the first ID has no entry or attempts remain. When none remain it always
	/// returns false and offers one of three things: the reset panel if the player owns item
	/// 1090012, a paid reset if the VIP allowance (service entry "40") exceeds today's purchases,
	/// or else a hint.
	/// </summary>
	bool CheckFightCount()
	{
		var result = true;
		var count = 0;
		var map = GameData.mapData.MapList[currentTollgateTag.MainLevel];
		var config = TollgateProperty.GetTollgateConfig(_currentSubLeveIDs[0]);
		if (map.TollgateList.ContainsKey(_currentSubLeveIDs[0]))
		{
			var tollgate = map.TollgateList[_currentSubLeveIDs[0]];
			count = config.fightLimit - tollgate.FightCount;
			if (count <= 0)
			{
				var consumableGoldCount=GameData.GetItemCountByType(1090012);
				if(consumableGoldCount>0)
				{
					ShowFlushCountPanel();
				}
				else
				{
					var preVipLevel = GameData.roleProperty.VipLevel;
					var consumableCount = GameData.ServiceData[1] as Dictionary<string, object>;
					var vipService = consumableCount[preVipLevel.ToString()] as Dictionary<string, object>;
					
					var vipAddCount=vipService[40.ToString()].ToInt();
					var todayRefreshCount=GameData.mapData.TollgateBuyCount;
					if(vipAddCount>todayRefreshCount)
					{
						MessageBoxUIHandle.ClickOK = FlushFightCount;
						// Today's purchase count picks the price: with two purchases made, the
						// prompt asks for 40.
						var diamondCost=buyTollgateChanceCost[todayRefreshCount];
						MessageBoxUIHandle.ShowCostTip("refresh_tollgate_chance", "tip_title" ,diamondCost);

						// ClickOK is set again once the frame ends, so FlushFightCount stays the
						// confirm action even if something later in this frame replaces it.
						StartCoroutine(delaySetFlushFightCount());
					}
					else
					{
						CommonUtil.DisplayHint(StrDict.GetStr("no_fight_count"));
					}

				}
				result = false;
			}
		}
		return result;
	}

	IEnumerator delaySetFlushFightCount()
	{
		yield return new WaitForEndOfFrame();
		MessageBoxUIHandle.ClickOK = FlushFightCount;
	}

	/// <summary>
	/// Requires fightCount × the first ID's strength cost. With a cost of 6 and 5 strength it fails
	/// and opens BuyItemUIHandle over the sub-level panel.
	/// </summary>
	bool CheckStrength(int fightCount=1)
	{
		var config = TollgateProperty.GetTollgateConfig(_currentSubLeveIDs[0]);
		if (GameData.roleProperty.Strength < fightCount * config.strenthConsume)
		{
			BuyItemUIHandle.Create(_subLevelPanel.gameObject, 1);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Runs the checks in a fixed order: player level 18, cooldown (offers a paid clear),
	/// low-strength warning, attempts left, strength for one fight. It sends the sweep only after
	/// every check passes.
	/// </summary>
	void RequestSweep(int difficulty, bool skipStrengthCheck = false)
	{
		if (GameData.PlayerLevel < 18)
		{
			var text = StrDict.GetStr("activity_less_level");
			CommonUtil.DisplayHint(new StringBuilder().AppendFormat(text, 18).ToString());
			return;
		}

		if (_currentSweepCD > 0)
		{
			var payToken = StrDict.GetStr("pay_flush_sweep");
			MessageBoxUIHandle.ShowCostTip(payToken, "tip_title", _flushCostGold);
			MessageBoxUIHandle.ClickOK = RequestFlushSweep;
			return;
		}

		// Warns only when strength is between 5 and 49. With 30 the prompt appears and confirming
		// re-enters with the check skipped; with 60 it passes; with 3 there is no prompt and
		// CheckStrength later decides.
		if (!skipStrengthCheck && GameData.roleProperty.Strength < 50 && GameData.roleProperty.Strength >= 5)
		{
			MessageBoxUIHandle.ShowMessageBox(StrDict.GetStr("tollgate_strength_insufficient"), "tip_title", string.Empty, string.Empty, 2, 1, 0, string.Empty, 0);
			MessageBoxUIHandle.ClickOK = () =>
			{
				RequestSweep(difficulty, true);
			};
			return;
		}

		// Stored before the remaining checks so ShowSweepResult can read the difficulty's silver
		// and name once the reply arrives.
		_sweepTollgateID = _currentSubLeveIDs[difficulty];

		if (!CheckFightCount())
		{
			return;
		}

		var count = 0;
		var map = GameData.mapData.MapList[currentTollgateTag.MainLevel];
		var config = TollgateProperty.GetTollgateConfig(_currentSubLeveIDs[0]);
		// A card whose first ID has no entry in the player's map data stops here without sending
		// anything.
		if (map.TollgateList.ContainsKey(_currentSubLeveIDs[0]))
		{
			var tollgate = map.TollgateList[_currentSubLeveIDs[0]];
			count = config.fightLimit - tollgate.FightCount;
			count = Mathf.Min(10, count);
			if (!CheckStrength(1))
			{
				return;
			}
		}
		else
		{
			return;
		}
		var tmp = new Dictionary<string, object>
		{
			{"tollgate_id", _currentSubLeveIDs[difficulty]}
		};
		Network.SendCommonMsg(eMsgEventID.MSGEVENT_SWEEP, tmp);
		WaitUIHandle.Start(20);
	}

	/// <summary>
	/// Looks up and binds the sweep controls only on the first call, then re-runs the tutorial
	/// check each time the sweep flow finishes.
	/// </summary>
	void CheckSweepPanel()
	{
		//神秘商人插入
		MysteriousBuisnessmanGoTO.Create(transform.Find("SubLevelPanel").GetComponent<dfControl>());

		if (_isSweepPanelControlGot == false)
		{
			_closeSweepButton = transform.Find("SubLevelPanel/SweepPanel/Close").GetComponent<dfButton>();
			_closeSweepButton.Tag = ControlTagEnum.CloseSweepPanel;

			_sweepPanel = transform.Find("SubLevelPanel/SweepPanel").GetComponent<dfPanel>();
			_sweepScrollPanel = transform.Find("SubLevelPanel/SweepPanel/PrizeScroll").GetComponent<dfScrollPanel>();
			_isSweepPanelControlGot = true;		
			_sweepScrollTween = _sweepScrollPanel.GetComponent<dfTweenVector2>();
			_sweepScrollContainerPanel = transform.Find("SubLevelPanel/SweepPanel/PrizeScroll/Panel").GetComponent<dfPanel>();
			BindSweepPanelEvent();
		}
		ShowTutorial();
	}

	/// <summary>
	/// Guarded by the lookup flag, so this does nothing until CheckSweepPanel has found the
	/// controls; UnbindSweepPanelEvent likewise does nothing in OnDestroy if the sweep panel was
	/// never opened.
	/// </summary>
	void BindSweepPanelEvent()
	{
		if (_isSweepPanelControlGot)
		{
			_closeSweepButton.Click += ClickEventHandler;
			_sweepScrollTween.TweenCompleted += SweepScrollTweenNotification;
		}
	}

	void UnbindSweepPanelEvent()
	{
		if (_isSweepPanelControlGot)
		{
			_closeSweepButton.Click -= ClickEventHandler;
			_sweepScrollTween.TweenCompleted -= SweepScrollTweenNotification;			
		}
	}

	void RecvGetSweepData(Dictionary<string, object> msg)
	{
		WaitUIHandle.Stop(false);
		ShowSweepResult(msg);
	}

	/// <summary>
	/// Shows the collected fight prizes through TianJiang first, with CheckSweepPanel as its
	/// callback; with nothing collected it goes straight to CheckSweepPanel.
	/// </summary>
	void DisplayTianJiang()
	{
		if (_sweepFightPrizeDict.Count > 0)
		{
			CallBackVoid cb = new CallBackVoid(CheckSweepPanel);
			TianJiang.CreateSearch(transform.Find("SubLevelPanel").gameObject, _sweepFightPrizeDict, cb, 1);
		}
		else
		{
			CheckSweepPanel();
		}
	}

	/// <summary>
	/// Closing the sweep panel runs a chain: level-up popup if the player levelled, then the prize
	/// display, then CheckSweepPanel. The panel itself is hidden at once.
	/// </summary>
	void CloseSweepPanel()
	{
		if (GameData.IsLevelUp)
		{		
			CallBackVoid cb = new CallBackVoid(DisplayTianJiang);
			PlayerLevelUp.Create(transform.Find("SubLevelPanel").gameObject.GetComponent<dfControl>(), cb);
		}
		else
		{
			DisplayTianJiang();
		}

		_sweepPanel.IsVisible = false;
	}

	/// <summary>
	/// A failed reply leaves everything as it was. On success the sweep time is set to server time
	/// now, so the full cooldown starts again, and the row state is reset before the result is
	/// built.
	/// </summary>
	void ShowSweepResult(Dictionary<string, object> msg)
	{
		var responseType = (eMsgResponseType)msg["response_type"].ToInt();
		if (responseType != eMsgResponseType.eResponse_Success)
		{
			return;
		}

		GameData.mapData.LastRushTime = TimeUtil.GetServerStandardTimeStamp();
		GetSweepCD();

		UpdateFightCount();

		CheckSweepPanel();
		_sweepPanel.IsVisible = true;
		this._sweepPrizeTableList.Clear();
		_sweepFightPrizeDict.Clear();

		_allRowHeight.Clear();
		_sweepNextDesination = 0;
		_sweepScrollPos = 0;
		_sweepNextShowIndex = 0;
		_sweepScrollSpeed = 500f;

		var config = TollgateProperty.GetTollgateConfig(_sweepTollgateID);
		_sweepSilverPrize = config.silver;
		_sweepTollgateName.Text = StrDict.GetTollgateName(_sweepTollgateID);

		// fight_prize_list holds rounds under "1".."n", each with entries under "1".."m"; they are
		// copied into one sequence, so rounds with 2 and 1 entries give keys "1", "2", "3".
		var fightPrizeList = msg["fight_prize_list"] as Dictionary<string, object>;
		var dictIndex = 1;

		for (int i = 1; i <= fightPrizeList.Count; ++i)
		{
			var tmp = fightPrizeList[i.ToString()].ToMsg();
			for (int j = 1; j <= tmp.Count; ++j)
			{
				_sweepFightPrizeDict.Add(dictIndex.ToString(), tmp[j.ToString()]);
				++dictIndex;
			}
		}

		// One PrizeTable list per round from monster_prize_list, built from object_type,
		// attach_type and attach_count.
		var resultList = msg["monster_prize_list"].ToMsg();
		for (int i = 1; i <= resultList.Count; ++i)
		{
			var monsterPrizeMsg = resultList[i.ToString()].ToMsg();
			var prizeTableList = new List<PrizeTable>();
			for (int j = 1; j <= monsterPrizeMsg.Count; ++j)
			{
				Dictionary<string, object> monsterPrize = monsterPrizeMsg[j.ToString()].ToMsg();


				var objectType = monsterPrize["object_type"].ToInt();
				var attachType = monsterPrize["attach_type"].ToInt();
				var attachCount = monsterPrize["attach_count"].ToInt();

				prizeTableList.Add(new PrizeTable(objectType, attachType, attachCount, 1));
			}
			_sweepPrizeTableList.Add(prizeTableList);
		}

		// Every row is 245 high, so five rounds give a 1225-high container.
		int panelHeight = 0;
		for (var i = 0; i < _sweepPrizeTableList.Count; ++i)
		{
			panelHeight += 245;
			_allRowHeight.Add(245);
		}

		// Input is turned off and the container emptied before the chain starts. The first
		// ShowNextSweepPrize call begins it, and each finished row tween or scroll tween calls
		// SweepScrollTweenNotification for the next row until all rounds are shown.
		_sweepScrollPanel.IsInteractive = false;
		_sweepScrollPanel.ScrollPosition = Vector2.zero;
		_sweepScrollContainerPanel.Height = panelHeight;
		_sweepScrollContainerPanel.RemoveAllControl();

		ShowNextSweepPrize();
	}

	public void SweepScrollTweenNotification(dfTweenPlayableBase sender)
	{
		ShowNextSweepPrize();
	}

	/// <summary>
	/// Pre-increments, so the row number is 1-based and also picks the round icon "sweep1",
	/// "sweep2" and so on.
	/// </summary>
	void ShowNextSweepPrize()
	{
		++_sweepNextShowIndex;
		if (_sweepNextShowIndex > _sweepPrizeTableList.Count)
		{
			return;
		}
		var row = _sweepScrollContainerPanel.AddPrefab("UIPanel/TollgatePanel/SweepResult");
		var icon = row.Find("FightRound") as dfSprite;
		icon.SpriteName = "sweep" + _sweepNextShowIndex;

		var expCount = row.Find("ExpNum") as dfLabel;

		var moneyCount = row.Find("Money") as dfLabel;
		moneyCount.Text = _sweepSilverPrize.ToString();

		var sweepPrizeItem = row.GetComponent<SweepPrizeItem>();
		var dropItem = _sweepPrizeTableList[_sweepNextShowIndex - 1];

		var expValue = 0;
		if (dropItem.Count > 0)
		{
			row.Find("NoTrophy").IsVisible = false;

			// Walks backwards so RemoveAt does not skip entries; entries with objectType 14 are
			// taken out of the drop list and their attachCount goes to the ExpNum label. With
			// several such entries, the one with the lowest index is assigned last and wins.
			var lastValidIndex = dropItem.Count - 1;
			for (var i = lastValidIndex; i >= 0; --i)
			{
				if (dropItem[i].objectType == 14)
				{
					expValue = dropItem[i].attachCount;
					dropItem.RemoveAt(i);
				}
			}

			// Five slots, Item1 to Item5; drops beyond the fifth are not shown. The entry is
			// captured in table on each pass so each icon's click shows its own item.
			for (var i = 0; i <= 4; ++i)
			{
				var icons = row.transform.Find("ItemPrize/Item" + (i + 1)).GetComponent<dfSprite>();
				var numLabel = row.transform.Find("ItemPrize/Num" + (i + 1)).GetComponent<dfLabel>();
				if (i >= dropItem.Count)
				{
					numLabel.IsVisible = false;
					icons.IsVisible = false;
				}
				else
				{
					var table = dropItem[i];
					CommonUtil.SetIcon(icons, dropItem[i].objectType, dropItem[i].attachType);
					numLabel.Text = dropItem[i].attachCount.ToString();
					numLabel.SetColor32(255, 176, 52, 255);
					icons.Click+=(sender,args)=>
					{
						CommonUtil.ShowInfo(table.objectType,table.attachType);
					};
				}
			}
		}
		else
		{
			row.Find("NoTrophy").IsVisible = true;
			row.Find("ItemPrize").IsVisible = false;
		}


		expCount.Text = expValue.ToString();

		float height = _allRowHeight[_sweepNextShowIndex - 1];

		// While a row still fits, it starts at the panel bottom and slides to _sweepNextDesination
		// in 0.2 s. Once it overflows, it is placed at its final y and the scroll advances by the
		// overflow. With a 500-high panel: row 1 rests at 0, row 2 at 245, row 3 is placed at 490
		// and scrolls 0 to 235, and row 4 is placed at 735 and scrolls 235 to 470.
		if (_sweepNextDesination + height > _sweepScrollPanel.Height)
		{
			row.RelativePosition = new Vector3(21, (_sweepNextShowIndex - 1) * height);
			var desPos = _sweepNextDesination + height - _sweepScrollPanel.Height;
			_sweepScrollTween.StartValue = new Vector2(0, _sweepScrollPos);
			_sweepScrollTween.EndValue = new Vector2(0, _sweepScrollPos + desPos);
			_sweepScrollPos += desPos;
			_sweepScrollTween.Play();
		}
		else
		{
			row.RelativePosition = new Vector3(21, _sweepScrollPanel.Height);
			sweepPrizeItem.SetTween(new Vector3(21, _sweepScrollPanel.Height, 0), new Vector3(21, _sweepNextDesination, 0), SweepScrollTweenNotification, 0.2f);
			_sweepNextDesination += height;
		}
	}

	/// <summary>
	/// Refuses Ban stages, missing attempts and missing strength. It then records what the fight
	/// needs on return (pass-effect flag, already-passed flag, requested ID and difficulty), sends
	/// the request and sets the fight-end callback.
	/// </summary>
	void RequestFight(int difficulty)
	{
		Debug.Log ("RequestFight: " + difficulty);
		var tollgate = _currentSubLeveIDs[difficulty];
		var map = lastChooseMapID;

		if (GetTollgateState(map, tollgate) == TollgateState.Ban)
		{
			CommonUtil.DisplayHint(StrDict.GetStr("tollgate_not_open2"));	
			return;
		}
		
		var config = TollgateProperty.GetTollgateConfig(tollgate);
		if (!CheckFightCount())
		{
			return;
		}

		if (!CheckStrength())
		{
			return;
		}

		var state = GetTollgateState(map, tollgate);

		canShowPassTollgate = false;
		MapConfig lastMapConfig = null;
		
		if (CsvConfigManager.MapConfigDict.TryGetValue(map, out lastMapConfig))
		{
			var count = lastMapConfig.tollgateList.Count;
			// The map's last card, first ID, not yet passed: a win here completes the map, so
			// FightBackAndCreate checks for the pass effect.
			if (count > 0 && tollgate == lastMapConfig.tollgateList[count - 1].list[0] && state == TollgateState.NotPass)
			{
				canShowPassTollgate = true;
			}
		}

		subLevelAlreadyPassed = (state == TollgateState.Pass);
			
		var tmp = new Dictionary<string, object>
		{
			{"tollgate_id", _currentSubLeveIDs[difficulty]}
		};
		requestTollgateID = _currentSubLeveIDs[difficulty];
		requestTollgateDifficulty = difficulty;
		Network.SendCommonMsg(eMsgEventID.MSGEVENT_TOLLGATE, tmp);
		WaitUIHandle.Start(20);

		FightHandle.endCallback = FightEndCallBack;
	}

	/// <summary>
	/// Reports the fight to the server; is_win is true only for result 1.
	/// </summary>
	void FightEndCallBack(int result, int fightID, int totalDamage, string skillSeries, FightController controller)
	{
		var tmp = new Dictionary<string, object>
		{
			{"tollgate_id", requestTollgateID},
			{"fight_id", fightID},
			{"skill_series", skillSeries},
			{"is_win", result == 1}
		};
		Network.SendCommonMsg(eMsgEventID.MSGEVENT_BATTLE, tmp);
	}

	/// <summary>
	/// When no static tag list exists yet, builds one MainLevel tag per map_list entry, numbered
	/// from 1, before the controls manager reads it.
	/// </summary>
	private void InitTollgateData()
	{
		_mapList = JSONConfigManager.GetArrayConfigData("map_list");
		if (TollgateControlsManager.currentControlsTag == null)
		{
			TollgateControlsManager.currentControlsTag = new List<TollgateTag>();
			for (int i = 1; i <= _mapList.Count; ++i)
			{
				TollgateControlsManager.currentControlsTag.Add(new TollgateTag(LevelControlType.MainLevel, i, 0));
			}
		}
		_controlsManager.SetControlList();
	}

	/// <summary>
	/// Destroys the captain model if one exists before hiding, the same step CreateSubPanel takes
	/// before reopening.
	/// </summary>
	private void CloseSubPanel()
	{		
		if (_monsterCaptainModel != null)
		{
			Destroy(_monsterCaptainModel.gameObject);
		}
		_subLevelPanel.IsVisible = false;
	}

	/// <summary>
	/// Fills the detail panel from the card's tag. The first ID decides name, colour, cost,
	/// attempts and background; the last ID decides the prizes. Each difficulty slot gets silver,
	/// fight-button grey state and star. The sweep buttons are then refreshed and tutorial step 3
	/// is offered.
	/// </summary>
	public void CreateSubPanel(TollgateTag tag)
	{		
		if(_monsterCaptainModel!=null)
		{
			Destroy(_monsterCaptainModel.gameObject);
		}

		_subLevelPanel.IsVisible = true;
		currentTollgateTag = tag;

		_currentSubLeveIDs = tag.SubLevelIDs;
		var tollgateConfig=TollgateProperty.GetTollgateConfig(_currentSubLeveIDs[0]);

		var tollgateState = GetTollgateState(tag.MainLevel, tag.SubLevelIDs[0]);
		switch (tollgateState)
		{
			case NordeRen.UI.Tollgate.TollgateState.Ban:

				_subLevelNameBkg.Color = new Color32(142, 142, 142, 1);
				break;
			case NordeRen.UI.Tollgate.TollgateState.NotPass:
				_subLevelNameBkg.Color = new Color32(142, 0, 0, 1);
				break;
			case NordeRen.UI.Tollgate.TollgateState.Pass:
				_subLevelNameBkg.Color = new Color32(51, 182, 0, 1);
				break;
		}

		var map = GameData.mapData.MapList[tag.MainLevel];
		var tollgateProperty = map.TollgateList[_currentSubLeveIDs[0]];
		var levelNameFrontStr = StrDict.GetTollgateName (_currentSubLeveIDs [0]);
		var sbName = new StringBuilder ();
		// Writes one character per line for a vertical label, so a three-character name becomes
		// "A\nB\nC\n".
		for (var i = 0; i < levelNameFrontStr.Length; ++i) {
			sbName.AppendFormat("{0}\n", levelNameFrontStr[i]);
		}
		_subLevelName.Text = sbName.ToString();
		_consumeStrength.Text = tollgateConfig.strenthConsume.ToString();
		_challengeCount.Text = new StringBuilder().AppendFormat("{0}/{1}", tollgateConfig.fightLimit - tollgateProperty.FightCount, tollgateConfig.fightLimit).ToString();
		_subLevelMapSprite.Texture = ResourceManager.Instance.LoadResource("Bkg/Tollgate/" + tollgateConfig.backgroundID) as Texture;

		// Prizes are read from the card's last ID, so a card with three difficulties shows the
		// third one's prize groups.
		var endIndex = _currentSubLeveIDs.Length;
		var prizeConfig = TollgateProperty.GetTollgatePrizeConfig(_currentSubLeveIDs[endIndex - 1]);
		var allPrizeItem = prizeConfig.allPrizeList;
	
		for (var j = 0; j < _prizeSprizeList.Count; ++j)
		{
			var sprizeList = _prizeSprizeList[j];
			var nameControlGroup = _prizeLabelGroupPanel[j];
			var spriteControlGroup = _prizeIconGroupPanel[j];
			var bkgControlGroup = _prizeSpriteGroupPanel[j];
			// The icon group is hidden first and shown again only for a group that has at least
			// one item; groups beyond the prize list show NoPrize instead.
			spriteControlGroup.IsVisible = false;
			if (j >= allPrizeItem.Count)
			{
				spriteControlGroup.IsVisible = false;
				nameControlGroup.Find("Prize1").IsVisible = false;
				nameControlGroup.Find("NoPrize").IsVisible = true;
				bkgControlGroup.Find("Sprite1").IsVisible = false;
			}
			else
			{
				nameControlGroup.Find("Prize1").IsVisible = true;
				nameControlGroup.Find("NoPrize").IsVisible = false;
				bkgControlGroup.Find("Sprite1").IsVisible = true;

				var prizeItem = allPrizeItem[j];
				if (prizeItem.Count > 0)
				{
					nameControlGroup.IsVisible = true;
					spriteControlGroup.IsVisible = true;
					bkgControlGroup.IsVisible = true;
					for (var i = 0; i < sprizeList.Count; ++i)
					{
						var spriteControl = sprizeList[i];
						var nameLabel = _prizeNameList[j][i];
						var nameBkgControl = _prizeNameBkgList[j][i];
						if (i >= prizeItem.Count)
						{
							spriteControl.IsVisible = false;
							nameLabel.IsVisible = false;
							nameBkgControl.IsVisible = false;
							continue;
						}
						
						
						var prize = prizeItem[i];
						spriteControl.IsVisible = true;
						nameLabel.IsVisible = true;
						nameBkgControl.IsVisible = true;
						spriteControl.Tag = prize;
						// Removing before adding keeps exactly one subscription however often the
						// panel is reopened.
						spriteControl.Click-=SpriteInfoEventHandle;
						spriteControl.Click+=SpriteInfoEventHandle;
						CommonUtil.SetIcon(spriteControl, prize.objectType, prize.attachType);
						nameLabel.Text=CommonUtil.GetObjectName(prize.objectType,prize.attachType);
						nameLabel.SetQualityColor(CommonUtil.GetQuality(prize.objectType,prize.attachType));
					}
				}
			}
		}

		var tollgatConfig = TollgateProperty.GetTollgateConfig(tag.SubLevelIDs[0]);
		// 44 px per difficulty: three IDs with two passed give a 132 px background and an 88 px
		// filled bar.
		_subLevelStarBkg.Width = tag.SubLevelIDs.Length * 44;

		var totalStar = 0;
		for (var i = 0; i < tag.SubLevelIDs.Length; ++i)
		{
			if (GetTollgateState(tag.MainLevel, tag.SubLevelIDs[i]) == TollgateState.Pass)
			{
				++totalStar;
			}
		}
		_subLevelStar.Width = totalStar * 44;

		_currentTollgateStates.Clear();
		// Slots past the card's ID count, or whose ID has no config, are hidden. Only shown slots
		// add a state, so UpdateSweepButtonStatus handles as many sweep buttons as there are shown
		// slots.
		for (var i = 0; i < 3; ++i)
		{
			if (i >= _currentSubLeveIDs.Length || TollgateProperty.CheckIsTollgateExist(_currentSubLeveIDs[i]) == false)
			{
				_difficultyLabelGroupPanel[i].IsVisible = false;
				_difficultySpriteGroupPanel[i].IsVisible = false;
			}
			else
			{
				_difficultyLabelGroupPanel[i].IsVisible = true;
				_difficultySpriteGroupPanel[i].IsVisible = true;
				var tollgateConfigDetail = TollgateProperty.GetTollgateConfig(_currentSubLeveIDs[i]);
				_fightSilverCount[i].Text = tollgateConfigDetail.silver.ToString();

				var state = GetTollgateState(tag.MainLevel, _currentSubLeveIDs[i]);
				_currentTollgateStates.Add(state);
				if (state == TollgateState.Ban)
				{
					_fightButtons[i].IsGray = true;
				}
				else
				{
					_fightButtons[i].IsGray = false;
				}

				if (state == TollgateState.Pass)
				{
					_subLevelStarSpriteList[i].SpriteName = "star";
				}
				else
				{
					_subLevelStarSpriteList[i].SpriteName = "star_bkg";
				}
			}
		}

		UpdateSweepButtonStatus();

		Tutorial.CallbackFunc[] callbackFunc = new Tutorial.CallbackFunc[2];
		callbackFunc[0] = delegate(int _attr) 
		{
			RequestFight(0);
		};

		callbackFunc[1] = delegate(int _attr) 
		{
			transform.Find("SubLevelPanel/ContentPanel/SpritePanel/Difficulty1/Fight").GetComponent<dfControl>().DoClick();
		};

		dfControl[] bTarget = new dfControl[1];
		bTarget[0] = transform.Find("SubLevelPanel/ContentPanel/SpritePanel/Difficulty1/Fight").GetComponent<dfControl>();
		Tutorial.GetInstance().ProcessTutorial(3, callbackFunc, null, bTarget);
	}

	/// <summary>
	/// Returns during a cooldown because UpdateSweepCD then owns the labels. The label shows
	/// min(10, remaining attempts), e.g. 3 stays 3 and 15 becomes 10. A button is grey for Ban or
	/// NotPass, or while the player is below level 18.
	/// </summary>
	void UpdateSweepButtonStatus()
	{
		if(_currentSweepCD>0)
		{
			return;
		}
		var count = 0;
		var map = GameData.mapData.MapList[currentTollgateTag.MainLevel];
		var config = TollgateProperty.GetTollgateConfig(_currentSubLeveIDs[0]);
		if (map.TollgateList.ContainsKey(_currentSubLeveIDs[0]))
		{
			var tollgate = map.TollgateList[_currentSubLeveIDs[0]];
			count = config.fightLimit - tollgate.FightCount;
		}
		var rushCount=Mathf.Min(10,count);

		for (var i = 0; i < _currentTollgateStates.Count; ++i)
		{
			if (_multiFightButtons[i] == null)
			{
				break;
			}

			if (_currentTollgateStates[i] == TollgateState.Ban || _currentTollgateStates[i] == TollgateState.NotPass)
			{
				_multiFightLabel[i].Text = new StringBuilder().AppendFormat(StrDict.GetStr("con_challenge"), rushCount).ToString();
				_multiFightButtons[i].IsGray = true;
			}
			else
			{
				_multiFightLabel[i].Text = new StringBuilder().AppendFormat(StrDict.GetStr("con_challenge"), rushCount).ToString();
				if (GameData.PlayerLevel < 18)
				{
					_multiFightButtons[i].IsGray = true;
				}
				else
				{
					_multiFightButtons[i].IsGray = false;
				}
			}
		}
	}

	/// <summary>
	/// Called every second. It lowers the cooldown and shows it as HH:MM:SS: 3725 s gives hour 1,
	/// rest 125, minute 2, second 5, shown as "01:02:05". Once the cooldown reaches 0 or below, it
	/// restores normal labels, but only while the sub-level panel is visible.
	/// </summary>
	void UpdateSweepCD()
	{
		if (_currentSweepCD > 0)
		{
			--_currentSweepCD;

			var hour = _currentSweepCD / 3600;
			var restSecond = _currentSweepCD - hour * 3600;
			var minute = restSecond / 60;
			restSecond -= minute * 60;
			var second = restSecond;

			var builder = new StringBuilder();
			builder.AppendFormat("{0:D2}:{1:D2}:{2:D2}", hour, minute, second);

			if (_subLevelPanel != null)
			{
				for (var i = 0; i < _multiFightButtons.Count; ++i)
				{
					_multiFightLabel[i].Text = builder.ToString();
					_multiFightButtons[i].IsGray = true;
				}
			}
		}
		else
		{
			if (_subLevelPanel != null && _subLevelPanel.IsVisible)
			{
				UpdateSweepButtonStatus();
			}
		}
	}

	/// <summary>
	/// Looks up the three tiers' controls on the first call only; each tier has three prize slots
	/// with a count label and an extra overlay sprite.
	/// </summary>
	void CheckIsControlGot()
	{
		if (_isStarPanelControlGot == false)
		{
			_lowPrizeSpriteList = new List<dfSprite>();
			_lowPrizeCountLabelList = new List<dfLabel>();
			_lowDebrisSpriteList = new List<dfSprite>();
			_midPrizeSpriteList = new List<dfSprite>();
			_midPrizeCountLabelList = new List<dfLabel>();
			_midDebrisSpriteList = new List<dfSprite>();
			_highPrizeSpriteList = new List<dfSprite>();
			_highPrizeCountLabelList = new List<dfLabel>();
			_highDebrisSpriteList = new List<dfSprite>();
			for (var i = 1; i <= 3; ++i)
			{
				var lowSprite = transform.Find("StarExchangePanel/Bkg/Exchange1/Bkg/Sprite" + i).GetComponent<dfSprite>();
				_lowPrizeSpriteList.Add(lowSprite);
				var lowLabel = transform.Find("StarExchangePanel/Bkg/Exchange1/Bkg/Sprite" + i + "/Count").GetComponent<dfLabel>();
				_lowPrizeCountLabelList.Add(lowLabel);

				var lowDebris = lowSprite.Find("Sprite") as dfSprite;
				_lowDebrisSpriteList.Add(lowDebris);

				var midSprite = transform.Find("StarExchangePanel/Bkg/Exchange2/Bkg/Sprite" + i).GetComponent<dfSprite>();
				_midPrizeSpriteList.Add(midSprite);
				var midLabel = transform.Find("StarExchangePanel/Bkg/Exchange2/Bkg/Sprite" + i + "/Count").GetComponent<dfLabel>();
				_midPrizeCountLabelList.Add(midLabel);
				var midDebris = midSprite.Find("Sprite") as dfSprite;
				_midDebrisSpriteList.Add(midDebris);

				var highSprite = transform.Find("StarExchangePanel/Bkg/Exchange3/Bkg/Sprite" + i).GetComponent<dfSprite>();
				_highPrizeSpriteList.Add(highSprite);
				var highLabel = transform.Find("StarExchangePanel/Bkg/Exchange3/Bkg/Sprite" + i + "/Count").GetComponent<dfLabel>();
				_highPrizeCountLabelList.Add(highLabel);
				var highDebris = highSprite.Find("Sprite") as dfSprite;
				_highDebrisSpriteList.Add(highDebris);
			}

			_lowPrizeNeedStar = transform.Find("StarExchangePanel/Bkg/Exchange1/NeedStar").GetComponent<dfLabel>();
			_lowPrizeGetButton = transform.Find("StarExchangePanel/Bkg/Exchange1/Button").GetComponent<dfButton>();
			_lowPrizeGotTip = transform.Find("StarExchangePanel/Bkg/Exchange1/Got").GetComponent<dfSprite>();

			_midPrizeNeedStar = transform.Find("StarExchangePanel/Bkg/Exchange2/NeedStar").GetComponent<dfLabel>();
			_midPrizeGetButton = transform.Find("StarExchangePanel/Bkg/Exchange2/Button").GetComponent<dfButton>();
			_midPrizeGotTip = transform.Find("StarExchangePanel/Bkg/Exchange2/Got").GetComponent<dfSprite>();

			_highPrizeNeedStar = transform.Find("StarExchangePanel/Bkg/Exchange3/NeedStar").GetComponent<dfLabel>();
			_highPrizeGetButton = transform.Find("StarExchangePanel/Bkg/Exchange3/Button").GetComponent<dfButton>();
			_highPrizeGotTip = transform.Find("StarExchangePanel/Bkg/Exchange3/Got").GetComponent<dfSprite>();
			_isStarPanelControlGot = true;
		}
	}

	/// <summary>
	/// The Tag holds the tier's star threshold set by UpdateStarExchangeInfo. The star count is
	/// checked here before sending, and the reply's star_count picks the tier in
	/// RecvGetMapPrizeData.
	/// </summary>
	void ClickMapPrizeEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
	{
		var starRequest = (int)control.Tag;
		var map = GameData.mapData.MapList[_currentTapMapID];

		if (map.StarCount < starRequest)
		{
			CommonUtil.DisplayHint(StrDict.GetStr("no_enough_star"));
			return;
		}

		var tmp = new Dictionary<string, object>
		{
			{"map_id", _currentTapMapID},
			{"star_count", starRequest}
		};
		Network.SendCommonMsg(eMsgEventID.MSGEVENT_GET_MAP_PRIZE, tmp);
		WaitUIHandle.Start(20);
	}

	void BindStarExchangeButton()
	{
		if (_isStarPanelButtonBind == false)
		{
			_lowPrizeGetButton.Click += ClickMapPrizeEventHandler;
			_midPrizeGetButton.Click += ClickMapPrizeEventHandler;
			_highPrizeGetButton.Click += ClickMapPrizeEventHandler;
			_isStarPanelButtonBind = true;
		}
	}

	void UnbindStarExchangeButton()
	{
		if (_isStarPanelButtonBind)
		{
			_lowPrizeGetButton.Click -= ClickMapPrizeEventHandler;
			_midPrizeGetButton.Click -= ClickMapPrizeEventHandler;
			_highPrizeGetButton.Click -= ClickMapPrizeEventHandler;
			_isStarPanelButtonBind = false;
		}
	}

	/// <summary>
	/// For each tier, a claimed tier shows its Got sprite; otherwise the button shows with its
	/// threshold in Tag and is grey when stars are short. With thresholds 6/12/18 and 10 stars,
	/// only the low button is active.
	/// </summary>
	void UpdateStarExchangeInfo()
	{
		var mapConfig = MapProperty.GetMapConfig(_currentTapMapID);
		var mapProperty = GameData.mapData.MapList[_currentTapMapID];

		if (mapProperty.IsGetLowPrize)
		{
			_lowPrizeGotTip.IsVisible = true;
			_lowPrizeGetButton.IsVisible = false;
		}
		else
		{
			_lowPrizeGetButton.IsVisible = true;
			_lowPrizeGotTip.IsVisible = false;
			_lowPrizeGetButton.Tag = mapConfig.needStar[0];
			if (mapProperty.StarCount >= mapConfig.needStar[0])
			{
				_lowPrizeGetButton.IsGray = false;
			}
			else
			{
				_lowPrizeGetButton.IsGray = true;
			}
		}



		if (mapProperty.IsGetMidPrize)
		{
			_midPrizeGotTip.IsVisible = true;
			_midPrizeGetButton.IsVisible = false;
		}
		else
		{
			_midPrizeGotTip.IsVisible = false;
			_midPrizeGetButton.IsVisible = true;
			_midPrizeGetButton.Tag = mapConfig.needStar[1];
			if (mapProperty.StarCount >= mapConfig.needStar[1])
			{
				_midPrizeGetButton.IsGray = false;
			}
			else
			{
				_midPrizeGetButton.IsGray = true;
			}
		}



		if (mapProperty.IsGetHighPrize)
		{
			_highPrizeGotTip.IsVisible = true;
			_highPrizeGetButton.IsVisible = false;
		}
		else
		{
			_highPrizeGetButton.IsVisible = true;
			_highPrizeGotTip.IsVisible = false;
			_highPrizeGetButton.Tag = mapConfig.needStar[2];
			if (mapProperty.StarCount >= mapConfig.needStar[2])
			{
				_highPrizeGetButton.IsGray = false;
			}
			else
			{
				_highPrizeGetButton.IsGray = true;
			}
		}
		
		// Only tutorial states 19 and 20 start the delayed tutorial step.
		if (Tutorial.GetInstance().GetStateIndex() == 19 
			|| Tutorial.GetInstance().GetStateIndex() == 20)
		{
			StartCoroutine(TutorialCoroutine(mapProperty));
		}
		

	}

	/// <summary>
	/// After a 0.02 s delay, passes each tier's claimed flag as 1 or 0, along with the three
	/// buttons, the panel and its close button, to tutorial step 18.
	/// </summary>
	IEnumerator TutorialCoroutine(MapProperty mapProperty)
	{
		yield return new WaitForSeconds(0.02f);
		long[] attr = new long[3];
		attr[0] = mapProperty.IsGetLowPrize == true ? 1 : 0;
		attr[1] = mapProperty.IsGetMidPrize == true ? 1 : 0;
		attr[2] = mapProperty.IsGetHighPrize == true ? 1 : 0;

		dfControl[] bTarget = new dfControl[5];
		bTarget[0] = _lowPrizeGetButton;
		bTarget[1] = _midPrizeGetButton;
		bTarget[2] = _highPrizeGetButton;
		bTarget[3] = _startExchangePanel;
		bTarget[4] = _closeStarExchange;				
		Tutorial.GetInstance().ProcessTutorial(18, null, attr, bTarget);
	}

	/// <summary>
	/// _currentTapMapID is set before the unlock check, so it changes even when a locked map
	/// returns here without showing the panel. For each tier, prize slots beyond the list are
	/// hidden, and objectType 10 or 17 shows the slot's overlay sprite.
	/// </summary>
	void ShowStarExchange(int mapID)
	{
		var mapConfig = MapProperty.GetMapConfig(mapID);
		_currentTapMapID = mapID;

		if (!GameData.mapData.MapList.ContainsKey(mapID))
		{
			return;
		}
		
		_startExchangePanel.IsVisible = true;

		CheckIsControlGot();	
		BindStarExchangeButton();


		var map2 = GameData.mapData.MapList[mapID];

		_lowPrizeNeedStar.Text = mapConfig.needStar[0].ToString();
		for (var i = 0; i < 3; ++i)
		{
			if (i >= mapConfig.lowPrizeList.Count)
			{
				_lowPrizeSpriteList[i].IsVisible = false;
			}
			else
			{
				_lowPrizeSpriteList[i].IsVisible = true;
				var prize = mapConfig.lowPrizeList[i];
				_lowPrizeSpriteList[i].Tag = prize;
				_lowPrizeSpriteList[i].Click-=SpriteInfoEventHandle;
				_lowPrizeSpriteList[i].Click+=SpriteInfoEventHandle;
				CommonUtil.SetIcon(_lowPrizeSpriteList[i], mapConfig.lowPrizeList[i].objectType, mapConfig.lowPrizeList[i].attachType);
				_lowPrizeCountLabelList[i].Text = CommonUtil.TrasformSliverCount(mapConfig.lowPrizeList[i].attachCount.ToString());
				if (mapConfig.lowPrizeList[i].objectType == 10 || mapConfig.lowPrizeList[i].objectType == 17)
				{
					_lowDebrisSpriteList[i].IsVisible = true;
				}
				else
				{
					_lowDebrisSpriteList[i].IsVisible = false;
				}
			}
		}


		_midPrizeNeedStar.Text = mapConfig.needStar[1].ToString();
		for (var i = 0; i < 3; ++i)
		{
			if (i >= mapConfig.midPrizeList.Count)
			{
				_midPrizeSpriteList[i].IsVisible = false;
			}
			else
			{
				_midPrizeSpriteList[i].IsVisible = true;
				var prize = mapConfig.midPrizeList[i];
				_midPrizeSpriteList[i].Tag = prize;
				_midPrizeSpriteList[i].Click-=SpriteInfoEventHandle;
				_midPrizeSpriteList[i].Click+=SpriteInfoEventHandle;
				CommonUtil.SetIcon(_midPrizeSpriteList[i], mapConfig.midPrizeList[i].objectType, mapConfig.midPrizeList[i].attachType);
				_midPrizeCountLabelList[i].Text = CommonUtil.TrasformSliverCount(mapConfig.midPrizeList[i].attachCount.ToString());
				if (mapConfig.midPrizeList[i].objectType == 10 || mapConfig.midPrizeList[i].objectType == 17)
				{
					_midDebrisSpriteList[i].IsVisible = true;
				}
				else
				{
					_midDebrisSpriteList[i].IsVisible = false;
				}
			}
		}


		_highPrizeNeedStar.Text = mapConfig.needStar[2].ToString();
		// Sets the claim buttons for all three tiers, not only the high one, so its position
		// between the tier loops does not affect them.
		UpdateStarExchangeInfo();
		for (var i = 0; i < 3; ++i)
		{
			if (i >= mapConfig.highPrizeList.Count)
			{
				_highPrizeSpriteList[i].IsVisible = false;
			}
			else
			{
				_highPrizeSpriteList[i].IsVisible = true;
				var prize = mapConfig.highPrizeList[i];
				_highPrizeSpriteList[i].Tag = prize;
				_highPrizeSpriteList[i].Click-=SpriteInfoEventHandle;
				_highPrizeSpriteList[i].Click+=SpriteInfoEventHandle;
				CommonUtil.SetIcon(_highPrizeSpriteList[i], mapConfig.highPrizeList[i].objectType, mapConfig.highPrizeList[i].attachType);
				_highPrizeCountLabelList[i].Text = CommonUtil.TrasformSliverCount(mapConfig.highPrizeList[i].attachCount.ToString());
				if (mapConfig.highPrizeList[i].objectType == 10 || mapConfig.highPrizeList[i].objectType == 17)
				{
					_highDebrisSpriteList[i].IsVisible = true;
				}
				else
				{
					_highDebrisSpriteList[i].IsVisible = false;
				}
			}
		}
	}

	/// <summary>
	/// Only PrizeConfig tags open the info view; other tags are ignored.
	/// </summary>
	public void SpriteInfoEventHandle(dfControl sender, dfMouseEventArgs args)
	{
		var prize = sender.Tag as PrizeConfig;
		if (prize != null)
		{
			CommonUtil.ShowInfo(prize.objectType, prize.attachType);
		}
	}

	public void ClickStarBoxEventHandler(dfControl control, dfMouseEventArgs mouseEvent)
	{
		var mapID = (int)control.Tag;
		ShowStarExchange(mapID);
	}

	/// <summary>
	/// The returned star_count is matched against the thresholds in order, and the first match
	/// picks the prize list; no match shows an empty list. The wait ends whether or not the reply
	/// succeeded.
	/// </summary>
	public void RecvGetMapPrizeData(Dictionary<string, object> msg)
	{
		var response = (eMsgResponseType)msg["response_type"].ToInt();
		if (response == eMsgResponseType.eResponse_Success)
		{
			var prizeList = new List<PrizeTable>();
			var config = MapProperty.GetMapConfig(_currentTapMapID);
			var star = msg["star_count"].ToInt();

			var itemList = new List<PrizeConfig>();
			if (star == config.needStar[0])
			{
				itemList = config.lowPrizeList;
			}
			else if (star == config.needStar[1])
			{
				itemList = config.midPrizeList;
			}
			else if (star == config.needStar[2])
			{
				itemList = config.highPrizeList;
			}

			for (var i = 0; i < itemList.Count; ++i)
			{
				PrizeTable table = new PrizeTable();
				table.objectType = itemList[i].objectType;
				table.attachType = itemList[i].attachType;
				table.attachCount = itemList[i].attachCount;
				prizeList.Add(table);
			}

			CommonUtil.DisplayPrize(_startExchangePanel.gameObject, prizeList);
			UpdateStarExchangeInfo();
			UpdateStarBoxTween();
		}
		WaitUIHandle.Stop(false);
	}

	/// <summary>
	/// Creates a TollgateView root, pushes it on the view stack and instantiates the panel under
	/// it. The component's Start runs later, before its first update, so flags a caller sets after
	/// this returns are already in place when Start reads them.
	/// </summary>
	public static GameObject Create()
	{
		isFromFightScene = false;
		var viewObject = new GameObject("TollgateView");
		ViewController.pushStack(viewObject, null);
		var panelPrefab = ResourceManager.Instance.LoadResource("UIPanel/TollgatePanel/TollgatePanel");
		var panelObject = Instantiate(panelPrefab) as GameObject;
		panelObject.transform.parent = viewObject.transform;
		panelObject.AddComponent<TollgateUIHandle>();
		return panelObject;
	}

	/// <summary>
	/// Sets isFromFightScene after Create returns, which is still before the new component's Start
	/// reads it.
	/// </summary>
	public static void FightBackAndCreate()
	{
		var panelObject = Create();
		isFromFightScene = true;
		if (canShowPassTollgate)
		{
			var state = GetTollgateState(lastChooseMapID, requestTollgateID);
			if (state == TollgateState.Pass)
			{
				var effect = GameObjectExtensions.Create("Effect/_UIEffects/Effect_RWTG_C");
				effect.transform.parent = panelObject.transform;
				effect.transform.localPosition = new Vector3(0, 0, -0.5f);
			}
		}
		QuestUIHandle.PopComplete();
	}

	public void TipTollgate(dfSprite sprite)
	{
		if (_tollgateTipSprite != null)
		{
			_tollgateTipSprite.IsVisible = false;
		}
		sprite.IsVisible = true;
		_tollgateTipSprite = sprite;
	}

	/// <summary>
	/// Fills one card and returns true when the card took the highlight. Ban cards never do. When a
	/// target ID is set, only the card with that first ID does. Otherwise every NotPass card calls
	/// TipTollgate in turn, so the last one drawn keeps it.
	/// </summary>
	public bool DrawSubLevel(dfControl parent, TollgateTag tag)
	{
		var isTipTollgate = false;
		var tollgateName = parent.transform.Find("Labels/TollgateName").GetComponent<dfLabel>();
		tollgateName.Text = StrDict.GetTollgateName(tag.SubLevelIDs[0]);

		var config = TollgateProperty.GetTollgateConfig(tag.SubLevelIDs[0]);
		var bkg = parent.transform.Find("Bkg").GetComponent<dfTextureSprite>();
		bkg.Texture = ResourceManager.Instance.LoadResource("Bkg/Tollgate/t" + config.backgroundID) as Texture;

		var state = GetTollgateState(tag.MainLevel, tag.SubLevelIDs[0]);
		var mask = parent.transform.Find("Mask").GetComponent<dfSprite>();
		var frame = parent.transform.Find("Content/Frame").GetComponent<dfSprite>();
		var bossHead = parent.transform.Find("Content/BossHead").GetComponent<dfSprite>();
		var bossName = parent.transform.Find("Labels/BossName").GetComponent<dfLabel>();
		var frag = parent.transform.Find("Content/Frag").GetComponent<dfSprite>();
		var iconMask = parent.transform.Find("Content/IconMask").GetComponent<dfSprite>();
		var choose = parent.transform.Find("Content/Choose").GetComponent<dfSprite>();
		var typeLabel = parent.transform.Find("Labels/Type").GetComponent<dfLabel>();
		var typeBkg = parent.transform.Find("Content/TypeBkg").GetComponent<dfSprite>();
		var nameBkg = parent.transform.Find("Content/NameBkg").GetComponent<dfSprite>();
		var split = parent.transform.Find("Content/Split").GetComponent<dfSprite>();

		if (state == TollgateState.Ban)
		{
			mask.IsVisible = true;
			choose.IsVisible = false;
		}
		else
		{
			if (tipChooseTollgateID != 0)
			{
				if (tag.SubLevelIDs[0] == tipChooseTollgateID)
				{
					isTipTollgate = true;
					TipTollgate(choose);
				}
				else
				{
					choose.IsVisible = false;
				}
			}
			else if (GetTollgateState(tag.MainLevel, tag.SubLevelIDs[0]) == TollgateState.NotPass)
			{
				isTipTollgate = true;
				TipTollgate(choose);
			}
			else
			{
				choose.IsVisible = false;
			}
			mask.IsVisible = false;
		}

		// bossType 0 is a plain card; 1 and 2 choose the elite or boss sprites, colours and label;
		// any other value shows the frame with whatever sprite names the pooled card already had.
		if (config.bossType == 0)
		{
			frame.IsVisible = false;
			bossHead.IsVisible = false;
			frag.IsVisible = false;
			bossName.IsVisible = false;
			typeLabel.IsVisible = false;
			typeBkg.IsVisible = false;
			nameBkg.IsVisible = false;
			split.SpriteName = "split";
			iconMask.IsVisible = false;
			tollgateName.Color = new Color32(203, 168, 146, 255);
		}
		else
		{
			typeLabel.IsVisible = true;
			typeBkg.IsVisible = true;
			frame.IsVisible = true;
			nameBkg.IsVisible = true;
			if (config.bossType == 1)
			{
				frame.SpriteName = "elite_frame";
				typeBkg.SpriteName = "elite_tip";
				split.SpriteName = "elite_split";
				typeLabel.Color = new Color32(255, 176, 53, 255);
				tollgateName.Color = new Color32(255, 176, 53, 255);
				typeLabel.Text = StrDict.GetStr("eliteHZ");
			}
			else if (config.bossType == 2)
			{
				frame.SpriteName = "boss_frame";
				typeBkg.SpriteName = "boss_tip";
				split.SpriteName = "boss_split";
				typeLabel.Color = new Color32(255, 52, 157, 255);
				tollgateName.Color = new Color32(255, 52, 157, 255);
				typeLabel.Text = StrDict.GetStr("bossHZ");
			}
			bossHead.IsVisible = true;
			frag.IsVisible = true;
			bossName.IsVisible = true;
			bossName.Text = CommonUtil.GetObjectName(4, config.monsterCaptain);
			var captainConfig = CortegeProperty.GetCortegeConfig(config.monsterCaptain);
			bossName.SetQualityColor(captainConfig.quality);
			CommonUtil.SetIcon(bossHead, 4, config.monsterCaptain);
		}

		// Same 44 px-per-ID star bar as the detail panel, with the filled bar moved back to x 0.
		var starBkg = parent.transform.Find("Content/StarBkg").GetComponent<dfTiledSprite>();
		starBkg.Width = tag.SubLevelIDs.Length * 44;
		var passCount = 0;
		for (var i = 0; i < tag.SubLevelIDs.Length; ++i)
		{
			if (GetTollgateState(tag.MainLevel, tag.SubLevelIDs[i]) == TollgateState.Pass)
			{
				++passCount;
			}
		}
		var star = parent.transform.Find("Content/StarBkg/Star").GetComponent<dfTiledSprite>();
		star.Width = passCount * 44;
		star.RelativePosition = new Vector3(0, star.RelativePosition.y, star.RelativePosition.z);
		return isTipTollgate;
	}

	/// <summary>
	/// Press feedback: shows the control's ClickMask child while pressed; OnMouseUpEventHandle
	/// hides it. Controls without that child are ignored.
	/// </summary>
	public void OnMouseDownClickHandle(dfControl sender, dfMouseEventArgs args)
	{
		var clickMask = sender.transform.Find("ClickMask");
		if (clickMask != null)
		{
			var maskSprite = clickMask.GetComponent<dfSprite>();
			if (maskSprite != null)
			{
				maskSprite.IsVisible = true;
			}
		}
	}

	public void OnMouseUpEventHandle(dfControl sender, dfMouseEventArgs args)
	{
		var clickMask = sender.transform.Find("ClickMask");
		if (clickMask != null)
		{
			var maskSprite = clickMask.GetComponent<dfSprite>();
			if (maskSprite != null)
			{
				maskSprite.IsVisible = false;
			}
		}
	}

	/// <summary>
	/// Records the card as the highlight target before the level and Ban checks, so a refused click
	/// still changes the target. ExpandMainLevel calls this with null args for an automatic open.
	/// </summary>
	public void OnClickSubLevel(dfControl sender, dfMouseEventArgs args)
	{
		var tag = sender.Tag as TollgateTag;
		tipChooseTollgateID = tag.SubLevelIDs[0];
		tipChooseTollgateIndex = tag.SubLevelIndex;
		var config = TollgateProperty.GetTollgateConfig(tag.SubLevelIDs[0]);
		if (GameData.PlayerLevel < config.levelLimit)
		{
			CommonUtil.DisplayHint(StrDict.GetStr("not_enough_level"));
			return;
		}

		if (GetTollgateState(tag.MainLevel, tag.SubLevelIDs[0]) == TollgateState.Ban)
		{
			CommonUtil.DisplayHint(StrDict.GetStr("not_open"));
			return;
		}

		var chooseTransform = sender.transform.Find("Content/Choose");
		if (chooseTransform != null)
		{
			var choose = chooseTransform.GetComponent<dfSprite>();
			if (choose != null)
			{
				TipTollgate(choose);
			}
		}
		CreateSubPanel(tag);
	}

	#region
	private dfControl AddMainLevel(dfControl parent)
	{
		var mainLevelControl = parent.AddPrefab(_mainLevelPrefab) as dfControl;
		mainLevelControl.IsVisible = true;
		return mainLevelControl;
	}


	/// <summary>
	/// Returns true when the map is not in the player's data or its first stage's level is above
	/// the player's. ShowTollgateLevel stops after the first such map, so one locked map is shown
	/// at the end. Click and press handlers are added on every call.
	/// </summary>
	public bool DrawMainLevel(dfControl mainLevelControl, int index)
	{
		var doesRequireLevelNotComplete = false;
		var mapList = MapProperty.MapConfigList;
		var mapConfig = mapList[index];
		var mapID = mapConfig.id;
		mainLevelControl.Tag = index;
		mainLevelControl.Click += OnClickMainLevel;
		mainLevelControl.MouseDown += OnMouseDownClickHandle;
		mainLevelControl.MouseUp += OnMouseUpEventHandle;

		var mainLevelControlWidth = mainLevelControl.Width;

		var starBox = mainLevelControl.transform.Find("InfoPanel/StarBox").GetComponent<dfSprite>();
		starBox.Click += ClickStarBoxEventHandler;
		starBox.Tag = mapConfig.id;
		_currentMainLevelControl.Add(mainLevelControl);
		var starBoxTween = mainLevelControl.transform.Find("InfoPanel/StarBoxTween").GetComponent<dfTweenVector3>();
		var starGotTip = mainLevelControl.transform.Find("InfoPanel/GotStarPrize").GetComponent<dfSprite>();
		// The first control registered for a map ID is kept.
		if (_starBoxTweenDict.ContainsKey(mapID) == false)
		{
			_starBoxTweenDict.Add(mapID, starBoxTween);
			_starGotDict.Add(mapID, starGotTip);
		}
		// Up to tutorial state 19, the first map hides its star box and tween.
		if(Tutorial.GetInstance().GetStateIndex() <= 19 && index == 0)
		{
			starBox.IsVisible = false;
			starBoxTween.GetComponent<dfControl>().IsVisible = false;
		}
		

		var mapName = mainLevelControl.transform.Find("Name").GetComponent<dfLabel>();
		var frontStr = StrDict.GetMapName(mapID);
		var sb = new StringBuilder();
		for (var i = 0; i < frontStr.Length; ++i)
		{
			sb.AppendFormat("{0}\n", frontStr[i]);
		}
		mapName.Text = sb.ToString();

		var starCountLabel = mainLevelControl.transform.Find("StarCount").GetComponent<dfLabel>();

		var subLevelList = GetSubLevelList(mapID);

		// One star per ID: five cards with one ID and two with three give 11.
		var maxStar = 0;
		for (var i = 0; i < subLevelList.Count; ++i)
		{
			maxStar += subLevelList[i].Length;
		}
		if (_tollgateTotalStarCount.ContainsKey(mapID) == false)
		{
			_tollgateTotalStarCount.Add(mapID, maxStar);
		}

		var lockControl = mainLevelControl.transform.Find("Lock").GetComponent<dfSprite>();
		var button = mainLevelControl as dfButton;
		var infoPanel = mainLevelControl.transform.Find("InfoPanel").GetComponent<dfPanel>();
		var requireLevelControl = mainLevelControl.Find("RequireLevel") as dfLabel;
		var star = mainLevelControl.Find("GetStarLabel") as dfLabel;

		if (GameData.mapData.MapList.ContainsKey(mapID) == false)
		{
			lockControl.IsVisible = true;
			starCountLabel.IsVisible = false;
			star.IsVisible = false;
			starCountLabel.Text = new StringBuilder().AppendFormat("{0}/{1}", 0, maxStar).ToString();
			infoPanel.IsVisible = false;
			requireLevelControl.IsVisible = false;
			doesRequireLevelNotComplete = true;
		}
		else
		{
			var requireLevel=this.GetRequireLevel(mapID);
			if (GameData.PlayerLevel < requireLevel)
			{
				starCountLabel.IsVisible = false;
				star.IsVisible = false;
				lockControl.IsVisible = true;
				infoPanel.IsVisible = false;
				requireLevelControl.IsVisible = true;
				requireLevelControl.Text=new StringBuilder().AppendFormat(StrDict.GetStr("TollgateRequireLevel"),requireLevel).ToString();
				doesRequireLevelNotComplete = true;
			}
			else
			{
				requireLevelControl.IsVisible = false;
				var map = GameData.mapData.MapList[mapID];

				starCountLabel.IsVisible = true;
				star.IsVisible = true;
				lockControl.IsVisible = false;
				infoPanel.IsVisible = true;
				starCountLabel.Text = new StringBuilder().AppendFormat("{0}/{1}", map.StarCount, maxStar).ToString();
			}
		}

		return doesRequireLevelNotComplete;

	}

	/// <summary>
	/// Takes a card from the pool, parents it and matches this object's layer before adding it to
	/// the given container.
	/// </summary>
	private dfControl AddSubLevel(dfControl parent)
	{
		GameObject subPanel = PoolManager.Instance.GetPooledObject(_subLevelPrefab, true);

		subPanel.transform.parent = parent.transform;
		subPanel.layer = gameObject.layer;
		var tollgateControl = subPanel.GetComponent<dfControl>();
		tollgateControl.zindex = -1;
		parent.AddControl(tollgateControl);
		return tollgateControl;
	}

	/// <summary>
	/// Returns every card and the container to the pool, unhooks the card handlers, shows all map
	/// controls again and marks no map as expanded.
	/// </summary>
	public void FoldSubLevel(int index)
	{
		var controlCount = _currentSubLevelControl.Count;
		for (var i = 0; i < controlCount; ++i)
		{
			var tollgateControl = _currentSubLevelControl[i];
			PoolManager.Instance.RecyclePooledObject(tollgateControl.gameObject);
			tollgateControl.Parent.RemoveControl(tollgateControl);
			tollgateControl.Click -= OnClickSubLevel;
			tollgateControl.MouseDown -= OnMouseDownClickHandle;
			tollgateControl.MouseUp -= OnMouseUpEventHandle;
		}

		_currentSubLevelContainer.Parent.RemoveControl(_currentSubLevelContainer);
		PoolManager.Instance.RecyclePooledObject(_currentSubLevelContainer.gameObject);
		_currentSubLevelControl.Clear();
		for (var i = 0; i < _currentMainLevelControl.Count; ++i)
		{
			var mainControl = _currentMainLevelControl[i];
			mainControl.IsVisible = true;
		}
		_currentExpandMainLevel = 0;

	}

	private dfControl CreateSubLevelContainer(dfControl parent)
	{
		var subLevelContainer = PoolManager.Instance.GetPooledObject(_subLevelContainerPrefab, true);
		var control = subLevelContainer.GetComponent<dfControl>();

		subLevelContainer.transform.parent = parent.transform;
		subLevelContainer.layer = gameObject.layer;
		control.zindex = -1;
		_scrollPanel.AddControl(control);
		return control;
	}

	/// <summary>
	/// Toggles a map. A locked map shows a hint. Clicking a different map folds the open one and
	/// builds one card per tollgateList entry; clicking the expanded map folds it. Map and card
	/// scroll positions, z-order, auto-open, tutorial and star-box updates follow.
	/// </summary>
	private void ExpandMainLevel(int index)
	{
		var mapList = MapProperty.MapConfigList;
		var map = mapList[index];
		var mapID = map.id;
		if (GameData.mapData.MapList.ContainsKey(mapID) == false)
		{
			CommonUtil.DisplayHint(StrDict.GetStr("not_open"));
			return;
		}
		dfControl focusControl=null;
		var requireLevel=GetRequireLevel(mapID);
		if(GameData.PlayerLevel<requireLevel)
		{
			CommonUtil.DisplayHint(string.Format(StrDict.GetStr("requireLevelLimit"),requireLevel));
			return;
		}
		if (_currentExpandMainLevel != mapID)
		{
			if (_currentExpandMainLevel != 0)
			{
				FoldSubLevel(_currentExpandIndex);
			}

			var currentControl = _currentMainLevelControl[index];

			_currentSubLevelContainer = CreateSubLevelContainer(_scrollPanel);
			var subScrollControl = _currentSubLevelContainer.Find("Scroll") as dfScrollPanel;
			subScrollControl.NeedPassTouchArgs = true;
			var subLevelList = mapList[index].tollgateList;

			// The map control's width is the horizontal step per map, and 125 is the vertical step
			// per card.
			var subLevelControlHeight = currentControl.Width;
			var subLevelControlWidth = 125f;
			var subLevelCount = subLevelList.Count;

			var lastChooseTollgateIndex = -1;

			var subLevelContainerWidth = _currentSubLevelContainer.Width;
			var containerCount = subLevelList.Count;
			bool showNewestTollgate = true;
			for (var j = 0; j < containerCount; ++j)
			{
				var control = AddSubLevel(subScrollControl);
				control.IsVisible = true;
				// Consumes the auto-open request once, on the card at tipChooseTollgateIndex.
				if(isAutoOpenSubLevel&&tipChooseTollgateIndex==j)
				{
					focusControl=control;
					isAutoOpenSubLevel = false;
				}
				var tag = new TollgateTag(LevelControlType.SubLevel, mapID, j, subLevelList[j].list);
				var ret = DrawSubLevel(control, tag);
				if (ret)
				{
					lastChooseTollgateIndex = j;

				}

				var subLevelArray = subLevelList[j].list;
				// Stays true only while every ID of every card so far is Pass. At the end, true
				// means the whole map is passed, and the card list then scrolls to show its last
				// four cards.
				if (showNewestTollgate)
				{
					for (var k = 0; k < subLevelArray.Length; ++k)
					{
						var subLevelId = subLevelArray[k];
						if (GetTollgateState(mapID, subLevelId) != TollgateState.Pass)
						{
							showNewestTollgate = false;
							break;
						}
					}
				}

				control.Click += OnClickSubLevel;
				control.MouseDown += OnMouseDownClickHandle;
				control.MouseUp += OnMouseUpEventHandle;
				control.Tag = tag;
				_currentSubLevelControl.Add(control);
			}
			_currentExpandMainLevel = mapID;
			_currentExpandIndex = index;

			lastChooseMapID = mapID;
			lastChooseMapIndex = index;

			if (lastChooseTollgateIndex >= 0)
			{
				// With index 2, map width 200 and container width 400, x = max(0, 400 + 400 - 300)
				// = 500. The card scroll y = 125 × (highlight index - 2), so index 5 gives 375 and
				// keeps the highlighted card third from the top.
				var fullWidth = Mathf.Max(0, subLevelControlHeight * index + subLevelContainerWidth - 300);
				var displayPositionX = new Vector2(fullWidth, 0);
				// Positions are applied at the end of the frame by SetScrollPosition rather than
				// straight away.
				StartCoroutine(SetScrollPosition(_scrollPanel, displayPositionX + new Vector2(1, 0)));
				var displayPosition = new Vector2(0, Mathf.Max(0, subLevelControlWidth * (lastChooseTollgateIndex - 2)));
				StartCoroutine(SetScrollPosition(subScrollControl, displayPosition));
			}
			else
			{
				var displayPositionX = new Vector2(subLevelControlHeight * index, 0);
				StartCoroutine(SetScrollPosition(_scrollPanel, displayPositionX + new Vector2(1, 0)));
				if (showNewestTollgate)
				{
					var displayPosition = new Vector2(0, Mathf.Max(0, subLevelControlWidth * (containerCount - 4)));
					StartCoroutine(SetScrollPosition(subScrollControl, displayPosition));
				}
				else
				{
					subScrollControl.ScrollPosition = Vector2.zero;
				}
			}
		}
		else
		{
			// Same map clicked again: fold it and move the scroll by 1 px through the end-of-frame
			// setter.
			FoldSubLevel(index);
			StartCoroutine(SetScrollPosition(_scrollPanel, _scrollPanel.ScrollPosition + new Vector2(1, 0)));
		}

		// Renumbers the map controls in order and puts the card container right after the chosen
		// map's control.
		var zOrder = 0;
		for (var i = 0; i < _currentMainLevelControl.Count; ++i)
		{
			var mainControl = _currentMainLevelControl[i];
			mainControl.ZOrder = zOrder++;
			var mapID2 = mapList[i].id;
			if (lastChooseMapID == mapID2)
			{
				_currentSubLevelContainer.ZOrder = zOrder++;
			}
		}

		// Opens the target card only after the cards and positions are in place.
		if (focusControl != null)
		{
			OnClickSubLevel(focusControl, null);
		}

		// Tutorial state 703 highlights the first card.
		if (Tutorial.GetInstance().GetStateIndex() == 703)
		{
			dfControl[] bTarget = new dfControl[1];
			bTarget[0] = _currentSubLevelControl[0];
			Tutorial.GetInstance().ProcessTutorial(83, null, null, bTarget);
		}

		UpdateGlobalStarBoxTween();
	}

	private IEnumerator SetScrollPosition(dfScrollPanel panel, Vector2 scrollPosition)
	{
		yield return new WaitForEndOfFrame();
		panel.ScrollPosition = scrollPosition;
	}

	public void OnClickMainLevel(dfControl sender, dfMouseEventArgs args)
	{
		var index = (int)sender.Tag;
		ExpandMainLevel(index);
	}

	/// <summary>
	/// For each unlocked map, plays the star-box tween when some tier is reachable and unclaimed;
	/// otherwise stops and resets it, and shows the Got sprite only when all three tiers are
	/// claimed. Thresholds 6/12/18 with 13 stars and only the low tier claimed makes the tween
	/// play.
	/// </summary>
	public void UpdateStarBoxTween()
	{
		var mapConfigList = MapProperty.MapConfigList;
		for (var i = 0; i < mapConfigList.Count; ++i)
		{
			var mapID = mapConfigList[i].id;
			if (GameData.mapData.MapList.ContainsKey(mapID))
			{
				var map = GameData.mapData.MapList[mapID];
				var starBoxTween = _starBoxTweenDict[mapID];
				var starGotTip = _starGotDict[mapID];
				starGotTip.IsVisible = false;
				if (map.StarCount >= mapConfigList[i].needStar[0] && !map.IsGetLowPrize ||
					map.StarCount >= mapConfigList[i].needStar[1] && !map.IsGetMidPrize ||
					map.StarCount >= mapConfigList[i].needStar[2] && !map.IsGetHighPrize)
				{
					starGotTip.IsVisible = false;
					if (!starBoxTween.IsPlaying)
					{
						starBoxTween.Play();
					}
				}
				else
				{
					starBoxTween.Stop();
					starBoxTween.Reset();
					if (map.IsGetLowPrize && map.IsGetMidPrize && map.IsGetHighPrize)
					{
						starGotTip.IsVisible = true;
					}
				}

			}
		}
		UpdateGlobalStarBoxTween();
	}

	/// <summary>
	/// Copies the expanded map's star-box state (index 0 before any expansion) to the panel-level
	/// InfoPanel: tween playing means the global tween plays; otherwise it stops and the Got sprite
	/// mirrors the map's.
	/// </summary>
	public void UpdateGlobalStarBoxTween()
	{
		var starBoxTween = _currentMainLevelControl[_currentExpandIndex].transform.Find("InfoPanel/StarBoxTween").GetComponent<dfTweenVector3>();
		var starGotTip = _currentMainLevelControl[_currentExpandIndex].transform.Find("InfoPanel/GotStarPrize").GetComponent<dfSprite>();

		var globalStarBoxTween = transform.Find("InfoPanel/StarBoxTween").GetComponent<dfTweenVector3>();
		var globalGetStarTip = transform.Find("InfoPanel/GotStarPrize").GetComponent<dfSprite>();

		if (starBoxTween.IsPlaying)
		{
			globalGetStarTip.IsVisible = false;
			globalStarBoxTween.Play();
		}
		else
		{
			globalStarBoxTween.Stop();
			globalStarBoxTween.Reset();
			globalGetStarTip.IsVisible = starGotTip.IsVisible;
		}
	}

	/// <summary>
	/// The level limit of the first ID in the map's first card.
	/// </summary>
	private int GetRequireLevel(int mapID)
	{
		var mapConfig=MapProperty.GetMapConfig(mapID);
		var tollgateConfig=TollgateProperty.GetTollgateConfig(mapConfig.tollgateList[0].list[0]);
		var requireLevel=tollgateConfig.levelLimit;
		return requireLevel;
	}

	/// <summary>
	/// Picks the highlight target, then draws maps until the first locked one, expands the map
	/// matching lastChooseMapID and refreshes the star boxes.
	/// </summary>
	public void ShowTollgateLevel()
	{
		FindCurrentTipTollgate();

		// Tutorial state 703 forces the target ID and clears the map choice, so the expand loop
		// below matches no map and nothing opens automatically.
		if (Tutorial.GetInstance().GetStateIndex() == 703)
		{
			tipChooseTollgateID = 2011;
			lastChooseMapID = 0;
		}

		var mapList = MapProperty.MapConfigList;
		for (var i = 0; i < mapList.Count; ++i)
		{
			var mainLevelControl = AddMainLevel(_scrollPanel);
			var levelNotOpenYet = DrawMainLevel(mainLevelControl, i);
			if (levelNotOpenYet)
			{
				break;
			}
		}

		for (var i = 0; i < mapList.Count; ++i)
		{
			var mapID = mapList[i].id;
			if (lastChooseMapID == mapID)
			{
				ExpandMainLevel(i);
				break;
			}
		}

		UpdateStarBoxTween();
	}

	/// <summary>
	/// With a previous choice in an unlocked map, moves the highlight to the next card when the
	/// current card's first ID is passed and the next one's is not. Without a choice, takes the
	/// first map whose next map is missing or level-gated (or the last map), then its first NotPass
	/// card, or its last card.
	/// </summary>
	private void FindCurrentTipTollgate()
	{
		var mapConfigList = MapProperty.MapConfigList;
		if (lastChooseMapID != 0)
		{
			var mapIsExist = GameData.mapData.MapList.ContainsKey(lastChooseMapID);
			if (mapIsExist)
			{
				var subLevelList = mapConfigList[lastChooseMapIndex].tollgateList;
				if (tipChooseTollgateIndex >= 0)
				{
					if (tipChooseTollgateIndex < subLevelList.Count - 1)
					{
						var preTollgateID = subLevelList[tipChooseTollgateIndex].list[0];
						var currentTollgateID = subLevelList[tipChooseTollgateIndex + 1].list[0];
						if (GetTollgateState(lastChooseMapID, preTollgateID) == TollgateState.Pass &&
							GetTollgateState(lastChooseMapID, currentTollgateID) == TollgateState.NotPass)
						{
							++tipChooseTollgateIndex;
							tipChooseTollgateID = subLevelList[tipChooseTollgateIndex].list[0];
						}
					}
					else if (tipChooseTollgateIndex == subLevelList.Count - 1)
					{
						var nextMapExist = GameData.mapData.MapList.ContainsKey(lastChooseMapID + 1);
						if (nextMapExist)
						{
							var nextSubLevelList = mapConfigList[lastChooseMapID].tollgateList;
							if (GetTollgateState(lastChooseMapID, nextSubLevelList[0].list[0]) == TollgateState.NotPass)
							{
								++lastChooseMapID;
								++lastChooseMapIndex;
								tipChooseTollgateIndex = 0;
								tipChooseTollgateID = subLevelList[0].list[0];
							}
						}
					}

				}

			}
		}
		else
		{
			// With maps 1 and 2 unlocked and map 3 missing, the loop stops at index 1 and picks
			// map 2.
			for (var i = 0; i < mapConfigList.Count; ++i)
			{
				var mapID = mapConfigList[i].id;
				if (i >= mapConfigList.Count - 1)
				{
					lastChooseMapID = mapID;
					lastChooseMapIndex = i;
					break;
				}

				var nextMapID = mapConfigList[i + 1].id;
				var nextLevelLimit = GetRequireLevel(nextMapID);
				var mapIsExist = GameData.mapData.MapList.ContainsKey(nextMapID);
				if (!mapIsExist || GameData.PlayerLevel < nextLevelLimit)
				{
					lastChooseMapID = mapID;
					lastChooseMapIndex = i;
					break;
				}
			}
			
			var subLevelList = mapConfigList[lastChooseMapIndex].tollgateList;
			for (var i = 0; i < subLevelList.Count; ++i)
			{
				if (i >= subLevelList.Count - 1)
				{
					tipChooseTollgateIndex = i;
					tipChooseTollgateID = subLevelList[i].list[0];
					break;
				}
				else
				{
					if (GetTollgateState(lastChooseMapID, subLevelList[i].list[0]) == TollgateState.NotPass)
					{
						tipChooseTollgateIndex = i;
						tipChooseTollgateID = subLevelList[i].list[0];
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Looks up stories for requestTollgateID and keeps only entries triggered by "PS"; if any
	/// remain it marks the story as pending and shows it after a short delay.
	/// </summary>
	private void AddStoryPanel(int tollgateID)
	{
		_storyPanel.IsInteractive = false;
		if (ShowStoryHandle.StoryConfigDict.ContainsKey(requestTollgateID))
		{
			var currentList = new List<ShowStoryConfig>();
			var configList = ShowStoryHandle.StoryConfigDict[requestTollgateID];
			for (var i = 0; i < configList.Count; ++i)
			{
				var config = configList[i];
				if (config.triggerConfig == "PS")
				{
					currentList.Add(config);
				}
			}

			if (currentList.Count > 0)
			{
				_storyPanel.IsInteractive = true;
				_needShowFightEndStory = true;
				StartCoroutine(DelayShowStory(currentList));
			}
		}
	}

	/// <summary>
	/// Waits 0.05 s, then shows the story in front with ShowTutorial as its end callback, so the
	/// tutorial Start skipped runs after the story.
	/// </summary>
	private IEnumerator DelayShowStory(List<ShowStoryConfig> currentList)
	{
		yield return new WaitForSeconds(0.05f);
		_storyPanel.IsInteractive = false;
		_storyPanel.BringToFront();
		ShowStoryHandle.ShowStory(currentList, _storyPanel, ShowTutorial);
	}
	#endregion

	/// <summary>
	/// Prepares the next opening to expand the given map and open the card holding the ID. It
	/// returns false when the map is not unlocked or the stage is Ban. The inner break only leaves
	/// the current card, so if the ID is in several cards the last one wins. A map ID not found in
	/// the config still sets auto-open and returns true.
	/// </summary>
	public static bool SetTargetTollgate(int requestMapID, int requestTollgateID)
	{
		Debug.Log("SetTargetTollgate requestMapID: " + requestMapID + " requestTollgateID: " + requestTollgateID);
		var mapConfigList = MapProperty.MapConfigList;
		for (var i = 0; i < mapConfigList.Count; ++i)
		{
			var mapID = mapConfigList[i].id;
			if (mapID == requestMapID)
			{
				var mapExist = GameData.mapData.MapList.ContainsKey(mapID);
				if (mapExist == false)
				{
					return false;
				}

				lastChooseMapID = mapID;
				lastChooseMapIndex = i;
				var state = GetTollgateState(mapID, requestTollgateID);
				if (state == TollgateState.Ban)
				{
					return false;
				}
				var subLevelList = mapConfigList[lastChooseMapIndex].tollgateList;
				for (var j = 0; j < subLevelList.Count; ++j)
				{
					var subLevels = subLevelList[j].list;
					for (var k = 0; k < subLevels.Length; ++k)
					{
						var subLevel = subLevels[k];
						if (subLevel == requestTollgateID)
						{
							tipChooseTollgateIndex = j;
							tipChooseTollgateID = subLevel;
							Debug.Log("SetTargetTollgate: " + tipChooseTollgateID);
							break;
						}
					}
				}
				break;
			}
		}

		isAutoOpenSubLevel = true;
		return true;
	}

	/// <summary>
	/// Ban for non-positive IDs, a missing map, a null list or a missing stage; otherwise Pass or
	/// NotPass from IsPassed.
	/// </summary>
	public static TollgateState GetTollgateState(int mainLevel, int subLevel)
	{
		if (subLevel <= 0 || mainLevel <= 0)
		{
			return TollgateState.Ban;
		}
		var mapExist = GameData.mapData.MapList.ContainsKey(mainLevel);
		if (mapExist == false)
		{
			return TollgateState.Ban;
		}

		var mapProperty = GameData.mapData.MapList[mainLevel];
		if (mapProperty.TollgateList == null)
		{
			return TollgateState.Ban;
		}

		var tollgateExist = mapProperty.TollgateList.ContainsKey(subLevel);
		if (!tollgateExist)
		{
			return TollgateState.Ban;
		}

		var tollgateProperty = mapProperty.TollgateList[subLevel];

		if (tollgateProperty.IsPassed)
		{
			return TollgateState.Pass;
		}

		return TollgateState.NotPass;
	}

	/// <summary>
	/// Same reset of the static choice that CloseView does.
	/// </summary>
	public static void ResetTollgateTip()
	{
		lastChooseMapID = 0;
		lastChooseMapIndex = -1;
		tipChooseTollgateID = 0;
		tipChooseTollgateIndex = -1;
	}
}
