using System;

namespace SoundCheckMono.Common
{
	/// <summary>
	/// Allows detection of geo-fencing regions that have been entered or exited.
	/// </summary>
	/// <remarks>
	/// Fires events for circular regions.
	/// </remarks>
	/// <seealso cref="IDisposable"/>
	public interface IGeoRegionDetectionService : IDisposable
	{				
		/// <summary>
		/// Check this before StartMonitoring, because some devices cannot detect regions.
		/// </summary>
		bool CanDetectGeoRegions {
			get;
		}
		
		void StartMonitoring ();
		
		void StopMonitoring ();
		
		void AddCircularRegion (ICircularGeoRegion region);
		
		void RemoveCircularRegion (ICircularGeoRegion region);
		
		event EventHandler<CircularGeoRegionEnteredEventArgs> RegionEntered;
		event EventHandler<CircularGeoRegionExitedEventArgs> RegionExited;
		/// <summary>
		/// Raised when geofencing fails, without any further detail.
		/// </summary>
		event EventHandler ErrorWithGeofencing;
	}
}
