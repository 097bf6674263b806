/*
 * Checks the debug console from the keyboard up, typing into the game window through MonoGame's
 * private text-input method and pressing keys frame by frame, and checks Nez behaviour trees on a
 * small cat model. For each command ConsoleTests puts the game in non-release mode with Escape as
 * the console key, and xUnit's call to Dispose after each test puts release mode back.
 * BehaviorTreeTests ticks trees directly, with no game scene involved.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Nez;
using Nez.AI.BehaviorTrees;
using Nez.Console;
using Xunit;

namespace QualeLia.Tests
{
    public class ConsoleTests : System.IDisposable
    {
        /// <summary>
        /// Closes the console again and puts back the release settings for the tests after this
        /// one; it waits first until the Enter that ran the command no longer counts as a fresh
        /// press, or closing the console would open the pause menu.
        /// </summary>
        public void Dispose()
        {
            TestGame.Step(20);
            if (DebugConsole.Instance.IsOpen)
                TestGame.Press(Keys.Escape);
            GameConfig.IsRelease = true;
            DebugConsole.ConsoleKey = Keys.None;
        }

        /// <summary>Types text into the game window, as the keyboard's text input does.</summary>
        static void Type(string text)
        {
            // TestGame.Start() supplies the window; each character goes to the private
            // OnTextInput, found by reflection, so the console gets the same events real typing
            // raises.
            var window = TestGame.Start().Window;
            var onTextInput = typeof(GameWindow).GetMethod("OnTextInput", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var character in text)
                onTextInput.Invoke(window, new object[] { new TextInputEventArgs(character) });
        }

        /// <summary>
        /// In a non-release game, with the console key GameEntry sets for one, opens the console
        /// in the title hub, types a line and runs it.
        /// </summary>
        static void RunCommand(string line)
        {
            GameConfig.IsRelease = false;
            // Escape is made the console key before the title is entered, so the Escape press
            // after it opens the console and the Enter after typing runs the line.
            DebugConsole.ConsoleKey = Keys.Escape;
            TestGame.EnterTitle(maxCompleteWorld: 1);
            TestGame.Press(Keys.Escape);
            Type(line);
            TestGame.Press(Keys.Enter);
        }

        [Fact]
        public void ATypedCommandRunsItsMethod()
        {
            RunCommand("log_infos");

            Assert.True(DebugConsole.Instance.IsOpen);
            // log_infos must write a line holding the save path, matching DataCenter.SavePath
            // exactly.
            Assert.Contains(DebugConsole.Instance.Lines, line => line == "Save Path: " + DataCenter.SavePath);
        }

        [Fact]
        public void AnUnknownCommandIsAnsweredAsSuch()
        {
            RunCommand("no_such_command");

            // The test expects the not-found reply at index 0 of the console's lines.
            Assert.Equal("Command 'no_such_command' not found!", DebugConsole.Instance.Lines[0]);
        }

        [Fact]
        public void InAReleaseGameTheConsoleKeyOpensNothing()
        {
            // Release mode is on here, as each Dispose leaves it, and with the console key cleared
            // Escape has nothing to open.
            TestGame.Enter(() => new SplashScene());
            DebugConsole.ConsoleKey = Keys.None;

            TestGame.Press(Keys.Escape);

            Assert.False(DebugConsole.Instance.IsOpen);
        }
    }

    public class BehaviorTreeTests
    {
        class Cat
        {
            public bool Hungry = true;
            public string Doing;
        }

        [Fact]
        public void TheReadmeTreeEatsWhenHungryThenNaps()
        {
            var cat = new Cat();
            // The selector tries the eat sequence, gated on Hungry, first and falls back to
            // napping.
            var root = new Selector<Cat>();
            var eat = new Sequence<Cat>();
            eat.AddChild(new ExecuteActionConditional<Cat>(c => c.Hungry ? TaskStatus.Success : TaskStatus.Failure));
            eat.AddChild(new ExecuteAction<Cat>(c => { c.Doing = "eat"; c.Hungry = false; return TaskStatus.Success; }));
            root.AddChild(eat);
            root.AddChild(new ExecuteAction<Cat>(c => { c.Doing = "nap"; return TaskStatus.Success; }));

            // The expected statuses show one child advancing per tick: tick 1 passes the Hungry
            // check and reports Running, tick 2 eats, clears Hungry and succeeds, tick 3 fails the
            // check so the selector moves on with Running, and tick 4 naps and succeeds.
            var statuses = Enumerable.Range(0, 4).Select(_ => root.Tick(cat)).ToArray();

            Assert.Equal(new[] { TaskStatus.Running, TaskStatus.Success, TaskStatus.Running, TaskStatus.Success }, statuses);
            Assert.Equal("nap", cat.Doing);
        }

        [Theory]
        [InlineData("Inverter", TaskStatus.Success, TaskStatus.Failure)]
        [InlineData("Inverter", TaskStatus.Failure, TaskStatus.Success)]
        [InlineData("AlwaysFail", TaskStatus.Success, TaskStatus.Failure)]
        [InlineData("AlwaysSucceed", TaskStatus.Failure, TaskStatus.Success)]
        [InlineData("UntilFail", TaskStatus.Success, TaskStatus.Running)]
        [InlineData("UntilFail", TaskStatus.Failure, TaskStatus.Success)]
        [InlineData("UntilSuccess", TaskStatus.Failure, TaskStatus.Running)]
        [InlineData("UntilSuccess", TaskStatus.Success, TaskStatus.Success)]
        public void DecoratorsMapTheirChildsStatus(string decorator, TaskStatus child, TaskStatus expected)
        {
            // Each decorator is found by its generic name, such as Inverter`1, in Nez's assembly
            // and closed over Cat; its child returns the given status, so one tick shows the
            // mapping, for example UntilFail giving Running while its child succeeds.
            var type = typeof(Inverter<>).Assembly.GetType("Nez.AI.BehaviorTrees." + decorator + "`1").MakeGenericType(typeof(Cat));
            var node = (Decorator<Cat>)System.Activator.CreateInstance(type);
            node.Child = new ExecuteAction<Cat>(_ => child);

            Assert.Equal(expected, node.Tick(new Cat()));
        }
    }
}
