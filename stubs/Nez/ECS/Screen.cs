// Stand-in for Nez (no registry serves it): the window's back buffer size and full-screen state.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez
{
    public static class Screen
    {
        static GraphicsDeviceManager _graphicsManager;

        internal static void Initialize(GraphicsDeviceManager graphicsManager) => _graphicsManager = graphicsManager;

        public static int Width
        {
            get => _graphicsManager.GraphicsDevice?.PresentationParameters.BackBufferWidth ?? PreferredBackBufferWidth;
            set => PreferredBackBufferWidth = value;
        }

        public static int Height
        {
            get => _graphicsManager.GraphicsDevice?.PresentationParameters.BackBufferHeight ?? PreferredBackBufferHeight;
            set => PreferredBackBufferHeight = value;
        }

        public static int PreferredBackBufferWidth
        {
            get => _graphicsManager.PreferredBackBufferWidth;
            set => _graphicsManager.PreferredBackBufferWidth = value;
        }

        public static int PreferredBackBufferHeight
        {
            get => _graphicsManager.PreferredBackBufferHeight;
            set => _graphicsManager.PreferredBackBufferHeight = value;
        }

        public static DisplayMode Monitor => GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;

        public static int MonitorWidth => Monitor.Width;

        public static int MonitorHeight => Monitor.Height;

        public static bool IsFullscreen
        {
            get => _graphicsManager.IsFullScreen;
            set
            {
                _graphicsManager.IsFullScreen = value;
                _graphicsManager.ApplyChanges();
            }
        }

        public static void SetSize(int width, int height)
        {
            _graphicsManager.PreferredBackBufferWidth = width;
            _graphicsManager.PreferredBackBufferHeight = height;
            _graphicsManager.ApplyChanges();
        }
    }
}
