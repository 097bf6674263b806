/*
 * Reports Running until StartFinish is called from outside, then reports Finished on the next
 * Update. OnEnter clears the request so each entry waits afresh.
 */
using Nez;

namespace GalnoLio
{
    /// <summary>
    /// 作为FireBall的行为停顿
    /// </summary>
    public class FireBallBehavior : Behavior
    {

        /// <summary>
        /// Set by StartFinish and read by Update. A call made before OnEnter is wiped by it.
        /// </summary>
        bool isTryFinish = false;

        public FireBallBehavior(Enemy enemy) : base(enemy)
        {
        }
        public override string Name { get { return "FireBallBehavior"; } }

        public override void OnEnter()
        {
            Reset();
            isTryFinish = false;

        }

        public void StartFinish()
        {
            isTryFinish = true;
        }

        public override void Update()
        {
            if (isTryFinish)
                currentState = State.Finished;
            else
                currentState = State.Running;
        }

        public override void OnExit()
        {
        }
    }
}
