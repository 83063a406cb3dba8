/*
 * Exercises SqliteRepository against a new database file for each test. The tests cover reading
 * saved results back, list order and filtering, deletion together with child rows, renaming and
 * the rename-prompt flag, and the AnyResultsExistChanged event. The Results helper builds a test
 * with id 0 and attaches each of the three result parts only when its flag is set, so a test can
 * hold any mix of parts, including none. Saving sets the Id on the object passed in, and later
 * lookups use that Id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HearingTestLogic_MonoTouch;
using Xunit;

namespace SoundCheck.Tests.Logic
{
    public class SqliteRepositoryTests
    {
        /// <summary>
        /// Each repository lives in its own new folder, so no data is shared between tests.
        /// </summary>
        static SqliteRepository NewRepository() => new SqliteRepository(Path.Combine(AppRun.NewFolder(), "results.db"));

        static readonly DateTime Day = new DateTime(2024, 3, 7, 10, 30, 0);

        /// <summary>
        /// Tone values are given per frequency: left 500 → 40 and 1000 → 40.6, right 4000 → 30.
        /// Read back, these come out as hearing levels rather than as the same numbers.
        /// </summary>
        static HearingScreenerResults Results(DateTime time, string title = "", bool questionnaire = false, bool speech = false, bool tone = false) =>
            new HearingScreenerResults(0, time, title, false)
            {
                QuestionnaireResults = questionnaire ? new QuestionnaireResults(new List<QuestionnaireResult>
                    { new QuestionnaireResult { Question = "q", Answer = true, IsIndication = true } }) : null,
                SpeechTestResults = speech ? new SpeechTestResults(new List<SpeechTestResult>
                    { new SpeechTestResult { Word = "Burn", Heard = "Turn" } }) : null,
                ToneTestResults = tone ? new ToneTestResults(
                    new Dictionary<int, float> { [500] = 40, [1000] = 40.6f },
                    new Dictionary<int, float> { [4000] = 30 }) : null,
            };

        [Fact]
        public void SavedResultsComeBackAsTheyWereShown()
        {
            using var repo = NewRepository();
            var first = Results(Day, "Mine", questionnaire: true, speech: true, tone: true);
            var second = Results(Day.AddDays(1), speech: true);

            repo.SaveTestResults(first);
            var test = repo.SaveTestResultsAndGetTest(second);

            // SaveTestResultsAndGetTest returns a test whose Id matches the one set on the saved
            // object, and each save gets a distinct Id.
            Assert.Equal(second.Id, test.Id);
            Assert.NotEqual(first.Id, test.Id);
            Assert.Equal(Day.AddDays(1), test.Time);
            var back = repo.GetTestResults(first.Id);
            // The time, the title and the unset prompt flag all survive the round trip unchanged.
            Assert.Equal((Day, "Mine", false), (back.Time, back.Title, back.RenamePrompted));
            Assert.Equal(new[] { "q" }, back.QuestionnaireResults.Indications);
            Assert.Equal(new[] { "Burn" }, back.SpeechTestResults.Indications);
            // Hearing levels are kept rounded to whole dB.
            Assert.Equal(new Dictionary<int, float> { [500] = 34, [1000] = 41 }, back.ToneTestResults.HearingLevels[Side.Left]);
            // These values are not only rounded but also shifted by frequency: 40 at 500 Hz reads
            // back as 34 and 30 at 4000 Hz as 27, while 40.6 at 1000 Hz gives 41.
            Assert.Equal(new Dictionary<int, float> { [4000] = 27 }, back.ToneTestResults.HearingLevels[Side.Right]);
            // The second test was saved without tone results, and its tone part reads back as null
            // rather than empty.
            Assert.Null(repo.GetTestResults(test.Id).ToneTestResults);
        }

        [Fact]
        public void ListIsNewestFirstWithoutEmptyTestsWhileGetFindsAnyTest()
        {
            using var repo = NewRepository();
            var old = Results(Day, questionnaire: true);
            var empty = Results(Day.AddDays(2));
            var newest = Results(Day.AddDays(1), tone: true);
            foreach (var r in new[] { old, empty, newest })
                repo.SaveTestResults(r);

            // The list is sorted by Time, newest first. The test with no parts is left out even
            // though it is the newest (Day + 2).
            Assert.Equal(new[] { newest.Id, old.Id }, repo.GetAllTestsResults().Select(r => r.Id).ToArray());
            // GetTestResults still finds the test with no parts, and each of its parts comes back
            // null.
            var bare = repo.GetTestResults(empty.Id);
            Assert.Equal(Day.AddDays(2), bare.Time);
            Assert.Null(bare.QuestionnaireResults);
            Assert.Null(bare.SpeechTestResults);
            Assert.Null(bare.ToneTestResults);
            // An id with no stored test yields null rather than an exception.
            Assert.Null(repo.GetTestResults(empty.Id + 100));
        }

        [Fact]
        public void DeleteRemovesTheTestAndItsRowsOnly()
        {
            using var repo = NewRepository();
            var gone = Results(Day, questionnaire: true, speech: true, tone: true);
            var kept = Results(Day, questionnaire: true);
            repo.SaveTestResults(gone);
            repo.SaveTestResults(kept);

            repo.DeleteTest(gone.Id);

            Assert.Null(repo.GetTestResults(gone.Id));
            // After the delete, only kept's single questionnaire row is left. The deleted test's
            // rows in all three child tables are removed, and no other test's rows are touched.
            Assert.Equal((1, 0, 0), (repo.Table<QuestionnaireResult>().Count(), repo.Table<SpeechTestResult>().Count(), repo.Table<ToneTestResult>().Count()));
            Assert.Equal(new[] { kept.Id }, repo.GetAllTestsResults().Select(r => r.Id).ToArray());
        }

        [Fact]
        public void RenameKeepsTheTitleOnAnEmptyNameAndThePromptIsMarkedPerTest()
        {
            using var repo = NewRepository();
            var a = Results(Day, "Before", questionnaire: true);
            var b = Results(Day, questionnaire: true);
            repo.SaveTestResults(a);
            repo.SaveTestResults(b);

            repo.RenameTest(a.Id, "After");
            // An empty name leaves the earlier title "After" in place.
            repo.RenameTest(a.Id, "");
            // Renaming does not set the prompt flag; only SetRenamePrompted does.
            Assert.False(repo.GetRenamePrompted(a.Id));
            repo.SetRenamePrompted(a.Id);

            var back = repo.GetTestResults(a.Id);
            Assert.Equal(("After", true), (back.Title, back.RenamePrompted));
            // b is the last test saved, so b.Id + 1 has no test, and its name comes back as an
            // empty string.
            Assert.Equal("", repo.GetTestName(b.Id + 1));
            // The flag set on a does not carry over to b.
            Assert.False(repo.GetRenamePrompted(b.Id));
        }

        [Fact]
        public void AnyResultsExistChangedIsRaisedOnlyWhenTheAnswerChanges()
        {
            using var repo = NewRepository();
            var raised = new List<bool>();
            // Each time the event is raised, the handler records the answer it sees at that
            // moment.
            repo.AnyResultsExistChanged += (s, e) => raised.Add(repo.AnyResultsExist());
            var a = Results(Day, speech: true);
            var b = Results(Day, tone: true);

            repo.SaveTestResults(a);
            repo.SaveTestResultsAndGetTest(b);
            repo.DeleteTest(a.Id);
            // Only the first save changes the answer, from false to true. The second save and
            // deleting a keep it true, so there is one raise.
            Assert.Equal(new[] { true }, raised);

            repo.DeleteTest(b.Id);
            // A test with no parts does not count as a result, so this save leaves the answer
            // false and raises nothing.
            repo.SaveTestResults(Results(Day));

            // Deleting b turns the answer to false, which is the single further raise.
            Assert.Equal(new[] { true, false }, raised);
            Assert.False(repo.AnyResultsExist());
        }
    }
}
