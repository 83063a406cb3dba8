// Stand-in for the dealer locator service behind FindAProfessionalWebService: zip lookup and distance search over small data files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn.WebServices
{
    /// <summary>Reply shape; property names are the app's DTO names (WebServiceSearchResults).</summary>
    public class LocatorReply
    {
        public int ResultCount { get; set; }
        public string Zipcode { get; set; }
        public LocatorUserLocation UserLocation { get; set; }
        /// <summary>The professionals' entries of data/professionals.json, each with its Distance added.</summary>
        public JsonObject[] Locations { get; set; }
        public object[] DefaultObjectList { get; set; }
    }

    public class LocatorUserLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public sealed class DealerLocator
    {
        private const double EarthRadiusMiles = 3958.8;

        private readonly Dictionary<string, (double Latitude, double Longitude)> _zips;
        private readonly JsonObject[] _professionals;

        private DealerLocator(Dictionary<string, (double, double)> zips, JsonObject[] professionals)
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

            JsonObject[] professionals;
            try
            {
                professionals = JsonNode.Parse(File.ReadAllText(proFile)).AsArray().Select(p => p.AsObject()).ToArray();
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

            JsonObject[] found = _professionals
                .Select(p => (Professional: p, Miles: HaversineMiles(origin.Latitude, origin.Longitude, (double)p["Latitude"], (double)p["Longitude"])))
                .Where(x => x.Miles <= miles)
                .OrderBy(x => x.Miles)
                .Select(x => WithDistance(x.Professional, (int)Math.Round(x.Miles)))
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

        private static JsonObject WithDistance(JsonObject professional, int distance)
        {
            var location = (JsonObject)professional.DeepClone();
            location["Distance"] = distance;
            return location;
        }
    }
}
