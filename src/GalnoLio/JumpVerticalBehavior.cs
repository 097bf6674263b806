/*
 * Launches the enemy straight up with enough speed to reach the height given to the constructor.
 * It reports Finished on the first grounded frame after the first Update.
 */
using Microsoft.Xna.Framework;

namespace GalnoLio
{
    /// <summary>
    /// 弹跳某个高度
    /// </summary>
    public class JumpVerticalBehavior : Behavior
    {
        private float height;
        private bool isJustEnter = true; // 主要是延迟一帧再判断

        public JumpVerticalBehavior(Enemy enemy, int height) : base(enemy)
        {
            this.height = height;
        }

        public override string Name { get { return "JumpVerticalBehavior"; } }
        public override void OnEnter()
        {
            // v^2 = 2 g*s
            float jumpDuring = Nez.Mathf.Sqrt(2 * height / enemy.Gravity);
            float speedY = -1f * enemy.Gravity * jumpDuring ;

            enemy.SpeedY = speedY;
            enemy.MoveDirX = 0;
            // The ground test waits one Update, because the enemy is still on its take-off ground
            // at entry.
            isJustEnter = true;
        }

        public override void Update()
        {
            // 检测着陆
            if (isJustEnter)
            {
                isJustEnter = false;
                currentState = State.Running;
            }
            else
            {
                bool isOnGround = physics.GroundCheck();
                if (isOnGround)
                    currentState = State.Finished;
                else
                    currentState = State.Running;
            }
        }

        

        public override void OnExit()
        {
        }
    }
}
