using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Android.Content;
using HearingTestLogic_MonoTouch;
using SoundCheckMono.AndroidApp;
using StandIn;
using Xunit;

namespace SoundCheck.Tests.HearingCheck
{
    [Collection("device")]
    public class ToneTestTests
    {
        // Ear buds: 20 dB plays at 0.00055 (500, 1000 Hz), 0.000415 (2000 Hz), 0.0001 (4000 Hz); 25 dB at 4000 Hz at 0.000325.
        const float ThresholdVolume = 0.0003f;

        // Taps from 20, 20, 20, 25 dB; hearing level = that - 5.75, 0, 2.75, 2.75, saved as (int)(x + 0.5).
        static readonly Dictionary<int, float> Expected = new() { [500] = 14, [1000] = 20, [2000] = 17, [4000] = 22 };

        [Fact]
        public void ListenerTappingAboveAThresholdGetsMatchingLevelsSavedAndShown()
        {
            // Start gives the app a fresh data folder, so the repository later holds only this
            // run's result and Single() below holds.
            AppRun.Start();
            AppRun.WaitForScreen("HearingCheckButton");
            // Touches activities, so it runs on the main thread; the listening type goes in as an
            // int extra, and the intent skips the workflow pages.
            Device.Main.Run(() =>
            {
                var main = Host.Top.Activity;
                var intent = new Intent(main, typeof(TestActivity));
                intent.PutExtra("listeningtypekey", (int)ListeningType.EarBuds);
                main.StartActivity(intent);
            });
            AppRun.WaitForScreen("[Start tone test]");

            // Only tones played after this count are this test's; seen is the cursor into the
            // shared list.
            int first = FMOD.System.Played.Count, seen = first;
            var labels = new List<(int Hz, int Db)>();
            Ui.Dialog("Start tone test");
            var clock = Stopwatch.StartNew();
            while (Device.Main.Run(() => Host.Top?.Activity is TestActivity))
            {
                var played = FMOD.System.Played;
                // Labels are read before any tap, because a tap can move the test on to the next
                // tone and change the labels.
                for (; seen < played.Count; seen++)
                {
                    labels.Add(Device.Main.Run(() => (Label(Resource.Id.tone_test_freqLabel, "HZ"), Label(Resource.Id.tone_test_dbLabel, "dB"))));
                    if (played[seen].Volume >= ThresholdVolume)
                        Ui.Tap("button");
                }
                // Ten-minute cap so a test that never finishes fails instead of hanging.
                Assert.True(clock.Elapsed.TotalSeconds < 600, "the tone test did not end\n" + Ui.Screen());
                Thread.Sleep(20);
            }

            var tones = FMOD.System.Played.Skip(first).ToList();
            Assert.All(tones, t => Assert.Equal(1600, t.LengthMs));
            var pans = tones.Select(t => t.Pan).ToList();
            // Pans are non-increasing, so every right-ear tone (pan 1) comes before any left-ear
            // tone (-1).
            Assert.Equal(pans.OrderByDescending(p => p), pans);
            Assert.Equal(new[] { -1f, 1f }, pans.Distinct().OrderBy(p => p));
            // The labels name every tone; each ear starts at 60, each new frequency 10 dB above the last result.
            var table = new SoundCheckAudio.EarBudsDbTable();
            // Each tone's volume must equal the table's value for the dB and Hz shown with it;
            // note interpolateValue takes dB first.
            Assert.All(tones.Zip(labels), t => Assert.Equal(table.interpolateValue(t.Second.Db, t.Second.Hz), t.First.Volume));
            // Keeps the first label of each run of equal frequency, which is the level each
            // frequency starts at.
            var starts = labels.Where((l, i) => i == 0 || l.Hz != labels[i - 1].Hz);
            Assert.Equal(new[] { (1000, 60), (500, 30), (2000, 30), (4000, 30), (1000, 60), (500, 30), (2000, 30), (4000, 30) }, starts);

            var screen = AppRun.WaitForScreen("webview page");
            Assert.Contains("TestResultsActivity", screen);
            // Reads the result through the app's own container, the same store the app saved to.
            var repository = TinyIoC.TinyIoCContainer.Current.Resolve<ITestResultsRepository>();
            var saved = repository.GetAllTestsResults().Single();
            foreach (var ear in new[] { Side.Left, Side.Right })
                Assert.Equal(Expected, saved.ToneTestResults.HearingLevels[ear].ToDictionary(l => l.Key, l => l.Value));
            Assert.Contains("\"LeftScores\":[14.0,20.0,17.0,22.0],\"RightScores\":[14.0,20.0,17.0,22.0]", WorkflowTests.Line(screen, "webview"));

            Ui.Key("back");
            screen = AppRun.WaitForScreen("test_name");
            Assert.Contains(saved.GetTitleOrAutomaticTitle(), WorkflowTests.Line(screen, "test_name"));
            AppRun.AssertNoCrash();
        }

        /// <summary>
        /// Strips the unit suffix and parses the rest, so "60dB" gives 60; call it on the main
        /// thread.
        /// </summary>
        static int Label(int id, string unit) => int.Parse(((Android.Widget.TextView)Host.Top.Activity.FindViewById(id)).Text.Replace(unit, ""));
    }
}
