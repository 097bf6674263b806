// Stand-in for Nez (no registry serves it): the sprite batch every renderable draws through.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez
{
    /// <summary>
    /// Deriving from MonoGame's SpriteBatch gives this stub SpriteBatch's Begin and Draw overloads;
    /// Nez's Batcher is its own class, not a SpriteBatch.
    /// </summary>
    public class Batcher : SpriteBatch
    {
        public Batcher(GraphicsDevice graphicsDevice) : base(graphicsDevice)
        {
        }

        public void Begin(BlendState blendState, SamplerState samplerState, DepthStencilState depthStencilState, RasterizerState rasterizerState) =>
            Begin(SpriteSortMode.Deferred, blendState, samplerState, depthStencilState, rasterizerState ?? RasterizerState.CullNone);
    }

    public static class BatcherDrawingExt
    {
        public static void DrawRect(this Batcher batcher, RectangleF rect, Color color) =>
            batcher.Draw(Graphics.Instance.PixelTexture, new Vector2(rect.X, rect.Y), null, color, 0, Vector2.Zero, rect.Size, SpriteEffects.None, 0);

        public static void DrawLine(this Batcher batcher, Vector2 start, Vector2 end, Color color, float thickness = 1f)
        {
            var delta = end - start;
            var angle = (float)Math.Atan2(delta.Y, delta.X);
            batcher.Draw(Graphics.Instance.PixelTexture, start, null, color, angle, Vector2.Zero, new Vector2(delta.Length(), thickness), SpriteEffects.None, 0);
        }

        public static void DrawHollowRect(this Batcher batcher, RectangleF rect, Color color, float thickness = 1f)
        {
            var topLeft = new Vector2(rect.Left, rect.Top);
            var topRight = new Vector2(rect.Right, rect.Top);
            var bottomLeft = new Vector2(rect.Left, rect.Bottom);
            var bottomRight = new Vector2(rect.Right, rect.Bottom);
            batcher.DrawLine(topLeft, topRight, color, thickness);
            batcher.DrawLine(topRight, bottomRight, color, thickness);
            batcher.DrawLine(bottomRight, bottomLeft, color, thickness);
            batcher.DrawLine(bottomLeft, topLeft, color, thickness);
        }

        public static void DrawHollowRect(this Batcher batcher, float x, float y, float width, float height, Color color, float thickness = 1f) =>
            batcher.DrawHollowRect(new RectangleF(x, y, width, height), color, thickness);
    }

    /// <summary>The shared batcher, a one-pixel texture for drawing shapes, and single-colour textures.</summary>
    public class Graphics
    {
        public static Graphics Instance;
        public readonly Batcher Batcher;
        public readonly Texture2D PixelTexture;

        public Graphics(GraphicsDevice graphicsDevice)
        {
            Batcher = new Batcher(graphicsDevice);
            PixelTexture = CreateSingleColorTexture(1, 1, Color.White);
        }

        public static Texture2D CreateSingleColorTexture(int width, int height, Color color)
        {
            var texture = new Texture2D(Core.GraphicsDevice, width, height);
            var data = new Color[width * height];
            Array.Fill(data, color);
            texture.SetData(data);
            return texture;
        }
    }
}
