// Stand-in for Nez (no registry serves it): a state of the finite state machine, bound to its machine and context.
namespace Nez.AI.FSM
{
    public abstract class State<T>
    {
        protected StateMachine<T> _machine;
        protected T _context;

        internal void SetMachineAndContext(StateMachine<T> machine, T context)
        {
            _machine = machine;
            _context = context;
        }

        /// <summary>
        /// Called when the machine enters this state.
        /// </summary>
        public virtual void Begin()
        {
        }

        public abstract void Update(float deltaTime);
    }
}
