/*
 * Builds a damage-over-time effect on a hero. CreateDot turns skill data into a duration and a
 * total amount and splits the total into equal hits. It then registers itself on the owner and
 * starts an owner timer whose apply delegate deals damage and whose finish delegate removes it.
 * CleanEffect ends that timer early.
 */
using System;

namespace NordeRen.Scripts.FightHandler
{
	public class DOT : IHeroEffect
	{
		private FightTimer _timer;

		private HeroController _caster;

		private HeroController _owner;

		private SkillData _skillData;

		private DotBlock _dotBlock;

		private IFightTip _tip;

		public bool IsDepose { get; set; }

		public bool CanBeClean { get; set; }

		public FightTimer Timer
		{
			get
			{
				return this._timer;
			}
			set
			{
				this._timer = value;
			}
		}

		private void RemoveDot()
		{
			if (this._tip != null && this._owner.Behavior != null)
			{
				this._owner.Behavior.DestroyFightTip(this._tip, this._dotBlock.isOnTop);
			}
			// Only MyDots is cleared here; the NegativeEffect entry added in CreateDot stays, with
			// IsDepose set so it reads as finished.
			this._owner.MyDots.Remove(this);
			this.IsDepose = true;
		}

		public void CreateDot(SkillData skillData, DotBlock dotBlock, HeroController caster, HeroController owner)
		{
			if (owner == null || owner.Dead)
			{
				return;
			}
			if (dotBlock != null)
			{
				this._dotBlock = dotBlock;
				this._skillData = skillData;
				this._caster = caster;
				this._owner = owner;
				// Fields are set before the checks below, so an early return leaves them filled
				// while the effect stays unregistered.
				int caculateDuration = CalculateController.GetCaculateDuration(this._skillData, dotBlock.durationCalculate, dotBlock.fixedDuration, this._caster, this._owner);
				if (caculateDuration <= 0)
				{
					if (FightConfig.DEBUG)
					{
						FightController.LogError(this._skillData.Def.ID + " hot duration less or equal than 0");
					}
					return;
				}
				int totalDamage = (int)CalculateController.GetCaculateValue(this._skillData, this._dotBlock.calValue, this._dotBlock.fixedValue, this._caster, this._owner);
				// A negative computed value is flipped, so a negative result still deals damage
				// rather than healing.
				if (totalDamage < 0)
				{
					totalDamage = -totalDamage;
				}
				totalDamage = (int)((float)totalDamage * dotBlock.percent);
				int tickInterval = Math.Max(1, FightController.GetGameTime(dotBlock.applyTime));
				// Example: total 500, duration 25 and interval 10 give 2 hits of 250; integer
				// division drops any remainder, and a total below the hit count gives 0 and
				// aborts.
				int hitCount = Math.Max(1, caculateDuration / tickInterval);
				int applyValue = totalDamage / hitCount;
				if (applyValue == 0)
				{
					if (FightConfig.DEBUG)
					{
						FightController.LogError("applyValue is 0 in CreateDot");
					}
					return;
				}
				if (this._owner.Behavior != null && dotBlock.tip != null && dotBlock.tip.Length > 0)
				{
					this._tip = this._owner.Behavior.CreateFightTip(dotBlock.tip, dotBlock.isOnTop, false);
				}
				this._owner.MyDots.Add(this);
				this._owner.NegativeEffect.Add(this);
				// The timer runs at least one interval, so a duration shorter than the interval
				// still gets its single hit; with duration 25 and interval 10 it applies at ticks
				// 10 and 20, matching the two hits.
				this._timer = this._owner.CreateHeroTimer(Math.Max(caculateDuration, tickInterval), tickInterval, delegate
				{
					this.RemoveDot();
				}, delegate
				{
					this._owner.ApplyDamage(applyValue, ChangeLog.GetChangeLog(ModifyReason.Dot, this._caster, this._skillData), 2);
				}, null);
			}
			else if (FightConfig.DEBUG)
			{
				FightController.LogError("can't get dot block");
			}
		}

		public void CleanEffect()
		{
			if (this._timer != null)
			{
				this._timer.DeposeTimer();
			}
		}
	}
}
