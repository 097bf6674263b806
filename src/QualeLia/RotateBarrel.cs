/*
 * Barrel trigger that rotates in 45-degree steps. When the player, or an entity with BarrelPlayer,
 * touches it, the player is told through OnEnterBarrel and the barrel plays its shine animation.
 * StartFire plays the firing animation and freezes rotation for firedRecoverDuring seconds.
 * Animation-completed events chain Fire back to Empty and Shine back to Idle. Update advances the
 * firing timer first and then recomputes the angle from elapsed time.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;

namespace QualeLia
{
	public class RotateBarrel : Trigger, IUpdatable
	{
		/// <summary>
		/// Rotation clock. It pauses while fired, so the barrel keeps its angle during the recovery
		/// time.
		/// </summary>
		float elapseTime = 0;

        /// <summary>
        /// 初始角度
        /// </summary>
        float originAngle = 0;

        public float Angle { get; set; } = 0;

        /// <summary>
        /// Seconds for one full turn of eight steps, so each 45-degree step lasts 0.375 s.
        /// </summary>
        float during = 3;
		SpriteAnimator animator;
		bool isFired = false;

        float firedElapsedTime = 0;
		/// <summary>
		/// 开炮后还原到默认状态需要的时间
		/// </summary>
        float firedRecoverDuring = 0.6f;
        public RotateBarrel(int id, bool isOnce, bool isEffectPlayer = false) : base(id, isOnce, isEffectPlayer)
        {
        }

        protected override void OnInit()
        {
			animator = Entity.AddComponent(new SpriteAnimator());
            animator.RenderLayer = (int)RenderLayer.Trigger;
            // Frame size for three of the sheets; the firing sheet uses 32-pixel frames.
            int column = 24;

            var empty_sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("rotate_barrel_empty"), column, column);
            var idle_sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("rotate_barrel_idle"), column, column);
            var shine_sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("rotate_barrel_shine"), column, column);
            var firing_sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("rotate_barrel_firing"), 32, 32);

			animator.AddAnimation("Empty", empty_sprites.ToArray(), 10);
            animator.AddAnimation("Idle", idle_sprites.ToArray(), 10);
            animator.AddAnimation("Shine", shine_sprites.ToArray(), 10);
            animator.AddAnimation("Fire", firing_sprites.ToArray(), 10);


            animator.OnAnimationCompletedEvent += OnAnimEnd;
        }

        void OnAnimEnd(string animName)
        {
            switch (animName)
            {
                case "Fire":
                    animator.Play("Empty");
                    break;
                case "Shine":
                    animator.Play("Idle");
                    break;
                default:
                    break;
            }
        }

        protected override void OnAdd()
        {
            animator.Play("Empty");
            // Any Angle set before the entity is added becomes the base that every step is added
            // to.
            originAngle = Angle;
        }

        public void StartFire()
        {
            // Resetting firedElapsedTime here is what restarts the recovery timer for each shot.
            animator.Play("Fire", Nez.Sprites.SpriteAnimator.LoopMode.ClampForever);
			isFired = true;
            firedElapsedTime = 0;
        }

        protected override void OnTrigger(Collider other)
        {
            if (other.Entity == null)
                return;

            //已经被发射了，无法再触发
            if (isFired)
                return;

            // A Player entity is also expected to carry CatHeroPlayer, which is the component told
            // to enter the barrel.
            if (other.Entity.GetComponent<Player>() != null)
            {
                var player = other.Entity.GetComponent<CatHeroPlayer>();
                player.OnEnterBarrel(this);
                OnTriggerBarrel(player);
            }
            else if (other.Entity.GetComponent<BarrelPlayer>() != null)
            {
                // The BarrelPlayer entity is removed, and the scene's main player is the one
                // placed into the barrel.
                other.Entity.Destroy();
                var player = GameScene.Player as CatHeroPlayer;
                player.OnEnterBarrel(this);
                OnTriggerBarrel(player);
            }
        }

        void OnTriggerBarrel(Player player)
        {
            animator.Play("Shine", Nez.Sprites.SpriteAnimator.LoopMode.ClampForever);
        }

		void UpdateAngle()
        {
            // For example, with originAngle 0 and elapseTime 4.6: 4.6 % 3 = 1.6, 1.6 / 3 ≈ 0.53,
            // index 4, Angle 180. index runs from 0 to 7, so Angle never goes past originAngle +
            // 315.
            float turnTime = elapseTime % during;
            float percent = turnTime / during;
            int index = (int)(percent * 8);
			Angle = 45 * (index) + originAngle;
            Transform.RotationDegrees = Angle;
		}

        public void Update()
        {
			if (isFired)
                firedElapsedTime += Time.DeltaTime;

            // firedElapsedTime keeps its value after recovery; only StartFire sets it back to
            // zero.
            if(firedElapsedTime >= firedRecoverDuring)
            {
                isFired = false;
            }

            if(!isFired)
			    elapseTime += Time.DeltaTime;

			UpdateAngle();
		}
    }
}
