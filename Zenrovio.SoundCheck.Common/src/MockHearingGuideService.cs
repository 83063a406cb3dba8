/*
 * Test double that ignores the request fields. It calls the completion handler with the id given
 * at construction, then returns a finished task. Because the method is not async, an exception
 * from the handler is thrown by the call itself.
 */
using System;
using System.Threading.Tasks;

namespace Zenrovio.SoundCheck.Common
{
    public class MockHearingGuideService : IHearingGuideService
    {
        private string _id;
        private Action<string> _completionHandler;

        public MockHearingGuideService(
            string id,
            Action<string> completionHandler)
        {
            _id = id;
            _completionHandler = completionHandler;
        }

        public Task RequestHearingGuideAsync(string name, string email, string phone, string zip)
        {
            _completionHandler(_id);
            return Task.FromResult(true);
        }
    }
}
