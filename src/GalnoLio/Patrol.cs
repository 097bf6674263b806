/*
 * Walks the enemy back and forth by flipping MoveDirX and Facing whenever something ahead calls
 * for a turn, and otherwise moving along Facing. A turn comes from ground one unit ahead when
 * CheckOutside is false for that step, from a room edge the enemy faces or is wholly past, or from
 * missing floor one body width ahead while grounded. A Player or Arrow just ahead suppresses the
 * first two but not the floor-gap turn. IsOnEdge reports the floor gap each frame, and no state is
 * set, so it runs until switched out.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Nez;

using QualeLia;



namespace GalnoLio
{
    /// <summary>
    /// 墙壁检测：检测墙壁的矩形是否发生碰撞
    /// </summary>
    public class Patrol : Behavior
    {
        public bool IsOnEdge = false;

        public Patrol(Enemy enemy) : base(enemy)
        {
        }
        public override string Name { get { return "Patrol"; } }

        public override void OnEnter()
        {

        }
        public override void Update()
        {

            int offSetX = enemy.Facing;
            bool isOnGround = physics.GroundCheck();
            
            bool isHaveGroundOffSet = physics.GroundCheck(new Vector2(offSetX,0));
            bool isHaveActorOffSetMovement = physics.CheckActor(new Vector2(offSetX, 0));
            // Shifts the collider one full width ahead and one unit down. No ground there means
            // the floor ends within the next body width.
            bool isHaveGroundOffSetBelow = physics.GroundCheck(new Vector2(offSetX * physics.Collider.Bounds.Width, 1));


            Nez.RectangleF collBounds = physics.Collider.Bounds;

            bool isInEdge = false;

            int moveDirX = offSetX;

            bool isTouchActor = false;

            // 下界要放到墙壁下手，不是站在墙壁上
            if (isHaveActorOffSetMovement)
            {
                List<Actor> actors = physics.FindActor(new Vector2(offSetX, 0));
                foreach(var actor in actors)
                {
                    if(actor.Entity.GetComponent<Player>() != null || actor.Entity.GetComponent<Arrow>() != null)
                    {
                        isTouchActor = true;
                        break;
                    }
                }
            }


            if (!isTouchActor)
            {
                // Solid ground one unit ahead turns the enemy only when CheckOutside is false for
                // that step. When it is true, the enemy keeps walking.
                if (isOnGround && isHaveGroundOffSet)
                {
                    Vector2 pos = new Vector2(offSetX, 0);
                    if (physics.CheckOutside(pos))
                    {

                    }
                    else
                    {
                        isInEdge = true;
                    }
                }



                // Example: with a room Left of 0, a collider spanning -4 to 12 turns when facing
                // left and is not turned when facing right. A collider spanning -20 to -4 turns
                // whichever way it faces.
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

           
            // 判断前方没有地面
            if (!isInEdge & isOnGround && !isHaveGroundOffSetBelow)
            {
                // 换个方向走
                isInEdge = true;
            }

            if (isOnGround && !isHaveGroundOffSetBelow)
            {
                IsOnEdge = true;
            }
            else
            {
                IsOnEdge = false;
            }

            // The floor-gap turn is added only when no other turn was chosen, and every reason
            // sets this one flag, so several reasons together still give a single flip.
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
