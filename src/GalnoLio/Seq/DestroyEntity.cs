/*
 * Action that destroys the given entity in OnStart and reports Success on that same update, so the
 * sequence moves straight on.
 */
using Nez;

namespace GalnoLio.Seq
{
    public class DestroyEntity : Action
    {
        private Entity entity;

        public DestroyEntity(Entity entity) {
            this.entity = entity;
        }

        public override void OnStart() {
            entity.Destroy();
        }

        public override ActionStatus Execute() {
            return ActionStatus.Success;
        }

        public override void OnFinish() {
        }
    }
}
