/*
 * A coin that pops upward with a random sideways drift, falls under gravity every frame, and stops
 * dead on its first collision on either axis. If the thing it hits carries a Player component, it
 * spawns a collect effect and destroys its own entity; otherwise it just rests where it stopped.
 * OnInit registers the idle animation, and OnAdd sets the launch velocity and plays it.
 */
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using static GalnoLio.Actor;
using GalnoLio.Utils;

namespace QualeLia
{
    public class ActiveCoin : CatHeroItem, IPickable, IUpdatable
    {
        protected override void OnInit()
        {
            var width = 32;
            var height = 32;
            var textures = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("coin_idle"), width, height);
            animator.AddAnimation("Idle", textures.ToArray(), 24);
        }

        protected override void OnAdd()
        {
            physics.IsForceMove = true;
            // A negative Y launches it upward. Update adds 50 per second, so the rise lasts about
            // 6 / 50 = 0.12 s before it starts to fall.
            Speed.Y = -6;
            Speed.X = Random.Range(-3f, 3f);
            animator.Play("Idle");
        }

        public void Update()
        {
            var gravity = 50;
            Speed.Y += gravity * Time.DeltaTime;
            ApplyMovement();
        }

        public void OnPickUp()
        {
            //播放新的动画效果
            EntityUtils.CreateEffect(ContentUtils.UrlFromEffect("coin_collect"), 16, 16, Transform.Position, 16);
            Entity.Destroy();
        }

        /// <summary>
        /// Speed and any fractional movement are cleared before the null check, so a collision that
        /// carries no data still halts the coin.
        /// </summary>
        private void OnCollide(CollideData data)
        {
            Speed.X = 0;
            Speed.Y = 0;
            physics.ZeroRemainderX();
            physics.ZeroRemainderY();
            if (data == null) return;
            if (data.Entity != null)
            {
                var player = data.Entity.GetComponent<Player>();
                if (player != null)
                {
                    OnPickUp();
                }
            }
        }

        // 撞墙
        protected override void OnCollideX(CollideData data)
        {
            OnCollide(data);
        }

        // 触底
        protected override void OnCollideY(CollideData data)
        {
            OnCollide(data);
        }
    }
}
