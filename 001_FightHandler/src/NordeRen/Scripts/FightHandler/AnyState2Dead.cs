/*
 * Fires whenever the hero is dead. It is the second any-state check, after the cast abort.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class AnyState2Dead : FSMTransition
    {
        public AnyState2Dead(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            return Character.Dead;
        }
    }
}
