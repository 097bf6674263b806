/*
 * Marks an entity with a numeric ID so other code can find it in the active scene and show or hide
 * its sprite animation. Find checks each such component in turn and returns the first one with a
 * matching ID, or null if none matches.
 */
using Nez;
using Nez.Sprites;

namespace QualeLia
{
    public class AnimObject : Component
    {

        public readonly int ID;
        private SpriteAnimator animator;

        public AnimObject(int id)
        {
            ID = id;
        }

        public override void Initialize()
        {
            // The SpriteAnimator must already be on the entity; if it is not, this stays null and
            // ToggleVisible throws.
            animator = Entity.GetComponent<SpriteAnimator>();
        }

        public override void OnAddedToEntity()
        {
        }

        public void ToggleVisible(bool flag)
        {
            animator.Enabled = flag;
        }

        public static AnimObject Find(int id)
        {
            var animObjects = Core.Scene.FindComponentsOfType<AnimObject>();

            foreach (var animObject in animObjects)
            {
                if (animObject.ID == id)
                    return animObject;
            }

            return null;
        }
    }
}
