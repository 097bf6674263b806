/*
 * Holds the data for an attack's hit effect and a trigger component that keeps an attack collider
 * fixed relative to its owner. The box measures its offset from the owner when added and reapplies
 * it every Update. With a positive During it counts down in seconds, then raises OnDestroyEvent
 * and destroys its entity. Entering another collider calls OnHit on every IHitabled there that can
 * currently be hit. OnAttackTarget is a separate hook: it raises the attack event, informs an
 * owning Player and spawns the effect.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using GalnoLio.Seq;
using GalnoLio.Utils;
namespace GalnoLio {
    /// <summary>
    /// Sprite path, frame size and draw offset for the effect spawned on a hit.
    /// </summary>
    public class AttackEffectInfo {
        public readonly string Url;
        public readonly int Width;
        public readonly int Height;
        public readonly Vector2 Offset;

        public AttackEffectInfo(string url, int width, int height, Vector2 offset = default) {
            Url = url;
            Width = width;
            Height = height;
            Offset = offset;
        }
    }

    public class AttackBox : Component, IUpdatable, ITriggerListener {
        private ColliderTriggerHelper triggerHelper;
        private Entity followEntity;
        private Collider collider;
        /// <summary>
        /// Remaining life in seconds; at zero or below, the box never expires by itself and only
        /// follows its owner.
        /// </summary>
        public float During=0f;
        public readonly int Facing = 1;
        public AttackEffectInfo AttackEffectInfo = null;
        public Collider Collider{ 
            get { return collider; }
        }

        private Vector2 offset ;

        public  event Action<Entity> OnAttackEvent = null;
        public  event Action<Entity> OnDestroyEvent = null;

        public AttackBox(Entity entity, int facing) {
            followEntity = entity;
            Facing = facing;
        }
        /// <summary>
        /// A reused buffer, so each trigger entry collects components without allocating a new
        /// list.
        /// </summary>
        private List<IHitabled> hitableds = new List<IHitabled>();
        public override void OnAddedToEntity() {
            triggerHelper = new ColliderTriggerHelper(Entity);
            collider = Entity.GetComponent<Nez.Collider>();
            // The offset is measured once, from wherever the box was placed relative to its owner
            // at the moment it was added.
            if (followEntity != null) offset = Transform.Position - followEntity.Transform.Position;
        }

        public void OnAttackTarget(Entity target) {
            OnAttackEvent?.Invoke(target);
            // An attack box made with no owner has no player to tell.
            if (followEntity != null && followEntity.HasComponent<Player>()) {
                Player player = followEntity.GetComponent<Player>();
                player.OnAttackTarget(this);
            }

            if (this.AttackEffectInfo == null) return;
            Collider targetCollider = target.GetComponent<Collider>();
            // The effect is centred on the overlap of the two colliders, shifted by the info's
            // Offset, and mirrored when Facing is not 1.
            RectangleF overlap = RectangleF.Overlap(Collider.Bounds, targetCollider.Bounds);
            
            Entity effect = EntityUtils.CreateEffect(this.AttackEffectInfo.Url, this.AttackEffectInfo.Width, this.AttackEffectInfo.Height, 
                overlap.Center+this.AttackEffectInfo.Offset, 16);
            
            var animator = effect.GetComponent<SpriteAnimator>();
            animator.FlipX = !(Facing == 1);

            PadVibrateUtils.VibrateTiny();
        }

        public void Update() {
            // Trigger events are handled before the countdown, so a box that expires this frame
            // can still deliver hits.
            triggerHelper.Update();
            if (During > 0) {
                During -= Time.DeltaTime;
                if (followEntity != null) {
                    Transform.Position = offset + followEntity.Transform.Position;
                }
                // Example: During 0.05 with 0.016 s frames lasts four updates; the fourth takes it
                // to -0.014 and destroys the box.
                if (During <= 0) {
                    OnDestroyEvent?.Invoke(Entity);
                    Entity.Destroy();
                }
            } else {
                if (followEntity != null) {
                    Transform.Position = offset + followEntity.Transform.Position;
                }
            }
        }

        public void OnTriggerEnter(Collider other, Collider local) {
            // Each hit passes the attack box's own entity as the source.
            hitableds.Clear();
            other.Entity.GetComponents(hitableds);
            if (hitableds.Count > 0) {
                foreach (var it in hitableds) {
                    if (it.CouldBeHited)
                        it.OnHit(local.Entity);
                }
            }
        }

        public void OnTriggerExit(Collider other, Collider local) { }
    }
}
