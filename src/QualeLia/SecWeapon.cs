/*
 * A thrown dart that flies straight along its facing, hits things that implement IHitabled, and
 * destroys itself with a wall-hit particle effect. It sits on the hero attack layer and collides
 * only with interactive items and enemies. Contact arrives two ways: ColliderTriggerHelper,
 * updated each frame before movement, reports overlaps to OnTriggerEnter, and both movement
 * collision callbacks route to OnCollide. An overlap removes the dart only when at least one
 * target accepted the hit, while a movement collision removes it every time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Textures;
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class SecWeapon : CatHeroItem, IUpdatable, ITriggerListener
    {
        ColliderTriggerHelper triggerHelper;
        int facing;

        /// <summary>
        /// Reused buffer for GetComponents. CheckHit clears it first, so components from an earlier
        /// entity are not counted.
        /// </summary>
        List<IHitabled> hitableds = new List<IHitabled>();

        public SecWeapon(int facing)
        {
            this.facing = facing;
        }

        protected override void OnInit()
        {
            int column = 8;     
            Texture2D texture = ContentUtils.LoadItemTexture("weapon_dart");
            var sprites = Sprite.SpritesFromAtlas(texture, column, column);
            animator.AddAnimation("Idle", sprites.ToArray());
        }

        protected override void OnAdd()
        {
            triggerHelper = new ColliderTriggerHelper(Entity);

            // Speed.X is 3 × facing and Y is held at 0, so the dart travels level.
            physics.IsForceMove = true;
            Speed.Y = 0;
            Speed.X = 3 * facing;

            animator.Play("Idle");

            Collider collider = physics.Collider;
            // SetFlagExclusive replaces any existing layers; the SetFlag call that follows adds
            // Enemy alongside InteractItem.
            collider.PhysicsLayer.SetFlagExclusive(LayerMaskUtils.GetLayerMask(LayerMask.HeroAtkBox));
            collider.CollidesWithLayers.SetFlagExclusive(LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
            collider.CollidesWithLayers.SetFlag(LayerMaskUtils.GetLayerMask(LayerMask.Enemy));
        }

        public void Update()
        {
            triggerHelper.Update();
            ApplyMovement();
        }

        void OnCollide(Actor.CollideData data)
        {
            if (data == null)
                return;

            // Only actors are searched for hit targets; tiles and other objects simply end the
            // dart.
            if (data.ObjectType == Actor.ObjectType.Actor)
            {
                CheckHit(data.Entity, Entity);
            }

            // Whether or not anything was hit, the dart leaves a particle effect and is removed,
            // unless it has already been destroyed.
            if (!Entity.IsDestroyed)
            {
                EntityUtils.CreateEffect(ContentUtils.LoadEffectTexture("particle_collide_wall_effect"), 16, 16, Transform.Position, 16);
                Entity.Destroy();
            }
        }

        protected override void OnCollideX(Actor.CollideData data)
        {
            OnCollide(data);
        }

        protected override void OnCollideY(Actor.CollideData data)
        {
            OnCollide(data);
        }

        /// <summary>
        /// Calls OnHit, passing localEntity as the hitter, on every IHitabled on entity whose
        /// CouldBeHited is true. Returns whether any target accepted the hit; an entity with no
        /// such components, or where all refuse, gives false.
        /// </summary>
        bool CheckHit(Entity entity, Entity localEntity)
        {
            hitableds.Clear();
            entity.GetComponents(hitableds);

            if (hitableds.Count > 0)
            {
                int count = 0;
                foreach (var item in hitableds)
                {
                    if (item.CouldBeHited)
                    {
                        count++;
                        item.OnHit(localEntity);
                    }
                }
                return count > 0;
            }
            else
                return false;
        }

        public void OnTriggerEnter(Collider other, Collider local)
        {
            if (CheckHit(other.Entity, local.Entity))
            {
                EntityUtils.CreateEffect(ContentUtils.LoadEffectTexture("particle_collide_wall_effect"), 16, 16, Transform.Position, 16);
                Entity.Destroy();
            }
        }

        public void OnTriggerExit(Collider other, Collider local)
        {
        }
    }
}
