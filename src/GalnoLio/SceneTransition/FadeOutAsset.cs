/*
 * Tick raises alpha from 0 to 1 each frame. Until the new scene loads, Render draws the old
 * scene's captured frame under a black rectangle of that alpha.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;

namespace GalnoLio.SceneTransition
{
    /// <summary>
    /// Fades the old scene's last frame to black over FadeDuration seconds.
    /// </summary>
    public class FadeOutAsset : ITransitionAsset
    {
        public float FadeDuration = 0.4f;
        protected float alpha;

        public override IEnumerator Tick(bool isReverse)
        {
            float elapsed = 0f;
            while (elapsed < FadeDuration)
            {
                elapsed += Time.DeltaTime;
                alpha = Mathf.Clamp01(elapsed / FadeDuration);
                yield return null;
            }
            // If FadeDuration is 0 or less, the loop never runs and this alone makes the cover
            // opaque.
            alpha = 1f;
        }

        public override void Render(Batcher batcher)
        {
            batcher.Begin(BlendState.AlphaBlend, Core.DefaultSamplerState, DepthStencilState.None, null);
            // In LevelInOutTransition the scene loads only after this Tick ends, when alpha is
            // already 1. From then on only the black rectangle is drawn.
            if (!sceneTransition.IsNewSceneLoaded && sceneTransition.PreviousSceneRender != null)
                batcher.Draw(sceneTransition.PreviousSceneRender, Vector2.Zero, Color.White);
            batcher.DrawRect(new RectangleF(0, 0, Screen.Width, Screen.Height), Color.Black * alpha);
            batcher.End();
        }
    }
}
