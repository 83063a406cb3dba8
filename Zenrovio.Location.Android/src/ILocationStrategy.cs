/*
 * Contract for a strategy that reacts to geofence entry and exit, location fixes, and geofence
 * monitoring failure.
 */
using Android.Gms.Location;

namespace Zenrovio.Location.Android
{
    //  Monitor the user's location
    public interface ILocationStrategy
    {
        void RegionEntered(IGeofence region);
        void RegionLeft(IGeofence region);
        void UserLocationUpdated(global::Android.Locations.Location location);
        bool RequiresLocationUpdates { get; }
        void RegionMonitoringFailed();
    }
}
