/*
 * Runs a tick-driven battle between an attacking side and a defending side of HeroController
 * objects. The Init and Add methods build controllers from HeroData, hand out UIDs and formation
 * positions, and register heroes in the shared lists. Start fires start-of-fight passives.
 * ProcessFight is then called once per tick until it returns something other than Processing: it
 * advances global timers, updates each living hero's state machine, holds everyone else still
 * while a special skill is cast, and after one side empties waits a fixed number of ticks before
 * ending or starting the next relay wave. FightControllerHelper separately walks a skill
 * definition to collect the heroes it would target.
 */
using System;
using System.Collections.Generic;
using NordeRen.Scripts.FightHandler;

namespace NordeRen.Scripts.FightHandler
{
    public class FightController
    {
        /// <summary>
        /// Next UID to hand out. Init resets it to 1, and every controller created here takes the
        /// current value and increments it, so UIDs in a fight run 1, 2, 3 and so on in creation
        /// order.
        /// </summary>
        private int _fightUID = 1;
        /// <summary>
        /// _myList and _enemyList are the two fighting sides. Each controller receives these same
        /// list references as its own side and its opponents, and ProcessFight decides win or loss
        /// from their counts.
        /// </summary>
        private List<HeroController> _myList = new List<HeroController>();
        /// <summary>
        /// AllMyList and AllEnemyList only grow in this class, and CurrentFightEnd does not clear
        /// them or _myList.
        /// </summary>
        private List<HeroController> _allMyList = new List<HeroController>();
        private List<HeroController> _enemyList = new List<HeroController>();

        /// <summary>
        /// Heroes that ProcessFight ticks. InitPosition, AddManYiNPC and AddNewEnemy fill it, and
        /// dead heroes are removed from it each tick.
        /// </summary>
        private List<HeroController> _allList = new List<HeroController>();
        private List<HeroController> _allEnemyList = new List<HeroController>();
        /// <summary>
        /// Reinforcements joined to _myList by InitReinforcement, kept apart so only they are
        /// placed with the reinforcement formation.
        /// </summary>
        private List<HeroController> _reinforcementList = new List<HeroController>();
        /// <summary>
        /// Road archers are defenders whose own list is this one rather than _enemyList, so they
        /// never stand in the way of a win.
        /// </summary>
        private List<HeroController> _roadArcherList = new List<HeroController>();

        public FightControllerEventHandler MainHeroStartFight;
        public FightControllerEventHandler AnyoneStartFight;
        public FightControllerEventHandler AnyoneDead;
        public FightControllerEventHandler MainHeroFirstAttackEnd;

        private float[] _fightOriginPosition = new float[3] { 0, 0, 0 };
        private bool needCheckSpCondition = true;

        /// <summary>
        /// Mask OR-ed from the UIDs of current special-skill casters. While it is nonzero, every
        /// other hero is held still in ProcessFightState.
        /// </summary>
        private int useSpBit = 0;
        private HashSet<HeroController> _spCasters = new HashSet<HeroController>();
        private bool _isPvP;
        private HeroController _mainHero;

        private HeroController _enemyMainHero;
        private FightEventType _currentFightEvent;

        /// <summary>
        /// Set by the first SomeoneStartFight, so AnyoneStartFight fires only once until
        /// CurrentFightEnd clears this flag.
        /// </summary>
        private bool someoneIsFighting;
        /// <summary>
        /// Counts ProcessFight ticks since one side emptied. It is compared with _waitForFightEnd:
        /// 40 by default, raised to 100 by Start in relay fights.
        /// </summary>
        private int _startWait = 0;
        private FightResult _currentFightResult;

        private List<FightTimer> _globalTimer = new List<FightTimer>();
        private bool _isWaitForEnd;

        private int _waitForFightEnd = 40;
        /// <summary>
        /// Enemy lineup saved by a relay InitEnemyList and rebuilt for every following wave.
        /// </summary>
        private List<HeroData> initEnemyData;
        /// <summary>
        /// Relay wave number, starting at 1. ProcessFight raises it before each new wave, and
        /// InitEnemyList passes it to the enemy stat scaling.
        /// </summary>
        private int loopFightWave = 1;
        #region GamePlay

        public static IFightLog FightLog { get; set; }
        private static IFightConfig _configHelper = null;
        public static IFightConfig ConfigHelper
        {
            get
            {
                return _configHelper;
            }
            set { _configHelper = value; }
        }

        //these method and class set on different class to use for the same logoc
        public static void LogError(string str)
        {
            // All three logging helpers drop the message unless a log sink is set and
            // FightConfig.DEBUG is on.
            if (FightLog != null && FightConfig.DEBUG)
            {
                FightLog.LogError(str);
            }
        }

        public static void LogStr(string str)
        {
            if (FightLog != null && FightConfig.DEBUG)
            {
                FightLog.LogStr(str);
            }
        }

        public static void AddToLog(string str)
        {
            if (FightLog != null && FightConfig.DEBUG)
            {
                FightLog.AddToLog(str);
            }
        }

        public static int GetGameLength(float length)
        {
            // Converts a world length to whole game units by dividing and truncating toward zero;
            // for example, with a unit of 0.5, a length of 7.3 gives 14.6, which becomes 14.
            return (int)(length / FightConfig.gameLenUnit);
        }


