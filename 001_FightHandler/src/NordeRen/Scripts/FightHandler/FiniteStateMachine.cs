/*
 * Base machine holding an any-state, an initial state and an active state. Subclasses implement
 * Update, and CheckState picks the next state.
 */
namespace NordeRen.Scripts.FightHandler
{
    public abstract class FiniteStateMachine
    {
        public abstract void Update();

        protected FiniteStateMachine()
        {
        }

        public System.Collections.Generic.List<FSMState> States { get; set; }
        public FSMState AnyState { get; set; }
        public FSMState InitialState { get; set; }
        public FSMState ActiveState { get; set; }

        /// <summary>
        /// Returns the target of the first valid transition in list order, or null. Earlier-added
        /// transitions therefore take priority.
        /// </summary>
        protected FSMState CheckState(FSMState state)
        {
            for (int i = 0; i < state.Transitions.Count; i++)
            {
                if (state.Transitions[i].IsValid())
                {
                    return state.Transitions[i].GetNextState();
                }
            }

            return null;
        }
    }
}
