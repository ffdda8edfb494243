/*
 * On entry, calls ChannelEnd on the hero. A default transition then moves to the back swing on the
 * next update.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class ChannelEndState : FSMState
    {
        public ChannelEndState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.ChannelEnd;
        }

        public override void OnEnter()
        {
            Character.ChannelEnd();
        }
    }
}
