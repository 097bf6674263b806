/*
 * Reads Tiled map objects as a centre point, an origin-centred bounds rectangle, and an integer ID
 * property.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Tiled;

namespace GalnoLio.Utils
{
    public static class TmxObjectExt
    {
        public static Vector2 GetCenter(this TmxObject tmxObject)
        {
            // X and Y are the object's top-left corner, so adding half the size gives the centre.
            var x = tmxObject.X + tmxObject.Width / 2f;
            var y = tmxObject.Y + tmxObject.Height / 2f;
            return new Vector2(x, y);
        }
        
        public static Rectangle GetBounds(this TmxObject tmxObject)
        {
            // The rectangle is centred on (0,0), ignoring the object's position, so it can serve
            // as a local collider shape; the result is converted to an integer Rectangle.
            return (Rectangle)new RectangleF(-tmxObject.Width / 2f, -tmxObject.Height / 2f, tmxObject.Width,
                tmxObject.Height);
        }
        
        public static int GetId(this TmxObject tmxObject)
        {
            var id = 0;
            if (tmxObject.Properties != null && tmxObject.Properties.ContainsKey("ID"))
                id = int.Parse(tmxObject.Properties["ID"]);
            return id;
        }
    }
}
