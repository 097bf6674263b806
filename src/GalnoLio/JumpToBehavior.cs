/*
 * Jumps the enemy toward where the player stood at entry, then waits on the ground before
 * finishing. OnEnter sets the horizontal direction and speed and an upward SpeedY derived from
 * Gravity. Update then waits for ground, holds still for DelayTimeExit seconds while IsOnGround is
 * true, and reports Finished.
 */
using System;

using Microsoft.Xna.Framework;

namespace GalnoLio
{
    /// <summary>
    /// 某个绝对坐标
    /// </summary>
    public class JumpToBehavior : Behavior
    {
        /// <summary>
        /// 弹跳延时退出时间
        /// </summary>
        public float DelayTimeExit { get; set; } = 1;

        private bool isJustEnter = true; // 主要是延迟一帧再判断
        private float completeTimeCounter;
        private Vector2 location;
        /// <summary>
        /// Overwritten from the player's position on each entry when a player exists. A value set
        /// from outside survives only when GameScene.Player is null.
        /// </summary>
        public Vector2 TargetLocation { get { return location; }set { location = value; } }
        public bool IsOnGround { get; set; }

        public JumpToBehavior(Enemy enemy) : base(enemy)
        {
        }
        public override string Name { get { return "JumpToBehavior"; } }

        private void InitLocation()
        {
            Player player = GameScene.Player;
            if (player == null)
                return;

            location = player.Transform.Position;
        }

        public override void OnEnter()
        {
            Reset();
            
            IsOnGround = false;
            completeTimeCounter = 0;

            // Example: a target 120 units to the right gives MoveDirX 1, MoveSpeed 120 / 60 = 2
            // and SpeedY of -30 times Gravity. That launch speed brings a body under Gravity back
            // to its start height after 60 time units.
            float jumpDuring = 60;
            InitLocation();
            float dir = location.X - enemy.Transform.Position.X;

            enemy.MoveDirX = Math.Sign(dir);
            enemy.MoveSpeed = Math.Abs(dir / jumpDuring);
            enemy.SpeedY = -1f * enemy.Gravity * jumpDuring / 2f;
            // The first Update skips the ground test, because the enemy still stands on the ground
            // it jumps from.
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
                // Cleared every frame and set only during the landing wait, so it is false in
                // flight and on the finishing frame.
                IsOnGround = false;
                bool isOnGround = physics.GroundCheck();
                if (isOnGround)
                {
                    // Landing zeroes horizontal motion. Example: with DelayTimeExit 1 and frames
                    // of about 0.0167, Finished comes after roughly sixty grounded frames.
                    if (completeTimeCounter < DelayTimeExit)
                    {
                        completeTimeCounter += Nez.Time.DeltaTime;
                        currentState = State.Running;
                        IsOnGround = true;

                        enemy.MoveDirX = 0;
                        enemy.MoveSpeed = 0;
                    }
                    else
                    {
                        currentState = State.Finished;
                    }
                }
                else
                    currentState = State.Running;
            }
        }

        public override void OnExit()
        {
        }
    }
}
