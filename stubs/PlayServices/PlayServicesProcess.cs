// Google Play services stand-in: the Play services process of the stand-in device. It keeps the
// location listeners, geofences and activity update requests, and answers them from the device's
// settings: a change of the "location" setting delivers the new location to the listeners and
// checks the geofences; a timer per request reports the device activity. Settings change on any
// thread; everything is delivered on the UI looper (Device.Main), in the order it happened.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using StandIn;

namespace Android.Gms.Location
{
    /// <summary>
    /// All three registries share one static lock, and work queued to the UI looper checks again
    /// under that lock before delivering, so a listener or activity request removed in the meantime
    /// gets nothing. Geofence registrations start with Inside false, so AddGeofences reports an
    /// entry for a fence the device already lies within, when that fence asks for entries and the
    /// device has a fix. Expired fences are dropped at the start of every check. Activity requests
    /// are keyed by pending intent: a new request for the same intent disposes the old timer, and a
    /// tick from a replaced timer sends nothing.
    /// </summary>
    internal static class PlayServicesProcess
    {
        const string Provider = "fused";
        const double EarthRadiusMetres = 6371008.8;

        static readonly object _lock = new object();
        static readonly List<(GoogleApiClient client, ILocationListener listener)> _listeners = new List<(GoogleApiClient, ILocationListener)>();
        static readonly List<Registration> _geofences = new List<Registration>();
        static readonly Dictionary<PendingIntent, Timer> _activityTimers = new Dictionary<PendingIntent, Timer>();

        class Registration
        {
            public CircularGeofence Fence;
            public PendingIntent Intent;
            public DateTime Expires;
            public bool Inside;
        }

        static PlayServicesProcess()
        {
            Device.SettingChanged += name =>
            {
                if (name != "location")
                    return;
                lock (_lock)
                {
                    foreach (var (client, listener) in _listeners)
                        PostLocation(client, listener);
                    CheckGeofences();
                }
            };
        }

        /// <summary>Drops a client's location listeners (on disconnect).</summary>
        internal static void RemoveListeners(GoogleApiClient client)
        {
            lock (_lock)
                _listeners.RemoveAll(l => l.client == client);
        }

        /// <summary>Posts the device location, if it has one, to a listener still registered when it runs.</summary>
        static void PostLocation(GoogleApiClient client, ILocationListener listener)
        {
            var location = Android.Locations.Location.Current(Provider);
            if (location == null)
                return;
            Device.Main.Post(() =>
            {
                bool registered;
                lock (_lock)
                    registered = _listeners.Contains((client, listener));
                if (registered)
                    listener.OnLocationChanged(location);
            });
        }

        /// <summary>
        /// Compares the device location with each geofence and sends, per pending intent, one event
        /// for the geofences exited and then one for those entered. Without a fix nothing changes.
        /// Called under _lock.
        /// </summary>
        static void CheckGeofences()
        {
            var now = DateTime.UtcNow;
            _geofences.RemoveAll(r => r.Expires <= now);
            var location = Android.Locations.Location.Current(Provider);
            if (location == null)
                return;
            var sends = new List<(PendingIntent intent, int transition, List<IGeofence> fences)>();
            foreach (var r in _geofences)
            {
                var inside = DistanceMetres(location.Latitude, location.Longitude, r.Fence.Latitude, r.Fence.Longitude) <= r.Fence.Radius;
                if (inside == r.Inside)
                    continue;
                r.Inside = inside;
                var transition = inside ? Geofence.GeofenceTransitionEnter : Geofence.GeofenceTransitionExit;
                if ((r.Fence.TransitionTypes & transition) == 0)
                    continue;
                var batch = sends.FirstOrDefault(s => s.transition == transition && s.intent.Equals(r.Intent));
                if (batch.fences == null)
                    sends.Add(batch = (r.Intent, transition, new List<IGeofence>()));
                batch.fences.Add(r.Fence);
            }
            foreach (var (intent, transition, fences) in sends.OrderByDescending(s => s.transition))
            {
                var fillIn = new Intent().PutExtra(GeofencingEvent.Extra, new GeofencingEvent(transition, fences));
                Device.Main.Post(() => intent.Send(Application.Context, 0, fillIn));
            }
        }

