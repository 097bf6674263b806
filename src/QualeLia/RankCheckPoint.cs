/*
 * A checkpoint that fires its event when unlocked and relocks itself one second later, so it can
 * be triggered again.
 */
using Nez;

namespace QualeLia
{
    public class RankCheckPoint : BaseCheckPoint, IUpdatable
    {
        private float timeCounter;

        protected override void OnUnlock()
        {
            TriggerEvent();
            timeCounter = 1f;
        }

        public void Update()
        {
            if (timeCounter > 0)
            {
                timeCounter -= Time.DeltaTime;
                // After 1 second of frame time, the checkpoint resets its hit state and replays
                // Lock.
                if (timeCounter <= 0)
                {
                    ResetHited();
                    isUnlock = false;
                    animator.Play("Lock");
                }
            }
        }
    }
}
