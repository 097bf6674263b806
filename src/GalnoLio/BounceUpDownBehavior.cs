/*
 * Moves the enemy diagonally, horizontally along Facing and vertically up or down, and reverses
 * the vertical leg after a short pause at each floor or ceiling contact. The collision handlers
 * OnCollideTileVertical and OnCollideTileHorizontal must be called from outside; Update only
 * writes MoveDirX, MoveDirY and MoveSpeed. Events announce the start of each leg and each contact.
 * Each downward landing counts one bounce, and after BounceTimes of them the next Update reports
 * Finished.
 */
using System;

using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio
{
    public class BounceUpDownBehavior:Behavior
    {
        /// <summary>
        /// Time spent in the current pause, reset to 0 by each vertical contact and compared
        /// against BounceStopDuring.
        /// </summary>
        private float bounceStopCounter;
        private bool isBouncePause;

        /// <summary>
        /// 弹跳方向
        /// </summary>
        private enum BounceDir
        {
            None,
            Up,
            Down
        }
        private BounceDir bounceDir;

        /// <summary>
        /// 当开始往上弹时候触发
        /// </summary>
        public event Action OnBounceUpEvent;
        /// <summary>
        /// 当往上弹时碰到顶部时触发
        /// </summary>
        public event Action OnBounceUpTouchFloorEvent;
        /// <summary>
        /// 当开始往下弹时候触发
        /// </summary>
        public event Action OnBounceDownEvent;
        /// <summary>
        /// 当往下弹时碰到地方时触发
        /// </summary>
        public event Action OnBounceDownTouchFloorEvent;
        /// <summary>
        /// 弹跳暂停的时间
        /// </summary>
        public float BounceStopDuring = 0.2f;
        /// <summary>
        /// 弹跳速度
        /// </summary>
        public float BounceSpeed = 4f;
        /// <summary>
        /// 弹跳次数
        /// </summary>
        public int BounceTimes = 6;
        private int bounceCounter = 0;
        private bool isBounceFinished = false;

        public BounceUpDownBehavior(Enemy enemy) : base(enemy)
        {
        }
        public override string Name { get { return "BounceUpDownBehavior"; } }

        public override void OnEnter()
        {
            Reset();
            // Entering always starts with an upward leg, and BounceUp raises OnBounceUpEvent at
            // once.
            bounceDir = BounceDir.Up;
            bounceCounter = 0;
            isBounceFinished = false;
            isBouncePause = false;

            BounceUp();
        }

        public override void Update()
        {
            // The flag is set by a downward contact in OnTouchGround. This Update then reports
            // Finished and leaves the movement fields as they were.
            if (isBounceFinished)
            {
                currentState = State.Finished;

                return;
            }
           
            if (isBouncePause)
            {
                // The pause ends only when BounceStopDuring is above zero, since the counter
                // starts at 0. Example: with 0.2 and frames of about 0.0167, the direction flips
                // on about the twelfth paused frame. Earlier frames zero the motion, and the flip
                // frame leaves it zeroed until the next Update.
                if (bounceStopCounter < BounceStopDuring)
                {
                    bounceStopCounter += Time.DeltaTime;
                    if (bounceStopCounter >= BounceStopDuring)
                    {
                        isBouncePause = false;
                        ChangeDir();
                    }
                    else
                    {
                        enemy.MoveDirX = 0;

                        enemy.MoveSpeed = 0;
                    }
                }
                
            }
            else
            {
                // Down writes MoveDirY 1 and Up writes -1. MoveDirX follows Facing, which
                // OnCollideTileHorizontal can reverse.
                int offSetX = enemy.Facing;
                enemy.MoveDirX = offSetX;
                switch (bounceDir)
                {
                    
                    case BounceDir.Down:
                        enemy.MoveDirY = 1;
                        break;
                    case BounceDir.Up:
                        enemy.MoveDirY = -1;
                        break;
                    default:
                        break;
                }
                enemy.MoveSpeed = BounceSpeed;
            }

           
            // Running is reported both while paused and while moving.
            currentState = State.Running;
        }

        public override void OnExit()
        {

        }

        /// <summary>
        /// Switches to the opposite leg and raises that leg's start event; None is left unchanged.
        /// </summary>
        private void ChangeDir()
        {
            switch (bounceDir)
            {
                case BounceDir.Up:
                    bounceDir = BounceDir.Down;
                    BounceDown();
                    break;
                case BounceDir.Down:
                    bounceDir = BounceDir.Up;
                    BounceUp();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 在碰到地板时候
        /// </summary>
        public void OnCollideTileVertical()
        {
            // A contact during either leg starts a pause with a fresh counter. A second contact
            // while paused restarts the counter and raises the contact event again.
            if(bounceDir == BounceDir.Up || bounceDir == BounceDir.Down)
            {
                isBouncePause = true;
                bounceStopCounter = 0;

                if (bounceDir == BounceDir.Up)
                    OnTouchTopFloor();
                else if (bounceDir == BounceDir.Down)
                    OnTouchGround();
            }
        }

        /// <summary>
        /// 在碰到墙上时候
        /// </summary>
        public void OnCollideTileHorizontal()
        {
            // The reversed Facing reaches MoveDirX on the next Update that is not paused.
            enemy.Facing *= -1;
        }

        private void BounceDown()
        {
            if (OnBounceDownEvent != null)
                OnBounceDownEvent();
        }

        private void BounceUp()
        {
            if (OnBounceUpEvent != null)
                OnBounceUpEvent();
        }

        private void OnTouchTopFloor()
        {
            if (OnBounceUpTouchFloorEvent != null)
                OnBounceUpTouchFloorEvent();
        }

        private void OnTouchGround()
        {
            if (OnBounceDownTouchFloorEvent != null)
                OnBounceDownTouchFloorEvent();

            // Only downward contacts count. Example: with BounceTimes 6, the sixth ground contact
            // sets the finished flag.
            bounceCounter++;

            if(bounceCounter >= BounceTimes)
            {
                isBounceFinished = true;
            }
        }
    }
}
