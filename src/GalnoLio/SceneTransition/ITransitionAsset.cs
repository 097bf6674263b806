using System.Collections;
using Nez;

namespace GalnoLio.SceneTransition
{
    /// <summary>
    /// One half of a LevelInOutTransition: the look that covers the old scene, or the one that
    /// uncovers the new scene. The transition calls Init, Start, runs Tick as a coroutine, then
    /// End, and Unload once the whole change is over; PreRender and Render run every frame the
    /// asset is showing.
    /// </summary>
    public abstract class ITransitionAsset
    {
        /// <summary>The transition running this asset, set before Init.</summary>
        public Nez.SceneTransition sceneTransition;

        public virtual void Init()
        {
        }

        public virtual void Start()
        {
        }

        /// <summary>Runs the effect; isReverse is true for the half that uncovers the new scene.</summary>
        public abstract IEnumerator Tick(bool isReverse);

        public virtual void End()
        {
        }

        public virtual void Unload()
        {
        }

        public virtual void PreRender(Batcher batcher)
        {
        }

        public abstract void Render(Batcher batcher);
    }
}
