/*
 * Shakes the current scene's camera through its CameraShake component at three presets: intensity
 * 5, 10 and 20 with degradation 0.1, 0.1 and 0.8. Each preset uses the component without a null
 * check, so the camera must carry one.
 */
using Nez;

namespace GalnoLio.Utils
{
    /// <summary>
    /// Camera help
    /// </summary>
    public static class CameraUtils
    {
        public static void ShakeSmall()
        {
            var shake = Core.Scene.Camera.GetComponent<CameraShake>();
            shake.Shake(5, 0.1f);
        }

        public static void ShakeNormal()
        {
            var shake = Core.Scene.Camera.GetComponent<CameraShake>();
            shake.Shake(10, 0.1f);
        }

        public static void ShakeLarge()
        {
            var shake = Core.Scene.Camera.GetComponent<CameraShake>();
            shake.Shake(20, 0.8f);
        }
    }
}
