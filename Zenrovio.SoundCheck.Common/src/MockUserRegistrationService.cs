/*
 * Test double that ignores the info and calls the handler with the constructor's id before
 * returning a finished task. A handler exception, or a null handler, throws from the call itself.
 */
using System.Threading.Tasks;

namespace Zenrovio.SoundCheck.Common
{
    public class MockUserRegistrationService : IUserRegistrationService
    {
        private string _id;
        private System.Action<string> _completionHandler;

        public MockUserRegistrationService(string id, System.Action<string> completionHandler)
        {
            _id = id;
            _completionHandler = completionHandler;
        }

        public Task RegisterAsync(UserRegistrationInfo info)
        {
            _completionHandler(_id);
            return Task.FromResult(true);
        }
    }
}
