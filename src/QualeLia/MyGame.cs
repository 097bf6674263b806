/*
 * Game core that registers the sequence, time, controller and sound managers when constructed. Its
 * Initialize runs the base setup, starts the SDK service, registers it for global lookup, and
 * opens the splash scene.
 */
using Nez;
using Nez.Sprites;
using GalnoLio;
using GalnoLio.Seq;
using GalnoLio.Steam;
using GalnoLio.Utils;

namespace QualeLia
{
    public class MyGame : Core
    {

        public MyGame(int width = 1280, int height = 720, bool isFullScreen = false, string windowTitle = "Nez",
            string contentDirectory = "Content") : base(width, height, isFullScreen, windowTitle, contentDirectory,true)
        {
            RegisterGlobalManager(new SequenceManager());
            RegisterGlobalManager(new TimeService());
            RegisterGlobalManager(new ControllerService());
            RegisterGlobalManager(new SoundService());
        }

        protected override void Initialize()
        {
            base.Initialize();

            SDKService service = null;
            service = new global::GalnoLio.Steam.SteamService();
            service.Init();
            // Registered so later code, such as the rank popup, can fetch it with
            // GetGlobalManager<SDKService>.
            RegisterGlobalManager(service);

            Scene = new SplashScene();
        }


    }
}
