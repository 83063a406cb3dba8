/*
 * Pairs a listening device type with a test type.
 */
using SoundCheckMono.Common;

namespace HearingTestLogic_MonoTouch
{
    public struct TestConfiguration
    {
        public ListeningType ListeningType { get; set; }

        public TestType TestType { get; set; }
    }
}
