/*
 * Adds one to ChannelTick only on entry. There is no OnUpdate here, so ChannelTick does not
 * advance while the state stays active.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class ChannelingState : FSMState
    {
        public ChannelingState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.Channeling;
        }

        public override void OnEnter()
        {
           Character.ChannelTick++;                
        }
    }
}
