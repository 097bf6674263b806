// Stand-in for Nez (no registry serves it): moves a box against the non-empty tiles of a map's collision layer.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Nez.Tiled
{
    /// <summary>
    /// Collides a box with the collision layer's tiles. The map is taken to sit at the world origin.
    /// Boxes only overlap a tile when they share area: a box whose bottom edge lies on a tile's top
    /// edge touches it without overlapping.
    /// </summary>
    public class TiledMapMover : Component
    {
        public class CollisionState
        {
            public bool Right, Left, Above, Below;

            public bool HasCollision => Right || Left || Above || Below;

            public void Reset() => Right = Left = Above = Below = false;
        }

        public TmxLayer CollisionLayer;
        /// <summary>Pixels left out at the box's left and right ends when testing above and below.</summary>
        public int ColliderHorizontalInset = 0;
        /// <summary>Pixels left out at the box's top and bottom ends when testing left and right.</summary>
        public int ColliderVerticalInset = 1;

        public TiledMapMover(TmxLayer collisionLayer) => CollisionLayer = collisionLayer;

        /// <summary>Moves the entity by motion, stopped flush against the tiles in the way; state tells which sides hit.</summary>
        public void Move(Vector2 motion, BoxCollider boxCollider, CollisionState collisionState)
        {
            TestCollisions(ref motion, boxCollider.Bounds, collisionState);
            Entity.Transform.Position += motion;
        }

        /// <summary>
        /// Resets the state, then sets the sides on which the box, moved by motion (horizontally
        /// first, then vertically), would overlap a tile. Motion is shortened on each blocked axis
        /// so the box stops flush against the nearest tile (never moving backwards).
        /// </summary>
        public void TestCollisions(ref Vector2 motion, RectangleF boxColliderBounds, CollisionState collisionState)
        {
            collisionState.Reset();
            if (motion.X != 0)
            {
                var edge = motion.X > 0 ? Edge.Right : Edge.Left;
                if (TryFindBlockingDistance(boxColliderBounds, edge, Math.Abs(motion.X), out var distance))
                {
                    motion.X = Math.Sign(motion.X) * distance;
                    collisionState.Right = edge == Edge.Right;
                    collisionState.Left = edge == Edge.Left;
                }
                boxColliderBounds.X += motion.X;
            }
            if (motion.Y != 0)
            {
                var edge = motion.Y > 0 ? Edge.Bottom : Edge.Top;
                if (TryFindBlockingDistance(boxColliderBounds, edge, Math.Abs(motion.Y), out var distance))
                {
                    motion.Y = Math.Sign(motion.Y) * distance;
                    collisionState.Below = edge == Edge.Bottom;
                    collisionState.Above = edge == Edge.Top;
                }
            }
        }

        /// <summary>The collision tiles the bounds overlap along the given edge (its outermost pixel row or column).</summary>
        public List<TmxLayerTile> GetCollisionTiles(RectangleF bounds, Edge edge) => GetTilesOverlapping(EdgeStrip(bounds, edge, 1, true));

        /// <summary>The world rectangles of GetCollisionTiles' tiles.</summary>
        public List<RectangleF> GetCollisionRectList(RectangleF bounds, Edge edge) =>
            GetCollisionTiles(bounds, edge).ConvertAll(TileBounds);

        /// <summary>The overlap of the bounds with the first tile along the edge, or an empty rectangle.</summary>
        public RectangleF CheckCollision(RectangleF bounds, Edge edge)
        {
            var tiles = GetCollisionTiles(bounds, edge);
            return tiles.Count > 0 ? RectangleF.Intersect(bounds, TileBounds(tiles[0])) : RectangleF.Empty;
        }

        /// <summary>
        /// Whether moving the box distance pixels out of the edge meets a tile, and if so how far it
        /// can go before it does (0 when a tile is already at or across that edge).
        /// </summary>
        bool TryFindBlockingDistance(RectangleF bounds, Edge edge, float distance, out float allowed)
        {
            allowed = distance;
            var tiles = GetTilesOverlapping(EdgeStrip(bounds, edge, distance, false));
            if (tiles.Count == 0)
                return false;
            foreach (var tile in tiles)
            {
                var tileBounds = TileBounds(tile);
                var gap = edge switch
                {
                    Edge.Right => tileBounds.Left - bounds.Right,
                    Edge.Left => bounds.Left - tileBounds.Right,
                    Edge.Bottom => tileBounds.Top - bounds.Bottom,
                    _ => bounds.Top - tileBounds.Bottom
                };
                allowed = Math.Min(allowed, Math.Max(0, gap));
            }
            return true;
        }

        /// <summary>
        /// A strip depth pixels deep along one edge of the bounds, inside or just outside the box,
        /// shortened at both ends by the inset of the other axis.
        /// </summary>
        RectangleF EdgeStrip(RectangleF bounds, Edge edge, float depth, bool inside)
        {
            var top = bounds.Top + ColliderVerticalInset;
            var height = bounds.Height - 2 * ColliderVerticalInset;
            var left = bounds.Left + ColliderHorizontalInset;
            var width = bounds.Width - 2 * ColliderHorizontalInset;
            return edge switch
            {
                Edge.Right => new RectangleF(inside ? bounds.Right - depth : bounds.Right, top, depth, height),
                Edge.Left => new RectangleF(inside ? bounds.Left : bounds.Left - depth, top, depth, height),
                Edge.Bottom => new RectangleF(left, inside ? bounds.Bottom - depth : bounds.Bottom, width, depth),
                _ => new RectangleF(left, inside ? bounds.Top : bounds.Top - depth, width, depth)
            };
        }

        /// <summary>The non-empty tiles that share area with the rectangle, row by row.</summary>
        List<TmxLayerTile> GetTilesOverlapping(RectangleF area)
        {
            var tiles = new List<TmxLayerTile>();
            if (area.Width <= 0 || area.Height <= 0)
                return tiles;
            var tileWidth = CollisionLayer.Map.TileWidth;
            var tileHeight = CollisionLayer.Map.TileHeight;
            var firstColumn = Mathf.FloorToInt(area.Left / tileWidth);
            var lastColumn = Mathf.CeilToInt(area.Right / tileWidth) - 1;
            var firstRow = Mathf.FloorToInt(area.Top / tileHeight);
            var lastRow = Mathf.CeilToInt(area.Bottom / tileHeight) - 1;
            for (var y = firstRow; y <= lastRow; y++)
            {
                for (var x = firstColumn; x <= lastColumn; x++)
                {
                    var tile = CollisionLayer.GetTile(x, y);
                    if (tile != null)
                        tiles.Add(tile);
                }
            }
            return tiles;
        }

        RectangleF TileBounds(TmxLayerTile tile)
        {
            var map = CollisionLayer.Map;
            return new RectangleF(tile.X * map.TileWidth, tile.Y * map.TileHeight, map.TileWidth, map.TileHeight);
        }
    }
}
