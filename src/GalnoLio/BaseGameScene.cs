/*
 * Base class for every game scene. Initialize fixes the design resolution, picks a window scale
 * once per run, adds a screen-space UI canvas and then calls the subclass's OnInit. OnStart and
 * Unload are passed on to OnEnter and OnExit. Width, Height and the window scale are static and
 * shared by all scenes, so resizing from any scene uses the design size last set. Static helpers
 * build transition assets from SceneTransitionInfo and start a LevelInOutTransition whose level-in
 * events call back into the scene that is current when they fire. Each frame, Update runs the top
 * controller's Update, then the entities, the input checks and the controller's LateUpdate.
 */
using System.Security.Policy;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Textures;
using Nez.Tweens;
using GalnoLio.Effect;
using GalnoLio.SceneTransition;

namespace GalnoLio
{
    // 基础场景类
    public  abstract class BaseGameScene : Nez.Scene
    {
        // 当前场景的ui
        protected UICanvas canvas;
        /// <summary>
        /// Null until Initialize has run InitUI.
        /// </summary>
        public UICanvas Canvas => canvas;

        // UI渲染层
        private const int ScreenSpaceRenderLayer = 999;

        // 场景的长宽
        public static int Width;
        /// <summary>
        /// Static, so these hold the design size of the most recently initialized scene;
        /// UpdateScale and ForceUpdateScale multiply these values, not the current scene's own
        /// design size.
        /// </summary>
        public static int Height;
        /// <summary>
        /// DesignWidth and DesignHeight feed both SetDesignResolution and the static Width and
        /// Height in InitScreen.
        /// </summary>
        public abstract int DesignWidth { get; }
        public abstract int DesignHeight { get; }
        public abstract int SceneWidth { get; }
        public abstract int SceneHeight { get; }

        // 子类需要实现的抽象方法
        protected abstract void OnInit();
        /// <summary>
        /// OnEnter runs from OnStart and OnExit from Unload; OnInit runs last in Initialize, after
        /// the UI canvas exists.
        /// </summary>
        protected abstract void OnEnter();
        protected abstract void OnExit();


        #region 窗口大小相关
        /// <summary>
        /// Set while Alt+Enter is handled and kept while that Enter still reads as a pause press
        /// (button presses stay buffered for a moment), so the pause check ignores it.
        /// </summary>
        public bool IsToggleFullScreening { get; set; } = false;

        // 初始的窗口大小
        private const int OriginWindowScale = 4;

        // 当前的窗口大小
        private static int currentWindowScale;

        /// <summary>
        /// Zero until the first scene's InitScreen picks a scale, so the automatic choice happens
        /// once per run and later scenes keep whatever scale the player set.
        /// </summary>
        public static int CurrentWindowScale => currentWindowScale;
        #endregion

        // 初始化
        public override void Initialize()
        {
            // The order matters: InitScreen sets Width, Height and the resolution before the
            // canvas is made, and OnInit comes last so subclasses can use Canvas.
            InitScreen();
            InitUI();
            OnInit();
        }

        // 加载完成
        public  override void OnStart()
        {
            OnEnter();
        }

        // 场景结束
        public  override void Unload()
        {
            OnExit();
        }

        /// <summary>
        /// Fired through the transitions started by the EnterScene helpers, on whichever scene is
        /// current at that moment; the bodies are empty so subclasses override only the hooks they
        /// need.
        /// </summary>
        public  virtual void OnLevelInStart()
        {
        }

        public virtual void OnLevelInEnd()
        {
        }

        public virtual void OnSceneTransitionEnd()
        {
        }

        #region 初始化处理
        protected virtual void InitScreen()
        {
            ClearColor = Color.Black;
            // 设计分辨率
            int designWidth = this.DesignWidth;
            int designHeight = this.DesignHeight;

            Width = designWidth;
            Height = designHeight;
        
            // 设置场景大小
            SetDesignResolution(designWidth, designHeight, SceneResolutionPolicy.ShowAllPixelPerfect, 0, 0);

            // 初始化窗口大小
            if (CurrentWindowScale == 0)
            {
                // Example: with a design width of 320 the threshold is 1280, so a 1280-wide
                // monitor gets scale 2 and a 1920-wide monitor gets scale 4.
                if (Screen.MonitorWidth <= DesignWidth * OriginWindowScale)
                {
                    UpdateScale(2);
                }
                else
                {
                    UpdateScale(4);
                }
            }
        }

        // 初始化UI相关
        private void InitUI()
        {
            // 增加屏幕渲染2D图像
            AddRenderer(new ScreenSpaceRenderer(100, ScreenSpaceRenderLayer));

            // UI画布Init
            canvas = CreateEntity("ui").AddComponent(new UICanvas());
            // The canvas goes on layer 999, the only layer the ScreenSpaceRenderer added above
            // draws, with render order 100.
            canvas.IsFullScreen = false;
            canvas.RenderLayer = ScreenSpaceRenderLayer;
        }
        #endregion


