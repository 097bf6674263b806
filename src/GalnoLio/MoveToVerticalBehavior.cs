/*
 * Moves the enemy downward at moveSpeed and reports Finished when it stands on ground or comes
 * within 1 unit of targetPos. Only MoveDirY is set, so the target's X matters only in the distance
 * test; an enemy not right above the target ends on ground.
 */
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio
{
    /// <summary>
    /// 向某个点前进，朝着当前的目标位置的方向，结束的条件是到达目标位置
    /// 垂直移动
    /// </summary>
    public class MoveToVerticalBehavior : Behavior
    {
        private Vector2 speed;
        private Vector2 targetPos;
        private float moveSpeed = 1;

        public MoveToVerticalBehavior(Enemy enemy, Vector2 position, float moveSpeed) : base(enemy)
        {
            this.targetPos = position;
            this.moveSpeed = moveSpeed;
        }
        public override string Name { get { return "MoveToVerticalBehavior"; } }
        public override void OnEnter()
        {
            // 向下
            speed = new Vector2(0, 1);
        }

        public override void Update()
        {
            Vector2 position = enemy.Transform.Position;
            bool isAtTarget = Vector2.DistanceSquared(position, targetPos) <= 1;
            // Ground is tested every frame before any movement is set. Finishing frames leave the
            // movement fields as they were.
            bool isOnGround = enemy.Physics.GroundCheck();
            if (!isAtTarget)
            {
                // 先检测地面再移动
                if (isOnGround)
                {
                    currentState = State.Finished;
                }
                else // 去移动
                {
                    enemy.MoveDirY = 1;
                    enemy.MoveSpeed = moveSpeed;

                    currentState = State.Running;
                }
            }
            else
            {
                currentState = State.Finished;
            }
        }

        public override void OnExit()
        {
        }
    }
}