        /// <summary>Great-circle (haversine) distance in metres.</summary>
        static double DistanceMetres(double lat1, double lon1, double lat2, double lon2)
        {
            const double d2r = Math.PI / 180;
            var dLat = (lat2 - lat1) * d2r;
            var dLon = (lon2 - lon1) * d2r;
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1 * d2r) * Math.Cos(lat2 * d2r) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadiusMetres * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        internal class Fused : IFusedLocationProviderApi
        {
            public Android.Locations.Location GetLastLocation(GoogleApiClient client) => Android.Locations.Location.Current(Provider);

            public PendingResult RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener)
            {
                lock (_lock)
                {
                    if (!_listeners.Contains((client, listener)))
                        _listeners.Add((client, listener));
                    PostLocation(client, listener);
                }
                return PendingResult.Succeeded();
            }

            public PendingResult RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener)
            {
                lock (_lock)
                    _listeners.RemoveAll(l => l.listener == listener);
                return PendingResult.Succeeded();
            }
        }

        internal class Geofencing : IGeofencingApi
        {
            public PendingResult AddGeofences(GoogleApiClient client, GeofencingRequest geofencingRequest, PendingIntent pendingIntent)
            {
                lock (_lock)
                {
                    var now = DateTime.UtcNow;
                    foreach (CircularGeofence fence in geofencingRequest.Geofences)
                    {
                        _geofences.RemoveAll(r => r.Fence.RequestId == fence.RequestId);
                        _geofences.Add(new Registration
                        {
                            Fence = fence,
                            Intent = pendingIntent,
                            Expires = fence.ExpirationDuration < 0 ? DateTime.MaxValue : now.AddMilliseconds(fence.ExpirationDuration)
                        });
                    }
                    CheckGeofences();
                }
                return PendingResult.Succeeded();
            }

            public PendingResult RemoveGeofences(GoogleApiClient client, IList<string> geofenceRequestIds)
            {
                var ids = geofenceRequestIds.ToList();
                lock (_lock)
                    _geofences.RemoveAll(r => ids.Contains(r.Fence.RequestId));
                return PendingResult.Succeeded();
            }

            public PendingResult RemoveGeofences(GoogleApiClient client, PendingIntent pendingIntent)
            {
                lock (_lock)
                    _geofences.RemoveAll(r => r.Intent.Equals(pendingIntent));
                return PendingResult.Succeeded();
            }
        }

        internal class Activities : IActivityRecognitionApi
        {
            public PendingResult RequestActivityUpdates(GoogleApiClient client, long detectionIntervalMillis, PendingIntent callbackIntent)
            {
                var interval = Math.Max(1, detectionIntervalMillis);
                lock (_lock)
                {
                    if (_activityTimers.Remove(callbackIntent, out var old))
                        old.Dispose();
                    Timer timer = null;
                    timer = new Timer(_ => Detect(callbackIntent, timer), null, Timeout.Infinite, Timeout.Infinite);
                    _activityTimers[callbackIntent] = timer;
                    timer.Change(interval, interval);
                }
                return PendingResult.Succeeded();
            }

            public PendingResult RemoveActivityUpdates(GoogleApiClient client, PendingIntent callbackIntent)
            {
                lock (_lock)
                    if (_activityTimers.Remove(callbackIntent, out var timer))
                        timer.Dispose();
                return PendingResult.Succeeded();
            }

            static bool Current(PendingIntent intent, Timer timer) => _activityTimers.TryGetValue(intent, out var t) && t == timer;

            /// <summary>A timer tick: sends the device activity, unless the request was removed meanwhile.</summary>
            static void Detect(PendingIntent intent, Timer timer)
            {
                lock (_lock)
                {
                    if (!Current(intent, timer))
                        return;
                    var settings = Device.Settings;
                    var result = new ActivityRecognitionResult(new DetectedActivity(settings.ActivityType, settings.ActivityConfidence));
                    var fillIn = new Intent().PutExtra(ActivityRecognitionResult.Extra, result);
                    Device.Main.Post(() =>
                    {
                        bool current;
                        lock (_lock)
                            current = Current(intent, timer);
                        if (current)
                            intent.Send(Application.Context, 0, fillIn);
                    });
                }
            }
        }
    }
}
