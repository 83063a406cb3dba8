using System;
using System.Threading;
using SoundCheckMono.AndroidApp;
using StandIn;
using Xunit;

namespace SoundCheck.Tests.App
{
    /// <summary>
    /// Being in the "device" collection keeps xUnit from running these tests in parallel with the
    /// other classes in that collection, which drive the same device.
    /// </summary>
    [Collection("device")]
    public class NoiseCheckTests
    {
        // A WAV whose largest sample is this amplitude (the 1 kHz sine peaks at 0.9999937 of full scale).
        static string Mic(int maxAmplitude) => AppRun.Wav((maxAmplitude + 0.5) / 32766.8);

        // Default table: 327 -> 45 dB (shown as 50), 21298 -> 82, 26868 -> 93, 25290 -> 90.
        static readonly string Quiet = Mic(327), Loud = Mic(21298);

        static GlobalApplication Global => (GlobalApplication)Host.Application;

        /// <summary>
        /// Starts the app with the given settings, taps the start page's noise check button and
        /// returns the first screen dump that shows the noise check image; 5 is the wait limit
        /// passed to WaitForScreen.
        /// </summary>
        static string OpenNoiseCheck(Action<DeviceSettings> configure)
        {
            AppRun.Start(configure);
            Ui.Tap("NoiseCheckButton");
            return AppRun.WaitForScreen("noisecheck_imageview", 5);
        }

