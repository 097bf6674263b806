/*
 * Implements a slime that only patrols, gets knocked back and dies, using 16-pixel frames. OnAdd
 * creates the patrol behaviour and a state machine starting in WalkState. UpdateLogic ticks that
 * machine each frame, and the walk state update runs the patrol before moving. A hit copies the
 * attack's facing onto the KnockState instance before switching to it.
 */
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class Slime : CatHeroEnemy
    {
        /// <summary>
        /// Stepped directly from OnWalkStateUpdate instead of through a BehaviorMachine, so it only
        /// runs while walking.
        /// </summary>
        private Behavior behavior;

        public Slime(int id) : base(id) {}

        protected override void OnInit()
        {
            deadParticleTexture2D = ContentUtils.LoadRoleTexture("slime_particle_part");
            
            // animation
            int roleSpriteSize = 16;

            var walkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("slime_walk"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var knockSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("slime_knock"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var deadSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("slime_dead"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);

            animator.AddAnimation("Walk", walkSprites.ToArray(), 10);
            animator.AddAnimation("Knock", knockSprites.ToArray(), 10);
            animator.AddAnimation("Dead", deadSprites.ToArray(), 10);
        }

        protected override void OnAdd()
        {
            HurtEnable = true;
            behavior = new Patrol(this);
            animator.Play("Walk");
            // Only Walk, Knock and Dead states exist, so OnHitByAttack and the knock flow can only
            // reach these.
            stateMachine = new Nez.AI.FSM.StateMachine<CatHeroEnemy>(this, new WalkState());
            stateMachine.AddState(new KnockState());
            stateMachine.AddState(new DeadState());

            InitLayerMask();
        }

        protected override void OnAnimEnd(string animName)
        {
        }

        protected override void OnWalkStateUpdate(float deltaTime)
        {
            behavior.Update();
            UpdateMovement();
        }

        protected override void UpdateLogic()
        {
            stateMachine.Update(Time.DeltaTime);
        }

        public override void OnHurtTarget(Entity entity)
        {
            
        }

        public override bool CouldBeHited => true;

        protected override void OnHitByAttack(AttackBox attackBox)
        {
            // GetState returns the instance registered in OnAdd, so setting KnockDir before
            // ChangeState has it in place when the state is entered.
            var state = stateMachine.GetState<KnockState>();
            state.KnockDir = attackBox.Facing;
            stateMachine.ChangeState<KnockState>();
        }
    }
}
