/*
 * Runs a ten-word speech test through a view. Each row holds a target word followed by three other
 * words. Start shows the first row, HandleResponse grades the listener's choice against the target
 * and advances, and GetResults summarizes the graded trials. View must be set before Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HearingTestLogic_MonoTouch
{
    public class StandardSpeechTest : ISpeechTestController
    {
        public int WordsCount { get { return words.Count; } }

        public StandardSpeechTest()
        {
            // Field initializers run before this body, so words already exists here. The target
            // must stay first in each row, because both grading and presentation read row.First().
            words.Add(new string[] { "Burn", "Turn", "Bird", "Burp" });
            words.Add(new string[] { "Hash", "Cash", "Hat", "Pass" });
            words.Add(new string[] { "Keen", "Seen", "Keep", "Teen" });
            words.Add(new string[] { "Kite", "Site", "Bite", "Kind" });
            words.Add(new string[] { "Knock", "Clock", "Sock", "Knot" });
            words.Add(new string[] { "Pool", "School", "Tool", "Ghoul" });
            words.Add(new string[] { "Puff", "Huff", "Pug", "Pup" });
            words.Add(new string[] { "Sub", "Pub", "Tub", "Sum" });
            words.Add(new string[] { "Take", "Taste", "Cake", "Fake" });
            words.Add(new string[] { "Tip", "Sip", "Hip", "Tim" });
        }

        private List<string[]> words = new List<string[]>();
        private int nextWordIndex;
        private List<SpeechTestResult> _results = new List<SpeechTestResult>();

        #region ISpeechTestController

        public ISpeechTestView View { get; set; }

        public void Start()
        {
            _results.Clear();

            nextWordIndex = 0;
            PresentNextWord();
        }

        public void HandleResponse(String response)
        {
            var expected = words[nextWordIndex].First();
            // Grading is a case-insensitive current-culture comparison, so for the first row
            // "burn" counts as correct while "Turn" is recorded as wrong.
            var isCorrect = String.Compare(expected, response, StringComparison.CurrentCultureIgnoreCase) == 0;
            var result = new SpeechTestResult
            {
                Word = expected,
                Heard = response,
                IsCorrect = isCorrect,
            };

            _results.Add(result);
            nextWordIndex++;

            if (nextWordIndex < words.Count)
                PresentNextWord();
            else
                View.SpeechTestIsDone();
        }

        private void PresentNextWord()
        {
            var row = words[nextWordIndex];
            var expected = row.First();
            // For the first row the view receives "Burn" as the expected word and Turn, Bird and
            // Burp as options, at index 0 of 10.
            var options = row.Skip(1).ToArray();

            View.PresentSpeechTestWord(expected, options, nextWordIndex, words.Count);
        }

        public SpeechTestResults GetResults()
        {
            // The summary wraps the same _results list, not a copy.
            return new SpeechTestResults(_results);
        }

        #endregion
    }
}
