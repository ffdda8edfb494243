/*
 * Ends the back swing once SwingTick reaches TotalSwing. The counter is not reset between front
 * and back swing, so TotalSwing is measured from StartCast.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class BackSwing2CastFinished : FSMTransition
    {
        public BackSwing2CastFinished(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            if (Character.SwingTick >= Character.TotalSwing)
            {
                return true;
            }

            return false;
        }
    }
}
