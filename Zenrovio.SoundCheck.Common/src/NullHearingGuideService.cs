/*
 * Accepts every hearing guide request, sends nothing, and returns an already completed task.
 */
using System.Threading.Tasks;

namespace Zenrovio.SoundCheck.Common
{
    public class NullHearingGuideService : IHearingGuideService
    {
        public Task RequestHearingGuideAsync(string name, string email, string phone, string zip)
        {
            return Task.FromResult(true);
        }
    }
}
