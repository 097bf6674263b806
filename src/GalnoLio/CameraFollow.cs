/*
 * Component that moves a Camera each frame to follow a target entity. Update first recenters the
 * camera on the target while stepping the zoom toward TargetZoom. It then rebuilds the world-space
 * dead zone from Deadzone and FocusOffset and asks the current CameraBehavior for a position
 * delta. That delta is capped per axis, optionally lerped, clamped to bounds when MapLockEnabled,
 * and written through camPos as whole pixels. Without a CameraBehavior the delta is zero. Bounds
 * start as the scene size and are replaced by the current room bound on attach when rooms exist.
 */
using Microsoft.Xna.Framework;
using Nez;
using System;
using System.Linq;

namespace GalnoLio
{
    public class CameraFollow : Component, IUpdatable
    {
        /// <summary>
        /// FixedPixel treats Deadzone as world-pixel offsets from the camera position;
        /// ScaledCameraBounds treats it as fractions of the current view size.
        /// </summary>
        public enum Measurement
        {
            FixedPixel,
            ScaledCameraBounds
        }

        public Camera Camera;

        public Entity TargetEntity => _targetEntity;
        /// <summary>
        /// Fetched lazily and cached; SetTarget and Follow clear the cache so the next read picks
        /// up the new target's collider.
        /// </summary>
        public Collider TargetCollider => _targetCollider ?? (_targetCollider = _targetEntity.GetComponent<Collider>());
        public  RectangleF Deadzone;
        /// <summary>
        /// Has a setter so a behavior can write back a zone it adjusted mid-frame, as
        /// DualFocusCameraBehavior does.
        /// </summary>
        public RectangleF WorldSpaceDeadZone { get => _worldSpaceDeadzone;  set => _worldSpaceDeadzone = value; }
        public Vector2 FocusOffset;
        public bool MapLockEnabled;
        public Vector2 MapSize;
        public bool EnableLerp = true;
        /// <summary>
        /// With lerp on, the camera moves this fraction of the capped delta per frame; a delta of
        /// 10 at 0.1 moves 1 pixel.
        /// </summary>
        public float FollowLerp = 0.1f;
        public bool SnapOn = false;
        public CameraBehavior CameraBehavior => cameraBehavior;

        public Rectangle Bounds => bounds;
        bool isFollowing = true;
        bool isRestrictBounds = true;
        public float TargetZoom = 0f;
        Entity _targetEntity;
        Collider _targetCollider;
        Vector2 _desiredPositionDelta;
        Measurement _deadzoneMeasurement;

        RectangleF _worldSpaceDeadzone;

        CameraBehavior cameraBehavior;
        Rectangle bounds;
        /// <summary>
        /// Staging position; ApplyCameraPosition rounds it to whole pixels before writing
        /// Camera.Position.
        /// </summary>
        Vector2 camPos;

        public CameraFollow(Entity targetEntity, Camera camera, Measurement deadzoneMeasurement = Measurement.FixedPixel)
        {
            _targetEntity = targetEntity;
            _deadzoneMeasurement = deadzoneMeasurement;
            Camera = camera;
            // Requires Core.Scene to be a BaseGameScene; otherwise the as-cast yields null and the
            // next line throws.
            var scene = Core.Scene as BaseGameScene;
            this.bounds = new Rectangle(0, 0, scene.SceneWidth, scene.SceneHeight);
        }


        public CameraFollow(Entity targetEntity, Measurement deadzoneMeasurement = Measurement.FixedPixel) : this(targetEntity, null, deadzoneMeasurement)
        { }

        public void SetBounds(Rectangle rectangle)
        {
            bounds = rectangle;
        }

        public void SetCameraBehavior(CameraBehavior behavior)
        {
            cameraBehavior = behavior;
        }

        public void SetTarget(Entity targetEntity)
        {
            this._targetEntity = targetEntity;
            _targetCollider = null;
        }


        #region Component overrides

        public override void OnAddedToEntity()
        {
            if (Camera == null)
                Camera = Entity.Scene.Camera;

            // The room bound replaces the scene-size default only when RoomManager holds at least
            // one room.
            if (RoomManager.Instance.Count > 0)
            {
                SetBounds(RoomManager.Instance.CurrentBound);
            }

            Follow(_targetEntity);
            StartFollow();
            // Paired with the RemoveObserver in OnRemovedFromEntity.
            Core.Emitter.AddObserver(CoreEvents.GraphicsDeviceReset, OnGraphicsDeviceReset);
        }

        public override void OnRemovedFromEntity()
        {
            Core.Emitter.RemoveObserver(CoreEvents.GraphicsDeviceReset, OnGraphicsDeviceReset);
        }

