/*
 * Action that asks the current scene, cast to GameScene, to run its door-entry handling, then
 * succeeds on the same update.
 */
using Nez;

namespace GalnoLio.Seq {
    public class NextLevelAction : Action {
        public override void OnStart() {
            var gs = Core.Scene as GameScene;
            gs.OnEnterDoor();
        }

        public override ActionStatus Execute() {
            return ActionStatus.Success;
        }

        public override void OnFinish() {
        }
    }
}
