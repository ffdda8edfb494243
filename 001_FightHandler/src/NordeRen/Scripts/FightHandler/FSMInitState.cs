/*
 * Starting state; a default transition sends it to target search on the first update.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class FSMInitState : FSMState
    {
        public FSMInitState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.InitState;
        }
    }
}
