/*
 * Detects circular regions by polling location. StartMonitoring turns on provider updates. The
 * first location accurate to within 1500 m and no more than 10 minutes old is tested against the
 * registered regions, which raises RegionEntered or RegionExited, and then updates stop. Provider
 * errors surface as ErrorWithGeofencing. AddCircularRegion and RemoveCircularRegion only change
 * the local list.
 */
using Android.App;
using Android.Locations;
using System.Collections.Generic;
using System;
using System.Linq;
using SoundCheckMono.Common;

namespace Zenrovio.Location.Android
{
	public class GeoLocationCoordinator : IGeoRegionDetectionService, IDisposable
	{
		global::Android.Locations.Location _lastKnownLocation;
		AndroidLocationProvider _locProvider;
		Activity _activity;
		List<ICircularGeoRegion> _regions;

		bool IsLocationServiceAvailable()
		{
			return LocationHelpers.ServicesConnected(_activity);
		}

		public bool IsLocationAvailable()
		{
			return _lastKnownLocation == null ? false : true;
		}

		public GeoLocationCoordinator(Activity activity)
		{
			_activity = activity;
			_regions = new List<ICircularGeoRegion>();
			if ( _locProvider == null)
			{
				// Passing no timeout means the provider creates no timer. The provider starts
				// connecting here.
				_locProvider = new AndroidLocationProvider(
					activity,
					OnLocationUpdated,
					ErrorUpdated,
					null,
					RegistrationSucceeded,
					UnregistrationSucceeded
				);
			}
		}

		void ErrorUpdated(AndroidLocationError obj)
		{
			ErrorWithGeofencing?.Invoke(this, EventArgs.Empty);
		}

		void RegistrationSucceeded(string[] obj)
		{

		}

		void UnregistrationSucceeded(string[] obj)
		{
		}
			
		void OnLocationUpdated(global::Android.Locations.Location location)
		{
			_lastKnownLocation = location;
			// The last location is stored even when it fails these checks, so IsLocationAvailable
			// can be true for a rejected location.
			if (location != null && location.Accuracy <= 1500f  && !IsExpiredLocation(location.Time))
			{
				CheckIfGeofenceTripped();
				StopMonitoring();
			}
		}

		bool IsExpiredLocation(long androidTime)
		{
			var time = AndroidDateUtils.FromAndroidDate(androidTime);
			// A location counts as expired when it is more than 10 minutes old. For example, a fix
			// from 12:00 checked at 12:11 is expired.
			return time.AddMinutes(10) < DateTime.Now;
		}

		void OnLocationError(object sender, LocationErrorEventArgs error)
		{
		}

		public event System.EventHandler<CircularGeoRegionEnteredEventArgs> RegionEntered;

		public event System.EventHandler<CircularGeoRegionExitedEventArgs> RegionExited;

		public event System.EventHandler ErrorWithGeofencing;

		public void StartMonitoring()
		{
			_locProvider.StartListeningForUpdates();
		}

		public void StopMonitoring()
		{
			_locProvider.StopListeningForUpdates();
		}

		public void AddCircularRegion(ICircularGeoRegion region)
		{
			_regions.Add(region);
		}

		public void RemoveCircularRegion(ICircularGeoRegion region)
		{
			_regions.Remove(region);
		}

		/// <summary>
		/// Checking availability can show the Play services error dialog as a side effect.
		/// </summary>
		public bool CanDetectGeoRegions
		{
			get
			{
				return IsLocationServiceAvailable();
			}
		}

		void CheckIfGeofenceTripped()
		{			
			// Picks the first containing region in insertion order. When regions overlap, only
			// that one is reported.
			var tripped = _regions.FirstOrDefault(x => AndroidGeofenceHelpers.IsCoordinateInsideRegion(_lastKnownLocation, x));
			if ( tripped != null )
			{
				RegionEntered.SafeInvoke(this, new CircularGeoRegionEnteredEventArgs(tripped.ID.ToString()));
			}
			else
			{
				// RegionExited carries a null id, since no region contains the location.
				RegionExited.SafeInvoke(this, new CircularGeoRegionExitedEventArgs((string)null));
			}
		}

		public void Dispose()
		{
			// Stops updates, disconnects and disposes the provider, then drops the reference so a
			// second Dispose does nothing.
			if ( _locProvider != null )
			{
				_locProvider.StopListeningForUpdates();
				_locProvider.DisconnectAndDispose();
				_locProvider.Dispose();
				_locProvider = null;
			}
		}
	}
}
