using Nez;
using Nez.Sprites;
using Nez.Textures;

namespace GalnoLio.Tools
{
    /// <summary>
    /// A sprite animator that runs on unscaled time, so it keeps playing while the game is slowed
    /// or paused.
    /// </summary>
    public class UnscaleSpriteAnimator : SpriteAnimator
    {
        public UnscaleSpriteAnimator(Sprite sprite) : base(sprite)
        {
        }

        public override void Update()
        {
            Step(Time.UnscaledDeltaTime);
        }
    }
}
