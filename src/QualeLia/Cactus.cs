/*
 * Base for small cactus enemies that alternate between waiting and attacking. Subclasses supply
 * the animations. This class builds a state machine that starts idle and moves to attack after
 * IdleTime seconds, together with a behavior machine holding only an empty behavior. It ticks both
 * every frame before updating the sprite flip, and any hit sends it into the knock state.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.AI.FSM;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using Nez.Systems;
using GalnoLio;
using GalnoLio.Seq;
using Color = Microsoft.Xna.Framework.Color;
using GalnoLio.Utils;

namespace QualeLia
{
    public abstract class Cactus : CatHeroEnemy
    {
        BehaviorMachine behaviorMachine;
        /// <summary>
        /// Seconds spent idle before switching to AttackState, counted from each entry to idle.
        /// </summary>
        public float IdleTime = 3;

        public Cactus(int id) : base(id) { }

        protected override void OnInit()
        {
            HurtEnable = true;

            // Subclasses register their animations here; one must be named Idle, because the idle
            // state plays it.
            InitAnimator();
        }

        protected abstract void InitAnimator();

        #region 状态机
        protected override void OnAdd()
        {
            // The machines are built in OnAdd rather than OnInit, with IdleState as the starting
            // state.
            stateMachine = new StateMachine<CatHeroEnemy>(this, new IdleState());
            stateMachine.AddState(new KnockState());
            stateMachine.AddState(new DeadState());
            stateMachine.AddState(new AttackState());

            behaviorMachine = new BehaviorMachine(Entity, new EmptyBehavior(this));

            InitLayerMask();
        }

        protected override void OnIdleStateStart()
        {
            animator.Play("Idle");
        }

        protected override void OnIdleStateUpdate(float deltaTime)
        {
            if (stateMachine.ElapsedTimeInState >= IdleTime) stateMachine.ChangeState<AttackState>();
        }


        protected override void UpdateLogic()
        {
            // The state logic runs before the behavior machine each frame, and the sprite flip is
            // updated last.
            stateMachine.Update(Nez.Time.DeltaTime);

            behaviorMachine.Update(Nez.Time.DeltaTime);

            UpdateFlipX();
        }
        #endregion

        #region Hit
        public override void OnHurtTarget(Entity entity)
        {

        }

        public override bool CouldBeHited => true;

        /// <summary>
        /// Any hit enters KnockState; neither hit override checks hp.
        /// </summary>
        protected override void OnHitByAttack(AttackBox attackBox)
        {
            stateMachine.ChangeState<KnockState>();
        }

        protected override void OnHitByAttack(Bullet bullet)
        {
            stateMachine.ChangeState<KnockState>();
        }
        #endregion
    }
}
