/*
 * Runs a platformer hero each frame. Update reads the pushed GBAControl input and the state flags
 * held by CatPlayerAttr, then works through jump, slide, attack, vertical speed, horizontal speed,
 * attack-box creation and landing checks before moving the Actor and choosing an animation. Speeds
 * are written through SpeedX and SpeedY and applied in ApplyMovement. Its collision callbacks send
 * contacts on to damage, pickups or a downward-attack bounce. Several SuperTimer windows (coyote,
 * wall jump, buffered landing jump, variable jump) are armed in one check and read in another, so
 * the order of calls in Update matters. While the hero is in a barrel, a separate BarrelPlayer
 * entity carries its position instead.
 */
using System;
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Utils;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using static Nez.Sprites.SpriteAnimator;

namespace QualeLia
{
    public class CatHeroPlayer : Player, IUpdatable, ITriggerListener
    {
        /// <summary>
        /// Facing recorded while clinging to a wall, set each clinging frame in OnWallCliping. Wall
        /// jumps push toward -clipFacing, and the clip attack box is placed on the side away from
        /// the wall.
        /// </summary>
        private int clipFacing = 0;
        /// <summary>
        /// Created in OnAdd. Every Is* state flag consulted below comes from it, and Update
        /// refreshes it first each frame.
        /// </summary>
        private CatPlayerAttr playerAttr;

        /// <summary>
        /// When true, OnAdd enters the intro state and disables input until StopIntroLevel is
        /// called.
        /// </summary>
        public bool IsHideOnAdd = true;
        public bool IsFishingAtStart = false;

        /// <summary>
        /// Updated at the end of ApplyMovement, after both axes have moved.
        /// </summary>
        private ColliderTriggerHelper triggerHelper;

        private SpriteTrail trail;

        /// <summary>
        /// Seconds of hover at the start of a downward attack. StartAttackDown sets it to 2/60
        /// (about 0.033 s) and CheckMovementY counts it down. While it is above zero, vertical
        /// speed is held at 0.
        /// </summary>
        private float freezeTimeOnAttackDown = 0f;
        /// <summary>
        /// Last animator frame seen by CheckCreateAttackBox. A box is spawned only on the tick the
        /// frame changes to the strike frame, not on every tick that frame stays on screen. Ground
        /// and air attacks share it.
        /// </summary>
        private int previousFrame = -1;
        /// <summary>
        /// Base animation chosen by the movement checks (Run, Idle, Fall, Jump). Each branch sets
        /// it only in some cases, so the value carries over between frames until another branch
        /// replaces it.
        /// </summary>
        private string animation = null;

        /// <summary>
        /// Previous frame's ceiling-check result during a slide. CheckSlide uses it to spot the
        /// moment a low ceiling ends.
        /// </summary>
        private bool lastWallAbove = false;

        private GBAControl gbaControl;

        /// <summary>
        /// Coyote window for a normal jump. It must be above zero for CouldNormalJump to pass.
        /// </summary>
        private SuperTimer tJumpGrace;
        /// <summary>
        /// Keeps a wall jump possible for wallJumpCoyoteTime after the hero stops clinging.
        /// </summary>
        private SuperTimer tWallJumpGrace;
        /// <summary>
        /// Buffered jump: armed by a B press in the air that did nothing, and consumed by
        /// CheckLanding on touchdown.
        /// </summary>
        private SuperTimer tLandingJumpGrace;
        /// <summary>
        /// All three grace durations are in seconds, because they are written straight into
        /// SuperTimer.Value.
        /// </summary>
        const float wallJumpCoyoteTime = 0.2f;
        const float landingJumpCoyoteTime = 0.1f;
        const float coyoteTime = 0.1f;

        /// <summary>
        /// While it is above zero and B is held, CheckMovementY keeps vertical speed pinned at
        /// jumpSpeed. Holding B therefore gives a higher jump for up to varJumpTime.
        /// </summary>
        private SuperTimer tVarJump;
        const float varJumpTime = 0.2f;

        /// <summary>
        /// Pixels per second squared. Vertical speed approaches maxFall by gravity*mult*dt each
        /// frame. At 60 fps that is about 13.3 per frame, or 6.7 when the multiplier is halved.
        /// </summary>
        const float gravity = 800f;
        /// <summary>
        /// When |Speed.Y| is at or below this, gravity is halved, which softens the top of a jump.
        /// </summary>
        const float halfGravThreshold = 20f;
        /// <summary>
        /// Negative vertical speeds rise and positive ones fall, as the Speed.Y &gt; 0 falling
        /// checks and the positive maxFall show.
        /// </summary>
        const float jumpSpeed = -160f;
        const float bounceSpeed = -300f;
        const float jumpXboost = 30f;
        /// <summary>
        /// Fixed downward speed while clinging to a wall. OnWallCliping sets it every clinging
        /// frame, overriding that frame's gravity.
        /// </summary>
        const float clipSpeed = 40f;
        const float wallJumpSpeed = 120f;
        /// <summary>
        /// With runAccel 1000, reaching maxRun from rest takes 0.1 s on the ground. In the air the
        /// rate is 800, so it takes 0.125 s.
        /// </summary>
        const float maxRun = 100f;
        const float maxAttackDown = 160f;
        const float maxFall = 400f;
        const float runAccel = 1000f;
        const float runAccelAirMult = 0.8f;
        const float dashBackSpeed = 160f;
        const float dashSpeed = 150f;

        /// <summary>
        /// Latch so a held B starts only one normal jump. It is cleared on any frame where B is not
        /// pressed.
        /// </summary>
        private bool isPressJumping;

        /// <summary>
        /// Runs on unscaled time, so it still expires while Time.TimeScale is changed. Its callback
        /// restores the time scale to 1.
        /// </summary>
        private SuperUnscaleTimer tSpeedTimer;

        /// <summary>
        /// When it expires it calls OnInvinceEnd, which re-enables damage and restores the
        /// collision masks.
        /// </summary>
        private SuperTimer invinceTimer;

        /// <summary>
        /// Hides the base class member with new, so code in this class talks to the animator built
        /// in InitAnimation.
        /// </summary>
        private new SpriteAnimator animator;

        /// <summary>
        /// Reused buffers for GetComponents, cleared before each query so results from an earlier
        /// entity never leak in.
        /// </summary>
        private List<IHurtable> hurtables = new List<IHurtable>();
        private List<IHitabled> hitables = new List<IHitabled>();

        /// <summary>
        /// The hero's current attack box. The normal, clip and dash creators destroy the previous
        /// box first. Each box's OnDestroyEvent clears this reference.
        /// </summary>
        private AttackBox attackBox;

        /// <summary>
        /// Solid the hero is clinging to, taken from FindSolid. It is reset to null whenever the
        /// hero is on the ground.
        /// </summary>
        private Solid clipSolid;

        private bool isDead = false;

        /// <summary>
        /// Set when B was held as the barrel was entered or exited. While the flag is set, that
        /// same press cannot fire the barrel or start a jump. It clears only once B is released.
        /// </summary>
        private bool isJumpDownWhenEnterBarrel = false;
        private bool isJumpDownWhenExitBarrel = false;

        /// <summary>
        /// False while the Hit animation plays. OnAnimEnd sets it, which lets horizontal control
        /// and the animation choice move on.
        /// </summary>
        private bool hitedAnimPlayEnd = false;

        private List<IPickable> pickupList = new List<IPickable>();
        private List<IEnterable> enterables = new List<IEnterable>();

        public GBAControl Control { get { return gbaControl; } }
        public Solid ClipSolid { get { return clipSolid; } }
        public int ClipFacing { get { return clipFacing; } }

