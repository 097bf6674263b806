/*
 * Builds content paths from a category folder and loads assets through Nez. Textures go through
 * the current scene's content manager, while sound effects and songs go through the global
 * Core.Content. The path roots differ: sound effects and level files are prefixed with "Content"
 * and sound effects get ".wav" added, songs get ".ogg" without that prefix, and texture paths
 * carry no extension.
 */
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Nez;

namespace QualeLia
{
    //加载Content目录下的图片（考虑到存在多种图片使用场景，将方法进行分类）
    public static class ContentUtils
    {
        public static Texture2D LoadTexture(string path)
        {
            // Textures load into the active scene's content manager, so a texture is tied to the
            // scene that was current when it was loaded.
            return Core.Scene.Content.LoadTexture(path);
        }


        public static SoundEffect LoadSfx(string path)
        {
            string fileName = UrlFromSFX(path);
            // LoadSoundEffect reads the file directly, which is why UrlFromSFX includes the
            // "Content" folder and the ".wav" extension.
            return Core.Content.LoadSoundEffect(fileName);
        }

        public static Song LoadSong(string path)
        {
            string fileName = UrlFromSong(path);
            // Songs load through the content pipeline by a root-relative name, with the ".ogg"
            // extension that UrlFromSong adds.
            return Core.Content.Load<Song>(fileName);
        }

        public static Texture2D LoadItemTexture(string path)
        {
            return LoadTexture(UrlFromItems(path));
        }

        public static Texture2D LoadRoleTexture(string path)
        {
            return LoadTexture(UrlFromRole(path));
        }

        public static Texture2D LoadHomeTexture(string path)
        {
            return LoadTexture(UrlFromHome(path));
        }

        public static Texture2D LoadStoryTexture(string path)
        {
            return LoadTexture(UrlFromStory(path));
        }

        public static Texture2D LoadEffectTexture(string path)
        {
            return LoadTexture(UrlFromEffect(path));
        }

        public static Texture2D LoadUITexture(string path)
        {
            return LoadTexture(UrlFromUI(path));
        }

        public static string UrlFromItems(string path)
        {
            // Example: "coin_idle" becomes Items/coin_idle, joined with the platform's path
            // separator.
            return Path.Combine("Items", path);
        }

        public static string UrlFromRole(string path)
        {
            return Path.Combine("Role", path);
        }

        public static string UrlFromHome(string path)
        {
            return Path.Combine("Home", path);
        }

        public static string UrlFromStory(string path)
        {
            return Path.Combine("Story", path);
        }

        public static string UrlFromLevel(string path)
        {
            // Unlike the texture folders, this path starts at "Content".
            return Path.Combine("Content", "Level", path);
        }

        public static string UrlFromEffect(string path)
        {
            return Path.Combine("Effect", path);
        }

        public static string UrlFromUI(string path)
        {
            return Path.Combine("UI", path);
        }

        public static string UrlFromSFX(string path)
        {
            // Example: "block_explode" becomes Content/Audio/SFX/block_explode.wav.
            return Path.Combine("Content", "Audio", "SFX", path + ".wav");
        }

        public static string UrlFromSong(string path)
        {
            // Example: a name n becomes Audio/Bgm/n.ogg.
            return Path.Combine("Audio", "Bgm", path + ".ogg");
        }
    }
}
