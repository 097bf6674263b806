/*
 * Dead-zone follow based on the target's collider bounds: returns zero when there is no collider
 * or the bounds fit inside the world zone. Otherwise it moves X by the overshoot past one edge,
 * and Y by either an edge overshoot or a recentering, depending on CameraFollow.SnapOn.
 */
using Microsoft.Xna.Framework;
using Nez;
using System;
using System.Linq;

namespace GalnoLio
{
    public class SnapCameraBehavior : CameraBehavior
    {
        public SnapCameraBehavior(CameraFollow cameraFollow) : base(cameraFollow)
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
            
            // Any overshoot, even on Y alone, enters this branch; X then stays 0 unless a side
            // edge is crossed.
            if (!_worldSpaceDeadzone.Contains(targetBounds))
            {
                // Left is tested before right, so a target wider than the zone that spills over
                // both sides follows its left edge.
                if (_worldSpaceDeadzone.Left > targetBounds.Left)
                    _desiredPositionDelta.X = (targetBounds.Left - _worldSpaceDeadzone.Left);
                else if (_worldSpaceDeadzone.Right < targetBounds.Right)
                    _desiredPositionDelta.X = (targetBounds.Right - _worldSpaceDeadzone.Right);

                // With SnapOn, Y follows the edge overshoot, bottom before top; otherwise it
                // recenters, so a bounds center Y of 120 against a zone center of 100 gives +20,
                // which Update caps at 10.
                if (cameraFollow.SnapOn)
                {
                    if (targetBounds.Bottom > _worldSpaceDeadzone.Bottom)
                    {
                        _desiredPositionDelta.Y = targetBounds.Bottom - _worldSpaceDeadzone.Bottom;
                    }
                    else if (targetBounds.Top < _worldSpaceDeadzone.Top)
                        _desiredPositionDelta.Y = (targetBounds.Top - _worldSpaceDeadzone.Top);
                }
                else
                {
                    _desiredPositionDelta.Y = targetBounds.Center.Y - _worldSpaceDeadzone.Center.Y;
                }
            }

            return _desiredPositionDelta;

        }
    }
}
