using Nez;
using Xunit;

namespace QualeLia.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheGameStartsOnTheSplashScene()
        {
            TestGame.Start();

            Assert.True(TestGame.StepUntil(() => Core.Scene is SplashScene, 10));
        }
    }
}
