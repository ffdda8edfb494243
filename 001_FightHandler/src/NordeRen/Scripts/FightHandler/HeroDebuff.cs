/*
 * Applies one timed stat or control penalty to a hero during a fight, and undoes it when its timer
 * ends. CreateDebuff rolls the apply chance and then calls a per-type setup method, which stores
 * an apply closure and a depose closure in fields. It then runs the apply closure and starts a
 * hero timer whose finish runs the depose closure. Finally it registers the instance in the
 * owner's MyDebuffs, keyed by type, and in NegativeEffect. When the owner already holds a debuff
 * of that type, the block's renew type decides whether the new one replaces the old one, extends
 * or adds to it, or is dropped.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace NordeRen.Scripts.FightHandler
{
    /// <summary>
    /// One instance stands for one debuff application. An instance whose effect is folded into an
    /// existing debuff by a renew rule is never applied, timed or registered itself.
    /// </summary>
    public class HeroDebuff : IHeroEffect
    {
        /// <summary>
        /// Set by CreateDebuffTimer. StackTime renewals lengthen it through the Timer property, and
        /// CleanEffect disposes it.
        /// </summary>
        FightTimer _timer;
        HeroController _caster;
        HeroController _owner;
        SkillData _skillData;
        DebuffBlock _debuffBlock;
        /// <summary>
        /// Set true by RemoveDebuff once the effect has been undone.
        /// </summary>
        public bool IsDepose { get; set; }
        public bool CanBeClean { get; set; }

        public HeroDebuff()
        {
        }

        public FightTimer Timer
        {
            get { return _timer; }
            set { _timer = value; }
        }

        /// <summary>
        /// The amount the apply closure takes away. The timer callback reads this field when it
        /// fires, not when it was created, so amounts added later by StackValue or StackTimeValue
        /// are given back too: 20 applied and then 15 stacked leaves Value at 35, and depose
        /// restores 35.
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// Invoked with the skill, if set, after the chance roll passes and before the type's
        /// closures are chosen.
        /// </summary>
        OnDebuffCreate OnCreate;
        OnDebuffDone OnDone;

        /// <summary>
        /// The tip shown for this debuff. RemoveDebuff destroys it if it is set and the owner has a
        /// Behavior.
        /// </summary>
        IFightTip tip = null;


        /// <summary>
        /// These stay null until a per-type setup method fills them. CreateDebuff skips the whole
        /// apply process while either one is null, so unknown types and immune targets get no
        /// effect.
        /// </summary>
        DebuffApplyHandler applyHandler = null;

        DebuffDeposeHandler deposeHandler = null;

        /// <summary>
        /// The shared last step of each depose closure. It drops the type's entry from MyDebuffs,
        /// destroys the tip using the block's isOnTop placement, and marks this instance as
        /// disposed.
        /// </summary>
        private void RemoveDebuff()
        {
            _owner.MyDebuffs.Remove(_debuffBlock.type);
            if (tip != null && _owner.Behavior != null)
            {
                _owner.Behavior.DestroyFightTip(tip, _debuffBlock.isOnTop);
            }
            IsDepose = true;
        }

        /// <summary>
        /// Passes duration as both of the first two timer arguments; finishedHandler is the
        /// callback that runs the depose closure. This is called after the apply closure, so when
        /// the block has tip text, CreateTip replaces any tip that closure stored. ManYi bosses get
        /// no tip here.
        /// </summary>
        private void CreateDebuffTimer(int duration, TimerHandler finishedHandler, TimerHandler applyHandler = null)
        {
            if (!_owner.IsManYiBoss)
                CreateTip();
            _timer = _owner.CreateHeroTimer(duration, duration, finishedHandler, applyHandler);
        }

        /// <summary>
        /// Turns the owner against its own side: its target list becomes every ally except itself,
        /// matched by UID. Depose puts RealTargetList back, so that list must still hold the real
        /// enemies when the timer ends.
        /// </summary>
        private void ControlMindDebuff()
        {
            applyHandler = (value) =>
            {
                _owner.DebuffStatus |= HeroDebuffState.ControlMind;

                var newTargetList = new List<HeroController>();
                for (int i = 0; i < _owner.AllyList.Count; i++)
                {
                    if (_owner.AllyList[i].UID != _owner.UID)
                        newTargetList.Add(_owner.AllyList[i]);
                }
                _owner.TargetList = newTargetList;
                if (_owner.Behavior != null)
                {
                    tip = _owner.Behavior.CreateDebuffTip(DebuffType.ControlMind);
                }
            };

            deposeHandler = (value) =>
            {
                _owner.TargetList = _owner.RealTargetList;
                _owner.DebuffStatus &= ~HeroDebuffState.ControlMind;
                RemoveDebuff();
            };
        }

        /// <summary>
        /// The float Value is cut to an int on both sides, so 12.7 lowers HealPlus by 12 and the
        /// depose restores exactly 12.
        /// </summary>
        private void ReduceHealDebuff()
        {
            applyHandler = (value) =>
            {
                _owner.HealPlus -= (int)value;
            };

            deposeHandler = (value) =>
            {
                _owner.HealPlus += (int)value;
                RemoveDebuff();
            };
        }

        /// <summary>
        /// On a ManYi boss only the move stop and Interrupt take effect: no Stun flag is set, no
        /// pause happens, and depose does nothing. This matches AddToHeroDebuff, which never
        /// registers a Stun on such a boss.
        /// </summary>
        private void StunDebuff()
        {
            applyHandler = (value) =>
            {
                if (_owner.Behavior != null)
                {
                    _owner.Behavior.StopMove();
                }
                if (!_owner.IsManYiBoss)
                {
                    _owner.DebuffStatus |= HeroDebuffState.Stun;
                    _owner.Pause = true;
                }

                _owner.Interrupt();
            };
            deposeHandler = (value) =>
            {
                if (!_owner.IsManYiBoss)
                {
                    _owner.Pause = false;
                    _owner.DebuffStatus &= ~HeroDebuffState.Stun;
                    RemoveDebuff();
                }
            };
        }

        /// <summary>
        /// Interrupt runs for every owner. Only a non-ManYi owner gets the Silence flag and tip,
        /// while depose clears the flag and calls RemoveDebuff in every case.
        /// </summary>
        private void SilenceDebuff()
        {
            applyHandler = (value) =>
            {
                _owner.Interrupt();
                if (!_owner.IsManYiBoss)
                {
                    _owner.DebuffStatus |= HeroDebuffState.Silence;
                    if (_owner.Behavior != null)
                    {
                        tip = _owner.Behavior.CreateDebuffTip(DebuffType.Silence);
                    }
                }
            };
            deposeHandler = (value) =>
            {
                _owner.DebuffStatus &= ~HeroDebuffState.Silence;
                RemoveDebuff();
            };
        }

        private void ReduceAdditionDamageDebuff()
        {
            applyHandler = (value) =>
            {
                if (_owner.Behavior != null)
                {
                    _owner.Behavior.ShowFightTip(FightTipType.DamageDecrease);
                }
                _owner.AdditionalDamage -= (int)value;
            };

            deposeHandler = (value) =>
            {
                _owner.AdditionalDamage += (int)value;
                RemoveDebuff();
            };
        }

        private void PhysicalDefenceReduceDebuff()
        {
            applyHandler = (value) =>
            {
                if (_owner.Behavior != null)
                {
                    _owner.Behavior.ShowFightTip(FightTipType.DefenceDecrease);
                }
                var beforeValue = _owner.PhysicalDefence;
                _owner.PhysicalDefence -= (int)value;

                // Value loses what the setter could not remove, read back after it runs. If the
                // PhysicalDefence setter clamps, say defence 30 and value 50 leaving 0, Value
                // becomes 30 and depose restores exactly 30; a stacked amount keeps the earlier one.
                Value += (beforeValue - _owner.PhysicalDefence) - (int)value;
            };

            deposeHandler = (value) =>
            {
                _owner.PhysicalDefence += (int)value;
                RemoveDebuff();
            };
        }

        /// <summary>
        /// Uses the same read-back correction as physical defence, so Value keeps only the part
        /// that MagicDefence really lost.
        /// </summary>
        private void MagicDefenceReduceDebuff()
        {
            applyHandler = (value) =>
            {
                if (_owner.Behavior != null)
                {
                    _owner.Behavior.ShowFightTip(FightTipType.DefenceDecrease);
                }
                var beforeDefence=_owner.MagicDefence;
                _owner.MagicDefence -= (int)value;
                Value += (beforeDefence - _owner.MagicDefence) - (int)value;
            };

            deposeHandler = (value) =>
            {
                _owner.MagicDefence += (int)value;
                RemoveDebuff();
            };
        }

        private void PhysicalAttackReduceDebuff()
        {
            applyHandler = (value) =>
            {
                if (_owner.Behavior != null)
                {
                    _owner.Behavior.ShowFightTip(FightTipType.DamageDecrease);
                }
                _owner.PhysicalDamage -= (int)value;
            };

            deposeHandler = (value) =>
            {
                _owner.PhysicalDamage += (int)value;
                RemoveDebuff();
            };
        }

        /// <summary>
        /// AttackSpeedPlus and DamagePlus take the float Value as it is, without the int cast the
        /// other stats use.
        /// </summary>
        private void AttackSpeedSlowDebuff()
        {
            applyHandler = (value) =>
            {
                _owner.AttackSpeedPlus -= value;
            };

            deposeHandler = (value) =>
            {
                _owner.AttackSpeedPlus += value;
                RemoveDebuff();
            };
        }

        private void ReducePercentDamageDebuff()
        {
            applyHandler = (value) =>
            {
                _owner.DamagePlus -= value;
            };
            deposeHandler = (value) =>
            {
                _owner.DamagePlus += value;
                RemoveDebuff();
            };
        }

        private void HitRateDecreaseDebuff()
        {
            applyHandler = (value) =>
            {
                if (_owner.Behavior != null)
                {
                    _owner.Behavior.ShowFightTip(FightTipType.HitChanceDecrease);
                }
                _owner.HitChance -= (int)value;
            };
            deposeHandler = (value) =>
            {
                _owner.HitChance += (int)value;
                RemoveDebuff();
            };
        }


        /// <summary>
        /// Shows the block's own tip text only when there is a Behavior and the text is not empty.
        /// </summary>
        private void CreateTip()
        {
            if (_owner.Behavior != null && _debuffBlock.tip != null && _debuffBlock.tip.Length > 0)
            {
                tip = _owner.Behavior.CreateFightTip(_debuffBlock.tip, _debuffBlock.isOnTop, false);
            }
        }

        /// <summary>
        /// Silence and Stun on a ManYi boss are never registered, so later MyDebuffs lookups and
        /// renewals never find them.
        /// </summary>
        private void AddToHeroDebuff()
        {
            if (_owner.IsManYiBoss)
            {
                if (_debuffBlock.type == DebuffType.Silence || _debuffBlock.type == DebuffType.Stun)
                    return;
            }
            // hero debuff只有1个，根据type唯一吗， dot可以同时存在多个，不放进去做同类型buff的处理
            _owner.MyDebuffs.Add(_debuffBlock.type, this);
            //负面效果
            _owner.NegativeEffect.Add((IHeroEffect)this);
        }

        /// <summary>
        /// The entry point. It returns with no effect for a null, dead or Invincible owner, a
        /// failed chance roll, an immune target, a type with no closure pair, a Dot block, or a
        /// duration that is not positive.
        /// </summary>
        public void CreateDebuff(SkillData processSkill, DebuffBlock dbBlock, HeroController caster, HeroController owner)
        {
            if (owner == null || owner.Dead || owner.HasBuff(HeroBuffStates.Invincible))
                return;
            if (dbBlock != null)
            {
                //概率判定
                var denominator = 1000;    // 几率转数值分母
                switch (dbBlock.debuffApplyChange)
                {
                    case DebuffApplyChance.DebuffOdds:
                        denominator = CalculateController.DebuffOdds(caster, owner, processSkill);
                        break;
                    default:
                        break;
                }

                // Resistance is taken off after the odds are chosen, so it lowers even the
                // default. For example, odds of 800 and a resistance of 100 give 700, and a roll
                // of 750 cancels the debuff.
                denominator -= owner.ResistDebuffChance;

                if (denominator < 1000)
                {
                    if (FightConfig.DEBUG)
                    {
                        FightController.AddToLog("skill " + processSkill.Def.ID + " debuff apply chance is: " + denominator);
                    }
                    // 几率判定
                    var roll = CalculateController.Roll(1, 1000);
                    if (roll > denominator)
                        return;
                }
                // Stored only after the roll passes, so a failed attempt leaves this instance's
                // fields empty.
                _caster = caster;
                _owner = owner;
                _skillData = processSkill;
                _debuffBlock = dbBlock;

                if (OnCreate != null)
                {
                    OnCreate(_skillData);
                }

                switch (dbBlock.type)
                {
                    case DebuffType.AttackSpeedSlow:
                        AttackSpeedSlowDebuff();
                        break;
                    case DebuffType.ControlMind:
                        ControlMindDebuff();
                        break;
                    case DebuffType.PhysicalAttackReduce:
                        PhysicalAttackReduceDebuff();
                        break;
                    case DebuffType.ReduceAdditionDamage:
                        ReduceAdditionDamageDebuff();
                        break;
                    case DebuffType.PhysicalDefenceReduce:
                        PhysicalDefenceReduceDebuff();
                        break;
                    case DebuffType.Stun:
                        //判断是否有免疫眩晕的能力
                        if (_owner.HasBuff(HeroBuffStates.ImmuneStun))
                            break;
                        StunDebuff();
                        break;
                    case DebuffType.Silence:
                        //判断是否有免疫沉默的能力
                        if (_owner.HasBuff(HeroBuffStates.ImmuneSlience))
                            break;
                        SilenceDebuff();
                        break;
                    case DebuffType.ReduceHeal:
                        ReduceHealDebuff();
                        break;
                    case DebuffType.ReducePercentDamage:
                        ReducePercentDamageDebuff();
                        break;
                    case DebuffType.HitRateDecrease:
                        HitRateDecreaseDebuff();
                        break;
                    case DebuffType.TalentMagicDefenceDecrease:
                        MagicDefenceReduceDebuff();
                        break;
                    default:
                        if (FightConfig.DEBUG)
                        {
                            FightController.LogError(processSkill.Def.ID + " can't get buff type");
                        }
                        break;
                }

                // start debuff process
                if (applyHandler != null && deposeHandler != null && dbBlock.type != DebuffType.Dot)
                {

                    var duration = CalculateController.GetCaculateDuration(_skillData, dbBlock.durationCalculate, dbBlock.fixedDuration, _caster,
                        _owner);
                    if (duration <= 0)
                    {
                        if (FightConfig.DEBUG)
                        {
                            FightController.LogError(processSkill.Def.ID + " debuff duration less or equal than 0");
                        }
                        return;
                    }
                    // Worked out only after the duration check passes, and used both for the first
                    // apply and for every renewal below.
                    Value = CalculateController.GetBDCaculateValue(_skillData, _debuffBlock.calValue, _debuffBlock.fixedValue, _caster, _owner);

                    // MyDebuffs holds at most one debuff per type, so a new debuff of a type
                    // already held goes through the block's renew rule instead.
                    if (_owner.MyDebuffs.ContainsKey(dbBlock.type))
                    {
                        var oldDebuff = _owner.MyDebuffs[dbBlock.type];

                        switch (dbBlock.renewType)
                        {
                            // The old debuff's timer is disposed before this one is applied and
                            // registers itself under the same type.
                            case RenewType.Cover:
                                oldDebuff.CleanEffect();
                                applyHandler(Value);
                                CreateDebuffTimer(duration, (sender) => deposeHandler(Value));
                                AddToHeroDebuff();
                                break;
                            // Only lengthens the old timer. This instance's effect is never
                            // applied.
                            case RenewType.StackTime:
                                oldDebuff.Timer.TotalTimer += duration;
                                break;
                            // The old instance's own apply closure runs with the new amount, so
                            // for the defence types its read-back correction adjusts the old Value
                            // that its depose later restores.
                            case RenewType.StackTimeValue:
                                oldDebuff.Timer.TotalTimer += duration;
                                oldDebuff.Value += Value;
                                oldDebuff.applyHandler(Value);
                                break;
                            case RenewType.StackValue:
                                oldDebuff.Value += Value;
                                oldDebuff.applyHandler(Value);
                                break;
                            // Keeps the old debuff untouched and drops the new one.
                            case RenewType.Undo:
                                break;
                            // Replaces the old debuff only when the new Value is strictly larger;
                            // an equal or smaller one is dropped.
                            case RenewType.CoverByValue:
                                if (oldDebuff.Value < Value)
                                {
                                    oldDebuff.CleanEffect();
                                    applyHandler(Value);
                                    CreateDebuffTimer(duration, (sender) => deposeHandler(Value));
                                    AddToHeroDebuff();
                                }
                                else
                                {
                                    // keep old debuff
                                }
                                break;
                        }
                    }
                    else  // first debuff of that type
                    {
                        applyHandler(Value);
                        CreateDebuffTimer(duration, (sender) => deposeHandler(Value));
                        AddToHeroDebuff();
                    }
                    // This also logs for renewals that only changed the old debuff, showing the
                    // new application's own duration and Value.
                    if (FightConfig.DEBUG)
                    {
                        var sb = new StringBuilder();
                        sb.AppendFormat("{0} add debuff {1} with duration {2}, and value {3} to {4}", _caster.Data.TypeID, dbBlock.type.ToString(), duration, Value, _owner.Data.TypeID);
                        string str = (!_caster.IsDefender) ? "Attacker: " : "Defender: ";
                        FightController.AddToLog(str + sb.ToString());
                    }
                }
            }
            else
            {
                if (FightConfig.DEBUG)
                {
                    FightController.LogError(processSkill.Def.ID + " can't get buff block");
                }
            }
        }

        /// <summary>
        /// Disposes the timer if one was started. An instance that never reached CreateDebuffTimer
        /// has no timer, so this does nothing for it.
        /// </summary>
        public void CleanEffect()
        {
            if (_timer != null)
            {
                _timer.DeposeTimer();
            }
        }

    }
}
