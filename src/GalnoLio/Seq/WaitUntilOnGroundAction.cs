/*
 * Execute calls actor.GroundCheck once per call and reports Running until it returns true, then
 * Success; OnStart and OnFinish do nothing.
 */
namespace GalnoLio.Seq
{
    /// <summary>
    /// Waits until the actor stands on the ground.
    /// </summary>
    public class WaitUntilOnGroundAction : Action
    {
        private GalnoLio.Actor actor;

        public WaitUntilOnGroundAction(GalnoLio.Actor actor) {
            this.actor = actor;
        }

        public override void OnStart() {
        }

        public override ActionStatus Execute() {
            // Keeps actionStatus equal to the returned value.
            actionStatus = actor.GroundCheck() ? ActionStatus.Success : ActionStatus.Running;
            return actionStatus;
        }

        public override void OnFinish() {
        }
    }
}
