/*
 * During the front swing, adds one to SwingTick on each update where no transition fires.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class FrontSwingState : FSMState
    {
        public FrontSwingState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.FrontSwing;
        }

        public override void OnUpdate()
        {
            Character.SwingTick++;
        }
    }
}
