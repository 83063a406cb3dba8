/*
 * Runs the live noise check screen for a stadium event. OnAttach stores the host
 * NoiseCheckActivity, which also supplies the noise exposure. InitView builds a
 * NoiseCheckScreenLogic from the app's shared volume meter recorder, that exposure and this
 * fragment, whose Display methods update the level visualisation, the peak meter and the warning
 * text. The logic is resumed and paused with the fragment and disposed with its view, and the
 * event image is released both in OnDestroyView and in Dispose. The buttons open the noise
 * information screen or ask the host to show hearing protection.
 */
using System;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Net;
using Java.Lang;
using Android.Graphics.Drawables;
using SoundCheckMono.AndroidApp.Views;
using SoundCheckMono.Common;
using TinyIoC;

namespace SoundCheckMono.AndroidApp
{
    public class NoiseCheckStadiumFragment : Fragment, INavigationFragment, INoiseCheckScreen, INoiseLevelMeterView
    {
        private View _Rootview;
        private NoiseLevelVisualizationView _visualizationView;
        private PeakLevelMeter _peakMeter;
        private Button _buttonHearingProtection;
        private ImageView _stadiumImage;
        private Activities.NoiseCheckActivity _geoParent;
        INoiseExposure _noiseExposure;
        private NoiseCheckScreenLogic _viewLogic;
        /// <summary>
        /// Set once Dispose(bool) has run, so any later call returns at once.
        /// </summary>
        private bool _isDisposed = false;
        private TextView _warningTextView;

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // Applied to the host activity, not just this fragment, before base.OnCreate runs.
            Activity.SetTheme(Resource.Style.Theme7);
            SetHasOptionsMenu(true);
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {           
            if (container == null) return null;
            _Rootview = inflater.Inflate(Resource.Layout.NoiseCheckStadiumView, container, false);
            // Cleared so DisplayNoiseLevelWarning finds the TextView in the newly inflated layout
            // instead of one from an earlier view.
            _warningTextView = null;
			_Rootview.SetBackgroundColor (Android.Graphics.Color.White);
            InitView();
            return _Rootview;
        }

        void InitView()
        {
            // _noiseExposure is set by OnAttach, which runs before OnCreateView. The logic
            // receives this fragment as both its screen and its meter view.
            _viewLogic = new NoiseCheckScreenLogic(this, Utils.GetGlobalApplication(Activity).VolumeMeterRecorderInstance, _noiseExposure);
            _visualizationView = _Rootview.FindViewById<NoiseLevelVisualizationView>(Resource.Id.visualizationView1);
            _visualizationView.SetActivity(Activity);
            _visualizationView.ShowCurrentLevel();

            _buttonHearingProtection = _Rootview.FindViewById<Button>(Resource.Id.btnHearingProtection);
            _buttonHearingProtection.Click += HandleClick;

            _peakMeter = _Rootview.FindViewById<PeakLevelMeter>(Resource.Id.peakLevelView);
            // The stadium image is loaded only when the host has an event; otherwise _stadiumImage
            // stays null, which the cleanup code checks for.
            var evt = _geoParent.GetSoundCheckEvent ();
            if (evt != null) 
            {
                _stadiumImage = _Rootview.FindViewById<ImageView>(Resource.Id.imageViewStadium);
                _stadiumImage.SetImageBitmap(evt.GetEventImage());
            }
            var infoButton = _Rootview.FindViewById<ImageButton>(Resource.Id.btnInfo);
            infoButton.Click += HandleInfoButtonClick;

            // Turns on the Up affordance and the logo icon in the host activity's action bar.
            Activity.ActionBar.SetDisplayHomeAsUpEnabled(true);
            Activity.ActionBar.SetDisplayShowHomeEnabled(true);
            Activity.ActionBar.SetDisplayUseLogoEnabled(true);
            Activity.ActionBar.SetIcon(Resource.Drawable.my_icon);
        }

        void HandleInfoButtonClick (object sender, EventArgs e)
        {
            Activity.StartActivity (typeof(NoiseInformationActivity));
        }

