/*
 * Window-style follow: the camera holds still while the target's collider bounds fit inside the
 * world dead zone. Otherwise, per axis, it returns how far the bounds overshoot one edge, so
 * CameraFollow moves the window just enough to contain them.
 */
using Microsoft.Xna.Framework;
using Nez;
using System;
using System.Linq;

namespace GalnoLio
{
    public class WindowCameraBehavior : CameraBehavior
    {
        public WindowCameraBehavior(CameraFollow cameraFollow) : base(cameraFollow)
        {

        }

        public override Vector2 UpdateCamera()
        {
            var _targetCollider = cameraFollow.TargetCollider;
            var _worldSpaceDeadzone = cameraFollow.WorldSpaceDeadZone;
            var _desiredPositionDelta = new Vector2(0, 0);

            if (_targetCollider == null)
            {
                return Vector2.Zero;
            }

            var targetBounds = _targetCollider.Bounds;
            // Only edges actually crossed produce movement; an axis still inside the zone keeps a
            // delta of 0.
            if (!_worldSpaceDeadzone.Contains(targetBounds))
            {
                if (_worldSpaceDeadzone.Left > targetBounds.Left)
                    _desiredPositionDelta.X = (targetBounds.Left - _worldSpaceDeadzone.Left);
                else if (_worldSpaceDeadzone.Right < targetBounds.Right)
                    _desiredPositionDelta.X = (targetBounds.Right - _worldSpaceDeadzone.Right);

                // Bottom is tested before top; a zone bottom of 200 and a bounds bottom of 212
                // give +12, which Update caps at 10.
                if (_worldSpaceDeadzone.Bottom < targetBounds.Bottom)
                    _desiredPositionDelta.Y = (targetBounds.Bottom - _worldSpaceDeadzone.Bottom);
                else if (_worldSpaceDeadzone.Top > targetBounds.Top)
                    _desiredPositionDelta.Y = (targetBounds.Top - _worldSpaceDeadzone.Top);
            }

            return _desiredPositionDelta;
        }

        public override void DebugRender(Batcher batcher)
        {
            base.DebugRender(batcher);
            // Adds a yellow vertical line at the camera center, from y 50 to BaseGameScene.Height
            // - 50, on top of the base dead-zone outline.
            batcher.DrawLine(new Vector2(Camera.Position.X, 50), new Vector2(Camera.Position.X, BaseGameScene.Height - 50), Color.Yellow);

        }
    }
}
