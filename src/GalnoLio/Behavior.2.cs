using Microsoft.Xna.Framework;
using Nez;


namespace GalnoLio
{
    /// <summary>
    /// Base for enemy actions. OnEnter starts the action, Update runs once per frame and sets
    /// currentState, and IsFinished tells the pattern when to advance.
    /// </summary>
    public abstract class Behavior
    {
        public enum State
        {
            Idle,
            Running,
            Finished
        }
        protected State currentState;
        protected Enemy enemy;
        protected Physics physics;

        public Behavior(Enemy enemy)
        {
            this.enemy = enemy;
            // Cached at construction, so replacing enemy.Physics later does not reach this
            // behavior.
            this.physics = enemy.Physics;
            currentState = State.Idle;
        }
        public bool IsFinished
        {
            get
            {
                return currentState == State.Finished;
            }
        }

        public void Reset()
        {
            currentState = State.Idle;
        }

        /// <summary>
        /// 获取名称
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// 执行动作
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// 进入动作
        /// </summary>
        public abstract void OnEnter();

        /// <summary>
        /// 退出动作
        /// </summary>
        public abstract void OnExit();
    }
}
