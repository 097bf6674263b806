/*
 * Base class for enemies driven by a Nez StateMachine. Each nested State class forwards Begin and
 * Update to a pair of virtual hooks, so subclasses override hooks instead of writing states. OnHit
 * lowers hp (unless the source carries SecWeapon) and locks out further hits until the cooldown
 * timer triggers OnCoolDown. It then calls the OnHitByAttack overload that matches the hit source.
 * KnockState plays the hit reaction, and after KnockTime it calls OnKnockStateEnd, which returns
 * to IdleState or, once HP is gone, moves to DeadState. DeadState disables physics, reports the
 * death to LevelController, raises OnDeadStartEvent, and destroys the entity after the death
 * animation or at once.
 */
using System;
using Nez;
using Microsoft.Xna.Framework;
using Nez.AI.FSM;
using GalnoLio;
using Nez.Sprites;
using GalnoLio.Utils;

namespace QualeLia
{
    public abstract class CatHeroEnemy : Enemy
    {

        /// <summary>
        /// The machine the nested states run in; OnKnockStateEnd switches it to IdleState or
        /// DeadState.
        /// </summary>
        protected StateMachine<CatHeroEnemy> stateMachine;
        /// <summary>
        /// Optional; only when set does KnockState spawn flying particles from it.
        /// </summary>
        protected Microsoft.Xna.Framework.Graphics.Texture2D deadParticleTexture2D;

        /// <summary>
        /// Seconds left during which UpdateMovement still computes speed and facing but skips
        /// ApplyMovement; counted down by Time.DeltaTime.
        /// </summary>
        public float FreezeTime { get; set; }
        /// <summary>
        /// The Facing value of the last AttackBox that hit this enemy, stored by OnHit.
        /// </summary>
        protected int knockDir;

        /// <summary>
        /// When false, AttackBox hits skip OnAttackTarget but still reach OnHitByAttack.
        /// </summary>
        protected bool ShowAttackEffect = true;

        protected CatHeroEnemy(int id) : base(id)
        {
         
        }

