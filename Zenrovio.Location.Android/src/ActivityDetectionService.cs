using Android.App;
using Android.Content;
using Android.Gms.Location;
using System;

namespace Zenrovio.Location.Android
{
	/// <summary>
	/// Receives activity recognition results and rebroadcasts the most probable activity inside the
	/// app.
	/// </summary>
	public class ActivityDetectionService : IntentService
	{
		public const string ACTION_ACTIVITY_DETECTION_UPDATED = "com.zenrovio.xf.useractivitychanged";
		public const string USER_ACTIVITY_DETECTION_UPDATED_DATA = "com.zenrovio.xf.useractivitychangeddata";
		const int MIN_CONFIDENCE_LEVEL = 70;

		protected override void OnHandleIntent(Intent intent)
		{
			if (ActivityRecognitionResult.HasResult(intent) == false)
			{
				return;
			}

			var result = ActivityRecognitionResult.ExtractResult(intent);
			var mostProbableActivity = result.MostProbableActivity;

			// Results below 70 percent confidence are dropped, so listeners hear nothing for
			// uncertain readings.
			if (mostProbableActivity.Confidence < MIN_CONFIDENCE_LEVEL)
			{
				return;
			}
			SendActivityDetectionBroadcast(mostProbableActivity.Type);
		}

		void SendActivityDetectionBroadcast(int current)
		{
			var intent = new Intent(ACTION_ACTIVITY_DETECTION_UPDATED);
			// Package-restricted so only this app's receivers get the update.
			intent.SetPackage(PackageName);
			intent.PutExtra(USER_ACTIVITY_DETECTION_UPDATED_DATA, current);
			SendBroadcast(intent);
		}

		public static PendingIntent GetPendingIntent()
		{
			var intent = new Intent(Application.Context, typeof(ActivityDetectionService));
			// Request code 0 with UpdateCurrent yields the same PendingIntent each time, which
			// removal needs to match the registration. Recent Android versions require a
			// mutability flag; it is mutable so Play services can fill in the result.
			return PendingIntent.GetService(Application.Context, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable);
		}
	}
}
