/*
 * Drives a three-stage attack for a flying enemy. It rises 64 units, then patrols between the room
 * edges while a DuringBombThrower follows it and throws, then returns to the entry point, first
 * horizontally and then vertically. The stage is held in currentActionState; OnEnter records the
 * origin and clears the return flags. The thrower is started on reaching height and stopped when
 * the patrol ends. The patrol ends when the enemy is back near its starting X heading in its
 * original facing, once patrolTimes such passes have counted.
 */
using System;

using Microsoft.Xna.Framework;

using QualeLia;

namespace GalnoLio
{
    /// <summary>
    /// 飞向顶部，并向前发射子弹
    /// 当到达顶部的时候，下降回到原始高度，速度得降别的行动模式那么快
    /// </summary>

    public class FlyUpThrowBombBehavior : Behavior
    {
        /// <summary>
        /// 飞行和投弹的行动状态
        /// </summary>
        private enum ActionState
        {
            FlyingUp,
            Throwing,
            FlyingDown,
        }

        /// <summary>
        /// Used for both the patrol and the return. The rise uses a literal speed of 1 instead.
        /// </summary>
        private readonly float patrolSpeed = 1;
        private ActionState currentActionState;
        

        private Vector2 originPos;

        private readonly int flyHeight = 16 * 4;

        private int originFacing;
        private int patrolTimes;
        private bool isMovingEndX;
        private bool isMovingEndY;

        private DuringBombThrower bombThrower;

        public FlyUpThrowBombBehavior(Enemy enemy) : base(enemy)
        {
            // One thrower is created per behavior and reused on every entry. Its own speeds are
            // zeroed; its position and facing are copied from the enemy on each throwing frame.
            this.bombThrower = new DuringBombThrower(1);
            bombThrower.MoveSpeedX = 0;
            bombThrower.MoveSpeedY = 0;
        }

        public override string Name { get { return "FlyUpThrowBombBehavior"; } }

        public override void OnEnter()
        {
            Reset();
            isMovingEndX = false;
            isMovingEndY = false;

            currentActionState = ActionState.FlyingUp;
            originPos = enemy.Transform.Position;
        }

        private void ChangeActionState(ActionState actionState)
        {
            currentActionState = actionState;
        }

        /// <summary>
        /// Holds back the end test on the first throwing frame. The enemy is then still at
        /// originPos.X with its original facing, which would otherwise end the patrol at once.
        /// </summary>
        private bool isJustStartThrowing;
        public override void Update()
        {
            switch (currentActionState)
            {
                case ActionState.FlyingUp:
                    // 飞到高处
                    if (enemy.Transform.Position.Y - originPos.Y <= -flyHeight)
                    {
                        // Reaching height stops vertical motion, sets a single pass, records
                        // Facing for the end test and starts the thrower. This frame does not set
                        // currentState.
                        patrolTimes = 1;
                        enemy.MoveDirY = 0;
                        enemy.MoveSpeed = 0;

                        originFacing = enemy.Facing;
                        isJustStartThrowing = true;
                        ChangeActionState(ActionState.Throwing);

                        bombThrower.Start();
                    }
                    else
                    {
                        // 飞到高处
                        enemy.MoveDirY = -1;
                        enemy.MoveSpeed = 1;

                        currentState = State.Running;
                    }
                    
                    break;
                case ActionState.Throwing:
                    bombThrower.Position = enemy.Transform.Position;
                    bombThrower.Facing = enemy.Facing;
                    bombThrower.Update();

                    // The direction starts from Facing and is forced left within half a collider
                    // width of the room's right edge, or right within that distance of the left
                    // edge.
                    int offsetX = enemy.Facing;
                    Rectangle roomBound = RoomManager.Instance.CurrentBound;
                    Nez.RectangleF collBounds = enemy.Physics.Collider.Bounds;

                    // 判断方向
                    if (enemy.Transform.Position.X >= roomBound.Right - collBounds.Width / 2)
                    {
                        offsetX = -1;
                    }
                    if (enemy.Transform.Position.X <= roomBound.Left + collBounds.Width / 2)
                    {
                        offsetX = 1;
                    }

                    // 判断结束
                    if (!isJustStartThrowing)
                    {
                        // Example: with origin X 100 and original facing 1, a pass counts on a
                        // frame where X is within 0.1 of 100 and the chosen direction is right.
                        if (offsetX == originFacing && Math.Abs(enemy.Transform.Position.X - originPos.X) < 0.1f)
                        {
                            patrolTimes--;
                            if (patrolTimes <= 0)
                            {
                                enemy.MoveDirX = 0;
                                enemy.MoveSpeed = 0;

                                // The thrower is stopped before the return begins, and the break
                                // skips the patrol movement below.
                                bombThrower.Stop();
                                
                                ChangeActionState(ActionState.FlyingDown);
                                currentState = State.Running;
                                break;
                            }
                        }
                    }


                    enemy.MoveDirX = offsetX;
                    enemy.MoveSpeed = patrolSpeed;
                    currentState = State.Running;

                    if (isJustStartThrowing)
                    {
                        isJustStartThrowing = false;
                    }
                    break;
                case ActionState.FlyingDown:
                    // 飞到原始位置
                    if (!isMovingEndX)
                    {
                        // The horizontal return only moves left. An enemy already at or left of
                        // its origin X ends this part at once.
                        if (enemy.Transform.Position.X - originPos.X <= 0)
                        {
                            enemy.MoveDirX = 0;
                            enemy.MoveSpeed = 0;
                            isMovingEndX = true;
                        }
                        else
                        {
                            // 水平移动
                            enemy.MoveDirX = -1;
                            enemy.MoveSpeed = patrolSpeed;
                            currentState = State.Running;
                        }
                    }

                    
                    // The vertical return starts only after the horizontal one and can begin on
                    // the same frame. It ends once Y exceeds the origin by at least 0.01; for
                    // example, origin Y 200 finishes at 200.01 or more, so the enemy stops
                    // slightly below its start instead of being snapped back.
                    if (isMovingEndX && !isMovingEndY)
                    {
                        // 不能只判断纵坐标相等，会出现判断失效的情况
                        if (enemy.Transform.Position.Y - originPos.Y >= 0.01f)
                        {
                            isMovingEndY = true;
                        }
                        
                        if (isMovingEndY)
                        {
                            enemy.MoveDirY = 0;
                            enemy.MoveSpeed = 0;
                            currentState = State.Finished;
                        }
                        else
                        {
                            // 垂直移动
                            enemy.MoveDirY = 1;
                            enemy.MoveSpeed = patrolSpeed;
                            currentState = State.Running;
                        }

                    }
                    break;

                
            }
            
        }

        public override void OnExit()
        {
            
        }
    }
}
