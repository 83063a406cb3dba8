/*
 * Tests the hearing test result classes and the two standard test runners. Tone results turn the
 * measured levels into hearing levels per frequency and average them per ear, per band and over
 * the worse ear. Questionnaire and speech results decide warnings from the share of yes answers or
 * misses. The runners are driven by a fake view that answers from inside each presentation call,
 * so Start runs the whole test before it returns.
 */
using System.Collections.Generic;
using System.Linq;
using HearingTestLogic_MonoTouch;
using Xunit;

namespace SoundCheck.Tests.Logic
{
    public class HearingTestResultsTests
    {
        static Dictionary<int, float> At(params (int hz, float db)[] levels) => levels.ToDictionary(l => l.hz, l => l.db);

        [Fact]
        public void ToneResultsAreStoredAsHearingLevelPerFrequency()
        {
            // The same 40 dB at every frequency shows each frequency's offset: -14.25 at 250,
            // -5.75 at 500, +0.25 at 6000, and so on.
            var results = new ToneTestResults(
                At((250, 40), (500, 40), (1000, 40), (2000, 40), (4000, 40), (6000, 40), (3000, 40)), null);

            Assert.Equal(At((250, 25.75f), (500, 34.25f), (1000, 40), (2000, 37.25f), (4000, 37.25f), (6000, 40.25f), (3000, 40)),
                results.HearingLevels[Side.Left]);
            // A null right ear becomes an empty dictionary, not null.
            Assert.Empty(results.HearingLevels[Side.Right]);
        }

        [Fact]
        public void AveragesArePerEarPerBandAndTheWorseEarOverall()
        {
            // Left becomes 20, 30, 40 and 50 after the offsets, averaging 35; right becomes 10
            // throughout.
            var results = new ToneTestResults(
                At((500, 25.75f), (1000, 30), (2000, 42.75f), (4000, 52.75f)),
                At((500, 15.75f), (1000, 10), (2000, 12.75f), (4000, 12.75f)));

            Assert.Equal(35f, results.AverageHearingLevel(Side.Left));
            Assert.Equal(10f, results.AverageHearingLevel(Side.Right));
            Assert.Equal(35f, results.AverageHearingLevel());
            // Low is the 500 Hz level (20), Medium averages 1000 and 2000 ((30+40)/2), and High is
            // the 4000 Hz level (50).
            Assert.Equal(20f, results.AverageHearingLevel(Side.Left, FrequencyBand.Low));
            Assert.Equal(35f, results.AverageHearingLevel(Side.Left, FrequencyBand.Medium));
            Assert.Equal(50f, results.AverageHearingLevel(Side.Left, FrequencyBand.High));
            Assert.True(results.HasHearingLoss(Side.Left));
            Assert.False(results.HasHearingLoss(Side.Right));
        }

        [Theory]
        [InlineData(30f, false, 0)]
        [InlineData(35f, true, 1)]
        [InlineData(40f, true, 2)]
        [InlineData(45f, true, 3)]
        [InlineData(45.5f, true, 4)]
        public void EachFiveDecibelsOverThirtyInTheWorseEarAddsAChallengingEnvironment(float worseEar, bool loss, int count)
        {
            // The 1000 Hz offset is 0, so the right ear's hearing level equals worseEar and is the
            // worse ear.
            var results = new ToneTestResults(At((1000, 0)), At((1000, worseEar)));

            Assert.Equal(loss, results.HasHearingLoss());
            var all = new[] { ListeningEnvironment.ChildrensVoices, ListeningEnvironment.GroupSettings,
                ListeningEnvironment.Conversations, ListeningEnvironment.Whispering };
            // Environments come in a fixed order; 30 gives none, 35, 40 and 45 give one, two and
            // three, and 45.5 gives all four.
            Assert.Equal(all.Take(count), results.GetChallengingListeningEnvironments());
        }

