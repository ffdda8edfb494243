/*
 * Moves the hero to the fight-end state while the fight controller reports IsWaitForEnd. It is the
 * last any-state check, so the cast abort, Dead and Sp checks run before it.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class AnyState2FightEnd : FSMTransition
    {
        public AnyState2FightEnd(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            FightController fc = Character.CurrentFightController;
            if (fc.IsWaitForEnd)
            {
                return true;
            }

            return false;
        }
    }
}
