using Nez;

namespace QualeLia
{
    /// <summary>
    /// 一段时间后扔炸弹
    /// </summary>
    public class DuringBombThrower:BombThrower
    {
        /// <summary>
        /// Seconds between throws. The timer keeps its value across Stop and Start.
        /// </summary>
        readonly float during;
        float timeCounter;

        bool isRuning;

        public DuringBombThrower(float during) 
        {
            this.during = during;

            timeCounter = 0;
            isRuning = false;
        }

        public void Start()
        {
            isRuning = true;
        }

        public void Stop()
        {
            isRuning = false;
        }

        public void Update()
        {
            if (!isRuning)
                return;

            timeCounter += Time.DeltaTime;

            if(timeCounter >= during)
            {
                // It resets to zero rather than subtracting, so a long frame's overshoot is
                // dropped.
                timeCounter = 0;
                ThrowNormalBomb();
            }
        }
    }
}
