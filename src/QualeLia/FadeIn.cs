/*
 * Fades the entity's SpriteRenderer from fully transparent up to full color over a set duration.
 * The fade starts either as soon as the component is added or when StartFade is called. Update
 * raises all four color channels together from 0 to 255; for example, 0.25 s into a 0.5 s fade
 * each channel is 127.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;

namespace QualeLia
{
    public class FadeIn :Component,IUpdatable
    {
        float during;
        float counter;
        SpriteRenderer spriteRenderer;
        public bool FadeOnAdd { get; set; } = false;
        bool isFading = false;

        public FadeIn(float during, bool fadeOnAdd = true)
        {
            this.during = during;
            FadeOnAdd = fadeOnAdd;
        }

        public FadeIn()
        {

        }

        public override void OnAddedToEntity()
        {
            // The entity must already have its SpriteRenderer when this component is added. The
            // renderer is hidden at once, even when the fade waits for StartFade.
            spriteRenderer = Entity.GetComponent<SpriteRenderer>();
            counter = 0;
            spriteRenderer.Color = new Color(0, 0, 0, 0);

            isFading = FadeOnAdd;
        }

        public void StartFade(float during)
        {
            this.during = during;
            StartFade();
        }

        public void StartFade()
        {
            // counter is not reset here, so restarting after a finished fade jumps straight to
            // full color.
            isFading = true;
        }

        public void StopFade()
        {
            isFading = false;
        }

        public void Update()
        {
            if (!isFading)
                return;

            counter += Time.DeltaTime;
            // The clamp holds the color at 255 once counter passes during.
            float per = Mathf.Clamp01(counter / during);
            int alpha = (int)Mathf.Lerp(0, 255, per);
            spriteRenderer.Color = new Color(alpha, alpha, alpha, alpha);
        }
    }
}