        public static int GetGameTime(float time)
        {
            // Same truncating conversion for time, using gameTimeUnit.
            return (int)(time / FightConfig.gameTimeUnit);
        }

        public static void ClearData()
        {
            // Static caches shared by every fight; Init does not clear them, so this must be
            // called separately between fights.
            HeroController.loadedSkillDef.Clear();
            SkillObject.objectList.Clear();
            ChangeLog.changeLogList.Clear();
        }

        public static int BattleLenghtInGame { get; set; }

        //deep copy the fightvectors
        public static FightVector[] CopyGroupDef(FightVector[] source)
        {
            // Each vector is rebuilt, so callers may change coordinates, as InitEnemyList does
            // with z, without altering the arrays in FightConfig.
            if (source == null) return null;
            FightVector[] ret = new FightVector[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                FightVector v = new FightVector(source[i].x, source[i].y, source[i].z);
                ret[i] = v;
            }
            return ret;
        }

        public static FightVector[] GetCurrentGourpDef(int heroCount)
        {
            // Hero counts 1 to 8 pick the matching groupDef table; any other count, including 0,
            // logs an error and returns null.
            switch (heroCount)
            {
                case 1:
                    return CopyGroupDef(FightConfig.groupDef1);
                case 2:
                    return CopyGroupDef(FightConfig.groupDef2);
                case 3:
                    return CopyGroupDef(FightConfig.groupDef3);
                case 4:
                    return CopyGroupDef(FightConfig.groupDef4);
                case 5:
                    return CopyGroupDef(FightConfig.groupDef5);
                case 6:
                    return CopyGroupDef(FightConfig.groupDef6);
                case 7:
                    return CopyGroupDef(FightConfig.groupDef7);
                case 8:
                    return CopyGroupDef(FightConfig.groupDef8);
                default:
                    LogError("Can't get group def");
                    return null;
            }
        }

        public static float[] GetFirstAttackDelay(int heroCount)
        {
            // Counts 1 to 5 have their own delay tables, while 6 and every other count share
            // firstAttackDelay. The config array itself is returned, so each hero set up by
            // InitPosition refers to that same array.
            switch (heroCount)
            {
                case 1:
                    return FightConfig.firstAttackDelay1;
                case 2:
                    return FightConfig.firstAttackDelay2;
                case 3:
                    return FightConfig.firstAttackDelay3;
                case 4:
                    return FightConfig.firstAttackDelay4;
                case 5:
                    return FightConfig.firstAttackDelay5;
                case 6:
                    return FightConfig.firstAttackDelay;
                default:
                    return FightConfig.firstAttackDelay;
            }
        }
        public int LoopFightWave
        {
            get
            {
                return loopFightWave;
            }
            set
            {
                loopFightWave = value;
            }
        }

        #endregion

        #region Props
        /// <summary>
        /// 我方英雄列表【出战的】
        /// </summary>
        public List<HeroController> MyList
        {
            get { return _myList; }
            set { _myList = value; }
        }
        /// <summary>
        /// 所有敌方英雄列表，默认100个，排除换卡
        /// </summary>
        public List<HeroController> AllEnemyList
        {
            get { return _allEnemyList; }
            set { _allEnemyList = value; }
        }
        /// <summary>
        /// 所有我方英雄的列表，排除换卡
        /// </summary>
        public List<HeroController> AllMyList
        {
            get { return _allMyList; }
            set { _allMyList = value; }
        }
        /// <summary>
        /// 敌方英雄列表【出战的】
        /// </summary>
        public List<HeroController> EnemyList
        {
            get { return _enemyList; }
            set { _enemyList = value; }
        }
        /// <summary>
        /// 双方英雄
        /// </summary>
        public List<HeroController> AllList
        {
            get { return _allList; }
        }
        //目前发生了什么事件
        public FightEventType CurrentFightEvent
        {
            get { return _currentFightEvent; }
            set { _currentFightEvent = value; }
        }

        /// <summary>
        /// 主角
        /// </summary>
        public HeroController MainHero
        {
            get { return _mainHero; }
            set { _mainHero = value; }
        }

        public HeroController EnemyMainHero
        {
            get { return _enemyMainHero; }
            set { _enemyMainHero = value; }
        }

        public bool IsPvP
        {
            get { return _isPvP; }
            set { _isPvP = value; }
        }

        /// <summary>
        /// 结束进行倒数时
        /// </summary>
        public bool IsWaitForEnd
        {
            get { return _isWaitForEnd; }
            set { _isWaitForEnd = value; }
        }

        public IFightScene CurrentFightScene { get; set; }

        public int BreakOutEnemyCount { get; set; }

        public IFightUI FightUI { get; set; }

        public bool FightEnd { get; set; }

        public static int CurrentFightType { get; set; }

        public bool IsAutoFight { get; set; }

        public bool IsSimulate { get; set; }

        public bool NeedCheckSpCondition
        {
            get { return needCheckSpCondition; }
            set { needCheckSpCondition = value; }
        }
        #endregion

        #region Inits
        public void Init(bool isPvP, IFightScene fightScene = null)
        {
            // Resets only the UID counter and the special-skill state, not the hero lists. It also
            // recomputes the static battle length in game units.
            _fightUID = 1;
            useSpBit = 0;
            _spCasters.Clear();
            IsPvP = isPvP;
            BattleLenghtInGame = GetGameLength(FightConfig.battleLength);
            CurrentFightScene = fightScene;
        }

