// Stand-in for Nez (no registry serves it): the Tiled map data model (map, tilesets, tile layers, object groups).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez.Tiled
{
    public interface ITmxElement
    {
        string Name { get; }
    }

    public interface ITmxLayer : ITmxElement
    {
    }

    /// <summary>A list that can also be looked up by element name (the first element with that name).</summary>
    public class TmxList<T> : List<T> where T : class, ITmxElement
    {
        /// <summary>The first element with the name, or null.</summary>
        public T this[string name] => Find(element => element.Name == name);

        public bool Contains(string name) => this[name] != null;
    }

    public class TmxMap
    {
        public int Width;
        public int Height;
        public int TileWidth;
        public int TileHeight;
        public Dictionary<string, string> Properties;

        /// <summary>Tile layers and object groups, in the file's order.</summary>
        public readonly TmxList<ITmxLayer> Layers = new TmxList<ITmxLayer>();
        public readonly TmxList<TmxLayer> TileLayers = new TmxList<TmxLayer>();
        public readonly TmxList<TmxObjectGroup> ObjectGroups = new TmxList<TmxObjectGroup>();
        public readonly TmxList<TmxTileset> Tilesets = new TmxList<TmxTileset>();

        public int WorldWidth => Width * TileWidth;

        public int WorldHeight => Height * TileHeight;

        /// <summary>The first layer of type T with the name, or null.</summary>
        public T GetLayer<T>(string name) where T : class, ITmxLayer =>
            Layers.Find(layer => layer.Name == name && layer is T) as T;

        public TmxObjectGroup GetObjectGroup(string name) => ObjectGroups[name];

        /// <summary>The tileset a gid belongs to: the one with the highest first gid not above it.</summary>
        public TmxTileset GetTilesetForTileGid(int gid)
        {
            TmxTileset found = null;
            foreach (var tileset in Tilesets)
                if (tileset.FirstGid <= gid && (found == null || tileset.FirstGid > found.FirstGid))
                    found = tileset;
            return found;
        }
    }

    public class TmxTileset : ITmxElement
    {
        public string Name { get; set; }
        public int FirstGid;
        public int TileWidth;
        public int TileHeight;
        public int Columns;
        public int Margin;
        public int Spacing;
        /// <summary>Full path of the tileset image.</summary>
        public string ImagePath;
        /// <summary>The tiles that have their own data (properties), by local id.</summary>
        public readonly Dictionary<int, TmxTilesetTile> Tiles = new Dictionary<int, TmxTilesetTile>();
        Texture2D _image;

        /// <summary>The tileset image, loaded through the content manager the first time it is drawn.</summary>
        public Texture2D Image => _image ??= Core.Content.LoadTexture(ImagePath);

        /// <summary>The part of the image that shows the tile with this gid.</summary>
        public Rectangle GetTileRegion(int gid)
        {
            var id = gid - FirstGid;
            var column = id % Columns;
            var row = id / Columns;
            return new Rectangle(Margin + column * (TileWidth + Spacing), Margin + row * (TileHeight + Spacing), TileWidth, TileHeight);
        }
    }

    public class TmxTilesetTile
    {
        public int Id;
        public Dictionary<string, string> Properties;
    }

    public class TmxLayer : ITmxLayer
    {
        public string Name { get; set; }
        public TmxMap Map;
        public int Width;
        public int Height;
        public bool Visible = true;
        public float Opacity = 1f;
        public Dictionary<string, string> Properties;
        /// <summary>Row by row, Width * Height entries; null where there is no tile.</summary>
        public TmxLayerTile[] Tiles;

        /// <summary>Raised with the tile coordinates after a tile is removed, so whatever mirrors the layer (colliders) can follow.</summary>
        internal event System.Action<int, int> TileRemoved;

        /// <summary>The tile at tile coordinates (x, y), or null when empty or outside the layer.</summary>
        public TmxLayerTile GetTile(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                return null;
            return Tiles[y * Width + x];
        }

        public void RemoveTile(int x, int y)
        {
            if (GetTile(x, y) == null)
                return;
            Tiles[y * Width + x] = null;
            TileRemoved?.Invoke(x, y);
        }

        /// <summary>
        /// The tiles in the columns and rows that the rectangle's pixels span, its right and bottom
        /// edges included (a 16 wide rectangle at x 0 over 8 pixel tiles spans columns 0, 1 and 2).
        /// </summary>
        public List<TmxLayerTile> GetTilesIntersectingBounds(Rectangle bounds)
        {
            var tiles = new List<TmxLayerTile>();
            var firstColumn = Mathf.FloorToInt((float)bounds.Left / Map.TileWidth);
            var lastColumn = Mathf.FloorToInt((float)bounds.Right / Map.TileWidth);
            var firstRow = Mathf.FloorToInt((float)bounds.Top / Map.TileHeight);
            var lastRow = Mathf.FloorToInt((float)bounds.Bottom / Map.TileHeight);
            for (var y = firstRow; y <= lastRow; y++)
            {
                for (var x = firstColumn; x <= lastColumn; x++)
                {
                    var tile = GetTile(x, y);
                    if (tile != null)
                        tiles.Add(tile);
                }
            }
            return tiles;
        }
    }

    public class TmxLayerTile
    {
        public int Gid;
        /// <summary>Tile coordinates in the layer.</summary>
        public int X;
        public int Y;
        public TmxTileset Tileset;
        /// <summary>The tileset's data for this tile, or null when the tileset has none for it.</summary>
        public TmxTilesetTile TilesetTile;
    }

    public class TmxObjectGroup : ITmxLayer
    {
        public string Name { get; set; }
        public Dictionary<string, string> Properties;
        public readonly TmxList<TmxObject> Objects = new TmxList<TmxObject>();
    }

    public class TmxObject : ITmxElement
    {
        public int Id;
        /// <summary>"" when the object has no name.</summary>
        public string Name { get; set; } = "";
        /// <summary>The object's type (Tiled's "class"); "" when it has none.</summary>
        public string Type = "";
        public float X;
        public float Y;
        public float Width;
        public float Height;
        public Dictionary<string, string> Properties;
    }
}
