/*
 * Offers static helpers that all act on the current Core.Scene. One group returns components
 * filtered by their hidden flag, the current room or an ID. Another spawns short-lived entities
 * that slice a sprite-sheet into cells, play it once, and destroy themselves on completion, with
 * optional callbacks to chain further effects. The boss-death helpers chain a black overlay into a
 * speed-line overlay under one shared entity name, so a single lookup can remove either. The
 * linecast helpers measure distances to tile-map colliders or the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio.Tools;
using QualeLia;

namespace GalnoLio.Utils
{
    public static class EntityUtils
    {
        public static List<T> FindHiddenItems<T>() where T : CatHeroItem
        {
            // Scans every component of type T in the scene on each call and returns a new list,
            // which is empty when none are hidden.
            return Core.Scene.FindComponentsOfType<T>().FindAll(x => x.IsHide);
        }
    
        public static List<T> FindHiddenSpawner<T>() where T : Spawner
        {
            return Core.Scene.FindComponentsOfType<T>().FindAll(x => x.IsHide);
        }
    
        public static List<T> FindHiddenSpawnerInCurrentRoom<T>() where T : Spawner
        {
            // Keeps only the hidden spawners whose transform position lies inside the current
            // room's bound. The test uses that single point, so a spawner's extent is not
            // considered.
            var list = new List<T>();
            var currentBound = RoomManager.Instance.CurrentBound;
            List<T> spawners = Core.Scene.FindComponentsOfType<T>().FindAll(x => x.IsHide);
            foreach (var spawner in spawners)
            {
                Vector2 position = spawner.Transform.Position;
                if (currentBound.Contains(position))
                {
                    list.Add(spawner);
                }
            }
            return list;
        }
    
        public static List<T> FindHiddenEnemy<T>() where T : Enemy
        {
            return Core.Scene.FindComponentsOfType<T>().FindAll(x => x.IsHide);
        }
    
        /// <summary>
        /// Matches on ID alone and returns the first component found, or null when no component of
        /// type T has that ID.
        /// </summary>
        public static T FindHiddenEnemyById<T>(int id) where T : Enemy
        {
            return Core.Scene.FindComponentsOfType<T>().Find(x => x.ID == id);
        }
    
        public static SpriteAnimator CreateEffect(Action<string> callback, string texUrl, int cellWidth, int cellHeight, Vector2 pos, int fps = 10)
        {
            // Loads through the scene's content manager, then delegates to the texture overload.
            var texture2D = Core.Scene.Content.LoadTexture(texUrl);
            return CreateEffect(callback, texture2D, cellWidth, cellHeight, pos, fps);
        }

        public static SpriteAnimator CreateEffect(Action<string> callback, Texture2D texture2D, int cellWidth, int cellHeight, Vector2 pos, int fps = 10)
        {
            var entity = Core.Scene.CreateEntity("effect", pos);
            // The atlas is cut into cellWidth × cellHeight frames, and the first frame is shown
            // before Play starts the animation.
            var sprites = Sprite.SpritesFromAtlas(texture2D, cellWidth, cellHeight);
            var spriteAnimator = entity.AddComponent(new SpriteAnimator(sprites[0]));
            spriteAnimator.AddAnimation("idle", sprites.ToArray(), fps);
            // ClampForever plays the frames once and holds the last one, which is what raises the
            // completion event used below.
            spriteAnimator.Play("idle", SpriteAnimator.LoopMode.ClampForever);
            spriteAnimator.RenderLayer = (int)RenderLayer.Effect;
            // The callback runs before Destroy, so it can still read the effect's position to
            // spawn follow-ups. A null callback throws here when the animation completes, and the
            // entity is then not destroyed.
            spriteAnimator.OnAnimationCompletedEvent += (animName) =>
            {
                callback(animName);
                entity.Destroy();
            };
            return spriteAnimator;
        }

        /// <summary>
        /// Same one-shot pattern without a callback; the default is 16 fps, and it returns the
        /// entity rather than the animator.
        /// </summary>
        public static Entity CreateEffect(string texUrl, int cellWidth, int cellHeight, Vector2 pos, float fps = 16)
        {
            var entity = Core.Scene.CreateEntity("effect", pos);
            var texture2D = Core.Scene.Content.LoadTexture(texUrl);
            var sprites = Sprite.SpritesFromAtlas(texture2D, cellWidth, cellHeight);
            var spriteAnimator = entity.AddComponent(new SpriteAnimator(sprites[0]));
            spriteAnimator.AddAnimation("idle", sprites.ToArray(), fps);
            spriteAnimator.Play("idle", SpriteAnimator.LoopMode.ClampForever);
            spriteAnimator.RenderLayer = (int)RenderLayer.Effect;
            spriteAnimator.OnAnimationCompletedEvent += s => entity.Destroy();
            return entity;
        }

        public static Entity CreateEffect(Texture2D texture2D, int cellWidth, int cellHeight, Vector2 pos, int fps = 16)
        {
            var entity = Core.Scene.CreateEntity("effect", pos);
            var sprites = Sprite.SpritesFromAtlas(texture2D, cellWidth, cellHeight);
            var spriteAnimator = entity.AddComponent(new SpriteAnimator(sprites[0]));
            spriteAnimator.AddAnimation("idle", sprites.ToArray(), fps);
            spriteAnimator.Play("idle", SpriteAnimator.LoopMode.ClampForever);
            spriteAnimator.RenderLayer = (int)RenderLayer.Effect;
            spriteAnimator.OnAnimationCompletedEvent += animName =>
            {
                entity.Destroy();
            };
            return entity;
        }

        //自动销毁
        public static Entity CreateAnim(string texUrl, int cellWidth, int cellHeight, Vector2 pos, int zorder, float fps = 10)
        {
            // Like CreateEffect, but the caller picks the render layer and the default rate is 10
            // fps; it destroys itself once the single play-through finishes.
            var entity = Core.Scene.CreateEntity("anim", pos);
            var texture2D = Core.Scene.Content.LoadTexture(texUrl);
            var sprites = Sprite.SpritesFromAtlas(texture2D, cellWidth, cellHeight);
            var spriteAnimator = entity.AddComponent(new SpriteAnimator(sprites[0]));
            spriteAnimator.AddAnimation("idle", sprites.ToArray(), fps);
            spriteAnimator.Play("idle", SpriteAnimator.LoopMode.ClampForever);
            spriteAnimator.RenderLayer = zorder;
            spriteAnimator.OnAnimationCompletedEvent += s => entity.Destroy();
            return entity;
        }

        //自动销毁
        public static Entity CreateAnim(Texture2D texture2D, int cellWidth, int cellHeight, Vector2 pos, int zorder, float fps = 10)
        {
            // Texture overload of CreateAnim; the same self-destroying one-shot behaviour.
            var entity = Core.Scene.CreateEntity("anim", pos);
            var sprites = Sprite.SpritesFromAtlas(texture2D, cellWidth, cellHeight);
            var spriteAnimator = entity.AddComponent(new SpriteAnimator(sprites[0]));
            spriteAnimator.AddAnimation("idle", sprites.ToArray(), fps);
            spriteAnimator.Play("idle", SpriteAnimator.LoopMode.ClampForever);
            spriteAnimator.RenderLayer = zorder;
            spriteAnimator.OnAnimationCompletedEvent += s => entity.Destroy();
            return entity;
        }

        public static FlyingRotateObject CreateFlyingRotateEffect(Sprite sprite, Vector2 position, int facing)
        {
            // The sprite is shown as a single static frame with no animation added; the
            // FlyingRotateObject component added last is what gets returned.
            var entity = Core.Scene.CreateEntity("fly_effect", position);
            var spriteAnimator = entity.AddComponent(new SpriteAnimator(sprite));
            spriteAnimator.RenderLayer = (int)RenderLayer.Effect;
            return entity.AddComponent(new FlyingRotateObject(facing));
        }

        public static FlyingObject CreateFlyingBall(Texture2D texture2D, Vector2 originPos, Vector2 targetPos)
        {
            var entity = Core.Scene.CreateEntity("fly_object", originPos);
            var spriteAnimator = entity.AddComponent(new SpriteAnimator(new Sprite(texture2D)));
            spriteAnimator.RenderLayer = (int)RenderLayer.Effect;
            return entity.AddComponent(new FlyingObject(targetPos));
        }

        public static void CreateFlyingParticle(Texture2D texture, Vector2 position, int facing, int num, ActivePartData partData)
        {
            // Both casts use as, so a scene or level of a different type yields null and throws on
            // the first loop pass. When num is 0 or less, nothing is spawned and no cast result is
            // used.
            var level = (Core.Scene as GameScene).Level as CatHeroLevel;
            for (int i = 0; i < num; i++)
            {
                // Every particle starts at the same position, because the added offset is zero.
                level.CreateActivePart(position + new Vector2(0, 0), texture, facing, partData);
            }
        }
        
        public static Entity CreateSmallExplosion(Vector2 pos, int zOrder = (int)RenderLayer.Effect)
        {
            var fileName = "small_explosion";
            var texture2D = ContentUtils.LoadEffectTexture(fileName);
            // Uses 16×16 cells on the default 10 fps; the big explosion below uses 32×32 cells.
            return CreateAnim(texture2D, 16, 16, pos, zOrder);
        }

        public static Entity CreateBigExplosion(Vector2 pos, int zOrder = (int)RenderLayer.Effect)
        {
            var fileName = "big_explosion";
            var texture2D = ContentUtils.LoadEffectTexture(fileName);
            return CreateAnim(texture2D, 32, 32, pos, zOrder);
        }
        
        public static Entity CreateBombExplosion(Vector2 position, int fps = 15)
        {
            var sprites = Sprite.SpritesFromAtlas(ContentUtils.LoadTexture("Role/bomb_explosion"), 32, 32);
            var explosion = Core.Scene.CreateEntity("explosion", position);
            var spriteAnimator = explosion.AddComponent(new SpriteAnimator());
            spriteAnimator.AddAnimation("Idle", sprites.ToArray(), fps);
            // The handler is attached before Play, so it is in place before any frames advance.
            spriteAnimator.OnAnimationCompletedEvent += s =>
            {
                explosion.Destroy();
            };
            spriteAnimator.Play("Idle", SpriteAnimator.LoopMode.ClampForever);
            spriteAnimator.RenderLayer = (int)RenderLayer.Effect;

            var wholeWidth = 32;
            // The rectangle is centred on the entity: (-16,-16,32,32).
            var wholeRect = new Rectangle(-wholeWidth / 2, -wholeWidth / 2, wholeWidth, wholeWidth);
            // Trace: x = -6, y = -8, offset = 16 - 8 - 0 = 8, so the hitbox is (-6,0,12,16), the
            // lower half of the 32-pixel cell, narrowed to 12 pixels.
            var bottomSmallRect = EntityUtils.GetBottomSmallRectFromWholeRect(wholeRect, 12, 16);
            var boxCollider = explosion.AddComponent(new BoxCollider(bottomSmallRect));
            boxCollider.IsTrigger = true;
            // SetFlagExclusive leaves only this one bit set, so the trigger sits on the
            // enemy-weapon layer and reacts to hero colliders alone.
            Nez.Flags.SetFlagExclusive(ref boxCollider.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.EnemyWeapon));
            Nez.Flags.SetFlagExclusive(ref boxCollider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));
            explosion.AddComponent(new Actor());

            explosion.AddComponent(new BombExplosion());
            var posInWorld = explosion.Position;
            var cameraBounds = Core.Scene.Camera.Bounds;
            // The sound plays only when the explosion spawns inside the camera's view. PlaySfx's
            // default also skips it while the same sound is still playing, so overlapping blasts
            // do not stack.
            if (cameraBounds.Contains(posInWorld))
            {
                SoundUtils.PlaySfx("block_explode");
            }
            return explosion;
        }

        public static FallingStone CreateFallingStone(Vector2 pos)
        {
            var fallingStoneEntity = Core.Scene.CreateEntity("FallingStone", pos);
            // A centred 16×16 box; the Actor and the map mover from CatHeroLevel let the
            // FallingStone component move it against the tile map.
            fallingStoneEntity.AddComponent(new BoxCollider(16, 16));
            fallingStoneEntity.AddComponent(new Actor());
            fallingStoneEntity.AddComponent(CatHeroLevel.GetTiledMapMover());
            return fallingStoneEntity.AddComponent(new FallingStone());
        }

        public static void CreateAppearEntity(Vector2 position, Action callback)
        {
            // The callback fires when the appear animation (8 fps) finishes, at the same moment
            // the disappear animation is spawned, not after the disappear animation ends.
            CreateEffect((s) =>
            {
                CreateAnim(ContentUtils.LoadEffectTexture("enemy_show_disappear"), 32, 32, position, (int)RenderLayer.Effect, 16);
                callback();
            }, ContentUtils.LoadEffectTexture("enemy_show_appear"), 32, 32, position, 8);
        }

        public static void CreateAppearEntity(Vector2 position, int height, Action callback)
        {
            // Stacks 32-pixel-wide appear cells, each 8 pixels tall, downward from position.
            var cellHeight = 8;
            // Integer division drops any remainder: height 20 gives n = 2, with cells at y offsets
            // 0 and 8, and the last 4 pixels are left uncovered. A height below 8 gives n = 0, so
            // no effect is created and the callback never runs.
            var n = height / cellHeight;
            for (int i = 1; i <= n; i++)
            {
                // pos is declared inside the loop, so each closure keeps its own cell position.
                var pos = position + new Vector2(0, (i - 1) * cellHeight);
                // Only the last cell invokes the callback. All cells run at the same rate, so it
                // fires when the stack finishes appearing.
                if (i == n)
                {
                    CreateEffect(s =>
                    {
                        CreateAnim(ContentUtils.LoadEffectTexture("enemy_show_disappear_tiny"), 32, cellHeight,
                            pos, (int)RenderLayer.Effect);
                        callback();
                    }, ContentUtils.LoadEffectTexture("enemy_show_appear_tiny"), 32, cellHeight, pos, 8);
                }
                else
                {
                    CreateEffect(s =>
                    {
                        CreateAnim(ContentUtils.LoadEffectTexture("enemy_show_disappear_tiny"), 32, cellHeight,
                            pos, (int)RenderLayer.Effect);
                    }, ContentUtils.LoadEffectTexture("enemy_show_appear_tiny"), 32, cellHeight, pos, 8);
                }
            }
        }

        public static Vector2 GetOffsetVectorFromDirection(Direction direction, float offset)
        {
            // Up maps to negative y, matching screen coordinates where y grows downward; any other
            // Direction value gives zero.
            return direction switch
            {
                Direction.Left => new Vector2(-offset, 0),
                Direction.Right => new Vector2(offset, 0),
                Direction.Up => new Vector2(0, -offset),
                Direction.Down => new Vector2(0, offset),
                _ => Vector2.Zero
            };
        }
        
        public static Rectangle GetBottomSmallRectFromWholeRect(Rectangle originRect, int width, int height, int offsetY = 0)
        {
            // The result ignores originRect's X and Y and uses only its Height. It is centred
            // horizontally on 0, and its bottom edge lands at originRect.Height / 2 - offsetY,
            // which is the bottom of a whole rect centred on the origin, raised by offsetY.
            var x = -width / 2;
            var y = -height / 2;
            // Integer division rounds odd sizes toward zero, so an odd height shifts the rectangle
            // by up to one pixel.
            var offset = originRect.Height / 2 - height / 2 - offsetY;
            return new Rectangle(x, y +offset, width, height);
        }

        public static void UpdateOrigin(this List<Sprite> sprites, Vector2 origin)
        {
            // The Sprite objects are changed in place, so any animator already holding these
            // sprites picks up the new origin.
            foreach (var sprite in sprites)
            {
                sprite.Origin = origin;
            }
        }

        //创建黑屏全黑效果, 回调函数中会去掉全黑效果
        public static void CreateFullBlack(Action callback)
        {
            // Creates a black overlay at the camera position, plays it once, destroys it, and only
            // then invokes the callback.
            var camera = Core.Scene.Camera;
                
            var texture2D = Core.Content.LoadTexture("Effect/boss_dead_back_black");
            // 160×90 cells at scale 2 cover 320×180, the same area as the speed-line cells drawn
            // at scale 1.
            var sprites = Sprite.SpritesFromAtlas(texture2D, 160, 90);
        
            // This name is shared with the speed-line entity, so RemoveBossDeadBackEffect finds
            // either one by name.
            var parent = Core.Scene.CreateEntity("boss_dead_back_effect", camera.Position);
            var spriteAnimator = parent.AddComponent(new UnscaleSpriteAnimator(sprites[0]));
            spriteAnimator.OnAnimationCompletedEvent += animName =>
            {
                parent.Destroy();
                callback();
            };
            spriteAnimator.Transform.SetScale(2);
            spriteAnimator.AddAnimation("Idle", sprites.ToArray(), 10);
            spriteAnimator.Play("Idle", SpriteAnimator.LoopMode.ClampForever);
            spriteAnimator.RenderLayer = -29;
        }
        
        public static void CreateBossDeadBackEffect()
        {
            // The speed lines are created only after the black overlay's animation has completed
            // and its entity has been destroyed.
            CreateFullBlack(CreateSpeedLineEffect);
        }

        private static void CreateSpeedLineEffect()
        {
            var camera = Core.Scene.Camera;
            
            var texture2D = Core.Content.LoadTexture("Effect/boss_dead_back_effect");
            var sprites = Sprite.SpritesFromAtlas(texture2D, 320, 180);

            var parent = Core.Scene.CreateEntity("boss_dead_back_effect", camera.Position);
            // No completion handler is attached and no loop mode is passed, so nothing here
            // removes this entity; RemoveBossDeadBackEffect does.
            var spriteAnimator = parent.AddComponent(new UnscaleSpriteAnimator(sprites[0]));
            spriteAnimator.Transform.SetScale(1);
            spriteAnimator.AddAnimation("Idle", sprites.ToArray(), 12);
            spriteAnimator.Play("Idle");
            spriteAnimator.RenderLayer = -29;
        }
        
        public static void RemoveBossDeadBackEffect()
        {
            // FindEntity returns a single entity, so each call removes at most one of the
            // same-named effect entities, and nothing happens when none exists.
            var entity = Core.Scene.FindEntity("boss_dead_back_effect");
            entity?.Destroy();
        }
        
        /// <summary>
        /// 计算Collider与地面的距离, 如果没有地面就返回0
        /// 注意下, 当前高度(floor-collider.bottom) 可能为0 也可能小于0
        /// </summary>
        public static int LineCastFloorHeight(Collider collider)
        {
            // Casts 512 pixels straight down from the bottom centre of the collider. It returns
            // the floored distance of the first hit in array order whose entity has a
            // TiledMapRenderer, or 0 when none is hit.
            var colliderBounds = collider.Bounds;
            var point = new Vector2(colliderBounds.Center.X, colliderBounds.Bottom);
            var hits = new RaycastHit[10];
            var length = Nez.Physics.LinecastAll(point, point + new Vector2(0, 512), hits);
            if (length > 0)
            {
                foreach (var hit in hits)
                {
                    // Unfilled slots in the fixed 10-entry buffer have no collider and are
                    // skipped.
                    if (hit.Collider == null) continue;
                    if (hit.Collider.Entity.HasComponent<TiledMapRenderer>())
                    {
                        // Example: a hit at distance 23.7 returns 23. Hits on other colliders,
                        // such as enemies, are passed over.
                        return Mathf.FloorToInt(hit.Distance);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 计算物体距离Player的最小距离
        /// </summary>
        public static int LineCastPlayerWidth(Vector2 point, int facing)
        {
            // Casts 128 pixels in the facing direction, so facing is a sign multiplier. It returns
            // the floored distance to the first player collider in the buffer, or 999 when no
            // player lies within range.
            var hits = new RaycastHit[10];
            var length = Nez.Physics.LinecastAll(point, point + new Vector2(facing * 128, 0), hits);
            if (length > 0)
            {
                foreach (var hit in hits)
                {
                    if (hit.Collider == null) continue;
                    if (hit.Collider.Entity.HasComponent<Player>())
                    {
                        return Mathf.FloorToInt(hit.Distance);
                    }
                }
            }

            return 999;
        }

        public static int LineCastWall(Vector2 point, int facing, int width)
        {
            var hits = new RaycastHit[10];
            // Casts width pixels in the facing direction and returns the floored distance to the
            // first tile-map hit.
            var length = Nez.Physics.LinecastAll(point, point + new Vector2(facing * width, 0), hits);
            if (length > 0)
            {
                foreach (var hit in hits)
                {
                    if (hit.Collider == null) continue;
                    if (hit.Collider.Entity.HasComponent<TiledMapRenderer>())
                    {
                        return Mathf.FloorToInt(hit.Distance);
                    }
                }
            }
            // With no wall in range, the full width is returned, so callers can treat the result
            // as clear distance.
            return width;
        }
    }
}
