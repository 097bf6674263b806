/*
 * Abstract base component holding an actor's shared game state. It stores hit points (starting at
 * 1), a velocity whose axes SpeedX and SpeedY edit in place, and a facing of 1 by default. It also
 * holds a hit flag and the Actor physics body that subclasses assign.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Tiled;
using GalnoLio.Utils;

namespace GalnoLio {
    public abstract class BaseActor : Component {
        public int HP => hp;
        private Vector2 speed;//跳跃的速度

        public Vector2 Speed => speed;

        public float SpeedX {
            get => speed.X;
            set {
                speed.X = value;
            }
        }

        public float SpeedY {
            get => speed.Y;
            set {
                speed.Y = value;
            }
        }

        public int Facing {
            get => facing;
            set => facing = value;
        }

        protected Actor physics;
        public Actor Physics => physics;

        protected bool isHited;
        public void SetHp(int targetHP) {
            hp = targetHP;
        }
        protected int hp = 1;
        private int facing = 1;

        protected BaseActor() {
        }
    }
}
