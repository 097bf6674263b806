// Stand-in for Nez (no registry serves it): a finite state machine holding one state per type.
using System;
using System.Collections.Generic;

namespace Nez.AI.FSM
{
    public class StateMachine<T>
    {
        public State<T> CurrentState { get; private set; }
        public State<T> PreviousState { get; private set; }

        /// <summary>
        /// Sum of the deltaTime passed to Update since the last state change.
        /// </summary>
        public float ElapsedTimeInState { get; private set; }

        readonly T _context;
        readonly Dictionary<Type, State<T>> _states = new Dictionary<Type, State<T>>();

        /// <summary>
        /// Adds initialState and enters it at once (its Begin runs here).
        /// </summary>
        public StateMachine(T context, State<T> initialState)
        {
            _context = context;
            AddState(initialState);
            Enter(initialState);
        }

        /// <summary>
        /// Adding a second state of the same type replaces the first.
        /// </summary>
        public void AddState(State<T> state)
        {
            state.SetMachineAndContext(this, _context);
            _states[state.GetType()] = state;
        }

        public R GetState<R>() where R : State<T>
        {
            if (!_states.TryGetValue(typeof(R), out var state))
                throw new InvalidOperationException($"{GetType()}: state {typeof(R)} was not added");
            return (R)state;
        }

        /// <summary>
        /// Enters the state of type R, resetting ElapsedTimeInState and calling its Begin.
        /// Asking for the state already current does nothing, so it is not restarted.
        /// </summary>
        public void ChangeState<R>() where R : State<T>
        {
            var next = GetState<R>();
            if (next == CurrentState)
                return;

            PreviousState = CurrentState;
            Enter(next);
        }

        public void Update(float deltaTime)
        {
            ElapsedTimeInState += deltaTime;
            CurrentState.Update(deltaTime);
        }

        void Enter(State<T> state)
        {
            CurrentState = state;
            ElapsedTimeInState = 0f;
            state.Begin();
        }
    }
}
