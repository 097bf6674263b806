/*
 * Waits for a fixed time given at construction, playing a warning sound and raising
 * OnAttackStartEvent on entry, and then reports Finished. The event fires after Reset and the
 * timer reset, so handlers see the behavior freshly started.
 */
using System;

using GalnoLio.Utils;

namespace GalnoLio
{
    /// <summary>
    /// 就是简单的等待时间来完成攻击
    /// </summary>
    public class SimpleAttackBehavior : Behavior
    {

        public event Action OnAttackStartEvent;

        private float elapsedTime;
        private readonly float during;

        public SimpleAttackBehavior(Enemy enemy, float during) : base(enemy)
        {
            this.during = during;
        }
        public override string Name { get { return "SimpleAttackBehavior"; } }
        public override void OnEnter()
        {
            Reset();
            elapsedTime = 0;

            SoundUtils.PlaySfx("boss_pre_atk", true);

            if (OnAttackStartEvent != null)
                OnAttackStartEvent();
        }

        public override void Update()
        {
            elapsedTime += Nez.Time.DeltaTime;
            // Example: with during 0.5 and frames of about 0.0167, Finished comes on about the
            // thirtieth Update. With during 0 or less, it comes on the first.
            if (elapsedTime >= during)
            {
                currentState = State.Finished;
            }
            else
            {
                currentState = State.Running;
            }
        }

        

        public override void OnExit()
        {
        }
    }
}
