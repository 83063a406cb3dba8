using System;

namespace SoundCheckMono.Common
{
	/// <summary>
	/// Event args for when a circular geofence region is entered.
	/// </summary>
	public partial class CircularGeoRegionEnteredEventArgs
	{
		/// <summary>
		/// Carries the region that was entered when RegionEntered is raised.
		/// </summary>
		public CircularGeoRegionEnteredEventArgs (ICircularGeoRegion circularGeoRegion) : base(circularGeoRegion.ID.ToString())
		{
			CircularGeoRegion = circularGeoRegion;
		}
		
		public ICircularGeoRegion CircularGeoRegion {
			get;
			private set;
		}
	}
}
