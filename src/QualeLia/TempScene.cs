/*
 * Scene fixed at 320x180, with its scene size equal to its design size. On entry it creates one
 * entity carrying a VideoRenderer. The map path passed to the constructor is stored, but this
 * class does not read it.
 */
using Nez;
using Nez.Textures;
using GalnoLio;

namespace QualeLia
{
    public class TempScene : BaseGameScene
    {
        string mapPath;

        public override int DesignWidth => 320;
        public override int DesignHeight => 180;
        public override int SceneWidth => DesignWidth;
        public override int SceneHeight => DesignHeight;

        public TempScene(string mapPath)
        {
            this.mapPath = mapPath;
        }

        protected override void OnInit()
        {
        }
        protected override void OnEnter()
        {
            var entityVideo = Core.Scene.CreateEntity("video_entity");

            entityVideo.AddComponent(new VideoRenderer());
        }

        protected override void OnExit()
        {
        }
        public override void OnSceneTransitionEnd()
        {
        }
    }
}
