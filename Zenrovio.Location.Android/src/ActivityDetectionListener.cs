/*
 * Turns the in-app broadcast that carries a detected activity type into an ActivityUpdated event.
 * The receiver hears nothing until Register attaches it to the application context, and it accepts
 * only the activity-changed action.
 */
using System;
using Android.Gms.Location;
using Android.Content;
using Android.App;
using Android.OS;

namespace Zenrovio.Location.Android
{
	[BroadcastReceiver()]
	public class ActivityDetectionListener : BroadcastReceiver
	{
		public event EventHandler<ActivityDetectionChangedEventArgs> ActivityUpdated;

		public override void OnReceive(Context context, Intent intent)
		{
			// Broadcasts that arrive while nothing is subscribed are dropped. If the extra is
			// missing, the event reports DetectedActivity.Unknown.
			if (intent.Action == ActivityDetectionService.ACTION_ACTIVITY_DETECTION_UPDATED && ActivityUpdated != null)
			{
				ActivityUpdated.SafeInvoke(
					this,
					new ActivityDetectionChangedEventArgs {
						DetectedActivity = intent.GetIntExtra(
							ActivityDetectionService.USER_ACTIVITY_DETECTION_UPDATED_DATA,
							DetectedActivity.Unknown
						)
					}
				);
			}
		}

		public void Register()
		{				
			// Android 13 and later take an export flag at registration. NotExported limits
			// delivery to broadcasts sent from inside this app.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
			{
				Application.Context.RegisterReceiver(this, GetIntentFilter(), ReceiverFlags.NotExported);
			}
			else
			{
				Application.Context.RegisterReceiver(this, GetIntentFilter());
			}
		}

		static IntentFilter GetIntentFilter()
		{
			var intentFilter = new IntentFilter();
			intentFilter.AddAction(ActivityDetectionService.ACTION_ACTIVITY_DETECTION_UPDATED);
			return intentFilter;
		}
	}
}
