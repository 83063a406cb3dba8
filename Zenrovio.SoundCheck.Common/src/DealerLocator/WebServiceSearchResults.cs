/*
 * JSON shape of the search response, filled by Newtonsoft by property name; the web service reads
 * only UserLocation and Locations.
 */
namespace Zenrovio.SoundCheck.Common.DealerLocator
{
    internal struct WebServiceSearchResults
    {
        public int ResultCount { get; set; }
        public string Zipcode { get; set; }
        public WebServiceSearchResultsUserLocation UserLocation { get; set; }
        public WebServiceSearchResultsLocation[] Locations { get; set; }
        public object[] DefaultObjectList { get; set; }
    }
}
