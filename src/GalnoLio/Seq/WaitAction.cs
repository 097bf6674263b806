/*
 * Holds the sequence for a number of seconds, counted with Time.AltDeltaTime rather than the
 * DeltaTime that MoveTo uses, then reports Success.
 */
using Nez;

namespace GalnoLio.Seq
{
    public class WaitAction : Action
    {
        private float during;

        public WaitAction(float during) {
            this.during = during;
        }

        public override void OnStart() {
            ElapseTime = 0;
        }

        public override ActionStatus Execute() {
            ElapseTime += Time.AltDeltaTime;
            // For example, a duration of 1 at a steady 0.25 per update succeeds on the fourth
            // update.
            if (ElapseTime >= during) {
                actionStatus = ActionStatus.Success;
            }
            else {
                actionStatus = ActionStatus.Running;
            }

            return actionStatus;
        }

        public override void OnFinish() {
        }
    }
}
