/*
 * Hosts the noise-check screens in a single fragment container, switching between a stadium view
 * for a valid sound-check event and a default noise-check fragment. On each resume it shows the
 * event view if the app-wide current event is valid. Otherwise it either shows the default
 * fragment at once (when the intent carries the ACTION_NOCHECKLOCATION flag) or runs a location
 * check. That check shows a progress dialog and arms a 1.5 second timer that falls back to the
 * default fragment. A location result stores the event on the global application and in shared
 * preferences, and relaunches this activity when the event is valid.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using SoundCheckMono.Common;

namespace SoundCheckMono.AndroidApp
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]

    public class NoiseCheckActivity : BaseActivity, INoiseExposure
    {
        private NoiseCheckFragment _defaultNoiseCheckFragment;
        private Timer _timeout;

        /// <summary>
        /// Key of a boolean intent extra; when true, OnResume skips the location check once and
        /// shows the default fragment directly.
        /// </summary>
        public const string ACTION_NOCHECKLOCATION = "com.zenrovio.soundcheck.noisecheck.nocheck";
        private const string NOISECHECK_TAG = "noisecheck";

        private LocationDetector _locationDetector;

        /// <summary>
        /// Event shown by this activity; it is cleared when a location check starts, and
        /// HandleElapsed reads it to tell whether a location result already arrived.
        /// </summary>
        private SoundCheckEvent _currentEvent;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme is chosen before base.OnCreate and SetContentView so the layout inflates
            // with the event style or the default blue action bar.
            if (Utils.GetGlobalApplication(this).CurrentSoundCheckEvent != null && Utils.GetGlobalApplication(this).CurrentSoundCheckEvent.IsValidEvent())
            {
                _currentEvent = Utils.GetGlobalApplication(this).CurrentSoundCheckEvent;
                SetTheme(Resource.Style.SoundCheckStyle);
            }
            else
            {
                SetTheme(Resource.Style.BlueActionBarCS);
            }
            _logger.LogScreen("Noise Check Screen");

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.noise_check);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        private void CheckLocationConditions()
        {
            // CheckForLocationServices always returns true and shows the default fragment first,
            // so the dialog and timer below always run.
            if (CheckForLocationServices())
            {
                _currentEvent = null;
                Utils.GetGlobalApplication(this).AppLayer.ShowProgressDialog(Resources.GetString(Resource.String.getting_current_location));

                // Re-arming detaches the old timer's handler so a previous timer cannot fire a
                // second fallback.
                if (_timeout != null)
                {
                    _timeout.Stop();
                    _timeout.Elapsed -= HandleElapsed;
                }

                // Elapsed fires on a thread-pool thread and the timer auto-resets, so
                // HandleElapsed stops it and marshals UI work to the UI thread.
                _timeout = new Timer(1500);
                _timeout.Elapsed += HandleElapsed;
                _timeout.Start();
            }
        }

        private void HandleElapsed(object sender, ElapsedEventArgs e)
        {
            _timeout.Stop();

            RunOnUiThread(() =>
            {
                Utils.GetGlobalApplication(this).AppLayer.DismissProgressDialog();
            });

            // A non-null event here means HandleLocationChanged supplied one before the 1.5
            // seconds ran out, so the fallback fragment is not shown.
            if (_currentEvent != null)
            {
                return;
            }

            RunOnUiThread(() =>
            {
                ChangeTo_NoiseCheck();
            });


        }

        private void HandleLocationChanged(object sender, LocationEnteredEventArgs e)
        {
            // Any location result cancels the pending fallback timer and the progress dialog
            // before it is handled.
            DisableTimerAndLocationDetector();
            var location = e.CurrentLocationInfo;
            if (location != null)
            {
                _currentEvent = location.CurrentEvent;
                Utils.GetGlobalApplication(this).CurrentSoundCheckEvent = _currentEvent;

                // A valid event restarts this activity with ClearTop. The new instance's OnCreate
                // picks the event theme from the global event, and its OnResume opens the stadium
                // view.
                if (_currentEvent != null && _currentEvent.IsValidEvent())
                {
                    Intent intent = new Intent(this, typeof(NoiseCheckActivity));
                    intent.SetFlags(ActivityFlags.ClearTop);
                    SaveLocation(_currentEvent);
                    StartActivity(intent);
                    Finish();
                    return;
                }
                else
                {
                    // Invalid or missing events clear both the local and the global event and
                    // blank the saved name, so a later resume runs the location check again.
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
        /// Persists the event name under LastSoundCheckEvent in the private UserPrefs file, or an
        /// empty string when there is no event; Apply writes the change asynchronously.
        /// </summary>
        private void SaveLocation(SoundCheckEvent _event)
        {
            ISharedPreferencesEditor editor = global::Android.App.Application.Context.GetSharedPreferences("UserPrefs", FileCreationMode.Private).Edit();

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
        /// Shared cleanup for location results and the event view: it stops the timer and the
        /// location detector if present, and dismisses the dialog on the UI thread.
        /// </summary>
        private void DisableTimerAndLocationDetector()
        {
            if (_timeout != null)
            {
                _timeout.Stop();
            }

            if (_locationDetector != null)
            {
                _locationDetector.StopMonitoring();
            }

            RunOnUiThread(() =>
            {
                Utils.GetGlobalApplication(this).AppLayer.DismissProgressDialog();
            });


        }

        private void GoToEventView(SoundCheckEvent currentEvent)
        {
            DisableTimerAndLocationDetector();

            RunOnUiThread(() =>
            {
                // Popping with null and Inclusive empties the whole back stack, so the stadium
                // fragment becomes the only entry and Back then finishes the activity.
                FragmentManager.PopBackStackImmediate(null, Android.App.PopBackStackFlags.Inclusive);
                Utils.GetGlobalApplication(this).AppLayer.DismissProgressDialog();

                if (currentEvent == null)
                {
                    ChangeTo_NoiseCheck();
                }
                else
                {
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    SupportActionBar.SetDisplayShowHomeEnabled(false);
                    SupportActionBar.SetDisplayUseLogoEnabled(false);
                    StadiumActionBar stadiumActionBar = new StadiumActionBar(this);

                    stadiumActionBar.Init(currentEvent.Header);

                    // Replaces the standard title with the custom stadium view, which shows the
                    // event header, while keeping the up arrow.
                    SupportActionBar.DisplayOptions = (int)(ActionBarDisplayOptions.ShowCustom | ActionBarDisplayOptions.HomeAsUp);

                    SupportActionBar.SetCustomView(stadiumActionBar, new AndroidX.AppCompat.App.ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

                    var tx = FragmentManager.BeginTransaction();

                    NoiseCheckStadiumFragment _stadiumFragment = new NoiseCheckStadiumFragment();

                    tx.Replace(Resource.Id.fragment, _stadiumFragment);

                    tx.AddToBackStack(null);

                    tx.CommitAllowingStateLoss();
                    InvalidateOptionsMenu();
                }

                
            });
        }

        /// <summary>
        /// Always shows the default fragment and reports true; CheckLocationConditions relies on
        /// this result to start the timed progress dialog.
        /// </summary>
        public bool CheckForLocationServices()
        {
            ChangeTo_NoiseCheck();

            return true;
        }

        private void ChangeTo_NoiseCheck()
        {
            // With exactly one entry, the stack is emptied first so the new fragment is again the
            // only entry: count 1 → pop → 0 → add → 1. Deeper stacks are left as they are.
            if (FragmentManager.BackStackEntryCount == 1)
            {
                FragmentManager.PopBackStackImmediate(null, Android.App.PopBackStackFlags.Inclusive);
            }

            _defaultNoiseCheckFragment = new NoiseCheckFragment();
            var tx = FragmentManager.BeginTransaction();

            tx.Replace(Resource.Id.fragment, _defaultNoiseCheckFragment);

            tx.AddToBackStack(null);

            tx.CommitAllowingStateLoss();
            InvalidateOptionsMenu();
            
        }

        public void ScheduleNoiseExposureAlert()
        {
            // Part of INoiseExposure; the alarm itself is set by NoiseExposureAlertReceiver using
            // this activity as context.
            NoiseExposureAlertReceiver.SetAlarm(this);
        }

        /// <summary>
        /// Backed by the global application rather than a field, so the flag survives this activity
        /// being finished or recreated.
        /// </summary>
        public bool NotificationScheduled
        {
            get
            {
                return Utils.GetGlobalApplication(this).NoiseExposureAlertScheduled;
            }
            set
            {
                Utils.GetGlobalApplication(this).NoiseExposureAlertScheduled = value;
            }
        }

        /// <summary>
        /// Exposure total is likewise kept on the global application and shared with any other user
        /// of it.
        /// </summary>
        public float NoiseExposureAmount
        {
            get
            {
                return Utils.GetGlobalApplication(this).NoiseExposure;
            }
            set
            {
                Utils.GetGlobalApplication(this).NoiseExposure = value;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The timer is disposed only here; OnPause merely stops it, because OnResume may arm a
            // new one.
            if (_timeout != null)
            {
                _timeout.Stop();
                _timeout.Dispose();
                _timeout = null;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Up navigation pops one fragment while more than one entry exists; at a single
                // entry, it closes the activity instead of leaving an empty container.
                if (FragmentManager.BackStackEntryCount > 1)
                {
                    FragmentManager.PopBackStackImmediate();
                }
                else
                {
                    Finish();
                }
                return true;
            }
            else
            {
                InvalidateOptionsMenu();
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                // Back mirrors the Home handling and also refreshes the options menu for the
                // fragment that is now on top.
                if (FragmentManager.BackStackEntryCount > 1)
                {
                    FragmentManager.PopBackStackImmediate();
                    InvalidateOptionsMenu();
                }
                else
                {
                    Finish();
                }

                return true;
            }
            else
            {
                return base.OnKeyDown(keyCode, e);
            }
        }

        /// <summary>
        /// Lets hosted fragments read the event this activity is showing, which is null while the
        /// default noise check is displayed.
        /// </summary>
        public SoundCheckEvent GetSoundCheckEvent()
        {
            return _currentEvent;
        }

        public void ShowHearingProtection()
        {
            var tx = FragmentManager.BeginTransaction();

            StadiumHearingProtectionFragment fragment = new StadiumHearingProtectionFragment();

            // The same slide pair is used for the enter/exit and pop animations, so going back
            // replays the slide.
            tx.SetCustomAnimations(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right,
                Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);

            tx.Replace(Resource.Id.fragment, fragment);

            tx.AddToBackStack(null);

            tx.CommitAllowingStateLoss();
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Stopping the timer here keeps the fallback from replacing fragments while the
            // activity is paused; OnResume starts a fresh check.
            if (_timeout != null)
            {
                _timeout.Stop();
            }

            RunOnUiThread(() =>
            {
                Utils.GetGlobalApplication(this).AppLayer.DismissProgressDialog();
            });
        }

        protected override void OnResume()
        {
            base.OnResume();

            // A valid app-wide event takes priority over the intent flag and the location check.
            if (Utils.GetGlobalApplication(this).CurrentSoundCheckEvent != null && Utils.GetGlobalApplication(this).CurrentSoundCheckEvent.IsValidEvent())
            {
                
                GoToEventView(Utils.GetGlobalApplication(this).CurrentSoundCheckEvent);
                return;
            }

            bool noCheckLocation = false;
            if (Intent != null)
            {
                noCheckLocation = Intent.GetBooleanExtra(ACTION_NOCHECKLOCATION, false);
                // The extra is removed after reading, so only the first resume skips the location
                // check; later resumes check location again.
                Intent.RemoveExtra(ACTION_NOCHECKLOCATION);
            }

            if (noCheckLocation)
            {
                ChangeTo_NoiseCheck();
                return;
            }

            CheckLocationConditions();
        }
    }
}
