/*
 * Falls back to target search whenever IsLockedTarget turns false; checked before the StartCast
 * transition.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class LockTarget2FindTarget : FSMTransition
    {
        public LockTarget2FindTarget(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            if (!Character.IsLockedTarget())
            {
                return true;
            }

            return false;
        }
    }
}
