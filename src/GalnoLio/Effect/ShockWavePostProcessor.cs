using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;

namespace GalnoLio.Effect
{
    /// <summary>
    /// A ring that spreads out from a point of the screen, bending the picture under it, for the
    /// given duration.
    /// </summary>
    public class ShockWavePostProcessor : PostProcessor
    {
        public float WaveThickness = 6f;
        public float WaveStrength = 4f;

        private Vector2 center;
        private float duration;
        private float elapsed;
        private bool isWaving;
        private Color[] sourcePixels;
        private Color[] targetPixels;

        public ShockWavePostProcessor(int executionOrder, Microsoft.Xna.Framework.Graphics.Effect effect) : base(executionOrder, effect)
        {
        }

        /// <summary>Starts a wave at a point in the scene's render coordinates.</summary>
        public void ApplyWave(Vector2 screenPosition, float during)
        {
            center = screenPosition;
            duration = during;
            elapsed = 0f;
            isWaving = true;
        }

        public override void Process(RenderTarget2D source, RenderTarget2D destination)
        {
            if (!isWaving)
            {
                DrawFullscreenQuad(source, destination);
                return;
            }

            elapsed += Time.UnscaledDeltaTime;
            if (elapsed >= duration)
                isWaving = false;

            // Nothing may be bound while the pixels are read and written.
            Core.GraphicsDevice.SetRenderTarget(null);
            int width = source.Width;
            int height = source.Height;
            int count = width * height;
            if (sourcePixels == null || sourcePixels.Length != count)
            {
                sourcePixels = new Color[count];
                targetPixels = new Color[count];
            }
            source.GetData(sourcePixels);

            // The ring grows to reach the farthest corner by the end of the wave.
            float maxRadius = new Vector2(width, height).Length();
            float radius = maxRadius * MathHelper.Clamp(elapsed / duration, 0f, 1f);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var offset = new Vector2(x, y) - center;
                    float distance = offset.Length();
                    float fromRing = distance - radius;
                    int index = y * width + x;
                    if (distance < 0.001f || fromRing <= -WaveThickness || fromRing >= WaveThickness)
                    {
                        targetPixels[index] = sourcePixels[index];
                        continue;
                    }

                    // Pixels on the ring are pulled from nearer the centre, most at the ring's middle.
                    float push = WaveStrength * (1f - System.Math.Abs(fromRing) / WaveThickness);
                    var from = new Vector2(x, y) - offset / distance * push;
                    int sx = MathHelper.Clamp((int)from.X, 0, width - 1);
                    int sy = MathHelper.Clamp((int)from.Y, 0, height - 1);
                    targetPixels[index] = sourcePixels[sy * width + sx];
                }
            }
            destination.SetData(targetPixels);
        }
    }
}
