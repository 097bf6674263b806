/*
 * A first-phase ghost boss that chases the player, vanishes at every third remaining hit point,
 * and falls as a fake body when killed. Its state machine starts in Hide, which moves straight to
 * Appear unless it was entered from DisAppear. In that case the ghost stays hidden until
 * StartAppear is called. When the Appear clip ends, OnAnimEnd re-enables physics and enters
 * Attack, where ChasingBehavior steers the ghost. Knock ends either in DisAppear, which floats the
 * ghost 64 units up before the vanish clip, or in Idle, which passes straight to Attack. A hit
 * that drops HP to zero goes to DeadIntro, and the end of its DeadHit clip swaps in a falling fake
 * body.
 */
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Utils;
using Nez;
using Nez.Tiled;
using Microsoft.Xna.Framework;
using Nez.Textures;
using Nez.AI.FSM;
using Nez.Sprites;

namespace QualeLia
{
    /// <summary>
    /// 大精灵boss 第一阶段 幽灵boss 
    /// </summary>
    public class BossBigGhost : CatHeroBoss
    {
        private Vector2 hideLocation;

        // 是否是绷带幽灵
        private readonly bool isBand = false;

        public BossBigGhost(int id, bool isBand) : base(id)
        {
            // Selects the bandaged sprite set. The vanish clip is shared by both variants.
            this.isBand = isBand;
        }


