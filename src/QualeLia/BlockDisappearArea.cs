/*
 * Marks rectangular map regions, each with an ID, whose collision tiles can be blown away, and
 * looks them up among the components of the current scene. Disappear reads the "Collision" tile
 * layer of the running LevelScene, collects the tiles under the area's bounds and hands each one
 * to CatHeroLevel.DestroyTileBlockWithExplosion, then plays one explosion sound. The static
 * finders scan every BlockDisappearArea in Core.Scene on each call, matching either by ID, by
 * containment in a given rectangle, or by containment in the current room bounds from RoomManager.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using System;
using System.Collections.Generic;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class BlockDisappearArea : Component
    {
        public readonly int ID;
        /// <summary>
        /// Area in map pixels. Disappear may shrink its width and height by one, and the finders
        /// then test containment against the shrunk value.
        /// </summary>
        Rectangle bounds;

        public BlockDisappearArea(int id, int x, int y, int width, int height)
        {
            ID = id;
            bounds = new Rectangle(x, y, width, height);
        }

        public void Disappear()
        {
            var scene = Core.Scene as LevelScene;
            TmxLayer layer = scene.Level.Map.GetLayer<TmxLayer>("Collision");
            // Tile size in pixels used by the shrink below.
            var tileWidth = 8;

            // When a size is an exact multiple of the tile size, it is reduced by one pixel so the
            // far edge falls inside the last covered tile instead of on the next one. For example,
            // width 16 becomes 15 and spans two 8-pixel columns. The change persists, so a second
            // call sees 15 and leaves it as it is.
            if (bounds.Width % tileWidth == 0)
            {
                bounds.Width--;
            }

            if (bounds.Height % tileWidth == 0)
            {
                bounds.Height--;
            }

            var hero_level = scene.Level as CatHeroLevel;
            var tiles = layer.GetTilesIntersectingBounds(bounds);
            foreach (var tile in tiles)
            {
                hero_level.DestroyTileBlockWithExplosion(tile);
            }
            SoundUtils.PlaySfx("block_explode");
        }

        /// <summary>
        /// Returns the areas lying wholly inside bound; an area that only overlaps it is left out.
        /// The list is empty when nothing matches.
        /// </summary>
        static public List<BlockDisappearArea> FindAreasInBound(Rectangle bound)
        {
            List<BlockDisappearArea> areas = new List<BlockDisappearArea>();
            var result = Core.Scene.FindComponentsOfType<BlockDisappearArea>();

            foreach (var area in result)
            {
                if (bound.Contains(area.bounds))
                {
                    areas.Add(area);
                }
            }
            return areas;
        }

        /// <summary>
        /// Returns the first area with this ID in scene enumeration order, or null; later areas
        /// with the same ID are never reached.
        /// </summary>
        static public BlockDisappearArea Find(int id)
        {
            var result = Core.Scene.FindComponentsOfType<BlockDisappearArea>();

            foreach (var area in result)
            {
                if (area.ID == id)
                    return area;
            }
            return null;
        }

        /// <summary>
        /// Uses the same containment test as FindAreasInBound, against the room bounds RoomManager
        /// currently reports.
        /// </summary>
        static public List<BlockDisappearArea> FindAllInCurrentRoom()
        {
            var bound = RoomManager.Instance.CurrentBound;

            List<BlockDisappearArea> areas = new List<BlockDisappearArea>();
            var result = Core.Scene.FindComponentsOfType<BlockDisappearArea>();

            foreach (var area in result)
            {
                if (bound.Contains(area.bounds))
                    areas.Add(area);
            }

            return areas;
        }

        /// <summary>
        /// Limits the ID search to the current room, so a matching ID elsewhere in the scene is
        /// ignored. Returns null when nothing in the room matches.
        /// </summary>
        static public BlockDisappearArea FindInCurrentRoom(int id)
        {
            var areas = FindAllInCurrentRoom();

            foreach (var item in areas)
            {
                if (item.ID == id)
                    return item;
            }
            return null;
        }
    }
}
