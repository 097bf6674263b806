using Xunit;

namespace QualeLia.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheGameStartsOnTheSplashScene()
        {
            TestGame.Start();

            Assert.IsType<SplashScene>(TestGame.FirstScene);
        }
    }
}
