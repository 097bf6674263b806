/*
 * Sends the enemy forward along its Facing at DashSpeed and reports Running every frame, so only
 * an outside switch ends it. OnEnter does nothing, so no per-entry state is reset.
 */
using Microsoft.Xna.Framework;

namespace GalnoLio
{
    /// <summary>
    /// 向面朝方向冲刺作为
    /// </summary>
    public class DashForwardBehavior : Behavior
    {
        public float DashSpeed = 2f;
        public DashForwardBehavior(Enemy enemy) : base(enemy)
        {
        }

        public override string Name { get { return "DashForwardBehavior"; } }

        public override void OnEnter()
        {
            
        }

        public override void Update()
        {
            int offSetX = enemy.Facing;
            enemy.MoveDirX = offSetX;
            enemy.MoveSpeed = DashSpeed;

            currentState = State.Running;
        }

        public override void OnExit()
        {
        }
    }
}
