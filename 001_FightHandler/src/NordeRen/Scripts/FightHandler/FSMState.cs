using System.Collections.Generic;


namespace NordeRen.Scripts.FightHandler
{
    /// <summary>
    /// Base for one state of a hero's machine. A state owns its outgoing transitions, in the order
    /// they were connected.
    /// </summary>
    public abstract class FSMState
    {
        public FSMState(HeroController character)
        {
            Character = character;
            Transitions = new List<FSMTransition>();
        }

        public List<FSMTransition> Transitions { get; set; }
        public HeroController Character { get; set; }

        public abstract StateDef GetStateDef();

        /// <summary>
        /// Called when enter the state
        /// </summary>
        public virtual void OnEnter()
        {
        }

        /// <summary>
        /// Trigger every update while this is the state is active
        /// </summary>
        public virtual void OnUpdate()
        {
        }

        /// <summary>
        /// Called before change to the other state
        /// </summary>
        public virtual void OnExit()
        {
        }

        /// <summary>
        /// Add transition to this state 
        /// </summary>
        /// <param name="transition"></param>
        public virtual void ConnectToState(FSMTransition transition)
        {
            // Null transitions are ignored. Order of addition is the priority order used by
            // CheckState.
            if (transition != null)
                Transitions.Add(transition);
        }
    }
}
