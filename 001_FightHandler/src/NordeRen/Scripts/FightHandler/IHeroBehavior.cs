/*
 * Drives the visual side of one hero. Each behavior carries its HeroController, and the fight code
 * calls it for movement, casting, damage and heal numbers, effects, knockbacks, audio, tips, and
 * pausing or resuming. CreateFightTip, CreateBuffTip and CreateDebuffTip return IFightTip handles,
 * and DestroyFightTip takes such a handle back.
 */
namespace NordeRen.Scripts.FightHandler
{
	public interface IHeroBehavior
	{
		HeroController Controller
		{
			get;
			set;
		}

		void InitBehaviorPosition(float x, float y, float z);

		void RetreatBehavior();

		void FaceTarget(IHeroBehavior behavior);

		void StartCast(SkillData skill);

		void StartMove();

		void StopMove();

		void CastFinished();

		void UseSkill(SkillData skill);

		void RemoveCurrentEffect();

		void RemoveAllEffect();

		void DeadBehavior();

		/// <summary>
		/// needEnhance defaults to false, so a plain call shows an unenhanced number.
		/// </summary>
		void ShowDamageNum(int damage, bool isCritical, bool needEnhance = false);

		void TakeDamageBehavior();

		void ApplyHealBehavior(int heal);

		void InterruptBehavior();

		void UseSpBehavior(SkillDef skill);

		void FaceRight();

		void FaceLeft();

		void UpdatePosition();

		void PauseBehavior();

		void ResumeBehavior();

		/// <summary>
		/// Two overloads: this one aims at a target behavior and the next uses a move distance;
		/// both take a duration.
		/// </summary>
		void CreateSkillObject(SkillObjectBlock soBlock, IHeroBehavior target, int duration);

		void CreateSkillObject(SkillObjectBlock soBlock, int moveDis, int duration);

		void CreateSkillEffect(EffectBlock eBlock, HeroController target, int skillID);

		void CreateSkillEffectAffectDead(EffectBlock eBlock, HeroController target, int skillID);

		void StopChannel();

		void KnockUpBehavior(float duration);

		void KnockBackBehavior(float duration, float dis, KnockBackBlock knockBackBlock);

		void ShowPowerIncreaseNum(int num);

		void SetScaleWithPosition(int positionIndex);

		void PlayAudioClip(string audio);

		void ShowFightTip(FightTipType tipType);

		void HitMiss();

		void HitSuccess();

		IFightTip CreateFightTip(string path, bool isOnTop = false, bool isPositive = false);

		void OrganizeTipOnTop();

		/// <summary>
		/// Takes a tip handle together with an isOnTop flag, the same kind of flag CreateFightTip
		/// accepts.
		/// </summary>
		void DestroyFightTip(IFightTip tip, bool isOnTop);

		IFightTip CreateBuffTip(BuffType type);

		IFightTip CreateDebuffTip(DebuffType type);
	}
}
