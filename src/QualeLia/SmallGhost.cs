/*
 * Implements a small floating ghost that moves along a sine path. On its first idle update it
 * switches to an attack state, which plays its looping sprite and hands motion to a sine-along
 * behaviour at MoveSpeedX. Each update ticks the state machine, then the behaviour machine, then
 * movement, then the auto-destroy check. A hit disables hurting and physics and knocks it, and
 * entering DeadState stops the behaviours and zeroes speed.
 */
using Nez;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class SmallGhost : CatHeroEnemy
    {
        private BehaviorMachine behaviorMachine;

        public float MoveSpeedX = 20f;

        public SmallGhost(int id) : base(id) {}

        protected override void OnInit()
        {
            int roleSpriteSize = 32;
            // Picks one of two sprite variants at random; D2 formats it as 01 or 02 in the texture
            // name.
            int r = Random.Choose(1, 2);
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture($"small_ghost_{r:D2}_idle"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);

            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            // Attack reuses the idle frames, so the state change is not visible in the sprite.
            animator.AddAnimation("Attack", idleSprites.ToArray(), 10);

            Facing = -1;
            HurtEnable = true;
        }

        protected override void OverrideRenderLayer()
        {
            animator.RenderLayer = -35;
        }

        protected override void OnAdd()
        {
            physics.IsForceMove = true;
            stateMachine = new Nez.AI.FSM.StateMachine<CatHeroEnemy>(this, new IdleState());
            stateMachine.AddState(new KnockState());
            stateMachine.AddState(new AttackState());
            stateMachine.AddState(new DeadState());

            behaviorMachine = new BehaviorMachine(Entity, new IdleBehavior(this));
            // SinMoveAlongBehavior is registered here but only activated by OnAttackStateStart.
            behaviorMachine.AddBehavior(new SinMoveAlongBehavior(this, 16));

            InitLayerMask();
        }

        protected override void OnIdleStateUpdate(float deltaTime)
        {
            // The idle state lasts a single update before the attack state takes over.
            stateMachine.ChangeState<AttackState>();
        }

        protected override void OnAttackStateStart()
        {
            animator.Play("Attack");
            var behavior = behaviorMachine.ChangeBehavior<SinMoveAlongBehavior>() as SinMoveAlongBehavior;
            // MoveSpeedX is read each time the attack state starts; the cast result is used
            // directly.
            behavior.SpeedX = MoveSpeedX;
        }

        protected override void OnAttackStateUpdate(float deltaTime)
        {
            
        }

        protected override void OnDeadStateStart()
        {
            behaviorMachine.Stop();
            SpeedX = 0;
            SpeedY = 0;
        }

        protected override void OnAnimEnd(string animName)
        {
        }

        protected override void UpdateLogic()
        {
            stateMachine.Update(Time.DeltaTime);
            behaviorMachine.Update(Time.DeltaTime);
            UpdateMovement();
            CheckAutoDestroy();
        }

        protected override void CalcMoveX()
        {
            // A knocked ghost is frozen on both axes; otherwise the speeds set by the behaviour
            // pass through unchanged.
            if (isHited) SpeedX = 0;
        }

        protected override void CalcMoveY()
        {
            if (isHited) SpeedY = 0;
        }

        public override void OnHurtTarget(Nez.Entity entity)
        {
            
        }

        public override bool CouldBeHited => true;

        protected override void OnHitByAttack(AttackBox attackBox)
        {
            // Hurting and physics are switched off first so the ghost neither hurts nor collides
            // while knocked.
            HurtEnable = false;
            Physics.Enabled = false;
            stateMachine.ChangeState<KnockState>();
        }
    }
}
