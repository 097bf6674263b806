/*
 * Tick lowers alpha from 1 to 0 each frame, and Render draws a black rectangle of that alpha over
 * the whole screen, so the new scene shows through more and more; isReverse does not change the
 * direction.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;

namespace GalnoLio.SceneTransition
{
    /// <summary>
    /// Fades the new scene in from black over FadeDuration seconds.
    /// </summary>
    public class FadeInAsset : ITransitionAsset
    {
        public float FadeDuration = 0.4f;
        protected float alpha = 1f;

        public override IEnumerator Tick(bool isReverse)
        {
            float elapsed = 0f;
            while (elapsed < FadeDuration)
            {
                elapsed += Time.DeltaTime;
                // With FadeDuration 0.4, after 0.1 s alpha is 1 - 0.25 = 0.75.
                alpha = 1f - Mathf.Clamp01(elapsed / FadeDuration);
                yield return null;
            }
            // If FadeDuration is 0 or less, the loop never runs and only this line clears the
            // cover.
            alpha = 0f;
        }

        public override void Render(Batcher batcher)
        {
            batcher.Begin(BlendState.AlphaBlend, Core.DefaultSamplerState, DepthStencilState.None, null);
            batcher.DrawRect(new RectangleF(0, 0, Screen.Width, Screen.Height), Color.Black * alpha);
            batcher.End();
        }
    }
}
