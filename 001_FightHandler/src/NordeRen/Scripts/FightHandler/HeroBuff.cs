/*
 * Turns a skill's buff block into a stat or status change on a hero and undoes that change later.
 * CreateBuff records the caster, owner, skill and block. SelectBuffType installs a matching pair
 * of apply and depose delegates. ApplyBuff then computes duration and value and chooses one of
 * three paths: apply the buff fresh, renew an earlier buff of the same type on the owner, or apply
 * it as a passive. Timed buffs end when the owner's hero timer finishes and calls the depose
 * delegate, which reverses the change and calls RemoveBuff to take the buff off the owner's
 * collections and its tip. Count-limited buffs hook owner events into BuffUsed, and BuffIsDone
 * ends a buff by disposing its timer or, for passive ones, by calling the depose delegate
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NordeRen.Scripts.FightHandler
{ 
    /// <summary>
    /// One instance is made per application of a buff block; when an earlier buff of the same type
    /// is on the owner, this instance may only feed duration or value into that earlier one and
    /// never register itself.
    /// </summary>
    public class HeroBuff : IHeroEffect
    {
        /// <summary>
        /// Only non-passive buffs get a timer, created in CreateBuffTimer; BuffIsDone and
        /// CleanEffect dispose it, and StackTime renewals lengthen it through TotalTimer.
        /// </summary>
        FightTimer _timer;
        HeroController _caster;
        HeroController _owner;
		SkillData _skillData;
        BuffBlock _buffBlock;
        public FightTimer Timer {
            get { return _timer; }
            set { _timer = value; }
        }
        /// <summary>
        /// Amount computed in ApplyBuff and handed to the delegates. Stacking renewals add to the
        /// earlier buff's Value, and the timer callback reads Value when it fires, so depose
        /// removes the stacked total: 10 stacked with 5 adds 10 then 5 to the stat and later
        /// removes 15.
        /// </summary>
        public float Value { get; set; }
        /// <summary>
        /// Set to true by RemoveBuff when the buff is taken off the owner.
        /// </summary>
        public bool IsDepose { get; set; } 
        public bool IsPassive { get; set; }
        public BuffType TheType { get; set; }
        public bool CanBeClean { get; set; }
        /// <summary>
        /// When set, it is called with the skill data in CreateBuff before the delegates are built.
        /// </summary>
        private OnBuffCreate OnCreate;
        private OnBuffDone OnDone;

        /// <summary>
        /// Fight tip made by CreateTip when the block has tip text and the owner has a Behavior;
        /// RemoveBuff destroys it.
        /// </summary>
        private IFightTip tip;
        private int _buffID;
        /// <summary>
        /// Remaining triggers of a count-limited buff, copied from the block in CreateBuff and
        /// decremented by BuffUsed.
        /// </summary>
        private int _applyCount;

        /// <summary>
        /// Installed by SelectBuffType and adds the value to one owner stat or flag; it is public
        /// so a renewal handled by another instance can call the earlier buff's handler.
        /// </summary>
        public BuffApplyHandler applyHandler;
        /// <summary>
        /// Reverses applyHandler and then calls RemoveBuff; it runs from the timer callback, or
        /// directly from BuffIsDone for passive buffs.
        /// </summary>
        public BuffDeposeHandler deposeHandler;

        /// <summary>
        /// Bookkeeping half of a depose that never touches stats. Non-passive buffs are removed
        /// from MyBuffs by type, so whatever instance holds that slot is dropped.
        /// </summary>
        private void RemoveBuff()
        {
            IsDepose = true;
            if (IsPassive)
            {
                _owner.MyPassiveBuffs.Remove(this);
            } else {
                if (_owner.MyBuffs.ContainsKey(_buffBlock.type))
                    _owner.MyBuffs.Remove(_buffBlock.type);
            }
            // The tip is destroyed with the same isOnTop flag it was created with, and only while
            // the owner still has a Behavior.
            if (tip != null && _owner.Behavior != null)
            {
                _owner.Behavior.DestroyFightTip(tip, _buffBlock.isOnTop);
            }
        }
        /// <summary>
        /// 创建一个Buff携带的计时器
        /// </summary>
        /// <param name="duration">Duration.</param>
        /// <param name="finishedHandler">Finished handler.</param>
        /// <param name="applyHandler">Apply handler.</param>
        private void CreateBuffTimer(int duration, TimerHandler finishedHandler, TimerHandler applyHandler = null)
        {
            // The tip is made here, so passive buffs, which never reach this method, get none.
            CreateTip();
            if (!IsPassive)
                _timer = _owner.CreateHeroTimer(duration, duration, finishedHandler, applyHandler, null);
            // Copies the block's canBeClean onto the public property.
            CanBeClean = _buffBlock.canBeClean;
        }

		/// <summary>
		/// Pattern shared by the builders below: apply adds the value to one owner field and, for a
		/// non-passive buff whose block sets needTipHZ, shows a fight tip when Behavior exists;
		/// depose subtracts the value and calls RemoveBuff.
		/// </summary>
		private void AttackSpeedHasteBuff(){
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.AttackSpeedPlus += value;
				if (_owner.Behavior != null && !IsPassive && _buffBlock.needTipHZ)
				{
					_owner.Behavior.ShowFightTip(FightTipType.SpeedIncrease);
				}
					
			});

			deposeHandler = new BuffDeposeHandler((value)=>
			{	
				_owner.AttackSpeedPlus -= value;
                RemoveBuff();


			});
		}

		private void DamageIncreateBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.DamagePlus += value;
				if (_owner.Behavior != null && !IsPassive && _buffBlock.needTipHZ)
				{
					_owner.Behavior.ShowFightTip(FightTipType.DamageIncrease);
				}
			});
		
			deposeHandler = new BuffDeposeHandler((value)=>
			{	
				_owner.DamagePlus -= value;
                RemoveBuff(); 

			});
		}

		private void PhysicalDamageIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				// The cast truncates the float, so 12.7 adds 12, and the depose side subtracts the
				// same truncated 12.
				_owner.PhysicalDamage += (int)value;
				if (_owner.Behavior != null && !IsPassive && _buffBlock.needTipHZ)
				{
					_owner.Behavior.ShowFightTip(FightTipType.DamageIncrease);
				}
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{	
				_owner.PhysicalDamage -= (int)value;
                RemoveBuff();

			});
		}

        private void PhysicalDefenceIncreaseBuff()
        {
            applyHandler = new BuffApplyHandler((value)=>
                {                
                    _owner.PhysicalDefence += (int)value;
                    if (_owner.Behavior != null && !IsPassive && _buffBlock.needTipHZ)
                    {
                        _owner.Behavior.ShowFightTip(FightTipType.DefenceIncrease);
                    }
                });

            deposeHandler = new BuffDeposeHandler((value)=>
                {    
                    _owner.PhysicalDefence -= (int)value;
                    RemoveBuff();

                });
        }

		private void MagicDamageIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.MagicDamage += (int)value;
				if (_owner.Behavior != null && !IsPassive && _buffBlock.needTipHZ)
				{
					_owner.Behavior.ShowFightTip(FightTipType.DamageIncrease);
				}
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{	
				_owner.MagicDamage -= (int)value;
                RemoveBuff();

			});
		}

		private void MagicDefenceIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.MagicDefence += (int)value;
				if (_owner.Behavior != null && !IsPassive && _buffBlock.needTipHZ)
				{
					_owner.Behavior.ShowFightTip(FightTipType.DefenceIncrease);
				}
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.MagicDefence -= (int)value;
                RemoveBuff();

			});
		}

		private void IncreateAdditionalDamageBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.AdditionalDamage += (int)value;
				
				if (_owner.Behavior != null && !IsPassive && _buffBlock.needTipHZ)
				{
					_owner.Behavior.ShowFightTip(FightTipType.DamageIncrease);
				}

                // Removing before adding keeps at most one BuffUsed subscription when stacking
                // renewals call this handler again; with applyCount 0 the buff is not
                // count-limited and stays unhooked. With applyCount 3, the third AttackEndEvent
                // drops the count to 0 and BuffIsDone ends the buff.
                _owner.AttackEndEvent -= BuffUsed;
                if (_buffBlock.applyCount > 0)
                    _owner.AttackEndEvent += BuffUsed;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{
                // Unhooking first stops BuffUsed from counting against a buff that is being
                // removed.
                _owner.AttackEndEvent -= BuffUsed;
				_owner.AdditionalDamage -= (int)value;
                RemoveBuff();

			});
		}

		private void AbsorbDamageBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.AbsorbDamage += (int)value;
                // An absorb buff ends on a single AbsorbEndEvent, which goes straight to
                // BuffIsDone with no counting.
                _owner.AbsorbEndEvent -= BuffIsDone;
                _owner.AbsorbEndEvent += BuffIsDone;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{
				
				// Clamped at zero: if AbsorbDamage has fallen to 30 when a 100 buff is removed, it
				// becomes 0, not -70.
				_owner.AbsorbDamage = System.Math.Max(0, _owner.AbsorbDamage - (int)value);
                _owner.AbsorbEndEvent -= BuffIsDone;
                RemoveBuff();
			});
		}

		private void ReduceDamageTakeBuff()
		{
			// Unlike the damage and defence builders above, this one only changes the stat and
			// shows no tip.
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.ReduceDamageTaken  += (int)value;
				
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.ReduceDamageTaken  -= (int)value;
                RemoveBuff();
				
			});
		}

		private void ReflectDamageBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				// Float fields such as ReflectDamage take the value as is, without truncation.
				_owner.ReflectDamage += value;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.ReflectDamage -= value;
                RemoveBuff();
			});
		}

        private void LifeStealBuff()
        {
            applyHandler = new BuffApplyHandler((value)=>
                {                
                    _owner.LifeSteal += value;
                });

            deposeHandler = new BuffDeposeHandler((value)=>
                {                
                    _owner.LifeSteal -= value;
                    RemoveBuff();
                });
        }

		private void InvincibleBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				// Status buffs set one BuffStatus bit and clear it outright on depose rather than
				// counting, so the flag goes off as soon as one buff holding it is removed.
				_owner.BuffStatus |= HeroBuffStates.Invincible;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.BuffStatus &= ~HeroBuffStates.Invincible;
                RemoveBuff();
			});
		}

		private void PreventDeathBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.BuffStatus |= HeroBuffStates.PreventDeath;
                // PreventDeathEvent ends this buff through BuffIsDone, and the remove-then-add
                // pair hooks it only once.
                _owner.PreventDeathEvent -= BuffIsDone;
                _owner.PreventDeathEvent += BuffIsDone; 
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.BuffStatus &= ~HeroBuffStates.PreventDeath;
                RemoveBuff();
                _owner.PreventDeathEvent -= BuffIsDone;

			});
		}

		private void UndeadBlessBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.BuffStatus |= HeroBuffStates.UndeadBless;
				// MinHP is set to fixed values, 1 on apply and 0 on depose, not added like the
				// numeric buffs.
				_owner.MinHP = 1;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.MinHP = 0;
				_owner.BuffStatus &= ~HeroBuffStates.UndeadBless;
                RemoveBuff();
			});
		}

		private void ImmunePhysicalBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.BuffStatus |= HeroBuffStates.ImmunePhysical;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.BuffStatus &= ~HeroBuffStates.ImmunePhysical;
                RemoveBuff();
			});
		}

		private void ImmuneMagicBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.BuffStatus |= HeroBuffStates.ImmuneMagic;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.BuffStatus &= ~HeroBuffStates.ImmuneMagic;	
                RemoveBuff();
			
			});
		}

		private void HealEffectIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.HealPlus  += (int)value;

                _owner.AfterHealSomeone -= BuffUsed;
                // Each AfterHealSomeone raised by the owner uses one charge when applyCount is
                // positive.
                if (_buffBlock.applyCount > 0)
                    _owner.AfterHealSomeone += BuffUsed;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.HealPlus  -= (int)value;
                _owner.AfterHealSomeone -= BuffUsed;
                RemoveBuff();
			});
		}

		private void CriticalChanceIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.CriticalChance  += (int)value;

                // Here the unhook happens only inside the check, while the depose side always
                // unhooks.
                if (_buffBlock.applyCount > 0)
                {
                    _owner.AfterNormalAttackEvent -= BuffUsed;
                    _owner.AfterNormalAttackEvent += BuffUsed;
                }
            });
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.CriticalChance  -= (int)value;
                _owner.AfterNormalAttackEvent -= BuffUsed;
                RemoveBuff();

			});
		}

		private void DodgeChanceIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.DodgeChance += (int)value;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.DodgeChance  -= (int)value;
                RemoveBuff();
			});
		}

		private void HitChanceIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.HitChance += (int)value;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.HitChance  -= (int)value;
                RemoveBuff();
			});
		}

		private void CriticalDamageIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.CriticalDamage  += (int)value;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.CriticalDamage  -= (int)value;
                RemoveBuff();
			});
		}

		private void TakeHealIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.TakeHealPlus  += (int)value;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.TakeHealPlus  -= (int)value;
                RemoveBuff();
			});
		}

		private void HitValueIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.HitValue  += (int)value;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.HitValue  -= (int)value;
                RemoveBuff();
			});
		}

		private void DodgeValueIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.DodgeValue  += (int)value;

                // Each TakeNormalAttackEndEvent on the owner uses one charge when applyCount is
                // positive.
                _owner.TakeNormalAttackEndEvent -= BuffUsed;
                if (_buffBlock.applyCount > 0)
                    _owner.TakeNormalAttackEndEvent += BuffUsed;

			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.DodgeValue  -= (int)value;
                RemoveBuff();
                _owner.TakeNormalAttackEndEvent -= BuffUsed;
			});
		}

		private void MaxHpIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.MaxHP+= (int)value;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.MaxHP-= (int)value;
                RemoveBuff();
			});
		}

        private void KillDyingBuff()
        {
            applyHandler = new BuffApplyHandler((value)=>
                {                
                    _owner.BuffStatus |= HeroBuffStates.KillDying;
                });

            deposeHandler = new BuffDeposeHandler((value)=>
                {                
                    _owner.BuffStatus &= ~HeroBuffStates.KillDying;
                    RemoveBuff();
                });
        }

		private void ReduceSkillDamageTakenBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.ReduceSkillDamageTaken  += (int)value;
				
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.ReduceSkillDamageTaken  -= (int)value;
                RemoveBuff();
			
			});
		}

		private void ResistDebuffChanceBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.ResistDebuffChance  += (int)value;
				
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.ResistDebuffChance  -= (int)value;
                RemoveBuff();
			
			});
		}

		private void ReflectPercentDamageBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
                _owner.ReflectPercentDamage  += value;
                // Each RelfectPercentDamageEvent uses one charge; the pair keeps the hook single
                // when stacking calls apply again.
                if (_buffBlock.applyCount > 0)
                {
                    _owner.RelfectPercentDamageEvent -= BuffUsed;
                    _owner.RelfectPercentDamageEvent += BuffUsed;
                }
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
                _owner.ReflectPercentDamage  -= value;
                _owner.RelfectPercentDamageEvent -= BuffUsed;
                RemoveBuff();
			

			});
		}

		private void ReducePercentTakenBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.ReducePercentTaken  += value;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.ReducePercentTaken  -= value;
                RemoveBuff();
			
			});
		}

		private void HealPlusPercentBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.HealPlusPercent  += value;
				
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.HealPlusPercent  -= value;
                RemoveBuff();
			
			});
		}

		private void TalentSpDamageIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.SpAdditionalDamage  += (int)value;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.SpAdditionalDamage  -= (int)value;
                RemoveBuff();
			});
		}

		private void TakeHealPercentIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.TakeHealPlusPercent  += value;

                // Each AfterTakeHeal uses one charge when applyCount is positive.
                if (_buffBlock.applyCount > 0)
                {
                    _owner.AfterTakeHeal -= BuffUsed;
                    _owner.AfterTakeHeal += BuffUsed;
                }
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.TakeHealPlusPercent  -= value;
                _owner.AfterTakeHeal -= BuffUsed;
                RemoveBuff();

			});
		}

		private void ImmuneSlienceBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.BuffStatus |= HeroBuffStates.ImmuneSlience;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.BuffStatus &= ~HeroBuffStates.ImmuneSlience;	
                RemoveBuff();
			});
		}

		private void ImmuneStunBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				_owner.BuffStatus |= HeroBuffStates.ImmuneStun;
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{		
				_owner.BuffStatus &= ~HeroBuffStates.ImmuneStun;
                RemoveBuff();
			});
		}

        private void ImmuneInterruptBuff()
        {
            applyHandler = new BuffApplyHandler((value)=>
                {                
                    _owner.BuffStatus |= HeroBuffStates.ImmuneInterrupt;
                });

            deposeHandler = new BuffDeposeHandler((value)=>
                {                
                    _owner.BuffStatus &= ~HeroBuffStates.ImmuneInterrupt;

                    RemoveBuff();
                });
        }

		private void PhysicalDamagePrecentIncreaseBuff()
		{
			applyHandler = new BuffApplyHandler((value)=>
			{		
				// Scales the owner's base physical damage: a base of 200 with value 0.1 adds 20.
				// Depose recomputes from BasePhysicalDamage at that moment, so the two amounts
				// match only while the base is unchanged.
				_owner.PhysicalDamage += (int)(_owner.Data.BasePhysicalDamage * value);
				if (_owner.Behavior != null && !IsPassive && _buffBlock.needTipHZ)
				{
					_owner.Behavior.ShowFightTip(FightTipType.DamageIncrease);
				}
			});
			
			deposeHandler = new BuffDeposeHandler((value)=>
			{	
				_owner.PhysicalDamage -= (int)(_owner.Data.BasePhysicalDamage * value);
				RemoveBuff();
				
			});
		}


        private void CreateTip ()
        {
            // No tip is made when the owner has no Behavior or the block's tip text is null or
            // empty.
            if (_owner.Behavior != null && _buffBlock.tip != null && _buffBlock.tip.Length > 0)
            {
                tip = _owner.Behavior.CreateFightTip(_buffBlock.tip, _buffBlock.isOnTop, true);

           }
        }

        /// <summary>
        /// Registers this instance in MyBuffs and PositiveEffect only when no buff of its type is
        /// there yet, which keeps one registered buff per type; if the slot is taken, this instance
        /// is added to neither.
        /// </summary>
        private void AddToHeroBuff()
        {
            if (!_owner.MyBuffs.ContainsKey(_buffBlock.type))
            {
                _owner.MyBuffs.Add(_buffBlock.type, this);
                _owner.PositiveEffect.Add(this);
            }
 
        }

        /// <summary>
        /// 选择buff类型
        /// </summary>
        private void SelectBuffType()
        {
            // Only sets the delegates, and several Talent types reuse the builders of the plain
            // types. An unmatched type, Hot included, leaves both delegates null, and ApplyBuff
            // then does nothing.
            switch (_buffBlock.type)
            {
			case BuffType.AbsorbDamage:
				AbsorbDamageBuff ();
				break;
			case BuffType.AttackSpeedHaste:
				AttackSpeedHasteBuff();
				break;
			case BuffType.DamageIncreate :
				DamageIncreateBuff();
				break;
			case BuffType.ImmuneMagic :
				ImmuneMagicBuff();
				break;
			case BuffType.ImmunePhysical :
				ImmunePhysicalBuff();
				break;
			case BuffType.IncreateAdditionalDamage :
				IncreateAdditionalDamageBuff();
				break;
			case BuffType.Invincible :
				InvincibleBuff();
				break;
			case BuffType.LifeSteal :
				LifeStealBuff();
				break;
			case BuffType.MagicDamageIncrease :
				MagicDamageIncreaseBuff();
				break;
			case BuffType.MagicDefenceIncrease :
				MagicDefenceIncreaseBuff();
				break;
			case BuffType.PhysicalDamageIncrease :
				PhysicalDamageIncreaseBuff();
				break;
			case BuffType.PreventDeath :
				PreventDeathBuff();
				break;
			case BuffType.ReduceDamageTake :
				ReduceDamageTakeBuff();
				break;
			case BuffType.ReflectDamage :
                ReflectDamageBuff();
				break;
			case BuffType.UndeadBless :
                UndeadBlessBuff();
				break;
            case BuffType.PhysicalDefenceIncrease:
                PhysicalDefenceIncreaseBuff();
                break;
            case BuffType.HealEffectIncrease:
                    HealEffectIncreaseBuff();
                    break;
            case BuffType.CriticalChanceIncrease:
                    CriticalChanceIncreaseBuff();
                    break;
            case BuffType.HitChanceIncrease:
                    HitChanceIncreaseBuff();
                    break;
            case BuffType.DodgeChanceIncrease:
                    DodgeChanceIncreaseBuff();
                    break;
            case BuffType.CriticalDamageIncrease:
                    CriticalDamageIncreaseBuff();
                    break;
            case BuffType.HitValueIncrease:
                    HitValueIncreaseBuff();
                    break;
            case BuffType.DodgeValueIncrease:
                    DodgeValueIncreaseBuff();
                    break;
            case BuffType.TakeHealIncrease:
                TakeHealIncreaseBuff();
                break; 
            case BuffType.MaxHpIncrease:
                MaxHpIncreaseBuff();
                break;
            case BuffType.KillDying:
                KillDyingBuff();
                break;
			case BuffType.ReduceSkillDamageTaken:
				ReduceSkillDamageTakenBuff();
				break;
			case BuffType.ResistDebuffChance:
				ResistDebuffChanceBuff();
				break;
            case BuffType.ReflectPercentDamage:
                ReflectPercentDamageBuff();
                break;
			case BuffType.ReducePercentTaken:
				ReducePercentTakenBuff();
				break;
			case BuffType.HealPlusPercent:
				HealPlusPercentBuff();
				break;

			case BuffType.TalentDodgeValueIncrease:
				DodgeValueIncreaseBuff();
				break;
                
			case BuffType.TalentStackPhysicalDamage:
				PhysicalDamageIncreaseBuff();
				break;
            case BuffType.TalentMagicDefenceIncrease:
                MagicDefenceIncreaseBuff();
                break;
				
			case BuffType.TalentSpDamageIncrease:
				TalentSpDamageIncreaseBuff();
				break;
				
			case BuffType.TalentAdditionalDamageIncrease:
				IncreateAdditionalDamageBuff();
				break;
				
			case BuffType.TalentCriticalChanceIncrease:
				 CriticalChanceIncreaseBuff();
				break;
				
			case BuffType.TalentTakeHealPercentIncrease:
				 TakeHealPercentIncreaseBuff();
				break;

			case BuffType.ImmuneSlience:
				 ImmuneSlienceBuff();
				break;
				
			case BuffType.ImmuneStun:
				 ImmuneStunBuff();
				break;

            case BuffType.ImmuneInterrupt:
                ImmuneInterruptBuff();
                break;

			case BuffType.PhysicalDamagePrecentIncrease :
				PhysicalDamagePrecentIncreaseBuff();
				break;


            default:
                // Logged only when FightConfig.DEBUG is set; otherwise an unknown type is silently
                // ignored.
                if (FightConfig.DEBUG)
                {
                    FightController.LogError(_skillData.Def.ID + " can't get buff type " + _buffBlock.type);
                        
                }
                break;

                
            }
        }

        /// <summary>
        /// 施加buff
        /// </summary>
        private void ApplyBuff()
        {
            //可能 Buff有insertseries，loa类型，由于并没有设置unapply 所以 不作处理
            if (applyHandler != null && deposeHandler != null && _buffBlock.type != BuffType.Hot)
            {
                int duration = 0;
                // Duration and Value come from CalculateController using the block's calculation
                // and fixed fields, evaluated against caster and owner.
                duration = CalculateController.GetCaculateDuration(_skillData, _buffBlock.durationCalculate, _buffBlock.fixedDuration, _caster, _owner);
                Value = CalculateController.GetBDCaculateValue(_skillData, _buffBlock.calValue, _buffBlock.fixedValue, _caster, _owner);
                //首先检测是否被动
                IsPassive = _buffBlock.IsPassive;
                // Passive buffs take effect at once and get no timer, tip or MyBuffs entry; they
                // last until BuffIsDone calls the depose delegate directly.
                if (IsPassive)
                {
                    applyHandler(Value);
                    _owner.MyPassiveBuffs.Add(this);
                } 
                //检测是否存在相同BUff
                else if (_owner.MyBuffs.ContainsKey(_buffBlock.type))
                {

                    //技能配置有误 如果持续实际为0或者小于0 抛出错误
                    if (duration <= 0)
                    {
                        if (FightConfig.DEBUG)
                        {
                            FightController.LogError(_skillData.Def.ID + " buff duration less or equal than 0");
                        }
                        // This return also skips the debug log at the end, and the check covers
                        // only renewals: a first application with a non-positive duration still
                        // creates its timer.
                        return;
                    }
                    // Despite its name, this is the earlier buff already on the owner; each
                    // renewal case changes that buff.
                    HeroBuff newBuff = _owner.MyBuffs[_buffBlock.type];

                    switch (_buffBlock.renewType)
                    {
                        //替换掉旧的，重新施加 Buff
                        case RenewType.Cover:
                            // The earlier buff's timer is disposed first; AddToHeroBuff then
                            // registers this instance only if the type's slot is empty by that
                            // point.
                            newBuff.CleanEffect();
                            applyHandler(Value);
                            CreateBuffTimer(duration,
                                delegate(object a)
                            {
                                deposeHandler(Value);
                            })
                            ;
                            AddToHeroBuff();
                            break;
                        //附加Buff时间
                        case RenewType.StackTime:
                            // Only the earlier buff's timer is lengthened by duration; this
                            // instance's value and delegates go unused.
                            newBuff.Timer.TotalTimer += duration;
                            break;
                        //附加时间和数值
                        case RenewType.StackTimeValue:
                            newBuff.Timer.TotalTimer += duration;
                            // The earlier buff's apply adds just the new amount, and its depose
                            // later removes the grown total.
                            newBuff.Value += Value;
                            newBuff.applyHandler(Value);
                            break;
                        //添加数值
                        case RenewType.StackValue:
                            newBuff.Value += Value;
                            newBuff.applyHandler(Value);
                            break;
                        case RenewType.Undo:
                            
                            //不叠加，并且没有效果
                            break;
					case RenewType.CoverByValue:
						// Replaces only on a strictly larger value: an earlier 10 is replaced by a
						// new 15 but not by another 10.
						if (newBuff.Value < Value)
						{
							newBuff.CleanEffect();
							applyHandler(Value);
							CreateBuffTimer(duration,
								delegate(object a)
								{
									deposeHandler(Value);
								})
								;
							AddToHeroBuff();
						}
						break;
                        default:
                            if (FightConfig.DEBUG)
                            {
                                FightController.LogStr(_skillData.Def.ID + " cant find renew type!!");
                            }
                            break;
                    }




                } else {

                    // First buff of this type: the effect is applied now, and the timer's finish
                    // runs depose with the Value current at that time.
                    applyHandler(Value);
                    CreateBuffTimer(duration,
                        delegate(object a)
                    {
                        deposeHandler(Value);
                    })
                    ;
                    AddToHeroBuff();
                }

                // Logged on every path that reaches here, including Undo and CoverByValue renewals
                // that changed nothing.
                if (FightConfig.DEBUG)
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    builder.AppendFormat("{0} use skill {1} add buff {2} with duration {3}, and value {4} to {5}", 
                        _caster.Data.TypeID, _skillData.Def.ID, _buffBlock.type, duration, Value, _owner.Data.TypeID);
                    string prefix = _caster.IsDefender ? "Defender: " : "Attacker: ";
                    FightController.AddToLog(prefix + builder.ToString());
                }
            }
        }
        /// <summary>
        /// 创建BUFF
        /// </summary>
        /// <param name="processSkill"></param>
        /// <param name="bBlock"></param>
        /// <param name="caster"></param>
        /// <param name="owner"></param>
        public void CreateBuff(SkillData processSkill, BuffBlock bBlock, HeroController caster, HeroController owner)
        {
            // A null or dead owner gets nothing, and no log is written.
            if (owner == null || owner.Dead)
                return;
            if (bBlock != null)
            {
                _caster = caster;
                _owner = owner;
                _skillData = processSkill;
                _buffBlock = bBlock;
                // The count is copied so each instance tracks its own uses, while the block's
                // applyCount stays the test for subscribing.
                _applyCount = bBlock.applyCount;
                TheType = bBlock.type;
                if (OnCreate != null)
                    OnCreate(_skillData);
                // SelectBuffType must run before ApplyBuff, which needs both delegates to be set.
                SelectBuffType();
                ApplyBuff();
            } else {
                if (FightConfig.DEBUG)
                {
                    FightController.LogError(processSkill.Def.ID + " can't get buff block");
                }
            }
        }

        private void BuffUsed(HeroController target)
        {
            // Charge counter: with applyCount 2, the second trigger brings it to 0 and ends the
            // buff, passing the event's target on.
            _applyCount--;
            if (_applyCount <= 0)
            {
                BuffIsDone(target);
                return;
            }
        }

        /// <summary>
        /// Buff 自然消失，或被强迫去除需要做的处理
        /// </summary>
        private void BuffIsDone(HeroController target)
        {
            if (FightConfig.DEBUG)
            {
            }
            // Timed buffs are ended by disposing the timer; passive ones have none, so depose runs
            // directly. A non-passive buff without a timer gets no depose here.
            if (_timer != null)
            {
                _timer.DeposeTimer();
            } else if (IsPassive)
            {
                deposeHandler(Value);
            }
            // The onBuffGone block runs after the removal steps, with the hero from the triggering
            // event as its target.
            if (_buffBlock.onBuffGone != null)
            {
                _owner.ProcessSkillBlock(_skillData, _buffBlock.onBuffGone, target);
            }
        }

        /// <summary>
        /// 清除Buff效果
        /// </summary>
        public void CleanEffect()
        {       
            // Passive buffs are left alone; timed ones have their timer disposed, which is how the
            // Cover and CoverByValue renewals clear the earlier buff.
            if (IsPassive)
            {
                return;
            }
            if (_timer != null)
            {
                _timer.DeposeTimer();
            }
        }

    }
}
