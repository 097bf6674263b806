/*
 * A lever that, on its first hit, opens every StrangeDoor in the current scene and swaps to its
 * unlocked sprite; later hits do nothing.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Textures;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class LevelTurner : CatHeroHitItem
    {
        private bool isUnlock = false;
        private Sprite lockSprite;
        private Sprite unlockSprite;


        protected override void OnInit()
        {
            isUnlock = false;
            lockSprite = new Sprite(ContentUtils.LoadItemTexture("lever_turner_lock"));
            unlockSprite = new Sprite(ContentUtils.LoadItemTexture("lever_turner_unlock"));
            animator.Sprite = lockSprite;
        }

        protected override void OnAdd()
        {
            
        }

        public override void OnAddedToEntity()
        {
        }

        private void UpdateSprite()
        {
            if (isUnlock)
                animator.Sprite = unlockSprite;
            else
                animator.Sprite = lockSprite;
        }

        protected override void OnHitStart(Entity entity)
        {
            // Once unlocked the lever stays unlocked, so doors are opened only on the first hit.
            if (isUnlock)
                return;

            // Doors are looked up at hit time, so any StrangeDoor present in the scene when the
            // lever is struck is opened.
            var list = Core.Scene.FindComponentsOfType<StrangeDoor>();
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    item.Open();
                }
            }

            isUnlock = true;
            UpdateSprite();
        }
    }
}
