/*
 * Runs one combatant in a tick-based fight. It holds the hero's stats, HP and power, its ordered
 * skill rotation, and a table of passive skills keyed by trigger. Skill definitions are
 * deserialized from XML into a static cache and then interpreted as nested blocks:
 * ProcessSkillBlock runs a mustDo block, evaluates an optional judge to pick needDo or elseDo, and
 * each do-block fans out to targets to change HP or power, add buffs, debuffs, DOTs and HOTs,
 * knock targets around, schedule timers or queue pre-cast skills. Damage passes from ModifyHP on
 * the attacker to ApplyDamage on the target, which handles reflection, reductions, shields, life
 * steal, death and power gain. Per-hero timers sit in TimerList, advance only through
 * TickHeroTimer, and are disposed by HeroDead and ResetController.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System;
using Newtonsoft.Json;

namespace NordeRen.Scripts.FightHandler
{
    /// <summary>
    /// Sorting a list of controllers orders them by each hero's configured base attack range,
    /// smallest first; the live AttackRange, which adds skill and position bonuses, plays no part
    /// in the order. State falls into three groups: stats copied from HeroData and then changed by
    /// effects, rotation state (skill lists, cast and pre-cast indices), and per-fight bookkeeping
    /// (timers, first-hit flags, facing) that ResetController clears.
    /// </summary>
    public class HeroController : IComparable<HeroController>
    {
        /// <summary>
        /// Bit flags for the damageTag argument of ApplyDamage, combined with |. Reflect and DOT
        /// damage is never reflected again, which keeps two reflecting heroes from bouncing damage
        /// back and forth. The critical bit only changes how the number is shown. The passive bit
        /// stops the target's TakeDamage passives, so damage dealt by a passive cannot trigger
        /// another TakeDamage passive.
        /// </summary>
        public const int tagRefelectDamage = 0x1;
        public const int tagDotDamage = 0x2;
        public const int tagCriticalDamage = 0x4;
        public const int tagPassive = 0x8;


        /// <summary>
        /// The constructor stores the caller's lists by reference and copies nothing, so HeroDead
        /// removing this hero from AllyList changes the list every holder sees. TargetList and
        /// RealTargetList start as the same list object until one of their setters replaces it.
        /// </summary>
        private List<HeroController> _allyList;
        private List<HeroController> _realTargetList;
        private List<HeroController> _targetList;

        private HeroData _data;

        //出招码
        private SkillData _currentSkill;
        /// <summary>
        /// NextSkillForUse is filled by SetNextSkillData from either the pre-cast sequence or
        /// Data.SkillSeq; CastFinished always sets NextSpForUse back to null.
        /// </summary>
        private SkillData _nextSkillForUse;
        private SkillData _nextSpForUse;

        private IHeroBehavior _behavior;

        private long _currentHP;
        private long _maxHP;
        /// <summary>
        /// Cached HP ratio, rounded to two decimals each time CurrentHP is set. Judges, cast
        /// conditions and LostHP passives read this rounded value instead of dividing again.
        /// </summary>
        private float _currentHPRatio;

        /// <summary>
        /// Position on the battle line in game-length units; KnockBack clamps it to
        /// 0..BattleLenghtInGame, but StepForward does not.
        /// </summary>
        private int _gamePos;
        private FightController _fightController;

        private int _positionIndex;
        /// <summary>
        /// Bonus added to AttackRange, set once from PositionIndex as index × 40, so slot 3 reaches
        /// 120 units further than slot 0.
        /// </summary>
        private int _positionAttackRange;
        private int _attackRange;

        /// <summary>
        /// Makes the PositionIndex setter grant initial power and position bonuses only once per
        /// controller. ResetController leaves this flag set, so assigning a position after a reset
        /// only stores the index.
        /// </summary>
        private bool _initPowerAdded = false;

        /// <summary>
        /// Both defences are clamped at zero by their setters, so a reduction larger than the
        /// current value leaves 0, not a negative number.
        /// </summary>
        private int _physicalDefence = 0;
        private int _magicDefence = 0;

        /// <summary>
        /// Factor subtracted from one and applied to the base attack speed; the setter recomputes
        /// AttackSpeed each time it is assigned.
        /// </summary>
        private float _attackSpeedPlus = 0;

        /// <summary>
        /// Flat amount added to the base move speed; the setter recomputes MoveSpeed, which
        /// GetMoveSpeed still caps at MaxMoveSpeed.
        /// </summary>
        private float _moveSpeedPlus = 0;


        public FightController CurrentFightController { get { return _fightController; } }

        public HeroData Data { get { return _data; } set { _data = value; } }

        public List<HeroController> AllyList { get { return _allyList; } set { _allyList = value; } }

        public List<HeroController> TargetList { get { return _targetList; } set { _targetList = value; } }

        public List<HeroController> RealTargetList { get { return _realTargetList; } set { _realTargetList = value; } }

        public bool[] CanUseSkill { get { return _canUseSkill; } set { _canUseSkill = value; } }

        /// <summary>
        /// Static cache of deserialized skill definitions keyed by skill ID, shared by every
        /// controller, and nothing in this class removes entries. Every SkillData built for the
        /// same ID points at the same SkillDef, so a write to a Def field is seen by all of them.
        /// </summary>
        public static Dictionary<int, SkillDef> loadedSkillDef = new Dictionary<int, SkillDef>();

        public SkillData NextSkillForUse { get { return _nextSkillForUse; } set { _nextSkillForUse = value; } }

        public SkillData NextSpForUse { get => _nextSpForUse; set => _nextSpForUse = value; }

        /// <summary>
        /// Assigning a skill recomputes swing times and range only when its ID differs from the
        /// current one. Reassigning the same skill keeps the old FrontSwing, TotalSwing and
        /// AttackRange, and assigning null just clears the field, so the next non-null assignment
        /// always recomputes.
        /// </summary>
        public SkillData CurrentSkill
        {
            get
            {
                return _currentSkill;
            }
            set
            {
                if (value == null)
                {
                    _currentSkill = null;
                    return;
                }

                //小招切大招
                if (_currentSkill == null || value.Def.ID != _currentSkill.Def.ID)
                {
                    _currentSkill = value;

                    // Swing times in the definition are converted to game-time ticks with the same
                    // GetGameTime used for cooldowns and timers.
                    FrontSwing = FightController.GetGameTime(_currentSkill.Def.frontSwing);
                    TotalSwing = FightController.GetGameTime(_currentSkill.Def.totalSwing);

                    //！！！队伍攻击目前强行给了巨大的攻击范围
                    if (FightController.CurrentFightType == 2 ||
                        FightController.CurrentFightType == 13)
                    {
                        // In fight types 2 and 13, defenders and reinforcements switch to virtual
                        // attack, which makes AttackRange report 1000000 whatever is stored. Other
                        // heroes take their range from manyiAttackRange indexed by PositionIndex,
                        // so the index must fall within that array.
                        if (IsDefender || IsReinforcement)
                        {
                            NeedVirtualAttack = true;
                        }
                        else
                        {
                            AttackRange = FightController.GetGameLength(FightConfig.manyiAttackRange[PositionIndex]);
                        }
                    }
                    else
                    {
                        if (_currentSkill.IsSp)
                        {
                            //pvp的大招
                            _currentSkill.Def.skillRange = 100000;
                        }
                        // While virtual attack is on, the stored range is left untouched; the
                        // AttackRange getter ignores it anyway.
                        if (!NeedVirtualAttack)
                        {
                            AttackRange = FightController.GetGameLength(_currentSkill.Def.skillRange);
                            if (AttackRange <= 0)
                            {
                                FightController.LogError(_currentSkill.Def.ID + " attack range is 0");
                            }
                        }
                    }
                }
            }
        }

        public IHeroBehavior Behavior
        {
            get
            {
                return _behavior;
            }
            // Setting a behavior links it back to this controller, so the behavior can reach hero
            // state without a separate call. Assigning null leaves the old behavior's link as it
            // was.
            set
            {
                _behavior = value;
                if (_behavior != null)
                {
                    _behavior.Controller = this;
                }
            }
        }

        public int GamePos
        {
            get { return _gamePos; }
            // Every assignment, including ones from KnockBack and StepForward, pushes the new
            // position to the behavior. The first assignment after construction or ResetController
            // also sets IsPositionInited.
            set
            {
                _gamePos = value;
                if (!IsPositionInited)
                {
                    IsPositionInited = true;
                }
                if (Behavior != null)
                {
                    Behavior.UpdatePosition();
                }
            }
        }

        //特殊情况不触发二次初始化
        public int PositionIndex
        {
            get { return _positionIndex; }
            // The first assignment adds initPowerConfig[index] to CurrentPower (skipped when the
            // index is outside that array), sets the position range bonus, and records
            // FightStartHPRatio. For example, index 2 adds initPowerConfig[2] power and 80 range
            // units, and a hero entering at 0.75 HP measures LostHP from 0.75. Defenders with a
            // behavior are also scaled by position.
            set
            {
                _positionIndex = value;

                if (_initPowerAdded == false)
                {
                    if (_positionIndex < FightConfig.initPowerConfig.Length && _positionIndex >= 0)
                    {
                        CurrentPower += FightConfig.initPowerConfig[_positionIndex];
                    }
                    _initPowerAdded = true;

                    if (Behavior != null && IsDefender)
                    {
                        _behavior.SetScaleWithPosition(_positionIndex);
                    }

                    _positionAttackRange = _positionIndex * 40;

                    FightStartHPRatio = CurrentHPRatio;
                }
            }
        }
        public int AttackRange
        {
            // Returns the sum of the skill range and the position bonus, unless virtual attack is
            // on. For example, a skill range of 300 at position index 2 gives 300 + 80 = 380. The
            // setter stores only the skill part.
            get
            {
                if (NeedVirtualAttack)
                {
                    return 1000000;
                }
                return _attackRange + _positionAttackRange;
            }
            set
            {
                _attackRange = value;
            }
        }

        /// <summary>
        /// State machine for this hero. It is created last in the constructor, after skills and the
        /// first NextSkillForUse are ready.
        /// </summary>
        public HeroFSM FSM { get; set; }
        public float[] FirstAttackDelay { get; set; }
        public HeroBehaviorType BehaviorType { get; set; }
        public SkillData ChannelSkill { get; set; }

        public bool IsInFightStatus { get; set; }
        public int FrontSwing { get; set; }
        public int TotalSwing { get; set; }
        public int NormalAttackRange { get; set; }
        public bool Dead { get; set; }
        public bool IsDefender { get; set; }
        public bool IsMainHero { get; set; }
        public bool IsPlayerUsingSp { get; set; }
        public bool IsHoldOn { get; set; }
        public bool IsNPC { get; set; }
        public StateDef CurrentState { get; set; }
        public int UID { get; set; }
        public bool Pause { get; set; }
        public bool NeedVirtualAttack { get; set; }

        public int CDTick { get; set; }
        public int SwingTick { get; set; }
        public int ChannelTick { get; set; }
        public int ChannelPeriod { get; set; }
        public int ChannelDuration { get; set; }
        public HeroController LockedTarget { get; set; }
        public bool Casting { get; set; }
        public bool CastResult { get; set; }
        public FightTimer ChannelTimer { get; set; }
        public bool IsChanneling { get; set; }

        public bool FaceRight { get; set; }
        public int BuffStatus { get; set; }
        public int DebuffStatus { get; set; }

        public HeroController MainHero { get; set; }

        public int DealDamage { get; set; }

        //是否是传送带怪物
        public bool IsStatic { get; set; }
        public int MaxMoveSpeed { get; set; }
        public bool IsReinforcement { get; set; }

        public bool IsManYiBoss { get; set; }


        /// <summary>
        /// These flags start false and switch to true the first time a normal attack lands and the
        /// first time damage is taken, so the FirstNormalAttack and FirstTakeDamage passives fire
        /// once each. ResetController sets them back to false.
        /// </summary>
        public bool IsFirstNormalAttack { get; set; }
        public bool IsFirstTakeDamage { get; set; }

        public bool IsFirstRoundDelayAdded { get; set; }


        public int AttackCount { get; set; }

        public bool IsPositionInited { get; set; }

        /// <summary>
        /// HP ratio recorded when the position index is first set. LostHP passives compare the
        /// current ratio against it.
        /// </summary>
        public float FightStartHPRatio { get; set; }

        //按照出招表 严格执行
        public int CastIndex { get; set; }

        public int SpIndex { get; set; }

        public List<SkillData> SkillList { get; set; }

        public List<SkillData> SpList { get; set; }

        /// <summary>
        /// Indices into SkillList queued by a do-block's preCastSkill string. While HasPreCastSkill
        /// is true, SetNextSkillData uses these before the normal rotation.
        /// </summary>
        public List<int> PreCastSkillSeq { get; set; }
        public int PreCastIndex { get; set; }
        public bool HasPreCastSkill { get; set; }

        /// <summary>
        /// One flag per main-hero SP slot, set by SetPower when CurrentPower reaches the matching
        /// SpPowerConfig threshold. SetPower indexes SpPowerConfig with the same indices, so that
        /// array needs at least three entries.
        /// </summary>
        private bool[] _canUseSkill = new bool[3];

        //特殊处理 主角出大招
        private int _mainHeroAutoUseSpIndex = -1;


        //供pvp AI使用
        public int MainHeroAutoUseSpIndex { get => _mainHeroAutoUseSpIndex; set => _mainHeroAutoUseSpIndex = value; }

        public SkillData PvPSkillData { get; set; }

        public List<FightTimer> TimerList { get; set; }

        /// <summary>
        /// Buff and debuff tables keyed by type; HasDebuff(Silence) and the JudgeType.HasDebuff
        /// count read the matching status bits or this table. PositiveEffect and NegativeEffect are
        /// the lists the clear-buff steps walk.
        /// </summary>
        public Dictionary<BuffType, HeroBuff> MyBuffs { get; set; }

        public Dictionary<DebuffType, HeroDebuff> MyDebuffs { get; set; }
        public List<HOT> MyHots { get; set; }
        public List<DOT> MyDots { get; set; }
        public List<HeroBuff> MyPassiveBuffs { get; set; }

        public List<IHeroEffect> PositiveEffect { get; set; }
        public List<IHeroEffect> NegativeEffect { get; set; }




        /// <summary>
        /// The setter stores the raw value and recomputes the rounded ratio against _maxHP, so
        /// _maxHP must be set first; InitHeroData assigns the field before CurrentHP for this
        /// reason. Example: 450 of 1000 gives a ratio of 0.45.
        /// </summary>
        public long CurrentHP
        {
            get
            {
                return _currentHP;
            }
            set
            {
                _currentHP = value;
                float ratio = (float)_currentHP / (float)_maxHP;
                _currentHPRatio = FightCalculate.RoundTo2Decimal(ratio);
            }
        }

        public float CurrentHPRatio
        {
            get
            {
                return _currentHPRatio;
            }
            set
            {
                _currentHPRatio = value;
            }
        }

        /// <summary>
        /// Changing MaxHP keeps the current ratio and rescales HP to it, truncating toward zero.
        /// For example, ratio 0.45 with a new maximum of 2000 gives 900 HP. The ratio field is not
        /// recomputed here.
        /// </summary>
        public long MaxHP
        {
            get
            {
                return _maxHP;
            }
            set
            {
                _maxHP = value;
                _currentHP = (long)(_currentHPRatio * _maxHP);
            }
        }

        public int PhysicalDefence
        {
            get
            {
                return _physicalDefence;
            }
            set
            {
                _physicalDefence = Math.Max(0, value);
            }
        }

        public int MagicDefence
        {
            get
            {
                return _magicDefence;
            }
            set
            {
                _magicDefence = Math.Max(0, value);
            }
        }

        public long InitHP { get; set; }
        public int CurrentPower { get; set; }
        public int MaxPower { get; set; }

        public int AttackSpeed { get; set; }
        public int MoveSpeed { get; set; }

        public int DodgeValue { get; set; }
        public float DodgeChance { get; set; }

        public float ResistCriticalChance { get; set; }

        public float CriticalChance { get; set; }
        public float HitChance { get; set; }
        public int HitValue { get; set; }


        public int ResistCriticalValue { get; set; }
        public int CriticalValue { get; set; }
        public int CriticalDamage { get; set; }
        public int ResistCriticalDamage { get; set; }
        public int PhysicalDamage { get; set; }
        public int MagicDamage { get; set; }

        public float LifeSteal { get; set; }
        public float ReflectDamage { get; set; }

        public float ReflectPercentDamage { get; set; }
        public int ReduceDamageTaken { get; set; }

        public float ReducePercentTaken { get; set; }
        public long MinHP { get; set; }

        public int AdditionalDamage { get; set; }
        public int AbsorbDamage { get; set; }

        public int TakeHealPlus { get; set; }
        public float TakeHealPlusPercent { get; set; }

        public int HealPlus { get; set; }
        public float HealPlusPercent { get; set; }

        public int ReduceSkillDamageTaken { get; set; }

        //抗性
        public int ResistDebuffChance { get; set; }


        public int SpAdditionalDamage { get; set; }
        public int AbsoluteDamagePlus { get; set; }
        public int AbsoluteDefencePlus { get; set; }

        private float _damagePlus = 1.0f;
        public float DamagePlus
        {
            get
            {
                return _damagePlus;
            }
            set
            {
                _damagePlus = value;
            }
        }

        public float AttackSpeedPlus {
            get
            {
                return _attackSpeedPlus;
            }
            set
            {
                _attackSpeedPlus = value;

                //更新攻速
                AttackSpeed = (int)(Data.BaseAttackSpeed * (1 - _attackSpeedPlus));

            }
        }

        public float MoveSpeedPlus
        {
            get
            {
                return _moveSpeedPlus;
            }
            set
            {
                _moveSpeedPlus = value;

                //更新移速
                MoveSpeed = (int)(Data.BaseMoveSpeed + _moveSpeedPlus);
            }
        }


        /// <summary>
        /// Passive skills grouped by their trigger, filled by AddToPassiveTrigger during
        /// initialization. TriggerPassive runs a list from last to first and removes triggerOnce
        /// entries after they run. HeroDead does not empty this table.
        /// </summary>
        public Dictionary<PassiveTrigger, List<SkillData>> passiveTriggerDict = new Dictionary<PassiveTrigger, List<SkillData>>();


        /// <summary>
        /// PreventDeathEvent is invoked once when HP drops to zero under the PreventDeath buff bit,
        /// and ApplyDamage then detaches every handler. The other events are plain notifications
        /// raised around attacks, casts, heals and interrupts, each receiving one controller.
        /// </summary>
        public event HeroFightEventHandler PreventDeathEvent;
        public event HeroFightEventHandler AbsorbEndEvent;
        public event HeroFightEventHandler AfterNormalAttackEvent;
        public event HeroFightEventHandler ApplyDamageEvent;
        public event HeroFightEventHandler RelfectPercentDamageEvent;
        public event HeroFightEventHandler CastFinishEvent;

        public event HeroFightEventHandler StartCastEvent;
        public event HeroFightEventHandler StartCastSPEvent;
        public event HeroFightEventHandler CastSPFinishEvent;
        public event HeroFightEventHandler InterruptEvent;
        public event HeroFightEventHandler AttackEndEvent;
        public event HeroFightEventHandler TakeAttackEndEvent;
        public event HeroFightEventHandler TakeNormalAttackEndEvent;

        public event HeroFightEventHandler BeforeHealSomeone;
        public event HeroFightEventHandler AfterHealSomeone;
        public event HeroFightEventHandler AfterTakeHeal;


        #region 初始化

        public int CompareTo(HeroController other)
        {
            return this.Data.BaseConfigAttackRange.CompareTo(other.Data.BaseConfigAttackRange);
        }

        /// <summary>
        /// The order of steps matters. InitHeroData sets HP and stats, InitHeroSkill builds
        /// SkillList, SpList and the passive table, InitSkillConfig reads SpList, the Start
        /// passives then run against a fully built hero, and SetNextSkillData needs SkillList.
        /// Defenders face left, and only outside PvP are they marked as NPCs.
        /// </summary>
        public HeroController(HeroData data, List<HeroController> allyList, List<HeroController> targetList, FightController fightController, bool isDefender = false)
        {
            this._data = data;
            this._allyList = allyList;
            this._realTargetList = targetList;
            this._targetList = targetList;
            this._fightController = fightController;

            FaceRight = !isDefender;
            IsDefender = isDefender;
            if (!_fightController.IsPvP && IsDefender)
            {
                IsNPC = true;
            }
            TimerList = new List<FightTimer>();
            MyBuffs = new Dictionary<BuffType, HeroBuff>();
            MyDebuffs = new Dictionary<DebuffType, HeroDebuff>();
            MyHots = new List<HOT>();
            MyDots = new List<DOT>();
            PositiveEffect = new List<IHeroEffect>();
            NegativeEffect = new List<IHeroEffect>();
            MyPassiveBuffs = new List<HeroBuff>();

            PreCastSkillSeq = new List<int>();
            InitHeroData(data);
            InitHeroSkill(data);
            InitSkillConfig();
            TriggerPassive(PassiveTrigger.Start);
            SetNextSkillData();

            FSM = new HeroFSM(this);
        }

        /// <summary>
        /// Returns null for ID 0. A cached definition is returned as-is; otherwise the skill stream
        /// from ConfigHelper is deserialized with XmlSerializer and cached under its ID. A load or
        /// parse failure throws and leaves nothing in the cache.
        /// </summary>
        public static SkillDef GetSkillDef(int id)
        {
            if (id == 0)
            {
                return null;
            }
            if (loadedSkillDef.ContainsKey(id))
            {
                return loadedSkillDef[id];
            }
            else
            {
                if (id == 0)
                {
                    return null;
                }
                Stream stream = FightController.ConfigHelper.LoadSkill(id);
                XmlSerializer xmlSeralizer = new XmlSerializer(typeof(SkillDef));
                SkillDef skillDef = (SkillDef)xmlSeralizer.Deserialize(stream);
                loadedSkillDef.Add(id, skillDef);
                return skillDef;
            }
        }

        /// <summary>
        /// Each call makes a fresh SkillData around the shared definition, so per-cast state such
        /// as targets, levels and cooldowns is never shared between heroes. RolledPoint -1 means no
        /// roll has been made yet, and the LastRoll judge rolls fresh when it sees that value.
        /// </summary>
        public static SkillData GetSkillData(int id)
        {
            SkillData data = new SkillData();
            data.Def = GetSkillDef(id);
            data.RolledPoint = -1;
            return data;
        }

        /// <summary>
        /// Speeds of 5 or less are only logged; setup continues with them. MaxPower set here from
        /// data is replaced in InitHeroSkill, except when a non-main hero's awake skill is passive.
        /// CDTick starts at AttackSpeed, the same value ResetController restores.
        /// </summary>
        private void InitHeroData(HeroData data)
        {
            if (data.BaseAttackSpeed <= 5f)
            {
                FightController.LogError("wrong data.BaseAttackSpeed: " + data.BaseAttackSpeed);
            }
            if (data.BaseMoveSpeed <= 5f)
            {
                FightController.LogError("wrong data.BaseMoveSpeed: " + data.BaseMoveSpeed);
            }

            _maxHP = data.BaseMaxHP;
            MaxPower = data.MaxPower;
            CurrentPower = data.CurrentPower;

            data.BaseAttackSpeed = data.BaseAttackSpeed;
            data.BaseMoveSpeed = data.BaseMoveSpeed;
            AttackSpeed = (int)data.BaseAttackSpeed;
            MoveSpeed = (int)data.BaseMoveSpeed;

            DodgeValue = data.BaseDodgeValue;
            DodgeChance = data.BaseDodgeChance;

            HitValue = data.BaseHitValue;
            HitChance = data.BaseHitChance;

            ResistCriticalChance = data.BaseResistCriticalChance;
            CriticalChance = data.BaseCriticalChance;
            ResistCriticalValue = data.BaseResistCriticalValue;
            CriticalValue = data.BaseCriticalValue;

            CriticalDamage = data.BaseCriticalDamage;
            ResistCriticalDamage = data.BaseResistCriticalDamage;

            PhysicalDamage = data.BasePhysicalDamage;
            PhysicalDefence = data.BasePhysicalDefence;
            MagicDamage = data.BaseMagicDamage;
            MagicDefence = data.BaseMagicDefence;

            MaxMoveSpeed = 800;
            CDTick = AttackSpeed;

            //恢复角色HP
            if (data.CurrentHP > 0)
            {
                CurrentHP = data.CurrentHP;
            }
            else
            {
                CurrentHP = MaxHP;
            }

            InitHP = CurrentHP;
        }
        /// <summary>
        /// The order of SkillList matters. The normal attack, when present, goes first, so index 0
        /// is what CastFinished falls back to under silence. Active talent and HeroSkillList skills
        /// follow, and Data.SkillSeq and the pre-cast sequence index into this order. Skills typed
        /// Passive go to the trigger table and never to SkillList.
        /// </summary>
        private void InitHeroSkill(HeroData data)
        {
            SkillList = new List<SkillData>();
            if (data.NormalSkillID != 0)
            {
                SkillData normalSkillData = GetSkillData(data.NormalSkillID);
                normalSkillData.IsNormalAttack = true;
                normalSkillData.IsPowerAdded = false;
                normalSkillData.IsSp = false;
                normalSkillData.Level = 1;
                SkillList.Add(normalSkillData);

                NormalAttackRange = FightController.GetGameLength(normalSkillData.Def.skillRange);
            }

            if (data.TalentSkillID != 0)
            {
                SkillData normalSkillData = GetSkillData(data.TalentSkillID);

                if (normalSkillData.Def.skillType == SkillType.Passive)
                {
                    AddToPassiveTrigger(normalSkillData);
                }
                else
                {
                    normalSkillData.IsNormalAttack = false;
                    normalSkillData.IsPowerAdded = false;
                    normalSkillData.IsSp = false;
                    normalSkillData.Level = data.TalentSkillLevel;
                    SkillList.Add(normalSkillData);
                }


            }

            if (Data.HeroSkillList != null && Data.HeroSkillList.Length > 0)
            {
                // The list is a '|'-separated string of IDs; IDs of 0 or less are skipped.
                // Convert.ToInt32 throws on an entry that is not a number, which stops
                // construction.
                string[] vals = Data.HeroSkillList.Split('|');
                foreach (string s in vals)
                {
                    int id = Convert.ToInt32(s);
                    if (id > 0)
                    {
                        SkillData skillData = GetSkillData(id);
                        if (skillData.Def.skillType == SkillType.Passive)
                        {
                            AddToPassiveTrigger(skillData);
                        }
                        else
                        {
                            SkillList.Add(skillData);
                        }
                    }
                }
            }
            //从talentSkill表读取
            if (Data.HeroTalentList != null && Data.HeroTalentList.Length > 0)
            {
                // Every ID in the talent list is treated as a passive, whatever its skillType, and
                // goes straight to the trigger table.
                string[] vals = Data.HeroTalentList.Split('|');
                foreach (string s in vals)
                {
                    int id = Convert.ToInt32(s);
                    SkillData skillData = GetSkillData(id);
                    AddToPassiveTrigger(skillData);
                }
            }

            //在队伍第一的就是主角
            IsMainHero = data.EquipOrder == 1;
            SpList = new List<SkillData>();
            // A non-main hero gets at most one SP, its awake skill, and a power cap of 1000, or 0
            // when it has none; a zero cap turns power gain off in AddPower and UseSkillAddPower.
            // The main hero, the one with EquipOrder 1, gets a cap of 1500 and one SP per non-zero
            // MainHeroSpID entry. MainHeroSpLevel is indexed in parallel, so it must be at least
            // as long.
            if (IsMainHero == false)
            {
                if (data.AwakeSkillID != 0)
                {
                    SkillData spSkillData = GetSkillData(data.AwakeSkillID);
                    if (spSkillData.Def.skillType == SkillType.Passive)
                    {
                        AddToPassiveTrigger(spSkillData);
                    }
                    else
                    {
                        spSkillData.IsNormalAttack = false;
                        spSkillData.IsPowerAdded = false;
                        spSkillData.IsSp = true;
                        spSkillData.Level = data.AwakeSkillLevel;
                        SpList.Add(spSkillData);
                        MaxPower = 1000;
                    }
                }
                else
                {
                    MaxPower = 0;
                }
            }
            else
            {
                MaxPower = 1500;
                for (int i = 0; i < data.MainHeroSpID.Length; i++)
                {
                    if (data.MainHeroSpID[i] != 0)
                    {
                        SkillData spSkillData = GetSkillData(data.MainHeroSpID[i]);
                        spSkillData.Level = data.MainHeroSpLevel[i];

                        if (spSkillData.Def.skillType == SkillType.Passive)
                        {
                            AddToPassiveTrigger(spSkillData);
                        }
                        else
                        {
                            spSkillData.IsNormalAttack = false;
                            spSkillData.IsPowerAdded = false;
                            spSkillData.IsSp = true;
                            SpList.Add(spSkillData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The PvP skill is always recorded as PvPSkillData, and its slot as
        /// MainHeroAutoUseSpIndex, when the ID is set and the slot index fits SpList. It replaces
        /// that SP slot only in PvP fights. Every SP then takes its cooldown, converted to game
        /// time, and its AI type from the skill config, so this must run after SpList is built.
        /// </summary>
        public void InitSkillConfig()
        {
            //PvP大招覆盖
            if (Data.PvPSkillID != 0 && Data.PVPSkillIndex >= 0 && Data.PVPSkillIndex < SpList.Count)
            {
                SkillData spSkillData = GetSkillData(Data.PvPSkillID);
                spSkillData.IsNormalAttack = false;
                spSkillData.IsPowerAdded = false;
                spSkillData.IsSp = true;
                spSkillData.Level = Data.PvPSkillLevel;

                MainHeroAutoUseSpIndex = Data.PVPSkillIndex;
                PvPSkillData = spSkillData;

                if (_fightController.IsPvP)
                {
                    SpList[Data.PVPSkillIndex] = spSkillData;
                }
            }



            for (int i = 0; i < SpList.Count; i++)
            {
                int spID = SpList[i].Def.ID;
                SkillConfig spSkillConfig = FightController.ConfigHelper.GetSkillConfig(spID);
                SpList[i].TotalCD = FightController.GetGameTime(spSkillConfig.cdTime);
                SpList[i].AIType = (SkillAIType)spSkillConfig.skillAIType;
            }
        }

        /// <summary>
        /// Skills whose trigger is None are dropped without an error, so a passive set up that way
        /// never runs. Skills sharing a trigger keep insertion order, and TriggerPassive runs them
        /// in reverse.
        /// </summary>
        private void AddToPassiveTrigger(SkillData skillData)
        {
            SkillBlock block = skillData.Def.triggerBlock;
            if (skillData.Def.passiveTrigger != PassiveTrigger.None)
            {
                if (passiveTriggerDict.ContainsKey(skillData.Def.passiveTrigger))
                {
                    List<SkillData> frontList = passiveTriggerDict[skillData.Def.passiveTrigger];
                    frontList.Add(skillData);
                }
                else
                {
                    List<SkillData> backList = new List<SkillData>();
                    backList.Add(skillData);
                    passiveTriggerDict.Add(skillData.Def.passiveTrigger, backList);
                }
            }
        }

        /// <summary>
        /// An empty SkillList leaves NextSkillForUse as it was. A queued pre-cast entry is used
        /// only when it is between 1 and SkillList.Count - 1; otherwise the rotation applies.
        /// Example: with SkillSeq {0, 0, 1} and CastIndex 2, the next skill is SkillList[1].
        /// CastIndex must be a valid SkillSeq index, and CastFinished keeps it within bounds.
        /// </summary>
        private void SetNextSkillData()
        {
            if (SkillList.Count <= 0)
            {
                return;
            }

            bool usePreCastSkill = false;



            if (HasPreCastSkill && PreCastSkillSeq != null && PreCastSkillSeq.Count > 0 && PreCastIndex < PreCastSkillSeq.Count)
            {
                int preSkill = PreCastSkillSeq[PreCastIndex];
                if (preSkill > 0 && preSkill < SkillList.Count)
                {
                    usePreCastSkill = true;

                    NextSkillForUse = SkillList[preSkill];
                }
            }

            if (usePreCastSkill == false)
            {
                if (SkillList.Count >= 1)
                {
                    NextSkillForUse = SkillList[Data.SkillSeq[CastIndex]];
                }
            }
        }
        #endregion

        #region 属性修改统一接口


        /// <summary>
        /// HP is clamped between MinHP and MaxHP, so a positive MinHP keeps ApplyDamage from ever
        /// reaching its death branch. Example: MinHP 0, MaxHP 1000 and a request of -50 store 0.
        /// Nothing changes once the hero is dead.
        /// </summary>
        private void SetHP(long hp, ChangeLog log)
        {
            if (Dead)
            {
                return;
            }
            CurrentHP = Math.Min(MaxHP, Math.Max(MinHP, hp));
            log.IsDepose = true;
        }

        /// <summary>
        /// Power is clamped between 0 and MaxPower. UI updates happen only for non-defenders when a
        /// fight UI exists, so defenders' CanUseSkill flags are never refreshed here. For the main
        /// hero each SP slot unlocks at its threshold; with thresholds of 500, 1000 and 1500, a
        /// power of 1100 gives true, true, false.
        /// </summary>
        private void SetPower(int power, ChangeLog log)
        {
            if (Dead)
            {
                return;
            }
            CurrentPower = Math.Min(MaxPower, Math.Max(0, power));
            log.IsDepose = true;

            if (_fightController.FightUI != null && !IsDefender)
            {
                if (IsMainHero)
                {
                    _fightController.FightUI.UpdateMainHeroPowerBar(this);
                    for (int spIndex = 0; spIndex < CanUseSkill.Length; spIndex++)
                    {
                        if (CurrentPower >= FightConfig.SpPowerConfig[spIndex])
                        {
                            CanUseSkill[spIndex] = true;
                        }
                        else
                        {
                            CanUseSkill[spIndex] = false;
                        }
                    }

                    _fightController.FightUI.UpdateUseSkillTip();

                }
                else
                {
                    _fightController.FightUI.UpdateHeroPowerLine(this, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// When both heroes' hit and dodge values are all zero, no roll is made and the attack
        /// always hits. Otherwise a roll from 1 to 1000 above the computed hit chance is a dodge:
        /// with a hit chance of 850, a roll of 900 misses and 850 hits. A dodge shows the tip and
        /// fires the target's Dodge passives with the attacker as their target.
        /// </summary>
        private bool DodgeSuccess(HeroController target)
        {
            bool dodgeSucess = false;

            //减少判断
            if (HitChance != 0 || HitValue != 0 || target.DodgeChance != 0 || target.DodgeValue != 0)
            {

                int hitChance = FightCalculate.CalculateHitChance(this, target);
                int rollPoint = FightCalculate.Roll(1, 1000);

                if (FightConfig.DEBUG)
                {
                    string tag = IsDefender ? "Defender: " : "Attacker: ";
                    FightController.AddToLog(tag + Data.TypeID + " attack: " + target.Data.TypeID + " get hit chance: " + hitChance + " roll point is: " + rollPoint);
                }
                if (rollPoint > hitChance)
                {
                    if (FightConfig.DEBUG)
                    {
                        string tag = IsDefender ? "Defender: " : "Attacker: ";
                        FightController.AddToLog(tag + Data.TypeID + " attack is dodged by: " + target.Data.TypeID);
                    }
                    dodgeSucess = true;

                    if (target.Behavior != null)
                    {
                        target.Behavior.ShowFightTip(FightTipType.Dodge);
                    }
                    if (Behavior != null)
                    {
                        Behavior.HitMiss();
                    }

                    target.TriggerPassive(PassiveTrigger.Dodge, this);
                }
            }
            return dodgeSucess;
        }

        /// <summary>
        /// A roll from 1 to 1000 at or below the computed chance is a critical: with a chance of
        /// 200, a roll of 150 crits and 201 does not. A chance of 0 or less skips the roll.
        /// </summary>
        private bool CriticalSuccess(HeroController target)
        {
            bool criticalSuccess = false;
            int criticalChance = FightCalculate.CalculateCriticalChance(this, target);

            if (criticalChance > 0)
            {
                int point = FightCalculate.Roll(1, 1000);
                if (FightConfig.DEBUG)
                {
                    string tag = IsDefender ? "Defender: " : "Attacker: ";
                    FightController.AddToLog(tag + Data.TypeID + " attack get critical chance: " + criticalChance + " add roll point is: " + point);
                }
                if (point <= criticalChance)
                {
                    if (FightConfig.DEBUG)
                    {
                        string tag = IsDefender ? "Defender: " : "Attacker: ";
                        FightController.AddToLog(tag + Data.TypeID + " critical attack");
                    }
                    criticalSuccess = true;
                }
            }
            return criticalSuccess;
        }

        /// <summary>
        /// A block apply chance of 100 or more always lands without a roll. Below that, a roll from
        /// 1 to 100 above the chance misses: at 70, a roll of 71 misses. A miss shows the same
        /// dodge tip and HitMiss feedback as a dodge.
        /// </summary>
        private bool SkillHitSuccess(ModifyBlock mBlock, HeroController target)
        {

            bool hitSuccess = true;
            if (mBlock.modifyApplyChance < 100)
            {
                int point = CalculateController.Roll(1, 100);
                if (point > mBlock.modifyApplyChance)
                {
                    hitSuccess = false;

                    if (target.Behavior != null)
                    {
                        target.Behavior.ShowFightTip(FightTipType.Dodge);
                    }
                    if (this.Behavior != null)
                    {
                        Behavior.HitMiss();
                    }
                }
            }
            return hitSuccess;
        }

        /// <summary>
        /// A positive value heals and any other value damages. For a heal, the BeforeHeal passives
        /// run first, then the caster's bonuses apply before the target's own take-heal bonuses in
        /// ApplyHeal. Example: 100 with HealPlusPercent 0.2 and HealPlus 10 sends 130.
        /// </summary>
        private void ModifyHP(int modifyValue, SkillData processSkill, ModifyBlock mBlock, HeroController target)
        {
            if (target == null || target.Dead)
            {
                return;
            }

            if (modifyValue > 0)
            {
                TriggerPassive(PassiveTrigger.BeforeHeal, target);
                modifyValue += (int)(modifyValue * HealPlusPercent) + HealPlus;
                //加成回血效果
                target.ApplyHeal(modifyValue, ChangeLog.GetChangeLog(ModifyReason.Skill, this, processSkill));


                if (AfterHealSomeone != null)
                {
                    AfterHealSomeone(target);
                }
            }
            else
            {
                modifyValue = -modifyValue;

                int tag = 0;
                bool hit = true;
                TriggerPassive(PassiveTrigger.BeforeAttack, target);
                // Only normal attacks, and not those of a ManYi boss, go through dodge and
                // critical rolls; every other skill fires the UseSkill passives. The target's
                // BeforeTakeNomalAttack passives run before the dodge roll, so they can change its
                // dodge stats first.
                if (processSkill.IsNormalAttack && IsManYiBoss == false)
                {
                    target.TriggerPassive(PassiveTrigger.BeforeTakeNomalAttack, this);
                    hit = !DodgeSuccess(target);
                    if (hit)
                    {
                        TriggerPassive(PassiveTrigger.BeforeNormalAttack, target);
                        if (!IsFirstNormalAttack)
                        {
                            TriggerPassive(PassiveTrigger.FirstNormalAttack, target);
                            IsFirstNormalAttack = !IsFirstNormalAttack;
                        }

                        bool critical = false;
                        if ((CriticalChance > 0))
                        {
                            critical = CriticalSuccess(target);
                        }
                        if (critical)
                        {
                            int addCriticalDamage = CalculateController.CalculateCriticalDamage(this, target);
                            tag |= tagCriticalDamage;
                            float criticalFactor = addCriticalDamage / 100f;
                            // The critical damage value is a percentage: 150 turns 200 damage into
                            // 300, truncated to int. The CriticalAttack passives are then fired
                            // with this hero as their own target.
                            modifyValue = (int)(modifyValue * criticalFactor);
                            TriggerPassive(PassiveTrigger.CriticalAttack, this);
                        }
                    }
                }
                else
                {
                    if (passiveTriggerDict.ContainsKey(PassiveTrigger.UseSkill))
                    {
                        TriggerPassive(PassiveTrigger.UseSkill, target);
                    }
                }


                // The apply-chance roll is always made, so a dodged hit still uses it; a dodge stops the damage.
                hit = SkillHitSuccess(mBlock, target) && hit;
                if (hit)
                {
                    //加成伤害效果在ApplyDamage 也就是反弹伤害不计算，hp dot不计算
                    modifyValue = (int)(modifyValue * DamagePlus + AdditionalDamage);

                    modifyValue += processSkill.IsSp ? SpAdditionalDamage : 0;
                    if (processSkill.Def.skillType == SkillType.Passive)
                    {
                        tag |= tagPassive;
                    }
                    target.ApplyDamage(modifyValue, ChangeLog.GetChangeLog(ModifyReason.Skill, this, processSkill), tag);

                    if (Behavior != null)
                    {
                        Behavior.HitSuccess();
                    }

                    // HealFeedback heals the caster by a fraction of the damage sent, before the
                    // target's reductions: 350 sent at 0.1 heals 35, even if a shield absorbed it
                    // all.
                    if (mBlock.attribute != DamageAttribute.None)
                    {
                        switch (mBlock.attribute)
                        {
                            case DamageAttribute.HealFeedback:
                                float healPercent = CalculateController.GetCaculateValue(processSkill, mBlock.calAttributeValue, mBlock.fixedAttributeValue, this, target);
                                ApplyHeal((int)(modifyValue * healPercent), ChangeLog.GetChangeLog(ModifyReason.Skill, this, processSkill));
                                break;
                        }
                    }
                }

                // The attack-end events fire on dodges and misses too, not only on hits. The Take
                // events receive the target itself, not the attacker.
                if (processSkill.IsNormalAttack)
                {
                    if (AfterNormalAttackEvent != null)
                    {
                        AfterNormalAttackEvent(target);
                    }
                    if (target != null && target.TakeNormalAttackEndEvent != null)
                    {
                        target.TakeNormalAttackEndEvent(target);
                    }
                }

                if (AttackEndEvent != null)
                {
                    AttackEndEvent(target);
                }
                if (target != null && target.TakeAttackEndEvent != null)
                {
                    target.TakeAttackEndEvent(target);
                }
            }
        }
        /// <summary>
        /// Reached only through ModifyRoutine, which has already turned away a null target. The
        /// sign selects the direction: positive calls AddPower on the target, negative calls
        /// MinusPower with the magnitude.
        /// </summary>
        private void ModifyPower(int modifyValue, SkillData processSkill, ModifyBlock mBlock, HeroController target)
        {
            if (target.Dead)
            {
                return;
            }

            if (modifyValue > 0)
            {
                target.AddPower(modifyValue, ChangeLog.GetChangeLog(ModifyReason.Skill, this, processSkill));
            }
            else
            {
                target.MinusPower(-modifyValue, ChangeLog.GetChangeLog(ModifyReason.Skill, this, processSkill));
            }
        }
        private void ModifyRoutine(SkillData processSkill, ModifyBlock mBlock, HeroController target)
        {
            //Check
            if (target == null)
            {
                if (FightConfig.DEBUG)
                {
                    FightController.LogError(processSkill.Def.ID + " target is null");
                }
                return;
            }
            if (target.Dead)
            {
                return;
            }

            if (mBlock != null)
            {
                // The value comes from the block's computed and fixed parts, then a positive
                // factor scales it: 200 with factor 0.5 gives 100, while a factor of 0 or less
                // leaves 200. Outside DEBUG a zero value continues and, not being positive, takes
                // ModifyHP's damage path.
                int modifyValue = (int)CalculateController.GetCaculateValue(processSkill, mBlock.calValue, mBlock.fixedValue, this, target);

                if (mBlock.factor > 0)
                {
                    modifyValue = (int)(modifyValue * mBlock.factor);
                }

                if (FightConfig.DEBUG)
                {
                    if (modifyValue == 0)
                    {
                        FightController.LogError(processSkill.Def.ID + " modify value is 0");
                        return;
                    }
                }

                if (mBlock.modifyType == ModifyType.HP)
                {
                    ModifyHP(modifyValue, processSkill, mBlock, target);
                }
                else if (mBlock.modifyType == ModifyType.Power)
                {
                    ModifyPower(modifyValue, processSkill, mBlock, target);
                }
                else
                {
                    if (FightConfig.DEBUG)
                    {
                        FightController.LogError(processSkill.Def.ID + " can't get modify type in modify routine");
                    }
                }
            }
            else
            {
                if (FightConfig.DEBUG)
                {
                    FightController.LogError(processSkill.Def.ID + "can't get modify block in modify routine");
                }
            }
        }


        /// <summary>
        /// The repeat count comes either from a fixed number or from a roll between rollMin and
        /// rollMax; any other count type gives 0. Later repeats run from hero timers delay × i
        /// game-time units away, so they stop if this hero dies, and ModifyRoutine skips a target
        /// that has died meanwhile.
        /// </summary>
        private void MultiModifyRoutine(SkillData processSkill, ModifyBlock mBlock, HeroController target)
        {
            if (mBlock.multiDoBlock != null)
            {
                int delay = FightController.GetGameTime(mBlock.multiDoBlock.delay);
                ModifyRoutine(processSkill, mBlock, target);
                int doCount = 0;

                if (mBlock.multiDoBlock.doCountType == DoCountType.FixedCount)
                {
                    doCount = mBlock.multiDoBlock.fixedDoCount;
                }
                else if (mBlock.multiDoBlock.doCountType == DoCountType.Roll)
                {
                    doCount = CalculateController.Roll(mBlock.multiDoBlock.rollMin, mBlock.multiDoBlock.rollMax);
                }


                if (doCount > 0)
                {
                    ModifyRoutine(processSkill, mBlock, target); //1次执行，

                    for (int i = 1; i < doCount; i++)
                    {
                        //后续执行
                        CreateHeroTimer(delay * i, delay * i,
                            delegate (object o) {
                                ModifyRoutine(processSkill, mBlock, target);
                            }
                        );
                    }
                }

            }
            else
            {
                ModifyRoutine(processSkill, mBlock, target);
            }
        }


        private List<HeroController> SelectTargetListBySkill(SelectTargetBlock sBlock, int skillID, HeroController target)
        {
            // Target choice is delegated to SelectSkillTarget, with the current target passed as
            // context. The list form can return several heroes, and SelectTargetBySkill returns
            // one for targeted skills.
            return SelectSkillTarget.GetSelectTarget(sBlock,this,skillID, target);
        }

        //只选一个
        private HeroController SelectTargetBySkill(SelectTargetBlock sBlock, int skillID)
        {
            return SelectSkillTarget.GetTargetedSelect(sBlock, this, skillID);
        }

        /// <summary>
        /// The list runs backwards so that removing a triggerOnce skill at i does not shift entries
        /// still to be visited. Without an explicit target the passive acts on this hero. The whole
        /// block runs whether or not the hero is dead.
        /// </summary>
        public void TriggerPassive(PassiveTrigger passiveTrigger, HeroController target = null)
        {
            if (passiveTriggerDict.ContainsKey(passiveTrigger))
            {
                List<SkillData> skillDataList = passiveTriggerDict[passiveTrigger];
                
                int count = skillDataList.Count - 1;

                for (int i = count; i >= 0; i--)
                {
                    SkillData processSkill = skillDataList[i];
                    SkillDef skillDef = processSkill.Def;

                    ProcessSkillBlock(processSkill, skillDef.triggerBlock, target != null ? target : this);

                    if (skillDef.triggerOnce == true)
                    {
                        skillDataList.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the onTimer block once, after the converted time, as a hero timer. It does nothing
        /// for a dead caster; SkillDoBlock routes that case to a global timer instead.
        /// </summary>
        private void CreateTimer(SkillData processSkill, TimerBlock tBlock, HeroController target)
        {
            if (Dead)
            {
                return;
            }
            if (tBlock.onTimer != null)
            {
                int time = FightController.GetGameTime(tBlock.time);

                CreateHeroTimer(time, time,
                    delegate (object o)
                    {
                        ProcessSkillBlock(processSkill, tBlock.onTimer, target);
                    }
                );
            }
            else
            {
                if (FightConfig.DEBUG)
                {
                    FightController.LogError(processSkill.Def.ID + " can't get ontimer block in CreateTimer");
                }
            }
        }



        /// <summary>
        /// With its own selectTarget, the block hits every selected hero separately, each with its
        /// own repeat schedule; otherwise it hits the target passed in. A null selection is
        /// skipped.
        /// </summary>
        private void ModifyBlock(SkillData processSkill, ModifyBlock mBlock, HeroController target)
        {
            if (mBlock.selectTarget != null)
            {
                List<HeroController> selectTargetList = SelectTargetListBySkill(mBlock.selectTarget, processSkill.Def.ID, target);
                if (selectTargetList != null)
                {
                    for (int i = 0; i < selectTargetList.Count; i++)
                    {
                        MultiModifyRoutine(processSkill, mBlock, selectTargetList[i]);
                    }
                }
            }
            else
            {
                MultiModifyRoutine(processSkill, mBlock, target);
            }
        }

        /// <summary>
        /// One new HeroBuff per target, set up by CreateBuff with this hero as the source; nothing
        /// here keeps a reference to it. The debuff, DOT and HOT creators below follow the same
        /// target rule.
        /// </summary>
        private void CreateBuffBlock(SkillData processSkill, BuffBlock bBlock, HeroController target)
        {
            if (bBlock.selectTarget != null)
            {
                List<HeroController> selectTargetList = SelectTargetListBySkill(bBlock.selectTarget, processSkill.Def.ID, target);
                if (selectTargetList != null)
                {
                    for (int i = 0; i < selectTargetList.Count; i++)
                    {
                        HeroBuff buff = new HeroBuff();
                        buff.CreateBuff(processSkill, bBlock, this, selectTargetList[i]);
                    }
                }
            }
            else
            {
                HeroBuff buff = new HeroBuff();
                buff.CreateBuff(processSkill, bBlock, this, target);
            }
        }

        private void CreateDebuffBlock(SkillData processSkill, DebuffBlock dbBlock, HeroController target)
        {
            if (dbBlock.selectTarget != null)
            {
                List<HeroController> selectTargetList = SelectTargetListBySkill(dbBlock.selectTarget, processSkill.Def.ID, target);
                if (selectTargetList != null)
                {
                    for (int i = 0; i < selectTargetList.Count; i++)
                    {
                        HeroDebuff debuff = new HeroDebuff();
                        debuff.CreateDebuff(processSkill, dbBlock, this, selectTargetList[i]);
                    }
                }
            }
            else
            {

                HeroDebuff debuff = new HeroDebuff();
                debuff.CreateDebuff(processSkill, dbBlock, this, target);
            }
        }
        private void CreateDotBlock(SkillData processSkill, DotBlock dotBlock, HeroController target)
        {

            if (dotBlock.selectTarget != null)
            {
                List<HeroController> selectTargetList = SelectTargetListBySkill(dotBlock.selectTarget, processSkill.Def.ID, target);
                if (selectTargetList != null)
                {
                    for (int i = 0; i < selectTargetList.Count; i++)
                    {
                        DOT dot = new DOT();
                        dot.CreateDot(processSkill, dotBlock, this, selectTargetList[i]);
                    }
                }
            }
            else
            {
                DOT dot = new DOT();
                dot.CreateDot(processSkill, dotBlock, this, target);
            }
        }

        private void CreateHotBlock(SkillData processSkill, HotBlock hotBlock, HeroController target)
        {
            if (hotBlock.selectTarget != null)
            {
                List<HeroController> selectTargetList = SelectTargetListBySkill(hotBlock.selectTarget, processSkill.Def.ID, target);
                if (selectTargetList != null)
                {
                    for (int i = 0; i < selectTargetList.Count; i++)
                    {
                        HOT hot = new HOT();
                        hot.CreateHot(processSkill, hotBlock, this, selectTargetList[i]);
                    }
                }
            }
            else
            {
                HOT hot = new HOT();
                hot.CreateHot(processSkill, hotBlock, this, target);
            }
        }

        /// <summary>
        /// Static heroes, dead heroes and invincible heroes are not affected. Interrupt runs before
        /// the ManYi boss check, so such a boss still loses an interruptible cast but is never
        /// stopped. Others cannot move for 30 game-time ticks, after which MaxMoveSpeed returns to
        /// 800.
        /// </summary>
        private void KnockUp()
        {
            if (IsStatic || Dead)
            {
                return;
            }

            //无敌伴随无法被击飞
            if ((BuffStatus & HeroBuffStates.Invincible) != 0)
            {
                return;
            }

            Interrupt();

            if (IsManYiBoss)
            {
                return;
            }

            int time = 30;
            MaxMoveSpeed = 0;
            CreateHeroTimer(time, time,
                new TimerHandler(delegate (object o) {
                    MaxMoveSpeed = 800;
                }));

            if (Behavior != null)
            {
                Behavior.KnockUpBehavior(time * FightConfig.gameTimeUnit);
            }
        }

        private void KnockBack(KnockBackBlock knockBackBlock)
        {
            if (IsStatic || Dead)
            {
                return;
            }

            //无敌伴随无法被击飞
            if ((BuffStatus & HeroBuffStates.Invincible) != 0)
            {
                return;
            }

            Interrupt();

            if (IsManYiBoss)
            {
                return;
            }
            // The push goes against the facing direction, so a hero already at the edge behind it
            // is only interrupted. Example: facing right at 500, a push of 200 units lands at 300,
            // and the result is clamped to 0..BattleLenghtInGame. The stop lasts pushed length /
            // 50 ticks, 4 here, and the behavior gets the distance actually moved after clamping.
            if ((FaceRight && GamePos <= 0) ||
                (FaceRight == false && GamePos >= FightController.BattleLenghtInGame))
            {
                return;
            }

            float knockDis = knockBackBlock.knockDis;

            int gameLength = FightController.GetGameLength(knockDis);
            int pos = GamePos;
            if (FaceRight)
            {
                GamePos -= gameLength;
            }
            else
            {
                GamePos += gameLength;
            }

            GamePos = Math.Max(0, Math.Min(FightController.BattleLenghtInGame, GamePos));

            int loopTime = 50;
            int time = gameLength / loopTime;

            MaxMoveSpeed = 0;
            CreateHeroTimer(time, time,
            new TimerHandler(delegate (object o) {
                MaxMoveSpeed = 800;
            }));

            if (Behavior != null)
            {
                Behavior.KnockBackBehavior(time * FightConfig.gameTimeUnit, Math.Abs(pos - GamePos) * FightConfig.gameLenUnit, knockBackBlock);
            }
        }

        /// <summary>
        /// Invincibility blocks dispelling. Only effects marked CanBeClean are removed, so the list
        /// runs backwards for RemoveAt.
        /// </summary>
        private void ClearAllBuff()
        {
            if (Dead)
            {
                return;
            }
            if ((BuffStatus & HeroBuffStates.Invincible) != 0)
            {
                return;
            }

            int count = PositiveEffect.Count - 1;
            for (int i = count; i >= 0; i--)
            {
                IHeroEffect effect = PositiveEffect[i];
                if (effect.IsDepose == false && effect.CanBeClean == true)
                {
                    effect.CleanEffect();
                    PositiveEffect.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Unlike ClearAllBuff, this cleans every live positive effect, including ones not marked
        /// cleanable, then empties the list. ClearAllDebuff below has no invincibility check.
        /// </summary>
        private void ClearAllSelfBuff()
        {
            if (Dead)
            {
                return;
            }
            if ((BuffStatus & HeroBuffStates.Invincible) != 0)
            {
                return;
            }

            for (int i = 0; i < PositiveEffect.Count; i++)
            {
                if (PositiveEffect[i].IsDepose == false)
                {
                    PositiveEffect[i].CleanEffect();
                }
            }
            PositiveEffect.Clear();
        }

        private void ClearAllDebuff()
        {
            if (Dead)
            {
                return;
            }
            for (int i = 0; i < NegativeEffect.Count; i++)
            {
                if (NegativeEffect[i].IsDepose == false)
                {
                    NegativeEffect[i].CleanEffect();
                }
            }
            NegativeEffect.Clear();
        }

        /// <summary>
        /// The steps run in a fixed order: visuals, dispels, camera shake, audio, HP and power
        /// changes, buffs, debuffs, skill objects, timers, DOTs, HOTs, knock-up, knock-back,
        /// pre-cast queue. While the fight waits for its end, the gameplay steps are skipped, but
        /// visuals, shake, audio, timers and the pre-cast queue still run. A dead caster gets the
        /// variant effect made for dead casters.
        /// </summary>
        private void SkillDoBlock(SkillData processSkill, SkillDoBlock doBlock, HeroController target)
        {
            if (Behavior != null && doBlock.effectList != null)
            {
                if (Dead)
                {
                    for (int i = 0; i < doBlock.effectList.Count; i++)
                    {
                        Behavior.CreateSkillEffectAffectDead(doBlock.effectList[i], target, processSkill.Def.ID);
                    }
                }
                else
                {
                    for (int i = 0; i < doBlock.effectList.Count; i++)
                    {
                        Behavior.CreateSkillEffect(doBlock.effectList[i], target, processSkill.Def.ID);
                    }
                }
            }
            if (doBlock.clearBuff)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    target.ClearAllBuff();
                }
            }
            if (doBlock.clearDebuff)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    target.ClearAllDebuff();
                }
            }
            if (doBlock.clearSelfBuff == true)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    ClearAllSelfBuff();
                }
            }


            //镜头抖动
            if (doBlock.shakeCameraDef != null && !IsDefender)
            {
                if (_fightController.CurrentFightScene != null)
                {
                    _fightController.CurrentFightScene.ShakeSceneCamera(doBlock.shakeCameraDef);
                }
            }

            if (doBlock.audio != null && doBlock.audio.Length > 0)
            {
                if(Behavior != null)
                {
                    Behavior.PlayAudioClip(doBlock.audio);
                }
            }

            if (doBlock.modifyBlocks != null)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    for (int i = 0; i < doBlock.modifyBlocks.Count; i++)
                    {
                        ModifyBlock(processSkill, doBlock.modifyBlocks[i], target);
                    }
                }
            }
            if (doBlock.buffBlocks != null)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    for (int i = 0; i < doBlock.buffBlocks.Count; i++)
                    {
                        CreateBuffBlock(processSkill, doBlock.buffBlocks[i], target);
                    }
                }
            }
            if (doBlock.debuffBlocks != null)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    for (int i = 0; i < doBlock.debuffBlocks.Count; i++)
                    {
                        CreateDebuffBlock(processSkill, doBlock.debuffBlocks[i], target);
                    }
                }
            }
            if (doBlock.skillObjectBlocks != null)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    for (int i = 0; i < doBlock.skillObjectBlocks.Count; i++)
                    {
                        SkillObject skillObject = SkillObject.GetSkillObject();
                        skillObject.CreateObject(processSkill, doBlock.skillObjectBlocks[i], this, target);
                    }
                }
            }
            if (doBlock.timerBlocks != null)
            {
                // A dead hero's timers are disposed and TickHeroTimer skips dead heroes, so timers
                // started after death go to the fight controller's global timer. The block is
                // copied into a local inside the loop so each callback keeps its own.
                if (Dead)
                {
                    //死亡之后的时钟
                    for (int i = 0; i < doBlock.timerBlocks.Count; i++)
                    {
                        int time = FightController.GetGameTime(doBlock.timerBlocks[i].time);
                        SkillBlock block = doBlock.timerBlocks[i].onTimer;
                        _fightController.CreateGlobalTimer(time, time,
                            delegate (object o) {
                                ProcessSkillBlock(processSkill, block, target);
                            });
                    }
                }
                else
                {
                    for (int i = 0; i < doBlock.timerBlocks.Count; i++)
                    {
                        CreateTimer(processSkill, doBlock.timerBlocks[i], target);
                    }
                }
            }

            if (doBlock.dotBlocks != null)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    for (int i = 0; i < doBlock.dotBlocks.Count; i++)
                    {
                        CreateDotBlock(processSkill, doBlock.dotBlocks[i], target);
                    }
                }
            }
            if (doBlock.hotBlocks != null)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    for (int i = 0; i < doBlock.hotBlocks.Count; i++)
                    {
                        CreateHotBlock(processSkill, doBlock.hotBlocks[i], target);
                    }
                }
            }


            if (doBlock.knockUpBlock != null)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    target.KnockUp();
                }
            }

            if (doBlock.knockBackBlock != null)
            {
                if (_fightController.IsWaitForEnd == false)
                {
                    target.KnockBack(doBlock.knockBackBlock);
                }
            }

            // The string is split on '|', and only single-digit entries are kept and appended to
            // the sequence: "1|2|x|10" queues 1 and 2. Entries keep adding to a queue that is
            // already running; CastFinished clears it once every entry is used.
            if (doBlock.preCastSkill != null && doBlock.preCastSkill.Length > 0)
            {
                var parts = doBlock.preCastSkill.Split('|');

                for (int i = 0; i < parts.Length; i++)
                {
                    var part = parts[i];
                    if (part.Length == 1 && part[0] >= '0' && part[0] <= '9')
                    {
                        PreCastSkillSeq.Add(part[0] - '0');
                        HasPreCastSkill = true;
                    }
                }
            }
        }
        /// <summary>
        /// With an execute delay, the first selected target is handled at once and the i-th after
        /// delay × i ticks: with a delay of 10, targets 0, 1 and 2 run at 0, 10 and 20. Each target
        /// is copied into a local so every timer callback keeps its own, not the shared loop
        /// counter.
        /// </summary>
        private void ProcessSingleSkillDoBlock(SkillData processSkill, SkillDoBlock doBlock, HeroController target)
        {
            if (doBlock.selectTarget != null)
            {
                List<HeroController> selectTargetList = SelectTargetListBySkill(doBlock.selectTarget, processSkill.Def.ID, target);


                if (doBlock.selectTarget.needExecuteDelay && doBlock.selectTarget.executeDelay > 0 && selectTargetList.Count > 0)
                {
                    int delay = FightController.GetGameTime(doBlock.selectTarget.executeDelay);
                    SkillDoBlock(processSkill, doBlock, selectTargetList[0]);

                    for (int i = 1; i < selectTargetList.Count; i++)
                    {
                        HeroController targetForTimer = selectTargetList[i];
                        CreateHeroTimer(delay * i, delay * i,
                            delegate (object o) {
                                SkillDoBlock(processSkill, doBlock, targetForTimer);
                            }
                        );
                    }
                }
                else
                {
                    for (int i = 0; i < selectTargetList.Count; i++)
                    {
                        SkillDoBlock(processSkill, doBlock, selectTargetList[i]);
                    }
                }
            }
            else
            {
                SkillDoBlock(processSkill, doBlock, target);
            }
        }
        /// <summary>
        /// Same repeat scheme as MultiModifyRoutine, applied to a whole do-block with its target
        /// selection. Timed repeats run against the target captured at scheduling, which may have
        /// died meanwhile.
        /// </summary>
        private void ProcessMultiSkillDoBlock(SkillData processSkill, SkillDoBlock doBlock, HeroController target)
        {
            if (doBlock.multiDoBlock != null)
            {

                int delay = FightController.GetGameTime(doBlock.multiDoBlock.delay);
                ProcessSingleSkillDoBlock(processSkill, doBlock, target);
                int doCount = 0;

                if (doBlock.multiDoBlock.doCountType == DoCountType.FixedCount)
                {
                    doCount = doBlock.multiDoBlock.fixedDoCount;
                }
                else if (doBlock.multiDoBlock.doCountType == DoCountType.Roll)
                {
                    doCount = CalculateController.Roll(doBlock.multiDoBlock.rollMin, doBlock.multiDoBlock.rollMax);
                }

                if (doCount > 0)
                {
                    ProcessSingleSkillDoBlock(processSkill, doBlock, target);

                    for (int i = 1; i < doCount; i++)
                    {
                        CreateHeroTimer(delay * i, delay * i,
                            delegate (object o) {
                                ProcessSingleSkillDoBlock(processSkill, doBlock, target);
                            }
                        );
                    }
                }
            }
            else
            {
                ProcessSingleSkillDoBlock(processSkill, doBlock, target);
            }
        }

        /// <summary>
        /// Only logs, and only in DEBUG; the judges still check for null themselves.
        /// </summary>
        private void CheckTargetValid(HeroController target)
        {
            if (FightConfig.DEBUG)
            {
                if (target == null)
                {
                    FightController.LogError("Can't get target by judge type(TargetHP) in judge block");
                }
            }
        }

        private bool GetJudgeResult(SkillData processSkill, JudgeBlock judgeBlock, HeroController target)
        {
            bool result = false;

            switch (judgeBlock.judgeType)
            {
                case JudgeType.Roll:
                    {
                        // A rollPoint of 999 or more always passes and 0 always fails, both
                        // without rolling. Otherwise a roll from 1 to 1000 passes when at or below
                        // rollPoint and is stored on the skill for LastRoll.
                        if (judgeBlock.rollPoint >= 999)
                        {
                            result = true;
                        }
                        else if (judgeBlock.rollPoint == 0)
                        {
                            result = false;
                        }
                        else
                        {
                            int rollPoint = CalculateController.Roll(1, 1000);
                            result = rollPoint <= judgeBlock.rollPoint;
                            processSkill.RolledPoint = rollPoint;
                        }
                        break;
                    }
                case JudgeType.IsEnemy:
                    {
                        result = target != null && target.IsDefender;
                        break;
                    }
                case JudgeType.HasDebuff:
                    {
                        result = target != null && target.MyDebuffs.Count > 0;
                        break;
                    }
                case JudgeType.LastRoll:
                    {
                        // LastRoll reuses the stored roll so several judges in one cast agree: if
                        // Roll at 300 rolled 250, a LastRoll at 500 passes and one at 200 fails.
                        // StartCast resets the stored roll to -1, and without a prior roll a fresh
                        // roll is made and stored.
                        if (processSkill.RolledPoint < 0)
                        {
                            processSkill.RolledPoint = CalculateController.Roll(1, 1000);
                        }
                        result = processSkill.RolledPoint <= judgeBlock.rollPoint;

                        break;
                    }
                case JudgeType.SelfHP:
                    {
                        result = CurrentHPRatio <= judgeBlock.judgeValue ? true : false;
                        break;
                    }
                case JudgeType.TargetHP:
                    {
                        CheckTargetValid(target);
                        result = target != null && (target.CurrentHPRatio <= judgeBlock.judgeValue ? true : false);
                        break;
                    }

                case JudgeType.GreaterThanTargetHP:
                    {
                        CheckTargetValid(target);
                        result = target != null && (CurrentHPRatio > target.CurrentHPRatio);
                        break;
                    }

                case JudgeType.LessThanTargetHP:
                    {
                        CheckTargetValid(target);
                        result = target != null && (CurrentHPRatio < target.CurrentHPRatio);
                        break;
                    }

                // AllyList loses heroes as they die, so this counts living allies, compared at or
                // below judgeValue. An unknown judge type gives false, which runs elseDo.
                case JudgeType.AllyCount:
                    {
                        result = AllyList != null && AllyList.Count <= judgeBlock.judgeValue;
                        break;
                    }
                default:
                    {
                        if (FightConfig.DEBUG)
                        {
                            FightController.LogError(processSkill.Def.ID + " can't get judge type in GetJudgeResult");
                        }
                        break;
                    }
            }

            return result;
        }

        private void GetTargetedSkillTarget()
        {
        }

        /// <summary>
        /// mustDo always runs first. A block without a judge runs only mustDo; with a judge,
        /// exactly one of needDo or elseDo runs, when present. Nested timers and passives reenter
        /// through this method.
        /// </summary>
        public void ProcessSkillBlock(SkillData processSkill, SkillBlock block, HeroController target)
        {
            if (block.mustDo != null)
            {
                ProcessMultiSkillDoBlock(processSkill, block.mustDo, target);
            }
            if (block.judgeBlock != null)
            {
                bool result = false;

                result = GetJudgeResult(processSkill, block.judgeBlock, target);

                if (result)
                {
                    if (block.needDo != null)
                    {
                        ProcessMultiSkillDoBlock(processSkill, block.needDo, target);
                    }
                }
                else
                {
                    if (block.elseDo != null)
                    {
                        ProcessMultiSkillDoBlock(processSkill, block.elseDo, target);
                    }
                }
            }
        }

        /// <summary>
        /// The Dead flag makes a second call do nothing. Timers go first, so no scheduled effect
        /// fires on a dead hero. The hero is removed from AllyList by UID before the AllyDead
        /// passives run, so it never receives its own AllyDead. Its own Dead passives then run with
        /// Dead already true, which sends their effects through the dead variants in SkillDoBlock.
        /// </summary>
        public void HeroDead()
        {
            if (Dead == true)
            {
                return;
            }

            Dead = true;
            DeposeAllTimer();

            SkillList.Clear();
            MyBuffs.Clear();
            MyDebuffs.Clear();
            PositiveEffect.Clear();
            NegativeEffect.Clear();

            if (_fightController.FightUI != null)
            {
                _fightController.FightUI.HeroDead(this);
            }

            int count = AllyList.Count - 1;
            for (int i = count; i >= 0; i--)
            {
                if (AllyList[i].UID == UID)
                {
                    AllyList.RemoveAt(i);
                    break;
                }
            }


            // During a breakout event each defender death lowers the remaining count and spawns a
            // replacement while the count is still zero or more: from 1 it drops to 0 and spawns,
            // from 0 it drops to -1 and does not.
            if (IsDefender && _fightController.CurrentFightEvent == FightEventType.BreakingOut)
            {
                _fightController.BreakOutEnemyCount -= 1;
                if (_fightController.BreakOutEnemyCount >= 0)
                {
                    _fightController.AddNewEnemy(Data);
                }

                if (_fightController.FightUI != null)
                {
                    _fightController.FightUI.EnemyDead();
                }
            }

            if (Behavior != null)
            {
                Behavior.RemoveCurrentEffect();
                Behavior.DeadBehavior();
            }

            TriggerPassive(PassiveTrigger.Dead);

            for (int i = 0; i < AllyList.Count; i++)
            {
                AllyList[i].TriggerPassive(PassiveTrigger.AllyDead);
            }

            for (int i = 0; i < TargetList.Count; i++)
            {
                TargetList[i].TriggerPassive(PassiveTrigger.EnemyDead);
            }

            if (FightConfig.DEBUG)
            {
                string tag = IsDefender ? "Defender: " : "Attacker: ";
                FightController.AddToLog(tag + Data.TypeID + " Dead");
            }
        }
        #region 与技能相关方法

        public void StartCast()
        {
            if (Dead)
            {
                return;
            }
            // A targeted skill picks a new target when it is an SP, when it has no target or a
            // dead one, or when its definition asks for a fresh target; otherwise it keeps the
            // previous one.
            if (CurrentSkill.Def.skillType == SkillType.Targeted)
            {
                if (CurrentSkill.IsSp ||
                    CurrentSkill.Target == null ||
                    CurrentSkill.Target.Dead ||
                    CurrentSkill.Def.needFresh)
                {
                    CurrentSkill.Target = SelectTargetBySkill(CurrentSkill.Def.selectTarget, CurrentSkill.Def.ID);
                }
            }

            if (Behavior != null)
            {
                Behavior.StartCast(CurrentSkill);
                if (CurrentSkill.IsSp)
                {
                    Behavior.RemoveCurrentEffect();
                }
            }
            // Each cast starts with power not yet granted and no roll stored, so UseSkillAddPower
            // and the LastRoll judge start again for this cast. Interrupt later sets CastResult to
            // false.
            CastResult = true;
            Casting = true;
            CurrentSkill.IsPowerAdded = false;
            CurrentSkill.RolledPoint = -1;

            if (CurrentSkill.Def.startCast != null)
            {
                ProcessSkillBlock(CurrentSkill, CurrentSkill.Def.startCast, CurrentSkill.Target);
            }

            if (StartCastEvent != null)
            {
                StartCastEvent(this);
            }
            if (StartCastSPEvent != null && CurrentSkill.IsSp)
            {
                StartCastSPEvent(this);
            }
            if (CurrentSkill.IsSp)
            {
                TriggerPassive(PassiveTrigger.UseSP, this);
            }
            if (FightConfig.DEBUG)
            {
                StringBuilder debugText = new StringBuilder();
                debugText.AppendFormat("{0} StartCast, use skill is {1}"
                    , Data.TypeID, CurrentSkill.Def.ID);
                string tag = IsDefender ? "Defender: " : "Attacker: ";
                FightController.AddToLog(tag + debugText.ToString());
            }
        }

        /// <summary>
        /// Power is granted before the useSkill block runs, so effects in that block already see
        /// the new power. ApplyCount grows only for skills that have a useSkill block.
        /// </summary>
        public void UseSkill()
        {
            if (Dead)
            {
                return;
            }
            if (Behavior != null)
            {
                Behavior.UseSkill(CurrentSkill);
            }

            UseSkillAddPower(CurrentSkill);
            if (CurrentSkill.Def.useSkill != null)
            {
                CurrentSkill.ApplyCount += 1;
                ProcessSkillBlock(CurrentSkill, CurrentSkill.Def.useSkill, CurrentSkill.Target);
            }

            if (FightConfig.DEBUG)
            {
                if (CurrentSkill != null)
                {
                    StringBuilder debugText = new StringBuilder();
                    debugText.AppendFormat("{0} UseSkill, use skill is {1}"
                        , Data.TypeID, CurrentSkill.Def.ID);
                    string tag = IsDefender ? "Defender: " : "Attacker: ";
                    FightController.AddToLog(tag + debugText.ToString());
                }
            }
        }

        /// <summary>
        /// Grants AttackPlusPower at most once per cast, since StartCast resets the flag. SP casts
        /// and heroes with no power cap never gain power here.
        /// </summary>
        private void UseSkillAddPower(SkillData processSkill)
        {
            if (MaxPower > 0 && processSkill.IsPowerAdded == false && processSkill.IsSp == false)
            {
                AddPower(Data.AttackPlusPower, ChangeLog.GetChangeLog(ModifyReason.SelfAttack, this, processSkill));
                processSkill.IsPowerAdded = true;
            }
        }

        /// <summary>
        /// Finish handler of the channel timer; clearing ChannelTimer lets Interrupt tell whether a
        /// channel is still running.
        /// </summary>
        public void ChannelEnd()
        {
            ChannelTimer = null;
            if (Behavior != null)
            {
                Behavior.StopChannel();
                Behavior.RemoveCurrentEffect();
            }
            ChannelTick = 0;
            ChannelDuration = 0;
            ChannelPeriod = 0;
        }

        /// <summary>
        /// Builds a timer that runs the channel effect every period and calls ChannelEnd when the
        /// duration ends. The callbacks read ChannelSkill, not CurrentSkill, so a later skill
        /// change does not redirect a running channel. The duration may depend on the current
        /// target through the duration calculation.
        /// </summary>
        public void PrepareForChanneling()
        {
            UseSkillAddPower(CurrentSkill);

            ChannelTick = 0;
            ChannelPeriod = FightController.GetGameTime(CurrentSkill.Def.channelDef.applyPeriod);
            ChannelDuration = CalculateController.GetCaculateDuration(CurrentSkill, CurrentSkill.Def.channelDef.calDuration, CurrentSkill.Def.channelDef.fixedDuration, this, CurrentSkill.Target);

            ChannelSkill = CurrentSkill;


            ChannelTimer = CreateHeroTimer(ChannelDuration, ChannelPeriod,
            delegate (object o) {
                ChannelEnd();
            },
            delegate (object o) {
                ProcessSkillBlock(ChannelSkill, ChannelSkill.Def.channelEffect, ChannelSkill.Target);
            });
        }

        /// <summary>
        /// Power regeneration is one timer lasting the maximum fight length and applying once per
        /// second's worth of loops. Its PerSecondAdd reason is not one AddPower shows as a floating
        /// number. Heroes with no power cap get no timer.
        /// </summary>
        public void AddPowerPerSecond()
        {
            if (MaxPower > 0)
            {
                CreateHeroTimer(FightConfig.maxFightLoop, FightConfig.loopPerSec,
                    null,
                    new TimerHandler(
                    delegate (object o) {
                        AddPower(Data.PowerPerSecond, ChangeLog.GetChangeLog(ModifyReason.PerSecondAdd));
                    })
                );  
            }
        }

        /// <summary>
        /// Every hero timer must be created here so that TickHeroTimer advances it and
        /// DeposeAllTimer disposes it; a timer from FightTimer.GetHeroTimer that is not added to
        /// this list is never ticked.
        /// </summary>
        public FightTimer CreateHeroTimer(int totalTime, int applyTime, TimerHandler finishedHandler, TimerHandler applyHandler = null, object arg = null)
        {
            FightTimer timer = FightTimer.GetHeroTimer(totalTime, applyTime, finishedHandler, applyHandler, arg);
            TimerList.Add(timer);
            return timer;
        }

        /// <summary>
        /// When the fight does not require SP checks, every SP may be cast. Attack SPs need an
        /// enemy and are held back when only one enemy is left at 0.2 HP or less. Heal SPs need
        /// some ally below 0.8: allies at 0.9 and 0.75 allow it. Other AI types are always allowed.
        /// </summary>
        public bool CheckForCastCondition(SkillAIType aiType)
        {
            if (!_fightController.NeedCheckSpCondition)
            {
                return true;
            }

            if (aiType == SkillAIType.Attack)
            {
                List<HeroController> enemyList = TargetList;
                if (enemyList.Count <= 0)
                {
                    return false;
                }
                if (enemyList.Count == 1 && enemyList[0].CurrentHPRatio <= 0.2f)
                {
                    return false;
                }
            }
            else if (aiType == SkillAIType.Heal)
            {
                List<HeroController> allyList = AllyList;
                bool needHeal = false;
                for (int i = 0; i < allyList.Count; i++)
                {
                    if (allyList[i].CurrentHPRatio < 0.8f)
                    {
                        needHeal = true;
                        break;
                    }
                }
                if (!needHeal)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsLockedTarget()
        {
            bool inRange = false;
            HeroController newTarget = null;
            // The search starts from AttackRange, or from the live locked target's distance when
            // that is nearer, and keeps the nearest enemy at or below it; on equal distance the
            // later enemy in the list wins. Example: range 300, locked at 250, enemies at 400 and
            // 200 choose 200 and report in range, since 200 < 300. With no enemy found, the lock
            // stays unchanged and the result is false.
            int distance = AttackRange;

            if (LockedTarget != null && LockedTarget.Dead == false)
            {
                distance = Math.Abs(LockedTarget.GamePos - GamePos);
            }

            for (int i = 0; i < _targetList.Count; i++)
            {
                int dis = Math.Abs(_targetList[i].GamePos - GamePos);
                if (dis <= distance)
                {
                    newTarget = _targetList[i];
                    inRange = dis < AttackRange;

                    distance = dis;
                }
            }

            if (newTarget != null)
            {
                if (Behavior != null)
                {
                    if (LockedTarget == null || LockedTarget.UID != newTarget.UID)
                    {
                        Behavior.FaceTarget(newTarget.Behavior);
                    }
                }
                LockedTarget = newTarget;
                // An enemy standing on exactly the same position makes the hero face left.
                if (LockedTarget.GamePos > GamePos)
                {
                    FaceRight = true;
                }
                else
                {
                    FaceRight = false;
                }
            }
            return inRange;
        }

        public void CastFinished()
        {
            Casting = false;
            CastResult = true;

            // Under silence the next skill is forced to SkillList[0] and neither rotation index
            // moves. SP casts also leave both indices, so the normal rotation resumes where it
            // paused.
            if (HasDebuff(HeroDebuffState.Silence))
            {
                NextSkillForUse = SkillList[0];
            }
            else if(CurrentSkill.IsSp == false)
            {
                // A queued pre-cast sequence advances first and is cleared when used up; only
                // without one does the rotation move. CastIndex wraps to 0 when it leaves SkillSeq
                // or points past SkillList: with SkillSeq {0, 1, 2} and two skills, moving from 1
                // to 2 finds SkillSeq[2] = 2, not below 2, and resets to 0.
                if (HasPreCastSkill && PreCastSkillSeq.Count >= 0)
                {
                    PreCastIndex += 1;
                    if (PreCastIndex >= PreCastSkillSeq.Count)
                    {
                        HasPreCastSkill = false;
                        PreCastSkillSeq.Clear();
                        PreCastIndex = 0;
                    }
                }
                else
                {
                    CastIndex += 1;
                    CastIndex = CastIndex <= Data.SkillSeq.Length - 1 && Data.SkillSeq[CastIndex] < SkillList.Count ? CastIndex : 0;
                }

                SetNextSkillData();
            }

            AttackCount += 1;

            NextSpForUse = null;

            if (Behavior != null)
            {
                Behavior.CastFinished();
            }

            if (CastFinishEvent != null)
            {
                CastFinishEvent(this);
            }
            if (CastSPFinishEvent != null && CurrentSkill.IsSp)
            {
                CastSPFinishEvent(this);
            }
            if (FightConfig.DEBUG)
            {
                StringBuilder debugText = new StringBuilder();
                debugText.AppendFormat("{0} CastFinished, hp is {1}"
                    , Data.TypeID, CurrentHP);
                string tag = IsDefender ? "Defender: " : "Attacker: ";
                FightController.AddToLog(tag + debugText.ToString());
            }
        }
        #endregion


        #region 与HP相关方法

        /// <summary>
        /// The steps run in a fixed order: damage event, first-hit passive, reflection,
        /// invincibility check, reductions, shield, HP and life steal, damage credit, then death or
        /// power gain, and finally the TakeDamage and LostHP passives. Reflection comes before the
        /// invincibility check, so an invincible hero still reflects.
        /// </summary>
        public void ApplyDamage(int value, ChangeLog log, int damageTag)
        {
            if (Dead)
            {
                return;
            }
            if (FightConfig.DEBUG)
            {
                if (log.Skill != null)
                {
                    StringBuilder debugText = new StringBuilder();
                    debugText.AppendFormat("{0} use Skill: {1} deal {2} damage  to {3}"
                        , log.Source.Data.TypeID, log.Skill.Def.ID, value, Data.TypeID);
                    string tag = log.Source.IsDefender ? "Defender: " : "Attacker: ";
                    FightController.AddToLog(tag + debugText.ToString());
                }
                else
                {
                    StringBuilder debugText = new StringBuilder();
                    debugText.AppendFormat("{0} deal {1} damage to {2}"
                        , log.Source.Data.TypeID, value, Data.TypeID);
                    string tag = log.Source.IsDefender ? "Defender: " : "Attacker: ";
                    FightController.AddToLog(tag + debugText.ToString());
                }
            }

            if (ApplyDamageEvent != null)
            {
                ApplyDamageEvent(log.Source);
            }

            if (!IsFirstTakeDamage)
            {
                TriggerPassive(PassiveTrigger.FirstTakeDamage, log.Source);
                IsFirstTakeDamage = !IsFirstTakeDamage;
            }

            //反伤和dot伤害不再触发反伤
            if ((damageTag & tagRefelectDamage) == 0 && (damageTag & tagDotDamage) == 0 && IsManYiBoss == false)
            {
                if (ReflectDamage > 0)
                {
                    // Flat reflection returns 30% of the incoming value plus ReflectDamage: 200
                    // incoming with ReflectDamage 10 sends 70 back. Percent reflection sends value
                    // × ReflectPercentDamage, 30 for 200 at 0.15. Both are tagged as reflect
                    // damage, so they are not reflected again.
                    int damage = (int)(value * 0.3f + ReflectDamage);
                    log.Source.ApplyDamage(damage, ChangeLog.GetChangeLog(ModifyReason.ReflectDamage, this), tagRefelectDamage);
                }

                if (ReflectPercentDamage > 0)
                {
                    int damage = (int)(value * ReflectPercentDamage);
                    log.Source.ApplyDamage(damage, ChangeLog.GetChangeLog(ModifyReason.ReflectDamage, this), tagRefelectDamage);

                    if (RelfectPercentDamageEvent != null)
                    {
                        RelfectPercentDamageEvent(log.Source);
                    }
                }
            }

            //无敌BUFF
            if ((BuffStatus & HeroBuffStates.Invincible) != 0)
            {
                return;
            }

            // Example: 200 with ReduceDamageTaken 50 gives 150, then ReducePercentTaken 0.2 gives
            // 120, never below 1.
            int finalValue = Math.Max(1, value - ReduceDamageTaken);
            if (ReducePercentTaken > 0 && finalValue > 0)
            {
                finalValue = (int)Math.Max(1, finalValue * (1 - ReducePercentTaken));
            }

            if (ReduceSkillDamageTaken > 0 && log.Skill != null && log.Skill.IsNormalAttack == false)
            {
                // For a non-normal skill hit this cut comes on top of both earlier reductions,
                // again never below 1.
                finalValue = Math.Max(1, finalValue - ReduceSkillDamageTaken);
            }

            // Example with 90 left: a shield of 40 absorbs 40 and 50 gets through; a shield of 100
            // absorbs all 90 and keeps 10. AbsorbEndEvent fires whenever the shield reaches 0 on
            // this hit, including when it exactly matches the damage.
            int absorbValue = 0;
            if (AbsorbDamage > 0)
            {
                if (AbsorbDamage < finalValue)
                {
                    absorbValue = AbsorbDamage;
                    finalValue -= AbsorbDamage;
                    AbsorbDamage = 0;
                }
                else
                {
                    absorbValue = finalValue;
                    AbsorbDamage -= finalValue;
                    finalValue = 0;
                }

                if (AbsorbDamage <= 0)
                {
                    if (AbsorbEndEvent != null)
                    {
                        AbsorbEndEvent(log.Source);
                    }
                    AbsorbDamage = 0;
                }
            }

            if (finalValue > 0)
            {
                if (Behavior != null)
                {
                    if ((damageTag & tagDotDamage) != 0)
                    {
                        Behavior.ShowDamageNum(finalValue, ((damageTag & tagCriticalDamage) != 0), false);
                    }
                    else if(log.Skill != null && log.Skill.IsSp)
                    {
                        Behavior.ShowDamageNum(finalValue, ((damageTag & tagCriticalDamage) != 0), true);
                    }
                    else
                    {
                        Behavior.ShowDamageNum(finalValue, ((damageTag & tagCriticalDamage) != 0), false);
                    }
                }
                // SetHP clamps to MinHP, and the attacker's life steal uses the damage after
                // reductions and shields: 50 through at 0.2 steal heals 10.
                SetHP(this.CurrentHP - finalValue, log);

                if (log.Source.LifeSteal > 0)
                {
                    log.Source.ApplyHeal((int)(finalValue * log.Source.LifeSteal), ChangeLog.GetChangeLog(ModifyReason.LifeSteal, this, log.Skill));
                }
            }
            // The attacker is credited with the absorbed part too, so DealDamage counts shielded
            // damage.
            log.Source.DealDamage += absorbValue + finalValue;

            if (CurrentHP <= 0)
            {
                // With the PreventDeath bit set, the hero stays alive at the clamped HP, the
                // handlers run, and the event is then emptied, so the same handlers cannot save
                // the hero twice. Without the bit, the opposite side's main hero gains
                // killPlusPowerFactor × 1000 power before death is processed.
                if ((BuffStatus & HeroBuffStates.PreventDeath) != 0)
                {
                    if (PreventDeathEvent != null)
                    {
                        PreventDeathEvent(log.Source);
                        PreventDeathEvent = null;
                    }
                }
                else
                {
                    if (IsDefender && _fightController.MainHero != null)
                    {
                        _fightController.MainHero.AddPower((int)(FightConfig.killPlusPowerFactor * 1000f), ChangeLog.GetChangeLog(ModifyReason.KillHero, log.Source, log.Skill));
                    }
                    else if (!IsDefender && _fightController.EnemyMainHero != null)
                    {
                        _fightController.EnemyMainHero.AddPower((int)(FightConfig.killPlusPowerFactor * 1000f), ChangeLog.GetChangeLog(ModifyReason.KillHero, log.Source, log.Skill));
                    }

                    if (Behavior != null)
                    {
                        Behavior.TakeDamageBehavior();
                    }

                    //大招杀死敌人
                    if (log.Skill != null)
                    {
                        if (log.Skill.IsSp)
                        {
                            if (log.Source != null)
                            {
                                log.Source.TriggerPassive(PassiveTrigger.UseSpKillSomeone, log.Source);
                            }
                        }
                    }

                    // HeroDead runs before KillTarget is looked up. Both the lookup and the
                    // trigger use the killer's table, with the killer passed as the target.
                    HeroDead();
                    if (log.Source.passiveTriggerDict.ContainsKey(PassiveTrigger.KillTarget))
                    {
                        log.Source.TriggerPassive(PassiveTrigger.KillTarget, log.Source);
                    }
                }
            }
            else
            {
                //DOT造成的伤害不显示受击
                if ((damageTag & tagDotDamage) == 0 && Behavior != null)
                {
                    Behavior.TakeDamageBehavior();
                }

                // A hero that survives gains power from the damage taken after reductions and
                // shields, with a different formula for the main hero.
                if (MaxPower > 0)
                {
                    int addValue;
                    if (IsMainHero)
                    {
                        addValue = CalculateController.MainHeroBeHitPlusPower(this, finalValue);
                    }
                    else
                    {
                        addValue = CalculateController.HeroBeHitPlusPower(this, finalValue);
                    }
                    AddPower(addValue, ChangeLog.GetChangeLog(ModifyReason.SelfBeHit, log.Source, log.Skill));
                }
            }

            // These passives still run when this hit has just killed the hero, because HeroDead
            // does not empty passiveTriggerDict.
            if ((damageTag & tagPassive) == 0 && passiveTriggerDict.ContainsKey(PassiveTrigger.TakeDamage))
            {
                TriggerPassive(PassiveTrigger.TakeDamage, log.Source);
            }


            if (passiveTriggerDict.ContainsKey(PassiveTrigger.LostHP))
            {
                List<SkillData> skillDataList = passiveTriggerDict[PassiveTrigger.LostHP];

                int count = skillDataList.Count - 1;

                for (int i = count; i >= 0; i--)
                {
                    SkillData processSkill = skillDataList[i];
                    SkillDef skillDef = processSkill.Def;

                    // Each LostHP passive fires once per step of triggerValue lost since
                    // FightStartHPRatio, but at most once per hit. Example: triggerValue 0.2,
                    // start 1.0, a hit down to 0.55 loses 0.45 and fires the first step (0.2); the
                    // next hit needs 0.4 lost, already met, so it fires again.
                    float lostHPRatio = Math.Max(0, FightStartHPRatio - CurrentHPRatio);
                    float needLostRatio = skillDef.triggerValue * (processSkill.TriggerCount + 1);

                    if (lostHPRatio >= needLostRatio)
                    {
                        ProcessSkillBlock(processSkill, skillDef.triggerBlock, this);
                        processSkill.TriggerCount += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Heals of zero or less change nothing but are still logged in DEBUG. Example: 130 with
        /// TakeHealPlus 5 and TakeHealPlusPercent 0.1 gives 148. SetHP caps the result at MaxHP,
        /// but the heal behavior is shown the uncapped total.
        /// </summary>
        public void ApplyHeal(int value, ChangeLog log)
        {
            if (Dead)
            {
                return;
            }
            int finalValue = value;
            if (finalValue > 0)
            {
                int totalValue = finalValue + TakeHealPlus + (int)(finalValue * TakeHealPlusPercent);

                SetHP(CurrentHP + totalValue, log);
                if (Behavior != null)
                {
                    Behavior.ApplyHealBehavior(totalValue);
                }
                if (AfterTakeHeal != null)
                {
                    AfterTakeHeal(this);
                }
            }
            if (FightConfig.DEBUG)
            {
                StringBuilder debugText = new StringBuilder();
                string fromString = (log.Source == null ? "null" : log.Source.Data.TypeID.ToString());
                debugText.AppendFormat("{0} ApplyHeal to {1}, hp is {2}"
                   , fromString, Data.TypeID, CurrentHP);
                string tag = IsDefender ? "Defender: " : "Attacker: ";
                FightController.AddToLog(tag + debugText.ToString());
            }
        }

        public void AddPower(int value, ChangeLog log)
        {
            // Heroes without a power cap never gain power, and non-positive values are ignored.
            // Only gains from scene passes, food events and skills show a floating number.
            if (MaxPower <= 0 || value <= 0)
            {
                return;
            }

            if (Behavior != null)
            {
                if (log.Reason == ModifyReason.PassScene ||
                log.Reason == ModifyReason.FoodEvent ||
                log.Reason == ModifyReason.Skill)
                {
                    Behavior.ShowPowerIncreaseNum(value);
                }
            }

            SetPower(value + CurrentPower, log);
            if (FightConfig.DEBUG)
            {
                StringBuilder debugText = new StringBuilder();
                string fromString = (log.Source == null ? "null" : log.Source.Data.TypeID.ToString());
                debugText.AppendFormat("{0} AddPower to {1}, value is {2}, reason is {3} after add power is {4}"
                    , fromString, Data.TypeID, value, log.Reason, CurrentPower);
                string tag = IsDefender ? "Defender: " : "Attacker: ";
                FightController.AddToLog(tag + debugText.ToString());
            }
        }

        /// <summary>
        /// Unlike AddPower, this has no guard. SetPower clamps at 0, so 300 minus 500 leaves 0.
        /// </summary>
        public void MinusPower(int value, ChangeLog log)
        {
            SetPower(CurrentPower - value, log);
            if (FightConfig.DEBUG)
            {
                StringBuilder debugText = new StringBuilder();
                string fromString = (log.Source == null ? "null" : log.Source.Data.TypeID.ToString());
                debugText.AppendFormat("{0} MinusPower to {1}, value is {2}, reason is {3}, after minus is: {4}"
                    , fromString, Data.TypeID, value, log.Reason, CurrentPower);
                string tag = IsDefender ? "Defender: " : "Attacker: ";
                FightController.AddToLog(tag + debugText.ToString());
            }
        }

        #endregion

        #region 控制方法

        /// <summary>
        /// A cast survives when nothing is being cast, when its skill is marked uninterruptible, or
        /// when the hero is immune to interrupts or invincible. Otherwise the effects are removed,
        /// a running channel timer is disposed, CastResult becomes false and the state becomes
        /// Interrupt.
        /// </summary>
        public void Interrupt()
        {
            if (!Casting)
            {
                return;
            }

            if(CurrentSkill != null && !CurrentSkill.Def.interruptable)
            {
                return;
            }

            if (HasBuff(HeroBuffStates.ImmuneInterrupt))
            {
                return;
            }

            if (FightConfig.DEBUG)
            {
                StringBuilder debugText = new StringBuilder();
                debugText.AppendFormat("{0} was Interrupted", UID);
                string tag = IsDefender ? "Defender: " : "Attacker: ";
                FightController.AddToLog(tag + debugText.ToString());
            }

            //无敌伴随：免疫打断
            if (HasBuff(HeroBuffStates.Invincible))
            {
                return;
            }

            if (Behavior != null)
            {
                Behavior.InterruptBehavior();

                Behavior.RemoveAllEffect();
            }


            if (ChannelTimer != null)
            {
                ChannelTimer.DeposeTimer();
            }
            if (InterruptEvent != null)
            {
                InterruptEvent(this);
            }
            CastResult = false;

            CurrentState = StateDef.Interrupt;
        }
        #endregion
        #region Tick，数值无关

        public void DeposeAllTimer()
        {
            // Only timers with time left are disposed, but the whole list is cleared either way,
            // which also drops finished timers. The state goes back to None.
            for (int i = 0; i < TimerList.Count; i++)
            {
                if (TimerList[i].TotalTimer > 0)
                {
                    TimerList[i].DeposeTimer();
                }
            }
            TimerList.Clear();
            CurrentState = StateDef.None;
        }

        /// <summary>
        /// Prepares the hero for another round: hold-on, facing, SP cooldowns, timers, lock,
        /// rotation and first-hit flags go back to their starting values. HP, power, buffs and
        /// passives carry over. CurrentSkill is cleared so the next assignment recomputes swing and
        /// range, and IsPositionInited is cleared so the next GamePos assignment marks it again.
        /// </summary>
        public void ResetController()
        {
            if (IsHoldOn == true)
            {
                HeroStopHoldOn();
            }
            if (Behavior != null)
            {
                if (IsDefender)
                {
                    Behavior.FaceLeft();
                }
                else
                {
                    Behavior.FaceRight();
                }


                Behavior.StopChannel();
                Behavior.StopMove();
            }
            if (IsDefender)
            {
                FaceRight = false;
            }
            else
            {
                FaceRight = true;
            }

            for (int i = 0; i < SpList.Count; i++)
            {
                SpList[i].SkillCD = 0;
            }
            DeposeAllTimer();
            LockedTarget = null;
            CurrentSkill = null;
            SpIndex = 0;
            CastIndex = 0;

            SwingTick = 0;
            CDTick = 0;
            Casting = false;
            IsInFightStatus = false;
            IsFirstNormalAttack = false;
            IsFirstTakeDamage = false;
            CDTick = AttackSpeed;

            IsFirstRoundDelayAdded = false;

            SetNextSkillData();

            AttackCount = 0;

            IsPositionInited = false;
        }

        public void TickHeroTimer()
        {
            // The count is fixed before the loop, so timers created by callbacks during this pass
            // are not ticked until the next one. Finished timers, with negative TotalTimer, are
            // dropped; a dead hero ticks nothing.
            int count = TimerList.Count - 1;
            for (int i = count; i >= 0; i--)
            {
                if (!Dead)
                {
                    if (TimerList[i].TotalTimer < 0)
                    {
                        TimerList.RemoveAt(i);
                    }
                    else
                    {
                        TimerList[i].TimerTick();
                    }
                }
            }
        }
        #endregion
        #region 暂停控制

        /// <summary>
        /// Both calls are idempotent: repeated hold-ons pause the behavior once, and only a held
        /// hero resumes.
        /// </summary>
        public void HeroStartHoldOn()
        {
            if (!IsHoldOn)
            {
                if (Behavior != null)
                {
                    Behavior.PauseBehavior();
                }
                IsHoldOn = true;
            }
        }
        public void HeroStopHoldOn()
        {
            if (IsHoldOn)
            {

                if (Behavior != null)
                {
                    Behavior.ResumeBehavior();
                }
                IsHoldOn = false;
            }
        }
        #endregion
        #region 增删状态

        /// <summary>
        /// Status values are bitmasks; a state is active when its bit is set. Silence or stun
        /// blocks skills, while only stun stops the hero, so a silenced hero can still move.
        /// </summary>
        public bool HasDebuff(int bit)
        {
            return (DebuffStatus & bit) != 0;
        }

        public bool CanHeroUseSkill()
        {
            return (!HasDebuff(HeroDebuffState.Silence) && !HasDebuff(HeroDebuffState.Stun));
        }

        public bool IsHeroStop()
        {
            return HasDebuff(HeroDebuffState.Stun);
        }

        public bool HasBuff(int bit)
        {
            return (BuffStatus & bit) != 0;
        }
        #endregion

        #region 移动

        /// <summary>
        /// The knock cap wins over real speed: MoveSpeed 350 during a knock, with MaxMoveSpeed 0,
        /// gives 0.
        /// </summary>
        public int GetMoveSpeed()
        {
            return Math.Min(MaxMoveSpeed, MoveSpeed);
        }

        /// <summary>
        /// A speed of 0 or less stops the move animation and leaves the position as it is.
        /// Otherwise the hero moves its full speed toward its facing on each call. Nothing here
        /// clamps to the battle edges, but each move goes through the GamePos setter, which updates
        /// the behavior.
        /// </summary>
        public void StepForward()
        {
            int moveSpeed = GetMoveSpeed();
            if (moveSpeed <= 0)
            {
                if (Behavior != null)
                {
                    Behavior.StopMove();
                }
                return;
            }

            if (Behavior != null)
            {
                Behavior.StartMove();
            }

            if (FaceRight)
            {
                GamePos += moveSpeed;
            }
            else
            {
                GamePos -= moveSpeed;
            }
        }

        #endregion
    }
}
