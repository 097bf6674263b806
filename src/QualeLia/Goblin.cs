/*
 * A base for goblin enemies that walk, spot the player with an eye sight 80 wide and 16 high, and
 * then charge. OnAdd runs the subclass hooks for the behavior machine, state machine and game
 * logic, sets layer masks and adds a red afterimage trail. When AttackPre ends the charge starts
 * with the trail on, and when Attack ends, or a tile is hit during the charge, the goblin returns
 * to the walk state. While charging, reaching animation frame 1 spawns a short-lived hit box in
 * front of it.
 */
using System;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using GalnoLio;
using GalnoLio.Effect;

namespace QualeLia{
    public abstract class Goblin:CatHeroEnemyWithEyeSight {
        protected BehaviorMachine behaviorMachine;
        protected abstract void InitBehaviorMachine();
        protected abstract void InitStateMachine();
        protected abstract void InitGameLogic();

        protected TimeSpriteTail Trail;
        
        private AttackBox AttackBox { get; set; }
        
        public Goblin(int id) : base(id) {
        }

        protected override void InitEyeSight() {
            eyeSight.OriginWidth = 80;
            eyeSight.Height = 16;
        }
        
        /// <summary>
        /// The subclass hooks run before InitTrail, and the trail is built from animator, so
        /// animator must already exist.
        /// </summary>
        protected override void OnAdd() {
            HurtEnable = true;
            
            InitBehaviorMachine();
            InitStateMachine();
            InitLayerMask();
            InitGameLogic();
            InitTrail();
        }

        private void InitTrail() {
            Trail = Entity.AddComponent(new TimeSpriteTail(animator));
            Trail.RenderLayer = -25;
            // The trail offset is fixed once, from Facing at add time: 8 pixels toward the side
            // the goblin faces.
            Trail.SetTrailOffset(new Vector2(8 * Facing, 0));
            Trail.SetMaxSpriteInstances(240);
            Trail.SetSpawnDuring(0.04f);
            Trail.SetFadeDuration(0.2f);
            Trail.TargetScale = 1;
            Trail.SetInitialColor(Color.Red);
            Trail.DisableSpriteTrail(false);
        }

        protected override void OnAnimEnd(string animName) {
            switch (animName) {
                case "AttackPre":
                    OnAttackStart();
                    break;
                case "Attack":
                    OnAttackEnd();
                    break;
            }
        }

        protected override void OnEnterEyeSight() {
            OnEyeCatchPlayer();
        }
        
        protected abstract void OnEyeCatchPlayer();
        
        protected override void OnWalkStateUpdate(float deltaTime) {
            behaviorMachine.Update(deltaTime);
            UpdateEyeSight();
            
            float jumpForce = 500;

            // Walking uses speed 50 along MoveDirX, against 150 while charging; SpeedY is set to
            // 500 on every frame, and a hit zeroes only the horizontal speed.
            SpeedX = MoveDirX * 50;
            SpeedY = jumpForce;
            
            UpdateFacingFromSpeed();
            if (isHited) SpeedX = 0;
            
            physics.MoveX(Speed.X * Time.DeltaTime, OnCollideX);
            physics.MoveY(Speed.Y * Time.DeltaTime, OnCollideY);
        }
        
