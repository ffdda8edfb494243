
/*
 * Builds a heal-over-time effect that mirrors the damage version. The computed total is scaled by
 * the block's percent and split into equal heals by integer division. An owner timer pays these
 * out, and its finish delegate takes the effect off MyHots and marks it disposed. The effect goes
 * on the owner's PositiveEffect list, and CleanEffect cuts the timer short through DeposeTimer.
 */
namespace NordeRen.Scripts.FightHandler
{
	public class HOT : IHeroEffect
	{
		private FightTimer _timer;

		private HeroController _caster;

		private HeroController _owner;

		private SkillData _skillData;

		private HotBlock _hotBlock;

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

		private void RemoveHot()
		{
			if (this._tip != null && this._owner.Behavior != null)
			{
				this._owner.Behavior.DestroyFightTip(this._tip, this._hotBlock.isOnTop);
			}
			this._owner.MyHots.Remove(this);
			this.IsDepose = true;
		}

		public void CreateHot(SkillData skillData, HotBlock hotBlock, HeroController caster, HeroController owner)
		{
			if (owner == null || owner.Dead)
			{
				return;
			}
			if (hotBlock != null)
			{
				this._hotBlock = hotBlock;
				this._skillData = skillData;
				this._caster = caster;
				this._owner = owner;
				int caculateDuration = CalculateController.GetCaculateDuration(this._skillData, hotBlock.durationCalculate, hotBlock.fixedDuration, this._caster, this._owner);
				if (caculateDuration <= 0)
				{
					if (FightConfig.DEBUG)
					{
						FightController.LogError(this._skillData.Def.ID + " hot duration less or equal than 0");
					}
					return;
				}
				int totalHeal = (int)CalculateController.GetCaculateValue(this._skillData, hotBlock.calValue, hotBlock.fixedValue, this._caster, this._owner);
				// Unlike the damage version the sign is kept, so a negative result gives a
				// negative per-tick amount passed to ApplyHeal.
				totalHeal = (int)((float)totalHeal * hotBlock.percent);
				int applyInterval = System.Math.Max(1, FightController.GetGameTime(hotBlock.applyTime));
				int healCount = System.Math.Max(1, caculateDuration / applyInterval);
				// Example: heal 900 over duration 30 with interval 10 gives 3 heals of 300; a
				// total under the heal count rounds to 0 and nothing is registered.
				int applyValue = totalHeal / healCount;
				if (applyValue == 0)
				{
					if (FightConfig.DEBUG)
					{
						FightController.LogError("applyValue is 0 in CreateHot");
					}
					return;
				}
				if (this._owner.Behavior != null && hotBlock.tip != null && hotBlock.tip.Length > 0)
				{
					this._tip = this._owner.Behavior.CreateFightTip(hotBlock.tip, hotBlock.isOnTop, true);
				}
				this._owner.MyHots.Add(this);
				this._owner.PositiveEffect.Add(this);
				// Running at least one interval guarantees the single heal when the duration is
				// shorter than the interval.
				this._timer = this._owner.CreateHeroTimer(System.Math.Max(caculateDuration, applyInterval), applyInterval, delegate
				{
					this.RemoveHot();
				}, delegate
				{
					this._owner.ApplyHeal(applyValue, ChangeLog.GetChangeLog(ModifyReason.Hot, this._caster, this._skillData));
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
