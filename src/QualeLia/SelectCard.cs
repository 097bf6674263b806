/*
 * Drives one selectable card, made of two scene entities: the card image and its frame, which
 * SetPosition moves together. Focus and UnFocus swap the frame sprite, and Update shows the lock
 * or unlock texture according to IsUnlock. Commit plays a confirm sound and raises CommitEvent
 * with the card ID, and Destroy removes both entities.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Nez;
using Nez.Sprites;
using Nez.Textures;
using System;
using GalnoLio;
using GalnoLio.Utils;

namespace QualeLia
{
    public class SelectCard
    {
        public readonly Texture2D UnlockTexture2D;
        public readonly Texture2D LockTexture2D;

        private SpriteRenderer target;
        private SpriteRenderer frame;
        public readonly int ID;

        private Sprite unselectedFrame;
        private Sprite selectFrame;

        private Sprite unlockQueenSprite;
        private Sprite lockQueenSprite;


        public bool IsFocus { get; private set; }

        /// <summary>
        /// Changing this has no visible effect until Update is called.
        /// </summary>
        public bool IsUnlock = false;

        public event Action<int> CommitEvent;

        public SelectCard(int id, Texture2D lockTexture2D, Texture2D unlockTexture2D, Action<int> commitCallback)
        {
            unselectedFrame = new Sprite(ContentUtils.LoadUITexture("card_un_select"));
            selectFrame = new Sprite(ContentUtils.LoadUITexture("card_select"));

            LockTexture2D = lockTexture2D;
            UnlockTexture2D = unlockTexture2D;
            IsUnlock = false;

            this.ID = id;
            IsFocus = false;
            this.CommitEvent += commitCallback;

            // The entities are created in whichever scene is current at construction.
            target = Core.Scene.CreateEntity("select_item").AddComponent(new SpriteRenderer(UnlockTexture2D));
            target.RenderLayer = -20;

            frame = Core.Scene.CreateEntity("frame").AddComponent(new SpriteRenderer(unselectedFrame));
            // The frame is on a lower render layer than the card, so Nez draws it in front of the
            // card.
            frame.RenderLayer = -25;
            // Since IsUnlock is false here, this replaces the unlock texture set above with the
            // lock texture.
            Update();
        }

        public void SetPosition(Vector2 position)
        {
            target.Transform.Position = position;
            frame.Transform.Position = position;
        }

        public void Update()
        {
            // Each call builds a new Sprite from the chosen texture.
            if (IsUnlock)
                target.SetSprite(new Sprite(UnlockTexture2D));
            else
                target.SetSprite(new Sprite(LockTexture2D));
        }

        public void Focus()
        {
            IsFocus = true;
            frame.SetSprite(selectFrame);
        }

        public void UnFocus()
        {
            IsFocus = false;
            frame.SetSprite(unselectedFrame);
        }

        public void Commit()
        {
            SoundUtils.PlaySfx("ui_confirm");
            CommitEvent?.Invoke(ID);
        }

        public void Destroy()
        {
            frame.Entity.Destroy();
            target.Entity.Destroy();
        }
    }
}
