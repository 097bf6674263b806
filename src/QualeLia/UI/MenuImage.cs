/*
 * Wraps a UI image that swaps between a focused and an unfocused texture, starting unfocused.
 * Commit runs the callback given at construction along with any other CommitEvent subscribers.
 * Menu reads IsFocus to find the selected item.
 */
using System;
using Nez;
using Nez.UI;

namespace QualeLia.UI
{
    public sealed class MenuImage
    {
        private readonly IDrawable unfocusDrawable;
        private readonly IDrawable focusDrawable;
        private Image target;

        public event Action CommitEvent;

        public Image Image
        {
            get { return target; }
        }

        public bool IsFocus
        {
            get;
            private set;
        }

        public MenuImage(string focusPath, string unFocusPath, Action commitCallback)
        {
            // Both textures are loaded through the global content manager.
            focusDrawable = new SpriteDrawable(Core.Content.LoadTexture(focusPath, false));
            unfocusDrawable = new SpriteDrawable(Core.Content.LoadTexture(unFocusPath, false));
            target = new Image(unfocusDrawable);
            IsFocus = false;
            CommitEvent += commitCallback;
        }

        public void Focus()
        {
            IsFocus = true;
            target.SetDrawable(focusDrawable);
        }

        public void UnFocus()
        {
            IsFocus = false;
            target.SetDrawable(unfocusDrawable);
        }

        public void Commit()
        {
            CommitEvent?.Invoke();
        }
    }
}
