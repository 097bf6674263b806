/*
 * Walks the enemy back and forth by flipping MoveDirX and Facing when there is ground one unit
 * ahead or when the enemy faces or is wholly past a room edge. A Player just ahead suppresses only
 * the room-edge turn. It does not turn at a gap in the floor, has no CheckOutside test and sets no
 * state, so it runs until switched out.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Nez;
using QualeLia;
using GalnoLio;

namespace GalnoLio
{
    /// <summary>
    /// 借鉴patrol 的巡逻方法
    /// </summary>
    public class SimplePatrol : Behavior
    {

        public SimplePatrol(Enemy enemy) : base(enemy)
        {
        }
        public override string Name { get { return "SimplePatrol"; } }

        public override void OnEnter()
        {

        }
        public override void Update()
        {

            int offSetX = enemy.Facing;
            bool isOnGround = physics.GroundCheck();

            bool isHaveGroundOffSet = physics.GroundCheck(new Vector2(offSetX, 0));
            bool isHaveActorOffSetMovement = physics.CheckActor(new Vector2(offSetX, 0));
            bool isHaveGroundOffSetBelow = physics.GroundCheck(new Vector2(offSetX * physics.Collider.Bounds.Width, 1));


            Nez.RectangleF collBounds = physics.Collider.Bounds;

            bool isInEdge = false;

            int moveDirX = offSetX;

            bool isTouchActor = false;

            // 下界要放到墙壁下手，不是站在墙壁上
            if (isHaveActorOffSetMovement)
            {
                List<Actor> actors = physics.FindActor(new Vector2(offSetX, 0));
                foreach (var actor in actors)
                {
                    if (actor.Entity.GetComponent<Player>() != null)
                    {
                        isTouchActor = true;
                        break;
                    }
                }
            }

            if (!isTouchActor)
            {
                // Example: with a room Right of 320, a collider spanning 310 to 326 turns when
                // facing right; facing left, it walks back in without a turn.
                Rectangle roomBound = RoomManager.Instance.CurrentBound;
                // A room edge turns an enemy that faces it; one wholly past it, in another room, is
                // held there.

                if (!isInEdge && collBounds.Left <= roomBound.Left && (offSetX < 0 || collBounds.Right <= roomBound.Left))
                {
                    isInEdge = true;
                }

                if (!isInEdge && collBounds.Right >= roomBound.Right && (offSetX > 0 || collBounds.Left >= roomBound.Right))
                {
                    isInEdge = true;
                }
            }

            // This test sits outside the player check, so ground ahead turns the enemy even when
            // the player is also there.
            if (isHaveGroundOffSet) // 墙壁类型才需要碰到墙壁才转向，或者到头
            {
                isInEdge = true;
            }

            // Both reasons set the same flag, so the enemy flips at most once per frame.
            if (isInEdge)
                moveDirX *= -1;

            enemy.MoveDirX = moveDirX;
            enemy.Facing = moveDirX;
        }

        public override void OnExit()
        {

        }
    }
}
