/*
 * Plays a warning sound on entry, then waits until OnShakeHandEnd is called from outside. After
 * that it raises OnFallingStoneEvent FallingTimes times, half a second apart, and then reports
 * Finished.
 */
using System;

using Microsoft.Xna.Framework;

using QualeLia;
using GalnoLio.Utils;

namespace GalnoLio
{
    /// <summary>
    /// 摇手
    /// </summary>
    public class ShakeHandBehavior : Behavior
    {

        private int fallingTimes;
        private float elapsedTime;
        private bool isShakeHandEnd;

        public int FallingTimes
        {
            get { return fallingTimes; }
            set { fallingTimes = value; }
        }

        public event Action OnFallingStoneEvent;

        public ShakeHandBehavior(Enemy enemy) : base(enemy)
        {
        }
        public override string Name { get { return "ShakeHandBehavior"; } }

        private float during = 0.5f;
        private int fallingCounter = 0;

        public override void OnEnter()
        {
            Reset();
            SoundUtils.PlaySfx("boss_pre_atk", true);

            elapsedTime = 0;
            fallingCounter = 0;
            isShakeHandEnd = false;

        }

        public override void Update()
        {
            // The timer also runs during the shake, so if the shake lasted 0.5 s or more the first
            // stone comes on the first Update after OnShakeHandEnd. Example: with FallingTimes 3
            // and the first stone at time t, later stones come near t + 0.5 and t + 1.0, and
            // Finished near t + 1.5.
            elapsedTime += Nez.Time.DeltaTime;

            if (isShakeHandEnd) // 摇完手才能触发石头
            {
                if (elapsedTime >= during)
                {
                    // With FallingTimes at its initial 0, the first due check reports Finished
                    // without any stone.
                    if (fallingCounter < FallingTimes)
                    {
                        if (OnFallingStoneEvent != null)
                            OnFallingStoneEvent();

                        // The half-second interval restarts from each stone.
                        elapsedTime = 0;
                        fallingCounter++;
                        
                        currentState = State.Running;
                    }
                    else
                    {
                        currentState = State.Finished;
                    }
                }
                else
                {
                    currentState = State.Running;
                }
            }else
                currentState = State.Running;
        }

        public void OnShakeHandEnd()
        {
            isShakeHandEnd = true;
        }

        public override void OnExit()
        {
        }
    }
}
