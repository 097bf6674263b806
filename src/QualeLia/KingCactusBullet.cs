/*
 * A spike fired straight along its facing that breaks when struck. On hit it plays a sound,
 * removes itself, reports the hit to the striker's AttackBox and briefly pauses time. It then
 * spawns a spinning copy of its first frame that flies the opposite way.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class KingCactusBullet : Bullet
    {
        public KingCactusBullet(int facing) : base(facing)
        {

        }

        protected override void InitAnimator()
        {
            int tileSize = 16;
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("king_cactus_spike"), tileSize, tileSize);
            animator.AddAnimation("Idle", idleSprites.ToArray(), 16);
            animator.RenderLayer = (int)RenderLayer.Bullet;
        }

        protected override void InitData()
        {
            var equalDeltaTime = (1f / 60f);
            // Movement is horizontal only, with MoveSpeed scaled by a fixed 1/60: MoveSpeed 60 and
            // Facing -1 give (-1, 0).
            Speed = new Vector2(Facing * MoveSpeed, 0) * equalDeltaTime;
        }

        public override bool CouldBeHited => true;

        public override void OnHit(Entity entity)
        {
            SoundUtils.PlaySfx("hit");
            Entity.Destroy();

            var attackBox = entity.GetComponent<AttackBox>();
            attackBox?.OnAttackTarget(Entity);

            var globalTimeMgr = Core.GetGlobalManager<TimeService>();
            globalTimeMgr.PauseTime(.1f, .2f);

            var tex = ContentUtils.LoadRoleTexture("king_cactus_spike");
            var sprites = Sprite.SpritesFromAtlas(tex, 16, 16);
            var sprite = sprites[0];
            var flyObj = EntityUtils.CreateFlyingRotateEffect(sprite, Transform.Position, Facing * (-1));
            // The debris drifts at a random horizontal speed between 1 and 2.
            flyObj.FlySpeedX = Random.Range(1f, 2f);
            flyObj.ScaleSpeed = .2f;
        }
    }
}
