/*
 * Launch tuning for ActivePart. Each constructor overrides only the values it receives, and the
 * rest keep their field defaults. For example, new ActivePartData(-5) has SpeedY -5, Width 2 and
 * Gravity 20.
 */
namespace QualeLia
{
    public class ActivePartData
    {
        public readonly float SpeedY = -3;
        public readonly float Width = 2;
        public readonly float Gravity = 20;

        /// <summary>
        /// Builds a fresh instance on every access, with values equal to the field defaults.
        /// </summary>
        public static ActivePartData Default => new ActivePartData(-3);

        public ActivePartData(float speedY, float width, float gravity)
        {
            SpeedY = speedY;
            Width = width;
            Gravity = gravity;
        }

        public ActivePartData(float speedY, float width)
        {
            SpeedY = speedY;
            Width = width;
        }

        public ActivePartData(float speedY)
        {
            SpeedY = speedY;
        }
    }
}
