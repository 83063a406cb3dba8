/*
 * Declares a questionnaire controller, started and then fed yes/no answers, and the view it drives
 * by presenting numbered questions and signalling completion.
 */
using SoundCheckMono.Common;

namespace HearingTestLogic_MonoTouch
{
    public interface IQuestionnaireController
    {
        IQuestionnaireView View { get; set; }

        void Start();

        void HandleResponse(bool response);

        QuestionnaireResults GetResults();

    }

    public interface IQuestionnaireView
    {
        void PresentQuestion(string question, int questionIndex, int questionsCount);

        void QuestionnaireIsDone();
    }

}