        /// <summary>
        /// Slices each "Role/player_" texture into 32-pixel-high frames. The wide animations
        /// (slide, attack, throw, wall attack, down attack) use wider cells. The registered names
        /// must match the CatHeroStates constants used by OnAnimEnd and CheckAndPlayAnimation.
        /// AirAttack reuses the ground attack frames at 10 fps instead of 16.
        /// </summary>
        void InitAnimation()
        {
            String path = "Role/player_";
            int size = 32;
            List<Sprite> empty = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "empty"), size, size);
            List<Sprite> fishing = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "fishing"), size, size);
            List<Sprite> idle = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "idle"), size, size);
            List<Sprite> jump = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "jump"), size, size);
            List<Sprite> falling = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "falling"), size, size);
            List<Sprite> wallclip = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "wallclip"), size, size);
            List<Sprite> run = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "run"), size, size);
            List<Sprite> landing = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "landing"), size, size);
            List<Sprite> slide = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "slide"), 64, size);
            List<Sprite> dash_back = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "dash_back"), size, size);
            List<Sprite> atk = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "atk"), 64, size);
            List<Sprite> throwing = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "throw"), 64, size);
            List<Sprite> wall_atk = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "wall_atk"), 56, size);
            List<Sprite> atk_down = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "atk_down"), 80, size);
            List<Sprite> atk_down_landing = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "atk_down_landing"), 80, size);
            List<Sprite> hit = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "hit"), size, size);
            List<Sprite> dead = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "dead"), size, size);
            List<Sprite> dead_move = Sprite.SpritesFromAtlas(Entity.Scene.Content.LoadTexture(path + "dead_move"), size, size);

            // The animator starts on the first idle frame, so something is drawn before the first
            // Play.
            animator = Entity.AddComponent(new SpriteAnimator(idle[0]));
            animator.Speed = 1f;
            animator.AddAnimation("Empty", empty.ToArray(), 10);
            animator.AddAnimation("Fishing", fishing.ToArray(), 10);
            animator.AddAnimation("Idle", idle.ToArray(), 10);
            animator.AddAnimation("Jump", jump.ToArray(), 10);
            animator.AddAnimation("Fall", falling.ToArray(), 10);
            animator.AddAnimation("WallClip", wallclip.ToArray(), 10);
            animator.AddAnimation("Run", run.ToArray(), 10);
            animator.AddAnimation("Landing", landing.ToArray(), 20);
            animator.AddAnimation("Slide", slide.ToArray(), 10);
            animator.AddAnimation("DashBack", dash_back.ToArray(), 10);
            animator.AddAnimation("Attack", atk.ToArray(), 16);
            animator.AddAnimation("Throw", throwing.ToArray(), 12);
            animator.AddAnimation("ClipAttack", wall_atk.ToArray(), 16);
            animator.AddAnimation("AttackDown", atk_down.ToArray(), 10);
            animator.AddAnimation("AttackDownLanding", atk_down_landing.ToArray(), 10);
            animator.AddAnimation("AirAttack", atk.ToArray(), 10);
            animator.AddAnimation("Hit", hit.ToArray(), 10);
            animator.AddAnimation("Dead", dead_move.ToArray(), 10);

            // Completion events are sent on to the attribute object and to the per-state handling
            // in OnAnimEnd.
            animator.OnAnimationCompletedEvent += OnAnimEnd;

            // In Nez lower render layers draw on top, so the hero at -50 draws over its trail at
            // -45.
            animator.RenderLayer = -50;
        }

        /// <summary>
        /// The timers are added as entity components, so the entity ticks them. Code here only sets
        /// or clears their Value.
        /// </summary>
        void InitTimer()
        {
            tJumpGrace = new SuperTimer();
            tWallJumpGrace = new SuperTimer();
            tLandingJumpGrace = new SuperTimer();
            tVarJump = new SuperTimer();
            tSpeedTimer = new SuperUnscaleTimer(() =>
            {
                Time.TimeScale = 1f;
            });
            Entity.AddComponent(tJumpGrace);
            Entity.AddComponent(tWallJumpGrace);
            Entity.AddComponent(tLandingJumpGrace);
            Entity.AddComponent(tVarJump);
            Entity.AddComponent(tSpeedTimer);
            invinceTimer = Entity.AddComponent(new SuperTimer(OnInvinceEnd));
        }

        /// <summary>
        /// With hp at 1, the first OnHit brings it to 0 and takes the death branch, not knockback.
        /// When GameConfig.IsInvincible is set, the hero starts unable to be hit.
        /// </summary>
        void InitData()
        {
            couldBeHited = true;
            if (GameConfig.IsInvincible)
            {
                couldBeHited = false;
            }
            hp = 1;
        }

        /// <summary>
        /// InitTrail, called later from OnAdd, needs the animator built here, so OnInit must run
        /// before OnAdd.
        /// </summary>
        protected override void OnInit()
        {
            InitAnimation();
            InitTimer();
            InitData();
        }

        private void InitControl()
        {
            gbaControl = new GBAControl();
            SetupInput();
        }

        /// <summary>
        /// Physics must be an Actor already on the entity. The layer masks, trail and wall-clip
        /// particle all use it or the animator.
        /// </summary>
        protected override void OnAdd()
        {
            InitControl();
            playerAttr = new CatPlayerAttr(this);

            triggerHelper = new ColliderTriggerHelper(Entity);
            physics = Entity.GetComponent<Actor>();
            InitLayerMask();
            InitWallClipingParticle();
            InitTrail();
            GravityEnable = true;

            if (IsHideOnAdd) StartIntroLevel();
      
            if (IsFishingAtStart) playerAttr.StartFishing();
        }

        public void StartIntroLevel()
        {
            playerAttr.StartIntroLevel();
            // Input stays off until StopIntroLevel turns it back on.
            Control.Enabled = false;
        }

        public void StopIntroLevel()
        {
            playerAttr.StopIntroLevel();
            Control.Enabled = true;
        }

        /// <summary>
        /// The trail copies the hero animator's sprite. It starts disabled, and OnStartDashBack
        /// turns it on.
        /// </summary>
        void InitTrail()
        {
            trail = Entity.AddComponent(new SpriteTrail(animator));

            trail.RenderLayer = -45;
            trail.SetMaxSpriteInstances(120);
            trail.SetMinDistanceBetweenInstances(0.2f);
            trail.SetFadeDuration(0.1f);
            trail.DisableSpriteTrail(false);
        }

        /// <summary>
        /// SetFlagExclusive first clears the mask to a single layer, then SetFlag adds more. The
        /// hero ends up on the Hero layer, colliding with enemies, enemy attack boxes, enemy
        /// weapons and interact items.
        /// </summary>
        void InitLayerMask()
        {
            Flags.SetFlagExclusive(ref physics.Collider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.Hero));
            Flags.SetFlagExclusive(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Enemy));
            Flags.SetFlag(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.EnemyAtkBox));
            Flags.SetFlag(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.EnemyWeapon));
            Flags.SetFlag(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
        }

        /**
         * when player knockback from enemy, cases both char object collision and weapon collision
         * set player collider to not collides with enemy layer to avoid recollision
         * */
        void SetKnockBackLayerMask()
        {
            // Leaves only InteractItem, so enemies and their weapons stop producing collisions
            // during knockback. OnInvinceEnd restores the full mask through InitLayerMask.
            Flags.SetFlagExclusive(ref physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
        }

        /// <summary>
        /// time is in seconds on invinceTimer. Damage stays off until OnInvinceEnd runs.
        /// </summary>
        public void StartInvince(float time)
        {
            playerAttr.StartInvince();
            couldBeHited = false;
            invinceTimer.Value = time;
        }

        protected void OnInvinceEnd()
        {
            playerAttr.EndInvince();
            couldBeHited = true;
            InitLayerMask();
        }

        /// <summary>
        /// Throw and AirAttack completions end those states. Hit completion releases horizontal
        /// control. Dead completion spawns the death effect and notifies the scene, then destroys
        /// this entity.
        /// </summary>
        void OnAnimEnd(string animName)
        {
            Debug.Log("OnAnimationCompletedEvent: " + animName);
            playerAttr.OnAnimEnd(animName);
            switch (animName)
            {
                case CatHeroStates.Throw:
                    playerAttr.StopThrowAttack();
                    break;
                case CatHeroStates.AirAttack:
                    StopAirAttack();
                    break;
                case CatHeroStates.Hit:
                    hitedAnimPlayEnd = true;
                    break;
                case CatHeroStates.Dead:
                    OnDeadAnimEnd();
                    Entity.Destroy();
                    break;
            }
        }

        /// <summary>
        /// Pairs with SetupInput, which pushed this hero's control. Popping here keeps the
        /// controller stack balanced when the component is removed.
        /// </summary>
        public override void OnRemovedFromEntity()
        {
            ControllerService controllerService = Core.GetGlobalManager<ControllerService>();
            controllerService.PopController();
        }

        protected override void SetupInput()
        {
            ControllerService controllerService = Core.GetGlobalManager<ControllerService>();
            controllerService.PushController(gbaControl);
        }

        /// <summary>
        /// A second hit while isHited is set is ignored. entity may be null, as when a barrel
        /// flight dies.
        /// </summary>
        public override void OnHit(Nez.Entity entity)
        {
            if (isHited) return;

            if (entity != null)
            {
                Debug.Log("Player OnHit By: " + entity.Name);
            }

            hp--;
            playerAttr.OnHit();
            PadVibrateUtils.VibrateBig();

            isHited = true;

            hitedAnimPlayEnd = false;
            // Example: with hp 2, a hit leaves 1 and knocks the hero back. With the default hp 1,
            // it leaves 0 and starts death once, guarded by isDead.
            if (hp > 0)
            {
                OnKnockBack();
            }
            else
            {
                if (!isDead)
                {
                    isDead = true;
                    OnDeadStart();
                }


            }
        }

        /// <summary>
        /// Input and physics are disabled so the body stays put while the Dead animation plays. The
        /// music stops and the death sound plays.
        /// </summary>
        void OnDeadStart()
        {
            gbaControl.Enabled = false;
            Physics.Enabled = false;

            SoundUtils.StopSong();
            SoundUtils.PlaySfx(CatAudioNames.cat_dead, true);
        }

        /// <summary>
        /// The effect's end callback, OnDeadEffectEnd, restarts the scene, so the restart waits
        /// until the effect finishes.
        /// </summary>
        void OnDeadAnimEnd()
        {
            CameraUtils.ShakeNormal();
            EntityUtils.CreateEffect(OnDeadEffectEnd, ContentUtils.LoadEffectTexture("player_dead_effect"), 32, 32, Entity.Position, 10);
            LevelScene levelScene = Core.Scene as LevelScene;
            levelScene.OnPlayerDead(Entity.Position);
        }

        public override void ForceDie()
        {
            (Core.Scene as GameScene)?.Restart();
        }

        /// <summary>
        /// A slide that lands a hit becomes a slide-fall. The collider returns to normal size and
        /// the hero pops up at jumpSpeed. Input stays disabled until CheckMovementX sees
        /// SlideFallCounter reach zero.
        /// </summary>
        public override void OnAttackTarget(AttackBox atkBox)
        {
            if (playerAttr.IsSliding)
            {
                playerAttr.StopSlide();
                OnSlideEnd();

                playerAttr.StartSlideFall();
                SpeedY = jumpSpeed;

                gbaControl.Enabled = false;
            }
        }

        public override void ToggleInput(bool flag)
        {
            gbaControl.Enabled = flag;
        }

        public override void ToggleVisible(bool flag)
        {
            animator.Enabled = flag;
        }

        void OnDeadEffectEnd(string animName)
        {
            (Core.Scene as GameScene)?.Restart();
        }

        /// <summary>
        /// The hero is pushed away from where it faces and upward. For example, Facing 1 gives
        /// SpeedX -120 and SpeedY -120. The hurt timer runs 1 s, while invincibility and the red
        /// flash run 3 s, and enemy collisions stay masked off for that time.
        /// </summary>
        void OnKnockBack()
        {
            float speedX = -1 * Facing * 120f;
            SpeedY = -120f;
            SpeedX = speedX;
            float knockBackTimer = 3f;

            float hurtDuring = 1f;
            CameraUtils.ShakeNormal();
            hurtTimer.Value = hurtDuring;
            StartInvince(knockBackTimer);
            ShineRed(knockBackTimer);
            SetKnockBackLayerMask();
        }

        /// <summary>
        /// Blocked during slide, wall jump, landing and air attack. Otherwise it depends only on
        /// the coyote window.
        /// </summary>
        private bool CouldNormalJump()
        {
            if (playerAttr.IsSliding || playerAttr.IsWallJumping || playerAttr.IsLanding || playerAttr.IsAirAttacking)
                return false;
            if (tJumpGrace.Value > 0)
                return true;
            return false;
        }

        private bool CouldDashBack()
        {
            return false;
        }

        /// <summary>
        /// A slide needs the ground and no attack in progress.
        /// </summary>
        private bool CouldSlide()
        {
            if (!playerAttr.IsOnGround)
                return false;
            if (playerAttr.IsAttacking)
                return false;
            return true;
        }

        private bool CouldThrowAttack()
        {
            return false;
        }

        /// <summary>
        /// Allowed in the air while clinging and not already wall-jumping, or within the wall grace
        /// window. The caller in CheckJumping also requires the grace window, which OnWallCliping
        /// refreshes on every clinging frame.
        /// </summary>
        private bool CouldWallJump()
        {
            if (playerAttr.IsOnGround)
                return false;
            if (playerAttr.IsWallCliping && !playerAttr.IsWallJumping)
                return true;
            if (tWallJumpGrace.Value > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Grounded state is sampled after playerAttr.Update and saved at the end through
        /// TempSaveOnGround, so next frame IsLastGround compares against this frame. The order sets
        /// speeds first, then moves, then picks the animation last so state-driven overrides win.
        /// CheckMovementY runs before CheckMovementX, so the Speed.Y &gt; 0 tests in CheckMovementX
        /// already include this frame's gravity step.
        /// </summary>
        public void Update()
        {
            playerAttr.Update();
            bool isOnGround = playerAttr.IsOnGround;
            if (!playerAttr.IsEnterBarrel)
            {
                CheckOutOfLevel();
                CheckJumping();
                CheckSlide();
                CheckAttacking();
                CheckMovementY(); //此行代码必须在CheckSlide之后，因为需要知道斜坡状态
                CheckMovementX();
                CheckCreateAttackBox();
                CheckLanding();
                ApplyMovement();
                CheckAndPlayAnimation(animation);
            }
            else
            {
                // Inside a barrel the hero neither moves nor animates. Only the fire button is
                // watched.
                CheckBarrelInput();
            }
            playerAttr.TempSaveOnGround(isOnGround);
        }

        /// <summary>
        /// If B was held on entry, each frame just waits for it to be released. After that, a fresh
        /// B press fires the barrel once, and IsExitingBarrel blocks repeat firing.
        /// </summary>
        private void CheckBarrelInput()
        {
            if (isJumpDownWhenEnterBarrel)
            {
                isJumpDownWhenEnterBarrel = gbaControl.IsBtnBDown();
            }
            else
            {
                bool isBtnB = gbaControl.IsBtnBJustPressed();
                if (isBtnB)
                {
                    if (!playerAttr.IsExitingBarrel)
                        OnExitingBarrel();
                }
            }
        }

        /// <summary>
        /// A margin of one body height is added to the camera bounds. With gravity down, a
        /// 14-pixel-high collider is out when its bottom passes the camera bottom plus 14. With
        /// gravity inverted, the top edge is checked against the camera top instead.
        /// </summary>
        private void CheckOutOfLevel()
        {
            RectangleF bounds = physics.Collider.Bounds;
            CameraFollow cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
            Rectangle cameraBound = cameraFollow.Bounds;
            bool isOutOfLevel = Physics.GravityDir == 1 ? bounds.Bottom > cameraBound.Bottom + bounds.Height : bounds.Top < cameraBound.Top - bounds.Height;
            if (isHited) return;
            if (!isOutOfLevel) return;
            // Example: with hp 1 the count drops to 0, which is not below zero. isHited is set and
            // the out-of-level path runs. The scene's death path needs hp to drop below zero.
            hp--;
            if (hp < 0)
            {
                isDead = true;
            }
            else
            {
                isHited = true;
            }
            // The hero is hidden and frozen, and later frames return early because isHited is set.
            animator.Enabled = false;
            physics.Enabled = false;
            GravityEnable = false;
            LevelScene levelScene = Core.Scene as LevelScene;
            if (!isDead)
            {
                OnDeadStart();
                levelScene.OnPlayerOutOfLevel(Entity.Position, Physics.GravityDir);
            }
            else
            {
                levelScene.OnPlayerDead(Entity.Position);
            }
        }

        /// <summary>
        /// Runs before the speed checks, so any jump speed set here is the starting point for
        /// CheckMovementY's gravity and variable-jump handling.
        /// </summary>
        protected void CheckJumping()
        {
            Vector2 moveDir = gbaControl.DirectionValue;

            //添加平台跳跃
            if (playerAttr.IsOnGround && Speed.Y > 0)
            {
                // The window is refreshed only while grounded with a positive (downward) vertical
                // speed. It then lasts coyoteTime (0.1 s) after the ground is left.
                tJumpGrace.Value = coyoteTime;
            }

            //最小跳跃距离（只能向上+阻挡足矣，不能平行+阻挡升力不足）
            if (gbaControl.IsBtnBReleased())
            {
                tJumpGrace.Clear();
                tVarJump.Clear();
            }

            if (gbaControl.IsBtnLPressed())
            {
                if (playerAttr.IsOnGround && !playerAttr.IsDashBacking)
                {
                    if (CouldDashBack())
                    {
                        OnStartDashBack();
                        playerAttr.StartDashBack();
                    }
                }
            }

            //只要跳了，就不会掉进展了
            if (isJumpDownWhenExitBarrel)
            {
                isJumpDownWhenExitBarrel = gbaControl.IsBtnBDown();
            }
            else if (gbaControl.IsBtnBPressed())
            {
                // Records whether this press produced any action. If none did, the press is kept
                // as a buffered landing jump.
                bool isStartJumped = false;
                // Down plus B on the ground starts a slide instead of a jump.
                if (playerAttr.IsOnGround && gbaControl.DirectionValue.Y > 0)
                {
                    if (CouldSlide())
                    {
                        if (!playerAttr.IsSliding)
                        {
                            playerAttr.StartSlide();
                            OnStartSlide();
                            isStartJumped = true;
                        }

                    }
                }
                if (CouldWallJump())
                //爬墙、意外结束了的WallJump
                {
                    if (tWallJumpGrace.Value > 0)
                    {
                        // Pushes off and away from the wall. For example, clipFacing 1 gives
                        // SpeedX -120, Facing -1 and a flipped sprite. varJumpTime is also
                        // started, so holding B extends the rise.
                        SpeedY = -120f;
                        SpeedX = -1 * clipFacing * wallJumpSpeed;

                        tJumpGrace.Clear();
                        tWallJumpGrace.Clear();
                        tVarJump.Value = varJumpTime;

                        Facing = -clipFacing;
                        animator.FlipX = Facing == -1;

                        playerAttr.StartWallJump();
                        OnStartWallJump();

                        isStartJumped = true;
                    }
                }
                // isPressJumping ensures a held B starts only one jump.
                if (CouldNormalJump())
                {
                    if (!isPressJumping)
                    {
                        if (tJumpGrace.Value > 0)
                        {
                            StartJump(moveDir);
                            isPressJumping = true;
                            isStartJumped = true;
                        }
                    }
                }
                // Arms a 0.1 s buffer, so a press just before touchdown jumps on landing through
                // CheckLanding.
                if (!isStartJumped && !isPressJumping)
                {
                    tLandingJumpGrace.Value = landingJumpCoyoteTime;
                }
            }
            else
            {
                isPressJumping = false;
            }
        }

        /// <summary>
        /// A landing is a downward speed, not grounded last frame, and grounded now. If a buffered
        /// press is pending, a jump starts instead of the landing state. The whole check is skipped
        /// during an air attack.
        /// </summary>
        protected void CheckLanding()
        {
            bool isOnGround = playerAttr.IsOnGround;
            if (!playerAttr.IsAirAttacking)
            {
                if (Speed.Y > 0 && !playerAttr.IsLastGround && isOnGround)
                {
                    if (tLandingJumpGrace.Value > 0)
                    {
                        Vector2 moveDir = gbaControl.DirectionValue;
                        StartJump(moveDir);
                        return;
                    }
                    playerAttr.StartLanding();
                    OnStartLanding();
                }
            }
        }

        /// <summary>
        /// A zero input keeps the current facing.
        /// </summary>
        private void UpdateFacingFromMoveDir(float moveX)
        {
            if (moveX < 0)
            {
                Facing = -1;
                animator.FlipX = true;
            }
            else if (moveX > 0)
            {
                Facing = 1;
                animator.FlipX = false;
            }
        }

        /// <summary>
        /// Priority runs slide, then slide-fall, then dash-back, then normal control. Normal
        /// control eases Speed.X toward input*maxRun. Example at 60 fps on the ground: 0 → 16.7 →
        /// 33.3, reaching 100 after six frames. In the air each step is 13.3.
        /// </summary>
        protected void CheckMovementX()
        {
            Vector2 moveDir = gbaControl.DirectionValue;
            bool isOnGround = playerAttr.IsOnGround;

            if (playerAttr.IsSliding)
            {
                UpdateFacingFromMoveDir(moveDir.X);
                SpeedX = Facing * dashSpeed;
            }
            else if (playerAttr.IsSlidingFall)
            {
                // When the slide-fall counter runs out, input is handed back, undoing the disable
                // from OnAttackTarget.
                if (playerAttr.SlideFallCounter <= 0)
                {
                    playerAttr.StopSlideFall();
                    gbaControl.Enabled = true;
                }
                else
                {
                    SpeedX = Facing * -1 * dashSpeed;
                }
            }
            else if (playerAttr.IsDashBacking)
            {
                SpeedX = -1 * Facing * dashBackSpeed;
            }
            else
            {
                // While the Hit animation plays, Speed.X is left alone so knockback drift
                // continues.
                if (isHited && !hitedAnimPlayEnd) return;
                if (playerAttr.IsAirAttacking && isOnGround)
                {
                    SpeedX = 0;
                }
                else if (playerAttr.IsAttackDown && !isOnGround)
                {
                    SpeedX = 0;
                }
                else
                {
                    float accel = runAccel;
                    if (!isOnGround)
                        accel *= runAccelAirMult;
                    if (moveDir.X < 0)
                    {
                        // Speed.Y > 0 here means gravity was just added while the hero stands, so
                        // Run is chosen only on the ground.
                        if (isOnGround && Speed.Y > 0)
                            animation = CatHeroStates.Run;

                        if (CouldTurnAround())
                        {
                            Facing = -1;
                            animator.FlipX = true;
                        }
                        // During a wall jump, horizontal speed stays locked to the push-away value
                        // whatever the input.
                        if (playerAttr.IsWallJumping)
                        {
                            SpeedX = -1 * clipFacing * wallJumpSpeed;
                        }
                        else
                            SpeedX = Nez.Mathf.Approach(Speed.X, moveDir.X * maxRun, accel * Time.DeltaTime);
                    }
                    else if (moveDir.X > 0)
                    {
                        if (isOnGround && Speed.Y > 0)
                            animation = CatHeroStates.Run;

                        if (CouldTurnAround())
                        {
                            Facing = 1;
                            animator.FlipX = false;
                        }
                        if (playerAttr.IsWallJumping)
                            SpeedX = -1 * clipFacing * wallJumpSpeed;
                        else
                            SpeedX = Nez.Mathf.Approach(Speed.X, moveDir.X * maxRun, accel * Time.DeltaTime);
                    }
                    else
                    {
                        if (playerAttr.IsWallJumping)
                        {
                            SpeedX = -1 * clipFacing * wallJumpSpeed;
                        }
                        else
                        {
                            // When hit, Speed.X is not zeroed, so the knockback drift continues
                            // even with no input.
                            if (!isHited)
                            {
                                SpeedX = 0;
                            }
                        }
                        if (isOnGround && Speed.Y > 0) animation = CatHeroStates.Idle;
                    }
                }
            }

        }

        /// <summary>
        /// Either the apex test or a falling air attack halves gravity. Example: |Speed.Y| 15 gives
        /// a 400 pull, so one 60 fps frame changes speed by about 6.7. At 30 the full 13.3 applies.
        /// </summary>
        protected void CheckMovementY()
        {
            Vector2 moveDir = gbaControl.DirectionValue;
            bool isOnGround = playerAttr.IsOnGround;

            float mult = 1f;
            if (System.Math.Abs(Speed.Y) <= halfGravThreshold)
            {
                mult = 0.5f;
            }
            if (playerAttr.IsAirAttacking && Speed.Y > 0)
            {
                mult = 0.5f;
            }
            if (playerAttr.IsSliding)
            {
                tVarJump.Clear();
                tJumpGrace.Clear();
            }
            // With gravity disabled, vertical speed is held at zero, and ApplyMovement skips the Y
            // move.
            if (GravityEnable)
                SpeedY = Nez.Mathf.Approach(Speed.Y, maxFall, gravity * mult * Time.DeltaTime);
            else
                SpeedY = 0;

            // The down attack first hovers for the freeze time, then drops at a fixed 160,
            // ignoring gravity.
            if (playerAttr.IsAttackDown)
            {
                if (freezeTimeOnAttackDown > 0)
                {
                    //hover 一会
                    SpeedY = 0;
                }
                else
                {
                    SpeedY = maxAttackDown;
                }
            }

            //Jump Hold From Celeste
            if (tVarJump.Value > 0)
            {
                if (gbaControl.IsBtnBPressed())
                    SpeedY = jumpSpeed;
                else
                    tVarJump.Clear();
            }

            //处理角色动画以及墙跳
            if (!isOnGround)
            {
                // Probes one pixel ahead in the facing direction. Clinging starts only while
                // falling and while pressing toward a solid or a tile wall on that side.
                Vector2 checkPos = new Vector2(Facing, 0);
                int inputSign = System.Math.Sign(moveDir.X);
                bool inputSignEqualFacing = inputSign == Facing;

                bool isCheckSolid = physics.CheckSolid(checkPos);
                bool isCheckTileMapLeftRight = physics.CheckTileMapLeftRight(checkPos);

                if (Speed.Y > 0)
                {
                    if (inputSignEqualFacing && (isCheckSolid || isCheckTileMapLeftRight))
                    {
                        if (!playerAttr.IsWallCliping)
                        {
                            playerAttr.StartWallClip();
                            OnStartWallCliping();
                        }
                        OnWallCliping();

                        // Keeps the first solid found at the probe.
                        if (isCheckSolid)
                            clipSolid = physics.FindSolid(checkPos)[0];
                    }
                }

                //Jump & Fall
                if (!playerAttr.IsAirAttacking && !playerAttr.IsWallCliping)
                {
                    animation = Speed.Y > 0 ? CatHeroStates.Fall : CatHeroStates.Jump;
                }
                if (playerAttr.IsAirAttackEndFalling && !playerAttr.IsWallCliping)
                {
                    animation = Speed.Y > 0 ? CatHeroStates.Fall : CatHeroStates.Jump;
                }
            }
            else
            {
                // Touching the ground always ends a wall clip.
                playerAttr.StopWallClip();
                clipSolid = null;
            }

            // Counted down after use, so the hover lasts about two frames at 60 fps.
            if (freezeTimeOnAttackDown > 0) freezeTimeOnAttackDown -= Nez.Time.DeltaTime;
        }

        /// <summary>
        /// Nothing new starts while an attack is running. In the air, clinging leads to a clip
        /// attack, down plus A to a down attack, and A otherwise to an air attack unless a down
        /// attack or its landing is active.
        /// </summary>
        private void CheckAttacking()
        {
            if (playerAttr.IsAttacking) return;

            if (System.Math.Sign(gbaControl.DirectionValue.Y) == -1 && gbaControl.IsBtnAPressed())
            {
                if(CouldThrowAttack())
                {
                    StartThrowAttack();
                    return;
                }
            }

            bool isOnGround = playerAttr.IsOnGround;

            if (isOnGround)
            {
                // A ground attack needs its cooldown expired, an A press and a downward vertical
                // speed.
                if (playerAttr.GroundAttackCoolDownCounter <= 0 && gbaControl.IsBtnAPressed() && Speed.Y > 0)
                    StartGroundAttack();
            }
            else
            {
                if (playerAttr.IsWallCliping)
                {
                    if (gbaControl.IsBtnAPressed())
                    {
                        if (!playerAttr.IsClipAttacking && !isDead)
                        {
                            StartClipAttack();
                        }
                    }

                }
                else
                {
                    //向下攻击
                    if (System.Math.Sign(gbaControl.DirectionValue.Y) == 1)
                    {
                        if (!playerAttr.IsAirAttacking)
                        {
                            if (gbaControl.IsBtnAPressed())
                            {
                                if (playerAttr.CouldAttackDown() && !playerAttr.IsAttackDown)
                                    StartAttackDown();
                            }
                        }
                    }
                    else
                    {
                        if (!playerAttr.IsAttackDown && !playerAttr.IsAttackDownLanding)
                        {
                            if (gbaControl.IsBtnAPressed())
                                StartAirAttack();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The box spawns on the first tick the animator changes onto AttackFrame.Do, comparing
        /// against previousFrame. Ground boxes live 0.2 s and air boxes 0.4 s. Dead heroes spawn
        /// none.
        /// </summary>
        private void CheckCreateAttackBox()
        {
            if (isDead) return;
            if (playerAttr.IsGroundAttacking)
            {
                if (animator.IsAnimationActive(CatHeroStates.Attack))
                {
                    if (!(animator.CurrentFrame == previousFrame))
                    {
                        if (animator.CurrentFrame == (int)AttackFrame.Do)
                        {
                            CreateNormalAtkBox(0.2f);
                        }
                    }
                    previousFrame = animator.CurrentFrame;
                }
            }
            if (playerAttr.IsAirAttacking)
            {
                if (animator.IsAnimationActive(CatHeroStates.AirAttack))
                {
                    if (!(animator.CurrentFrame == previousFrame))
                    {
                        if (animator.CurrentFrame == (int)AttackFrame.Do)
                        {
                            CreateNormalAtkBox(0.4f);
                        }
                    }
                    previousFrame = animator.CurrentFrame;
                }
            }
        }

        /// <summary>
        /// The parameter starts as the base movement animation. Each later check overrides the
        /// earlier ones, so fishing beats intro, which beats hit and dead, which beat wall clip,
        /// and so on down the list.
        /// </summary>
        protected void CheckAndPlayAnimation(string animation)
        {
            if (playerAttr.IsSliding)
            {
                animation = CatHeroStates.Slide;
            }
            if (playerAttr.IsSlidingFall)
            {
                animation = CatHeroStates.Fall;
            }
            if (playerAttr.IsDashBacking)
            {
                animation = CatHeroStates.DashBack;
            }
            // These SpeedX resets happen after this frame's ApplyMovement. They set the value that
            // next frame's CheckMovementX starts from.
            if (playerAttr.isThrowAttacking)
            {
                SpeedX = 0;
                animation = CatHeroStates.Throw;
            }
            if (playerAttr.IsGroundAttacking)
            {
                SpeedX = 0;
                animation = CatHeroStates.Attack;
            }
            if (playerAttr.IsLanding)
            {
                SpeedX = 0;
                animation = CatHeroStates.Landing;
            }
            if (playerAttr.IsAirAttacking)
            {
                animation = CatHeroStates.AirAttack;
            }
            if (playerAttr.IsAttackDown)
            {
                animation = CatHeroStates.AttackDown;
            }
            if (playerAttr.IsAttackDownLanding)
            {
                animation = CatHeroStates.AttackDownLanding;
            }
            if (playerAttr.IsWallCliping)
            {
                if (playerAttr.IsClipAttacking)
                    animation = CatHeroStates.ClipAttack;
                else
                    animation = CatHeroStates.WallClip;
            }
            if (isHited)
            {
                if (!hitedAnimPlayEnd)
                {
                    animation = CatHeroStates.Hit;
                }
                if (isDead)
                    animation = CatHeroStates.Dead;
            }
            if (playerAttr.IsIntroLevel)
            {
                animation = CatHeroStates.Empty;
            }
            if (playerAttr.IsFishing)
            {
                animation = CatHeroStates.Fishing;
            }
            if (animation != null)
            {
                // An animation restarts only when a different one is asked for, or when the
                // current one has completed. One-shot states use ClampForever so they hold their
                // last frame.
                if (!animator.IsAnimationActive(animation) || animator.AnimationState == State.Completed)
                {
                    Debug.Log("animation: " + animation);
                    if (animation.Equals(CatHeroStates.Landing) || animation.Equals(CatHeroStates.Attack) || animation.Equals(CatHeroStates.Dead) || animation.Equals(CatHeroStates.AirAttack) || animation.Equals(CatHeroStates.AttackDownLanding) || animation.Equals(CatHeroStates.ClipAttack) || animation.Equals(CatHeroStates.Throw) || animation.Equals(CatHeroStates.Hit))
                    {
                        animator.Play(animation, LoopMode.ClampForever);
                    }
                    else
                        animator.Play(animation);
                }
            }
        }

        /// <summary>
        /// The move along X is skipped when the hero faces a level edge it already touches. Its
        /// centre is then clamped to half a collider width inside the level. Example: level left 0
        /// and width 12 keeps Position.X at 6 or more.
        /// </summary>
        protected void ApplyMovement()
        {
            if (isDead) return;
            RectangleF bounds = physics.Collider.Bounds;
            Rectangle levelBound = GameScene.LevelBound;

            //Move X
            //Fix Bug: Playload Into Wall When Run To Left Wall
            bool checkMove = !(Facing == -1 && bounds.Left <= levelBound.Left) && !(Facing == 1 && bounds.Right >= levelBound.Right);
            if (checkMove)
                physics.MoveX(Speed.X * Time.DeltaTime, OnCollideX);

            Vector2 newPos = Transform.Position;
            newPos.X = Mathf.Clamp(newPos.X, levelBound.Left + bounds.Width / 2, levelBound.Right - bounds.Width / 2);
            Transform.Position = newPos;

            //实现边界墙壁挤压效果
            if (levelBound.Left > bounds.Left)
            {
                // If the collider still sticks out past the left bound, it is moved back in with
                // Squish as the collision handler.
                float diff = levelBound.Left - bounds.Left;
                physics.MoveX(diff, physics.Squish);
            }

            //Move Y
            if (GravityEnable)
            {
                float speed = Speed.Y * Nez.Time.DeltaTime;
                physics.MoveY(speed, OnCollideY);
            }

            // Trigger checks run after both moves, so they see the final position for this frame.
            triggerHelper?.Update();
        }

        /// <summary>
        /// Turning is blocked during ground and air attacks, so a swing keeps its direction.
        /// </summary>
        bool CouldTurnAround()
        {
            //也许角色可以在地面攻击防止转身，爬墙攻击防止翻转
            if (playerAttr.IsGroundAttacking || playerAttr.IsAirAttacking)
                return false;
            //防止墙跳时转身导致速度反向
            if (playerAttr.IsWallJumping)
                return false;

            return true;
        }

        void OnStartWallJump()
        {
            playerAttr.StopWallClip();
            // The dust sits 8 pixels inside the collider on the wall side and is mirrored when the
            // wall is on the left.
            float effectPosX = (clipFacing == 1 ? physics.Collider.Bounds.Right - 8 : physics.Collider.Bounds.Left + 8);
            Vector2 effectPos = new Vector2(effectPosX, physics.Collider.Bounds.Center.Y);
            Entity entity = EntityUtils.CreateEffect(
                ContentUtils.LoadRoleTexture("player_wall_jump_dust"),
                16, 32, effectPos, 16);
            
            var spriteAnim = entity.GetComponent<SpriteAnimator>();
            spriteAnim.RenderLayer = -50;
            spriteAnim.FlipX = clipFacing == -1;

            SoundUtils.PlaySfx(CatAudioNames.cat_jump, true);
        }

        /// <summary>
        /// All jump grace windows are cleared so one press cannot jump twice, and the variable-jump
        /// window opens. The horizontal boost is added to the current speed, for example +30 when
        /// holding right. The feet dust is mirrored vertically under inverted gravity.
        /// </summary>
        void StartJump(Vector2 moveDir)
        {
            playerAttr.StartJump();

            tJumpGrace.Clear();
            tVarJump.Value = varJumpTime;
            tJumpGrace.Clear();
            tLandingJumpGrace.Clear();
            SpeedY = jumpSpeed;
            SpeedX += jumpXboost * moveDir.X;
            Collider col = physics.Collider;
            

            Entity entity = EntityUtils.CreateEffect(
                ContentUtils.LoadRoleTexture("player_jump_dust"),
                32, 16, new Vector2(col.Bounds.Center.X, col.Bounds.Bottom - 6), 12);
            var sprite = entity.GetComponent<SpriteAnimator>();
            sprite.FlipY = physics.GravityDir == -1;

            SoundUtils.PlaySfx(CatAudioNames.cat_jump, true);
        }

        void OnStartLanding()
        {
            // No dust or sound while the hero is hidden, such as after leaving a barrel or falling
            // out of the level.
            if (!animator.Enabled) return;

            Collider col = physics.Collider;
            Entity entity = EntityUtils.CreateEffect(
                ContentUtils.LoadRoleTexture("player_land_dust"),
                48, 16, new Vector2(col.Bounds.Center.X, col.Bounds.Bottom - 6), 12);
            var sprite = entity.GetComponent<SpriteAnimator>();
            sprite.RenderLayer = -50;
            if (physics.GravityDir == -1) sprite.FlipY = true;

            SoundUtils.PlaySfx(CatAudioNames.cat_landing, true);
        }

        void OnStartDashBack()
        {
            trail.EnableSpriteTrail();
        }

        public void OnStopDashBack()
        {
            trail.DisableSpriteTrail();
        }

        /// <summary>
        /// Lives on its own entity, so OnWallCliping moves it to the hero each frame.
        /// </summary>
        private Nez.Sprites.SpriteAnimator clipParticleAnimator;

        /// <summary>
        /// The dust entity is built once and left disabled. Clinging shows it, and
        /// OnStopWallCliping hides it again.
        /// </summary>
        void InitWallClipingParticle()
        {
            Entity entity = Core.Scene.CreateEntity("wallclipParticle");
            List<Sprite> sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("player_wallclip_dust"), 32, 32);
            var spriteAnim = entity.AddComponent(new Nez.Sprites.SpriteAnimator());
            spriteAnim.AddAnimation("Idle", sprites.ToArray(), 10f);
            spriteAnim.Play("Idle");
            spriteAnim.RenderLayer = -50;

            entity.Enabled = false;
            spriteAnim.Stop();
            clipParticleAnimator = spriteAnim;
        }

        void OnStartWallCliping()
        {

        }

        /// <summary>
        /// Runs every clinging frame. It sets the slide-down speed, clears the normal-jump window
        /// so only a wall jump can fire, and refreshes the 0.2 s wall-jump window so a jump still
        /// works just after letting go.
        /// </summary>
        void OnWallCliping()
        {
            clipParticleAnimator.Transform.Position = Entity.Position;
            clipParticleAnimator.Entity.Enabled = true;
            clipParticleAnimator.FlipX = clipFacing == -1;
            if (!clipParticleAnimator.IsAnimationActive("Idle"))
                clipParticleAnimator.Play("Idle");

            clipFacing = Facing;
            SpeedY = clipSpeed;
            tJumpGrace.Clear();
            tWallJumpGrace.Value = wallJumpCoyoteTime;
        }

        public void OnStopWallCliping()
        {
            clipParticleAnimator.Stop();
            clipParticleAnimator.Entity.Enabled = false;
        }

        void OnStartSlide()
        {
            SetSlideCollider();

            lastWallAbove = false;
        }

        /// <summary>
        /// A slide ends when its counter has run out and no ceiling lies 2 pixels above. It also
        /// ends when a low ceiling ends partway through, or when the hero has been airborne for two
        /// frames in a row. Under a low ceiling the slide keeps going past its counter, so the hero
        /// is not stood up into the ceiling.
        /// </summary>
        protected void CheckSlide()
        {
            if (playerAttr.IsSliding)
            {
                bool isOnGround = playerAttr.IsOnGround;
                bool isWallAbove = physics.CheckWallAbove(2);

                playerAttr.Update();
                bool shouldStopSlide = false;

                if (playerAttr.SlideCounter <= 0)
                {
                    if (!isWallAbove)
                        shouldStopSlide = true;
                }
                else
                {
                    if (lastWallAbove && !isWallAbove)
                    {
                        shouldStopSlide = true;
                    }
                }

                if (shouldStopSlide || (!isOnGround && !playerAttr.IsLastGround))
                {
                    if (playerAttr.IsSliding)
                    {
                        playerAttr.StopSlide();
                        OnSlideEnd();
                    }
                }

                lastWallAbove = isWallAbove;

            }
        }

        void OnSlideEnd()
        {
            SetNormalCollider();
        }

        /// <summary>
        /// Offset Y works out to -4 + 8 + 4 + 4 = 12, so the 12x8 box spans 8..16 below the origin.
        /// The normal 12x14 box centred at 9 spans 2..16, so the bottom edge stays put when
        /// switching.
        /// </summary>
        private void SetSlideCollider()
        {
            int colWidth = 12;
            int colHeight = 8;
            int realSpriteHeight = 16;
            int diff = (realSpriteHeight - colHeight) / 2;
            // Assumes the actor's collider is a BoxCollider.
            BoxCollider boxCollider = Physics.Collider as BoxCollider;
            boxCollider.LocalOffset = new Vector2(-colWidth / 2 + colWidth / 2, -colHeight / 2 + 8 + colHeight / 2 + diff);
            boxCollider.SetSize(colWidth, colHeight);
        }

        private void SetNormalCollider()
        {
            int colWidth = 12;
            int colHeight = 14;
            BoxCollider boxCollider = Physics.Collider as BoxCollider;
            boxCollider.LocalOffset = new Vector2(-colWidth / 2 + colWidth / 2, -colHeight / 2 + colHeight / 2 + 9);
            boxCollider.SetSize(colWidth, colHeight);
        }

        void PlayAttackSound()
        {
            SoundUtils.PlaySfx(CatAudioNames.cat_attack, true);
        }

        void StartGroundAttack()
        {
            playerAttr.StartGroundAttack();
            PlayAttackSound();
        }

        public void TryAttack()
        {
            StartGroundAttack();
        }

        void StartClipAttack()
        {
            playerAttr.StartClipAttack();
            CreateClipAtkBox();
            PlayAttackSound();
        }

        void StartThrowAttack()
        {
            playerAttr.StartThrowAttack();
            int bottom = (int)physics.Collider.Bounds.Bottom;
            Vector2 pos = new Vector2(physics.Collider.Bounds.Center.X, bottom - 12);
            CreateSecWeapon(pos, Facing);

            PlayAttackSound();
        }

        /// <summary>
        /// Vertical speed is zeroed so the swing starts from a hover. CheckMovementY then applies
        /// half gravity while it falls.
        /// </summary>
        void StartAirAttack()
        {
            SpeedY = 0;
            playerAttr.StartAirAttack();
            PlayAttackSound();
        }

        void StopAirAttack()
        {
            playerAttr.StopAirAttack();
        }

        /// <summary>
        /// Sets the short hover, then the down box that makes the bounce possible.
        /// </summary>
        void StartAttackDown()
        {
            Debug.Log("----StartAttackDown----");

            freezeTimeOnAttackDown = 2f / 60f;
            SpeedY = 0;
            playerAttr.StartAttackDown();
            CreateAttackDownAtkBox();
        }

        void StopAttackDown()
        {
            playerAttr.ForceStopAttackDown();
            RemoveAttackBox();
        }

        public void OnAttackDownEnd()
        {
            RemoveAttackBox();
        }

        void CheckPickUp(Entity entity)
        {
            pickupList.Clear();
            entity.GetComponents<IPickable>(pickupList);
            if (pickupList.Count > 0)
            {
                foreach (var pickableItem in pickupList)
                    pickableItem.OnPickUp();
            }
        }

        /// <summary>
        /// True only when the hero is not already hit and the entity has at least one IHurtable
        /// with HurtEnable set.
        /// </summary>
        bool CheckCouldBeHit(Entity entity)
        {
            hurtables.Clear();
            entity.GetComponents<IHurtable>(hurtables);
            if (!isHited)
            {
                if (hurtables.Count > 0)
                {
                    int hurtCount = 0;
                    foreach (var hurtTarget in hurtables)
                    {
                        if (hurtTarget.HurtEnable)
                        {
                            hurtCount++;
                        }
                    }
                    if (hurtCount > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each enabled hurtable is told it hit the hero, then the hero takes a single OnHit
        /// however many there were.
        /// </summary>
        void CheckBeHit(Entity entity)
        {
            hurtables.Clear();
            entity.GetComponents<IHurtable>(hurtables);
            if (!isHited)
            {
                if (hurtables.Count > 0)
                {
                    int hurtCount = 0;
                    foreach (var hurtTarget in hurtables)
                    {
                        if (hurtTarget.HurtEnable)
                        {
                            hurtTarget.OnHurtTarget(Entity);
                            hurtCount++;
                        }
                    }
                    if (hurtCount > 0)
                    {
                        OnHit(entity);
                    }
                }
            }
        }

        /// <summary>
        /// Any IHitabled component on the touched entity is enough to bounce.
        /// </summary>
        void CheckBounce(Entity entity)
        {
            hitables.Clear();
            entity.GetComponents<IHitabled>(hitables);

            if (hitables.Count > 0)
            {
                OnAttackDownBounce();
            }
        }

        /// <summary>
        /// Ends the down attack and its box, then launches upward at -300.
        /// </summary>
        void OnAttackDownBounce()
        {
            playerAttr.OnAttackDownBounce();
            StopAttackDown();
            SpeedY = bounceSpeed;
            SoundUtils.PlaySfx(CatAudioNames.jumper, false);
        }

        /// <summary>
        /// Null data means blocked movement, so speed and the leftover sub-pixel X are dropped. A
        /// hurting entity does not stop the hero: it can be picked up and deals damage. Contacts
        /// with no entity leave the speed unchanged.
        /// </summary>
        void OnCollideX(Actor.CollideData data)
        {
            if (data == null)
            {
                SpeedX = 0;
                physics.ZeroRemainderX();
            }
            else
            {
                if (data.Entity == null)
                    return;

                if (CouldBeHited && CheckCouldBeHit(data.Entity))
                {
                    CheckPickUp(data.Entity);
                    CheckBeHit(data.Entity);
                }
                else
                {
                    SpeedX = 0;
                    physics.ZeroRemainderX();
                }

            }
        }

        void OnCollideY(Actor.CollideData data)
        {
            if (data == null)
            {
                SpeedY = 0;
                physics.ZeroRemainderY();
            }
            else
            {
                // When a tile contact comes with an X offset while rising, the hero is moved
                // sideways by that offset (slope handling) and the vertical stop is skipped.
                if (data.ObjectType == Actor.ObjectType.Tile)
                {
                    if (data.Offset.X != 0)
                    {
                        if (SpeedY < 0)
                        {
                            //上坡
                            physics.MoveX(data.Offset.X, OnCollideX);
                            return;
                        }
                    }
                }
                if (data.Entity == null)
                {
                    // Hitting terrain vertically also ends the variable-jump window, so B held
                    // against a ceiling does not keep pushing up.
                    tVarJump.Clear();
                    SpeedY = 0;
                    physics.ZeroRemainderY();
                }
                else if (CouldBeHited && CheckCouldBeHit(data.Entity))
                {
                    CheckPickUp(data.Entity);
                    // During a down attack, a hurting entity below bounces the hero instead of
                    // damaging it. Other entities do not stop the fall.
                    if (!playerAttr.IsAttackDown)
                        CheckBeHit(data.Entity);
                    else
                        CheckBounce(data.Entity);
                }
                else
                {
                    if (!playerAttr.IsAttackDown)
                    {
                        SpeedY = 0;
                        physics.ZeroRemainderY();
                    }
                }
            }
        }

        /// <summary>
        /// Assumes the scene is a GameScene whose Level is a CatHeroLevel.
        /// </summary>
        void CreateSecWeapon(Vector2 position, int dir)
        {
            CatHeroLevel catHeroLevel = (Core.Scene as GameScene).Level as CatHeroLevel;
            catHeroLevel.CreateSecWeapon(position, dir);
        }

        /// <summary>
        /// Attack boxes sit on the HeroAtkBox layer, apart from the hero's own Hero layer.
        /// </summary>
        static void InitAtkBoxLayerMask(Collider col)
        {
            Flags.SetFlagExclusive(ref col.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.HeroAtkBox));
            Flags.SetFlagExclusive(ref col.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Enemy));
            Flags.SetFlagExclusive(ref col.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.EnemyWeapon));
            Flags.SetFlag(ref col.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
            Flags.SetFlag(ref col.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.AtkTrigger));
        }

        /// <summary>
        /// The collider is centred on pos plus offset. For example, 24x16 with zero offset covers
        /// -12..12 by -8..8 around pos. The box records this entity as owner and the current
        /// Facing.
        /// </summary>
        AttackBox CreateBaseAtkBox(Vector2 pos, int cellWidth, int cellHeight, Vector2 offset)
        {
            Entity attackBoxEntity = Core.Scene.CreateEntity("attackBox", pos);
            BoxCollider attackBoxCollider = attackBoxEntity.AddComponent(new BoxCollider((-cellWidth / 2 + offset.X), (-cellHeight / 2 + offset.Y), cellWidth, cellHeight));
            attackBoxCollider.IsTrigger = true;
            InitAtkBoxLayerMask(attackBoxCollider);
            AttackBox atkBox = attackBoxEntity.AddComponent(new AttackBox(Entity, Facing));
            atkBox.AttackEffectInfo = new AttackEffectInfo("Effect/hit_sparkle", 96, 96, Vector2.Zero);
            return atkBox;
        }

        public void TryCreateAtkBox(float during)
        {
            CreateNormalAtkBox(during);
        }

        /// <summary>
        /// Facing 1 puts the centre at right + (12 - 2) = right + 10, so the 24-wide box overlaps
        /// the body by 2 pixels. Facing -1 mirrors this from the left edge. A 1/40 s freeze of the
        /// level adds hit-stop when the scene is a LevelScene.
        /// </summary>
        void CreateNormalAtkBox(float during)
        {
            RemoveAttackBox();
            int cellWidth = 24;
            int cellHeight = 16;
            int gap = -2;
            int left = (int)physics.Collider.Bounds.Left;
            int right = (int)physics.Collider.Bounds.Right;
            int centerY = (int)physics.Collider.Bounds.Center.Y;
            Vector2 atkBoxPos = new Vector2(right + Facing * (cellWidth / 2 + gap), centerY);
            if (Facing == -1)
            {
                atkBoxPos = new Vector2(left + Facing * (cellWidth / 2 + gap), centerY);
            }

            LevelScene levelScene = Core.Scene as LevelScene;
            if (levelScene != null)
            {
                levelScene.FreezeAll(1 / 40f);
            }

            attackBox = CreateBaseAtkBox(atkBoxPos, cellWidth, cellHeight, new Vector2(0, 0));
            attackBox.OnAttackEvent += (entity) =>
            {
                // The sword particle spawns at the centre of the BoxCollider on the entity passed
                // to the event. It is mirrored by the box's own facing.
                BoxCollider boxCollider = entity.GetComponent<BoxCollider>();
                var midAttackFx = EntityUtils.CreateEffect("Effect/normal_sword_fly_particle", 128, 32, boxCollider.Bounds.Center, 16);
                var spriteAnim = midAttackFx.GetComponent<SpriteAnimator>();
                if(attackBox != null)
                    spriteAnim.FlipX = attackBox.Facing == -1;
            };
            // Clearing the reference on destroy keeps RemoveAttackBox from destroying an already
            // destroyed box.
            attackBox.OnDestroyEvent += (entity) =>
            {
                attackBox = null;
            };
            attackBox.During = during;
        }

        /// <summary>
        /// The box goes on the side away from the wall. clipFacing 1 puts its centre at left - 8,
        /// and -1 at right + 8. It is raised 2 pixels and lasts 0.4 s.
        /// </summary>
        void CreateClipAtkBox()
        {
            RemoveAttackBox();
            int cellWidth = 20;
            int cellHeight = 24;
            int gap = -2;
            int left = (int)physics.Collider.Bounds.Left;
            int right = (int)physics.Collider.Bounds.Right;
            int centerY = (int)physics.Collider.Bounds.Center.Y;
            Vector2 atkBoxPos = new Vector2(left + (-1) * (cellWidth / 2 + gap), centerY);
            if (clipFacing == -1)
            {
                atkBoxPos = new Vector2(right + (cellWidth / 2 + gap), centerY);
            }

            LevelScene levelScene = Core.Scene as LevelScene;
            if (levelScene != null)
            {
                levelScene.FreezeAll(1 / 40f);
            }

            attackBox = CreateBaseAtkBox(atkBoxPos, cellWidth, cellHeight, new Vector2(0, -2));
            attackBox.OnAttackEvent += (entity) =>
            {
                BoxCollider boxCollider = entity.GetComponent<BoxCollider>();
                var midAttackFx = EntityUtils.CreateEffect("Effect/normal_sword_fly_particle", 128, 32, boxCollider.Bounds.Center, 16);
            };
            attackBox.OnDestroyEvent += (entity) =>
            {
                attackBox = null;
            };
            attackBox.During = 0.4f;
        }

        /// <summary>
        /// Makes a square box cellWidth on each side. cellHeight only sets the distance ahead.
        /// Example: Facing 1 gives centre (right + 20, bottom - 4).
        /// </summary>
        void CreateDashAtkBox()
        {
            RemoveAttackBox();
            int cellWidth = 8;
            int cellHeight = 16;
            int left = (int)physics.Collider.Bounds.Left;
            int right = (int)physics.Collider.Bounds.Right;
            int bottom = (int)physics.Collider.Bounds.Bottom;
            Vector2 atkBoxPos = new Vector2(right + Facing * (cellHeight + cellWidth / 2), bottom - (cellWidth / 2));
            if (Facing == -1)
            {
                atkBoxPos = new Vector2(left + Facing * (cellHeight + cellWidth / 2), bottom - (cellWidth / 2));
            }

            attackBox = CreateBaseAtkBox(atkBoxPos, cellWidth, cellWidth, new Vector2(0, 0));
            attackBox.OnDestroyEvent += (entity) =>
            {
                attackBox = null;
            };
        }

        /// <summary>
        /// With centre bottom + 8 and offset -4, the 18x16 box spans from 4 pixels above the feet
        /// to 12 below, centred on the hero's X. A hit triggers the bounce, and the box lasts 0.6
        /// s.
        /// </summary>
        void CreateAttackDownAtkBox()
        {
            int cellWidth = 18;
            int cellHeight = 16;
            int bottom = (int)physics.Collider.Bounds.Bottom;
            Vector2 atkBoxPos = new Vector2(Transform.Position.X, bottom + cellHeight / 2);
            attackBox = CreateBaseAtkBox(atkBoxPos, cellWidth, cellHeight, new Vector2(0, -4));
            attackBox.OnAttackEvent += (entity) =>
            {
                OnAttackDownBounce();
            };
            attackBox.OnDestroyEvent += (entity) =>
            {
                attackBox = null;
            };
            attackBox.During = 0.6f;
        }

        /// <summary>
        /// Destroys the current box's entity and forgets it. Does nothing when there is none.
        /// </summary>
        void RemoveAttackBox()
        {
            if (attackBox != null)
            {
                attackBox.Entity.Destroy();
                attackBox = null;
            }
        }

        RotateBarrel barrel;
        BarrelPlayer barrelPlayer;

        /// <summary>
        /// Stores the barrel and hides the hero. From here Update only runs CheckBarrelInput until
        /// the barrel state is reset.
        /// </summary>
        public void OnEnterBarrel(RotateBarrel barrel)
        {
            isJumpDownWhenEnterBarrel = gbaControl.IsBtnBDown();
            isJumpDownWhenExitBarrel = false;
            this.barrel = barrel;
            playerAttr.EnterBarrel();
            animator.Enabled = false;

            SoundUtils.PlaySfx(CatAudioNames.touchBox, true);
            EntityUtils.CreateEffect(ContentUtils.LoadEffectTexture("enter_barrel_effect"), 32, 48, barrel.Entity.Position, 24);
        }

        public void OnExitingBarrel()
        {
            isJumpDownWhenEnterBarrel = false;
            // If B is still held on launch, CheckJumping ignores it until release, so the fire
            // press does not become a jump.
            isJumpDownWhenExitBarrel = gbaControl.IsBtnBDown();
            playerAttr.ExitingBarrel();
            OnBarrelFireStart();
            SoundUtils.PlaySfx(CatAudioNames.jumper, true);
        }

        /// <summary>
        /// A 16x16 proxy on the Hero layer, colliding only with interact items, flies with its own
        /// Actor and tiled-map mover. Each of its updates copies its position onto the hero. On
        /// collision the flight ends. On death the flight ends and the hero takes a hit with a null
        /// source.
        /// </summary>
        void OnBarrelFireStart()
        {
            barrel.StartFire();
            Entity barrelPlayerEntity = Core.Scene.CreateEntity("barrel_player", barrel.Entity.Position + new Vector2(0, 0));
            int colWidth = 16;
            int colHeight = 16;
            var boxCollider = barrelPlayerEntity.AddComponent(new BoxCollider(-colWidth / 2, -colHeight / 2, colWidth, colHeight));
            Flags.SetFlagExclusive(ref boxCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.Hero));
            Flags.SetFlagExclusive(ref boxCollider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
            boxCollider.ShouldColliderScaleAndRotateWithTransform = false;

            var actor = barrelPlayerEntity.AddComponent(new Actor());
            var tiledMapMover = barrelPlayerEntity.AddComponent(CatHeroLevel.GetTiledMapMover());

            barrelPlayer = barrelPlayerEntity.AddComponent(new BarrelPlayer(this, barrel, barrel.Angle));
            barrelPlayer.OnUpdateEvent += () =>
            {
                if (barrelPlayer != null)
                    Entity.Position = barrelPlayer.Entity.Position;

            };
            barrelPlayer.OnCollideEvent += () =>
            {
                OnBarrelFireEnd(barrelPlayer);
                barrelPlayer = null;
                barrel = null;
            };
            barrelPlayer.OnDeadEvent += () =>
            {
                OnBarrelFireEnd(barrelPlayer);
                barrelPlayer = null;
                barrel = null;
                OnHit(null);
            };
        }

        /// <summary>
        /// The hero is placed from the proxy's bounds. Grounded puts it at bottom - height/2 - 8,
        /// for example 100 - 7 - 8 = 85 for a 14-high collider. A ceiling puts it at top + height/2
        /// and wins if both apply. Speeds are zeroed so no barrel momentum carries over.
        /// </summary>
        void OnBarrelFireEnd(BarrelPlayer barrelPlayer)
        {
            RectangleF barrelBoxRect = barrelPlayer.Physics.Collider.Bounds;
            RectangleF playerRect = Physics.Collider.Bounds;
            bool isOnGround = barrelPlayer.Physics.GroundCheck(new Vector2(0f, 1f));
            bool isWallTop = barrelPlayer.Physics.GroundCheck(new Vector2(0f, -1f));
            float newPosY = barrelBoxRect.Center.Y;
            if (isOnGround)
            {
                newPosY = barrelBoxRect.Bottom - playerRect.Height / 2f - 8f;
            }
            if (isWallTop)
            {
                newPosY = barrelBoxRect.Top + playerRect.Height / 2f;
            }
            Entity.Position = new Vector2(barrelBoxRect.Center.X, newPosY);
            animator.Enabled = true;
            playerAttr.ResetBarrel();
            SpeedX = 0f;
            SpeedY = 0f;
        }


        /// <summary>
        /// Pickups are handled first. Then every IEnterable on the other entity that reports
        /// CouldEnter is entered with this hero.
        /// </summary>
        public void OnTriggerEnter(Collider other, Collider local)
        {
            Debug.Log("triggerEnter: {0}", other.Entity.Name);
            if (other.Entity == null) return;
            CheckPickUp(other.Entity);

            enterables.Clear();
            other.Entity.GetComponents<IEnterable>(enterables);
            if (enterables.Count > 0)
            {
                foreach (var enterableTarget in enterables)
                    if (enterableTarget.CouldEnter)
                        enterableTarget.OnEnter(Entity);
            }
        }

        public void OnTriggerExit(Collider other, Collider local)
        {
        }

        public override void DebugRender(Batcher batcher)
        {
        }
    }
}
