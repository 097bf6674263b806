/*
 * Drives a 25-hit-point boss that loops through idle, attack and stunned states, taking each
 * attack from a randomly chosen fixed sequence of behaviors. A state machine, which starts hidden,
 * controls animation and timing. A separate behavior machine moves the boss. Each attack state
 * plays a wind-up animation, and for most attacks the behavior is only started, and the sequence
 * advanced, when that wind-up ends in OnAnimEnd. Behavior-finish events, wall and floor collisions
 * and the stun timer send control back to idle or stunned. Death stops the behavior machine,
 * throws a spinning sword and swaps the boss for a falling corpse before raising the end event.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez;
using Nez.AI.FSM;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia {
    public class BossBigGoblin : CatHeroBoss {
        /// <summary>
        /// Detection rectangle, 16 wide and 48 tall. It is moved to the boss's front edge on every
        /// attack update and is used to spot incoming bullets during the fire-ball attack.
        /// </summary>
        EyeSight                        eyeSight;
        /// <summary>
        /// Horizontal speed used only while bouncing. Unlike the normal case, it is not multiplied
        /// by MoveSpeed or Time.TimeScale.
        /// </summary>
        public float                    BounceSpeedX = 1.5f;
        /// <summary>
        /// Ordered list of behavior types the boss works through. CurrentName picks the next
        /// attack, Next advances it, and SetupPattern rebuilds it once it is finished.
        /// </summary>
        private BehaviorPattern         currentPattern;
        /// <summary>
        /// Seconds spent in IdleState before switching to AttackState.
        /// </summary>
        public float                    IdleTime     = 1f;
        /// <summary>
        /// Seconds spent in DizzState before returning to IdleState.
        /// </summary>
        public float                    DizzTime     = 4f;
        /// <summary>
        /// Counts finished jump attacks across patterns. SetupPattern does not clear it; it is
        /// reset only when it reaches four.
        /// </summary>
        private int                     jumpToCounter;
        /// <summary>
        /// Animator frame seen on the previous fire-ball update, so the shot fires once on entering
        /// frame 3 rather than on every update that shows frame 3.
        /// </summary>
        private int                     lastAnimatorFrame;
        public BossBigGoblin(int id) : base(id) {
        }
        protected override void OnInit() {
            HurtEnable = true;
            int w = 96;
            int h = 64;
            
            // Cuts each role texture into equal cells and registers them by name: 96x64 for most,
            // 96x96 for the slashes, taller cells for the whirlwind. These names are the keys
            // matched in OnAnimEnd and in the state callbacks, so renaming one here must be
            // matched there. The last AddAnimation argument is frames per second, so wind-ups at 4
            // such as JumpUpPre and DashPre hold each frame longer than the loops at 10.
            List<Sprite> IntroIdle            = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_intro_idle"),         w, h);
            List<Sprite> IntroTakeSword       = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_intro_take_sword"),   w, h);
            List<Sprite> Idle                 = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_idle"),               w, h);
            List<Sprite> JumpUpPre            = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_jumpup_pre"),         w, h);
            List<Sprite> JumpUp               = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_jumpup"),             w, h);
            List<Sprite> SlashDown            = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_slash_down"),          w, w);
            List<Sprite> SlashDownOnFloor     = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_slash_down_onfloor"),  w, w);
            List<Sprite> SlashDownTired       = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_slash_down_tired"),    w, w);
            List<Sprite> WhirlWindPre         = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_whirlwind_pre"),       w, 112);
           
            List<Sprite> WhirlWind            = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_whirlwind"),           w, 128);
            List<Sprite> DashPre              = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_dash_pre"),            w, h);
            List<Sprite> Dash                 = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_dash"),                w, h);
            List<Sprite> DizzPre              = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_dizz_pre"),            w, h);
            List<Sprite> Dizz                 = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_dizz"),                w, h);
            List<Sprite> DeadIntro            = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_dead_intro"),          w, h);
            List<Sprite> FireBall             = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_fire_ball"),           w, h);
            List<Sprite> AttackBack           = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_attack_back"),         w, h);
            List<Sprite> BounceUpPre          = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_bounce_up_pre"),       w, h);
            List<Sprite> BounceUp             = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_bounce_up"),           w, h);
            List<Sprite> BounceDownPre        = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_bounce_down_pre"),     w, h);
            List<Sprite> BounceDown           = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_bounce_down"),         w, h);
            
            animator.AddAnimation("IntroIdle",        IntroIdle.ToArray(),         10);
            animator.AddAnimation("IntroTakeSword",   IntroTakeSword.ToArray(),    10);
            animator.AddAnimation("Idle",             Idle.ToArray(),              10);
            animator.AddAnimation("JumpUpPre",        JumpUpPre.ToArray(),         4);
            animator.AddAnimation("JumpUp",           JumpUp.ToArray(),            10);
            animator.AddAnimation("SlashDown",        SlashDown.ToArray(),         10);
            animator.AddAnimation("SlashDownOnFloor", SlashDownOnFloor.ToArray(),  10);
            animator.AddAnimation("SlashDownTired",   SlashDownTired.ToArray(),    10);
            
            animator.AddAnimation("DashPre",     DashPre.ToArray(),     4);
            animator.AddAnimation("Dash",        Dash.ToArray(),        10);
            animator.AddAnimation("WhirlWindPre",WhirlWindPre.ToArray(),8);
            animator.AddAnimation("WhirlWind",   WhirlWind.ToArray(),   10);
            
            animator.AddAnimation("DizzPre",     DizzPre.ToArray(),     6);
            animator.AddAnimation("Dizz",        Dizz.ToArray(),        10);
            animator.AddAnimation("DeadIntro",     DeadIntro.ToArray(),     10);
            animator.AddAnimation("FireBall",     FireBall.ToArray(),          6);
            animator.AddAnimation("AttackBack",   AttackBack.ToArray(),        10);
            
            animator.AddAnimation("BounceUpPre",     BounceUpPre.ToArray(),     10);
            animator.AddAnimation("BounceUp",        BounceUp.ToArray(),        10);
            animator.AddAnimation("BounceDownPre",   BounceDownPre.ToArray(),   10);
            animator.AddAnimation("BounceDown",      BounceDown.ToArray(),      10);
            
            // Starts facing left (-1). Facing decides where the eye sight, attack box, fire ball
            // direction and effect mirroring end up.
            Facing = -1;
            hp = 25;
            
            jumpToCounter = 0;
        }

        protected override void OnAdd() {
            base.OnAdd();
            InitEyeSight();
        }

        private void InitEyeSight() {
            RectangleF bounds = Physics.Collider.Bounds;
            // The first origin is the collider's top-right corner. UpdateEyeSight recomputes it
            // from the current facing on every attack update.
            eyeSight = new EyeSight(this, new Vector2(bounds.Right, bounds.Top));
            eyeSight.Width  = 16;
            eyeSight.Height = 48;
        }

        protected override void InitStateMachine() {
            // Starts in HideState, which plays IntroIdle until StartIntro moves the boss to
            // IntroState.
            stateMachine = new StateMachine<CatHeroEnemy>(this, new HideState());
            stateMachine.AddState(new IntroState());
            stateMachine.AddState(new IdleState());
            stateMachine.AddState(new AttackState());
            stateMachine.AddState(new DizzState());
            stateMachine.AddState(new DeadIntroState());
            stateMachine.AddState(new DeadDisAppearState());

            DeadState deadState = new DeadState();
            stateMachine.AddState(deadState);
        }

        protected override void InitBehaviorMachine() {
            // IdleBehavior is the resting behavior. Completion of the attack behaviors is reported
            // through OnBossBehaviorFinish, which picks the next state.
            behaviorMachine = new BehaviorMachine(Entity, new IdleBehavior(this));
            behaviorMachine.AddBehavior(new DashForwardBehavior(this));
            behaviorMachine.AddBehavior(new JumpToBehavior(this));
            behaviorMachine.OnBehaviorFinishEvent += OnBossBehaviorFinish;
            
            // The bounce behavior raises four events. Each one only switches animation and, on
            // landing, shakes the camera and spawns effects and, for the upward case, falling
            // stones.
            BounceUpDownBehavior bounceUpDownBehavior = new BounceUpDownBehavior(this);
            bounceUpDownBehavior.OnBounceUpEvent          += OnBossOnBounceUp;
            bounceUpDownBehavior.OnBounceUpTouchFloorEvent+= OnBossOnBounceUpTouchFloor;
            bounceUpDownBehavior.OnBounceDownEvent        += OnBossOnBounceDown;
            bounceUpDownBehavior.OnBounceDownTouchFloorEvent+= OnBossOnBounceDownTouchFloor;
            behaviorMachine.AddBehavior(bounceUpDownBehavior);
            
            behaviorMachine.AddBehavior(new FireBallBehavior(this));
            behaviorMachine.AddBehavior(new WhirlWindBehavior(this));

            // The pattern must exist before the first AttackState start, because that start reads
            // CurrentName.
            currentPattern = new BehaviorPattern();
            SetupPattern();
        }

        private void SetupPattern() {
            currentPattern.Reset();
            // Nez.Random.Range on ints excludes the upper bound, so the roll is 1, 2 or 3 and each
            // roll matches a case. Pattern 1 ends with four jumps in a row. If the jump counter
            // was 0 when it started, the fourth jump hits the limit and stuns. If the counter was
            // 2, the second jump stuns instead and the last two count 1 and 2.
            int pattern = Nez.Random.Range(1, 4);
            switch (pattern) {
                case 1: {
                    currentPattern.Add(typeof(WhirlWindBehavior));
                    currentPattern.Add(typeof(BounceUpDownBehavior));
                    currentPattern.Add(typeof(JumpToBehavior));
                    currentPattern.Add(typeof(JumpToBehavior));
                    currentPattern.Add(typeof(JumpToBehavior));
                    currentPattern.Add(typeof(JumpToBehavior));
                }
                    break;
                case 2: {
                    currentPattern.Add(typeof(DashForwardBehavior));
                    currentPattern.Add(typeof(DashForwardBehavior));
                    currentPattern.Add(typeof(BounceUpDownBehavior));
                    currentPattern.Add(typeof(FireBallBehavior));
                    currentPattern.Add(typeof(WhirlWindBehavior));
                }
                    break;
                case 3: {
                    currentPattern.Add(typeof(BounceUpDownBehavior));
                    currentPattern.Add(typeof(DashForwardBehavior));
                    currentPattern.Add(typeof(FireBallBehavior));
                    currentPattern.Add(typeof(JumpToBehavior));
                    currentPattern.Add(typeof(WhirlWindBehavior));
                    currentPattern.Add(typeof(JumpToBehavior));
                }
                    break;
            }
        }

        /// <summary>
        /// Dispatches on the machine's CurrentBehavior, not on the argument, so it depends on the
        /// finished behavior still being current when the event fires. Dash has no branch here; it
        /// ends by hitting a wall in OnCollideX. Jumps go to idle except for every fourth: the
        /// counter goes from 3 to 4, is reset to 0, and the boss is stunned.
        /// </summary>
        void OnBossBehaviorFinish(Behavior behavior) {
            if (behaviorMachine.CurrentBehavior is BounceUpDownBehavior) {
                stateMachine.ChangeState<IdleState>();
            }

            if (behaviorMachine.CurrentBehavior is JumpToBehavior) {
                jumpToCounter++;
                if (jumpToCounter >= 4) {
                    jumpToCounter = 0;
                    stateMachine.ChangeState<DizzState>();
                }
                else {
                    stateMachine.ChangeState<IdleState>();
                }
                
            }

            if (behaviorMachine.CurrentBehavior is FireBallBehavior) {
                stateMachine.ChangeState<IdleState>();
            }

            // A whirlwind always ends in a stun, and the collider offset changed at its start is
            // restored first.
            if (behaviorMachine.CurrentBehavior is WhirlWindBehavior whirlWindBehavior) {
                OnWhirlWindEnd();
                CameraUtils.ShakeLarge();
                SoundUtils.PlaySfx("block_explode");
                stateMachine.ChangeState<DizzState>();
            }
        }

        void OnBossOnBounceUp() {
            animator.Play("BounceUp");
        }

        /// <summary>
        /// Holds on BounceDownPre. It centers an effect 32 px below the collider's top edge,
        /// mirrored when facing left, and spawns two stones 16 px outside the left and right edges
        /// at mid height.
        /// </summary>
        void OnBossOnBounceUpTouchFloor() {
            CameraUtils.ShakeNormal();
            animator.Play("BounceDownPre", SpriteAnimator.LoopMode.ClampForever);

            RectangleF bounds = Physics.Collider.Bounds;

            int height = 64;
            int width  = 96;
            Vector2 effectPos =new Vector2(bounds.Center.X, bounds.Top + height/2);
            Entity effect  = EntityUtils.CreateEffect(ContentUtils.LoadEffectTexture("big_goblin_bounce_up_effect"), width, height, effectPos);
            SpriteAnimator effectAnimator = effect.GetComponent<SpriteAnimator>();
            effectAnimator.FlipX   =Facing == -1;

            SoundUtils.PlaySfx("enemy_fire_bullet", false);
            
            Vector2 leftStonePos = new Vector2(bounds.Left  - 16, bounds.Center.Y);
            Vector2 rightStonePos = new Vector2(bounds.Right + 16 , bounds.Center.Y);
            EntityUtils.CreateFallingStone(leftStonePos);
            EntityUtils.CreateFallingStone(rightStonePos);
        }

        void OnBossOnBounceDown() {
            animator.Play("BounceDown");
        }

        /// <summary>
        /// Counterpart of the upward case at the bottom: a 48-tall effect centered 24 px above the
        /// collider's bottom, with the animation holding on BounceUpPre. That animation name is
        /// also handled in OnAnimEnd, where the CurrentBehavior check stops it from restarting the
        /// behavior or advancing the pattern during a bounce.
        /// </summary>
        void OnBossOnBounceDownTouchFloor() {
            CameraUtils.ShakeNormal();
            animator.Play("BounceUpPre", SpriteAnimator.LoopMode.ClampForever);
            RectangleF bounds = Physics.Collider.Bounds;

            int height=48;
            int width=96;
            Vector2 effectPos =new Vector2(bounds.Center.X, bounds.Bottom - height/2);
            Entity effect   = EntityUtils.CreateEffect(ContentUtils.LoadEffectTexture("big_goblin_bounce_down_effect"), width, height, effectPos);
            SpriteAnimator effectAnimator = effect.GetComponent<SpriteAnimator>();
            effectAnimator.FlipX  =Facing == -1;
            SoundUtils.PlaySfx("enemy_fire_bullet", false);
        }
        
        #region StateMachine
        protected override void OnHideStateStart() {
            // Plays while the boss waits hidden; only StartIntro leaves this state.
            Animator.Play("IntroIdle");
        }

        protected override void OnIntroStateStart() {
            // ClampForever holds the last frame. When IntroTakeSword ends, OnAnimEnd raises the
            // appear-end event and moves to IdleState.
            Animator.Play("IntroTakeSword", SpriteAnimator.LoopMode.ClampForever);
            SoundUtils.PlaySfx("boss_appear");
        }

        protected override void OnIntroStateUpdate(float deltaTime) {
          
        }

        /// <summary>
        /// Each return to idle also puts the behavior machine back on IdleBehavior, so the next
        /// AttackState begins from the resting behavior. The null check covers entry before the
        /// behavior machine has been created.
        /// </summary>
        protected override void OnIdleStateStart() {
            if (behaviorMachine != null) {
                if (behaviorMachine.CurrentBehavior is IdleBehavior == false) {
                    behaviorMachine.ChangeBehavior<IdleBehavior>();
                }
            }

            animator.Play("Idle");
        }

        protected override void OnIdleStateUpdate(float deltaTime) {
            if (stateMachine.ElapsedTimeInState >= IdleTime) {
                stateMachine.ChangeState<AttackState>();
            }
        }

        /// <summary>
        /// Picks the stun animation from the attack that caused it. Dash and whirlwind get DizzPre,
        /// which chains into Dizz in OnAnimEnd. A fourth jump gets SlashDownTired. Any other
        /// behavior leaves the current animation playing.
        /// </summary>
        protected override void OnDizzStateStart() {
            
            if (behaviorMachine.CurrentBehavior is DashForwardBehavior || behaviorMachine.CurrentBehavior is  WhirlWindBehavior ) {
                Animator.Play("DizzPre", SpriteAnimator.LoopMode.ClampForever);
            }
            
            if (behaviorMachine.CurrentBehavior is JumpToBehavior) {
                Animator.Play("SlashDownTired");
            }
            
            
        }

        protected override void OnDizzStateUpdate(float deltaTime) {
            // Leaving after DizzTime goes through IdleState, which resets the behavior machine
            // before the next attack.
            if (stateMachine.ElapsedTimeInState >= DizzTime) {
                stateMachine.ChangeState<IdleState>();
            }
        }
        
        /// <summary>
        /// Only rebuilds the sequence once every entry has been used; it never advances the
        /// sequence itself.
        /// </summary>
        void ChooseAttackBehavior() {
            if (currentPattern.IsFinished) {
                SetupPattern();
            }
        }
       

        protected override void OnAttackStateStart() {
            
            // Plays the wind-up for the pattern's current entry. For every entry except the fire
            // ball, the behavior change and currentPattern.Next happen later in OnAnimEnd, when
            // the wind-up finishes, so the pattern is not advanced here. The fire ball starts at
            // once, and frame 3 of its animation fires the shot in OnAttackStateUpdate.
            ChooseAttackBehavior();
            switch (currentPattern.CurrentName) {
                case "WhirlWindBehavior": {
                    animator.Play("WhirlWindPre", SpriteAnimator.LoopMode.ClampForever);
                    SoundUtils.PlaySfx("boss_pre_atk");
                }
                    break;
                case "DashForwardBehavior": {
                    animator.Play("DashPre", SpriteAnimator.LoopMode.ClampForever);
                    SoundUtils.PlaySfx("boss_pre_atk");
                }
                    break;
                
                case "JumpToBehavior": {
                    animator.Play("JumpUpPre", SpriteAnimator.LoopMode.ClampForever);
                    SoundUtils.PlaySfx("boss_pre_atk");
                }
                    break;
                case "BounceUpDownBehavior": {
                    animator.Play("BounceUpPre", SpriteAnimator.LoopMode.ClampForever);
                    // Vertical speed is cleared so the bounce begins from rest.
                    SpeedY = 0;
                    SoundUtils.PlaySfx("boss_pre_atk");
                }
                    break;
                case "FireBallBehavior": {
                    animator.Play("FireBall", SpriteAnimator.LoopMode.ClampForever);
                    SoundUtils.PlaySfx("boss_pre_atk");
                    // The behavior is switched by the name the pattern stores, which the other
                    // cases also match as the behavior's type name.
                    behaviorMachine.ChangeBehavior(currentPattern.CurrentName);
                    currentPattern.Next();
                }
                    break;
            }
        }

        void UpdateEyeSight() {
            RectangleF entityBounds = Physics.Collider.Bounds;
            // Puts the origin half the sight's width beyond the front edge, at the collider top.
            // Facing right with Right 100 gives x = 100 + 16/2 = 108. Facing left with Left 50
            // gives x = 50 - 8 = 42.
            float      edgeX        = Facing == -1 ? entityBounds.Left : entityBounds.Right;
            eyeSight.Origin = new Vector2(edgeX + Facing * eyeSight.Width / 2, entityBounds.Top);
        }

        protected override void OnAttackStateUpdate(float deltaTime) {
            UpdateEyeSight();
            // During the fire ball, the boss shoots once when the animation enters frame 3. It
            // then checks bullets moving against its facing whose leading edge lies in the eye
            // sight. A BossFireBullet returned at most 10 times is struck back; past that, the
            // behavior is told to finish. Bullets of other types are skipped.
            if (behaviorMachine.CurrentBehavior is FireBallBehavior fireBallBehavior) {
                if (Animator.IsAnimationActive("FireBall")) {
                    if (lastAnimatorFrame != 3 && Animator.CurrentFrame == 3) {
                        StartFireBall();

                    }
                }

                // Recorded on every fire-ball update, whatever animation is playing, so the
                // frame-3 test only fires on the change into frame 3.
                lastAnimatorFrame = Animator.CurrentFrame;
                
                List<Bullet> bullets = Core.Scene.FindComponentsOfType<Bullet>();
                if (bullets.Count > 0) {
                    foreach (Bullet bullet in bullets) {
                        if (bullet.Physics == null) {
                            continue;
                        }
                        
                        RectangleF bulletBounds = bullet.Physics.Collider.Bounds;
                        if (bullet.Facing != Facing) {
                            // The leading edge is the side facing the boss: the bullet's left edge
                            // when the boss faces right, its right edge when the boss faces left.
                            float edgeX = Facing == 1 ? bulletBounds.Left : bulletBounds.Right;
                            Vector2 bulletPos=new Vector2(edgeX, bulletBounds.Center.Y);
                            if (eyeSight.CheckIsInEyeSight(bulletPos)) {
                                    
                                if (bullet is BossFireBullet bossFireBullet) {
                                    if (bossFireBullet.ReturnCount <= 10) {
                                        StartAttackBack(bullet);
                                    }
                                    else {
                                        fireBallBehavior.StartFinish();
                                    }
                                }
                                
                                
                            }   
                        }
                        
                        
                    }
                }
            }
            
            // Movement runs on every attack update, whatever the behavior.
            UpdateMovement();
        }

        void StartAttackBack(Bullet bullet) {
            // Only ReturnBullet instances are struck back. Any other bullet leaves the animation
            // and sound untouched.
            if (bullet is ReturnBullet returnBullet) {
                Animator.Play("AttackBack", SpriteAnimator.LoopMode.ClampForever);
                SoundUtils.PlaySfx("hit");
                returnBullet.StartReturn();
            }
        }

        public void StartIntro() {
            // Public entry point that moves the boss out of HideState.
            stateMachine.ChangeState<IntroState>();
        }

        protected override void OnDeadIntroStateStart() {
            // Death can come in the middle of an attack, so the live attack box is removed and the
            // behavior machine stopped before the death animation starts.
            RemoveAttackBox();
            behaviorMachine.Stop();
            Animator.Play("DeadIntro", SpriteAnimator.LoopMode.ClampForever);
            GenerateRotateSword();
        }

        /// <summary>
        /// Spawns a spinning sword at the boss's position. It moves as its own actor until its
        /// ActiveItem reports touching the floor. Its centered 16x50 collider does not turn with
        /// the spin, and its collides-with mask is set to LayerMask.None. On landing, the spin is
        /// removed and rotation reset, OnFloor plays, then Disappear, and the entity is destroyed
        /// when Disappear completes.
        /// </summary>
        void GenerateRotateSword() {
            int height       = 50;
            int width        = 16;
            Entity sword = Core.Scene.CreateEntity("sword", Transform.Position +new Vector2(0,0 ));
            sword.AddComponent(new Actor());
            sword.AddComponent(CatHeroLevel.GetTiledMapMover());
            BoxCollider swordBox = sword.AddComponent(new BoxCollider(-width / 2, -height / 2, width, height));
            swordBox.ShouldColliderScaleAndRotateWithTransform = false;
            Flags.SetFlagExclusive(ref swordBox.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.UnInteractItem));
            Flags.SetFlagExclusive(ref swordBox.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.None));
            
            SpriteAnimator spriteAnimator = sword.AddComponent(new SpriteAnimator());
            List<Sprite> idleSprites      = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_sword_idle"), 32,64);
            List<Sprite> onFloorSprites      = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_sword_on_floor"), 32,64);
            List<Sprite> disappearSprites      = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_sword_disappear"), 32,64);
            
            spriteAnimator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            spriteAnimator.AddAnimation("OnFloor", onFloorSprites.ToArray(), 1);
            spriteAnimator.AddAnimation("Disappear", disappearSprites.ToArray(), 10);
            spriteAnimator.RenderLayer = -30;
            spriteAnimator.Play("Idle");
            spriteAnimator.FlipX = Facing == -1;
            spriteAnimator.OnAnimationCompletedEvent += (string s) => {
                switch (s) {
                    case "OnFloor": {
                        spriteAnimator.Play("Disappear", SpriteAnimator.LoopMode.ClampForever);
                    }
                        break;
                    case "Disappear": {
                        sword.Destroy();
                    }
                        break;
                }
            };
            sword.AddComponent(new RotateObject(10));
            ActiveItem activeItem   = sword.AddComponent(new ActiveItem(new Vector2(0,-3)));
            activeItem.OnTouchFloorEvent += () => {
                sword.RemoveComponent<RotateObject>();
                sword.Transform.Rotation = 0;
                spriteAnimator.Play("OnFloor", SpriteAnimator.LoopMode.ClampForever);
            };
        }

        protected override void OnDeadIntroStateUpdate(float deltaTime) {
            ApplyMovement();
            // After 4 seconds in the death state, the boss moves on to disappearing, whatever the
            // animation is doing.
            if (stateMachine.ElapsedTimeInState >= 4) {
                stateMachine.ChangeState<DeadDisAppearState>();
            }
        }

        protected override void OnDeadDisappearStateStart() {
            // Only raises the death-end event. The sword and corpse entities run their own
            // removal.
            TriggerDeadEndEvent();
        }
#endregion

        /// <summary>
        /// Hand-off for finished animations. Wind-ups start their behavior and advance the pattern,
        /// and one-shot attack animations fall back to Idle. BounceUpPre also plays after each
        /// downward bounce landing, so its case checks the current behavior to avoid restarting the
        /// bounce or skipping a pattern entry.
        /// </summary>
        protected override void OnAnimEnd(string animName) {
            // Read before the switch, because Next inside the cases makes CurrentName point to the
            // following entry.
            string behaviorName = currentPattern.CurrentName;
            switch (animName) {
                case "WhirlWindPre": {
                    
                    Animator.Play("WhirlWind");
                    behaviorMachine.ChangeBehavior(behaviorName);
                    currentPattern.Next();
                    // Moves the collider offset to (0,-2) for the spin. OnWhirlWindEnd sets it to
                    // (0,8) when the whirlwind finishes.
                    OnWhirlWindStart();
                }
                    break;
                
                case "IntroTakeSword": {
                    TriggerAppearEndEvent();
                    stateMachine.ChangeState<IdleState>();
                }
                    break;
                
                
                case "DashPre": {
                    Animator.Play("Dash");
                    behaviorMachine.ChangeBehavior(behaviorName);
                    currentPattern.Next();
                }
                    break;
                
                case "JumpUpPre": {
                    Animator.Play("JumpUp");
                     behaviorMachine.ChangeBehavior(behaviorName);
                     currentPattern.Next();
                }
                    break;
                
                case "BounceUpPre": {
                    if (behaviorMachine.CurrentBehavior is BounceUpDownBehavior == false) {
                        behaviorMachine.ChangeBehavior(behaviorName);
                        currentPattern.Next();
                    }
                }
                    break;
                
                case "FireBall": {
                    Animator.Play("Idle");
                }
                    break;
                
                case "AttackBack": {
                    Animator.Play("Idle");
                }
                    break;
                
                case "DizzPre": {
                    Animator.Play("Dizz");
                }
                    break;
                
                case "DeadIntro": {
                    // The real boss is frozen, with animator and physics disabled, and a separate
                    // corpse built from the dead-on-floor frames falls in its place. On landing,
                    // an explosion generator starts 16 px below the corpse collider's center and
                    // the corpse gets FadeOut(3).
                    Animator.Enabled = false;
                    Physics.Enabled  = false;
                    List<Sprite> deadOnFloorSprites      = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_goblin_dead_on_floor"),96,64);
                    ActiveItem activeItem=GenerateFakeDeadBoss(deadOnFloorSprites, 32, 64);
                    activeItem.OnTouchFloorEvent += () => {
                        BoxCollider boxCollider=activeItem.Entity.GetComponent<BoxCollider>();
                        Vector2 effectPos = boxCollider.Bounds.Center + new Vector2(0, 16);
                       SmallExplosionGenerator effectGenerator = CreateExplosion(effectPos,0.1f, 3f );
                       effectGenerator.Width = 16;
                        activeItem.Entity.AddComponent(new FadeOut(3));
                        
                        
                    };
                }
                    break;
            }
        }

        #region AttackBox

        /// <summary>
        /// Hit box of the current slash, or null. The box's destroy event or RemoveAttackBox clears
        /// it.
        /// </summary>
        AttackBox AttackBox { get; set; }

        /// <summary>
        /// Creates a 24x24 trigger on the enemy attack layer that collides only with the hero. It
        /// sits half a box beyond the front edge and rests on the collider's bottom. Facing right
        /// with Right 100 and Bottom 200 gives (112, 188); facing left with Left 40 gives (28,
        /// 188). The destroy event clears the property, so RemoveAttackBox never acts on a box that
        /// is already gone.
        /// </summary>
        protected void CreateNormalAtkBox(float during) {
            int    boxSize  = 24;
            var    left     = (int)physics.Collider.Bounds.Left;
            var    right    = (int)physics.Collider.Bounds.Right;
            int    bottom   = (int)physics.Collider.Bounds.Bottom;
            Vector2 position = new Vector2(right + Facing * boxSize / 2, bottom - boxSize / 2);
            
            if (Facing == -1) {
                position = new Vector2(left + Facing * boxSize / 2, bottom - boxSize / 2);
            }

            Entity       attackBoxEntity = Core.Scene.CreateEntity("AttackBox", position);
            BoxCollider  attackBoxCollider = attackBoxEntity.AddComponent(new BoxCollider(boxSize, boxSize ));
            attackBoxCollider.IsTrigger = true;
            Flags.SetFlagExclusive(ref attackBoxCollider.PhysicsLayer,  LayerMaskUtils.GetLayerMask(LayerMask.EnemyAtkBox));
            Flags.SetFlagExclusive(ref attackBoxCollider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));
            AttackBox attackBoxComponent = attackBoxEntity.AddComponent(new AttackBox(Entity, Facing));
            int    dimension         = 96;
            attackBoxComponent.AttackEffectInfo = new AttackEffectInfo("Effect/hit_sparkle",dimension,dimension, Vector2.Zero);
            attackBoxComponent.During           = during;
            attackBoxComponent.OnDestroyEvent  += (e) => {
                AttackBox = null;
            };

            AttackBox = attackBoxComponent;
        }

        protected void RemoveAttackBox() {
            

            if (AttackBox != null) {
                AttackBox.Entity.Destroy();
                AttackBox = null;
            }
        }
        #endregion

        void OnWhirlWindStart() {
            Collider collider = Physics.Collider;
            collider.SetLocalOffset(new Vector2(0,-2));
        }
        void OnWhirlWindEnd() {
            Collider collider = Physics.Collider;
            collider.SetLocalOffset(new Vector2(0,8));
        }

        /// <summary>
        /// Spawns the boss fire bullet at the collider's bottom-center shifted by (16, -32). For
        /// example, center X 200 and bottom 300 give (216, 268). The bullet moves and returns at
        /// 160. When it explodes, the fire-ball behavior is finished if it is still current.
        /// </summary>
        void StartFireBall() {
           Vector2 offset=  new Vector2(16, -32);
           Vector2 boundsCenter = Physics.Collider.Bounds.Center;
           float boundsBottom = Physics.Collider.Bounds.Bottom;
           Vector2 position = new Vector2(boundsCenter.X,boundsBottom) +offset;
           Entity fireBallEntity  = Core.Scene.CreateEntity("bullet", position);
           fireBallEntity.AddComponent(new BoxCollider(24, 24));
           fireBallEntity.AddComponent(new Actor());
           fireBallEntity.AddComponent(CatHeroLevel.GetTiledMapMover());
           BossFireBullet fireBullet = fireBallEntity.AddComponent(new BossFireBullet(Facing));
           fireBullet.MoveSpeed = 160;
           fireBullet.ReturnSpeed = 160;
           fireBullet.OnExplodeEvent += () => {
               if (behaviorMachine.CurrentBehavior is FireBallBehavior fireBallBehavior) {
                   fireBallBehavior.StartFinish();
               }
           };
           
        }

        #region ICouldHurt

        public override void OnHurtTarget(Entity entity) {
           
        }

        public override bool CouldBeHited {
            get { return true; }
        }

        /// <summary>
        /// Reacts to a hit by the current hp. Zero or less starts DeadIntroState; otherwise the
        /// boss flashes red and time is paused through PauseTime(0.1f, 0.2f, null).
        /// </summary>
        protected override void OnHitByAttack(AttackBox attackBox) {
            
            SoundUtils.PlaySfx("enemy_explode");
            if (hp<=0) {
                stateMachine.ChangeState<DeadIntroState>();
            }
            else {
                ShineRed();
                TimeService timeService = Core.GetGlobalManager<TimeService>();
                timeService.PauseTime(0.1f, 0.2f, null);
            }
        }
        
        /// <summary>
        /// Bullet hits get exactly the same reaction as attack-box hits.
        /// </summary>
        protected override void OnHitByAttack(Bullet bullet) {
            
            SoundUtils.PlaySfx("enemy_explode");
            if (hp<=0) {
                stateMachine.ChangeState<DeadIntroState>();
            }
            else {
                ShineRed();
                TimeService timeService = Core.GetGlobalManager<TimeService>();
                timeService.PauseTime(0.1f, 0.2f, null);
            }
        }
        #endregion

        #region Actor

        /// <summary>
        /// Three cases. A dead boss that was hit stops moving sideways. Bouncing uses BounceSpeedX
        /// directly. Everything else uses MoveSpeed scaled by Time.TimeScale. For example, MoveDirX
        /// -1 while bouncing gives SpeedX -1.5 at any time scale.
        /// </summary>
        protected override void CalcMoveX() {
            if (isHited && hp <= 0) {
                SpeedX = 0;
            }
            else if (behaviorMachine.CurrentBehavior is BounceUpDownBehavior) {
                SpeedX = MoveDirX * BounceSpeedX;
            }
            else
                SpeedX = MoveDirX * MoveSpeed * Time.TimeScale;
        }

        /// <summary>
        /// Bouncing takes vertical speed from the behavior's direction, and the whirlwind is held
        /// level. Every other case falls under gravity scaled by Time.TimeScale. During a jump,
        /// once SpeedY is zero or positive (downward in XNA's y-down space) while airborne,
        /// SlashDown starts and an attack box with During 1 opens. On landing, SlashDownOnFloor
        /// plays with a camera shake. The IsAnimationActive checks make each of these happen once
        /// per phase rather than every frame.
        /// </summary>
        protected override void CalcMoveY() {
            if (isHited && hp < 0) {
                SpeedY = 0;
            }
            else if (behaviorMachine.CurrentBehavior is BounceUpDownBehavior) {
                SpeedY = MoveDirY * MoveSpeed;
            }
            else if (behaviorMachine.CurrentBehavior is WhirlWindBehavior) {
                SpeedY = 0;
            }
            else {
                if (behaviorMachine.CurrentBehavior is JumpToBehavior jumpToBehavior) {
                    if (jumpToBehavior.IsOnGround==false) {
                        if (SpeedY >= 0 && !Animator.IsAnimationActive("SlashDown")) {
                            Animator.Play("SlashDown",SpriteAnimator.LoopMode.ClampForever);
                            CreateNormalAtkBox(1);
                        }
                    }
                    else {
                        if (!Animator.IsAnimationActive("SlashDownOnFloor")) {
                            Animator.Play("SlashDownOnFloor",SpriteAnimator.LoopMode.ClampForever);
                            CameraUtils.ShakeNormal();
                        }
                    }
                }   
                SpeedY += Gravity * Time.TimeScale;
            }
        }

        /// <summary>
        /// While attacking, a horizontal hit on a tile or solid ends a dash in a stun or is
        /// forwarded to the whirlwind or bounce behavior. That path returns before the generic
        /// handling. Otherwise, null data stops the boss, and contact with an entity hurts the
        /// player when HurtEnable is set and the player can be hit.
        /// </summary>
        protected override void OnCollideX(Actor.CollideData data) {

            if (data != null && stateMachine.CurrentState is AttackState) {
                if (behaviorMachine.CurrentBehavior is DashForwardBehavior) {
                    if (data.ObjectType == Actor.ObjectType.Tile || data.ObjectType == Actor.ObjectType.Soild ) {
                        CameraUtils.ShakeLarge();
                        SoundUtils.PlaySfx("block_explode");
                        stateMachine.ChangeState<DizzState>();
                        return;
                    }
                }
                
                if (behaviorMachine.CurrentBehavior is WhirlWindBehavior) {
                    if (data.ObjectType == Actor.ObjectType.Tile || data.ObjectType == Actor.ObjectType.Soild ) {
                        if(behaviorMachine.CurrentBehavior is WhirlWindBehavior whirlWindBehavior)
                        {
                            whirlWindBehavior.OnCollideWall();
                        }
                       
                        return;
                    }
                }
                
                if (behaviorMachine.CurrentBehavior is BounceUpDownBehavior) {
                    if (data.ObjectType == Actor.ObjectType.Tile || data.ObjectType == Actor.ObjectType.Soild ) {
                        if (behaviorMachine.CurrentBehavior is BounceUpDownBehavior bounceUpDownBehavior)
                        {
                            bounceUpDownBehavior.OnCollideTileHorizontal();
                        }

                        return;
                    }
                }
                
                
               
            }
            
            
            // Null collision data halts all motion and clears both physics remainders.
            if (data == null) {
                SpeedX = 0;
                SpeedY = 0;
                physics.ZeroRemainderX();
                physics.ZeroRemainderY();
                return;
            }

            if (data.Entity != null) {
                if (!HurtEnable)
                    return;

                Player player = data.Entity.GetComponent<Player>();
                if (player != null && player.CouldBeHited) {
                    player.HitedByEnemy(this);
                }
                else {
                    
                }
            }
            
        }

        /// <summary>
        /// Player contact comes first and returns after hurting. When an entity was hit and
        /// HurtEnable is off, the method returns before the stop logic. In AttackState only the
        /// bounce reacts, forwarding tile or null collisions while its state is Running; other
        /// vertical collisions in AttackState change nothing. Outside AttackState, the boss is
        /// stopped.
        /// </summary>
        protected override void OnCollideY(Actor.CollideData data) {
            if (data != null && data.Entity != null) {
                Player player = data.Entity.GetComponent<Player>();

                if (!HurtEnable)
                    return;

                if (player != null && player.CouldBeHited) {
                    player.HitedByEnemy(this);
                    return;
                }
            }
            


            if (stateMachine.CurrentState is AttackState) {
                if (behaviorMachine.CurrentBehavior is BounceUpDownBehavior) {
                    if (data == null || data.ObjectType == Actor.ObjectType.Tile) {
                        if (behaviorMachine.CurrentBehavior is BounceUpDownBehavior bounceUpDownBehavior) {
                            if (bounceUpDownBehavior.CurrentState == Behavior.State.Running) {
                                bounceUpDownBehavior.OnCollideTileVertical();
                            }
                        }
                        return;
                    }
                }

            }
            else {
                SpeedX = 0;
                SpeedY = 0;
                physics.ZeroRemainderX();
                physics.ZeroRemainderY();
            }
            
            
        }
        #endregion
        
        public override void DebugRender(Batcher batcher) {
            // Debug rendering only draws the eye-sight rectangle.
            eyeSight.DebugRender(batcher);
        }
        
    }
}
