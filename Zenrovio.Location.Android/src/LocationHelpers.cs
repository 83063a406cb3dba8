/*
 * Checks whether Play services is available to an activity. When it is not and a dialog is
 * offered, the platform error dialog is shown through a dialog fragment.
 */
using Android.Gms.Common;
using Android.App;
using Android.Content;
using Android.Util;

namespace Zenrovio.Location.Android
{
	public static class LocationHelpers
	{
		const int ConnectionFailureResolutionRequest = 9000;

		public static bool ServicesConnected(Activity context)
		{
			var resultCode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(context);
			if (resultCode == ConnectionResult.Success)
			{
				Log.Debug("Geofence Detection", "Google Play services is available.");
				return true;
			}
			else
			{
				// The dialog is null when no user-fixable error exists; in that case false is
				// returned with nothing shown.
				var errorDialog = GooglePlayServicesUtil.GetErrorDialog(resultCode, context, ConnectionFailureResolutionRequest);
				if (errorDialog != null)
				{
					var dialogFragment = new PlayServicesErrorDialog();
					dialogFragment.SetDialog(errorDialog);
					dialogFragment.Show(context.FragmentManager, "Geofence Detection");
				}
				return false;
			}
		}
	}
}
