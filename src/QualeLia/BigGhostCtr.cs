/*
 * Stages the big ghost boss's entrance. Five child ghosts spawn on a circle around the appear
 * point and fly to it, while a placeholder sprite at that point advances one atlas frame per
 * arriving child. When the last child arrives, the placeholder is destroyed, a sound plays and a
 * callback runs. In BattleAppearBoss that callback moves the boss set through SetBoss to the point
 * and calls StartAppear. The arrival count is a static field, so all instances share one countdown
 * and each new flight resets it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Utils;
using Sprite = Nez.Textures.Sprite;
using Action = System.Action;

namespace QualeLia
{
    public class BigGhostCtr
    {
        private readonly int childGhostCount = 5;
        private Vector2 bossAppearPosition;
        private SpriteRenderer appearingSpriteRenderer;
        private BossBigGhost bigGhost;
        /// <summary>
        /// Static, so shared by every controller; CreateFlyingChild sets it and OnOneChildFlyEnd
        /// counts it down.
        /// </summary>
        private static int remainingFlyCount;
        
        public void SetBoss(BossBigGhost bigGhost)
        {
            this.bigGhost = bigGhost;
        }
        
        public BossBigGhost CreateBigGhost(bool isBand)
        {
            var level = (Core.Scene as GameScene).Level;
            var bossSpawner = level.FindTmxObject("BossSpawner");
            // Centre of the "BossSpawner" Tiled object; IntroBossAppear and BattleAppearBoss
            // compute the same point.
            var bossPos = new Vector2(bossSpawner.X + bossSpawner.Width / 2,
                bossSpawner.Y + bossSpawner.Height / 2);
            return CreateBigGhost(bossPos, isBand);
        }

        public BossBigGhost CreateBigGhost(Vector2 position, bool isBand)
        {
            var bossEntity = Core.Scene.CreateEntity("BossBigGhost", position);
            const int width = 48;
            const int height = 48;
            // In Nez this box is centred on the entity: the offset -24 + 48/2 = 0 on both axes.
            bossEntity.AddComponent(new BoxCollider(-width / 2, -height / 2, width, height));
            bossEntity.AddComponent(new Actor());
            return bossEntity.AddComponent(new BossBigGhost(0, isBand));
        }

        public void IntroBossAppear(Action allFlyEndCallback)
        {
            var level = (Core.Scene as GameScene).Level;
            var bossSpawner = level.FindTmxObject("BossSpawner");
            var appearPos = new Vector2(bossSpawner.X + bossSpawner.Width / 2,
                bossSpawner.Y + bossSpawner.Height / 2);
            
            IntroBossAppear(appearPos, allFlyEndCallback);
        }

        public void IntroBossAppear(Vector2 pos, Action allFlyEndCallback)
        {
            // Kept in a field; only BattleAppearBoss's completion callback reads it.
            bossAppearPosition = pos;
            CreateFlyingChild(pos, childGhostCount, 0.2f, () => OnOneChildFlyEnd(allFlyEndCallback));
            // Must exist before the first child arrives, since each arrival swaps this renderer's
            // sprite and the last one destroys its entity.
            CreateAppearingBossSprite(pos);
        }
            
        /// <summary>
        /// 战斗开始的时候大Boss的飞出
        /// </summary>
        public void BattleAppearBoss()
        {
            var level = (Core.Scene as GameScene).Level;
            var bossSpawner = level.FindTmxObject("BossSpawner");
            // Boss出现点
            var appearPos = new Vector2(bossSpawner.X + bossSpawner.Width / 2, bossSpawner.Y + bossSpawner.Height / 2);
            var player = GameScene.Player;
            // With a player, the boss appears above the player's x at y = 96 instead of at the
            // spawner centre; a player at x 400 gives (400, 96).
            if (player != null)
            {
                var playerPosX = player.Transform.Position.X;
                var bossPosY = 96;
                appearPos = new Vector2(playerPosX, bossPosY);
            }
            bossAppearPosition = appearPos;
            
            // 启动小幽灵们的飞行
            CreateFlyingChild(appearPos, childGhostCount, 0.2f, () =>
            {
                OnOneChildFlyEnd(() =>
                { 
                    // bigGhost must have been set through SetBoss by now, or this line throws on
                    // null.
                    bigGhost.Transform.Position = bossAppearPosition;
                    bigGhost.StartAppear();
                });
            });
            
            CreateAppearingBossSprite(appearPos);
        }
        
        private void OnOneChildFlyEnd(Action callback)
        {
            // Ignores arrivals once the countdown is done, so extra calls cannot run the callback
            // twice.
            if (remainingFlyCount <= 0) return;
            
            remainingFlyCount--;
            // The frame index rises by one per arrival: with 5 children, the first arrival leaves
            // 4 and shows frame 1, and the last leaves 0 and shows frame 5.
            var appearingIndex = childGhostCount - remainingFlyCount;
            UpdateAppearingSprite(appearingIndex);
            
            if (remainingFlyCount <= 0)
            {
                // 最后一个子幽灵结束飞行后，Boss出现
                SoundUtils.PlaySfx("boss_appear");
                appearingSpriteRenderer.Entity.Destroy();
                appearingSpriteRenderer = null;
                callback();
            }
        }

        private void UpdateAppearingSprite(int index)
        {
            var texture2D = ContentUtils.LoadRoleTexture("big_ghost_appearing");
            // Loads the 64×64 atlas on each call and picks the requested frame.
            var sprites = Sprite.SpritesFromAtlas(texture2D, 64, 64);
            appearingSpriteRenderer.Sprite = sprites[index];
        }
        
        /// <summary>
        /// 创建幽灵分身
        /// </summary>
        private ChildGhost CreateChildGhost(Vector2 generatePos, Vector2 flyToPos)
        {
            var childEntity = Core.Scene.CreateEntity("child_ghost", generatePos);
            return childEntity.AddComponent(new ChildGhost(generatePos, flyToPos));
        }
        
        // 创建幽灵分身，有确定的飞行方向
        private ChildGhost CreateChildGhost(Vector2 generatePos, float angle)
        {
            var childEntity = Core.Scene.CreateEntity("child_ghost", generatePos);
            return childEntity.AddComponent(new ChildGhost(generatePos, angle));
        }

        private void CreateAppearingBossSprite(Vector2 pos)
        {
            var appearingSpriteRendererEntity = Core.Scene.CreateEntity("appearing_sprite", pos);
            var ghostAppearingTexture2D = ContentUtils.LoadRoleTexture("big_ghost_appearing");
            var ghostAppearingSprites = Sprite.SpritesFromAtlas(ghostAppearingTexture2D, 64, 64);
            appearingSpriteRenderer = appearingSpriteRendererEntity.AddComponent(new SpriteRenderer(ghostAppearingSprites[0]));
            // In Nez lower render layers draw in front, so -30 puts the placeholder ahead of layer
            // 0.
            appearingSpriteRenderer.RenderLayer = -30;
        }
        
        private void CreateFlyingChild(Vector2 generatePos, int count, float delayPerChild, Action oneChildFlyEndCallback)
        {
            // Resets the shared countdown to count before any child is spawned.
            remainingFlyCount = count;
            var centerPos = generatePos;
            const int radius = 64;
            for (var i = 0; i < count; i++)
            {
                // Staggered spawns: child i waits i × delayPerChild, so with 5 children and 0.2
                // the last appears after 0.8 s.
                var delta = i * delayPerChild;
                var ghostCreationSeq = Sequence.Create();
                ghostCreationSeq.Add(new WaitAction(delta));
                // Children are spaced evenly round a 64-pixel circle. With 5 children the step is
                // 2π/5 ≈ 1.257 rad (72°). Child 0 starts at (cx + 64, cy) and child 1 at about (cx
                // + 19.8, cy + 60.9).
                var angleStep = 2 * MathHelper.Pi / count;
                var childAngle = angleStep * i;
                var x = centerPos.X + radius * Mathf.Cos(childAngle);
                var y = centerPos.Y + radius * Mathf.Sin(childAngle);
                var finalPos = new Vector2(x, y);
                ghostCreationSeq.Add(new CallbackAction(() =>
                {
                    SoundUtils.PlaySfx("laser_fire");
                    // Spawns on the circle and targets the centre, matching
                    // ChildGhost(generatePos, flyToPos).
                    var child = CreateChildGhost(finalPos, centerPos);
                    child.Entity.AddComponent(new FadeIn(0.5f, true));
                    // Every child shares one callback, so the countdown in OnOneChildFlyEnd
                    // decides when the whole group is done.
                    child.OnMoveEndEvent += oneChildFlyEndCallback;
                }));
                ghostCreationSeq.Play();
            }
        }
        
    }
}
