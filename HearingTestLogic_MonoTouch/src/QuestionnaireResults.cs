/*
 * Summarizes questionnaire answers: the questions flagged as indications become Indications, and
 * IsWarning is set when more than a tenth of all answers are indications.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SoundCheckMono.Common;

namespace HearingTestLogic_MonoTouch
{
    public class QuestionnaireResults
    {
        public QuestionnaireResults(IReadOnlyList<QuestionnaireResult> results)
        {
            // With null input, Results becomes an empty list, Indications stays null and IsWarning
            // stays false.
            if (results != null)
            {
                Results = results;
                Indications = Results
                                .Where(result => result.IsIndication)
                                .Select(result => result.Question)
                                .ToList()
                                .AsReadOnly();

                // With five questions, one indication gives 1/5 = 0.2, which is above 0.10. An
                // empty non-null list gives 0/0 = NaN, which compares false, so there is no
                // warning.
                var percentage = (float)Indications.Count() / results.Count();
                IsWarning = percentage > 0.10;
            }
            else
                Results = new List<QuestionnaireResult>();
        }

        public IReadOnlyList<QuestionnaireResult> Results { get; private set; }

        public IReadOnlyList<String> Indications { get; private set; }

        public Boolean IsWarning { get; private set; }
    }
}