        protected virtual void InitLayerMask()
        {
            // The exclusive calls clear all other bits, leaving the collider on the Enemy layer
            // and colliding with Hero only; the next two lines add InteractItem and HeroAtkBox.
            Nez.Flags.SetFlagExclusive(ref physics.Collider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.Enemy));
            Nez.Flags.SetFlagExclusive(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));
            Nez.Flags.SetFlag(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
            Nez.Flags.SetFlag(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.HeroAtkBox));
        }

        protected virtual void SetDeadLayerMask()
        {
            // After death the body stops touching the hero and the hero's attack boxes; the
            // InteractItem bit stays set.
            Nez.Flags.UnsetFlag(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));
            Nez.Flags.UnsetFlag(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.HeroAtkBox));
        }

        public event Action OnDeadIntroStartEvent;
        public event Action OnDeadStartEvent;
        public event Action OnDeadEndEvent;
        /// <summary>
        /// 受攻击后剩余血量
        /// </summary>
        public event Action<int> OnHitEvent;


        public override void OnHit(Entity entity)
        {
            // Hits are ignored until OnCoolDown clears isHited.
            if (this.isHited)
                return;

            // A SecWeapon hit costs no hp but still locks hits and reaches its OnHitByAttack
            // overload.
            if (!entity.HasComponent<SecWeapon>())
            {
                hp--;
            }

            isHited = true;
            HurtEnable = false;

            // A killing hit does not arm the cooldown, so nothing in this class clears isHited or
            // re-enables HurtEnable afterwards.
            if (hp > 0)
            {
                cooldownTimer.Value = cooldownTime;
            }

            // Listeners receive the remaining hp, 0 on the killing hit.
            OnHitEvent?.Invoke(hp);

            // The three component checks are independent, so an entity carrying several of them
            // triggers each matching overload in this order.
            if (entity.HasComponent<GalnoLio.AttackBox>())
            {
                var attackBox = entity.GetComponent<GalnoLio.AttackBox>();
                knockDir = attackBox.Facing;
                if(ShowAttackEffect)
                {
                    attackBox?.OnAttackTarget(Entity);
                }        
                OnHitByAttack(attackBox);
            }

            if(entity.HasComponent<SecWeapon>())
            {
                OnHitByAttack(entity.GetComponent<SecWeapon>());
            }

            if (entity.HasComponent<Bullet>())
            {
                OnHitByAttack(entity.GetComponent<Bullet>());
            }
        }

        protected abstract void OnHitByAttack(GalnoLio.AttackBox attackBox);

        protected virtual void OnHitByAttack(SecWeapon weapon)
        {

        }
        protected virtual void OnHitByAttack(Bullet bullet)
        {

        }

        public virtual void ForceDie()
        {
            // Skips the state machine: it reports the death, spawns a 32x32 explosion and destroys
            // the entity without raising the dead events.
            SoundUtils.PlaySfx("enemy_explode", true);
            GalnoLio.LevelController levelController = Core.Scene.FindComponentOfType<GalnoLio.LevelController>();
            if (levelController != null)
            {
                levelController.OnEnemyDead(this);
            }
            EntityUtils.CreateEffect(ContentUtils.LoadEffectTexture("enemy_explosion"), 32, 32, Transform.Position); 
            Entity.Destroy();
        }

        protected override void OnCoolDown()
        {
            // HurtEnable comes back only while alive, so a dead enemy stays unhurtable even after
            // the lock clears.
            isHited = false;
            if(HP > 0)
                HurtEnable = true;
        }

        protected virtual void OnKnockStateStart()
        {
            // Both branches shake the camera; the red flash is used only when there is no Knock
            // animation to show the hit.
            if (animator.Animations.ContainsKey("Knock"))
            {
                CameraUtils.ShakeSmall();
            }
            else
            {
                CameraUtils.ShakeSmall();
                this.ShineRed(0.5f);
            }
        }

        protected virtual void OnKnockStateEnd()
        {
            // Survivors go back to idle; at zero HP the scene is told of the hit first, then
            // DeadState takes over.
            if (HP > 0)
            {
                stateMachine.ChangeState<CatHeroEnemy.IdleState>();
            }
            else
            {
                LevelScene levelScene = Core.Scene as LevelScene;
                if (levelScene != null)
                {
                    levelScene.OnHitEnemy(this);
                }
                stateMachine.ChangeState<CatHeroEnemy.DeadState>();
            }
        }

        protected void UpdateMovement()
        {
            CalcMoveX();
            CalcMoveY();

            UpdateFacingFromSpeed();

            // While frozen the enemy turns but does not move; for example, FreezeTime 0.5 skips
            // movement for about half a second of frames.
            if (FreezeTime <= 0)
            {
                ApplyMovement();
            }
            else
            {
                FreezeTime -= Time.DeltaTime;
            }

        }
        protected virtual void CalcMoveX()
        {
            // For example, MoveDirX -1, MoveSpeed 2 and TimeScale 0.5 give SpeedX -1; any hit lock
            // forces 0.
            SpeedX = MoveDirX * MoveSpeed * Time.TimeScale;
            if (isHited)
                SpeedX = 0;
        }

        protected virtual void CalcMoveY()
        {
            // Gravity accumulates into SpeedY every frame; during a hit lock both axes are zeroed,
            // so the enemy hangs in place.
            SpeedY += Gravity * Time.TimeScale;
            if (isHited)
                SpeedY = 0;
        }

        protected void UpdateFacingFromSpeed()
        {
            // Zero horizontal speed leaves Facing and the flip unchanged.
            if (Speed.X < 0.0f)
            {
                Facing = -1;
                animator.FlipX = true;
            }
            else if (Speed.X > 0.0f)
            {
                Facing = 1;
                animator.FlipX = false;
            }
        }

        protected virtual void ApplyMovement()
        {
            // X is resolved before Y, each with its own collision callback.
            physics.MoveX(Speed.X, OnCollideX);
            physics.MoveY(Speed.Y, OnCollideY);
        }

        protected void CheckAutoDestroy()
        {
            bool outRoom = false;
            Rectangle currRect = GalnoLio.RoomManager.Instance.CurrentBound;
            // Destruction happens only beyond half a room width past either side; for example,
            // Left 0 and Width 320 give edges at -160 and 480.
            float leftEdge = currRect.Left - currRect.Width / 2;
            float rightEdge = currRect.Right + currRect.Width / 2;
            if (Transform.Position.X <= leftEdge || Transform.Position.X >= rightEdge)
            {
                outRoom = true;
            }
            if (outRoom)
                Entity.Destroy();
        }

        protected void UpdateFlipX()
        {
            // Facing values other than 1 and -1 leave the flip as it is.
            if (Facing == 1)
                animator.FlipX = false;
            if (Facing == -1)
                animator.FlipX = true;
        }

        protected virtual void OnIntroStateStart()
        { }

        protected virtual void OnIntroStateUpdate( float deltaTime)
        { }

        /// <summary>
        /// This and each state class below only pass Begin and Update through to the matching
        /// protected hooks on _context.
        /// </summary>
        public class IntroState : State<CatHeroEnemy>
        {

            public override void Begin()
            {
                _context.OnIntroStateStart();
            }

            public override void Update(float deltaTime)
            {
                _context.OnIntroStateUpdate(deltaTime);
            }
        }

        protected virtual void OnHideStateStart()
        { }
        protected virtual void OnHideStateUpdate(float deltaTime)
        { }
        public class HideState : State<CatHeroEnemy>
        {

            public override void Begin()
            {
                _context.OnHideStateStart();
            }

            public override void Update(float deltaTime)
            {
                _context.OnHideStateUpdate(deltaTime);
            }
        }

        protected virtual void OnAppearStateStart()
        { }
        protected virtual void OnAppearStateUpdate(float deltaTime)
        { }
        public class AppearState : State<CatHeroEnemy>
        {
            public override void Begin()
            {
                _context.OnAppearStateStart();
            }

            public override void Update(float deltaTime)
            {
                _context.OnAppearStateUpdate(deltaTime);
            }
        }

        protected virtual void OnDisAppearStateStart()
        { }
        protected virtual void OnDisappearStateUpdate(float deltaTime)
        { }
        public sealed class DisAppearState : State<CatHeroEnemy>
        {
            public override void Begin()
            {
                _context.OnDisAppearStateStart();
            }

            public override void Update(float deltaTime)
            {
                _context.OnDisappearStateUpdate(deltaTime);
            }

        }

        protected virtual void OnIdleStateStart()
        { }
        protected virtual void OnIdleStateUpdate(float deltaTime)
        { }

        public class IdleState : State<CatHeroEnemy>
        {
            public override void Begin()
            {
                _context.OnIdleStateStart();
            }

            public override void Update(float deltaTime)
            {
                _context.OnIdleStateUpdate(deltaTime);
            }
        }

        protected virtual void OnWalkStateStart()
        {
            animator.Play("Walk");
        }

        protected virtual void OnWalkStateUpdate(float deltaTime)
        { }

        public class WalkState : State<CatHeroEnemy>
        {

            public override void Begin()
            {
                _context.OnWalkStateStart();
            }

            public override void Update(float deltaTime)
            {
                _context.OnWalkStateUpdate(deltaTime);
            }
        }

        protected virtual void OnAttackStateStart()
        { }
        protected virtual void OnAttackStateUpdate(float deltaTime)
        { }

        public class AttackState : State<CatHeroEnemy>
        {
            public override void Begin()
            {
                _context.OnAttackStateStart();
            }

            public override void Update(float deltaTime)
            {
                _context.OnAttackStateUpdate(deltaTime);
            }

        }

        protected virtual void OnDizzStateStart()
        { }
        protected virtual void OnDizzStateUpdate(float deltaTime)
        { }
        public class DizzState : State<CatHeroEnemy>
        {
            public override void Begin()
            {
                _context.OnDizzStateStart();
            }

            public override void Update(float deltaTime)
            {
                _context.OnDizzStateUpdate(deltaTime);
            }
        }

        public class KnockState : State<CatHeroEnemy>
        {
            /// <summary>
            /// Seconds spent in this state before OnKnockStateEnd runs; public, so it can be
            /// changed per instance.
            /// </summary>
            public float KnockTime = 0.3f;
            /// <summary>
            /// Direction given to the particle spawn; it is separate from the enemy's knockDir.
            /// </summary>
            public int KnockDir = 1;

            public override void Begin()
            {
                SpriteAnimator spriteComp = _context.Entity.GetComponent<SpriteAnimator>();
                if (_context.deadParticleTexture2D != null)
                {
                    EntityUtils.CreateFlyingParticle(_context.deadParticleTexture2D, _context.Transform.Position, KnockDir, Nez.Random.Range(6, 10), ActivePartData.Default);
                }
                SoundUtils.PlaySfx("enemy_explode", true);

                // The branches differ only in playing Knock, flipped to the enemy's facing, versus
                // stopping the current animation; both pause time, call OnKnockStateStart and
                // shake the camera.
                if (spriteComp.Animations.ContainsKey("Knock"))
                {
                    spriteComp.Play("Knock");
                    spriteComp.FlipX = _context.Facing == -1;
                    TimeService timeService = Core.GetGlobalManager<TimeService>();
                    timeService.PauseTime(0.2f, 0.1f);
                    _context.OnKnockStateStart();
                    CameraUtils.ShakeLarge();
                }
                else
                {
                    spriteComp.Stop();
                    TimeService timeService = Core.GetGlobalManager<TimeService>();
                    timeService.PauseTime(0.2f, 0.1f);
                    _context.OnKnockStateStart();
                    CameraUtils.ShakeLarge();
                }

            }

            public override void Update(float deltaTime)
            {
                // OnKnockStateEnd changes state, so this fires on the first frame at or past
                // KnockTime.
                if (this._machine.ElapsedTimeInState >= KnockTime)
                {
                    this._context.OnKnockStateEnd();
                }
            }
        }

        protected virtual void OnDeadStateStart()
        { }
        protected virtual void OnDeadStateUpdate(float deltaTime)
        { }
        public class DeadState : State<CatHeroEnemy>
        {
            /// <summary>
            /// Set false to keep the corpse after the death animation stops.
            /// </summary>
            public bool IsDeadAnimEndDestroy = true;
            public bool IsLoopingAnim = false;
            SpriteAnimator animator;

            public override void Begin()
            {
                // Cached here because Update polls it every frame.
                animator = _context.Entity.GetComponent<SpriteAnimator>();
                // Physics is switched off before the hooks run, so the corpse no longer moves or
                // collides.
                _context.physics.Enabled = false;
                _context.OnDeadStateStart();
                _context.TriggerDeadStartEvent();
                LevelController levelController = Core.Scene.FindComponentOfType<LevelController>();
                if (levelController != null)
                {
                    levelController.OnEnemyDead(_context);
                }

                // With a Dead animation, Update destroys the entity once it stops running; without
                // one, it explodes and is destroyed immediately.
                if(animator.Animations.ContainsKey("Dead"))
                {
                    SpriteAnimator.LoopMode loopMode =  IsLoopingAnim ? SpriteAnimator.LoopMode.Loop : SpriteAnimator.LoopMode.Once;
                    animator.Play("Dead", loopMode);
                }
                else
                {
                    EntityUtils.CreateEffect(ContentUtils.LoadEffectTexture("enemy_explosion"), 32, 32, _context.Transform.Position);
                    _context.Entity.Destroy();
                }
            }

            public override void Update(float deltaTime)
            {
                if(IsDeadAnimEndDestroy)
                {
                    if(!animator.IsRunning)
                        _context.Entity.Destroy();
                }
                _context.OnDeadStateUpdate(deltaTime);
            }
        }

        protected virtual void OnDeadDisappearStateStart()
        { }
        protected virtual void OnDeadDisappearStateUpdate(float deltaTime)
        { }
        public sealed class DeadDisAppearState : State<CatHeroEnemy>
        {
            public override void Begin()
            {
                _context.OnDeadDisappearStateStart();
            }

            public override void Update(float deltaTime)
            {
                _context.OnDeadDisappearStateUpdate(deltaTime);
            }
        }

        protected virtual void OnDeadIntroStateStart()
        { }
        protected virtual void OnDeadIntroStateUpdate(float deltaTime)
        { }
        /// <summary>
        /// Runs its hook first, then raises OnDeadIntroStartEvent.
        /// </summary>
        public sealed class DeadIntroState : State<CatHeroEnemy>
        {
            public override void Begin()
            {
                _context.OnDeadIntroStateStart();
                _context.TriggerDeadIntroStartEvent();
            }

            public override void Update(float deltaTime)
            {
                _context.OnDeadIntroStateUpdate(deltaTime);
            }
        }

        protected void TriggerDeadIntroStartEvent()
        {
            OnDeadIntroStartEvent?.Invoke();
        }

        protected void TriggerDeadStartEvent()
        {
            OnDeadStartEvent?.Invoke();
        }

        protected void TriggerDeadEndEvent()
        {
            OnDeadEndEvent?.Invoke();
        }


        public override void DebugRender(Batcher batcher)
        {

        }
    }

}