        #region 窗口大小控制
        protected void UpdateScale(int scale)
        {
            // Skips the resize when the window already has this scale's size; use ForceUpdateScale
            // to reapply the same scale, such as after leaving fullscreen.
            if (currentWindowScale == scale && Screen.Width == Width * scale && Screen.Height == Height * scale) return;
            ForceUpdateScale(scale);
        }

        protected void ForceUpdateScale(int scale)
        {
            // Example: a 320x180 design at scale 3 gives a 960x540 window; currentWindowScale is
            // recorded even when the size did not change.
            int width = Width;
            int height = Height;

            Screen.SetSize(width * scale, height * scale);
            currentWindowScale = scale;
        }

        

        // 场景切换的效果构造
        public static ITransitionAsset GetTransitionAsset(SceneTransitionInfo info)
        {
            // Each call builds a fresh asset. Every asset takes its duration from During. Only
            // Circle and TextureWipe load a texture from TexturePath and use EaseType. Any other
            // type returns null.
            switch (info.SceneTransitionType)
            {
                case SceneTransitionType.FadeIn:
                    var fInTAsset = new FadeInAsset();
                    fInTAsset.FadeDuration = info.During;
                    return fInTAsset;
                case SceneTransitionType.FadeOut:
                    var fOutTAsset = new FadeOutAsset();
                    fOutTAsset.FadeDuration = info.During;
                    return fOutTAsset;
                case SceneTransitionType.Circle:
                    var circleTexture = Core.Content.Load<Texture2D>(info.TexturePath);
                    // The center comes from the screen size at call time, using integer halves;
                    // for example, 1280x720 gives (640, 360).
                    Vector2 centerPos = new Vector2(Screen.Width / 2, Screen.Height / 2);
                    var circleTAsset = new CircleMaskAsset(centerPos, circleTexture);
                    circleTAsset.Duration = info.During;
                    circleTAsset.MinScale = 0f;
                    circleTAsset.ScaleEaseType = info.EaseType;
                    return circleTAsset;
                case SceneTransitionType.TextureWipe:
                    var wipeTexture = Core.Content.Load<Texture2D>(info.TexturePath);
                    var wipeTAsset = new TextureWipeAsset(wipeTexture);
                    wipeTAsset.Duration = info.During;
                    wipeTAsset.EaseType = info.EaseType;
                    return wipeTAsset;
                default:
                    return null;
            }
        }

        /// <summary>
        /// inTransitionInfo must describe a Circle transition, because its asset is cast to
        /// CircleMaskAsset and set to play inward; the out asset can be any type GetTransitionAsset
        /// builds.
        /// </summary>
        public static void EnterScene(Scene scene, SceneTransitionInfo outTransitionInfo, SceneTransitionInfo inTransitionInfo)
        {
            var outTransitionAsset = GetTransitionAsset(outTransitionInfo);
            var inTransitionAsset = GetTransitionAsset(inTransitionInfo) as CircleMaskAsset;
            inTransitionAsset.IsOut = false;
            var levelInOutTransition = new LevelInOutTransition(() => scene, outTransitionAsset, inTransitionAsset);
            // The handlers read Core.Scene when the event fires instead of capturing this scene,
            // so they reach the scene that is current at that point of the transition.
            levelInOutTransition.OnLevelInStartEvent += () =>
            {
                (Core.Scene as BaseGameScene).OnLevelInStart();
            };
            levelInOutTransition.OnLevelInEndEvent += () =>
            {
                (Core.Scene as BaseGameScene).OnLevelInEnd();
            };
            Core.StartSceneTransition(levelInOutTransition);
        }

        /// <summary>
        /// Fade out for 0.4 seconds, then a 1-second circle in. The presets are all linear, and
        /// circles use the "Effect/circle_mask" texture. A circle used as the out asset gets IsOut
        /// true, and one used as the in asset gets IsOut false.
        /// </summary>
        public static void EnterSceneFadeOutCircleIn(Scene scene)
        {
            SceneTransitionInfo outInfo = new SceneTransitionInfo(0.4f, Nez.Tweens.EaseType.Linear);
            outInfo.SceneTransitionType = SceneTransitionType.FadeOut;
            var outTransitionAsset = GetTransitionAsset(outInfo);
            SceneTransitionInfo inInfo = new SceneTransitionInfo("Effect/circle_mask", 1f, Nez.Tweens.EaseType.Linear);
            inInfo.SceneTransitionType = SceneTransitionType.Circle;
            var inTransitionAsset = GetTransitionAsset(inInfo) as CircleMaskAsset;
            inTransitionAsset.IsOut = false;
            var levelInOutTransition = new LevelInOutTransition(() => scene, outTransitionAsset, inTransitionAsset);
            levelInOutTransition.OnLevelInStartEvent += () =>
            {
                (Core.Scene as BaseGameScene).OnLevelInStart();
            };
            levelInOutTransition.OnLevelInEndEvent += () =>
            {
                (Core.Scene as BaseGameScene).OnLevelInEnd();
            };
            Core.StartSceneTransition(levelInOutTransition);
        }

