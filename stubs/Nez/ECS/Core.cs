// Stand-in for Nez (no registry serves it): the game loop, global managers and scene switching.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez.Systems;

namespace Nez
{
    /// <summary>A service updated every frame, before the scene.</summary>
    public class GlobalManager
    {
        bool _enabled = true;

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (value)
                    OnEnabled();
                else
                    OnDisabled();
            }
        }

        public virtual void OnEnabled()
        {
        }

        public virtual void OnDisabled()
        {
        }

        public virtual void Update()
        {
        }
    }

    public enum CoreEvents
    {
        GraphicsDeviceReset
    }

    public class Core : Game
    {
        public static bool ExitOnEscapeKeypress = true;
        public static bool DebugRenderEnabled;
        public static SamplerState DefaultSamplerState = SamplerState.PointClamp;
        public static Emitter<CoreEvents> Emitter = new Emitter<CoreEvents>();
        public static NezContentManager Content;

        static Core _instance;
        readonly GraphicsDeviceManager _graphicsManager;
        readonly List<GlobalManager> _globalManagers = new List<GlobalManager>();
        readonly CoroutineManager _coroutineManager = new CoroutineManager();
        readonly TimerManager _timerManager = new TimerManager();
        Scene _scene, _nextScene;
        SceneTransition _sceneTransition;

        public Core(int width = 1280, int height = 720, bool isFullScreen = false, string windowTitle = "Nez",
            string contentDirectory = "Content", bool hardwareModeSwitch = true)
        {
            _instance = this;
            _graphicsManager = new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = width,
                PreferredBackBufferHeight = height,
                IsFullScreen = isFullScreen,
                SynchronizeWithVerticalRetrace = true,
                HardwareModeSwitch = hardwareModeSwitch
            };
            _graphicsManager.DeviceReset += (sender, args) => Emitter.Emit(CoreEvents.GraphicsDeviceReset);
            Screen.Initialize(_graphicsManager);
            Window.Title = windowTitle;
            Window.AllowUserResizing = false;
            Window.TextInput += (sender, args) => Console.DebugConsole.Instance.HandleTextInput(args.Character);
            base.Content.RootDirectory = contentDirectory;
            Content = new NezContentManager(Services, contentDirectory);
            _globalManagers.Add(_coroutineManager);
            _globalManagers.Add(_timerManager);
            _globalManagers.Add(new Tweens.TweenManager());
        }

        public new static GraphicsDevice GraphicsDevice => _instance?.GraphicsDeviceOrNull;

        GraphicsDevice GraphicsDeviceOrNull => _graphicsManager.GraphicsDevice;

        public new static GameServiceContainer Services => _instance?.GetServices();

        GameServiceContainer GetServices() => base.Services;

        /// <summary>
        /// The current scene. The first scene starts at once; a later one replaces the current
        /// scene at the end of the frame's update.
        /// </summary>
        public static Scene Scene
        {
            get => _instance?._scene;
            set
            {
                if (_instance._scene == null)
                {
                    _instance._scene = value;
                    value.Begin();
                }
                else
                {
                    _instance._nextScene = value;
                }
            }
        }

        public static void Exit() => ((Game)_instance).Exit();

        protected override void Initialize()
        {
            base.Initialize();
            Graphics.Instance = new Graphics(GraphicsDevice);
        }

        #region Global managers

        public static void RegisterGlobalManager(GlobalManager manager)
        {
            _instance._globalManagers.Add(manager);
            manager.Enabled = true;
        }

        public static T GetGlobalManager<T>() where T : GlobalManager
        {
            foreach (var manager in _instance._globalManagers)
                if (manager is T match)
                    return match;
            return null;
        }

        #endregion

        public static ICoroutine StartCoroutine(IEnumerator enumerator) => _instance._coroutineManager.StartCoroutine(enumerator);

        public static ITimer Schedule(float timeInSeconds, bool repeats, object context, Action<ITimer> onTime) =>
            _instance._timerManager.Schedule(timeInSeconds, repeats, context, onTime);

        public static ITimer Schedule(float timeInSeconds, object context, Action<ITimer> onTime) =>
            Schedule(timeInSeconds, false, context, onTime);

        public static ITimer Schedule(float timeInSeconds, Action<ITimer> onTime) => Schedule(timeInSeconds, false, null, onTime);

        public static T StartSceneTransition<T>(T sceneTransition) where T : SceneTransition
        {
            if (_instance._sceneTransition != null)
                return sceneTransition;
            _instance._sceneTransition = sceneTransition;
            if (!sceneTransition.WantsPreviousSceneRender)
                StartCoroutine(sceneTransition.OnBeginTransition());
            return sceneTransition;
        }

        internal static void EndSceneTransition() => _instance._sceneTransition = null;

        /// <summary>
        /// Unlike Nez, which by default skips updates and drawing while the window is unfocused
        /// (PauseOnFocusLost), this loop runs every frame whether or not the window has focus.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            Time.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            Input.Update();
            if (ExitOnEscapeKeypress && Input.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                base.Exit();
                return;
            }

            Console.DebugConsole.Instance.Update();
            if (_scene != null)
            {
                for (var i = 0; i < _globalManagers.Count; i++)
                    if (_globalManagers[i].Enabled)
                        _globalManagers[i].Update();

                _scene.Update();

                if (_nextScene != null)
                {
                    _scene.End();
                    _scene = _nextScene;
                    _nextScene = null;
                    Time.SceneChanged();
                    _scene.Begin();
                }
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // a transition draws once it has begun; PreRender comes first, as changing render
            // targets later would lose what is on the back buffer
            var transition = _sceneTransition;
            var transitionBegun = transition != null && (!transition.WantsPreviousSceneRender || transition.HasPreviousSceneRender);
            if (transitionBegun)
                transition.PreRender(Graphics.Instance.Batcher);

            if (_scene != null)
            {
                _scene.Render();
                if (transition != null && !transitionBegun)
                {
                    // the old scene's last frame is kept for the transition to draw, then it begins
                    transition.PreviousSceneRender = new RenderTarget2D(GraphicsDevice, Screen.Width, Screen.Height, false,
                        SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    _scene.PostRender(transition.PreviousSceneRender);
                    transition.HasPreviousSceneRender = true;
                    StartCoroutine(transition.OnBeginTransition());
                }
                _scene.PostRender();
            }
            else
            {
                GraphicsDevice.SetRenderTarget(null);
                GraphicsDevice.Clear(Color.Black);
            }

            if (transitionBegun && transition == _sceneTransition)
                transition.Render(Graphics.Instance.Batcher);

            Console.DebugConsole.Instance.Render();
            base.Draw(gameTime);
        }
    }
}
