// Stand-in for Nez (no registry serves it): components that draw a sprite, or a texture tiled over an area.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez.Textures;

namespace Nez.Sprites
{
    public class SpriteRenderer : RenderableComponent
    {
        protected Sprite _sprite;
        Vector2 _origin;
        public bool FlipX, FlipY;

        public SpriteRenderer()
        {
        }

        public SpriteRenderer(Texture2D texture) : this(new Sprite(texture))
        {
        }

        public SpriteRenderer(Sprite sprite) => SetSprite(sprite);

        public Sprite Sprite
        {
            get => _sprite;
            set => SetSprite(value);
        }

        public Vector2 Origin
        {
            get => _origin;
            set
            {
                _origin = value;
                _areBoundsDirty = true;
            }
        }

        public SpriteRenderer SetSprite(Sprite sprite)
        {
            _sprite = sprite;
            if (sprite != null)
                _origin = sprite.Origin;
            _areBoundsDirty = true;
            return this;
        }

        public override RectangleF Bounds
        {
            get
            {
                if (_areBoundsDirty && _sprite != null && Entity != null)
                {
                    // Rotation is left out of these bounds here; Nez grows them to enclose the
                    // rotated sprite.
                    var scale = Entity.Transform.Scale;
                    var position = Entity.Transform.Position + LocalOffset - _origin * scale;
                    _bounds = new RectangleF(position.X, position.Y, _sprite.SourceRect.Width * scale.X, _sprite.SourceRect.Height * scale.Y);
                    _areBoundsDirty = false;
                }
                return _bounds;
            }
        }

        protected SpriteEffects Effects =>
            (FlipX ? SpriteEffects.FlipHorizontally : SpriteEffects.None) | (FlipY ? SpriteEffects.FlipVertically : SpriteEffects.None);

        public override void Render(Batcher batcher, Camera camera)
        {
            if (_sprite == null)
                return;
            var transform = Entity.Transform;
            batcher.Draw(_sprite.Texture2D, transform.Position + LocalOffset, _sprite.SourceRect, Color, transform.Rotation, _origin,
                transform.Scale, Effects, LayerDepth);
        }
    }
}

namespace Nez
{
    using Nez.Sprites;

    /// <summary>Repeats its texture over Width by Height, from the origin.</summary>
    public class TiledSpriteRenderer : SpriteRenderer
    {
        float _width, _height;

        public TiledSpriteRenderer(Texture2D texture) : base(texture)
        {
            _width = texture.Width;
            _height = texture.Height;
        }

        public new float Width
        {
            get => _width;
            set
            {
                _width = value;
                _areBoundsDirty = true;
            }
        }

        public new float Height
        {
            get => _height;
            set
            {
                _height = value;
                _areBoundsDirty = true;
            }
        }

        public override RectangleF Bounds
        {
            get
            {
                var position = Entity.Transform.Position + LocalOffset - Origin;
                return new RectangleF(position.X, position.Y, _width, _height);
            }
        }

        public override void Render(Batcher batcher, Camera camera)
        {
            var texture = _sprite.Texture2D;
            var topLeft = Entity.Transform.Position + LocalOffset - Origin;
            for (var y = 0f; y < _height; y += texture.Height)
            {
                for (var x = 0f; x < _width; x += texture.Width)
                {
                    var w = (int)System.Math.Min(texture.Width, _width - x);
                    var h = (int)System.Math.Min(texture.Height, _height - y);
                    // Each tile is drawn unrotated and unscaled here, while Nez draws the tiled
                    // area with the entity's rotation and scale.
                    batcher.Draw(texture, topLeft + new Vector2(x, y), new Rectangle(0, 0, w, h), Color, 0, Vector2.Zero, 1f, Effects, LayerDepth);
                }
            }
        }
    }
}