        /// <summary>
        /// Circle out over 1 second, then a 0.4-second fade in.
        /// </summary>
        public static void EnterSceneCircleOutAndFadeIn(Scene scene)
        {
            SceneTransitionInfo outInfo = new SceneTransitionInfo("Effect/circle_mask", 1f, Nez.Tweens.EaseType.Linear);
            outInfo.SceneTransitionType = SceneTransitionType.Circle;
            var outTransitionAsset = GetTransitionAsset(outInfo) as CircleMaskAsset;
            outTransitionAsset.IsOut = true;
            SceneTransitionInfo inInfo = new SceneTransitionInfo(0.4f, Nez.Tweens.EaseType.Linear);
            inInfo.SceneTransitionType = SceneTransitionType.FadeIn;
            var inTransitionAsset = GetTransitionAsset(inInfo);
            var levelInOutTransition = new LevelInOutTransition(() => scene, outTransitionAsset, inTransitionAsset);
            levelInOutTransition.OnLevelInStartEvent += () =>
            {
                (Core.Scene as BaseGameScene).OnLevelInStart();
            };
            levelInOutTransition.OnLevelInEndEvent += () =>
            {
                (Core.Scene as BaseGameScene).OnLevelInEnd();
            };
            Core.StartSceneTransition(levelInOutTransition);
        }

        /// <summary>
        /// Fade out, then fade in, 0.4 seconds each.
        /// </summary>
        public static void EnterSceneFade(Scene scene)
        {
            SceneTransitionInfo outInfo = new SceneTransitionInfo(0.4f, Nez.Tweens.EaseType.Linear);
            outInfo.SceneTransitionType = SceneTransitionType.FadeOut;
            var outTransitionAsset = GetTransitionAsset(outInfo);
            SceneTransitionInfo inInfo = new SceneTransitionInfo(0.4f, Nez.Tweens.EaseType.Linear);
            inInfo.SceneTransitionType = SceneTransitionType.FadeIn;
            var inTransitionAsset = GetTransitionAsset(inInfo);
            var levelInOutTransition = new LevelInOutTransition(() => scene, outTransitionAsset, inTransitionAsset);
            levelInOutTransition.OnLevelInStartEvent += () =>
            {
                (Core.Scene as BaseGameScene).OnLevelInStart();
            };
            levelInOutTransition.OnLevelInEndEvent += () =>
            {
                (Core.Scene as BaseGameScene).OnLevelInEnd();
            };
            Core.StartSceneTransition(levelInOutTransition);
        }


        /// <summary>
        /// Circle out and circle in, 1 second each, as two separate assets from the same mask
        /// texture.
        /// </summary>
        public static void EnterSceneCircle(Scene scene)
        {
            SceneTransitionInfo outInfo = new SceneTransitionInfo("Effect/circle_mask", 1f, Nez.Tweens.EaseType.Linear);
            outInfo.SceneTransitionType = SceneTransitionType.Circle;
            var outTransitionAsset = GetTransitionAsset(outInfo) as CircleMaskAsset;
            outTransitionAsset.IsOut = true;
            SceneTransitionInfo inInfo = new SceneTransitionInfo("Effect/circle_mask", 1f, Nez.Tweens.EaseType.Linear);
            inInfo.SceneTransitionType = SceneTransitionType.Circle;
            var inTransitionAsset = GetTransitionAsset(outInfo) as CircleMaskAsset;
            inTransitionAsset.IsOut = false;

            var levelInOutTransition = new LevelInOutTransition(() => scene, outTransitionAsset, inTransitionAsset);
            levelInOutTransition.OnLevelInStartEvent += () =>
            {
                (Core.Scene as BaseGameScene).OnLevelInStart();
            };
            levelInOutTransition.OnLevelInEndEvent += () =>
            {
                (Core.Scene as BaseGameScene).OnLevelInEnd();
            };
            Core.StartSceneTransition(levelInOutTransition);
        }
        #endregion

        /// <summary>
        /// The window scale is left untouched, so leaving fullscreen through Alt+Enter can restore
        /// it with ForceUpdateScale.
        /// </summary>
        public void ForceFullScreen()
        {
            Screen.IsFullscreen = true;
            UpdateFullScreenSize();
        }

