/*
 * Async zip-code search contract, implemented by web, mock and null services.
 */
using System.Threading.Tasks;

namespace Zenrovio.SoundCheck.Common.DealerLocator
{
    public interface IFindAProfessionalService
    {
        Task<ZipCodeSearchResults> SearchAsync(string zipCode);
    }
}
