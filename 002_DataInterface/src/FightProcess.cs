/*
 * Runs one whole fight scene as a Unity component. Start may play a real-time animation first;
 * FightProcessStart then builds the FightController, UI, story table and loot. Heroes walk into
 * place, and WaitForPerpareFight calls PrepareForFight to spawn the round's enemies and start the
 * countdown. FixedUpdate steps the controller each physics tick until it reports a result.
 * CurrentFightEnd and ProcessFightEnd then either finish through AllFightDone or advance
 * CurrentRound and move the group on. The flags _levelComplete, _needFight and _currentFightEnd
 * are shared by the coroutines, FixedUpdate and the public controls, and decide which of them act.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;

public class FightProcess : MonoBehaviour
{
    /// <summary>
    /// Attacking side taken from FightHandle.attackList in FightProcessStart; QuickFight also uses
    /// it to build its separate simulation controller.
    /// </summary>
    private List<HeroData> _allyData;
    /// <summary>
    /// One enemy group per round, indexed by CurrentRound. Its Count becomes MaxRound, and the last
    /// index marks the final round in ProcessFightEnd and OrganisePrize.
    /// </summary>
    private List<List<HeroData>> _allEnemyData;
    private HeroController allyHero;
    public FightController Controller
    {
        get { return _fightController; }
        set { _fightController = value; }
    }
    private bool _fightProcessOn = false;
    Dictionary<int, List<GameObject>> _loadedCharacter = new Dictionary<int, List<GameObject>>();

    private bool _isPvP;
    /// <summary>
    /// Set once all fighting is over, by AllFightDone's caller chain or QuickFight. After that the
    /// countdown, FixedUpdate and the main block of PrepareForFight stop acting.
    /// </summary>
    private bool _levelComplete = false;
    /// <summary>
    /// True once the current round has a result, so FixedUpdate stops stepping; PrepareForFight
    /// clears it for the next round.
    /// </summary>
    private bool _currentFightEnd = false;
    /// <summary>
    /// Set by PrepareForFight and cleared by QuickFight; FightCountDown and FixedUpdate both
    /// require it.
    /// </summary>
    private bool _needFight = false;
    /// <summary>
    /// Set when a round ends while auto fight is off; TapAutoFight advances only while it is set.
    /// </summary>
    private bool _waitForGotoNext = false;
    private bool _pauseCountDown = false;
    private bool _currentRoundEnemyGenerated = false;
    /// <summary>
    /// Skill index queued by ClickMainHeroSkill, with -1 meaning no request. FixedUpdate consumes
    /// it on the next tick, so the request is applied inside the fight step.
    /// </summary>
    private int requestUseSpIndex = -1;
    /// <summary>
    /// Parallel to skillUseLog: each accepted skill use appends its index there and the tick count
    /// at that moment here. CallFightEnd joins both lists into one string.
    /// </summary>
    private List<int> skillUseTimeLog = new List<int>();
    private List<int> skillUseLog = new List<int>();
    /// <summary>
    /// Counts ticks across every round and is not reset in this class, unlike _loopCount, which
    /// PrepareForFight resets each round.
    /// </summary>
    private int skillLogLoopCount = 0;
    private FightResult _currentFightRes;
    private int _loopCount;
    /// <summary>
    /// Seconds left in the current round. FightCountDown decrements it, and PrepareForFight resets
    /// it per round according to fight type.
    /// </summary>
    private int _fightLeftTime = FightConfig.timePerRoundPVE;
    /// <summary>
    /// The round's starting time; CallFightEnd subtracts _fightLeftTime from it to get the time
    /// used.
    /// </summary>
    private int _totalFightTime;
    private FightController _fightController;
    private FightEventProcess _fightEventProcess;
    /// <summary>
    /// Reset to true for every round by CheckFightEvent and cleared only when the round's event
    /// handler says no preparation is needed. When it is false, PrepareForFight starts neither the
    /// countdown nor the enemies.
    /// </summary>
    private bool _needPerpareFight = true;
	private FightEventType _curentFightEventType;
    private IEventHandler _currentEventHandler;
    public IEventHandler CurrentEventHandler { get { return _currentEventHandler; } set { _currentEventHandler = value; } }

    /// <summary>
    /// show story
    /// </summary>
    private Dictionary<int, Dictionary<string, List<ShowStoryConfig>>> _currentStory = new Dictionary<int, Dictionary<string, List<ShowStoryConfig>>>();

    /// <summary>
    /// Maps ResourceID to the first hero controller registered with it; PrepareForFight ignores
    /// later heroes with the same ID.
    /// </summary>
    private Dictionary<int, HeroController> _resourceToHeroDict = new Dictionary<int, HeroController>();
    public Dictionary<int, HeroController> ResourceToHeroDict { get { return _resourceToHeroDict; } }

    public bool IsPvP
    {
        get { return _isPvP; }
        set { _isPvP = value; }
    }

    /// <summary>
    /// 当前是第几场战斗
    /// </summary>
    public int CurrentRound { get; set; }

    public bool IsSkipFight { get; set; }

    public int MaxRound { get; set; }

    public GameObject FightUI { get; set; }

    public FightUIHandle UIHandle { get; set; }
    public HashIDs AnimHashs{ get; set;}

    public FightSceneImpl CurrentFightScene { get; set; }

    public FightLog CurrentFightLog { get; set; }

    public bool HideFightUI { get; set; }

    public FightProcessEventHandler FightDoneHandler { get; set; }

    public FightProcessEventHandler GenerateEnemyEndHandler { get; set; }

    public bool IsFightShow { get; set; }

    public bool IsFirstSceneShow { get; set; }

    public bool IsProcessOn { get; set; }

    /// <summary>
    /// While true, FightCountDown still wakes every second but does not decrement the time.
    /// </summary>
    public bool PauseCountDown
    {
        get { return _pauseCountDown; }
        set
        {
            if (value != _pauseCountDown)
            {
                _pauseCountDown = value;
            }
        }
    }

    /// <summary>
    /// Guards GenerateEnemy so each round's enemies are created once; ProcessFightEnd clears the
    /// backing field for the next round.
    /// </summary>
    public bool CurrentRoundEnemyGenerated
    {
        get { return _currentRoundEnemyGenerated; }
        set
        {
            if (value != _currentRoundEnemyGenerated)
            {
                _currentRoundEnemyGenerated = value;
            }
        }
    }

    void Start()
    {
        FightConfig.DEBUG = false;
        // Game time runs at 1.2 for the whole fight; OnDestroy sets it back to 1.
        UnityEngine.Time.timeScale = 1.2f;
        TollgateUIHandle.isFightComplete = false;

        HeroBehavior.CurrentLootList.Clear();

        FightType currentFightType = (FightType)(FightHandle.fightType);
        _isPvP = FightHandle.isPVP;
        
        GameObject ani = GameObject.FindWithTag("GameController");
        if(ani != null)
        {
            AnimHashs = ani.GetComponent<HashIDs>();
        }
        
        bool haveStory = false;

        // An uncleared tollgate with a non-empty node list hands FightProcessStart to the
        // animation's callback. Every other case falls through to the direct call below.
        if(FightHandle.fightType == (int)FightType.tollgateFight && !IsCurrentTollgatePass())
        {
            Dictionary<int, List<RTNode>> rtnodeDict = RealTimeAnimation.RTNodeDict;
            if (rtnodeDict.ContainsKey(TollgateUIHandle.requestTollgateID))
            {
                List<RTNode> nodes = rtnodeDict[TollgateUIHandle.requestTollgateID];
                if(nodes.Count > 0)
                {
                    haveStory = true;
                    RealTimeAnimation.Instance.ShowRealTimeAnimation(nodes, null, null, (index, node) => {
                        FightProcessStart();
                    });
                }
            }
        }

        if(!haveStory)
        {
            FightProcessStart();
        }
        // Music and asynchronous loading start at once, even while the story animation is still
        // playing.
        AudioController.PlayFightingMusic();
        ResourceLoader.Instance.StartAsynLoad();
    }

    /// <summary>
    /// The fight log and config helper are set as statics on FightController before the controller
    /// instance is created. FightCalculate is seeded from FightHandle.fightSeed before any fight
    /// step runs.
    /// </summary>
    void FightProcessStart()
    {
        _fightEventProcess = gameObject.AddComponent<FightEventProcess>();
        _fightEventProcess.Init(this);

        CurrentFightLog = new FightLog();

        FightController.FightLog = CurrentFightLog;
        FightController.ConfigHelper = FightConfigHelper.Instance;

        ViewController.ClearStack();

        CurrentFightScene = gameObject.AddComponent<FightSceneImpl>();
        CurrentFightScene.AddToFightScene(gameObject);

        _allyData = FightHandle.attackList;
        _allEnemyData = FightHandle.defenceList;

        // Example: three enemy groups give MaxRound 3 and rounds 0, 1 and 2.
        MaxRound = _allEnemyData.Count;

        FightNumPool.Instance.InitNumPool();

        FightConfigHelper.Instance.ReadSkillConfig();

        RenderSettings.ambientLight = new Color(1f, 1f, 1f);

        FightCalculate.SetSeed(FightHandle.fightSeed);
        _levelComplete = false;

        // The controller's callbacks are wired before InitFightProcess, so they are in place
        // before any hero can start fighting.
        _fightController = new FightController();
        _fightController.Init(_isPvP, CurrentFightScene);
        _fightController.InitMyList(_allyData);
        _fightController.MainHeroStartFight = MainHeroStartFight;
        _fightController.AnyoneDead = AnyoneDeadHander;
        _fightController.AnyoneStartFight = AnyoneStartFight;
        _fightController.MainHeroFirstAttackEnd = MainHeroFirstAttackEnd;

        FightController.CurrentFightType = FightHandle.fightType;

        // Stories load for uncleared tollgates; for other fight types they load only when
        // IsFirstSceneShow is set.
        if (FightHandle.fightType == (int)FightType.tollgateFight)
        {
            if (!IsCurrentTollgatePass())
            {
                GetCurrentStory();
            }
        }
        else
        {
            if (IsFirstSceneShow)
            {
                GetCurrentStory();
            }
        }

        InitFightProcess();

        gameObject.AddComponent<FightEndMsg>();

        // Loot is attached to the enemy HeroData after InitFightProcess. In manyi and escort
        // fights, the current group has already been passed to InitEnemyList by then.
        OrganisePrize();
    }

    void InitFightProcess()
    {
        CreateFightUI();

        // The first enemy's TypeID in the current group picks the NPC config to add, and an
        // unmatched TypeID keeps the initial ID. Enemies are generated at once, and preparation
        // follows after 0.5 s with no walk-in.
        if (FightHandle.fightType == (int)FightType.manyiFight)
        {
            int enemyID = 401111005;
            switch(_allEnemyData[CurrentRound][0].TypeID)
            {
                case 401111001:
                    enemyID = 401111005;
                    break;
                case 401111002:
                    enemyID = 401111006;
                    break;
                case 401111003:
                    enemyID = 401111007;
                    break;
                case 401111004:
                    enemyID = 401111008;
                    break;
                case 401111009:
                    enemyID = 401111010;
                    break;
            }
            HeroData manyiNPCConfig = FightEventProcess.GetEventNPCConfig(enemyID);
            _fightController.AddManYiNPC(manyiNPCConfig);
            GenerateEnemy();
            StartCoroutine(WaitForPerpareFight(0.5f));
        }
        else if (FightHandle.fightType == (int)FightType.escortFight)
        {
            GenerateEnemy();
            StartCoroutine(WaitForPerpareFight(0.5f));
        }
        else
        {
            // Other fight types place the allies at the entry point and walk them to the round's
            // start position; PrepareForFight runs after the walk time.
            InitMyStartPosition();
            MyGroupForward();
        }
    }

    void CreateFightUI()
    {
        if (!HideFightUI)
        {
            FightUIHandle.Create();
        }
        // UIHandle is initialised only if it has been set by this point. The controller receives
        // whatever value it holds, including null.
        if (UIHandle != null)
        {
            UIHandle.InitFightUI();
            UIHandle.InitSkill(_fightController.MainHero);
        }

        _fightController.FightUI = UIHandle;
    }

    /// <summary>
    /// 整合战利品
    /// 1:根据人数概率分配每组20%的可堆叠物品，剩余的给最后一组
    /// 2:不可堆叠物品按概率分给最后一组敌人
    /// </summary>
	void OrganisePrize()
	{
		// Splits the prize table into single-unit stackable entries and whole non-stackable
		// entries. A stackable item entry with attachCount 3 becomes three entries of count 1.
		// Heroes, equipment, gems, jobs and non-stackable items stay whole, and other object types
		// are assigned to no one.
		List<FightLoot> prizeTable = FightHandle.prizeTableList;

		if(prizeTable!=null && prizeTable.Count > 0)
		{
			for(int i = 0; i < _allEnemyData.Count; i++)
			{
				List<HeroData> everyEnemy = _allEnemyData[i];
				for(int j = 0; j < everyEnemy.Count; j++)
				{
					// Every enemy's Loot is replaced with a fresh list only when a prize table
					// exists; otherwise existing Loot is left untouched.
					everyEnemy[j].Loot = new List<FightLoot>();
				}
			}

			List<FightLoot> nonStackFightLoot = new List<FightLoot>();
			List<FightLoot> stackFightLoot = new List<FightLoot>();

			for(int i = 0; i < prizeTable.Count; i++){
				if(prizeTable[i].objectType == (int)PrizeType.Item)
				{
					ItemConfig itemConfig = ItemProperty.GetItemConfig(prizeTable[i].attachType);
					if(itemConfig.canStack != 1)
					{
						nonStackFightLoot.Add(prizeTable[i]);
					}
					else
					{
						FightLoot temp = prizeTable[i];
						for(int j = 0; j < temp.attachCount; j++)
						{
							stackFightLoot.Add(new FightLoot(temp.objectType, temp.attachType, 1, 1));
						}
					}
				} 
				else if(prizeTable[i].objectType == (int)PrizeType.Hero || prizeTable[i].objectType == (int)PrizeType.Equipment
				        || prizeTable[i].objectType == (int)PrizeType.Gem || prizeTable[i].objectType == (int)PrizeType.Job)
				{
					nonStackFightLoot.Add(prizeTable[i]);
				}
			}
			
			int enemyGroupCount = _allEnemyData.Count;
			int stackNumStart = 0;
			int stackNumEnd = 0;

			for(int i = 0; i < enemyGroupCount; i++)
			{
				List<HeroData> everyEnemy = _allEnemyData[i];
				float chanceGet = 1f / everyEnemy.Count;
				// Every group but the last takes 20% of all stackable units, rounded down, and the
				// last group takes whatever remains. Example: 12 units and 3 groups give slices
				// [0,2), [2,4) and [4,12).
				int totalGold = (int)(stackFightLoot.Count * 0.2f);
				stackNumStart = stackNumEnd;

				if(i == enemyGroupCount - 1)
				{
					stackNumEnd = stackFightLoot.Count;
				} 
				else
				{
					stackNumEnd = stackNumStart + totalGold;
				}

				//assign stackable loot
				if(stackNumEnd > stackNumStart && everyEnemy.Count > 0)
				{
					// Enemies in turn take the next unit with chance 1/groupSize. The loop stops
					// once one unit or fewer remains in the slice, and the remainder goes to the
					// group's first enemy. Example: a slice of 2 with a hit on enemy 1 gives it
					// unit 0, then stops, and unit 1 goes to enemy 0.
					for(int j = 0; j < everyEnemy.Count; j++ )
					{
						if(stackNumStart >= stackNumEnd - 1) break;
						float randomChance = UnityEngine.Random.Range(0f, 1f);
						if(randomChance <= chanceGet)
						{
							everyEnemy[j].Loot.Add(stackFightLoot[stackNumStart]);
							stackNumStart++;
						}
					}
					if(stackNumStart < stackNumEnd)
					{
						for(; stackNumStart < stackNumEnd; stackNumStart++)
						{
							everyEnemy[0].Loot.Add(stackFightLoot[stackNumStart]);
						}
						// The next group's slice always starts at stackNumEnd, so no unit is
						// handed out twice. A skipped slice (empty group or empty range) leaves
						// its units unassigned.
						stackNumStart = stackNumEnd;
					}
				}
			}

			// All non-stackable entries go to the final group by the same draw. Each enemy can
			// receive at most one entry by chance, and every remaining entry lands on that group's
			// first enemy.
			if(nonStackFightLoot.Count > 0)
			{
				int nonStackNumStart = 0;
				int nonStackNumEnd = nonStackFightLoot.Count;

				List<HeroData> everyEnemy = _allEnemyData[_allEnemyData.Count - 1];
				float chanceGet = 1f / everyEnemy.Count;

				for(int j = 0; j < everyEnemy.Count; j++ )
				{
					if(nonStackNumStart >= nonStackNumEnd - 1) break;
					float randomChance = UnityEngine.Random.Range(0f, 1f);
					if(randomChance <= chanceGet)
					{
						everyEnemy[j].Loot.Add(nonStackFightLoot[nonStackNumStart]);
						nonStackNumStart++;
					}
				}
				if(nonStackNumStart < nonStackNumEnd)
				{
					for(; nonStackNumStart <= nonStackNumEnd - 1; nonStackNumStart++)
					{
						//assign to first one
						everyEnemy[0].Loot.Add(nonStackFightLoot[nonStackNumStart]);
					}
				}
			}
        }

        // Empties the shared prize list so a later fight does not see these entries again.
        FightHandle.prizeTableList.Clear();
    }

    /// <summary>
    /// Wakes once per second for as long as the coroutine runs, but counts down only during an
    /// active, unpaused round. Reaching zero calls AllFightDone, which ends the whole fight rather
    /// than just this round. _currentFightRes keeps whatever the last FixedUpdate tick produced.
    /// </summary>
    IEnumerator FightCountDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            if(!_levelComplete && _needFight && !_pauseCountDown)
            {
                _fightLeftTime--;
                if(UIHandle != null)
                {
                    UIHandle.SetCountDownTime(_fightLeftTime);
                }
                if(_fightLeftTime <= 0)
                {
                    _currentFightEnd = false;
                    AllFightDone(_fightController);
                }
            }
        }
    }

    void OnDestroy()
    {
        UnityEngine.Time.timeScale = 1;
    }

    public void GenerateEnemy(GenerateEnemyDef enemyDef = null)
    {
        // Only the first call per round creates enemies. With a def, a non-null OverwriteEnemy
        // replaces the round's group, and PreEnter is passed through.
        if (!this._currentRoundEnemyGenerated)
        {
            this._currentRoundEnemyGenerated = true;
            if (enemyDef == null)
            {
                _fightController.InitEnemyList(_allEnemyData[CurrentRound]);
            }
            else
            {
                _fightController.InitEnemyList(enemyDef.OverwriteEnemy != null ? enemyDef.OverwriteEnemy : _allEnemyData[CurrentRound], enemyDef.PreEnter);
            }
        }
    }

    /// <summary>
    /// 初始化我方起始位置
    /// </summary>
    private void InitMyStartPosition()
    {
        Vector3 startPoint;

        startPoint.x = FightConfig.startEnterPos[0];
        startPoint.y = FightConfig.startEnterPos[1];
        startPoint.z = FightConfig.startEnterPos[2];

        // Slot offsets are chosen by ally count, with manyi and escort fights using the fixed
        // manyiGroup layout instead.
        var relativePosList = FightController.GetCurrentGourpDef(_fightController.MyList.Count);
        if (FightHandle.fightType == (int)FightType.manyiFight || FightHandle.fightType == (int)FightType.escortFight)
        {
            relativePosList = FightConfig.manyiGroup;
        }
        // Each ally is activated and placed at startEnterPos plus the offset for its index in
        // MyList.
        for (int i = 0; i < _fightController.MyList.Count; i++)
        {
            //ally objects initialize
            var hero = (HeroBehavior) _fightController.MyList[i].Behavior;
            if (hero != null)
            {
                hero.SetActive(true);
                hero.transform.position = new Vector3(startPoint.x + relativePosList[i].x,
                                                    startPoint.y + relativePosList[i].y,
                                                    startPoint.z + relativePosList[i].z);
            }
        }
    }

    /// <summary>
    /// 检查当前关卡是否已通关
    /// </summary>
    /// <returns></returns>
    public bool IsCurrentTollgatePass()
    {
        // Returns false for any non-tollgate fight and whenever the map or tollgate entry is
        // missing; otherwise it returns the stored IsPassed flag. The map is looked up by
        // currentTollgateTag.MainLevel, and the tollgate by requestTollgateID.
        FightType currentFightType = (FightType)(FightHandle.fightType);

        if (currentFightType != FightType.tollgateFight)
        {
            return false;
        }

        bool canPass = false;
        if (GameData.mapData.MapList.ContainsKey(TollgateUIHandle.currentTollgateTag.MainLevel))
        {
            MapProperty map = GameData.mapData.MapList[TollgateUIHandle.currentTollgateTag.MainLevel];
            if (map.TollgateList.ContainsKey(TollgateUIHandle.requestTollgateID))
            {
                TollgateProperty tollgate = map.TollgateList[TollgateUIHandle.requestTollgateID];
                canPass = tollgate.IsPassed;
            }
        }

        return canPass;
    }

    private void PrepareForFight()
    {
        // The round's event handler is started first, even when preparation is skipped for this
        // round.
        if (_currentEventHandler != null)
        {
            _currentEventHandler.StartProcess();
        }
        if (_needPerpareFight && !_levelComplete)
        {
            // Started by name so CurrentFightEnd can stop it with StopCoroutine on the same
            // string.
            StartCoroutine("FightCountDown");
            _loopCount = 0;
            _currentFightEnd = false;
            _needFight = true;
            _currentFightRes = FightResult.Processing;
            IsProcessOn = true;
            GenerateEnemy();
            _fightController.Start();

            // The dictionary persists across rounds, so heroes from every round accumulate, and
            // each ResourceID keeps its first hero.
            for (int i = 0; i < Controller.AllList.Count; i++)
            {
                int resourceID = Controller.AllList[i].Data.ResourceID;
                if (!_resourceToHeroDict.ContainsKey(resourceID))
                {
                    _resourceToHeroDict.Add(resourceID, Controller.AllList[i]);
                }
            }

            if (GenerateEnemyEndHandler != null)
            {
                GenerateEnemyEndHandler();
            }
            // Defaults to the PvE limit; loop fights use timeLoopFight, and PvP fights use
            // timePerRoundPVP. _totalFightTime keeps the starting value for CallFightEnd.
            _fightLeftTime = FightConfig.timePerRoundPVE;
            if (FightHandle.fightType == (int)FightType.loopFight)
            {
                _fightLeftTime = FightConfig.timeLoopFight;
            }
            else if (_fightController.IsPvP)
            {
                _fightLeftTime = FightConfig.timePerRoundPVP;
            }
            _totalFightTime = _fightLeftTime;
            if (UIHandle != null)
            {
                UIHandle.FightStart();
            }
        }

        // For uncleared tollgate 1011 on round 1, the power bar is shown and the first ally's
        // power is filled to its maximum.
        if(FightHandle.fightType == (int)FightType.tollgateFight 
           && !IsCurrentTollgatePass()
           && TollgateUIHandle.requestTollgateID == 1011
           && CurrentRound == 1)
        {
            if(CurrentRound == 0)
            {
                UIHandle.FightPowerProgress.IsVisible = false;
            }
            else if(CurrentRound == 1)
            {
                UIHandle.FightPowerProgress.IsVisible = true;
                _fightController.MyList[0].CurrentPower = _fightController.MyList[0].MaxPower;
                UIHandle.UpdateHeroPowerLine(_fightController.MyList[0]);
            }
        }

        // The round display updates on every call, whether or not preparation ran.
        if (UIHandle != null)
        {
            UIHandle.UpdateFightRound();
        }
    }

    /// <summary>
    /// 我方上来之后重置站位
    /// </summary>
    private void MyGroupResetPosition()
    {
        // Walks the allies to round 0's start position and prepares for the fight after the walk
        // time.
        var time = MyGroupMoveToPosition(0);

        StartCoroutine(WaitForPerpareFight(time));
    }

    /// <summary>
    /// Each ally's target is the round's start point plus its slot offset. The ally with the
    /// shortest distance sets the time, at BaseMoveSpeed / 10 units per second, and every ally
    /// moves at distance/time so all arrive together. Example: shortest distance 4 at speed 20
    /// gives 2 s, so an ally 6 units away moves at 3. The returned time is the wait before
    /// preparation.
    /// </summary>
    private float MyGroupMoveToPosition(int round)
    {
        //双方切线坐标
        Vector3 Pa = FightConfigHelper.Instance.GetFightStartPos(round);

        //getRelativePosition
        var relativePosList = FightController.GetCurrentGourpDef(_fightController.MyList.Count);

        //起始坐标
        List<Vector3> dist = new List<Vector3>();

        for (int i = 0; i < _fightController.MyList.Count; i++)
        {
            var hero = (HeroBehavior) _fightController.MyList[i].Behavior;
            if (hero != null)
            {   
                dist.Add(new Vector3(Pa.x + relativePosList[i].x, Pa.y + relativePosList[i].y, Pa.z + relativePosList[i].z));
            }
        }

        float[] disArr = new float[_fightController.MyList.Count];
        //先计算哪个单位移动距离最短，然后用这个时间计算出所有单位的速度
        float maxDistance = 10000;
        int index = 0;
        for (int i = 0; i < _fightController.MyList.Count; i++)
        {
            var hero = (HeroBehavior) _fightController.MyList[i].Behavior;
            if (i < dist.Count)
            {
                var disVector = hero.transform.position - dist[i];
                var dis = disVector.magnitude;
                disArr[i] = dis;
                if (dis < maxDistance)
                {
                    index = i;
                    maxDistance = dis;
                }
            }
        }

        float maxTime = maxDistance / (_fightController.MyList[index].Data.BaseMoveSpeed / 10.00f);

        for (int i = 0; i < _fightController.MyList.Count; i++)
        {
            var behavoir = (HeroBehavior)_fightController.MyList[i].Behavior;

            if (behavoir != null)
            {
                // Allies whose target lies at a smaller z turn left for the walk and face right
                // again on arrival. All other allies walk as they already face.
                bool backWard = false;
                if (behavoir.transform.position.z > dist[i].z)
                {
                    backWard = true;
                }
                if (backWard)
                {
                    behavoir.FaceLeft();
                    behavoir.MoveToPosition(dist[i], disArr[i] / maxTime, () => 
                    {
                        if(behavoir != null)
                        behavoir.FaceRight();
                    });
                }
                else
                {
                    behavoir.MoveToPosition(dist[i], disArr[i] / maxTime, null);
                }
            }
        }

        return maxTime;
    }

    /// <summary>
    /// 我方上来之后移动站位
    /// </summary>
    private void MyGroupForward()
    {
        // Uses CurrentRound's start point. The event check runs before the wait, so
        // PrepareForFight sees the round's handler and its _needPerpareFight value.
        var time = MyGroupMoveToPosition(CurrentRound);

        CheckFightEvent();

        StartCoroutine(WaitForPerpareFight(time));
    }

    void CheckFightEvent()
    {
        // Only an uncleared tollgate with an event registered for this round can clear this flag
        // or install a handler.
        _needPerpareFight = true;
        if(FightHandle.fightType == (int)FightType.tollgateFight 
           && !IsCurrentTollgatePass()
           && _fightEventProcess.NeedProcess(TollgateUIHandle.requestTollgateID, CurrentRound))
        {
			_currentEventHandler = _fightEventProcess.InitFightEvent(TollgateUIHandle.requestTollgateID, CurrentRound);
			if(_currentEventHandler != null)
			{
				_needPerpareFight = _currentEventHandler.NeedPerpareFight();
	            _currentEventHandler.EventStartHandler = FightEventStart;
	            _currentEventHandler.EventEndHandler = FightEventEnd;
				_currentEventHandler.InitEvent();
            }
            else
            {
                Debug.LogError("can't get event handler");
            }
        }
    }

    //store current story if have
    void GetCurrentStory()
    {
        // IsFirstSceneShow selects the first-fight list instead of the per-tollgate entry. Configs
        // are grouped by fightRound, then by triggerConfig, and appended in list order.
        List<ShowStoryConfig> storyConfigList = null;
        if(IsFirstSceneShow)
        {
            storyConfigList = ShowStoryHandle.FirstFightStoryConfigList;
        }
        else
        {
            if(ShowStoryHandle.StoryConfigDict.ContainsKey(TollgateUIHandle.requestTollgateID))
            {
                storyConfigList = ShowStoryHandle.StoryConfigDict[TollgateUIHandle.requestTollgateID];
            }
        }

        if(storyConfigList != null)
        {
            for(int i = 0; i < storyConfigList.Count; i++)
            {
                if(_currentStory.ContainsKey(storyConfigList[i].fightRound))
                {
                    Dictionary<string, List<ShowStoryConfig>> roundConfigDict = _currentStory[storyConfigList[i].fightRound];
                    if(roundConfigDict.ContainsKey(storyConfigList[i].triggerConfig))
                    {
                        List<ShowStoryConfig> storyList = roundConfigDict[storyConfigList[i].triggerConfig];
                        storyList.Add(storyConfigList[i]);
                    }
                    else
                    {
                        List<ShowStoryConfig> storyList = new List<ShowStoryConfig>();
                        storyList.Add(storyConfigList[i]);
                        roundConfigDict.Add(storyConfigList[i].triggerConfig, storyList);
                    }
                }
                else
                {
                    Dictionary<string, List<ShowStoryConfig>> roundConfigDict = new Dictionary<string, List<ShowStoryConfig>>();
                    List<ShowStoryConfig> storyList = new List<ShowStoryConfig>();
                    storyList.Add(storyConfigList[i]);
                    roundConfigDict.Add(storyConfigList[i].triggerConfig, storyList);
                    _currentStory.Add(storyConfigList[i].fightRound, roundConfigDict);
                }
            }
        }
    }

    IEnumerator WaitForPerpareFight(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // After the walk time, each ally's behaviour prepares before the process-level
        // PrepareForFight runs.
        for (int i = 0; i < _fightController.MyList.Count; i++)
        {
            var behavoir = _fightController.MyList[i].Behavior as HeroBehavior;
            if (behavoir != null)
            {
                behavoir.PrepareForFight();
            }
        }

        PrepareForFight();
    }

    /// <summary>
    /// Destroys FightUI, sums DealDamage over AllMyList, and calls endCallbackEx and then
    /// endCallback. Each callback is cleared right after its call, so a second call reaches
    /// neither.
    /// </summary>
    private void CallFightEnd(FightController submitController)
    {
        Debug.Log("CallFightEnd");
        FightNumPool.Instance.ClearPool();

        Destroy(FightUI);
        int totalMyDealDamage = 0;
        for (int i = 0; i < submitController.AllMyList.Count; i++)
        {
            totalMyDealDamage += submitController.AllMyList[i].DealDamage;
        }
        Debug.Log(totalMyDealDamage);
        if (FightHandle.endCallbackEx != null)
        {
            FightEndData endData = new FightEndData();
            // Seconds actually used. Example: a 90 s round with 25 s left gives 65.
            endData.loopUseTime = _totalFightTime - _fightLeftTime;
            endData.loopWave = submitController.LoopFightWave;
            endData.isSkip = this.IsSkipFight;
            FightHandle.endCallbackEx(endData);
            FightHandle.endCallbackEx = null;
        }
        // Example: skills 0 and 2 used at ticks 120 and 340 produce "0/2/|120/340/".
        string skilllog = string.Empty;
        string skillloopvaluelog = string.Empty;
        for(int i=0;i< skillUseLog.Count;++i)
        {
            skilllog += skillUseLog[i]+"/";
        }
        for (int i = 0; i < skillUseTimeLog.Count; ++i)
        {
            skillloopvaluelog += skillUseTimeLog[i] + "/";
        }
        Debug.Log(skilllog + "|"+ skillloopvaluelog);

        if (FightHandle.endCallback != null)
        {
            Debug.Log("call fightend callback: " + _currentFightRes);
            FightHandle.endCallback((int)_currentFightRes, FightHandle.fightID, totalMyDealDamage, skilllog + "|" + skillloopvaluelog, submitController);
            FightHandle.endCallback = null;
        }
    }

    IEnumerator SendFightMsg(FightController submitController)
    {
        // Leftover loot is collected first, and the result is reported 1.5 s later.
        GetAllLeftLoot();

        yield return new WaitForSeconds(1.5f);
        CallFightEnd(submitController);
    }

    private void AllFightDone(FightController submitController)
    {
        ResourceLoader.Instance.StopAsynLoad();

        // The main hero plays the win trigger, and every ally with a behaviour gets the
        // FaceConfig.LV face.
        for (int i = 0; i < Controller.MyList.Count; i++)
        {
            var behavoir = Controller.MyList[i].Behavior as HeroBehavior;
            if (behavoir != null)
            {
                if (Controller.MyList[i].IsMainHero)
                {
                    behavoir.SetAnimatorTrigger(HashIDs.Instance.winTrigger);
                }
                behavoir.SetFace(FaceConfig.LV);
            }
        }

        Debug.Log("all fight done: " + _currentFightRes);
        // Stops FixedUpdate and the countdown, clears FightController's static data, and runs
        // FightDoneHandler. The result is reported only when IsFightShow is off.
        _levelComplete = true;
        FightController.ClearData();
        if (FightDoneHandler != null)
        {
            FightDoneHandler();
        }
        if(!IsFightShow)
        {
            StartCoroutine(SendFightMsg(submitController));
        }
        ResourceLoader.Instance.StopAsynLoad();
        PoolManager.Instance.CleanPool();
    }

    /// <summary>
    /// 我方生态位置重置
    /// </summary>
    private void ProcessFightEnd()
    {
        // A failure or the last group finishes the fight. Example: with 3 groups, a win in round 2
        // gives 2 >= 2, so AllFightDone is called. Otherwise allies reset, CurrentRound advances,
        // and the fight moves on at once in auto mode or waits for GotoNext.
        _currentRoundEnemyGenerated = false;
        if (_currentFightRes == FightResult.Failed || CurrentRound >= _allEnemyData.Count - 1)
        {
            AllFightDone(_fightController);
        }
        else
        {
            UIHandle.CurrentFightEnd();
            //我方上来归位
            for (int i = 0; i < _fightController.MyList.Count; i++)
            {
                var behavoir = (HeroBehavior)_fightController.MyList[i].Behavior;

                if (behavoir != null && behavoir)
                {
                    behavoir.CurrentFightEnd();
                }
            }
            _currentEventHandler = null;
            CurrentRound++;
            if (Controller.IsAutoFight)
            {
                GotoNext();
            }
            else
            {
                _waitForGotoNext = true;
                CurrentFightScene.GoNext.SetActive(true);
                // CurrentRound has already been incremented, so the GoNext marker is placed at the
                // finished round's start point. It sits 0.6 higher and half the battle length plus
                // 3 further along z.
                Vector3 pos = FightConfigHelper.Instance.GetFightStartPos(CurrentRound - 1);
                CurrentFightScene.GoNext.transform.localPosition = new Vector3(pos.x, pos.y + 0.6f, pos.z + FightConfig.battleLength / 2 + 3);
            }
        }
    }

    private void CurrentFightEnd()
    {
        bool haveStory = false;
        // A TE story for this round delays ProcessFightEnd until the story's callback. The
        // countdown stop and IsProcessOn reset happen at once in both cases.
        if(_currentStory.ContainsKey(CurrentRound + 1))
        {
            Dictionary<string, List<ShowStoryConfig>> roundConfigDict = _currentStory[CurrentRound + 1];
            if(roundConfigDict.ContainsKey("TE"))
            {
                haveStory = true;
                UIHandle.ShowStory(roundConfigDict["TE"], () => {
					ProcessFightEnd();
				});
            }
        }

        StopCoroutine("FightCountDown");
        IsProcessOn = false;
        if(!haveStory)
        {
			ProcessFightEnd();
		}
    }

    // 每帧更新
    void FixedUpdate()
    {
        if (!_levelComplete && !_currentFightEnd && _needFight)
        {
            _loopCount++;
            skillLogLoopCount++;
            // The skill request is applied before ProcessFight so it takes effect in this tick. It
            // is logged only when the controller accepts it, and cleared either way.
            if (requestUseSpIndex >= 0)
            {
                if (Controller.MyMainHeroRequestUseSp(requestUseSpIndex))
                {
                    skillUseLog.Add(requestUseSpIndex);
                    skillUseTimeLog.Add(skillLogLoopCount);
                }
                requestUseSpIndex = -1;
            }
            _currentFightRes = _fightController.ProcessFight();
            if (_currentFightRes != FightResult.Processing)
            {
                Debug.Log("fight end: " + _currentFightRes);
                _currentFightEnd = true;
                CurrentFightEnd();
            }
        }
    }

    private void GetAllLeftLoot()
    {
        // Each unlooted drop is marked looted and shown as a prize at its position. Unity's
        // Destroy takes effect at frame end, so the position is still readable here. The list is
        // emptied afterwards.
        for (int i = 0; i < HeroBehavior.CurrentLootList.Count; i++)
        {
            if (!HeroBehavior.CurrentLootList[i].isLooted)
            {
                GameObject loot = HeroBehavior.CurrentLootList[i].go;
                Destroy(loot);
                HeroBehavior.CurrentLootList[i].isLooted = true;
                UIHandle.ShowPrizeRoutine(HeroBehavior.CurrentLootList[i].loot, loot.transform.position);
            }
        }
        HeroBehavior.CurrentLootList.Clear();
    }

    public void AddToFightView(GameObject go)
    {
        CurrentFightScene.AddToFightScene(go);
    }

    /// <summary>
    /// 用户点击了技能后触发
    /// </summary>
    /// <param name="index"></param>
    public void ClickMainHeroSkill(int index)
    {
        // Only records the index; a second click before the next tick replaces the first.
        requestUseSpIndex = index;
    }

    /// <summary>
    /// 自动战斗 用户点击屏幕继续战斗
    /// </summary>
    public void TapAutoFight()
    {
        // In auto mode ProcessFightEnd advances directly. A tap therefore acts only when a round
        // ended while auto fight was off and auto fight was switched on before the tap.
        if (Controller.IsAutoFight && _waitForGotoNext)
        {
            GotoNext();
        }
    }

    /// <summary>
    /// 通关奖励
    /// </summary>
    public void PassAndRegeneration()
    {
        // Truncated heal of MaxHP times HpRegeneration; for example, MaxHP 1000 at a rate of 0.3
        // heals 300. Power then rises by PowerRegeneration times PowerPerSecond, also truncated.
        for (int i = 0; i < _fightController.MyList.Count; i++)
        {
            var maxHP = _fightController.MyList[i].MaxHP;
            //hp
            ChangeLog log = ChangeLog.GetChangeLog(ModifyReason.Other, _fightController.MyList[i], null);
            _fightController.MyList[i].ApplyHeal((int)(maxHP * FightConfig.HpRegeneration), log);
        }

        for (int i = 0; i < _fightController.MyList.Count; i++)
        {
            //power
            ChangeLog log = ChangeLog.GetChangeLog(ModifyReason.Other, _fightController.MyList[i], null);
            int maxPower = (int)(FightConfig.PowerRegeneration * _fightController.MyList[i].Data.PowerPerSecond);
            _fightController.MyList[i].AddPower(maxPower, log);
        }
    }

    /// <summary>
    /// 快速战斗
    /// </summary>
    /// <param name="cal">true 需要计算 false不进行计算 直接提交服务器</param>
    public void QuickFight(bool cal)
    {
        // Movement stops on both sides before the result is decided.
        for (int i = 0; i < Controller.EnemyList.Count; i++)
        {
            // 敌方停止移动
            var behavoir = Controller.EnemyList[i].Behavior as HeroBehavior;
            if (behavoir != null)
            {
                behavoir.StopMove();
            }
        }
        for (int i = 0; i < Controller.MyList.Count; i++)
        {
            var behavoir = Controller.MyList[i].Behavior as HeroBehavior;
            if (behavoir != null)
            {
                behavoir.StopMove();
            }
        }

        IsSkipFight = true;

        if (cal)
        {
            // PvP skips simulation and reports at once with the current _currentFightRes,
            // bypassing AllFightDone.
            if (_isPvP)
            {
                _levelComplete = true;
                FightController.ClearData();
                CallFightEnd(_fightController);
                return;
            }

            _needFight = false;

            // A fresh controller with no scene simulates the remaining fight from the first enemy
            // group. The visible controller's state is not stepped.
            FightController _skiper = new FightController();
            _skiper.Init(_isPvP, null);
            _skiper.InitMyList(_allyData);
            int enemySkipIndex = 0;
            FightController.CurrentFightType = FightHandle.fightType;
            while (!_levelComplete)
            {
                _loopCount = 0;
                _currentFightEnd = false;
                _currentFightRes = FightResult.Processing;
                //!!!跳过的话 怪物每次都重置了初始怒气
                _skiper.InitEnemyList(this._allEnemyData[enemySkipIndex]);
                _skiper.Start();
                while (!_currentFightEnd)
                {
                    _loopCount++;
                    _currentFightRes = _skiper.ProcessFight();
                    if (_currentFightRes == FightResult.Failed)
                    {
                        AllFightDone(_skiper);
                        return;
                    }
                    // A group still unresolved after maxFightLoop ticks counts as a loss.
                    if (_loopCount >= FightConfig.maxFightLoop)
                    {
                        _currentFightRes = FightResult.Failed;
                        AllFightDone(_skiper);
                        return;
                    }
                    // Any result other than Failed or Processing moves on to the next group.
                    if (_currentFightRes != FightResult.Processing)
                    {
                        Debug.Log(_currentFightRes);
                        break;
                    }
                }

                enemySkipIndex++;
                // Example: with 3 groups, finishing index 2 makes enemySkipIndex 3, so the loop
                // breaks and the result is set to Win.
                if (enemySkipIndex >= _allEnemyData.Count)
                {
                    break;
                }

                // Between groups, this heals and powers the allies in _fightController.MyList.
                PassAndRegeneration();
            }

            _currentFightRes = FightResult.Win;
            AllFightDone(_skiper);
        }
        else
        {
            _currentFightRes = FightResult.Win;
            _levelComplete = true;
            AllFightDone(_fightController);
        }
    }

    /// <summary>
    /// 前进
    /// </summary>
    public void GotoNext()
    {
        // Clears the wait flag, hides the GoNext marker, collects loot and removes dynamic pooled
        // objects. DelayGoToNext then starts the next walk after 0.5 s.
        _waitForGotoNext = false;

        CurrentFightScene.SetCurrentCameraTarget();
        UIHandle.CancelGotoNext();
        GetAllLeftLoot();
        CurrentFightScene.GoNext.SetActive(false);
        PoolManager.Instance.RemoveDynamicGameObject();
        StartCoroutine("DelayGoToNext");
    }

    IEnumerator DelayGoToNext()
    {
        yield return new WaitForSeconds(0.5f);
        MyGroupForward();
        // Regeneration is applied after the walk to the next position has started.
        PassAndRegeneration();
    }

    public void PauseFightBehavior()
    {
        // A disabled component gets no FixedUpdate calls, but its coroutines keep running, so the
        // countdown is paused through _pauseCountDown as well.
        this.enabled = false;
        _pauseCountDown = true;
        for (int i = 0; i < _fightController.AllList.Count; i++)
        {
            var heroController = _fightController.AllList[i];
            heroController.Behavior.PauseBehavior();
        }
    }

    public void ResumeFightBehavior()
    {
        this.enabled = true;
        _pauseCountDown = false;
        for (int i = 0; i < _fightController.AllList.Count; i++)
        {
            var heroController = _fightController.AllList[i];
            if (heroController.Behavior != null)
            {
                heroController.Behavior.ResumeBehavior();
            }
        }
    }

    //event call methods
    void FightEventStart()
    {
        Debug.Log("FightEventStart");
        // Shows the RS story, or the HE story when no RS entry exists; never both.
        if(_currentStory.ContainsKey(CurrentRound + 1))
        {
            Dictionary<string, List<ShowStoryConfig>> roundConfigDict = _currentStory[CurrentRound + 1];
            if(roundConfigDict.ContainsKey("RS"))
            {
                UIHandle.ShowStory(roundConfigDict["RS"], null);
            }
            else if(roundConfigDict.ContainsKey("HE"))
            {
                UIHandle.ShowStory(roundConfigDict["HE"], null);
            }
        }
    }

    void FightEventEnd()
    {
        // Marks the round as won and runs the normal end sequence. When that reaches
        // ProcessFightEnd without a TE story, CurrentRound is already incremented before the OC
        // lookup.
        _currentFightEnd = true;
        _currentFightRes = FightResult.Win;
        CurrentFightEnd();

        if(_currentStory.ContainsKey(CurrentRound + 1))
        {
            Dictionary<string, List<ShowStoryConfig>> roundConfigDict = _currentStory[CurrentRound + 1];
            if(roundConfigDict.ContainsKey("OC"))
            {
                UIHandle.ShowStory(roundConfigDict["OC"], null);
            }
        }
    }

    void MainHeroStartFight(HeroController hero)
    {
        // Re-targets the camera, then shows the HF story for this round if one exists.
        CurrentFightScene.SetCurrentCameraTarget();
        if(_currentStory.ContainsKey(CurrentRound + 1))
        {
            Dictionary<string, List<ShowStoryConfig>> roundConfigDict = _currentStory[CurrentRound + 1];
            if(roundConfigDict.ContainsKey("HF"))
            {
                UIHandle.ShowStory(roundConfigDict["HF"], null);
            }
        }
    }

    void AnyoneDeadHander(HeroController hero)
    {
        // Only the death of an attacking-side main hero re-targets the camera.
        if(!hero.IsDefender && hero.IsMainHero)
        {
            CurrentFightScene.SetCurrentCameraTarget();
        }
    }

    void AnyoneStartFight(HeroController hero)
    {
        // Runs for whichever hero the controller reports starting to fight, and shows the AF story
        // for this round if one exists.
        if(_currentStory.ContainsKey(CurrentRound + 1))
        {
            Dictionary<string, List<ShowStoryConfig>> roundConfigDict = _currentStory[CurrentRound + 1];
            if(roundConfigDict.ContainsKey("AF"))
            {
                UIHandle.ShowStory(roundConfigDict["AF"], null);
            }
        }
    }

    void MainHeroFirstAttackEnd(HeroController hero)
    {
        // Shows the FA story for this round if one exists, then always advances tutorial step 90.
        if(_currentStory.ContainsKey(CurrentRound + 1))
        {
            Dictionary<string, List<ShowStoryConfig>> roundConfigDict = _currentStory[CurrentRound + 1];
            if(roundConfigDict.ContainsKey("FA"))
            {
                UIHandle.ShowStory(roundConfigDict["FA"], null);
            }
        }
        //新手引导
        Tutorial.GetInstance().ProcessTutorial(90);
    }
    //end call methods
}
