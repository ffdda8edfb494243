/*
 * Terminal state with no transitions of its own; it reports StateDef.None.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class FightEndState : FSMState
    {
        public FightEndState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef() {
            return StateDef.None;
        }
    }
}
