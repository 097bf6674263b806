// Stand-in for Nez (no registry serves it): a BMFont bitmap font, its glyphs and its text-format loader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Nez.BitmapFonts
{
    /// <summary>Where one character sits on a font page and how it is placed on the line.</summary>
    public class BitmapFontRegion
    {
        public int Page;
        public Rectangle SourceRect;
        public int XOffset, YOffset, XAdvance;
    }

    public class BitmapFont : IDisposable
    {
        /// <summary>Distance in pixels from one line of text to the next.</summary>
        public readonly int LineHeight;
        public readonly Texture2D[] Pages;
        readonly Dictionary<int, BitmapFontRegion> _regions;
        readonly Dictionary<(int, int), int> _kernings;

        public BitmapFont(int lineHeight, Texture2D[] pages, Dictionary<int, BitmapFontRegion> regions, Dictionary<(int, int), int> kernings)
        {
            LineHeight = lineHeight;
            Pages = pages;
            _regions = regions;
            _kernings = kernings;
        }

        /// <summary>Width of the widest line and height of all lines, unscaled; characters the font lacks count for nothing.</summary>
        public Vector2 MeasureString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Vector2.Zero;
            float width = 0, lineWidth = 0;
            var lines = 1;
            var previous = -1;
            foreach (var c in text)
            {
                if (c == '\r')
                    continue;
                if (c == '\n')
                {
                    lines++;
                    lineWidth = 0;
                    previous = -1;
                    continue;
                }
                if (!_regions.TryGetValue(c, out var region))
                    continue;
                lineWidth += Kerning(previous, c) + region.XAdvance;
                previous = c;
                width = Math.Max(width, lineWidth);
            }
            return new Vector2(width, lines * LineHeight);
        }

        /// <summary>Draws the text with its top-left corner at position; each '\n' starts a new line.</summary>
        public void DrawInto(Batcher batcher, string text, Vector2 position, Color color, float scale)
        {
            if (string.IsNullOrEmpty(text))
                return;
            float x = 0, y = 0;
            var previous = -1;
            foreach (var c in text)
            {
                if (c == '\r')
                    continue;
                if (c == '\n')
                {
                    x = 0;
                    y += LineHeight;
                    previous = -1;
                    continue;
                }
                if (!_regions.TryGetValue(c, out var region))
                    continue;
                x += Kerning(previous, c);
                var at = position + new Vector2(x + region.XOffset, y + region.YOffset) * scale;
                batcher.Draw(Pages[region.Page], at, region.SourceRect, color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                x += region.XAdvance;
                previous = c;
            }
        }

        int Kerning(int first, int second) =>
            first >= 0 && _kernings.TryGetValue((first, second), out var amount) ? amount : 0;

        public void Dispose()
        {
            foreach (var page in Pages)
                page?.Dispose();
        }
    }

    public static class BitmapFontLoader
    {
        /// <summary>The font file Nez's default font is read from; the game loads it by this name too.</summary>
        public const string DefaultFontPath = "Content/Font/NezDefaultBMFont.fnt";

        static BitmapFont _defaultFont;

        /// <summary>The font used where none is given, loaded once through Core.Content.</summary>
        public static BitmapFont DefaultFont => _defaultFont ??= Core.Content.LoadBitmapFont(DefaultFontPath);

        /// <summary>Reads a BMFont text file (.fnt) and the page images it names, found beside it.</summary>
        public static BitmapFont Load(string fullPath)
        {
            var directory = Path.GetDirectoryName(fullPath) ?? "";
            var lineHeight = 0;
            var pageFiles = new Dictionary<int, string>();
            var regions = new Dictionary<int, BitmapFontRegion>();
            var kernings = new Dictionary<(int, int), int>();

            foreach (var line in File.ReadAllLines(fullPath))
            {
                var tag = ReadTag(line, out var values);
                switch (tag)
                {
                    case "common":
                        lineHeight = Int(values, "lineHeight");
                        break;
                    case "page":
                        pageFiles[Int(values, "id")] = values["file"];
                        break;
                    case "char":
                        regions[Int(values, "id")] = new BitmapFontRegion
                        {
                            Page = Int(values, "page"),
                            SourceRect = new Rectangle(Int(values, "x"), Int(values, "y"), Int(values, "width"), Int(values, "height")),
                            XOffset = Int(values, "xoffset"),
                            YOffset = Int(values, "yoffset"),
                            XAdvance = Int(values, "xadvance")
                        };
                        break;
                    case "kerning":
                        kernings[(Int(values, "first"), Int(values, "second"))] = Int(values, "amount");
                        break;
                }
            }

            var pageCount = 0;
            foreach (var id in pageFiles.Keys)
                pageCount = Math.Max(pageCount, id + 1);
            var pages = new Texture2D[pageCount];
            foreach (var page in pageFiles)
            {
                var path = Path.Combine(directory, page.Value);
                pages[page.Key] = Texture2D.FromFile(Core.GraphicsDevice, path, DefaultColorProcessors.PremultiplyAlpha);
                pages[page.Key].Name = path;
            }
            return new BitmapFont(lineHeight, pages, regions, kernings);
        }

        /// <summary>Splits a line such as `char id=65 x=0` or `page id=0 file="a b.png"` into its tag and key=value pairs.</summary>
        static string ReadTag(string line, out Dictionary<string, string> values)
        {
            values = new Dictionary<string, string>();
            var i = 0;
            var tag = ReadToken(line, ref i);
            while (i < line.Length)
            {
                var token = ReadToken(line, ref i);
                var equals = token.IndexOf('=');
                if (equals > 0)
                    values[token.Substring(0, equals)] = token.Substring(equals + 1).Trim('"');
            }
            return tag;
        }

        /// <summary>The next space-separated token from i, keeping spaces inside double quotes.</summary>
        static string ReadToken(string line, ref int i)
        {
            while (i < line.Length && char.IsWhiteSpace(line[i]))
                i++;
            var start = i;
            var quoted = false;
            while (i < line.Length && (quoted || !char.IsWhiteSpace(line[i])))
            {
                if (line[i] == '"')
                    quoted = !quoted;
                i++;
            }
            return line.Substring(start, i - start);
        }

        static int Int(Dictionary<string, string> values, string key) =>
            values.TryGetValue(key, out var value) ? int.Parse(value, CultureInfo.InvariantCulture) : 0;
    }
}
