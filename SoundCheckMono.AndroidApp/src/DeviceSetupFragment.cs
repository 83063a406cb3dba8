/*
 * Lets the user set the phone's music volume to a fixed target and choose headphones or earbuds
 * before the tone test starts. The seek bar counts in half-steps of the music stream.
 * SetMinMaxVolume doubles the stream's maximum and current index, and OnProgressChanged halves
 * progress when it writes the volume back. UpdateStates re-evaluates the screen after every
 * change. The device buttons respond only while the volume is on target, and Continue only when
 * the volume is on target and a device is chosen; Continue passes that choice to TestActivity.
 * Hardware volume keys move the bar through OnKeyDown.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Widget;
using Android.Views;
using System;
using Android.Content.PM;
using Android.Graphics;
using SoundCheckMono.Common;
using TinyIoC;

namespace SoundCheckMono.AndroidApp
{
    public class DeviceSetupFragment : AndroidX.Fragment.App.Fragment, SeekBar.IOnSeekBarChangeListener, INavigationFragment
    {
        /// <summary>
        /// Resolved from the TinyIoC container when the fragment is constructed, before OnCreate
        /// runs.
        /// </summary>
        private ILogger _logger = TinyIoCContainer.Current.Resolve<ILogger>();
        private View _Rootview;
        private Button _Continue;
        private SeekBar _Seekbar;
        private AudioManager _AudioManager;
        private ImageView _seekbarBackground;
        private ImageButton _Headphones;
        private ImageButton _Earbuds;
        private TextView _Text;
        private int MaxVolume;
        private int CurrentVolume;
        /// <summary>
        /// Half the stream maximum, in stream units, because it is MaxVolume / 4 and MaxVolume is
        /// already doubled.
        /// </summary>
        private double TargetVolume;
        private bool CorrectVolume;
        /// <summary>
        /// Set by either device button and cleared only in OnDestroy; moving the volume off target
        /// afterwards leaves it set.
        /// </summary>
        private bool SelectedDevice;
        private HearingTestLogic_MonoTouch.ListeningType listeningType;

        public override void OnCreate(Bundle savedInstanceState)
        {
            _logger.LogScreen("Device Setup Screen");
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // With no container, no view is built and InitView does not run.
            if (container == null) return null;
            _Rootview = inflater.Inflate(Resource.Layout.DeviceSetupView, container, false);
            InitView();
            return _Rootview;
        }
        void InitView()
        {
            _Seekbar = _Rootview.FindViewById<SeekBar>(Resource.Id.seekBar);
            _Headphones = _Rootview.FindViewById<ImageButton>(Resource.Id.headphlnes);
            _Earbuds = _Rootview.FindViewById<ImageButton>(Resource.Id.earbuds);
            _Continue = _Rootview.FindViewById<Button>(Resource.Id.continueBtn);
            
            _Text = _Rootview.FindViewById<TextView>(Resource.Id.textView1);
            _seekbarBackground = _Rootview.FindViewById<ImageView>(Resource.Id.seekbarBackgroundImage);
            // Must run before the bar is configured, since it fills MaxVolume and CurrentVolume
            // from the system AudioManager.
            SetMinMaxVolume();
            _Seekbar.Max = MaxVolume;
            _Seekbar.Progress = CurrentVolume;
            // Registered after Progress is assigned, so the initial sync from the system volume
            // does not reach OnProgressChanged and write the volume back.
            _Seekbar.SetOnSeekBarChangeListener(this);
            
            _Headphones.Click += HeadphonesClick;
            _Earbuds.Click += EarbudsClick;
            _Continue.Click += ContinueClicked;
            // Sets the starting enabled state, alpha and prompt from the volume read above, with
            // no device selected yet.
            UpdateStates();
        }
        /// <summary>
        /// Passes the listening type to TestActivity as an int extra under Utils.ListeningTypeKey,
        /// then finishes the host activity so going back does not return to this setup screen.
        /// </summary>
        void EnterToneTestState(HearingTestLogic_MonoTouch.ListeningType listeningType)
        {            
            Intent intent = new Intent(Activity, typeof(TestActivity));
            intent.PutExtra(Utils.ListeningTypeKey, (int)listeningType);
            StartActivity(intent);
            Activity.Finish();
        }

        /// <summary>
        /// Reachable only once UpdateStates has enabled Continue, which requires both the target
        /// volume and a chosen device.
        /// </summary>
        private void ContinueClicked(object sender, EventArgs e)
        {
            EnterToneTestState(listeningType);           
        }

        /// <summary>
        /// Shows earbuds in white and headphones in blue, and records the choice before
        /// UpdateStates decides whether Continue can be enabled.
        /// </summary>
        private void EarbudsClick(object sender, EventArgs e)
        {
            SelectedDevice = true;
            _Earbuds.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.white_earbud));
            _Headphones.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.blue_headphone));
            listeningType = HearingTestLogic_MonoTouch.ListeningType.EarBuds;
            UpdateStates();
            TinyIoCContainer.Current.Resolve<ILogger>().LogEvent("Listening Device Selected", "Earbuds");
        }

        /// <summary>
        /// Mirror of EarbudsClick, with the two images and the listening type swapped.
        /// </summary>
        private void HeadphonesClick(object sender, EventArgs e)
        {
            SelectedDevice = true;
            _Headphones.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.white_headphone));
            _Earbuds.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.blue_earbud));
            listeningType = HearingTestLogic_MonoTouch.ListeningType.Headphones;
            UpdateStates();
            TinyIoCContainer.Current.Resolve<ILogger>().LogEvent("Listening Device Selected", "Headphones");
        }

        /// <summary>
        /// Reads the music stream with doubled values. For example, a stream maximum of 15 and a
        /// current index of 5 give MaxVolume 30, CurrentVolume 10 and TargetVolume 7.5.
        /// </summary>
        void SetMinMaxVolume()
        {
            _AudioManager = (AudioManager)Activity.GetSystemService(Context.AudioService);
            MaxVolume = _AudioManager.GetStreamMaxVolume(Stream.Music) * 2;
            CurrentVolume = _AudioManager.GetStreamVolume(Stream.Music) * 2;
            TargetVolume = MaxVolume / 4.00;
        }

        /// <summary>
        /// Volume counts as correct only when CurrentVolume / 2 is within 0.2 of TargetVolume.
        /// TargetVolume is half the stream maximum, and CurrentVolume / 2 moves in steps of 0.5, so
        /// exactly one progress value passes: the stream maximum itself, which is the middle of the
        /// bar. With a stream maximum of 15, progress 15 gives 7.5 and passes, while 14 and 16 give
        /// 7.0 and 8.0 and fail.
        /// </summary>
        public void UpdateStates()
        {
            if ((Math.Abs((CurrentVolume / 2.00) - TargetVolume)) <= .20)
            {
                CorrectVolume = true;
                _Headphones.Enabled = true;
                _Earbuds.Enabled = true;
                _Headphones.Alpha = 1;
                _Earbuds.Alpha = 1;
                _seekbarBackground.Alpha = 1;
            }
            else
            {
                CorrectVolume = false;
                _Headphones.Enabled = false;
                _Earbuds.Enabled = false;
                _Headphones.Alpha = .3f;
                _Earbuds.Alpha = .3f;
                _seekbarBackground.Alpha = .3f;
            }
            // Continue is enabled only in the first branch. The other branches just pick the
            // prompt, and the text is the same whenever the volume is off target, whether or not a
            // device is chosen.
            if (CorrectVolume && SelectedDevice)
            {
                _Continue.Enabled = true;
                _Continue.Alpha = 1;
                _Text.Text =  Utils.GetStringResource(Activity, Resource.String.deviceSetupBodyPart7);
            }
            else if (CorrectVolume && !SelectedDevice)
            {
                _Continue.Enabled = false;
                _Continue.Alpha = .3f;
                _Text.Text = Utils.GetStringResource(Activity, Resource.String.deviceSetupBodyPart4);
            }
            else if (!CorrectVolume && SelectedDevice)
            {
                _Continue.Enabled = false;
                _Continue.Alpha = .3f;
                _Text.Text = Utils.GetStringResource(Activity, Resource.String.deviceSetupBodyPart3);
            }
            else
            {
                _Continue.Enabled = false;
                _Continue.Alpha = .3f;
                _Text.Text = Utils.GetStringResource(Activity, Resource.String.deviceSetupBodyPart3);
            }

        }

        /// <summary>
        /// Unhooks the click handlers, drops the button and seek bar references and clears
        /// SelectedDevice.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (_Continue != null)
            {
                _Continue.Click -= ContinueClicked;
            }
            if (_Earbuds != null)
            {
                _Earbuds.Click -= EarbudsClick;
            }
            if (_Headphones != null)
            {
                _Headphones.Click -= HeadphonesClick;
            }
            SelectedDevice = false;
            _Earbuds = null;
            _Headphones = null;
            _Seekbar = null;
        }
        /// <summary>
        /// Moves the bar two units, which is one stream step. Any keycode other than VolumeUp
        /// lowers it, and the SeekBar clamps the result to 0..Max. Setting Progress here fires
        /// OnProgressChanged, which applies the new volume.
        /// </summary>
        public void OnKeyDown(Android.Views.Keycode keycode)
        {
            if (keycode == Android.Views.Keycode.VolumeUp)
            {
                _Seekbar.Progress += 2;
            }
            else
            {
                _Seekbar.Progress -=2;
            }
            
        }
        #region IOnSeekBarChangeListener
        /// <summary>
        /// Called for touch drags and for programmatic changes such as OnKeyDown. Progress is
        /// halved with integer division before it goes to the stream, so progress 14 and 15 both
        /// set index 7, while CurrentVolume keeps the raw progress for the target check. Flag 0
        /// shows no system volume UI.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            _AudioManager.SetStreamVolume(Stream.Music, (progress / 2), 0);
            CurrentVolume = progress;
            UpdateStates();
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
        }
        #endregion

        /// <summary>
        /// Read through the application context, so the title is available even when the fragment
        /// is not attached.
        /// </summary>
        public string Title
        {
            get {
                return Utils.GetStringResource(Application.Context, Resource.String.testName1);
            }
        }

        public System.Windows.Input.ICommand ContinueCommand
        {
            get;set;
        }
    }
}
