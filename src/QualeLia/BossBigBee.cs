/*
 * A two-phase flying bee boss driven by a state machine and a behavior machine. In phase One it
 * flies down during the intro, then alternates a three-second idle with a cycle of SimpleAttack,
 * FlyUpCallBee and FlyUpThrowBomb behaviors. In phase Two it plays a reborn animation and repeats
 * DashForward. Each finished behavior returns the boss to IdleState, which starts the next attack
 * only in the Attacking stage. A fatal hit plays a phase-specific dying animation, raises the
 * dead-start event and destroys the entity. A separate Dead path lets the body fall, land and
 * raise the dead-end event after one second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.AI.FSM;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Utils;
using Flags = Nez.Flags;
using Sprite = Nez.Textures.Sprite;
using Time = Nez.Time;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace QualeLia
{
    /// <summary>
    /// 大黄蜂Boss
    /// </summary>
    public class BossBigBee : CatHeroBoss
    {
        /// <summary>
        /// Stage gates automatic attacks: only Attacking lets IdleState start one.
        /// </summary>
        public enum Stage
        {
            None,
            Intro,
            Attacking,
            Ending,
        }
        
        /// <summary>
        /// Phase picks the intro, the attack pattern and the dying animation.
        /// </summary>
        public enum Phase
        {
            One,
            Two
        }
        
        private Phase phase = Phase.One;
        public Phase CurrentPhase
        {
            get => phase;
            set => phase = value;
        }
        
        private Stage stage = Stage.None;
        /// <summary>
        /// Setter only; the class reads the field directly.
        /// </summary>
        public Stage CurrentStage
        {
            set => stage = value;
        }
        
        private BehaviorPattern currentPattern;
        
        /// <summary>
        /// Selects the band idle, flying and dead-intro sprite sheets.
        /// </summary>
        private bool isBand = false;
        private bool isDeadAnimEnd = false;
        private bool isStopStateMachine = false;
        /// <summary>
        /// Seconds spent in IdleState between attacks once the stage is Attacking.
        /// </summary>
        public float IdleTime = 3f;
        /// <summary>
        /// Seconds spent in DeadState before the body starts moving.
        /// </summary>
        private float deadDelayMoveTime = 0.2f;

        public BossBigBee(int id, bool isBand) : base(id){
            this.isBand = isBand;
        }
        
        /// <summary>
        /// Resets flags, stage and phase to their starting values before the sprites are loaded.
        /// </summary>
        protected override void OnInit()
        {
            HurtEnable = true;
            isDeadAnimEnd = false;
            stage = Stage.None;
            phase = Phase.One;
            // Every sheet is cut into 96×96 frames; the last AddAnimation argument is the frame
            // rate.
            var dim = 96;
            var idleImgName = isBand ? "big_bee_band_idle" : "big_bee_idle";
            var flyImgName = isBand ? "big_bee_band_flying" : "big_bee_flying";
            var deadImgName = isBand ? "big_bee_band_dead_intro" : "big_bee_dead_intro";
            var finalDeadImgName = isBand ? "big_bee_band_dead_intro" : "big_bee_dead_intro";

            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture(idleImgName), dim, dim);
            var flyingSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture(flyImgName), dim, dim);
        
            var atkPreSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_bee_attack_pre"), dim, dim);
            var atkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_bee_attack"), dim, dim);
            var finalAtkSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_bee_final_attack"), dim, dim);
        
            var deadSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture(deadImgName), dim, dim);
            var deadSecIntro = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_bee_sec_dead_intro"), dim, dim);
            var deadOnFloorSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture(finalDeadImgName), dim, dim);
            var rebornSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_bee_on_floor_to_normal"), dim, dim);
            var finalDeadSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_bee_dead"), dim, dim);
        
            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.AddAnimation("Flying", flyingSprites.ToArray(), 10);
        
            animator.AddAnimation("AttackPre", atkPreSprites.ToArray(), 10);
            animator.AddAnimation("Attack", atkSprites.ToArray(), 10);
            animator.AddAnimation("FinalAttack", finalAtkSprites.ToArray(), 4);
        
            animator.AddAnimation("DeadIntro", deadSprites.ToArray(), 4);
            animator.AddAnimation("SecDeadIntro", deadSecIntro.ToArray(), 4);
            animator.AddAnimation("DeadOnFloor", deadOnFloorSprites.ToArray(), 4);
            animator.AddAnimation("Dead", finalDeadSprites.ToArray(), 4);
            animator.AddAnimation("Reborn", rebornSprites.ToArray(), 6);
            
            
            // Starts facing left (-1), the side CreateNormalAtkBox uses the left edge for, with 15
            // hit points.
            Facing = -1;
            hp = 15;
        }
        
        /// <summary>
        /// Animation ends drive the transitions. AttackPre leads to the real attack, Reborn starts
        /// phase Two attacking, and both dead intros remove this entity. Dead starts the fall.
        /// </summary>
        protected override void OnAnimEnd(string animName)
        {
            switch (animName)
            {
                case "AttackPre":
                    OnPreAttackEnd();
                    break;
                case "Reborn":
                    // The reborn bee skips the fly-down that ends the intro, so its attacks start here.
                    CurrentStage = Stage.Attacking;
                    stateMachine.ChangeState<AttackState>();
                    break;
                case "DeadIntro":
                    // 死亡第一阶段的死亡结束后，销毁自己
                    TriggerDeadStartEvent();
                    // 销毁自己
                    Entity.Destroy();
                    break;
                case "SecDeadIntro":
                    TriggerDeadStartEvent();
                    // 销毁自己
                    Entity.Destroy();
                    break;
                case "Dead":
                    OnDeadAnimEnd();
                    break;
            }
        }
        
        private void OnDeadAnimEnd()
        {
            // Starts the Dead path: physics back on, collider cut to 16 high, hit flag cleared.
            // MoveDirY 1 and MoveSpeed 1 give SpeedY = 1 × TimeScale in CalcMoveY, which DeadState
            // applies after deadDelayMoveTime.
            isDeadAnimEnd = true;
            Physics.Enabled = true;
            var collider = Physics.Collider as BoxCollider;
            collider.SetHeight(16);
            isHited = false;
            MoveDirY = 1;
            MoveSpeed = 1;
        }

        public override void OnHurtTarget(Entity entity)
        {
            // Touching a target does nothing here; damage comes from the AttackBox entity.
            return;
        }

        public override bool CouldBeHited => true;

        protected override void OnHitByAttack(AttackBox attackBox)
        {
            SoundUtils.PlaySfx("enemy_explode");
            ShineRed();
            var timeService = Core.GetGlobalManager<TimeService>();
            // Every hit, fatal or not, gets the short time pause and the large camera shake.
            timeService.PauseTime(0.1f, 0.2f);
            CameraUtils.ShakeLarge();
            // At zero or below, the dying sequence starts from whatever state the boss is in.
            if (HP <= 0)
            {
                stateMachine.ChangeState<DeadIntroState>();
            }
        }

        protected override void InitStateMachine()
        {
            // Starts hidden; AppearState is entered through Appear or, in phase Two, from
            // HideState on its own.
            stateMachine = new StateMachine<CatHeroEnemy>(this, new CatHeroEnemy.HideState());
            stateMachine.AddState( new CatHeroEnemy.AppearState());
            stateMachine.AddState( new CatHeroEnemy.IdleState());
            stateMachine.AddState( new CatHeroEnemy.AttackState());
            stateMachine.AddState( new CatHeroEnemy.DeadIntroState());
            
            var deadState = new CatHeroEnemy.DeadState();
            // The entity is kept after Dead ends, since OnDeadAnimEnd then drives the falling
            // body.
            deadState.IsDeadAnimEndDestroy = false;
            stateMachine.AddState(deadState);
            stateMachine.AddState( new CatHeroEnemy.DeadDisAppearState());
        }
        
        protected override void InitBehaviorMachine()
        {
            behaviorMachine = new BehaviorMachine(Entity, new EmptyBehavior(this));
            var atkBehavior = new SimpleAttackBehavior(this, 1);
            // The attack behavior's start event only plays the wind-up; the hit box comes later
            // from OnAnimEnd.
            atkBehavior.OnAttackStartEvent += OnStartPreAttack;
            behaviorMachine.AddBehavior(atkBehavior);

            // Fly-down target is the collider bottom plus the line-cast floor height, less 48:
            // bottom 200 and floor height 100 give 252.
            var floorHeight = EntityUtils.LineCastFloorHeight(Physics.Collider);
            var bottom = Physics.Collider.Bounds.Bottom + floorHeight;
            behaviorMachine.AddBehavior(new FlyDownBehavior(this, 0.8f, bottom - 48));
            var flyUpCallBeeBehavior = new FlyUpCallBeeBehavior(this);
            behaviorMachine.AddBehavior(flyUpCallBeeBehavior);
            behaviorMachine.AddBehavior(new FlyUpThrowBombBehavior(this));
            behaviorMachine.AddBehavior(new DashForwardBehavior(this));
            // Every behavior end comes back through OnBehaviorFinish.
            behaviorMachine.OnBehaviorFinishEvent += OnBehaviorFinish;
            
            currentPattern = new BehaviorPattern();
            SetupPattern();
        }
        
        /// <summary>
        /// Rebuilds the attack order for the current phase, so a phase change takes effect once the
        /// pattern runs out.
        /// </summary>
        private void SetupPattern()
        {
            currentPattern.Reset();

            switch (phase)
            {
                case Phase.One:
                    currentPattern.Add(typeof(SimpleAttackBehavior));
                    currentPattern.Add(typeof(FlyUpCallBeeBehavior));
                    currentPattern.Add(typeof(FlyUpThrowBombBehavior));
                    break;
                case Phase.Two:
                    currentPattern.Add(typeof(DashForwardBehavior));
                    break;
            }
        }
        
        private void OnBehaviorFinish(Behavior behavior)
        {
            if (behavior is FlyDownBehavior)
            {
                // The fly-down ends the intro: raise the appear-end event, pass through HideState,
                // then set the stage to Attacking before entering IdleState so the idle timer can
                // start an attack.
                TriggerAppearEndEvent();
                stateMachine.ChangeState<HideState>();
                CurrentStage = Stage.Attacking;
                stateMachine.ChangeState<IdleState>();
            }
            else
            {
                stateMachine.ChangeState<IdleState>();
            }
        }
        
        public override void Appear()
        {
            stage = Stage.Intro;
            stateMachine.ChangeState<AppearState>();
        }
        
        protected override void OnHideStateUpdate(float deltaTime)
        {
            // In phase Two, each update while hidden calls Appear, which leaves HideState at once.
            if (phase == Phase.Two)
            {
                Appear();
            }
        }

        protected override void OnAppearStateStart()
        {
            if (phase == Phase.One)
            {
                // In phase One, the fly-down behavior moves the boss while OnAppearStateUpdate
                // updates movement.
                behaviorMachine.ChangeBehavior<FlyDownBehavior>();
                animator.Play("Idle");
            }
            else if (phase == Phase.Two)
            {
                animator.Play("Reborn", SpriteAnimator.LoopMode.ClampForever);
            }
            TriggerAppearStartEvent();
        }

        protected override void OnAppearStateUpdate(float deltaTime)
        {
            UpdateMovement();
        }

        protected override void OnIdleStateStart()
        {
            animator.Play("Idle");
        }

        protected override void OnIdleStateUpdate(float deltaTime)
        {
            UpdateFlipX();
            // Idle only turns to face the player until the stage is Attacking; Ending also never
            // attacks from here.
            if (stage == Stage.None) return;
            if (stage == Stage.Intro) return;
            if (stage == Stage.Attacking)
            {
                // With IdleTime 3, the boss idles three seconds between attacks.
                if (stateMachine.ElapsedTimeInState >= IdleTime)
                {
                    stateMachine.ChangeState<AttackState>();
                }
            }
        }

        private void OnStartPreAttack()
        {
            animator.Play("AttackPre", SpriteAnimator.LoopMode.ClampForever);
        }
        
        private void OnPreAttackEnd()
        {
            animator.Play("Attack", SpriteAnimator.LoopMode.ClampForever);
            // The hit box lasts 0.2, passed to CreateNormalAtkBox as During.
            CreateNormalAtkBox(0.2f);
        }
        
        /// <summary>
        /// The live hit box is cleared when it destroys itself, so RemoveAttackBox never touches a
        /// destroyed entity.
        /// </summary>
        private AttackBox AttackBox { get; set; }

        protected void CreateNormalAtkBox(float during)
        {
            var selfWidth = 28;
            var selfHeight = 12;
            var offsetPos = new Vector2(0, 24);
            var left = (int)physics.Collider.Bounds.Left;
            var right = (int)physics.Collider.Bounds.Right;
            var bottom = (int)physics.Collider.Bounds.Bottom;
            // The box sits just outside the collider on the facing side. Facing right gives x =
            // right + 14, so the 28-wide box spans right to right + 28; facing left gives x = left
            // - 14. y = bottom - 6 + 24 = bottom + 18.
            var pos = new Vector2(right + Facing * selfWidth / 2, bottom - selfHeight / 2) + offsetPos;
            if (Facing == -1)
            {
                pos = new Vector2(left + Facing * selfWidth / 2, bottom - selfHeight / 2) + offsetPos;
            }
            
            var attackBoxEntity = Core.Scene.CreateEntity("AttackBox", pos);

            var box = attackBoxEntity.AddComponent(new BoxCollider(selfWidth, selfHeight));
            box.IsTrigger = true;
            // Exclusive flags put the box only on the enemy attack layer and let it test only
            // against the hero layer.
            Flags.SetFlagExclusive(ref box.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.EnemyAtkBox));
            Flags.SetFlagExclusive(ref box.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));

            var attackBox = attackBoxEntity.AddComponent(new AttackBox(Entity, Facing));
            var effectSize = 96;
            attackBox.AttackEffectInfo = new AttackEffectInfo("Effect/hit_sparkle", effectSize, effectSize);
            attackBox.During = during;
            attackBox.OnDestroyEvent += OnDestroyBox;
            AttackBox = attackBox;
        }
        
        private void OnDestroyBox(Entity e)
        {
            AttackBox = null;
        }

        protected void RemoveAttackBox()
        {
            if (AttackBox != null)
            {
                AttackBox.Entity.Destroy();
                AttackBox = null;
            }
        }

        private void ChooseAttackBehavior()
        {
            // Refills the pattern only when it has run out, so the order carries over between
            // attacks.
            if (currentPattern.IsFinished) SetupPattern();
        }

        protected override void OnAttackStateStart()
        {
            ChooseAttackBehavior();
            // The current name matches a behavior type. When that type is already current, as in
            // phase Two where DashForward repeats, it is reset first so it runs again from its
            // start.
            switch (currentPattern.CurrentName)
            {
                case "SimpleAttackBehavior":
                    MoveDirY = 0;
                    if (behaviorMachine.CurrentBehavior is SimpleAttackBehavior) behaviorMachine.ResetCurrentBehavior();
                    behaviorMachine.ChangeBehavior<SimpleAttackBehavior>();
                    break;
                case "FlyUpThrowBombBehavior":
                    if (behaviorMachine.CurrentBehavior is FlyUpThrowBombBehavior) behaviorMachine.ResetCurrentBehavior();
                    animator.Play("Idle");
                    behaviorMachine.ChangeBehavior<FlyUpThrowBombBehavior>();
                    break;
                case "FlyUpCallBeeBehavior":
                    if (behaviorMachine.CurrentBehavior is FlyUpCallBeeBehavior) behaviorMachine.ResetCurrentBehavior();
                    animator.Play("Idle");
                    behaviorMachine.ChangeBehavior<FlyUpCallBeeBehavior>();
                    break;
                case "DashForwardBehavior":
                    MoveDirY = 0;
                    if (behaviorMachine.CurrentBehavior is DashForwardBehavior) behaviorMachine.ResetCurrentBehavior();
                    behaviorMachine.ChangeBehavior<DashForwardBehavior>();
                    animator.Play("FinalAttack", SpriteAnimator.LoopMode.ClampForever);
                    break;
            }

            // Advances after the switch, so the next AttackState takes the following entry.
            currentPattern.Next();
        }

        protected override void OnAttackStateUpdate(float deltaTime)
        {
            UpdateMovement();
        }

        protected override void OnDeadIntroStateStart()
        {
            // Any live hit box is removed and behaviors stopped before the dying animation plays.
            RemoveAttackBox();
            behaviorMachine.Stop();
            switch (phase)
            {
                case Phase.One:
                    SoundUtils.PlaySfx("enemy_dead_fall");
                    Animator.Play("DeadIntro", SpriteAnimator.LoopMode.ClampForever);
                    break;
                case Phase.Two:
                    SoundUtils.PlaySfx("enemy_dead_fall");
                    Animator.Play("SecDeadIntro", SpriteAnimator.LoopMode.ClampForever);
                    break;
            }
        }

        protected override void OnDeadIntroStateUpdate(float deltaTime)
        {
            // Drifts away from the facing side at 5 units per second: facing -1 gives +5 ×
            // deltaTime.
            Physics.MoveX(5 * Facing * -1 * Time.DeltaTime);
        }

        protected override void OnDeadStateStart()
        {
        }
        
        protected override void OnDeadStateUpdate(float deltaTime)
        {
            // The 0.2 s delay holds the body still at the start of DeadState.
            if (stateMachine.ElapsedTimeInState >= deadDelayMoveTime)
            {
                UpdateMovement();
            }
        }

        protected override void OnDeadDisappearStateStart()
        {
            Physics.Enabled = false;
            // Clears the guard so the dead-end event can fire once.
            isStopStateMachine = false;
        }

        protected override void OnDeadDisappearStateUpdate(float deltaTime)
        {
            if (isStopStateMachine) return;
            // After one second in this state the dead-end event fires; isStopStateMachine blocks
            // repeats.
            if (stateMachine.ElapsedTimeInState >= 1)
            {
                isStopStateMachine = true;
                TriggerDeadEndEvent();
            }
        }
        
        protected override void CalcMoveY()
        {
            // No gravity or acceleration: vertical speed is direction times speed, scaled by the
            // time scale.
            SpeedY = MoveDirY * MoveSpeed * Time.TimeScale;
        }
        
        protected override void OnCollideY(Actor.CollideData data)
        {
            // Any vertical collision stops the motion, clears the Y remainder and enters
            // DeadDisAppearState.
            SpeedY = 0;
            physics.ZeroRemainderY();
            stateMachine.ChangeState<DeadDisAppearState>();
        }
        
    }
}
