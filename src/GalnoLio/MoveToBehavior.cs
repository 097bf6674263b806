/*
 * Moves the enemy straight toward TargetPos by setting SpeedX and SpeedY to a unit direction times
 * MoveSpeed. The direction is recomputed every frame, and the behavior reports Finished once
 * within 1 unit of the target.
 */
using System;

using Microsoft.Xna.Framework;

namespace GalnoLio
{
    /// <summary>
    /// 向某个点前进，朝着当前的目标位置的方向，结束的条件是到达目标位置
    /// </summary>
    public class MoveToBehavior : Behavior
    {
        public Vector2 TargetPos;
        private Vector2 normalSpeed;
        public float MoveSpeed = 10;

        public MoveToBehavior(Enemy enemy, Vector2 targetPos) : base(enemy)
        {
            TargetPos = targetPos;
        }
        public override string Name { get { return "MoveToBehavior"; } }
        public override void OnEnter()
        {
            Reset();

            normalSpeed = TargetPos - enemy.Transform.Position;
            normalSpeed.Normalize();
        }

        public override void Update()
        {
            Vector2 position = enemy.Transform.Position;
            // A squared distance of 1 or less means a distance of at most 1, without taking a
            // square root. The finishing frame leaves the speeds as they were.
            bool isAtTarget = Vector2.DistanceSquared(position, TargetPos) <= 1;

            if (!isAtTarget)
            {

                // Re-aiming every frame makes the enemy follow a TargetPos changed while it runs.
                normalSpeed = TargetPos - enemy.Transform.Position;
                normalSpeed.Normalize();

                var speed = normalSpeed * MoveSpeed;
                enemy.SpeedX = speed.X;
                enemy.SpeedY = speed.Y;

                currentState = State.Running;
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
