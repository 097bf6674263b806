// Stand-in for Nez (no registry serves it): the component that draws a UI stage on its render layer.
using Nez.UI;

namespace Nez
{
    /// <summary>
    /// Draws its stage with stage coordinates as the render target's pixels; put it on a layer a
    /// ScreenSpaceRenderer draws, so the stage covers the scene's design resolution.
    /// </summary>
    public class UICanvas : RenderableComponent
    {
        public readonly Stage Stage = new Stage();

        /// <summary>Kept for the callers; the stand-in always draws at the scene's render target size.</summary>
        public bool IsFullScreen;

        public override void Render(Batcher batcher, Camera camera) => Stage.Draw(batcher);
    }
}
