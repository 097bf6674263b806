/*
 * Holds one section of a level: an integer ID and the rectangle used as its collision bounds,
 * readable through Bound.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;

namespace GalnoLio
{
    /// <summary>
    /// Room用于分割Level的单模块
    /// </summary>
    public sealed class Room
    {
        //房间的碰撞包围盒
        private Rectangle bound;

        public int ID;

        public Rectangle Bound => bound;

        public Room(int id, Rectangle bound)
        {
            ID = id;
            this.bound = bound;
        }
    }
}
