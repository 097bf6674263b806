/*
 * A thrown stone that flies sideways under gravity, bounces off tiles, and can be batted back by
 * an attack. InitData starts the horizontal flight, and UpdateLogic adds gravity each frame while
 * GravityEnable is set. OnCollideY chooses between a bounce, a hit on a player, or exploding. When
 * something with an AttackBox hits the stone, OnHit reports the hit, briefly pauses time and calls
 * StartReturn.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    /// <summary>
    /// 天空的石头
    /// </summary>
    public class FlyingStone : ReturnBullet
    {
        public bool GravityEnable { get; set; } = true;

        /// <summary>
        /// Added to Speed.Y scaled by frame time, so vertical speed grows by 5 per second while
        /// gravity is on.
        /// </summary>
        private readonly float gravity = 5f;

        public FlyingStone(int facing) : base(facing)
        {
            
        }

        protected override void InitAnimator()
        {
            int tileSize = 32;
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("falling_stone_idle"), tileSize, tileSize);
            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.RenderLayer = -40;
        }

        protected override void InitData()
        {
            StartFlying();
        }

        private void StartFlying()
        {
            var equalDeltaTime = (1f / 60f);
            // MoveSpeed is scaled by a fixed 1/60 rather than the frame time: MoveSpeed 120 and
            // Facing 1 give Speed.X 2.
            Speed.X = Facing * MoveSpeed * equalDeltaTime;
        }

        public override bool CouldBeHited => true;

        public override void OnHit(Entity entity)
        {
            var attackBox = entity.GetComponent<AttackBox>();
            if (attackBox != null)
            {
                attackBox?.OnAttackTarget(Entity);
                var globalTimeMgr = Core.GetGlobalManager<TimeService>();
                globalTimeMgr.PauseTime(.1f, .2f);

                StartReturn();
            }
        }

        public override void StartReturn()
        {
            // From here the stone collides only with the enemy layer and flies back at twice its
            // speed: MoveSpeed 120 and Facing 1 give Speed.X -4. With gravity off, UpdateLogic
            // holds Speed.Y at 0.
            Flags.SetFlagExclusive(ref Physics.Collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Enemy));
            var equalDeltaTime = 1f / 60f;
            Speed.X = -Facing * MoveSpeed * 2 * equalDeltaTime;
            GravityEnable = false;
        }

        protected override void GenerateExplosionEffect()
        {
            EntityUtils.CreateBigExplosion(Transform.Position, (int)RenderLayer.Effect);
        }

        protected override void UpdateLogic()
        {
            if (GravityEnable)
                Speed.Y += gravity * Time.DeltaTime;
            else 
                Speed.Y = 0;
        }

        protected override void OnCollideY(Actor.CollideData data)
        {
            if (data == null || data.ObjectType == Actor.ObjectType.Tile)
            {
                // Tile bounces reverse vertical speed only while gravity is on, so a returned
                // stone keeps flying level.
                if (GravityEnable)
                    Speed.Y = -Speed.Y;
            }
            else if (data.ObjectType == Actor.ObjectType.Actor)
            {
                var isPlayer = data.Entity.HasComponent<Player>();
                if (isPlayer)
                {
                    // The shared list is cleared first so components gathered on an earlier
                    // collision are not hit again.
                    hitableds.Clear();
                    data.Entity.GetComponents(hitableds);
                    if (hitableds.Count > 0)
                    {
                        foreach (var item in hitableds)
                        {
                            if (item.CouldBeHited)
                                item.OnHit(Entity);
                        }
                    }
                }
                // Any actor collision, whether or not it is with the player, destroys the stone
                // and leaves a small explosion.
                Entity.Destroy();
                EntityUtils.CreateSmallExplosion(Transform.Position, (int)RenderLayer.Effect);
            }
        }
    }
}
