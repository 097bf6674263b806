/*
 * Moves the entity with the arrow keys at _speed units per second through a Mover it creates and
 * adds itself. It flips the sprite to face the horizontal direction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nez;
using Nez.Sprites;

namespace GalnoLio;

public class SimpleMover : Component, IUpdatable
{
    private float _speed = 100f;
    private Mover _mover;
    private SpriteRenderer _sprite;
    public override void OnAddedToEntity()
    {
        _sprite = this.GetComponent<SpriteRenderer>();
        _mover = new Mover();
        Entity.AddComponent(_mover);
    }
    void IUpdatable.Update()
    {
        var moveDir = Vector2.Zero;
            
        // Left is checked first, so it wins when both are held; Up likewise beats Down.
        if (Input.IsKeyDown(Keys.Left))
        {
            moveDir.X = -1f;
            if(_sprite != null) _sprite.FlipX = true;
        }
        else if (Input.IsKeyDown(Keys.Right))
        {
            moveDir.X = 1f;
            if(_sprite != null) _sprite.FlipX = false;
        }
            
        if (Input.IsKeyDown(Keys.Up))
            moveDir.Y = -1f;
        else if (Input.IsKeyDown(Keys.Down))
            moveDir.Y = 1f;

        if (moveDir != Vector2.Zero)
        {
            // Diagonals are not normalized, so they move about 141 per second instead of 100. A
            // hit draws the collision normal for 0.3 s.
            var motion = moveDir * _speed * Time.DeltaTime;
            if(_mover.Move(motion, out var collision))
                Debug.DrawLine(Entity.Position,Entity.Position + collision.Normal * 100f,Color.Black,0.3f);   
        }

    }
}
