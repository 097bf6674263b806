// Stand-in for Nez (no registry serves it): loads PNG, WAV, OGG, BMFont and Tiled files straight from the content folder.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Nez.BitmapFonts;
using Nez.Tiled;

namespace Nez.Systems
{
    public class NezContentManager : ContentManager
    {
        readonly Dictionary<string, object> _loaded = new Dictionary<string, object>();

        public NezContentManager(IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
        {
        }

        /// <summary>
        /// The file an asset name stands for: a path as given (from the program's folder), else one
        /// under the content root, trying the given extension when the name has none.
        /// </summary>
        public string ResolvePath(string name, string extension)
        {
            var baseDirectory = AppContext.BaseDirectory;
            foreach (var candidate in new[] { name, Path.Combine(RootDirectory, name) })
            {
                var path = Path.IsPathRooted(candidate) ? candidate : Path.Combine(baseDirectory, candidate);
                if (File.Exists(path))
                    return path;
                if (!Path.HasExtension(candidate) && File.Exists(path + extension))
                    return path + extension;
            }
            throw new ContentLoadException($"Could not find content file for \"{name}\"");
        }

        T LoadCached<T>(string name, string extension, Func<string, T> load)
        {
            if (_loaded.TryGetValue(name, out var asset))
                return (T)asset;
            var loaded = load(ResolvePath(name, extension));
            _loaded[name] = loaded;
            return loaded;
        }

        public Texture2D LoadTexture(string name, bool premultiplyAlpha = false) =>
            LoadCached(name, ".png", path =>
            {
                var texture = premultiplyAlpha
                    ? Texture2D.FromFile(Core.GraphicsDevice, path, DefaultColorProcessors.PremultiplyAlpha)
                    : Texture2D.FromFile(Core.GraphicsDevice, path);
                texture.Name = name;
                return texture;
            });

        public SoundEffect LoadSoundEffect(string name) =>
            LoadCached(name, ".wav", path =>
            {
                var soundEffect = SoundEffect.FromFile(path);
                soundEffect.Name = name;
                return soundEffect;
            });

        public Song LoadSong(string name) =>
            LoadCached(name, ".ogg", path => Song.FromUri(name, new Uri(path, UriKind.Absolute)));

        public TmxMap LoadTiledMap(string name) => LoadCached(name, ".tmx", TmxMapLoader.Load);

        public BitmapFont LoadBitmapFont(string name) => LoadCached(name, ".fnt", BitmapFontLoader.Load);

        /// <summary>Loads by the asset type asked for; other types go to MonoGame's own loader.</summary>
        public override T Load<T>(string assetName)
        {
            // Nez's own Load<T> reads compiled .xnb assets through the MonoGame content pipeline.
            // This stub instead reads raw PNG, WAV, OGG, Tiled and BMFont files for these five
            // types and caches them with the Load methods above.
            if (typeof(T) == typeof(Texture2D))
                return (T)(object)LoadTexture(assetName);
            if (typeof(T) == typeof(SoundEffect))
                return (T)(object)LoadSoundEffect(assetName);
            if (typeof(T) == typeof(Song))
                return (T)(object)LoadSong(assetName);
            if (typeof(T) == typeof(TmxMap))
                return (T)(object)LoadTiledMap(assetName);
            if (typeof(T) == typeof(BitmapFont))
                return (T)(object)LoadBitmapFont(assetName);
            return base.Load<T>(assetName);
        }

        public void UnloadAsset<T>(string assetName) where T : class, IDisposable
        {
            if (_loaded.TryGetValue(assetName, out var asset))
            {
                _loaded.Remove(assetName);
                (asset as IDisposable)?.Dispose();
            }
        }

        public override void Unload()
        {
            foreach (var asset in _loaded.Values)
                (asset as IDisposable)?.Dispose();
            _loaded.Clear();
            base.Unload();
        }
    }
}
