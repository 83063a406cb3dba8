/*
 * Unit tests for shared helpers that need no device. They cover curve lookup and decibel
 * conversions, the message hub and command objects, app-link parsing, and the JSON written by the
 * location store and the results model.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SoundCheckMono.Commmon.Messaging;
using SoundCheckMono.Common;
using Xunit;

namespace SoundCheck.Tests.Logic
{
    public class CommonTests
    {
        /// <summary>
        /// Builds a curve from the points in the order given.
        /// </summary>
        static Curve Line(params (double x, double y)[] points)
        {
            var curve = new Curve();
            foreach (var (x, y) in points)
                curve.AddCurvePoint(new CurvePoint(x, y));
            return curve;
        }

        [Fact]
        public void CurveLookupInterpolatesInsideAndExtrapolatesFromTheEndSegments()
        {
            var curve = Line((0, 0), (10, 20), (20, 30));

            // x 5 is halfway from (0,0) to (10,20), so y is 10.
            Assert.Equal(10, MathUtils.InterpolateYForX(5, 0, 0, 10, 20));
            Assert.Equal(25, MathUtils.CalculateYForX(15, curve));
            // Outside the points, lookup continues the end segments: slope 2 gives -10 at x -5,
            // and slope 1 gives 40 at x 30.
            Assert.Equal(-10, MathUtils.CalculateYForX(-5, curve));
            Assert.Equal(40, MathUtils.CalculateYForX(30, curve));
        }

        [Fact]
        public void DecibelConversionsGoThroughTheCurveAndItsInverse()
        {
            // Maps 0 dB SPL to -60 dBFS and 100 to 0.
            var splToFs = Line((0, -60), (100, 0));

            Assert.Equal(-30, MathUtils.DbsplToDbfs(50, splToFs));
            Assert.Equal(50, MathUtils.DbfsToDbspl(-30, splToFs));
            // The inverse lookup leaves the curve's points as they were.
            Assert.Equal(0, splToFs.Points[0].X);
            // 0 dB SPL is -60 dBFS, and 10^(-60/20) is 0.001.
            Assert.Equal(0.001, MathUtils.DbsplToDecimal(0, splToFs), 10);
        }

        enum Topic { A, B }

        [Fact]
        public void MessageCenterCallsTheSubscribersOfAMessageUntilTheyUnsubscribe()
        {
            // The instance is per type argument; the private Topic enum keeps these subscriptions
            // apart from the app's.
            var center = MessageCenter<Topic>.Instance;
            var calls = new List<string>();
            MessageCenter<Topic>.MessageHandler first = (m, s, a) => calls.Add($"1:{m}:{s}:{a}");
            MessageCenter<Topic>.MessageHandler second = (m, s, a) => calls.Add($"2:{m}");
            center.SubscribeToMessage(Topic.A, first);
            center.SubscribeToMessage(Topic.A, second);
            center.SubscribeToMessage(Topic.B, second);

            // A 7 reaches both handlers, A 8 only the second, and A 9 none, while B stays
            // subscribed, giving four calls in all.
            center.SendMessage(Topic.A, "me", 7);
            center.UnsubscribeFromMessage(Topic.A, first);
            center.SendMessage(Topic.A, "me", 8);
            center.UnsubscribeFromMessage(Topic.A, second);
            center.SendMessage(Topic.A, "me", 9);
            center.SendMessage(Topic.B, "me", 11);

            Assert.Equal(new[] { "1:A:me:7", "2:A", "2:A", "2:B" }, calls);
        }

        [Fact]
        public void DelegateCommandRunsItsActionAndAsksItsPredicate()
        {
            var executed = new List<object>();
            var command = new DelegateCommand(p => executed.Add(p), p => (int)p > 1);
            var raised = 0;
            // Adds 1 when the sender is the command and 100 otherwise, so a total of 1 means one
            // call sent from the command.
            command.CanExecuteChanged += (s, e) => raised += s == command ? 1 : 100;

            command.Execute(5);
            command.RaiseCanExecuteChanged();

            Assert.Equal(new object[] { 5 }, executed);
            Assert.Equal(1, raised);
            Assert.False(command.CanExecute(1));
            Assert.True(command.CanExecute(2));
            // With no predicate a command can always run, and raising with no subscribers does not
            // throw.
            Assert.True(new DelegateCommand(p => { }).CanExecute(null));
            new DelegateCommand(p => { }).RaiseCanExecuteChanged();
        }

        [Fact]
        public void JavascriptResultWrapperReadsTheIdOfAnAppLink()
        {
            // Only the app scheme with a list query yields an id; another scheme and the empty
            // string give null.
            Assert.Equal(10, JavascriptResultWrapper.GetInstance("myapp://dosomething?list=10").Id);
            Assert.Null(JavascriptResultWrapper.GetInstance("http://www.vendor.example/?id=3"));
            Assert.Null(JavascriptResultWrapper.GetInstance(""));
        }

        [Fact]
        public void LocationStoreListsCountriesSortedWithStableIdsAndWritesThemAsJson()
        {
            // Forty-two locations with ids 0 to 41, each once, but the list is sorted by country,
            // so ids are out of order.
            var locations = ZenrovioLocationStore.GetZenrovioLocations();
            var json = JObject.Parse(ZenrovioLocationStore.ToJson(locations, new Location("42.5", "-71.1")));

            Assert.Equal(Enumerable.Range(0, 42), locations.Select(l => l.Id).OrderBy(i => i));
            Assert.Equal(locations.Select(l => l.Country).OrderBy(c => c), json["locations"].Select(l => (string)l["Country"]));
            Assert.Equal((20, "Argentina"), (locations[0].Id, locations[0].Country));
            Assert.Equal((34, "Vietnam"), (locations[41].Id, locations[41].Country));
            // The given current location is written under "location" as the same strings.
            Assert.Equal("42.5", (string)json["location"]["Lat"]);
        }

        [Fact]
        public void ResultsModelJsonHoldsAllThreeResultsAndPagesOneToThreeGiveTheirDetails()
        {
            var model = new TestResultsModel();
            model.SetCommonDetails("Left", "Right", "Loss", "Normal");
            model.SetArticulationDetails("Speech", "text", true, 90, 80, "speech");
            // Frequency and audiogram details may be empty, and the audiogram's right scores may
            // be null.
            model.SetFrequencyDetails("", "", "", "", "", 0, 0, 0, 0, 0, 0, "frequency");
            model.SetAudiogramDetails("", "", "", "", "", "", new[] { 10.0, 20 }, null, "audiogram");

            var json = JObject.Parse(model.ToJson());

            Assert.Equal("Loss", (string)json["HearingLossText"]);
            Assert.Equal(80, (double)json["ArticulationResult"]["RightScore"]);
            Assert.Equal("frequency", (string)json["FrequencyResult"]["DetailsText"]);
            Assert.Equal(new[] { 10.0, 20 }, json["AudiogramResult"]["LeftScores"].Select(v => (double)v));
            // Indexes 1 to 3 give the details text of speech, frequency and audiogram; 0 and 4
            // give "", and a model with no details set gives null.
            Assert.Equal(new[] { "", "speech", "frequency", "audiogram", "" }, Enumerable.Range(0, 5).Select(model.GetResultText));
            Assert.Null(new TestResultsModel().GetResultText(2));
        }
    }
}
