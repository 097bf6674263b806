/*
 * Keeps ground and landing flags for one BaseActor. CheckOnGround refreshes onGround from the
 * actor's Physics.GroundCheck at its default one-pixel distance. StartLanding and StopLanding
 * toggle the landing flag, which nothing here sets by itself.
 */
using Microsoft.Xna.Framework;

namespace GalnoLio {
    /// <summary>
    /// 为了支持多物理身体
    /// </summary>
    public class ActorAttr {
        protected bool onGround;

        protected BaseActor actor;
        protected bool lastGround = true;
        protected bool isLanding = false;
        public ActorAttr(BaseActor actor) {
            this.actor = actor;
        }

        public bool IsLastGround => lastGround;

        public bool IsOnGround => onGround;

        public bool IsLanding => isLanding;

        public void StartLanding() {
            isLanding = true;
        }

        public void StopLanding() {
            isLanding = false;
        }

        public virtual bool CheckOnGround() {
            onGround = actor.Physics.GroundCheck();
            return onGround;
        }
    }
}
