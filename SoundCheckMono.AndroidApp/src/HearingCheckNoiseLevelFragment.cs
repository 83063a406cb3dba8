/*
 * Runs the pre-test noise check screen. The fragment inflates its layout, wires the continue
 * button to ContinueCommand, and builds a HearingCheckNoiseLevelScreenLogic. That logic gets this
 * fragment as its screen and the application's shared volume meter recorder as its input. The
 * Display methods push the reported level, category and too-loud state into the visualization
 * view. The logic follows the fragment's resume and pause, and OnDestroy releases it and the view
 * through the guarded Dispose.
 */
namespace SoundCheckMono.AndroidApp
{
    using System;
    using System.Windows.Input;
    using AndroidX.AppCompat.App;
    using AndroidX.Core.View;
    using AndroidX.Fragment.App;

    using Android.Content;
    using Android.Graphics;
    using Android.Views;
    using Android.Widget;
    using Android.OS;

    using TinyIoC;

    using SoundCheckMono.Common;

    /// <summary>
    /// Pre-test noise check: shows whether the room is quiet enough and continues through
    /// ContinueCommand.
    /// </summary>
    public class HearingCheckNoiseLevelFragment : AndroidX.Fragment.App.Fragment, INavigationFragment, IHearingCheckNoiseLevelScreen, INoiseLevelMeterView
    {
        /// <summary>
        /// Resolved when the fragment is constructed, so the container must already be able to
        /// supply an ILogger by then.
        /// </summary>
        private ILogger _logger = TinyIoCContainer.Current.Resolve<ILogger>();

		private View _Rootview;
		/// <summary>
		/// Null before InitNoiseLevel runs and again after disposal; the Display methods check it
		/// so updates arriving then are dropped.
		/// </summary>
		private Views.NoiseLevelVisualizationView _visualizationView;

        private Context _context;
		private HearingCheckNoiseLevelScreenLogic _viewLogic;

		/// <summary>
		/// Set once by Dispose so a second call releases nothing again.
		/// </summary>
		private bool _isDisposed;
        /// <summary>
        /// A parameterless constructor is needed for the system to recreate the fragment; after
        /// that, _context stays null.
        /// </summary>
        public HearingCheckNoiseLevelFragment()
        {
        }

        public HearingCheckNoiseLevelFragment(Context context) : this()
        {
            _context = context;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            _logger.LogScreen("Pretest Noise Check Screen");
            base.OnCreate(savedInstanceState);
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            // With no container, neither the view nor the logic is built.
            if (container == null)
            {
                return null;
            }
            
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            _Rootview = inflater.Inflate(Resource.Layout.HearingCheckNoiseLevelFragment, container, false);
			// Must run after _Rootview is set, since it looks up the button and the visualization
			// inside it.
			InitView();
            
            return _Rootview;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The provider goes with this view, so a new view adds it again rather than a second
            // one.
            Activity.AddMenuProvider(new MenuProviderEx(Activity), ViewLifecycleOwner);
        }

		private void InitView()
		{
			Button _ContinueButton = _Rootview.FindViewById<Button>(Resource.Id.hearingcheck_continue_button);
			_ContinueButton.Click += HandleContinueButtonClicked;
			InitNoiseLevel();
		}
    
		private void InitNoiseLevel()
		{
            // The logic is created before the visualization is looked up, so any display call it
            // makes before then is ignored by the null checks.
            _viewLogic = new HearingCheckNoiseLevelScreenLogic(this, Utils.GetGlobalApplication(Activity).VolumeMeterRecorderInstance);
			_visualizationView = _Rootview.FindViewById<Views.NoiseLevelVisualizationView>(Resource.Id.hearingcheck_noiselevel_imageview);
            // The screen starts in the OK state until the logic reports that the room is too loud.
            _visualizationView.ShowOk();
			_visualizationView.SetActivity(Activity);
		}

