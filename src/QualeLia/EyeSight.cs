/*
 * Detection box hanging from an origin point. Bound centres a Width-wide rectangle horizontally on
 * Origin and extends it Height pixels from Origin.Y in positive Y. CheckIsInEyeSight tests a point
 * against that rectangle, and DebugRender draws it.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;
using System;
using GalnoLio;

namespace QualeLia
{
    /// <summary>
    /// 视野
    /// </summary>
    public class EyeSight
    {
        /// <summary>
        /// 是否已经探测到玩家了
        /// </summary>
        public bool Entered { get; set; }

        public Vector2 Origin { get; set; }

        public int Width { get; set; }

        public int OriginWidth { get; set; }

        public int Height { get; set; }

        public EyeSight(Enemy enemy,Vector2 origin)
        {
            Origin = origin;
        }

        public EyeSight(Vector2 origin,int width,int height)
        {
            Origin = origin;
            Width = width;
            Height = height;
        }

        public RectangleF Bound
        {
            get
            {
                // -1 * Width / 2 uses integer division that truncates toward zero. Origin
                // (100,50), Width 40 and Height 30 give x 80, y 50 and a 40×30 box; Width 41 still
                // offsets by 20.
                var rect = new RectangleF(Origin.X + (-1 * Width / 2), // x
                                            Origin.Y,                 // y
                                            Width,                  // width
                                            Height);                 // height
                return rect;
            }
        }
        
        /// <summary>
        /// Bound is rebuilt on every call, so changes to Origin or size take effect at once.
        /// </summary>
        public bool CheckIsInEyeSight(Vector2 position)
        {
            if (Bound.Contains(position))
                return true;

            return false;
        }

        public void DebugRender(Batcher batcher)
        {
            batcher.DrawHollowRect(Bound, Color.YellowGreen);
        }
    }
}
