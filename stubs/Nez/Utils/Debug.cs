// Stand-in for Nez (no registry serves it): debug logging, checks, and the storage root folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;

namespace Nez
{
    public static class Debug
    {
        struct TimedLine
        {
            public Vector2 Start, End;
            public Color Color;
            public float Until;
        }

        static readonly List<TimedLine> _lines = new List<TimedLine>();

        [Conditional("DEBUG")]
        public static void Log(string format, params object[] args) => System.Console.WriteLine(args.Length == 0 ? format : string.Format(format, args));

        [Conditional("DEBUG")]
        public static void ErrorIf(bool condition, string format, params object[] args)
        {
            if (condition)
                Log("Error: " + format, args);
        }

        /// <summary>A line drawn for a while when debug rendering is on.</summary>
        [Conditional("DEBUG")]
        public static void DrawLine(Vector2 start, Vector2 end, Color color, float duration = 0f) =>
            _lines.Add(new TimedLine { Start = start, End = end, Color = color, Until = Time.TotalTime + duration });

        internal static void Render(Batcher batcher)
        {
            _lines.RemoveAll(l => l.Until < Time.TotalTime);
            foreach (var line in _lines)
                batcher.DrawLine(line.Start, line.End, line.Color);
        }
    }

    public static class Storage
    {
        /// <summary>The folder the game keeps its saves and logs in, made if missing.</summary>
        public static string GetStorageRoot()
        {
            var root = Environment.GetEnvironmentVariable("NEZ_STORAGE_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    AppDomain.CurrentDomain.FriendlyName);
            Directory.CreateDirectory(root);
            return root;
        }
    }
}
