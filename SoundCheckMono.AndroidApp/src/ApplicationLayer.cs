/*
 * Wraps one activity and gives callers UI and device helpers: progress dialogs, toasts, one- and
 * two-button prompts, and email, dialer, PDF and web page intents. It also covers private file
 * writes and last-known location. Every method works through the stored activity. The dialog
 * methods build their dialog on the calling thread and show it through RunOnUiThread. The
 * ProgressDialog field is the only state kept between calls, so ShowProgressDialog and
 * DismissProgressDialog act as a pair on that one dialog. In OpenEmail, OpenPhone and OpenPdf, a
 * missing handling app produces an alert prompt instead of an exception.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Locations;

using Java.IO;
using System.Text.RegularExpressions;
using SoundCheckMono.Common.Android;

namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// The type parameter only limits what the constructor accepts; the instance is stored as a
    /// plain Activity.
    /// </summary>
    public class ApplicationLayer<T> where T : Activity
    {
        private readonly Activity _Context;
        /// <summary>
        /// Holds the dialog last created by ShowProgressDialog. It is read and replaced only inside
        /// RunOnUiThread callbacks, so every access stays on the UI thread.
        /// </summary>
        private ProgressDialog ProgressDialog;

        public ApplicationLayer(T activity)
        {
            _Context = activity;
        }
        public void ShowProgressDialog(string message)
        {

            _Context.RunOnUiThread(() =>
            {
                // Just in case couldn't dismiss earlier
                try
                {

                    // Any dialog held from an earlier call is dismissed first, so two
                    // ShowProgressDialog calls in a row leave only the second one visible.
                    if (ProgressDialog != null)
                    {
                        ProgressDialog.Dismiss();
                        ProgressDialog = null;
                    }

                    ProgressDialog = new ProgressDialog(_Context);

                    ProgressDialog.SetMessage(message);
                    ProgressDialog.Show();
                }
                catch (Android.Util.AndroidRuntimeException)
                {
                }
            });
        }


        public void DismissProgressDialog()
        {
            // Posting to the UI thread lets this be called from the background continuation in
            // SavePdfToInternalStorage.
            _Context.RunOnUiThread(() =>
            {
                try
                {
                    // The field is left set here, so the next ShowProgressDialog dismisses the
                    // same dialog again before replacing it.
                    if (ProgressDialog != null && ProgressDialog.IsShowing)
                        ProgressDialog.Dismiss();
                }
                catch (Android.Util.AndroidRuntimeException)
                {
                }
            });
        }

        public void ShowToast(string message)
        {
            // Unlike the dialog methods, this does not post through RunOnUiThread; it runs on
            // whichever thread calls it.
            Toast.MakeText(_Context, message, ToastLength.Long).Show();
        }

        public void ShowPromptWithOneButton(string title, string message, string okbuttontext = null, Action okSelectedAction = null, bool cancellable = false)
        {

            // A null or empty label falls back to the localized OK string.
            if (String.IsNullOrEmpty(okbuttontext))
            {
                okbuttontext = Utils.GetStringResource(_Context, Resource.String.alert_dialog_ok);
            }

            var dlg = new AlertDialog.Builder(_Context);
            dlg.SetCancelable(cancellable);

            dlg.SetTitle(title);
            dlg.SetMessage(message);
            // The handler calls okSelectedAction only when one was given; the button closes the
            // dialog either way.
            dlg.SetPositiveButton(okbuttontext, new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) =>
            {
                if (okSelectedAction != null)
                {
                    okSelectedAction();
                }
            }));
            _Context.RunOnUiThread(() => dlg.Create().Show());

        }

        public void ShowPromptWithTwoButtons(string title, string message, Action yesAction = null, Action noAction = null, string yesButtonText = null, string noButtonText = null, bool cancellable = false)
        {

            if (String.IsNullOrEmpty(yesButtonText))
            {
                // With no yes label given, the default comes from the prompt_goToDownloadPage_link
                // resource rather than a generic OK.
                yesButtonText = Utils.GetStringResource(_Context, Resource.String.prompt_goToDownloadPage_link);
            }

            var dlg = new AlertDialog.Builder(_Context);
            dlg.SetCancelable(cancellable);
            // An empty title moves the message into the title with no body. For example, title ""
            // and message "Retry?" shows "Retry?" as the heading.
            if (!String.IsNullOrEmpty(title))
            {
                dlg.SetTitle(title);
                dlg.SetMessage(message);
            }
            else
            {
                dlg.SetTitle(message);
            }
            dlg.SetPositiveButton(yesButtonText, new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) =>
            {
                if (yesAction != null)
                {
                    yesAction();
                }
            }));
            // A null or empty noButtonText gives a dialog with one button, and noAction is then
            // never called.
            if (!String.IsNullOrEmpty(noButtonText))
            {
                dlg.SetNegativeButton(noButtonText, new EventHandler<DialogClickEventArgs>((object sender, DialogClickEventArgs e) =>
                {
                    if (noAction != null)
                    {
                        noAction();
                    }
                }));
            }

            _Context.RunOnUiThread(() => dlg.Create().Show());
        }

        public void OpenEmail(String address, string attachment = null)
        {
            var email = new Intent(Android.Content.Intent.ActionSend);
            email.SetType("message/rfc822");
            // The recipients extra is a string array; null becomes an empty string.
            email.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { address ?? string.Empty });
            if (!String.IsNullOrEmpty(attachment))
            {
                // The attachment name is resolved against the external storage root and sent as a
                // file Uri. The Java file object is disposed once the Uri exists.
                using (var file = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory, attachment))
                {
                    email.PutExtra(Android.Content.Intent.ExtraStream, Android.Net.Uri.FromFile(file));
                }
            }

            try
            {
                _Context.StartActivity(email);
            }
            catch (ActivityNotFoundException)
            {
                // With no email app installed, the user sees an alert with an empty title and a
                // localized error message.
                ShowPromptWithOneButton(string.Empty, Utils.GetStringResource(_Context, Resource.String.error_match_activity_not_found));
            }
        }

        public bool HasTelephone()
        {
            return _Context.PackageManager.HasSystemFeature(PackageManager.FeatureTelephony);
        }

        public void OpenPhone(String number)
        {

            // Anything except letters, digits, underscore, dot and plus is removed. For example,
            // "+1 (800) 555-0100" becomes "+18005550100".
            number = Regex.Replace(number, "[^a-zA-Z0-9_.+]+", "", RegexOptions.Compiled);

            // ActionDial opens the dialer with the number filled in; it does not place the call.
            Intent intent = new Intent(Intent.ActionDial);
            intent.SetData(Android.Net.Uri.Parse("tel:" + number));
            // Here both StartActivity and its failure prompt run on the UI thread. OpenEmail and
            // OpenPdf instead start their activity on the calling thread.
            _Context.RunOnUiThread(() =>
            {
                try
                {
                    _Context.StartActivity(intent);
                }
                catch (ActivityNotFoundException)
                {
                    ShowPromptWithOneButton(Utils.GetStringResource(_Context, Resource.String.app_title), "Cannot open phone call");
                }
            });

        }

        public string WriteToFile(string data, string filename)
        {
            // A missing name becomes a new GUID in "N" format (32 hex digits, no hyphens), so each
            // such call writes a new file.
            if (String.IsNullOrEmpty(filename))
            {
                filename = Guid.NewGuid().ToString("N");
            }
            // Private mode creates or overwrites the file in internal storage. The returned name
            // is what a caller needs to open it again.
            using (var writer = new StreamWriter(_Context.OpenFileOutput(filename, FileCreationMode.Private)))
            {
                writer.Write(data);

            }
            return filename;
        }


        /// <summary>
        /// filepath names both the source asset and the internal file it is copied to.
        /// </summary>
        public void SavePdfToInternalStorage(string filepath, Action<string> finishedCallback)
        {
            string outputpath = _Context.GetFileStreamPath(filepath).Path;

            var newFile = new Java.IO.File(outputpath);
            // If the file was already copied, the callback gets its path at once on the calling
            // thread, and no progress dialog appears.
            if (newFile.Exists())
            {
                finishedCallback(outputpath);
                return;
            }

            ShowProgressDialog(null);
            // The copy runs on a thread-pool task, so the UI thread stays free while the progress
            // dialog shows.
            Task.Factory.StartNew(() => {
                using (var input = _Context.Assets.Open(filepath))
                using (var output = _Context.OpenFileOutput(filepath, FileCreationMode.Private))
                {
                    input.CopyTo(output);
                }
            }).ContinueWith(r => {
                DismissProgressDialog();
                if (finishedCallback != null)
                {
                    finishedCallback(_Context.GetFileStreamPath(filepath).Path);
                }
            });
        }

        public void OpenPdf(string filename)
        {
            Intent target = new Intent(Intent.ActionView);
            // The viewer gets a content Uri under PdfContentProvider.CONTENT_URI with the name
            // appended, so it reads the PDF through that provider.
            var uri = Android.Net.Uri.WithAppendedPath(PdfContentProvider.CONTENT_URI, filename);
            target.SetDataAndType(uri, "application/pdf");
            // NoHistory keeps the viewer out of the back stack once the user leaves it.
            target.AddFlags(ActivityFlags.NoHistory);

            try
            {
                _Context.StartActivity(target);
            }
            catch (ActivityNotFoundException)
            {
                // This cancellable prompt's yes action opens a store page for a PDF viewer; its
                // localized cancel button has no action.
                ShowPromptWithTwoButtons("No application found", "You must have an application that can display PDF's. By clicking the button below, you'll be redirected to download an application used to view PDF's", () =>
                {

                    Intent appPageIntent = new Intent(Intent.ActionView);
                    appPageIntent.SetData(Android.Net.Uri.Parse("market://details?id=com.adobe.reader"));
                    _Context.StartActivity(appPageIntent);

                }, null, "Download 'Adobe Reader'", Utils.GetStringResource(_Context, Resource.String.dialog_button_cancel), true);
            }
        }

        public string GetLocalizedString(int key)
        {
            return _Context.Resources.GetString(key);
        }

        public Location GetUserLocation()
        {
            Location gpsLocation = GetLocationByProvider(LocationManager.GpsProvider);
            Location networkLocation = GetLocationByProvider(LocationManager.NetworkProvider);

            // If only one provider has a fix, that fix is used; if both do, network wins. So GPS
            // null with network present gives network, GPS present with network null gives GPS,
            // and both null gives null.
            if (gpsLocation == null)
            {
                return networkLocation;
            }
            else if (networkLocation == null)
            {
                return gpsLocation;
            }
            else
            {
                return networkLocation;
            }
        }

        private Location GetLocationByProvider(string provider)
        {
            // Null comes back when the location service is missing or the provider is disabled.
            // Otherwise the result is the system's last fix, which may itself be null.
            LocationManager locationManager = _Context.GetSystemService(Context.LocationService) as LocationManager;

            if (locationManager != null && locationManager.IsProviderEnabled(provider))
            {
                return locationManager.GetLastKnownLocation(provider);
            }

            return null;
        }

        public void OpenWebPage(String url, bool showActionItems = true, bool isAsset = false)
        {
            // Opens the app's own WebviewActivity; the extras under the Utils keys carry the URL,
            // the asset flag and the action-items flag.
            var webPageIntent = new Intent(_Context, typeof(WebviewActivity));
            webPageIntent.PutExtra(Utils.UrlKey, url);
            webPageIntent.PutExtra(Utils.IsAssetKey, isAsset);
            webPageIntent.PutExtra(Utils.ShowActionItemsKey, showActionItems);
            _Context.StartActivity(webPageIntent);
        }

        public bool IsExternalAvailable()
        {
            // Only the fully mounted state counts, so read-only media or absent media gives false.
            return Android.OS.Environment.MediaMounted == Android.OS.Environment.ExternalStorageState;
        }
    }
}
