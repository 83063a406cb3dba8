/*
 * Turns the in-app geofence enter and exit broadcasts from GeofenceService into RegionEntered and
 * RegionExited events that carry the region id. The constructor registers the receiver with the
 * application context, so events can arrive as soon as an instance exists.
 */
using System;
using Android.Content;
using Android.App;
using Android.OS;

namespace Zenrovio.Location.Android
{
	public class GeofenceListener : BroadcastReceiver
	{
		public const string ACTION_GEOFENCE_ENTERED = "com.zenrovio.soundcheck.geofence.entered";
		public const string ACTION_GEOFENCE_EXITED = "com.zenrovio.soundcheck.geofence.exited";
		public const string EXTRA_GEOFENCE_ID = "com.zenrovio.soundcheck.geofence.regionid";

		public event EventHandler<StringEventArgs> RegionEntered;
		public event EventHandler<StringEventArgs> RegionExited;

		public GeofenceListener()
		{
			// On Android 13 and later, NotExported keeps broadcasts from other apps out of this
			// receiver.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
			{
				Application.Context.RegisterReceiver(this, GetIntentFilter(), ReceiverFlags.NotExported);
			}
			else
			{
				Application.Context.RegisterReceiver(this, GetIntentFilter());
			}
		}

		public static IntentFilter GetIntentFilter()
		{
			var intentFilter = new IntentFilter();
			intentFilter.AddAction(ACTION_GEOFENCE_ENTERED);
			intentFilter.AddAction(ACTION_GEOFENCE_EXITED);
			return intentFilter;
		}

		public override void OnReceive(Context context, Intent intent)
		{
			if (intent != null)
			{
				// The id is null if the extra is missing.
				var id = intent.GetStringExtra(EXTRA_GEOFENCE_ID);
				// The filter admits only the two geofence actions, so anything other than entered
				// is handled as an exit.
				if (intent.Action == ACTION_GEOFENCE_ENTERED)
				{
					RegionEntered.SafeInvoke(this, new StringEventArgs { Value = id });
				}
				else
				{
					RegionExited.SafeInvoke(this, new StringEventArgs { Value = id });
				}
			}
		}
	}
}
