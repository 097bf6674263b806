using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio
{
    /// <summary>
    /// One enemy state. A subclass sets currentState to Finished to end its updates.
    /// BehaviorMachine's string lookup uses Name.
    /// OnEnter starts the action, Update runs once per frame and sets currentState, and
    /// IsFinished tells the pattern when to advance.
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
        public State CurrentState => currentState;

        public Behavior(Enemy enemy)
        {
            this.enemy = enemy;
            // physics is taken once, at construction, so replacing enemy.Physics later does not
            // reach this behavior.
            this.physics = this.enemy.Physics;
            currentState = State.None;
        }

        public bool IsFinished
        {
            get
            {
                return currentState == State.Finished;
            }
        }

        /// <summary>
        /// 获取名称
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// 进入动作
        /// </summary>
        public abstract void OnEnter();

        /// <summary>
        /// 执行动作
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// 退出动作
        /// </summary>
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
