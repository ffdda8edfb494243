/*
 * Starts a cast once CDTick has reached AttackSpeed; StartCastState then resets CDTick to zero.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class LockTarget2StartCast : FSMTransition
    {
        public LockTarget2StartCast(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            if (Character.CDTick >= Character.AttackSpeed)
            {
                return true;
            }

            return false;
        }
    }
}
