/*
 * Holds global game switches and starts the game. Start hooks a logger for unhandled exceptions,
 * builds a 1280x720 window with a title chosen by language, and sets frame timing and the
 * debug-console key from the config flags. It then runs the game unless the launch check rejects
 * it.
 */
using System;
using GalnoLio.Utils;

namespace QualeLia
{
    public static class GameConfig
    {
        public static string GameVersion => "1.4";

        public static string Title
        {
            get
            {
                if (GalnoLio.ExtraUtils.IsChinese)
                    return "吃喵一剑";
                else
                    return "Cat Warrior";
            }
        }

        public static bool IsInvincible = false;

        public static bool ShowUI = true;

        public static bool IsDebug = false;

        public static bool HideCollisionLayerWhenNoDebug = true;

        public static bool IsRelease = true;

        public static bool FullScreenAsStart = true;

        public static bool ShouldFromSteam = true;

        public static bool MusicMute = false;

        public static bool SfxMute = false;

    }

    class GameEntry
    {
        /// <summary>
        /// Four Windows platform IDs count as Windows; any other platform, Unix included, does not.
        /// </summary>
        private static bool IsWindowsPlatform()
        {
            PlatformID current = Environment.OSVersion.Platform;
            switch (current)
            {
                case PlatformID.Win32NT:
                case PlatformID.Win32S:
                case PlatformID.Win32Windows:
                case PlatformID.WinCE:
                    return true;
            }
            return false;
        }

        public void Start(string[] args)
        {
            AppDomain currentDomain = null;
            currentDomain = AppDomain.CurrentDomain;
            // Hooked before the game is constructed, so failures during construction and the run
            // loop are also written to the log file.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(GlobalUnhandledExceptionHandler);
            var myGame = new MyGame(1280, 720, false, GameConfig.Title);
            Nez.Core.DebugRenderEnabled = GameConfig.IsDebug;
            myGame.IsMouseVisible = false;
            Nez.Core.ExitOnEscapeKeypress = false; //關閉直接按 Esc 就直接關閉整個遊戲的模式
            if (!GameConfig.IsRelease)
            {
                Nez.Console.DebugConsole.ConsoleKey = Microsoft.Xna.Framework.Input.Keys.Escape;
            }
            else
            {
                Nez.Console.DebugConsole.ConsoleKey = Microsoft.Xna.Framework.Input.Keys.None;
            }

            myGame.IsFixedTimeStep = true;
            // TimeSpan ticks are 100 ns each, so 166667 ticks is about 16.67 ms, one frame at 60
            // updates per second.
            myGame.TargetElapsedTime = new TimeSpan(166667);
            // While the window is unfocused, each loop sleeps 20 ms.
            myGame.InactiveSleepTime = TimeSpan.FromSeconds(0.020);
            // With the launch check on, a run on Windows needs the expected launcher token as its
            // first argument. Without it, Start returns and the game never runs. Other platforms
            // skip the check.
            if (GameConfig.ShouldFromSteam)
            {
                var canRun = true;
                if (IsWindowsPlatform())
                {
                    if (args.Length == 0 || !args[0].Equals("steam"))
                    {
                        canRun = false;
                    }
                }

                if (canRun)
                    myGame.Run();
            }
            else
            {
                myGame.Run();
            }


        }

        private static void GlobalUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = null;
            // for handling non-UI thread exceptions
            ex = (Exception)e.ExceptionObject;
            Logger.LogToFile(ex.Message + "\n" + ex.StackTrace);
        }
    }
}
