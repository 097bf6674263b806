/*
 * Checks how the shared test game starts: the scene it shows first, and that a Steam service left
 * uninitialised reports the SDK as initialised after enough updates.
 */
using GalnoLio;
using GalnoLio.Steam;
using Xunit;

namespace QualeLia.Tests
{
    public class StartTests
    {
        /// <summary>Sets the game's Steam-initialised flag, as a failed or successful SteamAPI.Init leaves it.</summary>
        sealed class SteamState : SteamService
        {
            /// <summary>
            /// Set is static and assigns the flag with no instance, so the flag is static and the
            /// change reaches every SteamService.
            /// </summary>
            public static void Set(bool up) => isInited = up;
        }

        [Fact]
        public void TheGameStartsOnTheSplashScene()
        {
            TestGame.Start();

            Assert.IsType<SplashScene>(TestGame.FirstScene);
        }

        [Fact]
        public void SteamNotUpAtTheStartIsTriedAgainAfterTenSeconds()
        {
            TestGame.Start();
            var service = new SteamService();
            service.Init();
            SteamState.Set(false);
            try
            {
                for (var frame = 0; frame < 600; frame++)
                    service.Update();
                Assert.True(SDKService.Initialized);
            }
            finally
            {
                // The flag is put back in finally so later tests, which share the one game, still
                // see Steam as up even when the assertion fails.
                SteamState.Set(true);
            }
        }
    }
}