		private void HandleContinueButtonClicked(object sender, EventArgs e)
		{
            // The host sets ContinueCommand; without one, a tap does nothing.
            if (ContinueCommand != null)
            {
                ContinueCommand.Execute(null);
            }
		}

		public override void OnResume()
		{
			base.OnResume();
			// Depends on OnCreateView having built _viewLogic.
			_viewLogic.Resume();
		}

		public override void OnPause()
		{
			base.OnPause();
            // Pauses the logic and keeps it, so OnResume can start it again.
            _viewLogic.Pause();
        }

            /// <summary>
            /// The level is shown as plain integer text with no upper cap, so 42 becomes "42".
            /// </summary>
            public void DisplayCurrentLevel(int currentLevel)
        {
            if (_visualizationView != null)
            {
                _visualizationView.SetNoiseLevel(currentLevel.ToString());
            }
        }

        public void DisplayNoiseLevelCategory(NoiseLevelCategory category)
        {
            if (_visualizationView != null)
            {
                _visualizationView.SetNoiseLevelCategory(category);
            }
        }

        /// <summary>
        /// true shows the too-loud state and false returns to OK; after disposal the call does
        /// nothing.
        /// </summary>
        public void DisplayNoiseLevelIsTooLoud(bool isTooLoud)
        {
            if (_visualizationView == null)
            {
                return;
            }
    
            if (isTooLoud)
            {
                _visualizationView.ShowTooLoud();
            }
            else
            {
                _visualizationView.ShowOk();
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.noiseandhearingchecks_actions, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The results item opens TestResultsActivity and reports the selection as handled;
            // other items go to the base class.
            if (item.ItemId == Resource.Id.hearingchecks_menu_results)
            {
                Activity.StartActivity(typeof(TestResultsActivity));
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

		#region INavigationFragment
		public string Title
		{
			get
			{
                // Uses the application context, so the title can be read even when the fragment is
                // not attached to an activity.
                return Utils.GetStringResource(Android.App.Application.Context, Resource.String.MAINACTIVITY_TAB_NOISECHECK_TITLE);
            }
		}

		public ICommand ContinueCommand { get; set; }
		#endregion

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Disposes the fragment's own logic and view once the fragment is destroyed.
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
			// An early return keeps the release in DisposeNoiseLevel to a single run however often
			// Dispose is called.
			if (_isDisposed)
			{
				return;
			}

            // Managed objects are released only on the disposing path; otherwise only the flag is
            // set.
            if (disposing)
            {
              // Dispose managed state (managed objects).
               DisposeNoiseLevel();
            }

       	    _isDisposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fields are nulled after release so later display calls hit the null checks instead of
        /// disposed objects.
        /// </summary>
        private void DisposeNoiseLevel()
		{
			if (_visualizationView != null)
			{
				_visualizationView.Dispose();
				_visualizationView = null;
			}

			if (_viewLogic != null)
			{
				// The logic is paused before disposal so it stops working before it is released.
				_viewLogic.Pause();
				_viewLogic.Dispose();
				_viewLogic = null;
			}
        }

        /// <summary>
        /// Menu handler that opens the results from the given context.
        /// </summary>
        class MenuProviderEx : Java.Lang.Object, IMenuProvider
        {
            /// <summary>
            /// The activity passed in OnViewCreated, used to start the results screen.
            /// </summary>
            private Context _context;

            public MenuProviderEx(Context context)
            {
                _context = context;
            }

            public void OnCreateMenu(IMenu menu, MenuInflater menuInflater)
            {
                menuInflater.Inflate(Resource.Menu.noiseandhearingchecks_actions, menu);
            }

            public bool OnMenuItemSelected(IMenuItem menuItem)
            {
                if (menuItem.ItemId == Resource.Id.hearingchecks_menu_results)
                {
                    _context.StartActivity(typeof(TestResultsActivity));
                    return true;
                }

                // Items other than results are left unhandled so other providers or the activity
                // can process them.
                return false;
            }
        }
    }
}
