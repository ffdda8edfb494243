/*
 * Exercises the fight engine's rules with xUnit by building heroes on a FightController, casting
 * skills made from XML fragments and checking HP, stats and effect collections afterwards.
 * RuleConfig is installed as FightController.ConfigHelper and serves the SkillDef text and
 * SkillConfig rows that Register stores. xUnit creates a new class instance for every test, so the
 * constructor resets the static state each time: it clears data, installs the config, sets the
 * fight type and seed 0, then calls Init. Tick drives a hero's timers so durations can be checked
 * in ticks. Seeded rolls make every chance-based outcome repeatable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using NordeRen.Scripts.FightHandler;
using Xunit;

namespace Game.Tests
{
    // Tests that touch the engine's static state (seed, ConfigHelper, skill cache) run one at a time.
    [CollectionDefinition("FightStatics", DisableParallelization = true)]
    public class FightStaticsCollection { }

    // Serves the SkillDef XML and SkillConfig rows each test builds.
    sealed class RuleConfig : IFightConfig
    {
        /// <summary>
        /// Maps each registered skill id to its SkillDef XML text.
        /// </summary>
        public readonly Dictionary<int, string> Skills = new Dictionary<int, string>();
        /// <summary>
        /// Optional per-skill formula rows. A skill registered without one gets the default row
        /// from GetSkillConfig.
        /// </summary>
        public readonly Dictionary<int, SkillConfig> Configs = new Dictionary<int, SkillConfig>();

        public SkillConfig GetSkillConfig(int skillID)
        {
            SkillConfig c;
            // An id with no stored row still gets a SkillConfig whose skillID matches, with all
            // other fields left at their defaults.
            return Configs.TryGetValue(skillID, out c) ? c : new SkillConfig { skillID = skillID };
        }

        public Stream LoadSkill(int id)
        {
            // Every call returns a fresh stream over the UTF-8 bytes, so a skill can be loaded any
            // number of times. An id that was never registered throws KeyNotFoundException from
            // the indexer.
            return new MemoryStream(Encoding.UTF8.GetBytes(Skills[id]));
        }
    }

    [Collection("FightStatics")]
    public class FightRulesTests
    {
        /// <summary>
        /// Each test instance owns its config and controller. The constructor wires both into the
        /// static fight state.
        /// </summary>
        readonly RuleConfig config = new RuleConfig();
        readonly FightController fight = new FightController();
        /// <summary>
        /// Register pre-increments this counter, so the first skill in a test gets id 1001 and
        /// every later skill gets a new id.
        /// </summary>
        int lastSkillId = 1000;

        /// <summary>
        /// Order matters: static data is cleared before the new config is installed, and the seed
        /// is reset before Init. Tests that never reseed therefore start from the same roll
        /// sequence (473, 638, 11).
        /// </summary>
        public FightRulesTests()
        {
            FightController.ClearData();
            FightController.ConfigHelper = config;
            FightController.CurrentFightType = 0;
            FightCalculate.SetSeed(0);
            fight.Init(false);
        }

        /// <summary>
        /// Invariant culture keeps the decimal point a dot, so 0.3 is written as "0.3" in the XML
        /// whatever the machine's culture.
        /// </summary>
        static string F(float v) => v.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// A single ModifyBlock with a fixed value. In these tests a negative value damages the
        /// target and a positive one heals it.
        /// </summary>
        static string Hit(int value) => "<modifyBlocks><ModifyBlock><fixedValue>" + value + "</fixedValue></ModifyBlock></modifyBlocks>";

        /// <summary>
        /// For kind "Buff" this yields a
        /// &lt;buffBlocks&gt;&lt;BuffBlock&gt;…&lt;/BuffBlock&gt;&lt;/buffBlocks&gt; element. The
        /// type and renew rule are written through their enum names, and extra is placed inside the
        /// block for optional tags such as applyCount, IsPassive or canBeClean.
        /// </summary>
        static string Block(string kind, object type, float value, float seconds, RenewType renew, string extra) =>
            "<" + kind.ToLowerInvariant() + "Blocks><" + kind + "Block><type>" + type + "</type><fixedValue>" + F(value) + "</fixedValue><fixedDuration>" +
            F(seconds) + "</fixedDuration><renewType>" + renew + "</renewType>" + extra + "</" + kind + "Block></" + kind.ToLowerInvariant() + "Blocks>";

        /// <summary>
        /// Renew defaults to Undo, under which a second cast of the same type leaves the first
        /// effect unchanged (see RenewCases).
        /// </summary>
        static string Buff(BuffType type, float value, float seconds, RenewType renew = RenewType.Undo, string extra = "") =>
            Block("Buff", type, value, seconds, renew, extra);

        static string Debuff(DebuffType type, float value, float seconds, RenewType renew = RenewType.Undo, string extra = "") =>
            Block("Debuff", type, value, seconds, renew, extra);

        // A DOT or HOT that ticks every 0.3 s (10 ticks).
        static string OverTime(bool hot, int value, float seconds, float percent)
        {
            // The element names become Hot/hotBlocks or Dot/dotBlocks. The step time is always 0.3
            // s, and percent scales value into the total (200 at 0.5 gives 100).
            string kind = hot ? "Hot" : "Dot";
            return "<" + kind.ToLowerInvariant() + "Blocks><" + kind + "Block><fixedValue>" + value + "</fixedValue><fixedDuration>" + F(seconds) +
                   "</fixedDuration><percent>" + F(percent) + "</percent><applyTime>0.3</applyTime></" + kind + "Block></" + kind.ToLowerInvariant() + "Blocks>";
        }

        /// <summary>
        /// Wraps mustDo in a SkillDef under useSkill. A passed cfg is changed in place: its skillID
        /// is overwritten with the new id before it is stored.
        /// </summary>
        int Register(string mustDo, SkillConfig cfg = null)
        {
            int id = ++lastSkillId;
            config.Skills[id] = "<SkillDef><ID>" + id + "</ID><useSkill><mustDo>" + mustDo + "</mustDo></useSkill></SkillDef>";
            if (cfg != null)
            {
                cfg.skillID = id;
                config.Configs[id] = cfg;
            }
            return id;
        }

        SkillData Skill(string mustDo, int level = 1, SkillConfig cfg = null)
        {
            // Registering first means the id exists in the config before GetSkillData is asked for
            // it. The level is set afterwards because the formulas scale with it.
            SkillData s = HeroController.GetSkillData(Register(mustDo, cfg));
            s.Level = level;
            return s;
        }

        /// <summary>
        /// Runs the skill's useSkill block against the target at once. No ticks pass between casts.
        /// </summary>
        static void Cast(HeroController caster, SkillData s, HeroController target) => caster.ProcessSkillBlock(s, s.Def.useSkill, target);

        /// <summary>
        /// Registers a new skill on every call, so repeated casts of the same text still get
        /// distinct ids.
        /// </summary>
        void Cast(HeroController caster, string mustDo, HeroController target) => Cast(caster, Skill(mustDo), target);

        // Built the way the fight builds its sides: one HeroData through InitMyList or InitEnemyList.
        HeroController Hero(bool enemy, Action<HeroData> set = null)
        {
            // Default hero: 1000 max HP and 100 attack, the figures most expected values in these
            // tests are built from.
            HeroData d = new HeroData
            {
                BaseMaxHP = 1000, BasePhysicalDamage = 100, BaseAttackSpeed = 60, BaseMoveSpeed = 60, SkillSeq = new[] { 0 }, Level = 1
            };
            // The tweak runs before the side is built, so changed base stats are already in place
            // during initialisation.
            if (set != null)
                set(d);
            List<HeroData> list = new List<HeroData> { d };
            if (enemy)
                fight.InitEnemyList(list);
            else
                fight.InitMyList(list);
            // Takes the last entry of the chosen side, which is the controller built from d.
            List<HeroController> side = enemy ? fight.EnemyList : fight.MyList;
            return side[side.Count - 1];
        }

        /// <summary>
        /// One TickHeroTimer call is one tick. The duration tests expect 3 s to be 100 ticks and
        /// 0.3 s to be 10.
        /// </summary>
        static void Tick(HeroController h, int ticks)
        {
            for (int i = 0; i < ticks; i++)
                h.TickHeroTimer();
        }

        [Fact]
        public void SeededRollReplaysTheSameSequenceOverAnInclusiveRange()
        {
            FightCalculate.SetSeed(0);
            // CalculateController.Roll and FightCalculate.Roll draw from the same seeded sequence.
            // After reseeding, the first FightCalculate.Roll gives 473 again.
            Assert.Equal(new[] { 473, 638, 11 }, new[] { CalculateController.Roll(), CalculateController.Roll(), CalculateController.Roll() });
            FightCalculate.SetSeed(0);
            Assert.Equal(473, FightCalculate.Roll());
            FightCalculate.SetSeed(0);
            // Roll(10, 20) with seed 0 gives 13. Roll(5, 5) returning 5 shows that the upper bound
            // can be drawn.
            Assert.Equal(13, FightCalculate.Roll(10, 20));
            Assert.Equal(5, FightCalculate.Roll(5, 5));
        }

        // Caster: attack 100, max HP 2000, talisman damage 25, cure +20 % +30. Target: max HP 10000,
        // physical defence 10, magic defence 20, talisman defence 5 (a +20 gap). Skill level 10.
        [Theory]
        [InlineData(ValueCalculate.NoCalculate, 77)]
        [InlineData(ValueCalculate.CalDamage, -30)]             // 10000/400 = 25, * 120% = 30
        [InlineData(ValueCalculate.HealByCalDamage, 30)]
        [InlineData(ValueCalculate.PhysicalAttackDamage, -526)] // (10 + 14*3 + 12e6/31020) * 1.2
        [InlineData(ValueCalculate.SpecialAttackDamage, -485)]  // (10 + 14*3 + 6e6/17020) * 1.2
        [InlineData(ValueCalculate.GuanYuAttackDamage, -491)]   // 10 + (14 + 12e6/31020) * 1.2 at full HP
        [InlineData(ValueCalculate.GuanYuAttackDamage, -723, 1000)]  // the HP factor 1.5 at half HP
        [InlineData(ValueCalculate.BeheadDamage, -542)]         // (10 + 14*3 + 10*40) * 1.2
        [InlineData(ValueCalculate.SlayAttackDamage, -526)]     // target at full HP: factor 1
        [InlineData(ValueCalculate.BossDamage2, -20000)]
        [InlineData(ValueCalculate.MaxHpDamage, -30000)]
        [InlineData(ValueCalculate.CaoCaoSkill, 0)]
        [InlineData(ValueCalculate.PhysicalHeal, 75)]           // 100*0.5 + 10*50/100 + 20
        [InlineData(ValueCalculate.DoctorHeal, 690)]            // (50 + 500) * 1.2 + 30
        [InlineData(ValueCalculate.LevelHeal, 520)]
        [InlineData(ValueCalculate.PowerBonus, 520)]
        [InlineData(ValueCalculate.SrcHpHeal, 2000)]
        public void ValueFormulaIsPickedByTheSkillAndFixedValueOnlyWithoutOne(ValueCalculate formula, int expected, int srcHp = 2000)
        {
            // srcHp defaults to the full 2000. The 1000 case puts the caster at half HP for the
            // GuanYu row.
            HeroController src = Hero(false, d =>
            {
                d.BaseMaxHP = 2000; d.CurrentHP = srcHp; d.TalismanAbsoluteDamageRate = 25; d.CureEffectRate = 20; d.CureEffect = 30;
            });
            HeroController des = Hero(true, d =>
            {
                d.BaseMaxHP = 10000; d.BasePhysicalDefence = 10; d.BaseMagicDefence = 20; d.TalismanAbsoluteDefenceRate = 5;
            });
            // Level 10 feeds the "14" terms in the row comments. The other fields are the skill
            // row the damage and heal formulas read.
            SkillData skill = Skill("", 10, new SkillConfig
            {
                damage = 10, damageBase = 3, damagePlus = 40, healBase = 20, healPlus = 50, healRate = 0.5f
            });
            // The fixed value 77 is returned only by the NoCalculate row. The int cast drops any
            // fraction of the float result.
            Assert.Equal(expected, (int)CalculateController.GetCaculateValue(skill, formula, 77, src, des));
        }

        [Fact]
        public void DamageFormulasFollowHpAndLevelThresholds()
        {
            HeroController src = Hero(false);
            // A defence this large shows the floor: CalDamage still deals one point and
            // HealByCalDamage still heals one.
            HeroController wall = Hero(true, d => d.BasePhysicalDefence = 100000);
            HeroController des = Hero(true, d => { d.BaseMaxHP = 10000; d.CurrentHP = 600; });
            SkillData skill = Skill("", 1, new SkillConfig { damageBase = 1, damagePlus = 40 });

            Assert.Equal(-1, FightCalculate.CalDamage(src, wall, skill));
            Assert.Equal(1, FightCalculate.HealByCalDamage(src, wall, skill));
            // At 6 % of max HP the beheading deals exactly the HP left; one point above, the formula.
            Assert.Equal(-600, FightCalculate.BeheadDamage(src, des, skill));
            des.CurrentHP = 601;
            // One HP above the threshold the formula applies: 10000 / 100 + 40 = 140.
            Assert.Equal(-(10000 / 100 + 40), FightCalculate.BeheadDamage(src, des, skill));
            // Slay: 1.0 at full HP, 1.25 at half. Level 1, no defence: 100 + 40*0.75 = 130.
            des.CurrentHP = 10000;
            Assert.Equal(-130, FightCalculate.SlayAttackDamage(src, des, skill));
            des.CurrentHP = 5000;
            // At half HP the factor is 1.25: 130 * 1.25 = 162.5, and the half is dropped, giving
            // 162.
            Assert.Equal(-162, FightCalculate.SlayAttackDamage(src, des, skill));
            // CaoCaoSkill switches from 0 to 1 between level 111 and level 112.
            skill.Level = 111;
            Assert.Equal(0, FightCalculate.CaoCaoSkill(src, des, skill));
            skill.Level = 112;
            Assert.Equal(1, FightCalculate.CaoCaoSkill(src, des, skill));
        }

        [Fact]
        public void DurationsComeInTicksAndBuffValuesFromFormulaOrFixedValue()
        {
            HeroController src = Hero(false), des = Hero(true);
            SkillData skill = Skill("", 10, new SkillConfig
            {
                buffDurationBase = 3, buff2DurationBase = 1.5f, debuffDurationBase = 0.9f,
                buffEffectBase = 5, buffEffectPlus = 2, buff2EffectBase = 1, buff2EffectPlus = 3, debuffEffectBase = 4, debuffEffectPlus = 1
            });

            // With NoCalculate the fixed 3 s becomes 100 ticks. The formula rows ignore the fixed
            // 9 and use their base seconds: 3 s gives 100, 1.5 s gives 50, 0.9 s gives 30.
            Assert.Equal(100, CalculateController.GetCaculateDuration(skill, DurationCaculate.NoCalculate, 3, src, des));
            Assert.Equal(100, CalculateController.GetCaculateDuration(skill, DurationCaculate.BuffDuration, 9, src, des));
            Assert.Equal(50, CalculateController.GetCaculateDuration(skill, DurationCaculate.Buff2Duration, 9, src, des));
            Assert.Equal(30, CalculateController.GetCaculateDuration(skill, DurationCaculate.DebuffDuration, 9, src, des));

            // None returns the fixed 7. The value rows are base + plus * level at level 10: 5 +
            // 2*10 = 25, 1 + 3*10 = 31, 4 + 1*10 = 14.
            Assert.Equal(7, CalculateController.GetBDCaculateValue(skill, BDValueCalculate.None, 7, src, des));
            Assert.Equal(25, CalculateController.GetBDCaculateValue(skill, BDValueCalculate.BuffValue, 7, src, des));
            Assert.Equal(100, CalculateController.GetBDCaculateValue(skill, BDValueCalculate.AobaiBuffValue, 7, src, des));
            Assert.Equal(31, CalculateController.GetBDCaculateValue(skill, BDValueCalculate.Buff2Value, 7, src, des));
            Assert.Equal(14, CalculateController.GetBDCaculateValue(skill, BDValueCalculate.DebuffValue, 7, src, des));
        }

        [Fact]
        public void ChancesArePerMille()
        {
            HeroController src = Hero(false, d => { d.Level = 5; d.BaseCriticalChance = 60; d.BaseCriticalDamage = 50; });
            HeroController des = Hero(true, d => { d.Level = 1; d.BaseResistCriticalChance = 10; d.BaseResistCriticalDamage = 20; });
            SkillData skill = Skill("");

            // Chances are out of 1000, and with no hit or dodge stats the attack always hits.
            Assert.Equal(1000, CalculateController.CalculateHitChance(src, des));   // no hit or dodge stats
            src.HitValue = 10;
            float hit = CalculateController.CalculateHitChance(src, des);
            src.HitChance = 5;
            des.DodgeChance = 15;
            // Flat HitChance 5 less DodgeChance 15 is -10 percent, which is -100 per mille.
            Assert.Equal(hit - 100, CalculateController.CalculateHitChance(src, des));   // flat chances add as percent
            des.DodgeValue = 59;
            Assert.Equal(757, CalculateController.CalculateHitChance(src, des));   // 11/21 * 30 + 70 - 10
            Assert.Equal(500, CalculateController.CalculateCriticalChance(src, des));
            Assert.Equal(180, CalculateController.CalculateCriticalDamage(src, des));
            // Debuff odds: 0.7 at equal levels, +gap^1.5/50 when higher, -gap^1.5/100 when lower.
            Assert.Equal(860, CalculateController.DebuffOdds(src, des, skill));
            Assert.Equal(620, CalculateController.DebuffOdds(des, src, skill));
            Assert.Equal(700, CalculateController.DebuffOdds(src, src, skill));
        }

        // Critical chance (60 - 10) * 10 = 500 per mille; critical damage 150 + 50 - 20 = 180 %.
        [Theory]
        [InlineData(1932, true, 180)]   // first roll 500 <= 500: critical
        [InlineData(912, true, 100)]    // first roll 501 > 500: plain hit
        [InlineData(1932, false, 100)]  // only normal attacks can be critical
        public void NormalAttackIsCriticalWhenTheSeededRollIsWithinTheChance(int seed, bool normalAttack, int expectedLoss)
        {
            // The registered id becomes the hero's NormalSkillID, and the test casts
            // src.SkillList[0] as the normal attack.
            int attack = Register(Hit(-100));
            HeroController src = Hero(false, d => { d.NormalSkillID = attack; d.BaseCriticalChance = 60; d.BaseCriticalDamage = 50; });
            HeroController des = Hero(true, d => { d.BaseResistCriticalChance = 10; d.BaseResistCriticalDamage = 20; });
            SkillData skill = normalAttack ? src.SkillList[0] : Skill(Hit(-100));

            FightCalculate.SetSeed(seed);
            Cast(src, skill, des);
            // A critical hit loses 100 * 180% = 180 HP, and a plain hit loses 100.
            Assert.Equal(1000 - expectedLoss, des.CurrentHP);
        }

        [Fact]
        public void DodgedNormalAttackDoesNoDamageButStillRollsItsApplyChance()
        {
            // A normal attack whose modify block has a 50 apply chance. The test checks that the
            // chance is rolled even after a dodge.
            int attack = Register("<modifyBlocks><ModifyBlock><fixedValue>-100</fixedValue><modifyApplyChance>50</modifyApplyChance></ModifyBlock></modifyBlocks>");
            HeroController src = Hero(false, d => d.NormalSkillID = attack);
            HeroController des = Hero(true);
            des.DodgeValue = 6;
            des.DodgeChance = 100;   // hit chance below zero: every roll dodges

            FightCalculate.SetSeed(0);
            Cast(src, src.SkillList[0], des);   // rolls 473 (dodged), then 38 of 100 (would apply)
            Assert.Equal(1000, des.CurrentHP);
            // 11 is the third roll of seed 0, which shows the cast used exactly two rolls: one for
            // the dodge and one for the apply chance.
            Assert.Equal(11, FightCalculate.Roll());
        }

        [Fact]
        public void HealBonusesOfHealerAndTargetAddUpAndHealStopsAtMaxHp()
        {
            HeroController healer = Hero(false), des = Hero(false, d => d.CurrentHP = 500);
            healer.HealPlus = 10;
            healer.HealPlusPercent = 0.5f;
            des.TakeHealPlus = 5;
            des.TakeHealPlusPercent = 0.1f;

            SkillData heal = Skill(Hit(100));
            Cast(healer, heal, des);
            Assert.Equal(681, des.CurrentHP);   // 100 + 50 + 10 = 160; 160 + 5 + 16 = 181
            des.CurrentHP = 900;
            Cast(healer, heal, des);
            // The 900 HP hero would reach well over 1000 with this heal, but HP is capped at max
            // HP.
            Assert.Equal(1000, des.CurrentHP);
        }

        [Fact]
        public void IncomingDamageIsCutFlatThenByPercentAndSkillCutComesOnTop()
        {
            int attack = Register(Hit(-100));
            HeroController src = Hero(false, d => d.NormalSkillID = attack);
            HeroController des = Hero(true);
            // A flat cut of 30, then a 50 % cut, and a further 10 that only applies to skill
            // damage, not the normal attack.
            des.ReduceDamageTaken = 30;
            des.ReducePercentTaken = 0.5f;
            des.ReduceSkillDamageTaken = 10;

            Cast(src, src.SkillList[0], des);
            Assert.Equal(1000 - 35, des.CurrentHP);   // (100 - 30) * 0.5
            Cast(src, Skill(Hit(-100)), des);
            Assert.Equal(1000 - 35 - 25, des.CurrentHP);   // 35 - 10
            des.ReduceDamageTaken = 1000;
            Cast(src, src.SkillList[0], des);
            // A flat cut larger than the hit still leaves a loss of 1.
            Assert.Equal(1000 - 35 - 25 - 1, des.CurrentHP);   // never below 1
        }

        [Fact]
        public void KillersKillTargetPassiveFires()
        {
            // Built by hand because Register only writes a useSkill block: this passive heals 50
            // through a KillTarget trigger.
            int heal = ++lastSkillId;
            config.Skills[heal] = "<SkillDef><ID>" + heal + "</ID><skillType>Passive</skillType><passiveTrigger>KillTarget</passiveTrigger>" +
                                  "<triggerBlock><mustDo>" + Hit(50) + "</mustDo></triggerBlock></SkillDef>";
            // HeroTalentList takes the passive's id as text.
            HeroController src = Hero(false, d => { d.CurrentHP = 500; d.HeroTalentList = heal.ToString(); });
            HeroController des = Hero(true);
            Cast(src, Hit(-5000), des);
            // The 5000 hit kills the 1000 HP target, and the trigger takes the killer from 500 to
            // 550.
            Assert.Equal(550, src.CurrentHP);
        }

        [Fact]
        public void ReflectReturnsDamageOnceAndInvincibleTakesNone()
        {
            HeroController src = Hero(false), des = Hero(true);
            src.ReflectDamage = 10;
            des.ReflectDamage = 10;

            Cast(src, Hit(-200), des);
            Assert.Equal(800, des.CurrentHP);
            Assert.Equal(1000 - 70, src.CurrentHP);   // 200 * 0.3 + 10, not reflected back again

            // The target makes itself invincible for 3 s, so the next 200 hit leaves its HP at
            // 800.
            Cast(des, Buff(BuffType.Invincible, 0, 3), des);
            Cast(src, Hit(-200), des);
            Assert.Equal(800, des.CurrentHP);
        }

        [Fact]
        public void ShieldSoaksDamageFirstAndEndsWhenUsedUp()
        {
            HeroController src = Hero(false), des = Hero(true);
            // The shield holds 100 for 3 s (100 ticks).
            Cast(des, Buff(BuffType.AbsorbDamage, 100, 3), des);

            Cast(src, Hit(-80), des);
            Assert.Equal(1000, des.CurrentHP);
            Assert.Equal(20, des.AbsorbDamage);
            Assert.True(des.MyBuffs.ContainsKey(BuffType.AbsorbDamage));

            Cast(src, Hit(-50), des);
            Assert.Equal(970, des.CurrentHP);
            Assert.Equal(0, des.AbsorbDamage);
            Assert.False(des.MyBuffs.ContainsKey(BuffType.AbsorbDamage));
            // Both hits count in full toward DealDamage, 80 + 50, even though the shield absorbed
            // 100 of it.
            Assert.Equal(130, src.DealDamage);   // the soaked part counts as dealt

            // A shield of 100 for 0.3 s (10 ticks), with 80 of it used before it runs out.
            Cast(des, Buff(BuffType.AbsorbDamage, 100, 0.3f), des);
            Cast(src, Hit(-80), des);
            Tick(des, 10);   // runs out part-used: what is left goes, no more
            Assert.Equal(0, des.AbsorbDamage);
            Assert.False(des.MyBuffs.ContainsKey(BuffType.AbsorbDamage));
        }

        [Fact]
        public void UseCountedBuffLastsItsCountOfUses()
        {
            HeroController src = Hero(false), des = Hero(true);
            // applyCount 2 limits the +50 bonus to two hits, whatever is left of the 3 s.
            Cast(src, Buff(BuffType.IncreateAdditionalDamage, 50, 3, RenewType.Undo, "<applyCount>2</applyCount>"), src);
            Cast(src, Hit(-100), des);
            Cast(src, Hit(-100), des);
            // Two hits of 100 + 50 = 150 each make 300. The buff is then gone, and the third hit
            // deals a plain 100.
            Assert.Equal(1000 - 300, des.CurrentHP);
            Assert.False(src.MyBuffs.ContainsKey(BuffType.IncreateAdditionalDamage));
            Cast(src, Hit(-100), des);
            Assert.Equal(1000 - 400, des.CurrentHP);
        }

        // Renewed by adding to its value, a use-counted buff still counts each use once and gives back what it added once.
        [Fact]
        public void StackedUseCountedBuffCountsEachUseOnce()
        {
            HeroController src = Hero(false), des = Hero(true);
            string buff = Buff(BuffType.IncreateAdditionalDamage, 50, 3, RenewType.StackValue, "<applyCount>2</applyCount>");
            Cast(src, buff, src);
            Cast(src, buff, src);
            Cast(src, Hit(-100), des);
            Cast(src, Hit(-100), des);
            Cast(src, Hit(-100), des);
            // Two stacked casts add 100 in all, so the two counted hits deal 200 each and the
            // third deals 100. AdditionalDamage returns to 0 because the stacked amount is removed
            // once.
            Assert.Equal(1000 - 200 - 200 - 100, des.CurrentHP);
            Assert.Equal(0, src.AdditionalDamage);
        }

        [Fact]
        public void TimerAppliesEveryIntervalAndFinishesOnce()
        {
            List<string> events = new List<string>();
            // A 6-tick timer that applies every 3 ticks. By tick 2 nothing has run, by tick 5 one
            // apply has run, and after 8 ticks the result is two applies and one end.
            FightTimer timer = FightTimer.GetHeroTimer(6, 3, o => events.Add("end"), o => events.Add("apply"));
            for (int i = 1; i <= 8; i++)
            {
                timer.TimerTick();
                if (i == 2 || i == 5)
                    Assert.Equal(i == 2 ? 0 : 1, events.Count);
            }
            Assert.Equal(new[] { "apply", "apply", "end" }, events);

            events.Clear();
            // A zero duration runs the end callback at once, and a negative duration returns no
            // timer.
            FightTimer.GetHeroTimer(0, 0, o => events.Add("end"));
            Assert.Equal(new[] { "end" }, events);
            Assert.Null(FightTimer.GetHeroTimer(-1, 0, o => events.Add("end")));

            events.Clear();
            FightTimer stopped = FightTimer.GetHeroTimer(6, 1, o => events.Add("end"), o => events.Add("apply"));
            // After DeposeTimer, plus one more tick, only the end callback has run. The tick
            // triggers no apply.
            stopped.DeposeTimer();
            stopped.TimerTick();
            Assert.Equal(new[] { "end" }, events);
        }

        /// <summary>
        /// Each row is yielded twice, once as a buff and once as a debuff. Examples: Cover replaces
        /// the value and ends at 4 + 10 = 14; StackTime keeps 10 and ends at 10 + 10 = 20;
        /// CoverByValue replaces the value only when the new one is greater (20 replaces, an equal
        /// 10 does not).
        /// </summary>
        public static IEnumerable<object[]> RenewCases()
        {
            // renew rule, second value, stat change after the second cast, tick the effect ends on.
            object[][] rows =
            {
                new object[] { RenewType.Cover, 5, 5, 14 },
                new object[] { RenewType.StackTime, 5, 10, 20 },
                new object[] { RenewType.StackValue, 5, 15, 10 },
                new object[] { RenewType.StackTimeValue, 5, 15, 20 },
                new object[] { RenewType.Undo, 5, 10, 10 },
                new object[] { RenewType.CoverByValue, 10, 10, 10 },
                new object[] { RenewType.CoverByValue, 20, 20, 14 },
            };
            foreach (object[] r in rows)
            {
                yield return new object[] { false, r[0], r[1], r[2], r[3] };
                yield return new object[] { true, r[0], r[1], r[2], r[3] };
            }
        }

        // A 10-tick effect of 10 on attack, and at tick 4 a second 10-tick one of the same type.
        [Theory]
        [MemberData(nameof(RenewCases))]
        public void SameTypeEffectIsRenewedByItsRule(bool debuff, RenewType renew, int second, int change, int endTick)
        {
            HeroController src = Hero(false), des = Hero(true);
            Func<float, string> effect = v => debuff
                ? Debuff(DebuffType.PhysicalAttackReduce, v, 0.3f, renew)
                : Buff(BuffType.PhysicalDamageIncrease, v, 0.3f, renew);
            Func<bool> held = () => debuff
                ? des.MyDebuffs.ContainsKey(DebuffType.PhysicalAttackReduce)
                : des.MyBuffs.ContainsKey(BuffType.PhysicalDamageIncrease);
            int sign = debuff ? -1 : 1;

            Cast(src, effect(10), des);
            Assert.Equal(100 + sign * 10, des.PhysicalDamage);
            Tick(des, 4);
            Cast(src, effect(second), des);
            Assert.Equal(100 + sign * change, des.PhysicalDamage);
            // This brings the total to endTick - 1 ticks: the 4 before the second cast plus
            // endTick - 5. The effect must still hold there and end on the next tick.
            Tick(des, endTick - 5);
            Assert.Equal(100 + sign * change, des.PhysicalDamage);
            Assert.True(held());
            Tick(des, 1);
            Assert.Equal(100, des.PhysicalDamage);
            Assert.False(held());
        }

        // The next wave, started on the same controller, waits out the same end countdown after its last enemy falls.
        [Fact]
        public void EachWaveWaitsOutTheEndCountdown()
        {
            HeroController mine = Hero(false);
            List<int> waits = new List<int>();
            // Both waves run on the same controller. Each adds a fresh enemy, starts the fight,
            // kills the enemy outright and counts ProcessFight calls until the result is no longer
            // Processing.
            for (int wave = 0; wave < 2; wave++)
            {
                HeroController enemy = Hero(true);
                fight.Start();
                Cast(mine, Hit(-5000), enemy);
                int ticks = 1;
                while (fight.ProcessFight() == FightResult.Processing)
                    ticks++;
                waits.Add(ticks);
            }
            Assert.Equal(waits[0], waits[1]);
        }

        [Fact]
        public void PassiveBuffsStackWithoutTimerAndCannotBeCleaned()
        {
            HeroController des = Hero(false);
            // IsPassive makes a 0.3 s buff that adds 10 per cast. Two casts stack to 120.
            string passive = Buff(BuffType.PhysicalDamageIncrease, 10, 0.3f, RenewType.Undo, "<IsPassive>true</IsPassive>");
            Cast(des, passive, des);
            Cast(des, passive, des);
            Assert.Equal(120, des.PhysicalDamage);

            // 50 ticks is well past the 10-tick duration, and clearBuff is cast after that.
            // Neither removes the two passive entries, and MyBuffs stays empty.
            Tick(des, 50);
            Cast(des, "<clearBuff>true</clearBuff>", des);
            Assert.Equal(120, des.PhysicalDamage);
            Assert.Equal(2, des.MyPassiveBuffs.Count);
            Assert.Empty(des.MyBuffs);
        }

        [Fact]
        public void ClearingRemovesCleanableBuffsAndEveryDebuffAndDot()
        {
            HeroController src = Hero(false), des = Hero(true);
            // Four effects: a cleanable buff, a buff marked canBeClean false, a debuff and a DOT.
            Cast(src, Buff(BuffType.PhysicalDamageIncrease, 10, 3), des);
            Cast(src, Buff(BuffType.PhysicalDefenceIncrease, 10, 3, RenewType.Undo, "<canBeClean>false</canBeClean>"), des);
            Cast(src, Debuff(DebuffType.HitRateDecrease, 10, 3), des);
            Cast(src, OverTime(false, -90, 0.9f, 1), des);

            Cast(src, "<clearBuff>true</clearBuff><clearDebuff>true</clearDebuff>", des);
            Assert.Equal(100, des.PhysicalDamage);
            Assert.Equal(10, des.PhysicalDefence);
            Assert.Equal(0, des.HitChance);
            Assert.Empty(des.MyDebuffs);
            Assert.Empty(des.MyDots);
            // 30 ticks would cover the cleared DOT's three steps, yet HP stays at 1000.
            Tick(des, 30);
            Assert.Equal(1000, des.CurrentHP);
            Assert.Equal(10, des.PhysicalDefence);   // the kept buff still runs out by time
            // A total of 100 ticks reaches the kept buff's 3 s, and its +10 defence goes.
            Tick(des, 70);
            Assert.Equal(0, des.PhysicalDefence);
        }

        // Odds at equal levels are 700; the default chance is 1000, less the target's resistance.
        [Theory]
        [InlineData(true, 0, 1439, true, 675)]    // roll 700 <= 700
        [InlineData(true, 0, 419, false, 308)]    // roll 701 > 700
        [InlineData(false, 100, 1932, true, 160)] // roll 500 <= 900
        [InlineData(false, 100, 9, false, 650)]   // roll 901 > 900
        [InlineData(false, 0, 1439, true, 700)]   // a sure debuff takes no roll
        public void DebuffLandsWhenTheSeededRollIsWithinItsChance(bool odds, int resist, int seed, bool applied, int nextRoll)
        {
            // With odds, the chance is 700 at equal levels. Without odds, it is 1000 less the
            // resistance, so 900 when the resistance is 100.
            HeroController src = Hero(false), des = Hero(true);
            des.ResistDebuffChance = resist;
            string chance = odds ? "<debuffApplyChange>DebuffOdds</debuffApplyChange>" : "";

            FightCalculate.SetSeed(seed);
            Cast(src, Debuff(DebuffType.PhysicalAttackReduce, 10, 3, RenewType.Undo, chance), des);
            Assert.Equal(applied ? 90 : 100, des.PhysicalDamage);
            // The next roll shows how many rolls the cast used. In the last row, 700 is the first
            // roll of seed 1439 (see the first row), so the sure debuff used no roll at all.
            Assert.Equal(nextRoll, FightCalculate.Roll());
        }

        [Fact]
        public void StunHoldsForItsDurationUnlessImmuneAndDefenceCutGivesBackWhatItTook()
        {
            HeroController src = Hero(false), des = Hero(true, d => { d.BasePhysicalDefence = 30; d.BaseMagicDefence = 30; });
            // A 0.3 s stun pauses the target and blocks skills for exactly 10 ticks.
            Cast(src, Debuff(DebuffType.Stun, 0, 0.3f), des);
            Assert.True(des.Pause && des.IsHeroStop() && !des.CanHeroUseSkill());
            Tick(des, 9);
            Assert.True(des.Pause);
            Tick(des, 1);
            Assert.False(des.Pause || des.IsHeroStop());

            // With stun immunity, the same stun neither pauses the hero nor is recorded in
            // MyDebuffs.
            Cast(des, Buff(BuffType.ImmuneStun, 0, 3), des);
            Cast(src, Debuff(DebuffType.Stun, 0, 0.3f), des);
            Assert.False(des.Pause || des.MyDebuffs.ContainsKey(DebuffType.Stun));

            Cast(src, Debuff(DebuffType.PhysicalDefenceReduce, 50, 0.3f), des);
            // A 50 cut on a defence of 30 stops at 0. When it ends, 30 is given back, not 50.
            Assert.Equal(0, des.PhysicalDefence);
            Tick(des, 10);
            Assert.Equal(30, des.PhysicalDefence);

            // Stacked cuts give back their sum.
            foreach (DebuffType cut in new[] { DebuffType.PhysicalDefenceReduce, DebuffType.PhysicalDefenceReduce, DebuffType.TalentMagicDefenceDecrease, DebuffType.TalentMagicDefenceDecrease })
                Cast(src, Debuff(cut, 10, 0.3f, RenewType.StackValue), des);
            // Two stacked cuts of 10 on each defence leave 30 - 20 = 10. When they end, the full
            // 20 comes back.
            Assert.True(des.PhysicalDefence == 10 && des.MagicDefence == 10);
            Tick(des, 10);
            Assert.True(des.PhysicalDefence == 30 && des.MagicDefence == 30);

            Cast(des, Buff(BuffType.Invincible, 0, 3), des);
            Cast(src, Debuff(DebuffType.PhysicalDefenceReduce, 50, 0.3f), des);
            // While the target is invincible, a defence cut does not land.
            Assert.Equal(30, des.PhysicalDefence);
        }

        // 200 * 0.5 = 100 spread over 0.9 s in 0.3 s steps: 3 ticks of 33, the remainder dropped.
        [Theory]
        [InlineData(false, -200, 1000, -33)]
        [InlineData(true, 200, 500, 33)]
        public void OverTimeEffectSplitsItsTotalIntoEqualSteps(bool hot, int value, int startHp, int step)
        {
            HeroController src = Hero(false), des = Hero(true, d => d.CurrentHP = startHp);
            Cast(src, OverTime(hot, value, 0.9f, 0.5f), des);
            Assert.Equal(1, hot ? des.MyHots.Count : des.MyDots.Count);

            // The first step lands on tick 10, not earlier.
            Tick(des, 9);
            Assert.Equal(startHp, des.CurrentHP);
            Tick(des, 1);
            Assert.Equal(startHp + step, des.CurrentHP);
            // By tick 30 all three steps have landed and the effect has left its list. The ten
            // extra ticks after that change nothing.
            Tick(des, 20);
            Assert.Equal(startHp + 3 * step, des.CurrentHP);
            Assert.Equal(0, hot ? des.MyHots.Count : des.MyDots.Count);
            Tick(des, 10);
            Assert.Equal(startHp + 3 * step, des.CurrentHP);
        }

        // 200 * 0.5 = 100 over 0.2 s, shorter than the 0.3 s step: one step of all of it.
        [Theory]
        [InlineData(false, -200, 1000, -100)]
        [InlineData(true, 200, 500, 100)]
        public void OverTimeEffectShorterThanItsStepLandsOneStep(bool hot, int value, int startHp, int step)
        {
            HeroController src = Hero(false), des = Hero(true, d => d.CurrentHP = startHp);
            Cast(src, OverTime(hot, value, 0.2f, 0.5f), des);
            // The single step lands within the 30 ticks, and the effect is then gone.
            Tick(des, 30);
            Assert.Equal(startHp + step, des.CurrentHP);
            Assert.Equal(0, hot ? des.MyHots.Count : des.MyDots.Count);
        }

        [Fact]
        public void DotsStackAndAreNeverReflected()
        {
            HeroController src = Hero(false), des = Hero(true);
            des.ReflectDamage = 10;
            Cast(src, OverTime(false, -90, 0.9f, 1), des);
            Cast(src, OverTime(false, -90, 0.9f, 1), des);

            // After 10 ticks each DOT has landed one step of 90 / 3 = 30, 60 in all. The
            // attacker's HP stays at 1000 despite the target's reflect.
            Tick(des, 10);
            Assert.Equal(2, des.MyDots.Count);
            Assert.Equal(1000 - 60, des.CurrentHP);
            Assert.Equal(1000, src.CurrentHP);
        }

        [Fact]
        public void OverTimeEffectTooSmallOrWithoutDurationIsDropped()
        {
            HeroController src = Hero(false), des = Hero(true);
            // None of these three is kept: -2 over three steps rounds to 0 a step, the second has
            // zero duration, and the HOT of 2 also rounds to 0 a step. NegativeEffect stays empty
            // as well.
            Cast(src, OverTime(false, -2, 0.9f, 1), des);   // 2 over 3 steps is 0 a step
            Cast(src, OverTime(false, -90, 0, 1), des);
            Cast(src, OverTime(true, 2, 0.9f, 1), des);
            Assert.Empty(des.MyDots);
            Assert.Empty(des.MyHots);
            Assert.Empty(des.NegativeEffect);
        }
    }
}
