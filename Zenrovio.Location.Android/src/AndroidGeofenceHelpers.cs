/*
 * Builds Play services geofences with a fixed radius and the PendingIntent that routes their
 * transitions to GeofenceService. It also tests whether a location lies inside a circular region,
 * using the haversine great-circle distance on a spherical Earth.
 */
using System;
using Android.Gms.Location;
using Android.App;
using Android.Content;
using Android.Locations;
using SoundCheckMono.Common;

namespace Zenrovio.Location.Android
{
	public static class AndroidGeofenceHelpers
	{
		/// <summary>
		/// The radius in meters given to every geofence that CreateRegion builds.
		/// </summary>
		public const int RADIUS = 300;
		/// <summary>
		/// The equatorial radius in kilometers, so HaversineInKM returns kilometers.
		/// </summary>
		static double _equatorialEarthRadius = 6378.1370D;
		static double _d2r = Math.PI / 180D;
			
		public static IGeofence CreateRegion(double lat, double lon, string id)
		{
			var builder = new GeofenceBuilder();
			builder.SetRequestId(id);
			builder.SetExpirationDuration(Geofence.NeverExpire);
			builder.SetCircularRegion(lat, lon, AndroidGeofenceHelpers.RADIUS);
			builder.SetTransitionTypes(Geofence.GeofenceTransitionEnter | Geofence.GeofenceTransitionExit);
			// A responsiveness of 0 ms asks Play services to report transitions as early as it
			// can.
			builder.SetNotificationResponsiveness(0);
			return builder.Build();
		}

		public static PendingIntent GetGeofencePendingIntent()
		{
			var intent = new Intent(Application.Context, typeof(GeofenceService));
			// Every call uses request code 0 and the same flags, so it yields a matching
			// PendingIntent. This lets a remove-by-intent call match the one used when geofences
			// were added.
			return PendingIntent.GetService(Application.Context, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable);
		}

		public static bool IsCoordinateInsideRegion(global::Android.Locations.Location location, ICircularGeoRegion region)
		{
			// The distance is truncated to whole meters before the comparison. For example, 300.9
			// m becomes 300, which counts as inside a 300 m region.
			return DistanceBetweenCoordsInMeters(location.Latitude, location.Longitude, region.Latitude, region.Longitude) <= region.RadiusInMeters;
		}
			
		static int MetersToFeet(double Meters)
		{
			return (int)(Meters / 0.30480061);
		}

		static int DistanceBetweenCoordsInMeters(double loc1lat, double loc1lon, double loc2lat, double loc2lon)
		{
			return HaversineInM(loc1lat, loc1lon, loc2lat, loc2lon);
		}

		static int HaversineInM(double lat1, double long1, double lat2, double long2)
		{
			return (int)(1000D * HaversineInKM(lat1, long1, lat2, long2));
		}

		static double HaversineInKM(double lat1, double long1, double lat2, double long2)
		{
			var dlong = (long2 - long1) * _d2r;
			var dlat = (lat2 - lat1) * _d2r;
			// Example: two points 1 degree of latitude apart on the same longitude give dlat
			// 0.017453 and a 7.615e-5. Then c is 0.017453, the result is about 111.32 km, and
			// HaversineInM returns 111319.
			var a = Math.Pow(Math.Sin(dlat / 2D), 2D) + Math.Cos(lat1 * _d2r) * Math.Cos(lat2 * _d2r) * Math.Pow(Math.Sin(dlong / 2D), 2D);
			var c = 2D * Math.Atan2( Math.Sqrt(a), Math.Sqrt(1D - a) );
			return _equatorialEarthRadius * c;
		}
	}
}
