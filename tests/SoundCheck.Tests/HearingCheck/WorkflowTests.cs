/*
 * Walks the hearing check workflow through the app's text screen dump. One test goes from the
 * start page through the questionnaire, noise check and device setup to the first tone. The other
 * recreates the noise page as the system would, then follows its results menu. The Line helper
 * finds a view's line by taking the second space-separated token of each screen line as the view
 * id. Enabled reads the "(disabled)" suffix on that line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SoundCheckMono.AndroidApp;
using StandIn;
using Xunit;

namespace SoundCheck.Tests.HearingCheck
{
    [Collection("device")]
    public class WorkflowTests
    {
        /// <summary>The screen line of the shown view with this id, or null.</summary>
        internal static string Line(string screen, string id) =>
            screen.Split('\n').Select(l => l.TrimEnd()).FirstOrDefault(l => l.TrimStart().Split(' ').ElementAtOrDefault(1) == id);

        /// <summary>
        /// Expects the view to be on screen; for an absent id, Line gives null.
        /// </summary>
        static bool Enabled(string screen, string id) => !Line(screen, id).EndsWith("(disabled)");

        [Fact]
        public void HearingCheckRunsFromStartPageThroughQuestionsNoiseAndDeviceSetupToToneTest()
        {
            // Default mic table: 90 dB = 25290, so 0.80 (26214) reads about 91.8 dB and 0.75 (24575) about 88 dB.
            var loud = AppRun.Wav(0.80);
            // The mic starts on the loud file so the noise check first reports "Too loud"; it is
            // swapped for the quiet file later.
            var quiet = AppRun.Wav(0.75);
            AppRun.Start(s => { s.Mic = loud; s.MusicVolume = 6; });
            AppRun.WaitForScreen("HearingCheckButton");
            Ui.Tap("HearingCheckButton");

            var screen = AppRun.WaitForScreen("TestWorkflowActivity | title: Questionnaire");
            var questions = new List<string>();
            // Five questions, answered yes, no, yes, no, yes; the screen is read again after each
            // tap so the next question is seen.
            for (int i = 0; i < 5; i++)
            {
                // Continue stays hidden until every question is answered.
                Assert.Null(Line(screen, "hstContinueButton"));
                questions.Add(Line(screen, "hstQuestionTextView"));
                Ui.Tap(i % 2 == 0 ? "hstYesButton" : "hstNoButton");
                screen = Ui.Screen();
            }
            Assert.Equal(5, questions.Distinct().Count());
            Assert.Null(Line(screen, "hstYesButton"));
            Ui.Tap("hstContinueButton");

            screen = AppRun.WaitForScreen("\"Too loud\"");
            Assert.Contains("TestWorkflowActivity | title: Noise Check", screen);
            // Swaps the mic input while the noise page keeps listening; the page must clear the
            // warning and show tvOk.
            Device.Set("mic", quiet);
            screen = AppRun.WaitForScreen("tvOk");
            Assert.DoesNotContain("Too loud", screen);
            Ui.Tap("hearingcheck_continue_button");

            screen = AppRun.WaitForScreen("TestWorkflowActivity | title: Device Setup");
            // The starting music volume of 6 shows here as progress 12/30.
            Assert.Contains("progress 12/30", Line(screen, "seekBar"));
            Assert.DoesNotContain("hearingchecks_menu_results", screen);
            // Neither device choice is enabled at the starting volume; seeking to 15 enables both
            // and sets music volume 7.
            Assert.False(Enabled(screen, "earbuds") || Enabled(screen, "headphlnes"));
            Ui.Seek("seekBar", 15);
            screen = Ui.Screen();
            Assert.True(Enabled(screen, "earbuds") && Enabled(screen, "headphlnes"));
            Assert.False(Enabled(screen, "continueBtn"));
            Assert.Equal(7, Device.Settings.MusicVolume);
            // One step up (17/30) disables both choices again, so they are enabled only within a
            // range of volume; one step down restores them.
            Ui.Key("volume_up");
            screen = Ui.Screen();
            Assert.Contains("progress 17/30", Line(screen, "seekBar"));
            Assert.False(Enabled(screen, "earbuds") || Enabled(screen, "headphlnes"));
            Ui.Key("volume_down");
            Assert.True(Enabled(Ui.Screen(), "headphlnes"));
            Ui.Tap("headphlnes");
            // Continue needs a device to be chosen, not just a suitable volume.
            Assert.True(Enabled(Ui.Screen(), "continueBtn"));

            var before = FMOD.System.Played.Count;
            Ui.Tap("continueBtn");
            screen = AppRun.WaitForScreen("[Start tone test]");
            Assert.Contains("TestActivity | title: Tone Test", screen);
            // The workflow activity is gone from the stack once the tone test opens.
            Assert.False(Device.Main.Run(() => Host.Activities.Any(a => a.Activity is TestWorkflowActivity)));
            Ui.Dialog("Start tone test");
            AppRun.WaitFor(() => FMOD.System.Played.Count > before, "the first tone");
            // Headphone table: 60 dB at 1000 Hz plays at 0.14 (ear buds: 0.055), on the right ear.
            var first = FMOD.System.Played[before];
            Assert.Equal(0.14f, first.Volume, 3);
            Assert.Equal(1f, first.Pan);
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void NoiseLevelPageResultsMenuOpensTheResults()
        {
            AppRun.Start();
            AppRun.WaitForScreen("HearingCheckButton");
            Ui.Tap("HearingCheckButton");
            AppRun.WaitForScreen("hstNoButton");
            for (int i = 0; i < 5; i++)
                Ui.Tap("hstNoButton");
            Ui.Tap("hstContinueButton");
            AppRun.WaitForScreen("title: Noise Check");
            // As the system recreates the page: through its parameterless constructor.
            Device.Main.Run(() => ((TestWorkflowActivity)Host.Top.Activity).SupportFragmentManager.BeginTransaction()
                .Replace(Resource.Id.page_content, new HearingCheckNoiseLevelFragment()).Commit());
            // Waits for the fragment transaction to commit before reading the screen.
            Device.Main.WaitIdle();
            // Exactly one results menu item, so the recreated page adds its menu once.
            Assert.Single(Regex.Matches(Ui.Screen(), "hearingchecks_menu_results"));
            Ui.Menu("hearingchecks_menu_results");
            // The data folder is fresh, so the results page shows its empty state.
            Assert.Contains("TestResultsActivity", AppRun.WaitForScreen("results_no_results"));
            AppRun.AssertNoCrash();
        }
    }
}
