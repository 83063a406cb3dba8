/*
 * Shows the live noise meter screen. The fragment inflates its layout, finds the visualization
 * view and the peak meter, and builds a NoiseCheckScreenLogic from itself, the application's
 * shared volume recorder and the host activity's INoiseExposure. The logic then pushes readings
 * back through the Display methods, which update the level text, category, peak and warning.
 * OnAttach must run before OnCreateView so the exposure object exists when the logic is built.
 * OnResume and OnPause start and stop the logic, and OnDestroy or Dispose release it along with
 * the visualization view.
 */
namespace SoundCheckMono.AndroidApp
{
    using System;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using SoundCheckMono.Common;

    public class NoiseCheckFragment : Fragment, INavigationFragment, INoiseCheckScreen, INoiseLevelMeterView
    {
        /// <summary>
        /// Set by OnCreateView; every FindViewById in this class reads from it, including the lazy
        /// lookup in DisplayNoiseLevelWarning.
        /// </summary>
        private View _Rootview;

        private Views.NoiseLevelVisualizationView _visualizationView;
        private Views.PeakLevelMeter _peakMeter;

        private INoiseExposure _noiseExposure;
        private NoiseCheckScreenLogic _viewLogic;
        private TextView _warningTextView;
        
        /// <summary>
        /// Makes a second Dispose call return early, so the logic and view are not released twice.
        /// </summary>
        private bool _isDisposed;
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A null container means the fragment has no place in the layout, so no view is built
            // and InitView, with its logic, is skipped.
            if (container == null)
            {
                return null;
            }
            
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            _Rootview = inflater.Inflate(Resource.Layout.NoiseCheckFragment, container, false);
            InitView();            
            return _Rootview;
        }
        
        private void InitView()
        {
            _visualizationView = _Rootview.FindViewById<Views.NoiseLevelVisualizationView>(Resource.Id.noisecheck_imageview);
            _visualizationView.SetActivity(Activity);
            _visualizationView.ShowCurrentLevel();
            
            // _noiseExposure was set in OnAttach, which the framework calls before OnCreateView,
            // so the host's INoiseExposure is already available here.
            _viewLogic = new NoiseCheckScreenLogic(this, Utils.GetGlobalApplication(Activity).VolumeMeterRecorderInstance, _noiseExposure);
            _peakMeter = _Rootview.FindViewById<Views.PeakLevelMeter>(Resource.Id.peak_noise_meter);

            ImageButton _infoButton = _Rootview.FindViewById<ImageButton>(Resource.Id.noisecheck_title_info_button);
            _infoButton.Click += HandleInfoButtonClick;
        }

        private void HandleInfoButtonClick(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(NoiseInformationActivity));
        }

            /// <summary>
            /// Restarts the logic paused in OnPause; it relies on InitView having built _viewLogic.
            /// </summary>
            public override void OnResume()
        {
            base.OnResume();
            _viewLogic.Resume();
        }

        public override void OnTrimMemory(TrimMemory level)
        {
            base.OnTrimMemory(level);
            // The logic and visualization are still in use while the fragment lives (the level
            // comes while it is shown, or hidden before a resume); OnDestroy releases them.
        }

        public override void OnPause()
        {
            base.OnPause();
            // The meter is paused while the screen is hidden, and OnResume starts it again.
            if (_viewLogic != null)
            {
                _viewLogic.Pause();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The logic and visualization are thrown away with the fragment.
            if (_viewLogic != null)
            {
                _viewLogic.Dispose();
                // Nulling the field makes the null check in Dispose skip a second release after
                // OnDestroy.
                _viewLogic = null;
            }

            if (_visualizationView != null)
            {
                _visualizationView.Dispose();
                _visualizationView = null;
            }
        }

        public void DisplayNoiseLevelWarning(string warning)
        {
            // The warning text view is looked up on first use and cached for later calls.
            if (_warningTextView == null)
            {
                _warningTextView = _Rootview.FindViewById<TextView>(Resource.Id.warningTextView);
            }

            _warningTextView.Text = warning;
        }

        public void DisplayCurrentLevel(int currentLevel)
        {
            string _currentLevel = currentLevel.ToString();
            // Readings above 110 are shown as the text "> 110". For example, 115 displays "> 110",
            // while the peak meter below still gets the raw 115.
            if (currentLevel > 110)
            {
                _currentLevel = "> 110";
            }

            _visualizationView.SetNoiseLevel(_currentLevel);
            _peakMeter.UpdateBottomCurrent(currentLevel);
        }

        public void DisplayNoiseLevelCategory(NoiseLevelCategory category)
        {
            _visualizationView.SetNoiseLevelCategory(category);
        }

        public void DisplayPeakLevel(int peakLevel)
        {
            // The peak goes to the top of the meter, while DisplayCurrentLevel feeds the bottom.
            _peakMeter.UpdateTopPeak(peakLevel);
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            // The cast throws if the host context does not implement INoiseExposure, so every
            // activity holding this fragment must implement it.
            _noiseExposure = (INoiseExposure)context;
        }

        #region INavigationFragment
        public string Title
        {
            get
            {
                // Read through Activity, so this needs the fragment to be attached.
                return Utils.GetStringResource(Activity, Resource.String.MAINACTIVITY_TAB_NOISECHECK_TITLE);
            }
        }

        public System.Windows.Input.ICommand ContinueCommand {get;set;}
        #endregion

        #region IDisposable methods
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            // Only a managed dispose releases the logic and visualization; the flag is set and the
            // base is called either way.
            if (disposing)
            {
                
            if (_viewLogic != null)
            {
                _viewLogic.Dispose();
                _viewLogic = null;
            }

            if (_visualizationView != null)
            {
                _visualizationView.Dispose();
                _visualizationView = null;
            }
            }

            _isDisposed = true;
            base.Dispose(disposing);
        }
        #endregion
    }
}
