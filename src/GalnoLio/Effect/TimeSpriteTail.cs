using Microsoft.Xna.Framework;
using Nez;
using Nez.Sprites;

namespace GalnoLio.Effect
{
    /// <summary>
    /// A sprite trail that leaves a copy every SpawnDuring seconds, wherever the entity is,
    /// shifted by the trail offset; each copy fades and scales toward TargetScale over the fade
    /// duration.
    /// </summary>
    public class TimeSpriteTail : SpriteTrail
    {
        public float TargetScale = 1f;
        private float spawnDuring = 0.05f;
        private float spawnTimer;
        private Vector2 trailOffset;

        public TimeSpriteTail(SpriteAnimator animator) : base(animator)
        {
        }

        public void SetTrailOffset(Vector2 offset)
        {
            trailOffset = offset;
        }

        public void SetSpawnDuring(float during)
        {
            spawnDuring = during;
        }

        public override void Update()
        {
            if (_isEmitting && _sprite.Sprite != null)
            {
                spawnTimer += Time.DeltaTime;
                if (spawnTimer >= spawnDuring)
                {
                    spawnTimer = 0f;
                    SpawnInstance(_sprite.Entity.Transform.Position + trailOffset);
                }
            }

            AgeInstances(Time.DeltaTime);
            foreach (var instance in _instances)
            {
                var t = instance.Elapsed / _fadeDuration;
                instance.Scale = _sprite.Entity.Transform.Scale * MathHelper.Lerp(1f, TargetScale, t);
            }
        }
    }
}
