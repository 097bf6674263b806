/*
 * Drives a large cactus boss through a state machine and a behavior machine that run side by side.
 * The states handle presentation and timing: hidden, appearing, idle, attacking, and dying in
 * three timed phases. The behaviors carry out the two attacks. Each time the boss enters the
 * attack state it takes the next entry of a repeating pattern and starts the matching behavior.
 * The stone-spawning helpers near the end send the state machine back to idle, and the idle timer
 * then leads to the next attack. Animation-end callbacks chain the appear and shake-hand phases,
 * and every hit flashes the boss, pauses time briefly and starts the death sequence once hp is
 * spent.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.AI.FSM;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using Nez.Systems;
using Nez.UI;
using GalnoLio;
using GalnoLio.Seq;
using Color = Microsoft.Xna.Framework.Color;
using GalnoLio.Utils;
using static QualeLia.CatHeroBoss;

namespace QualeLia
{
    public class BossBigCactus : CatHeroBoss
    {
        /// <summary>
        /// Queue of behavior types, one consumed per attack; SetupPattern rebuilds it whenever it
        /// has been used up.
        /// </summary>
        BehaviorPattern currentPattern;
        /// <summary>
        /// Selects the band variant of every atlas except the empty one; OnInit reads it, so it
        /// must be set in the constructor.
        /// </summary>
        bool isBand = false;

        /// <summary>
        /// When true, the end of the Appear animation goes straight to AttackState instead of
        /// IdleState.
        /// </summary>
        public bool IsAttackOnAppear = false;
        /// <summary>
        /// Read each time the pattern is rebuilt, so a change takes effect only after the current
        /// sequence runs out.
        /// </summary>
        public bool IsOnlyFireStone = false;

        /// <summary>
        /// Seconds spent in IdleState before the next attack; idle is re-entered after each stone
        /// is spawned, so this is the gap between attacks.
        /// </summary>
        public float AttackDuring = 3;

        public BossBigCactus(int id, bool isBand) : base(id)
        {
            this.isBand = isBand;
        }

        protected override void OnInit()
        {
            HurtEnable = true;

            // Frame size for slicing most atlases; the shake-hand sheets are sliced into larger
            // 128 by 96 frames below.
            int width = 96;
            int height = 80;

            var appearAtlas = isBand ? "big_cactus_band_appear" : "big_cactus_appear";
            var idleAtlas = isBand ? "big_cactus_band_idle" : "big_cactus_idle";
            var knockAtlas = isBand ? "big_cactus_band_knock" : "big_cactus_knock";

            var deadIntroAtlas = isBand ? "big_cactus_band_dead_intro" : "big_cactus_dead_intro";
            var deadAtlas = isBand ? "big_cactus_band_dead" : "big_cactus_dead";
            var deadOutAtlas = isBand ? "big_cactus_band_dead_out" : "big_cactus_dead_out";

            var fireAtlas = isBand ? "big_cactus_band_fire" : "big_cactus_fire";
            var shakeHandAtlas = isBand ? "big_cactus_band_shake_hand" : "big_cactus_shake_hand";
            var shakeHandPreAtlas = isBand ? "big_cactus_band_shake_hand_pre" : "big_cactus_shake_hand_pre";

            // The empty atlas has no band variant and is shared by both looks.
            var emptyRole = ContentUtils.LoadRoleTexture("big_cactus_empty");
            var appearRole = ContentUtils.LoadRoleTexture(appearAtlas);
            var idleRole = ContentUtils.LoadRoleTexture(idleAtlas);
            var knockRole = ContentUtils.LoadRoleTexture(knockAtlas);

            var deadIntroRole = ContentUtils.LoadRoleTexture(deadIntroAtlas);
            var deadRole = ContentUtils.LoadRoleTexture(deadAtlas);
            var deadOutRole = ContentUtils.LoadRoleTexture(deadOutAtlas);

            var fireRole = ContentUtils.LoadRoleTexture(fireAtlas);
            var shakeHandRole = ContentUtils.LoadRoleTexture(shakeHandAtlas);
            var shakeHandPreRole = ContentUtils.LoadRoleTexture(shakeHandPreAtlas);


            var emptySpriteList = Sprite.SpritesFromAtlas(emptyRole, width, height);
            var appearSpriteList = Sprite.SpritesFromAtlas(appearRole, width, height);
            var idleSpriteList = Sprite.SpritesFromAtlas(idleRole, width, height);
            var knockSpriteList = Sprite.SpritesFromAtlas(knockRole, width, height);

            var deadIntroSpriteList = Sprite.SpritesFromAtlas(deadIntroRole, width, height);
            var deadSpriteList = Sprite.SpritesFromAtlas(deadRole, width, height);
            var deadOutSpriteList = Sprite.SpritesFromAtlas(deadOutRole, width, height);

            var fireSpriteList = Sprite.SpritesFromAtlas(fireRole, width, height);
            var shakeHandSpriteList = Sprite.SpritesFromAtlas(shakeHandRole, 128, 96);
            var shakeHandPreSpriteList = Sprite.SpritesFromAtlas(shakeHandPreRole, 128, 96);

            // Only the 128 by 96 shake-hand frames get an explicit origin; the other frame lists
            // keep the origin SpritesFromAtlas gave them.
            shakeHandSpriteList.UpdateOrigin(new Vector2(64, 56));
            shakeHandPreSpriteList.UpdateOrigin(new Vector2(64, 56));

            // The third argument is frames per second: Appear, Idle and DeadOut run at 4,
            // ShakeHandPre at 6, and the rest at 10.
            animator.AddAnimation("Empty", emptySpriteList.ToArray(), 10);
            animator.AddAnimation("Appear", appearSpriteList.ToArray(), 4);
            animator.AddAnimation("Idle", idleSpriteList.ToArray(), 4);
            animator.AddAnimation("Knock", knockSpriteList.ToArray(), 10);
            animator.AddAnimation("Fire", fireSpriteList.ToArray(), 10);

            animator.AddAnimation("ShakeHandPre", shakeHandPreSpriteList.ToArray(), 6);
            animator.AddAnimation("ShakeHand", shakeHandSpriteList.ToArray(), 10);

            animator.AddAnimation("DeadIntro", deadIntroSpriteList.ToArray(), 10);
            animator.AddAnimation("Dead", deadSpriteList.ToArray(), 10);
            animator.AddAnimation("DeadOut", deadOutSpriteList.ToArray(), 4);

            // Starts facing left (-1); Facing also decides which side the attack box is placed on
            // and is handed to each flying stone.
            Facing = -1;
            // With 15 hp, the stage controller's thresholds at 9 and 3 remaining are reached after
            // 6 and 12 points of damage.
            hp = 15;
        }

        protected override void InitStateMachine()
        {
            // Starts hidden, showing the Empty animation until Appear is called.
            stateMachine = new StateMachine<CatHeroEnemy>(this, new HideState());
            stateMachine.AddState(new AppearState());
            stateMachine.AddState(new IdleState());
            stateMachine.AddState(new AttackState());
            stateMachine.AddState(new KnockState());
            stateMachine.AddState(new AttackState());
            stateMachine.AddState(new DeadIntroState());
            // The dead state loops its animation and keeps the entity, so the DeadDisAppearState
            // phase can still play and fade it afterwards.
            var deadState = new DeadState()
            {
                IsDeadAnimEndDestroy = false,
                IsLoopingAnim = true,
            };
            stateMachine.AddState(deadState);
            stateMachine.AddState(new DeadDisAppearState());
        }

        protected override void InitBehaviorMachine()
        {
            // EmptyBehavior is the default, so nothing attacks until OnAttackStateStart picks a
            // behavior.
            behaviorMachine = new BehaviorMachine(Entity, new EmptyBehavior(this));
            behaviorMachine.AddBehavior(new FireStoneBehavior(this));
            var behavior = new ShakeHandBehavior(this);
            // Each falling-stone event spawns a stone above the player, returns the boss to idle,
            // shakes the camera and plays a sound.
            behavior.OnFallingStoneEvent += () =>
            {
                StartFallingStone();
                CameraUtils.ShakeSmall();
                SoundUtils.PlaySfx(FMODSfxKey.enemy_fire_bullet);
            };
            behavior.FallingTimes = 6;

            behaviorMachine.AddBehavior(behavior);

            behaviorMachine.OnBehaviorFinishEvent += OnBehaviorFinish;

            // The pattern must exist before OnAttackStateStart first runs, because that method
            // reads it directly.
            currentPattern = new BehaviorPattern();
            SetupPattern();
        }

        void SetupPattern()
        {
            // In normal mode one cycle is four attacks: stone, stone, shake, shake. After that the
            // pattern is rebuilt and starts again with a stone.
            currentPattern.Reset();
            if (IsOnlyFireStone)
            {
                currentPattern.Add(typeof(FireStoneBehavior));
            }
            else
            {
                currentPattern.Add(typeof(FireStoneBehavior));
                currentPattern.Add(typeof(FireStoneBehavior));
                currentPattern.Add(typeof(ShakeHandBehavior));
                currentPattern.Add(typeof(ShakeHandBehavior));
            }
        }

        void OnBehaviorFinish(Behavior behavior)
        {

        }

        #region 状态机

        public override void Appear()
        {
            stateMachine.ChangeState<AppearState>();
        }

        protected override void OnHideStateStart()
        {
            animator.Play("Empty");
        }

        /// <summary>
        /// ClampForever holds the last frame; OnAnimEnd then hands over to the attack or idle
        /// state.
        /// </summary>
        protected override void OnAppearStateStart()
        {
            TriggerAppearStartEvent();

            animator.Play("Appear", SpriteAnimator.LoopMode.ClampForever
            );
        }

        protected override void OnIdleStateStart()
        {
            animator.Play("Idle");
        }

        protected override void OnDeadIntroStateStart()
        {
            // Clears any live shake-hand hitbox and stops the current behavior, so nothing hits or
            // spawns during the death sequence.
            RemoveAttackBox();
            behaviorMachine.Stop();

            Animator.Play("DeadIntro", SpriteAnimator.LoopMode.ClampForever);

            var explosion = CreateExplosion(Physics.Collider.Bounds.Center, 0.2f, 2);
            explosion.Width = 16;
        }

        protected override void OnDeadIntroStateUpdate(float deltaTime)
        {
            // Death runs in timed phases: 2.5 s of DeadIntro, then 1.2 s in DeadState before the
            // dead-end event and the disappear phase.
            if (stateMachine.ElapsedTimeInState >= 2.5f)
            {
                SoundUtils.PlaySfx(FMODSfxKey.enemy_dead_fall);
                stateMachine.ChangeState<DeadState>();
            }
        }

        protected override void OnDeadStateStart()
        {
            // Clears any fall requested earlier, so only a StartFall call made after this point
            // moves the body during the disappear phase.
            isFalling = false;
        }

        protected override void OnDeadStateUpdate(float deltaTime)
        {
            float during = 1.2f;
            if (stateMachine.ElapsedTimeInState >= during)
            {
                TriggerDeadEndEvent();
                stateMachine.ChangeState<DeadDisAppearState>();
            }
        }

        /// <summary>
        /// Set by StartFall; while true in the disappear phase, SpeedY is set to 1 and applied on
        /// every update.
        /// </summary>
        bool isFalling = false;

        protected override void OnDeadDisappearStateStart()
        {
            Animator.Play("DeadOut", SpriteAnimator.LoopMode.ClampForever);

            Entity.AddComponent(new FadeOut(5));

            // Horizontally centred on the collider and 16 px above its bottom edge.
            var pos = new Vector2(Physics.Collider.Bounds.Center.X, Physics.Collider.Bounds.Bottom - 16);
            var explosion = CreateExplosion(pos, 0.1f, 4);
            explosion.Height = 8;
            explosion.Left = 0;
        }

        protected override void OnDeadDisappearStateUpdate(float deltaTime)
        {
            
            if (isFalling)
            {
                SpeedY = 1;
                ApplyMovement();
            }
        }

        public void StartFall()
        {
            isFalling = true;
        }

        protected override void OnIdleStateUpdate(float deltaTime)
        {
            // ElapsedTimeInState restarts on each entry to idle, so this counts from the last
            // return to idle.
            if (stateMachine.ElapsedTimeInState >= AttackDuring) stateMachine.ChangeState<AttackState>();
        }

        void ChooseAttackBehavior()
        {
            // Refills the queue before reading from it once every entry has been consumed.
            if (currentPattern.IsFinished)
                SetupPattern();
        }

        protected override void OnAttackStateStart()
        {
            ChooseAttackBehavior();

            // CurrentName is matched against nameof, so it must yield the behavior type's simple
            // name.
            switch (currentPattern.CurrentName)
            {
                case nameof(ShakeHandBehavior):
                    // When the same attack comes twice in a row, the running behavior is reset so
                    // the attack restarts, rather than the machine changing to the behavior it
                    // already has.
                    if (behaviorMachine.CurrentBehavior is ShakeHandBehavior)
                    {
                        behaviorMachine.ResetCurrentBehavior();
                    }
                    else
                        behaviorMachine.ChangeBehavior<ShakeHandBehavior>();
                    // The wind-up plays first; when it ends, OnAnimEnd starts the ShakeHand
                    // animation and the hitbox.
                    animator.Play("ShakeHandPre", SpriteAnimator.LoopMode.ClampForever);
                    break;
                case nameof(FireStoneBehavior):
                    if (behaviorMachine.CurrentBehavior is FireStoneBehavior)
                    {
                        behaviorMachine.ResetCurrentBehavior();
                    }
                    else
                        behaviorMachine.ChangeBehavior<FireStoneBehavior>();
                    break;
            }

            // Advancing after the dispatch means CurrentName named the behavior that was just
            // started.
            currentPattern.Next();
        }

        protected override void OnAnimEnd(string animName)
        {
            switch (animName)
            {
                case "Appear":
                    TriggerAppearEndEvent();
                    if (IsAttackOnAppear) stateMachine.ChangeState<AttackState>(); else stateMachine.ChangeState<IdleState>();
                    break;
                case "ShakeHandPre":
                    animator.Play("ShakeHand", SpriteAnimator.LoopMode.ClampForever);
                    StartShakeHand();
                    break;
                case "ShakeHand":
                    // The cast yields null when another behavior is current, and the end callback
                    // is then skipped.
                    var behavior = behaviorMachine.CurrentBehavior as ShakeHandBehavior;
                    if (behavior != null) behavior.OnShakeHandEnd();
                    break;
            }
        }

        #endregion

        #region Hit

        public override void OnHurtTarget(Entity entity)
        {

        }

        public override bool CouldBeHited => true;

        /// <summary>
        /// hp is not changed here; the switch to dying happens only if hp is already at zero or
        /// below when this runs. The bullet overload below does the same.
        /// </summary>
        protected override void OnHitByAttack(AttackBox attackBox)
        {
            SoundUtils.PlaySfx(FMODSfxKey.enemy_explode);

            ShineRed(0.1f);
            var timeService = Core.GetGlobalManager<TimeService>();
            timeService.PauseTime(0.1f, 0.2f);
            if (hp <= 0)
            {
                stateMachine.ChangeState<DeadIntroState>();
            }
        }

        protected override void OnHitByAttack(Bullet bullet)
        {
            SoundUtils.PlaySfx(FMODSfxKey.enemy_explode);
            
            ShineRed(0.1f);
            var timeService = Core.GetGlobalManager<TimeService>();
            timeService.PauseTime(0.1f, 0.2f);
            if (hp <= 0)
            {
                stateMachine.ChangeState<DeadIntroState>();
            }
        }

        #endregion

        void StartShakeHand()
        {
            CreateNormalAtkBox(0.5f);
        }

        AttackBox AttackBox { get; set; }

        /// <summary>
        /// Places a 24 by 24 trigger box just outside the facing side. For a collider from x 100 to
        /// 196 with bottom 200 facing -1, the point is (100 - 12, 200 - 12) = (88, 188); facing
        /// right it would be (196 + 12, 188) = (208, 188).
        /// </summary>
        protected void CreateNormalAtkBox(float during)
        {
            int width = 24;
            var left = (int)Physics.Collider.Bounds.Left;
            var right = (int)Physics.Collider.Bounds.Right;
            var bottom = (int)Physics.Collider.Bounds.Bottom;

            Vector2 pos = new Vector2(right + Facing * width / 2, bottom - width / 2);
            if (Facing == -1)
            {
                pos = new Vector2(left + Facing * width / 2, bottom - width / 2);
            }
            var attackBoxEntity = Core.Scene.CreateEntity("AttackBox", pos);
            var collider = attackBoxEntity.AddComponent(new BoxCollider(width, width));
            collider.IsTrigger = true;
            // SetFlagExclusive leaves the box on the enemy-attack layer only and colliding with
            // the hero layer only.
            Flags.SetFlagExclusive(ref collider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.EnemyAtkBox));
            Flags.SetFlagExclusive(ref collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));

            var attackBox = attackBoxEntity.AddComponent(new AttackBox(Entity, Facing));
            var spriteW = 96;
            attackBox.AttackEffectInfo = new AttackEffectInfo("Effect/hit_sparkle", spriteW, spriteW, Vector2.Zero);
            attackBox.During = during;
            // When the box is destroyed after its duration, the handle is cleared so
            // RemoveAttackBox does not destroy it a second time.
            attackBox.OnDestroyEvent += e =>
            {
                AttackBox = null;
            };

            // Only one box is tracked; a new one replaces the reference without removing the
            // previous box.
            AttackBox = attackBox;
        }

        protected void RemoveAttackBox()
        {
            if (AttackBox != null)
            {
                AttackBox.Entity.Destroy();
                AttackBox = null;
            }
        }

        public void StartFallingStone()
        {
            // Aims at the player's x, or at the middle of the scene when there is no player; the
            // stone starts at the camera's top edge.
            int x = GalnoLio.BaseGameScene.Width / 2;
            if (GameScene.Player != null)
                x = (int)GameScene.Player.Transform.Position.X;
            var rectF = Core.Scene.Camera.Bounds;
            float y = rectF.Top;
            EntityUtils.CreateFallingStone(new Vector2(x, y));
            // Returning to idle restarts the AttackDuring countdown to the next attack.
            stateMachine.ChangeState<IdleState>();
        }

        public void StartFireStone()
        {
            // The stone spawns at the boss's own position and is given the boss's Facing.
            var pos = Transform.Position;
            CreateFlyingStone(pos);
            stateMachine.ChangeState<IdleState>();
        }

        FlyingStone CreateFlyingStone(Vector2 pos)
        {
            var entity = Core.Scene.CreateEntity("FlyingStone", pos);
            // The stone gets a 16 by 16 collider, an Actor and the level's tiled-map mover before
            // its FlyingStone component is added.
            entity.AddComponent(new BoxCollider(16, 16));
            entity.AddComponent(new Actor());
            entity.AddComponent(CatHeroLevel.GetTiledMapMover());
            return entity.AddComponent(new FlyingStone(Facing));
        }
    }
}
