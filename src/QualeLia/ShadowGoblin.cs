/*
 * Implements a goblin enemy whose two attacks are chained by being struck. Spotting the player
 * starts a normal attack: a wind-up, then a lunge that moves it sideways while it falls. A hit
 * outside the air attack makes it vanish and resets hp. When the vanish effect finishes, it
 * teleports beside and above the player, where an appear animation leads into an air attack. The
 * air attack drops straight down, spawns an attack box on one frame and ends with a landing
 * animation. Animation names reaching OnAnimEnd advance each step, and attackStyle tells
 * OnAttackStateStart which attack animation to play.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class ShadowGoblin : Goblin
    {
        /// <summary>
        /// Normal is set when the player is spotted, and Air just before the air attack enters
        /// AttackState. Nothing else resets it, so it stays Air after an air attack until the next
        /// sighting.
        /// </summary>
        public enum AttackStyle
        {
            Normal, Air
        }

        private AttackStyle attackStyle;

        /// <summary>
        /// Teleport target, computed in OnHitByAttack from the player's bounds and applied by
        /// StartAirAppear.
        /// </summary>
        private Vector2 airAttackPos;

        /// <summary>
        /// Guards OnAirAttackDownFloor so the dust, animation and sound happen once per air attack;
        /// cleared again in StartAirAttack.
        /// </summary>
        private bool isAttackLanded = false;

        public ShadowGoblin(int id) : base(id) {}

        protected override void OnInit()
        {
            deadParticleTexture2D = ContentUtils.LoadRoleTexture("shadow_goblin_particle_part");

            // animation
            int roleSpriteSize = 32;

            // Each sheet is cut into 32×32 cells, and every cell (offset 0, no cap) becomes a
            // frame.
            var walkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("shadow_goblin_run"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var atkPreSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("shadow_goblin_atk_pre"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var atkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("shadow_goblin_atk"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);

            var airAppearSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("shadow_goblin_air_appear"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var airAtkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("shadow_goblin_air_atk"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var airAtkLandingSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("shadow_goblin_air_atk_landing"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);

            var knockSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("shadow_goblin_knock"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);
            var deadSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("shadow_goblin_dead"), roleSpriteSize, roleSpriteSize, 0, int.MaxValue);

            // These names are the strings that OnAnimEnd, UpdateAttackLogic and OnCollideY compare
            // against, so renaming one means renaming it everywhere. AttackPre and
            // AirAttackLanding run at 4 frames per second, slower than the rest.
            animator.AddAnimation("Walk", walkSprites.ToArray(), 10);

            animator.AddAnimation("AttackPre", atkPreSprites.ToArray(), 4);
            animator.AddAnimation("Attack", atkSprites.ToArray(), 6);

            animator.AddAnimation("AirAppear", airAppearSprites.ToArray(), 10);
            animator.AddAnimation("AirAttack", airAtkSprites.ToArray(), 10);
            animator.AddAnimation("AirAttackLanding", airAtkLandingSprites.ToArray(), 4);

            animator.AddAnimation("Knock", knockSprites.ToArray(), 10);
            animator.AddAnimation("Dead", deadSprites.ToArray(), 10);
        }

        protected override void InitBehaviorMachine()
        {
            // Add Behaviors
            var patrol = new Patrol(this);
            behaviorMachine = new BehaviorMachine(Entity, patrol);
        }

        protected override void InitStateMachine()
        {
            // Starts in WalkState. Every state this class switches to must be added here, because
            // the Nez state machine cannot change to an unregistered state.
            stateMachine = new Nez.AI.FSM.StateMachine<CatHeroEnemy>(this, new WalkState());
            stateMachine.AddState(new AttackState());
            stateMachine.AddState(new DisAppearState());
            stateMachine.AddState(new KnockState());
            stateMachine.AddState(new DeadState());
        }

        protected override void InitGameLogic()
        {
            animator.Play("Walk");

            attackStyle = AttackStyle.Normal;
        }

        protected override void OnAnimEnd(string animName)
        {
            // Chains the attack steps: the wind-up's end starts the lunge through OnAttackStart,
            // and the appear's end launches the air attack. The lunge and the landing both finish
            // through OnAttackEnd. AirAttack is not listed, since touching the floor in OnCollideY
            // ends it.
            switch(animName) {
                case "AttackPre":
                    OnAttackStart();
                    break;
                case "Attack":
                    OnAttackEnd();
                    break;
                case "AirAppear":
                    StartAirAttack();
                    break;
                case "AirAttackLanding":
                    OnAttackEnd();
                    break;
            }
        }

        protected override void OnEyeCatchPlayer()
        {
            attackStyle = AttackStyle.Normal;
            stateMachine.ChangeState<AttackState>();
        }

        protected override void OnAttackStateStart()
        {
            if (attackStyle == AttackStyle.Normal) {
                SoundUtils.PlaySfx("goblin_pre_atk");
                animator.Play("AttackPre", SpriteAnimator.LoopMode.ClampForever);
            } else if (attackStyle == AttackStyle.Air) {
                // No sound here, because StartAirAppear already played the wind-up sound before
                // the appear animation.
                animator.Play("AirAttack", SpriteAnimator.LoopMode.ClampForever);
            }
        }

        protected override void OnKnockStateEnd()
        {
            // A knocked shadow goblin goes straight to DeadState.
            stateMachine.ChangeState<DeadState>();
        }

        
        protected override void UpdateAttackLogic(float deltaTime)
        {
            // Lunge: horizontal speed 150 along MoveDirX and a fixed downward speed of 500, not
            // accumulated gravity. Both are scaled by frame time, so at 60 fps it moves 2.5 pixels
            // sideways per update.
            if (animator.CurrentAnimationName.Equals("Attack")) {
                float gravity = 500;
                SpeedX = MoveDirX * 150;
                SpeedY = gravity;

                UpdateFacingFromSpeed();

                // Applied after UpdateFacingFromSpeed, so a struck goblin keeps facing the lunge
                // direction while its horizontal motion stops.
                if (isHited) SpeedX = 0;

                physics.MoveX(Speed.X * Time.DeltaTime, OnCollideX);
                physics.MoveY(Speed.Y * Time.DeltaTime, OnCollideY);
            }

             if (animator.CurrentAnimationName.Equals("AirAttack")) {
                // Comparing with previousFrame limits the attack box to the update in which the
                // animation steps onto the AttackFrame.Do frame, not every update spent on it.
                if(previousFrame != animator.CurrentFrame && animator.CurrentFrame == (int)AttackFrame.Do) {
                    CreateNormalAtkBox(0.6f);
                }

                // The air attack only falls, at a fixed 200, with no horizontal motion.
                float gravity = 200;
                SpeedY = gravity;

                physics.MoveY(Speed.Y * Time.DeltaTime, OnCollideY);
            }
        }

        /// <summary>
        /// A contact with an entity counts as a hit on the player only if that entity has a Player
        /// component that can be hit. That case returns before the vertical stop, as does any
        /// entity contact while HurtEnable is off, so vertical speed is kept. Null data means
        /// terrain: during AirAttack it triggers the landing, then vertical speed and the Y
        /// remainder are cleared.
        /// </summary>
        protected override void OnCollideY(Actor.CollideData data)
        {
            // 攻击玩家
            if (data != null && data.Entity != null) {
                var player = data.Entity.GetComponent<Player>();

                if (!HurtEnable) return;
                
                if (player != null && player.CouldBeHited) {
                    player.HitedByEnemy(this);
                    return;
                }
            }

            // 空中攻击落地
            if (animator.IsAnimationActive("AirAttack") && data == null) {
                OnAirAttackDownFloor();
            }

            // 与地面碰撞停
            SpeedY = 0;
            physics.ZeroRemainderY();
        }

        private void OnAirAttackDownFloor()
        {
            if (isAttackLanded) return;
            isAttackLanded = true;

            // Dust is placed at the bottom centre of the collider so it sits on the floor being
            // landed on.
            var rect = Physics.Collider.Bounds;
            Vector2 centerBottom = new Vector2(rect.Center.X, rect.Bottom);
            EntityUtils.CreateEffect(ContentUtils.LoadEffectTexture("enemy_land_dust"),
                48, 16, centerBottom, 16);

            // When this animation ends, OnAnimEnd routes it to OnAttackEnd.
            animator.Play("AirAttackLanding", SpriteAnimator.LoopMode.ClampForever);
        
            SoundUtils.PlaySfx("enemy_landing");
        }

        protected override void OnDisAppearStateStart()
        {
            // With physics and animator off, the goblin neither collides nor animates until
            // StartAirAppear turns both back on.
            Physics.Enabled = false;
            Animator.Enabled = false;
            Trail.DisableSpriteTrail();
        }

        private void StartAirAppear()
        {
            // Clears isHited and re-enables hurting so the reappeared goblin starts fresh; a hit
            // during AirAppear sends it to KnockState instead of vanishing again.
            Transform.Position = airAttackPos;
            Animator.Enabled = true;
            Physics.Enabled = true;
            isHited = false;
            HurtEnable = true;

            animator.Play("AirAppear", SpriteAnimator.LoopMode.ClampForever);
            SoundUtils.PlaySfx("goblin_pre_atk");
        }

        private void StartAirAttack()
        {

            // attackStyle must be Air before ChangeState so that OnAttackStateStart picks the
            // AirAttack animation.
            Trail.EnableSpriteTrail();
            attackStyle = AttackStyle.Air;
            stateMachine.ChangeState<AttackState>();

            // 空中攻击状态初始化
            isAttackLanded = false;
        }

        public override void OnHurtTarget(Entity entity)
        {
            
        }
        
        public override bool CouldBeHited => true;

        /// <summary>
        /// A hit during the air attack or while appearing knocks the goblin, and KnockState ends in
        /// death. Any other hit, including one during the normal attack, sends it to DisAppearState
        /// and schedules the reappearance.
        /// </summary>
        protected override void OnHitByAttack(AttackBox attackBox)
        {
            // 如果在攻击且为空中攻击阶段，不能中断攻击
            if (stateMachine.CurrentState is AttackState && attackStyle == AttackStyle.Air
                    || animator.IsAnimationActive("AirAppear")) {
                stateMachine.ChangeState<KnockState>();
                return;
            }

            hp = 99;
            RemoveAttackBox();
            stateMachine.ChangeState<DisAppearState>();

            var player = GameScene.Player;
            var playerRect = player.Physics.Collider.Bounds;
            // Example: with player bounds Left 100, Right 116 and Top 50, Facing 1 gives
            // airAttackPos (92, 18) and Facing -1 gives (124, 18).
            float dirOffx = Facing == -1 ? playerRect.Right + 8 : playerRect.Left - 8;
            airAttackPos = new Vector2(dirOffx, playerRect.Top) + new Vector2(0, -32);
            // The goblin reappears above the player once its vanish effect has played.
            var effectAnimator = EntityUtils.CreateEffect(_ => {
                StartAirAppear();
            }, ContentUtils.LoadRoleTexture("shadow_goblin_disappear"), 
                32, 32, Transform.Position, 10);
            // 初始朝向即玩家，反转取消
            effectAnimator.FlipX = !(Facing == 1);
        }
    }
}
