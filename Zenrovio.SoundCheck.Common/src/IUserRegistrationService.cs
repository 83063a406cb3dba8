/*
 * Async contract for registering a user from a UserRegistrationInfo.
 */
using System.Threading.Tasks;

namespace Zenrovio.SoundCheck.Common
{
    public interface IUserRegistrationService
    {
        Task RegisterAsync(UserRegistrationInfo info);
    }
}
