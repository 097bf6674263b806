// Stand-in for Nez (no registry serves it): frame timing, with a time scale.
namespace Nez
{
    public static class Time
    {
        /// <summary>Seconds of the last frame, times TimeScale.</summary>
        public static float DeltaTime;
        public static float UnscaledDeltaTime;
        /// <summary>Seconds of the last frame, times AltTimeScale: goes on while TimeScale is 0.</summary>
        public static float AltDeltaTime;
        public static float TimeScale = 1f;
        public static float AltTimeScale = 1f;
        public static float TotalTime;
        public static float TimeSinceSceneLoad;
        public static uint FrameCount;

        internal static void Update(float deltaTime)
        {
            UnscaledDeltaTime = deltaTime;
            DeltaTime = deltaTime * TimeScale;
            AltDeltaTime = deltaTime * AltTimeScale;
            TotalTime += DeltaTime;
            TimeSinceSceneLoad += DeltaTime;
            FrameCount++;
        }

        internal static void SceneChanged() => TimeSinceSceneLoad = 0f;
    }
}
