/*
 * Builds and runs the title hub from a Tiled map: level objects, a player, a follow camera, world
 * doors, a pause menu, a rank popup and a control tip. Behaviour depends on whether the save
 * records any earlier game entry. On the first entry the player is a static fishing animation, and
 * A or B plays the opening story. Otherwise the player walks, and stepping on doors leads to level
 * select, a level or the boss challenge. Update drives all of this each frame and returns early
 * while the pause menu is open. The flags isEnteredSelectLevel and isEnteringLevel keep door and
 * pause input from acting twice.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using Nez.Tiled;
using Nez.UI;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Utils;
using QualeLia.UI;
using Action = System.Action;

namespace QualeLia
{
    public class TitleScene : MenuScene
    {
        /// <summary>
        /// Created in InitTriggers. CheckPausingInput and Update both read it, and pausing is
        /// blocked while it is open.
        /// </summary>
        private RankPopup rankPopup;

        private string mapPath;
        private TmxMap map;
        private Entity player;
        private Level level;
        /// <summary>
        /// True when the save's EnterGameTimes is zero. It stays fixed for the scene's lifetime
        /// once OnEnter sets it, even after SaveData raises the counter.
        /// </summary>
        private bool isFirstEnter;
        /// <summary>
        /// Set by FadeInTitle. AfterTitleIn detaches the room triggers only once this is true.
        /// </summary>
        private bool isTitleFadeIn;

        private PauseUI pauseUi;

        private SpriteRenderer controlTip;

        public override int DesignWidth
        {
            get { return 320; }
        }

        public override int DesignHeight
        {
            get { return 180; }
        }

        public override int SceneWidth
        {
            // Scene size follows the loaded level, so it is valid only after OnEnter has created
            // level.
            get { return level.Width; }
        }

        public override int SceneHeight
        {
            get { return level.Height; }
        }

        protected TmxMap Map
        {
            get { return map; }
        }

        public Level Level
        {
            get { return level; }
        }

        public bool IsFirstEnter
        {
            get { return isFirstEnter; }
        }

        public TitleScene(string mapPath)
        {
            this.mapPath = mapPath;
        }

        /// <summary>
        /// needShowTip and timeCounter drive CheckShowTips: the tip appears once five seconds have
        /// passed and stays until some input clears needShowTip.
        /// </summary>
        private bool needShowTip;
        private float timeCounter;
        private bool isSelectLevel = false;
        /// <summary>
        /// True while the camera is on a door's level select or the first-entry story is queued. It
        /// blocks StartEnterWorld and the pause button.
        /// </summary>
        private bool isEnteredSelectLevel = false;
        /// <summary>
        /// Set once a level or boss entry starts, so that OnStartEnterLevel ignores later door
        /// requests. EnterLevelSelect clears it.
        /// </summary>
        private bool isEnteringLevel = false;

        protected override void OnInit()
        {
        }

        protected override void OnEnter()
        {
            // Order matters here. The map is loaded before the level wraps it, and the player
            // exists before AddCamera follows it. RoomManager is cleared before the level creates
            // its objects. InitTriggers creates rankPopup, which Update and CheckPausingInput
            // read.
            map = Content.LoadTiledMap(mapPath);
            level = new CatHeroLevel(map, mapPath);

            SaveGameData saveData = DataCenter.Instance.SaveGameData;
            // Only the stored entry count decides first-entry mode. SaveData raises it when the
            // player first presses A or B, or when a level or boss entry starts.
            isFirstEnter = saveData.EnterGameTimes == 0;
            isSelectLevel = false;
            isTitleFadeIn = false;
            needShowTip = true;
            timeCounter = 0;

            AddTileMap();
            AddPlayer();
            RoomManager.Instance.Clear();
            level.CreateObjects();
            level.EnterLevel();
            AddCamera();
            AddDoors();
            AddPausingUI();
            AddTip();
            InitTriggers();
        }

        private void AddTip()
        {
            // Placed at half the design width and a quarter of the design height. The texture asks
            // for a start press on first entry and for left/right movement otherwise. It starts
            // hidden, and CheckShowTips enables it.
            Entity tipEntity = Core.Scene.CreateEntity("tip", new Vector2(BaseGameScene.Width / 2, BaseGameScene.Height / 4));
            var file = IsFirstEnter ? "tip_press_start" : "tip_left_right";
            Texture2D tipTexture = ContentUtils.LoadUITexture(file);
            controlTip = tipEntity.AddComponent<SpriteRenderer>(new SpriteRenderer(tipTexture));
            // Nez draws lower render layers in front, so the tip at -100 sits over the player
            // (-50) and the map (-10).
            controlTip.RenderLayer = -100;
            ToggleTip(false);
        }

        private void ToggleTip(bool flag)
        {
            controlTip.Enabled = flag;
        }

        private void InitTriggers()
        {
            //先将镜头对准标题
            RoomTrigger trigger = Trigger.FindById<RoomTrigger>(1);
            // Room triggers 1 and 2 both fade the title in when they start, and both hold the
            // camera with PausingTime 2. AfterTitleIn later removes the fade handler and zeroes
            // the pause, so the title shows only once. A missing trigger is skipped.
            if (trigger != null)
            {
                trigger.OnTriggerStartEvent += new Action(FadeInTitle);
                trigger.OnCameraScrollEndEvent += new Action<int>(AfterTitleIn);
                trigger.PausingTime = 2;
            }

            RoomTrigger trigger2 = Trigger.FindById<RoomTrigger>(2);
            if (trigger2 != null)
            {
                trigger2.OnTriggerStartEvent += new Action(FadeInTitle);
                trigger2.OnCameraScrollEndEvent += new Action<int>(AfterTitleIn);
                trigger2.PausingTime = 2;
            }

            // The rank popup gets its own container on the stage. If the level has a
            // RankCheckPoint, triggering it opens the popup.
            Container container = new Container();
            Canvas.Stage.AddElement(container);
            rankPopup = RankPopup.Create(container);

            var rankCheckPoint = Core.Scene.FindComponentOfType<RankCheckPoint>();
            if (rankCheckPoint != null)
            {
                rankCheckPoint.OnTriggerEvent += () =>
                {
                    rankPopup.Open();
                };
            }
        }

        private void AddPausingUI()
        {
            Container container = new Container();
            canvas.Stage.AddElement(container);

            // The four-argument overload is used, so this pause menu has only Continue and Leave
            // Game, drawn over the guide background (needGuide true).
            pauseUi = PauseUI.Create(container, false, false, true);
        }

        private void StartPausing()
        {
            pauseUi.Open();
        }

        private void AddPlayer()
        {
            // First entry shows a non-interactive fishing sprite; later entries create the
            // controllable character.
            if (IsFirstEnter)
            {
                AddStaticPlayer();
            }
            else
            {
                AddControlPlayer();
            }
        }

        private void AddStaticPlayer()
        {
            int size = 32;
            var group = Map.GetObjectGroup("Objects");
            TmxObject spawner = group.Objects["Spawner"];

            // The position is the centre of the Spawner rectangle in the Objects group. For
            // example, X 100 with width 16 gives 108.
            player = Core.Scene.CreateEntity("player", new Vector2(spawner.X + spawner.Width / 2f, spawner.Y + spawner.Height / 2f));
            //创建图片
            List<Sprite> spriteList = Sprite.SpritesFromAtlas(ContentUtils.LoadRoleTexture("player_fishing"), size, size, 0, int.MaxValue);
            // The role texture is cut into 32×32 frames, and all of them play as a looping Fishing
            // animation at 10 frames per second.
            SpriteAnimator roleAnimator = player.AddComponent(new SpriteAnimator());
            roleAnimator.AddAnimation("Fishing", spriteList.ToArray(), 10);
            roleAnimator.Play("Fishing");
            roleAnimator.RenderLayer = -50;

            // No player component supplies input here, so a GBAControl is pushed onto the global
            // controller stack. Update peeks it to read A and B.
            GBAControl control = new GBAControl();
            ControllerService controller = Core.GetGlobalManager<ControllerService>();
            controller.PushController(control);
        }

        private void AddControlPlayer()
        {
            TmxObjectGroup group = Map.GetObjectGroup("Objects");
            TmxObject spawner = group.Objects["Spawner"];
            Vector2 position = new Vector2(spawner.X + spawner.Width / 2f, spawner.Y + spawner.Height / 2f);
            //创建玩家
            player = CreateEntity("role", position);

            int width = 12;
            int height = 14;

            // The collider is 12×14 and centred horizontally at -6. Its top is at -7 + 9 = 2
            // relative to the entity, so it spans y 2 to 16.
            player.AddComponent(new BoxCollider(-width / 2, -height / 2 + 9, width, height));
            player.AddComponent(new Actor());

            // Movement collides against the map's Collision layer, with a one-pixel vertical inset
            // on the collider.
            var mover = new TiledMapMover(map.GetLayer<TmxLayer>("Collision"));
            mover.ColliderVerticalInset = 1;
            mover.ColliderHorizontalInset = 0;
            player.AddComponent(mover);

            var catHeroPlayer = player.AddComponent(new CatHeroPlayer());
            catHeroPlayer.IsHideOnAdd = false;
            catHeroPlayer.IsFishingAtStart = true;
        }

        private void AddTileMap()
        {
            Entity mapEntity = CreateEntity("tiled-map_entity");
            // The renderer is given the Collision layer name. When not in debug and
            // HideCollisionLayerWhenNoDebug is set, every other layer is listed for rendering, so
            // the Collision layer stays invisible.
            TiledMapRenderer mapRenderer = mapEntity.AddComponent(new TiledMapRenderer(map, "Collision", true));
            mapRenderer.RenderLayer = -10;

            if (!GameConfig.IsDebug && GameConfig.HideCollisionLayerWhenNoDebug)
            {
                var layers = mapRenderer.TiledMap.Layers;
                List<string> toRenderLayers = new List<string>();
                foreach (var layer in layers)
                {
                    if (!layer.Name.Equals("Collision"))
                    {
                        toRenderLayers.Add(layer.Name);
                    }
                }

                mapRenderer.SetLayersToRender(toRenderLayers.ToArray());
            }
        }

        private void AddCamera()
        {
            // The camera uses a window behaviour with lerp off and a 64×60 deadzone centred on the
            // target at (-32, -30). It is clamped to the map's pixel size; for example, 40 tiles
            // of 16 pixels give 640. FocusTarget snaps it to the player at once, and update order
            // 100 runs it after entities with lower order.
            CameraFollow follow = new CameraFollow(player, Camera, CameraFollow.Measurement.FixedPixel);
            follow.SetCameraBehavior(new WindowCameraBehavior(follow));
            follow.EnableLerp = false;

            follow.FollowLerp = 0.1f;

            int deadHeight = 60;
            follow.Deadzone = new RectangleF(-32, -deadHeight / 2, 64, deadHeight);

            follow.MapLockEnabled = true;
            follow.MapSize = new Vector2(map.Width * map.TileWidth, map.Height * map.TileHeight);

            Camera.Entity.AddComponent<CameraFollow>(follow);
            Camera.Entity.AddComponent(new CameraShake());

            follow.FocusTarget();

            Camera.Entity.UpdateOrder = 100;
        }

        private void AddDoors()
        {
            // Every map object of class MapDoor becomes a door entity at its centre, and the
            // object's name is its world number.
            List<TmxObject> objList = level.FindTmxObjectsByClass(nameof(MapDoor));
            if (objList.Count > 0)
            {
                foreach (var obj in objList)
                {
                    Vector2 pos = obj.GetCenter();
                    AddDoor(pos, obj.Name);
                }
            }
        }

        private void AddDoor(Vector2 pos, string name)
        {
            // The object name must parse as an integer, or int.Parse throws.
            int world = int.Parse(name);

            Entity doorEntity = Core.Scene.CreateEntity(name, pos);
            // A 48×112 trigger on the interactable layer that collides only with the hero layer.
            BoxCollider trigger = doorEntity.AddComponent(new BoxCollider(48, 112));

            trigger.IsTrigger = true;
            Flags.SetFlagExclusive(ref trigger.PhysicsLayer, LayerMaskUtils.GetLayerMask(LayerMask.InteractItem));
            Flags.SetFlagExclusive(ref trigger.CollidesWithLayers, LayerMaskUtils.GetLayerMask(LayerMask.Hero));

            int maxCompleteWorld = DataCenter.Instance.SaveGameData.MaxCompleteWorld;
            // A fresh save has MaxCompleteWorld 0, which is raised to 1 so that world 1 is open.
            // With 2 stored, doors 1 and 2 unlock and door 3 stays locked.
            if (maxCompleteWorld == 0) maxCompleteWorld = 1;

            int status = GetWorldStatus(world);
            MapDoor door = new MapDoor(world, world <= maxCompleteWorld, status);
            // The door reports level starts, and leaving level select, back to this scene.
            door.OnStartLevelEvent += OnStartEnterLevel;
            door.OnExitLevelEvent += OnExitLevelSelect;
            doorEntity.AddComponent(door);
        }

        private int GetWorldStatus(int world)
        {
            SaveGameData saveData = DataCenter.Instance.SaveGameData;
            // Worlds outside 1 to 4 fall back to World01Status.
            int status = saveData.World01Status;
            switch (world)
            {
                case 1:
                    status = saveData.World01Status;
                    break;
                case 2:
                    status = saveData.World02Status;
                    break;
                case 3:
                    status = saveData.World03Status;
                    break;
                case 4:
                    status = saveData.World04Status;
                    break;
            }

            return status;
        }

        public override void OnLevelInStart()
        {
        }

        public override void OnLevelInEnd()
        {
        }

        public override void OnSceneTransitionEnd()
        {
        }

        protected void CheckPausingInput()
        {
            // Pausing is ignored in these cases: during level select or story entry, while the
            // debug console is open, when no controller is pushed, or while the rank popup is up.
            if (isEnteredSelectLevel) return;
            if (Nez.Console.DebugConsole.Instance.IsOpen) return;

            ControllerService service = Core.GetGlobalManager<ControllerService>();
            if (service.ControlCount <= 0) return;

            if (rankPopup.IsOpening) return;

            // Reads whichever controller is on top of the stack, so once a popup has pushed its
            // own controller, the scene reads that one instead.
            var control = service.Peek() as GBAControl;
            bool isPausingPress = control.IsBtnPausePressed();
            if (isPausingPress)
            {
                StartPausing();
            }
        }

        protected override void CheckInput()
        {
            CheckScaleInput();

            //如果当前没有全屏操作，则开始监测暂停操作
            if (!IsToggleFullScreening)
                CheckPausingInput();
        }

        private void CheckShowTips()
        {
            // The tip shows from five seconds on; for example, timeCounter 5.02 with needShowTip
            // true enables it. Once input clears needShowTip, it is hidden on that same call.
            if (timeCounter >= 5 && needShowTip)
            {
                ToggleTip(true);
            }
            else
            {
                ToggleTip(false);
            }
        }

        public override void Update()
        {
            base.Update();
            // While the pause menu is open, the rest of the scene logic stops, including the tip
            // timer.
            pauseUi?.Update();
            if (pauseUi.IsOpening) return;
            // The rank popup is updated here but does not stop the code below.
            if (rankPopup.IsOpening) rankPopup.Update();

            timeCounter += Time.DeltaTime;

            CheckShowTips();

            ControllerService service = Core.GetGlobalManager<ControllerService>();
            if (service.ControlCount <= 0) return;
            GBAControl control = service.Peek() as GBAControl;


            if (IsFirstEnter)
            {
                // On first launch, A or B fades in the title, waits 2 seconds, then starts the
                // opening story. isEnteredSelectLevel keeps the sequence from being queued, and
                // the entry from being saved, more than once.
                if (control.IsBtnAPressed() || control.IsBtnBPressed())
                {
                    needShowTip = false;
                    if (!isEnteredSelectLevel)
                    {
                        Sequence sequence = Sequence.Create();
                        sequence.Add(new CallbackAction(FadeInTitle));
                        sequence.Add(new WaitAction(2));
                        sequence.Add(new CallbackAction(EnterOpeningStoryScene));
                        sequence.Play();
                        SaveData();
                    }
                    isEnteredSelectLevel = true;
                }
            }
            else
            {
                // Horizontal movement or A/B reveals the home signs and hides the tip for the rest
                // of the visit.
                CheckShowRightSign();

                Vector2 controlValue = control.DirectionValue;
                // Only a vertical value of -1 or below tries to enter a door, and nothing happens
                // while level select is active.
                if (controlValue.Y <= -1)
                {
                    if (!isEnteredSelectLevel)
                        StartEnterWorld();
                }
            }
        }

        private void CheckShowRightSign()
        {
            ControllerService service = Core.GetGlobalManager<ControllerService>();
            if (service.ControlCount <= 0) return;
            GBAControl control = service.Peek() as GBAControl;

            Vector2 controlValue = control.DirectionValue;
            bool needToggleSign = false;
            // Any nonzero horizontal input counts, whatever its size.
            if (Math.Sign(controlValue.X) != 0) needToggleSign = true;
            if (control.IsBtnAPressed() || control.IsBtnBPressed())
                needToggleSign = true;

            //开启标记
            if (needToggleSign)
            {
                Entity rightSign = Core.Scene.FindEntity("HomeSignRight");
                var rightSignAnim = rightSign.GetComponent<SpriteAnimator>();
                // Each sign plays its Appear animation once and stays on the last frame. The
                // Enabled check keeps it from restarting on later frames.
                if (!rightSignAnim.Enabled)
                {
                    rightSignAnim.Enabled = true;
                    rightSignAnim.Play("Appear", SpriteAnimator.LoopMode.ClampForever);
                }

                Entity leftSign = Core.Scene.FindEntity("HomeSignLeft");
                var leftSignAnim = leftSign.GetComponent<SpriteAnimator>();
                if (!leftSignAnim.Enabled)
                {
                    leftSignAnim.Enabled = true;
                    leftSignAnim.Play("Appear", SpriteAnimator.LoopMode.ClampForever);
                }

                needShowTip = false;
            }
        }

        private void StartEnterWorld()
        {
            //先检测是否踩到门进入
            List<MapDoor> mapdoors = Core.Scene.FindComponentsOfType<MapDoor>();
            // Each unlocked door the player stands on opens its level select and freezes player
            // input. Locked doors are skipped.
            foreach (var mapdoor in mapdoors)
            {
                if (mapdoor.IsUnlock && mapdoor.PlayerSteped)
                {
                    EnterLevelSelect(mapdoor);
                    GameScene.Player.ToggleInput(false);
                    isEnteredSelectLevel = true;
                }
            }

            List<BossDoor> bossDoors = Core.Scene.FindComponentsOfType<BossDoor>();
            // A boss door the player stands on starts the boss challenge and freezes player input.
            // This path does not set isEnteredSelectLevel.
            foreach (var bossDoor in bossDoors)
            {
                if (bossDoor.PlayerSteped)
                {
                    StartEnterBossChallenge();
                    GameScene.Player.ToggleInput(false);
                }
            }
        }

        private void EnterLevelSelect(MapDoor door)
        {
            // Cleared so that OnStartEnterLevel accepts the door's next level request.
            isEnteringLevel = false;

            door.ToggleInTip(false);

            // The camera moves to the door's star background with target zoom 0.5 and maximum zoom
            // 4, and then the door's own EnterLevelSelect runs.
            CameraFollow camera = Core.Scene.Camera.Entity.GetComponent<CameraFollow>();
            camera.SetTarget(door.StarBg.Entity);
            camera.Camera.MaximumZoom = 4;
            camera.TargetZoom = 0.5f;

            door.EnterLevelSelect();
        }

        private void OnExitLevelSelect()
        {
            // Undoes EnterLevelSelect: it clears the select flag, returns input to the player and
            // points the camera back at the player.
            isEnteredSelectLevel = false;
            GameScene.Player.ToggleInput(true);

            CameraOnPlayer();
        }

        private void CameraOnPlayer()
        {
            CameraFollow camera = Core.Scene.Camera.Entity.GetComponent<CameraFollow>();
            camera.UpdateZoomRightNow(0);
            camera.SetTarget(GameScene.Player.Entity);
        }

        private void StartEnterLevel(int world, int nextLevel)
        {
            // Saving first raises EnterGameTimes, so later visits to this scene are not first
            // entries.
            SaveData();

            // Blocks further door requests until EnterLevelSelect clears the flag.
            isEnteringLevel = true;

            CameraOnPlayer();
            GameScene.Player.ToggleVisible(false);

            //切换到玩家脚下
            string file = "Role/player_in_door";
            // A 32×32 door effect is spawned 3 pixels below the now-hidden player and played at 16
            // frames per second. Its completion handler loads the chosen world and level, and the
            // level_complete sound plays alongside.
            Vector2 effectPos = GameScene.Player.Transform.Position + new Vector2(0, 3);
            Entity effectEntity = Core.Scene.CreateEntity("effect", effectPos);
            Texture2D texture = Core.Scene.Content.LoadTexture(file, false);
            int size = 32;
            List<Sprite> spriteList = Sprite.SpritesFromAtlas(texture, size, size, 0, int.MaxValue);
            SpriteAnimator doorEffectAnimator = effectEntity.AddComponent(new SpriteAnimator(spriteList[0]));
            doorEffectAnimator.AddAnimation("Idle", spriteList.ToArray(), 16);
            doorEffectAnimator.Play("Idle", SpriteAnimator.LoopMode.ClampForever);
            doorEffectAnimator.RenderLayer = -50;
            doorEffectAnimator.OnAnimationCompletedEvent += (string animName) =>
           {
               EnterLevel(world, nextLevel);
           };

            SoundUtils.PlaySfx("level_complete", true);
        }

        private void StartEnterBossChallenge()
        {
            // Uses the same door effect as StartEnterLevel. Here, completion loads the boss
            // challenge map with a circle transition and starts boss rush mode.
            SaveData();

            isEnteringLevel = true;

            CameraOnPlayer();
            GameScene.Player.ToggleVisible(false);

            //切换到玩家脚下
            string file = "Role/player_in_door";
            Vector2 effectPos = GameScene.Player.Transform.Position + new Vector2(0, 3);
            Entity effectEntity = Core.Scene.CreateEntity("effect", effectPos);
            Texture2D texture = Core.Scene.Content.LoadTexture(file, false);
            int size = 32;
            List<Sprite> spriteList = Sprite.SpritesFromAtlas(texture, size, size, 0, int.MaxValue);
            SpriteAnimator doorEffectAnimator = effectEntity.AddComponent(new SpriteAnimator(spriteList[0]));
            doorEffectAnimator.AddAnimation("Idle", spriteList.ToArray(), 16);
            doorEffectAnimator.Play("Idle", SpriteAnimator.LoopMode.ClampForever);
            doorEffectAnimator.RenderLayer = -50;
            doorEffectAnimator.OnAnimationCompletedEvent += (string animName) =>
            {
                LevelScene scene = new LevelScene("Content/Level/boss_challenge.tmx");
                BaseGameScene.EnterSceneFadeOutCircleIn(scene);
                BossModeLogic.StartBossRush();
            };

            SoundUtils.PlaySfx("level_complete", true);
        }

        private void EnterLevel(int world, int level)
        {
            // Level 1 of a world opens that world's story instead of a map. Other levels load by
            // zero-padded name; for example, world 2 level 3 gives Content/Level/02_03.tmx.
            if (level == 1)
            {
                EnterStory(world);
            }
            else
            {
                string url = $"Content/Level/{world:D2}_{level:D2}.tmx";
                LevelScene scene = new LevelScene(url);
                BaseGameScene.EnterSceneFadeOutCircleIn(scene);
            }
        }

        private void OnStartEnterLevel(int world, int nextLevel)
        {
            // Ignores door requests once an entry is under way, so the effect and the save run
            // once.
            if (isEnteringLevel) return;
            StartEnterLevel(world, nextLevel);
        }

        private void EnterStory(int world)
        {
            StoryBoard storyBoard = null;
            switch (world)
            {
                case 1:
                    storyBoard = new StoryBoardWorld01();
                    break;
                case 2:
                    storyBoard = new StoryBoardWorld02();
                    break;
                case 3:
                    storyBoard = new StoryBoardWorld03();
                    break;
                case 4:
                    storyBoard = new StoryBoardWorld04();
                    break;
            }

            // Worlds outside 1 to 4 leave storyBoard null, and no scene change happens.
            if (storyBoard != null)
            {
                StoryScene scene = new StoryScene(storyBoard);
                BaseGameScene.EnterSceneFade(scene);
            }
        }

        protected override void OnExit()
        {
        }

        private void FadeInTitle()
        {
            // Reached from a room trigger or from the first-entry sequence. The flag lets
            // AfterTitleIn detach the triggers afterwards.
            isTitleFadeIn = true;

            Entity homeTitle = Core.Scene.FindEntity("HomeTitle");
            var fadeIn = homeTitle.GetComponent<FadeIn>();
            fadeIn.StartFade(1);
            SoundUtils.PlaySfx("boss_appear", true);
        }

        private void AfterTitleIn(int roomId)
        {
            if (isTitleFadeIn)
            {
                // Once the title has faded in, both triggers stop fading it and stop holding the
                // camera. A new delegate for the same instance method removes the earlier handler,
                // because delegates compare by target and method.
                RoomTrigger trigger = Trigger.FindById<RoomTrigger>(1);
                if (trigger != null)
                {
                    trigger.OnTriggerStartEvent -= new Action(FadeInTitle);
                    trigger.PausingTime = 0;
                }

                RoomTrigger trigger2 = Trigger.FindById<RoomTrigger>(2);
                if (trigger2 != null)
                {
                    trigger2.OnTriggerStartEvent -= new Action(FadeInTitle);
                    trigger2.PausingTime = 0;
                }
            }
        }

        private void SaveData()
        {
            SaveGameData saveData = DataCenter.Instance.SaveGameData;
            // Counts entries and saves at once. isFirstEnter is not recomputed until the scene is
            // entered again.
            saveData.EnterGameTimes++;
            DataCenter.Instance.Save();
        }

        private void EnterOpeningStoryScene()
        {
            StoryScene scene = new StoryScene(new StoryBoardOpening());
            BaseGameScene.EnterSceneFade(scene);
        }
    }
}
