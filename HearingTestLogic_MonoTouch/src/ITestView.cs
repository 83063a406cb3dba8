/*
 * Declares a view carrying a test configuration, logger and screener results.
 */
using SoundCheckMono.Common;

namespace HearingTestLogic_MonoTouch
{
    public interface ITestView
    {
        TestConfiguration TestConfig { get; set; }

        ILogger Logger { get; set; }

        HearingScreenerResults Results { get; set; }
    }

}
