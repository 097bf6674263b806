// Stand-in for Nez (no registry serves it): the base of scene transitions and of post-processors.
using System;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez
{
    /// <summary>
    /// Swaps scenes over several frames. When WantsPreviousSceneRender is set, Core keeps the old
    /// scene's last frame in PreviousSceneRender before OnBeginTransition starts.
    /// </summary>
    public abstract class SceneTransition
    {
        protected Func<Scene> SceneLoadAction;
        public readonly bool WantsPreviousSceneRender;
        public RenderTarget2D PreviousSceneRender;
        public bool IsNewSceneLoaded;
        public Action OnScreenObscured;
        public Action OnTransitionCompleted;
        internal bool HasPreviousSceneRender;

        protected SceneTransition(Func<Scene> sceneLoadAction, bool wantsPreviousSceneRender = true)
        {
            SceneLoadAction = sceneLoadAction;
            WantsPreviousSceneRender = wantsPreviousSceneRender;
        }

        public virtual IEnumerator OnBeginTransition()
        {
            yield return null;
            yield return Core.StartCoroutine(LoadNextScene());
            TransitionComplete();
        }

        /// <summary>Asks Core for the new scene and waits the frame it takes to start.</summary>
        protected IEnumerator LoadNextScene()
        {
            OnScreenObscured?.Invoke();
            if (SceneLoadAction == null)
            {
                IsNewSceneLoaded = true;
                yield break;
            }
            Core.Scene = SceneLoadAction();
            yield return null;
            IsNewSceneLoaded = true;
        }

        protected virtual void TransitionComplete()
        {
            Core.EndSceneTransition();
            PreviousSceneRender?.Dispose();
            PreviousSceneRender = null;
            OnTransitionCompleted?.Invoke();
        }

        public virtual void PreRender(Batcher batcher)
        {
        }

        public virtual void Render(Batcher batcher)
        {
        }
    }

    /// <summary>Works on the scene's rendered frame before it reaches the screen.</summary>
    public class PostProcessor
    {
        public bool Enabled = true;
        public readonly int ExecutionOrder;
        public Effect Effect;
        public BlendState BlendState = BlendState.Opaque;
        public SamplerState SamplerState = SamplerState.PointClamp;
        protected Scene _scene;

        public PostProcessor(int executionOrder, Effect effect = null)
        {
            ExecutionOrder = executionOrder;
            Effect = effect;
        }

        public virtual void OnAddedToScene(Scene scene) => _scene = scene;

        public virtual void OnSceneBackBufferSizeChanged(int newWidth, int newHeight)
        {
        }

        public virtual void Process(RenderTarget2D source, RenderTarget2D destination) => DrawFullscreenQuad(source, destination, Effect);

        public virtual void Unload()
        {
        }

        protected void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect = null)
        {
            Core.GraphicsDevice.SetRenderTarget(renderTarget);
            var batcher = Graphics.Instance.Batcher;
            batcher.Begin(SpriteSortMode.Deferred, BlendState, SamplerState, DepthStencilState.None, RasterizerState.CullNone, effect);
            batcher.Draw(texture, Vector2.Zero, Color.White);
            batcher.End();
        }
    }
}
