/*
 * Walks the enemy in its current direction and reports Finished when it is grounded and faces
 * either ground one unit ahead or the room edge. The finish is skipped when the Player is among
 * the actors just ahead. Otherwise it keeps MoveDirX, falling back to Facing when MoveDirX is 0,
 * and reports Running.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio
{
    public class MovingAlong : Behavior
    {
        public MovingAlong(Enemy enemy) : base(enemy)
        {
            
        }
        public override string Name { get { return "MovingAlong"; } }

        public override void OnEnter()
        {
        }

        public override void Update()
        {

            int offSetX = enemy.Facing;
            Nez.RectangleF collBounds = physics.Collider.Bounds;
            Rectangle roomBound = RoomManager.Instance.CurrentBound;
            bool isOnGround = physics.GroundCheck();
            // Tests for ground with the collider shifted one unit along Facing, so solid tiles
            // directly ahead block the way like a wall.
            bool isHaveGroundOffSet = physics.GroundCheck(new Vector2(offSetX, 0));
            bool isHaveActorOffSetMovement = physics.CheckActor(new Vector2(offSetX, 0));

            bool isInEdge = false;
            int moveDirX = enemy.MoveDirX;
            // A zero MoveDirX falls back to Facing, so the edge test below uses the direction the
            // enemy will actually move in.
            if (moveDirX == 0)
                moveDirX = offSetX;

            // 判断是否右边界，已经朝着右边界的方向巡逻
            if (moveDirX == 1)
            {
                // Example: moving right with a collider Right of 320 and a room Right of 320
                // counts as the edge.
                isInEdge = collBounds.Right >= roomBound.Right;
            }
            else if (moveDirX == -1)
            {
                isInEdge = collBounds.Left <= roomBound.Left;
            }

            if (isOnGround && (isHaveGroundOffSet || isInEdge))
            {
                bool isTouchPlayer = false;
                // Only the actors one unit along Facing are checked. If any of them carries a
                // Player, the enemy keeps moving instead of finishing.
                if (isHaveActorOffSetMovement)
                {
                    List<Actor> actors = physics.FindActor(new Vector2(offSetX, 0));
                    foreach (var actor in actors)
                    {
                        if (actor.Entity.GetComponent<Player>() != null)
                        {
                            isTouchPlayer = true;
                            break;
                        }
                    }
                }

                if (!isTouchPlayer)
                {
                    currentState = State.Finished;
                    return;
                }

            }

            // 以原来的方式移动
            enemy.MoveDirX = moveDirX;
            enemy.Facing = offSetX;
            currentState = State.Running;
        }

        public override void OnExit()
        {
        }
    }
}