        [Fact]
        public void LevelCategoryPeakAndWarningFollowTheMicrophone()
        {
            OpenNoiseCheck(s => s.Mic = Quiet);
            var quiet = AppRun.WaitForScreen("TextView tvCurrentLevel \"50\"");
            Assert.Contains("TextView warningTextView \"\"", quiet);

            Device.Set("mic", Loud);
            var loud = AppRun.WaitForScreen("TextView tvCurrentLevel \"82\"");
            Assert.Contains("TextView warningTextView \"Level can start to cause damage!\"", loud);
            Assert.Contains("TextView topText \"    82dB\"", loud);
            // The medium flare is waited for first; at 82 the high flare must not be in the dump
            // alongside it.
            Assert.DoesNotContain("ivHigh", AppRun.WaitForScreen("ImageView ivMedium"));

            Device.Set("mic", Quiet);
            // The warning clears only after its hold time, so this waits up to 4 rather than
            // asserting straight away.
            AppRun.WaitForScreen("warningTextView \"\"", 4);
            var after = Ui.Screen();
            Assert.Contains("TextView tvCurrentLevel \"50\"", after);
            // The top text still shows 82dB after the level falls to 50, so it holds the highest
            // reading rather than the current one.
            Assert.Contains("TextView topText \"    82dB\"", after);
            // The flare is checked through the view's Visibility rather than the screen dump,
            // waiting until it is no longer Visible.
            AppRun.WaitFor(() => Host.Top.Activity.FindViewById(Resource.Id.ivMedium).Visibility != Android.Views.ViewStates.Visible, "the medium flare to go");
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void ExposurePast180SchedulesOneAlarmWhoseNotificationOpensMainActivity()
        {
            AppRun.Start(s => s.Mic = Mic(26868));
            // With exposure at 179.9, the first readings at 93 dB are enough to pass 180 and
            // schedule the alarm.
            Device.Main.Run(() => Global.NoiseExposure = 179.9f);
            Ui.Tap("NoiseCheckButton");
            AppRun.WaitForScreen("tvCurrentLevel \"93\"", 5);
            Assert.Single(Host.Alarms);
            // Passing the limit resets exposure to 0 as well as scheduling exactly one alarm.
            Assert.Equal(0f, Device.Main.Run(() => Global.NoiseExposure));
            // The alarm time is in Unix milliseconds; in local time it must fall between 8:00
            // tomorrow and 1.5 s after it.
            var due = DateTimeOffset.FromUnixTimeMilliseconds(Host.Alarms[0].time).LocalDateTime;
            Assert.InRange((due - DateTime.Today.AddDays(1).AddHours(8)).TotalSeconds, 0, 1.5);

            Device.Main.Run(() => Global.NoiseExposure = 179.9f);
            Thread.Sleep(700);
            // Exposure is pushed to 179.9 again while the level is still 93, and 700 ms later the
            // reports must still hold just one "alarm: set" entry.
            Assert.Single(Device.Reports, r => r.StartsWith("alarm: set"));

            // Fires the scheduled alarms; the receiver then posts notification 1, and tapping it
            // must bring up the start page.
            Ui.Alarms();
            Assert.Contains(Device.Reports, r => r.StartsWith("notification: 1: Loud noise exposure"));
            Ui.Notification(1);
            Assert.StartsWith("== SoundCheckMono.AndroidApp.MainActivity", AppRun.WaitForScreen("HearingCheckButton"));

            // Setting and then cancelling through the receiver's static methods must leave no
            // alarm scheduled.
            Device.Main.Run(() => NoiseExposureAlertReceiver.SetAlarm(Host.Application));
            Device.Main.Run(() => NoiseExposureAlertReceiver.CancelAlarm(Host.Application));
            Assert.Empty(Host.Alarms);
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void InfoPageOpensAndBackOrUpReturnsToTheDefaultCheck()
        {
            OpenNoiseCheck(s => s.Mic = Loud);
            // Runs the same round twice, leaving the info page once with the back key and once
            // with the action bar's home (up) item.
            foreach (var leave in new Action[] { () => Ui.Key("back"), () => Ui.Menu("home") })
            {
                Ui.Tap("noisecheck_title_info_button");
                var info = Ui.Screen();
                Assert.StartsWith("== SoundCheckMono.AndroidApp.NoiseInformationActivity", info);
                Assert.Contains("TextView noise_info_text \"The noise check uses your microphone", info);
                leave();
                var back = Ui.Screen();
                Assert.StartsWith("== SoundCheckMono.AndroidApp.Activities.NoiseCheckActivity", back);
                Assert.Contains("noisecheck_imageview", back);
                Assert.DoesNotContain("dialog:", back);
                // The meter must still read 82 after coming back, so the microphone keeps feeding
                // the check.
                AppRun.WaitForScreen("tvCurrentLevel \"82\"");
            }
            // After both rounds there is still a single noise check activity, so coming back
            // reuses it rather than stacking a new one.
            Assert.Single(Host.Activities, a => a.Activity is SoundCheckMono.AndroidApp.Activities.NoiseCheckActivity);
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void GpsOffAsksOnceAndCancelOrLaterChecksShowTheDefaultCheck()
        {
            AppRun.Start(s => s.Gps = false);
            Ui.Tap("NoiseCheckButton");
            Assert.Contains("dialog: \"Please turn on location\"", AppRun.WaitForScreen("[Settings]"));
            Ui.Dialog("Settings");
            // The Settings button must open the location source settings outside the app.
            Assert.Contains(Device.Reports, r => r.StartsWith("intent: opened outside the app:") && r.Contains("LOCATION_SOURCE_SETTINGS"));
            Ui.Return();
            // Back leaves the noise check; tapping the button again must open the check with no
            // second location prompt.
            Ui.Key("back");
            Ui.Tap("NoiseCheckButton");
            var later = Ui.Screen();
            Assert.Contains("noisecheck_imageview", later);
            Assert.DoesNotContain("dialog:", later);

            // A fresh start with GPS off asks again, and Cancel must still leave the noise check
            // on screen.
            AppRun.Start(s => s.Gps = false);
            Ui.Tap("NoiseCheckButton");
            AppRun.WaitForScreen("[Cancel]");
            Ui.Dialog("Cancel");
            Assert.Contains("noisecheck_imageview", Ui.Screen());
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void HomeAndBackDuringANoiseCheckShowsTheMeterRunningAgain()
        {
            OpenNoiseCheck(s => { s.Mic = Loud; s.Latitude = 45.0; s.Longitude = -93.5; });
            AppRun.WaitForScreen("tvCurrentLevel \"82\"");
            Ui.Key("home");
            // With the app in the background the microphone is switched to quiet, so a reading of
            // 50 after Ui.Return shows the meter kept running or restarted.
            Assert.Contains("in the background", Ui.Screen());
            Device.Set("mic", Quiet);
            Ui.Return();
            AppRun.WaitForScreen("tvCurrentLevel \"50\"");
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void WarningFollowsEachBandAndHoldsAbout2sAfterTheNoiseStops()
        {
            // The Nexus table reaches past 110 dB: 32290 -> 87, 32480 -> 97, 32508 -> 104, 32531 -> 110, 32585 -> 125, 32640 -> 140.
            OpenNoiseCheck(s => { s.Manufacturer = "LGE"; s.Model = "Nexus 5"; s.Mic = Quiet; });
            // Each row pairs a WAV peak with the level text and warning the second device's table
            // must show; above 110 the level reads "> 110".
            var bands = new (int amplitude, string level, string warning)[]
            {
                (32290, "87", "Level can start to cause damage!"), (32480, "97", "Risk of damage in 4 hours!"),
                (32508, "104", "Risk of damage in 2 hours!"), (32531, "110", "Risk of damage in 30 minutes!"),
                (32585, "> 110", "Risk of damage in 15 minutes!"), (32640, "> 110", "Risk of immediate damage!"),
            };
            foreach (var band in bands)
            {
                Device.Set("mic", Mic(band.amplitude));
                // The first reading after the switch may cover only a few samples, so a little less.
                AppRun.WaitForScreen("warningTextView \"" + band.warning + "\"", 3);
                // The level is waited for separately, and the band's warning must still be on the
                // screen at that moment.
                Assert.Contains("warningTextView \"" + band.warning + "\"", AppRun.WaitForScreen("tvCurrentLevel \"" + band.level + "\"", 3));
            }
            // At the top bands the high flare shows and the peak text switches to ">110dB".
            Assert.Contains("TextView topText \">110dB\"", AppRun.WaitForScreen("ImageView ivHigh"));

            Device.Set("mic", Quiet);
            AppRun.WaitForScreen("tvCurrentLevel \"50\"");
            // Timing starts once the level reads 50, not at Device.Set, so the measured gap covers
            // only the warning's hold.
            var quietSince = DateTime.Now;
            AppRun.WaitForScreen("warningTextView \"\"", 4);
            // The warning must clear between 1.5 and 2.6 s after the first quiet reading.
            Assert.InRange((DateTime.Now - quietSince).TotalSeconds, 1.5, 2.6);
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void ExposureCountsOnlyReadingsAbove90()
        {
            AppRun.Start(s => s.Mic = Mic(25290));
            Device.Main.Run(() => Global.NoiseExposure = 179.9f);
            Ui.Tap("NoiseCheckButton");
            // 25290 reads exactly 90, at the edge of the counted range.
            AppRun.WaitForScreen("tvCurrentLevel \"90\"", 5);
            Thread.Sleep(700);
            // After 700 ms at 90, exposure must be unchanged and no alarm set, so a reading of
            // exactly 90 adds nothing.
            Assert.Equal(179.9f, Device.Main.Run(() => Global.NoiseExposure));
            Assert.Empty(Host.Alarms);
            AppRun.AssertNoCrash();
        }
    }
}
