/*
 * Runs a fixed five-question yes/no questionnaire through a view. Start resets state and shows the
 * first question. Each HandleResponse records an answer and then either shows the next question or
 * tells the view it is done. GetResults summarizes the recorded answers. View must be set before
 * Start.
 */
using System;
using System.Collections.Generic;

namespace HearingTestLogic_MonoTouch
{
    public class StandardQuestionnaire : IQuestionnaireController
    {
        private readonly List<QuestionnaireResult> _results = new List<QuestionnaireResult>();

        private readonly string[] questions = new string[] {
        "Do you sometimes have difficulty understanding speech on the telephone or TV?",
        "Do you sometimes feel that people are mumbling or not speaking very clearly?",
        "Do you find yourself asking people to speak up or repeat themselves?",
        "Do you experience difficulty understanding soft speech?",
        "Do you find it difficult to follow a conversation in a noisy restaurant or crowded room?"
        };
        /// <summary>
        /// Index of the question currently shown, which is also the question the next response
        /// answers.
        /// </summary>
        private int nextQuestionIndex;

        #region IQuestionnaireController

        public IQuestionnaireView View { get; set; }

        public void Start()
        {
            _results.Clear();

            nextQuestionIndex = 0;
            PresentNextQuestion();
        }

        public void HandleResponse(Boolean response)
        {
            // A yes answer is recorded as an indication. Call this only while a question is shown,
            // because after the last answer this index equals questions.Length.
            var question = questions[nextQuestionIndex];
            var result = new QuestionnaireResult
            {
                Question = question,
                Answer = response,
                IsIndication = response,
            };

            _results.Add(result);
            nextQuestionIndex++;

            if (nextQuestionIndex < questions.Length)
                PresentNextQuestion();
            else
                View.QuestionnaireIsDone();
        }
        private void PresentNextQuestion()
        {
            // Passes the zero-based position and the total, e.g. 0 and 5 for the first question.
            View.PresentQuestion(questions[nextQuestionIndex], nextQuestionIndex, questions.Length);
        }

        public QuestionnaireResults GetResults()
        {
            // The summary holds this same list rather than a copy, so a later Start also empties
            // its Results.
            return new QuestionnaireResults(_results);
        }

        #endregion
    }
}
