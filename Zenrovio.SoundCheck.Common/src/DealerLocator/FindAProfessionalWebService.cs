/*
 * Looks up hearing professionals near a zip code over HTTP. SearchAsync builds a GET URL from the
 * base URL and the zip code, and reads the whole response body as JSON. It deserializes that body
 * into WebServiceSearchResults and maps each location through HearingProfessionalFromLocation. It
 * returns the user's coordinates together with the mapped array. Nothing is caught, so network and
 * JSON errors reach the caller unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Zenrovio.SoundCheck.Common.DealerLocator
{
    public class FindAProfessionalWebService : IFindAProfessionalService
    {
        /// <summary>
        /// Base URL; any trailing slashes are trimmed when each request is built.
        /// </summary>
        private string _url;

        public FindAProfessionalWebService(string url)
        {
            _url = url;
        }

        public async Task<ZipCodeSearchResults> SearchAsync(string zipCode)
        {
            // Base "svc/" and zip "02134" give "svc/02134/true/false/125".
            var request = (HttpWebRequest)WebRequest.Create(
                string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}/{1}/true/false/125",
                    _url.TrimEnd('/'),
                    zipCode
                )
            );
            request.Method = "GET";

            string json = null;
            using (var stream = (await request.GetResponseAsync()).GetResponseStream())
            using (var reader = new StreamReader(stream))
            {
                json = reader.ReadToEnd();
            }

            // If the JSON has no Locations, the array stays null and the Select below throws
            // ArgumentNullException; a missing UserLocation leaves both coordinates at zero.
            var results = JsonConvert.DeserializeObject<WebServiceSearchResults>(json);

            return new ZipCodeSearchResults(
                results.UserLocation.Latitude,
                results.UserLocation.Longitude,
                results.Locations.Select((l) => HearingProfessionalFromLocation(l)).ToArray()
            );
        }

        /// <summary>
        /// Copies only eight fields; the second business name, extra address lines, fax, email,
        /// website and country are dropped.
        /// </summary>
        private HearingProfessional HearingProfessionalFromLocation(WebServiceSearchResultsLocation location)
        {
            return new HearingProfessional()
            {
                Name = location.BusinessName,
                Address = location.StreetAddress,
                CityStateZip = location.CityStateZip,
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                DistanceMiles = location.Distance,
                Preferred = location.Preferred,
                Phone = location.PhoneNumber
            };
        }
    }
}
