/*
 * Moves the entity with the arrow keys at speed units per second through its Actor, one axis at a
 * time, and flips the sprite toward horizontal motion. The Actor must be on the entity when this
 * is added, because Update calls it without a null check.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Nez;
using Nez.Sprites;
using Nez.Tiled;

namespace GalnoLio;

public class SimpleTilemapMover : Component, IUpdatable
{
    private float speed = 100f;
    private TiledMapMover mover;
    private TiledMapMover.CollisionState collisionState = new TiledMapMover.CollisionState();
    private SpriteRenderer sprite;
    private BoxCollider boxCollider;

    private Actor physics;
    
    public override void OnAddedToEntity()
    {
        sprite = this.GetComponent<SpriteRenderer>();
        mover = this.GetComponent<TiledMapMover>();
        boxCollider = this.GetComponent<BoxCollider>();
        physics = this.GetComponent<Actor>();
    }

    void IUpdatable.Update()
    {
        var moveDir = Vector2.Zero;

        if (Input.IsKeyDown(Keys.Left))
        {
            moveDir.X = -1f;
            if(sprite != null) sprite.FlipX = true;
        }
        else if (Input.IsKeyDown(Keys.Right))
        {
            moveDir.X = 1f;
            if(sprite != null) sprite.FlipX = false;
        }
            

        if (Input.IsKeyDown(Keys.Up))
            moveDir.Y = -1f;
        else if (Input.IsKeyDown(Keys.Down))
            moveDir.Y = 1f;

        if (moveDir != Vector2.Zero)
        {
            // The direction is not normalized, so diagonals cover about 141 units per second.
            var motion = moveDir * speed * Time.DeltaTime;

            // X and Y move in separate calls, so a collision on one axis still lets the other
            // move.
            physics.MoveX(motion.X,OnCollideX);
            physics.MoveY(motion.Y, OnCollideY);
        }

    }

    /// <summary>
    /// Clears the Actor's X remainder after a hit on that axis.
    /// </summary>
    private void OnCollideX(Actor.CollideData data)
    {
        physics.ZeroRemainderX();
    }
    
    private void OnCollideY(Actor.CollideData data)
    {
        physics.ZeroRemainderY();
    }
}
