using System;

namespace SoundCheckMono.Common
{
	/// <summary>
	/// Event args for when a circular geofence region is exited.
	/// </summary>
	public partial class CircularGeoRegionExitedEventArgs
	{
		/// <summary>
		/// Carries the region that was exited when RegionExited is raised.
		/// </summary>
		public CircularGeoRegionExitedEventArgs (ICircularGeoRegion circularGeoRegion) : base(circularGeoRegion.ID.ToString())
		{
			CircularGeoRegion = circularGeoRegion;
		}
		
		public ICircularGeoRegion CircularGeoRegion {
			get;
			private set;
		}
	}
}