        /// <summary>
        /// 英雄列表的插入排序
        /// </summary>
        /// <param name="heroList"></param>
        /// <param name="compare"></param>
        /// <returns></returns>
        public static void SortList(List<HeroController> heroList, SortDelegate compare = null)
        {
            // Stable insertion sort done in place; lists of 0 or 1 heroes are left as they are.
            if (heroList.Count <= 1) return;

            // The default comparer returns -1 when left's base attack range is at least right's, 1
            // when it is shorter, and 0 when they are equal. This yields ascending order by attack
            // range.
            if (compare == null)
            {
                compare = delegate (HeroController left, HeroController right)
                {
                    if (left.Data.BaseConfigAttackRange != right.Data.BaseConfigAttackRange)
                    {
                        return left.Data.BaseConfigAttackRange >= right.Data.BaseConfigAttackRange ? -1 : 1;
                    }
                    else
                    {
                        return 0;
                    }
                };
            }

            for (int i = 1; i < heroList.Count; i++)
            {
                HeroController inserted = heroList[i];
                int j = i - 1;
                //插入排序采用由后向前比较的方法
                for (; j >= 0; j--)
                {
                    // A hero shifts right only while compare returns a positive value. For ranges
                    // [5,3], inserting 3 gives 1 against 5, so 5 moves right and 3 lands at index
                    // 0, giving [3,5]. An equal range stops the scan, so heroes with the same
                    // range keep their input order.
                    if (compare(inserted, heroList[j]) > 0)
                    {
                        heroList[j + 1] = heroList[j];// 记录后移
                    }
                    else
                    {
                        break;
                    }
                }
                heroList[j + 1] = inserted;//插入到正确的位置
            }
        }

        public void InitMyList(List<HeroData> myData)
        {
            // Attackers go into _myList with _enemyList as their opponents. They are placed later
            // by Start, not here.
            AddToFightList(myData, false);
        }

        public void InitEnemyList(List<HeroData> enemyData, int preEnterDef = 0)
        {
            if (CurrentFightType == FightMainType.ManyiTaskRelay)
            {
                // Sorting by ascending attack range matches the order SortList later gives, so the
                // 1-based index used for scaling follows formation order.
                enemyData.Sort((x, y) => x.BaseConfigAttackRange - y.BaseConfigAttackRange);
                for (int i = 0; i < enemyData.Count; i++)
                {
                    HeroData data = enemyData[i];
                    // Each stat is recomputed from the wave number and the hero's 1-based index.
                    // The third argument selects the scaling: 1 for HP, 2 for both defences and 3
                    // for physical damage. Current HP is refilled to the new maximum.
                    data.BaseMaxHP = (int)FightCalculate.EnhanceEnemyNum(loopFightWave, i + 1, 1);
                    data.CurrentHP = data.BaseMaxHP;
                    data.BaseMagicDefence = (int)FightCalculate.EnhanceEnemyNum(loopFightWave, i + 1, 2);
                    data.BasePhysicalDefence = (int)FightCalculate.EnhanceEnemyNum(loopFightWave, i + 1, 2);
                    data.BasePhysicalDamage = (int)FightCalculate.EnhanceEnemyNum(loopFightWave, i + 1, 3);
                }
                // The same HeroData objects are kept, so each later wave overwrites their stats in
                // place before new controllers are built.
                initEnemyData = enemyData;
            }
            AddToFightList(enemyData, true);
            // The formation is chosen by the size of the whole _enemyList, so enemies already in
            // it count toward the formation size.
            FightVector[] fightPosition = GetCurrentGourpDef(_enemyList.Count);
            // preEnterDef is added to every slot's z. Because defender GamePos is battleLength
            // minus z, a battle length of 100, z of 10 and preEnterDef of 5 give 85 instead of 90,
            // before unit conversion.
            if (preEnterDef > 0)
            {
                FightVector[] newFightPosition = new FightVector[fightPosition.Length];
                for (int i = 0; i < fightPosition.Length; i++)
                {
                    newFightPosition[i] = fightPosition[i];
                    newFightPosition[i].z += preEnterDef;
                }
                InitPosition(_enemyList, newFightPosition);
            }
            else
            {
                InitPosition(_enemyList, fightPosition);
            }
        }
        #endregion

        #region AddToBattlefield

        public void InitRoadBlockAndArcher(HeroData roadBlock, List<HeroData> archerList)
        {
            // This event makes ProcessFight send the road archers into retreat once _enemyList
            // empties.
            _currentFightEvent = FightEventType.BreakRoadBlock;
            //init road block
            HeroController roadBlockController;
            // The road block is a defender in _enemyList, so the attackers must destroy it to win.
            roadBlockController = new HeroController(roadBlock, _enemyList, _myList, this, true);
            FightVector[] fightPositions = GetCurrentGourpDef(1);
            if (CurrentFightScene != null)
            {
                CurrentFightScene.CreateHeroBehavior(roadBlockController, HeroBehaviorType.RoadBlock);
                if (roadBlockController.Behavior != null)
                {
                    roadBlockController.Behavior.InitBehaviorPosition(fightPositions[0].x, fightPositions[0].y, 0);
                }
            }

            // The road block is placed 5 length units short of where defender slot 0 would stand:
            // battleLength minus z minus 5.
            roadBlockController.GamePos = GetGameLength(FightConfig.battleLength - fightPositions[0].z - 5);
            _enemyList.Add(roadBlockController);
            roadBlockController.UID = _fightUID;
            // IsStatic makes ProcessFightState skip the road block on every tick.
            roadBlockController.IsStatic = true;
            _fightUID++;
            // The archers' own list is _roadArcherList, so they go into AllEnemyList but not
            // _enemyList. InitPosition still adds them to _allList, so they are ticked and can
            // attack.
            AddToFightList(archerList, _roadArcherList, _myList, true, null);
            FightVector[] roadArcherPositions = GetCurrentGourpDef(_roadArcherList.Count);
            InitPosition(_roadArcherList, roadArcherPositions);
        }

