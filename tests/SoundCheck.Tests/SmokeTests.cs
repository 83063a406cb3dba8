using StandIn;
using Xunit;

namespace SoundCheck.Tests
{
    [Collection("device")]
    public class SmokeTests
    {
        [Fact]
        public void AppStartsOnTheStartPage()
        {
            AppRun.Start();
            var screen = AppRun.WaitForScreen("HearingCheckButton");
            Assert.Contains("MainActivity", screen);
            AppRun.AssertNoCrash();
        }
    }
}
