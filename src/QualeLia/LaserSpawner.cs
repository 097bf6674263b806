/*
 * An emitter that fires its laser only while the player is in view and facing the beam. Initialize
 * sets up the animations and creates the Laser entity, and OnAddedToEntity sizes a sight area by
 * casting a line downward. Update checks the player's collider centre against that area every
 * frame. Entering the area records which side of the spawner the player is on. While the player is
 * inside, the beam is on when they face it and off when they face away, and the recorded side
 * flips once they fully cross. Outside the area the beam is switched off every frame.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class LaserSpawner : Component, IUpdatable
    {
        private SpriteAnimator animator;
        private EyeSight eyeSight;
        private Laser laser;

        private bool lastInEyeSight;
        private bool isEnterFromLeft;

        public override void Initialize()
        {
            animator = Entity.AddComponent(new SpriteAnimator());
            int tileSize = 16;
            var idleSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("laser_spawner_idle"), tileSize, tileSize);
            var attackSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("laser_spawner_atk"), tileSize, tileSize);
            var preSprites = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("laser_spawner_pre"), tileSize, tileSize);
            animator.AddAnimation("Idle", idleSprites.ToArray(), 10);
            animator.AddAnimation("Attack", attackSprites.ToArray(), 10);
            animator.AddAnimation("AttackPre", preSprites.ToArray(), 10);
            animator.OnAnimationCompletedEvent += OnAnimEnd;
            animator.RenderLayer = -20;

            CreateLaser();
        }

        public override void OnAddedToEntity()
        {
            var pos = Transform.Position + new Vector2(0, 0);
            var targetPos = Transform.Position + new Vector2(0, 16 * 16);
            // Casts 256 pixels straight down across all layers. The hit distance plus 8 is passed
            // to EyeSight with a width of 96, anchored 8 pixels above the spawner, so with no hit
            // only the 8 remains.
            var hit = Physics.Linecast(pos, targetPos, Physics.AllLayers);
            var sightWidth = 96;
            var distance = 0;
            if (hit.Collider != null)
                distance = (int)hit.Distance;
            int length = 16;
            eyeSight = new EyeSight(Transform.Position + new Vector2(0, -length / 2), sightWidth, distance + length / 2);
            animator.Play("Idle");
            animator.FlipY = true;
        }

        
        private void CreateLaser()
        {
            var pos = Transform.Position;
            var length = 4;
            var tall = 16;
            var laserEntity = Core.Scene.CreateEntity("Laser", pos);
            // The collider starts 4 wide and 16 tall and Laser later resizes it. Scaling with the
            // transform is off so the beam's Y scale does not stretch the collider a second time.
            var collider = laserEntity.AddComponent(new BoxCollider(length, tall));
            collider.ShouldColliderScaleAndRotateWithTransform = false;
            Flags.SetFlagExclusive(ref collider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
            // The beam sits on the interactive item layer and collides only with the hero.
            Flags.SetFlagExclusive(ref collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));

            laserEntity.AddComponent(new Actor());
            laserEntity.AddComponent(CatHeroLevel.GetTiledMapMover());
            laser = laserEntity.AddComponent(new Laser(0, this));
        }

        private void OnAnimEnd(string animName)
        {
            
        }

        public void Update()
        {
            var player = GameScene.Player;
            if (player == null)
                return;
            var pos = player.Physics.Collider.Bounds.Center;

            var currentInEyeSight = eyeSight.CheckIsInEyeSight(pos);
            if (!lastInEyeSight && currentInEyeSight)
            {
                OnEnterEyeSight();
            }
            if (currentInEyeSight)
                OnInsideEyeSightUpdate();
            if (lastInEyeSight && !currentInEyeSight)
                OnExitEyeSight();

            lastInEyeSight = currentInEyeSight;
            // Leaving the area, or staying outside it, keeps the beam off.
            if (!currentInEyeSight)
            {
                laser.ToggleLaser(false);
            }
        }

        private void OnEnterEyeSight()
        {
            var player = GameScene.Player;
            if (player == null)
                return;
            var pos = player.Physics.Collider.Bounds.Center;
            laser.ToggleLaser(true);
            // True when the player's centre is left of the spawner: a spawner at X 100 and a
            // player at X 80 give true.
            isEnterFromLeft = Transform.Position.X - pos.X > 0;
        }

        private void OnInsideEyeSightUpdate()
        {
            var player = GameScene.Player;
            if (player == null)
                return;
            var pos = player.Physics.Collider.Bounds;
            if (isEnterFromLeft)
            {
                // Coming from the left, facing right (1) looks toward the beam, so it turns on;
                // facing left turns it off.
                if (player.Facing == 1)
                    laser.ToggleLaser(true);
                else if (player.Facing == -1)
                    laser.ToggleLaser(false);

                // Once the player's left edge is at least 4 pixels right of the spawner, the
                // player counts as being on the right side.
                if (pos.Left >= Transform.Position.X + 4)
                {
                    isEnterFromLeft = false;
                }
            }
            else
            {
                if (player.Facing == -1)
                    laser.ToggleLaser(true);
                else if (player.Facing == 1)
                    laser.ToggleLaser(false);

                if (pos.Right <= Transform.Position.X - 4)
                    isEnterFromLeft = true;
            }

        }

        private void OnExitEyeSight()
        {
        }

        public override void DebugRender(Batcher batcher)
        {
            eyeSight.DebugRender(batcher);
        }
    }
}
