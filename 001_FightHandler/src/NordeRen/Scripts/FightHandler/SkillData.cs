/*
 * Plain data types that describe skills and the runtime state of one skill use, with no behaviour
 * beyond storing fields. SkillDef holds SkillBlocks; each SkillBlock holds three SkillDoBlock
 * slots and a JudgeBlock; and a SkillDoBlock lists the concrete effect blocks: modify, buff,
 * debuff, object, effect, timer, dot, hot, knock-up and knock-back. BuffBlock.onBuffGone,
 * TimerBlock.onTimer and SkillObjectBlock.onObjectHit point back to SkillBlock, so a definition is
 * a recursive tree. SkillData pairs a SkillDef with per-use state such as target, level and
 * cooldowns.
 */
using System.Collections.Generic;

namespace NordeRen.Scripts.FightHandler {
    /// <summary>
    /// Per-use state passed along with a definition. SkillObject hands it unchanged to
    /// ProcessSkillBlock and reads Def.ID for its error logs.
    /// </summary>
    public class SkillData {
        private SkillDef def;
        private HeroController target;

        private int _level = 1;
        private int _rolledPoint = -1;

        public SkillDef Def {
            get {
                return def;
            }
            set {
                def = value;
            }
        }

        public bool IsPowerAdded {
            get;
            set;
        }

        public HeroController Target {
            get {
                return target;
            }
            set {
                target = value;
            }
        }

        public bool IsNormalAttack {
            get;
            set;
        }

        public bool IsSp {
            get;
            set;
        }

        public int SkillCD {
            get;
            set;
        }

        public int TotalCD {
            get;
            set;
        }

        public bool IsTimeScaled {
            get;
            set;
        }

        public int ApplyCount {
            get;
            set;
        }

        public SkillAIType AIType {
            get;
            set;
        }

        public int TriggerCount {
            get;
            set;
        }

        public int Level {
            get {
                return _level;
            }
            set {
                _level = value;
            }
        }

        public int RolledPoint {
            get {
                return _rolledPoint;
            }
            set {
                _rolledPoint = value;
            }
        }
    }
    /// <summary>
    /// A serializable value type of three floats, used for the offset fields of SkillObjectBlock
    /// and EffectBlock.
    /// </summary>
    [System.Serializable]
    public struct Point {
        public float x;
        public float y;
        public float z;

        public Point(float _x, float _y, float _z) {
            x = _x;
            y = _y;
            z = _z;
        }
    }

    public class TargetFilter {
        public CompareSort compareSort;
        public SortFunc sortFunc;
        public int count = 1;
    }

    /// <summary>
    /// Target-selection settings shared by SkillDef, SkillDoBlock and the modify, hot, buff, dot,
    /// debuff and skill-object blocks. The defaults are enemies, count -1, area 1, target included
    /// and no filter.
    /// </summary>
    public class SelectTargetBlock {
        public SelectFuncType selectFuncType;
        public TargetedSelectFunc targetedSelect;
        public MultiSelectFunc multiSelectFunc;
        public TargetType targetType = TargetType.Enemy;
        public int count = -1;
        public float area = 1.0f;
        public bool includeTarget = true;
        public AreaCenterType areaCenter;
        public TargetFilter targetFilter = null;

        public bool needExecuteDelay = false;
        public float executeDelay = 0f;
    }

    public class JudgeBlock {
        public JudgeType judgeType;
        public int rollPoint;
        public float judgeValue;
    }
    /// <summary>
    /// Repetition settings used by SkillDoBlock and ModifyBlock. The default is a fixed count of 1,
    /// with rollMin 1, rollMax 2 and a 0.2 delay kept alongside.
    /// </summary>
    public class MultiDoBlock {
        public float delay = 0.20f;
        public DoCountType doCountType = DoCountType.FixedCount;
        public int fixedDoCount = 1;
        public int rollMax = 2;
        public int rollMin = 1;
    }
    public class ModifyBlock {
        public MultiDoBlock multiDoBlock;
        public SelectTargetBlock selectTarget;
        public ModifyType modifyType = ModifyType.HP;
        public ValueCalculate calValue;
        public int fixedValue;
        public float factor = 1f;
        public int modifyApplyChance = 100;

        public DamageAttribute attribute;
        public ValueCalculate calAttributeValue;
        public float fixedAttributeValue;

    }
    public class HotBlock {
        public SelectTargetBlock selectTarget;

        public ValueCalculate calValue;
        public int fixedValue;

        public DurationCaculate durationCalculate;
        public float fixedDuration;
        public float percent;
        public float applyTime;
        public string tip;
        public bool isOnTop = false;
    }

    public class BuffBlock {
        public bool IsPassive = false;
        public SelectTargetBlock selectTarget;

        public BuffType type;
        public BDValueCalculate calValue;
        public float fixedValue;

        public DurationCaculate durationCalculate;
        public float fixedDuration;
        public SkillBlock onBuffGone = null;
        public BuffApplyChance buffApplyChange;
        public string tip;
        public bool isOnTop = false;
        public bool canBeClean = true;
        public RenewType renewType = RenewType.Undo;
        public int priority = 1;
        public bool needTipHZ = true;
        public int applyCount = -1;
    }

