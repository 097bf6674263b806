// Stand-in for Nez (no registry serves it): an in-game console that runs [Command] methods by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nez.BitmapFonts;

namespace Nez.Console
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public readonly string Name;
        public readonly string Help;

        public CommandAttribute(string name, string help)
        {
            Name = name;
            Help = help;
        }
    }

    public class DebugConsole
    {
        public static DebugConsole Instance { get; } = new DebugConsole();
        /// <summary>The key that opens and closes the console; Keys.None keeps it shut.</summary>
        public static Keys ConsoleKey = Keys.OemTilde;
        const int MaxLines = 12;

        public bool IsOpen { get; private set; }
        readonly List<string> _lines = new List<string>();
        Dictionary<string, MethodInfo> _commands;
        string _input = "";

        public IReadOnlyList<string> Lines => _lines;

        public void Log(string text)
        {
            foreach (var line in text.Split('\n'))
                _lines.Insert(0, line);
            if (_lines.Count > 100)
                _lines.RemoveRange(100, _lines.Count - 100);
        }

        /// <summary>
        /// Only the toggle key, Enter and Backspace are read here, unlike Nez's console, which also
        /// steps through earlier commands with the arrow keys and completes command names with Tab.
        /// </summary>
        internal void Update()
        {
            if (ConsoleKey != Keys.None && Input.IsKeyPressed(ConsoleKey))
            {
                IsOpen = !IsOpen;
                _input = "";
                return;
            }
            if (!IsOpen)
                return;
            if (Input.IsKeyPressed(Keys.Enter))
            {
                if (_input.Trim().Length > 0)
                    ExecuteCommand(_input);
                _input = "";
            }
            else if (Input.IsKeyPressed(Keys.Back) && _input.Length > 0)
            {
                _input = _input.Substring(0, _input.Length - 1);
            }
        }

        /// <summary>Typed characters reach the console while it is open.</summary>
        internal void HandleTextInput(char character)
        {
            if (IsOpen && !char.IsControl(character))
                _input += character;
        }

        /// <summary>Runs "name arg arg ...": the [Command] method of that name, with its arguments converted.</summary>
        public void ExecuteCommand(string line)
        {
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var name = parts[0].ToLowerInvariant();
            Log("> " + line.Trim());
            _commands ??= FindCommands();
            if (!_commands.TryGetValue(name, out var method))
            {
                Log($"Command '{name}' not found!");
                return;
            }
            try
            {
                var parameters = method.GetParameters();
                var args = new object[parameters.Length];
                for (var i = 0; i < parameters.Length; i++)
                {
                    args[i] = i + 1 < parts.Length
                        ? Convert.ChangeType(parts[i + 1], parameters[i].ParameterType, CultureInfo.InvariantCulture)
                        : parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
                }
                method.Invoke(null, args);
            }
            catch (Exception e)
            {
                var error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Log("Error: " + error.Message);
            }
        }

        static Dictionary<string, MethodInfo> FindCommands()
        {
            var commands = new Dictionary<string, MethodInfo>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    try
                    {
                        foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            var attribute = method.GetCustomAttribute<CommandAttribute>();
                            if (attribute != null)
                                commands[attribute.Name.ToLowerInvariant()] = method;
                        }
                    }
                    catch (TypeLoadException)
                    {
                        // a type whose members cannot be loaded holds no commands we can run
                    }
                }
            }
            return commands;
        }

        internal void Render()
        {
            if (!IsOpen)
                return;
            var font = BitmapFontLoader.DefaultFont;
            var batcher = Graphics.Instance.Batcher;
            var lineHeight = font.LineHeight;
            var height = (MaxLines + 1) * lineHeight + 8;
            Core.GraphicsDevice.SetRenderTarget(null);
            batcher.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, null,
                Matrix.CreateScale(2f));
            var width = Screen.Width / 2f;
            batcher.DrawRect(new RectangleF(0, 0, width, height), new Color(0, 0, 0, 200));
            font.DrawInto(batcher, "> " + _input + "_", new Vector2(4, height - lineHeight - 4), Color.White, 1f);
            for (var i = 0; i < Math.Min(MaxLines, _lines.Count); i++)
                font.DrawInto(batcher, _lines[i], new Vector2(4, height - (i + 2) * lineHeight - 4), Color.LightGray, 1f);
            batcher.End();
        }
    }
}
