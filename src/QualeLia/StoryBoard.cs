/*
 * Base for scripted story scenes. Subclasses build the scene and timeline and decide what comes
 * next, while these helpers load a Tiled map, spawn the player at its spawner, find its stop point
 * and move on to a level scene. AddTilemap must run before AddPlayer or GetStopPoint, since both
 * read Map. OnLevelInEnd writes to StoryScene, so StoryScene must be assigned first.
 */
using System;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Utils;

namespace QualeLia
{
    public abstract class StoryBoard
    {
        protected TmxMap Map;
        protected SpriteAnimator playerAnimator;

        public abstract void SetupScene();
        public abstract void SetupTimeline();
        public abstract void OnStoryEnd();

        protected abstract void EnterNextScene();

        protected abstract void GenerateItems(TmxMap map);

        public TmxMap TileMap { get => Map;}

        public StoryScene StoryScene { get; set; }


        /// <summary>
        /// The level scene is built inside the callback, so it is not created until the WaitAction
        /// ends.
        /// </summary>
        protected void EnterLevel(float delay, String mapPath) {
            var enterLevel = Sequence.Create();
            enterLevel.Add(new WaitAction(delay));
            enterLevel.Add(new CallbackAction(() =>
                {
                    var newLevelScene = new LevelScene(mapPath);
                    BaseGameScene.EnterSceneFadeOutCircleIn(newLevelScene);
                })
            );
            enterLevel.Play();
        }

        protected void EnterLevel(String mapPath)
        {
            var newLevelScene = new LevelScene(mapPath);
            BaseGameScene.EnterSceneFadeOutCircleIn(newLevelScene);
        }

        /// <summary>
        /// Skipping goes straight to whatever the subclass's EnterNextScene does.
        /// </summary>
        public void OnSkip()
        {
            EnterNextScene();
        }


        protected void AddPlayer()
        {
            var originWidth = 32;

            var objectGroup = Map.GetObjectGroup("Objects");
            var spawner = objectGroup.Objects["Spawner"];
            // Spawns at the center of the "Spawner" object in the "Objects" group; for example, X
            // 100 with width 32 gives 116.
            var heroEntity = Core.Scene.CreateEntity("player", new Vector2(spawner.X + spawner.Width / 2f, spawner.Y + spawner.Height / 2f));
            var playerIdle = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("player_idle"), originWidth, originWidth);
            var playerFishing = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("player_fishing"), originWidth, originWidth);
            var playerRun = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("player_run"), originWidth, originWidth);
            var playerCryRun = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("player_cry_run"), originWidth, originWidth);
            // Attack frames are 64 wide by 32 high; the other sheets use 32 by 32.
            var playerAtk = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("player_atk"), 64, originWidth);
            var playerShock = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("player_shock"), originWidth, originWidth);

            var animator = heroEntity.AddComponent(new SpriteAnimator());
            animator.AddAnimation("Idle", playerIdle.ToArray(), 10);
            animator.AddAnimation("Fishing", playerFishing.ToArray(), 10);
            animator.AddAnimation("Run", playerRun.ToArray(), 10);
            animator.AddAnimation("CryRun", playerCryRun.ToArray(), 10);
            animator.AddAnimation("Attack", playerAtk.ToArray(), 10);
            animator.AddAnimation("Shock", playerShock.ToArray(), 10);

            animator.Play("Run");
            // Layer -50 is lower than the map's -10, so the player draws in front of the map.
            animator.RenderLayer = -50;
            playerAnimator = animator;

            // Shock is the only animation that chains onward, to Idle when it completes.
            animator.OnAnimationCompletedEvent += animName =>
                {
                    switch (animName)
                    {
                        case "Shock":
                            animator.Play("Idle");
                            break;
                    }
                };
        }

        protected Vector2 GetStopPoint()
        {
            var objectGroup = Map.GetObjectGroup("Objects");
            var stopPoint = objectGroup.Objects["StopPoint"];
            return stopPoint.GetCenter();
        }

        protected void AddTilemap(string path)
        {
            var url = ContentUtils.UrlFromLevel(path);

            Map = Core.Scene.Content.LoadTiledMap(url);
            var tiledEntity = Core.Scene.CreateEntity("tiled-map_entity");
            // "Collision" tells the renderer which map layer is the collision layer.
            var mapRenderer = tiledEntity.AddComponent(new TiledMapRenderer(Map, "Collision"));
            mapRenderer.RenderLayer = -10;

            // when not debug mode, collision layer need to be hide
            if (!GameConfig.IsDebug && GameConfig.HideCollisionLayerWhenNoDebug)
            {
                // Every layer except the one named Collision is rendered. For example, layers
                // Background, Collision and Foreground render as Background and Foreground.
                var layers = mapRenderer.TiledMap.Layers;
                var layerNames = new List<String>();
                foreach (var layer in layers)
                {
                    if (!layer.Name.Equals("Collision"))
                    {
                        layerNames.Add(layer.Name);
                    }
                }

                mapRenderer.SetLayersToRender(layerNames.ToArray());
            }
        }

        public virtual void OnLevelInEnd()
        {
            // Skipping becomes possible only once the level intro ends.
            StoryScene.CouldSkip = true;
        }
    }
}
