using System;

namespace SoundCheckMono.Common
{
	/// <summary>
	/// Event args for when a circular geofence region is entered.
	/// </summary>
	public class CircularGeoRegionEnteredEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the region that was entered when RegionEntered is raised.
		/// </summary>
		public CircularGeoRegionEnteredEventArgs (ICircularGeoRegion circularGeoRegion)
		{
			CircularGeoRegion = circularGeoRegion;
		}
		
		public ICircularGeoRegion CircularGeoRegion {
			get;
			private set;
		}
	}
}
