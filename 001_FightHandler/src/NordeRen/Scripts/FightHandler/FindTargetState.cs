/*
 * On entry, makes the queued NextSkillForUse the current skill. Each update without a transition
 * then calls StepForward to advance toward targets.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class FindTargetState : FSMState
    {
        public FindTargetState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.FindTarget;
        }

        public override void OnEnter()
        {
            Character.CurrentSkill = Character.NextSkillForUse;
        }

        public override void OnUpdate()
        {
            Character.StepForward();
        }
    }
}
