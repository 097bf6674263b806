/*
 * Abstract base for enemies that wires shared components and collision reactions around subclass
 * hooks. Initialize adds a SpriteAnimator, a red ShiningComp and a cooldown SuperTimer, then calls
 * OnInit and OverrideRenderLayer. OnAddedToEntity takes the entity's Actor as physics, builds the
 * trigger helper and calls OnAdd; it then optionally drops the enemy to the floor or hides it.
 * Each Update runs the subclass logic before handling trigger events. OnCollideX and OnCollideY
 * match the onCollide callbacks of Actor's move methods and hurt a Player they touch when
 * HurtEnable is set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Systems;
using Nez.Textures;
using GalnoLio.Seq;
using GalnoLio.Utils;

namespace GalnoLio {
    public abstract class Enemy:BaseActor,IUpdatable,IHurtable,IHitabled, IHideble {
        public readonly int ID;
        protected SpriteAnimator animator;
        public int MoveDirX;

        public int MoveDirY;
        protected ShiningComp shiningComp=null;
        protected ColliderTriggerHelper triggerHelper;

        protected SuperTimer cooldownTimer;
        

        protected abstract void OnInit();
        protected abstract void OnAdd();
        protected abstract void OnAnimEnd(string animName);
        protected abstract void UpdateLogic();
        public abstract void OnHurtTarget(Entity entity);
 
        public abstract bool CouldBeHited{ get; }
        public abstract void OnHit(Entity entity);

        public SpriteAnimator Animator => animator;

        public bool IsSnapToFloor { get; set; }
        
        protected bool IsHiding { get; private set; } = false;
        public bool IsHide { get; set; }

        protected NezContentManager Content => Core.Scene.Content;
        
        public readonly float Gravity = 0.2f;
        public float MoveSpeed = 0.2f;
        protected float cooldownTime = 0.6f;
        protected Enemy(int id) {
            ID=id;
        }
        /// <summary>
        /// Scans every T in the scene and returns the first whose ID matches, or null.
        /// </summary>
        public static T FindById<T>(int id) where T : Enemy {
            var enemies = Core.Scene.FindComponentsOfType<T>();
            var enemy = enemies.Find(x => x.ID == id);
            if(enemy != null)
                return enemy;
            return null;
        }

        public override void Initialize() {
            animator = new SpriteAnimator();
            animator.OnAnimationCompletedEvent += OnAnimEnd;
            Entity.AddComponent(animator);
            // Set to -30 before OverrideRenderLayer runs, so subclasses can replace it.
            animator.RenderLayer = -30;
            shiningComp = Entity.AddComponent(new ShiningComp(Color.Red));
            cooldownTimer = Entity.AddComponent(new SuperTimer(OnCoolDown));
            OnInit();
            
            OverrideRenderLayer();
        }

        protected virtual void OverrideRenderLayer() {
            //Override it
        }

        protected virtual void InitComp() {
            physics = Entity.GetComponent<Actor>();
            triggerHelper = new ColliderTriggerHelper(Entity);
        }

        public override void OnAddedToEntity() {
            InitComp();
            OnAdd();
            
            // IsSnapToFloor and IsHide take effect here only if they were set before the component
            // was added.
            if(IsSnapToFloor)
                SnapToFloor();
            if (IsHide)
                Hide();
        }

        private void SnapToFloor() {
            // Calls MoveY with growing whole amounts 1, 2, 3 and so on until one is blocked,
            // covering at most 1+2+...+127 = 8128 pixels in total. Whole amounts leave the
            // remainder at zero.
            for (int i = 1; i < 128; i++) {

                if (physics.MoveY(i)) {
                    return;
                }
            }
        }
        /// <summary>
        /// Turning off the physics component also disables its collider through Actor.OnDisabled;
        /// the animator stops as well.
        /// </summary>
        public virtual void Hide() {
            IsHiding = true;
            Physics.Enabled = false;
            Animator.Enabled = false;
        }

        public virtual void Appear() {
            SoundUtils.PlaySfx("enemy_fire_bullet");
            var pos = Physics.Collider.Bounds.Center;
            // The enemy stays hidden until the appear effect calls back; only then are physics and
            // animation restored.
            EntityUtils.CreateAppearEntity(pos, () => {
                IsHiding = false;
                Physics.Enabled = true;
                Animator.Enabled = true;
            });
        }
        

        public virtual void Update() {
            UpdateLogic();
            triggerHelper.Update();
        }

        protected virtual void OnCollideX(Actor.CollideData data) {
            // A null report flips the horizontal direction, and a report with an entity may hurt a
            // Player. A tile report, which has no entity, changes nothing.
            if (data==null) {
                MoveDirX*=-1;
            } else if (data.Entity != null) {
                if(!HurtEnable)
                    return;
                
                var player = data.Entity.GetComponent<Player>();
                if (player != null && player.CouldBeHited) {
                    player.HitedByEnemy(this);
                }
            }
        }

        protected virtual void OnCollideY(Actor.CollideData data) {
            if (data != null) {
                if (data.Entity != null) {
                    var player = data.Entity.GetComponent<Player>();
                    
                    // Hurting the player returns before the reset below, so the enemy keeps its
                    // vertical speed.
                    if (HurtEnable && player != null && player.CouldBeHited) {
                        player.HitedByEnemy(this);
                        return;
                    }
                }
            }

            // Any other report, including null, zeroes vertical speed and the carried Y fraction,
            // so the enemy rests on what it hit.
            SpeedY = 0;
            physics.ZeroRemainderY();
        }

        protected void ShineRed(float during = 0.1f) {
            shiningComp.Start(during);
        }

        public bool HurtEnable { get; set; }

        protected virtual void OnCoolDown() {
            //Override it
        }

        /// <summary>
        /// Cuts the texture into frames of cellWidth by cellHeight using Nez's atlas splitter.
        /// </summary>
        protected static List<Sprite> LoadSprites(string path, int cellWidth, int cellHeight) {
            var texture2D = Core.Scene.Content.LoadTexture(path);
            return Sprite.SpritesFromAtlas(texture2D, cellWidth,cellHeight);
        }
    }
}
