/*
 * Declares a speech test controller, started and fed text responses, and the view it drives by
 * presenting each word with foils, its position and completion.
 */
using SoundCheckMono.Common;

namespace HearingTestLogic_MonoTouch
{
    public interface ISpeechTestController
    {
        ISpeechTestView View { get; set; }

        void Start();

        int WordsCount { get; }

        void HandleResponse(string response);

        SpeechTestResults GetResults();

    }

    public interface ISpeechTestView
    {
        void PresentSpeechTestWord(string word, string[] foils, int wordIndex, int wordsCount);

        void SpeechTestIsDone();
    }

}
