namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// A host that emails the rendered results of a test.
    /// </summary>
    public interface ITestResultParentEmail
    {
        void EmailTestSend(string content);
    }
}
