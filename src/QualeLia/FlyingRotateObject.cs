/*
 * Throws an entity up in an arc while spinning it and growing it. It starts at 3 pixels per frame
 * upward and FlySpeedX times Facing sideways. Gravity adds 20 times DeltaTime to the vertical step
 * each frame, and the angle grows by 10 per second.
 */
using Nez;
using Microsoft.Xna.Framework;

namespace QualeLia{
public class FlyingRotateObject : Component, IUpdatable {
    public float MaxScale = 3f;
    public float FlySpeedX = 1.0f; 
    public float FlySpeedY = 3.0f; 
    public float ScaleSpeed = 0.4f; 

    private Vector2 speed;
    private float angle;

    public readonly int Facing;
    public FlyingRotateObject(int facing) {
        Facing = facing;
    }

    public override void Initialize() {
    }

    public override void OnAddedToEntity() {
        speed.X = FlySpeedX * Facing;
        speed.Y = -FlySpeedY;
        angle = 0f;
    }

    public void Update() {
        var gravity = 20;
        speed.Y += gravity * Time.DeltaTime;
        this.angle += 10f * Time.DeltaTime;

        ApplyMovement();
    }

    private void ApplyMovement() {
        // Speed is added per frame without DeltaTime, so the path depends on frame rate.
        Transform.Position += this.speed;
        Transform.Rotation = this.angle; 
        var curScale = Transform.Scale;
        // Scale grows by ScaleSpeed each frame and is clamped between 1 and MaxScale, so from 1 it
        // reaches 3 after 5 frames.
        curScale += ScaleSpeed * Vector2.One;
        curScale = Vector2.Clamp(curScale, Vector2.One, MaxScale * Vector2.One);
        Transform.Scale = curScale;
    }
}
}