        void ApplyCameraPosition()
        {
            var x = Mathf.RoundToInt(camPos.X);
            var y = Mathf.RoundToInt(camPos.Y);
            Camera.Position = new Vector2(x, y);
        }

        /// <summary>
        /// Sets zoom at once and matches TargetZoom, so the next UpdateZoom step is zero; then
        /// recenters and clamps.
        /// </summary>
        public void UpdateZoomRightNow(float zoom)
        {
            Camera.Zoom = zoom;
            this.TargetZoom = zoom;
            FocusTarget();
            ClampCameraBounds();
        }

        void UpdateZoom()
        {

            var current = Camera.Zoom;
            float step = 0f;
            if (TargetZoom - current > 0)
            {
                // Zoom moves at most 0.02 per call; going from 0 to a target of 0.1 takes five
                // frames.
                step = Mathf.Clamp(TargetZoom - current, 0, 0.02f);
            }
            else
            {
                step = Mathf.Clamp(TargetZoom - current, -0.02f, 0);
            }
            // Recentering before the zoom change and clamping after it keeps the zoom anchored on
            // the target while the new view still stays inside bounds.
            FocusTarget();
            if (step <= 0) Camera.ZoomOut(Math.Abs(step));
            else Camera.ZoomIn(step);
            ClampCameraBounds();
        }
        

        /// <summary>
        /// Pushes camPos so a view edge that reached the lock area sits on that edge; with a view
        /// 320 wide and a left edge at 0, X becomes 160. If the view is wider than the area, the
        /// right-edge rule runs last and wins.
        /// </summary>
        void ClampCameraBounds()
        {
            RectangleF viewBounds = this.Camera.Bounds;
            Rectangle lockArea = bounds;

            // 检查并调整 X 轴的位置
            if (viewBounds.Left <= lockArea.Left) // 左边界
            {
                camPos = new Vector2(lockArea.Left + viewBounds.Width / 2, camPos.Y);
                ApplyCameraPosition();
            }
            if (viewBounds.Right >= lockArea.Right) // 右边界
            {
                camPos = new Vector2(lockArea.Right - viewBounds.Width/2, camPos.Y);
                ApplyCameraPosition();
            }

            // 检查并调整 Y 轴的位置
            if (viewBounds.Top <= lockArea.Top) // 上边界
            {
                camPos = new Vector2(camPos.X, lockArea.Top + viewBounds.Height / 2);
                ApplyCameraPosition();
            }
            if (viewBounds.Bottom >= lockArea.Bottom) // 下边界
            {
                camPos = new Vector2(Camera.Position.X, lockArea.Bottom - viewBounds.Height / 2);
                ApplyCameraPosition();
            }
        }

        public void FocusTarget()
        {
            camPos = _targetEntity.Position;
            ApplyCameraPosition();

        }

        public void StopFollow()
        {
            isFollowing = false;
        }

        public void StartFollow()
        {
            isFollowing = true;
        }

        public virtual void Update()
        {
            if (!isFollowing) return;
            UpdateZoom();
            // Example: SetCenteredDeadzone(40, 60) gives Deadzone (-20, -30, 40, 60); with the
            // camera at (100, 200) and no offset, the world zone is (80, 170, 40, 60).
            if (_deadzoneMeasurement == Measurement.FixedPixel)
            {
                _worldSpaceDeadzone.X = Camera.Position.X + Deadzone.X + FocusOffset.X;
                _worldSpaceDeadzone.Y = Camera.Position.Y + Deadzone.Y + FocusOffset.Y;
                _worldSpaceDeadzone.Width = Deadzone.Width;
                _worldSpaceDeadzone.Height = Deadzone.Height;
            }
            else
            {
                // Example: a view of 320x180 and Deadzone (-0.25, -0.25, 0.5, 0.5) give an X
                // offset of -80 and a width of 160.
                var cameraBounds = Camera.Bounds.Size;
                _worldSpaceDeadzone.X = Camera.Position.X + cameraBounds.X * Deadzone.X + FocusOffset.X;
                _worldSpaceDeadzone.Y = Camera.Position.Y + cameraBounds.Y * Deadzone.Y + FocusOffset.Y;
                _worldSpaceDeadzone.Width = cameraBounds.X * Deadzone.Width;
                _worldSpaceDeadzone.Height = cameraBounds.Y * Deadzone.Height;
            }

            UpdateCameraBehavior();

            var threshold = 10;
            var thresholdY = 10;

            // 过滤
            if (Math.Abs(_desiredPositionDelta.X) >= threshold)
            {
                _desiredPositionDelta.X = Math.Sign(_desiredPositionDelta.X) * threshold;
            }

            if (Math.Abs(_desiredPositionDelta.Y) >= thresholdY)
            {
                _desiredPositionDelta.Y = Math.Sign(_desiredPositionDelta.Y) * thresholdY;
            }
        

            // Lerping from Position to Position + delta by FollowLerp equals adding delta times
            // FollowLerp.
            var totalPosition = EnableLerp ? Vector2.Lerp(Camera.Position, Camera.Position + _desiredPositionDelta, FollowLerp) : Camera.Position + _desiredPositionDelta;

            if (MapLockEnabled)
            {
                totalPosition = ClampToMapSize(totalPosition);
                camPos = Vector2Ext.Round(totalPosition);
                ApplyCameraPosition();
            }
            else
            {
                camPos = Vector2Ext.Round(totalPosition);
                ApplyCameraPosition();
            }
        }

