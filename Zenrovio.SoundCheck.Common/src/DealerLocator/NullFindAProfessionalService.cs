/*
 * Search that does no lookup: each call completes at once with coordinates 0,0 and an empty,
 * non-null professionals array, whatever the zip.
 */
using System.Threading.Tasks;

namespace Zenrovio.SoundCheck.Common.DealerLocator
{
    public class NullFindAProfessionalService : IFindAProfessionalService
    {
        public Task<ZipCodeSearchResults> SearchAsync(string zipCode)
        {
            return Task.FromResult(new ZipCodeSearchResults()
            {
                Latitude = 0,
                Longitude = 0,
                Professionals = new HearingProfessional[] { }
            });
        }
    }
}
