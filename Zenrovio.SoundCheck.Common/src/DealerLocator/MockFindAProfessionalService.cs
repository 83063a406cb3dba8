/*
 * Test double for the search service: SearchAsync ignores the zip code and returns the preset
 * results after the delay given to the constructor.
 */
using System;
using System.Threading.Tasks;

namespace Zenrovio.SoundCheck.Common.DealerLocator
{
    public class MockFindAProfessionalService : IFindAProfessionalService
    {
        private ZipCodeSearchResults _results;
        private TimeSpan _delay;

        public MockFindAProfessionalService(ZipCodeSearchResults results, TimeSpan delay)
        {
            _results = results;
            _delay = delay;
        }

        public async Task<ZipCodeSearchResults> SearchAsync(string zipCode)
        {
            // A zero delay finishes at once; a negative delay other than infinite throws.
            await Task.Delay(_delay);

            return _results;
        }
    }
}
