/*
 * Dead state: on entry, closes a player Sp still in progress. It has no transitions of its own, so
 * only any-state checks can move the hero out.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class DeadState : FSMState
    {
        public DeadState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.Dead;
        }

        public override void OnEnter()
        {
            if (Character.IsPlayerUsingSp)
            {
                Character.CurrentFightController.HeroUseSpEnd(Character);
            }
        }
    }
}
