/*
 * Spins its entity at RotateSpeed radians per second, so a value of 1 turns about 57 degrees each
 * second. Negative values turn the other way.
 */
using Nez;

namespace QualeLia
{
    public class RotateObject : Component,IUpdatable
    {
        public float RotateSpeed = 1;
        public RotateObject(float rotateSpeed)
        {
            RotateSpeed = rotateSpeed;
        }

        public void Update()
        {
            Transform.Rotation += RotateSpeed * Time.DeltaTime;
        }
    }
}
