/*
 * Summarizes speech trials: the target words answered wrongly become Indications, and IsWarning is
 * set when more than a tenth of trials were wrong. A null list gives empty Results and null
 * Indications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoundCheckMono.Common;

namespace HearingTestLogic_MonoTouch
{
    public class SpeechTestResults
    {
        public SpeechTestResults(IReadOnlyList<SpeechTestResult> results)
        {
            if (results != null)
            {
                Results = results;
                Indications = Results
                                .Where(result => result.IsCorrect == false)
                                .Select(result => result.Word)
                                .ToList()
                                .AsReadOnly();

                // With ten words, one miss gives 0.1f, which equals 0.10f and does not exceed it,
                // so at least two misses are needed for a warning.
                var percentage = (float)Indications.Count() / results.Count();
                IsWarning = percentage > 0.10f;
            }
            else
                Results = new List<SpeechTestResult>();
        }

        public IReadOnlyList<SpeechTestResult> Results { get; private set; }

        public IReadOnlyList<String> Indications { get; private set; }

        public Boolean IsWarning { get; private set; }
    }
}
