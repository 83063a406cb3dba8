using Android.App;
using Android.OS;

namespace Zenrovio.Location.Android
{
    public class PlayServicesErrorDialog : DialogFragment
    {
        public const int CONNECTION_FAILURE_RESOLUTION_REQUEST = 9000;

        private Dialog mDialog;

        /// <summary>
        /// The dialog stays null until SetDialog supplies the one built by Google Play services.
        /// </summary>
        public PlayServicesErrorDialog()
        {
            mDialog = null;
        }

        /// <summary>
        /// Must be called before the fragment is shown, since OnCreateDialog hands back whatever
        /// dialog was stored here.
        /// </summary>
        public void SetDialog(Dialog dialog)
        {
            mDialog = dialog;
        }

        // Open the error dialog created by Google Play services
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Recreated by the system (rotation, restore) without SetDialog: show no dialog.
            if (mDialog == null)
            {
                ShowsDialog = false;
            }
            // Return the dialog
            return mDialog;
        }
    }
}
