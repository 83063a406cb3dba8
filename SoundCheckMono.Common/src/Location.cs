/*
 * Holds a latitude and longitude pair, both kept as strings.
 */
namespace SoundCheckMono.Common {
	public class Location {
		
		public Location(string lat, string lon) {
			this.Lat = lat;
			this.Long = lon;
		}

		public string Lat { get; set; }
		public string Long { get; set; }
	}
}
