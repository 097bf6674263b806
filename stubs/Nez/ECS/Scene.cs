// Stand-in for Nez (no registry serves it): a scene of entities drawn at a design resolution.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez.Systems;

namespace Nez
{
    public class Scene
    {
        /// <summary>
        /// This stub offers only these two policies; Nez has several more, such as exact-fit and
        /// no-border policies.
        /// </summary>
        public enum SceneResolutionPolicy
        {
            None,
            ShowAllPixelPerfect
        }

        public Camera Camera;
        public Color ClearColor = Color.CornflowerBlue;
        public readonly NezContentManager Content;
        public readonly EntityList Entities;
        public readonly RenderableComponentList RenderableComponents = new RenderableComponentList();

        readonly List<Renderer> _renderers = new List<Renderer>();
        readonly List<PostProcessor> _postProcessors = new List<PostProcessor>();
        int _designWidth, _designHeight;
        SceneResolutionPolicy _policy = SceneResolutionPolicy.None;
        RenderTarget2D _sceneRenderTarget, _destinationRenderTarget;
        Rectangle _finalDestination;
        Action<Texture2D> _screenshotRequestCallback;
        bool _didBegin;

        public Scene()
        {
            Entities = new EntityList(this);
            Content = new NezContentManager(Core.Services, Core.Content?.RootDirectory ?? "Content");
            Camera = CreateEntity("camera").AddComponent(new Camera());
            Initialize();
        }

        /// <summary>Width and height of the scene's render target: the design size, else the screen's.</summary>
        public Point SceneRenderTargetSize =>
            _policy == SceneResolutionPolicy.None ? new Point(Screen.Width, Screen.Height) : new Point(_designWidth, _designHeight);

        public virtual void Initialize()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void Unload()
        {
        }

        /// <summary>
        /// The bleed arguments are ignored in this stub; Nez adds them to the design size as extra
        /// rendered area around it.
        /// </summary>
        public void SetDesignResolution(int width, int height, SceneResolutionPolicy policy, int horizontalBleed = 0, int verticalBleed = 0)
        {
            _designWidth = width;
            _designHeight = height;
            _policy = policy;
            UpdateResolution();
        }

        internal void Begin()
        {
            // what no other renderer claims is drawn in world space by a default renderer
            var claimed = new List<int>();
            foreach (var renderer in _renderers)
                if (renderer.RenderLayers != null)
                    claimed.AddRange(renderer.RenderLayers);
            // This stub always adds a default renderer for the layers no other renderer lists; Nez
            // adds its DefaultRenderer only when the scene has no renderer at all.
            AddRenderer(new DefaultRenderer(0, claimed.ToArray()));
            Physics.Reset();
            UpdateResolution();
            // a camera the scene does not move shows the world from (0, 0) at the view's top-left
            Camera.Position = Camera.Origin;
            _didBegin = true;
            OnStart();
        }

        internal void End()
        {
            _didBegin = false;
            Unload();
            Entities.RemoveAll();
            foreach (var renderer in _renderers)
                renderer.Unload();
            foreach (var postProcessor in _postProcessors)
                postProcessor.Unload();
            Physics.Reset();
            Content.Dispose();
            _sceneRenderTarget?.Dispose();
            _destinationRenderTarget?.Dispose();
            _sceneRenderTarget = _destinationRenderTarget = null;
        }

        public virtual void Update()
        {
            Entities.UpdateLists();
            Entities.Update();
        }

        #region Entities

        public Entity CreateEntity(string name) => AddEntity(new Entity(name));

        public Entity CreateEntity(string name, Vector2 position)
        {
            var entity = new Entity(name);
            entity.Transform.Position = position;
            return AddEntity(entity);
        }

        public Entity AddEntity(Entity entity)
        {
            entity.Scene = this;
            Entities.Add(entity);
            return entity;
        }

        public Entity FindEntity(string name) => Entities.FindEntity(name);

        public List<Entity> FindEntitiesWithTag(int tag) => Entities.EntitiesWithTag(tag);

        public List<T> FindComponentsOfType<T>() where T : class
        {
            var list = new List<T>();
            foreach (var entity in Entities.AllEntities())
                entity.Components.GetComponents(list);
            return list;
        }

