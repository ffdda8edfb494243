/*
 * Placeholder state whose transitions are checked before the active state's on every update.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class AnyCurrentState : FSMState
    {
        public AnyCurrentState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.None;
        }
    }
}
