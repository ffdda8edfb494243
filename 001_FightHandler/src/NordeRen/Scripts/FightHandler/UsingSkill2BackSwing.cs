/*
 * Chosen for Instant skills, which go straight to the back swing after the skill is applied.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class UsingSkill2BackSwing : FSMTransition
    {
        public UsingSkill2BackSwing(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            if (Character.CurrentSkill.Def.style == CastStyle.Instant)
            {
                return true;
            }

            return false;
        }
    }
}
