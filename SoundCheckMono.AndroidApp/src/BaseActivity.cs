/*
 * Base for the app's portrait activities. On creation it points the shared application object's
 * ApplicationLayer at itself, starts the Essentials platform and resets the StrictMode VM policy,
 * and it wraps its context for custom fonts. On every resume it checks the microphone permission
 * and asks for it when missing, unless the settings prompt is already up. The result handler tells
 * a plain denial from a permanent one, and only the permanent case shows a dialog that leads to
 * the app's system settings page. Results for other request codes go to Xamarin.Essentials.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;

using HearingTestLogic_MonoTouch;
using SoundCheckMono.Common;
using SoundCheckMono.Common.Android;

using System;

using TinyIoC;

using UK.CO.Chrisjenx.Calligraphy;

using Xamarin.Essentials;

namespace SoundCheckMono.AndroidApp
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class BaseActivity : AppCompatActivity
    {
        protected GlobalApplication _Global;
        /// <summary>
        /// Resolved when the activity object is built. This depends on GlobalApplication.OnCreate
        /// having registered ILogger, which it does before its first await.
        /// </summary>
        protected ILogger _logger = TinyIoCContainer.Current.Resolve<ILogger>();
        private string TAG = "PermissionRecordAudio";
        private const string HOCKEYAPP_APPID = "YOUR_HOCKEYAPP_APP_ID";

        private const int REQUEST_AUDIO = 1000;

        private const int REQUEST_ACTIVITY_DETECTION = 2000;

        // https://developer.xamarin.com/guides/android/application_fundamentals/basic_activity_lifecycle_override/tutorial/
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _Global = (GlobalApplication)ApplicationContext;
            // Each created activity replaces the global ApplicationLayer, so that layer follows
            // whichever activity was created last.
            _Global.SetActivityContext(this);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // fix file uri issue (android.os.FileUriExposedException) in Android API >= 24
            StrictMode.VmPolicy.Builder builder = new StrictMode.VmPolicy.Builder();
            StrictMode.SetVmPolicy(builder.Build());
        }

        /// <summary>
        /// Fix for adding font styles in toolbar title
        /// </summary>
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(new CalligraphyContextWrapper(@base));
        }

        protected override void OnResume()
        {
            base.OnResume();

            Platform.OnResume(null);

            // Runs on every resume, so a user who denied the microphone is asked again each time,
            // until it is granted or the settings dialog is showing.
            setupPermissions();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
         
            if (requestCode == REQUEST_AUDIO)
            {
               
                // An empty grantResults array, returned when the request is interrupted, is
                // ignored.
                if (grantResults.Length != 0 && !checkPermissionGranted(grantResults[0]))
                {

                    // Rationale true means the user denied but can still be asked, so only a log
                    // entry is made. False after a denial means the user chose never to be asked
                    // again, so only the settings page can grant it.
                    if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Manifest.Permission.RecordAudio))
                    {
                        Log.Info(TAG, "Permission has been denied by user");
                    }
                    else
                    {
                        Log.Info(TAG, "Permission has been selected Never ask again by user");
                        showPermissionDialog();
                    }
                }
                
            } else
            {
                Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }
        
        private void setupPermissions()
        {
            // Check for permissions
            Android.Content.PM.Permission permission = ContextCompat.CheckSelfPermission(this, Manifest.Permission.RecordAudio);
            // Logging checks
            if (!checkPermissionGranted(permission) && !isPermissionDialogShown)
            {
                Log.Info(TAG, "Permission to record denied");
                makeRequest();
            }
        }
        /// <summary>
        /// Set while the settings dialog is up and cleared by its OK handler, so setupPermissions
        /// does not fire a new request behind the dialog.
        /// </summary>
        bool isPermissionDialogShown = false;
        bool checkPermissionGranted(Android.Content.PM.Permission permission)
        {
            return permission == Android.Content.PM.Permission.Granted;
        }

        private void makeRequest()
        {

            ActivityCompat.RequestPermissions(this,
                new string[] { Android.Manifest.Permission.RecordAudio },
                REQUEST_AUDIO);
        }

        private void showPermissionDialog()
        {
            isPermissionDialogShown = true;
             // The dialog has no negative button and cannot be cancelled, so OK is the only way
             // out of it.
             new ApplicationLayer<BaseActivity>(this).ShowPromptWithTwoButtons(Resources.GetString(Resource.String.ActivateNoiseCheckTitle),
                                Resources.GetString(Resource.String.ActivateNoiseCheckMsg), () =>
                                {
                                    PromptYesButtonHandler(); 
                                },
                                null, Resources.GetString(Resource.String.alert_dialog_ok), null, false);
        }

        void PromptYesButtonHandler()
        {
            isPermissionDialogShown = false;
            NavigateToAppInfoSetting();
            _logger.LogEvent("Tone Test Canceled", "Confirm cancel = Yes");
        }

        private void NavigateToAppInfoSetting()
        {
            Intent i = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
            i.AddFlags(ActivityFlags.NewTask);

            Android.Net.Uri uri = Android.Net.Uri.FromParts("package", "soundcheckmono.androidapp", null);

            i.SetData(uri);
            StartActivity(i);
        }

    }
}
