/*
 * Moves from searching to locked once IsLockedTarget reports true. The transition hook stops
 * movement when a Behavior exists.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class FindTarget2LockTarget : FSMTransition
    {
        public FindTarget2LockTarget(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            if (Character.IsLockedTarget())
            {
                return true;
            }

            return false;
        }

        public override void OnTransition()
        {
            if (Character.Behavior != null)
                Character.Behavior.StopMove();
        }
    }
}