        protected override void OnInit()
        {
            HurtEnable = true;
            int width = 64;
            string appearAnimKey = isBand ? "big_ghost_band_appear" : "big_ghost_appear";
            string idleAnimKey = isBand ? "big_ghost_band_idle" : "big_ghost_idle";
            string knockAnimKey = isBand ? "big_ghost_band_knock" : "big_ghost_knock";
            string deadHitAnimKey = isBand ? "big_ghost_band_dead_hit" : "big_ghost_dead_hit";
            string cryAnimKey = isBand ? "big_ghost_band_cry" : "big_ghost_cry";

            List<Sprite> sprites_appear =
                Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture(appearAnimKey), width, width);
            List<Sprite> sprites_disappear =
                Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("big_ghost_disappear"), 80, 80);
            List<Sprite> sprites_knock =
                Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture(knockAnimKey), width, width);
            List<Sprite> sprites_idle =
                Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture(idleAnimKey), width, width);
            List<Sprite> sprites_dead =
                Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture(deadHitAnimKey), width, width);
            List<Sprite> sprites_cry =
                Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture(cryAnimKey), width, width);


            animator.AddAnimation("Appear", sprites_appear.ToArray(), 10);
            animator.AddAnimation("Idle", sprites_idle.ToArray(), 10);
            animator.AddAnimation("Knock", sprites_knock.ToArray(), 10);
            animator.AddAnimation("DisAppear", sprites_disappear.ToArray(), 10);
            // Both death clips run at 4 frames per second instead of 10.
            animator.AddAnimation("DeadHit", sprites_dead.ToArray(), 4);
            animator.AddAnimation("Dead", sprites_cry.ToArray(), 4);

            Facing = -1;
            // Nine hit points. Under the HP % 3 rule in OnKnockStateEnd, this gives two vanishes,
            // at 6 and at 3.
            hp = 9;
        }

        protected override void InitStateMachine()
        {
            stateMachine = new StateMachine<CatHeroEnemy>(this, new CatHeroEnemy.HideState());
            stateMachine.AddState(new CatHeroEnemy.AppearState());
            stateMachine.AddState(new CatHeroEnemy.DisAppearState());
            stateMachine.AddState(new CatHeroEnemy.IdleState());
            stateMachine.AddState(new CatHeroEnemy.AttackState());
            stateMachine.AddState(new CatHeroEnemy.KnockState());
            stateMachine.AddState(new CatHeroEnemy.DeadIntroState());
            // 取消掉死亡状态 独立 merge 到boss 内处理  
            CatHeroEnemy.DeadState deadState = new CatHeroEnemy.DeadState();
            deadState.IsDeadAnimEndDestroy = false;
            stateMachine.AddState(deadState);
        }

        protected override void InitBehaviorMachine()
        {
            ChasingBehavior behavior = new ChasingBehavior(this);
            // The chase target is bound only if a player exists when the behaviors are built.
            if (GameScene.Player != null)
            {
                behavior.Target = GameScene.Player.Entity;
            }

            MoveToBehavior disappearingBehavior = new MoveToBehavior(this, hideLocation);
            // The rise before vanishing moves at speed 2.
            disappearingBehavior.MoveSpeed = 2;

            behaviorMachine = new BehaviorMachine(Entity, behavior);
            behaviorMachine.AddBehavior(disappearingBehavior);
            // Only a finishing MoveToBehavior is acted on. The chase behavior finishing does
            // nothing here.
            behaviorMachine.OnBehaviorFinishEvent += OnBehaviorFinish;
        }

        private void OnBehaviorFinish(Behavior behavior)
        {
            if (behavior is MoveToBehavior disappearingBehavior)
            {
                // Physics stays off from the start of the vanish clip until the Appear clip ends.
                Physics.Enabled = false;
                animator.Play("DisAppear", SpriteAnimator.LoopMode.ClampForever);
                SoundUtils.PlaySfx("boss_pre_atk");
            }
        }

        protected override void OnAnimEnd(string animName)
        {
            switch (animName)
            {
                case "Appear":
                    TriggerAppearEndEvent();
                    // 出现动画播放完毕 
                    // 重新启用 物理碰撞  
                    physics.Enabled = true;
                    stateMachine.ChangeState<CatHeroEnemy.AttackState>();
                    break;
                case "DisAppear":
                    // 消失动画 播放完毕 
                    stateMachine.ChangeState<CatHeroEnemy.HideState>();
                    TriggerDisappearEndEvent();
                    break;
                case "DeadHit":
                    // 无法删除 需要做动画  
                    Animator.Enabled = false;
                    Physics.Enabled = false;
                    int colWidth = 32;
                    int colHeight = 32;
                    List<Sprite> sprites = Sprite.SpritesFromAtlas(
                        ContentUtils.LoadRoleTexture(isBand ? "big_ghost_band_cry" : "big_ghost_cry"),
                        64,
                        64);

                    // The fake body uses 64x64 cry frames with a 32x32 collider. When it touches
                    // the floor, it raises the dead-end event, then explodes at its position and
                    // fades out over 3.
                    var activeItem = GenerateFakeDeadBoss(
                        sprites,
                        colWidth,
                        colHeight
                    );
                    activeItem.OnTouchFloorEvent += TriggerDeadEndEvent;
                    activeItem.OnTouchFloorEvent += () =>
                    {
                        Vector2 pos = activeItem.Transform.Position;
                        CreateExplosion(pos, 0.1f, 2);

                        // 渐弱  
                        activeItem.Entity.AddComponent(new FadeOut(3));
                    };

                    break;
            }
        }


        protected override void OnHideStateStart()
        {
        }

        protected override void OnHideStateUpdate(float deltaTime)
        {
            // Hide entered from DisAppear freezes the ghost and waits for StartAppear to be called
            // from outside. Any other entry, including the initial state, appears at once.
            if (stateMachine.PreviousState is CatHeroEnemy.DisAppearState)
            {
                // 不移动  
                Animator.Enabled = false;
            }
            else
            {
                StartAppear();
            }
        }

        public void StartAppear()
        {
            stateMachine.ChangeState<CatHeroEnemy.AppearState>();
        }

        protected override void OnAppearStateStart()
        {
            if (behaviorMachine.CurrentBehavior is not ChasingBehavior)
            {
                // 需要恢复 动作状态 始终切切换到chase behavior   
                behaviorMachine.ChangeBehavior<ChasingBehavior>();
            }

            // Re-enables the animator that Hide turned off.
            Animator.Enabled = true;
            UpdateFlipX();
            // 出现 且后置恢复  
            animator.Play("Appear", SpriteAnimator.LoopMode.ClampForever);
        }


        protected override void OnDisAppearStateStart()
        {
            TriggerDisappearStartEvent();
            MoveToBehavior disappearingBehavior = behaviorMachine.ChangeBehavior<MoveToBehavior>() as MoveToBehavior;
            // The target is 64 units above the current position, since negative Y is up, so the
            // ghost rises before it vanishes.
            disappearingBehavior.TargetPos = Transform.Position + new Vector2(0, -64);
        }

        protected override void OnDisappearStateUpdate(float deltaTime)
        {
            // Once the rise finishes, updates stop and the ghost holds still while the DisAppear
            // clip plays.
            if (behaviorMachine.CurrentBehavior.CurrentState == Behavior.State.Finished) return;
            behaviorMachine.Update(deltaTime);
            ApplyMovement();
        }

        protected override void OnIdleStateUpdate(float deltaTime)
        {
            // Idle is only a pass-through to Attack.
            stateMachine.ChangeState<CatHeroEnemy.AttackState>();
        }

        protected override void OnAttackStateStart()
        {
            animator.Play("Idle");
        }

        protected override void OnAttackStateUpdate(float deltaTime)
        {
            // Chasing advances only in this state. The rise before vanishing has its own update in
            // OnDisappearStateUpdate.
            behaviorMachine.Update(deltaTime);
            UpdateMovement();
        }

        protected override void OnDeadIntroStateStart()
        {
            Animator.Play("DeadHit", SpriteAnimator.LoopMode.ClampForever);
        }

        protected override void OnDeadIntroStateUpdate(float deltaTime)
        {
            // 死亡状态 后退  
            float introSpeedX = Facing * -1 * 5;
            Physics.MoveX(introSpeedX * Time.DeltaTime, null);
        }

        protected override void CalcMoveY()
        {
            // 直接y轴 ascend speed 
            SpeedY = MoveDirY * MoveSpeed * Time.TimeScale;
        }

        public override void OnHurtTarget(Entity entity)
        {
        }

        public override bool CouldBeHited => true;

        protected override void OnHitByAttack(AttackBox attackBox)
        {
            SoundUtils.PlaySfx("enemy_explode");
            // A hit that leaves HP at zero or below goes to DeadIntro instead of Knock.
            if (HP <= 0)
            {
                stateMachine.ChangeState<CatHeroEnemy.DeadIntroState>();
                return;
            }

            stateMachine.ChangeState<CatHeroEnemy.KnockState>();
        }


        protected override void OnKnockStateEnd()
        {
            // For example, HP 8 or 7 returns to Idle, while HP 6 and HP 3 vanish. Zero never
            // reaches this check, because OnHitByAttack sends it to DeadIntro.
            if (HP % 3 == 0)
            {
                stateMachine.ChangeState<CatHeroEnemy.DisAppearState>();
            }
            else
            {
                stateMachine.ChangeState<CatHeroEnemy.IdleState>();
            }
        }


        /// <summary>
        /// Places the ghost at the player's X and a fixed Y of 96. The position is left unchanged
        /// if there is no player.
        /// </summary>
        public void SnapToPlayerHead()
        {
            Player player = GameScene.Player;
            if (player == null) return;
            // 初始化瞬间  
            float x = player.Transform.Position.X;
            // 天花板  
            int y = 96;
            Transform.Position = new Vector2(x, y);
        }
    }
}