        private void UpdateFullScreenSize()
        {
            var info = Core.GraphicsDevice.DisplayMode;

            // When ExtraUtils.IsNarrowMonitor holds, the height is cut to a 16:9 band of the
            // display width; a 1920-wide display gives floor(1920 / 16 * 9) = 1080.
            if (ExtraUtils.IsNarrowMonitor)
            {
                int width = info.Width;
                int height = Mathf.FloorToInt((info.Width / 16f) * 9f);
                Screen.SetSize(width, height);
            }
            else
            {
                Screen.SetSize(info.Width, info.Height);

            }
        }
      #region Display Input
        protected void CheckScaleInput()
        {
            var control = Core.GetGlobalManager<ControllerService>().Peek();
            // Once set, the flag lasts only while the pause button still reads as pressed; the
            // first frame it does not, or when Peek gives no controller, it goes back to false.
            IsToggleFullScreening = IsToggleFullScreening && control != null && control.IsBtnPausePressed();
            // 切换全屏和小框
            if (!ExtraUtils.IsExtraWideMonitor)
            {
                // Entering fullscreen sizes the window to the display. Leaving reapplies the
                // stored scale with ForceUpdateScale, since UpdateScale could skip it.
                if (Input.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.LeftAlt, Microsoft.Xna.Framework.Input.Keys.RightAlt) && Input.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.Enter))
                {
                    IsToggleFullScreening = true;
                    Screen.IsFullscreen = !Screen.IsFullscreen;
                    if (Screen.IsFullscreen)
                    {
                        UpdateFullScreenSize();
                    }
                    else
                    {
                        ForceUpdateScale(CurrentWindowScale);
                    }
                }
            }

            // The scale keys work only in windowed mode. Keys 1 to 6 set the scale, and if several
            // are pressed in one frame the lowest runs last and wins. Key 7 sets a fixed 688x288
            // window without changing currentWindowScale, so a later UpdateScale with the old
            // scale still resizes because the size check fails.
            if (Screen.IsFullscreen) return;
            // 控制窗口大小
            if (Input.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.D7)) UpdateWindow(688, 288);
            if (Input.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.D6)) UpdateScale(6);
            if (Input.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.D5)) UpdateScale(5);
            if (Input.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.D4)) UpdateScale(4);
            if (Input.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.D3)) UpdateScale(3);
            if (Input.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.D2)) UpdateScale(2);
            if (Input.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.D1)) UpdateScale(1);
        }

        private void UpdateWindow(int w, int h)
        {
            Screen.SetSize(w, h);
        }
        #endregion

        #region Camera Zom input
        /// <summary>
        /// Debug zoom, off in release builds. Each press of minus or plus changes the CameraFollow
        /// zoom by 0.1 at once. It needs a CameraFollow on the scene camera.
        /// </summary>
        protected void CheckZoomInput()
        {
            if (QualeLia.GameConfig.IsRelease) return;
            if (Input.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemMinus))
            {
                var cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
                float zoom = cameraFollow.Camera.Zoom;
                zoom -= 0.1f;
                cameraFollow.UpdateZoomRightNow(zoom);
            }
            if (Input.IsKeyPressed(Microsoft.Xna.Framework.Input.Keys.OemPlus))
            {
                var cameraFollow = Core.Scene.Camera.GetComponent<CameraFollow>();
                float zoom = cameraFollow.Camera.Zoom;
                zoom += 0.1f;
                cameraFollow.UpdateZoomRightNow(zoom);
            }
        }
        #endregion
        /// <summary>
        /// Overrides replace both checks unless they call them again.
        /// </summary>
        protected virtual  void CheckInput()
        {
            CheckScaleInput();
            CheckZoomInput();
        }

        public  virtual void BeforeUpdate()
        {
            // 更新控制器
            var cService = Core.GetGlobalManager<ControllerService>();
            // Only the controller on top of the service, as given by Peek, is updated, and only
            // when the service is enabled and holds at least one controller.
            if (cService.Enabled && cService.ControlCount > 0)
            {
                var control = cService.Peek();
                control.Update();
            }
        }
        public  virtual void UpdateLogic()
        {
            CheckInput();
        }

        /// <summary>
        /// Per frame: the controller's Update runs before the entities, the input checks run after
        /// them, and the controller's LateUpdate runs last.
        /// </summary>
        public  override void Update()
        {
            BeforeUpdate();
            base.Update();
            UpdateLogic();

            LateUpdate();
        }

        public  virtual void LateUpdate()
        {

            // 更新控制器
            var cService = Core.GetGlobalManager<ControllerService>();
            // Uses the same condition as BeforeUpdate, so the top controller gets its LateUpdate
            // after the entities and input checks have run.
            if (cService.Enabled && cService.ControlCount > 0)
            {
                var control = cService.Peek();
                control.LateUpdate();
            }
        }
    }
}
