/*
 * Base class for hittable items that react to only one hit until re-armed. OnHit ignores repeats
 * while IsHited is set, shows the attacker's hit effect, briefly pauses time through TimeService,
 * then hands off to OnHitStart. ResetHited clears the lock and sets IsResetHited for subclasses.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using GalnoLio;

namespace QualeLia
{
    public abstract class CatHeroHitItem : CatHeroItem, IHitabled
    {
        /// <summary>
        /// Read through IHitabled; subclasses set couldBeHited, and ResetHited sets it back to
        /// true.
        /// </summary>
        public bool CouldBeHited => couldBeHited;

        protected bool IsHited = false;
        protected bool IsResetHited = false;
        protected bool ShowAttackEffect = true;
        protected bool couldBeHited = true;
        
        protected CatHeroHitItem()
        {
         
        }

        public void ResetHited()
        {
            couldBeHited = true;
            IsHited = false;
            IsResetHited = true;
        }

        public void OnHit(Entity entity)
        {
            if (IsHited)
                return;
            IsHited = true;

            if(ShowAttackEffect)
            {
                GalnoLio.AttackBox attackBox = entity.GetComponent<GalnoLio.AttackBox>();
                // The null-conditional call covers hitters that carry no AttackBox.
                attackBox?.OnAttackTarget(Entity);
            }            

            TimeService timeService = Core.GetGlobalManager<TimeService>();
            timeService.PauseTime(0.1f, 0.2f);

            OnHitStart(entity);
        }

    
        protected abstract void OnHitStart(Entity entity);
    }
}
