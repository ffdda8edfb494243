/*
 * Base class for edges between states. Its constructor adds the transition to the source state's
 * list, so constructing one is enough to wire it. Subclasses supply IsValid.
 */
namespace NordeRen.Scripts.FightHandler
{
    public abstract class FSMTransition
    {
        public FSMTransition(FSMState from, FSMState to, HeroController character)
        {
            nextState = to;
            Character = character;
            from.ConnectToState(this);
        }

        public HeroController Character { get; set; }
        protected FSMState nextState;

        public abstract bool IsValid();

        public virtual FSMState GetNextState()
        {
            return nextState;
        }

        public virtual void OnTransition()
        {
        }
    }
}
