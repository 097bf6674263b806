/*
 * A drifting particle sprite that fades in, moves sideways while bobbing vertically, then fades
 * out and destroys its entity once LifeSpan seconds have passed. Initialize adds its own
 * SpriteAnimator to the entity. OnAddedToEntity starts the sprite invisible and records the start
 * position, and Update runs the fade and motion each frame. LifeSpan defaults to 0, which destroys
 * the entity on its first update unless a caller sets it.
 */
using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;
using Nez.Textures;

namespace QualeLia
{
    public class SimpleParticle : Component ,IUpdatable
    {
		public float SpeedX = 10;
		public float SpeedY = 5;
		public float LifeSpan = 0;
		public float FadeInTime = 0.5f;
		public float FadeOutTime = 0.5f;

        SpriteAnimator animator;
        float elapsedTime;

		float originX = 0;
		float originY = 0;

        public override void Initialize()
        {
            int column = 1; 

            var texture = ContentUtils.LoadEffectTexture("particle_item_blue");
            var sprites = Sprite.SpritesFromAtlas(texture, column, column);

            animator = new Nez.Sprites.SpriteAnimator();
            Entity.AddComponent(animator);
            animator.AddAnimation("Idle", sprites.ToArray());
            animator.RenderLayer = (int)RenderLayer.Effect;
        }

        public override void OnAddedToEntity()
        {
            animator.Play("Idle");

            elapsedTime = 0;
            animator.Color = new Color(0, 0, 0, 0);

            originX = Transform.Position.X;
            originY = Transform.Position.Y;

        }

        public void Update()
        {
            // Example with LifeSpan 2 and both fades 0.5: at 0.25 s the alpha is 127 and rising,
            // and at 1.75 s it is 127 and falling. Between 0.5 and 1.5 s it stays near full, where
            // the fade-in left it.
            if (elapsedTime >= LifeSpan)
                Entity.Destroy();
            else
            {
                 if(elapsedTime <= FadeInTime)
                {
                    float percent = elapsedTime / FadeInTime;
                    int val = (int)Mathf.Lerp(0, 255, percent);
                    animator.Color = new Color(val, val, val, val);
                }

                // When LifeSpan is shorter than the two fades together, both branches run and this
                // later one decides the color.
                if(LifeSpan - elapsedTime <= FadeOutTime)
                {
                    float fadeOutElapsed = this.elapsedTime - (LifeSpan - FadeOutTime);
                    float percent = fadeOutElapsed / FadeOutTime;
                    int val = (int)Mathf.Lerp(255, 0, percent);
                    animator.Color = new Color(val, val, val, val);
                }

                elapsedTime += Time.DeltaTime;
                float per = elapsedTime / LifeSpan;
                UpdatePosition(per);
            }
        }

       
        void UpdatePosition(float percent)
        {
            var pos = Transform.Position;
            pos.X += SpeedX * Time.DeltaTime;
            // X moves at SpeedX pixels per second, while Y is set directly from the sine of
            // elapsed seconds around the start height. It swings SpeedY pixels each way, with a
            // period of about 6.28 s.
            pos.Y = originY + Mathf.Sin(elapsedTime) * SpeedY;
            Transform.Position = pos;
        }

    }
}