        public T FindComponentOfType<T>() where T : class
        {
            foreach (var entity in Entities.AllEntities())
            {
                var component = entity.Components.GetComponent<T>();
                if (component != null)
                    return component;
            }
            return null;
        }

        #endregion

        #region Rendering

        public T AddRenderer<T>(T renderer) where T : Renderer
        {
            _renderers.Add(renderer);
            _renderers.Sort((a, b) => a.RenderOrder.CompareTo(b.RenderOrder));
            renderer.OnAddedToScene(this);
            return renderer;
        }

        public T AddPostProcessor<T>(T postProcessor) where T : PostProcessor
        {
            _postProcessors.Add(postProcessor);
            _postProcessors.Sort((a, b) => a.ExecutionOrder.CompareTo(b.ExecutionOrder));
            postProcessor.OnAddedToScene(this);
            var size = SceneRenderTargetSize;
            postProcessor.OnSceneBackBufferSizeChanged(size.X, size.Y);
            return postProcessor;
        }

        public T GetPostProcessor<T>() where T : PostProcessor
        {
            foreach (var postProcessor in _postProcessors)
                if (postProcessor is T match)
                    return match;
            return null;
        }

        /// <summary>Hands the next rendered frame to the callback; null clears the request.</summary>
        public void RequestScreenshot(Action<Texture2D> callback) => _screenshotRequestCallback = callback;

        internal void UpdateResolution()
        {
            var size = SceneRenderTargetSize;
            if (size.X <= 0 || size.Y <= 0)
                return;
            if (_sceneRenderTarget == null || _sceneRenderTarget.Width != size.X || _sceneRenderTarget.Height != size.Y)
            {
                _sceneRenderTarget?.Dispose();
                _destinationRenderTarget?.Dispose();
                _sceneRenderTarget = new RenderTarget2D(Core.GraphicsDevice, size.X, size.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                _destinationRenderTarget = new RenderTarget2D(Core.GraphicsDevice, size.X, size.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                foreach (var postProcessor in _postProcessors)
                    postProcessor.OnSceneBackBufferSizeChanged(size.X, size.Y);
            }
            Camera.SetViewSize(size.X, size.Y);

            // the largest whole multiple of the design size that fits the screen, centred
            var scale = _policy == SceneResolutionPolicy.None ? 1 : Math.Max(1, Math.Min(Screen.Width / size.X, Screen.Height / size.Y));
            var width = size.X * scale;
            var height = size.Y * scale;
            _finalDestination = new Rectangle((Screen.Width - width) / 2, (Screen.Height - height) / 2, width, height);
        }

        /// <summary>Draws the scene into its render target, then the post-processors over it.</summary>
        internal void Render()
        {
            UpdateResolution();
            var device = Core.GraphicsDevice;
            device.SetRenderTarget(_sceneRenderTarget);
            device.Clear(ClearColor);
            RenderableComponents.SortIfNeeded();

            foreach (var renderer in _renderers)
                if (!renderer.WantsToRenderAfterPostProcessors)
                    renderer.Render(this);

            var source = _sceneRenderTarget;
            var destination = _destinationRenderTarget;
            foreach (var postProcessor in _postProcessors)
            {
                if (!postProcessor.Enabled)
                    continue;
                postProcessor.Process(source, destination);
                (source, destination) = (destination, source);
            }

            device.SetRenderTarget(source);
            foreach (var renderer in _renderers)
                if (renderer.WantsToRenderAfterPostProcessors)
                    renderer.Render(this);
            _finalSource = source;
        }

        RenderTarget2D _finalSource;

        /// <summary>Scales the rendered frame onto the given target (null is the back buffer), letterboxed.</summary>
        internal void PostRender(RenderTarget2D finalRenderTarget = null)
        {
            var device = Core.GraphicsDevice;
            device.SetRenderTarget(finalRenderTarget);
            device.Clear(Color.Black);
            var batcher = Graphics.Instance.Batcher;
            batcher.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
            batcher.Draw(_finalSource, _finalDestination, Color.White);
            batcher.End();

            if (_screenshotRequestCallback != null)
            {
                var callback = _screenshotRequestCallback;
                _screenshotRequestCallback = null;
                callback(_finalSource);
            }
        }

        #endregion
    }
}
