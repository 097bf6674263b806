/*
 * Removes the collision tiles inside a rectangle one column or one row at a time, counted in
 * frames. StartDisappear turns the pixel bounds into a start and an end tile index on 8-pixel
 * cells. Update then calls Disappear every Step frames. Each Disappear destroys the tiles on the
 * current index and moves the cursor one step toward the end. The process stops when the cursor
 * reaches the end or a step finds no tiles. Static helpers look up areas in the scene by ID or by
 * a containing rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Effect;
using GalnoLio.Utils;

namespace QualeLia
{
    public class StepDisappearArea : Component, IUpdatable
    {
        private int count;
        private bool isDisappearing = false;
        public readonly int ID;
        private bool isVertical;
        private bool isHorizontal;
        /// <summary>
        /// Vertical and horizontal are kept opposite: setting either one sets the other to its
        /// negation.
        /// </summary>
        public bool IsVertical
        {
            get => isVertical;
            set
            {
                isVertical = value;
                isHorizontal = !value;
            }
        }

        public bool IsHorizontal
        {
            get => isHorizontal;
            set
            {
                isHorizontal = value; 
                isVertical = !value;
            }
        }

        /// <summary>
        /// Number of frames between steps. A value of 0 would make the modulo in Update throw
        /// DivideByZeroException.
        /// </summary>
        public int Step = 10;

        private Rectangle bounds;
        public StepDisappearArea(int id, int x, int y, int width, int height)
        {
            this.ID = id;
            IsHorizontal = true;
            bounds = new Rectangle(x, y, width, height);
        }
        
        public override void OnAddedToEntity()
        {
            isDisappearing = false;
        }
        
        /// <summary>
        /// left is the current tile index and right the stop index. Horizontal, dir 1, with x = 16
        /// and width = 32 gives left 2 and right 6, so columns 2 to 5 go from left to right. Dir -1
        /// gives left 5 and right 1, so columns 5 down to 2. Vertical dir 1 runs from the bottom
        /// row up, and dir -1 from the top down. Any other dir keeps the previous left and right.
        /// </summary>
        public void StartDisappear(int dir = 1)
        {
            // Resetting the frame counter makes the first step come Step frames after the start.
            count = 0;

            if (IsHorizontal)
            {
                if (dir == 1)
                {
                    left = bounds.Left / CellWidth;
                    right = bounds.Right / CellWidth;
                }
                else if (dir == -1)
                {
                    left = bounds.Right / CellWidth - 1;
                    right = bounds.Left / CellWidth - 1;
                }
            }
            else
            {
                if (dir == 1)
                {
                    left = bounds.Bottom / CellWidth - 1;
                    right = bounds.Top / CellWidth - 1;
                }
                else if (dir == -1)
                {
                    left = bounds.Top / CellWidth;
                    right = bounds.Bottom / CellWidth;
                }
            }

            isDisappearing = true;
        }

        public void StopDisappear()
        {
            isDisappearing = false;
        }

        /// <summary>
        /// Tile size in pixels, used to convert the bounds into tile indices.
        /// </summary>
        private static int CellWidth = 8;
        
        private int left;
        private int right;
        private void Disappear()
        {
            var scene = (LevelScene)Core.Scene;
            var level = (CatHeroLevel)scene.Level;
            var collisionLayer = scene.Level.Map.GetLayer<TmxLayer>("Collision");
            // Tiles come from the level's Collision layer, filtered to those that intersect the
            // bounds.
            var tiles = collisionLayer.GetTilesIntersectingBounds(bounds);
            
            var breakTileCount = 0;

            foreach (var item in tiles)
            {
                if (IsHorizontal)
                {
                    // Only tiles on the cursor column are destroyed; the vertical branch compares
                    // rows instead.
                    if (item.X == left)
                    {
                        breakTileCount++;
                        level.DestroyTileBlockWithExplosion(item);
                    }
                }
                else
                {
                    if (item.Y == left)
                    {
                        breakTileCount++;
                        level.DestroyTileBlockWithExplosion(item);
                    }
                }
            }

            // Sound and vibration play once per step, not once per tile.
            if (breakTileCount > 0)
            {
                SoundUtils.PlaySfx("block_explode", true);
                PadVibrateUtils.VibrateSmall();
                // The cursor moves one index toward right in either direction and stops on
                // reaching it.
                if (left > right)
                {
                    left--;
                }
                else if(left < right)
                {
                    left++;
                }

                if (left == right)
                {
                    StopDisappear();
                }
            }
            else
            {
                // A step that finds no tiles ends the process, for example when that line was
                // already destroyed.
                StopDisappear();
            }
            
            
        }

        public static List<StepDisappearArea> FindAreasInBound(Rectangle bound)
        {
            var result = new List<StepDisappearArea>();
            var all = Core.Scene.FindComponentsOfType<StepDisappearArea>();
            foreach (var area in all)
            {
                // Only areas that lie fully inside the given rectangle are returned, not those
                // that merely overlap it.
                if (bound.Contains(area.bounds))
                {
                    result.Add(area);
                }
            }

            return result;
        }

        public static StepDisappearArea Find(int id)
        {
            var all = Core.Scene.FindComponentsOfType<StepDisappearArea>();
            foreach (var area in all)
            {
                // The first area with a matching ID is returned, or null when none matches.
                if (area.ID == id) return area;
            }
            return null;
        }
        
        public void Update()
        {
            if (!isDisappearing) return;
            // While the time scale rounds to 0 (0.5 or less), the count is held, so no steps
            // happen.
            if (Mathf.RoundToInt(Time.TimeScale) == 0) return;

            count++;
            // This counts frames, not time, so Step 10 at 60 frames per second gives a step about
            // every 1/6 second.
            if (count % Step == 0)
            {
                count = 0;
                Disappear();
            }
        }
    }
}
