// Google Play services stand-in: the location APIs (fused location, geofencing, activity
// recognition) and their data types. The work is done by PlayServicesProcess from the stand-in
// device's settings.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;

namespace Android.Gms.Location
{
    public static class LocationServices
    {
        public static readonly Api API = new Api();
        public static IFusedLocationProviderApi FusedLocationApi { get; } = new PlayServicesProcess.Fused();
        public static IGeofencingApi GeofencingApi { get; } = new PlayServicesProcess.Geofencing();
    }

    public static class ActivityRecognition
    {
        public static readonly Api API = new Api();
        public static IActivityRecognitionApi ActivityRecognitionApi { get; } = new PlayServicesProcess.Activities();
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Android.Locations.Location location);
    }

    public interface IFusedLocationProviderApi
    {
        /// <summary>The device location now (provider "fused"), or null when it has no fix.</summary>
        Android.Locations.Location GetLastLocation(GoogleApiClient client);

        /// <summary>
        /// Delivers the device location to listener.OnLocationChanged on the UI looper now (if it
        /// has a fix) and on each change of the "location" setting, until removed.
        /// </summary>
        PendingResult RequestLocationUpdates(GoogleApiClient client, LocationRequest request, ILocationListener listener);

        PendingResult RemoveLocationUpdates(GoogleApiClient client, ILocationListener listener);
    }

    public interface IGeofencingApi
    {
        /// <summary>
        /// Registers the geofences (replacing any with the same request id) to send the pending
        /// intent on their transitions; one the device is inside now counts as entered.
        /// </summary>
        PendingResult AddGeofences(GoogleApiClient client, GeofencingRequest geofencingRequest, PendingIntent pendingIntent);

        PendingResult RemoveGeofences(GoogleApiClient client, IList<string> geofenceRequestIds);

        PendingResult RemoveGeofences(GoogleApiClient client, PendingIntent pendingIntent);
    }

    public interface IActivityRecognitionApi
    {
        /// <summary>Sends the pending intent with the device activity every interval, until removed.</summary>
        PendingResult RequestActivityUpdates(GoogleApiClient client, long detectionIntervalMillis, PendingIntent callbackIntent);

        PendingResult RemoveActivityUpdates(GoogleApiClient client, PendingIntent callbackIntent);
    }

    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;

        // The stand-in delivers on each location change, whatever the priority and intervals.
        public LocationRequest SetPriority(int priority) => this;
        public LocationRequest SetInterval(long millis) => this;
        public LocationRequest SetFastestInterval(long millis) => this;
    }

    public static class GeofenceStatusCodes
    {
        public const int Success = 0;
    }

    public static class Geofence
    {
        public const long NeverExpire = -1;
        public const int GeofenceTransitionEnter = 1;
        public const int GeofenceTransitionExit = 2;
    }

    public interface IGeofence
    {
        string RequestId { get; }
    }

    /// <summary>A circle built by GeofenceBuilder.</summary>
    internal class CircularGeofence : Java.Lang.Object, IGeofence
    {
        public string RequestId { get; set; }
        public double Latitude, Longitude;
        public float Radius;
        public int TransitionTypes;
        public long ExpirationDuration = Geofence.NeverExpire;
    }

    public class GeofenceBuilder : Java.Lang.Object
    {
        readonly CircularGeofence _fence = new CircularGeofence();

        public GeofenceBuilder SetRequestId(string requestId) { _fence.RequestId = requestId; return this; }
        public GeofenceBuilder SetExpirationDuration(long durationMillis) { _fence.ExpirationDuration = durationMillis; return this; }
        public GeofenceBuilder SetTransitionTypes(int transitionTypes) { _fence.TransitionTypes = transitionTypes; return this; }
        /// <summary>Ignored: transitions are delivered at once.</summary>
        public GeofenceBuilder SetNotificationResponsiveness(int notificationResponsivenessMs) => this;

        public GeofenceBuilder SetCircularRegion(double latitude, double longitude, float radius)
        {
            _fence.Latitude = latitude;
            _fence.Longitude = longitude;
            _fence.Radius = radius;
            return this;
        }

        public IGeofence Build() => new CircularGeofence
        {
            RequestId = _fence.RequestId,
            Latitude = _fence.Latitude,
            Longitude = _fence.Longitude,
            Radius = _fence.Radius,
            TransitionTypes = _fence.TransitionTypes,
            ExpirationDuration = _fence.ExpirationDuration
        };
    }

    public class GeofencingRequest : Java.Lang.Object
    {
        internal readonly List<IGeofence> Geofences;

        GeofencingRequest(List<IGeofence> geofences) { Geofences = geofences; }

        public class Builder : Java.Lang.Object
        {
            readonly List<IGeofence> _geofences = new List<IGeofence>();

            /// <summary>Copies the list's geofences now.</summary>
            public Builder AddGeofences(IList<IGeofence> geofences)
            {
                _geofences.AddRange(geofences);
                return this;
            }

            public GeofencingRequest Build() => new GeofencingRequest(_geofences.ToList());
        }
    }

    /// <summary>A geofence transition, carried as an extra of the intent the pending intent sends.</summary>
    public class GeofencingEvent : Java.Lang.Object
    {
        internal const string Extra = "com.google.android.gms.standin.GEOFENCING_EVENT";

        internal GeofencingEvent(int transition, IList<IGeofence> triggering)
        {
            GeofenceTransition = transition;
            TriggeringGeofences = triggering;
        }

        public bool HasError => false;
        public int ErrorCode => 0;
        public int GeofenceTransition { get; }
        public IList<IGeofence> TriggeringGeofences { get; }

        /// <summary>The event the intent carries, or null when it carries none.</summary>
        public static GeofencingEvent FromIntent(Intent intent) => intent?.GetParcelableExtra(Extra) as GeofencingEvent;
    }

    public class DetectedActivity : Java.Lang.Object
    {
        public const int InVehicle = 0;
        public const int OnBicycle = 1;
        public const int OnFoot = 2;
        public const int Still = 3;
        public const int Unknown = 4;

        internal DetectedActivity(int type, int confidence)
        {
            Type = type;
            Confidence = confidence;
        }

        public int Type { get; }
        /// <summary>0 to 100.</summary>
        public int Confidence { get; }
    }

    /// <summary>An activity detection, carried as an extra of the intent the pending intent sends.</summary>
    public class ActivityRecognitionResult : Java.Lang.Object
    {
        internal const string Extra = "com.google.android.gms.standin.ACTIVITY_RECOGNITION_RESULT";

        internal ActivityRecognitionResult(DetectedActivity mostProbable) { MostProbableActivity = mostProbable; }

        public DetectedActivity MostProbableActivity { get; }

        public static bool HasResult(Intent intent) => ExtractResult(intent) != null;

        public static ActivityRecognitionResult ExtractResult(Intent intent) => intent?.GetParcelableExtra(Extra) as ActivityRecognitionResult;
    }
}
