/*
 * Component base class for hit targets without physics or a time pause. Initialize and
 * OnAddedToEntity forward to OnInit and OnAdd. The first OnHit shows the attack effect and runs
 * OnHitStart; nothing here clears isHited, so later hits are ignored unless a subclass resets it.
 */
using Nez;
using GalnoLio;

namespace QualeLia
{
    public abstract class CatHeroHitTrigger : Component, IHitabled
    {
        protected bool isHited = false;

        protected bool ShowAttackEffect = true;

        protected CatHeroHitTrigger()
        { }

        public override void Initialize()
        {
            OnInit();
        }

        protected abstract void OnInit();

        public override void OnAddedToEntity()
        {
            OnAdd();
        }

        protected abstract void OnAdd();

        /// <summary>
        /// Always reports hittable; repeat hits are filtered by isHited in OnHit instead.
        /// </summary>
        public bool CouldBeHited => true;

        public void OnHit(Entity entity)
        {
            if (isHited)
                return;
            isHited = true;

            if(ShowAttackEffect)
            {
                GalnoLio.AttackBox attackBox = entity.GetComponent<GalnoLio.AttackBox>();
                attackBox?.OnAttackTarget(Entity);
            }
            OnHitStart(entity);
        }

        protected abstract void OnHitStart(Entity entity);
    }
}
