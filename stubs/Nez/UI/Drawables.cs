// Stand-in for Nez (no registry serves it): things a UI image can draw.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez.Textures;

namespace Nez.UI
{
    public interface IDrawable
    {
        float MinWidth { get; }
        float MinHeight { get; }

        /// <summary>Draws over the box with its top-left corner at x, y.</summary>
        void Draw(Batcher batcher, float x, float y, float width, float height, Color color);
    }

    /// <summary>A sprite (here a whole texture) drawn stretched over the box it is given.</summary>
    public class SpriteDrawable : IDrawable
    {
        readonly Sprite _sprite;

        public SpriteDrawable(Texture2D texture)
        {
            _sprite = new Sprite(texture);
        }

        public float MinWidth => _sprite.SourceRect.Width;

        public float MinHeight => _sprite.SourceRect.Height;

        public void Draw(Batcher batcher, float x, float y, float width, float height, Color color) =>
            batcher.Draw(_sprite.Texture2D, new Vector2(x, y), _sprite.SourceRect, color, 0, Vector2.Zero,
                new Vector2(width / MinWidth, height / MinHeight), SpriteEffects.None, 0);
    }
}