        public void InitReinforcement(List<HeroData> newDataList)
        {
            // Reinforcements join _myList and are also recorded in _reinforcementList. Only that
            // list is positioned, using FightConfig.reinforcementGroup.
            AddToFightList(newDataList, _myList, _enemyList, false, _reinforcementList);
            FightVector[] newFightPositions = FightConfig.reinforcementGroup;
            InitPosition(_reinforcementList, newFightPositions);
        }

        public HeroController AddPrisoner(HeroData newData, IHeroBehavior heroBehavior)
        {
            _currentFightEvent = FightEventType.SaveAndGetNPC;
            // The behavior comes from the caller rather than from the scene, and no position or
            // GamePos is set here. The prisoner reaches _allList only through a later InitPosition
            // over _myList, such as the one in Start.
            HeroController newController = new HeroController(newData, _myList, _enemyList, this, false);
            _myList.Add(newController);
            _allMyList.Add(newController);
            newController.UID = _fightUID;
            newController.Behavior = heroBehavior;
            _fightUID++;
            // Re-sorting keeps _myList in ascending attack-range order after the append.
            SortList(_myList);
            return newController;
        }

        public void AddManYiNPC(HeroData npcData)
        {
            // The NPC goes straight into _allList, so it is ticked, but it is not in _myList and
            // so is not counted in the loss check.
            HeroController newController = new HeroController(npcData, _myList, _enemyList, this, false);
            FightVector fightPosition = FightConfig.npcPosition;
            if (CurrentFightScene != null)
            {
                CurrentFightScene.CreateHeroBehavior(newController, HeroBehaviorType.Normal);
            }
            newController.GamePos = GetGameLength(fightPosition.z);
            newController.UID = _fightUID;
            newController.IsReinforcement = true;
            _fightUID++;
            _allList.Add(newController);
        }

        public void AddNewEnemy(HeroData enemyData)
        {
            // A late enemy takes x and y from the single-hero formation and a GamePos of the full
            // battle length. It skips InitPosition, so it gets no PositionIndex, first-attack
            // delay or power-per-second setup here.
            HeroController enemyController = new HeroController(enemyData, _enemyList, _myList, this, true);
            FightVector[] preFightVec = GetCurrentGourpDef(1);
            if (CurrentFightScene != null)
            {
                CurrentFightScene.CreateHeroBehavior(enemyController, HeroBehaviorType.Normal);
                enemyController.Behavior.InitBehaviorPosition(preFightVec[0].x, preFightVec[0].y, 0);
            }
            enemyController.GamePos = GetGameLength(FightConfig.battleLength);
            _enemyList.Add(enemyController);
            enemyController.UID = _fightUID;
            _allList.Add(enemyController);
            _fightUID++;
        }

        #endregion


        public void Start()
        {
            // Relay fights wait 100 ticks between waves instead of 40.
            if (CurrentFightType == FightMainType.ManyiTaskRelay)
            {
                _waitForFightEnd = 100;
            }

            FightEnd = false;
            _currentFightResult = FightResult.Processing;
            _isWaitForEnd = false;
            _startWait = 0;
            // The formation depends on how many attackers are in _myList when Start runs; DaZuo
            // and ManyiTaskID fights replace it with manyiGroup.
            FightVector[] fightPositions = GetCurrentGourpDef(_myList.Count);
            if (CurrentFightType == FightMainType.DaZuo || CurrentFightType == FightMainType.ManyiTaskID)
            {
                fightPositions = FightConfig.manyiGroup;
            }

            // For these fight types the special-condition check is switched off, and Init does not
            // switch it back on.
            if (CurrentFightType == FightMainType.TutorBattle
                || CurrentFightType == FightMainType.ManyiTaskID
                || CurrentFightType == 14)
            {
                needCheckSpCondition = false;
            }

            // InitPosition places only heroes not yet positioned and appends those to _allList.
            InitPosition(_myList, fightPositions);
            // For every hero, FightStart passives fire before its state machine is reset,
            // attackers first and then defenders.
            for (int i = 0; i < _myList.Count; i++)
            {
                _myList[i].TriggerPassive(PassiveTrigger.FightStart);
                _myList[i].FSM.Reset();
            }
            for (int i = 0; i < _enemyList.Count; i++)
            {
                _enemyList[i].TriggerPassive(PassiveTrigger.FightStart);
                _enemyList[i].FSM.Reset();
            }

            if (FightConfig.DEBUG)
            {
                for (int i = 0; i < _myList.Count; i++)
                {
                    AddToLog($"Attacker: {_myList[i].Data.TypeID} config AttackRange: {_myList[i].Data.BaseConfigAttackRange}");
                }

                for (int i = 0; i < _enemyList.Count; i++)
                {
                    AddToLog($"Defence: {_enemyList[i].Data.TypeID} config AttackRange: {_enemyList[i].Data.BaseConfigAttackRange}");
                }
            }
        }

