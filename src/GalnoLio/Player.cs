/*
 * Abstract player actor. Subclasses supply input, hit reaction, death, attack and visibility,
 * while this base adds a ShiningComp and a SuperTimer to the entity at Initialize. It answers
 * ground and riding queries through the inherited physics object. Enemy hits and bullet hits both
 * go to the single OnHit hook.
 */
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio
{
    public abstract class Player : BaseActor,IHitabled
    {
        public bool CouldBeHited => couldBeHited;
        protected ShiningComp shiningComp;
        protected SuperTimer hurtTimer;

        protected bool isPauseAnimator;

        protected bool couldBeHited = true;

        public bool GravityEnable { get; set; } = true;

        protected abstract void SetupInput();

        public abstract void OnHit(Entity entity);

        protected abstract void OnInit();
        protected abstract void OnAdd();

        public abstract void ForceDie();

        public abstract void OnAttackTarget(AttackBox attackBox);

        public abstract void ToggleInput(bool flag);

        public abstract void ToggleVisible(bool flag);

       
        public void HitedByEnemy(Enemy enemy)
        {
            OnHit(enemy.Entity);
        }

        public override void Initialize()
        {
            Color originalColor = new Color(0,0,0,0);
            // Both components are added before OnInit, so subclass setup can already use
            // shiningComp and hurtTimer.
            shiningComp = Entity.AddComponent<ShiningComp>(new ShiningComp(originalColor));
            hurtTimer = Entity.AddComponent(new SuperTimer(OnCoolDown));
            OnInit();
        }

        /// <summary>
        /// Handed to hurtTimer as its callback; it clears isHited.
        /// </summary>
        protected virtual void OnCoolDown()
        {
            isHited = false;
        }

        public override void OnAddedToEntity()
        {
            OnAdd();
        }

        public void HitedByBullet(Entity entity)
        {
            OnHit(entity);
        }

        public bool IsOnGround()
        {
            // Without a physics object the player counts as off the ground and riding nothing.
            if (physics == null)
                return false;
            return physics.GroundCheck(1);
        }

        public  bool IsRiding(JumpThru jumpThru )
        {
            if (physics == null)
                return false;
            return physics.IsRiding(jumpThru);
        }

        protected void ShineRed(float during)
        {
            shiningComp.Start(during);
        }

        public virtual void PauseAnimator()
        {
            isPauseAnimator = true;
        }

        public virtual void ResumeAnimator()
        {
            isPauseAnimator = false;
        }
    }
}
