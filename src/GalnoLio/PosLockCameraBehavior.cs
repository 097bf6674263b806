/*
 * Returns the offset from the world dead zone's top-left corner to the target entity's position on
 * both axes, so CameraFollow keeps pulling that corner onto the target. The inequality pairs just
 * test for a difference, and the offset is zero once they match.
 */
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio
{
    public class PosLockCameraBehavior : CameraBehavior
    {
        public PosLockCameraBehavior(CameraFollow cameraFollow) : base(cameraFollow)
        {
        }

        public override Vector2 UpdateCamera()
        {
            Vector2 ret;
            ret = new Vector2(0, 0);
            var _targetEntity = cameraFollow.TargetEntity;
            var _worldSpaceDeadzone = cameraFollow.WorldSpaceDeadZone;
            var targetX = _targetEntity.Transform.Position.X;
            var targetY = _targetEntity.Transform.Position.Y;
            if (_worldSpaceDeadzone.X > targetX || _worldSpaceDeadzone.X < targetX)
                ret.X = targetX - _worldSpaceDeadzone.X;

            if (_worldSpaceDeadzone.Y < targetY || _worldSpaceDeadzone.Y > targetY)
                ret.Y = targetY - _worldSpaceDeadzone.Y;

            return ret;
        }

        public override void DebugRender(Batcher batcher)
        {
            var _worldSpaceDeadzone = cameraFollow.WorldSpaceDeadZone;
            // A 10x10 square centered on the dead-zone corner that tracks the target.
            batcher.DrawHollowRect(_worldSpaceDeadzone.X - 5, _worldSpaceDeadzone.Y - 5, 10, 10, Color.DarkRed);
        }
    }
}