        private void RoadArcherRetreat()
        {
            // Each archer that has a behavior turns right, starts moving and plays its retreat.
            for (int i = 0; i < _roadArcherList.Count; i++)
            {
                if (_roadArcherList[i].Behavior != null)
                {
                    _roadArcherList[i].Behavior.FaceRight();
                    _roadArcherList[i].Behavior.StartMove();
                    _roadArcherList[i].Behavior.RetreatBehavior();
                }
            }
        }

        private void AddToFightList(List<HeroData> sourceData, bool isDefender)
        {
            // The defender flag picks which side's list is the hero's own (A) and which is its
            // opponents' (T).
            List<HeroController> newAList = null;
            List<HeroController> newTList = null;
            if (isDefender)
            {
                newAList = _enemyList;
                newTList = _myList;
            }
            else
            {
                newAList = _myList;
                newTList = _enemyList;
            }

            AddToFightList(sourceData, newAList, newTList, isDefender);
        }

        private void AddToFightList(List<HeroData> sourceData, List<HeroController> aList,
            List<HeroController> tList, bool isDefender, List<HeroController> addedList = null)
        {
            for (int i = 0; i < sourceData.Count; i++)
            {
                // Each controller gets references to its own list and its opponents' list. A
                // Behavior is created only when a scene exists, so without a scene the visual
                // steps later on are skipped.
                HeroController tmpHero = new HeroController(sourceData[i], aList, tList, this, isDefender);
                if (CurrentFightScene != null)
                {
                    CurrentFightScene.CreateHeroBehavior(tmpHero, HeroBehaviorType.Normal);
                }
                aList.Add(tmpHero);
                tmpHero.UID = _fightUID;
                _fightUID++;

                if (addedList != null)
                {
                    addedList.Add(tmpHero);
                }

                // If a side has more than one main hero, the last one added here wins the main
                // hero field.
                if (isDefender)
                {
                    if (tmpHero.IsMainHero)
                    {
                        _enemyMainHero = tmpHero;
                    }
                    if (CurrentFightType == FightMainType.DaZuo || CurrentFightType == FightMainType.ManyiTaskID)
                    {
                        tmpHero.IsManYiBoss = true;
                    }
                    _allEnemyList.Add(tmpHero);
                }
                else
                {
                    _allMyList.Add(tmpHero);
                    if (tmpHero.IsMainHero)
                    {
                        _mainHero = tmpHero;
                    }
                }
            }

            // Sorting after all heroes are added means formation slot i goes to the i-th
            // shortest-range hero.
            SortList(aList);
            if (addedList != null)
            {
                SortList(addedList);
            }
        }

        private void InitPosition(List<HeroController> heroList, FightVector[] groupDef)
        {
            // If the formation has fewer slots than there are heroes, an error is logged and the
            // formation for this hero count is used instead.
            if (groupDef.Length < heroList.Count)
            {
                LogError("groupDef length is not equal to the heroList count");
                groupDef = GetCurrentGourpDef(heroList.Count);
            }
            float[] firstAttackDelay = GetFirstAttackDelay(heroList.Count);

            //init position
            HeroController currentHero;
            for (int i = 0; i < heroList.Count; i++)
            {
                currentHero = heroList[i];
                // Index i counts every hero in the list, including those skipped, so a newly
                // placed hero still takes the slot matching its sorted position.
                if (currentHero.IsPositionInited == false) //reinforcement used groupMember IsPositionInited==true
                {
                    if (currentHero.Behavior != null)
                    {
                        CurrentFightScene.SetBehaviorFightOrigin(currentHero.Behavior);
                        currentHero.Behavior.InitBehaviorPosition(groupDef[i].x,
                            groupDef[i].y, 0);
                    }

                    currentHero.PositionIndex = i;
                    currentHero.AddPowerPerSecond(); //add power per second
                    currentHero.FirstAttackDelay = firstAttackDelay;
                    if (currentHero.IsDefender)
                    {
                        // Defenders are measured from the far end: with a battle length of 100, a
                        // slot z of 10 gives 90, while an attacker in the same slot stands at 10,
                        // before unit conversion.
                        currentHero.GamePos = GetGameLength(FightConfig.battleLength - groupDef[i].z);
                        if (CurrentFightType == FightMainType.DaZuo || CurrentFightType == FightMainType.ManyiTaskID)
                        {
                            // In DaZuo and ManyiTaskID fights, defenders start with their cooldown
                            // tick at half their attack speed.
                            currentHero.CDTick = currentHero.AttackSpeed / 2;
                        }
                    }
                    else
                    {
                        currentHero.GamePos = GetGameLength(groupDef[i].z);
                    }

                    _allList.Add(currentHero);
                }
            }
        }


