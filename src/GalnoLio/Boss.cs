/*
 * Abstract Enemy subclass for bosses that only passes its id on to Enemy.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.BitmapFonts;
using Nez.Sprites;
using GalnoLio.Seq;
using GalnoLio.Utils;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace GalnoLio {
    public abstract class Boss : Enemy {
        protected Boss(int id) : base(id) { }
    }
}
