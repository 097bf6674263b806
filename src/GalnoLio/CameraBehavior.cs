/*
 * Base for camera strategies: each subclass reads shared CameraFollow state and returns from
 * UpdateCamera how far the camera should move this frame.
 */
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio;

public abstract class CameraBehavior
{
    protected CameraFollow cameraFollow;

    public Camera Camera => cameraFollow.Camera;

    public abstract Vector2 UpdateCamera();

    public CameraBehavior(CameraFollow cameraFollow)
    {
        this.cameraFollow = cameraFollow;
    }

    public virtual void DebugRender(Batcher batcher)
    {
        batcher.DrawHollowRect(cameraFollow.WorldSpaceDeadZone, Color.DarkRed);
    }
}
