/*
 * Loads the content video Video/test, plays it on loop, and draws its current frame on every
 * render at the world origin. Bounds match the video size. Playback starts in Initialize, and
 * removing the component stops and disposes the player.
 */
using Nez;
using Nez.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace QualeLia
{
    public class VideoRenderer : RenderableComponent, IUpdatable
    {
        private Video video;
        private VideoPlayer videoPlayer;
        
        public override RectangleF Bounds
        {
            get
            {
                if (_areBoundsDirty)
                {
                    // Bounds are rebuilt only when marked dirty and always sit at (0, 0), matching
                    // where Render draws.
                    _bounds = new RectangleF(0.0f, 0.0f, video.Width, video.Height);
                    _areBoundsDirty = false;
                }

                return _bounds;
            }
        }
        
        public override void Initialize()
        {
            video = Core.Scene.Content.Load<Video>("Video/test");
            videoPlayer = new VideoPlayer();
            videoPlayer.IsLooped = true;
            videoPlayer.Play(video);
        }

        public override void OnAddedToEntity()
        {
        }

        public override void OnRemovedFromEntity()
        {
            videoPlayer.Stop();
            videoPlayer.Dispose();
        }
        
        public override void Render(Batcher batcher, Camera camera)
        {
            // Draws at Vector2.Zero, ignoring the entity's transform.
            batcher.Draw(videoPlayer.GetTexture(), Vector2.Zero, Color.White);
        }
        
        public void Update()
        {
            
        }
    }
}
