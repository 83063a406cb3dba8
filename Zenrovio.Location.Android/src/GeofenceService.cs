/*
 * Handles the geofence transition intents that Play services delivers through the PendingIntent
 * from AndroidGeofenceHelpers. For each enter or exit, it rebroadcasts the first triggering
 * geofence's id inside the app for GeofenceListener. Error events and other transition types are
 * logged and dropped.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Gms.Location;

namespace Zenrovio.Location.Android
{
	[Service(Exported=false)]
	public class GeofenceService : IntentService
	{
		const string Tag = "GeofenceService";

		protected override void OnHandleIntent(Intent intent)
		{
			HandleGeofenceUpdate(intent);
		}

		void HandleGeofenceUpdate(Intent intent)
		{
			var geofenceEvent = GeofencingEvent.FromIntent(intent);
			if (geofenceEvent.HasError)
			{
				Log.Error(Tag, "Error in geofence service: " + geofenceEvent.ErrorCode.ToString());
				return;
			}
			else
			{
				var transition = geofenceEvent.GeofenceTransition;
				if (transition == Geofence.GeofenceTransitionEnter || transition == Geofence.GeofenceTransitionExit)
				{
					var triggerList = geofenceEvent.TriggeringGeofences;
					if (triggerList == null || triggerList.Any() == false)
					{
						return;
					}

					// When several geofences trigger together, only the first id is passed on.
					var regionId = triggerList[0].RequestId;

					var geoIntent = new Intent();
					// Restricting the broadcast to this package keeps it inside the app.
					geoIntent.SetPackage(Application.Context.PackageName);
					geoIntent.PutExtra(GeofenceListener.EXTRA_GEOFENCE_ID, regionId);
					if (transition == Geofence.GeofenceTransitionEnter)
					{
						geoIntent.SetAction(GeofenceListener.ACTION_GEOFENCE_ENTERED);
					}
					else if (transition == Geofence.GeofenceTransitionExit)
					{
						geoIntent.SetAction(GeofenceListener.ACTION_GEOFENCE_EXITED);
					}

					Application.Context.SendBroadcast(geoIntent);
					return;
				}

				// Reached for any transition other than enter or exit.
				Log.Error(Tag, "An invalid transition type was given.");
			}
		}
	}
}
