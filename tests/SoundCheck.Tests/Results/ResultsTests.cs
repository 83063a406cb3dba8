/*
 * UI tests for the results screens on the device host: the saved-test list, opening a result,
 * deleting, emailing and the name prompt shown on leaving a result. Each test starts the app,
 * saves tone results through the repository resolved from the TinyIoC container, then drives
 * TestResultsActivity with Ui taps and keys. Rows are read from the activity's ListView on the
 * main thread. Opened results and email attachments carry a JSON model inside a pre element with
 * id "results", which ModelIn parses so the audiogram scores can be compared with the repository's
 * hearing levels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Webkit;
using Android.Widget;
using HearingTestLogic_MonoTouch;
using Newtonsoft.Json;
using SoundCheckMono.AndroidApp;
using SoundCheckMono.Common;
using StandIn;
using TinyIoC;
using Xunit;

namespace SoundCheck.Tests.Results
{
    [Collection("device")]
    public class ResultsTests
    {
        /// <summary>
        /// These are saved in the order March, May, June, so the list is expected to show them in
        /// reverse.
        /// </summary>
        static readonly DateTime March = new DateTime(2024, 3, 7, 14, 5, 0), May = new DateTime(2024, 5, 1, 9, 30, 0), June = new DateTime(2024, 6, 20, 18, 45, 0);
        // dB SPL at 500, 1000, 2000 and 4000 Hz that give whole hearing levels (20, 25, 25, 30 dB HL; +20 for "loss").
        static readonly float[] Normal = { 25.75f, 25f, 27.75f, 32.75f }, Loss = { 45.75f, 45f, 47.75f, 52.75f };

        /// <summary>
        /// Resolved on every use from the current container. The tests only read it after
        /// AppRun.Start.
        /// </summary>
        static ITestResultsRepository Repo => TinyIoCContainer.Current.Resolve<ITestResultsRepository>();

        static HearingScreenerResults Save(DateTime time, string title = "", float[] spl = null)
        {
            // Pairs the four frequencies with the dB values in order, using Normal when no values
            // are given.
            var left = new[] { 500, 1000, 2000, 4000 }.Select((hz, i) => (hz, db: (spl ?? Normal)[i])).ToDictionary(x => x.hz, x => x.db);
            // The right ear is 5 dB higher at each frequency, so a left/right mix-up fails
            // AssertLevels.
            var right = left.ToDictionary(x => x.Key, x => x.Value + 5);
            // Only tone results are attached; a test with no parts would be left out of the list.
            var results = new HearingScreenerResults(0, time, title, false) { ToneTestResults = new ToneTestResults(left, right) };
            Repo.SaveTestResults(results);
            return results;
        }

        /// <summary>
        /// Sorted by frequency so the values can be compared element by element with the scores of
        /// the shown model.
        /// </summary>
        static double[] Levels(HearingScreenerResults results, Side side) =>
            results.ToneTestResults.HearingLevels[side].OrderBy(l => l.Key).Select(l => (double)l.Value).ToArray();

        /// <summary>
        /// Runs on the main thread and reads only the row views that currently exist as children of
        /// the list. It yields nothing when the list is not found.
        /// </summary>
        static List<string> Rows(int textId) => Device.Main.Run(() =>
        {
            var list = Host.Top.Content.FindViewById<ListView>(Resource.Id.resultstable_listview);
            return Enumerable.Range(0, list?.ChildCount ?? 0).Select(i => list.GetChildAt(i).FindViewById<TextView>(textId).Text).ToList();
        });

        /// <summary>
        /// Waits until the results activity is on top and shows exactly this many rows. The text
        /// names what was awaited.
        /// </summary>
        static void WaitForRows(int count) =>
            AppRun.WaitFor(() => Host.Top.Activity is TestResultsActivity && Rows(Resource.Id.test_name).Count == count, count + " result rows");

        static void OpenResults(int rows)
        {
            // Launched from whatever activity is currently on top.
            Device.Main.Run(() => Host.Top.Activity.StartActivity(typeof(TestResultsActivity)));
            WaitForRows(rows);
        }

        /// <summary>
        /// Singleline lets the dot match line breaks, and the lazy group stops at the first closing
        /// pre tag.
        /// </summary>
        static TestResultsModel ModelIn(string html) =>
            JsonConvert.DeserializeObject<TestResultsModel>(Regex.Match(html, "<pre id=\"results\">(.*?)</pre>", RegexOptions.Singleline).Groups[1].Value);

        static void AssertLevels(HearingScreenerResults expected, TestResultsModel shown)
        {
            Assert.Equal(Levels(expected, Side.Left), shown.AudiogramResult.LeftScores);
            Assert.Equal(Levels(expected, Side.Right), shown.AudiogramResult.RightScores);
        }

        static string EmailedAttachment(int emailsBefore)
        {
            // Each email report has the form "email: ..." followed by " | attachments: <path>".
            List<string> Emails() => Device.Reports.Where(r => r.StartsWith("email: ")).ToList();
            // Waits for more emails than before, so an earlier email is not read again.
            AppRun.WaitFor(() => Emails().Count > emailsBefore, "the email");
            var path = Emails().Last().Split(" | attachments: ")[1];
            Assert.Equal(Path.Combine(Device.CacheDir, "SoundCheckResult.html"), path);
            return File.ReadAllText(path);
        }

        /// <summary>
        /// Looks for the name dialog with its text field and its OK and Cancel buttons in the
        /// screen dump.
        /// </summary>
        static void AssertAskedForAName(bool asked) =>
            Assert.Equal(asked, Ui.Screen().Contains("dialog: - Give this test a name [OK] [Cancel] (EditText"));

        [Fact]
        public void ListShowsSavedTestsNewestFirstOrNoResults()
        {
            AppRun.Start();
            // With nothing saved, the list has no rows and the no-results view appears.
            OpenResults(0);
            AppRun.WaitForScreen("results_no_results");
            // The list is left before saving, so the next OpenResults loads the new tests.
            Ui.Key("back");

            Save(March);
            Save(May, "Concert");
            Save(June);
            OpenResults(3);
            // Untitled tests show an automatic title built from the test time as month-day-year; a
            // saved title is shown as it is.
            Assert.Equal(new[] { "SoundCheck Results - 06-20-2024", "Concert", "SoundCheck Results - 03-07-2024" }, Rows(Resource.Id.test_name));
            // Dates appear in the "G" general format of the current culture, newest first.
            Assert.Equal(new[] { June, May, March }.Select(t => t.ToString("G")), Rows(Resource.Id.test_date));
            Assert.DoesNotContain("results_no_results", Ui.Screen());
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void ChoosingARowShowsThatTestsResult()
        {
            AppRun.Start();
            var normal = Save(March);
            var loss = Save(June, "", Loss);
            OpenResults(2);

            // loss is newer, so it sits in row 0. A result with loss shows the exclamation icon,
            // and a normal result shows the check mark.
            foreach (var (row, test, icon) in new[] { (0, loss, "exclamation.png"), (1, normal, "checkMarkTest.png") })
            {
                Ui.Tap("resultstable_listview", row);
                Assert.True(Device.Main.Run(() => Host.Top.Fragments.Any(f => f is InitialResultFragment)));
                var page = Device.Main.Run(() => Host.Top.Content.FindViewById<WebView>(Resource.Id.webview).Data);
                Assert.Contains("<img src=\"" + icon + "\"", page);
                AssertLevels(test, ModelIn(page));
                Ui.Key("back");
                // Going back from a result brings up the name prompt. Cancel dismisses it, and the
                // list reloads.
                Ui.Dialog("Cancel");
                WaitForRows(2);
            }
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void DeleteAsksFirstAndYesRemovesTheTest()
        {
            AppRun.Start();
            var older = Save(March);
            var newer = Save(June);
            OpenResults(2);

            // The button indexes here start at 1, so this is the delete button of the first row,
            // which holds the newer test.
            Ui.Tap("delete_test", 1);
            // Back dismisses the confirmation without deleting anything.
            Ui.Key("back");
            Assert.DoesNotContain("dialog:", Ui.Screen());
            Ui.Tap("delete_test", 1);
            Assert.Contains("dialog: \"Are you sure you would like to delete this test?\" [Yes] [No]", Ui.Screen());
            Ui.Dialog("No");
            WaitForRows(2);
            Assert.NotNull(Repo.GetTestResults(newer.Id));

            Ui.Tap("delete_test", 1);
            Ui.Dialog("Yes");
            WaitForRows(1);
            Assert.Equal(new[] { older.GetTitleOrAutomaticTitle() }, Rows(Resource.Id.test_name));
            // Only the confirmed test is removed; the older one stays listed under its automatic
            // title.
            Assert.Null(Repo.GetTestResults(newer.Id));
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void AReusedRowDeletesOrEmailsOnlyTheTestItNowShows()
        {
            AppRun.Start();
            var tests = new List<HearingScreenerResults> { Save(June), Save(March) };
            var deleted = new List<int>();
            var emailed = new List<int>();
            Device.Main.Run(() =>
            {
                // The adapter is built directly over the two tests, with June first.
                var adapter = new ResultsListAdapter(Host.Top.Activity, tests);
                adapter.DeleteTest += (s, e) => deleted.Add(e.Id);
                adapter.EmailTest += (s, e) => emailed.Add(e.Id);
                // A scrolled list hands the first row's view back for the second row.
                var row = adapter.GetView(0, null, null);
                // The first row's view is passed back as the reused view for position 1. Its
                // buttons must then act on tests[1], not on the test the view was created for.
                adapter.GetView(1, row, null);
                row.FindViewById(Resource.Id.delete_test).PerformClick();
                row.FindViewById(Resource.Id.email_test).PerformClick();
            });
            Assert.Equal(new[] { tests[1].Id }, deleted);
            Assert.Equal(new[] { tests[1].Id }, emailed);
        }

        [Fact]
        public void OpenEmailAddressesTheRecipient()
        {
            var activity = new Outside();
            new ApplicationLayer<Outside>(activity).OpenEmail("dee@example.com");
            // OpenEmail puts the recipient into the intent's ExtraEmail string array.
            Assert.Equal(new[] { "dee@example.com" }, activity.Started.GetStringArrayExtra(Android.Content.Intent.ExtraEmail));
        }

        /// <summary>An activity that keeps the intent it is asked to start.</summary>
        class Outside : Android.App.Activity
        {
            public Android.Content.Intent Started;
            /// <summary>
            /// Records the intent instead of launching anything, so the test can inspect it.
            /// </summary>
            public override void StartActivity(Android.Content.Intent intent) => Started = intent;
        }

        [Fact]
        public void BackFromAResultAsksOnceForAName()
        {
            AppRun.Start();
            var test = Save(March);
            OpenResults(1);

            Ui.Tap("resultstable_listview", 0);
            Ui.Key("back");
            AssertAskedForAName(true);
            // As a user would, name it once the list behind the prompt has loaded again.
            WaitForRows(1);
            Ui.Type("dialog", "Stadium day");
            Ui.Dialog("OK");
            // The new name has to appear in the list, which shows it was stored.
            AppRun.WaitFor(() => Rows(Resource.Id.test_name).SequenceEqual(new[] { "Stadium day" }), "the new name in the list");

            Ui.Tap("resultstable_listview", 0);
            Ui.Key("back");
            // Once a test has been named, leaving it again shows no prompt.
            AssertAskedForAName(false);
            Assert.Equal("Stadium day", Repo.GetTestName(test.Id));
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void CancelOrAnEmptyNameKeepsTheAutomaticTitle()
        {
            AppRun.Start();
            Save(March);
            Save(June);
            OpenResults(2);
            var titles = Rows(Resource.Id.test_name);

            // Row 0 is dismissed with Cancel and row 1 is confirmed with OK and an empty name.
            // Both keep their titles, and neither prompts a second time.
            foreach (var (row, button) in new[] { (0, "Cancel"), (1, "OK") })
            {
                Ui.Tap("resultstable_listview", row);
                Ui.Key("back");
                AssertAskedForAName(true);
                Ui.Dialog(button);
                WaitForRows(2);
                Assert.Equal(titles, Rows(Resource.Id.test_name));
                Ui.Tap("resultstable_listview", row);
                Ui.Key("back");
                AssertAskedForAName(false);
                WaitForRows(2);
            }
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void EmailFromARowOrAnOpenedResultAttachesItsLevelsAndDate()
        {
            AppRun.Start();
            var older = Save(March);
            var newer = Save(June, "", Loss);
            OpenResults(2);

            // Index 2 is the email button of the second row, the older test.
            Ui.Tap("email_test", 2);
            var attachment = EmailedAttachment(0);
            // The attachment states the test time in "G" format.
            Assert.Contains("Test date: " + March.ToString("G"), attachment);
            AssertLevels(older, ModelIn(attachment));

            // Opens the newer test in row 0 and emails it from the menu.
            Ui.Tap("resultstable_listview", 0);
            Ui.Menu("action_email");
            // One email has already been sent, so this waits for a second one.
            attachment = EmailedAttachment(1);
            Assert.Contains("Test date: " + June.ToString("G"), attachment);
            AssertLevels(newer, ModelIn(attachment));
            Assert.Contains("email: subject: SoundCheck Hearing Screener Result", Device.Reports.Last());
            AppRun.AssertNoCrash();
        }

        [Fact]
        public void BackFromTheListReturnsToTheStartPage()
        {
            AppRun.Start();
            Save(March);
            OpenResults(1);

            Ui.Key("back");
            Assert.Contains("HearingCheckButton", AppRun.WaitForScreen("MainActivity"));
            // Only one activity is left after going back, so the results activity does not stay on
            // the stack.
            Assert.Equal(1, Device.Main.Run(() => Host.Activities.Count));
            AppRun.AssertNoCrash();
        }
    }
}
