/*
 * Defines the circular geofence model, a center and a radius in meters with its own Guid, and the
 * event arguments that report a region being entered or exited by that region's id as a string.
 */
using System;

namespace SoundCheckMono.Common {
	
	public class CircularGeoRegion : ICircularGeoRegion {

		public CircularGeoRegion(double latitude, double longitude, double radiusInMeters) {
			// A new Guid per instance gives each region its own id, even when two regions share
			// the same center and radius.
			ID = Guid.NewGuid();
			
			this.Latitude = latitude;
			this.Longitude = longitude;
			this.RadiusInMeters = radiusInMeters;
		}

		public Guid ID { get; private set; }

		public double Latitude { get; private set; }

		public double Longitude { get; private set; }

		public double RadiusInMeters { get; private set; }
	}
	
	
	public class CircularGeoRegionEventArgs : EventArgs {
		public CircularGeoRegionEventArgs(string regionId) {
			RegionId = regionId;
		}
		
		public string RegionId { get; private set; }
	}
	
	public partial class CircularGeoRegionEnteredEventArgs : CircularGeoRegionEventArgs {
		public CircularGeoRegionEnteredEventArgs(string regionId) : base(regionId) { }
	}
	
	public partial class CircularGeoRegionExitedEventArgs : CircularGeoRegionEventArgs {
		public CircularGeoRegionExitedEventArgs(string regionId) : base(regionId) { }		
	}
}
