using System;
using System.Collections;
using Nez;

namespace GalnoLio.SceneTransition
{
    /// <summary>
    /// Covers the old scene with one asset, loads the new scene, then uncovers it with another.
    /// OnLevelInStartEvent fires as the new scene starts to show, OnLevelInEndEvent once it is
    /// fully shown.
    /// </summary>
    public class LevelInOutTransition : Nez.SceneTransition
    {
        private ITransitionAsset outAsset;
        private ITransitionAsset inAsset;
        // The asset drawn now: the out asset until the in asset has started.
        private ITransitionAsset currentAsset;

        public event Action OnLevelInStartEvent;
        public event Action OnLevelInEndEvent;

        public LevelInOutTransition(Func<Scene> sceneLoadAction, ITransitionAsset outAsset, ITransitionAsset inAsset)
            : base(sceneLoadAction, true)
        {
            this.outAsset = outAsset;
            this.inAsset = inAsset;
            currentAsset = outAsset;
        }

        public override IEnumerator OnBeginTransition()
        {
            outAsset.sceneTransition = this;
            outAsset.Init();
            outAsset.Start();
            yield return Core.StartCoroutine(outAsset.Tick(false));
            outAsset.End();

            yield return Core.StartCoroutine(LoadNextScene());

            // The in asset starts only now, as it looks at the new scene.
            inAsset.sceneTransition = this;
            inAsset.Init();
            inAsset.Start();
            currentAsset = inAsset;
            OnLevelInStartEvent?.Invoke();
            yield return Core.StartCoroutine(inAsset.Tick(true));
            inAsset.End();
            OnLevelInEndEvent?.Invoke();

            TransitionComplete();
        }

        protected override void TransitionComplete()
        {
            base.TransitionComplete();
            outAsset.Unload();
            inAsset.Unload();
        }

        public override void PreRender(Batcher batcher)
        {
            currentAsset.PreRender(batcher);
        }

        public override void Render(Batcher batcher)
        {
            currentAsset.Render(batcher);
        }
    }
}
