// Stand-in for Nez (no registry serves it): renderers that draw a scene's renderable components.
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez
{
    public abstract class Renderer
    {
        public readonly int RenderOrder;
        public readonly int[] RenderLayers;
        public bool WantsToRenderAfterPostProcessors;

        protected Renderer(int renderOrder, int[] renderLayers)
        {
            RenderOrder = renderOrder;
            RenderLayers = renderLayers;
        }

        public virtual void OnAddedToScene(Scene scene)
        {
        }

        public virtual void Unload()
        {
        }

        public abstract void Render(Scene scene);

        /// <summary>
        /// Draws the renderables back to front (higher render layers first), starting a new batch
        /// whenever the material changes.
        /// </summary>
        protected void RenderComponents(Scene scene, Matrix transform, Camera camera)
        {
            var batcher = Graphics.Instance.Batcher;
            Material current = null;
            var begun = false;
            // This is one pass over the scene-wide sort, so layers come out highest first whatever
            // order RenderLayers lists them in; Nez's renderers walk their RenderLayers array in
            // order, one layer at a time.
            foreach (var renderable in scene.RenderableComponents.Sorted)
            {
                if (!renderable.Enabled || !WantsLayer(renderable.RenderLayer))
                    continue;
                if (camera != null && !renderable.IsVisibleFromCamera(camera))
                    continue;
                var material = renderable.Material ?? Material.DefaultMaterial;
                if (!begun || material != current)
                {
                    if (begun)
                        batcher.End();
                    batcher.Begin(SpriteSortMode.Deferred, material.BlendState, material.SamplerState ?? Core.DefaultSamplerState,
                        DepthStencilState.None, RasterizerState.CullNone, material.Effect, transform);
                    current = material;
                    begun = true;
                }
                renderable.Render(batcher, camera ?? scene.Camera);
            }
            if (Core.DebugRenderEnabled && camera != null)
            {
                if (!begun)
                    batcher.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, Core.DefaultSamplerState, DepthStencilState.None, RasterizerState.CullNone, null, transform);
                else if (current != Material.DefaultMaterial)
                {
                    batcher.End();
                    batcher.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, Core.DefaultSamplerState, DepthStencilState.None, RasterizerState.CullNone, null, transform);
                }
                begun = true;
                foreach (var entity in scene.Entities.AllEntities())
                    if (entity.Enabled)
                        entity.DebugRender(batcher);
                Debug.Render(batcher);
            }
            if (begun)
                batcher.End();
        }

        protected virtual bool WantsLayer(int layer) => RenderLayers.Contains(layer);
    }

    /// <summary>Draws every layer that no other renderer of the scene claims, through the scene's camera.</summary>
    public class DefaultRenderer : Renderer
    {
        /// <summary>
        /// The array here names layers to skip; Nez's DefaultRenderer takes a render order and an
        /// optional camera and draws renderables of every layer.
        /// </summary>
        public DefaultRenderer(int renderOrder = 0, params int[] excludedLayers) : base(renderOrder, excludedLayers)
        {
        }

        protected override bool WantsLayer(int layer) => !RenderLayers.Contains(layer);

        public override void Render(Scene scene) => RenderComponents(scene, scene.Camera.TransformMatrix, scene.Camera);
    }

    /// <summary>Draws its layers in screen space, untouched by the camera, after the post-processors.</summary>
    public class ScreenSpaceRenderer : Renderer
    {
        public ScreenSpaceRenderer(int renderOrder, params int[] renderLayers) : base(renderOrder, renderLayers)
        {
            WantsToRenderAfterPostProcessors = true;
        }

        public override void Render(Scene scene) => RenderComponents(scene, Matrix.Identity, null);
    }
}
