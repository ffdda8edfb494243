/*
 * Moves to using the skill once SwingTick reaches the skill's FrontSwing tick count.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class FrontSwing2UsingSkill : FSMTransition
    {
        public FrontSwing2UsingSkill(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            if (Character.SwingTick >= Character.FrontSwing)
            {
                return true;
            }

            return false;
        }
    }
}
