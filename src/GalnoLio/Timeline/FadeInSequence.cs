/*
 * Fades a renderable from fully transparent black up to opaque white over the sequence's span. The
 * sequence resets the color and its own timer on start, raises all four channels together each
 * update, and forces white on end so the final state holds even if updates stop short.
 */
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio.Timeline
{
    public class FadeInSequence : TrackSequence
    {
        private readonly float during;
        private float counter;
        private RenderableComponent renderableComponent;
        
        public FadeInSequence(float startTime, float endTime, RenderableComponent renderableComponent) : base(startTime, endTime)
        {
            // Length of the fade in seconds; when start and end are equal, counter / during
            // becomes positive infinity after the first update, and Clamp01 turns that into an
            // immediate full fade.
            during = endTime - startTime;
            this.renderableComponent = renderableComponent;
        }

        protected override void OnStart()
        {
            renderableComponent.Color = new Color(0, 0, 0, 0);
            counter = 0;
        }

        protected override void OnEnd()
        {
            renderableComponent.Color = Color.White;
        }

        protected override void OnUpdate(int frame)
        {
            // The elapsed time is kept here rather than read from the base class, so the fade
            // tracks real frame time since OnStart.
            counter += Time.DeltaTime;
            var percent = Mathf.Clamp01(counter / during);
            // Example: during 2, counter 0.5 gives percent 0.25 and Lerp 63.75, truncated to 63,
            // so the color is (63,63,63,63).
            int lerpNum = (int)Mathf.Lerp(0, 255, percent);
            renderableComponent.Color = new Color(lerpNum, lerpNum, lerpNum, lerpNum);
        }
    }
}
