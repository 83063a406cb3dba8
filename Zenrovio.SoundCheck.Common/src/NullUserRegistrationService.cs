/*
 * Accepts every registration, sends nothing, and returns an already completed task.
 */
using System.Threading.Tasks;

namespace Zenrovio.SoundCheck.Common
{
    public class NullUserRegistrationService : IUserRegistrationService
    {
        public Task RegisterAsync(UserRegistrationInfo info)
        {
            return Task.FromResult(true);
        }
    }
}