        [Fact]
        public void QuestionnaireWarnsWhenMoreThanATenthAreYes()
        {
            var answers = new[] { true, false, false, false, false }
                .Select((yes, i) => new QuestionnaireResult { Question = "q" + i, Answer = yes, IsIndication = yes }).ToList();

            var oneYes = new QuestionnaireResults(answers);
            // One yes in five is 20%, above a tenth, so it warns.
            Assert.True(oneYes.IsWarning);
            Assert.Equal(new[] { "q0" }, oneYes.Indications);
            Assert.False(new QuestionnaireResults(answers.Skip(1).ToList()).IsWarning);
            Assert.False(new QuestionnaireResults(new List<QuestionnaireResult>()).IsWarning);
            // Null answers give no warning and null indications.
            var none = new QuestionnaireResults(null);
            Assert.False(none.IsWarning);
            Assert.Null(none.Indications);
        }

        [Fact]
        public void SpeechTestWarnsOnlyWhenMoreThanOneWordInTenIsMissed()
        {
            // The first misses words are marked wrong.
            List<SpeechTestResult> Words(int misses) => Enumerable.Range(0, 10)
                .Select(i => new SpeechTestResult { Word = "w" + i, IsCorrect = i >= misses }).ToList();

            var oneMiss = new SpeechTestResults(Words(1));
            Assert.Equal(new[] { "w0" }, oneMiss.Indications);
            // One miss in ten is listed but does not warn; two do.
            Assert.False(oneMiss.IsWarning);
            Assert.True(new SpeechTestResults(Words(2)).IsWarning);
            Assert.False(new SpeechTestResults(null).IsWarning);
        }

        /// <summary>
        /// Answers synchronously from inside each present call, which drives the runner on to the
        /// next item; Done counts the done calls.
        /// </summary>
        class View : IQuestionnaireView, ISpeechTestView
        {
            public readonly List<string> Shown = new List<string>();
            public int Done;
            public System.Action<string> Answer;

            public void PresentQuestion(string question, int questionIndex, int questionsCount)
            {
                Shown.Add($"{questionIndex}/{questionsCount}");
                Answer(question);
            }

            public void QuestionnaireIsDone() => Done++;

            public void PresentSpeechTestWord(string word, string[] foils, int wordIndex, int wordsCount)
            {
                // The runner must never offer the right word among the foils.
                Assert.DoesNotContain(word, foils);
                Shown.Add($"{wordIndex}/{wordsCount}");
                // The first two words get a wrong foil, and the rest get the right word in lower
                // case, which must still score as correct.
                Answer(wordIndex < 2 ? foils[0] : word.ToLowerInvariant());
            }

            public void SpeechTestIsDone() => Done++;
        }

        [Fact]
        public void QuestionnaireAsksFiveQuestionsInOrderThenEnds()
        {
            var questionnaire = new StandardQuestionnaire();
            var view = new View();
            var asked = 0;
            // Only the first question is answered yes.
            view.Answer = q => questionnaire.HandleResponse(asked++ == 0);
            questionnaire.View = view;

            questionnaire.Start();

            // Indexes start at 0 and the count is 5.
            Assert.Equal(new[] { "0/5", "1/5", "2/5", "3/5", "4/5" }, view.Shown);
            Assert.Equal(1, view.Done);
            var results = questionnaire.GetResults();
            Assert.Equal(new[] { results.Results[0].Question }, results.Indications);
            Assert.True(results.IsWarning);
        }

        [Fact]
        public void SpeechTestOffersTenWordsAndScoresAnswersIgnoringCase()
        {
            var test = new StandardSpeechTest();
            var view = new View();
            view.Answer = test.HandleResponse;
            test.View = view;

            test.Start();

            // The first two words presented, Burn and Hash, are the misses, listed in order, and
            // two misses warn.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i + "/10"), view.Shown);
            Assert.Equal(1, view.Done);
            var results = test.GetResults();
            Assert.Equal(new[] { "Burn", "Hash" }, results.Indications);
            Assert.True(results.IsWarning);
        }
    }
}
