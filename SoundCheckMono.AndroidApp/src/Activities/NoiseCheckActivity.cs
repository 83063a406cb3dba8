/*
 * Hosts the noise check screen and switches between a plain view and a stadium event view. If the
 * global application already holds a valid event, OnCreate applies the stadium theme and OnResume
 * shows the event fragment. Otherwise OnResume either shows the plain NoiseCheckFragment, when the
 * intent carries the no-check extra, or starts a location lookup. A lookup runs a LocationDetector
 * alongside a 1.5 second timer. A detector result stores the found event in the global application
 * and shared preferences and restarts the activity, while the timer falls back to the plain view;
 * back stack depth decides whether Back and Home pop a fragment or finish.
 */
using System;
using System.Reactive.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using SoundCheckMono.AndroidApp;
using SoundCheckMono.Common;
using Zenrovio.Location.Android;

namespace SoundCheckMono.AndroidApp.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class NoiseCheckActivity : BaseActivity, IActionBar, INoiseExposure
    {
        /// <summary>
        /// Replaced with a new instance each time ChangeTo_NoiseCheck runs.
        /// </summary>
        private NoiseCheckFragment _defaultNoiseCheckFragment;

        /// <summary>
        /// Fallback timer for a location lookup; each lookup makes a new one, and OnDestroy
        /// disposes it.
        /// </summary>
        private Timer _timeout;
        /// <summary>
        /// Boolean intent extra; when true, OnResume skips the lookup and shows the plain view. The
        /// extra is then removed, so it applies to one resume only.
        /// </summary>
        public const string ACTION_NOCHECKLOCATION = "com.zenrovio.soundcheck.noisecheck.nocheck";
        private const string NOISECHECK_TAG = "noisecheck";
        /// <summary>
        /// Created in OnCreate, handed to each LocationDetector, and disposed and nulled in
        /// OnDestroy.
        /// </summary>
        private IGeoRegionDetectionService _geoService;
        private LocationDetector _locationDetector;
        /// <summary>
        /// Event the screen shows, where null means the plain view. It is taken from the global
        /// application in OnCreate, cleared when a lookup starts and set from location results.
        /// </summary>
        private SoundCheckEvent _currentEvent;

        public NoiseCheckActivity ()
        {
           
        }

        /// <summary>
        /// The theme is chosen before base.OnCreate and SetContentView so that the layout is
        /// inflated with it.
        /// </summary>
        protected override void OnCreate (Bundle bundle)
        {
            if (Utils.GetGlobalApplication(this).CurrentSoundCheckEvent != null
                && Utils.GetGlobalApplication(this).CurrentSoundCheckEvent.IsValidEvent())
            {
                _currentEvent = Utils.GetGlobalApplication(this).CurrentSoundCheckEvent;
                SetTheme(Resource.Style.StadiumTheme);
            }
            else
            { 
                SetTheme(Resource.Style.SoundCheckTheme);
            }
                
            base.OnCreate (bundle);

            SetContentView (Resource.Layout.NoiseCheckActivity);

            _geoService = new GeoLocationCoordinator(this);

            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetDisplayShowHomeEnabled(true); 
        }

        /// <summary>
        /// Starts a lookup only when CheckForLocationServices allows it; when it refuses, that
        /// check shows a prompt or the plain view itself. Clearing _currentEvent lets HandleElapsed
        /// tell whether an event arrived before the timer fired.
        /// </summary>
        void CheckLocationConditions ()
        { 
            if (CheckForLocationServices())
            {
                _currentEvent = null;
                Utils.GetGlobalApplication(this).AppLayer.ShowProgressDialog (Resources.GetString(Resource.String.acquiring_your_location));

                // A resume can start a new lookup while an old detector still runs. Stopping and
                // unhooking it keeps it from calling HandleLocationChanged as well.
                if (_locationDetector != null)
                {
                    _locationDetector.StopMonitoring ();
                    _locationDetector.LocationChanged -= HandleLocationChanged;
                }

                _locationDetector = new LocationDetector (_geoService);
                _locationDetector.LocationChanged += HandleLocationChanged;
                _locationDetector.StartMonitoring ();

                // The previous timer is stopped and unhooked as well, so a stale timer cannot
                // switch to the plain view during the new lookup.
                if (_timeout != null)
                {
                    _timeout.Stop ();
                    _timeout.Elapsed -= HandleElapsed;
                }

                // 1500 ms is the whole window for a location result; after that HandleElapsed
                // shows the plain view.
                _timeout = new Timer (1500);
                _timeout.Elapsed += HandleElapsed;
                _timeout.Start ();
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so UI work and the detector
        /// shutdown are posted with RunOnUiThread. The dialog is dismissed in every case, and the
        /// fallback runs only while no event has been set.
        /// </summary>
        void HandleElapsed (object sender, ElapsedEventArgs e)
        {
            _timeout.Stop ();

            RunOnUiThread (() => {
                Utils.GetGlobalApplication(this).AppLayer.DismissProgressDialog (); 
            });

            if (_currentEvent != null)
                return;
            
            RunOnUiThread (() => {
                _locationDetector.StopMonitoring ();
                ChangeTo_NoiseCheck();
            });
        }

        /// <summary>
        /// A valid event is logged to Flurry and saved, and then the activity restarts itself. An
        /// invalid event, a missing event or missing location info clears the global and saved
        /// event and shows the plain view.
        /// </summary>
        void HandleLocationChanged (object sender, LocationEnteredEventArgs e)
        {
            DisableTimerAndLocationDetector();

            var locationInfo = e.CurrentLocationInfo;

            if (locationInfo != null)
            {
                _currentEvent = locationInfo.CurrentEvent;
                Utils.GetGlobalApplication(this).CurrentSoundCheckEvent = _currentEvent;

                if (_currentEvent != null && _currentEvent.IsValidEvent())
                {
                    var dictionary = new JavaDictionary();
                    dictionary.Add("Event_Location", e.CurrentLocationInfo.Location.LocationName);
                    Flurry.Instance.LogEvent("Activated_Event_Location", dictionary);

                    // ClearTop plus Finish brings up a fresh instance, whose OnCreate picks the
                    // stadium theme and whose OnResume finds the valid global event and shows the
                    // event view.
                    var intent = new Intent (this, typeof(NoiseCheckActivity));
                    intent.SetFlags (ActivityFlags.ClearTop);

                    SaveLocation(_currentEvent);
                    StartActivity (intent);
                    Finish ();
                }
                else
                {
                    _currentEvent = null;
                    Utils.GetGlobalApplication(this).CurrentSoundCheckEvent = null;
                    SaveLocation(null);
                    ChangeTo_NoiseCheck();
                }
            }
            else
            {
                _currentEvent = null;
                Utils.GetGlobalApplication(this).CurrentSoundCheckEvent = null;
                SaveLocation(null); 
                ChangeTo_NoiseCheck();
            }
        }

        /// <summary>
        /// Writes the event name under LastSoundCheckEvent in the private UserPrefs file, and
        /// writes an empty string for null rather than removing the key. Apply saves
        /// asynchronously.
        /// </summary>
        private void SaveLocation(SoundCheckEvent _event)
        {
            ISharedPreferences preferences = Application.Context.GetSharedPreferences("UserPrefs", FileCreationMode.Private);
            var editor = preferences.Edit();

            if (_event == null)
            {
                editor.PutString("LastSoundCheckEvent", string.Empty);
            }
            else
            {
                editor.PutString("LastSoundCheckEvent", _event.EventName);
            }

            editor.Apply();
        }

        /// <summary>
        /// Stops both lookup sources without unhooking or disposing them, so
        /// CheckLocationConditions and OnDestroy still detach them later. The dialog dismissal is
        /// posted to the UI thread so callers on any thread can use this.
        /// </summary>
        private void DisableTimerAndLocationDetector()
        {
            if (_timeout != null)
                _timeout.Stop ();

            if (_locationDetector != null)
                _locationDetector.StopMonitoring ();

            RunOnUiThread (() => {
                Utils.GetGlobalApplication(this).AppLayer.DismissProgressDialog ();
            });
        }

        /// <summary>
        /// Pops the whole back stack and then pushes NoiseCheckStadiumFragment as the single entry
        /// under a custom StadiumActionBar, so Back or Home from it finishes the activity. A null
        /// event falls back to the plain view.
        /// </summary>
        private void GoToEventView (SoundCheckEvent currentEvent)
        {
            DisableTimerAndLocationDetector();

            RunOnUiThread (() => {
                FragmentManager.PopBackStackImmediate (null, PopBackStackFlags.Inclusive);

                Utils.GetGlobalApplication(this).AppLayer.DismissProgressDialog ();

                if (currentEvent == null)
                    ChangeTo_NoiseCheck();
                else
                {
                    ActionBar.SetDisplayHomeAsUpEnabled(true);
                    ActionBar.SetDisplayShowHomeEnabled(false); 
                    ActionBar.SetDisplayUseLogoEnabled(false); 
                    var actionbar = new StadiumActionBar(this);
                    actionbar.Init(_currentEvent.Header);
                    ActionBar.DisplayOptions = ActionBarDisplayOptions.ShowCustom | ActionBarDisplayOptions.HomeAsUp;
                    ActionBar.SetCustomView(actionbar, new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                    var fragment = new NoiseCheckStadiumFragment ();
                    var transaction = FragmentManager.BeginTransaction();
                    transaction.Replace(Resource.Id.LayoutRoot, fragment);
                    transaction.AddToBackStack(null);
                    // Committing after state loss is allowed because this runs from a posted
                    // callback that can land after state is saved; in that case the fragment
                    // change can be lost.
                    transaction.CommitAllowingStateLoss();
                    InvalidateOptionsMenu ();
                }
            });
        }

        /// <summary>
        /// Returns true only when the geo service can detect regions and GPS is on, and returns
        /// false without touching the screen if detection is unavailable. With GPS off and the
        /// global PromptedForEnvironmentLocation flag unset, it shows a prompt: Settings opens
        /// location settings and Cancel shows the plain view. Once the flag is set, later calls go
        /// straight to the plain view.
        /// </summary>
        public bool CheckForLocationServices ()
        {
            var canDetect = _geoService.CanDetectGeoRegions;

            if (!canDetect)
                return false;

            var locationManager = (LocationManager)Application.Context.GetSystemService (Context.LocationService);

            var gpsEnabled = locationManager.IsProviderEnabled (LocationManager.GpsProvider);

            if (!gpsEnabled)
            {
                if (!Utils.GetGlobalApplication(this).PromptedForEnvironmentLocation)
                {
                    Utils.GetGlobalApplication (Application.Context).AppLayer.ShowPromptWithTwoButtons (Resources.GetString(Resource.String.please_enable), Resources.GetString(Resource.String.geolocation_services),
                    () => {
                        Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                        StartActivity(intent);
                    }
                    , () => {
                        ChangeTo_NoiseCheck ();
                    }, Resources.GetString(Resource.String.settings), Resources.GetString(Resource.String.cancel), false);

                    Utils.GetGlobalApplication(this).PromptedForEnvironmentLocation = true;
                }
                else
                {
                    ChangeTo_NoiseCheck ();
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Pops only when exactly one entry exists, such as the stadium fragment, so the new
        /// fragment replaces it as the sole entry. With a deeper stack the new fragment is pushed
        /// on top.
        /// </summary>
        private void ChangeTo_NoiseCheck ()
        {
            if (FragmentManager.BackStackEntryCount == 1)
                FragmentManager.PopBackStackImmediate(null, PopBackStackFlags.Inclusive);
    
            // Create new fragment and transaction
            _defaultNoiseCheckFragment = new NoiseCheckFragment();
            var transaction = FragmentManager.BeginTransaction();
            // Replace whatever is in the fragment_container view with this fragment,
            // and add the transaction to the back stack
            transaction.Replace(Resource.Id.LayoutRoot, _defaultNoiseCheckFragment);
            transaction.AddToBackStack(null);
            transaction.CommitAllowingStateLoss();

            InvalidateOptionsMenu ();
        }

        public void ScheduleNoiseExposureAlert()
        {
            NoiseExposureAlertReceiver.SetAlarm(this);
        }

        /// <summary>
        /// Noise exposure state lives on the global application, so it survives this instance,
        /// including the self-restart in HandleLocationChanged.
        /// </summary>
        public bool NotificationScheduled
        {
            get { return Utils.GetGlobalApplication(this).NoiseExposureAlertScheduled; }
            set { Utils.GetGlobalApplication(this).NoiseExposureAlertScheduled = value; }
        }

        public float NoiseExposureAmount
        {
            get { return Utils.GetGlobalApplication(this).NoiseExposure; }
            set { Utils.GetGlobalApplication(this).NoiseExposure = value; }
        }

        public IGeoRegionDetectionService GetGeoService()
        {
            return _geoService;
        }

        /// <summary>
        /// Releases the lookup resources. The geo service and timer are nulled after disposal so
        /// later null checks skip them, while the detector is only stopped and unhooked.
        /// </summary>
        protected override void OnDestroy ()
        {
            base.OnDestroy ();

            if (_locationDetector != null)
            {
                _locationDetector.StopMonitoring ();
                _locationDetector.LocationChanged -= HandleLocationChanged;
            }

            if (_geoService != null)
            {
                _geoService.Dispose ();
                _geoService = null;
            }

            if (_timeout != null)
            {
                _timeout.Stop ();
                _timeout.Dispose ();
                _timeout = null;
            }
        }

        /// <summary>
        /// Home behaves like Back: it pops one fragment when more than one is stacked and otherwise
        /// finishes.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home) {
                if (FragmentManager.BackStackEntryCount > 1)
                    FragmentManager.PopBackStackImmediate();
                else
                    Finish();

                return true;
            }

            InvalidateOptionsMenu ();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// With one entry or none, Back finishes rather than popping the last fragment and leaving
        /// LayoutRoot empty.
        /// </summary>
        public override bool OnKeyDown (Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                if (FragmentManager.BackStackEntryCount <= 1) {
                    Finish ();
                    return true;
                }
                
                FragmentManager.PopBackStackImmediate ();
                InvalidateOptionsMenu ();
                
                return true;
            }

            return base.OnKeyDown (keyCode, e);             
        }

        public void SetActionbarTitle(string title)
        {
            ActionBar.Title = title;
        }

        public SoundCheckEvent GetSoundCheckEvent ()
        {
            return _currentEvent;
        }

        /// <summary>
        /// Fade animations cover both entering and the pop back, and the back stack entry lets Back
        /// return to the previous fragment.
        /// </summary>
        public void ShowHearingProtection ()
        {
            var transaction = FragmentManager.BeginTransaction ();
            transaction.SetCustomAnimations (Resource.Animation.fadein, Resource.Animation.fadeout, Resource.Animation.fadein, Resource.Animation.fadeout);
            transaction.Replace (Resource.Id.LayoutRoot, new StadiumHearingProtectionFragment ());
            transaction.AddToBackStack (null);
            transaction.CommitAllowingStateLoss ();
        }

        /// <summary>
        /// Stops the fallback timer but leaves the detector running, and dismisses any progress
        /// dialog.
        /// </summary>
        protected override void OnPause ()
        {
            base.OnPause ();

            if (_timeout != null)
                _timeout.Stop ();

            RunOnUiThread (() => {
              Utils.GetGlobalApplication(this).AppLayer.DismissProgressDialog ();  
            });
        }

        /// <summary>
        /// Runs on every resume, so the event view or the lookup is rebuilt each time the screen
        /// returns.
        /// </summary>
        protected override void OnResume ()
        {
            base.OnResume ();
            if (Utils.GetGlobalApplication(this).CurrentSoundCheckEvent != null
                && Utils.GetGlobalApplication(this).CurrentSoundCheckEvent.IsValidEvent())
            {
                GoToEventView(Utils.GetGlobalApplication(this).CurrentSoundCheckEvent);
            }
            else
            {
                var noLocation = false;

                if (this.Intent != null) {
                    noLocation = this.Intent.GetBooleanExtra(ACTION_NOCHECKLOCATION, false);
                    this.Intent.RemoveExtra(ACTION_NOCHECKLOCATION);
                }

                if (noLocation)
                    ChangeTo_NoiseCheck();
                else
                    CheckLocationConditions();
            }
        }
    }
}
