/*
 * Throws a normal bomb again and again at a fixed interval while running. It is not a component,
 * so its owner must call Update every frame.
 */
using Nez;

namespace QualeLia
{
    /// <summary>
    /// 一段时间后扔炸弹
    /// </summary>
    public class DuringBombThrower:BombThrower
    {
        readonly float during;
        float timeCounter;

        bool isRunning;

        public DuringBombThrower(float during) 
        {
            this.during = during;

            timeCounter = 0;
            isRunning = false;
        }

        public void Start()
        {
            isRunning = true;
        }

        public void Stop()
        {
            isRunning = false;
        }

        public void Update()
        {
            if (!isRunning)
                return;

            // With during 2 at 60 fps, a bomb is thrown about every 120 frames. The counter resets
            // to zero, so any overshoot is dropped. Stop keeps the count, so Start resumes partway
            // through the interval.
            timeCounter += Time.DeltaTime;

            if(timeCounter >= during)
            {
                timeCounter = 0;
                ThrowNormalBomb();
            }
        }
    }
}
