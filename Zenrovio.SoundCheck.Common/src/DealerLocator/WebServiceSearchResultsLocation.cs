/*
 * One entry in the response's location list, filled from JSON by property name. Because it is a
 * class, a null entry in the array stays null, and mapping it would then throw. Only eight fields
 * are copied into HearingProfessional; the other seven are read but never used.
 */
namespace Zenrovio.SoundCheck.Common.DealerLocator
{
    internal class WebServiceSearchResultsLocation
    {
        public string StreetAddress { get; set; }
        public string BusinessName { get; set; }
        public string SecondBusinessName { get; set; }
        public string CityStateZip { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Distance { get; set; }
        public bool Preferred { get; set; }
        public string PhoneNumber { get; set; }
        public string StreetAddress2 { get; set; }
        public string StreetAddress3 { get; set; }
        public string FaxNumber { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        public string Country { get; set; }
    }
}