        public bool CheckMainHeroCanUseSkill(HeroController currentMainHero, int index)
        {
            // Checks run in order: a locked target, no special skill already being cast, fight not
            // over, hero able to use skills, alive, slot exists, cooldown done. Finally, power
            // must reach the per-slot threshold, so slot 1 needs SpPowerConfig[1].
            if (currentMainHero.LockedTarget == null) return false; //NPC不存在

            if (currentMainHero.Casting && currentMainHero.CurrentSkill != null && currentMainHero.CurrentSkill.IsSp)
            {
                return false; //已经在使用大招
            }

            if (FightEnd) return false;
            if (currentMainHero.CanHeroUseSkill() == false) return false;
            //判断英雄是否存在 英雄是否死亡
            if (currentMainHero == null || currentMainHero.Dead) return false;
            //英雄没有技能
            if (index >= currentMainHero.SpList.Count) return false;
            SkillData skill = currentMainHero.SpList[index];
            if (skill.SkillCD > 0) return false;
            if (currentMainHero.CurrentPower < FightConfig.SpPowerConfig[index]) return false;

            return true;
        }

        //最外层API 用户请求使用技能
        public bool MyMainHeroRequestUseSp(int index)
        {
            // Refused in PvP and during the end countdown. On success, this only records the
            // request on MainHero (SpIndex, NextSpForUse, IsPlayerUsingSp); it does not cast.
            if (_isPvP) return false;
            if (IsWaitForEnd) return false;
            if (MainHero.LockedTarget == null) return false;
            if (!CheckMainHeroCanUseSkill(MainHero, index)) return false;

            if (FightUI != null)
            {
                FightUI.MaskSkillWhileCast();
                FightUI.UpdateSkillCD(index);
            }

            if (index < MainHero.SpList.Count)
            {
                MainHero.SpIndex = index;
                MainHero.NextSpForUse = MainHero.SpList[index];
                MainHero.IsPlayerUsingSp = true;
                return true;
            }
            return false;
        }

        public void HeroUseSpEnd(HeroController character)
        {
            // Rebuilds the casting mask from the remaining casters. Once the mask reaches 0,
            // everyone is released and the countdown resumes.
            _spCasters.Remove(character);
            // Rebuilding from the remaining casters drops only this hero's bits from the mask.
            RebuildSpBit();
            character.IsPlayerUsingSp = false;
            // Only the main hero's cast darkened the scene and masked the skill UI, so only its
            // end restores them.
            if (character.IsMainHero && CurrentFightScene != null)
            {
                CurrentFightScene.BackToNormal();
                if (FightUI != null)
                {
                    FightUI.UnmaskSkillAfterCast();
                }
            }

            // all skill end ,resume hero state
            if (useSpBit == 0)
            {
                //state change
                for (int i = 0; i < _allList.Count; i++)
                {
                    // Only living heroes are released from hold; dead ones are left alone.
                    if (_allList[i].Dead == false)
                    {
                        _allList[i].HeroStopHoldOn();
                    }
                }
                if (FightUI != null)
                {
                    FightUI.ResumeCountDown();
                }
            }
        }

        public void HeroStartUseSp(HeroController character)
        {
            // Outside PvP, only attacker casts mark IsPlayerUsingSp, join the mask and pause the
            // countdown. An enemy special skill plays its behavior but does not freeze the field.
            if (_isPvP || character.IsDefender == false)
            {
                character.IsPlayerUsingSp = true;
                // The mask is built by OR-ing UIDs. Casters are also tracked so the mask can be
                // rebuilt from those still casting when one ends.
                _spCasters.Add(character);
                // For example, casters with UIDs 1 and 2 give a mask of 3. When UID 1 ends, the
                // rebuild leaves 2, and others stay held until the mask is 0.
                useSpBit |= character.UID;
                if (FightUI != null)
                {
                    FightUI.PauseCountDown();
                }
            }

            if (character.Behavior != null)
            {
                character.Behavior.UseSpBehavior(character.CurrentSkill.Def);
            }

            // The scene darkens only for a main hero, using the skill queued in NextSpForUse.
            if (character.IsMainHero && CurrentFightScene != null)
            {
                CurrentFightScene.DarkScene(character.Behavior, character.NextSpForUse);
            }
        }


        private void RebuildSpBit()
        {
            useSpBit = 0;
            foreach (HeroController caster in _spCasters)
            {
                useSpBit |= caster.UID;
            }
        }

        public void SomeoneStartFight(HeroController character)
        {
            // AnyoneStartFight fires only for the first hero to enter combat. MainHeroStartFight
            // fires every time the main hero calls this.
            if (!someoneIsFighting && AnyoneStartFight != null)
            {
                AnyoneStartFight(character);
            }
            if (character.IsMainHero && MainHeroStartFight != null)
            {
                MainHeroStartFight(character);
            }
            character.IsInFightStatus = true;
            someoneIsFighting = true;

            if (CurrentFightType == FightMainType.ManyiTaskRelay)
            {
                character.NeedVirtualAttack = true;
            }
        }

        public void FirstAttackEnd(HeroController character)
        {
            // Fires only when the main hero's attack count is exactly 1, meaning after its first
            // attack.
            if (character.IsMainHero && character.AttackCount == 1)
            {
                if (MainHeroFirstAttackEnd != null)
                {
                    MainHeroFirstAttackEnd(character);
                }
            }
        }

