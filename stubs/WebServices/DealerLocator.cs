// Stand-in for the dealer locator service behind FindAProfessionalWebService: zip lookup and distance search over small data files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace StandIn.WebServices
{
    /// <summary>One entry of data/professionals.json: the reply's location fields except Distance.</summary>
    public class Professional
    {
        public string StreetAddress { get; set; }
        public string BusinessName { get; set; }
        public string SecondBusinessName { get; set; }
        public string CityStateZip { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public bool Preferred { get; set; }
        public string PhoneNumber { get; set; }
        public string StreetAddress2 { get; set; }
        public string StreetAddress3 { get; set; }
        public string FaxNumber { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        public string Country { get; set; }
    }

    /// <summary>Reply shape; property names are the app's DTO names (WebServiceSearchResults).</summary>
    public class LocatorReply
    {
        public int ResultCount { get; set; }
        public string Zipcode { get; set; }
        public LocatorUserLocation UserLocation { get; set; }
        public LocatorLocation[] Locations { get; set; }
        public object[] DefaultObjectList { get; set; }
    }

    public class LocatorUserLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>One entry of the reply's Locations, in WebServiceSearchResultsLocation's order.</summary>
    public class LocatorLocation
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

    public sealed class DealerLocator
    {
        private const double EarthRadiusMiles = 3958.8;

        private readonly Dictionary<string, (double Latitude, double Longitude)> _zips;
        private readonly Professional[] _professionals;

        private DealerLocator(Dictionary<string, (double, double)> zips, Professional[] professionals)
        {
            _zips = zips;
            _professionals = professionals;
        }

        /// <summary>Reads zipcodes.csv (zip,latitude,longitude) and professionals.json from the folder.</summary>
        public static DealerLocator Load(string dataFolder)
        {
            string zipFile = Path.Combine(dataFolder, "zipcodes.csv");
            string proFile = Path.Combine(dataFolder, "professionals.json");

            var zips = new Dictionary<string, (double, double)>(StringComparer.Ordinal);
            int lineNumber = 0;
            foreach (string line in File.ReadAllLines(zipFile))
            {
                lineNumber++;
                string trimmed = line.Trim();
                if (trimmed.Length == 0 || trimmed.StartsWith("#", StringComparison.Ordinal)) continue;
                string[] parts = trimmed.Split(',');
                if (lineNumber == 1 && parts[0].Trim().Equals("zip", StringComparison.OrdinalIgnoreCase)) continue;
                if (parts.Length != 3
                    || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                    || !double.TryParse(parts[2].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
                {
                    throw new InvalidDataException(zipFile + ":" + lineNumber + ": expected zip,latitude,longitude");
                }
                zips[parts[0].Trim()] = (lat, lon);
            }

            Professional[] professionals;
            try
            {
                professionals = JsonSerializer.Deserialize<Professional[]>(File.ReadAllText(proFile)) ?? new Professional[0];
            }
            catch (JsonException e)
            {
                throw new InvalidDataException(proFile + ": " + e.Message, e);
            }

            return new DealerLocator(zips, professionals);
        }

        /// <summary>Null when the zip is unknown; otherwise the professionals within the miles, nearest first.</summary>
        public LocatorReply Search(string zip, double miles)
        {
            if (zip == null || !_zips.TryGetValue(zip.Trim(), out var origin)) return null;

            LocatorLocation[] found = _professionals
                .Select(p => (Professional: p, Miles: HaversineMiles(origin.Latitude, origin.Longitude, p.Latitude, p.Longitude)))
                .Where(x => x.Miles <= miles)
                .OrderBy(x => x.Miles)
                .Select(x => ToLocation(x.Professional, (int)Math.Round(x.Miles)))
                .ToArray();

            return new LocatorReply
            {
                ResultCount = found.Length,
                Zipcode = zip,
                UserLocation = new LocatorUserLocation { Latitude = origin.Latitude, Longitude = origin.Longitude },
                Locations = found,
                DefaultObjectList = new object[0],
            };
        }

        /// <summary>Great-circle distance in statute miles.</summary>
        public static double HaversineMiles(double lat1, double lon1, double lat2, double lon2)
        {
            double toRad = Math.PI / 180.0;
            double dLat = (lat2 - lat1) * toRad;
            double dLon = (lon2 - lon1) * toRad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                     + Math.Cos(lat1 * toRad) * Math.Cos(lat2 * toRad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadiusMiles * Math.Asin(Math.Min(1.0, Math.Sqrt(a)));
        }

        private static LocatorLocation ToLocation(Professional p, int distance)
        {
            return new LocatorLocation
            {
                StreetAddress = p.StreetAddress,
                BusinessName = p.BusinessName,
                SecondBusinessName = p.SecondBusinessName,
                CityStateZip = p.CityStateZip,
                Latitude = p.Latitude,
                Longitude = p.Longitude,
                Distance = distance,
                Preferred = p.Preferred,
                PhoneNumber = p.PhoneNumber,
                StreetAddress2 = p.StreetAddress2,
                StreetAddress3 = p.StreetAddress3,
                FaxNumber = p.FaxNumber,
                Email = p.Email,
                Website = p.Website,
                Country = p.Country,
            };
        }
    }
}
