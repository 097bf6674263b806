/*
 * A mini-boss dog that alternates between idling for three seconds and running one step of a fixed
 * pattern: walk along, walk along, vertical jump. OnAdd calls InitStateMachine, which here builds
 * the behavior machine, then InitBehaviorMachine, which builds the state machine. Each Attack
 * entry switches the behavior machine to the pattern's current entry and advances the pattern.
 * When that behavior reports Finished, the dog returns to Idle. The animation clip is chosen every
 * frame from ground contact, vertical speed and horizontal direction, not from the current state.
 */
using System.Collections.Generic;
using GalnoLio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.AI.FSM;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;

namespace QualeLia
{
    /// <summary>
    /// boss bigDog 
    /// </summary>
    public class BossBigDog : CatHeroBoss
    {
        /// <summary>
        /// mini 跳跃关卡模式 管理器   
        /// </summary>
        private BehaviorPattern behaviorPattern;

        public BossBigDog(int id) : base(id)
        {
        }

        protected override void OnInit()
        {
            Facing = -1;
            // The dog has three hit points.
            hp = 3;
            // 本身就是boss本体 直接搞个enemy 即可 不用有额外的boss  
            // 大型 狗   
            string resourceRoot = "Role/boss_big_dog_";
            // Every dog atlas is cut into 64x64 frames.
            int size = 64;
            List<Sprite> sprites_idle = Enemy.LoadSprites(resourceRoot + "idle", size, size);
            List<Sprite> sprites_walk = Enemy.LoadSprites(resourceRoot + "walk", size, size);
            List<Sprite> sprites_jump_up = Enemy.LoadSprites(resourceRoot + "jump_up", size, size);
            List<Sprite> sprites_falling = Enemy.LoadSprites(resourceRoot + "falling", size, size);
            List<Sprite> sprites_landing = Enemy.LoadSprites(resourceRoot + "landing", size, size);

            animator.AddAnimation("Idle", sprites_idle.ToArray(), 10);
            animator.AddAnimation("Walk", sprites_walk.ToArray(), 10);
            animator.AddAnimation("Jump", sprites_jump_up.ToArray(), 10);
            animator.AddAnimation("Fall", sprites_falling.ToArray(), 10);
            animator.AddAnimation("Landing", sprites_landing.ToArray(), 10);

            HurtEnable = true;
        }

        protected override void InitBehaviorMachine()
        {
            stateMachine = new StateMachine<CatHeroEnemy>(this, new CatHeroEnemy.IdleState());
            stateMachine.AddState(new CatHeroEnemy.KnockState());
            // 有进攻的 自己添加状态 
            stateMachine.AddState(new CatHeroEnemy.AttackState());
            stateMachine.AddState(new CatHeroEnemy.DeadState());
        }

        protected override void InitStateMachine()
        {
            behaviorMachine = new BehaviorMachine(
                Entity,
                new IdleBehavior(this)
            );
            behaviorMachine.AddBehavior(new MovingAlong(this));
            behaviorMachine.AddBehavior(new JumpVerticalBehavior(this, 2 * 64));
            behaviorMachine.AddBehavior(new JumpToBehavior(this));
        }

        protected override void OnAdd()
        {
            InitStateMachine();
            InitBehaviorMachine();

            // There are three entries, and Next advances after each use. The attacks therefore run
            // MovingAlong, MovingAlong, then JumpVerticalBehavior. Once IsFinished is true, Attack
            // no longer changes the behavior.
            behaviorPattern = new BehaviorPattern();
            behaviorPattern.Add(typeof(MovingAlong));
            behaviorPattern.Add(typeof(MovingAlong));
            behaviorPattern.Add(typeof(JumpVerticalBehavior));
            // Sets the collider's physics layer to the Enemy bit alone, clearing every other bit.
            Flags.SetFlagExclusive(ref physics.Collider.PhysicsLayer,
                LayerMaskUtils.GetLayerMask(LayerMask.Enemy));
        }

        protected override void OnIdleStateStart()
        {
            animator.Play("Idle");
            // Entering Idle also puts the behavior machine back on IdleBehavior, so the finished
            // pattern step is replaced.
            behaviorMachine.ChangeBehavior<IdleBehavior>();
        }

        protected override void OnIdleStateUpdate(float deltaTime)
        {
            // A fixed three-second pause separates the pattern steps.
            if (stateMachine.ElapsedTimeInState >= 3)
                stateMachine.ChangeState<CatHeroEnemy.AttackState>();
        }

        protected override void OnAttackStateStart()
        {
            MoveSpeed = 2;

            // 开启进攻行为  
            if (behaviorPattern.Count > 0
                && !behaviorPattern.IsFinished)
            {
                string currentName = behaviorPattern.CurrentName;
                behaviorMachine.ChangeBehavior(currentName);
                // 进入下一个状态
                behaviorPattern.Next();
            }
        }

        protected override void OnAttackStateUpdate(float deltaTime)
        {
            // A pattern step ends when its behavior reports Finished, whatever kind of behavior it
            // is.
            if (behaviorMachine.CurrentBehavior.CurrentState == Behavior.State.Finished)
            {
                stateMachine.ChangeState<CatHeroEnemy.IdleState>();
            }
        }


        protected override void OnAnimEnd(string animName)
        {
        }

        protected override void UpdateLogic()
        {
            stateMachine.Update(Time.DeltaTime);
            behaviorMachine.Update(Time.DeltaTime);
            UpdateMovement();
            UpdateAnimation();
        }

        private void UpdateAnimation()
        {
            // GroundCheck(1) decides between the airborne clips and the ground clips.
            bool isOnGround = physics.GroundCheck(1);
            if (!isOnGround)
            {
                // Negative Y speed means rising, since screen Y grows downward, so Jump plays
                // going up and Fall coming down. At exactly zero Y speed in the air, the current
                // clip is kept.
                if (Speed.Y < 0)
                {
                    PlayAnimLoop("Jump");
                }
                else if (Speed.Y > 0)
                {
                    PlayAnimLoop("Fall");
                }

                // Returning here skips UpdateFlipX, so facing does not change while the dog is
                // airborne.
                return;
            }

            if (MoveDirX != 0)
            {
                PlayAnimLoop("Walk");
            }
            else
            {
                PlayAnimLoop("Idle");
            }

            UpdateFlipX();
        }

        /// <summary>
        /// Plays the clip only when it is not already active, so calling this every frame does not
        /// restart the clip from its first frame.
        /// </summary>
        private void PlayAnimLoop(string key)
        {
            if (!animator.IsAnimationActive(key))
            {
                animator.Play(key);
            }
        }

        public override void OnHurtTarget(Entity entity)
        {
        }

        public override bool CouldBeHited => true;

        protected override void OnHitByAttack(AttackBox attackBox)
        {
            // The behavior machine is stopped before Knock. The interrupted step is not retried,
            // because OnAttackStateStart has already advanced the pattern past it.
            behaviorMachine.Stop();
            stateMachine.ChangeState<CatHeroEnemy.KnockState>();
        }
    }
}
