/*
 * Flies the enemy horizontally along its Facing at the speed given to the constructor and reports
 * Running every frame. It has no end condition of its own and leaves MoveDirY untouched.
 */
using Microsoft.Xna.Framework;

namespace GalnoLio
{
    /// <summary>
    /// 飞往某个方向
    /// </summary>
    public class FlyAwayBehavior : Behavior
    {
        private float moveSpeed = 2;
        public FlyAwayBehavior(Enemy enemy, float moveSpeed) : base(enemy)
        {
            this.moveSpeed = moveSpeed;
        }
        public override string Name { get { return "FlyAwayBehavior"; } }
        public override void OnEnter()
        {
            
        }

        public override void Update()
        {
            int offSetX = enemy.Facing;
            enemy.MoveDirX = offSetX;
            enemy.MoveSpeed = moveSpeed;

            currentState = State.Running;
        }

        public override void OnExit()
        {
        }
    }
}
