/*
 * Base class for enemies that stand still and throw bombs on a timer. Subclasses supply the
 * thrower, the animator and the bomb through three abstract hooks, which OnInit calls in that
 * order before InitData. An Idle/Attack/Knock/Dead state machine drives the cycle. Idle waits
 * IdleDuring seconds before switching to Attack, and Attack spawns one bomb on the fifth frame of
 * its clip, then returns to Idle when the clip completes. Each frame, UpdateLogic ticks the state
 * machine and the behavior machine, then updates facing and eye sight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.AI.FSM;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;

namespace QualeLia
{
    /// <summary>
    /// 投掷炸弹  的敌人   
    /// </summary>
    public abstract class Bomber : CatHeroEnemyWithEyeSight
    {
        private BehaviorMachine behaviorMachine;

        protected BombThrower bombThrower;
        /// <summary>
        /// Index of the last attack-clip frame already handled. It is reset to -1 at each Attack
        /// start so that frame 0 counts as new.
        /// </summary>
        private int previousFrame;


        protected abstract void InitAnimator();

        protected abstract void InitThrower();

        protected abstract void CreateBomb();

        /// <summary>
        /// When true, Idle moves to Attack only while the eye sight reports Entered. When false,
        /// the bomber throws on the timer alone.
        /// </summary>
        public bool IsEnterSightAttack { set; get; } = true;

        /// <summary>
        /// Seconds spent in Idle before each throw. With the default of 2, throws are spaced by 2
        /// seconds plus the length of the attack clip.
        /// </summary>
        public float IdleDuring = 2;
        private float attackDuring = 2;

        public Bomber(int id) : base(id)
        {
        }


        protected virtual void InitData()
        {
        }

        protected override void OnInit()
        {
            HurtEnable = true;
            InitThrower();
            InitAnimator();
            InitData();
        }

        protected override void OnAdd()
        {
            stateMachine = new StateMachine<CatHeroEnemy>(this, new CatHeroEnemy.IdleState());
            stateMachine.AddState(new CatHeroEnemy.KnockState());
            stateMachine.AddState(new CatHeroEnemy.DeadState());
            stateMachine.AddState(new CatHeroEnemy.AttackState());
            // The behavior machine starts in IdleBehavior, and no other behaviors are added here.
            behaviorMachine = new BehaviorMachine(Entity, new IdleBehavior(this));

            InitLayerMask();
        }


        protected override void InitEyeSight()
        {
            // The sight area is 96 wide and matches the collider height.
            eyeSight.OriginWidth = 96;
            eyeSight.Height = (int)physics.Collider.Bounds.Height;
        }

        protected override void OnEnterEyeSight()
        {
            if (!IsEnterSightAttack)
            {
                // 并不直接飞扑 等待固定的2秒再扑倒v 
                return;
            }
        }

        protected override void OnIdleStateStart()
        {
            animator.Play("Idle");
        }

        protected override void OnIdleStateUpdate(float deltaTime)
        {
            if (IsEnterSightAttack)
            {
                if (eyeSight.Entered)
                {
                    if (stateMachine.ElapsedTimeInState >= IdleDuring)
                        // 攻击间隔 对应 投掷动画
                        stateMachine.ChangeState<CatHeroEnemy.AttackState>();
                }
            }
            else
            {
                if (stateMachine.ElapsedTimeInState >= IdleDuring)
                    // 攻击间隔 对应 投掷动画
                    stateMachine.ChangeState<CatHeroEnemy.AttackState>();
            }
            
        }

        protected override void OnAttackStateStart()
        {
            previousFrame = -1;
            // 2 次攻击 之间 拉伸 时间 因此设定  
            animator.Play("Attack", SpriteAnimator.LoopMode.ClampForever);
        }

        protected override void OnAttackStateUpdate(float deltaTime)
        {
            // Acting only when the frame index grows makes CreateBomb fire once per clip, even
            // when frame 4 stays on screen for several updates.
            if (animator.IsAnimationActive("Attack") && animator.CurrentFrame > previousFrame)
            {
                // 攻击定在 第5 帧 发射  
                if (animator.CurrentFrame == 4)
                {
                    CreateBomb();
                }

                previousFrame = animator.CurrentFrame;
            }

            if (animator.IsAnimationActive("Attack") && animator.AnimationState == SpriteAnimator.State.Completed)
            {
                // Going back to Idle restarts its elapsed time, so IdleDuring spaces consecutive
                // throws.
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
            UpdateFlipX();
            UpdateEyeSight();
        }

        public override void OnHurtTarget(Entity entity)
        {
        }

        public override bool CouldBeHited => true;

        protected override void OnHitByAttack(AttackBox attackBox)
        {
            // Any hit switches to Knock. If it lands during Attack before frame 4, that throw
            // never spawns its bomb.
            stateMachine.ChangeState<CatHeroEnemy.KnockState>();
        }
    }
}