    public class DotBlock {
        public SelectTargetBlock selectTarget;

        public ValueCalculate calValue;
        public int fixedValue;

        public DurationCaculate durationCalculate;
        public float fixedDuration;
        public float percent;
        public float applyTime;
        public string tip;
        public bool isOnTop = false;

    }

    public class DebuffBlock {
        public SelectTargetBlock selectTarget;

        public DebuffType type;
        public BDValueCalculate calValue;
        public float fixedValue;
        public DurationCaculate durationCalculate;
        public float fixedDuration;
        public DebuffApplyChance debuffApplyChange;
        public string tip;
        public bool isOnTop = false;

        public RenewType renewType = RenewType.Undo;
        public int priority = 1;
    }

    /// <summary>
    /// SkillObject reads type to choose a flying or a colliding object, turns moveSpeed into its
    /// MoveSpeed, counts collisions down from maxHitCount and runs onObjectHit against each target
    /// it hits.
    /// </summary>
    public class SkillObjectBlock {
        public SelectTargetBlock selectTarget;

        public SkillObjectType type;
        public SkillBlock onObjectHit;
        public string objectName;
        public Point offset; 
        public MoveType moveType;
        /// <summary>
        /// SkillObject multiplies this by 10, so the default gives 100. Zero is logged as an error
        /// when FightConfig.DEBUG is set and is replaced by 10.
        /// </summary>
        public int moveSpeed = 10;
        /// <summary>
        /// Collider objects stop their timer once this many targets have been hit; fly objects do
        /// not use this field.
        /// </summary>
        public int maxHitCount = 100;
    }

    public class EffectBlock {
        public string name;
        public float delay;
        public string bineBone;
        public EffectBind effectBind;
        public Point offset;
    }

    public class TimerBlock {
        public float time;
        public SkillBlock onTimer;
    }

    public class KnockUpBlock {
        public int flag = 0;
    }

    public class KnockBackBlock {
        public MoveType moveType;
        public float knockDis = 1f;
    }

    /// <summary>
    /// Camera shake settings, with defaults of 0.2 duration, 45 frequency, 1.2 amount and curve 1.
    /// </summary>
    public class ShakeCameraDef{
        public float duration = 0.20f;
        public int frequency = 45;
        public float amount = 1.2f;
        public int amountCurveID = 1;
    }

    /// <summary>
    /// A group of effects applied as one step. Each list or block here may be null, since none is
    /// initialised, and all three clear flags default to false.
    /// </summary>
    public class SkillDoBlock {
        public MultiDoBlock multiDoBlock;
        public SelectTargetBlock selectTarget;

        public List<ModifyBlock> modifyBlocks;
        public List<BuffBlock> buffBlocks;
        public List<DebuffBlock> debuffBlocks;
        public List<SkillObjectBlock> skillObjectBlocks;
        public List<EffectBlock> effectList;
        public List<TimerBlock> timerBlocks;
        public List<DotBlock> dotBlocks;
        public List<HotBlock> hotBlocks;

        public KnockUpBlock knockUpBlock;
        public KnockBackBlock knockBackBlock;
        
        public bool clearDebuff = false;
        public bool clearBuff = false;
        public bool clearSelfBuff = false;

        public ShakeCameraDef shakeCameraDef;
        public string audio;
        public string preCastSkill;
    }

    /// <summary>
    /// A node of the skill tree: three SkillDoBlock slots and one JudgeBlock, each possibly null
    /// because none is initialised.
    /// </summary>
    public class SkillBlock {
        public SkillDoBlock mustDo;
        public JudgeBlock judgeBlock;
        public SkillDoBlock needDo;
        public SkillDoBlock elseDo;
    }
    /// <summary>
    /// Channel defaults: a fixed duration of 2 and an apply period of 0.1.
    /// </summary>
    public class ChannelDef {
        public DurationCaculate calDuration;
        public float applyPeriod = 0.1f;
        public float fixedDuration = 2f;
    }

    /// <summary>
    /// The full definition of a skill, identified by ID. The defaults are a targeted instant cast
    /// with the attack animation, range 0, interruptable and no swing time scaling.
    /// </summary>
    public class SkillDef {
        public int ID;
        public SkillType skillType = SkillType.Targeted;
        public CastStyle style = CastStyle.Instant;
        public float frontSwing;
        public float totalSwing;
        public AnimationType aniType = AnimationType.Attack;
        public string comment = string.Empty;

        public float skillRange = 0;
        public bool needFresh = false;
        public string hideWhileCast;
        public string hideBeforeCast;
        public SelectTargetBlock selectTarget;
        public SkillBlock startCast;
        public SkillBlock useSkill;

        public bool interruptable = true;
        public SkillBlock channelEffect;
        public ChannelDef channelDef;

        public PassiveTrigger passiveTrigger;
        public bool triggerOnce;
        public float triggerValue = 0f;
        public SkillBlock triggerBlock;
        public bool isSwingTimeScaled = false;   
    }
}
