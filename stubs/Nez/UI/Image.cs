// Stand-in for Nez (no registry serves it): a UI element showing a drawable.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez.UI
{
    /// <summary>Draws its drawable at the drawable's own size, placed inside the image's box by its alignment (centred by default).</summary>
    public class Image : Element
    {
        IDrawable _drawable;
        int _alignment = Align.Center;

        public Image(IDrawable drawable)
        {
            _drawable = drawable;
            Validate();
        }

        public Image(Texture2D texture) : this(new SpriteDrawable(texture))
        {
        }

        public void SetDrawable(IDrawable drawable) => _drawable = drawable;

        public void SetAlignment(int alignment) => _alignment = alignment;

        public override float PreferredWidth => _drawable?.MinWidth ?? 0;

        public override float PreferredHeight => _drawable?.MinHeight ?? 0;

        public override void Draw(Batcher batcher, float parentAlpha)
        {
            if (_drawable == null)
                return;
            var width = _drawable.MinWidth;
            var height = _drawable.MinHeight;
            var position = StagePosition + new Vector2((Width - width) * Align.Horizontal(_alignment), (Height - height) * Align.Vertical(_alignment));
            _drawable.Draw(batcher, MathF.Round(position.X), MathF.Round(position.Y), width, height, Color.White * parentAlpha);
        }
    }
}
