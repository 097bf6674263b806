// Stand-in for Nez (no registry serves it): draws a Tiled map's tile layers and gives its collision layer colliders.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez.Tiled;

namespace Nez
{
    public class TiledMapRenderer : RenderableComponent
    {
        public TmxMap TiledMap;
        /// <summary>The layer whose tiles get colliders, or null.</summary>
        public TmxLayer CollisionLayer;
        readonly bool _shouldCreateColliders;
        string[] _layerNamesToRender;
        /// <summary>The colliders made for each row of the collision layer, while on an entity.</summary>
        List<Collider>[] _rowColliders;

        public TiledMapRenderer(TmxMap tiledMap, string collisionLayerName = null, bool shouldCreateColliders = true)
        {
            TiledMap = tiledMap;
            _shouldCreateColliders = shouldCreateColliders;
            if (collisionLayerName != null)
                CollisionLayer = tiledMap.GetLayer<TmxLayer>(collisionLayerName);
        }

        /// <summary>The map's world area, its top-left corner at the entity.</summary>
        public override RectangleF Bounds
        {
            get
            {
                if (_areBoundsDirty)
                {
                    _bounds = new RectangleF(Entity.Transform.Position + LocalOffset, new Vector2(TiledMap.WorldWidth, TiledMap.WorldHeight));
                    _areBoundsDirty = false;
                }
                return _bounds;
            }
        }

        /// <summary>Draws only the named tile layers from now on (all visible tile layers until this is called).</summary>
        public void SetLayersToRender(params string[] layerNames) => _layerNamesToRender = layerNames;

        public override void Render(Batcher batcher, Camera camera)
        {
            var origin = Entity.Transform.Position + LocalOffset;
            var view = camera.Bounds;
            var firstColumn = Math.Max(0, Mathf.FloorToInt((view.Left - origin.X) / TiledMap.TileWidth));
            var lastColumn = Math.Min(TiledMap.Width - 1, Mathf.FloorToInt((view.Right - origin.X) / TiledMap.TileWidth));
            var firstRow = Math.Max(0, Mathf.FloorToInt((view.Top - origin.Y) / TiledMap.TileHeight));
            var lastRow = Math.Min(TiledMap.Height - 1, Mathf.FloorToInt((view.Bottom - origin.Y) / TiledMap.TileHeight));

            foreach (var layer in TiledMap.TileLayers)
            {
                if (!layer.Visible || (_layerNamesToRender != null && !_layerNamesToRender.Contains(layer.Name)))
                    continue;
                var color = Color * layer.Opacity;
                for (var y = firstRow; y <= lastRow; y++)
                {
                    for (var x = firstColumn; x <= lastColumn; x++)
                    {
                        var tile = layer.GetTile(x, y);
                        if (tile == null)
                            continue;
                        var region = tile.Tileset.GetTileRegion(tile.Gid);
                        // as in Tiled, a tile taller than the map's cells sits on the cell's bottom edge
                        var position = origin + new Vector2(x * TiledMap.TileWidth, (y + 1) * TiledMap.TileHeight - region.Height);
                        batcher.Draw(tile.Tileset.Image, position, region, color);
                    }
                }
            }
        }

        public override void OnAddedToEntity()
        {
            if (!_shouldCreateColliders || CollisionLayer == null)
                return;
            _rowColliders = new List<Collider>[CollisionLayer.Height];
            for (var y = 0; y < CollisionLayer.Height; y++)
                AddRowColliders(y);
            CollisionLayer.TileRemoved += OnCollisionTileRemoved;
        }

        public override void OnRemovedFromEntity()
        {
            if (_rowColliders == null)
                return;
            CollisionLayer.TileRemoved -= OnCollisionTileRemoved;
            for (var y = 0; y < _rowColliders.Length; y++)
                RemoveRowColliders(y);
            _rowColliders = null;
        }

        /// <summary>
        /// One box per run of collision tiles in the row, owned by this entity (so line casts can
        /// tell a map hit by hit.Collider.Entity) and registered with Physics.
        /// </summary>
        void AddRowColliders(int y)
        {
            var colliders = new List<Collider>();
            var tileWidth = TiledMap.TileWidth;
            var tileHeight = TiledMap.TileHeight;
            var x = 0;
            while (x < CollisionLayer.Width)
            {
                if (CollisionLayer.GetTile(x, y) == null)
                {
                    x++;
                    continue;
                }
                var runStart = x;
                while (x < CollisionLayer.Width && CollisionLayer.GetTile(x, y) != null)
                    x++;
                var collider = new BoxCollider(LocalOffset.X + runStart * tileWidth, LocalOffset.Y + y * tileHeight, (x - runStart) * tileWidth, tileHeight);
                collider.Entity = Entity;
                Physics.AddCollider(collider);
                colliders.Add(collider);
            }
            _rowColliders[y] = colliders;
        }

        void RemoveRowColliders(int y)
        {
            foreach (var collider in _rowColliders[y])
                Physics.RemoveCollider(collider);
            _rowColliders[y] = null;
        }

        /// <summary>A collision tile was removed (a block broke): that row's colliders follow.</summary>
        void OnCollisionTileRemoved(int x, int y)
        {
            RemoveRowColliders(y);
            AddRowColliders(y);
        }
    }
}
