/*
 * Fades a renderable from opaque white down to fully transparent black over the sequence's span.
 * It mirrors the fade-in: on start it sets white and clears its timer, each update scales all four
 * channels down together, and on end it pins full transparency so the final state never depends on
 * the last update.
 */
using Microsoft.Xna.Framework;
using Nez;

namespace GalnoLio.Timeline
{
    public class FadeOutSequence : TrackSequence
    {
        private readonly float during;
        private float counter;
        private RenderableComponent renderableComponent;
        
        public FadeOutSequence(float startTime, float endTime, RenderableComponent renderableComponent) : base(startTime, endTime)
        {
            // Length of the fade in seconds; when start and end are equal, the first update
            // divides by zero, giving positive infinity, which Clamp01 caps at 1 for an instant
            // fade-out.
            during = endTime - startTime;
            this.renderableComponent = renderableComponent;
        }

        protected override void OnStart()
        {
            renderableComponent.Color = Color.White;
            counter = 0;
        }

        protected override void OnEnd()
        {
            renderableComponent.Color = new Color(0,0,0,0);
        }

        protected override void OnUpdate(int frame)
        {
            counter += Time.DeltaTime;
            var percent = Mathf.Clamp01(counter / during);
            // Example: during 1, counter 0.25 gives Lerp(255, 0, 0.25) = 191.25, truncated to 191
            // for every channel.
            var lerpNum = (int)Mathf.Lerp(255, 0, percent);
            renderableComponent.Color = new Color(lerpNum, lerpNum, lerpNum, lerpNum);
        }
    }
}
