/*
 * Sends fixed-strength rumble to one gamepad at index 0. Each helper checks only that at least one
 * pad exists. Durations scale with the current frame time, so the same call rumbles longer on
 * slower frames.
 */
using Nez;

namespace GalnoLio.Utils
{
    public static class PadVibrateUtils
    {
        static int padIndex = 0;

        public static void StopVibrate()
        {
            // Only the pad count is checked; padIndex stays 0 throughout.
            if (Nez.Input.GamePads.Length > 0)
            {
                Nez.Input.GamePads[padIndex].StopVibration();
            }
        }

        public static void VibrateTiny()
        {
            if (Nez.Input.GamePads.Length > 0)
            {
                Nez.Input.GamePads[padIndex].SetVibration(
                    0.6f,
                    0.6f, 1f * Time.DeltaTime);
            }
        }

        public static void VibrateSmall()
        {
            if (Nez.Input.GamePads.Length > 0)
            {
                // Full strength on both motors for 6 × DeltaTime, about 0.1 s at 60 fps.
                Nez.Input.GamePads[padIndex].SetVibration(1.0f,
                                               1.0f, 6f * Time.DeltaTime);
            }
        }

        public static void VibrateNormal()
        {
            if (Nez.Input.GamePads.Length > 0)
            {
                Nez.Input.GamePads[padIndex].SetVibration(1.0f,
                                               1.0f, 8f * Time.DeltaTime);
            }
        }

        public static void VibrateBig()
        {
            if (Nez.Input.GamePads.Length > 0)
            {
                // 12 × DeltaTime is about 0.2 s at 60 fps, twice the small pulse.
                Nez.Input.GamePads[padIndex].SetVibration(1f,
                                               1f, 12f * Time.DeltaTime);
            }
        }
    }
}
