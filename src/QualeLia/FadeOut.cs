/*
 * Fades the entity's SpriteRenderer from white to fully transparent, starting as soon as the
 * component is added. Halfway through, each channel is 127. Once the alpha reaches zero it stays
 * there; the component neither stops nor removes the entity.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;

namespace QualeLia
{
    public class FadeOut : Component, IUpdatable
    {
        readonly float during;

        float counter;

        SpriteRenderer spriteRenderer;

        public FadeOut(float during)
        {
            this.during = during;
        }

		public override void OnAddedToEntity()
		{
            spriteRenderer = Entity.GetComponent<SpriteRenderer>();
            counter = 0;
            spriteRenderer.Color = Color.White;
        }

		public void Update()
        {
            counter += Time.DeltaTime;
            float per = Mathf.Clamp01(counter / during);
            int alpha = (int)Mathf.Lerp(255, 0, per);
            spriteRenderer.Color = new Color(alpha, alpha, alpha, alpha);
        }
    }
}
