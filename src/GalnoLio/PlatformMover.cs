/*
 * Side-scrolling controller: each frame it reads a left/right axis and a jump button, builds a
 * velocity, and moves through either the entity's Mover or its TiledMapMover. BoxCollider,
 * TiledMapMover and Mover must already be on the entity when this is added. The grounded flag set
 * in one frame decides whether a jump is allowed in the next.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Nez;
using Nez.Tiled;

namespace GalnoLio;

public class PlatformMover : Component, IUpdatable
{
    public float MoveSpeed = 150;
    public float Gravity = 1000;
    public float JumpHeight = 80;
        
    private TiledMapMover.CollisionState _collisionState = new TiledMapMover.CollisionState();
    private bool _isGround = true;

    private BoxCollider _boxCollider;
    private TiledMapMover _tiledmapMover;
    private Mover _mover;

    private Vector2 _velocity;
        
    private VirtualButton _jumpInput;
    private VirtualIntegerAxis _xAxisInput;

    public override void OnAddedToEntity()
    {
        _boxCollider = Entity.GetComponent<BoxCollider>();
        _tiledmapMover = Entity.GetComponent<TiledMapMover>();
        _mover = Entity.GetComponent<Mover>();
        SetupInput();
    }
        
    public override void OnRemovedFromEntity()
    {
        _jumpInput.Deregister();
        _xAxisInput.Deregister();
    }

    private void SetupInput()
    {
        _jumpInput = new VirtualButton();
        _jumpInput.Nodes.Add(new VirtualButton.KeyboardKey(Keys.Z));
        _jumpInput.Nodes.Add(new VirtualButton.GamePadButton(0, Buttons.A));

        _xAxisInput = new VirtualIntegerAxis();
        _xAxisInput.Nodes.Add(new VirtualAxis.GamePadDpadLeftRight(0));
        _xAxisInput.Nodes.Add(new VirtualAxis.GamePadLeftStickX(0, 0.1f));
        // With both arrow keys held, the newer press wins.
        _xAxisInput.Nodes.Add(new VirtualAxis.KeyboardKeys(VirtualInput.OverlapBehavior.TakeNewer, Keys.Left,Keys.Right));
    }

    void IUpdatable.Update()
    {
        Vector2 directionAxis = new Vector2(_xAxisInput.Value, 0);
            
        if (directionAxis.X < 0)
        {
            _velocity.X = -MoveSpeed;
        }
        else if(directionAxis.X > 0)
        {
            _velocity.X = MoveSpeed;
        }
        else
        {
            _velocity.X = 0;
        }

        if (_isGround && _jumpInput.IsPressed)
        {
            // From v = sqrt(2hg): JumpHeight 80 and Gravity 1000 give sqrt(160000) = 400, so Y
            // starts at -400 and the jump peaks about 80 up.
            _velocity.Y = -Mathf.Sqrt(2 * JumpHeight * Gravity);
        }

        _velocity.Y += Gravity * Time.DeltaTime;
            
        Vector2 deltaPos = _velocity * Time.DeltaTime;
            
        // CalculateMovement trims deltaPos against entity colliders, and the tiled map resolves
        // the move and reports Below only when nothing was hit.
        _mover.CalculateMovement(ref deltaPos,out CollisionResult result);

        if (result.Collider == null)
        {
            _tiledmapMover.Move(deltaPos, _boxCollider, _collisionState);
            if (_collisionState.Below)
            {
                _isGround = true;
            }
            else
            {
                _isGround = false;
            }
        }
        else
        {
            _mover.Move(deltaPos,out var _);
            // The int cast truncates, so only a normal whose Y is exactly -1, a surface facing up,
            // counts as landing.
            if ((int) result.Normal.Y == -1)
            {
                _isGround = true;
            }
            else
            {
                _isGround = false;
            }
        }
            
        if (_isGround)
        {
            // Grounded frames drop Y velocity to 0, so gravity never builds up while standing.
            _velocity.Y = 0;
        }
    }
}
