/*
 * A bomb that turns into a moving chain of explosions. WalkingBomb switches to its Explosion state
 * as soon as it lands and builds a separate entity carrying a small box collider, an Actor, the
 * tiled map mover and a WalkingExplosion. That component spawns an explosion at once and another
 * every ExplosionDuring seconds while walking along the floor at MoveSpeed pixels per second. It
 * destroys its entity when the floor ahead ends or when it runs into a tile.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class WalkingExplosion : Component, IUpdatable
    {
        public readonly int Facing;
        public float ExplosionDuring = 0.2f;
		public float MoveSpeed = 80;

        float timeCounter;

        Vector2 Speed;
        /// <summary>
        /// Fetched in OnAddedToEntity, so the entity needs its Actor added first, as
        /// CreateExplosion does.
        /// </summary>
        protected Actor physics;

        public WalkingExplosion(int facing)
        {
            Facing = facing;
		}

        public Actor Physics => physics;

        public override void Initialize()
        {
            OnInit();
            OverrideRenderLayer();
        }

        public override void OnAddedToEntity()
        {
            physics = Entity.GetComponent<Actor>();
            OnAdd();
        }

        private void OnInit()
        {
        }

        void OnAdd()
        {
            timeCounter = 0;
            EntityUtils.CreateBombExplosion(Transform.Position, 15);
		}

        /// <summary>
        /// 爆炸的时候，如果地上没有地板，就停止爆炸
        /// </summary>
        public void Update()
        {
            // Probes one collider width ahead in the facing direction and one pixel down, so the
            // explosion ends where the floor ahead runs out.
            var onFloor = physics.GroundCheck(new Vector2(Facing * physics.Collider.Bounds.Width, 1));
            if (!onFloor)
            {
                Entity.Destroy();
                return;
            }

            // timeCounter is reset to 0 whenever it reaches ExplosionDuring, so this check always
            // passes. With the 0.2 s default, an explosion appears about every 12 frames at 60
            // fps.
            if (timeCounter <= ExplosionDuring)
            {
                timeCounter += Time.DeltaTime;

                if (timeCounter >= ExplosionDuring)
                {
                    timeCounter = 0;
                    EntityUtils.CreateBombExplosion(Transform.Position, 15);
                }
            }

			// 80 pixels per second at 60 fps is about 1.33 pixels per frame. Speed.Y is only ever
			// 0 here, so vertical movement comes to nothing.
			Speed.X = MoveSpeed * Facing * Time.DeltaTime;
			ApplyMovement();
        }

        protected virtual void OverrideRenderLayer() { }

        protected virtual void ApplyMovement()
        {
            physics.MoveX(Speed.X, OnCollideX);
            physics.MoveY(Speed.Y, OnCollideY);
        }

        protected virtual void OnCollideX(Actor.CollideData data)
        {
            // Running into a tile ends the explosion; any other blocker only halts movement and
            // clears the Actor's remainders.
            if (data.ObjectType == Actor.ObjectType.Tile)
            {
                Entity.Destroy();
            }
            else
            {
                Speed.X = 0;
                Speed.Y = 0;
                physics.ZeroRemainderX();
                physics.ZeroRemainderY();
            }
        }

        protected virtual void OnCollideY(Actor.CollideData data)
        {
            Speed.X = 0;
            Speed.Y = 0;
            physics.ZeroRemainderX();
            physics.ZeroRemainderY();
        }

        protected void SnapToFloor()
        {
            Insist.IsNotNull(physics);
            // Calls MoveY with 1, 2, and so on up to 127, and stops at the first call that returns
            // true.
            for (int i = 1; i < 128; ++i)
            {
                var result = physics.MoveY(i);
                if (result)
                    return;
            }
        }
    }

    /// <summary>
    /// 可以行走的炸弹
    /// </summary>
    public class WalkingBomb : Bomb
    {
        public WalkingBomb(int facing) : base(facing)
        {
        }

        protected override void CreateExplosion(Vector2 position)
        {
            var entity = Core.Scene.CreateEntity("walking_explosion", position);
            int width = 32;
            // A 32×32 square centred on the spawn point, from which
            // GetBottomSmallRectFromWholeRect takes a smaller box with 12 and 24.
            Rectangle rect = new Rectangle(-width / 2, -width / 2, width, width);
            var newRect = EntityUtils.GetBottomSmallRectFromWholeRect(rect, 12, 24);
            //collider
            var collider = entity.AddComponent(new BoxCollider(newRect));
            collider.PhysicsLayer.SetFlagExclusive(LayerMaskUtils.GetLayerMask(LayerMask.UnInteractItem));
            collider.CollidesWithLayers.SetFlagExclusive(LayerMaskUtils.GetLayerMask(LayerMask.None));

            //physics
            entity.AddComponent(new Actor());

            //tilemap
            entity.AddComponent(CatHeroLevel.GetTiledMapMover());

            WalkingExplosion explosion = new WalkingExplosion(Facing);
            entity.AddComponent(explosion);
        }

        protected override void LandingOnFloor()
        {
            ChangeState(State.Explosion);
        }
    }
}
