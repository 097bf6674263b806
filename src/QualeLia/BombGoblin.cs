/*
 * Defines a goblin variant that patrols, attacks when it spots the player, is knocked back when
 * hit and throws a bomb when its dead state starts. OnInit loads the animations and creates the
 * BombThrower. The other Init overrides build a Patrol behavior and a state machine that starts in
 * WalkState. The remaining overrides turn sighting, hits and death into state changes and effects.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.AI.FSM;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    /// <summary>
    /// Bomb哥布林，死亡时会扔出炸弹
    /// </summary>
    public class BombGoblin : Goblin
    {
        private BombThrower bombThrower;
        
        public BombGoblin(int id) : base(id)
        {
        }
        protected override void OnInit()
        {
            // Texture used for this goblin's death particles.
            deadParticleTexture2D = ContentUtils.LoadRoleTexture("bomb_goblin_particle_part");
            bombThrower = new BombThrower();
            
            var dim = 32;
            // Every sheet is cut into 32×32 frames; the last AddAnimation argument below is each
            // animation's frame rate.
            var runSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_goblin_run"), dim, dim);
            
            var atkPreSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_goblin_atk_pre"), dim, dim);
            var atkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_goblin_atk"), dim, dim);
            
            var knockSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_goblin_knock"), dim, dim);
            
            var deadSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("bomb_goblin_dead"), dim, dim);
            
            animator.AddAnimation("Walk", runSprites.ToArray(), 10);
            
            animator.AddAnimation("AttackPre", atkPreSprites.ToArray(), 4);
            animator.AddAnimation("Attack", atkSprites.ToArray(), 6);
            
            animator.AddAnimation("Knock", knockSprites.ToArray(), 10);

            animator.AddAnimation("Dead", deadSprites.ToArray(), 10);
        }

        protected override void InitBehaviorMachine()
        {
            var patrol = new Patrol(this);
            behaviorMachine = new BehaviorMachine(Entity, patrol);
        }

        protected override void InitStateMachine()
        {
            stateMachine = new StateMachine<CatHeroEnemy>(this, new WalkState());
            stateMachine.AddState(new AttackState());
            stateMachine.AddState(new KnockState());
            stateMachine.AddState(new DeadState());
        }

        protected override void InitGameLogic()
        {
            animator.Play("Walk");
        }
        
        protected override void OnAttackStateStart()
        {
            // ClampForever holds the last wind-up frame instead of looping.
            animator.Play("AttackPre", SpriteAnimator.LoopMode.ClampForever);
            SoundUtils.PlaySfx("goblin_pre_atk");
        }

        protected override void OnEyeCatchPlayer()
        {
            stateMachine.ChangeState<AttackState>();
        }
        
        protected override void OnHitByAttack(AttackBox attackBox)
        {
            // Any hit goes to KnockState here; this class makes no health check of its own.
            stateMachine.ChangeState<KnockState>();
        }
        
        protected override void OnDeadStateStart()
        {
            // The sprite trail is turned off before the bomb is thrown from the goblin's current
            // position in its facing direction.
            Trail.DisableSpriteTrail();
            var pos = Transform.Position;
            bombThrower.CreateNormalBomb(pos, Facing, 0, -120);
        }
        
    }
}
