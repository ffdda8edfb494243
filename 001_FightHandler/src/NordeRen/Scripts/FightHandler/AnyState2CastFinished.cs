/*
 * Any-state transition that drops an active cast. It fires while Casting is set and either the
 * cast result failed, or a non-Sp targeted skill has lost its target, its target is dead, or the
 * locked target has moved out of range.
 */
using System;

namespace NordeRen.Scripts.FightHandler
{
    public class AnyState2CastFinished : FSMTransition
    {
        public AnyState2CastFinished(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            if (Character.Casting)
            {
                if (!Character.CastResult)
                {
                    return true;
                }

                //如果目标死了竟然
                if (Character.CurrentSkill != null && !Character.CurrentSkill.IsSp
                                                   && Character.CurrentSkill.Def.skillType == SkillType.Targeted)
                {
                    // A null Target counts the same as a dead one, so both end the cast at once.
                    if (Character.CurrentSkill.Target == null)
                    {
                        return true;
                    }

                    if (Character.CurrentSkill.Target.Dead)
                    {
                        return true;
                    }

                    //when target is over attack range the hero should skip cast
                    var target = Character.LockedTarget;
                    // Distance is the absolute GamePos gap. At GamePos 10 against 25 with
                    // AttackRange 12, the gap is 15 > 12 and the cast is dropped. This check reads
                    // LockedTarget, not the skill's Target.
                    if (target != null && !target.Dead
                        && Math.Abs(Character.GamePos - target.GamePos) > Character.AttackRange)
                        return true;
                }
            }

            return false;
        }
    }
}