        protected void CreateNormalAtkBox(float during) {
            int boxWidth = 12;
            int left = (int)physics.Collider.Bounds.Left;
            int right = (int)physics.Collider.Bounds.Right;
            int bottom = (int)physics.Collider.Bounds.Bottom;

            // The 12 pixel box is centered 6 pixels beyond the front edge and 6 above the bottom.
            // For example, with bounds left 100, right 116 and bottom 200, facing right gives
            // (122, 194) and facing left gives (94, 194).
            Vector2 position = new Vector2(right + Facing * (boxWidth / 2), bottom - (boxWidth / 2));
            if (Facing == -1) {
                position = new Vector2(left + Facing * (boxWidth / 2), bottom - (boxWidth / 2));
            }
            Entity entity = Core.Scene.CreateEntity("AttackBox", position);
            BoxCollider boxCollider = entity.AddComponent(new BoxCollider(boxWidth, boxWidth));
            boxCollider.IsTrigger = true;
            // The exclusive flags place the box only on the enemy attack layer and let it collide
            // only with the hero layer.
            Flags.SetFlagExclusive(ref boxCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.EnemyAtkBox));
            Flags.SetFlagExclusive(ref boxCollider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));
            AttackBox component = entity.AddComponent(new AttackBox(Entity, Facing));
            int size = 96;
            component.AttackEffectInfo = new AttackEffectInfo("Effect/hit_sparkle", size, size, Vector2.Zero);
            component.During = during;
            // Clearing the reference when the box is destroyed keeps RemoveAttackBox from
            // destroying an entity that has already been destroyed.
            component.OnDestroyEvent += e => {
                AttackBox = null;
            };
            AttackBox = component;
        }

        protected virtual void OnAttackStart() {
            animator.Play("Attack",Nez.Sprites.SpriteAnimator.LoopMode.ClampForever);
            Trail.EnableSpriteTrail();
        }

        protected void OnAttackEnd() {
            Trail.DisableSpriteTrail(true);
            stateMachine.ChangeState<WalkState>();
        }

        protected int previousFrame = -1;
        
        protected virtual void UpdateAttackLogic(float deltaTime) {
            if (animator.CurrentAnimationName.Equals("Attack")) {
                // A box is created only on the update where the frame changes to 1, with a During
                // of 0.6, because OnAttackStateUpdate records previousFrame after this call.
                if (previousFrame != animator.CurrentFrame && animator.CurrentFrame == 1) {
                    CreateNormalAtkBox(0.6f);
                }

                float jumpForce = 500;

                SpeedX = MoveDirX * 150;
                SpeedY = jumpForce;
            
                UpdateFacingFromSpeed();
                if (isHited) SpeedX = 0;
            
                physics.MoveX(Speed.X * Time.DeltaTime, OnCollideX);
                physics.MoveY(Speed.Y * Time.DeltaTime, OnCollideY);
            }
        }

        protected override void OnAttackStateUpdate(float deltaTime) {
            behaviorMachine.Update(deltaTime);
            UpdateAttackLogic(deltaTime);
            // previousFrame has to be saved after UpdateAttackLogic; otherwise the frame-change
            // test would never see a change.
            previousFrame = animator.CurrentFrame;
        }

        protected override void OnCollideX(Actor.CollideData data) {
            if (data == null) {
                MoveDirX *= -1;
                return;
            }
            
            // A null collision only reverses MoveDirX. Running into a tile while charging ends the
            // attack early, and the player contact check below still runs afterwards.
            if (stateMachine.CurrentState is AttackState) {
                if (data.ObjectType == Actor.ObjectType.Tile) {
                    OnAttackEnd();
                }
            }
            
            // A player touched on the X axis is hurt only while this goblin's HurtEnable is on and
            // the player reports CouldBeHited.
            if (data.Entity != null) {
                if (!HurtEnable) return;
                var player = data.Entity.GetComponent<Player>();
                if (player != null && player.CouldBeHited) {
                    player.HitedByEnemy(this);
                }
            }
        }

        /// <summary>
        /// While IsHiding is set, the state machine does not advance at all.
        /// </summary>
        protected override void UpdateLogic() {
            if (IsHiding) return;
            stateMachine.Update(Time.DeltaTime);
        }

        public override void OnHurtTarget(Entity entity) {
        }

        public override bool CouldBeHited => true;

        public override void DebugRender(Batcher batcher) {
            eyeSight.DebugRender(batcher);
        }
        
        /// <summary>
        /// Being knocked destroys any live hit box and disables the trail, so the charge leaves
        /// nothing behind.
        /// </summary>
        protected override void OnKnockStateStart() {
            base.OnKnockStateStart();
            RemoveAttackBox();
            Trail.DisableSpriteTrail(true);
        }
        
        protected void RemoveAttackBox() {
            if (AttackBox != null) {
                AttackBox.Entity.Destroy();
                AttackBox = null;
            }
        }
    }
}
