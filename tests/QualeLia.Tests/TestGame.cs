using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nez;
using QualeLia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QualeLia.Tests
{
    /// <summary>
    /// One MyGame for the whole test run (MonoGame allows one window), started as GameEntry does
    /// and stepped a frame of 1/60 s at a time; keys are held by setting MonoGame's keyboard list.
    /// Saves and the Steam stand-in's store go to a fresh temporary folder.
    /// </summary>
    public static class TestGame
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "qualelia-tests-" + Guid.NewGuid().ToString("N"));
        static readonly MethodInfo DoUpdate = typeof(Game).GetMethod("DoUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly MethodInfo DoDraw = typeof(Game).GetMethod("DoDraw", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly List<Keys> HeldKeys = new List<Keys>();
        static readonly TimeSpan Frame = TimeSpan.FromTicks(166667);
        static TimeSpan total;
        static MyGame game;

        /// <summary>The scene the game started on.</summary>
        public static Scene FirstScene { get; private set; }

        public static MyGame Start()
        {
            if (game != null)
                return game;
            Environment.SetEnvironmentVariable("NEZ_STORAGE_ROOT", Path.Combine(Folder, "storage"));
            Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", Path.Combine(Folder, "steam"));
            // set up as GameEntry.Start does before it runs the game
            game = new MyGame(1280, 720, false, GameConfig.Title);
            Core.ExitOnEscapeKeypress = false;
            Nez.Console.DebugConsole.ConsoleKey = GameConfig.IsRelease ? Keys.None : Keys.Escape;
            game.RunOneFrame();
            FirstScene = Core.Scene;
            typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, HeldKeys);
            return game;
        }

        public static void Step(int frames = 1)
        {
            for (var i = 0; i < frames; i++)
            {
                total += Frame;
                var time = new GameTime(total, Frame);
                DoUpdate.Invoke(game, new object[] { time });
                DoDraw.Invoke(game, new object[] { time });
            }
        }

        /// <summary>Steps until the condition holds; false if it still does not after maxFrames.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                Step();
            }
            return condition();
        }

        /// <summary>Steps until no scene transition is running, so the next scene change is not refused.</summary>
        public static void FinishTransition()
        {
            var transition = typeof(Core).GetField("_sceneTransition", BindingFlags.Instance | BindingFlags.NonPublic);
            StepUntil(() => transition.GetValue(game) == null, 600);
        }

        /// <summary>Makes scene the current scene, as a scene change does, and steps until it is.</summary>
        public static T Enter<T>(Func<T> createScene) where T : Scene
        {
            Start();
            FinishTransition();
            var scene = createScene();
            Core.Scene = scene;
            StepUntil(() => Core.Scene == scene, 10);
            return scene;
        }

        /// <summary>Enters the title hub with a save of this progress.</summary>
        public static TitleScene EnterTitle(int maxCompleteWorld, int enterGameTimes = 1)
        {
            Start();
            var save = DataCenter.Instance.SaveGameData;
            save.MaxCompleteWorld = maxCompleteWorld;
            save.EnterGameTimes = enterGameTimes;
            var title = Enter(() => new TitleScene(ContentUtils.UrlFromLevel("title_scene.tmx")));
            Step();
            return title;
        }

        /// <summary>
        /// Enters a level map as the title's door does (fade out, circle in) and steps on through
        /// the two seconds the circle takes to open and the player's entrance.
        /// </summary>
        public static LevelScene EnterLevel(string mapPath)
        {
            Start();
            FinishTransition();
            GalnoLio.BaseGameScene.EnterSceneFadeOutCircleIn(new LevelScene(mapPath));
            StepUntil(() => Core.Scene is LevelScene level && level.MapPath == mapPath, 600);
            Step(120);
            return (LevelScene)Core.Scene;
        }

        public static void Hold(params Keys[] keys)
        {
            HeldKeys.Clear();
            HeldKeys.AddRange(keys);
        }

        /// <summary>Holds the keys for a few frames, then lets go for one.</summary>
        public static void Press(params Keys[] keys)
        {
            Hold(keys);
            Step(3);
            Hold();
            Step();
        }
    }
}
