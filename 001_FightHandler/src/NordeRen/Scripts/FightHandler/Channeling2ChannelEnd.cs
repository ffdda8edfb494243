/*
 * Leaves channeling once ChannelTick reaches ChannelDuration; both values live on the hero.
 */
namespace NordeRen.Scripts.FightHandler
{
    public class Channeling2ChannelEnd : FSMTransition
    {
        public Channeling2ChannelEnd(FSMState from, FSMState to, HeroController character) : base(from, to, character)
        {
        }

        public override bool IsValid()
        {
            if (Character.ChannelTick >= Character.ChannelDuration)
            {
                return true;
            }

            return false;
        }
    }
}
