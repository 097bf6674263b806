/*
 * Runs a three-stage sequence for a flying enemy: it rises 64 units above its entry point, spawns
 * BeeNumber tiny bees one per beeCreateTime seconds, then descends and snaps back to the entry
 * position. The stage lives in currentActionState and is advanced only by Update; OnEnter records
 * the origin and restarts at FlyingOut. Each bee is created through the current scene's
 * CatHeroLevel at the bottom centre of the enemy's collider and gets its facing and the floor
 * height found below. OnTinyBeeCreateEvent fires after each bee, and OnExit zeroes all movement.
 */
using System;

using Microsoft.Xna.Framework;
using Nez;

using QualeLia;

namespace GalnoLio
{
    /// <summary>
    /// 飞向顶部，并发出指定数目的小蜜蜂
    /// </summary>
    public class FlyUpCallBeeBehavior : Behavior
    {
        /// <summary>
        /// 飞行和召唤蜜蜂的行动状态
        /// </summary>
        private enum ActionState
        {
            FlyingOut,
            CallingBee,
            FlyingIn,
        }

        public Action OnTinyBeeCreateEvent;

        private ActionState currentActionState;


        public int BeeNumber = 2;
        private int callingBeeNum = 0;
        /// <summary>
        /// Primed to beeCreateTime when calling starts, so the first bee comes on the first
        /// CallingBee frame rather than a second later.
        /// </summary>
        private float callingBeeTimeCounter = 0;
        private readonly float beeCreateTime = 1;

        public float FlySpeed = 1;

        private Vector2 originPos;

        public FlyUpCallBeeBehavior(Enemy enemy) : base(enemy)
        {
        }
        public override string Name { get { return "FlyUpCallBeeBehavior"; } }
        public override void OnEnter()
        {
            Reset();
            currentActionState = ActionState.FlyingOut;

            originPos = enemy.Transform.Position;

        }

        public override void Update()
        {
            switch (currentActionState)
            {
                case ActionState.FlyingOut:
                    // Example: with an origin Y of 200, rising ends once Y is 136 or less, since
                    // 16 * 4 = 64 and up is negative Y.
                    int height = 16 * 4;
                    // 飞到高处
                    if (enemy.Transform.Position.Y - originPos.Y <= -height)
                    {
                        enemy.MoveDirY = 0;
                        enemy.MoveSpeed = 0;

                        // BeeNumber is copied here, so a change to it mid-call affects only the
                        // next round.
                        callingBeeNum = BeeNumber;
                        callingBeeTimeCounter = beeCreateTime;
                        
                        ChangeActionState(ActionState.CallingBee);
                    }
                    else
                    {
                        // 飞到高处
                        enemy.MoveDirY = -1;
                        enemy.MoveSpeed = FlySpeed;
                    }
                    currentState = State.Running;
                    break;
                case ActionState.CallingBee:

                    callingBeeTimeCounter += Nez.Time.DeltaTime;
                    if(callingBeeTimeCounter >= beeCreateTime)
                    {
                        // This is checked only when the timer is due, so the descent starts one
                        // full interval after the last bee. Example: BeeNumber 2 gives bees at
                        // about 0 s and 1 s and the descent at about 2 s. BeeNumber 0 starts the
                        // descent on the first frame. That return leaves currentState unchanged
                        // for the frame.
                        if (callingBeeNum <= 0)
                        {
                            ChangeActionState(ActionState.FlyingIn);
                            return;
                        }
                        
                        callingBeeNum--;

                        // Requires the current scene to be a GameScene whose Level is a
                        // CatHeroLevel; either cast otherwise gives null.
                        CatHeroLevel level = (Nez.Core.Scene as GameScene).Level as CatHeroLevel;
                        Nez.RectangleF collBounds = enemy.Physics.Collider.Bounds;
                        Vector2 pos = new Vector2(collBounds.Center.X, collBounds.Bottom);

                        TinyBee bee;
                        bee = level.CreateTinyBee(0, pos, null);

                        int moveHeight = GalnoLio.Utils.EntityUtils.LineCastFloorHeight(enemy.Physics.Collider);
                        bee.MoveHeight = moveHeight;
                        bee.Facing = enemy.Facing;

                        bee.AttackOnAdd = true;

                        bee.FallingSpeed = 4f;
                        bee.AttackSpeed = 4f;

                        // Restarts the interval from each bee.
                        callingBeeTimeCounter = 0;

                        GalnoLio.Utils.SoundUtils.PlaySfx("enemy_fire_bullet", true);

                        if(OnTinyBeeCreateEvent != null)
                        {
                            OnTinyBeeCreateEvent();
                        }
                    }

                    currentState = State.Running;
                    break;
                case ActionState.FlyingIn:

                    // While Y is at or above the origin height, the enemy keeps moving down. Once
                    // it passes below, it is snapped to the exact entry position, which removes
                    // the overshoot of the last step.
                    if (enemy.Transform.Position.Y <= originPos.Y)
                    {
                        // 回来的高度
                        enemy.MoveDirY = 1;
                        enemy.MoveSpeed = FlySpeed;
                        currentState = State.Running;
                    }
                    else
                    {
                        enemy.MoveDirY = 0;
                        enemy.MoveSpeed = 0;
                        enemy.Transform.Position = originPos;
                        currentState = State.Finished;
                    }

                    break;
                default:
                    break;

            }

        }

        private void ChangeActionState(ActionState actionState)
        {
            currentActionState = actionState;
        }


        /// <summary>
        /// Leaves the enemy at rest for whatever behavior runs next.
        /// </summary>
        public override void OnExit()
        {
            enemy.MoveDirX = 0;
            enemy.MoveDirY = 0;
            enemy.MoveSpeed = 0;
        }
    }
}
