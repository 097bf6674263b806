/*
 * Makes an enemy dash back and forth. Update keeps it moving in its facing direction at DashSpeed
 * until the wall-hit count reaches MaxCollideWallTimes, then stops it and marks the behavior
 * Finished. OnCollideWall must be called from outside for each wall hit, and OnEnter zeroes the
 * count.
 */
using Microsoft.Xna.Framework;

using Nez;

using GalnoLio.Utils;
using QualeLia;

namespace GalnoLio;

public class WhirlWindBehavior : Behavior
{
    private float timeCounter = 0;
    private int collideWallCounter = 0;

    public float DashSpeed = 3;
    public int MaxCollideWallTimes = 3;

    public WhirlWindBehavior(Enemy enemy) : base(enemy)
    {

    }

    public override string Name => "WhirlWindBehavior";

    public override void OnEnter()
    {
        Reset();
        collideWallCounter = 0;
        timeCounter = 0;
    }

    public override void Update()
    {
        if (collideWallCounter >= MaxCollideWallTimes)
        {
            enemy.MoveDirX = 0;
            enemy.MoveSpeed = 0;
            currentState = State.Finished;
            return;
        }

        timeCounter += Time.DeltaTime;
        int facing = enemy.Facing;
        enemy.MoveDirX = facing;
        enemy.MoveSpeed = DashSpeed;
        currentState = State.Running;
    }

    public void OnCollideWall()
    {
        collideWallCounter++;
        // With MaxCollideWallTimes 3, hits one and two turn the enemy around with an effect and a
        // sound. The third hit only counts, and the next Update stops the dash.
        if (collideWallCounter < MaxCollideWallTimes)
        {
            enemy.Facing = -1 * enemy.Facing;
            RectangleF bounds = enemy.Physics.Collider.Bounds;

            int halfWidth = 48 / 2;
            // Facing 1 centers the 48-wide effect 24 in from the bounds' left edge; any other
            // facing centers it 24 in from the right.
            float x = enemy.Facing == 1 ? bounds.Left + halfWidth : bounds.Right - halfWidth;
            Vector2 effectPos = new Vector2(x, bounds.Center.Y);

            var entity = EntityUtils.CreateEffect(ContentUtils.LoadRoleTexture("big_goblin_whirlwind_effect"), 48, 96, effectPos,
                16);

            var animator = entity.GetComponent<Nez.Sprites.SpriteAnimator>();
            animator.FlipX = enemy.Facing == 1;
            SoundUtils.PlaySfx("enemy_fire_bullet", true);
        }
    }

    public override void OnExit()
    {

    }
}
