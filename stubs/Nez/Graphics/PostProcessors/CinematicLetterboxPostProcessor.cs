// Stand-in for Nez (no registry serves it): black bars at the top and bottom of the frame.
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez.Tweens;

namespace Nez
{
    public class CinematicLetterboxPostProcessor : PostProcessor
    {
        /// <summary>Height in pixels of each bar.</summary>
        public float LetterboxSize;
        public Color Color = Color.Black;

        public CinematicLetterboxPostProcessor(int executionOrder) : base(executionOrder)
        {
        }

        /// <summary>
        /// The bars are two filled rectangles drawn with the shared Batcher over the copied frame;
        /// Nez draws them with a shader effect instead.
        /// </summary>
        public override void Process(RenderTarget2D source, RenderTarget2D destination)
        {
            DrawFullscreenQuad(source, destination);
            if (LetterboxSize <= 0)
                return;
            var batcher = Graphics.Instance.Batcher;
            batcher.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
            batcher.DrawRect(new RectangleF(0, 0, destination.Width, LetterboxSize), Color);
            batcher.DrawRect(new RectangleF(0, destination.Height - LetterboxSize, destination.Width, LetterboxSize), Color);
            batcher.End();
        }

        public IEnumerator AnimateIn(float letterboxSize, float duration = 2, EaseType easeType = EaseType.ExpoOut)
        {
            var start = LetterboxSize;
            var elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.DeltaTime;
                LetterboxSize = Lerps.Ease(easeType, start, letterboxSize, elapsed, duration);
                yield return null;
            }
        }

        public IEnumerator AnimateOut(float duration = 2, EaseType easeType = EaseType.ExpoIn)
        {
            var start = LetterboxSize;
            var elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += Time.DeltaTime;
                LetterboxSize = Lerps.Ease(easeType, start, 0, elapsed, duration);
                yield return null;
            }
        }
    }
}
