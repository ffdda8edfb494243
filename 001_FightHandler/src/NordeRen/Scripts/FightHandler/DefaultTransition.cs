/*
 * Always valid, so the source state is left on the very next update, before its OnUpdate ever
 * runs.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class DefaultTransition : FSMTransition
    {
        public DefaultTransition(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
