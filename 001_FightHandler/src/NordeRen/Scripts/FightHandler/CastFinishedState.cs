/*
 * Runs once when a cast completes or is aborted. It closes any player Sp, finalizes the cast on
 * the hero, and tells the fight controller a first attack ended. A default transition then returns
 * the hero to target search.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class CastFinishedState : FSMState
    {
        public CastFinishedState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.CastFinished;
        }

        public override void OnEnter()
        {
            if (Character.IsPlayerUsingSp)
            {
                Character.CurrentFightController.HeroUseSpEnd(Character);
            }

            Character.CastFinished();
            var fc = Character.CurrentFightController;
            fc.FirstAttackEnd(Character);
        }
    }
}
