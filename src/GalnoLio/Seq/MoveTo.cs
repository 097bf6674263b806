/*
 * Moves an entity in a straight line to a fixed target over a duration in seconds, advancing by
 * Time.DeltaTime and reporting Running until the duration has passed.
 */
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio.Seq
{
    public class MoveTo : Action
    {
        private Entity entity;
        private Vector2 target;
        private float during;

        private Vector2 origin;

        public MoveTo(Entity entity, Vector2 target, float during) {
            this.entity = entity;
            this.target = target;
            this.during = during;
        }

        public override void OnStart() {
            // Origin is read at start, not at construction, so the move begins wherever the entity
            // is when the sequence reaches it.
            origin = entity.Transform.Position;
            ElapseTime = 0;
        }

        public override ActionStatus Execute() {
            ElapseTime += Time.DeltaTime;
            float t = ElapseTime / during;

            entity.Position = Vector2.Lerp(origin, target, t);

            if (t >= 1) {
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
