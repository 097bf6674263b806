/*
 * A spawner that fires arrows through an animation cycle. StartSpawnEntity plays PreAttack; when
 * that ends, SpawnEntity plays Attack and creates an Arrow; when Attack ends, the spawner returns
 * to Idle. A hidden spawner starts with its physics and animator disabled. OnAppear creates an
 * appear effect, and that effect's callback enables both and starts the first cycle. CreateArrow
 * is static, so arrows can be built without a spawner.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using static GalnoLio.Actor;
using GalnoLio.Utils;

namespace QualeLia
{
    public class ArrowSpawner : Spawner, IStepOn
    {
        private SpriteAnimator animator;
        private Actor physics;

        protected override void OnInit()
        {
            animator = Entity.AddComponent<SpriteAnimator>();

            var width = 16;

            var idleTextures = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("arrow_spawner_idle"), width,
                width);
            var preAtkTextures = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("arrow_spawner_pre_atk"), width,
                width);
            var atkTextures = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("arrow_spawner_atk"), 24, width);

            animator.AddAnimation("Idle", idleTextures.ToArray(), 10);
            animator.AddAnimation("PreAttack", preAtkTextures.ToArray(), 8);
            animator.AddAnimation("Attack", atkTextures.ToArray(), 10);
            // PreAttack and Attack play with ClampForever, so each one completes once and reaches
            // this handler.
            animator.OnAnimationCompletedEvent += OnAnimEnd;
            animator.RenderLayer = -20;
        }

        protected override void OnAdd()
        {
            // The Actor is looked up here rather than added, so it must already be on the entity
            // before OnAdd runs.
            physics = Entity.GetComponent<Actor>();

            int rotate = 0;
            switch (Direction)
            {
                case Direction.Up:
                    rotate = 180;
                    break;
                case Direction.Right:
                    rotate = -90;
                    break;
                case Direction.Left:
                    rotate = 90;
                    break;
            }

            Transform.RotationDegrees = rotate;

            // This moves the collider 4 units toward negative Y in local space.
            physics.Collider.SetLocalOffset(new Vector2(0, -4));

            // While hidden, nothing collides or animates until OnAppear's callback turns both back
            // on.
            if (IsHide)
            {
                physics.Enabled = false;
                animator.Enabled = false;
            }
        }

        protected override void OnAppear()
        {
            SoundUtils.PlaySfx("enemy_fire_bullet");
            var position = Transform.Position;
            EntityUtils.CreateAppearEntity(position, () =>
            {
                physics.Enabled = true;
                animator.Enabled = true;
                StartSpawnEntity();
            });
        }

        /// <summary>
        /// Idle, whose completion reaches here, matches no case, so completing it changes nothing.
        /// </summary>
        private void OnAnimEnd(string animName)
        {
            switch (animName)
            {
                case "PreAttack":
                    SpawnEntity();
                    break;
                case "Attack":
                    animator.Play("Idle");
                    break;
            }
        }

        public override void StartSpawnEntity()
        {
            animator.Play("PreAttack", SpriteAnimator.LoopMode.ClampForever);
        }

        /// <summary>
        /// The arrow takes this spawner's Direction and position. The returned entity is the
        /// arrow's entity, not the spawner's.
        /// </summary>
        public override Entity SpawnEntity()
        {
            SoundUtils.PlaySfx("enemy_fire_bullet");
            animator.Play("Attack", SpriteAnimator.LoopMode.ClampForever);
            var arrow = CreateArrow(Direction, Transform.Position);
            return arrow.Entity;
        }

        public static Arrow CreateArrow(Direction direction, Vector2 origin)
        {
            // The arrow starts 12 units out along the firing direction instead of at the spawner's
            // origin.
            var position = origin + EntityUtils.GetOffsetVectorFromDirection(direction, 12);
            var entity = Core.Scene.CreateEntity("Arrow", position);

            // The 4 × 12 collision box is smaller than the arrow's 16 × 24 animation frames.
            int width = 4;
            int height = 12;
            var collider = entity.AddComponent(new BoxCollider(width, height));
            // The Actor and the collider are attached before the Arrow component, because Arrow's
            // OnAdd reads Physics.Collider.
            entity.AddComponent(new Actor());
            entity.AddComponent(CatHeroLevel.GetTiledMapMover());

            return entity.AddComponent(new Arrow(direction));
        }

        public void OnStepOn()
        {
        }
    }
}
