using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Tweens;

namespace GalnoLio.SceneTransition
{
    /// <summary>
    /// Wipes to black following a grey-scale texture: as the wipe goes on, the screen turns black
    /// first where the texture is darkest. Run in reverse, it uncovers the screen the same way
    /// back.
    /// </summary>
    public class TextureWipeAsset : ITransitionAsset
    {
        public float Duration = 1f;
        public EaseType EaseType = EaseType.Linear;

        private Texture2D wipeTexture;
        private Texture2D maskTexture;
        private AlphaTestEffect alphaTestEffect;
        private float progress;

        public TextureWipeAsset(Texture2D wipeTexture)
        {
            this.wipeTexture = wipeTexture;
        }

        public override void Init()
        {
            // The mask is black, with the wipe texture's brightness as its alpha, so an alpha test
            // against the progress picks the pixels already wiped.
            var pixels = new Color[wipeTexture.Width * wipeTexture.Height];
            wipeTexture.GetData(pixels);
            for (int i = 0; i < pixels.Length; i++)
            {
                var c = pixels[i];
                pixels[i] = new Color(0, 0, 0, (c.R + c.G + c.B) / 3);
            }
            maskTexture = new Texture2D(Core.GraphicsDevice, wipeTexture.Width, wipeTexture.Height);
            maskTexture.SetData(pixels);

            alphaTestEffect = new AlphaTestEffect(Core.GraphicsDevice)
            {
                VertexColorEnabled = true,
                AlphaFunction = CompareFunction.LessEqual
            };
        }

        public override IEnumerator Tick(bool isReverse)
        {
            float elapsed = 0f;
            while (elapsed < Duration)
            {
                elapsed += Time.DeltaTime;
                progress = isReverse
                    ? Lerps.Ease(EaseType, 1f, 0f, elapsed, Duration)
                    : Lerps.Ease(EaseType, 0f, 1f, elapsed, Duration);
                yield return null;
            }
            progress = isReverse ? 0f : 1f;
        }

        public override void Unload()
        {
            maskTexture.Dispose();
            alphaTestEffect.Dispose();
        }

        public override void Render(Batcher batcher)
        {
            if (!sceneTransition.IsNewSceneLoaded && sceneTransition.PreviousSceneRender != null)
            {
                batcher.Begin(BlendState.Opaque, Core.DefaultSamplerState, DepthStencilState.None, null);
                batcher.Draw(sceneTransition.PreviousSceneRender, Vector2.Zero, Color.White);
                batcher.End();
            }

            if (progress <= 0f)
                return;
            alphaTestEffect.Projection = Matrix.CreateOrthographicOffCenter(0, Screen.Width, Screen.Height, 0, 0, 1);
            // Pixels whose mask alpha is at or under the progress are drawn, fully black.
            alphaTestEffect.ReferenceAlpha = (int)(progress * 255);
            batcher.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, DepthStencilState.None,
                RasterizerState.CullNone, alphaTestEffect);
            batcher.Draw(maskTexture, new Rectangle(0, 0, Screen.Width, Screen.Height), Color.White);
            batcher.End();
        }
    }
}
