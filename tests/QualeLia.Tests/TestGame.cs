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
        static readonly List<Keys> HeldKeys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        static readonly TimeSpan Frame = TimeSpan.FromTicks(166667);
        static TimeSpan total;
        static MyGame game;

        public static MyGame Start()
        {
            if (game != null)
                return game;
            Environment.SetEnvironmentVariable("NEZ_STORAGE_ROOT", Path.Combine(Folder, "storage"));
            Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", Path.Combine(Folder, "steam"));
            game = new MyGame(1280, 720, false, GameConfig.Title);
            game.RunOneFrame();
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
