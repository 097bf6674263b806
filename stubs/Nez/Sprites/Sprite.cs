// Stand-in for Nez (no registry serves it): a region of a texture with an origin.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez.Textures
{
    public class Sprite
    {
        public Texture2D Texture2D;
        public Rectangle SourceRect;
        /// <summary>The point of the sprite placed at its entity's position; the centre by default.</summary>
        public Vector2 Origin;

        public Sprite(Texture2D texture, Rectangle sourceRect, Vector2 origin)
        {
            Texture2D = texture;
            SourceRect = sourceRect;
            Origin = origin;
        }

        public Sprite(Texture2D texture, Rectangle sourceRect) : this(texture, sourceRect, new Vector2(sourceRect.Width / 2f, sourceRect.Height / 2f))
        {
        }

        public Sprite(Texture2D texture) : this(texture, texture.Bounds)
        {
        }

        public Vector2 Center => new Vector2(SourceRect.Width / 2f, SourceRect.Height / 2f);

        /// <summary>Cuts the texture into cells, row by row, skipping cellOffset cells and keeping at most maxCellsToInclude.</summary>
        public static List<Sprite> SpritesFromAtlas(Texture2D texture, int cellWidth, int cellHeight, int cellOffset = 0, int maxCellsToInclude = int.MaxValue)
        {
            var sprites = new List<Sprite>();
            var columns = texture.Width / cellWidth;
            var rows = texture.Height / cellHeight;
            var index = 0;
            for (var y = 0; y < rows; y++)
            {
                for (var x = 0; x < columns; x++)
                {
                    if (index++ < cellOffset)
                        continue;
                    sprites.Add(new Sprite(texture, new Rectangle(x * cellWidth, y * cellHeight, cellWidth, cellHeight)));
                    if (sprites.Count == maxCellsToInclude)
                        return sprites;
                }
            }
            return sprites;
        }
    }
}
