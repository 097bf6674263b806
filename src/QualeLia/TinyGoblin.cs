/*
 * Small goblin enemy that loads five 32x32 sprite sheets into named animations, patrols through a
 * behavior machine, and runs a state machine that starts in WalkState. Seeing the player switches
 * it to AttackState, whose start plays the held wind-up animation and a sound. Being hit switches
 * it to KnockState.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class TinyGoblin : Goblin
    {
        public TinyGoblin(int id) : base(id)
        {
        }

        protected override void OnInit()
        {
            deadParticleTexture2D = ContentUtils.LoadRoleTexture("goblin_particle_part");


            var originWidth = 32;

            var goblinWalk = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_run"), originWidth, originWidth);
            var goblinPrepareAtk = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_atk_pre"), originWidth, originWidth);
            var goblinAtk = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_atk"), originWidth, originWidth);
            var goblinKnock = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_knock"), originWidth, originWidth);
            var goblinDead = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("goblin_dead"), originWidth, originWidth);


            animator.AddAnimation("Walk", goblinWalk.ToArray(), 10);
            // The wind-up and the attack run at 4 and 6 frames per second, slower than the other
            // animations at 10.
            animator.AddAnimation("AttackPre", goblinPrepareAtk.ToArray(), 4);
            animator.AddAnimation("Attack", goblinAtk.ToArray(), 6);
            animator.AddAnimation("Knock", goblinKnock.ToArray(), 10);
            animator.AddAnimation("Dead", goblinDead.ToArray(), 10);
        }

        protected override void InitBehaviorMachine()
        {
            var patrol = new Patrol(this);
            behaviorMachine = new BehaviorMachine(this.Entity, patrol);
        }

        protected override void InitStateMachine()
        {
            // The machine starts in WalkState; the other three states are added so ChangeState can
            // reach them.
            stateMachine = new Nez.AI.FSM.StateMachine<CatHeroEnemy>(this, new WalkState());
            stateMachine.AddState(new AttackState());
            stateMachine.AddState(new KnockState());
            stateMachine.AddState(new DeadState());
        }

        protected override void InitGameLogic()
        {
            // Matches the starting WalkState, so the walk loop plays from the start.
            animator.Play("Walk");
        }

        #region 获取劲帆相关的行为状态和动画状态

        protected override void OnEyeCatchPlayer()
        {
            stateMachine.ChangeState<AttackState>();
        }

        protected override void OnAttackStateStart()
        {
            // ClampForever holds the last wind-up frame until another animation is played.
            animator.Play("AttackPre", SpriteAnimator.LoopMode.ClampForever);
            SoundUtils.PlaySfx("goblin_pre_atk");
        }

        protected override void OnHitByAttack(AttackBox attackBox)
        {
            // Any hit switches to KnockState, whatever the current state; the attack box is not
            // read here.
            stateMachine.ChangeState<KnockState>();
        }
        #endregion
    }
}
