// Stand-in for Nez (no registry serves it): a UI element showing a line (or lines) of text in a bitmap font.
using System;
using Microsoft.Xna.Framework;
using Nez.BitmapFonts;

namespace Nez.UI
{
    public class Label : Element
    {
        readonly BitmapFont _font;
        string _text;
        Color _fontColor = Color.White;
        int _alignment = Align.Left;

        public Label(string text, BitmapFont font)
        {
            _font = font;
            _text = text ?? "";
        }

        public void SetText(string text) => _text = text ?? "";

        public void SetFontColor(Color color) => _fontColor = color;

        /// <summary>Where the text sits inside the label's box (Align flags; Left is vertically centred).</summary>
        public void SetAlignment(int alignment) => _alignment = alignment;

        public override float PreferredWidth => _font.MeasureString(_text).X;

        public override float PreferredHeight => _font.MeasureString(_text).Y;

        public override void Draw(Batcher batcher, float parentAlpha)
        {
            var size = _font.MeasureString(_text);
            var position = StagePosition + new Vector2((Width - size.X) * Align.Horizontal(_alignment), (Height - size.Y) * Align.Vertical(_alignment));
            // whole pixels keep the glyphs sharp at the design resolution
            position = new Vector2(MathF.Round(position.X), MathF.Round(position.Y));
            _font.DrawInto(batcher, _text, position, _fontColor * parentAlpha, 1f);
        }
    }
}
