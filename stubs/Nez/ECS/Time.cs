// Stand-in for Nez (no registry serves it): frame timing, with a time scale.
namespace Nez
{
    public static class Time
    {
        /// <summary>Seconds of the last frame, times TimeScale.</summary>
        public static float DeltaTime;
        public static float UnscaledDeltaTime;
        /// <summary>Seconds of the last frame, whatever TimeScale is: goes on while it is 0.</summary>
        public static float AltDeltaTime;
        public static float TimeScale = 1f;
        public static float TotalTime;
        public static float TimeSinceSceneLoad;

        internal static void Update(float deltaTime)
        {
            UnscaledDeltaTime = deltaTime;
            DeltaTime = deltaTime * TimeScale;
            AltDeltaTime = deltaTime;
            TotalTime += DeltaTime;
            TimeSinceSceneLoad += DeltaTime;
        }

        internal static void SceneChanged() => TimeSinceSceneLoad = 0f;
    }
}
