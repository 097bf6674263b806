/*
 * Saves a PNG of the rendered scene while the C key is held, but never in release builds. Each
 * update clears any pending screenshot request first, then re-requests one with a callback that
 * writes the texture to the working directory under a timestamped name.
 */
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Nez;
using QualeLia;
using DateTime = System.DateTime;

namespace GalnoLio.Tools
{
    public class ScreenShotCtr : Component, IUpdatable
    {
        public override void OnAddedToEntity()
        {
        }

        public void Update()
        {
            if (GameConfig.IsRelease) return;
            Core.Scene.RequestScreenshot(null);
            // IsKeyDown stays true for every frame the key is held, so holding C requests a
            // capture each frame.
            if (Nez.Input.IsKeyDown(Keys.C))
            {
                Core.Scene.RequestScreenshot(OnScreenShot);
            }
        }

        private void OnScreenShot(Texture2D texture2D)
        {
            // The name has second resolution, so captures within the same second share one file
            // name and the last write wins.
            var today = DateTime.Now.ToString("MM-dd-HH-mm-ss");
            const string dnPath = "./";
            var path = dnPath + today + ".png";

            // Create truncates, so a smaller image over an existing file of that name leaves no
            // old trailing bytes.
            var fileStream = File.Create(path);
            // Uses the texture's own size, so the PNG matches the captured resolution.
            texture2D.SaveAsPng(fileStream, texture2D.Width, texture2D.Height);
            fileStream.Close();
        }
    }
}