        // state chage conditional
        private void ProcessFightState(HeroController character)
        {
            // Static heroes, such as the road block, and dummy heroes are never updated.
            if (character.IsStatic || character.Data.IsDummy)
                return;

            //make every characters hold on while someone use sp
            if (useSpBit != 0)
            {
                // While any cast is active, non-casters hold and skip the rest of their tick,
                // while casters are released from hold and go on updating.
                if (character.IsPlayerUsingSp == false)
                {
                    character.HeroStartHoldOn();
                    return;
                }
                character.HeroStopHoldOn();
            }

            //process skill state
            character.TickHeroTimer();//must on the top of the update func
            // A caster that dies or is stopped ends its cast here, so its UID leaves the mask and
            // the other heroes are released.
            if (character.Dead)
            {
                if (character.IsPlayerUsingSp)
                {
                    HeroUseSpEnd(character);
                }
                return;
            }

            if (character.IsHeroStop())
            {
                if (character.IsPlayerUsingSp)
                {
                    HeroUseSpEnd(character);
                }
                return;
            }
            character.FSM.Update();
        }

        private void CurrentFightEnd()
        {
            // Both sides' controllers are reset before their lists are cleared.
            for (int i = 0; i < _enemyList.Count; i++)
            {
                _enemyList[i].ResetController();
            }
            for (int i = 0; i < _myList.Count; i++)
            {
                _myList[i].ResetController();
            }

            // _enemyList and the per-fight lists are cleared, but _myList keeps its heroes.
            _enemyList.Clear();
            _reinforcementList.Clear();
            _roadArcherList.Clear();
            _allList.Clear();

            _currentFightEvent = FightEventType.None;
            useSpBit = 0; //重置SP
            _spCasters.Clear();
            FightEnd = true;
            someoneIsFighting = false;
            if (CurrentFightScene != null)
            {
                CurrentFightScene.BackToNormal();
            }
        }

        public FightResult ProcessFight()
        {
            // When neither side is empty yet, an empty _myList is checked first, so both sides
            // empty counts as a failure.
            if (_isWaitForEnd == false)
            {
                if (_myList.Count <= 0)
                {
                    _isWaitForEnd = true;
                    _currentFightResult = FightResult.Failed;
                }
                else if (_enemyList.Count <= 0)
                {
                    // The road archers retreat when the road block side is beaten.
                    if (_currentFightEvent == FightEventType.BreakRoadBlock)
                    {
                        RoadArcherRetreat();
                    }
                    _isWaitForEnd = true;
                    _currentFightResult = FightResult.Win;
                }
            }
            else
            {
                // Once waiting has begun, heroes and timers still tick each call until _startWait
                // reaches the limit.
                _startWait++;
                if (_startWait >= _waitForFightEnd)
                {
                    if (CurrentFightType == FightMainType.ManyiTaskRelay)
                    {
                        // In relay fights, an empty _myList ends the run with Failed without
                        // calling CurrentFightEnd.
                        if (_myList.Count <= 0)
                        {
                            return FightResult.Failed;
                        }
                        else
                        {
                            // For the next wave, the wave counter goes up first, so InitEnemyList
                            // scales the saved lineup for that wave before Start repositions and
                            // restarts.
                            loopFightWave++;
                            // _startWait and _isWaitForEnd are not reset here. Start resets
                            // both.
                            InitEnemyList(initEnemyData);
                            Start();
                        }
                    }
                    else
                    {
                        // Other fight types tear everything down and return the result recorded
                        // when the wait began.
                        CurrentFightEnd();
                        return _currentFightResult;
                    }
                }
            }

            // The timers are walked backwards so RemoveAt does not skip the next entry. A timer is
            // dropped, without ticking, on the first call where its TotalTimer is below 0.
            int j = _globalTimer.Count - 1;
            for (; j >= 0; j--)
            {
                if (_globalTimer[j].TotalTimer < 0)
                {
                    _globalTimer.RemoveAt(j);
                }
                else
                {
                    _globalTimer[j].TimerTick();
                }
            }

            // Also walked backwards for safe removal: a dead hero ends any cast, fires AnyoneDead
            // once, and leaves _allList.
            int i = _allList.Count - 1;
            for (; i >= 0; i--)
            {
                if (_allList[i].Dead == false)
                {
                    ProcessFightState(_allList[i]);
                }
                else
                {
                    //resume state
                    if (_allList[i].IsPlayerUsingSp)
                    {
                        HeroUseSpEnd(_allList[i]);
                    }

                    //Dead event
                    if (AnyoneDead != null)
                    {
                        AnyoneDead(_allList[i]);
                    }

                    _allList.RemoveAt(i);
                }
            }

            return FightResult.Processing;
        }

        public FightTimer CreateGlobalTimer(int totalTime, int applyTime,
            TimerHandler finishedHandler, TimerHandler applyHandler = null, object arg = null)
        {
            // The timer is ticked by every later ProcessFight call until its TotalTimer drops
            // below 0.
            FightTimer timer = FightTimer.GetHeroTimer(totalTime, applyTime, finishedHandler, applyHandler, arg);
            _globalTimer.Add(timer);
            return timer;
        }

        public void GivePowerToMainHero(int power)
        {
            // The power is added together with a change-log entry tagged GivePower for the main
            // hero.
            _mainHero.AddPower(power, ChangeLog.GetChangeLog(ModifyReason.GivePower, _mainHero));
        }
    }
}