        void HandleClick (object sender, EventArgs e)
        {
            _geoParent.ShowHearingProtection();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Pairs with the Pause in OnPause; when the view is rebuilt, InitView creates a new
            // logic instance before this runs.
            _viewLogic.Resume();
        }

        public override void OnTrimMemory(TrimMemory level)
        {
            base.OnTrimMemory(level);
            // The bitmap and meter objects are still in use while the view lives; they are
            // released with it in OnDestroyView.
        }

        public override void OnPause() 
        {
            base.OnPause();
            // The meter is paused while the screen is hidden, and OnResume starts it again.
            if (_viewLogic != null) {
                _viewLogic.Pause ();
            }
        }

        /// <summary>
        /// Releases what InitView created, so the next OnCreateView starts fresh; Dispose skips any
        /// field that has already been nulled here.
        /// </summary>
        public override void OnDestroyView() 
        {
            base.OnDestroyView();
            if (_viewLogic != null) {
                _viewLogic.Dispose ();
                _viewLogic = null;
            }
            if (_visualizationView != null) {
                _visualizationView.Dispose ();
                _visualizationView = null;
            }
            // The image goes with the view; OnCreateView shows it again.
            if (_geoParent.GetSoundCheckEvent() != null && _stadiumImage != null) {
                Utils.RecycleBitmap(_stadiumImage);
                _stadiumImage.SetImageBitmap(null);
                _stadiumImage.SetImageDrawable(null);
                _stadiumImage.Dispose();
                _stadiumImage = null;
            }
        }

        public void DisplayNoiseLevelWarning(string warning)
        {
            // Looked up lazily on first use after each OnCreateView, then cached.
            if (_warningTextView == null)
            {
                _warningTextView = _Rootview.FindViewById<TextView>(Resource.Id.warningTextView);
            }
            _warningTextView.Text = warning;
        }

        /// <summary>
        /// Readings above 110 appear as "&gt; 110" in the text, so 115 shows as "&gt; 110", while
        /// the peak meter still receives the raw 115.
        /// </summary>
        public void DisplayCurrentLevel(int currentLevel)
        {
            string currentLevelstring = currentLevel.ToString();
            if (currentLevel > 110)
	        {
                currentLevelstring = "> 110";
	        }
            _visualizationView.SetNoiseLevel(currentLevelstring);
            _peakMeter.UpdateBottomCurrent(currentLevel);
        }

        public void DisplayNoiseLevelCategory(NoiseLevelCategory category)
        {
            _visualizationView.SetNoiseLevelCategory(category);
        }

        public void DisplayPeakLevel(int peakLevel)
        {
            _peakMeter.UpdateTopPeak(peakLevel);
        }

        public string Title
        {
            get {
                return Utils.GetStringResource(Activity, Resource.String.noiseCheckTitle);
            }
        }

        public ICommand ContinueCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Both fields hold the same host object, so the casts fail unless the host is a
        /// NoiseCheckActivity that also implements INoiseExposure.
        /// </summary>
        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            _geoParent = (Activities.NoiseCheckActivity)context;
            _noiseExposure = (INoiseExposure)context;
        }
        /// <summary>
        /// Disposes the managed peer after the fragment itself is destroyed, which runs the
        /// Dispose(bool) override below with disposing set to true.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            base.Dispose();
        }

        /// <summary>
        /// On an explicit dispose, releases whichever of the view logic, visualisation view and
        /// stadium image OnDestroyView has not already cleared, then asks the garbage collector to
        /// run. The flag is set before the call passes to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Guards against repeat calls, since OnDestroyView may already have nulled some
            // fields.
            if (_isDisposed) return;

            if (disposing)
            {
                if (_viewLogic != null) {
                    _viewLogic.Dispose();
                    _viewLogic = null;
                }
                if (_visualizationView != null) {
                    _visualizationView.Dispose();
                    _visualizationView = null;
                }
                if (_stadiumImage != null) {
                    Utils.RecycleBitmap(_stadiumImage);
                    _stadiumImage.SetImageBitmap(null);
                    _stadiumImage.SetImageDrawable(null);
                    _stadiumImage.Dispose();
                    _stadiumImage = null;
                }                
                System.GC.Collect();
            }
            _isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