        /// <summary>
        /// Applies the full behavior delta at once, with no per-axis cap, lerp or zoom step, using
        /// the dead zone from the last Update.
        /// </summary>
        public void SnapToTarget()
        {
            if (_targetEntity != null)
                UpdateCameraBehavior();
            var totalPosition = Camera.Position + _desiredPositionDelta;
            if (MapLockEnabled)
            {
                totalPosition = ClampToMapSize(totalPosition);
                camPos = Vector2Ext.Round(totalPosition);
            }
            else
            {
                camPos = Vector2Ext.Round(totalPosition);
            }

            ApplyCameraPosition();
        }

        /// <summary>
        /// Limits the camera center so the view stays inside bounds; with bounds spanning 0 to 640
        /// and a view 320 wide, X is held between 160 and 480.
        /// </summary>
        Vector2 ClampToMapSize(Vector2 position)
        {
            var cameraBounds = bounds;
            var halfCam = new Vector2(Camera.Bounds.Width, Camera.Bounds.Height) * 0.5f;
            var topLeft = new Vector2(cameraBounds.Left + halfCam.X, cameraBounds.Top + halfCam.Y);
            var bottomRight = new Vector2(cameraBounds.Right - halfCam.X, cameraBounds.Bottom - halfCam.Y);
            return Vector2.Clamp(position, topLeft, bottomRight);
        }

        public void Focus(Vector2 position)
        {
            var clampedPos = ClampToMapSize(position);
            Camera.Position = Vector2Ext.Round(clampedPos);
        }

        // 让CameraBehavior能自己调试渲染
        public override void DebugRender(Batcher batcher)
        {
            cameraBehavior?.DebugRender(batcher);
        }
        #endregion

  

        /// <summary>
        /// Re-follows the target through a zero-delay Core.Schedule callback instead of inside the
        /// reset event, passing this as the context.
        /// </summary>
        void OnGraphicsDeviceReset()
        {
            Core.Schedule(0f, this, t =>
            {
                var self = t.Context as CameraFollow;
                self.Follow(self._targetEntity);
            });
        }

        void UpdateCameraBehavior()
        {
            // Cleared first so that, with no behavior set, the camera gets no follow movement.
            _desiredPositionDelta.X = _desiredPositionDelta.Y = 0;
            if (cameraBehavior != null)
                _desiredPositionDelta = cameraBehavior.UpdateCamera();
        }


        /// <summary>
        ///  设置相机的跟随目标
        /// </summary>
        /// <param name="targetEntity"></param>
        public void Follow(Entity targetEntity)
        {
            var z = Camera.Zoom; // Keep
            Camera.Zoom = 0f; // To bypass Camera's zoom change side-effect
            this._targetEntity = targetEntity;
            _targetCollider = null;
            Camera.Zoom = z;
        }

        /// <summary>
        /// helper to setup the camera deadzone in world space
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public void SetCenteredDeadzone(int width, int height)
        {
            // Uses integer halves, so an odd width such as 41 gives X -20 with width 41.
            Deadzone = new RectangleF(-width / 2, -height / 2, width, height);
            _deadzoneMeasurement = Measurement.FixedPixel;
        }

        /// <summary>
        /// helper to setup the camera deadzone in screenspace independent of current zoom (well, assuming you zoom from the center)
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public void SetCenteredDeadzoneInScreenspace(float width, float height)
        {
            // These values become fractions of the view size in Update: 0.5 means half the view.
            Deadzone = new RectangleF(-width / 2f, -height / 2f, width, height);
            _deadzoneMeasurement = Measurement.ScaledCameraBounds;
        }
    }
}
