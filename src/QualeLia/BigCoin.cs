/*
 * A large coin that opens the first time it is hit. It blocks further hits, marks itself unlocked,
 * plays Open and a pickup sound, and then invokes OnHitEvent.
 */
using System;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using GalnoLio;
using static GalnoLio.Actor;
using GalnoLio.Utils;

namespace QualeLia
{
    public class BigCoin : CatHeroHitItem
    {
        /// <summary>
        /// A plain delegate field, so a listener assigned with = replaces any earlier one.
        /// </summary>
        public Action OnHitEvent;

        public bool IsUnlock { get; set; }

        protected override void OnInit()
        {
            var width = 24;
            var idleTextures = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("big_coin_idle"), width, width);
            var openTextures = Sprite.SpritesFromAtlas(ContentUtils.LoadItemTexture("big_coin_open"), width, width);
            animator.AddAnimation("Idle", idleTextures.ToArray(), 10);
            animator.AddAnimation("Open", openTextures.ToArray(), 10);
        }

        protected override void OnAdd()
        {
            IsUnlock = false;
            animator.Play("Idle");
        }

        protected override void OnHitStart(Entity entity)
        {
            // Clearing this first keeps a second hit from repeating the unlock and the event.
            couldBeHited = false;
            IsUnlock = true;
            animator.Play("Open");
            SoundUtils.PlaySfx("big_coin_pickup");
            OnHitEvent?.Invoke();
        }
    }
}
