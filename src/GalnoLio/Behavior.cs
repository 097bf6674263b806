using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio
{
    /// <summary>
    /// One enemy state. A subclass sets currentState to Finished to end its updates.
    /// BehaviorMachine's string lookup uses Name.
    /// </summary>
    public abstract class Behavior
    {
        public enum State
        {
            None,
            Running,
            Finished

        }

        protected Enemy enemy;
        protected Actor physics;
        protected State currentState;
        public abstract string Name { get; }
        public State CurrentState => currentState;

        public Behavior(Enemy enemy)
        {
            this.enemy = enemy;
            // physics is taken once, at construction.
            this.physics = this.enemy.Physics;
        }

        public abstract void OnEnter();
        public abstract void Update();
        public abstract void OnExit();
        /// <summary>
        /// Back to None, so BehaviorMachine updates it again.
        /// </summary>
        public virtual void Reset()
        {
            currentState = State.None;

        }

    }
}
