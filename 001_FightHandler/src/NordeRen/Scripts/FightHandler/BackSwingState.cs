/*
 * During the back swing, adds one to SwingTick on each update where no transition fires.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class BackSwingState : FSMState
    {
        public BackSwingState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.BackSwing;
        }

        public override void OnUpdate()
        {
            Character.SwingTick++;
        }
    }
}
