using SoundCheckAudio;
using SoundCheckAudio_MonoAndroid;
using StandIn;
using Xunit;

namespace SoundCheck.Tests.Logic
{
    public class AudioTableTests
    {
        [Fact]
        public void TablesInterpolateVolumeBetweenCalibrationPoints()
        {
            var headphones = new HeadPhonesDbTable();
            var earbuds = new EarBudsDbTable();

            Assert.Equal(0.0055, headphones.volumeLevelForDBLevel(42, 2000), 5);
            // Both method names give the same volume for the same level and frequency.
            Assert.Equal(0.0055, headphones.ConvertDecibelsToVolumeLevel(42, 2000), 5);
            // A level on a flat run of the table takes the loudest volume of that run.
            Assert.Equal(0.6, headphones.volumeLevelForDBLevel(87, 2000), 5);
            Assert.Equal(0.0055, earbuds.ConvertDecibelsToVolumeLevel(40, 1000), 5);
        }

        [Fact]
        public void TablesGiveTheirLimitsAndExtrapolateBeyondThem()
        {
            var headphones = new HeadPhonesDbTable();
            var earbuds = new EarBudsDbTable();

            // Each table reports its lowest and highest calibrated level for a frequency.
            Assert.Equal((12, 94), (headphones.minDBLevelForFrequency(2000), headphones.maxDBLevelForFrequency(2000)));
            Assert.Equal((20, 102), (earbuds.minDBLevelForFrequency(4000), earbuds.maxDBLevelForFrequency(4000)));
            // Levels past either end extrapolate with no clamping: 96 dB gives 1.1, above full
            // volume, and 2 dB gives a negative volume.
            Assert.Equal(1.1, headphones.volumeLevelForDBLevel(96, 2000), 5);
            Assert.Equal(-0.00035, headphones.ConvertDecibelsToVolumeLevel(2, 2000), 6);
            Assert.Equal(1.1, earbuds.ConvertDecibelsToVolumeLevel(104, 4000), 5);
        }

        [Fact]
        public void DecibelToVolumeConverterInterpolatesInsideAndExtrapolatesOutside()
        {
            // The converter gives the same 0.0055 at 42 dB and -0.00035 at 2 dB as the headphone
            // table at 2000 Hz.
            Assert.Equal(0.1, DecibelToVolumeConverter.ConvertDecibelsToVolumeLevel(72), 5);
            Assert.Equal(0.0055, DecibelToVolumeConverter.ConvertDecibelsToVolumeLevel(42), 5);
            Assert.Equal(1.6, DecibelToVolumeConverter.ConvertDecibelsToVolumeLevel(100), 5);
            Assert.Equal(-0.00035, DecibelToVolumeConverter.ConvertDecibelsToVolumeLevel(2), 6);
            // 65 dB lies between the points 52 and 72, though 77 is nearer than 52.
            Assert.Equal(0.0685, DecibelToVolumeConverter.ConvertDecibelsToVolumeLevel(65), 5);
        }
    }

    [Collection("device")]
    public class MicInputDbTableTests
    {
        [Fact]
        public void DefaultDeviceLevelsConvertThroughTheDefaultTable()
        {
            // A fresh data folder gives the default device levels that the table is built from.
            Device.Reset(new DeviceSettings { DataFolder = AppRun.NewFolder() });
            var table = new MicInputDbTable();

            // Float equality: 7035.7 must land exactly on 70.
            Assert.Equal(70f, table.ConvertVolumeLevelToDecibels(7035.7f));
            Assert.Equal(35.8, table.ConvertVolumeLevelToDecibels(100), 4);
            Assert.Equal(20, table.ConvertVolumeLevelToDecibels(50), 4);
            // Full scale lies above the table, so it is extrapolated past 95 dB, to about 100.2.
            Assert.Equal(95 + 4970 * 5 / 4779.0, table.ConvertVolumeLevelToDecibels(32767), 3);
        }
    }
}
