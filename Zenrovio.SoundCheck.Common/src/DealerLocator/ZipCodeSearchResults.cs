/*
 * Search result given to callers: the searched point's coordinates and the professionals found.
 * The setters are internal, so outside callers use the constructor; a default instance has
 * Professionals null.
 */
namespace Zenrovio.SoundCheck.Common.DealerLocator
{
    public struct ZipCodeSearchResults
    {
        public ZipCodeSearchResults(
            double latitude,
            double longitude,
            HearingProfessional[] professionals)
        {
            Latitude = latitude;
            Longitude = longitude;
            Professionals = professionals;
        }

        public double Latitude { get; internal set; }
        public double Longitude { get; internal set; }
        public HearingProfessional[] Professionals { get; internal set; }
    }
}
