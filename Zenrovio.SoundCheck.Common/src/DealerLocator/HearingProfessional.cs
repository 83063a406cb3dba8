/*
 * One hearing professional as callers see it: name, street, city line, coordinates, whole-mile
 * distance, preferred flag and phone, in a mutable struct.
 */
namespace Zenrovio.SoundCheck.Common.DealerLocator
{
    public struct HearingProfessional
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string CityStateZip { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int DistanceMiles { get; set; }
        public bool Preferred { get; set; }
        public string Phone { get; set; }
    }
}
