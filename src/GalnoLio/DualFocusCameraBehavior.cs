/*
 * Look-ahead horizontal follow driven by the target's Player.Facing. When the target passes the
 * dead-zone edge it is facing, FocusOffset shifts by one dead-zone width and the adjusted world
 * zone is written back to CameraFollow. The X delta then pulls the camera until the target's
 * collider is back at the nearer zone edge. Y keeps the zone's top edge on the target's origin Y.
 * Zero is returned while the target has no Player.
 */
using Microsoft.Xna.Framework;
using Nez;
using System;

namespace GalnoLio
{
    public class DualFocusCameraBehavior : CameraBehavior
    {
        /// <summary>
        /// Cached after the first successful GetComponent and reused on later frames.
        /// </summary>
        Player player;
        public DualFocusCameraBehavior(CameraFollow cameraFollow) : base(cameraFollow)
        {

        }

        public override Vector2 UpdateCamera()
        {
            var _targetEntity = cameraFollow.TargetEntity;
            var _targetCollider = cameraFollow.TargetCollider;
            // RectangleF is a struct, so this is a copy; changes reach CameraFollow only through
            // the setter calls below.
            var _worldSpaceDeadzone = cameraFollow.WorldSpaceDeadZone;
            var _desiredPositionDelta = new Vector2(0, 0);

            var targetY = _targetEntity.Transform.Position.Y;
            var targetX = _targetEntity.Transform.Position.X;
            var targetBounds = _targetCollider.Bounds;

            if (player == null) player = _targetEntity.GetComponent<Player>();
            if (player == null) return Vector2.Zero;
            var facing = player.Facing;
            // Only Facing values 1 and -1 can shift the zone; 1 tests the right edge and -1 the
            // left edge.
            if (facing == 1)
            {

                if (targetBounds.Right > _worldSpaceDeadzone.Right)
                {
                    // Example: Deadzone X -20, width 40, camera X 100. Facing 1 puts the zone at
                    // 40..80, left of center; facing -1 gives 100 - 20 + 40, so 120..160.
                    cameraFollow.Deadzone.X = -Math.Abs(cameraFollow.Deadzone.X);
                    cameraFollow.FocusOffset.X = -cameraFollow.Deadzone.Width;
                    _worldSpaceDeadzone.X = Camera.Position.X + cameraFollow.Deadzone.X + cameraFollow.FocusOffset.X;
                    cameraFollow.WorldSpaceDeadZone = _worldSpaceDeadzone;
                }
            }
            else if (facing == -1)
            {
                if (targetBounds.Left < _worldSpaceDeadzone.Left)
                {
                    cameraFollow.Deadzone.X = -Math.Abs(cameraFollow.Deadzone.X);
                    cameraFollow.FocusOffset.X = cameraFollow.Deadzone.Width;
                    _worldSpaceDeadzone.X = Camera.Position.X + cameraFollow.Deadzone.X + cameraFollow.FocusOffset.X;
                    cameraFollow.WorldSpaceDeadZone = _worldSpaceDeadzone;
                }
            }

  
            // After any shift, the delta is the collider's overshoot past the nearer zone edge; a
            // zone of 40..80 and a right bound of 90 give +10.
            if (facing == 1)
            {
                if (_worldSpaceDeadzone.Left > targetBounds.Left)
                    _desiredPositionDelta.X = (targetBounds.Left - _worldSpaceDeadzone.Left);
                else if (_worldSpaceDeadzone.Right < targetBounds.Right)
                    _desiredPositionDelta.X = (targetBounds.Right - _worldSpaceDeadzone.Right);
            }
            else
            {
                if (_worldSpaceDeadzone.Left > targetBounds.Left)
                    _desiredPositionDelta.X = (targetBounds.Left - _worldSpaceDeadzone.Left);
                else if (_worldSpaceDeadzone.Right < targetBounds.Right)
                    _desiredPositionDelta.X = (targetBounds.Right - _worldSpaceDeadzone.Right);
            }

            // True whenever the values differ, so the delta always aligns the zone's top edge with
            // the target's Y; a zone Y of 170 and a target Y of 200 give +30 before Update's cap.
            if (_worldSpaceDeadzone.Y < targetY || _worldSpaceDeadzone.Y > targetY)
                _desiredPositionDelta.Y = targetY - _worldSpaceDeadzone.Y;

            return _desiredPositionDelta;
        }


        /// <summary>
        /// Draws from y 50 to BaseGameScene.Height - 50: a red line at the camera center and yellow
        /// lines at the zone edges.
        /// </summary>
        public override void DebugRender(Batcher batcher)
        {
            var _worldSpaceDeadzone = cameraFollow.WorldSpaceDeadZone;
            batcher.DrawLine(new Vector2(Camera.Position.X, 50), new Vector2(Camera.Position.X, BaseGameScene.Height - 50), Color.Red);
            batcher.DrawLine(new Vector2(_worldSpaceDeadzone.Left, 50), new Vector2(_worldSpaceDeadzone.Left, BaseGameScene.Height - 50), Color.Yellow);
            batcher.DrawLine(new Vector2(_worldSpaceDeadzone.Right, 50), new Vector2(_worldSpaceDeadzone.Right, BaseGameScene.Height - 50), Color.Yellow);

        }

    }
}
