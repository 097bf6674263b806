using System;
using System.Collections.Generic;
using System.Globalization;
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

        /// <summary>Walks the cat with the arrow keys to about x (or until it goes through a door); false if it never gets there.</summary>
        public static bool WalkTo(float x)
        {
            var reached = StepUntil(() =>
            {
                if (GalnoLio.GameScene.Player == null)
                    return true;
                var dx = x - GalnoLio.GameScene.Player.Entity.Position.X;
                Hold(dx > 0 ? Keys.Right : Keys.Left);
                return Math.Abs(dx) < 3;
            }, 900);
            Hold();
            Step();
            return reached;
        }

        /// <summary>A blow as the cat's sword deals it: an attack box of the player's on the target.</summary>
        public static void Strike(Entity target)
        {
            var box = Core.Scene.CreateEntity("attackBox", target.GetComponent<Collider>().Bounds.Center);
            var collider = box.AddComponent(new BoxCollider(8, 8));
            collider.IsTrigger = true;
            Flags.SetFlagExclusive(ref collider.PhysicsLayer, LayerMaskUtils.GetLayerMask(GalnoLio.LayerMask.HeroAtkBox));
            Flags.SetFlagExclusive(ref collider.CollidesWithLayers, LayerMaskUtils.GetLayerMask(GalnoLio.LayerMask.AtkTrigger));
            box.AddComponent(new GalnoLio.AttackBox(GalnoLio.GameScene.Player.Entity, 1) { During = 0.1f });
            Step(8);
        }

        /// <summary>Strikes the target each time it can be hit, until done; false if it never is.</summary>
        public static bool StrikeUntil(Func<Entity> target, Func<bool> done, int maxBlows = 40)
        {
            for (var i = 0; i < maxBlows && !done(); i++)
            {
                if (target() is Entity t && t.GetComponent<Collider>().Enabled)
                {
                    Strike(t);
                    if (!done())
                        Step(32); // past the enemies' 0.6 s hit cooldown
                }
                else
                    Step(10);
            }
            return done();
        }

        /// <summary>Runs the action where the culture writes 2,5 for 2.5, then puts the culture back.</summary>
        public static void UnderCommaDecimalCulture(Action action)
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                action();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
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
