namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// A host that sends the results of a test, identified by a string id.
    /// </summary>
    public interface ITestResultParentEmail
    {
        void EmailTestSend(string testId);
    }
}
