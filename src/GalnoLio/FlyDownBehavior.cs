/*
 * Moves the enemy downward at a fixed speed and reports Finished as soon as it stands on ground or
 * its Y reaches targetY. Because down is MoveDirY 1, reaching the target means a Y at or above
 * targetY.
 */
using Microsoft.Xna.Framework;

namespace GalnoLio
{
    /// <summary>
    /// 向下飞行，直到碰到地面 一直向下飞行
    /// </summary>
    public class FlyDownBehavior : Behavior
    {
        private float moveSpeed = 2;
        private float targetY = 0;
        public FlyDownBehavior(Enemy enemy, float moveSpeed, float targetY) : base(enemy)
        {
            this.moveSpeed = moveSpeed;
            this.targetY = targetY;
        }

        public override string Name { get { return "FlyDownBehavior"; } }
        public override void OnEnter()
        {
            
        }

        public override void Update()
        {
            // Ground is tested first, so landing before targetY also finishes. Finishing frames
            // leave the movement fields as they were.
            bool isOnGround = physics.GroundCheck();
            // 接触地面完成
            if (isOnGround)
            {
                currentState = State.Finished;
            }
            else if (enemy.Transform.Position.Y >= targetY) // 到达高度完成
            {
                currentState = State.Finished;
            }
            else
            {
                enemy.MoveDirY = 1;
                enemy.MoveSpeed = moveSpeed;
                currentState = State.Running;
            }
           
        }

        public override void OnExit()
        {
        }
    }
}
