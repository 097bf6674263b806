/*
 * Steers an enemy along a sine wave by writing per-frame position deltas to its SpeedX and SpeedY
 * instead of moving it directly. bufferPos holds the path's own position, so the wave follows
 * elapsed time and speedX no matter where the enemy actually ended up.
 */
using Microsoft.Xna.Framework;

using Nez;

namespace GalnoLio;

public class SinMoveAlongBehavior : Behavior
{
    private readonly float height;
    private float elapseTime;
    private Vector2 originPos;
    private Vector2 bufferPos;
        
    public float SpeedX
    {
        set => speedX = value;
    }
        
    private float speedX = 20;
        
    public SinMoveAlongBehavior(Enemy enemy,float height) : base(enemy)
    {
        this.height = height;
    }

    public SinMoveAlongBehavior(float height) : base(null)
    {
        this.height = height;
    }

    public override string Name => "SinMoveAlongBehavior";

    public override void OnEnter()
    {
        elapseTime = 0;
        originPos = enemy.Transform.Position;
        bufferPos = originPos;
    }

    public override void Update()
    {
        elapseTime += Time.DeltaTime;
        Vector2 p = bufferPos;
        // Example: height 10 puts Y at origin + 10 after about 1.57 s, and a full wave takes about
        // 6.28 s.
        float y = height * Mathf.Sin(elapseTime) + originPos.Y;
        float x = p.X + (enemy.Facing * speedX * Time.DeltaTime);
        Vector2 delta = new Vector2(x, y) - p;
        enemy.SpeedX = delta.X;
        enemy.SpeedY = delta.Y;
        bufferPos = new Vector2(x, y);
    }

    public override void OnExit()
    {

    }
}
