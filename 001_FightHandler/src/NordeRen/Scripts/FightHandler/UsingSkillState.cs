/*
 * On entry, applies an instant skill or prepares channeling for a channel skill, then closes any
 * player Sp. Clearing Casting stops AnyState2CastFinished from aborting the rest of the back swing
 * or channel.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class UsingSkillState : FSMState
    {
        public UsingSkillState(HeroController character) : base(character)
        {
        }

        public override StateDef GetStateDef()
        {
            return StateDef.UseSkill;
        }

        public override void OnEnter()
        {
            if (Character.CurrentSkill.Def.style == CastStyle.Channel)
            {
                Character.PrepareForChanneling();
            }
            else
            {
                Character.UseSkill();
            }
            
            if (Character.IsPlayerUsingSp)
            {
                Character.CurrentFightController.HeroUseSpEnd(Character);
            }

            Character.Casting = false;
        }
    }
}