//使用技能时 记录会有哪些英雄目标触发了技能功能
public class FightControllerHelper
{
    /// <summary>
    /// Adds the heroes chosen by one selection block to the set. A null block, or a multi-target
    /// block using ChooseRandom or RandomChooseXTargets, adds nothing.
    /// </summary>
    private static void ParseSkillSelectTarget(HashSet<HeroController> targetSet, SelectTargetBlock selectTarget, HeroController caster, HeroController target, int skillID)
    {
        if (selectTarget != null)
        {
            bool needAdd = true;
            if (selectTarget.selectFuncType == SelectFuncType.MultiTarget)
            {
                if (selectTarget.multiSelectFunc == MultiSelectFunc.ChooseRandom
                    || selectTarget.multiSelectFunc == MultiSelectFunc.RandomChooseXTargets)
                {
                    needAdd = false;
                }
            }
            if (needAdd)
            {
                var selectedTargets = SelectSkillTarget.GetSelectTarget(selectTarget, caster, skillID, target);
                if (selectedTargets != null)
                {
                    for (int i = 0; i < selectedTargets.Count; i++)
                    {
                        targetSet.Add(selectedTargets[i]);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Collects from the do-block's own selection and from its modify, buff and debuff selections.
    /// A buff's onBuffGone and a timer's onTimer recurse through ParseSkillBlock, so nested blocks
    /// are included too.
    /// </summary>
    private static void ParseSkillDoBlock(HashSet<HeroController> targetSet, SkillDoBlock skillDoBlock, HeroController caster, HeroController target, int skillID)
    {
        ParseSkillSelectTarget(targetSet, skillDoBlock.selectTarget, caster, target, skillID);
        var modifyBlocks = skillDoBlock.modifyBlocks;
        if (modifyBlocks != null)
        {
            for (int i = 0; i < modifyBlocks.Count; i++)
            {
                ParseSkillSelectTarget(targetSet, modifyBlocks[i].selectTarget, caster, target, skillID);
            }
        }

        var buffBlocks = skillDoBlock.buffBlocks;
        if (buffBlocks != null)
        {
            for (int i = 0; i < buffBlocks.Count; i++)
            {
                ParseSkillSelectTarget(targetSet, buffBlocks[i].selectTarget, caster, target, skillID);
                ParseSkillBlock(targetSet, buffBlocks[i].onBuffGone, caster, target, skillID);
            }
        }

        var debuffBlocks = skillDoBlock.debuffBlocks;
        if (debuffBlocks != null)
        {
            for (int i = 0; i < debuffBlocks.Count; i++)
            {
                ParseSkillSelectTarget(targetSet, debuffBlocks[i].selectTarget, caster, target, skillID);
            }
        }

        var timerBlocks = skillDoBlock.timerBlocks;
        if (timerBlocks != null)
        {
            for (int i = 0; i < timerBlocks.Count; i++)
            {
                ParseSkillBlock(targetSet, timerBlocks[i].onTimer, caster, target, skillID);
            }
        }
    }

    /// <summary>
    /// Only the mustDo branch of a skill block is walked.
    /// </summary>
    private static void ParseSkillBlock(HashSet<HeroController> targetSet, SkillBlock skillBlock, HeroController caster, HeroController target, int skillID)
    {
        if (skillBlock != null)
        {
            if (skillBlock.mustDo != null)
            {
                ParseSkillDoBlock(targetSet, skillBlock.mustDo, caster, target, skillID);
            }
        }
    }

    /// <summary>
    /// A RandomTarget selection yields null instead of a hero.
    /// </summary>
    private static HeroController SelectTargetBySkill(SelectTargetBlock sBlock, HeroController caster, int skillID)
    {
        if (sBlock.targetedSelect != TargetedSelectFunc.RandomTarget)
        {
            return SelectSkillTarget.GetTargetedSelect(sBlock, caster, skillID);
        }
        return null;
    }

    /// <summary>
    /// Returns the set of heroes the skill would affect. For targeted skills, the cached target is
    /// reused unless the skill is special, the target is missing or dead, or the definition asks
    /// for a refresh. Only a freshly selected target is added to the set directly; a reused one is
    /// just passed on to the blocks.
    /// </summary>
    public static HashSet<HeroController> ParseSkillTarget(SkillData skillData, HeroController caster)
    {
        HashSet<HeroController> targetSet = new HashSet<HeroController>();

        HeroController skillTarget = null;
        var skillDef = skillData.Def;
        int skillID = skillDef.ID;
        //集火的target可保存 单体技能的
        if (skillData.Def.skillType == SkillType.Targeted)
        {
            //读取缓存
            skillTarget = skillData.Target;

            if (skillData.IsSp || skillTarget == null || skillData.Target.Dead ||
                skillData.Def.needFresh)//SP or target is dead, reCalculate
            {
                // The new selection is not written back to skillData.Target here.
                skillTarget = SelectTargetBySkill(skillDef.selectTarget, caster, skillID);
                targetSet.Add(skillTarget);
            }
        }

        // The cast-start, use and channel blocks are walked in that order, and the HashSet keeps
        // each hero once.
        ParseSkillBlock(targetSet, skillDef.startCast, caster, skillTarget, skillID);
        ParseSkillBlock(targetSet, skillDef.useSkill, caster, skillTarget, skillID);
        ParseSkillBlock(targetSet, skillDef.channelEffect, caster, skillTarget, skillID);

        return targetSet;
    }
}
