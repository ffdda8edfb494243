/*
 * On entry, resets CDTick and SwingTick to zero and calls StartCast. The cooldown and the swing
 * count both restart from this point.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class StartCastState : FSMState
    {
        public StartCastState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.StartCast;
        }

        public override void OnEnter()
        {
            Character.CDTick = 0;
            Character.SwingTick = 0;
            Character.StartCast();
        }
    }
}
