// Stand-in for Nez (no registry serves it): shakes the camera it sits on.
using Microsoft.Xna.Framework;

namespace Nez
{
    public class CameraShake : Component, IUpdatable
    {
        Vector2 _shakeDirection, _appliedOffset;
        float _shakeIntensity, _shakeDegredation;

        /// <summary>
        /// Shakes by up to shakeIntensity pixels; each frame the intensity is multiplied by
        /// shakeDegredation, so a value near 1 shakes longer. A zero direction shakes every way.
        /// </summary>
        public void Shake(float shakeIntensity = 15f, float shakeDegredation = 0.3f, Vector2 shakeDirection = default)
        {
            if (_shakeIntensity >= shakeIntensity)
                return;
            _shakeIntensity = shakeIntensity;
            _shakeDegredation = Mathf.Clamp(shakeDegredation, 0f, 0.99f);
            _shakeDirection = shakeDirection;
        }

        public void Update()
        {
            Entity.Position -= _appliedOffset;
            _appliedOffset = Vector2.Zero;
            if (_shakeIntensity <= 0.01f)
            {
                _shakeIntensity = 0;
                return;
            }
            if (_shakeDirection == Vector2.Zero)
                _appliedOffset = Mathf.AngleToVector(Random.Range(0f, MathHelper.TwoPi), Random.Range(0f, _shakeIntensity));
            else
                _appliedOffset = _shakeDirection * Random.Range(-_shakeIntensity, _shakeIntensity);
            _shakeIntensity *= _shakeDegredation;
            Entity.Position += _appliedOffset;
        }
    }
}
