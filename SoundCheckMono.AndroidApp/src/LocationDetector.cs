/*
 * Turns the locations held by EventLocationService.DefaultService into circular regions watched by
 * the geo-region service, and turns that service's enter and exit events into LocationChanged
 * events. StartMonitoring builds the region list, subscribes its two handlers and starts the
 * service; StopMonitoring undoes each of these. Both return at once when already in that state, so
 * calling either twice adds no duplicate regions or handlers. The locations are read only when
 * monitoring starts, so a store refreshed later takes effect only after a stop and a new start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoundCheckMono.Common;

namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// Like StadiumDetector, for the stored event locations: it watches one circular region per
    /// location and tells which location, with its event on now, the device is at.
    /// </summary>
    public class LocationDetector
    {
        /// <summary>
        /// Pairs each watched region with its location, so an entered region's ID leads back to the
        /// location; StopMonitoring also uses the keys to remove the regions.
        /// </summary>
        private readonly List<KeyValuePair<ICircularGeoRegion, EventLocation>> _regions = new List<KeyValuePair<ICircularGeoRegion, EventLocation>>();
        private bool _isMonitoring;

        public LocationDetector(IGeoRegionDetectionService geoRegionService)
        {
            GeoRegionService = geoRegionService;
        }

        protected IGeoRegionDetectionService GeoRegionService { get; private set; }

        public event EventHandler<LocationEnteredEventArgs> LocationChanged;

        public void StartMonitoring()
        {
            if (_isMonitoring)
            {
                return;
            }

            // With the store empty or not yet loaded, no regions are added, yet the service is
            // still subscribed to and started.
            foreach (var location in EventLocationService.DefaultService.Locations)
            {
                var region = new CircularGeoRegion(location.Latitude, location.Longitude, location.RadiusInMeters);
                _regions.Add(new KeyValuePair<ICircularGeoRegion, EventLocation>(region, location));
                GeoRegionService.AddCircularRegion(region);
            }

            GeoRegionService.RegionEntered += GeoRegionService_RegionEntered;
            GeoRegionService.RegionExited += GeoRegionService_RegionExited;
            GeoRegionService.StartMonitoring();
            _isMonitoring = true;
        }

        public void StopMonitoring()
        {
            if (!_isMonitoring)
            {
                return;
            }

            // The service is stopped before its regions are removed, and the list is cleared
            // after, so a later StartMonitoring rebuilds it from the current store.
            GeoRegionService.StopMonitoring();
            foreach (var region in _regions)
            {
                GeoRegionService.RemoveCircularRegion(region.Key);
            }

            _regions.Clear();
            GeoRegionService.RegionEntered -= GeoRegionService_RegionEntered;
            GeoRegionService.RegionExited -= GeoRegionService_RegionExited;
            _isMonitoring = false;
        }

        void GeoRegionService_RegionEntered(object sender, CircularGeoRegionEnteredEventArgs e)
        {
            // Single throws when no region's ID string equals e.RegionId, or when more than one
            // does.
            var location = _regions.Single(r => r.Key.ID.ToString() == e.RegionId).Value;
            // The location is reported even when none of its events is on now; CurrentEvent is
            // then null.
            OnLocationChanged(new LocationInfo
            {
                Location = location,
                CurrentEvent = location.Events.FirstOrDefault(ev => ev.IsValidEvent())
            });
        }

        void GeoRegionService_RegionExited(object sender, CircularGeoRegionExitedEventArgs e)
        {
            // Leaving any region reports null, meaning no location, whichever region was left.
            OnLocationChanged(null);
        }

        void OnLocationChanged(LocationInfo locationInfo)
        {
            LocationChanged?.Invoke(this, new LocationEnteredEventArgs { CurrentLocationInfo = locationInfo });
        }
    }
}
