/*
 * Chosen for Channel skills, which go through channeling and channel end before the back swing.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class UsingSkill2Channeling : FSMTransition
    {
        public UsingSkill2Channeling(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            if (Character.CurrentSkill.Def.style == CastStyle.Channel)
            {
                return true;
            }

            return false;
        }
    }
}
