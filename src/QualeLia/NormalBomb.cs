/*
 * A bomb that spawns the standard bomb explosion and handles landing by the flag given at
 * construction. True switches straight to the explosion state, and false to the shine state.
 */
using Microsoft.Xna.Framework;
using GalnoLio.Utils;

namespace QualeLia
{
    public class NormalBomb : Bomb
    {
        private bool explodeOnLanding;

        public NormalBomb(int facing, bool explodeOnLanding) : base(facing)
        {
            this.explodeOnLanding = explodeOnLanding;
        }

        protected override void CreateExplosion(Vector2 position)
        {
            EntityUtils.CreateBombExplosion(position, 15);
        }

        protected override void LandingOnFloor()
        {
            if (explodeOnLanding)
                ChangeState(State.Explosion);
            else
                ChangeState(State.Shine);
        }
    }
}
