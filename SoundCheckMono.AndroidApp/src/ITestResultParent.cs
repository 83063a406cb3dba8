/*
 * Host contract that reports the current test id and sets up results email for a given id.
 */
namespace SoundCheckMono.AndroidApp
{
    public interface ITestResultParent
    {
        int GetCurrentTestId();
        void InitEmailResults(int testId);
    }
}
