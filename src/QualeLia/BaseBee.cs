/*
 * Drives a flying enemy that waits until a player enters a sight area tall enough to reach the
 * floor below it. It then drops toward the floor, winds up, and dashes away. Each frame runs a
 * state machine (Idle, Attack, Knock, Dead) next to a behavior machine that performs the moves
 * (empty, vertical drop, fly away). Entering sight switches to AttackState, whose start selects
 * the drop. When the drop finishes, PreAttack plays and the collider shrinks; when PreAttack ends,
 * the trail turns on and fly-away starts. Any hit stops the current move, and a non-actor
 * horizontal collision kills the bee.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.AI.FSM;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Effect;
using GalnoLio.Utils;

namespace QualeLia
{
    public abstract class BaseBee : CatHeroEnemyWithEyeSight
    {
        private BehaviorMachine behaviorMachine;
        /// <summary>
        /// 下探到地板的距离
        /// </summary>
        public int MoveHeight = 48;
        /// <summary>
        /// When true, OnAdd enters AttackState at once instead of waiting for a player to enter
        /// sight.
        /// </summary>
        public bool AttackOnAdd = false;

        private TimeSpriteTail trail;
        
        public BaseBee(int id) : base(id)
        {
        }

        /// <summary>
        /// Speed given to the vertical drop behavior. AttackSpeed goes to the fly-away behavior.
        /// </summary>
        public float FallingSpeed = 1.4f;
        public float AttackSpeed = 3;
        protected override void InitEyeSight()
        {
            IsClipToWall = false;
            eyeSight.OriginWidth = 64;
            // The sight height is the distance to the floor plus the bee's own collider height,
            // rounded down. For example, 40.5 + 16 gives 56.
            float height = GetBottomFloorHeight();
            height += physics.Collider.Bounds.Height;
            eyeSight.Height = Mathf.FloorToInt(height);
        }
        
        protected override void OnAdd()
        {
            HurtEnable = true;
            Physics.IsForceMove = true;
            animator.Play("Idle");
            stateMachine = new StateMachine<CatHeroEnemy>(this, new IdleState());
            stateMachine.AddState(new AttackState());
            stateMachine.AddState(new KnockState());
            stateMachine.AddState(new DeadState());
            
            behaviorMachine = new BehaviorMachine(Entity, new EmptyBehavior(this));
            // The drop target is fixed once, here: the current position moved down by the floor
            // distance found by a line cast from the collider.
            int height = EntityUtils.LineCastFloorHeight(Physics.Collider);
            behaviorMachine.AddBehavior(new MoveToVerticalBehavior(this,Transform.Position + new Vector2(0, height), FallingSpeed));
            behaviorMachine.AddBehavior(new FlyAwayBehavior(this, AttackSpeed));

            InitLayerMask();
            UpdateFlipX();
            
            // This must run after both machines exist, because entering AttackState selects a
            // behavior.
            if (AttackOnAdd)
                stateMachine.ChangeState<AttackState>();

            InitTrail();
        }

        private void InitTrail()
        {
            // The trail samples the animator's sprite every 0.01 seconds, keeps up to 240 copies,
            // and fades each one over 0.2 seconds from black. It is offset 8 units horizontally,
            // signed by Facing, and stays off until PreAttack ends.
            trail = Entity.AddComponent<TimeSpriteTail>(new TimeSpriteTail(animator));
            trail.RenderLayer = -25;
            trail.SetTrailOffset(new Vector2(8 * Facing, 0));
            trail.SetMaxSpriteInstances(240);
            trail.SetSpawnDuring(0.01f);
            trail.SetFadeDuration(0.2f);
            trail.SetInitialColor(Color.Black);
            trail.DisableSpriteTrail(false);
        }

        protected override void OnAnimEnd(string animName)
        {
            switch (animName)
            {
                case "PreAttack":
                    // The end of PreAttack starts the dash: trail on, Attack animation, and the
                    // fly-away behavior.
                    trail.EnableSpriteTrail();
                    animator.Play("Attack");
                    behaviorMachine.ChangeBehavior<FlyAwayBehavior>();
                    break;
            }
        }

        protected override void UpdateLogic()
        {
            // A hidden bee skips sight, both machines, flipping and movement.
            if (IsHiding) return;
            UpdateEyeSight();
            stateMachine.Update(Time.DeltaTime);
            behaviorMachine.Update(Time.DeltaTime);
            UpdateFlipX();
            UpdateMovement();
        }

        protected override void CalcMoveY()
        {
            // Vertical speed applies only during the drop. Under any other behavior, or once the
            // machine stops, Y speed is zero.
            if (behaviorMachine.IsRunning &&
                behaviorMachine.CurrentBehavior is MoveToVerticalBehavior)
            {
                SpeedY = MoveDirY * MoveSpeed * Time.TimeScale;
            }
            else
            {
                SpeedY = 0;
            }
        }


        protected override void OnCollideX(Actor.CollideData data)
        {
            // Null collisions are ignored.
            if (data == null) return;

            if (data.ObjectType == Actor.ObjectType.Actor)
            {
                if (!HurtEnable) return;
                
                var hero = data.Entity.GetComponent<Player>();
                if (hero != null && hero.CouldBeHited)
                {
                    hero.HitedByEnemy(this);
                }
            }
            else
            {
                // Any non-actor horizontal hit, such as a wall, stops movement and kills the bee.
                behaviorMachine.Stop();
                stateMachine.ChangeState<DeadState>();
            }
        }

        public override void OnHurtTarget(Entity entity)
        {
            
        }

        public override bool CouldBeHited => true;
        
        /// <summary>
        /// Both attack-box hits and bullet hits interrupt the current move and knock the bee back.
        /// </summary>
        private void CommonOnHit()
        {
            behaviorMachine.Stop();
            stateMachine.ChangeState<KnockState>();
        }

        protected override void OnHitByAttack(AttackBox attackBox)
        {
            CommonOnHit();
        }
        protected override void OnHitByAttack(Bullet bullet)
        {
            CommonOnHit();
        }
        
        //当角色进入征程眼圈的时候调用一次
        protected override void OnEnterEyeSight()
        {
            SoundUtils.PlaySfx("laser_fire", true);
            stateMachine.ChangeState<AttackState>();
        }

        private void OnDashStart()
        {
            // Shrinks the box to 8 high, with local offset 8 - 8/2 = 4, for the dash. The cast
            // requires the collider to be a BoxCollider.
            var box = (BoxCollider)physics.Collider;
            int h = 8;
            box.SetHeight(h);
            box.SetLocalOffset(new Vector2(0, h - h / 2));
        }
        
        protected override void OnAttackStateStart()
        {
            behaviorMachine.ChangeBehavior<MoveToVerticalBehavior>();
            animator.Play("Falling");
        }
        
        protected override void OnAttackStateUpdate(float deltaTime)
        {
            // Nothing happens once the behavior machine has stopped, for example after a hit or
            // death.
            if (!behaviorMachine.IsRunning) return;
            
            if (behaviorMachine.CurrentBehavior is MoveToVerticalBehavior)
            {
                if (behaviorMachine.CurrentBehavior.CurrentState == Behavior.State.Finished)
                {
                    // The active-animation check makes PreAttack and the collider shrink start
                    // only once. Without it they would restart every frame while the finished drop
                    // stays current.
                    if (!animator.IsAnimationActive("PreAttack"))
                    {
                        animator.Play("PreAttack", Nez.Sprites.SpriteAnimator.LoopMode.ClampForever);
                        OnDashStart();
                    }
                }
            }
        }
    }
}
