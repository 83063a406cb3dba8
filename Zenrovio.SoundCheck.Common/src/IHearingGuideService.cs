/*
 * Async contract for requesting the hearing guide for a contact.
 */
using System.Threading.Tasks;

namespace Zenrovio.SoundCheck.Common
{
    public interface IHearingGuideService
    {
        Task RequestHearingGuideAsync(string name, string email, string phone, string zip);
    }
}
