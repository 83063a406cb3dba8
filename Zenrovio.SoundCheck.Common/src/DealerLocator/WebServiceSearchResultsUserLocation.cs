/*
 * Coordinates of the searched point; any value missing from the response stays zero.
 */
namespace Zenrovio.SoundCheck.Common.DealerLocator
{
    internal struct WebServiceSearchResultsUserLocation
    {
        public double Longitude { get; set; }
        public double Latitude { get; set; }
    }
}
